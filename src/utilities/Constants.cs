namespace WelteRix.utilities
{
    /// <summary>
    /// Values shared across the app. VERSION picks the edition the app runs as; it starts as the
    /// free reader, and only a purchase through PurchaseManager makes it the editor.
    /// </summary>
    public static class Constants
    {
        public const int FORTE_READER_VERSION = 0;
        public const int FORTE_EDITOR_VERSION = 1;
        public const int PELRIRA_VERSION = 2;

        public static int VERSION = FORTE_READER_VERSION;

        /// <summary>
        /// MIDI pitches of the lowest and highest key of an 88-key piano (A0 and C8).
        /// </summary>
        public const int MINIMUM_NOTE = 21;
        public const int MAXIMUM_NOTE = 108;

        /// <summary>
        /// Semitone above C of each natural note, C D E F G A B.
        /// </summary>
        public static readonly int[] NUMBER_NATURAL_NOTES = { 0, 2, 4, 5, 7, 9, 11 };

        /// <summary>
        /// Step index (C=0 ... B=6) of each sharp in the order a key signature adds them,
        /// F C G D A E B; flats are the same list read backwards.
        /// </summary>
        public static readonly int[] KEY_SIGNATURE_SHARPS = { 3, 0, 4, 1, 5, 2, 6 };

        /// <summary>
        /// Longest wait, in ms, between USB-MIDI packets before the player looks for a stop again.
        /// </summary>
        public const int MAX_TIME_MIDI_PACKG = 100;
    }
}
