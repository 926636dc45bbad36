// Stand-in for Unity's UI graphics and layout components (UnityEngine.UI: Graphic, Text, Image, RawImage,
// LayoutElement, HorizontalLayoutGroup): Unity is not available here. They hold their state; nothing is drawn or laid out.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";

        public Text() { color = new Color(50 / 255f, 50 / 255f, 50 / 255f, 1f); }

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public int fontSize { set { } }
        public override string ToString() { return m_Text; }
    }

    // a plain monospace measure of text: the stand-in has no font rasterizer
    internal static class TextMetrics
    {
        internal const float advance = 0.6f, lineheight = 1.2f, ascender = 0.8f, descender = -0.2f;
        static readonly System.Text.RegularExpressions.Regex tag = new System.Text.RegularExpressions.Regex(
            @"\G(</?(color|b|i|u|s|size|mark|sup|sub|alpha|font|material|sprite|noparse|align|voffset|indent|cspace|mspace|width|lowercase|uppercase|smallcaps|link|style|line-height|margin|pos|space)(=[^>]*)?>|<#[0-9a-fA-F]{3,8}>)",
            System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        // the shown characters with their index in the source text (rich text tags left out)
        internal static List<(char c, int index)> chars(string s, bool rich)
        {
            List<(char, int)> r = new List<(char, int)>();
            for (int i = 0; s != null && i < s.Length; i++)
            {
                if (rich && s[i] == '<')
                {
                    var m = tag.Match(s, i);
                    if (m.Success) { i += m.Length - 1; continue; }
                }
                r.Add((s[i], i));
            }
            return r;
        }
        internal static string parse(string s, bool rich) { return new string(chars(s, rich).Select(x => x.c).ToArray()); }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }

    public class LayoutElement : UIBehaviour
    {
        public float minWidth { set { } }
        public float preferredWidth { set { } }
    }

    public abstract class LayoutGroup : UIBehaviour { }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}
