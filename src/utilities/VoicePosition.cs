namespace WelteRix.utilities
{
    /// <summary>
    /// One voice under the cursor: the range of its notes in the measure's Items, from
    /// StartIndexNote up to EndIndexNote (exclusive).
    /// </summary>
    public class VoicePosition
    {
        public int Voice { get; set; }
        public int StartIndexNote { get; set; }
        public int EndIndexNote { get; set; }
    }
}
