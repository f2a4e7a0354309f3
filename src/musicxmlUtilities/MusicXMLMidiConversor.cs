using System;
using System.Collections.Generic;
using System.Linq;
using WelteRix.midi;
using WelteRix.midiTools;

namespace WelteRix.musicxmlUtilities
{
    /// <summary>
    /// Turns a score, normalised to 480 divisions per quarter, into a MIDI file of 480 ticks per
    /// quarter: a first track with the tempo changes and the first part's time signatures, then one
    /// track per audible part (mute/solo) with its name, bank, program, volume and pan, its key
    /// signatures and its notes. The measures follow the play order of the viewer (repeats and
    /// jumps), each taking its duration in dursMeasures, so the player's positions and the
    /// metronome match the file.
    /// </summary>
    public class MusicXMLMidiConversor
    {
        private const int TQN = 480;

        private MusicXMLDataReader dataReader = new MusicXMLDataReader();
        private MidiUtilities midiUtilities = new MidiUtilities();

        /// <summary>
        /// tempoPercent scales every tempo (100 plays as written); volume (0-100) scales the volume
        /// of every part.
        /// </summary>
        public MIDIFile musicXMLToMidi(scorepartwise scorepartwise1, List<double> dursMeasures, List<direction> tempos, int tempoPercent, int volume)
        {
            // The viewer turns the player's milliseconds back into score positions at this speed.
            scorepartwise1.playSpeed = tempoPercent;

            List<int> measuresOrder = dataReader.getMeasuresPlayOrder(scorepartwise1, true);
            // Tick where each entry of the play order starts. As in the player, measures without a
            // duration are left out.
            List<long> measuresStart = new List<long>();
            long start = 0;
            foreach (int measureN in measuresOrder)
            {
                measuresStart.Add(start);
                if (measureN < dursMeasures.Count)
                {
                    start += (long)dursMeasures[measureN];
                }
            }

            MIDIFile midiFile = new MIDIFile();
            midiFile.setFormat(MIDIConstants.MIDIFormatMultipleTrack);
            midiFile.setTimeDivisions((short)TQN);
            midiFile.setTrack(new List<MIDITrack>());
            midiFile.getTrack().Add(getTempoTrack(scorepartwise1, measuresOrder, measuresStart, dursMeasures, tempos, tempoPercent));

            List<String> audibleTracks = dataReader.getAudibleTracks(scorepartwise1);
            for (int track = 0; track < scorepartwise1.part.Length; track++)
            {
                if (audibleTracks.Contains(scorepartwise1.part[track].id))
                {
                    midiFile.getTrack().Add(getPartTrack(scorepartwise1, track, measuresOrder, measuresStart, dursMeasures, volume));
                }
            }
            return midiFile;
        }

        /// <summary>
        /// C4 gives 60.
        /// </summary>
        public int musicXMLPitchToMidiPitch(pitch pitch)
        {
            return dataReader.getPitchInt12(pitch) + 12;
        }

        /// <summary>
        /// The MIDI key of a note: the midi-unpitched of its instrument (percussion), else its pitch;
        /// -1 when it has neither.
        /// </summary>
        public int getIntPitch(scorepartwise scorepartwise1, note note, int track)
        {
            int unpitchedNote = dataReader.getMidiUnpitchedNote(scorepartwise1, note.instrument, track);
            if (unpitchedNote >= 0)
            {
                return unpitchedNote;
            }
            if (note.getPitch() != null)
            {
                return musicXMLPitchToMidiPitch(note.getPitch());
            }
            return -1;
        }

        /// <summary>
        /// The tempo in force where the file starts and where the order jumps is the last one set
        /// before that measure (120 when there is none), as the player counts it, unless a tempo is
        /// set at the start of that measure. A time signature goes where a measure's attributes set it.
        /// </summary>
        private MIDITrack getTempoTrack(scorepartwise scorepartwise1, List<int> measuresOrder, List<long> measuresStart, List<double> dursMeasures, List<direction> tempos, int tempoPercent)
        {
            List<MIDIEvent> events = new List<MIDIEvent>();
            for (int i = 0; i < measuresOrder.Count; i++)
            {
                int measureN = measuresOrder[i];
                if (measureN >= dursMeasures.Count)
                {
                    continue;
                }
                object[] items = measureN < scorepartwise1.part[0].measure.Length ? scorepartwise1.part[0].measure[measureN].Items : null;
                foreach (attributes attributes in (items ?? new object[0]).OfType<attributes>().Where(attributes => attributes.time != null))
                {
                    // Data: beats, the power of two of the beat type, 24 clocks a click, 8 32nds a quarter.
                    time time = attributes.time[0];
                    events.Add(createMetaEvent(MIDIConstants.MetaEventTimeSignature, "" + (char)int.Parse(time.beats[0]) + (char)(int)Math.Log2(int.Parse(time.beatType[0])) + (char)24 + (char)8, measuresStart[i]));
                }
                bool tempoAtStart = tempos.Exists(direction => direction.sound != null && direction.sound.measureN == measureN && direction.sound.durAcumuladaInMeasure == 0);
                if ((i == 0 || measuresOrder[i - 1] + 1 != measureN) && !tempoAtStart)
                {
                    sound previousSound = new sound();
                    previousSound.tempo = MIDIConstants.defaultTempoBPM;
                    foreach (direction direction in tempos)
                    {
                        if (direction.sound != null && direction.sound.measureN < measureN)
                        {
                            previousSound = direction.sound;
                        }
                    }
                    events.Add(createTempoEvent((int)previousSound.getTempoValue(tempoPercent), measuresStart[i]));
                }
                foreach (direction direction in tempos)
                {
                    if (direction.sound != null && direction.sound.measureN == measureN)
                    {
                        events.Add(createTempoEvent((int)direction.sound.getTempoValue(tempoPercent), measuresStart[i] + (long)direction.sound.durAcumuladaInMeasure));
                    }
                }
            }
            MIDITrack midiTrack = new MIDITrack();
            midiTrack.setEvent(midiUtilities.calculateEventDurations(events));
            return midiTrack;
        }

        /// <summary>
        /// tick is the absolute position; calculateEventDurations turns it into a delta.
        /// </summary>
        private MIDIEventMeta createTempoEvent(int bpm, long tick)
        {
            return createMetaEvent(MIDIConstants.MetaEventSetTempo, midiUtilities.getMidiTempoFromBPM(bpm), tick);
        }

        private MIDIEventMeta createMetaEvent(byte type, string data, long tick)
        {
            MIDIEventMeta metaEvent = new MIDIEventMeta();
            metaEvent.setDeltaTime(tick);
            metaEvent.setType(type);
            metaEvent.setData(data);
            return metaEvent;
        }

        /// <summary>
        /// A key signature goes where the part's attributes set a key (fifths as a signed byte, then
        /// major or minor). Voices are placed with backup and forward; a chord note starts with the
        /// note before it; tied notes sound as one; dynamics marks set the velocity of the notes
        /// after them; grace notes take no time and are not played. A note without a duration (the
        /// editor's preview score, MusicXMLDataWriter.getEmptyScoreToPlay) sounds for a quarter.
        /// </summary>
        private MIDITrack getPartTrack(scorepartwise scorepartwise1, int track, List<int> measuresOrder, List<long> measuresStart, List<double> dursMeasures, int volume)
        {
            scorepartwisePart part = scorepartwise1.part[track];
            scorepart scorePart = dataReader.getPartInHeader(scorepartwise1, part.id);
            int channel = dataReader.getMidiChannel(scorePart) - 1;
            transpose transpose = dataReader.getTranspose(part);

            // The set-up events open the track, the bank before the program it selects.
            List<MIDIEvent> setUp = new List<MIDIEvent>();
            setUp.Add(midiUtilities.createTrackNameEvent(dataReader.getPartName(scorepartwise1, part.id)));
            setUp.Add(midiUtilities.createBankSelectEvent(Math.Min(dataReader.getMidiBank(scorePart) - 1, MIDIConstants.VALUE_BYTE_MAX), channel));
            MIDIEventChannel programChange = new MIDIEventChannel(MIDIConstants.ChannelEventProgramChange, (byte)channel, (byte)(dataReader.getMidiProgram(scorePart) - 1), null);
            programChange.setDeltaTime(0);
            setUp.Add(programChange);
            setUp.Add(midiUtilities.createVolumeEvent(dataReader.getVolume(scorePart) * volume * MIDIConstants.VALUE_BYTE_MAX / 10000, channel));
            // MusicXML pan: -90 hard left, 90 hard right.
            setUp.Add(midiUtilities.createPanEvent(Math.Max(0, Math.Min(MIDIConstants.VALUE_BYTE_MAX, dataReader.getPan(scorePart) * 64 / 90 + 64)), channel));

            List<MIDIEvent> keys = new List<MIDIEvent>();
            List<MidiNote> notes = new List<MidiNote>();
            // The note still held by a tie, by key.
            Dictionary<int, MidiNote> tiedNotes = new Dictionary<int, MidiNote>();
            byte velocity = MIDIConstants.F;
            for (int i = 0; i < measuresOrder.Count; i++)
            {
                int measureN = measuresOrder[i];
                if (measureN >= dursMeasures.Count || measureN >= part.measure.Length || part.measure[measureN].Items == null)
                {
                    continue;
                }
                double position = 0;
                double lastStart = 0;
                foreach (object item in part.measure[measureN].Items)
                {
                    if (item is backup)
                    {
                        position -= (double)((backup)item).duration;
                    }
                    else if (item is forward)
                    {
                        position += (double)((forward)item).duration;
                    }
                    else if (item is direction)
                    {
                        velocity = getVelocity((direction)item, velocity);
                    }
                    else if (item is attributes && ((attributes)item).key != null)
                    {
                        key key = ((attributes)item).key[0];
                        byte mode = key.Items != null && Array.IndexOf(key.Items, "minor") >= 0 ? MIDIConstants.minor : MIDIConstants.major;
                        keys.Add(createMetaEvent(MIDIConstants.MetaEventKeySignature, "" + (char)(key.getFifthsInt() & 0xFF) + (char)mode, measuresStart[i] + (long)position));
                    }
                    else if (item is note && !((note)item).isGraceNote())
                    {
                        note note = (note)item;
                        double duration = note.getDuration().HasValue ? (double)note.getDuration().Value : TQN;
                        double noteStart = lastStart;
                        if (!note.hasChord())
                        {
                            noteStart = position;
                            lastStart = position;
                            position += duration;
                        }
                        if (note.isRest())
                        {
                            continue;
                        }
                        int key = getIntPitch(scorepartwise1, note, track);
                        if (transpose != null && note.getUnpitched() == null)
                        {
                            key += (int)transpose.chromatic;
                        }
                        if (key < 0 || key > MIDIConstants.VALUE_BYTE_MAX || duration <= 0)
                        {
                            continue;
                        }
                        double tickStart = measuresStart[i] + noteStart;
                        MidiNote midiNote;
                        if (dataReader.containsTie(note, startstopcontinue.stop) && tiedNotes.TryGetValue(key, out midiNote) && midiNote.DurationAtEnd == tickStart)
                        {
                            midiNote.DurationAtEnd = tickStart + duration;
                        }
                        else
                        {
                            midiNote = new MidiNote();
                            midiNote.MIDIEventNoteOn = new MIDIEventChannel(MIDIConstants.ChannelEventNoteOn, (byte)channel, (byte)key, velocity);
                            midiNote.MIDIEventNoteOff = new MIDIEventChannel(MIDIConstants.ChannelEventNoteOff, (byte)channel, (byte)key, (byte)0);
                            midiNote.DurationAtStart = tickStart;
                            midiNote.DurationAtEnd = tickStart + duration;
                            notes.Add(midiNote);
                        }
                        if (dataReader.containsTie(note, startstopcontinue.start))
                        {
                            tiedNotes[key] = midiNote;
                        }
                        else
                        {
                            tiedNotes.Remove(key);
                        }
                    }
                }
            }

            // Note-offs go before the note-ons of the same tick, so a note struck again is not cut.
            List<MIDIEvent> events = keys;
            foreach (MidiNote midiNote in notes)
            {
                midiNote.MIDIEventNoteOff.setDeltaTime((long)midiNote.DurationAtEnd);
                events.Add(midiNote.MIDIEventNoteOff);
            }
            foreach (MidiNote midiNote in notes)
            {
                midiNote.MIDIEventNoteOn.setDeltaTime((long)midiNote.DurationAtStart);
                events.Add(midiNote.MIDIEventNoteOn);
            }
            events = midiUtilities.calculateEventDurations(events);
            events.InsertRange(0, setUp);
            MIDITrack midiTrack = new MIDITrack();
            midiTrack.setEvent(events);
            return midiTrack;
        }

        /// <summary>
        /// The velocity of a dynamics mark in the direction (pppp to ffff); other marks keep the
        /// velocity.
        /// </summary>
        private byte getVelocity(direction direction, byte velocity)
        {
            if (direction.directiontype != null)
            {
                foreach (directiontype directionType in direction.directiontype)
                {
                    if (directionType.Items == null)
                    {
                        continue;
                    }
                    foreach (object item in directionType.Items)
                    {
                        dynamics dynamics = item as dynamics;
                        if (dynamics != null && dynamics.ItemsElementName != null)
                        {
                            foreach (ItemsChoiceType5 mark in dynamics.ItemsElementName)
                            {
                                switch (mark)
                                {
                                    case ItemsChoiceType5.pppppp:
                                    case ItemsChoiceType5.ppppp:
                                    case ItemsChoiceType5.pppp: velocity = MIDIConstants.Pppp; break;
                                    case ItemsChoiceType5.ppp: velocity = MIDIConstants.Ppp; break;
                                    case ItemsChoiceType5.pp: velocity = MIDIConstants.Pp; break;
                                    case ItemsChoiceType5.p: velocity = MIDIConstants.P; break;
                                    case ItemsChoiceType5.mp: velocity = MIDIConstants.Mp; break;
                                    case ItemsChoiceType5.mf: velocity = MIDIConstants.Mf; break;
                                    case ItemsChoiceType5.f: velocity = MIDIConstants.F; break;
                                    case ItemsChoiceType5.ff: velocity = MIDIConstants.Ff; break;
                                    case ItemsChoiceType5.fff: velocity = MIDIConstants.Fff; break;
                                    case ItemsChoiceType5.ffff:
                                    case ItemsChoiceType5.fffff:
                                    case ItemsChoiceType5.ffffff: velocity = MIDIConstants.Ffff; break;
                                }
                            }
                        }
                    }
                }
            }
            return velocity;
        }
    }
}
