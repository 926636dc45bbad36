// Stand-in for the AltSDK2 asset (GDI+-like 2D drawing), not available here.
// The value types, fonts, pens, brushes and a graphics object that draws nothing but keeps its transform and clip,
// records the strings drawn and measures text.
using System;
using System.Collections.Generic;
using AltSDK2.Runtime.Drawing.Drawing2D;

namespace AltSDK2.Runtime.Drawing
{
    public struct Color
    {
        public byte A { get; private set; }
        public byte R { get; private set; }
        public byte G { get; private set; }
        public byte B { get; private set; }

        public static Color FromArgb(int argb) { return FromArgb((argb >> 24) & 255, (argb >> 16) & 255, (argb >> 8) & 255, argb & 255); }
        public static Color FromArgb(int alpha, int red, int green, int blue)
        {
            return new Color { A = (byte)alpha, R = (byte)red, G = (byte)green, B = (byte)blue };
        }
        public static Color Black { get { return FromArgb(255, 0, 0, 0); } }
        public override string ToString() { return "Color [A=" + A + ", R=" + R + ", G=" + G + ", B=" + B + "]"; }
    }

    public struct Point
    {
        public int X { get; set; }
        public int Y { get; set; }
        public Point(int x, int y) { X = x; Y = y; }
    }

    public struct PointF
    {
        public float X { get; set; }
        public float Y { get; set; }
        public PointF(float x, float y) { X = x; Y = y; }
        public override string ToString() { return "{X=" + X + ", Y=" + Y + "}"; }
    }

    public struct SizeF
    {
        public float Width { get; set; }
        public float Height { get; set; }
        public SizeF(float width, float height) { Width = width; Height = height; }
        public override string ToString() { return "{Width=" + Width + ", Height=" + Height + "}"; }
    }

    public struct Rectangle
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
        // setting Right or Bottom moves that edge (the size changes, X and Y stay)
        public int Right { get { return X + Width; } set { Width = value - X; } }
        public int Bottom { get { return Y + Height; } set { Height = value - Y; } }
        public bool IsPointInRect(Point p) { return p.X >= X && p.X < Right && p.Y >= Y && p.Y < Bottom; }
        public override string ToString() { return "{X=" + X + ",Y=" + Y + ",Width=" + Width + ",Height=" + Height + "}"; }
    }

    public struct RectangleF
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public RectangleF(float x, float y, float width, float height) { X = x; Y = y; Width = width; Height = height; }
        public float Right { get { return X + Width; } }
        public float Bottom { get { return Y + Height; } }
        public override string ToString() { return "{X=" + X + ",Y=" + Y + ",Width=" + Width + ",Height=" + Height + "}"; }
    }

    public class Font
    {
        public string Name { get; }
        public float Size { get; }
        public Font(string familyName, float emSize) { Name = familyName; Size = emSize; }
    }

    public class Pen
    {
        public Color Color { get; set; }
        public float Width { get; set; }
        public Pen(Color color, float width) { Color = color; Width = width; }
    }

    public class Brush
    {
        public Color Color { get; }
        public Brush(Color color) { Color = color; }
    }

    public static class Brushes
    {
        public static Brush GetSolidBrush(Color color) { return new Brush(color); }
    }

    public enum StringAlignment { Near = 0, Center = 1, Far = 2 }

    public class StringFormat
    {
        public StringAlignment Alignment { get; set; }
        public StringAlignment LineAlignment { get; set; }
    }

    public interface IGraphics
    {
        void SetClip(Rectangle rect);
        void ResetClip();
        SizeF MeasureString(string text, Font font);
    }

    // A fresh one is handed to each paint, as a GDI+ Graphics is: identity transform, no clip.
    public class PaintGraphics : IGraphics
    {
        Matrix transform = new Matrix();
        // what the last paint drew: the strings (with their rectangle mapped through the transform), the clip, the calls
        public readonly List<(string text, RectangleF rect)> strings = new List<(string, RectangleF)>();
        public Rectangle? clip;
        public int calls;

        public Matrix Transform { get { return transform.Clone(); } set { transform = value == null ? new Matrix() : value.Clone(); } }
        public PixelOffsetMode PixelOffsetMode { get; set; }
        public InterpolationMode InterpolationMode { get; set; }

        public void Clear(Color color) { strings.Clear(); calls++; }
        public void DrawString(string s, Font font, Color color, RectangleF layoutRectangle, StringFormat format)
        {
            if (font == null) throw new ArgumentNullException(nameof(font));
            transform.Transform(ref layoutRectangle);
            strings.Add((s, layoutRectangle));
            calls++;
        }
        public void FillPath(Color color, GraphicsPath path) { calls++; }
        public void FillPath(Brush brush, GraphicsPath path) { calls++; }
        public void DrawPath(Color color, GraphicsPath path) { calls++; }
        public void DrawPath(Pen pen, GraphicsPath path) { calls++; }
        public void DrawLine(Pen pen, float x1, float y1, float x2, float y2) { calls++; }
        public void FillRectangle(Color color, float x, float y, float width, float height) { calls++; }
        public void SetClip(Rectangle rect) { clip = rect; }
        public void ResetClip() { clip = null; }

        // no fonts here: a character is 0.6 em wide and a line 1.2 em high
        public SizeF MeasureString(string text, Font font)
        {
            return new SizeF(0.6f * font.Size * (text ?? "").Length, 1.2f * font.Size);
        }
    }
}
