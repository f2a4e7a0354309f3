using WelteRix.midi;

namespace WelteRix.midiTools
{
    /// <summary>
    /// A back end that plays a MIDI file outside the app's own synthesizer: the system's MIDI player
    /// (MidiPlayerAndroidEnv) or a USB MIDI device (MidiUsbPlayer). Positions are in milliseconds.
    /// </summary>
    public interface MidiPlayerModel
    {
        void setScorePartWise(scorepartwise scorePartwise);

        void playMidiFile(MIDIFile midiFile);

        void stopPlayback();

        bool isPlaying();

        long getCurrentPosition();
    }
}
