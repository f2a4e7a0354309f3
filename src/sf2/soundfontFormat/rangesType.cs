namespace AudioCreation.soundfontFormat
{
    /// <summary>
    /// Inclusive range of a keyRange or velRange generator.
    /// </summary>
    public class rangesType
    {
        private byte byLo;
        private byte byHi;

        public byte ByLo { get => byLo; set => byLo = value; }
        public byte ByHi { get => byHi; set => byHi = value; }
    }
}
