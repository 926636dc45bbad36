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
            GameObject o = Build.Object("Mbot");
            Transform t = o.transform;
            SystemParts(o, "mBot").monitoredios = true;
            mbot b = o.AddComponent<mbot>();
            b.lwheel = Part("LeftWheel", t, new Vector3(-0.5f, 0.3f, 0), typeof(HingeJoint)).GetComponent<HingeJoint>();
            b.rwheel = Part("RightWheel", t, new Vector3(0.5f, 0.3f, 0), typeof(HingeJoint)).GetComponent<HingeJoint>();
            foreach (HingeJoint h in new[] { b.lwheel, b.rwheel })
            {
                h.useMotor = true;
                h.motor = new JointMotor { force = 100 };
            }
            b.us = Part("Ultrasonic", t, new Vector3(0, 0.5f, 0.5f)).AddComponent<mbotussensor>();
            b.us.gref1 = Part("Ref1", b.us.transform, Vector3.zero);
            b.us.gref2 = Part("Ref2", b.us.transform, Vector3.forward);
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
            Transform panel = Build.Object("Panel", t, typeof(RectTransform)).transform;
            b.whenrun = Build.Object("WhenRun", panel, typeof(RectTransform));
            Transform w = b.whenrun.transform;
            b.autoimage = Build.Add<Image>("Auto", w).gameObject;
            b.manualimage = Build.Add<Image>("Manual", w).gameObject;
            b.sclm = Build.Add<Scrollbar>("LeftMotor", w);
            b.scrm = Build.Add<Scrollbar>("RightMotor", w);
            b.tlm = Build.Text("LeftPower", w, "");
            b.trm = Build.Text("RightPower", w, "");
            b.lled = Build.Add<Image>("LeftLed", w);
            b.rled = Build.Add<Image>("RightLed", w);
            b.usdistance = Build.Slider("Distance", w, 0, 400, 400);
            b.textdistance = Build.Text("DistanceText", w, "");
            b.rlinesensor = Build.Object("RightLine", w, typeof(RectTransform));
            b.llinesensor = Build.Object("LeftLine", w, typeof(RectTransform));
            b.anytime = Build.Object("Anytime", panel, typeof(RectTransform));
            b.bodycolor = Build.Add<Image>("BodyColor", b.anytime.transform);
            return o;
        }

        static GameObject Part(string name, Transform parent, Vector3 position, params System.Type[] components)
        {
            GameObject g = Build.Object(name, parent, components);
            g.transform.localPosition = position;
            return g;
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
