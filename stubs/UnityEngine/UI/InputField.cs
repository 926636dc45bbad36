// Stand-in for Unity's UI InputField (UnityEngine.UI.InputField): Unity is not available here. It holds its text and
// caret, types key events at the caret as Unity does (ProcessEvent, or the frame's key events while it is focused), and
// shows its text in its textComponent. InputFieldBase holds the body that it shares with TMP_InputField
// (stubs/TMPro/TMP_InputField.cs).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // typing, shared by InputField and TMP_InputField
    internal static class InputEditing
    {
        internal enum Check { None, Digit, Integer, Decimal, Alphanumeric, Name, EmailAddress }
        internal enum Result { None, Changed, Moved, Finish, Cancel }

        internal static char validate(Check check, string text, int pos, char c)
        {
            switch (check)
            {
                case Check.Digit: return char.IsDigit(c) ? c : '\0';
                case Check.Integer:
                    if (char.IsDigit(c)) return pos == 0 && text.StartsWith("-") ? '\0' : c;
                    return c == '-' && pos == 0 && !text.StartsWith("-") ? c : '\0';
                case Check.Decimal:
                    if (char.IsDigit(c)) return pos == 0 && text.StartsWith("-") ? '\0' : c;
                    if (c == '-') return pos == 0 && !text.StartsWith("-") ? c : '\0';
                    return (c == '.' || c == ',') && text.IndexOf('.') < 0 && text.IndexOf(',') < 0 ? c : '\0';
                case Check.Alphanumeric: return char.IsLetterOrDigit(c) ? c : '\0';
                case Check.Name: return char.IsLetter(c) || c == ' ' || c == '\'' || c == '-' ? c : '\0';
                case Check.EmailAddress: return char.IsLetterOrDigit(c) || "@.!#$%&'*+-/=?^_`{|}~".IndexOf(c) >= 0 ? c : '\0';
            }
            return c;
        }

        // the text a setter stores: no newline in a single-line field, validated, cut to the limit
        internal static string clean(string value, bool multiline, int limit, Func<string, int, char, char> validator)
        {
            value = (value ?? "").Replace("\0", "");
            if (!multiline) value = value.Replace("\n", "").Replace("\t", "");
            if (validator != null)
            {
                string r = "";
                foreach (char c in value)
                {
                    if (limit > 0 && r.Length >= limit) break;
                    char v = validator(r, r.Length, c);
                    if (v != '\0') r += v;
                }
                return r;
            }
            return limit > 0 && value.Length > limit ? value.Substring(0, limit) : value;
        }

        static int linestart(string t, int p) { return p <= 0 ? 0 : t.LastIndexOf('\n', p - 1) + 1; }
        static int lineend(string t, int p) { int i = t.IndexOf('\n', p); return i < 0 ? t.Length : i; }

        // one key press at the caret (the selection runs from anchor to caret), as typing does
        internal static Result key(Event e, ref string text, ref int caret, ref int anchor, bool multiline, bool newlineonreturn,
            bool readOnly, int limit, Func<string, int, char, char> validator)
        {
            if (e == null || e.type != EventType.KeyDown) return Result.None;
            text = text ?? "";
            caret = Mathf.Clamp(caret, 0, text.Length);
            anchor = Mathf.Clamp(anchor, 0, text.Length);
            int a = Math.Min(caret, anchor), b = Math.Max(caret, anchor), c0 = caret;
            bool shift = e.shift, ctrl = e.control || (e.modifiers & EventModifiers.Command) != 0;
            int to = -1;
            switch (e.keyCode)
            {
                case KeyCode.Backspace:
                case KeyCode.Delete:
                    if (readOnly) return Result.None;
                    if (a == b)
                    {
                        if (e.keyCode == KeyCode.Backspace) { if (a == 0) return Result.None; a--; }
                        else { if (b >= text.Length) return Result.None; b++; }
                    }
                    text = text.Remove(a, b - a);
                    caret = anchor = a;
                    return Result.Changed;
                case KeyCode.LeftArrow: to = a != b && !shift ? a : Math.Max(0, caret - 1); break;
                case KeyCode.RightArrow: to = a != b && !shift ? b : Math.Min(text.Length, caret + 1); break;
                case KeyCode.Home: to = multiline && !ctrl ? linestart(text, caret) : 0; break;
                case KeyCode.End: to = multiline && !ctrl ? lineend(text, caret) : text.Length; break;
                case KeyCode.UpArrow:
                case KeyCode.DownArrow:
                    if (!multiline) { to = e.keyCode == KeyCode.UpArrow ? 0 : text.Length; break; }
                    int start = linestart(text, caret), col = caret - start;
                    if (e.keyCode == KeyCode.UpArrow) to = start == 0 ? 0 : Math.Min(linestart(text, start - 1) + col, start - 1);
                    else { int end = lineend(text, caret); to = end >= text.Length ? text.Length : Math.Min(end + 1 + col, lineend(text, end + 1)); }
                    break;
                case KeyCode.A:
                    if (ctrl) { anchor = 0; caret = text.Length; return Result.Moved; }
                    break;
                case KeyCode.Escape: return Result.Cancel;
                case KeyCode.Return:
                case KeyCode.KeypadEnter:
                    if (!newlineonreturn) return Result.Finish;
                    return insert('\n', ref text, ref caret, ref anchor, a, b, readOnly, limit, validator);
            }
            if (to >= 0)
            {
                caret = to;
                if (!shift) anchor = to;
                return caret != c0 || anchor != caret ? Result.Moved : Result.None;
            }
            char ch = e.character;
            if (ch == '\0' || ch == 127 || ctrl) return Result.None;
            if (ch == '\r' || ch == 3) ch = '\n';
            if (!multiline && (ch == '\t' || ch == '\n')) return Result.None;
            return insert(ch, ref text, ref caret, ref anchor, a, b, readOnly, limit, validator);
        }

        static Result insert(char ch, ref string text, ref int caret, ref int anchor, int a, int b, bool readOnly, int limit,
            Func<string, int, char, char> validator)
        {
            if (readOnly) return Result.None;
            string rest = text.Remove(a, b - a);
            if (validator != null) ch = validator(rest, a, ch);
            if (ch == '\0' || (limit > 0 && rest.Length >= limit)) return Result.None;
            text = rest.Insert(a, ch.ToString());
            caret = anchor = a + 1;
            return Result.Changed;
        }
    }

    // InputField and TMP_InputField, which differ in their text component (Text or TMP_Text), the text it shows, their
    // character validations and what TMP adds around them
    public abstract class InputFieldBase<TText, TValidation> : Selectable, IUpdateSelectedHandler, IPointerClickHandler, ISubmitHandler
        where TText : MaskableGraphic where TValidation : struct, Enum
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected TText m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] ContentType m_ContentType;
        [SerializeField] InputType m_InputType;
        [SerializeField] char m_AsteriskChar = '*';
        [SerializeField] LineType m_LineType;
        [SerializeField] TValidation m_CharacterValidation;
        [SerializeField] int m_CharacterLimit;
        [SerializeField] bool m_ReadOnly;
        [SerializeField] private protected bool m_ShouldActivateOnSelect = true;
        // TMP_InputField's settings; Unity's InputField keeps them on
        [SerializeField] private protected bool m_OnFocusSelectAll = true, m_ResetOnDeActivation = true, m_RestoreOriginalTextOnEscape = true;
        [SerializeField] SubmitEvent m_OnSubmit = new SubmitEvent(), m_OnEndEdit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] protected string m_Text = "";
        [NonSerialized] OnValidateInput m_OnValidateInput;
        [NonSerialized] private protected int m_Caret, m_Anchor;
        [NonSerialized] bool m_AllowInput, m_WasCanceled;
        [NonSerialized] string m_OriginalText = "";

        // the text component shows s
        internal abstract void label(string s);
        // the validation a content type sets
        internal abstract TValidation validationof(ContentType c);

        public TText textComponent { get { return m_TextComponent; } set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { set { m_Placeholder = value; } }
        public ContentType contentType { set { m_ContentType = value; enforce(); UpdateLabel(); } }
        public LineType lineType { set { m_LineType = value; if (m_ContentType != ContentType.Standard && m_ContentType != ContentType.Autocorrected) m_ContentType = ContentType.Custom; } }
        public bool readOnly { set { m_ReadOnly = value; } }
        public bool multiLine { get { return m_LineType != LineType.SingleLine; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } }

        public string text { get { return m_Text; } set { SetText(value, true); } }
        public int caretPosition { get { return m_Caret; } set { m_Caret = m_Anchor = clamp(value); } }
        public int selectionAnchorPosition { get { return m_Anchor; } set { m_Anchor = clamp(value); } }
        public int selectionFocusPosition { get { return m_Caret; } set { m_Caret = clamp(value); } }
        int clamp(int p) { return Mathf.Clamp(p, 0, m_Text.Length); }

        void enforce()
        {
            switch (m_ContentType)
            {
                case ContentType.Standard: m_InputType = InputType.Standard; break;
                case ContentType.Autocorrected: m_InputType = InputType.AutoCorrect; break;
                case ContentType.Custom: return;
                default:
                    m_LineType = LineType.SingleLine;
                    m_InputType = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin ? InputType.Password : InputType.Standard;
                    break;
            }
            m_CharacterValidation = validationof(m_ContentType);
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
            if (m_TextComponent != null) label(m_InputType == InputType.Password ? new string(m_AsteriskChar, m_Text.Length) : m_Text);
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

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) ActivateInputField();
        }
    }

    public class InputField : InputFieldBase<Text, InputField.CharacterValidation>
    {
        public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }

        internal override void label(string s) { m_TextComponent.text = s; }
        internal override CharacterValidation validationof(ContentType c)
        {
            return c == ContentType.IntegerNumber || c == ContentType.Pin ? CharacterValidation.Integer
                : c == ContentType.DecimalNumber ? CharacterValidation.Decimal
                : c == ContentType.Alphanumeric ? CharacterValidation.Alphanumeric
                : c == ContentType.Name ? CharacterValidation.Name
                : c == ContentType.EmailAddress ? CharacterValidation.EmailAddress : CharacterValidation.None;
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            if (m_ShouldActivateOnSelect) ActivateInputField();
        }
        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }
    }
}
