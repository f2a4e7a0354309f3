/*
 * Renders one MIDI note from a soundfont sample into a shared buffer of 16-bit little-endian PCM.
 * The constructor picks the ExtendedSample whose key range covers the note and derives L, the
 * sample's byte length scaled by the pitch offset. For each output position the caller calls
 * writeSample with a fractional byte index into the sample data. The amplitude is linearly
 * interpolated between neighbouring 16-bit values and added to what the buffer already holds, so
 * notes mix by summation. Setting IsOn to false starts a 0.05 s release fade, and at its end
 * IsCompletelyGenerated becomes true.
 */
using System;
using AudioCreation.soundfontFormat.samples;
using WelteRix.forteSynth.filters;
using WelteRix.forteSynth.sf2Samples;
using WelteRix.midi;

namespace WelteRix.forteSynth
{
    public class MidiNoteSynth 
    {
        private MIDIEventChannel noteOnEvent;
        private FilterButterworth lowPassFilter;
        private ExtendedSample extSample;
        private int attackBytes;
        /// <summary>
        /// Counts getAmplitude calls since IsOn became false; it drives the release fade.
        /// </summary>
        private int releaseBytes;
        private double pos;
        private int sampleRate;
        private bool isOn;
        private bool isCompletelyGenerated;

        public MIDIEventChannel NoteOnEvent
        {
            get
            {
                return noteOnEvent;
            }

            set
            {
                noteOnEvent = value;
            }
        }

        public FilterButterworth LowPassFilter
        {
            get
            {
                return lowPassFilter;
            }

            set
            {
                lowPassFilter = value;
            }
        }

        public ExtendedSample ExtSample
        {
            get
            {
                return extSample;
            }

            set
            {
                extSample = value;
            }
        }

        public double Pos
        {
            get
            {
                return pos;
            }

            set
            {
                pos = value;
            }
        }

        public int SampleRate
        {
            get
            {
                return sampleRate;
            }

            set
            {
                sampleRate = value;
            }
        }

        public bool IsOn
        {
            get
            {
                return isOn;
            }

            set
            {
                isOn = value;
            }
        }

        public bool IsCompletelyGenerated
        {
            get
            {
                return isCompletelyGenerated;
            }

            set
            {
                isCompletelyGenerated = value;
            }
        }

        /// <summary>
        /// The sample data length divided by 2^(semitones/12), as computed in the constructor.
        /// </summary>
        private double L;

        public double L1
        {
            get
            {
                return L;
            }

            set
            {
                L = value;
            }
        }

        public MidiNoteSynth(MIDIEventChannel noteOnEvent, int sampleRate, MidiPreset midiPreset) {
            this.noteOnEvent = noteOnEvent;
            this.sampleRate = sampleRate;
            isOn = true;
            isCompletelyGenerated = false;
            if (noteOnEvent != null) {
                // Parameter 1 of the note-on event is taken as the key number.
                int note = noteOnEvent.getParameter1().Value;
                extSample = getExtendedSample(note, midiPreset);

                if (extSample != null) {
                    double CoarseTune = extSample.CoarseTune;
                    // FineTune and ChCorrection are divided by 100, so they count in cents, while
                    // CoarseTune counts whole semitones. For example, note 64 on a sample with
                    // MidiKey 60 and no tuning gives 4 semitones, so a 10000-byte sample gives L
                    // of about 10000 / 1.26 = 7937.
                    double FineTune = (double)extSample.FineTune / 100d;
                    double ChCorrection = extSample.Sample.ChCorrection / 100d;
                    double MidiKey = extSample.Sample.MidiKey;
                    double semitones = note + CoarseTune + FineTune + ChCorrection - MidiKey;
                    L = getFactorLenghtSemitones(semitones, extSample.Sample.SampleData.Length);
                }
            }
        }

        public void writeSample(double indexSample, byte[] bytes, int i, double volume) {

            // If no sample covered the note, nothing is written and the buffer is left as it was.
            if (extSample != null)
            {
                short amplitude = getAmplitude(indexSample, volume);                
                writeShort(amplitude, bytes, i);
            }
        }

        private short getAmplitude(double indexSample, double volume) {           

            // The int cast comes first, then integer /2*2 rounds down to an even byte offset. For
            // example, 7.6 becomes 7 and then 6, and k later becomes (7.6 - 6) / 2 = 0.8.
            int pos = (int)indexSample / 2 * 2;
            double attackSeconds = 0;
            int attackSize = getBytesToSend(attackSeconds);
            double factorAttack = 1;

            double releaseSeconds = 0.05;
            // At 44100 Hz this is 44100 * 0.05 * 2 = 4410 release steps, one per call.
            int releaseSize = getBytesToSend(releaseSeconds);
            double factorRelease = 1;

            if (!isOn) {
                if (releaseSize > 0) {
                    // A linear ramp from 1 towards 0. At releaseBytes 2205 of 4410 the factor is
                    // 0.5.
                    factorRelease = (1 - (((double)releaseBytes) / ((double)releaseSize)));
                }
                if (releaseBytes < releaseSize)
                {
                    releaseBytes++;
                }
                else
                {
                    // When the counter reaches releaseSize the factor is already 0 and the note is
                    // marked finished.
                    isCompletelyGenerated = true;
                }
            }
          
            short s1 = 0;
            // Near the end of the data, missing bytes leave s1 at 0, and s2 repeats s1.
            if (pos + 1 < extSample.Sample.SampleData.Length) {
                s1 = ToShort(extSample.Sample.SampleData[pos], extSample.Sample.SampleData[pos + 1]);
            }
            short s2 = s1;
            if (pos + 3 < extSample.Sample.SampleData.Length) {
                s2 = ToShort(extSample.Sample.SampleData[pos + 2], extSample.Sample.SampleData[pos + 3]);
            }
            double k = (indexSample - pos) / 2;
            // Linear interpolation, scaled by volume and divided by 8. For example, s1=1000,
            // s2=2000, k=0.8 and volume 1 give 1800/8 = 225.
            return (short)((s1 + (s2 - s1) * k)* factorAttack * factorRelease * volume / 8.0);
        }

        
        private void writeShort(short number, byte[] bytes, int i)
        {
            // Adds to the value already in the buffer. The sum is cast to short, so totals beyond
            // the short range wrap around instead of clamping.
            short previousValue = ToShort(bytes[i], bytes[i + 1]);
            int totalValue = number + previousValue;
            number = (short)(totalValue);
            bytes[i + 1] = (byte)(number >> 8);
            bytes[i] = (byte)(number & 0xff);
        }

        private short ToShort(byte byte1, byte byte2) {
            // Little-endian: byte2 is the high byte.
            return (short)((byte2 << 8) + byte1);
        }

        private int getBytesToSend(double maxValue) {
            return (int)(sampleRate * maxValue * 2);
        }

        private double decibelsToSeconds(int decibels) {
            double fraction = decibels / 1200.0;
            double seconds = Math.Pow(2, fraction);
            return seconds;
        }

        /// <summary>
        /// The first match in preset and instrument order wins, with KeyStart and KeyEnd both
        /// inclusive. Returns null when no range covers the note.
        /// </summary>
        private ExtendedSample getExtendedSample(int note, MidiPreset midiPreset) {
            foreach (MidiInstrument midiInstrument in midiPreset.MidiInstruments) {
                foreach (ExtendedSample extSample in midiInstrument.Samples) {
                    if (note >= extSample.KeyStart && note <= extSample.KeyEnd)
                    {
                        return extSample;
                    }
                }
            }
            return null;
        }

        private double getFactorLenghtSemitones(double semitones, double L0) {
            double fraction = semitones / 12.0;
            // Higher pitch gives a shorter L; +12 semitones halves it and -12 doubles it.
            double L = L0 / Math.Pow(2, fraction);

            return L;
        }

    }
}
