// Stand-in for TextMesh Pro's input field (TMPro.TMP_InputField): Unity is not available here. It holds its text and
// caret, types key events at the caret as TMP does (ProcessEvent, or the frame's key events while it is focused), and
// shows its text in its textComponent followed by TMP's zero-width space. Its body is InputFieldBase
// (stubs/UnityEngine/UI/InputField.cs), shared with Unity's InputField.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : InputFieldBase<TMP_Text, TMP_InputField.CharacterValidation>
    {
        public enum CharacterValidation { None, Digit, Integer, Decimal, Alphanumeric, Name, Regex, EmailAddress, CustomValidator }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }

        [SerializeField] protected RectTransform m_TextViewport;
        [SerializeField] bool m_RichText = true;
        [SerializeField] SelectionEvent m_OnSelect = new SelectionEvent(), m_OnDeselect = new SelectionEvent();

        internal override void label(string s) { m_TextComponent.text = s + "\u200B"; }
        internal override CharacterValidation validationof(ContentType c)
        {
            return c == ContentType.Pin ? CharacterValidation.Digit
                : c == ContentType.IntegerNumber ? CharacterValidation.Integer
                : c == ContentType.DecimalNumber ? CharacterValidation.Decimal
                : c == ContentType.Alphanumeric ? CharacterValidation.Alphanumeric
                : c == ContentType.Name ? CharacterValidation.Name
                : c == ContentType.EmailAddress ? CharacterValidation.EmailAddress : CharacterValidation.None;
        }

        public RectTransform textViewport { get { return m_TextViewport; } set { m_TextViewport = value; } }
        public float pointSize
        {
            get { return m_TextComponent != null ? m_TextComponent.fontSize : 0; }
            set { if (m_TextComponent != null) m_TextComponent.fontSize = value; }
        }
        public bool richText { get { return m_RichText; } set { m_RichText = value; if (m_TextComponent != null) m_TextComponent.richText = value; } }
        public bool onFocusSelectAll { get { return m_OnFocusSelectAll; } set { m_OnFocusSelectAll = value; } }
        public bool resetOnDeActivation { get { return m_ResetOnDeActivation; } set { m_ResetOnDeActivation = value; } }
        public bool restoreOriginalTextOnEscape { get { return m_RestoreOriginalTextOnEscape; } set { m_RestoreOriginalTextOnEscape = value; } }
        public SelectionEvent onSelect { get { return m_OnSelect; } set { m_OnSelect = value; } }
        public SelectionEvent onDeselect { get { return m_OnDeselect; } set { m_OnDeselect = value; } }

        // no rich text editing here: caret (character) and string positions are the same
        public int stringPosition { get { return caretPosition; } set { caretPosition = value; } }
        public int selectionStringAnchorPosition { get { return selectionAnchorPosition; } set { selectionAnchorPosition = value; } }
        public int selectionStringFocusPosition { get { return selectionFocusPosition; } set { selectionFocusPosition = value; } }
        public void MoveTextStart(bool shift) { m_Caret = 0; if (!shift) m_Anchor = 0; }
        public void MoveTextEnd(bool shift) { m_Caret = m_Text.Length; if (!shift) m_Anchor = m_Caret; }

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
    }
}
