namespace WelteRix.viewers
{
    /// <summary>
    /// The note figures of the editor's figure buttons, 1 to 8; ScoreViewer.updateNoteDuration
    /// gives the same numbers from a note's duration (8 for 30 divisions, one less each time it
    /// doubles).
    /// </summary>
    public enum Figure
    {
        WHOLE = 1,
        HALF = 2,
        QUARTER = 3,
        EIGHTH = 4,
        SIXTEENTH = 5,
        THIRTY_SECOND = 6,
        SIXTY_FOURTH = 7,
        ONE_HUNDRED_TWENTY_EIGHTH = 8
    }
}
