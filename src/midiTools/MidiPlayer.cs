/*
 * Plays a MIDIFile through one of two outputs and keeps the playback position in step with a
 * score. Output mode 1 sends play, stop, status and position calls to the ForteSynth, and any
 * other mode sends them to a MIDIPlayer. When asked to prepare, playMidi can add a metronome
 * track, cut the file down to the current score position and put a count-in in front of every
 * track. getCurrentPosition does more than report a value: each call also moves the loop-restart
 * steps forward, detects completion and turns the output's millisecond position into score ticks
 * by walking the measure play order and its tempo changes. moveTo and its helpers do the reverse,
 * turning score ticks into milliseconds.
 */
using System;
using System.Collections.Generic;
using WelteRix.environmentModels;
using WelteRix.forteSynth;
using WelteRix.midi;
using WelteRix.sf2.soundfontFormat.samples;
using static WelteRix.midi.MIDIConstants;

namespace WelteRix.midiTools
{
    public class MidiPlayer
    {
        private MIDIPlayer midiPlayer;
        private ForteSynth forteSynth;
        private MidiMetronome midiMetronome;
        private MIDIFile midiFileToPlay;
        private MIDIFile midiMetronome1;
        private ScoreUI scoreUI;
        private scorepartwise scorePartwise;
        private List<time> times;
        private List<int> measureNumberTimes;
        private List<double> durationMeasures;
        /// <summary>
        /// Playback position in milliseconds on the unrolled timeline, with repeats expanded and
        /// the count-in excluded; moveTo, moveToEnd, playLoop and the polling in getCurrentPosition
        /// all write it.
        /// </summary>
        private long currentPosition;
        /// <summary>
        /// Tick position on the unrolled timeline, with repeated measures counted each time they
        /// are played; seekMidiToCurrentPos cuts the file at this point.
        /// </summary>
        private double currentPosInDeltaTimesWithRepeats;
        /// <summary>
        /// Tick position in the written score, with each measure counted once; getCurrentPosition
        /// returns it and the count-in metronome is built from it.
        /// </summary>
        private double currentPosInDeltaTimes;
        protected bool playing;
        private MidiUtilities midiUtilities = new MidiUtilities();
        private bool atStart;
        private bool duringSong;
        private int measureN;
        /// <summary>
        /// Millisecond position at the moment playback was prepared; positions read from the output
        /// are added to it.
        /// </summary>
        private long currentStartPosition;
        /// <summary>
        /// Length of the count-in in milliseconds, subtracted from the output's position so the
        /// score position stays put while the count-in sounds.
        /// </summary>
        private long metronomeDuration;
        private long metronomeDurationInDeltaTimes;
        private int volumeMetronome = 127;
        /// <summary>
        /// 1 selects the ForteSynth output; every other value selects the MIDIPlayer.
        /// </summary>
        protected int outputMode;
        private SoundfontManager soundfontManager;
        /// <summary>
        /// Set once playback has been started, and cleared by the first poll that sees the output
        /// playing, which is also when playing becomes true.
        /// </summary>
        private bool requestPlayMidi;
        private long loopStartPosition;
        private long loopEndPosition;
        private bool loopPlaying;
        /// <summary>
        /// Loop restart steps handled in getCurrentPosition: 1 waits for the output to stop and
        /// then replays, 2 waits for the output to report playing, and 0 is idle.
        /// </summary>
        private int requestLoopPlayingStep;

        public MidiPlayer(ScoreUI scoreUI, ForteSynth forteSynth)
        {
            this.scoreUI = scoreUI;
            midiPlayer = new MIDIPlayer();
            this.forteSynth = forteSynth;
        }

        /// <summary>
        /// Has to run before playMidi is called with the metronome enabled, because both prepare
        /// methods use the MidiMetronome built here.
        /// </summary>
        public void setMetronomeData(List<time> times, List<int> measureNumberTimes, List<double> durationMeasures, List<int> measuresOrder)
        {
            this.times = times;
            this.measureNumberTimes = measureNumberTimes;
            this.durationMeasures = durationMeasures;
            midiMetronome = new MidiMetronome(times, measureNumberTimes, durationMeasures, measuresOrder);
        }

        public void setMetronomeConfig(bool atStart, bool duringSong, int measureN)
        {
            this.atStart = atStart;
            this.duringSong = duringSong;
            this.measureN = measureN;
        }

        /// <summary>
        /// Adds a metronome track that covers the whole song. playMidi calls this before seeking,
        /// so the metronome track is cut to the current position along with the music.
        /// </summary>
        private void prepareMetronomeDuring(MIDIFile midiFile)
        {
            if (duringSong)
            {
                MIDITrack metronomeTrack = midiMetronome.getTrackMetronome(volumeMetronome);
                midiFile.getTrack().Add(metronomeTrack);
            }
        }

        /// <summary>
        /// Puts a count-in ahead of the music. It sums the deltas of the count-in track to get its
        /// length in ticks, then gives every track a silent note-off (channel 0, parameters 0) that
        /// has that delta, which pushes each later event back by the count-in.
        /// </summary>
        private void prepareMetronomeAtStart(MIDIFile midiFile)
        {
            // Saved even when the count-in is off, so the position arithmetic in
            // getCurrentPosition still has a base.
            currentStartPosition = currentPosition;
            metronomeDuration = 0;
            metronomeDurationInDeltaTimes = 0;
            if (atStart)
            {
                midiMetronome1 = midiMetronome.getStartMetronome(measureN, volumeMetronome, (long)currentPosInDeltaTimes);
                if (midiMetronome1.getTrack().Count > 0)
                {
                    long amountSilence = 0;
                    foreach (MIDIEvent midiEvent in midiMetronome1.getTrack()[0].getEvent())
                    {
                        amountSilence += midiEvent.getDeltaTime();
                    }
                    for (int i = 0; i < midiFile.getTrack().Count; i++)
                    {
                        int pos = 0;
                        MIDITrack midiTrack = midiFile.getTrack()[i];
                        // In track 0, the silent event goes after the events that sit at time
                        // zero, so tempo and other setup events keep playing first. In every other
                        // track, pos stays 0 and the event goes in at the front.
                        if (i == 0)
                        {
                            int bpm = 120;
                            for (int j = 0; j < midiTrack.getEvent().Count; j++)
                            {
                                pos = j;
                                // A positive delta ends the run of time-zero events. pos then
                                // points at that event, or at the end of the track if every event
                                // is at time zero.
                                if (midiTrack.getEvent()[j].getDeltaTime() > 0) break;
                                if (MIDIConstants.isMetaEvent((byte)midiTrack.getEvent()[j].getEvent()))
                                {
                                    MIDIEventMeta midiEventMeta = (MIDIEventMeta)midiTrack.getEvent()[j];
                                    if (midiEventMeta.getType() == MetaEventSetTempo)
                                    {
                                        bpm = midiUtilities.getBPMFromMidiTempo(midiEventMeta.getData());
                                    }
                                }
                                pos = j + 1;
                            }
                            metronomeDurationInDeltaTimes = amountSilence;
                            // The count-in's tick length becomes milliseconds at 480 ticks per
                            // quarter, using the last tempo found at time zero, or 120 if none was
                            // found.
                            metronomeDuration = midiUtilities.convertDeltaTimeToMiliSeconds(amountSilence, 480, bpm);
                        }
                        MIDIEvent midiEvent1 = new MIDIEventChannel(ChannelEventNoteOff, 0, 0, 0);
                        midiEvent1.setDeltaTime(amountSilence);
                        midiTrack.getEvent().Insert(pos, midiEvent1);
                    }
                    midiFile.getTrack().Add(midiMetronome1.getTrack()[0]);
                }
            }
        }

        /// <summary>
        /// When prepare is true, the steps run in this order: the song-long metronome, then the cut
        /// to currentPosInDeltaTimesWithRepeats, then the count-in. The count-in goes last so the
        /// cut never removes it. The cut point comes from the last getCurrentPosition call, so that
        /// call has to happen first. The file is changed in place and kept for loop replays.
        /// </summary>
        public void playMidi(SoundfontManager soundfontManager, MIDIFile midiFile, bool prepare, int outputMode, scorepartwise scorePartwise)
        {
            this.soundfontManager = soundfontManager;
            this.scorePartwise = scorePartwise;
            this.outputMode = outputMode;
            if (prepare)
            {
                prepareMetronomeDuring(midiFile);
                seekMidiToCurrentPos(midiFile);
                prepareMetronomeAtStart(midiFile);
            }
            midiFileToPlay = midiFile;
            playMidiFile(midiFile, outputMode, scorePartwise);
            requestPlayMidi = true;
        }

        public void stopPlayBack()
        {
            requestPlayMidi = false;
            requestLoopPlayingStep = 0;
            loopPlaying = false;
            playing = false;
            stopPlayback();
        }

        /// <summary>
        /// Meant to be polled. Loop restarts and completion detection only happen inside this call.
        /// It returns the written-score tick position, and when measuresOrder is null it returns
        /// the previous value unchanged.
        /// </summary>
        public double getCurrentPosition(int TQN, List<direction> tempos, List<int> measuresOrder, List<double> durationMeasures, int playSpeed)
        {
            // Step 1, set by loopStart: once the output has really stopped, replay the file that
            // was already cut, without preparing it again.
            if (requestLoopPlayingStep == 1 && !isPlaying())
            {
                playMidi(soundfontManager, midiFileToPlay, false, outputMode, scorePartwise);
                requestLoopPlayingStep++;
            }
            if (requestLoopPlayingStep == 2 && isPlaying())
            {
                requestLoopPlayingStep = 0;
                loopPlaying = true;
                requestPlayMidi = true;
            }
            // Example: currentStartPosition 10000, count-in 2000, output at 2500 gives 10500.
            // While the output is still inside the count-in, the result stays at 10000.
            if (isPlaying() && requestLoopPlayingStep == 0)
            {
                currentPosition = getCurrentPosition();
                if (metronomeDuration >= currentPosition)
                {
                    currentPosition = currentStartPosition;
                }
                else
                {
                    currentPosition = currentStartPosition + currentPosition - metronomeDuration;
                }
                if (requestPlayMidi)
                {
                    playing = true;
                    requestPlayMidi = false;
                }
            }
            checkComplete();
            checkLoop();

            int currentTempo = 120;
            long durationFinalMeasure = 0;
            double durMeasureAcc = 0;
            int measureN = 0;
            List<sound> temposInMeasure = new List<sound>();
            currentPosInDeltaTimesWithRepeats = 0;
            if (measuresOrder != null)
            {
                double acumMeasureDur = 0;
                int lastMeasureN = -1;
                // Walks the measures in play order, adding the milliseconds of each tempo segment
                // until the running total would pass currentPosition.
                foreach (int measure in measuresOrder)
                {
                    sound previousSound = null;
                    // A measure that does not follow the one before it is a jump, such as a
                    // repeat. The tempo in force there is the last tempo direction before that
                    // measure in list order, or 120 if there is none.
                    if (lastMeasureN + 1 != measure)
                    {
                        previousSound = new sound();
                        previousSound.tempo = 120;
                        foreach (direction direction in tempos)
                        {
                            if (direction.sound != null && direction.sound.measureN < measure)
                            {
                                previousSound = direction.sound;
                            }
                        }
                    }
                    if (measure < durationMeasures.Count)
                    {
                        measureN = measure;
                        temposInMeasure = getTemposInMeasure(measure, tempos);
                        if (previousSound != null)
                        {
                            temposInMeasure.Insert(0, previousSound);
                        }
                        // Each sound from an earlier measure gives a zero-length entry that only
                        // sets the starting tempo. The last entry is the rest of the measure after
                        // its final tempo change.
                        List<long> durationsMeasure = convertDurToMiliseconds(measure, durationMeasures[measure], temposInMeasure, currentTempo, TQN, playSpeed);
                        bool lookingForPosition = true;
                        for (int i = 0; i < durationsMeasure.Count; i++)
                        {
                            long durSend = durationsMeasure[i];
                            if (durMeasureAcc + durSend > currentPosition)
                            {
                                lookingForPosition = false;
                                break;
                            }
                            // The final segment has no sound of its own, so the tempo and
                            // in-measure offset change only for segments that end at a tempo
                            // change.
                            if (i < temposInMeasure.Count)
                            {

                                currentTempo = (int)temposInMeasure[i].getTempoValue(playSpeed);

                                if (measure == temposInMeasure[i].measureN)
                                {
                                    acumMeasureDur = temposInMeasure[i].durAcumuladaInMeasure;
                                }
                            }
                            durMeasureAcc += durSend;
                        }
                        // If the whole measure fit before the position, the search moves on and
                        // the measure counts as played, both in measureN and in the tick total
                        // that includes repeats.
                        if (!lookingForPosition) break;
                        acumMeasureDur = 0;
                        measureN = measure + 1;
                        currentPosInDeltaTimesWithRepeats += durationMeasures[measure];
                    }
                    lastMeasureN = measure;
                }
                // The leftover milliseconds past the last full segment become ticks at the tempo
                // in force, plus the tick offset of that segment inside its measure. This gives
                // the position within the current measure.
                currentPosInDeltaTimes = midiUtilities.convertMiliSecondsToDeltaTime((long)(currentPosition - durMeasureAcc), TQN, currentTempo) + acumMeasureDur;
                currentPosInDeltaTimesWithRepeats += currentPosInDeltaTimes;
                // The written-score position adds up the measures before measureN in score order,
                // not play order, so a repeated pass maps back onto the same bars.
                for (int i = 0; i < measureN; i++)
                {
                    if (i < durationMeasures.Count)
                    {
                        currentPosInDeltaTimes += durationMeasures[i];
                    }
                }

            }
            return currentPosInDeltaTimes;
        }

        /// <summary>
        /// Splits a measure of durSend ticks at the tempo changes listed in tempos and turns each
        /// piece into milliseconds. For example, with a measure of 1920 ticks, a start tempo of 120
        /// and a change at tick 960, it returns two entries: 960 ticks at 120 and then 960 ticks at
        /// the new tempo.
        /// </summary>
        private List<long> convertDurToMiliseconds(int j, double durSend, List<sound> tempos, int tempoStart, int TQN, int playSpeed)
        {
            List<long> durations = new List<long>();
            double lastPos = 0;
            foreach (sound tempo in tempos)
            {
                if (tempo.measureN < j)
                {
                    tempoStart = (int)tempo.getTempoValue(playSpeed);
                    durations.Add(0);
                }
                else if(durSend>= tempo.durAcumuladaInMeasure)
                {
                    double durSegment = tempo.durAcumuladaInMeasure - lastPos;
                    durations.Add(midiUtilities.convertDeltaTimeToMiliSeconds((int)durSegment, TQN, tempoStart));
                    tempoStart = (int)tempo.getTempoValue(playSpeed);
                    lastPos = tempo.durAcumuladaInMeasure; 
                }
                else
                {
                    break;
                }
            }
            double lastSegment = durSend - lastPos;
            durations.Add(midiUtilities.convertDeltaTimeToMiliSeconds(lastSegment, TQN, tempoStart));
            return durations;
        }

        /// <summary>
        /// Gets the sounds placed in the given measure, in list order. When measure 0 is asked for
        /// and there are no tempo directions at all, it adds a default sound at 120.
        /// </summary>
        private List<sound> getTemposInMeasure(int measureN, List<direction> tempos)
        {
            List<sound> temposInMeasure = new List<sound>();
            if (tempos != null)
            {
                for (int i = 0; i < tempos.Count; i++)
                {
                    if (tempos[i].sound != null && tempos[i].sound.measureN == measureN)
                    {
                        temposInMeasure.Add(tempos[i].sound);
                    }
                }
            }
            if (measureN == 0 && tempos.Count == 0)
            {
                sound sound = new sound();
                sound.tempo = 120;
                temposInMeasure.Add(sound);
            }
            return temposInMeasure;
        }

        /// <summary>
        /// Sets currentPosition to the milliseconds matching a tick position in the written score.
        /// The ticks are first mapped onto the unrolled timeline, then the measures are walked in
        /// play order and each tempo segment is converted until that tick is reached. If any list
        /// is null, the whole distance is converted at 120.
        /// </summary>
        public void moveTo(double dur, int TQN, List<direction> tempos, List<int> measuresOrder, List<double> dursMeasures, int playSpeed)
        {
            dur = getRealDuration(dur, TQN, tempos, measuresOrder, dursMeasures);
            currentPosition = 0;
            double acumMeasureDur = 0;
            int currentTempo = 120;
            if (measuresOrder != null && dursMeasures != null && tempos != null)
            {
                foreach (int measure in measuresOrder)
                {
                    if (measure < dursMeasures.Count)
                    {
                        List<sound> temposInMeasure = getTemposInMeasure(measure, tempos);
                        double measureDur = dursMeasures[measure];
                        double lastDur = 0;
                        foreach (sound tempo in temposInMeasure)
                        {
                            // Stops at the first tempo change that comes after the target, so
                            // currentTempo holds the tempo that applies to the rest of the
                            // distance.
                            if (!(dur >= acumMeasureDur + tempo.durAcumuladaInMeasure)) break;
                            currentPosition += midiUtilities.convertDeltaTimeToMiliSeconds(tempo.durAcumuladaInMeasure - lastDur, TQN, currentTempo);
                            lastDur = tempo.durAcumuladaInMeasure;
                            currentTempo = (int)tempo.getTempoValue(playSpeed);
                        }
                        acumMeasureDur += lastDur;
                        measureDur -= lastDur;
                        // If the target falls inside what is left of this measure, the walk stops
                        // here, and the final line after the loop converts the remainder.
                        if (!(dur >= acumMeasureDur + measureDur)) break;
                        currentPosition += midiUtilities.convertDeltaTimeToMiliSeconds(measureDur, TQN, currentTempo);
                        acumMeasureDur += measureDur;
                    }
                }
            }
            currentPosition += midiUtilities.convertDeltaTimeToMiliSeconds(dur - acumMeasureDur, TQN, currentTempo);

        }

        /// <summary>
        /// Turns a written-score tick position into an unrolled one. Example: measures of 1920
        /// ticks, dur 4000, order [0,1,0,1,2]. Measure 2 at offset 160 is found, the four measures
        /// played before 2 first appears are added, and the result is 160 + 4×1920 = 7840.
        /// </summary>
        private double getRealDuration(double dur, int TQN, List<direction> tempos, List<int> measuresOrder, List<double> dursMeasures)
        {
            int measure = 0;
            double acumMeasureDur = 0;
            for (int i = 0; i < dursMeasures.Count; i++)
            {
                measure = i;
                if (acumMeasureDur + dursMeasures[i] > dur) break;
                else
                {
                    acumMeasureDur += dursMeasures[i];
                    measure = i + 1;
                }
            }
            acumMeasureDur = dur - acumMeasureDur;
            if (measuresOrder != null)
            {
                foreach (int m in measuresOrder)
                {
                    if (m < dursMeasures.Count)
                    {
                        // Only the first appearance of the measure in the play order counts, so a
                        // later repeat of it is never chosen.
                        if (m == measure) break;
                        else
                        {
                            acumMeasureDur += dursMeasures[m];
                        }
                    }
                }
            }
            return acumMeasureDur;
        }

        public void moveToStart()
        {
            currentPosition = 0;
        }

        /// <summary>
        /// Moves to the total of the given durations, then goes back 5 ms so the position sits just
        /// before the computed end.
        /// </summary>
        public void moveToEnd(List<double> durations, int TQN, List<direction> tempos, List<int> measuresOrder, List<double> dursMeasures, int playSpeed)
        {
            double dur = 0;
            foreach (double n in durations)
            {

                dur += n;
            }
            moveTo((int)dur, TQN, tempos, measuresOrder,dursMeasures, playSpeed);
            currentPosition -= 5;
        }

        public void onComplete()
        {
            if (scoreUI != null) scoreUI.onComplete();
        }

        /// <summary>
        /// playing only becomes true once a poll has seen the output running, so a stopped output
        /// after that point counts as the song finishing.
        /// </summary>
        private void checkComplete()
        {
            if (playing && !isPlaying())
            {
                onComplete();
            }
        }

        /// <summary>
        /// Cuts each track in place so it starts at currentPosInDeltaTimesWithRepeats. Events
        /// before that point are dropped, except program changes and volume, pan and bank
        /// controllers, which stay with delta 0 so channel setup still happens. The first event at
        /// or after the point gets the ticks that remain as its delta. The last tempo event before
        /// the point goes back in at the front.
        /// </summary>
        private void seekMidiToCurrentPos(MIDIFile midiFile)
        {
            foreach (MIDITrack midiTrack in midiFile.getTrack())
            {
                MIDIEvent lastTempo = null;
                double dur = 0;
                for (int i = 0; i < midiTrack.getEvent().Count; i++)
                {
                    dur += midiTrack.getEvent()[i].getDeltaTime();
                    if (dur < currentPosInDeltaTimesWithRepeats)
                    {
                        MIDIEvent midiEvent = midiTrack.getEvent()[i];
                        if (MIDIConstants.isMetaEvent((byte)midiEvent.getEvent()))
                        {
                            MIDIEventMeta metaEvent = (MIDIEventMeta)midiEvent;
                            if (metaEvent.getType() == MetaEventSetTempo)
                            {
                                lastTempo = midiEvent;
                            }
                        }
                        if (!isSendableEventBeforeTime(midiEvent))
                        {
                            midiTrack.getEvent().RemoveAt(i);
                            // Steps back after removing an event so the event that moved into slot
                            // i is still checked.
                            i--;
                        }
                        else
                        {
                            midiTrack.getEvent()[i].setDeltaTime(0);
                        }
                    }else
                    {
                        midiTrack.getEvent()[i].setDeltaTime((long)(dur - currentPosInDeltaTimesWithRepeats));
                        break;
                    }
                }
                if (lastTempo != null)
                {
                    // The tempo event was removed above because it is not a sendable event.
                    // Putting it back at index 0 with delta 0 makes the cut track begin at the
                    // tempo that was in force.
                    lastTempo.setDeltaTime(0);
                    midiTrack.getEvent().Insert(0, lastTempo);
                }
            }

        }

        /**
         * Return true if the event SHOULD be played BEFORE the time has come to the
         * midi processing position
         * 
         * @param event
         * @return
         */
        private bool isSendableEventBeforeTime(MIDIEvent midiEvent)
        {
            if (MIDIConstants.isChannelEvent((byte)midiEvent.getEvent()))
            {
                MIDIEventChannel channelEvent = (MIDIEventChannel)midiEvent;
                if (channelEvent.getMidiEvent() == ChannelEventProgramChange) return true;
                if (channelEvent.getMidiEvent() == ChannelEventController) //the cc ones
                {
                    if (channelEvent.getParameter1() == 7
                            || // volume
                            channelEvent.getParameter1() == 39
                            || // volume
                            channelEvent.getParameter1() == 10
                            || // pan
                            channelEvent.getParameter1() == 42
                            || // pan
                            channelEvent.getParameter1() == 0
                            || // bank
                            channelEvent.getParameter1() == 32)
                    { // bank
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Loops from startMeasure through endMeasure, which is clamped to the last measure. The
        /// end is converted first and the start second, so currentPosition stays at the loop start.
        /// getCurrentPosition then updates the tick positions that the prepare step cuts at.
        /// </summary>
        public void playLoop(SoundfontManager soundfontManager, MIDIFile midiFile, int startMeasure, int endMeasure, List<double> durationMeasures, int TQN, List<direction> tempos, List<int> measuresOrder, int outputMode, scorepartwise scorePartwise)
        {
            this.soundfontManager = soundfontManager;
            this.outputMode = outputMode;
            endMeasure = Math.Min(endMeasure, durationMeasures.Count - 1);
            double startPosition = 0;
            double endPosition = 0;
            for (int i = 0; i < durationMeasures.Count; i++)
            {
                if (i < startMeasure)
                {
                    startPosition += durationMeasures[i];
                }
                if (i <= endMeasure)
                {
                    endPosition += durationMeasures[i];
                }
            }
            moveTo((int)endPosition, TQN, tempos, measuresOrder, durationMeasures, scorePartwise.playSpeed);
            loopEndPosition = currentPosition;
            moveTo((int)startPosition, TQN, tempos, measuresOrder, durationMeasures, scorePartwise.playSpeed);
            loopStartPosition = currentPosition;
            getCurrentPosition(TQN, tempos, measuresOrder, durationMeasures, scorePartwise.playSpeed);
            // If the range is invalid, the loop is reported as complete and nothing plays.
            if (endMeasure < startMeasure || endMeasure >= durationMeasures.Count || endMeasure < 0 || startMeasure < 0)
            {
                onComplete();
            }
            else
            {
                playMidi(soundfontManager, midiFile, true, outputMode, scorePartwise);
                // Step 2 turns loopPlaying on once a later poll sees the output running.
                requestLoopPlayingStep = 2;
            }
        }

        private void checkLoop()
        {
            // Restarts 40 ms before the loop end, in milliseconds on the same timeline as
            // currentPosition.
            if (loopPlaying && currentPosition >= loopEndPosition - 40)
            {
                loopStart();
            }
        }

        /// <summary>
        /// When a count-in was used, the kept file is cut again just past the count-in and the
        /// count-in values are zeroed, so replays start at the loop start without it. stopPlayBack
        /// resets the loop steps to 0, so step 1 is set after it.
        /// </summary>
        private void loopStart()
        {
            if (metronomeDuration > 0)
            {
                currentPosition = metronomeDuration;
                currentPosInDeltaTimes = metronomeDurationInDeltaTimes;
                currentPosInDeltaTimesWithRepeats = metronomeDurationInDeltaTimes;
                seekMidiToCurrentPos(midiFileToPlay);
                metronomeDuration = 0;
                metronomeDurationInDeltaTimes = 0;
                currentPosInDeltaTimesWithRepeats = 0;
            }
            currentPosition = currentStartPosition;
            stopPlayBack();
            requestLoopPlayingStep = 1;
        }

        public void setLoopPlaying(bool loopPlaying)
        {
            this.loopPlaying = loopPlaying;
        }

        public void setCurrentPosition(long currentPosition)
        {
            this.currentPosition = currentPosition;
        }

        public System.Int64 getCurrentPos()
        {
            return currentPosition;
        }

        public int getVolumeMetronome()
        {
            return volumeMetronome;
        }

        public void setVolumeMetronome(int volumeMetronome)
        {
            this.volumeMetronome = volumeMetronome;
        }

        public void setByteNote(Byte beatNote)
        {
            if (midiMetronome != null)
            {
                midiMetronome.setBeatNote(beatNote);
            }
        }

        /// <summary>
        /// Reports false when the selected output object is null.
        /// </summary>
        public bool isPlaying()
        {
            if (outputMode == 1)
            {
                if (forteSynth != null)
                {
                    return forteSynth.isPlaying();
                }
            }
            else if (midiPlayer != null)
            {
                return midiPlayer.isPlaying();
            }
            return false;
        }

        private void playMidiFile(MIDIFile midiFile, int outputMode, scorepartwise scorePartwise)
        {
            if (outputMode == 1)
            {
                if (forteSynth != null)
                {
                    forteSynth.playMidiFile(soundfontManager, midiFile);
                }
            }
            else
            {
                this.midiPlayer.playMidiFile(midiFile, outputMode, scorePartwise);
            }
        }

        private void stopPlayback()
        {
            if (outputMode == 1)
            {
                if (forteSynth != null)
                {
                    forteSynth.stopPlayback();
                }
            }
            else if (midiPlayer != null)
            {
                midiPlayer.stopPlayback();
            }
        }

        private long getCurrentPosition()
        {
            if (outputMode == 1)
            {
                return forteSynth.getCurrentPosition();
            }
            return midiPlayer.getCurrentPosition();
        }

        public void close()
        {
            midiPlayer.close();
        }
    }
}
