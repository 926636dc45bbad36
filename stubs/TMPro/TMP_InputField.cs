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

        public bool onFocusSelectAll { set { m_OnFocusSelectAll = value; } }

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
