// The Tello prefab (tellodrone, dronemanage): the body with its Rigidbody pushed by the four rotors (drone), the
// propellers, the mission-pad detector below, the joysticks and the panel. It stands on the floor facing +z;
// mission pad 1 lies 1 m ahead of it.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        static GameObject Tello()
        {
            GameObject o = Build.Object("Tello", null, typeof(BoxCollider));
            Transform t = o.transform;
            t.position = new Vector3(-3, 0.3f, -3);
            o.GetComponent<BoxCollider>().size = new Vector3(1, 0.6f, 1);
            Rigidbody r = o.AddComponent<Rigidbody>();
            // the rotors' lift at rest (dronemanage's equilibrium force, 4 x 1.2017) bears its weight
            r.mass = 4 * 1.2017f / 9.81f;
            // it stays level (the visible body tilts); dronemanage frees it when it crashes
            r.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
            SystemParts(o, "Tello");
            dronemanage d = o.AddComponent<dronemanage>();
            d.audios = o.AddComponent<AudioSource>();
            // the body tilts with the moves; its material "body" takes the colour picked (tellodrone)
            d.subdrone = Shape("Body", t, Vector3.zero, "body", Color.white).gameObject;
            d.power = new float[4];
            d.motors = new drone[4];
            d.h = new GameObject[4];
            d.rh = new GameObject[4];
            for (int i = 0; i < 4; i++)
            {
                // the rotors push the body they sit on (the stand-in has no joints)
                d.motors[i] = o.AddComponent<drone>();
                d.h[i] = Part("Propeller" + i, d.subdrone.transform, new Vector3(i % 2 == 0 ? -0.4f : 0.4f, 0.3f, i < 2 ? 0.4f : -0.4f));
                d.rh[i] = Part("Blur", d.h[i].transform, Vector3.zero);
            }
            // gains: altitude (metres x 10), yaw (degrees), x and z in the drone's frame
            d.pid = new PID { pFactor = 20, iFactor = 0.1f, dFactor = 90 };
            d.pidrotation = new PID { pFactor = 2, dFactor = 0.65f };
            d.pidx = new PID { pFactor = 2, dFactor = 2 };
            d.pidz = new PID { pFactor = 2, dFactor = 2 };
            d.mpd = Part("Detector", t, new Vector3(0, -10, 0), typeof(BoxCollider)).AddComponent<mpdetector>();
            BoxCollider c = d.mpd.GetComponent<BoxCollider>();
            c.isTrigger = true;
            c.size = new Vector3(1, 20, 1);
            tellodrone b = o.AddComponent<tellodrone>();
            b.DM = d;
            Transform panel = Build.Object("Panel", t, typeof(RectTransform)).transform;
            b.whenrun = Build.Object("WhenRun", panel, typeof(RectTransform));
            Transform w = b.whenrun.transform;
            b.autoimage = Build.Add<Image>("Auto", w).gameObject;
            b.manualimage = Build.Add<Image>("Manual", w).gameObject;
            d.mpd.detectedmp = Build.Text("MissionPad", w, "");
            b.actionuis = Build.Object("Actions", w, typeof(RectTransform));
            Transform a = b.actionuis.transform;
            d.updown = Stick("UpDown", a);
            d.rotate = Stick("Rotate", a);
            d.to = Build.Add<Image>("TakeOff", a);
            b.anytime = Build.Object("Anytime", panel, typeof(RectTransform));
            b.bodycolor = Build.Button("BodyColor", b.anytime.transform, null, b.setbodycolor).GetComponent<Image>();
            Box("Mission Pad 1", new Vector3(-3, 0.005f, 7), new Vector3(2, 0.01f, 2), 0);
            return o;
        }

        // an on-screen joystick with its knob
        static Joystick Stick(string name, Transform parent)
        {
            Joystick j = Build.Add<Joystick>(name, parent);
            Build.Object("Handle", j.transform, typeof(RectTransform));
            return j;
        }
    }
}
