// Stand-in for Unity's textures: Texture, Texture2D (pixels, PNG LoadImage/EncodeToPNG, PackTextures, ReadPixels),
// RenderTexture and Sprite (Unity is not available here). A renderer is not rebuilt: nothing is drawn on screen,
// but textures hold real pixels, row 0 at the bottom as in Unity.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    // The data of a texture (Texture and Texture2D declare no field: lands.cs reflects over them). 8-bit formats keep
    // Color32 pixels, float formats and render textures keep Color pixels.
    internal sealed class TextureState : ICloneable
    {
        internal int w, h, mips = 1;
        internal TextureFormat format = TextureFormat.RGBA32;
        internal Color32[] p8;
        internal Color[] pf;
        internal TextureWrapMode wrapU, wrapV;
        internal FilterMode filter = FilterMode.Bilinear;
        internal bool readable = true, linear;
        internal RenderTextureReadWrite rw;

        public object Clone()
        {
            TextureState r = (TextureState)MemberwiseClone();
            r.p8 = (Color32[])p8?.Clone(); r.pf = (Color[])pf?.Clone();
            return r;
        }

        internal static bool isfloat(TextureFormat f) { return f >= TextureFormat.RHalf && f <= TextureFormat.RGBAFloat; }
        internal static int mipcount(int w, int h) { int m = 1; for (int s = Math.Max(w, h); s > 1; s >>= 1) m++; return m; }
        // new storage for w×h pixels of the format, filled with c
        internal void alloc(int width, int height, TextureFormat f, Color c, bool rt = false)
        {
            w = Math.Max(0, width); h = Math.Max(0, height); format = f;
            if (rt || isfloat(f)) { p8 = null; pf = Enumerable.Repeat(c, w * h).ToArray(); }
            else { pf = null; p8 = Enumerable.Repeat(quantize(c), w * h).ToArray(); }
        }
        internal void setformat(TextureFormat f)
        {
            Color[] all = Enumerable.Range(0, w * h).Select(get).ToArray();
            alloc(w, h, f, Color.clear);
            for (int i = 0; i < all.Length; i++) set(i, all[i]);
        }
        Color32 quantize(Color c)
        {
            Color32 q = c;
            switch (format)
            {
                case TextureFormat.Alpha8: q.r = q.g = q.b = 255; break;
                case TextureFormat.RGB24: case TextureFormat.RGB565: case TextureFormat.DXT1: case TextureFormat.DXT1Crunched:
                case TextureFormat.ETC_RGB4: case TextureFormat.BC4: case TextureFormat.R8: case TextureFormat.R16: q.a = 255; break;
            }
            return q;
        }
        internal Color get(int i) { return pf != null ? pf[i] : p8 != null ? (Color)p8[i] : Color.clear; }
        internal void set(int i, Color c) { if (pf != null) pf[i] = c; else if (p8 != null) p8[i] = quantize(c); }
        internal Color at(int x, int y) { return get(y * w + x); }

        static int wrap(int i, int n, TextureWrapMode m)
        {
            if (n <= 0) return 0;
            switch (m)
            {
                case TextureWrapMode.Repeat: return ((i % n) + n) % n;
                case TextureWrapMode.Mirror: { int p = ((i % (2 * n)) + 2 * n) % (2 * n); return p < n ? p : 2 * n - 1 - p; }
                case TextureWrapMode.MirrorOnce: { int p = Math.Abs(i < 0 ? i + 1 : i); return Math.Min(p, n - 1); }
                default: return Math.Max(0, Math.Min(n - 1, i));
            }
        }
        internal Color pixel(int x, int y) { return w == 0 || h == 0 ? Color.clear : at(wrap(x, w, wrapU), wrap(y, h, wrapV)); }
        // texel at uv (0..1 over the texture), bilinear unless the filter is Point
        internal Color sample(float u, float v)
        {
            float x = u * w - 0.5f, y = v * h - 0.5f;
            if (filter == FilterMode.Point) return pixel(Mathf.FloorToInt(x + 0.5f), Mathf.FloorToInt(y + 0.5f));
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
            float fx = x - x0, fy = y - y0;
            Color a = Color.LerpUnclamped(pixel(x0, y0), pixel(x0 + 1, y0), fx), b = Color.LerpUnclamped(pixel(x0, y0 + 1), pixel(x0 + 1, y0 + 1), fx);
            return Color.LerpUnclamped(a, b, fy);
        }
        // render textures get their pixels when first drawn into or read
        internal void ensure() { if (pf == null && p8 == null) alloc(w, h, format, Color.clear, true); }
    }

    public class Texture : Object
    {
        internal TextureState D { get { return (TextureState)(state ?? (state = new TextureState())); } }
        protected Texture() { }

        public virtual int width { get { return D.w; } }
        public virtual int height { get { return D.h; } }
    }

    public sealed class Texture2D : Texture
    {
        static Texture2D red, gray, lineargray, normal;
        Texture2D() : this(1, 1) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
            : this(width, height, textureFormat, mipChain ? -1 : 1, linear) { }
        // a new texture is opaque white (Unity leaves it undefined)
        public Texture2D(int width, int height, TextureFormat textureFormat, int mipCount, bool linear)
        {
            TextureState s = new TextureState { linear = linear };
            s.alloc(width, height, textureFormat, Color.white);
            s.mips = mipCount < 0 ? TextureState.mipcount(s.w, s.h) : Math.Max(1, mipCount);
            state = s;
        }

        // Unity's built-in 4×4 textures (lands.cs relies on Texture2D having such Texture2D-typed properties)
        static Texture2D builtin(ref Texture2D t, string n, Color c)
        {
            if (t == null) { t = new Texture2D(4, 4) { name = n }; t.SetPixels(Enumerable.Repeat(c, 16).ToArray()); }
            return t;
        }
        public static Texture2D redTexture { get { return builtin(ref red, "UnityRed", Color.red); } }
        public static Texture2D grayTexture { get { return builtin(ref gray, "UnityGrey", new Color(0.5f, 0.5f, 0.5f, 0.5f)); } }
        public static Texture2D linearGrayTexture { get { return builtin(ref lineargray, "UnityLinearGrey", new Color(0.5f, 0.5f, 0.5f, 0.5f)); } }
        public static Texture2D normalTexture { get { return builtin(ref normal, "UnityNormalMap", new Color(0.5f, 0.5f, 1f, 0.5f)); } }

        void readablecheck()
        {
            if (!D.readable) throw new InvalidOperationException("Texture '" + name + "' is not readable, the texture memory can not be accessed from scripts. You can make the texture readable in the Texture Import Settings.");
        }
        void block(int x, int y, int bw, int bh, int length, string what)
        {
            readablecheck();
            if (x < 0 || y < 0 || bw < 0 || bh < 0 || x + bw > D.w || y + bh > D.h) throw new ArgumentException("Texture2D." + what + ": the block is out of the texture's bounds");
            if (length < bw * bh) throw new ArgumentException("Texture2D." + what + ": size of data to be filled was larger than the size of data available");
        }

        public Color GetPixel(int x, int y) { readablecheck(); return D.pixel(x, y); }
        public Color GetPixelBilinear(float u, float v) { readablecheck(); return D.sample(u, v); }
        public Color[] GetPixels() { return GetPixels(0, 0, D.w, D.h); }
        public Color[] GetPixels(int miplevel) { return GetPixels(); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            block(x, y, blockWidth, blockHeight, int.MaxValue, "GetPixels");
            Color[] r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = D.at(x + i, y + j);
            return r;
        }
        public Color32[] GetPixels32() { return GetPixels().Select(c => (Color32)c).ToArray(); }
        public void SetPixels(Color[] colors) { SetPixels(0, 0, D.w, D.h, colors); }
        public void SetPixels(Color[] colors, int miplevel) { if (miplevel == 0) SetPixels(colors); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            block(x, y, blockWidth, blockHeight, colors?.Length ?? 0, "SetPixels");
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) D.set((y + j) * D.w + x + i, colors[j * blockWidth + i]);
        }
        public void SetPixels32(Color32[] colors) { SetPixels32(0, 0, D.w, D.h, colors); }
        public void SetPixels32(Color32[] colors, int miplevel) { if (miplevel == 0) SetPixels32(colors); }
        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
        {
            block(x, y, blockWidth, blockHeight, colors?.Length ?? 0, "SetPixels32");
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) D.set((y + j) * D.w + x + i, colors[j * blockWidth + i]);
        }
        public void Apply() { Apply(true, false); }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { if (makeNoLongerReadable) D.readable = false; }

        // DXT1 without alpha, DXT5 with it; the pixels are kept as they are
        public void Compress(bool highQuality)
        {
            TextureFormat f = D.format;
            if (f == TextureFormat.DXT1 || f == TextureFormat.DXT5) return;
            D.setformat(f == TextureFormat.RGB24 || f == TextureFormat.RGB565 ? TextureFormat.DXT1 : TextureFormat.DXT5);
        }

        // PNG only; the texture takes the image's size, RGBA32
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (!Png.decode(data, out int w, out int h, out Color32[] px)) return false;
            bool mips = D.mips > 1;
            D.alloc(w, h, TextureFormat.RGBA32, Color.clear);
            D.p8 = px;
            D.mips = mips ? TextureState.mipcount(w, h) : 1;
            D.readable = !markNonReadable;
            return true;
        }
        public byte[] EncodeToPNG()
        {
            readablecheck();
            return Png.encode(D.w, D.h, Enumerable.Range(0, D.w * D.h).Select(i => (Color32)D.get(i)).ToArray());
        }

        // Packs the textures into this texture, a square power-of-two atlas of at most maximumAtlasSize (the textures are
        // scaled down if they don't fit), copies their pixels and returns their rects in 0..1 (x, y from the bottom left).
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize) { return PackTextures(textures, padding, maximumAtlasSize, false); }
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
        {
            textures = textures ?? new Texture2D[0];
            int max = Math.Max(1, maximumAtlasSize);
            padding = Math.Max(0, padding);
            int[] w0 = textures.Select(t => t == null ? 0 : t.D.w).ToArray(), h0 = textures.Select(t => t == null ? 0 : t.D.h).ToArray();
            int[] w = null, h = null, px = null, py = null;
            int size = 0;
            for (float scale = 1f; ; scale *= 0.9f)
            {
                w = w0.Select(x => x == 0 ? 0 : Math.Max(1, (int)(x * scale))).ToArray();
                h = h0.Select(x => x == 0 ? 0 : Math.Max(1, (int)(x * scale))).ToArray();
                size = 0;
                for (int s = 1; s <= max; s *= 2)
                    if (Packer.shelves(w, h, padding, s, out px, out py)) { size = s; break; }
                if (size > 0 || w.All(x => x <= 1) && h.All(x => x <= 1)) break;
            }
            if (size == 0) { size = max; Packer.shelves(w, h, 0, int.MaxValue, out px, out py); }
            bool mips = D.mips > 1;
            D.alloc(size, size, TextureFormat.RGBA32, Color.clear);
            D.mips = mips ? TextureState.mipcount(size, size) : 1;
            Rect[] rects = new Rect[textures.Length];
            for (int i = 0; i < textures.Length; i++)
            {
                if (w[i] == 0) continue;
                TextureState s = textures[i].D;
                for (int y = 0; y < h[i]; y++)
                    for (int x = 0; x < w[i]; x++)
                    {
                        int ax = px[i] + x, ay = py[i] + y;
                        if (ax >= size || ay >= size) continue;
                        Color c = w[i] == w0[i] && h[i] == h0[i] ? s.at(x, y) : s.sample((x + 0.5f) / w[i], (y + 0.5f) / h[i]);
                        D.set(ay * size + ax, c);
                    }
                rects[i] = new Rect((float)px[i] / size, (float)py[i] / size, (float)w[i] / size, (float)h[i] / size);
            }
            D.readable = !makeNoLongerReadable;
            return rects;
        }

        // copies a rect of RenderTexture.active (bottom-left origin) to (destX, destY); the screen has no pixels: black
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture rt = RenderTexture.active;
            TextureState src = null;
            if (rt != null) { src = rt.D; src.ensure(); }
            int sx = Mathf.RoundToInt(source.x), sy = Mathf.RoundToInt(source.y), sw = Mathf.RoundToInt(source.width), sh = Mathf.RoundToInt(source.height);
            int srcw = src != null ? src.w : Screen.width, srch = src != null ? src.h : Screen.height;
            if (sx < 0 || sy < 0 || sx + sw > srcw || sy + sh > srch || destX < 0 || destY < 0 || destX + sw > D.w || destY + sh > D.h)
                Debug.LogError("Trying to read pixel out of bounds");
            for (int y = 0; y < sh; y++)
                for (int x = 0; x < sw; x++)
                {
                    int ax = sx + x, ay = sy + y, dx = destX + x, dy = destY + y;
                    if (ax < 0 || ay < 0 || ax >= srcw || ay >= srch || dx < 0 || dy < 0 || dx >= D.w || dy >= D.h) continue;
                    D.set(dy * D.w + dx, src != null ? src.at(ax, ay) : Color.black);
                }
        }
    }

    // shelf packing of w×h boxes (cells padded) into a square of side s
    internal static class Packer
    {
        internal static bool shelves(int[] w, int[] h, int pad, int s, out int[] px, out int[] py)
        {
            px = new int[w.Length]; py = new int[w.Length];
            int x = 0, y = 0, shelf = 0;
            foreach (int i in Enumerable.Range(0, w.Length).Where(i => w[i] > 0).OrderByDescending(i => h[i]).ThenByDescending(i => w[i]))
            {
                if (w[i] > s || h[i] > s) return false;
                if (x + w[i] > s) { x = 0; y += shelf; shelf = 0; }
                if (y + h[i] > s) return false;
                px[i] = x; py[i] = y;
                x += w[i] + pad;
                shelf = Math.Max(shelf, h[i] + pad);
            }
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        RenderTexture() : this(1, 1, 0) { }
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth, format, RenderTextureReadWrite.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            state = new TextureState { w = Math.Max(1, width), h = Math.Max(1, height), rw = readWrite, format = TextureFormat.RGBAFloat };
        }

        public bool Create() { D.ensure(); return true; }
        public void Release() { D.pf = null; }

        internal static void reset() { active = null; }
    }

    public sealed class Sprite : Object
    {
        Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null) { Debug.LogError("Could not create sprite: the texture is null"); return null; }
            if (rect.xMin < 0 || rect.yMin < 0 || rect.xMax > texture.width || rect.yMax > texture.height)
            {
                Debug.LogError("Could not create sprite (" + rect + ") from a " + texture.width + "x" + texture.height + " texture.");
                return null;
            }
            return new Sprite { name = texture.name };
        }
    }

    // PNG reader (colour types 0, 2, 3, 4, 6; bit depths 1 to 16; no interlace) and writer (RGBA, 8 bits)
    internal static class Png
    {
        static readonly byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static readonly uint[] crctable = Enumerable.Range(0, 256).Select(n =>
        {
            uint c = (uint)n;
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            return c;
        }).ToArray();

        static int be32(byte[] d, int p) { return d[p] << 24 | d[p + 1] << 16 | d[p + 2] << 8 | d[p + 3]; }

        internal static bool decode(byte[] d, out int w, out int h, out Color32[] px)
        {
            w = h = 0; px = null;
            if (d == null || d.Length < 8 || !d.Take(8).SequenceEqual(signature)) return false;
            int depth = 0, type = 0, interlace = 0, pos = 8;
            byte[] pal = null, trns = null;
            MemoryStream idat = new MemoryStream();
            while (pos + 8 <= d.Length)
            {
                int len = be32(d, pos), at = pos + 8;
                string kind = Encoding.ASCII.GetString(d, pos + 4, 4);
                if (len < 0 || at + len > d.Length) return false;
                if (kind == "IHDR") { w = be32(d, at); h = be32(d, at + 4); depth = d[at + 8]; type = d[at + 9]; interlace = d[at + 12]; }
                else if (kind == "PLTE") pal = d.Skip(at).Take(len).ToArray();
                else if (kind == "tRNS") trns = d.Skip(at).Take(len).ToArray();
                else if (kind == "IDAT") idat.Write(d, at, len);
                else if (kind == "IEND") break;
                pos = at + len + 4;
            }
            int channels = type == 0 || type == 3 ? 1 : type == 2 ? 3 : type == 4 ? 2 : type == 6 ? 4 : 0;
            if (w <= 0 || h <= 0 || interlace != 0 || channels == 0 || !new[] { 1, 2, 4, 8, 16 }.Contains(depth)) return false;
            if ((type == 2 || type == 4 || type == 6) && depth < 8 || type == 3 && (depth > 8 || pal == null)) return false;
            int bpp = Math.Max(1, channels * depth / 8), stride = (w * channels * depth + 7) / 8;
            byte[] raw;
            try
            {
                using (ZLibStream z = new ZLibStream(new MemoryStream(idat.ToArray()), CompressionMode.Decompress))
                using (MemoryStream o = new MemoryStream()) { z.CopyTo(o); raw = o.ToArray(); }
            }
            catch (InvalidDataException) { return false; }
            if (raw.Length < h * (stride + 1)) return false;
            byte[] img = new byte[h * stride];
            for (int y = 0; y < h; y++)
            {
                int f = raw[y * (stride + 1)], r = y * (stride + 1) + 1, o = y * stride;
                for (int x = 0; x < stride; x++)
                {
                    int a = x >= bpp ? img[o + x - bpp] : 0, b = y > 0 ? img[o - stride + x] : 0, c = x >= bpp && y > 0 ? img[o - stride + x - bpp] : 0;
                    int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                    int pred = f == 0 ? 0 : f == 1 ? a : f == 2 ? b : f == 3 ? (a + b) / 2 : f == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? b : c) : -1;
                    if (pred < 0) return false;
                    img[o + x] = (byte)(raw[r + x] + pred);
                }
            }
            int maxv = (1 << depth) - 1;
            int sample(int row, int x, int ch)
            {
                int i = x * channels + ch;
                if (depth == 16) return img[row + i * 2] << 8 | img[row + i * 2 + 1];
                if (depth == 8) return img[row + i];
                int bit = i * depth;
                return img[row + bit / 8] >> (8 - depth - bit % 8) & maxv;
            }
            byte to8(int v) { return (byte)(depth == 16 ? v >> 8 : depth == 8 ? v : v * 255 / maxv); }
            int key(int i) { return trns != null && trns.Length >= 2 * (i + 1) ? trns[2 * i] << 8 | trns[2 * i + 1] : -1; }
            px = new Color32[w * h];
            for (int y = 0; y < h; y++)
            {
                int row = y * stride;
                for (int x = 0; x < w; x++)
                {
                    Color32 c;
                    if (type == 3)
                    {
                        int i = sample(row, x, 0);
                        if (3 * i + 2 >= pal.Length) return false;
                        c = new Color32(pal[3 * i], pal[3 * i + 1], pal[3 * i + 2], trns != null && i < trns.Length ? trns[i] : (byte)255);
                    }
                    else if (type == 0 || type == 4)
                    {
                        int g = sample(row, x, 0);
                        byte a = type == 4 ? to8(sample(row, x, 1)) : g == key(0) ? (byte)0 : (byte)255;
                        c = new Color32(to8(g), to8(g), to8(g), a);
                    }
                    else
                    {
                        int r = sample(row, x, 0), g = sample(row, x, 1), b = sample(row, x, 2);
                        byte a = type == 6 ? to8(sample(row, x, 3)) : r == key(0) && g == key(1) && b == key(2) ? (byte)0 : (byte)255;
                        c = new Color32(to8(r), to8(g), to8(b), a);
                    }
                    px[(h - 1 - y) * w + x] = c;
                }
            }
            return true;
        }

        internal static byte[] encode(int w, int h, Color32[] px)
        {
            MemoryStream o = new MemoryStream();
            o.Write(signature, 0, 8);
            byte[] hdr = new byte[13];
            put32(hdr, 0, w); put32(hdr, 4, h);
            hdr[8] = 8; hdr[9] = 6;
            chunk(o, "IHDR", hdr);
            byte[] raw = new byte[h * (w * 4 + 1)];
            for (int y = 0; y < h; y++)
            {
                int r = y * (w * 4 + 1);
                raw[r] = 1; // Sub filter
                for (int x = 0; x < w; x++)
                {
                    Color32 c = px[(h - 1 - y) * w + x], p = x > 0 ? px[(h - 1 - y) * w + x - 1] : new Color32(0, 0, 0, 0);
                    raw[r + 1 + x * 4] = (byte)(c.r - p.r); raw[r + 2 + x * 4] = (byte)(c.g - p.g);
                    raw[r + 3 + x * 4] = (byte)(c.b - p.b); raw[r + 4 + x * 4] = (byte)(c.a - p.a);
                }
            }
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
            chunk(o, "IDAT", z.ToArray());
            chunk(o, "IEND", new byte[0]);
            return o.ToArray();
        }
        static void put32(byte[] d, int p, int v) { d[p] = (byte)(v >> 24); d[p + 1] = (byte)(v >> 16); d[p + 2] = (byte)(v >> 8); d[p + 3] = (byte)v; }
        static void chunk(Stream o, string kind, byte[] data)
        {
            byte[] b = new byte[data.Length + 12];
            put32(b, 0, data.Length);
            Encoding.ASCII.GetBytes(kind, 0, 4, b, 4);
            Array.Copy(data, 0, b, 8, data.Length);
            uint c = 0xFFFFFFFFu;
            for (int i = 4; i < 8 + data.Length; i++) c = crctable[(c ^ b[i]) & 0xFF] ^ (c >> 8);
            put32(b, 8 + data.Length, (int)(c ^ 0xFFFFFFFFu));
            o.Write(b, 0, b.Length);
        }
    }
}
