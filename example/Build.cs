// Small makers for the scenes' objects, as the Unity editor would create them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

namespace Example
{
    public static class Build
    {
        public static GameObject Object(string name, Transform parent = null, params Type[] components)
        {
            GameObject g = new GameObject(name, components);
            if (parent != null) g.transform.SetParent(parent, false);
            return g;
        }

        public static T Add<T>(string name, Transform parent) where T : Component
        {
            return Object(name, parent, typeof(RectTransform)).AddComponent<T>();
        }

        public static Text Text(string name, Transform parent, string text)
        {
            Text t = Add<Text>(name, parent);
            t.text = text;
            return t;
        }

        public static TMP_Text TmpText(string name, Transform parent, string text)
        {
            TextMeshProUGUI t = Add<TextMeshProUGUI>(name, parent);
            t.text = text;
            return t;
        }

        public static Button Button(string name, Transform parent, string label, UnityAction click = null)
        {
            Button b = Add<Button>(name, parent);
            b.gameObject.AddComponent<Image>();
            if (label != null) Text("Text", b.transform, label);
            if (click != null) b.onClick.AddListener(click);
            return b;
        }

        public static Dropdown Dropdown(string name, Transform parent, IEnumerable<string> options, UnityAction<int> changed = null)
        {
            Dropdown d = Add<Dropdown>(name, parent);
            d.captionText = Text("Label", d.transform, "");
            foreach (string o in options) d.options.Add(new Dropdown.OptionData(o));
            d.RefreshShownValue();
            if (changed != null) d.onValueChanged.AddListener(changed);
            return d;
        }

        public static TMP_Dropdown TmpDropdown(string name, Transform parent, IEnumerable<string> options)
        {
            TMP_Dropdown d = Add<TMP_Dropdown>(name, parent);
            d.captionText = TmpText("Label", d.transform, "");
            foreach (string o in options) d.options.Add(new TMP_Dropdown.OptionData(o));
            d.RefreshShownValue();
            return d;
        }

        public static InputField Input(string name, Transform parent, string placeholder = "")
        {
            InputField f = Add<InputField>(name, parent);
            f.placeholder = Text("Placeholder", f.transform, placeholder);
            f.textComponent = Text("Text", f.transform, "");
            return f;
        }

        public static TMP_InputField TmpInput(string name, Transform parent, string placeholder = "")
        {
            TMP_InputField f = Add<TMP_InputField>(name, parent);
            f.placeholder = TmpText("Placeholder", f.transform, placeholder);
            f.textComponent = TmpText("Text", f.transform, "");
            return f;
        }

        public static Toggle Toggle(string name, Transform parent, string label, bool on = false)
        {
            Toggle t = Add<Toggle>(name, parent);
            if (label != null) Text("Label", t.transform, label);
            t.isOn = on;
            return t;
        }

        public static Slider Slider(string name, Transform parent, float min, float max, float value)
        {
            Slider s = Add<Slider>(name, parent);
            s.minValue = min;
            s.maxValue = max;
            s.value = value;
            return s;
        }

        public static GameObject Canvas(string name = "Canvas")
        {
            // the event system first: the focused field takes the frame's keys before the scene's scripts read them
            if (UnityEngine.EventSystems.EventSystem.current == null)
                Object("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
            return Object(name, null, typeof(RectTransform));
        }
    }
}
