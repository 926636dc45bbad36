// Scene 4 "deviceeditor", behind the licence check (Premium only): the device editor (talsarodeviceeditor). Its prefab
// library (RLD, shown in Canvas/Library) holds the parts of example/Parts.cs, which `spawn NAME` spawns; the tree of the
// device's parts (TreeDiagram) is Canvas/Tree; the inspector (props) fills Canvas/Inspector/Scroll/Viewport/Content with
// a group header per component and a row per property, made from its models; the toolbars Canvas/Tools and
// Canvas/ItemTools (for the selected part), the load and save dialogs and the toasts Canvas/Messages/NAME.
using System.Linq;
using RLD;
using TMPro;
using TreeDiagramAndTreeList;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        static void DeviceEditorScene()
        {
            Transform canvas = Build.Canvas().transform;
            talsarodeviceeditor e = Build.Object("Main").AddComponent<talsarodeviceeditor>();
            e.xyz = e.gameObject.AddComponent<xyz>();
            SignedIn(e.xyz);
            e.DeviceTree = Build.Add<TreeDiagram>("Tree", canvas);
            e.colorpicker = Build.Object("ColorPicker", canvas, typeof(RectTransform));
            e.colorpicker.SetActive(false);
            e.library = Build.Object("Library", canvas, typeof(RectTransform));
            RTPrefabLib lib = RTPrefabLibDb.Get.CreateLib("Parts");
            foreach (GameObject part in PartPrefabs(Parts.Body)) lib.CreatePrefab(part);
            e.inspector = Inspector(canvas);
            e.inspect = e.inspector.gameObject;
            e.toolbox = Tools("Tools", canvas, ("Load", e.load), ("Save", e.save), ("Clear", e.clear), ("Play", e.play), ("Stop", e.stop), ("Quit", e.quit));
            e.toolbox2 = Tools("ItemTools", canvas, ("Delete", e.deleteitem), ("Duplicate", e.duplicate), ("Normalize", e.normalize),
                ("FitToView", e.fittoview), ("Merge", e.mergewithsubobjects));
            e.playing = Build.Object("Playing", canvas, typeof(RectTransform));
            e.playing.SetActive(false);
            e.stopped = Build.Object("Stopped", canvas, typeof(RectTransform));
            e.fileloaddlg = Dialog("LoadDialog", canvas, out e.ldd, out e.filename, e.lddvaluechange, e.loadfilenamechange);
            e.fileloadok = Build.Button("OK", e.fileloaddlg.transform, "OK", e.loadok).gameObject;
            e.deletebutton = Build.Button("Delete", e.fileloaddlg.transform, "Supprimer", e.deletefile).gameObject;
            Build.Button("Cancel", e.fileloaddlg.transform, "Annuler", e.loadcancel);
            e.filesavedlg = Dialog("SaveDialog", canvas, out e.sdd, out e.filename2, e.sddvaluechange, e.savefilenamechange);
            e.filesaveok = Build.Button("OK", e.filesavedlg.transform, "OK", e.saveok).gameObject;
            Build.Button("Cancel", e.filesavedlg.transform, "Annuler", e.savecancel);
            // the toasts in the order of talsarodeviceeditor's MSG_ numbers; a toast slides in over its height
            Transform messages = Build.Object("Messages", canvas, typeof(RectTransform)).transform;
            e.msgs = new[] { "LoadOk", "SaveOk", "LoadError", "SaveError", "Loading", "Saving", "CloneOk", "Deleting", "DeleteOk", "DeleteError" }.Select(n =>
            {
                Text t = Build.Text(n, messages, "");
                t.rectTransform.sizeDelta = new Vector2(300, 20);
                t.gameObject.SetActive(false);
                return t.gameObject;
            }).ToArray();
        }

        // the parts of a device as the prefab library holds them, the body made by BODY, under an inactive object (assets
        // are never in the scene)
        static GameObject[] PartPrefabs(System.Func<string, Transform, GameObject> body)
        {
            Transform t = Build.Object("Prefabs").transform;
            t.gameObject.SetActive(false);
            return new[] { body("Body", t), Parts.Wheel("Wheel", t), Parts.Sphere("Sphere", t), Parts.Led("Led", t, new Color32(255, 0, 0, 255)),
                Parts.RgbLed("Rgb", t), Parts.DistanceSensor("Distance", t), Parts.LineSensor("Line", t), Parts.ProximitySensor("Proximity", t),
                Parts.ColorSensor("Color", t), Parts.Geometry("Geometry", t) };
        }

        static GameObject Tools(string name, Transform canvas, params (string name, UnityAction click)[] buttons)
        {
            GameObject t = Build.Object(name, canvas, typeof(RectTransform));
            foreach (var b in buttons) Build.Button(b.name, t.transform, b.name, b.click);
            return t;
        }

        // a dialog with the device list (its items show a device's name and date), the name field and its buttons
        static GameObject Dialog(string name, Transform canvas, out TMP_Dropdown files, out InputField filename, UnityAction chosen, UnityAction named)
        {
            GameObject d = Build.Object(name, canvas, typeof(RectTransform));
            files = Build.TmpDropdown("Files", d.transform, new string[0]);
            files.onValueChanged.AddListener(i => chosen());
            files.template = Build.Object("Template", files.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            Transform content = Build.Object("Content", Build.Object("Viewport", files.template, typeof(RectTransform)).transform, typeof(RectTransform)).transform;
            Toggle item = Build.Toggle("Item", content, null);
            files.itemText = Build.TmpText("filename", item.transform, "");
            Build.TmpText("date", item.transform, "");
            files.template.gameObject.SetActive(false);
            filename = Build.Input("Name", d.transform);
            filename.onValueChanged.AddListener(s => named());
            d.SetActive(false);
            return d;
        }

        // the inspector: its rows go under Scroll/Viewport/Content (uiprop finds props four parents up); the models of a
        // group header and of the rows by props' prefab index: 0 three numbers, 1 a number, 2 a toggle, 3 and 4 a text,
        // 5 load a geometry, 6 a colour, 7 load a vignette
        static props Inspector(Transform canvas)
        {
            props p = Build.Add<props>("Inspector", canvas);
            Transform scroll = Build.Object("Scroll", p.transform, typeof(RectTransform)).transform;
            p.content = Build.Object("Content", Build.Object("Viewport", scroll, typeof(RectTransform)).transform, typeof(RectTransform));
            Transform models = Build.Object("Models", p.transform, typeof(RectTransform)).transform;
            models.gameObject.SetActive(false);
            inspectorgroup g = Build.Add<inspectorgroup>("Group", models);
            g.openclose = Build.Button("OpenClose", g.transform, null);
            g.title = Build.Text("Title", g.transform, "");
            p.groupprefab = g.gameObject;
            uiprop toggle = Row(models, "Toggle", 0), geometry = Row(models, "Geometry", 0), color = Row(models, "Color", 0), vignette = Row(models, "Vignette", 0);
            toggle.TGs = new[] { Build.Toggle("Value", toggle.transform, null) };
            toggle.TGs[0].gameObject.AddComponent<subprop>();
            Build.Button("Load", geometry.transform, "Charger la géométrie").onClick.AddPersistentListener((UnityAction)geometry.onbutton);
            Button swatch = Build.Button("Swatch", color.transform, null);
            swatch.onClick.AddPersistentListener((UnityAction)color.getcolor);
            swatch.gameObject.AddComponent<subprop>();
            color.IMs = new[] { swatch.GetComponent<Image>() };
            Build.Button("Load", vignette.transform, "Charger la vignette").onClick.AddPersistentListener((UnityAction)vignette.onbutton2);
            Build.Add<RawImage>("Vignette", vignette.transform);
            p.editprefabs = new[] { Row(models, "Vector", 3), Row(models, "Number", 1), toggle, Row(models, "Text", 1), Row(models, "Text", 1), geometry, color, vignette }
                .Select(u => u.gameObject).ToArray();
            return p;
        }

        // a row: its title and its number or text fields (X, Y, Z or Value), each with its subprop
        static uiprop Row(Transform models, string name, int fields)
        {
            uiprop u = Build.Add<uiprop>(name, models);
            u.title = Build.Text("Title", u.transform, "");
            u.IFs = new InputField[fields];
            for (int i = 0; i < fields; i++)
            {
                u.IFs[i] = Build.Add<InputField>(fields == 3 ? "XYZ"[i].ToString() : "Value", u.transform);
                // its text is the field's first Text, which props turns red for a refused value
                u.IFs[i].textComponent = Build.Text("Text", u.IFs[i].transform, "");
                u.IFs[i].gameObject.AddComponent<subprop>().id = i;
            }
            u.TGs = new Toggle[0];
            u.IMs = new Image[0];
            return u;
        }
    }
}
