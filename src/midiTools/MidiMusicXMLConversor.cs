/*
 * Converts a parsed MIDI file into a MusicXML score-partwise object, with one part per MIDI track
 * after the channels are separated and the tracks are divided. For each track, getNoteListOfTrack
 * groups the events into lists of notes that start on the same tick, with rests filling the gaps.
 * roundNotesDuration then snaps those lengths to notatable values, and the main loop in
 * midiToMusicXML packs the groups into measures, splitting and tying whatever crosses a bar line.
 * Time signatures, key signatures and lyrics are read as tick-sorted lists and replayed against a
 * running tick total. After every track is built, passes run in order to drop silent parts, fix
 * channel settings, clefs and tempos, remove empty measures and pad all parts to the same length.
 */
namespace WelteRix.midiTools
{
    using WelteRix.midi;
    using WelteRix.musicxmlUtilities;
    using musicxml;
    using AudioCreation.soundfontFormat.samples;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Stateful converter. The title and composer flags are fields shared by every track of one
    /// midiToMusicXML call, so an instance should not run two conversions at once.
    /// </summary>
    class MidiMusicXMLConversor
    {
        MidiUtilities midiutilites = new MidiUtilities();
        MusicXMLMidiConversor musicXMLMidiConversor = new MusicXMLMidiConversor();
        MusicXMLDataReader dataReader = new MusicXMLDataReader();
        MusicXMLDataWriter dataWriter = new MusicXMLDataWriter();
        /// <summary>
        /// Voice number given to every note and rest that getNoteListOfTrack creates.
        /// </summary>
        const int voice = 1;
        bool songNameFound, titleFound, composerFound;

        public scorepartwise midiToMusicXML(MIDIFile midiFile, int indexPresition)
        {
            // Runs before the time division is read or tracks are walked, so the track list
            // iterated below is the one after separation and division.
            midiutilites.separateChannels(midiFile);

            scorepartwise score = new scorepartwise();
            score.version = "3.0";
            dataWriter.createGroupScoreHeader(score);
            score.part = new scorepartwisePart[0];

            int ticksPerQuarter = 0;
            // Only a boxed short time division is taken as ticks per quarter. Any other type
            // leaves 0, and the minimal duration is then 0 as well.
            if (midiFile.getTimeDivisions().GetType() == typeof(short))
            {
                ticksPerQuarter = (short)midiFile.getTimeDivisions();
            }
            // The literal 4 gives ticksPerQuarter/16. For example, 480 ticks per quarter gives a
            // grid of 30 ticks, which is the smallest length any later rounding will keep.
            double minimalDuration = getMinimalDuration(ticksPerQuarter, 4);

            midiutilites.divideTracks(midiFile, minimalDuration);

            List<scorepart> scorePartToRemove = new List<scorepart>();
            List<scorepartwisePart> partsToRemove = new List<scorepartwisePart>();
            songNameFound = false; titleFound = false; composerFound = false;
            List<string> lyrics = new List<string>();
            List<long> timePositionLyrics = null;
            for (int trackN = 0; trackN < midiFile.getTrack().Count; trackN++)
            {
                MIDITrack midiTrack = midiFile.getTrack()[trackN];
                scorepart scorePart = dataWriter.createScorePart(trackN, "");
                midiinstrument midiInstrument = scorePart.midiinstrument[0];
                scorepartwisePart part = dataWriter.createPart(trackN);

                // Parts are registered only when the header already has a part list.
                // deleteEmptyTracks applies the same check, so registration and removal stay
                // consistent.
                if (score.partlist != null)
                {
                    List<Object> lista = new List<Object>();
                    if (score.partlist.Items != null)
                    {
                        lista = new List<Object>(score.partlist.Items);
                    }
                    lista.Add(scorePart);
                    score.partlist.Items = lista.ToArray();

                    List<scorepartwisePart> parts = new List<scorepartwisePart>(score.part);
                    parts.Add(part);
                    score.part = parts.ToArray();
                }

                fillProgramDataOfTrack(midiInstrument, midiTrack);
                fillCredits(midiTrack, score, scorePart);

                int midiChannel = dataReader.getMidiChannel(scorePart);
                // getMidiChannel returns the 1-based channel that fillProgramDataOfTrack stored,
                // so subtracting one and comparing with 9 picks the MIDI percussion channel. Such
                // parts drop their instrument entry and get the percussion instrument set instead.
                if (midiChannel - 1 == 9)
                {
                    scorePart.midiinstrument = null;
                    dataWriter.addAllPercussions(scorePart);
                }

                int currentChord = 0;
                List<time> timeList = new List<time>();
                List<long> timeTickList = new List<long>();
                // The note groups are strictly consecutive in time: each group lasts until the
                // next group starts, and chords share one group. The whole measure-building loop
                // depends on that order.
                List<List<note>> noteList = getNoteListOfTrack(score, midiTrack, trackN, part.id);
                roundNotesDuration(noteList, minimalDuration, ticksPerQuarter, midiChannel);
                // Time signatures are collected from every track of the file, so all parts share
                // the same meter changes. getTimes always returns at least one entry (4/4 at tick
                // 0), which makes indexing element 0 possible.
                List<Object> timesListObject = getTimes(midiFile);
                timeList = (List<time>)timesListObject[0];
                timeTickList = (List<long>)timesListObject[1];
                time musicXMLTime = timeList[currentChord];
                currentChord++;
                int currentKeySignature = 0;
                List<Object> keyListObject = getKeys(midiTrack);
                List<key> keyList = (List<key>)keyListObject[0];
                List<long> ticksKeyList = (List<long>)keyListObject[1];
                // Keys come only from this track. A track without key events keeps fifths 0 for
                // the whole part, because the list is empty and the index never advances.
                key selectedKey = getKeySignature(0);
                if(currentKeySignature < keyList.Count)
                {
                    selectedKey = keyList[currentKeySignature];
                    currentKeySignature++;
                }

                scorepartwisePartMeasure measure = dataWriter.createMeasure(1);
                List<scorepartwisePartMeasure> measures = new List<scorepartwisePartMeasure>(part.measure);
                measures.Add(measure);
                List<Object> vectBar = new List<Object>(measure.Items);
                // The first measure always opens with full attributes: a G clef, which adjustClef
                // may later replace, plus the first time signature and key. attributes is then
                // reused as a "pending change" marker for later measures.
                attributes attributes = createAttributes(dataWriter.createGClef(1), musicXMLTime, selectedKey);
 
                // Measure length in ticks under the current time signature. It is compared against
                // the summed group durations to decide when a bar is full.
                double measureDuration = dataWriter.calculateTimeDuration(musicXMLTime, ticksPerQuarter);
                vectBar.Add(attributes);
                attributes = null;

                List<Object> lyricsAndTimePositionObjects = getLyrics(midiTrack);
                List<String> lyricsOfTrack= (List<string>)lyricsAndTimePositionObjects[0];
                List<long> timePositionOfLyrics = (List<long>)lyricsAndTimePositionObjects[1];
                int currentLyricIndex = 0;
                // A track's own lyrics replace the carried list only when it has some. A
                // lyric-only track with no notes therefore hands its lyrics to the next track that
                // has note groups.
                if (lyricsOfTrack.Count > 0)
                {
                    lyrics = lyricsOfTrack;
                    timePositionLyrics = timePositionOfLyrics;
                }

                // Despite its name, totalTimeDurationPerMeasure is never reset. It is the running
                // tick position of the track and is compared against the absolute ticks of time,
                // key and lyric events. The accumulated value is the fill level of the current
                // measure only.
                double totalTimeDurationPerMeasure = 0;
                double accumulatedTotalTimeDurationPerMeasure = 0;
                bool notesFoundThisTrack = false;
                for (int i = 0; i < noteList.Count; i++)
                {
                    double currentDuration = 0;
                    double durationWithoutDivide = 0;

                    if (noteList[i].Count > 0)
                    {
                        currentDuration = (double)noteList[i][0].getDuration().Value;
                        durationWithoutDivide = currentDuration;
                        // Clips the group to the room left in the bar. With a 1920-tick bar, 1800
                        // already used and a 480-tick group, the difference is 360, so 120 stays
                        // in this measure and 360 becomes the remainder that is carried over.
                        double differenceWithMeasureDuration = accumulatedTotalTimeDurationPerMeasure + durationWithoutDivide - measureDuration;
                        if (differenceWithMeasureDuration > 0)
                        {
                            durationWithoutDivide -= differenceWithMeasureDuration;
                        }
                        // The in-bar part is snapped down to the notation grid. Any part lost by
                        // the snapping also falls into the remainder computed below.
                        durationWithoutDivide = getScoreDuration(durationWithoutDivide, minimalDuration);
                        // If the room left is too small to notate anything, the measure is marked
                        // full so it closes now. The whole group then moves to the next bar as a
                        // remainder, and the zero-length originals are not added to this bar.
                        if (durationWithoutDivide == 0 && differenceWithMeasureDuration > 0)
                        {
                            accumulatedTotalTimeDurationPerMeasure = measureDuration;
                        }
                        totalTimeDurationPerMeasure += durationWithoutDivide;
                        accumulatedTotalTimeDurationPerMeasure += durationWithoutDivide;
                    }
                    // Ticks of this group that did not fit in the current bar or were rounded
                    // away. Zero for empty groups and for groups that fit exactly.
                    double theDurationFalling = currentDuration - durationWithoutDivide;
                    for (int j = 0; j < noteList[i].Count; j++)
                    {
                        note note = noteList[i][j];
                        if (!note.isRest())
                        {
                            notesFoundThisTrack = true;
                        }
                        // Every note in the group gets the same clipped length. Only positive
                        // lengths are added to the bar, so zero-length notes stay out of the
                        // output.
                        dataWriter.setDuration(note, (decimal)durationWithoutDivide, null);

                        if(durationWithoutDivide > 0)
                        {
                            vectBar.Add(note);
                        }
                    }
                    // A remainder that still snaps to a real length becomes a new group inserted
                    // right after this one. The next iteration handles it like any other group, so
                    // it can be clipped and split again over further bars.
                    if(theDurationFalling > 0)
                    {
                        double theScoreDurationFalling = getScoreDuration(theDurationFalling, minimalDuration);
                        if(theScoreDurationFalling > 0)
                        {
                            List<note> notas = new List<note>();
                            // On the percussion channel the carried part is written as a single
                            // rest rather than tied hits.
                            if(midiChannel-1 == 9)
                            {
                                note restNote = dataWriter.createNoteRest(1);
                                dataWriter.setDuration(restNote, (decimal)theDurationFalling, null);
                                notas.Add(restNote);
                            }
                            else
                            {
                                for (int j = 0; j < noteList[i].Count; j++)
                                {
                                    note nt = noteList[i][j];
                                    // Each clone starts with no ties, whatever the source note
                                    // had. The original then gets a tie start and the clone a tie
                                    // stop, but only for real notes; rests are cloned without
                                    // ties.
                                    note cloneNote = (note)nt.Clone();
                                    dataWriter.removeNoteTie(cloneNote, startstopcontinue.start, null);
                                    dataWriter.removeNoteTie(cloneNote, startstopcontinue.stop, null);
                                    dataWriter.setDuration(cloneNote, (decimal)theDurationFalling, null);
                                    notas.Add(cloneNote);
                                    if (!nt.isRest())
                                    {
                                        dataWriter.AddNoteTie(nt, startstopcontinue.start, null);
                                        dataWriter.AddNoteTie(cloneNote, startstopcontinue.stop, null);
                                    }
                                }
                            }
                            // The remainder group keeps the raw, unsnapped remainder. The snapping
                            // happens when the loop reaches it.
                            noteList.Insert(i + 1, notas);
                        }
                        else
                        {
                            // A remainder too short to notate is added to every note of the
                            // following group. When there is no following group, it is dropped.
                            if(i+1 < noteList.Count)
                            {
                                List<note> notasNext = noteList[i + 1];
                                for (int l = 0; l < notasNext.Count; l++)
                                {
                                    note nt = notasNext[l];
                                    dataWriter.setDuration(nt, (decimal)((double)nt.getDuration().Value + theDurationFalling), null);
                                }
                            }
                            
                        }
                    }

                    // Closing a bar starts the next measure with number count+1 straight away. If
                    // the track ends here, that measure stays empty until deleteEmptyMeasures
                    // removes it.
                    if (accumulatedTotalTimeDurationPerMeasure >= measureDuration)
                    {
                        measure.Items = vectBar.ToArray();
                        accumulatedTotalTimeDurationPerMeasure = 0;

                        measure = dataWriter.createMeasure(measures.Count + 1);
                        vectBar = new List<Object>(measure.Items);
                        measures.Add(measure);

                        bool changesTimeInSameTick = false;
                        // Applies every time signature whose tick has been reached. When several
                        // are due at once, the last one wins. The new attributes carry only time,
                        // because clef and key are cleared.
                        while (currentChord < timeTickList.Count && totalTimeDurationPerMeasure >= timeTickList[currentChord])
                        {
                            musicXMLTime = timeList[currentChord];
                            measureDuration = dataWriter.calculateTimeDuration(musicXMLTime, ticksPerQuarter);
                            attributes = createAttributes(null, musicXMLTime, selectedKey);
                            attributes.clef = null;
                            attributes.key = null;
                            currentChord++;
                            changesTimeInSameTick = true;
                        }
                        // Key changes that are due rebuild the attributes with the current time.
                        // The time element is cleared unless a time change happened in the same
                        // bar, so a key-only change does not repeat the meter.
                        while (currentKeySignature < ticksKeyList.Count && totalTimeDurationPerMeasure >= ticksKeyList[currentKeySignature])
                        {
                            selectedKey = keyList[currentKeySignature];
                            measureDuration = dataWriter.calculateTimeDuration(musicXMLTime, ticksPerQuarter);
                            attributes = createAttributes(null, musicXMLTime, selectedKey);
                            attributes.clef = null;
                            if (!changesTimeInSameTick)
                            {
                                attributes.time = null;
                            }
                            currentKeySignature++;
                        }
                        // Pending attribute changes go at the start of the new bar, before its
                        // first note.
                        if(attributes != null)
                        {
                            vectBar.Add(attributes);
                            attributes = null;
                        }

                    }
                    if (lyrics.Count > 0)
                    {
                        // Each lyric whose tick is at or before the running total, which already
                        // includes this group, goes on the group's first note. A lyric that is due
                        // while the group is empty is skipped and lost, because the index still
                        // advances.
                        for(;currentLyricIndex < timePositionLyrics.Count && totalTimeDurationPerMeasure >= timePositionLyrics[currentLyricIndex];currentLyricIndex++)
                        {
                            if (noteList[i].Count > 0)
                            {
                                dataWriter.addNoteLyrics(noteList[i][0], lyrics[currentLyricIndex], false);
                            }
                        }
                    }
                }

                // Once a track with note groups has used the carried lyrics, they are cleared so
                // later tracks do not repeat them.
                if(noteList.Count > 0)
                {
                    lyrics = new List<string>();
                    timePositionLyrics = new List<long>();
                }

                measure.Items = vectBar.ToArray();
                part.measure = measures.ToArray();

                // A part whose groups were all rests has no audible content and is queued for
                // removal together with its header entry.
                if (!notesFoundThisTrack)
                {
                    scorePartToRemove.Add(scorePart);
                    partsToRemove.Add(part);
                }
            }

            // Removal comes before the per-part passes, so channel, clef and tempo work sees only
            // parts that will be kept.
            deleteEmptyTracks(score, scorePartToRemove, partsToRemove);
            for (int i = 0; i < score.part.Length; i++)
            {
                adjustChannelData(score, score.part[i]);
                adjustClef(score, score.part[i]);
            }
            // Tempo marks are collected from all tracks but written only into the first remaining
            // part.
            adjustTempos(midiFile, score);
            // The first cleanup removes the empty trailing measure left by a bar that closed on
            // the last group, so padding extends the real last bar. The second removes measures
            // that padding could not fill.
            deleteEmptyMeasures(score);
            addRestsToEnd(score, ticksPerQuarter, minimalDuration);
            deleteEmptyMeasures(score);

            return score;
        }

        /// <summary>
        /// Lengthens each note group to the value from getScoreDurationRoundedToNext, taking the
        /// extra ticks only from rest groups that directly follow, so later notes keep their start
        /// ticks. Example with a 30-tick grid at 480 per quarter: a 110-tick note rounds to 120,
        /// and the following 40-tick rest becomes 30. Rest groups themselves are never rounded
        /// here.
        /// </summary>
        private void roundNotesDuration(List<List<note>> noteList, double minimalDuration, int ticksPerQuarter, int channel)
        {
            for(int i = 0; i < noteList.Count; i++)
            {
                List<note> notes = noteList[i];
                if(notes.Count > 0 && !notes[0].isRest())
                {
                    double duration = (double)notes[0].getDuration().Value;
                    double subDuration = getScoreDurationRoundedToNext(duration, minimalDuration, ticksPerQuarter);
                    // Total length of the rests between this group and the next sounding group. It
                    // limits how far percussion hits may be stretched.
                    double totalDurationToNextNote = getRestDuration(noteList, i + 1);
                    // Percussion hits shorter than the grid are first raised toward the grid
                    // length, as far as the following rests allow. The length is then doubled
                    // while it stays within one quarter and within the note plus the following
                    // silence. Example: 20 ticks, grid 30, 500 rest ticks: 30, then 60, 120, 240
                    // and 480.
                    if(channel-1 == 9 && duration < minimalDuration)
                    {
                        double durationDif = minimalDuration - duration;
                        double durationToJoin = Math.Min(durationDif, totalDurationToNextNote);
                        double durationToAdd = duration + durationToJoin;
                        subDuration = Math.Max(subDuration, durationToAdd);
                        double durationToAdd2 = totalDurationToNextNote + duration;
                        while(subDuration*2 <= ticksPerQuarter && subDuration*2 <= durationToAdd2)
                        {
                            subDuration *= 2;
                        }
                    }
                    // Extra ticks the group needs. Positive only when rounding or stretching made
                    // it longer.
                    double durationFalling = subDuration - duration;
                    if(durationFalling > 0)
                    {
                        while(durationFalling > 0 && i + 1 < noteList.Count)
                        {
                            List<note> nextNotes = noteList[i + 1];
                            note nextNote = nextNotes[0];
                            // Borrowing stops at the next sounding group, which is never
                            // shortened.
                            if (!nextNote.isRest()) break;
                            double durationNextNote = (double)nextNote.getDuration().Value;
                            durationFalling -= durationNextNote;
                            // A rest that is used up completely is removed. A rest that is used up
                            // partly is shortened to the part left over, which is the absolute
                            // value of the now negative balance, and that also ends the loop.
                            if(durationFalling >= 0)
                            {
                                noteList.RemoveAt(i + 1);
                            }
                            else
                            {
                                for(int j = 0; j < nextNotes.Count; j++)
                                {
                                    dataWriter.setDuration(nextNotes[j], (decimal)Math.Abs(durationFalling), null);
                                }
                            }
                        }
                        // After the borrowing, a zero or negative balance, or running out of
                        // groups, means the full rounded length is kept. A positive balance left
                        // by reaching a sounding group is taken back off, so the note ends up as
                        // its old length plus the rests it absorbed.
                        if(durationFalling < 0 || i + 1 >= noteList.Count)
                        {
                            durationFalling = 0;
                        }
                        for(int j = 0; j < notes.Count; j++)
                        {
                            dataWriter.setDuration(notes[j], (decimal)(subDuration - durationFalling), null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Obtiene la duracion que hay de puras pausas desde startIndex
        /// </summary>
        /// <param name="noteList">Lista de notas</param>
        /// <param name="startIndex">Index desde donde se va a empezar a contar</param>
        /// <returns>La duracion</returns>
        private double getRestDuration(List<List<note>> noteList, int startIndex)
        {
            // Empty groups are skipped rather than ending the sum.
            double duration = 0;
            for(int i = startIndex; i < noteList.Count; i++)
            {
                List<note> notes = noteList[i];
                if(notes.Count > 0)
                {
                    note note = notes[0];
                    if (!note.isRest()) break;
                    duration += (double)note.getDuration().Value;
                }
            }
            return duration;
        }

        /// <summary>
        /// Pads every part to the same length in two passes. The first finds the longest part,
        /// measured as its notes plus the padding its last bar needs to be complete, and takes the
        /// meter of that part's last time signature as lastTimeDuration. The second fills each
        /// part's last bar up to that meter with rests and then appends whole rest measures until
        /// the part reaches that length.
        /// </summary>
        private void addRestsToEnd(scorepartwise score, int ticksPerQuarter, double minimalDuration)
        {
            double lastTimeDuration = 0;
            double maxPartDuration = 0;
            foreach (scorepartwisePart score_part in score.part)
            {
                double tempDuration = 0;
                foreach(scorepartwisePartMeasure measure in score_part.measure)
                {
                    foreach(Object obj in measure.Items)
                    {
                        if(obj.GetType() == typeof(attributes))
                        {
                            attributes attributes = (attributes)obj;
                            if(attributes.time != null && attributes.time.Length > 0)
                            {
                                foreach(time time in attributes.time)
                                {
                                    // Measures are visited in order, so tempDuration ends as the
                                    // length of the part's last time signature. A part without one
                                    // reports 0.
                                    tempDuration = dataWriter.calculateTimeDuration(time, ticksPerQuarter);
                                }
                            }
                        }
                    }
                }

                double partDuration = 0;
                double lastMeasureDuration = 0;
                foreach (scorepartwisePartMeasure measure in score_part.measure)
                {
                    lastMeasureDuration = 0;
                    foreach(Object obj in measure.Items)
                    {
                        if(obj.GetType() == typeof(note))
                        {
                            note note = (note)obj;
                            // Chord members share the previous note's start, so only non-chord
                            // notes advance time. lastMeasureDuration is reset per measure and so
                            // ends as the fill level of the final bar.
                            if (!note.hasChord())
                            {
                                partDuration += (double)note.getDuration().Value;
                                lastMeasureDuration += (double)note.getDuration().Value;
                            }
                        }
                    }
                }

                if (partDuration > maxPartDuration)
                {
                    maxPartDuration = partDuration;
                    lastTimeDuration = tempDuration;
                    // Rounds the longest part up to a full final bar. Example: 3 full 4/4 bars
                    // plus 1200 ticks at 480 per quarter gives 6960 + (1920 - 1200) = 7680.
                    maxPartDuration += (lastTimeDuration - lastMeasureDuration);
                }
            }

            foreach(scorepartwisePart score_part in score.part)
            {
                double partDuration = 0;
                double lastMeasureDuration = 0;
                foreach (scorepartwisePartMeasure measure in score_part.measure)
                {
                    lastMeasureDuration = 0;
                    foreach (Object obj in measure.Items)
                    {
                        if (obj.GetType() == typeof(note))
                        {
                            note note = (note)obj;
                            if (!note.hasChord())
                            {
                                partDuration += (double)note.getDuration().Value;
                                lastMeasureDuration += (double)note.getDuration().Value;
                            }
                        }
                    }
                }

                if(score_part.measure.Length > 0)
                {
                    scorepartwisePartMeasure lastMeasure = score_part.measure[score_part.measure.Length - 1];
                    if(lastMeasure.Items != null)
                    {
                        List<Object> items = new List<Object>(lastMeasure.Items);
                        // Uses the longest part's meter, not this part's own, and caps each rest
                        // at four quarters.
                        addRestsToMeasure(items, lastMeasureDuration, lastTimeDuration, minimalDuration, ticksPerQuarter*4);
                        lastMeasure.Items = items.ToArray();
                        partDuration += (lastTimeDuration - lastMeasureDuration);
                    }

                    List<scorepartwisePartMeasure> measures = new List<scorepartwisePartMeasure>(score_part.measure);

                    // Each appended measure adds one meter's worth, so the loop ends once the part
                    // reaches or passes the longest length.
                    while(partDuration < maxPartDuration)
                    {
                        scorepartwisePartMeasure measure = dataWriter.createMeasure(measures.Count - 1);
                        List<Object> items = new List<Object>(measure.Items);
                        addRestsToMeasure(items, 0, lastTimeDuration, minimalDuration, ticksPerQuarter*4);
                        measure.Items = items.ToArray();
                        measures.Add(measure);
                        partDuration += lastTimeDuration;
                    }

                    score_part.measure = measures.ToArray();
                }
            }
        }

        /// <summary>
        /// Fills the gap between the current fill and the target with rests, greedily taking the
        /// largest value getScoreDuration allows each time. Example with a 30-tick grid: a 420-tick
        /// gap gives a dotted 360 followed by 60. A leftover below the grid is left unfilled.
        /// </summary>
        private void addRestsToMeasure(List<Object> items, double measureDuration, double lastTimeDuration, double minimalDuration, double wholeDuration)
        {
            double difference = lastTimeDuration - measureDuration;
            while (difference > 0)
            {
                double durationNote = getScoreDuration(difference, minimalDuration);
                if (durationNote <= 0) break;
                if(durationNote > wholeDuration)
                {
                    durationNote = wholeDuration;
                }
                note note = dataWriter.createNoteRest(1);
                dataWriter.setDuration(note, (decimal)durationNote, null);
                items.Add(note);
                difference -= durationNote;
            }
        }

        /// <summary>
        /// Removes every measure whose item array is empty. Kept measures keep their existing
        /// numbers.
        /// </summary>
        private void deleteEmptyMeasures(scorepartwise score)
        {
            foreach(scorepartwisePart score_part in score.part)
            {
                List<scorepartwisePartMeasure> measures = new List<scorepartwisePartMeasure>(score_part.measure);
                for(int i = 0; i < measures.Count; i++)
                {
                    scorepartwisePartMeasure measure = measures[i];
                    if(measure.Items.Length == 0)
                    {
                        measures.RemoveAt(i);
                        i--;
                    }
                }
                score_part.measure = measures.ToArray();
            }
        }

        /// <summary>
        /// Collects text (type 1) and lyric (type 5) meta events with data, keyed by absolute tick
        /// and sorted with findIndex. Events at tick 0 are skipped, which leaves title and credit
        /// texts at the track start out of the lyrics. The result is a pair: strings first, ticks
        /// second.
        /// </summary>
        private List<Object> getLyrics(MIDITrack midiTrack)
        {
            List<Object> returnedData = new List<Object>();
            long currentTimePosition = 0;
            List<String> lyrics = new List<string>();
            List<long> timePosition = new List<long>();
            for (int i = 0; i < midiTrack.getEvent().Count; i++)
            {
                MIDIEvent midiEvent = midiTrack.getEvent()[i];
                long deltaTime = midiEvent.getDeltaTime();
                currentTimePosition += deltaTime;
                if (MIDIConstants.isMetaEvent((byte)midiEvent.getEvent()))
                {
                    MIDIEventMeta metaEvent = (MIDIEventMeta)midiEvent;
                    if(currentTimePosition > 0)
                    {
                        if(((int?)metaEvent.getType() == 5 || (int?)metaEvent.getType() == 1) && metaEvent.getData().Length > 0)
                        {
                            int index = findIndex(timePosition, currentTimePosition);
                            timePosition.Insert(index, currentTimePosition);
                            lyrics.Insert(index, metaEvent.getData());
                        }
                    }
                }
            }

            returnedData.Add(lyrics);
            returnedData.Add(timePosition);

            return returnedData;
        }

        /// <summary>
        /// Collects tempo meta events (type 81) from every track as BPM values sorted by absolute
        /// tick. With no such event, 120 BPM at tick 0 is used. The result is a pair: tempos first,
        /// ticks second.
        /// </summary>
        private List<Object> getTempos(MIDIFile midiFile)
        {
            List<int> tempos = new List<int>();
            List<long> ticksTempo = new List<long>();
            for (int trackN = 0; trackN < midiFile.getTrack().Count; trackN++)
            {
                MIDITrack midiTrack = midiFile.getTrack()[trackN];
                long currentTimePosition = 0;
                for (int i = 0; i < midiTrack.getEvent().Count; i++)
                {
                    MIDIEvent midiEvent = midiTrack.getEvent()[i];
                    long deltaTime = midiEvent.getDeltaTime();
                    currentTimePosition += deltaTime;
                    if (MIDIConstants.isMetaEvent((byte)midiEvent.getEvent()))
                    {
                        MIDIEventMeta metaEvent = (MIDIEventMeta)midiEvent;
                        if ((int?)metaEvent.getType() == 81)
                        {
                            int tempo = midiutilites.getBPMFromMidiTempo(metaEvent.getData());
                            int index = findIndex(ticksTempo, currentTimePosition);
                            tempos.Insert(index, tempo);
                            ticksTempo.Insert(index, currentTimePosition);
                        }
                    }
                }
            }

            if(tempos.Count == 0)
            {
                tempos.Add(120);
                ticksTempo.Add(0);
            }

            List<Object> returnObject = new List<Object>();
            returnObject.Add(tempos);
            returnObject.Add(ticksTempo);

            return returnObject;
        }

        /// <summary>
        /// Collects time signature meta events (type 88) from every track, sorted by absolute tick.
        /// With none, 4/4 at tick 0 is used, so the list is never empty.
        /// </summary>
        private List<Object> getTimes(MIDIFile midiFile)
        {
            List<time> timeList = new List<time>();
            List<long> ticksSignature = new List<long>();
            for (int trackN = 0; trackN < midiFile.getTrack().Count; trackN++)
            {
                MIDITrack midiTrack = midiFile.getTrack()[trackN];
                long currentTimePosition = 0;
                for (int i = 0; i < midiTrack.getEvent().Count; i++)
                {
                    MIDIEvent midiEvent = midiTrack.getEvent()[i];
                    long deltaTime = midiEvent.getDeltaTime();
                    currentTimePosition += deltaTime;
                    if (MIDIConstants.isMetaEvent((byte)midiEvent.getEvent()))
                    {
                        MIDIEventMeta metaEvent = (MIDIEventMeta)midiEvent;
                        if((int?)metaEvent.getType() == 88)
                        {
                            int index = findIndex(ticksSignature, currentTimePosition);
                            ticksSignature.Insert(index, currentTimePosition);
                            timeList.Insert(index, midiTimeSignatureToMusicXMLTimeSignature(metaEvent, dataWriter));
                        }
                    }
                }
            }

            if(timeList.Count == 0)
            {
                timeList.Add(dataWriter.createTime(4, 4));
                ticksSignature.Add(0);
            }

            List<Object> returnObject = new List<Object>();
            returnObject.Add(timeList);
            returnObject.Add(ticksSignature);

            return returnObject;
        }

        /// <summary>
        /// Collects key signature meta events (type 89) from this one track only, sorted by tick.
        /// Unlike times and tempos, no default is added, and the list may be empty.
        /// </summary>
        private List<Object> getKeys(MIDITrack midiTrack)
        {
            List<key> keyList = new List<key>();
            List<long> ticksKey = new List<long>();
            long currentTimePosition = 0;
            for (int i = 0; i < midiTrack.getEvent().Count; i++)
            {
                MIDIEvent midiEvent = midiTrack.getEvent()[i];
                long deltaTime = midiEvent.getDeltaTime();
                currentTimePosition += deltaTime;
                if (MIDIConstants.isMetaEvent((byte)midiEvent.getEvent()))
                {
                    MIDIEventMeta metaEvent = (MIDIEventMeta)midiEvent;
                    if((int?)metaEvent.getType() == 89)
                    {
                        int index = findIndex(ticksKey, currentTimePosition);
                        ticksKey.Insert(index, currentTimePosition);
                        keyList.Insert(index, midiKeyToMusicXMLKey(metaEvent, dataWriter));
                    }
                }
            }

            List<Object> returnObject = new List<Object>();
            returnObject.Add(keyList);
            returnObject.Add(ticksKey);

            return returnObject;
        }


        /// <summary>
        /// Inserts a tempo direction before the first non-chord, non-grace note of the first part
        /// whose start tick is at or past each tempo's tick. The index is advanced past each
        /// insertion so the same note is checked again for the next tempo. Tempos after the last
        /// note's start are not written.
        /// </summary>
        private void adjustTempos(MIDIFile midiFile, scorepartwise score)
        {
            List<Object> tempoListObject = getTempos(midiFile);
            List<int> tempoList = (List<int>)tempoListObject[0];
            List<long> ticksList = (List<long>)tempoListObject[1];
            scorepartwisePart scorePart = score.part[0];
            double totalDuration = 0;
            int currentTempoIndex = 0;
            foreach (scorepartwisePartMeasure measure in scorePart.measure)
            {
                if(measure.Items != null)
                {
                    List<Object> items = new List<Object>(measure.Items);
                    for (int i = 0; i < items.Count; i++)
                    {
                        Object item = items[i];
                        if(item.GetType() == typeof(note))
                        {
                            note note = (note)item;
                            if (!note.hasChord() && !note.isGraceNote())
                            {
                                while (currentTempoIndex < ticksList.Count && totalDuration >= ticksList[currentTempoIndex])
                                {
                                    items.Insert(i, dataWriter.createTempo("", tempoList[currentTempoIndex], notetypevalue.quarter, 0));
                                    currentTempoIndex++;
                                    i++;
                                }
                                // The running total is added after the check, so it holds the
                                // note's start tick during the comparison.
                                totalDuration += (double)note.getDuration().Value;
                            }
                        }
                    }
                    measure.Items = items.ToArray();
                }
            }
        }

        /// <summary>
        /// Pushes the header values to channel-level settings only when they differ from the
        /// neutral values: bank 0, program 0, volume 100 and pan 0. Percussion parts get bank 128.
        /// Unnamed parts are named in this order: percussion first, then the General MIDI preset at
        /// the program index, then "Part" plus the id.
        /// </summary>
        private void adjustChannelData(scorepartwise score, scorepartwisePart part)
        {
            List<MidiPreset> listPresets = MIDIConstants.getGeneralMidiInstruments();
            scorepart scorePart = dataReader.getPartInHeader(score, part.id);
            int midichannel = dataReader.getMidiChannel(scorePart);
            int midibank = dataReader.getMidiBank(scorePart);
            int midiprogram = dataReader.getMidiProgram(scorePart);
            double volume = dataReader.getVolume(scorePart);
            double pan = dataReader.getPan(scorePart);
            if (midibank != 0)
            {
                dataWriter.setChannelBank(score, midibank, midichannel);
            }
            if (midiprogram != 0)
            {
                dataWriter.setChannelProgram(score, midiprogram, midichannel);
            }
            if (volume != 100)
            {
                dataWriter.setChannelVolume(score, (int)volume, midichannel);
            }
            if (pan != 0)
            {
                dataWriter.setChannelPan(score, (int)pan, midichannel);
            }
            if (midichannel - 1 == 9)
            {
                dataWriter.setMidiBank(score, scorePart, 128);
            }
            if (scorePart.partname == null)
            {
                if (midichannel - 1 == 9)
                {
                    dataWriter.setTrackName(scorePart, "Percussion");
                }
                else if (midiprogram < listPresets.Count)
                {
                    dataWriter.setTrackName(scorePart, listPresets[midiprogram].Name);
                }
                else
                {
                    dataWriter.setTrackName(scorePart, "Part" + part.id);
                }
            }
        }

        /// <summary>
        /// Picks a starting clef, then adds clef changes along the part. The start uses the mean
        /// pitch of all pitched notes, with F below 60, but the first chord's mean overrides it: 43
        /// or lower means F and 53 or higher means G. Percussion overrides everything. Example: an
        /// overall mean of 58 with a first chord of 55 still gives G. The clef goes into the first
        /// attributes found, with that element's first time and key.
        /// </summary>
        private void adjustClef(scorepartwise score, scorepartwisePart part)
        {
            scorepart scorePart = dataReader.getPartInHeader(score, part.id);
            int channel = dataReader.getMidiChannel(scorePart);
            int pitchSum = 0;
            int pitchCount = 0;
            int firstPitch = -1;
            for (int i = 0; i < part.measure.Length; i++)
            {
                List<Object> items = new List<Object>(part.measure[i].Items);
                for (int j = 0; j < items.Count; j++)
                {
                    if (typeof(note) == items[j].GetType())
                    {
                        note note = (note)items[j];
                        if(note.getPitch() != null)
                        {
                            int intNote = dataReader.getPitchInt12(note.getPitch());
                            pitchSum += intNote;
                            pitchCount++;
                            if (firstPitch == -1)
                            {
                                firstPitch = getAveragePitch(items, j);
                            }
                        }
                    }
                }
            }
            int averagePitch = 0;
            if (pitchCount > 0)
            {
                averagePitch = pitchSum / pitchCount;
            }
            clef selectedClef = dataWriter.createGClef(1);
            if (averagePitch < 60)
            {
                selectedClef = dataWriter.createFClef(1);
            }
            if(firstPitch <= 43)
            {
                selectedClef = dataWriter.createFClef(1);
            }
            if(firstPitch >= 53)
            {
                selectedClef = dataWriter.createGClef(1);
            }
            if (channel - 1 == 9)
            {
                selectedClef = dataWriter.createPercussionClef(1);
            }
            for (int i = 0; i < part.measure.Length; i++)
            {
                bool found = false;
                for (int j = 0; j < part.measure[i].Items.Length; j++)
                {
                    if (typeof(attributes) == part.measure[i].Items[j].GetType())
                    {
                        attributes attributes = (attributes)part.measure[i].Items[j];
                        attributes newAttributes = createAttributes(selectedClef, attributes.time[0], attributes.key[0]);
                        part.measure[i].Items[j] = newAttributes;
                        found = true;
                        break;
                    }
                }
                if (found) break;
            }

            // Clef changes use a gap between 44 and 52 in which the current clef is kept. A chord
            // at 43 or below switches G to F, one at 53 or above switches F back to G, and each
            // switch inserts a clef-only attributes element before that note. isFirstNote becomes
            // true after the first note, so the opening note is skipped because its clef is
            // already set.
            if(channel-1 != 9)
            {
                clef currentClef = selectedClef;
                bool isFirstNote = false;
                for (int i = 0; i < part.measure.Length; i++)
                {
                    List<Object> items = new List<Object>(part.measure[i].Items);
                    for (int j = 0; j < items.Count; j++)
                    {
                        if(typeof(note) == items[j].GetType())
                        {
                            note note = (note)items[j];
                            if (isFirstNote && !note.hasChord() && note.getPitch() != null)
                            {
                                int averagePitchStaff = getAveragePitch(items, j);
                                if (averagePitchStaff <= 43 && currentClef.sign == clefsign.G)
                                {
                                    currentClef = dataWriter.createFClef(1);
                                    attributes newAttributes = new attributes();
                                    List<clef> list = new List<clef>();
                                    list.Add(currentClef);
                                    newAttributes.clef = list.ToArray();
                                    items.Insert(j, newAttributes);
                                    j++;
                                }
                                if (averagePitchStaff >= 53 && currentClef.sign == clefsign.F)
                                {
                                    currentClef = dataWriter.createGClef(1);
                                    attributes newAttributes = new attributes();
                                    List<clef> list = new List<clef>();
                                    list.Add(currentClef);
                                    newAttributes.clef = list.ToArray();
                                    items.Insert(j, newAttributes);
                                    j++;
                                }
                            }
                            isFirstNote = true;
                        }
                    }
                    part.measure[i].Items = items.ToArray();
                }
            }
        }

        /// <summary>
        /// Integer mean pitch of the note at j and the chord members that follow it, stopping at
        /// the next non-chord note. Every item from j onward is cast to note, so this relies on
        /// chord notes being next to each other.
        /// </summary>
        private int getAveragePitch(List<Object> items, int j)
        {
            int pitchSum = 0;
            int pitchCount = 0;
            for (int k = j; k < items.Count; k++)
            {
                note note2 = (note)items[k];
                if (!note2.hasChord() && k > j) break;
                int intNote2 = dataReader.getPitchInt12(note2.getPitch());
                pitchSum += intNote2;
                pitchCount++;
            }
            pitchSum /= pitchCount;
            return pitchSum;
        }

        /// <summary>
        /// Removes the queued header entries and parts by reference. This only happens when a part
        /// list exists, which is the same check used when they were added.
        /// </summary>
        private void deleteEmptyTracks(scorepartwise score, List<scorepart> scorePartToRemove, List<scorepartwisePart> partsToRemove)
        {
            if (score.partlist != null)
            {
                List<Object> lista = new List<Object>();
                if (score.partlist.Items != null)
                {
                    lista = new List<Object>(score.partlist.Items);
                }
                foreach (scorepart part in scorePartToRemove)
                {
                    lista.Remove(part);
                }
                score.partlist.Items = lista.ToArray();

                List<scorepartwisePart> parts = new List<scorepartwisePart>(score.part);
                foreach (scorepartwisePart part in partsToRemove)
                {
                    parts.Remove(part);
                }
                score.part = parts.ToArray();
            }
        }

        /**
         * get score.credit and score_part.part-name
         */
        private void fillCredits(MIDITrack midiTrack, scorepartwise score, scorepart scorePart)
        {
            for (int i = 0; i < midiTrack.getEvent().Count; i++)
            {
                MIDIEvent midiEvent = midiTrack.getEvent()[i];
                if (MIDIConstants.isMetaEvent((byte)midiEvent.getEvent()))
                {
                    MIDIEventMeta metaEvent = (MIDIEventMeta)midiEvent;
                    if ((int?)metaEvent.getType() == 1)
                    {
                        //check if song Name
                        string data = metaEvent.getData();
                        data = data.Replace("\0", String.Empty);
                        if (data.Length >= 2 && data.Substring(0, 2).Equals("@T"))
                        {
                            if (!titleFound)
                            {
                                dataWriter.setTitle(score, data.Substring(2));
                                titleFound = true;
                                songNameFound = true;
                            }
                            else
                            {
                                credit credit = new credit();
                                List<String> credittype = new List<string>();
                                List<Object> items = new List<object>();
                                if (credit.credittype != null)
                                {
                                    credittype = new List<string>(credit.credittype);
                                }
                                if (credit.Items != null)
                                {
                                    items = new List<object>(credit.Items);
                                }

                                formattedtext formattedtext = new formattedtext();
                                formattedtext.Value = data.Substring(2);
                                items.Add(formattedtext);

                                if (!composerFound)
                                {
                                    credittype.Add("composer");
                                }
                                else
                                {
                                    credittype.Add("lyricist");
                                }

                                credit.credittype = credittype.ToArray();
                                credit.Items = items.ToArray();
                                composerFound = true;

                                List<credit> listCredits = new List<credit>();
                                if (score.credit != null)
                                {
                                    listCredits = new List<credit>(score.credit);
                                }
                                if (listCredits.Count < 3)
                                {
                                    listCredits.Add(credit);
                                }
                                score.credit = listCredits.ToArray();
                            }
                        }
                    }
                    if ((int?)metaEvent.getType() == 3)
                    {
                        string data = metaEvent.getData();
                        data = data.Replace("\0", String.Empty);
                        // The emptiness check ignores NUL characters, but the name is set from the
                        // unstripped data.
                        if (data.Length > 0)
                        {
                            dataWriter.setTrackName(scorePart, metaEvent.getData());
                        }
                    }
                    if ((int?)metaEvent.getType() == 2)
                    {
                        string data = metaEvent.getData();
                        data = data.Replace("\0", String.Empty);
                        dataWriter.addCopyRight(score, data, false);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the instrument from the track's channel events in order. The channel is
        /// overwritten on every event, so the last one wins. Program change (192) and bank select
        /// (controller 0 of 176) are stored plus one. For volume (controller 7) the loudest value
        /// is kept, and for pan (controller 10) the last value.
        /// </summary>
        private void fillProgramDataOfTrack(midiinstrument midiInstrument1, MIDITrack midiTrack)
        {
            long currentTimePosition = 0;
            for (int j = 0; j < midiTrack.getEvent().Count; j++)
            {
                MIDIEvent midiEvent = midiTrack.getEvent()[j];
                long deltaTime = midiEvent.getDeltaTime();
                currentTimePosition += deltaTime;
                if (MIDIConstants.isChannelEvent((byte)midiEvent.getEvent()))
                {
                    MIDIEventChannel midiEventChannel = (MIDIEventChannel)midiEvent;
                    midiInstrument1.midichannel = (midiEventChannel.getMidiChannel() + 1) + "";
                    if (midiEventChannel.getMidiEvent() == 192)
                    {
                        midiInstrument1.midiprogram = (midiEventChannel.getParameter1() + 1) + "";
                    }
                    if (midiEventChannel.getMidiEvent() == 176)
                    {
                        if (midiEventChannel.getParameter1() == 7)
                        {
                            midiInstrument1.volume = Math.Max(midiVolumeToMusicXMLVolume(midiEventChannel.getParameter2().Value), midiInstrument1.volume);
                        }
                        if (midiEventChannel.getParameter1() == 10)
                        {
                            midiInstrument1.pan = midiPanToMusicXMLPan(midiEventChannel.getParameter2().Value);
                        }
                        if (midiEventChannel.getParameter1() == 0)
                        {
                            midiInstrument1.midibank = (midiEventChannel.getParameter2() + 1) + "";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rounds down to the largest grid multiple of the form minimal times a power of two,
        /// dotted (times 1.5) when that still fits and the dot half is not below the grid. Anything
        /// shorter than the grid gives 0. Example with a 30-tick grid: 110 gives 60, dotted to 90,
        /// and 25 gives 0.
        /// </summary>
        private double getScoreDuration(double duration, double minimalDuration)
        {
            double library = minimalDuration;
            while (library * 2 <= duration)
            {
                library *= 2;
            }

            double half = library / 2;
            if (half < minimalDuration)
            {
                half = 0;
            }
            if (library + half <= duration)
            {
                library += half;
            }
            if (duration < minimalDuration)
            {
                library = 0;
            }

            return library;
        }

        /// <summary>
        /// Like getScoreDuration, but it may round up. After the optional dot it adds another half
        /// when what is left, duration-library, is at least half/2 and half is at most a quarter.
        /// Example: minimal 30 and duration 110 give library 60 and half 30. 60+30&lt;=110 makes 90,
        /// and 110-90=20&gt;=15 makes 120; an exact value (480) stays as it is.
        /// </summary>
        private double getScoreDurationRoundedToNext(double duration, double minimalDuration, int ticksQuarter)
        {
            double library = minimalDuration;
            while (library * 2 <= duration)
            {
                library *= 2;
            }

            // Unlike getScoreDuration, the half is not dropped when it is below the grid. With a
            // 30-tick grid, 45 stays as a dotted 45.
            double half = library / 2;
            if (library + half <= duration)
            {
                library += half;
            }
            double differenceAfter = duration - library;
            if(differenceAfter >= half / 2 && half <= ticksQuarter)
            {
                library += half;
            }
            
            if (duration < minimalDuration)
            {
                library = 0;
            }

            return library;
        }

        /**
         * Get the list list of notes of a MIDITrack divided so that notes started in an instant are in the same group
         */
        private List<List<note>> getNoteListOfTrack(scorepartwise score, MIDITrack midiTrack, int trackN, String id)
        {
            // Builds the consecutive groups that the conversion relies on. Each group holds the
            // notes, or a single rest, that start on one tick. A note's length grows with every
            // delta while it is in notesOn, and a note leaves notesOn at its note-off or when the
            // next onset group starts, so a held note is cut at the next onset.
            List<List<note>> lista = new List<List<note>>();

            List<note> notesOn = new List<note>();
            // Ticks since the current group opened, not an absolute position. It is reset when a
            // new onset group starts.
            long currentTimePosition = 0;
            int midichannel = 0;

            for (int j = 0; j < midiTrack.getEvent().Count; j++)
            {
                MIDIEvent midiEvent = midiTrack.getEvent()[j];
                long deltaTime = midiEvent.getDeltaTime();
                currentTimePosition += deltaTime;
                // Time passing with nothing sounding opens a rest group of zero length. It is put
                // into notesOn so it grows with the deltas, and the next onset replaces notesOn.
                if (deltaTime > 0 && notesOn.Count == 0)
                {
                    note restNote = dataWriter.createNoteRest(voice);
                    dataWriter.setDuration(restNote, 0, null);
                    lista.Add(new List<note>());
                    lista[lista.Count - 1].Add(restNote);
                    notesOn.Add(restNote);
                }
                // Every sounding note, including a pending rest, is lengthened by this event's
                // delta before the event itself is applied.
                foreach (note not in notesOn)
                {
                    dataWriter.setDuration(not, not.getDuration().Value + deltaTime, null);
                }
                if (MIDIConstants.isChannelEvent((byte)midiEvent.getEvent()))
                {
                    MIDIEventChannel midiEventChannel = (MIDIEventChannel)midiEvent;
                    midichannel = midiEventChannel.getMidiChannel();
                    //NOTE_ON
                    if (midiEventChannel.getMidiEvent() == 144)
                    {
                        // A note-on first ends any sounding note of the same pitch. With velocity
                        // 0 that is all it does, so such events act as note-offs.
                        noteOff(score, midiEventChannel, notesOn, trackN);
                        if (midiEventChannel.getParameter2() > 0)
                        {
                            // A note-on after time has passed, or the very first one, opens a new
                            // group. Notes still held are dropped from notesOn, which freezes
                            // their lengths. A note-on on the same tick joins the current group.
                            if (currentTimePosition > 0 || lista.Count == 0)
                            {
                                notesOn = new List<note>();
                                lista.Add(new List<note>());
                                currentTimePosition = 0;
                            }

                            int pitchInt = midiEventChannel.getParameter1().Value;
                            pitch pitchmusicxml = dataWriter.midiPitchToMusicXMLPitch(pitchInt, true);

                            // The flag is true for every note after the first in the group. Later
                            // passes skip notes that report hasChord when summing time, so a group
                            // advances time only once.
                            note notexml = dataWriter.createNotePitched(voice, lista[lista.Count - 1].Count > 0, pitchmusicxml);
                            // Here the channel is the 0-based value, so 9 is the percussion
                            // channel. Such notes get an unpitched element keyed by the key number
                            // and part id.
                            if (midiEventChannel.getMidiChannel() == 9)
                            {
                                unpitched unpitchedMusicxml = dataWriter.pitchToUnpitched(pitchmusicxml);
                                dataWriter.setUnPitchedWithoutAlteringPitch(notexml, unpitchedMusicxml, midiEventChannel.getParameter1().Value, id);
                            }
                            notesOn.Add(notexml);
                            lista[lista.Count - 1].Add(notexml);
                        }
                    }
                    //NOTE_OFF
                    if (midiEventChannel.getMidiEvent() == 128)
                    {
                        noteOff(score, midiEventChannel, notesOn, trackN);
                    }

                }

            }

            // Makes every note in a group equal in length, as the measure loop assumes.
            lista = setEqualsDurationsNotesOnInstant(lista);
            return lista;
        }

        /// <summary>
        /// Cuts each group to its shortest note and inserts a rest group for the difference to the
        /// longest. Example: a chord of 480 and 240 becomes two 240s followed by a 240 rest. The
        /// inserted group has one rest, so the next iteration leaves it unchanged.
        /// </summary>
        private List<List<note>> setEqualsDurationsNotesOnInstant(List<List<note>> notes)
        {
            for (int i = 0; i < notes.Count; i++)
            {
                decimal maxDuration = 0;
                decimal minDuration = 0;
                for (int j = 0; j < notes[i].Count; j++)
                {
                    note not = notes[i][j];
                    if (j == 0)
                    {
                        minDuration = not.getDuration().Value;
                    }
                    maxDuration = Math.Max(not.getDuration().Value, maxDuration);
                    minDuration = Math.Min(not.getDuration().Value, minDuration);
                }
                for (int j = 0; j < notes[i].Count; j++)
                {
                    dataWriter.setDuration(notes[i][j], minDuration, null);
                }
                decimal differenceWithNext = maxDuration - minDuration;
                if (differenceWithNext > 0)
                {
                    List<note> notesNext = new List<note>();
                    note notNext = dataWriter.createNoteRest(voice);
                    dataWriter.setDuration(notNext, differenceWithNext, null);
                    notesNext.Add(notNext);
                    notes.Insert(i + 1, notesNext);
                }

            }
            return notes;
        }

        /// <summary>
        /// Builds one-staff attributes with a fixed 480 divisions. The clef array always has one
        /// slot, even when the clef passed in is null, which is why the callers clear it.
        /// </summary>
        private attributes createAttributes(clef clef0, time time, key key)
        {
            List<clef> clefs = new List<clef>();
            clefs.Add(clef0);

            attributes attribute = new attributes();
            attribute.staves = clefs.Count + "";
            attribute.divisions = 480;
            attribute.time = new time[1];
            attribute.time[0] = time;
            attribute.key = new key[1];
            attribute.key[0] = key;
            attribute.clef = clefs.ToArray();
            return attribute;
        }

        /// <summary>
        /// Builds a key holding only a fifths value. Values above 7 become 7 minus the value, so 9
        /// gives -2.
        /// </summary>
        private key getKeySignature(int selectedKey)
        {
            key key = new key();
            key.Items = new Object[1];
            key.ItemsElementName = new ItemsChoiceType8[1];
            int clave = selectedKey;
            if (selectedKey > 7)
            {
                clave = 7 - selectedKey;
            }
            key.Items[0] = clave + "";
            key.ItemsElementName[0] = ItemsChoiceType8.fifths;
            return key;
        }

        /// <summary>
        /// Removes from notesOn every note whose key number matches the released one, stepping the
        /// index back after each removal. Removed notes stop growing. Unpitched notes also have
        /// their pitch cleared at this point.
        /// </summary>
        private void noteOff(scorepartwise score, MIDIEventChannel channelevent, List<note> notesOn, int trackN)
        {
            int noteOff = channelevent.getParameter1().Value;
            for (int i = 0; i < notesOn.Count; i++)
            {
                note note = notesOn[i];
                int intpitch = musicXMLMidiConversor.getIntPitch(score, note, trackN);
                if (intpitch == noteOff)
                {
                    if (note.getUnpitched() != null)
                    {
                        dataWriter.setPitch(note, null, null);
                    }
                    notesOn.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Halves ticksPerQuarter once for each step from 8 down to one above indexPresition. An
        /// index of 4 gives 4 halvings, so 480 becomes 30.
        /// </summary>
        private double getMinimalDuration(int ticksPerQuarter, int indexPresition)
        {
            double minimalDuration = ticksPerQuarter;
            for (int i = 8; i > indexPresition; i--)
            {
                minimalDuration /= 2;
            }
            return minimalDuration;
        }

        /// <summary>
        /// Returns the insertion point that keeps the list ascending and puts a new tick after any
        /// equal ones, so same-tick events keep their file order. Example: [0, 480, 960] with 480
        /// returns 2. An empty list returns 0.
        /// </summary>
        private int findIndex(List<long> duraciones, long duracionAcumulada)
        {
            for (int i = duraciones.Count - 1; i >= 0; i--)
            {
                if (duraciones[i] <= duracionAcumulada)
                {
                    return i + 1;
                }
            }

            return 0;
        }

        private key midiKeyToMusicXMLKey(MIDIEventMeta metaevent, MusicXMLDataWriter dataWriter)
        {
            // The key meta data is read as characters. The first one is the signed count of sharps
            // or flats, so a byte above 127 is taken as negative: 253 gives -3.
            int fifths = (byte)metaevent.getData()[0];
            if (fifths > 127)
            {
                fifths -= 256;
            }
            int mode = (byte)metaevent.getData()[1];
            return dataWriter.createKey(fifths, midiModeToMusicXMLMode(mode));
        }

        private time midiTimeSignatureToMusicXMLTimeSignature(MIDIEventMeta metaevent, MusicXMLDataWriter dataWriter)
        {
            int beats = (int)metaevent.getData()[0];
            int noteType = (int)metaevent.getData()[1];
            // The second byte is the power of two of the lower number, so the data 6 and 3 give
            // 6/8.
            return dataWriter.createTime(beats, (int)Math.Pow(2, noteType));
        }

        /**
        * return
        * -90 : left
        * 90 : right
        */
        public int midiPanToMusicXMLPan(int pan)
        {
            // A negative value means no pan and is treated as center. Integer scaling gives 0 →
            // -90, 64 → 0 and 127 → 88.
            if (pan < 0) pan = 64;
            pan -= 64;
            return pan * 90 / 64;
        }

        public int midiVolumeToMusicXMLVolume(int volume)
        {
            // A negative value means no volume and gives the full 100. Integer scaling gives 64 →
            // 50.
            if (volume < 0) volume = 127;
            volume = Math.Max(volume, 0);
            return volume * 100 / 127;
        }

        public double midiPitchBendToMisicXMLBend(int bend)
        {
            // Maps 127 up to 128 so the top of the 7-bit range gives exactly +1.0. 0 gives -1.0
            // and 64 gives 0.
            if (bend == 127)
            {
                bend = 128;
            }
            bend -= 64;
            return bend / 64.000;
        }

        public String midiVibratoToMisicXMLVibrato(int vibrato)
        {
            // Values from 1 to 64 give a plain vibrato and 65 to 127 a wide one. 0 and anything
            // outside 0–127 give null.
            if (vibrato > 0 && vibrato <= 64)
            {
                return "vibrato";
            }
            else if (vibrato > 64 && vibrato <= 127)
            {
                return "wide vibrato";
            }
            return null;
        }

        public String midiModeToMusicXMLMode(int mode)
        {
            // Only 0 means major. Every other mode byte is treated as minor.
            if (mode == 0)
            {
                return "major";
            }
            return "minor";
        }
    }
}
