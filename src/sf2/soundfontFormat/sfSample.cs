namespace AudioCreation.soundfontFormat
{
    /// <summary>
    /// Sample header (shdr record). Start, end and loop points count sample points (two bytes each)
    /// from the beginning of the smpl data.
    /// </summary>
    public class sfSample
    {
        private string achSampleName;
        private int dwStart;
        private int dwEnd;
        private int dwStartloop;
        private int dwEndloop;
        private int dwSampleRate;
        private byte byOriginalKey;
        private byte chCorrection;

        public string AchSampleName { get => achSampleName; set => achSampleName = value; }
        public int DwStart { get => dwStart; set => dwStart = value; }
        public int DwEnd { get => dwEnd; set => dwEnd = value; }
        public int DwStartloop { get => dwStartloop; set => dwStartloop = value; }
        public int DwEndloop { get => dwEndloop; set => dwEndloop = value; }
        public int DwSampleRate { get => dwSampleRate; set => dwSampleRate = value; }
        public byte ByOriginalKey { get => byOriginalKey; set => byOriginalKey = value; }
        /// <summary>
        /// Pitch correction in cents, a signed byte kept as read.
        /// </summary>
        public byte ChCorrection { get => chCorrection; set => chCorrection = value; }
    }
}
