// The Dash prefab (dashanddot): wheels, the front distance sensor (dashdotsensor), the head that turns
// (dashanddothead) with its eye of 12 segments (dashdoteyes), and the I/O panel that dashanddot writes. It stands at the
// origin facing +z, the scene's obstacle 20 cm ahead of its sensor.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        static GameObject Dash()
        {
            dashanddot b = Robot<dashanddot>("Dash", "Dash");
            Transform t = b.transform;
            b.lwheel = Wheel("LeftWheel", t, -0.5f);
            b.rwheel = Wheel("RightWheel", t, 0.5f);
            b.sensor = Part("Sensor", t, new Vector3(0, 0.5f, 0.5f)).AddComponent<dashdotsensor>();
            Refs(b.sensor.transform, out b.sensor.gref1, out b.sensor.gref2);
            b.head = Part("Head", t, new Vector3(0, 1, 0)).AddComponent<dashanddothead>();
            b.eyes = Part("Eye", b.head.transform, new Vector3(0, 0, 0.4f)).AddComponent<dashdoteyes>();
            b.eyes.eyes = new GameObject[12];
            for (int i = 0; i < 12; i++) b.eyes.eyes[i] = Part("Segment" + i, b.eyes.transform, Vector3.zero);
            Transform w = Panel(t, out b.whenrun, out b.autoimage, out b.manualimage, out b.sclm, out b.scrm, out b.tlm, out b.trm);
            b.anytime = Build.Object("Anytime", w.parent, typeof(RectTransform));
            b.usdistance = Build.Slider("Distance", w, 0, 400, 400);
            b.textdistance = Build.Text("DistanceText", w, "");
            b.sch = Build.Add<Scrollbar>("Head", w);
            b.th = Build.Text("HeadText", w, "");
            b.sce = Build.Add<Scrollbar>("Eye", w);
            b.te = Build.Text("EyeText", w, "");
            return t.gameObject;
        }
    }
}
