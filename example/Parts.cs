// The parts of a device built in the device editor, as their prefabs hold them: the part's script with its msubsystem
// (mbs; internalname: the script's name, by which lands finds the prefab), misubdevice named as the part, landsdef, a
// mesh with its collider (a trigger for the sensors), a Rigidbody where the part saves one (kinematic: the stand-in has
// no contact response, the device stands where it is put) and the part's I/O panel (msubsystem.ios) whose items
// substub moves into the device's panel. One function a part; the device editor's prefab library uses the same.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    public static class Parts
    {
        // the root of a device: midevice named NAME, and the device's panel; its first two "when run" items are the
        // manual and auto images that switch the mode (substub hangs its pointer-down handlers on them)
        public static GameObject Body(string name, Transform parent)
        {
            subbasicbody b = Part<subbasicbody>(name, parent, PrimitiveType.Cube, true);
            b.gameObject.AddComponent<midevice>().devicename = name;
            Transform w = Panel(b.gameObject, false);
            foreach (string image in new[] { "Manual", "Auto" }) Build.Add<Image>(image, w).gameObject.AddComponent<EventTrigger>();
            return b.gameObject;
        }

        // a motorised wheel turning about its hinge; its settings (motor on, at most 360 degrees/s, torque 1) stand in
        // the hinge too, where subbasicwheel.initialize reads them
        public static GameObject Wheel(string name, Transform parent)
        {
            subbasicwheel w = Part<subbasicwheel>(name, parent, PrimitiveType.Cylinder, true);
            w.usemotor = true;
            w.transform.localRotation = Quaternion.Euler(0, 0, 90);
            w.transform.localScale = new Vector3(0.6f, 0.05f, 0.6f);
            HingeJoint h = w.gameObject.AddComponent<HingeJoint>();
            h.axis = Vector3.up;
            h.useMotor = true;
            h.motor = new JointMotor { targetVelocity = 360, force = 1 };
            Transform p = Panel(w.gameObject, true);
            w.scm = Build.Add<Scrollbar>(name + "Motor", p);
            w.tm = Build.Text(name + "Power", p, "");
            return w.gameObject;
        }

        // a custom geometry under its parent: a cube until a .glb is imported into it
        public static GameObject Geometry(string name, Transform parent)
        {
            return Part<subgeometrycustom>(name, parent, PrimitiveType.Cube, false).gameObject;
        }

        // a caster ball fixed to its parent
        public static GameObject Sphere(string name, Transform parent)
        {
            subbasicsphere s = Part<subbasicsphere>(name, parent, PrimitiveType.Sphere, true);
            s.transform.localScale = Vector3.one * 0.2f;
            s.gameObject.AddComponent<FixedJoint>();
            return s.gameObject;
        }

        public static GameObject Led(string name, Transform parent, Color32 color)
        {
            subledonecolor l = Part<subledonecolor>(name, parent, PrimitiveType.Sphere, false);
            l.transform.localScale = Vector3.one * 0.15f;
            l.led = l.GetComponent<Renderer>();
            l.ledcolor = color;
            l.TG = Build.Toggle(name + "Light", Panel(l.gameObject, true), null);
            return l.gameObject;
        }

        public static GameObject RgbLed(string name, Transform parent)
        {
            subledrgb l = Part<subledrgb>(name, parent, PrimitiveType.Sphere, false);
            l.transform.localScale = Vector3.one * 0.15f;
            l.led = l.GetComponent<Renderer>();
            Transform p = Panel(l.gameObject, true);
            l.SLR = Build.Slider(name + "Red", p, 0, 1, 0);
            l.SLG = Build.Slider(name + "Green", p, 0, 1, 0);
            l.SLB = Build.Slider(name + "Blue", p, 0, 1, 0);
            return l.gameObject;
        }

        // a beam 10 cm thick reaching 1 m ahead (+z) of the sensor; it reads the distance over its length (localScale.x)
        public static GameObject DistanceSensor(string name, Transform parent)
        {
            subsensordistance s = Sensor<subsensordistance>(name, parent, 1);
            Mesh m = s.GetComponent<MeshFilter>().sharedMesh, beam = new Mesh { name = "beam" };
            beam.vertices = m.vertices.Select(v => new Vector3(v.x * 0.1f, v.y * 0.1f, v.z + 0.5f)).ToArray();
            beam.triangles = m.triangles;
            s.GetComponent<MeshFilter>().sharedMesh = s.GetComponent<MeshCollider>().sharedMesh = beam;
            Transform p = Panel(s.gameObject, true);
            s.SL = Build.Slider(name + "Reading", p, 0, 1, 1);
            s.TXT = Build.Text(name + "Text", p, "");
            return s.gameObject;
        }

        public static GameObject LineSensor(string name, Transform parent)
        {
            subsensorline s = Sensor<subsensorline>(name, parent, 0.06f);
            s.TG = Build.Toggle(name + "Seen", Panel(s.gameObject, true), null);
            return s.gameObject;
        }

        public static GameObject ProximitySensor(string name, Transform parent)
        {
            subsensorproximity s = Sensor<subsensorproximity>(name, parent, 0.5f);
            s.TG = Build.Toggle(name + "Seen", Panel(s.gameObject, true), null);
            return s.gameObject;
        }

        public static GameObject ColorSensor(string name, Transform parent)
        {
            subsensorcolor s = Sensor<subsensorcolor>(name, parent, 0.06f);
            Transform p = Panel(s.gameObject, true);
            s.SLR = Build.Slider(name + "Red", p, 0, 1, 1);
            s.SLG = Build.Slider(name + "Green", p, 0, 1, 1);
            s.SLB = Build.Slider(name + "Blue", p, 0, 1, 1);
            s.TXTR = Build.Text(name + "RedText", p, "");
            s.TXTG = Build.Text(name + "GreenText", p, "");
            s.TXTB = Build.Text(name + "BlueText", p, "");
            return s.gameObject;
        }

        // what every part holds
        static T Part<T>(string name, Transform parent, PrimitiveType shape, bool rigid) where T : MonoBehaviour
        {
            GameObject g = Build.Object(name, parent, typeof(msubsystem), typeof(misubdevice), typeof(landsdef),
                typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider));
            if (rigid) g.AddComponent<Rigidbody>().isKinematic = true;
            g.GetComponent<misubdevice>().subdevicename = name;
            GameObject shaped = GameObject.CreatePrimitive(shape);
            g.GetComponent<MeshFilter>().sharedMesh = g.GetComponent<MeshCollider>().sharedMesh = shaped.GetComponent<MeshFilter>().sharedMesh;
            Object.DestroyImmediate(shaped);
            g.GetComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = name };
            T p = g.AddComponent<T>();
            msubsystem ms = g.GetComponent<msubsystem>();
            ms.internalname = typeof(T).Name;
            typeof(T).GetField("mbs").SetValue(p, ms);
            return p;
        }

        // a sensor sees through its trigger collider, a cube of SIZE
        static T Sensor<T>(string name, Transform parent, float size) where T : MonoBehaviour
        {
            T s = Part<T>(name, parent, PrimitiveType.Cube, true);
            s.transform.localScale = Vector3.one * size;
            MeshCollider c = s.GetComponent<MeshCollider>();
            c.isTrigger = c.convex = true;
            return s;
        }

        // the part's I/O panel under a canvas of its own: "WhenRun" (returned), then "Anytime" with the part's name
        // label "(itemname)" (LABEL)
        static Transform Panel(GameObject g, bool label)
        {
            msubsystem ms = g.GetComponent<msubsystem>();
            ms.ios = Build.Object("Panel", Build.Object("Canvas", g.transform, typeof(RectTransform)).transform, typeof(RectTransform));
            ms.ios.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 40);
            Transform w = Build.Object("WhenRun", ms.ios.transform, typeof(RectTransform)).transform;
            Transform a = Build.Object("Anytime", ms.ios.transform, typeof(RectTransform)).transform;
            if (label) Build.Text("(itemname)", a, "");
            return w;
        }
    }
}
