// Stand-in for the AltSDK2 asset's Drawing2D part (matrices, paths), not available here.
// A 2D affine matrix that really maps, and a path that records its figures as points (arcs and ellipses sampled).
using System;
using System.Collections.Generic;

namespace AltSDK2.Runtime.Drawing.Drawing2D
{
    public enum FillMode { Alternate = 0, Winding = 1 }
    public enum PixelOffsetMode { Default = 0, HighSpeed = 1 }
    public enum InterpolationMode { Default = 0, Low = 1 }

    // x' = m11 x + m21 y + dx, y' = m12 x + m22 y + dy (GDI+ layout)
    public class Matrix
    {
        float m11 = 1, m12, m21, m22 = 1, dx, dy;

        public Matrix Clone() { return (Matrix)MemberwiseClone(); }

        // prepends the scale, as GDI+ does by default
        public void Scale(float scaleX, float scaleY) { m11 *= scaleX; m12 *= scaleX; m21 *= scaleY; m22 *= scaleY; }

        public PointF TransformPoint(PointF p) { return new PointF(m11 * p.X + m21 * p.Y + dx, m12 * p.X + m22 * p.Y + dy); }

        // maps the rectangle's corners and keeps their bounding box
        public void Transform(ref RectangleF rect)
        {
            PointF[] c = { TransformPoint(new PointF(rect.X, rect.Y)), TransformPoint(new PointF(rect.Right, rect.Y)),
                TransformPoint(new PointF(rect.X, rect.Bottom)), TransformPoint(new PointF(rect.Right, rect.Bottom)) };
            float x0 = c[0].X, y0 = c[0].Y, x1 = x0, y1 = y0;
            foreach (PointF p in c) { x0 = Math.Min(x0, p.X); y0 = Math.Min(y0, p.Y); x1 = Math.Max(x1, p.X); y1 = Math.Max(y1, p.Y); }
            rect = new RectangleF(x0, y0, x1 - x0, y1 - y0);
        }
    }

    public class GraphicsPath
    {
        // each figure's points in order; CloseFigure, AddRectangle and AddEllipse end a figure
        public readonly List<List<PointF>> figures = new List<List<PointF>> { new List<PointF>() };
        public FillMode FillMode { get; set; }

        List<PointF> current { get { return figures[figures.Count - 1]; } }
        void add(float x, float y)
        {
            List<PointF> f = current;
            if (f.Count == 0 || f[f.Count - 1].X != x || f[f.Count - 1].Y != y) f.Add(new PointF(x, y));
        }

        public void AddLine(float x1, float y1, float x2, float y2) { add(x1, y1); add(x2, y2); }

        // angles in degrees, clockwise from the x axis (y grows downwards), on the ellipse inscribed in the rectangle
        public void AddArc(float x, float y, float width, float height, float startAngle, float sweepAngle)
        {
            int n = Math.Max(1, (int)Math.Ceiling(Math.Abs(sweepAngle) / 15f));
            for (int i = 0; i <= n; i++)
            {
                double a = (startAngle + sweepAngle * i / n) * Math.PI / 180;
                add((float)(x + width / 2 * (1 + Math.Cos(a))), (float)(y + height / 2 * (1 + Math.Sin(a))));
            }
        }
        public void AddArc(RectangleF rect, float startAngle, float sweepAngle) { AddArc(rect.X, rect.Y, rect.Width, rect.Height, startAngle, sweepAngle); }

        public void AddRectangle(RectangleF rect)
        {
            CloseFigure();
            AddLine(rect.X, rect.Y, rect.Right, rect.Y);
            AddLine(rect.Right, rect.Bottom, rect.X, rect.Bottom);
            CloseFigure();
        }

        public void AddEllipse(float x, float y, float width, float height)
        {
            CloseFigure();
            AddArc(x, y, width, height, 0, 360);
            CloseFigure();
        }

        public void CloseFigure() { if (current.Count > 0) figures.Add(new List<PointF>()); }

        public PointF GetLastPoint()
        {
            for (int i = figures.Count - 1; i >= 0; i--)
                if (figures[i].Count > 0) return figures[i][figures[i].Count - 1];
            return new PointF();
        }
    }
}
