namespace AudioCreation.soundfontFormat.samples
{
    /// <summary>
    /// A sample of a soundfont. ByteArrayStart and ByteArrayEnd are byte offsets in the file;
    /// StartLooping and EndLooping are byte offsets in SampleData, the 16-bit little-endian PCM,
    /// which stays null until it is loaded.
    /// </summary>
    public class Sample
    {
        private int id;
        private string name;
        private int byteArrayStart;
        private int byteArrayEnd;
        private int midiKey;
        private int sampleRate;
        private int startLooping;
        private int endLooping;
        private sbyte chCorrection;
        private byte[] sampleData;

        public int Id { get => id; set => id = value; }
        public string Name { get => name; set => name = value; }
        public int ByteArrayStart { get => byteArrayStart; set => byteArrayStart = value; }
        public int ByteArrayEnd { get => byteArrayEnd; set => byteArrayEnd = value; }
        public int MidiKey { get => midiKey; set => midiKey = value; }
        public int SampleRate { get => sampleRate; set => sampleRate = value; }
        public int StartLooping { get => startLooping; set => startLooping = value; }
        public int EndLooping { get => endLooping; set => endLooping = value; }
        public sbyte ChCorrection { get => chCorrection; set => chCorrection = value; }
        public byte[] SampleData { get => sampleData; set => sampleData = value; }
    }
}
