/*
 * Holds one image for PDF export: its encoded bytes plus the pixel width and height used as the
 * page size.
 */
namespace PDF
{
    public class Picture
    {
        private byte[] data;
        private int width;
        private int height;

        public byte[] Data { get => data; set => data = value; }
        public int Width { get => width; set => width = value; }
        public int Height { get => height; set => height = value; }
    }
}
