using System.Collections.Generic;
using WelteRix.forteSynth.sf2Samples;

namespace AudioCreation.soundfontFormat.samples
{
    /// <summary>
    /// A soundfont instrument: its index in the inst list and its zones.
    /// </summary>
    public class MidiInstrument
    {
        private int id;
        private string name;
        private List<ExtendedSample> samples;

        public int Id { get => id; set => id = value; }
        public string Name { get => name; set => name = value; }
        public List<ExtendedSample> Samples { get => samples; set => samples = value; }
    }
}
