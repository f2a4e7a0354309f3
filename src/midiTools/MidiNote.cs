/*
 * A plain holder that pairs a note's note-on and note-off MIDI events with the positions where the
 * note starts and ends; it computes nothing itself.
 */
using WelteRix.midi;

namespace WelteRix.midiTools
{
    public class MidiNote
    {
        private double durationAtEnd;
        private double durationAtStart;
        private MIDIEvent mIDIEventNoteOn;
        private MIDIEvent mIDIEventNoteOff;
        public double DurationAtEnd { get => durationAtEnd; set => durationAtEnd = value; }
        public double DurationAtStart { get => durationAtStart; set => durationAtStart = value; }
        public MIDIEvent MIDIEventNoteOn { get => mIDIEventNoteOn; set => mIDIEventNoteOn = value; }
        public MIDIEvent MIDIEventNoteOff { get => mIDIEventNoteOff; set => mIDIEventNoteOff = value; }
    }
}
