// Stand-in for Unity's UI Dropdown (UnityEngine.UI.Dropdown): Unity is not available here. It holds its options and
// value, shows the chosen option in its caption, and Show() builds the "Dropdown List" from its template as Unity does.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // the open list of a dropdown: a copy of the template named "Dropdown List" beside it, with one copy of the
    // template's item (the Toggle in it) per option under the item's parent; a click on an item chooses it
    internal static class DropdownList
    {
        static string pathof(Transform root, Transform t)
        {
            string p = null;
            for (; t != null && t != root; t = t.parent) p = p == null ? t.gameObject.name : t.gameObject.name + "/" + p;
            return t == root ? p ?? "" : null;
        }
        static Transform at(Transform root, string path) { return path == null ? null : path == "" ? root : root.Find(path); }

        internal static GameObject show(RectTransform template, IList<string> texts, IList<Sprite> images, int value,
            Component itemText, Component itemImage, Action<Component, string> settext, Action<Component, Sprite> setimage, Action<int> choose)
        {
            if (template == null) { Debug.LogError("The dropdown template is not assigned."); return null; }
            Toggle itemtoggle = template.GetComponentInChildren<Toggle>(true);
            if (itemtoggle == null) { Debug.LogError("The dropdown template is not valid: it has no item with a Toggle."); return null; }
            string itempath = pathof(template, itemtoggle.transform);
            string textpath = itemText != null ? pathof(itemtoggle.transform, itemText.transform) : null;
            string imagepath = itemImage != null ? pathof(itemtoggle.transform, itemImage.transform) : null;
            GameObject list = Object.Instantiate(template.gameObject, template.parent, false);
            list.name = "Dropdown List";
            list.SetActive(true);
            Transform item = at(list.transform, itempath);
            for (int i = 0; i < texts.Count; i++)
            {
                GameObject copy = Object.Instantiate(item.gameObject, item.parent, false);
                copy.name = "Item " + i + (texts[i] != null ? ": " + texts[i] : "");
                copy.SetActive(true);
                Transform label = at(copy.transform, textpath), picture = at(copy.transform, imagepath);
                if (label != null) settext(label.GetComponent(itemText.GetType()), texts[i]);
                if (picture != null) setimage(picture.GetComponent(itemImage.GetType()), images[i]);
                Toggle toggle = copy.GetComponent<Toggle>();
                toggle.SetIsOnWithoutNotify(i == value);
                int index = i;
                toggle.onValueChanged.AddListener(on => choose(index));
            }
            item.gameObject.SetActive(false);
            return list;
        }
    }

    public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            [SerializeField] Sprite m_Image;
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public OptionData(Sprite image) { m_Image = image; }
            public OptionData(string text, Sprite image) { m_Text = text; m_Image = image; }
            public string text { get { return m_Text; } set { m_Text = value; } }
            public Sprite image { get { return m_Image; } set { m_Image = value; } }
        }
        [Serializable]
        public class OptionDataList
        {
            [SerializeField] List<OptionData> m_Options = new List<OptionData>();
            public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] RectTransform m_Template;
        [SerializeField] Text m_CaptionText, m_ItemText;
        [SerializeField] Image m_CaptionImage, m_ItemImage;
        [SerializeField] int m_Value;
        [SerializeField] OptionDataList m_Options = new OptionDataList();
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
        [NonSerialized] GameObject m_Dropdown;

        public RectTransform template { get { return m_Template; } set { m_Template = value; } }
        public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }
        public Image captionImage { get { return m_CaptionImage; } set { m_CaptionImage = value; RefreshShownValue(); } }
        public Text itemText { get { return m_ItemText; } set { m_ItemText = value; } }
        public Image itemImage { get { return m_ItemImage; } set { m_ItemImage = value; } }
        public List<OptionData> options { get { return m_Options.options; } set { m_Options.options = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public int value { get { return m_Value; } set { Set(value, true); } }
        public void SetValueWithoutNotify(int input) { Set(input, false); }
        public bool IsExpanded { get { return m_Dropdown != null; } }

        void Set(int input, bool sendCallback)
        {
            if (options.Count == 0) return;
            int v = Mathf.Clamp(input, 0, options.Count - 1);
            if (v == m_Value) return;
            m_Value = v;
            RefreshShownValue();
            if (sendCallback) m_OnValueChanged.Invoke(m_Value);
        }

        protected override void Awake()
        {
            base.Awake();
            if (m_CaptionImage) m_CaptionImage.enabled = m_CaptionImage.sprite != null;
            if (m_Template) m_Template.gameObject.SetActive(false);
        }
        void Start() { RefreshShownValue(); }

        public void RefreshShownValue()
        {
            OptionData data = options.Count > 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)] : new OptionData();
            if (m_CaptionText) m_CaptionText.text = data.text ?? "";
            if (m_CaptionImage) { m_CaptionImage.sprite = data.image; m_CaptionImage.enabled = data.image != null; }
        }

        public void AddOptions(List<OptionData> options) { this.options.AddRange(options); RefreshShownValue(); }
        public void AddOptions(List<string> options) { foreach (string s in options) this.options.Add(new OptionData(s)); RefreshShownValue(); }
        public void AddOptions(List<Sprite> options) { foreach (Sprite s in options) this.options.Add(new OptionData(s)); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }

        public void Show()
        {
            if (!IsActive() || !IsInteractable() || m_Dropdown != null) return;
            m_Dropdown = DropdownList.show(m_Template, options.ConvertAll(o => o.text), options.ConvertAll(o => o.image), m_Value,
                m_ItemText, m_ItemImage, (c, s) => ((Text)c).text = s ?? "", (c, s) => ((Image)c).sprite = s,
                i => { value = i; Hide(); });
        }
        public void Hide()
        {
            if (m_Dropdown != null) Destroy(m_Dropdown);
            m_Dropdown = null;
            if (IsActive()) Select();
        }

        public virtual void OnPointerClick(PointerEventData eventData) { Show(); }
        public virtual void OnSubmit(BaseEventData eventData) { Show(); }
        public virtual void OnCancel(BaseEventData eventData) { Hide(); }
    }
}
