// Stand-in for Android.Graphics.Color, PorterDuff.Mode and Drawables.Drawable (Mono.Android): a drawable keeps
// the colour filter set on it.
namespace Android.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }
    }

    public class PorterDuff
    {
        public enum Mode
        {
            SrcIn = 5
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
        /// <summary>
        /// The colour of the last SetColorFilter; null before any.
        /// </summary>
        public Color? FilterColor { get; private set; }

        public PorterDuff.Mode? FilterMode { get; private set; }

        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
            FilterColor = color;
            FilterMode = mode;
        }
    }
}
