// Stand-in for TextMesh Pro's dropdown (TMPro.TMP_Dropdown): Unity is not available here. It holds its options and
// value, shows the chosen option in its caption, and Show() builds the "Dropdown List" from its template as TMP does.
// Its body is DropdownBase (stubs/UnityEngine/UI/Dropdown.cs), shared with Unity's Dropdown.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : DropdownBase<TMP_Text, TMP_Dropdown.OptionData>
    {
        [Serializable]
        public class OptionData : DropdownOptionData
        {
            [SerializeField] Color m_Color = Color.white;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(Sprite image) { this.image = image; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
            public OptionData(string text, Sprite image, Color color) { this.text = text; this.image = image; m_Color = color; }
            public Color color { get { return m_Color; } set { m_Color = value; } }
        }
        internal override void settext(TMP_Text t, string s) { t.text = s; }
    }
}
