// The mBot prefab (mbot): wheels, ultrasonic and line sensors with their reference points, LEDs, body and the I/O
// panel that mbot writes. It stands at the origin facing +z.
using UnityEngine;
using UnityEngine.UI;
using VLB;

namespace Example
{
    public static partial class Scenes
    {
        static GameObject Mbot()
        {
            mbot b = Robot<mbot>("Mbot", "mBot");
            Transform t = b.transform;
            b.lwheel = Wheel("LeftWheel", t, -0.5f);
            b.rwheel = Wheel("RightWheel", t, 0.5f);
            b.us = Part("Ultrasonic", t, new Vector3(0, 0.5f, 0.5f)).AddComponent<mbotussensor>();
            Refs(b.us.transform, out b.us.gref1, out b.us.gref2);
            b.ls = Part("LineSensor", t, new Vector3(0, 0.2f, 0.5f)).AddComponent<mbotlinesensor>();
            b.ls.grref1 = Part("RightRef1", b.ls.transform, new Vector3(0.2f, 0, 0));
            b.ls.grref2 = Part("RightRef2", b.ls.transform, new Vector3(0.2f, -1, 0));
            b.ls.glref1 = Part("LeftRef1", b.ls.transform, new Vector3(-0.2f, 0, 0));
            b.ls.glref2 = Part("LeftRef2", b.ls.transform, new Vector3(-0.2f, -1, 0));
            b.ledr = Shape("RightLed", t, new Vector3(0.2f, 0.6f, 0.5f), "led", Color.black);
            b.ledl = Shape("LeftLed", t, new Vector3(-0.2f, 0.6f, 0.5f), "led", Color.black);
            b.vlr = Part("Beam", b.ledr.transform, Vector3.zero).AddComponent<VolumetricLightBeam>();
            b.vll = Part("Beam", b.ledl.transform, Vector3.zero).AddComponent<VolumetricLightBeam>();
            Shape("Body", t, new Vector3(0, 0.4f, 0), "body", new Color(0.2f, 0.4f, 0.8f));
            // the I/O panel: shown while running ("when run"), and its always-shown part
            Transform w = Panel(t, out b.whenrun, out b.autoimage, out b.manualimage, out b.sclm, out b.scrm, out b.tlm, out b.trm);
            b.lled = Build.Add<Image>("LeftLed", w);
            b.rled = Build.Add<Image>("RightLed", w);
            b.usdistance = Build.Slider("Distance", w, 0, 400, 400);
            b.textdistance = Build.Text("DistanceText", w, "");
            b.rlinesensor = Build.Object("RightLine", w, typeof(RectTransform));
            b.llinesensor = Build.Object("LeftLine", w, typeof(RectTransform));
            b.anytime = Build.Object("Anytime", w.parent, typeof(RectTransform));
            b.bodycolor = Build.Button("BodyColor", b.anytime.transform, null, b.setbodycolor).GetComponent<Image>();
            return t.gameObject;
        }

        // a robot at the origin facing +z: its script on a system whose I/O panel is monitored
        static T Robot<T>(string name, string displayname) where T : Component
        {
            GameObject o = Build.Object(name);
            SystemParts(o, displayname).monitoredios = true;
            return o.AddComponent<T>();
        }

        static GameObject Part(string name, Transform parent, Vector3 position, params System.Type[] components)
        {
            GameObject g = Build.Object(name, parent, components);
            g.transform.localPosition = position;
            return g;
        }

        // a wheel at X on the axle, its hinge motor on
        static HingeJoint Wheel(string name, Transform robot, float x)
        {
            HingeJoint h = Part(name, robot, new Vector3(x, 0.3f, 0), typeof(HingeJoint)).GetComponent<HingeJoint>();
            h.useMotor = true;
            h.motor = new JointMotor { force = 100 };
            return h;
        }

        // a distance sensor's two reference points: the ray goes from the first through the second
        static void Refs(Transform sensor, out GameObject ref1, out GameObject ref2)
        {
            ref1 = Part("Ref1", sensor, Vector3.zero);
            ref2 = Part("Ref2", sensor, Vector3.forward);
        }

        // the robot's I/O panel and its part shown while running ("when run"): auto/manual marks, the motors' bars
        // and powers; returns the "when run" part
        static Transform Panel(Transform robot, out GameObject whenrun, out GameObject auto, out GameObject manual, out Scrollbar l, out Scrollbar r, out Text tl, out Text tr)
        {
            whenrun = Build.Object("WhenRun", Build.Object("Panel", robot, typeof(RectTransform)).transform, typeof(RectTransform));
            Transform w = whenrun.transform;
            auto = Build.Add<Image>("Auto", w).gameObject;
            manual = Build.Add<Image>("Manual", w).gameObject;
            l = Build.Add<Scrollbar>("LeftMotor", w);
            r = Build.Add<Scrollbar>("RightMotor", w);
            tl = Build.Text("LeftPower", w, "");
            tr = Build.Text("RightPower", w, "");
            return w;
        }

        // a visible part with its own material (the name mbot looks for, e.g. "body")
        static Renderer Shape(string name, Transform parent, Vector3 position, string material, Color color)
        {
            Renderer r = Part(name, parent, position, typeof(MeshRenderer)).GetComponent<Renderer>();
            r.sharedMaterial = new Material(Shader.Find("Standard")) { name = material, color = color };
            return r;
        }
    }
}
