namespace WelteRix.musicxmlUtilities
{
    /// <summary>
    /// The box of a drawn object for collision checks: X is its left edge and Y its bottom edge,
    /// so it spans X to X + Width and Y - Height to Y. Obj is the object it belongs to.
    /// </summary>
    public class RectF
    {
        public decimal X { get; set; }
        public decimal Y { get; set; }
        public decimal Width { get; set; }
        public decimal Height { get; set; }
        public object Obj { get; set; }

        public RectF(decimal x, decimal y, decimal width, decimal height, object obj)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            Obj = obj;
        }
    }
}
