namespace AudioCreation.soundfontFormat
{
    /// <summary>
    /// The two bytes of a generator amount, read as a signed word, an unsigned word and a key or
    /// velocity range.
    /// </summary>
    public class genAmountType
    {
        private short shAmount;
        private ushort wAmount;
        private rangesType rangesType;

        public short ShAmount { get => shAmount; set => shAmount = value; }
        public ushort WAmount { get => wAmount; set => wAmount = value; }
        public rangesType RangesType { get => rangesType; set => rangesType = value; }
    }
}
