// The host's part of a run: loads a scene, runs the frames and takes a user's actions, one command a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using SixThreeZero.UI;
using XenStudio.UI;
using SimpleFileBrowser;

namespace Example
{
    public class Session
    {
        readonly TextWriter output;
        // frames last 20 ms of real time, as some project code times itself with Environment.TickCount
        public bool pace = true;
        readonly Dictionary<string, Action<string[]>> commands = new Dictionary<string, Action<string[]>>();
        static GameObject[] hovered = new GameObject[0];

        public Session(TextWriter output)
        {
            this.output = output;
            commands["frames"] = a => Frames(int.Parse(a[1]));
            commands["click"] = a => Click(Find(a[1]));
            commands["type"] = a => Type(Find(a[1]), string.Join(" ", a.Skip(2)));
            commands["select"] = a => Select(Find(a[1]), int.Parse(a[2]));
            commands["toggle"] = a => Toggle(Find(a[1]), a[2] == "on");
            commands["slide"] = a => Slide(Find(a[1]), number(a[2]));
            // a KeyCode name (Space, UpArrow, Keypad1), or a key as Event.KeyboardEvent names it (space, up, a, 1)
            commands["key"] = a => Input.SetKey(a[1].Length > 1 && Enum.TryParse(a[1], true, out KeyCode k) ? k : Event.KeyboardEvent(a[1]).keyCode,
                a[2] == "down");
            // the open colour picker: a colour chosen with OK, or Cancel
            commands["color"] = a => { if (!(a[1] == "cancel" ? UI_ColorPicker.Cancel() : UI_ColorPicker.Pick(new Color32(byte.Parse(a[1]), byte.Parse(a[2]), byte.Parse(a[3]), 255)))) throw new InvalidOperationException("no colour picker open"); };
            commands["show"] = a => output.Write(Show(Find(a[1])));
            commands["call"] = a => Call(Find(a[1]), a[2], a[3], a.Skip(4).ToArray());
            // the button's text may have spaces: the longest run of words that names a button of an open box
            commands["answer"] = a => Enumerable.Range(1, a.Length - 1).Reverse().First(k => EasyMessageBox.Answer(string.Join(" ", a, 1, k), a.Skip(k + 1).ToArray()));
            commands["choose"] = a => FileBrowser.Choose(string.Join(" ", a.Skip(1)));
            // the pointer at X Y (pixels from the bottom left), its left button down or up, or the wheel turned by V
            commands["mouse"] = a => { Input.mousePosition = new Vector3(number(a[1]), number(a[2])); if (a[3] == "wheel") Input.SetAxis("Mouse ScrollWheel", number(a[4])); else if (a[3] != "move") Input.SetMouseButton(0, a[3] == "down"); };
            // the runtime editor (RLD): clicking a prefab of the library, an object in the scene (none: the void),
            // dragging the shown gizmo's handle, which moves the selected objects by X Y Z
            commands["spawn"] = a => Spawn(a[1]);
            commands["pick"] = a => RLD.RTObjectSelection.Get.ClickSelect(a.Length > 1 ? Find(a[1]) : null);
            commands["drag"] = a => Drag(new Vector3(number(a[1]), number(a[2]), number(a[3])));
        }

        // starts the program on a scene, by its name or index, as its first frame
        public void Start(string scene, string[] options)
        {
            Scenes.Register(options);
            if (int.TryParse(scene, out int index)) SceneManager.LoadScene(index);
            else SceneManager.LoadScene(scene);
            Execute("frames 1");
        }

        // runs one command; false when the user quits
        public bool Execute(string line)
        {
            // words; "words in quotes" make one (paths of names with spaces)
            string[] a = Regex.Matches(line, "(?<!\\S)\"(?<q>[^\"]*)\"(?!\\S)|\\S+").Select(m => m.Groups["q"].Success ? m.Groups["q"].Value : m.Value).ToArray();
            if (a.Length == 0 || a[0].StartsWith("#")) return true;
            if (a[0] == "quit") return false;
            if (!commands.TryGetValue(a[0], out Action<string[]> command)) throw new ArgumentException("unknown command: " + a[0]);
            List<EasyMessageBox> boxes = EasyMessageBox.open.ToList();
            FileBrowser dialog = FileBrowser.current;
            command(a);
            // the boxes and the file dialog that it opened, as the user sees them
            foreach (EasyMessageBox b in EasyMessageBox.open.Except(boxes))
                output.Write("box: " + b.message + " [" + string.Join(" | ", b.buttons.Where(t => t != null).Concat(b.placeholders.Select(p => "<" + p + ">"))) + "]\n");
            FileBrowser d = FileBrowser.current;
            if (d != null && d != dialog) output.Write("files: " + d.title + (d.mode == 1 ? " [" + string.Join(" | ", FileBrowserHelpers.cloudfiles) + "]" : "") + "\n");
            return true;
        }

        public void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                long start = Environment.TickCount64;
                PlayerLoop.Frame();
                long left = 20 - (Environment.TickCount64 - start);
                if (pace && left > 0) System.Threading.Thread.Sleep((int)left);
            }
        }

        static void Spawn(string name)
        {
            RLD.RTPrefabLibDb db = RLD.RTPrefabLibDb.Get;
            db.Spawn(Enumerable.Range(0, db.NumLibs).SelectMany(i => Enumerable.Range(0, db.GetLib(i).NumPrefabs).Select(db.GetLib(i).GetPrefab)).First(p => p.Name == name));
        }

        static void Drag(Vector3 d)
        {
            RLD.Gizmo g = Enum.GetValues<RLD.ObjectSelectionGizmoId>().Select(RLD.RTObjectSelectionGizmos.Get.GetGizmoById).First(x => x.IsEnabled);
            foreach (GameObject o in RLD.RTObjectSelection.Get.SelectedObjects) o.transform.position += d;
            g.DragUpdate(0);
            g.DragEnd(0);
        }

        static float number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        // a GameObject path from a root of the scene, inactive objects included; a number N that names no child is the
        // child at index N (the rows of a table)
        public static GameObject Find(string path)
        {
            string[] parts = path.Split('/');
            foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
                if (root.name == parts[0])
                {
                    Transform t = root.transform;
                    for (int i = 1; t != null && i < parts.Length; i++)
                        t = t.Find(parts[i]) ?? (int.TryParse(parts[i], out int n) && n < t.childCount ? t.GetChild(n) : null);
                    if (t != null) return t.gameObject;
                }
            throw new ArgumentException("no object at " + path);
        }

        // a public method of a component (by its class name), as an inspector button calls it, with its arguments; prints
        // what it returns
        void Call(GameObject g, string component, string method, string[] args)
        {
            Component c = g.GetComponents<Component>().First(x => x.GetType().Name == component);
            MethodInfo m = c.GetType().GetMethods().First(x => x.Name == method && x.GetParameters().Length == args.Length);
            object[] values = m.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            object r = m.Invoke(m.IsStatic ? null : c, BindingFlags.DoNotWrapExceptions, null, values, null);
            if (m.ReturnType != typeof(void)) output.WriteLine(Convert.ToString(r, CultureInfo.InvariantCulture));
        }

        // a click as the event system gives it: pointer down, up and click on the object or its first parent
        // that handles them
        // the pointer first moves onto the object: the objects it leaves get their exit event, those it enters (the object
        // and its parents) their enter event
        public static void Click(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            PointerEventData e = new PointerEventData(EventSystem.current);
            GameObject[] now = g.GetComponentsInParent<Transform>().Select(t => t.gameObject).ToArray();
            foreach (GameObject o in hovered.Except(now)) if (o) ExecuteEvents.Execute(o, e, ExecuteEvents.pointerExitHandler);
            foreach (GameObject o in now.Except(hovered)) ExecuteEvents.Execute(o, e, ExecuteEvents.pointerEnterHandler);
            hovered = now;
            ExecuteEvents.ExecuteHierarchy(g, e, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.ExecuteHierarchy(g, e, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.ExecuteHierarchy(g, e, ExecuteEvents.pointerClickHandler);
        }

        // focusing a field, typing a text over its content key by key, then leaving it
        public static void Type(GameObject g, string text)
        {
            EventSystem.current.SetSelectedGameObject(g);
            InputField f = g.GetComponent<InputField>();
            TMP_InputField t = g.GetComponent<TMP_InputField>();
            foreach (char c in text)
            {
                if (f != null) f.ProcessEvent(Event.KeyboardEvent(c.ToString()));
                else t.ProcessEvent(Event.KeyboardEvent(c.ToString()));
            }
            EventSystem.current.SetSelectedGameObject(null);
        }

        public static void Select(GameObject g, int value)
        {
            EventSystem.current.SetSelectedGameObject(g);
            Dropdown d = g.GetComponent<Dropdown>();
            if (d != null) d.value = value;
            else g.GetComponent<TMP_Dropdown>().value = value;
        }

        public static void Toggle(GameObject g, bool on)
        {
            if (g.GetComponent<Toggle>().isOn != on) Click(g);
        }

        public static void Slide(GameObject g, float value)
        {
            EventSystem.current.SetSelectedGameObject(g);
            Slider s = g.GetComponent<Slider>();
            if (s != null) s.value = value;
            else g.GetComponent<Scrollbar>().value = value;
        }

        // the object's state as a user sees it: texts, values, pose, colours, motors
        public static string Show(GameObject g)
        {
            StringBuilder b = new StringBuilder();
            void line(string k, object v) { b.Append("  ").Append(k).Append(": ").Append(Convert.ToString(v, CultureInfo.InvariantCulture)).Append('\n'); }
            b.Append(g.name).Append('\n');
            line("active", g.activeInHierarchy);
            line("position", g.transform.position);
            line("rotation", g.transform.eulerAngles);
            line("scale", g.transform.localScale);
            if (g.transform.childCount > 0) line("children", string.Join(", ", g.transform.Cast<Transform>().Select(t => t.name)));
            line("components", string.Join(", ", g.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name)));
            foreach (Component c in g.GetComponents<Component>())
            {
                switch (c)
                {
                    case Text t: line("text", t.text); break;
                    case TMP_Text t: line("text", t.text); break;
                    case InputField f: line("input", f.text); break;
                    case TMP_InputField f: line("input", f.text); break;
                    case Dropdown d: line("dropdown", d.value + " " + d.captionText?.text); break;
                    case TMP_Dropdown d: line("dropdown", d.value + " " + d.captionText?.text); break;
                    case Toggle t: line("toggle", t.isOn); break;
                    case Slider s: line("slider", s.value); break;
                    case Scrollbar s: line("scrollbar", s.value); break;
                    case Image i: line("image", (Color32)i.color); break;
                    case Renderer r: if (r.sharedMaterial != null) line("color", (Color32)r.sharedMaterial.color); break;
                    case HingeJoint h: line("motor", h.useMotor + " " + h.motor.targetVelocity + " " + h.motor.force); break;
                    case TextMesh m: line("textmesh", m.text + " " + (Color32)m.color); break;
                    case MeshFilter f: if (f.sharedMesh != null) line("mesh", f.sharedMesh.name + ", " + f.sharedMesh.vertexCount + " vertices, " + f.sharedMesh.triangles.Length / 3 + " triangles"); break;
                    case TreeDiagramAndTreeList.TreeDiagram d: foreach (var s in d.data.series) line("series " + s.id, string.Join(", ", s.dataList.Select(x => x.id + " " + x.name + (x.check ? " (selected)" : "")))); break;
                    case LODGroup l: foreach (LOD lod in l.GetLODs()) line("lod", lod.screenRelativeTransitionHeight + ": " + string.Join(", ", lod.renderers.Select(r => r.name))); break;
                    case AdvancedMergerToolkit.Merger m:
                        foreach (AdvancedMergerToolkit.MergerLOD lod in m.lods ?? new List<AdvancedMergerToolkit.MergerLOD>())
                            line("lod " + lod.lodLevel, lod.numberObjects + " objects, " + lod.numberVerticesInLod + " vertices, " + lod.numberFacesInLod + " faces");
                        line("error", AdvancedMergerToolkit.Merger.ErrorMessage);
                        break;
                    // the block canvas's last paint: each text drawn, at a mouse position 10 px into its box, at mid height
                    case display d: if (display.ge != null) foreach (var s in display.ge.Graphics.strings) line("drawn", s.text + " @ " + (int)(s.rect.X + 10) + " " + (int)(display.screenrect.Height - s.rect.Y - s.rect.Height / 2)); break;
                }
                // what a Merger made of a renderer: its material's textures, its lightmap, its skinned mesh's bones
                if (c is Renderer x && x.sharedMaterial != null && x.GetComponentInParent<AdvancedMergerToolkit.Merger>() != null)
                {
                    line("material", string.Join(", ", x.sharedMaterial.GetTexturePropertyNames().Select(p => x.sharedMaterial.GetTexture(p)).Where(t => t != null).Select(t => t.name + " " + t.width + "x" + t.height).Prepend(x.sharedMaterial.name)));
                    line("lightmap", x.lightmapIndex + " " + x.lightmapScaleOffset);
                    if (x is SkinnedMeshRenderer s && s.sharedMesh != null) line("skinned", s.sharedMesh.vertexCount + " vertices, bones " + string.Join(", ", s.bones.Select(t => t.name)));
                }
            }
            return b.ToString();
        }
    }
}
