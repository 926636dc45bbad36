// The Codey Rocky prefab (codeyrocky): Rocky's wheels (values) and colour/IR sensor looking down at the floor
// (processsensor), Codey's LED matrix (ledmatrix) and RGB LED, and the I/O panel that codeyrocky writes. It stands at
// the origin facing +z, over an orange floor patch under its sensor.
using UnityEngine;
using UnityEngine.UI;
using VolumetricLines;

namespace Example
{
    public static partial class Scenes
    {
        static GameObject Codey()
        {
            Box("Patch", new Vector3(0, 0.005f, 0.5f), new Vector3(0.4f, 0.01f, 0.4f), 0).AddComponent<MeshRenderer>().sharedMaterial =
                new Material(Shader.Find("Standard")) { color = new Color32(255, 128, 0, 255) };
            codeyrocky b = Robot<codeyrocky>("Codey", "Codey Rocky");
            Transform t = b.transform;
            b.val = t.gameObject.AddComponent<values>();
            b.val.lwheel = Wheel("LeftWheel", t, -0.4f);
            b.val.rwheel = Wheel("RightWheel", t, 0.4f);
            b.psensor = Part("Sensor", t, new Vector3(0, 0.1f, 0.5f)).AddComponent<processsensor>();
            b.psensor.transform.localRotation = Quaternion.Euler(90, 0, 0);
            b.ledmat = Part("Display", t, new Vector3(0, 0.8f, 0.3f), typeof(TextMesh)).AddComponent<ledmatrix>();
            b.led = Shape("Led", t, new Vector3(0, 1, 0.3f), "led", Color.black).gameObject.AddComponent<VolumetricLineBehavior>();
            Transform w = Panel(t, out b.whenrun, out b.autoimage, out b.manualimage, out b.sclm, out b.scrm, out b.tlm, out b.trm);
            b.anytime = Build.Object("Anytime", w.parent, typeof(RectTransform));
            b.radialsliderrotatesensors = Build.Add<KreliStudio.UIRadialSlider>("RotateSensors", b.anytime.transform);
            b.sledr = Build.Slider("LedRed", w, 0, 1, 0);
            b.sledg = Build.Slider("LedGreen", w, 0, 1, 0);
            b.sledb = Build.Slider("LedBlue", w, 0, 1, 0);
            b.matrixtext = Build.Input("MatrixText", w);
            b.sir = Build.Slider("Ir", w, 0, 40, 0);
            b.tir = Build.Text("IrText", w, "");
            b.sl = Build.Slider("Light", w, 0, 100, 0);
            b.tl = Build.Text("LightText", w, "");
            b.sr = Build.Slider("Red", w, 0, 255, 0);
            b.tr = Build.Text("RedText", w, "");
            b.sg = Build.Slider("Green", w, 0, 255, 0);
            b.tg = Build.Text("GreenText", w, "");
            b.sb = Build.Slider("Blue", w, 0, 255, 0);
            b.tb = Build.Text("BlueText", w, "");
            return t.gameObject;
        }
    }
}
