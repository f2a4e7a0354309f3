/*
 * A property bag that pairs a soundfont Sample with a key range, tuning values and envelope and
 * filter settings. MidiNoteSynth picks one whose inclusive KeyStart..KeyEnd range holds the note.
 * It then combines CoarseTune and FineTune with the sample's own MidiKey and ChCorrection to set
 * the playback pitch.
 */
using System;
using AudioCreation.soundfontFormat.samples;
namespace WelteRix.forteSynth.sf2Samples
{
    public class ExtendedSample
    {
        private int keyStart;
        private int keyEnd;
        /// <summary>
        /// Both envelope fields start at -32768 (Int16.MinValue) rather than 0 until a value is
        /// set.
        /// </summary>
        private int attackVolEnv = -32768;
        private int releaseVolEnv = -32768;
        private int initialFilterFc;
        private int initialFilterQ;
        private int loopType;
        /// <summary>
        /// The tuning fields are 16-bit, matching their short properties.
        /// </summary>
        private Int16 coarseTune;
        private Int16 fineTune;
        private Sample sample;

        /// <summary>
        /// Inclusive lower bound; MidiNoteSynth checks note &gt;= KeyStart.
        /// </summary>
        public int KeyStart
        {
            get
            {
                return keyStart;
            }

            set
            {
                keyStart = value;
            }
        }

        /// <summary>
        /// Inclusive upper bound; MidiNoteSynth checks note &lt;= KeyEnd.
        /// </summary>
        public int KeyEnd
        {
            get
            {
                return keyEnd;
            }

            set
            {
                keyEnd = value;
            }
        }

        public int AttackVolEnv
        {
            get
            {
                return attackVolEnv;
            }

            set
            {
                attackVolEnv = value;
            }
        }

        public int ReleaseVolEnv
        {
            get
            {
                return releaseVolEnv;
            }

            set
            {
                releaseVolEnv = value;
            }
        }

        public int InitialFilterFc
        {
            get
            {
                return initialFilterFc;
            }

            set
            {
                initialFilterFc = value;
            }
        }

        public int InitialFilterQ
        {
            get
            {
                return initialFilterQ;
            }

            set
            {
                initialFilterQ = value;
            }
        }

        public int LoopType
        {
            get
            {
                return loopType;
            }

            set
            {
                loopType = value;
            }
        }

        /// <summary>
        /// In whole semitones, added unchanged to the note offset in MidiNoteSynth.
        /// </summary>
        public short CoarseTune
        {
            get
            {
                return coarseTune;
            }

            set
            {
                coarseTune = value;
            }
        }

        /// <summary>
        /// MidiNoteSynth divides this by 100, so 50 shifts the pitch by half a semitone.
        /// </summary>
        public short FineTune
        {
            get
            {
                return fineTune;
            }

            set
            {
                fineTune = value;
            }
        }

        /// <summary>
        /// Supplies SampleData (16-bit little-endian bytes), MidiKey and ChCorrection to
        /// MidiNoteSynth.
        /// </summary>
        public Sample Sample
        {
            get
            {
                return sample;
            }

            set
            {
                sample = value;
            }
        }
    }
}
