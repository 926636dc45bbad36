// A device built in the device editor, as its prefab holds it: the body "Robot" (midevice) with the system's parts and
// substub, which relays the programs to the parts it is handed (gs); two wheels "Left" (named in two languages) and
// "Right", a caster ball, a green LED "Led", an RGB LED "Rgb", sensors "Distance" (ahead), "Line" and "Color" (under
// the front) and "Proximity" (behind). It stands at the origin facing +z, and the sensors see what carries msystem:
// a wall 50 cm ahead of the distance sensor, a tape under the line sensor, an orange patch under the colour sensor
// and a ball behind.
using System.Collections.Generic;
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        static GameObject Device()
        {
            GameObject o = SystemBody("Robot", null);
            Transform t = o.transform;
            t.position = new Vector3(0, 0.6f, 0);
            o.GetComponent<substub>().gs = new List<GameObject> { o,
                At(Parts.Wheel("Left", t), -0.6f, -0.3f, 0), At(Parts.Wheel("Right", t), 0.6f, -0.3f, 0),
                At(Parts.Sphere("Caster", t), 0, -0.5f, -0.35f),
                At(Parts.Led("Led", t, new Color32(0, 255, 0, 255)), -0.2f, 0.55f, 0.4f), At(Parts.RgbLed("Rgb", t), 0.2f, 0.55f, 0.4f),
                At(Parts.DistanceSensor("Distance", t), 0, 0, 0.5f), At(Parts.LineSensor("Line", t), 0.3f, -0.56f, 0.3f),
                At(Parts.ColorSensor("Color", t), -0.3f, -0.56f, 0.3f), At(Parts.ProximitySensor("Proximity", t), 0, 0, -0.8f) };
            t.Find("Left").GetComponent<misubdevice>().subdevicename = "fr:Gauche|en:Left";
            Seen("Wall", new Vector3(0, 0.6f, 1.25f), new Vector3(0.6f, 0.6f, 0.5f), Color.gray);
            Seen("Tape", new Vector3(0.3f, 0.01f, 0.5f), new Vector3(0.1f, 0.02f, 1), Color.black);
            Seen("Patch", new Vector3(-0.3f, 0.01f, 0.3f), new Vector3(0.2f, 0.02f, 0.2f), new Color(0.8f, 0.4f, 0));
            Seen("Ball", new Vector3(0, 0.6f, -0.9f), Vector3.one * 0.2f, Color.white);
            return o;
        }

        // the body of a device in the simulation: a system (SystemParts) whose substub relays the programs to its parts
        static GameObject SystemBody(string name, Transform parent)
        {
            GameObject o = Parts.Body(name, parent);
            SystemParts(o, name).monitoredios = true;
            o.transform.Find("miniconsolepanel").SetAsFirstSibling();
            o.AddComponent<substub>();
            return o;
        }

        static GameObject At(GameObject g, float x, float y, float z)
        {
            g.transform.localPosition = new Vector3(x, y, z);
            return g;
        }

        static void Seen(string name, Vector3 position, Vector3 size, Color color)
        {
            GameObject g = Box(name, position, size, 0);
            g.AddComponent<msystem>();
            g.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = name, color = color };
        }
    }
}
