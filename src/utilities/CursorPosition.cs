using System.Collections.Generic;

namespace WelteRix.utilities
{
    /// <summary>
    /// Where the editor cursor stands: the measure column (and the last one of a selection), the
    /// part (index in the score's part array), the 1-based staff and its top y, the voices of that
    /// staff at the cursor's instant as ranges of the measure's Items, and whether a touch was
    /// above or below the staff.
    /// </summary>
    public class CursorPosition
    {
        public int IndexMeasure { get; set; }
        public int EndIndexMeasure { get; set; }
        public int IndexTrack { get; set; }
        public int Staff { get; set; }
        public bool IsTab { get; set; }
        public float YMeasure { get; set; }
        public int YPlacement { get; set; }
        public abovebelow Placement { get; set; }
        public List<VoicePosition> VoicePositions { get; set; }
    }
}
