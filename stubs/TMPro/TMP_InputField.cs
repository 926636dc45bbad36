// Stand-in for TextMesh Pro's input field (TMPro.TMP_InputField): Unity is not available here. It holds its text and
// caret, types key events at the caret as TMP does (ProcessEvent, or the frame's key events while it is focused), and
// shows its text in its textComponent followed by TMP's zero-width space.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, IUpdateSelectedHandler, IPointerClickHandler, ISubmitHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum CharacterValidation { None, Digit, Integer, Decimal, Alphanumeric, Name, Regex, EmailAddress, CustomValidator }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }

        [SerializeField] protected RectTransform m_TextViewport;
        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] ContentType m_ContentType;
        [SerializeField] InputType m_InputType;
        [SerializeField] char m_AsteriskChar = '*';
        [SerializeField] LineType m_LineType;
        [SerializeField] CharacterValidation m_CharacterValidation;
        [SerializeField] int m_CharacterLimit;
        [SerializeField] bool m_ReadOnly, m_RichText = true, m_OnFocusSelectAll = true, m_ResetOnDeActivation = true, m_RestoreOriginalTextOnEscape = true, m_ShouldActivateOnSelect = true;
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent(), m_OnSubmit = new SubmitEvent();
        [SerializeField] SelectionEvent m_OnSelect = new SelectionEvent(), m_OnDeselect = new SelectionEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] protected string m_Text = "";
        [NonSerialized] OnValidateInput m_OnValidateInput;
        [NonSerialized] int m_Caret, m_Anchor;
        [NonSerialized] bool m_AllowInput, m_WasCanceled;
        [NonSerialized] string m_OriginalText = "";

        public RectTransform textViewport { get { return m_TextViewport; } set { m_TextViewport = value; } }
        public TMP_Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; } }
        public float pointSize
        {
            get { return m_TextComponent != null ? m_TextComponent.fontSize : 0; }
            set { if (m_TextComponent != null) m_TextComponent.fontSize = value; }
        }
        public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; enforce(); UpdateLabel(); } }
        public InputType inputType { get { return m_InputType; } set { m_InputType = value; m_ContentType = ContentType.Custom; UpdateLabel(); } }
        public LineType lineType { get { return m_LineType; } set { m_LineType = value; if (m_ContentType != ContentType.Standard && m_ContentType != ContentType.Autocorrected) m_ContentType = ContentType.Custom; } }
        public CharacterValidation characterValidation { get { return m_CharacterValidation; } set { m_CharacterValidation = value; m_ContentType = ContentType.Custom; } }
        public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Math.Max(0, value); SetText(m_Text, true); } }
        public char asteriskChar { get { return m_AsteriskChar; } set { m_AsteriskChar = value; UpdateLabel(); } }
        public bool readOnly { get { return m_ReadOnly; } set { m_ReadOnly = value; } }
        public bool richText { get { return m_RichText; } set { m_RichText = value; if (m_TextComponent != null) m_TextComponent.richText = value; } }
        public bool onFocusSelectAll { get { return m_OnFocusSelectAll; } set { m_OnFocusSelectAll = value; } }
        public bool resetOnDeActivation { get { return m_ResetOnDeActivation; } set { m_ResetOnDeActivation = value; } }
        public bool restoreOriginalTextOnEscape { get { return m_RestoreOriginalTextOnEscape; } set { m_RestoreOriginalTextOnEscape = value; } }
        public bool shouldActivateOnSelect { get { return m_ShouldActivateOnSelect; } set { m_ShouldActivateOnSelect = value; } }
        public bool multiLine { get { return m_LineType != LineType.SingleLine; } }
        public OnValidateInput onValidateInput { get { return m_OnValidateInput; } set { m_OnValidateInput = value; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public SubmitEvent onSubmit { get { return m_OnSubmit; } set { m_OnSubmit = value; } }
        public SelectionEvent onSelect { get { return m_OnSelect; } set { m_OnSelect = value; } }
        public SelectionEvent onDeselect { get { return m_OnDeselect; } set { m_OnDeselect = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public bool isFocused { get { return m_AllowInput; } }
        public bool wasCanceled { get { return m_WasCanceled; } }

        public string text { get { return m_Text; } set { SetText(value, true); } }
        public void SetTextWithoutNotify(string input) { SetText(input, false); }
        // no rich text editing here: caret (character) and string positions are the same
        public int caretPosition { get { return m_Caret; } set { m_Caret = m_Anchor = clamp(value); } }
        public int stringPosition { get { return m_Caret; } set { caretPosition = value; } }
        public int selectionAnchorPosition { get { return m_Anchor; } set { m_Anchor = clamp(value); } }
        public int selectionFocusPosition { get { return m_Caret; } set { m_Caret = clamp(value); } }
        public int selectionStringAnchorPosition { get { return m_Anchor; } set { m_Anchor = clamp(value); } }
        public int selectionStringFocusPosition { get { return m_Caret; } set { m_Caret = clamp(value); } }
        int clamp(int p) { return Mathf.Clamp(p, 0, m_Text.Length); }
        public void MoveTextStart(bool shift) { m_Caret = 0; if (!shift) m_Anchor = 0; }
        public void MoveTextEnd(bool shift) { m_Caret = m_Text.Length; if (!shift) m_Anchor = m_Caret; }

        void enforce()
        {
            switch (m_ContentType)
            {
                case ContentType.Standard: m_InputType = InputType.Standard; m_CharacterValidation = CharacterValidation.None; return;
                case ContentType.Autocorrected: m_InputType = InputType.AutoCorrect; m_CharacterValidation = CharacterValidation.None; return;
                case ContentType.Custom: return;
            }
            m_LineType = LineType.SingleLine;
            m_InputType = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin ? InputType.Password : InputType.Standard;
            m_CharacterValidation = m_ContentType == ContentType.Pin ? CharacterValidation.Digit
                : m_ContentType == ContentType.IntegerNumber ? CharacterValidation.Integer
                : m_ContentType == ContentType.DecimalNumber ? CharacterValidation.Decimal
                : m_ContentType == ContentType.Alphanumeric ? CharacterValidation.Alphanumeric
                : m_ContentType == ContentType.Name ? CharacterValidation.Name
                : m_ContentType == ContentType.EmailAddress ? CharacterValidation.EmailAddress : CharacterValidation.None;
        }

        Func<string, int, char, char> validator()
        {
            if (m_OnValidateInput != null) return (t, i, c) => m_OnValidateInput(t, i, c);
            if (!Enum.TryParse(m_CharacterValidation.ToString(), out InputEditing.Check check) || check == InputEditing.Check.None) return null;
            return (t, i, c) => InputEditing.validate(check, t, i, c);
        }

        void SetText(string value, bool sendCallback)
        {
            string v = InputEditing.clean(value, multiLine, m_CharacterLimit, validator());
            if (v == m_Text) return;
            m_Text = v;
            m_Caret = clamp(m_Caret);
            m_Anchor = clamp(m_Anchor);
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
            UpdateLabel();
        }

        void OnEnable() { if (m_Text == null) m_Text = ""; UpdateLabel(); }
        void OnDisable() { DeactivateInputField(); }

        public void ForceLabelUpdate() { UpdateLabel(); }
        protected void UpdateLabel()
        {
            if (m_TextComponent != null)
                m_TextComponent.text = (m_InputType == InputType.Password ? new string(m_AsteriskChar, m_Text.Length) : m_Text) + "\u200B";
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }

        // focus: the field takes typing (its text selected when onFocusSelectAll)
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable() || m_AllowInput) return;
            EventSystem es = EventSystem.current;
            if (es != null && es.currentSelectedGameObject != gameObject && !es.alreadySelecting) es.SetSelectedGameObject(gameObject);
            m_AllowInput = true;
            m_OriginalText = m_Text;
            m_WasCanceled = false;
            if (m_OnFocusSelectAll) { m_Anchor = 0; m_Caret = m_Text.Length; }
            UpdateLabel();
        }

        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!m_AllowInput) return;
            m_AllowInput = false;
            if (IsInteractable())
            {
                if (m_WasCanceled && m_RestoreOriginalTextOnEscape) text = m_OriginalText;
                if (m_ResetOnDeActivation) m_Caret = m_Anchor = 0;
                m_OnEndEdit.Invoke(m_Text);
            }
            UpdateLabel();
        }

        public void ProcessEvent(Event e) { apply(e); }

        // returns false once the key ended the edit
        bool apply(Event e)
        {
            string t = m_Text;
            int caret = m_Caret, anchor = m_Anchor;
            var r = InputEditing.key(e, ref t, ref caret, ref anchor, multiLine, m_LineType == LineType.MultiLineNewline, m_ReadOnly, m_CharacterLimit, validator());
            m_Caret = caret; m_Anchor = anchor;
            switch (r)
            {
                case InputEditing.Result.Changed:
                    m_Text = t;
                    m_OnValueChanged.Invoke(m_Text);
                    UpdateLabel();
                    break;
                case InputEditing.Result.Finish:
                    m_OnSubmit.Invoke(m_Text);
                    DeactivateInputField();
                    return false;
                case InputEditing.Result.Cancel:
                    m_WasCanceled = true;
                    DeactivateInputField();
                    return false;
            }
            return true;
        }

        // while focused, the frame's key events type into the field
        public virtual void OnUpdateSelected(BaseEventData eventData)
        {
            if (!m_AllowInput) return;
            foreach (Event e in Event.queue.ToArray())
                if (e.type == EventType.KeyDown && !apply(e)) break;
            eventData.Use();
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            m_OnSelect.Invoke(m_Text);
            if (m_ShouldActivateOnSelect) ActivateInputField();
        }
        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            m_OnDeselect.Invoke(m_Text);
            base.OnDeselect(eventData);
        }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) ActivateInputField();
        }
        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (IsActive() && IsInteractable() && !m_AllowInput) ActivateInputField();
        }
    }
}
