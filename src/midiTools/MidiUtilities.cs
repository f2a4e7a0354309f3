/*
 * Restructures MIDI files in memory and converts tempo and timing values. separateChannels
 * rescales a file to 480 ticks per quarter note and splits each track into one track per channel
 * that plays notes, rewriting delta times so each event keeps its absolute time. divideTracks
 * moves notes that don't line up with a still-sounding note into a new track placed after the
 * original; that track is built from absolute times, which calculateEventDurations sorts and turns
 * back into deltas. The other methods convert between tempo strings, BPM, ticks and milliseconds,
 * or build single controller and meta events with delay 0.
 */
using WelteRix.midi;
using System;
using System.Collections.Generic;

namespace WelteRix.midiTools
{
    public class MidiUtilities
    {
        private IOManager cloner = new IOManager();

        /// <summary>
        /// Example: a file at 96 ticks per quarter note gets factor 5, so a delay of 24 becomes
        /// 120. Each track is replaced in place by its split tracks and i skips past them, so the
        /// new tracks are not split again.
        /// </summary>
        public void separateChannels(MIDIFile midiFile)
        {
            double factor = 480.0 / (short)midiFile.getTimeDivisions();
            midiFile.setTimeDivisions((short)480);
            for (int i = 0; i < midiFile.getTrack().Count; i++)
            {
                List<MIDITrack> midiTrack = separateChannels(midiFile.getTrack()[i], factor);
                midiFile.getTrack().RemoveAt(i);
                midiFile.getTrack().InsertRange(i, midiTrack);
                i += midiTrack.Count - 1;
            }
        }

        /// <summary>
        /// Moves the original event objects into one new track per channel from getMidiChannels,
        /// resetting their delta times as it goes.
        /// </summary>
        private List<MIDITrack> separateChannels(MIDITrack midiTrack, double factor)
        {
            List<MIDITrack> newMidiTracks = new List<MIDITrack>();
            List<int> midiChannels = getMidiChannels(midiTrack);

            double[] accumulatedDuration = new double[midiChannels.Count];

            for (int i = 0; i < midiChannels.Count; i++)
            {
                newMidiTracks.Add(new MIDITrack());
                newMidiTracks[i].setEvent(new List<MIDIEvent>());
                accumulatedDuration[i] = 0;
            }

            int trackIndex = 0;
            for (int i = 0; i < midiTrack.getEvent().Count; i++)
            {
                MIDIEvent evt = midiTrack.getEvent()[i];
                // Every track's accumulator grows by every event's scaled delay, including events
                // that land elsewhere, so the delay written is measured from that track's own
                // previous event.
                double deltaTime = (double)evt.getDeltaTime() * factor;
                int channel = -1;
                int trackIndex2 = 0;
                // Channel events go to the track of their channel; a channel with no note-on has
                // no track, so its events are not copied. Non-channel events keep channel -1 and
                // go to track trackIndex2.
                if (MIDIConstants.isChannelEvent((byte)evt.getEvent()))
                {
                    MIDIEventChannel channelEvent = (MIDIEventChannel)evt;
                    channel = channelEvent.getMidiChannel();
                }
                if (MIDIConstants.isMetaEvent((byte)evt.getEvent()))
                {
                    MIDIEventMeta metaEvent = (MIDIEventMeta)evt;
                    // For meta events of type 4, trackIndex2 is the count of earlier type-4 events
                    // minus one, floored at 0: the first and second go to track 0, the third to
                    // track 1, and so on. Every other non-channel event goes to track 0.
                    if (metaEvent.getType() == 4)
                    {
                        trackIndex2 = trackIndex - 1;
                        if (trackIndex2 < 0)
                        {
                            trackIndex2 = 0;
                        }
                        trackIndex++;
                    }
                }

                for (int j = 0; j < newMidiTracks.Count; j++)
                {
                    accumulatedDuration[j] += deltaTime;
                    if (midiChannels[j] == channel || (channel == -1 && trackIndex2 == j))
                    {
                        // Only the whole part is written and the fraction stays. Example with
                        // factor 0.5 and two delays of 3: 1.5 writes 1 and keeps 0.5, then 0.5 +
                        // 1.5 = 2.0 writes 2, totalling 3 as expected.
                        evt.setDeltaTime((long)accumulatedDuration[j]);
                        newMidiTracks[j].getEvent().Add(evt);
                        accumulatedDuration[j] = accumulatedDuration[j] - (long)accumulatedDuration[j];
                    }
                }
            }

            return newMidiTracks;
        }

        /// <summary>
        /// Lists channels in order of their first channel event, then keeps only those with at
        /// least one note-on, whatever its velocity. If none remain it returns the single value -2,
        /// which no event channel equals, so one track is made and it receives only the non-channel
        /// events.
        /// </summary>
        private List<int> getMidiChannels(MIDITrack midiTrack)
        {
            List<int> channels = new List<int>();
            List<bool> isPlaying = new List<bool>();

            for (int i = 0; i < midiTrack.getEvent().Count; i++)
            {
                if (MIDIConstants.isChannelEvent((byte)midiTrack.getEvent()[i].getEvent()))
                {
                    MIDIEventChannel channelEvent = (MIDIEventChannel)midiTrack.getEvent()[i];
                    int index = channels.IndexOf(channelEvent.getMidiChannel());
                    if (index == -1)
                    {
                        channels.Add(channelEvent.getMidiChannel());
                        isPlaying.Add(false);
                        index = isPlaying.Count - 1;
                    }

                    if (channelEvent.getMidiEvent() == MIDIConstants.ChannelEventNoteOn)
                    {
                        isPlaying[index] = true;
                    }
                }
            }

            for (int i = 0; i < isPlaying.Count; i++)
            {
                if (!isPlaying[i])
                {
                    // i-- keeps scanning from the index the next entry moved into.
                    isPlaying.RemoveAt(i);
                    channels.RemoveAt(i);
                    i--;
                }
            }

            if (channels.Count == 0)
            {
                channels.Add(-2);
            }
            return channels;
        }

        /// <summary>
        /// Walks each track's note-ons with velocity above 0 on absolute tick times. With no
        /// lastNote the note becomes lastNote; otherwise it is collected for moving if its start or
        /// end differs from lastNote's by at least minimalDuration. lastNote is cleared once time
        /// reaches minimalDuration before its end, and it is declared outside the track loop, so it
        /// can carry into the next track. Example: minimalDuration 10 and lastNote 0–480: a note
        /// 0–475 differs by 0 and 5 and stays; a note starting at 120 is collected.
        /// </summary>
        public void divideTracks(MIDIFile midiFile, double minimalDuration)
        {
            MidiNote lastNote = null;
            for (int i = 0; i < midiFile.getTrack().Count; i++)
            {
                // channel starts at 9 and then holds the channel of the track's last note-on, so a
                // track with no note-ons, or whose last note-on is on channel 9, is never split.
                int channel = 9;
                double accumulatedDuration = 0;
                List<MidiNote> notesPitchInTrack = new List<MidiNote>();
                MIDITrack mIDITrack = midiFile.getTrack()[i];
                for (int j = 0; j < mIDITrack.getEvent().Count; j++)
                {
                    MIDIEvent mIDIEvent = mIDITrack.getEvent()[j];
                    accumulatedDuration += mIDIEvent.getDeltaTime();

                    //ultima nota que ainda esta vigente
                    if (lastNote != null && accumulatedDuration >= lastNote.DurationAtEnd - minimalDuration)
                    {
                        lastNote = null;
                    }

                    if (MIDIConstants.isChannelEvent((byte)mIDIEvent.getEvent()))
                    {
                        MIDIEventChannel channelEvent = (MIDIEventChannel)mIDIEvent;
                        if (channelEvent.getMidiEvent() == MIDIConstants.ChannelEventNoteOn)
                        {
                            channel = channelEvent.getMidiChannel();

                            int velocity = (int)channelEvent.getParameter2();
                            if (velocity > 0)
                            {
                                //primeira Nota
                                if (lastNote == null)
                                {
                                    lastNote = getMidiNote(mIDITrack.getEvent(), j, accumulatedDuration);
                                }
                                else
                                {
                                    MidiNote currentNote = getMidiNote(mIDITrack.getEvent(), j, accumulatedDuration);
                                    double inivar = Math.Abs(lastNote.DurationAtStart - currentNote.DurationAtStart);
                                    double endvar = Math.Abs(lastNote.DurationAtEnd - currentNote.DurationAtEnd);
                                    if (inivar >= minimalDuration || endvar >= minimalDuration) //Caso a Nota não seja parecida com a anterior
                                    {
                                        notesPitchInTrack.Add(currentNote);
                                    }

                                }
                            }
                        }
                    }
                }
                // A track is split only with at least 20 collected notes and at most 20 tracks in
                // the file; the new track goes right after it, so this loop visits it next and may
                // split it again.
                if (notesPitchInTrack.Count >= 20 && channel != 9 && midiFile.getTrack().Count < 21)
                {
                    deleteNotes(mIDITrack, notesPitchInTrack);
                    MIDITrack newTrack = getMidiTrack(notesPitchInTrack);
                    midiFile.getTrack().Insert(i + 1, newTrack);
                }
            }
        }

        /// <summary>
        /// Removes each note's on and off events and adds each removed event's delay to the event
        /// that follows, so later events keep their absolute times: delays 10, 5 (removed), 20
        /// become 10, 25. An event not in the track, such as a note-off built by getMidiNote, gives
        /// index -1 and is skipped.
        /// </summary>
        private void deleteNotes(MIDITrack mIDITrack, List<MidiNote> notesPitchInTrack)
        {
            foreach (MidiNote note in notesPitchInTrack)
            {
                int indx = mIDITrack.getEvent().IndexOf(note.MIDIEventNoteOn);
                if (indx >= 0)
                {
                    mIDITrack.getEvent().RemoveAt(indx);
                    if (indx < mIDITrack.getEvent().Count)
                        mIDITrack.getEvent()[indx].setDeltaTime(mIDITrack.getEvent()[indx].getDeltaTime() + note.MIDIEventNoteOn.getDeltaTime());
                }
                int indx2 = mIDITrack.getEvent().IndexOf(note.MIDIEventNoteOff);
                if (indx2 >= 0)
                {
                    mIDITrack.getEvent().RemoveAt(indx2);
                    if (indx2 < mIDITrack.getEvent().Count)
                        mIDITrack.getEvent()[indx2].setDeltaTime(mIDITrack.getEvent()[indx2].getDeltaTime() + note.MIDIEventNoteOff.getDeltaTime());
                }
            }
        }

        /// <summary>
        /// Takes clone() of each note's events, stamps them with absolute tick times, fraction
        /// dropped, and hands them to calculateEventDurations for sorting and conversion to delays.
        /// A note whose end was not found has a null note-off and adds only its note-on.
        /// </summary>
        private MIDITrack getMidiTrack(List<MidiNote> notesPitchInTrack)
        {
            MIDITrack iin = new MIDITrack();
            List<MIDIEvent> events = new List<MIDIEvent>();
            foreach (MidiNote note in notesPitchInTrack)
            {
                if (note.MIDIEventNoteOn != null)
                {
                    MIDIEventChannel newEventOn = ((MIDIEventChannel)note.MIDIEventNoteOn).clone();

                    newEventOn.setDeltaTime((long)note.DurationAtStart);

                    events.Add(newEventOn);
                }

                if (note.MIDIEventNoteOff != null)
                {
                    MIDIEventChannel newEventOff = ((MIDIEventChannel)note.MIDIEventNoteOff).clone();

                    newEventOff.setDeltaTime((long)note.DurationAtEnd);

                    events.Add(newEventOff);
                }
            }
            events = calculateEventDurations(events);
            iin.setEvent(events);

            return iin;
        }

        /// <summary>
        /// Scans forward from the note-on, accumulating ticks, to the first note-on or note-off
        /// with the same key; the channel is not compared. A note-off or velocity-0 note-on is used
        /// as the end event. A sounding note-on also ends the note, but then a new note-off with
        /// velocity VALUE_BYTE_MAX and delay 0 is built instead of reusing that note-on. If nothing
        /// matches, MIDIEventNoteOff stays null.
        /// </summary>
        private MidiNote getMidiNote(List<MIDIEvent> mIDIEvents, int startIndex, double durAccumulated)
        {
            MidiNote note = new MidiNote();
            note.MIDIEventNoteOn = mIDIEvents[startIndex];
            note.DurationAtStart = durAccumulated;

            MIDIEventChannel startNote = (MIDIEventChannel)note.MIDIEventNoteOn;
            for (int i = startIndex + 1; i < mIDIEvents.Count; i++)
            {
                MIDIEvent mIDIEvent = mIDIEvents[i];
                durAccumulated += mIDIEvent.getDeltaTime();
                if (MIDIConstants.isChannelEvent((byte)mIDIEvent.getEvent()))
                {
                    MIDIEventChannel channelEvent = (MIDIEventChannel)mIDIEvent;

                    int param = (int)(channelEvent.getParameter1());
                    if (channelEvent.getMidiEvent() == MIDIConstants.ChannelEventNoteOn)
                    {
                        if (startNote.getParameter1() == param)
                        {
                            note.DurationAtEnd = durAccumulated;

                            if (channelEvent.getParameter2() == 0)
                            {
                                note.MIDIEventNoteOff = channelEvent;
                            }
                            else
                            {
                                note.MIDIEventNoteOff = new MIDIEventChannel((byte)MIDIConstants.ChannelEventNoteOff, (byte)startNote.getMidiChannel(), (byte)(int)startNote.getParameter1(), (byte)MIDIConstants.VALUE_BYTE_MAX);
                                note.MIDIEventNoteOff.setDeltaTime(0);
                            }
                            break;
                        }
                    }
                    else if (channelEvent.getMidiEvent() == MIDIConstants.ChannelEventNoteOff)
                    {
                        if (startNote.getParameter1() == param)
                        {
                            note.MIDIEventNoteOff = channelEvent;
                            note.DurationAtEnd = durAccumulated;
                            break;
                        }
                    }
                }
            }
            return note;
        }

        /// <summary>
        /// Expects delta times holding absolute ticks; sorts by them and rewrites each as the
        /// difference from the greatest time seen so far, so absolute times 0, 100, 100 become
        /// delays 0, 100, 0.
        /// </summary>
        public List<MIDIEvent> calculateEventDurations(List<MIDIEvent> events)
        {
            sortEvents(events);
            long duration = 0;

            int lastChannel = 0;

            for (int i = 0; i < events.Count; i++)
            {
                MIDIEvent evt = events[i];
                long acumulatedDuration = evt.getDeltaTime();
                long residual = acumulatedDuration - duration;
                evt.setDeltaTime(residual);
                // lastChannel is the index of the event that last moved time forward. A program
                // change at a time already reached is moved to that index: with times 0, 100 and a
                // program change at 100, it lands at index 1 with delay 0 and so sounds at tick 0,
                // while the event at 100 keeps delay 100. Removing at i and inserting lower leaves
                // the loop's next index on the next unprocessed event.
                if (acumulatedDuration > duration)
                {
                    lastChannel = i;
                    duration = acumulatedDuration;
                }
                else if (MIDIConstants.isChannelEvent((byte)evt.getEvent()))
                {
                    MIDIEventChannel channelEvent = (MIDIEventChannel)evt;

                    if (channelEvent.getMidiEvent() == MIDIConstants.ChannelEventProgramChange)
                    {
                        events.RemoveAt(i);
                        events.Insert(lastChannel, evt);
                    }
                }
            }
            return events;
        }

        /// <summary>
        /// Binary insertion sort by delta time that places each event after any already-placed
        /// event with the same time, so ties keep their input order; the list is refilled in place.
        /// Example: inserting 2 into [1, 3] narrows the search to index 0, 2 ≥ 1 moves it to 1,
        /// giving [1, 2, 3].
        /// </summary>
        private void sortEvents(List<MIDIEvent> mIDIEventsOriginal)
        {
            List<MIDIEvent> mIDIEventsOrdered = new List<MIDIEvent>();
            foreach (MIDIEvent mIDIEventX in mIDIEventsOriginal)
            {
                int lowerBound = 0;
                int higherBound = mIDIEventsOrdered.Count - 1;
                if (higherBound < 0)
                {
                    higherBound = 0;
                }

                while (lowerBound != higherBound)
                {
                    int evalIndex = (lowerBound + higherBound + 1) / 2;

                    if (mIDIEventX.getDeltaTime() < mIDIEventsOrdered[evalIndex].getDeltaTime())
                    {
                        if (higherBound == evalIndex)
                            evalIndex = (lowerBound + higherBound) / 2;
                        higherBound = evalIndex;
                    }
                    else
                    {
                        lowerBound = evalIndex;
                    }
                }
                int index = lowerBound;
                if (index < mIDIEventsOrdered.Count && mIDIEventX.getDeltaTime() >= mIDIEventsOrdered[index].getDeltaTime())
                    index++;

                mIDIEventsOrdered.Insert(index, mIDIEventX);
            }
            mIDIEventsOriginal.RemoveRange(0, mIDIEventsOriginal.Count);
            mIDIEventsOriginal.AddRange(mIDIEventsOrdered);
        }

        /// <summary>
        /// Ticks per frame × frame rate gives ticks per second; × 60 gives ticks per minute, and
        /// dividing by BPM gives ticks per beat. Example: 40 × 25 × 60 = 60000 at 120 BPM gives
        /// 500.
        /// </summary>
        public int getTicksPerQuarteNote(string tempo, FramesPerSecond frames)
        {
            double tick_seg = (double)frames.getTicksPerFrame() * (double)frames.getFrameRate() * 60;
            double bpm = getBPMFromMidiTempo(tempo);
            return (int)(tick_seg / bpm);
        }

        /// <summary>
        /// Integer division: 500000 µs per quarter note gives 120, 600000 gives 100; a tempo of 0
        /// throws DivideByZeroException.
        /// </summary>
        public int getBPMFromMidiTempo(string tempo)
        {
            int value = StrTempoToIntTempo(tempo);
            return 60000000 / value;
        }

        /// <summary>
        /// The string holds one byte per character, most significant first, as in the 24-bit tempo
        /// of a Standard MIDI File set-tempo event: characters 0x07, 0xA1, 0x20 give 500000. A
        /// string shorter than 3 characters throws IndexOutOfRangeException.
        /// </summary>
        public int StrTempoToIntTempo(string tempo)
        {
            char[] tempoBytes = tempo.ToCharArray();
            int value = (MIDIConstants.getPositiveByteValue((byte)tempoBytes[0]) << 16) + (MIDIConstants.getPositiveByteValue((byte)tempoBytes[1]) << 8) + (MIDIConstants.getPositiveByteValue((byte)tempoBytes[2]));
            return value;
        }


        public string getMidiTempoFromBPM(int BPM)
        {
            // Microseconds per quarter note, truncated: 120 gives 500000; a BPM of 0 throws
            // DivideByZeroException.
            int tempo = 60000000 / BPM;
            string value = IntTempoToStringTempo(tempo);
            return value;
        }

        /// <summary>
        /// Inverse of StrTempoToIntTempo: 500000 yields characters 0x07, 0xA1, 0x20, and bits above
        /// the low 24 are dropped.
        /// </summary>
        public string IntTempoToStringTempo(int tempo)
        {
            string strTemp = "";
            for (int i = 0; i < 3; i++)
            {
                // CONVERT THE INT TO ASCII ADDING IN THE STRING
                strTemp = (char)(byte)(tempo % 256) + strTemp;
                // DIVIDE THE INT VALUE
                tempo /= 256;
            }
            return strTemp;
        }

        /// <summary>
        /// Here tempo is beats per minute, so one beat of TQN ticks lasts 60000 / tempo ms.
        /// Example: 480 ticks at TQN 480 and 120 BPM give 60000 × 480 / 57600 = 500 ms; fractions
        /// round up.
        /// </summary>
        public long convertDeltaTimeToMiliSeconds(double deltaTime, int TQN, int tempo)
        {
            return (long)Math.Ceiling((double)(((double)60000 * deltaTime) / (TQN * tempo)));
        }

        /// <summary>
        /// Inverse, truncated: 500 ms at TQN 480 and 120 BPM gives 500 × 480 × 120 / 60000 = 480
        /// ticks; the product is computed in long.
        /// </summary>
        public long convertMiliSecondsToDeltaTime(long timeInMiliseconds, int TQN, int tempo)
        {
            return (long)((timeInMiliseconds * TQN * tempo) / (double)60000);
        }

        /// <summary>
        /// These controller factories give delay 0, so an inserted event takes effect at the same
        /// tick as the event before it.
        /// </summary>
        public MIDIEventChannel createBankSelectEvent(int bank, int channel)
        {
            MIDIEventChannel bankSelect = new MIDIEventChannel();
            bankSelect.setDeltaTime(0);
            bankSelect.setEvent(MIDIConstants.ChannelEventController);
            bankSelect.setMidiChannel((byte)channel);
            bankSelect.setParameter1(MIDIConstants.MSBBankSelect);
            bankSelect.setParameter2((byte)bank);
            return bankSelect;
        }

        public MIDIEventChannel createPanEvent(int pan, int channel)
        {
            MIDIEventChannel panEvent = new MIDIEventChannel();
            panEvent.setDeltaTime(0);
            panEvent.setEvent(MIDIConstants.ChannelEventController);
            panEvent.setMidiChannel((byte)channel);
            panEvent.setParameter1(MIDIConstants.MSBPan);
            panEvent.setParameter2((byte)pan);
            return panEvent;
        }

        public MIDIEventChannel createVolumeEvent(int volume, int channel)
        {
            MIDIEventChannel volumeEvent = new MIDIEventChannel();
            volumeEvent.setDeltaTime(0);
            volumeEvent.setEvent(MIDIConstants.ChannelEventController);
            volumeEvent.setMidiChannel((byte)channel);
            volumeEvent.setParameter1(MIDIConstants.MSBChangeVolume);
            volumeEvent.setParameter2((byte)volume);
            return volumeEvent;
        }
        /// <summary>
        /// Meta-event factories set the type from MIDIConstants, store the text as given and use
        /// delay 0.
        /// </summary>
        public MIDIEventMeta createTrackNameEvent(string name)
        {
            MIDIEventMeta trackName = new MIDIEventMeta();
            trackName.setDeltaTime(0);
            trackName.setType(MIDIConstants.MetaEventTrackName);
            trackName.setData(name);
            return trackName;
        }
        public MIDIEventMeta createCopyrightEvent(string name)
        {
            MIDIEventMeta copyright = new MIDIEventMeta();
            copyright.setDeltaTime(0);
            copyright.setType(MIDIConstants.MetaEventCopyrightNotice);
            copyright.setData(name);
            return copyright;
        }
        public MIDIEventMeta createLyricsEvent(string lyrics)
        {
            MIDIEventMeta lyricEvent = new MIDIEventMeta();
            lyricEvent.setDeltaTime(0);
            lyricEvent.setType(MIDIConstants.MetaEventLyrics);
            lyricEvent.setData(lyrics);
            return lyricEvent;
        }
    }
}
