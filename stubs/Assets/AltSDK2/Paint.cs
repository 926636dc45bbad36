// Stand-in for the AltSDK2 asset's paint component and font loader, not available here.
// Invalidate() runs the paint listeners at once (synchronously) with a fresh graphics object whose clip rectangle is
// the component's size.
using AltSDK2.Runtime.Drawing;
using UnityEngine;
using UnityEngine.Events;

namespace AltSDK2.Runtime.IGUI
{
    public class PaintEventArgs
    {
        public PaintGraphics Graphics { get; }
        public Rectangle ClipRectangle { get; }
        public PaintEventArgs(PaintGraphics graphics, Rectangle clipRectangle) { Graphics = graphics; ClipRectangle = clipRectangle; }
    }

    public class AltSDK2DrawingPaint : MonoBehaviour
    {
        public int Width = 1280, Height = 720;
        public UnityEvent<PaintEventArgs> onPaint = new UnityEvent<PaintEventArgs>();

        public void Invalidate()
        {
            onPaint.Invoke(new PaintEventArgs(new PaintGraphics(), new Rectangle(0, 0, Width, Height)));
        }
    }
}

namespace AltSDK2.Runtime.PCL
{
    public static class PCLTools
    {
        // the fonts are measured, not loaded: nothing to do
        public static void initfonts() { }
    }
}
