// Stand-in for Unity's Graphics and GL (Unity is not available here); a renderer is not rebuilt: nothing is drawn on
// screen. DrawTexture copies real pixels between textures, as the Merger's atlas needs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Graphics
    {
        // The one "shader" there is: the texel at uv·_OffsetAndScale.zw + _OffsetAndScale.xy, lerped from the flat
        // normal by _LerpToDefaultNormalMap, times _ColorToUse (the parameters of the Merger's copy shaders); without
        // them a plain copy. A missing texture reads white.
        static Color shade(Texture src, Material mat, float u, float v)
        {
            if (mat != null && mat.isset("_OffsetAndScale"))
            {
                Vector4 o = mat.GetVector("_OffsetAndScale");
                u = u * o.z + o.x; v = v * o.w + o.y;
            }
            Color c = src == null ? Color.white : read(src).sample(u, v);
            if (mat == null) return c;
            if (mat.isset("_LerpToDefaultNormalMap")) c = Color.LerpUnclamped(new Color(0.5f, 0.5f, 1f, 1f), c, mat.GetFloat("_LerpToDefaultNormalMap"));
            if (mat.isset("_ColorToUse")) c *= mat.GetColor("_ColorToUse");
            return c;
        }
        static TextureState read(Texture t) { TextureState s = t.D; if (t is RenderTexture) s.ensure(); return s; }

        // fills the pixels of dst whose centres lie between x0..x1 and y0..y1 (pixel units, any order: uv 0 at x0 and
        // y0, 1 at x1 and y1)
        internal static void fill(TextureState dst, float x0, float y0, float x1, float y1, Texture src, Material mat, Vector2 scale, Vector2 offset)
        {
            dst.ensure();
            int ia = Math.Max(0, Mathf.CeilToInt(Math.Min(x0, x1) - 0.5f)), ib = Math.Min(dst.w - 1, Mathf.CeilToInt(Math.Max(x0, x1) - 0.5f) - 1);
            int ja = Math.Max(0, Mathf.CeilToInt(Math.Min(y0, y1) - 0.5f)), jb = Math.Min(dst.h - 1, Mathf.CeilToInt(Math.Max(y0, y1) - 0.5f) - 1);
            if (x1 == x0 || y1 == y0) return;
            for (int j = ja; j <= jb; j++)
                for (int i = ia; i <= ib; i++)
                {
                    float u = (i + 0.5f - x0) / (x1 - x0), v = (j + 0.5f - y0) / (y1 - y0);
                    dst.set(j * dst.w + i, shade(src, mat, u * scale.x + offset.x, v * scale.y + offset.y));
                }
        }

        // draws into RenderTexture.active through the GL pixel matrix: the rect's top (its y) gets the texture's top
        public static void DrawTexture(Rect screenRect, Texture texture, Material mat) { DrawTexture(screenRect, texture, mat, -1); }
        public static void DrawTexture(Rect screenRect, Texture texture, Material mat, int pass)
        {
            RenderTexture rt = RenderTexture.active;
            if (rt == null) return;
            Vector2 a = GL.topixel(rt, screenRect.xMin, screenRect.yMax), b = GL.topixel(rt, screenRect.xMax, screenRect.yMin);
            fill(rt.D, a.x, a.y, b.x, b.y, texture, mat, Vector2.one, Vector2.zero);
        }
    }

    // Draws nothing; keeps the pixel matrix that Graphics.DrawTexture uses, and GL.Clear clears the active texture.
    public static class GL
    {
        // (left, right, bottom, top) of the active target in matrix units; null: pixels, y down from the top
        static Vector4? matrix;
        static readonly Stack<Vector4?> stack = new Stack<Vector4?>();
        public static bool sRGBWrite { get; set; }
        public static void PushMatrix() { stack.Push(matrix); }
        public static void PopMatrix() { matrix = stack.Count > 0 ? stack.Pop() : null; }
        public static void LoadPixelMatrix(float left, float right, float bottom, float top) { matrix = new Vector4(left, right, bottom, top); }

        // matrix units to pixels of rt, y from the bottom
        internal static Vector2 topixel(RenderTexture rt, float x, float y)
        {
            Vector4 m = matrix ?? new Vector4(0, rt.width, rt.height, 0);
            return new Vector2((x - m.x) / (m.y - m.x) * rt.width, (y - m.z) / (m.w - m.z) * rt.height);
        }
        internal static void reset() { matrix = null; stack.Clear(); sRGBWrite = false; }
    }
}
