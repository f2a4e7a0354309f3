/*
 * Holds a preset's name, program and bank, set by the constructors. It also links to the SF2File
 * and instruments it plays, which stay null until assigned through their properties.
 */
using System.Collections.Generic;

namespace AudioCreation.soundfontFormat.samples
{
    /// <summary>
    /// A playable preset: program and bank (0-based) and the instruments of the soundfont that
    /// sound it.
    /// </summary>
    public class MidiPreset
    {
        private string name;
        private int program;
        private int bank;
        private SF2File sf2File;
        private List<MidiInstrument> midiInstruments;

        /// <summary>
        /// Without a bank the preset is placed in bank 0.
        /// </summary>
        public MidiPreset(string name, int program) : this(name, program, 0)
        {
        }

        public MidiPreset(string name, int program, int bank)
        {
            this.name = name;
            this.program = program;
            this.bank = bank;
        }

        public string Name { get => name; set => name = value; }
        public int Program { get => program; set => program = value; }
        public int Bank { get => bank; set => bank = value; }
        /// <summary>
        /// The file that the instruments' samples come from, set after construction.
        /// </summary>
        public SF2File Sf2File { get => sf2File; set => sf2File = value; }
        public List<MidiInstrument> MidiInstruments { get => midiInstruments; set => midiInstruments = value; }
    }
}
