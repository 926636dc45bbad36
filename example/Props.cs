// The simple systems of the simulation scene, beside its robot: a strip and a sphere (body colour), a 3-D label
// (text3d: text and colour). Each holds its msystem and its panel: the colour button that is also the swatch, and the
// label's text field.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        static void Props()
        {
            strip s = Prop("Strip", new Vector3(-3, 0.01f, 2), new Vector3(1, 0.02f, 4), typeof(BoxCollider)).AddComponent<strip>();
            s.bodycolor = Swatch(s.transform, s.setbodycolor);
            // a ball that stays put (no mass) until the user gives it one; the user may set its mass and friction
            GameObject ball = Prop("Sphere", new Vector3(3, 0.5f, 2), Vector3.one, typeof(SphereCollider), typeof(Rigidbody));
            ball.GetComponent<Rigidbody>().mass = 0;
            ball.GetComponent<Rigidbody>().isKinematic = true;
            ball.GetComponent<msystem>().cansetmass = ball.GetComponent<msystem>().cansetphysmat = true;
            sphere b = ball.AddComponent<sphere>();
            b.bodycolor = Swatch(b.transform, b.setbodycolor);
            GameObject label = Build.Object("Label");
            label.transform.position = new Vector3(0, 2, 4);
            label.AddComponent<msystem>().displayname = "Texte 3D";
            text3d t = label.AddComponent<text3d>();
            t.TM = Build.Object("Text", label.transform, typeof(MeshRenderer), typeof(TextMesh)).GetComponent<TextMesh>();
            t.textcolor = Swatch(label.transform, t.setbodycolor);
            t.IF = Build.Input("Field", t.textcolor.transform.parent);
            t.IF.onEndEdit.AddListener(v => t.settext());
        }

        static GameObject Prop(string name, Vector3 position, Vector3 size, params System.Type[] components)
        {
            GameObject g = Build.Object(name, null, components);
            g.transform.position = position;
            g.transform.localScale = size;
            g.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = name.ToLower() };
            g.AddComponent<msystem>().displayname = name;
            return g;
        }

        // the system's panel with its colour button, which shows the colour
        static Image Swatch(Transform system, UnityAction click)
        {
            return Build.Button("Color", Build.Object("Panel", system, typeof(RectTransform)).transform, null, click).GetComponent<Image>();
        }
    }
}
