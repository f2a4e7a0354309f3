// Stand-in for SkiaSharp.Views.Forms (SKCanvasView, SKPaintSurfaceEventArgs, SKTouchEventArgs, SKTouchAction):
// the device paints an invalidated canvas on a raster surface and sends it the touches of its `touch` command.
using System;
using Host;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public event EventHandler<SKTouchEventArgs> Touch;

        public bool EnableTouchEvents { get; set; }

        /// <summary>
        /// From InvalidateSurface until the device paints the canvas; a new canvas is painted when first shown.
        /// </summary>
        internal bool Invalidated { get; private set; } = true;

        /// <summary>
        /// The device's screen, or less where the layout asks for less.
        /// </summary>
        public SKSize CanvasSize => new SKSize(size(WidthRequest, Phone.ScreenWidth), size(HeightRequest, Phone.ScreenHeight));

        static float size(double request, int screen)
        {
            return request > 0 && request < screen ? (float)request : screen;
        }

        public void InvalidateSurface()
        {
            Invalidated = true;
        }

        internal SKImage Paint()
        {
            Invalidated = false;
            SKSize canvasSize = CanvasSize;
            // The view has the size of its canvas on this screen (one pixel per unit), as a renderer lays it out.
            if (Width != canvasSize.Width || Height != canvasSize.Height)
                Layout(new Rectangle(0, 0, canvasSize.Width, canvasSize.Height));
            var info = new SKImageInfo((int)canvasSize.Width, (int)canvasSize.Height);
            using (SKSurface surface = SKSurface.Create(info))
            {
                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
                return surface.Snapshot();
            }
        }

        internal void SendTouch(SKTouchEventArgs touch)
        {
            if (EnableTouchEvents)
                Touch?.Invoke(this, touch);
        }
    }

    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }

    public enum SKTouchAction
    {
        Entered,
        Pressed,
        Moved,
        Released,
        Cancelled,
        Exited
    }

    public class SKTouchEventArgs : EventArgs
    {
        public SKTouchEventArgs(long id, SKTouchAction type, SKPoint location, bool inContact)
        {
            Id = id;
            ActionType = type;
            Location = location;
            InContact = inContact;
        }

        public long Id { get; }

        public SKTouchAction ActionType { get; }

        public SKPoint Location { get; }

        public bool InContact { get; }

        public bool Handled { get; set; }
    }
}
