using System.Collections.Generic;

namespace WelteRix.utilities
{
    /// <summary>
    /// An instrument offered for a new score or track: its shown and English names, its MIDI
    /// program (128 is the drum set), and the clefs, staff details and transposition its part
    /// starts with. Instrument lists are sorted by the shown name.
    /// </summary>
    public class PresetInstrument : System.IComparable<PresetInstrument>
    {
        public string Name { get; set; }
        public string NameInEnglish { get; set; }
        public int Program { get; set; }
        public List<clef> Clefs { get; set; }
        public staffdetails[] StaffDetails { get; set; }
        public transpose Transpose { get; set; }

        public PresetInstrument(string name, int program, staffdetails[] staffDetails, List<clef> clefs, transpose transpose, string nameInEnglish)
        {
            Name = name;
            Program = program;
            StaffDetails = staffDetails;
            Clefs = clefs;
            Transpose = transpose;
            NameInEnglish = nameInEnglish;
        }

        public int CompareTo(PresetInstrument other)
        {
            return string.Compare(Name, other.Name);
        }
    }
}
