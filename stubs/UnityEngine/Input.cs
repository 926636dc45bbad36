// Stand-in for UnityEngine's Input, Event, KeyCode and the immediate-mode GUI (which draws nothing): Unity is not
// available here. The host sets the input state (keys, mouse, wheel) and queues key events.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public struct Touch
    {
        public Vector2 position { get; }
        public Vector2 deltaPosition { get; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static readonly bool[] buttons = new bool[3], buttonsdown = new bool[3], buttonsup = new bool[3];
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly List<Touch> touches = new List<Touch>();

        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int i) { return touches[i]; }

        public static bool GetKey(KeyCode k) { return held.Contains(k); }
        public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
        public static bool GetMouseButton(int b) { return buttons[b]; }
        public static bool GetMouseButtonDown(int b) { return buttonsdown[b]; }
        public static bool GetMouseButtonUp(int b) { return buttonsup[b]; }
        public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0f; }

        // the host's side: a key or a mouse button goes down or up, the wheel turns, for the next frame
        public static void SetKey(KeyCode k, bool pressed)
        {
            if (pressed && held.Add(k)) down.Add(k);
            if (!pressed) held.Remove(k);
            char c = k >= KeyCode.A && k <= KeyCode.Z ? (char)('a' + (k - KeyCode.A)) : k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9 ? (char)('0' + (k - KeyCode.Alpha0))
                : k >= KeyCode.Keypad0 && k <= KeyCode.Keypad9 ? (char)('0' + (k - KeyCode.Keypad0)) : k == KeyCode.Space ? ' ' : '\0';
            Event.queue.Add(new Event { type = pressed ? EventType.KeyDown : EventType.KeyUp, keyCode = k, character = pressed ? c : '\0' });
        }
        public static void SetMouseButton(int b, bool pressed)
        {
            if (pressed && !buttons[b]) buttonsdown[b] = true;
            if (!pressed && buttons[b]) buttonsup[b] = true;
            buttons[b] = pressed;
        }
        public static void SetAxis(string name, float value) { axes[name] = value; }

        internal static void endframe()
        {
            down.Clear();
            for (int i = 0; i < 3; i++) { buttonsdown[i] = false; buttonsup[i] = false; }
            axes.Remove("Mouse ScrollWheel");
        }
        internal static void reset()
        {
            held.Clear(); endframe();
            for (int i = 0; i < 3; i++) buttons[i] = false;
            axes.Clear(); touches.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12 }
    [Flags] public enum EventModifiers { None = 0, Shift = 1, Control = 2, Alt = 4, Command = 8 }

    public class Event
    {
        internal static readonly List<Event> queue = new List<Event>();
        public static Event current { get; set; }

        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public EventModifiers modifiers { get; set; }
        public bool shift { get { return (modifiers & EventModifiers.Shift) != 0; } }
        public bool control { get { return (modifiers & EventModifiers.Control) != 0; } }

        // "backspace", "return", "tab", "escape", "delete", "space", arrows as "up"/"down"/"left"/"right", or one character
        public static Event KeyboardEvent(string key)
        {
            Event e = new Event { type = EventType.KeyDown };
            switch (key)
            {
                case "backspace": e.keyCode = KeyCode.Backspace; break;
                case "return": case "enter": e.keyCode = KeyCode.Return; e.character = '\n'; break;
                case "tab": e.keyCode = KeyCode.Tab; e.character = '\t'; break;
                case "escape": e.keyCode = KeyCode.Escape; break;
                case "delete": e.keyCode = KeyCode.Delete; break;
                case "space": e.keyCode = KeyCode.Space; e.character = ' '; break;
                case "up": e.keyCode = KeyCode.UpArrow; break;
                case "down": e.keyCode = KeyCode.DownArrow; break;
                case "left": e.keyCode = KeyCode.LeftArrow; break;
                case "right": e.keyCode = KeyCode.RightArrow; break;
                default:
                    if (string.IsNullOrEmpty(key)) break;
                    e.character = key[0];
                    char c = char.ToLowerInvariant(key[0]);
                    if (c >= 'a' && c <= 'z') e.keyCode = KeyCode.A + (c - 'a');
                    else if (c >= '0' && c <= '9') e.keyCode = KeyCode.Alpha0 + (c - '0');
                    else if (c == ' ') e.keyCode = KeyCode.Space;
                    if (char.IsUpper(key[0])) e.modifiers = EventModifiers.Shift;
                    break;
            }
            return e;
        }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }
    public class GUIStyle
    {
        public GUIStyle() { }
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; } = new GUIStyleState();
    }

    // draws nothing: the labels of the last OnGUI pass are kept for the host to read
    public static class GUI
    {
        public static readonly List<string> labels = new List<string>();
        public static void Label(Rect position, string text, GUIStyle style) { labels.Add(text); }
    }
}
