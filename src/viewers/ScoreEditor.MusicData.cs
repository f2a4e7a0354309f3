/*
 * Reshapes the notes, rests, directions and other items of MusicXML measures for the score editor.
 * It splits a measure's item array into per-staff, per-voice lists of time-stamped instants, edits
 * those lists, and flattens them back into an item array, adding rests, backup and forward
 * elements where needed. adjustMeasureDuration drives the main path: getMeasureDataDividedByVoices
 * builds the lists, rests pad short voices, and items past the target length are cut, tied or
 * moved into a second set of lists; joinRests, roundDurations and getMusicData then finish the
 * work and the measure's Items are replaced. Durations are decimals in the measure's duration
 * units, and changes to existing objects go through dataWriter or Edit with undoRedoActionsCache.
 * transposeSelection and deleteSlurs edit pitches and notations of existing notes in place.
 */
using WelteRix.musicxml;
using WelteRix.musicxmlUtilities;
using WelteRix.utilities;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Xml.Serialization;

namespace WelteRix.viewers
{
    public partial class ScoreEditor
    {
        /// <summary>
        /// Splits every normal note of an instant at durInstant. Each note is cut to durInstant and
        /// tied forward, and a copy of length durResidual, tied back, goes into a new instant that
        /// starts durInstant later. Items that are not normal notes stay only in the original
        /// instant. For example, an instant at 960 with durInstant 480 and durResidual 240 yields a
        /// new instant at 1440 holding 240-unit copies.
        /// </summary>
        private MusicDataRepresentation createNextMusicDataRepresentation(MusicDataRepresentation dataRepresentation, decimal durInstant, decimal durResidual)
        {
            MusicDataRepresentation newDataRepresentation = new MusicDataRepresentation();
            newDataRepresentation.MuisicData = new List<object>();
            newDataRepresentation.StartDuration = dataRepresentation.StartDuration + durInstant;

            if (dataRepresentation.MuisicData != null)
            {
                foreach (object obj in dataRepresentation.MuisicData)
                {
                    if (dataReader.isNormalNote(obj))
                    {
                        note note0 = ((note)obj);
                        dataWriter.setDuration(note0, durInstant, undoRedoActionsCache);
                        // Called after every duration change in this file, so the note's type data
                        // is recomputed from the value just set; 480 is passed in every such call.
                        dataWriter.fillMusicXMLNoteType(note0, 480, undoRedoActionsCache);

                        // The copy is taken after the duration change but before the start tie is
                        // attached to the original; the copy then gets its own duration and a stop
                        // tie.
                        note note1 = (note)note0.Copy();

                        dataWriter.AddNoteTie(note0, startstopcontinue.start, undoRedoActionsCache);
                        dataWriter.setDuration(note1, durResidual, undoRedoActionsCache);
                        dataWriter.fillMusicXMLNoteType(note1, 480, undoRedoActionsCache);
                        dataWriter.AddNoteTie(note1, startstopcontinue.stop, undoRedoActionsCache);
                        newDataRepresentation.MuisicData.Add(note1);
                    }
                }
            }

            return newDataRepresentation;
        }

        /// <summary>
        /// Sets the same duration on every note of the instant, chord members included, and
        /// recomputes each note's type. A null item list leaves nothing to change.
        /// </summary>
        private void updateInstantDuration(MusicDataRepresentation musicData, decimal duration)
        {
            if (musicData.MuisicData != null)
            {
                foreach (object obj in musicData.MuisicData)
                {
                    if (obj.GetType() == typeof(note))
                    {
                        note note0 = ((note)obj);
                        dataWriter.setDuration(note0, duration, undoRedoActionsCache);
                        dataWriter.fillMusicXMLNoteType(note0, 480, undoRedoActionsCache);
                    }
                }
            }
        }

        /// <summary>
        /// Reports whether any note of the instant has time-modification data, the MusicXML marker
        /// for tuplet timing. Only exact note instances are checked, and a null item list gives
        /// false.
        /// </summary>
        private bool containsTuplet(MusicDataRepresentation musicData)
        {
            if (musicData.MuisicData != null)
            {
                foreach (object obj in musicData.MuisicData)
                {
                    if (obj.GetType() == typeof(note))
                    {
                        note note0 = ((note)obj);
                        if (note0.timemodification != null)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first tuplet element of the given start or stop type found on the instant's
        /// notes. Returns null when no note has one or when the item list is null.
        /// </summary>
        private tuplet getTuplet(MusicDataRepresentation musicData, startstop type)
        {
            if (musicData.MuisicData != null)
            {
                foreach (object obj in musicData.MuisicData)
                {
                    if (obj.GetType() == typeof(note))
                    {
                        note note0 = ((note)obj);
                        tuplet tuplet = dataReader.getTuplet(note0, type);
                        if (tuplet != null)
                        {
                            return tuplet;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Shifts every instant of every voice by the same amount, so their spacing stays
        /// unchanged.
        /// </summary>
        private void increaseStartDuration(List<List<MusicDataRepresentation>> measureItemsDividedByVoices, decimal durationAccumulated)
        {
            foreach (List<MusicDataRepresentation> musicDataList in measureItemsDividedByVoices)
            {
                foreach (MusicDataRepresentation musicData in musicDataList)
                {
                    musicData.StartDuration += durationAccumulated;
                }
            }
        }

        /// <summary>
        /// The length of an instant is the longest duration among its notes, so a chord of a 480
        /// and a 960 note yields 960. Items that are not notes, and notes without a duration, add
        /// nothing; an empty or null list yields 0.
        /// </summary>
        private decimal getInstantDuration(MusicDataRepresentation musicData)
        {
            decimal durationInstant = 0;
            if (musicData.MuisicData != null)
            {
                foreach (object obj in musicData.MuisicData)
                {
                    if (obj.GetType() == typeof(note))
                    {
                        note note0 = ((note)obj);

                        if (note0.getDuration().HasValue)
                        {
                            durationInstant = (decimal)Math.Max((float)durationInstant, (float)note0.getDuration().Value);
                        }
                    }
                }
            }
            return durationInstant;
        }

        /// <summary>
        /// Returns the longest voice end in the measure, each end measured from that voice's own
        /// first instant. Returns 0 when there are no voices.
        /// </summary>
        private decimal getMaxDuration(List<List<MusicDataRepresentation>> measureItemsDividedByVoicesThisTrack)
        {
            decimal maxDuration = 0;

            for (int index = 0; index < measureItemsDividedByVoicesThisTrack.Count; index++)
            {
                decimal stopDuration = getEndDuration(measureItemsDividedByVoicesThisTrack[index]);
                maxDuration = Math.Max(maxDuration, stopDuration);
            }

            return maxDuration;
        }

        /// <summary>
        /// Repeatedly subtracts the value getRoundedDurationWithDots gives for the remaining length
        /// until less than 30 units remain, then returns that leftover. A value already below 30 is
        /// returned unchanged.
        /// </summary>
        private decimal getResidualDuration(decimal noteDur)
        {
            decimal dur = noteDur;
            while (dur >= 30)
            {
                decimal curDur = (decimal)dataWriter.getRoundedDurationWithDots((double)dur, 480, 4, 1);
                dur -= curDur;
            }
            return dur;
        }

        /// <summary>
        /// Fits a measure's content to timeDuration. It pads voices with rests, cuts or moves
        /// anything that reaches past timeDuration, writes the trimmed item array back to
        /// curMeasure, and returns the overflow as a flat item list for the caller. addNoteTie ties
        /// each cut note to its overflow part. isJoinRests limits padding to each staff's longest
        /// voice and merges adjacent rests afterwards.
        /// </summary>
        public List<object> adjustMeasureDuration(CursorPosition cursorPosition, scorepartwisePartMeasure curMeasure, decimal timeDuration, bool addNoteTie, bool isJoinRests)
        {
            // The voice lists are built fresh from curMeasure.Items; changes to them reach the
            // measure only through the Edit near the end of this method.
            List<List<MusicDataRepresentation>> curMeasureItemsDividedByVoices = getMeasureDataDividedByVoices(curMeasure);
            List<decimal> timeDurationEndList = new List<decimal>();
            // The padding target is the longer of the requested length and the longest voice. A
            // short measure therefore grows to timeDuration, and an overfull one is first evened
            // out across voices before the cut.
            decimal maxTimeDurationEnd = timeDuration;

            for (int index = 0; index < curMeasureItemsDividedByVoices.Count; index++)
            {
                decimal timeDurationEnd = getEndDuration(curMeasureItemsDividedByVoices[index]);
                timeDurationEndList.Add(timeDurationEnd);

                maxTimeDurationEnd = Math.Max(maxTimeDurationEnd, timeDurationEnd);
            }

            //complete the measure if need
            decimal curStartDuration = 0;
            for (int index = 0; index < curMeasureItemsDividedByVoices.Count; index++)
            {
                List<MusicDataRepresentation> measureItemsDividedByVoicesThisTrack = curMeasureItemsDividedByVoices[index];
                // Staff and voice numbers are read from this voice's own notes, so the rests
                // created below land in the same staff and voice.
                List<int> voiceStaff = getVoiceStaff(measureItemsDividedByVoicesThisTrack);
                int staffN = voiceStaff[0];
                int voiceN = voiceStaff[1];
                decimal tstart = getEndDuration(measureItemsDividedByVoicesThisTrack);
                decimal maxDurationThisStaff = getMaxDurationWithVoice(curMeasureItemsDividedByVoices, staffN);
                // Voices already at or past the target are skipped. With isJoinRests, only a voice
                // that reaches its staff's longest end is padded; other voices on that staff stay
                // short.
                if (tstart >= 0 && tstart < maxTimeDurationEnd)
                {
                    if (maxDurationThisStaff == tstart || !isJoinRests)
                    {
                        // The missing length is filled with a run of rests, each sized by
                        // getRoundedDurationWithDots for the length still missing, and placed one
                        // after the other.
                        decimal dur = maxTimeDurationEnd - tstart;
                        decimal durRem = dur;
                        decimal accumulatedDuration = 0;
                        while (durRem > 0)
                        {
                            decimal maxDur = (decimal)dataWriter.getRoundedDurationWithDots((double)durRem, 480, 4, 1);
                            MusicDataRepresentation musicDataRepresentation = new MusicDataRepresentation();
                            musicDataRepresentation.MuisicData = new List<object>();
                            musicDataRepresentation.StartDuration = tstart + accumulatedDuration;
                            // getEndDuration measures from the voice's first instant, so that
                            // instant's start is added back to place the rest on the measure's
                            // absolute time line.
                            if(measureItemsDividedByVoicesThisTrack.Count > 0)
                            {
                                musicDataRepresentation.StartDuration += measureItemsDividedByVoicesThisTrack[0].StartDuration;
                            }
                            note maxDurNote = dataWriter.createNoteRest(voiceN);
                            maxDurNote.staff = staffN + "";
                            maxDurNote.voice = voiceN + "";
                            // The rest is a new object, so its duration is set without recording
                            // an undo step.
                            dataWriter.setDuration(maxDurNote, maxDur, null);
                            musicDataRepresentation.MuisicData.Add(maxDurNote);
                            measureItemsDividedByVoicesThisTrack.Add(musicDataRepresentation);
                            accumulatedDuration += maxDur;
                            durRem -= maxDur;

                            // Ends the loop if rounding gives no positive length, since durRem
                            // would otherwise never shrink.
                            if (maxDur <= 0) { durRem = 0; }
                        }

                    }
                }
                // Tracks the earliest first-instant start among the voices, and the next loop
                // measures every instant from it. Voice 0 sets it when non-empty; later voices
                // only lower it.
                if (measureItemsDividedByVoicesThisTrack.Count > 0)
                {
                    decimal curDur = measureItemsDividedByVoicesThisTrack[0].StartDuration;
                    if (index == 0 || curDur < curStartDuration)
                    {
                        curStartDuration = curDur;
                    }
                }
            }

            // Receives the items for the next measure: one list per voice, in the same order as
            // the current voices, with starts counted from the next measure's beginning.
            List<List<MusicDataRepresentation>> measureItemsDividedByVoicesForNextMeasure = new List<List<MusicDataRepresentation>>();

            //adjust in the measure
            for (int index = 0; index < curMeasureItemsDividedByVoices.Count; index++)
            {
                List<MusicDataRepresentation> measureItemsDividedByVoicesThisVoice = new List<MusicDataRepresentation>();
                for (int indexInstant = 0; indexInstant < curMeasureItemsDividedByVoices[index].Count; indexInstant++)
                {
                    MusicDataRepresentation musicDataRepresentation = curMeasureItemsDividedByVoices[index][indexInstant];
                    // The start is made relative to the earliest voice start so that it can be
                    // compared with timeDuration.
                    decimal startDuration = musicDataRepresentation.StartDuration - curStartDuration;
                    bool isMusicDataMoved = false;

                    for (int musicDataIndex = 0; musicDataIndex < musicDataRepresentation.MuisicData.Count; musicDataIndex++)
                    {
                        object musicData = musicDataRepresentation.MuisicData[musicDataIndex];
                        // For a normal note this becomes the note's end; for any other item it
                        // stays the instant's start.
                        decimal curMusicDataStart = startDuration;
                        if (musicData.GetType() == typeof(note))
                        {
                            note note0 = (note)musicData;
                            if (dataReader.isNormalNote(note0))
                            {
                                tuplet tupletStart = dataReader.getTuplet(note0, startstop.start);
                                if (tupletStart != null)
                                {
                                    // A tuplet starting inside the measure is checked against the
                                    // barline. deleteTupletIfExcedMeasure strips its tuplet
                                    // markings when the tuplet would end past timeDuration.
                                    if (curMusicDataStart < timeDuration)
                                    {
                                        deleteTupletIfExcedMeasure(tupletStart, curMeasureItemsDividedByVoices[index], indexInstant, timeDuration, curMusicDataStart + (note0.getDuration() ?? 0));
                                    }
                                }
                                if (note0.getDuration().HasValue)
                                {
                                    decimal durEnd = note0.getDuration().Value;
                                    curMusicDataStart += durEnd;
                                }

                            }
                        }

                        // An item is handled when it reaches past the barline, or when it is an
                        // attributes element exactly at the barline; such an attributes element
                        // then opens the next measure instead of closing this one.
                        if ((curMusicDataStart > timeDuration)
                            || (curMusicDataStart == timeDuration && musicData.GetType() == typeof(attributes)))
                        {
                            // An item whose instant starts at or after timeDuration moves whole to
                            // the next measure, shifted back by timeDuration. For example, with
                            // timeDuration 1920 a note starting at 2400 lands at 480.
                            if (startDuration >= timeDuration)
                            {
                                isMusicDataMoved = true;
                                insertMusicData(startDuration - timeDuration, musicData, measureItemsDividedByVoicesThisVoice);

                            }
                            else if (dataReader.isNormalNote(musicData))
                            {
                                // A note that starts before the barline and ends after it is
                                // shortened to end exactly at the barline. For example, with
                                // timeDuration 1920 a 960 note at 1440 becomes 480 long and leaves
                                // a residual of 480.
                                decimal newDuration = timeDuration - startDuration;
                                note note0 = (note)musicData;
                                dataWriter.setDuration(note0, newDuration, undoRedoActionsCache);

                                decimal residualDuration = curMusicDataStart - timeDuration;

                                // Residuals below 30 are dropped. A longer one becomes a clone of
                                // the note, placed at time 0 of the next measure and tied to the
                                // shortened note when addNoteTie is set.
                                if (residualDuration >= 30)
                                {
                                    // The clone is a new object, so its duration and stop tie are
                                    // set without the undo cache.
                                    note newNote = (note)note0.Clone();
                                    dataWriter.setDuration(newNote, residualDuration, null);
                                    if (addNoteTie)
                                    {
                                        dataWriter.AddNoteTie(note0, startstopcontinue.start, undoRedoActionsCache);
                                        dataWriter.AddNoteTie(newNote, startstopcontinue.stop, null);
                                    }
                                    insertMusicData(0, newNote, measureItemsDividedByVoicesThisVoice);
                                }
                            }
                        }
                    }

                    // Once any item of the instant has moved, the whole instant is removed from
                    // the current voice. The index steps back so that the instant shifted into
                    // this slot is not skipped.
                    if (isMusicDataMoved)
                    {

                        // Only when a cursor is given and addNoteTie is off, removeTieStart is
                        // called with the cursor position for each note of the moved instant that
                        // carries a tie stop.
                        if (cursorPosition != null && !addNoteTie)
                        {
                            MusicDataRepresentation curMusicDataRepresentation = curMeasureItemsDividedByVoices[index][indexInstant];
                            for (int indexMusicData = 0; indexMusicData < curMusicDataRepresentation.MuisicData.Count; indexMusicData++)
                            {
                                object curMusicData = curMusicDataRepresentation.MuisicData[indexMusicData];
                                if(curMusicData.GetType() == typeof(note))
                                {
                                    note note0 = (note) curMusicData;
                                    if (dataReader.containsTie(note0, startstopcontinue.stop))
                                    {
                                        removeTieStart(cursorPosition, note0);
                                    }
                                }
                            }
                        }
                        curMeasureItemsDividedByVoices[index].RemoveAt(indexInstant);
                        indexInstant--;
                    }
                }

                measureItemsDividedByVoicesForNextMeasure.Add(measureItemsDividedByVoicesThisVoice);
            }

            // Rests are merged before rounding, so a merged rest whose length is not a single
            // rounded value is split again by roundDurations.
            if (isJoinRests)
            {
                joinRests(curMeasureItemsDividedByVoices);
            }

            // Both sides are rounded with 2 as the dots argument, which may break notes into
            // several tied pieces.
            roundDurations(curMeasureItemsDividedByVoices, 2);
            roundDurations(measureItemsDividedByVoicesForNextMeasure, 2);

            List<object> measureMusicData = getMusicData(curMeasureItemsDividedByVoices);
            // Replaces the measure's whole item array through Edit, so the change is recorded in
            // undoRedoActionsCache.
            curMeasure.Edit("Items", measureMusicData.ToArray(), undoRedoActionsCache);

            // The overflow is flattened the same way but is not written into any measure here; it
            // is only returned.
            List<object> nextMusicData = getMusicData(measureItemsDividedByVoicesForNextMeasure);

            return nextMusicData;
        }

        /// <summary>
        /// Returns the longest end among the voices whose detected staff is staffN, each end
        /// measured from that voice's own first instant. Returns 0 if no voice matches.
        /// </summary>
        private decimal getMaxDurationWithVoice(List<List<MusicDataRepresentation>> measureItemsDividedByVoices, int staffN)
        {
            decimal maxDuration = 0;

            for (int index = 0; index < measureItemsDividedByVoices.Count; index++)
            {
                List<int> voiceStaff = getVoiceStaff(measureItemsDividedByVoices[index]);
                int curStaffN = voiceStaff[0];

                decimal stopDuration = getEndDuration(measureItemsDividedByVoices[index]);
                if (staffN == curStaffN)
                {
                    maxDuration = Math.Max(maxDuration, stopDuration);

                }

            }

            return maxDuration;
        }

        /// <summary>
        /// Looks ahead from the instant at index for the stop of tuplet0, adding non-chord note
        /// durations to instantDur, which enters as the end of the starting note. If the running
        /// end is past timeDuration when the matching stop is reached, tuplet data is removed. It
        /// goes from normal notes of the starting instant through the instant holding the stop, and
        /// all start times of the voice are then rebuilt from 0.
        /// </summary>
        private void deleteTupletIfExcedMeasure(tuplet tuplet0, List<MusicDataRepresentation> musicDataRepresentations, int index, decimal timeDuration, decimal instantDur)
        {
            bool hasExced = false;

            //search for tuplet stop
            for (int musicDataRepresentationIndex = index + 1; musicDataRepresentationIndex < musicDataRepresentations.Count; musicDataRepresentationIndex++)
            {
                List<object> objs = musicDataRepresentations[musicDataRepresentationIndex].MuisicData;
                foreach (object obj in objs)
                {
                    if (obj.GetType() == typeof(note))
                    {
                        note note1 = (note)obj;
                        if (note1.getDuration().HasValue)
                        {
                            // Chord members share their instant's time, so only a note without the
                            // chord flag advances the running end.
                            if (!note1.hasChord())
                            {
                                instantDur += note1.getDuration().Value;

                            }

                            tuplet tupletStop = dataReader.getTuplet(note1, startstop.stop);
                            if (tupletStop != null)
                            {
                                // Tuplets are matched by number, so a stop for a tuplet with a
                                // different number does not end the search.
                                if (tupletStop.getNumberInt() == tuplet0.getNumberInt())
                                {
                                    if (instantDur > timeDuration)
                                    {
                                        hasExced = true;
                                        break;
                                    }
                                }
                            }

                        }
                    }
                }

                if (hasExced)
                {
                    break;
                }
            }


            //remove timemodification and tuplet
            if (hasExced)
            {
                bool hasRemoved = false;
                // Removal starts at the starting instant itself and finishes the whole instant
                // that holds the matching stop before the loop ends.
                for (int musicDataRepresentationIndex = index; musicDataRepresentationIndex < musicDataRepresentations.Count; musicDataRepresentationIndex++)
                {
                    List<object> objs = musicDataRepresentations[musicDataRepresentationIndex].MuisicData;
                    foreach (object obj in objs)
                    {
                        if (obj.GetType() == typeof(note))
                        {
                            note note1 = (note)obj;
                            if (dataReader.isNormalNote(note1))
                            {
                                decimal durInstant = note1.getDuration().Value;

                                tuplet tupletStop = dataReader.getTuplet(note1, startstop.stop);

                                deleteTimeModification(note1);
                                deleteTuplet(note1);

                                decimal durEnd = note1.getDuration().Value;

                                if (tupletStop != null)
                                {
                                    if (tupletStop.getNumberInt() == tuplet0.getNumberInt())
                                    {
                                        hasRemoved = true;
                                    }
                                }
                            }
                        }
                    }

                    if (hasRemoved)
                    {
                        break;
                    }
                }

                //change start duration
                decimal curStartDuration = 0;
                // Start times are rebuilt in order from 0. Each instant gets the running total and
                // then adds the duration of its first non-chord note that has one; an instant
                // without such a note adds nothing. The voice therefore starts at 0 afterwards,
                // whatever its earlier first start was.
                for (int musicDataRepresentationIndex = 0; musicDataRepresentationIndex < musicDataRepresentations.Count; musicDataRepresentationIndex++)
                {
                    MusicDataRepresentation curRepresentation = musicDataRepresentations[musicDataRepresentationIndex];
                    curRepresentation.StartDuration = curStartDuration;
                    foreach (object obj in curRepresentation.MuisicData)
                    {
                        if (obj.GetType() == typeof(note))
                        {
                            note note1 = (note)obj;
                            if (note1.getDuration().HasValue && !note1.hasChord())
                            {
                                curStartDuration += note1.getDuration().Value;
                                break;
                            }
                        }
                    }



                }
            }

        }

        /// <summary>
        /// Merges runs of rests within each voice. When an instant whose first item is a rest
        /// follows another such instant, the earlier rest absorbs its duration and the later
        /// instant is removed. For example, rests of 480 and 960 in a row become one rest of 1440.
        /// A non-rest note or a non-note first item breaks the run; empty instants do not.
        /// </summary>
        private void joinRests(List<List<MusicDataRepresentation>> musicDataRepresentationsList)
        {
            foreach (List<MusicDataRepresentation> musicDataRepresentations in musicDataRepresentationsList)
            {
                note prevRest = null;
                for (int index = 0; index < musicDataRepresentations.Count; index++)
                {
                    MusicDataRepresentation musicDataRepresentation = musicDataRepresentations[index];
                    if (musicDataRepresentation.MuisicData != null && musicDataRepresentation.MuisicData.Count > 0)
                    {
                        object musicData = musicDataRepresentation.MuisicData[0];
                        if (musicData.GetType() == typeof(note))
                        {
                            note curRest = null;
                            note curNote = (note)musicData;
                            if (curNote.isRest())
                            {
                                curRest = curNote;
                            }

                            // Only the first item of each instant is checked. Removing the instant
                            // removes all of its items, not just the rest.
                            if (prevRest != null && curRest != null)
                            {
                                dataWriter.setDuration(prevRest, (decimal)prevRest.getDuration() + (decimal)curRest.getDuration(), undoRedoActionsCache);
                                musicDataRepresentations.RemoveAt(index);

                                // Steps back so the instant that moves into this index is compared
                                // with the same prevRest, letting three or more rests merge into
                                // one.
                                index--;
                            }
                            else
                            {
                                prevRest = curRest;
                            }
                        }
                        else
                        {
                            prevRest = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the per-voice lists from the measure's items in document order while tracking the
        /// current time: forward adds its duration, backup subtracts it, and each non-chord normal
        /// note records its start and then advances the time by its duration. Normal notes are
        /// placed at that recorded start, so chord notes, which do not update it, join the previous
        /// note's instant. Every other item is placed at the current time.
        /// </summary>
        private List<List<MusicDataRepresentation>> getMeasureDataDividedByVoices(scorepartwisePartMeasure currentMeasure)
        {
            List<List<MusicDataRepresentation>> measureItemsDividedByVoices
                = new List<List<MusicDataRepresentation>>();

            decimal curStartDuration = 0;
            // Holds the start of the latest non-chord normal note, or the time reached by the
            // latest forward or backup.
            decimal curStartForwardBackupDuration = 0;

            int curStaffN = 1;
            int curVoiceN = 1;

            if (currentMeasure.Items != null)
            {
                for (int index = 0; index < currentMeasure.Items.Length; index++)
                {
                    object item = currentMeasure.Items[index];
                    if (item.GetType() == typeof(forward))
                    {
                        forward forward0 = (forward)item;
                        curStartDuration += forward0.duration;
                        curStartForwardBackupDuration = curStartDuration;
                    }
                    else if (item.GetType() == typeof(backup))
                    {
                        backup backup0 = (backup)item;
                        curStartDuration -= backup0.duration;
                        curStartForwardBackupDuration = curStartDuration;
                    }
                    else
                    {
                        if (dataReader.isNormalNote(item))
                        {
                            note note0 = (note)item;
                            curStaffN = note0.getStaffN();
                            curVoiceN = note0.getVoice();

                            if (note0.getDuration().HasValue && !note0.hasChord())
                            {
                                curStartForwardBackupDuration = curStartDuration;
                                curStartDuration += note0.getDuration().Value;
                            }
                        }
                        // A direction sets its own staff and voice -1, which
                        // getMusicDataRepresentation matches with the first list of that staff.
                        if (item.GetType() == typeof(direction))
                        {
                            direction direction0 = (direction)item;
                            curStaffN = direction0.getStaffN();
                            curVoiceN = -1;
                        }
                        if (dataReader.isNormalNote(item))
                        {
                            insertMusicData(curStartForwardBackupDuration, item, getMusicDataRepresentation(measureItemsDividedByVoices, curStaffN, curVoiceN));
                        }
                        else
                        {
                            // Items other than notes and directions keep the staff and voice of
                            // the item before them, or staff 1 and voice 1 at the start of the
                            // measure.
                            insertMusicData(curStartDuration, item, getMusicDataRepresentation(measureItemsDividedByVoices, curStaffN, curVoiceN));
                        }

                    }

                }
            }

            return measureItemsDividedByVoices;
        }

        /// <summary>
        /// Finds the voice list whose detected staff equals staffN and whose voice equals voiceN,
        /// where -1 on either side matches any voice. If none matches, a new empty list is appended
        /// and returned. An empty list reads as staff 1 with voice -1 until the caller inserts into
        /// it.
        /// </summary>
        private List<MusicDataRepresentation> getMusicDataRepresentation(List<List<MusicDataRepresentation>> measureItemsDividedByVoices, int staffN, int voiceN)
        {
            for (int index = 0; index < measureItemsDividedByVoices.Count; index++)
            {
                List<int> voiceStaff = getVoiceStaff(measureItemsDividedByVoices[index]);
                int curStaffN = voiceStaff[0];
                int curVoiceN = voiceStaff[1];

                if (curStaffN == staffN)
                {
                    if (curVoiceN == voiceN || voiceN == -1 || curVoiceN == -1)
                    {
                        return measureItemsDividedByVoices[index];
                    }
                }
            }

            List<MusicDataRepresentation> musicDataRepresentations = new List<MusicDataRepresentation>();
            measureItemsDividedByVoices.Add(musicDataRepresentations);
            return musicDataRepresentations;

        }

        /// <summary>
        /// Detects a voice list's staff and voice from its items and returns them as [staff,
        /// voice], defaulting to staff 1 and voice -1. Every note seen overwrites both values, and
        /// each instant is scanned only up to its first normal note, so the result comes from the
        /// last note seen across the instants. A direction sets only the staff, and only while the
        /// voice is still -1.
        /// </summary>
        private List<int> getVoiceStaff(List<MusicDataRepresentation> voiceStaff)
        {
            int staffN = 1;
            int voiceN = -1;

            for (int index = 0; index < voiceStaff.Count; index++)
            {
                MusicDataRepresentation curRep = voiceStaff[index];

                if (curRep.MuisicData != null)
                {
                    for (int index0 = 0; index0 < curRep.MuisicData.Count; index0++)
                    {
                        object obj = curRep.MuisicData[index0];
                        if (obj.GetType() == typeof(note))
                        {
                            note note0 = (note)obj;
                            voiceN = note0.getVoice();
                            staffN = note0.getStaffN();
                            if (dataReader.isNormalNote(note0))
                            {
                                break;
                            }
                        }

                        if (obj.GetType() == typeof(direction))
                        {
                            if (voiceN == -1)
                            {
                                direction direction0 = (direction)obj;
                                voiceN = -1;
                                staffN = direction0.getStaffN();
                            }
                        }


                    }
                }
            }

            List<int> ret = new List<int>();
            ret.Add(staffN);
            ret.Add(voiceN);
            return ret;
        }

        /// <summary>
        /// Returns the end time of a voice measured from its first instant: the last instant's
        /// offset plus its longest note. For instants at 0 and 1440 with a last note of 480, the
        /// result is 1920. An empty list gives 0, and Math.Max keeps a negative result from being
        /// returned.
        /// </summary>
        private decimal getEndDuration(List<MusicDataRepresentation> musicData)
        {
            decimal stopDuration = 0;
            if (musicData.Count > 0)
            {
                int lastIndex = musicData.Count - 1;

                decimal curStopDuration = (musicData[lastIndex].StartDuration - musicData[0].StartDuration) + getInstantDuration(musicData[lastIndex]);
                stopDuration = Math.Max(stopDuration, curStopDuration);

            }

            return stopDuration;
        }

        /// <summary>
        /// Flattens per-voice lists back into one MusicXML item sequence. Within a voice, a gap
        /// before the next instant is filled with rests and an overlap is stepped back with a
        /// backup. The running end advances by non-chord note durations and by any forward and
        /// backup items. Between voices, a backup or forward moves to where the next non-empty
        /// voice begins.
        /// </summary>
        private List<object> getMusicData(List<List<MusicDataRepresentation>> measureItemsDividedByVoicesForNextMeasure)
        {
            List<object> curMusicData = new List<object>();

            for (int index = 0; index < measureItemsDividedByVoicesForNextMeasure.Count; index++)
            {
                List<int> voiceStaff = getVoiceStaff(measureItemsDividedByVoicesForNextMeasure[index]);
                int staffN = voiceStaff[0];
                int voiceN = voiceStaff[1];

                decimal curStopDuration = 0;
                decimal curStart = 0;
                for (int indexInstant = 0; indexInstant < measureItemsDividedByVoicesForNextMeasure[index].Count; indexInstant++)
                {
                    MusicDataRepresentation curRep = measureItemsDividedByVoicesForNextMeasure[index][indexInstant];

                    // Starts are taken relative to the voice's first instant, so each voice is
                    // written from the current position.
                    decimal curDurStart = curRep.StartDuration - measureItemsDividedByVoicesForNextMeasure[index][0].StartDuration;

                    // A positive gap is filled with rests; a negative one means earlier items ran
                    // past this instant, so a backup of that size steps back. For example, a
                    // running end of 960 and an instant start of 1440 give 480 of rests.
                    decimal curDur = curDurStart - curStopDuration;
                    if (curDur > 0)
                    {
                        //ends of other curMusicData, nextMusicData do not have that end
                        while (curDur > 0)
                        {
                            decimal maxDur = (decimal)dataWriter.getRoundedDurationWithDots((double)curDur, 480, 4, 1);
                            note maxDurNote = dataWriter.createNoteRest(voiceN);
                            maxDurNote.staff = staffN + "";
                            maxDurNote.voice = voiceN + "";
                            dataWriter.setDuration(maxDurNote, maxDur, null);
                            curMusicData.Add(maxDurNote);

                            curDur -= maxDur;

                            // Ends the loop if rounding gives no positive length, since curDur
                            // would otherwise never shrink.
                            if (maxDur <= 0) { curDur = 0; }
                        }


                    }
                    else if (curDur < 0)
                    {
                        backup backup = new backup();
                        backup.duration = Math.Abs(curDur);
                        curMusicData.Add(backup);
                    }

                    // The running end restarts at this instant's start before the instant's own
                    // items advance it.
                    curStopDuration = curDurStart;
                    for (int musicDataIndex = 0; musicDataIndex < curRep.MuisicData.Count; musicDataIndex++)
                    {
                        object musicData = curRep.MuisicData[musicDataIndex];
                        if (dataReader.isNormalNote(musicData))
                        {
                            note note0 = (note)musicData;
                            if (note0.getDuration().HasValue && !note0.hasChord())
                            {
                                curStopDuration += note0.getDuration().Value;

                            }

                            dataWriter.fillMusicXMLNoteType(note0, 480, undoRedoActionsCache);
                        }
                        else
                        {
                            if (musicData.GetType() == typeof(backup))
                            {
                                backup bak = (backup)musicData;
                                curStopDuration -= bak.duration;
                            }
                            if (musicData.GetType() == typeof(forward))
                            {
                                forward forw = (forward)musicData;
                                curStopDuration += forw.duration;
                            }
                        }

                        curMusicData.Add(musicData);
                    }

                    // Remembers the absolute start of the voice's first instant, used to line up
                    // with the next voice.
                    if (indexInstant == 0)
                    {
                        curStart = curRep.StartDuration;
                    }
                }

                // After each voice except the last, the position moves to the next non-empty
                // voice's start. For example, a voice from 0 ending at 1920, followed by one
                // starting at 480, gives diff -480 and a backup of 1440. A result below 0 becomes
                // a forward instead.
                if (index + 1 < measureItemsDividedByVoicesForNextMeasure.Count)
                {
                    if (curStopDuration > 0)
                    {
                        List<MusicDataRepresentation> curVoiceStaff = getNextNonEmptyMusicRepresentation(measureItemsDividedByVoicesForNextMeasure, index);
                        if (curVoiceStaff != null)
                        {
                            decimal diff = curStart - curVoiceStaff[0].StartDuration;
                            decimal forPrev = curStopDuration + diff;
                            if (forPrev > 0)
                            {
                                backup bak = new backup();
                                bak.duration = forPrev;
                                curMusicData.Add(bak);
                            }
                            else if (forPrev < 0)
                            {
                                forward forw = new forward();
                                forw.duration = -forPrev;
                                curMusicData.Add(forw);
                            }
                        }
                    }
                }
            }

            return curMusicData;
        }

        /// <summary>
        /// Returns the first voice list after index that holds any instants, or null when all later
        /// lists are empty.
        /// </summary>
        private List<MusicDataRepresentation> getNextNonEmptyMusicRepresentation(List<List<MusicDataRepresentation>> dataRepresentations, int index)
        {
            for (int indexNext = index + 1; indexNext < dataRepresentations.Count; indexNext++)
            {
                if (dataRepresentations[indexNext].Count > 0)
                {
                    return dataRepresentations[indexNext];
                }
            }
            return null;
        }

        /// <summary>
        /// Rounds each instant whose first item is a normal note with a positive duration and no
        /// time modification, using getRoundedDurationWithDots with dots passed through. A leftover
        /// of 30 or more becomes a clone inserted at the instant's start plus the rounded length,
        /// and the pieces are tied unless they are rests. That new instant lies later in the same
        /// list, so this loop reaches it and rounds it again; a long uneven value therefore becomes
        /// a chain of pieces.
        /// </summary>
        private void roundDurations(List<List<MusicDataRepresentation>> measureItemsDividedByVoices, int dots)
        {
            for (int index = 0; index < measureItemsDividedByVoices.Count; index++)
            {
                for (int index0 = 0; index0 < measureItemsDividedByVoices[index].Count; index0++)
                {
                    if (measureItemsDividedByVoices[index][index0].MuisicData != null && measureItemsDividedByVoices[index][index0].MuisicData.Count > 0)
                    {
                        object obj = measureItemsDividedByVoices[index][index0].MuisicData[0];
                        if (dataReader.isNormalNote(obj))
                        {
                            note note0 = (note)obj;

                            decimal nDur = 0;
                            if (note0.getDuration().HasValue)
                            {
                                nDur = note0.getDuration().Value;
                            }

                            if (nDur > 0 && note0.timemodification == null)
                            {
                                // The target comes from the first note and is applied to every
                                // normal note of the instant, so chord members get the same length
                                // and the same leftover.
                                decimal curDur = (decimal)dataWriter.getRoundedDurationWithDots((double)nDur, 480, 4, dots);

                                for (int index1 = 0; index1 < measureItemsDividedByVoices[index][index0].MuisicData.Count; index1++)
                                {
                                    if (dataReader.isNormalNote(measureItemsDividedByVoices[index][index0].MuisicData[index1]))
                                    {
                                        // If, for instance, 1200 rounds to 960, each note becomes
                                        // 960 long and a 240 piece is inserted at start + 960; a
                                        // rounded value of 0 or less removes the normal notes from
                                        // the instant instead.
                                        if (curDur > 0)
                                        {
                                            note0 = (note)measureItemsDividedByVoices[index][index0].MuisicData[index1];
                                            dataWriter.setDuration(note0, curDur, undoRedoActionsCache);

                                            decimal residualDur = nDur - curDur;

                                            if (residualDur >= 30)
                                            {
                                                note note1 = (note)note0.Clone();
                                                dataWriter.setDuration(note1, residualDur, null);

                                                if (!note1.isRest())
                                                {
                                                    dataWriter.AddNoteTie(note0, startstopcontinue.start, undoRedoActionsCache);
                                                    dataWriter.AddNoteTie(note1, startstopcontinue.stop, null);
                                                }

                                                //break up a note: write missing data
                                                decimal newStartDuration = measureItemsDividedByVoices[index][index0].StartDuration + curDur;
                                                insertMusicData(newStartDuration, note1, measureItemsDividedByVoices[index]);
                                            }
                                        }
                                        else
                                        {
                                            measureItemsDividedByVoices[index][index0].MuisicData.RemoveAt(index1);
                                            index1--;
                                        }

                                    }
                                }
                            }
                            else if (nDur == 0)
                            {
                                // An instant led by a note of duration 0, or one without a
                                // duration, is emptied completely, including any other items it
                                // held.
                                measureItemsDividedByVoices[index][index0].MuisicData = new List<object>();
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Adds curObject to a voice list kept sorted by start time. The scan covers instants up to
        /// and including those at the same start: an empty one is reused at once, and one whose
        /// first item has curObject's type is remembered, with the last such one winning. One that
        /// starts with a note stops the scan when curObject is not a note. Without a reusable
        /// instant, a new one is inserted after the scanned instants; for a non-note item this puts
        /// it before the notes at the same time.
        /// </summary>
        private void insertMusicData(decimal duration, object curObject, List<MusicDataRepresentation> musicDataList)
        {
            int nextIndex = 0;
            int index = -1;
            int index0;
            for (index0 = 0; index0 < musicDataList.Count; index0++)
            {
                if (musicDataList[index0].StartDuration > duration)
                {
                    break;
                }


                if (musicDataList[index0].StartDuration == duration)
                {
                    if (musicDataList[index0].MuisicData.Count > 0)
                    {
                        if (musicDataList[index0].MuisicData[0].GetType() == curObject.GetType())
                        {
                            index = index0;
                        }
                        else if (musicDataList[index0].MuisicData[0].GetType() == typeof(note) && curObject.GetType() != typeof(note))
                        {
                            index = -1;
                            break;
                        }
                    }
                    else
                    {
                        index = index0;
                        break;
                    }

                }

                // nextIndex only moves past instants that were fully scanned, so after a break it
                // still points at the instant where the scan stopped.
                nextIndex = index0 + 1;
            }

            if (index >= 0)
            {
                musicDataList[index].MuisicData.Add(curObject);
            }
            else
            {
                MusicDataRepresentation musicDataRepresentation = new MusicDataRepresentation();
                musicDataRepresentation.MuisicData = new List<object>();
                musicDataRepresentation.MuisicData.Add(curObject);
                musicDataRepresentation.StartDuration = duration;
                musicDataList.Insert(nextIndex, musicDataRepresentation);
            }
        }

        /// <summary>
        /// Removes every slur element from the note's notations. A notations entry is edited only
        /// if a slur was removed from it, and entries left with no items, or that had none, are
        /// dropped. The note's notations array is replaced, or set to null when empty, only when an
        /// entry was dropped; all edits go through undoRedoActionsCache.
        /// </summary>
        public void deleteSlurs(note note0)
        {
            if(note0.notations != null)
            {
                // Works on a list copy so that entries can be removed while looping; the note
                // itself changes only through the Edit at the end.
                List<notations> notationsList = new List<notations>(note0.notations);
                bool hasChanged = false;
                for(int index = 0; index < notationsList.Count; index++)
                {
                    notations curNotation = notationsList[index];
                    if(curNotation.Items != null)
                    {
                        List<object> curNotationItems = new List<object>(curNotation.Items);
                        bool hasChanged0 = false;
                        for(int index0 = 0; index0 < curNotationItems.Count; index0++)
                        {
                            if(curNotationItems[index0].GetType() == typeof(slur))
                            {
                                hasChanged0 = true;
                                curNotationItems.RemoveAt(index0);
                                index0--;
                            }
                        }

                        // An emptied item list is stored as null rather than an empty array, and
                        // the check below drops entries whose Items is null.
                        object[] curObjTemp = curNotationItems.ToArray();
                        if(curObjTemp.Length == 0)
                        {
                            curObjTemp = null;
                        }

                        if(hasChanged0)
                        {
                            curNotation.Edit("Items", curObjTemp, undoRedoActionsCache);
                        }
                      
                        if (curNotation.Items == null)
                        {
                            hasChanged = true;
                            notationsList.RemoveAt(index);
                            index--;
                        }
                    }
                    else if(curNotation.Items == null)
                    {
                        hasChanged = true;
                        notationsList.RemoveAt(index);
                        index--;
                    }
                }

                notations[] notationsTemp = notationsList.ToArray();
                if (notationsTemp.Length == 0)
                {
                    notationsTemp = null;
                }

                if (hasChanged)
                {
                    note0.Edit("notations", notationsTemp, undoRedoActionsCache);
                }

            }
        }

        /// <summary>
        /// Transposes the pitched notes in the current selection by semitonesToTranspose. The
        /// track, staff, measure and position bounds come from the score drawer, and tracks between
        /// the first and last take all their staves. For each staff, the key signature at the first
        /// selected measure is read and then updated by key changes met while walking the measures.
        /// </summary>
        public void transposeSelection(int semitonesToTranspose)
        {
            List<scorepartwisePart> origParts = new List<scorepartwisePart>(scoreViewer.getScore().part);
            List<scorepartwisePart> showableParts0 = new List<scorepartwisePart>(scoreViewer.getShowableParts());

            int measureCopyStart = scoreViewer.getScoreDrawer().getMeasureCopyStart();
            int measureCopyEnd = scoreViewer.getScoreDrawer().getMeasureCopyEnd();
            int trackStart = scoreViewer.getScoreDrawer().getTrackStart();
            int trackEnd = scoreViewer.getScoreDrawer().getTrackEnd();

            int staffStart = scoreViewer.getScoreDrawer().getStaffStart();
            int staffEnd = scoreViewer.getScoreDrawer().getStaffEnd();

            int indexMeasureStart = scoreViewer.getScoreDrawer().getIndexNoteMeasureStart();
            int indexMeasureEnd =  scoreViewer.getScoreDrawer().getIndexNoteMeasureEnd();

            scorepartwisePart part0 = scoreViewer.getScore().part[trackStart];
            scorepartwisePart part1 = scoreViewer.getScore().part[trackEnd];

            // The drawer's track bounds index the full part list. They are mapped to positions in
            // the showable parts, which is the list the loops below index.
            trackStart = showableParts0.IndexOf(part0);
            trackEnd = showableParts0.IndexOf(part1);

            for(int trackIndex = trackStart; trackIndex <= trackEnd; trackIndex++)
            {
                int staffStart0 = 1;
                // Tracks between the first and last take all staves, counted from the Ystaffs of
                // the first selected measure.
                int staffEnd0 = showableParts0[trackIndex].measure[measureCopyStart].Ystaffs.Count;

                if (trackIndex == trackStart)
                {
                    staffStart0 = staffStart;
                }
                if (trackIndex == trackEnd)
                {
                    staffEnd0 = staffEnd;
                }

                for (int staffIndex = staffStart0; staffIndex <= staffEnd0; staffIndex++)
                {
                    CursorPosition curCursorPosition = new CursorPosition();
                    curCursorPosition.IndexTrack = trackIndex;
                    curCursorPosition.IndexMeasure = measureCopyStart;
                    curCursorPosition.Staff = staffIndex;

                    key keySignature = scoreViewer.getScoreEditor().getKeySignature(curCursorPosition);

                    for (int measureIndex = measureCopyStart; measureIndex <= measureCopyEnd; measureIndex++)
                    {
                        scorepartwisePartMeasure curMeasure = scoreViewer.getShowableParts()[trackIndex].measure[measureIndex];
                        // Positions are limited only in the first and last measure: a
                        // startDuration of 0 takes everything from the start, and an endDuration
                        // of -1 means no upper bound.
                        decimal startDuration = 0;
                        decimal endDuration = -1;
                        if (measureIndex == measureCopyStart)
                        {
                            startDuration = (decimal)getDurationAtPos(curMeasure, indexMeasureStart);
                        }
                        if (measureIndex == measureCopyEnd)
                        {
                            endDuration = (decimal)getDurationAtPos(curMeasure, indexMeasureEnd);
                        }

                        // curDuration holds the start of the last non-chord note and prevDuration
                        // that note's length, so their sum is the current position. The length is
                        // added only when the next note arrives, and backup and forward shift
                        // curDuration directly.
                        decimal curDuration = 0;
                        decimal prevDuration = 0;

                        if (curMeasure.Items != null)
                        {
                            foreach (object obj in curMeasure.Items)
                            {
                                if (obj.GetType() == typeof(backup))
                                {
                                    backup backup0 = (backup)obj;
                                    curDuration -= backup0.duration;

                                }

                                if (obj.GetType() == typeof(forward))
                                {
                                    forward forward0 = (forward)obj;
                                    curDuration += forward0.duration;
                                }

                                if (obj.GetType() == typeof(note))
                                {
                                    note note0 = (note)obj;

                                    if (dataReader.isNormalNote(obj) && !note0.hasChord())
                                    {
                                        // For example, with notes of 480 and 960 followed by a
                                        // third, the second note starts at 0 + 480 and the third
                                        // at 480 + 960 = 1440. Chord notes skip this step and keep
                                        // the start of the note before them.
                                        curDuration += prevDuration;
                                        prevDuration = note0.getDuration().Value;
                                    }

                                    if (note0.getPitch() != null)
                                    {
                                        // Only notes on the current staff whose start lies at or
                                        // after startDuration and before endDuration are changed;
                                        // a note exactly at endDuration is left out.
                                        if (note0.getStaffN() == staffIndex && curDuration >= startDuration)
                                        {
                                            if (curDuration < endDuration || endDuration == -1)
                                            {
                                                // A shift of exactly 12 either way only edits the
                                                // octave number, leaving step and alteration alone.
                                                // An octave that does not parse as a number is
                                                // skipped silently.
                                                if (Math.Abs(semitonesToTranspose) == 12)
                                                {
                                                    try
                                                    {
                                                        int octave = int.Parse(note0.getPitch().octave);
                                                        if(semitonesToTranspose > 0)
                                                        {
                                                            note0.getPitch().Edit("octave", "" + (octave + 1), undoRedoActionsCache);
                                                        }
                                                        else if(semitonesToTranspose < 0)
                                                        {
                                                            note0.getPitch().Edit("octave", "" + (octave - 1), undoRedoActionsCache);
                                                        }
                                                    }
                                                    catch (Exception) { }
                                                }
                                                else
                                                {
                                                    // Other intervals go through a MIDI pitch number
                                                    // that is clamped to Constants.MINIMUM_NOTE and
                                                    // Constants.MAXIMUM_NOTE and then converted back.
                                                    // The boolean passed is true when the key in effect
                                                    // has zero or more fifths.
                                                    int curMidiPitch = dataWriter.musicXMLPitchToMidiPitch(note0.getPitch());
                                                    curMidiPitch += semitonesToTranspose;
                                                    curMidiPitch = Math.Max(Constants.MINIMUM_NOTE, curMidiPitch);
                                                    curMidiPitch = Math.Min(Constants.MAXIMUM_NOTE, curMidiPitch);
                                                    pitch curPitch = dataWriter.midiPitchToMusicXMLPitch(curMidiPitch, keySignature.getFifthsInt() >= 0);
                                                    dataWriter.setPitch(note0, curPitch, undoRedoActionsCache);
                                                }

                                            }
                                        }
                                    }
                                }

                                // A key change applies when its number matches the staff or it has
                                // no number. The variable lives outside the measure loop, so the
                                // change also holds for later selected measures of this staff.
                                if(obj.GetType() == typeof(attributes))
                                {
                                    attributes attr = (attributes)obj;
                                    if(attr.key != null)
                                    {
                                        foreach(key key0 in attr.key)
                                        {
                                            if(key0.getNumberInt() == staffIndex || key0.number == null)
                                            {
                                                keySignature = key0;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Called once after all the Edit and setPitch calls above have added their steps to
            // undoRedoActionsCache.
            saveUndoRedoOperations();
        }
    }
}
