/*
 * Generates metronome clicks as MIDI note-on events. getStartMetronome builds a one-track file at
 * 480 ticks per quarter that holds a count-in for starting at a playback position.
 * getTrackMetronome builds a track with a click on every beat of each measure, in play order. Both
 * methods index measures the same way: durationMeasures holds each measure's length in ticks, and
 * times[k] is the signature that starts at measure measureNumberTimes[k]. A beat lasts 1920 / beat
 * type ticks.
 */
using WelteRix.midi;
using System.Collections.Generic;

namespace WelteRix.midiTools
{
    internal class MidiMetronome
    {
        private List<time> times;

        private List<double> durationMeasures;

        private List<int> measureNumberTimes;

        private MidiUtilities midiutilites;

        private List<int> orderMeasures;

        private byte beatNote = 76;

        public MidiMetronome(List<time> times, List<int> measureNumberTimes, List<double> durationMeasures, List<int> orderMeasures)
        {

            this.times = times;
            this.measureNumberTimes = measureNumberTimes;
            this.durationMeasures = durationMeasures;

            this.midiutilites = new MidiUtilities();

            this.orderMeasures = orderMeasures;
        }

        public MIDIFile getStartMetronome(int measureN, int volume, double durCurrentPos)
        {
            MIDIFile mIDIFile = new MIDIFile();

            mIDIFile.setTimeDivisions((short)480);
            mIDIFile.setTrack(new List<MIDITrack>());
            MIDITrack track = new MIDITrack();
            track.setEvent(new List<MIDIEvent>());
            mIDIFile.getTrack().Add(track);

            time firstTime = this.getFirstTime(measureN);
            int beats = this.getBeats(firstTime, 4);
            int beatsType = this.getBeatsType(firstTime, 4);

            // Ticks in one full bar of the signature, e.g. 3/4 gives 3 * (1920 / 4) = 1440; the
            // integer division is done before the multiply.
            double beatDuration = beats * (1920 / beatsType);

            long durationToEnd = (long)durationMeasures[measureN];
            // Measure length minus the distance to the next barline gives the ticks already
            // elapsed in the measure, e.g. 1920 - 1440 = 480 at position 2400 with 1920-tick
            // measures.
            long durBegT = durationToEnd - this.getDurToEndMeasure((long)durCurrentPos);

            // On a barline the distance is 0; resetting to 0 lets the check below use the whole
            // measure.
            if (durBegT == durationToEnd)
            {
                durBegT = 0;
            }

            // A measure shorter than a bar of its signature is padded to a full bar, e.g. a
            // 480-tick pickup in 4/4 adds 1440 to durBegT and counts as 1920.
            if (durationToEnd < beatDuration) // Pickup
            {
                durBegT += (long)(beatDuration - durationToEnd);
                durationToEnd = (long)beatDuration;
            }

            if (durBegT == 0)
            {
                durBegT = durationToEnd;
            }

            MIDIEventChannel mec = null;
            // Click 0 sits 5 ticks in, and each later one follows a beat after the previous,
            // capped at what remains of durBegT, until durBegT runs out. From a barline in 4/4,
            // durBegT 1920 gives events at 5, 485, 965, 1445 and 1925, and the bound p <= beats is
            // what allows that fifth event.
            for (int p = 0; p <= beats; p++)
            {
                byte cmd = 0x90;
                long durNote = 1920 / beatsType;

                if (durNote > durBegT)
                {
                    durNote = durBegT;
                }
                mec = new MIDIEventChannel(cmd, 9, this.beatNote, (byte)volume);

                if (p == 0)
                {
                    mec.setDeltaTime(5);
                }
                else
                {
                    durBegT -= durNote;
                    mec.setDeltaTime(durNote);
                }

                track.getEvent().Add(mec);
                if (durBegT <= 0)
                {
                    break;
                }
            }
            // The final event gets velocity 0, so the track still reaches the end of the count-in
            // but that position is silent.
            if (mec != null)
            {
                mec.setParameter2(0);
            }
            return mIDIFile;
        }

        /// <summary>
        /// Adds measure lengths in index order until the sum reaches durCurrentPos, then returns
        /// the distance to that barline, which is 0 on a barline; e.g. 1920-tick measures at 2400
        /// sum 0, 1920, 3840 and return 1440.
        /// </summary>
        private long getDurToEndMeasure(long durCurrentPos)
        {
            long durSum = 0;
            for (int i = 0; i < durationMeasures.Count; i++)
            {
                if (durSum >= durCurrentPos)
                {
                    return durSum - durCurrentPos;
                }
                durSum += (long)durationMeasures[i];
            }
            return durSum - durCurrentPos;
        }

        public MIDITrack getTrackMetronome(int volume)
        {
            MIDITrack track = new MIDITrack();
            track.setEvent(new List<MIDIEvent>());
            int beats = 4;
            int beatsType = 4;
            long durBeat = 0;

            foreach (int measureN in orderMeasures)
            {
                if (measureN < durationMeasures.Count)
                {
                    // Every signature entry for this measure is applied, a later one overriding an
                    // earlier one. Clearing durBeat forces the beat length to be recomputed below;
                    // without a change it carries over from the previous measure.
                    for (int k = 0; k < this.measureNumberTimes.Count; k++)
                    {
                        if (this.measureNumberTimes[k] == measureN)
                        {
                            time tim = times[k];
                            beats = this.getBeats(tim, beats);
                            beatsType = this.getBeatsType(tim, beatsType);

                            durBeat = 0;
                        }
                    }
                    if (durBeat == 0)
                    {
                        durBeat = 1920 / beatsType;
                    }

                    double durationCur = 0;
                    double durationPrev = 0;
                    // Clicks fall at 0, durBeat, ... before the measure end, e.g. 4/4 over 1920
                    // ticks clicks at 0, 480, 960 and 1440; the next measure clicks on its barline.
                    while (durationCur < durationMeasures[measureN])
                    {
                        // Deltas are relative to the previous event, so a measure's first click
                        // has delta 0 and lands on the barline reached by the previous measure's
                        // silent closing event.
                        MIDIEventChannel mec = this.createMidiBeatEvent((long)(durationCur - durationPrev), volume);
                        track.getEvent().Add(mec);
                        durationPrev = durationCur;
                        durationCur += durBeat;
                    }
                    double durEndMeasure = durationMeasures[measureN] - durationPrev;
                    // A silent event (velocity 0) carries the rest of the measure, so later
                    // measures stay aligned.
                    if (durEndMeasure > 0)
                    {
                        MIDIEventChannel mec = this.createMidiBeatEvent((long)durEndMeasure, 0);
                        track.getEvent().Add(mec);
                    }
                }
            }
            return track;
        }

        private MIDIEventChannel createMidiBeatEvent(long durSend, int volume)
        {
            MIDIEventChannel mec = new MIDIEventChannel(0x90, 9, this.beatNote, (byte)volume);
            mec.setDeltaTime(durSend);
            return mec;
        }

        /// <summary>
        /// Picks the entry with the largest measure number not above measureN, with a later index
        /// winning a tie because of &gt;=; returns null when none qualifies or the list is empty.
        /// </summary>
        private time getFirstTime(int measureN)
        {
            if (measureNumberTimes.Count > 0)
            {
                int indexTime = -1;
                int measureTime = 0;
                for (int i = 0; i < measureNumberTimes.Count; i++)
                {
                    if (measureNumberTimes[i] >= measureTime && measureNumberTimes[i] <= measureN)
                    {
                        indexTime = i;
                        measureTime = measureNumberTimes[i];
                    }
                }
                if (indexTime >= 0)
                {
                    return times[indexTime];
                }
            }
            return null;
        }

        /// <summary>
        /// Truncates the first beats string parsed as a double; a missing value or any parse
        /// failure returns curBeats, so the previous signature is kept.
        /// </summary>
        private int getBeats(time time, int curBeats)
        {
            if (time != null && time.beats != null && time.beats.Length > 0)
            {
                try
                {
                    return (int)double.Parse(time.beats[0]);
                }
                catch (System.Exception e)
                {

                }
            }
            return curBeats;
        }

        private int getBeatsType(time time, int curBeatsType)
        {
            if (time != null && time.beatType != null && time.beatType.Length > 0)
            {
                try
                {
                    return (int)double.Parse(time.beatType[0]);
                }
                catch (System.Exception e)
                {

                }
            }
            return curBeatsType;
        }

        public byte getBeatNote()
        {
            return beatNote;
        }

        public void setBeatNote(byte beatNote)
        {
            this.beatNote = beatNote;
        }
    }
}
