namespace AudioCreation.soundfontFormat
{
    /// <summary>
    /// Generator (pgen or igen record): which parameter it sets and its amount.
    /// </summary>
    public class sfGenList
    {
        private Generators sfGenOper;
        private genAmountType amoutType;

        public Generators SfGenOper { get => sfGenOper; set => sfGenOper = value; }
        public genAmountType AmoutType { get => amoutType; set => amoutType = value; }
    }
}
