namespace AudioCreation.soundfontFormat
{
    /// <summary>
    /// Instrument zone (ibag record): index of its first generator in the igen list.
    /// </summary>
    public class sfInstBag
    {
        private int wInstGenNdx;

        public int WInstGenNdx { get => wInstGenNdx; set => wInstGenNdx = value; }
    }
}
