// Stand-in for Unity's UI Dropdown (UnityEngine.UI.Dropdown): Unity is not available here. It holds its options and
// value, shows the chosen option in its caption, and Show() builds the "Dropdown List" from its template as Unity does.
// DropdownBase holds the body that it shares with TMP_Dropdown (stubs/TMPro/TMP_Dropdown.cs).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // the text and image of an option, as Dropdown.OptionData and TMP_Dropdown.OptionData hold them
    [Serializable]
    public abstract class DropdownOptionData
    {
        [SerializeField] string m_Text;
        [SerializeField] Sprite m_Image;
        public string text { get { return m_Text; } set { m_Text = value; } }
        public Sprite image { get { return m_Image; } }
    }

    // Dropdown and TMP_Dropdown, which differ only in their caption and item text (Text or TMP_Text) and option data
    public abstract class DropdownBase<TText, TOption> : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
        where TText : MaskableGraphic where TOption : DropdownOptionData, new()
    {
        [Serializable]
        public class OptionDataList
        {
            [SerializeField] List<TOption> m_Options = new List<TOption>();
            public List<TOption> options { get { return m_Options; } }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] RectTransform m_Template;
        [SerializeField] TText m_CaptionText, m_ItemText;
        [SerializeField] Image m_CaptionImage, m_ItemImage;
        [SerializeField] int m_Value;
        [SerializeField] OptionDataList m_Options = new OptionDataList();
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
        [NonSerialized] GameObject m_Dropdown;

        internal abstract void settext(TText t, string s);

        public RectTransform template { get { return m_Template; } set { m_Template = value; } }
        public TText captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }
        public TText itemText { set { m_ItemText = value; } }
        public List<TOption> options { get { return m_Options.options; } }
        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } }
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
        // as Unity's, a disabled dropdown destroys its open list
        void OnDisable() { DestroyImmediate(m_Dropdown); m_Dropdown = null; }

        public void RefreshShownValue()
        {
            TOption data = options.Count > 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)] : new TOption();
            if (m_CaptionText) settext(m_CaptionText, data.text ?? "");
            if (m_CaptionImage) { m_CaptionImage.sprite = data.image; m_CaptionImage.enabled = data.image != null; }
        }

        public void AddOptions(List<string> options) { foreach (string s in options) this.options.Add(new TOption { text = s }); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }

        static string pathof(Transform root, Transform t)
        {
            string p = null;
            for (; t != null && t != root; t = t.parent) p = p == null ? t.gameObject.name : t.gameObject.name + "/" + p;
            return t == root ? p ?? "" : null;
        }
        static Transform at(Transform root, string path) { return path == null ? null : path == "" ? root : root.Find(path); }

        // the open list: a copy of the template named "Dropdown List" beside it, with one copy of the template's item
        // (the Toggle in it) per option under the item's parent; a click on an item chooses it
        public void Show()
        {
            if (!IsActive() || !IsInteractable() || m_Dropdown != null) return;
            if (m_Template == null) { Debug.LogError("The dropdown template is not assigned."); return; }
            Toggle itemtoggle = m_Template.GetComponentInChildren<Toggle>(true);
            if (itemtoggle == null) { Debug.LogError("The dropdown template is not valid: it has no item with a Toggle."); return; }
            string itempath = pathof(m_Template, itemtoggle.transform);
            string textpath = m_ItemText != null ? pathof(itemtoggle.transform, m_ItemText.transform) : null;
            string imagepath = m_ItemImage != null ? pathof(itemtoggle.transform, m_ItemImage.transform) : null;
            GameObject list = Instantiate(m_Template.gameObject, m_Template.parent, false);
            list.name = "Dropdown List";
            list.SetActive(true);
            Transform item = at(list.transform, itempath);
            for (int i = 0; i < options.Count; i++)
            {
                GameObject copy = Instantiate(item.gameObject, item.parent, false);
                copy.name = "Item " + i + (options[i].text != null ? ": " + options[i].text : "");
                copy.SetActive(true);
                Transform label = at(copy.transform, textpath), picture = at(copy.transform, imagepath);
                if (label != null) settext((TText)label.GetComponent(m_ItemText.GetType()), options[i].text ?? "");
                if (picture != null) ((Image)picture.GetComponent(m_ItemImage.GetType())).sprite = options[i].image;
                Toggle toggle = copy.GetComponent<Toggle>();
                toggle.SetIsOnWithoutNotify(i == m_Value);
                int index = i;
                toggle.onValueChanged.AddListener(on => { value = index; Hide(); });
            }
            item.gameObject.SetActive(false);
            m_Dropdown = list;
        }
        public void Hide()
        {
            if (m_Dropdown != null) Destroy(m_Dropdown);
            m_Dropdown = null;
            if (IsActive()) Select();
        }

        public virtual void OnPointerClick(PointerEventData eventData) { Show(); }
    }

    public class Dropdown : DropdownBase<Text, Dropdown.OptionData>
    {
        [Serializable]
        public class OptionData : DropdownOptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        internal override void settext(Text t, string s) { t.text = s; }
    }
}
