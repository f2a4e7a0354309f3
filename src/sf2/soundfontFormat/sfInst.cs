namespace AudioCreation.soundfontFormat
{
    /// <summary>
    /// Instrument header (inst record).
    /// </summary>
    public class sfInst
    {
        private string achInstName;
        private int wInstBagNdx;

        public string AchInstName { get => achInstName; set => achInstName = value; }
        /// <summary>
        /// Index of the first zone of the instrument in the ibag list.
        /// </summary>
        public int WInstBagNdx { get => wInstBagNdx; set => wInstBagNdx = value; }
    }
}
