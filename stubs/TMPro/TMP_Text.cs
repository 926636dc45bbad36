// Stand-in for TextMesh Pro's text components (TMPro: TMP_Text, TextMeshProUGUI, TMP_TextInfo): Unity is
// not available here. textInfo holds a plain monospace layout of the text (fontSize, line breaks, alignment) in the
// text's local space, as the mesh update would.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, Left = 513, Center = 514, Right = 516, Justified = 520,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032, BaselineLeft = 2049, Baseline = 2050,
        BaselineRight = 2052, MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100, CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196
    }
    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512 }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index, stringLength, lineNumber;
        public float pointSize, origin, xAdvance, ascender, baseLine, descender, scale;
        public Vector3 topLeft, bottomLeft, topRight, bottomRight;
        public bool isVisible;
        public Color32 color;
        public FontStyles style;
    }

    public struct TMP_LineInfo
    {
        public int characterCount, visibleCharacterCount, firstCharacterIndex, firstVisibleCharacterIndex, lastCharacterIndex, lastVisibleCharacterIndex;
        public float lineHeight, ascender, baseline, descender, width;
        public TextAlignmentOptions alignment;
    }

    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount, spaceCount, wordCount, lineCount, pageCount = 1;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[8];
        public TMP_LineInfo[] lineInfo = new TMP_LineInfo[2];
        public TMP_TextInfo() { }
        public TMP_TextInfo(TMP_Text textComponent) { this.textComponent = textComponent; }
        public void Clear() { characterCount = spaceCount = wordCount = lineCount = 0; pageCount = 1; }
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36;
        [SerializeField] protected FontStyles m_fontStyle;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] protected bool m_isRichText = true;
        [SerializeField] protected float m_lineSpacing, m_characterSpacing;
        [SerializeField] protected Vector4 m_margin;
        [NonSerialized] TMP_TextInfo m_textInfo;
        [NonSerialized] string m_layoutKey;

        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }

        // the layout follows the text: it is brought up to date whenever it is read
        public TMP_TextInfo textInfo { get { layout(false); return m_textInfo; } }

        void layout(bool force)
        {
            RectTransform rt = transform as RectTransform;
            Rect r = rt != null ? rt.rect : new Rect(0, 0, 0, 0);
            string key = string.Join("|", m_text, m_fontSize, (int)m_textAlignment, m_isRichText, m_lineSpacing, m_margin.x, m_margin.y, m_margin.z, m_margin.w, r.x, r.y, r.width, r.height);
            if (m_textInfo != null && key == m_layoutKey && !force) return;
            m_layoutKey = key;
            TMP_TextInfo info = m_textInfo ?? (m_textInfo = new TMP_TextInfo(this));
            info.Clear();
            List<(char c, int index)> chars = TextMetrics.chars(m_text, m_isRichText);
            float size = m_fontSize, adv = size * TextMetrics.advance, lh = size * TextMetrics.lineheight + m_lineSpacing * 0.01f * size;
            float asc = size * TextMetrics.ascender, desc = size * TextMetrics.descender;
            // lines: [first, last] character ranges and their widths
            List<(int first, int last, float width)> lines = new List<(int, int, float)>();
            float[] x = new float[chars.Count + 1], wd = new float[chars.Count + 1];
            int start = 0;
            float w = 0;
            for (int i = 0; i <= chars.Count; i++)
            {
                if (i == chars.Count || chars[i].c == '\n')
                {
                    if (i < chars.Count) x[i] = w;  // a line break sits at the end of its line, with no width
                    lines.Add((start, i < chars.Count ? i : chars.Count - 1, w));
                    start = i + 1;
                    w = 0;
                    continue;
                }
                char c = chars[i].c;
                x[i] = w;
                wd[i] = c == '\t' ? 4 * adv - (w % (4 * adv)) : c == '\u200B' || c == '\r' ? 0 : adv + m_characterSpacing * 0.01f * size;
                w += wd[i];
            }
            int h = (int)m_textAlignment & 0xFF, v = (int)m_textAlignment & 0xFF00;
            float total = lines.Count * lh;
            float top = v == 512 || v == 4096 ? r.center.y + total / 2 : v == 1024 ? r.yMin + m_margin.w + total : r.yMax - m_margin.y;
            if (info.characterInfo.Length < chars.Count + 1)
            {
                int n = 8;
                while (n < chars.Count + 1) n *= 2;
                info.characterInfo = new TMP_CharacterInfo[n];
            }
            else Array.Clear(info.characterInfo, 0, info.characterInfo.Length);
            if (info.lineInfo.Length < lines.Count) info.lineInfo = new TMP_LineInfo[lines.Count + 1];
            for (int l = 0; l < lines.Count; l++)
            {
                var line = lines[l];
                float baseline = top - asc - l * lh;
                float left = h == 2 ? r.center.x - line.width / 2 : h == 4 ? r.xMax - m_margin.z - line.width : r.xMin + m_margin.x;
                TMP_LineInfo li = new TMP_LineInfo
                {
                    firstCharacterIndex = line.first, lastCharacterIndex = line.last, characterCount = Math.Max(0, line.last - line.first + 1),
                    firstVisibleCharacterIndex = line.first, lastVisibleCharacterIndex = line.first - 1,
                    lineHeight = lh, ascender = baseline + asc, baseline = baseline, descender = baseline + desc, width = line.width, alignment = m_textAlignment
                };
                for (int i = line.first; i <= line.last && i < chars.Count; i++)
                {
                    char c = chars[i].c;
                    float x0 = left + x[i], x1 = x0 + wd[i];
                    bool visible = !char.IsWhiteSpace(c) && c != '\u200B';
                    info.characterInfo[i] = new TMP_CharacterInfo
                    {
                        character = c, index = chars[i].index, stringLength = 1, lineNumber = l, pointSize = size, scale = 1,
                        origin = x0, xAdvance = x1, ascender = baseline + asc, baseLine = baseline, descender = baseline + desc,
                        topLeft = new Vector3(x0, baseline + asc, 0), bottomLeft = new Vector3(x0, baseline + desc, 0),
                        topRight = new Vector3(x1, baseline + asc, 0), bottomRight = new Vector3(x1, baseline + desc, 0),
                        isVisible = visible, color = color, style = m_fontStyle
                    };
                    if (visible) { li.visibleCharacterCount++; li.lastVisibleCharacterIndex = i; }
                    if (c == ' ') info.spaceCount++;
                }
                info.lineInfo[l] = li;
            }
            info.characterCount = chars.Count;
            info.lineCount = lines.Count;
            info.wordCount = TextMetrics.parse(m_text, m_isRichText).Split(new[] { ' ', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries).Length;
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
