namespace AudioCreation.soundfontFormat
{
    /// <summary>
    /// Preset zone (pbag record): index of its first generator in the pgen list.
    /// </summary>
    public class sfPresetBag
    {
        private int wGenNdx;

        public int WGenNdx { get => wGenNdx; set => wGenNdx = value; }
    }
}
