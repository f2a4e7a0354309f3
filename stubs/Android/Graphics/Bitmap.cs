// Stand-in for Android.Graphics.Bitmap and BitmapFactory (Mono.Android): images decoded with SkiaSharp.
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public class Bitmap
    {
        readonly SKBitmap bitmap;

        internal Bitmap(SKBitmap bitmap)
        {
            this.bitmap = bitmap;
        }

        public int Width => bitmap.Width;

        public int Height => bitmap.Height;

        /// <summary>
        /// Copies the width x height pixels at x,y into pixels, from offset, stride ints a row, as Android's
        /// ARGB ints (not premultiplied; an opaque pixel has its alpha byte set, so it is negative).
        /// </summary>
        public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            for (int row = 0; row < height; row++)
            {
                for (int column = 0; column < width; column++)
                {
                    pixels[offset + row * stride + column] = (int)(uint)bitmap.GetPixel(x + column, y + row);
                }
            }
        }
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// Null when the bytes are not an image, as on Android.
        /// </summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            SKBitmap bitmap = SKBitmap.Decode(new MemoryStream(data, offset, length));
            return bitmap == null ? null : new Bitmap(bitmap);
        }
    }
}
