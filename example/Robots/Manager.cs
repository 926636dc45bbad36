// The challenge manager (manager) and the systems it acts on: two labelled boxes, Robot1 and Robot2, each with its
// own Python program; the contact zone Target (contactmanager), in which Robot1 stands; the finishing line Finish
// (finishingline) with its two cards.
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        static GameObject Manager()
        {
            GameObject o = Build.Object("Manager", null, typeof(MeshRenderer));
            SystemParts(o, "Manager");
            o.AddComponent<manager>();
            LabelledBox("Robot1", new Vector3(-4, 0.5f, -4));
            LabelledBox("Robot2", new Vector3(4, 0.5f, 6));
            GameObject target = Box("Target", new Vector3(-4, 0.5f, -4), new Vector3(2, 1, 2), 0);
            target.GetComponent<BoxCollider>().isTrigger = true;
            target.AddComponent<msystem>().displayname = "Target";
            target.AddComponent<contactmanager>();
            GameObject finish = Build.Object("Finish");
            finish.transform.position = new Vector3(0, 0, 8);
            finish.AddComponent<msystem>().displayname = "Finish";
            finishingline f = finish.AddComponent<finishingline>();
            f.cards = new[] { Part("Card1", finish.transform, new Vector3(-1, 0.5f, 0)), Part("Card2", finish.transform, new Vector3(1, 0.5f, 0)) };
            return o;
        }

        // a system with a collider, its 3-D label (text3d) and a program that runs until it is stopped
        static void LabelledBox(string name, Vector3 position)
        {
            GameObject o = Build.Object(name, null, typeof(BoxCollider));
            o.transform.position = position;
            SystemParts(o, name).GetComponent<ipython>().prog = "while True:\n\ttime.sleep(0.5)\n";
            text3d l = o.AddComponent<text3d>();
            l.TM = Part("Label", o.transform, Vector3.up).AddComponent<TextMesh>();
            Transform panel = Build.Object("Panel", o.transform, typeof(RectTransform)).transform;
            l.textcolor = Build.Add<UnityEngine.UI.Image>("TextColor", panel);
            l.IF = Build.Input("Text", panel);
        }
    }
}
