// Stand-in for TextMesh Pro's dropdown (TMPro.TMP_Dropdown): Unity is not available here. It holds its options and
// value, shows the chosen option in its caption, and Show() builds the "Dropdown List" from its template as TMP does.
// Its body is DropdownBase (stubs/UnityEngine/UI/Dropdown.cs), shared with Unity's Dropdown.
using System;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : DropdownBase<TMP_Text, TMP_Dropdown.OptionData>
    {
        [Serializable]
        public class OptionData : DropdownOptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        internal override void settext(TMP_Text t, string s) { t.text = s; }
    }
}
