namespace WelteRix.forteSynth.filters
{
    /// <summary>
    /// Low-pass filter of a note (MidiNoteSynth.LowPassFilter); the synthesizer does not build one yet.
    /// </summary>
    public class FilterButterworth
    {
    }
}
