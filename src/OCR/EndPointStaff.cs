/*
 * Holds the first and last black pixel found on one detected staff row; each coordinate stays -1
 * until set.
 */
namespace WelteRix.OCR
{
    public class EndPointStaff
    {
        private int x1 = -1;
        public int X1 { get => x1; set => x1 = value; }
        private int y1 = -1;
        public int Y1 { get => y1; set => y1 = value; }
        private int x2 = -1;
        public int X2 { get => x2; set => x2 = value; }
        private int y2 = -1;
        public int Y2 { get => y2; set => y2 = value; }
    }
}
