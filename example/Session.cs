// The host's part of a run: loads a scene, runs the frames and takes a user's actions, one command a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

namespace Example
{
    public class Session
    {
        readonly TextWriter output;
        // frames last 20 ms of real time, as some project code times itself with Environment.TickCount
        public bool pace = true;
        readonly Dictionary<string, Action<string[]>> commands = new Dictionary<string, Action<string[]>>();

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
            commands["show"] = a => output.Write(Show(Find(a[1])));
        }

        // starts the program on a scene, by its name or index, as its first frame
        public void Start(string scene, string[] options)
        {
            Scenes.Register(options);
            if (int.TryParse(scene, out int index)) SceneManager.LoadScene(index);
            else SceneManager.LoadScene(scene);
            Frames(1);
        }

        // runs one command; false when the user quits
        public bool Execute(string line)
        {
            string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0 || a[0].StartsWith("#")) return true;
            if (a[0] == "quit") return false;
            if (!commands.TryGetValue(a[0], out Action<string[]> command)) throw new ArgumentException("unknown command: " + a[0]);
            command(a);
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

        static float number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        // a GameObject path from a root of the scene, inactive objects included
        public static GameObject Find(string path)
        {
            string[] parts = path.Split(new[] { '/' }, 2);
            foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
                if (root.name == parts[0])
                {
                    if (parts.Length == 1) return root;
                    Transform t = root.transform.Find(parts[1]);
                    if (t != null) return t.gameObject;
                }
            throw new ArgumentException("no object at " + path);
        }

        // a click as the event system gives it: pointer down, up and click on the object or its first parent
        // that handles them
        public static void Click(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            PointerEventData e = new PointerEventData(EventSystem.current);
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
                }
            }
            return b.ToString();
        }
    }
}
