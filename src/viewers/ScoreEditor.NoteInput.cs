/*
 * Handles note input for the score editor. It turns a touch or cursor position into a pitch: on a
 * staff it uses the clef and any octave shift in force, and on a tab staff it uses the string
 * tuning and fret. It converts the selected figure and dots into a duration, and plays a short
 * preview of notes. It also re-flows measure contents after an edit. updateMeasureItemsDuration
 * gathers every part's items by voice onto one running timeline and pads voices with rests.
 * createNewMeasuresFroMusicData then cuts those voices back into measures, and getItemsObject
 * serialises each measure with rests, forward and backup elements. The methods share the editor
 * fields indexCurMeasure, figureSelected, dotSelected, technicalPitch, toolIndex and
 * undoRedoActionsCache.
 */
using System;
using WelteRix.midi;
using WelteRix.midiTools;
using WelteRix.musicxml;
using WelteRix.musicxmlUtilities;
using WelteRix.utilities;
using System.Collections.Generic;

namespace WelteRix.viewers
{
    public partial class ScoreEditor
    {

        /// <summary>
        /// Collects the note objects in the selected measure that fall inside each voice's index
        /// range of the cursor. Voices are visited in order, so notes come out grouped by voice,
        /// and overlapping ranges would add the same note twice. Items that are not notes are
        /// skipped.
        /// </summary>
        private List<object> getListNotes(CursorPosition cursorPosition, scorepartwisePartMeasure measureSelected)
        {
            List<object> notes = new List<object>();
            // The list constructor needs measureSelected.Items to be non-null.
            List<object> itemsList = new List<object>(measureSelected.Items);
            for (int voiceIndex = 0; voiceIndex < cursorPosition.VoicePositions.Count; voiceIndex++)
            {
                // The range is end-exclusive and also capped by the item count. For example,
                // StartIndexNote 2 and EndIndexNote 5 over four items visit only indexes 2 and 3.
                for (int i = cursorPosition.VoicePositions[voiceIndex].StartIndexNote; i < cursorPosition.VoicePositions[voiceIndex].EndIndexNote && i < measureSelected.Items.Length; i++)
                {
                    // Exact type comparison, so only items whose runtime type is note are taken.
                    if (itemsList[i].GetType() == typeof(note))
                    {
                        note note = (note)itemsList[i];
                        notes.Add(note);
                    }
                }
            }
            return notes;
        }

        /// <summary>
        /// Builds a throwaway score from the given notes, converts it to MIDI with the viewer's
        /// measure durations and tempos, and plays it on the instant player. If that player is
        /// already playing, the call does nothing.
        /// </summary>
        public void playScoreInstant(List<object> notes, int midiProgram, int midiBank, int midiChannel)
        {
            if (!midiPlayerInstant.isPlaying())
            {
                // The preview score is built from scratch for the notes, so the edited score
                // itself is not touched here.
                scorepartwise scorePartwise = dataWriter.getEmptyScoreToPlay(notes, midiProgram, midiBank, midiChannel);
                MusicXMLMidiConversor conversor = new MusicXMLMidiConversor();
                MIDIFile mIDIFile = conversor.musicXMLToMidi(scorePartwise, scoreViewer.getDursMeasures(), scoreViewer.getTempos(), 100, 100);
                // Rewinds the instant player before each preview so playback starts at the first
                // note.
                midiPlayerInstant.moveToStart();
                midiPlayerInstant.playMidi(scoreViewer.getScoreScreen().getSoundfontManager(), mIDIFile, false, 0, scorePartwise);
            }
        }

        /// <summary>
        /// Maps a dynamics list index to its MusicXML dynamic. Indexes 0 to 7 run from ppp up to
        /// fff, and 8 to 16 are the accent-style marks.
        /// </summary>
        private ItemsChoiceType5 getDynamicIndex(int index)
        {
            if (index == 0)
            {
                return ItemsChoiceType5.ppp;
            }
            else if (index == 1)
            {
                return ItemsChoiceType5.pp;
            }
            else if (index == 2)
            {
                return ItemsChoiceType5.p;
            }
            else if (index == 3)
            {
                return ItemsChoiceType5.mp;
            }
            else if (index == 4)
            {
                return ItemsChoiceType5.mf;
            }
            else if (index == 5)
            {
                return ItemsChoiceType5.f;
            }
            else if (index == 6)
            {
                return ItemsChoiceType5.ff;
            }
            else if (index == 7)
            {
                return ItemsChoiceType5.fff;
            }
            else if (index == 8)
            {
                return ItemsChoiceType5.fp;
            }
            else if (index == 9)
            {
                return ItemsChoiceType5.sf;
            }
            else if (index == 10)
            {
                return ItemsChoiceType5.sfz;
            }
            else if (index == 11)
            {
                return ItemsChoiceType5.sffz;
            }
            else if (index == 12)
            {
                return ItemsChoiceType5.sfp;
            }
            else if (index == 13)
            {
                return ItemsChoiceType5.sfpp;
            }
            else if (index == 14)
            {
                return ItemsChoiceType5.rfz;
            }
            else if (index == 15)
            {
                return ItemsChoiceType5.rf;
            }
            else if (index == 16)
            {
                return ItemsChoiceType5.fz;
            }
            // Any index outside 0 to 16 falls back to f, so an out-of-range selection still yields
            // a valid dynamic.
            return ItemsChoiceType5.f;
        }

        /// <summary>
        /// Returns the length of the selected figure in ticks, where a whole is 3840 and a quarter
        /// 960, with halving down to 30 for the 128th. dotSelected then adds to this length.
        /// </summary>
        private decimal getDuration()
        {
            // Stays 0 when figureSelected matches none of the figures, and the dot steps leave 0
            // unchanged.
            decimal duration = 0;
            if (figureSelected == (int)Figure.WHOLE)
            {
                duration = 3840;
            }
            if (figureSelected == (int)Figure.HALF)
            {
                duration = 1920;
            }
            if (figureSelected == (int)Figure.QUARTER)
            {
                duration = 960;
            }
            if (figureSelected == (int)Figure.EIGHTH)
            {
                duration = 480;
            }
            if (figureSelected == (int)Figure.SIXTEENTH)
            {
                duration = 240;
            }
            if (figureSelected == (int)Figure.THIRTY_SECOND)
            {
                duration = 120;
            }
            if (figureSelected == (int)Figure.SIXTY_FOURTH)
            {
                duration = 60;
            }
            if (figureSelected == (int)Figure.ONE_HUNDRED_TWENTY_EIGHTH)
            {
                duration = 30;
            }
            if (dotSelected == 0)
            {
                // Adds half the base length. For example, a quarter of 960 becomes 960 + 480 =
                // 1440.
                duration += duration / 2;
            }
            if (dotSelected == 1)
            {
                // Adds a half plus a quarter of the base length. For example, a quarter of 960
                // becomes 960 + 480 + 240 = 1680.
                duration += duration / 2 + duration / (2 * 2);
            }
            return duration;
        }

        /// <summary>
        /// Converts the editor's vertical position into a pitch value. It adds the clef's
        /// first-line note to the number of half line-spacings, then applies the transposition of
        /// the octave shift in force at the cursor. The octave shift is found by replaying every
        /// octave-shift direction on the cursor's staff from the first measure up to the cursor.
        /// </summary>
        private int getPitch(CursorPosition cursorPosition, int yEditor)
        {
            clef clef = getCurrentClef(cursorPosition);
            octaveshift octaveShiftAdd = null;

            // Without parts, or with a track index past the last part, no octave shift is applied.
            if (scoreViewer.getScore().part != null && cursorPosition.IndexTrack < scoreViewer.getScore().part.Length)
            {
                // Walks every measure up to and including the current one, so a shift started in
                // an earlier measure still counts.
                for (int measure = 0; measure <= indexCurMeasure; measure++)
                {
                    scorepartwisePartMeasure measureData = scoreViewer.getScore().part[cursorPosition.IndexTrack].measure[measure];

                    if (measureData.Items != null)
                    {
                        int numberNotes = measureData.Items.Length;
                        if (measure == indexCurMeasure)
                        {
                            int voiceIndex = getVoiceIndex(cursorPosition);
                            if (voiceIndex < cursorPosition.VoicePositions.Count)
                            {
                                // In the current measure only items up to and including the cursor
                                // voice's start index are read, so directions placed after the
                                // cursor do not affect it.
                                numberNotes = Math.Min(cursorPosition.VoicePositions[voiceIndex].StartIndexNote + 1, measureData.Items.Length);
                            }
                        }

                        for (int itemsIndex = 0; itemsIndex < numberNotes; itemsIndex++)
                        {
                            object item = measureData.Items[itemsIndex];
                            if (item.GetType() == typeof(direction))
                            {
                                direction direction = (direction)item;

                                if (direction.directiontype != null)
                                {
                                    foreach (directiontype directiontype in direction.directiontype)
                                    {
                                        abovebelow directionPlacement = direction.placement;

                                        if (directiontype.ItemsElementName != null)
                                        {
                                            for (int j = 0; j < directiontype.ItemsElementName.Length; j++)
                                            {
                                                ItemsChoiceType7 itemsChoiceType7 = directiontype.ItemsElementName[j];
                                                // Only octave-shift entries matter here. Items and
                                                // ItemsElementName are parallel arrays, so index j
                                                // gives both the kind and the object.
                                                if (itemsChoiceType7 == ItemsChoiceType7.octaveshift)
                                                {
                                                    octaveshift octaveshift = (octaveshift)directiontype.Items[j];
                                                    // A stop clears the active shift. Any other type
                                                    // replaces it, so the last start or continue before
                                                    // the cursor wins.
                                                    if (octaveshift.type.Equals(updownstopcontinue.stop))
                                                    {
                                                        // Directions on other staves of the same part are
                                                        // ignored.
                                                        if (cursorPosition.Staff == direction.getStaffN())
                                                        {
                                                            octaveShiftAdd = null;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (cursorPosition.Staff == direction.getStaffN())
                                                        {
                                                            octaveShiftAdd = octaveshift;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                            }

                        }
                    }
                }
            }

            double yMeasure = yEditor + scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF() * 4; // "+ 4 * LINE SEPARATION" because we want to see the last line of the measure
            // Each half line-spacing counts as one step. For example, with a spacing of 10 and
            // yEditor of -30, yMeasure is 10, so step is 2.
            float step = (float)(yMeasure * 2 / scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF());
            int noteFirstLine = dataWriter.getClefNoteFirstLine(clef);
            // The float sum is truncated toward zero before the octave-shift transposition is
            // added.
            int pitch = (int)(step + noteFirstLine) + dataReader.getOctaveShiftTrans(octaveShiftAdd);

            return pitch;

        }

        /// <summary>
        /// Finds the MIDI pitch for a touch on a tab staff: the open-string pitch from the staff
        /// tuning plus the viewer's current fret. It returns -1 when the part has no tuning or the
        /// touch is outside the strings. On success it also fills technicalPitch with the string
        /// and fret.
        /// </summary>
        private int getTabNote(CursorPosition cursorPosition)
        {
            // Cleared first, so a failed lookup leaves no stale string/fret data from an earlier
            // touch.
            technicalPitch = null;
            // Measures from the touched editor line, offset by half a tab spacing so a touch
            // anywhere within half a spacing of a line picks that line.
            int yMeasure = (int)(cursorPosition.YMeasure - (scoreViewer.getScoreDrawer().getYTouchedEditor() + scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_TAB() / 2f));

            staffdetails staffDetails = dataReader.getStaffDetails(scoreViewer.getScore(), cursorPosition.IndexTrack, cursorPosition.Staff);

            if (staffDetails != null && staffDetails.stafftuning != null)
            {
                // Truncation toward zero turns the offset into a line index. For example, a
                // yMeasure of -50 with a spacing of 20 gives 2.
                int indexStaffTuning = -(int)(yMeasure / scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_TAB());
                if (indexStaffTuning >= 0 && indexStaffTuning < staffDetails.stafftuning.Length)
                {
                    // Tuning entries are read in reverse, so index 0 (the top line) uses the last
                    // entry. With six entries, index 2 reads entry 3.
                    stafftuning staffTuning = staffDetails.stafftuning[staffDetails.stafftuning.Length - 1 - indexStaffTuning];
                    pitch pitch = new pitch();
                    pitch.step = staffTuning.tuningstep;
                    pitch.octave = staffTuning.tuningoctave;
                    int midiPitch = dataWriter.musicXMLPitchToMidiPitch(pitch) + scoreViewer.getFret();

                    // Must run after the pitch is found, because it uses the same line index for
                    // the string number.
                    calculateTechnical(indexStaffTuning);

                    return midiPitch;

                }
            }
            return -1;
        }

        /// <summary>
        /// Replaces technicalPitch with a technical element holding exactly two parallel entries, a
        /// string and a fret.
        /// </summary>
        private void calculateTechnical(int indexStaffTuning)
        {
            technicalPitch = new technical();
            technicalPitch.ItemsElementName = new ItemsChoiceType3[2];
            technicalPitch.ItemsElementName[0] = ItemsChoiceType3.@string;
            technicalPitch.ItemsElementName[1] = ItemsChoiceType3.fret;
            technicalPitch.Items = new object[2];
            @string @string = new @string();
            // String numbers are 1-based, so the top tab line (index 0) becomes string 1.
            @string.Value = (indexStaffTuning + 1) + "";
            technicalPitch.Items[0] = @string;
            fret fret = new fret();
            fret.Value = scoreViewer.getFret() + "";
            technicalPitch.Items[1] = fret;
        }

        /// <summary>
        /// Returns the clef in force for the cursor's staff. It scans attributes from the first
        /// measure up to the cursor item in the current measure, using the same bounds as getPitch.
        /// It returns null when no matching clef appears.
        /// </summary>
        private clef getCurrentClef(CursorPosition cursorPosition)
        {
            clef currentClef = null;

            if (scoreViewer.getScore().part != null && cursorPosition.IndexTrack < scoreViewer.getScore().part.Length)
            {
                for (int measure = 0; measure <= indexCurMeasure; measure++)
                {
                    scorepartwisePartMeasure measureData = scoreViewer.getScore().part[cursorPosition.IndexTrack].measure[measure];

                    if (measureData.Items != null)
                    {
                        int numberNotes = measureData.Items.Length;
                        if (measure == indexCurMeasure)
                        {
                            int voiceIndex = getVoiceIndex(cursorPosition);
                            if (voiceIndex < cursorPosition.VoicePositions.Count)
                            {
                                numberNotes = Math.Min(cursorPosition.VoicePositions[voiceIndex].StartIndexNote + 1, measureData.Items.Length);
                            }
                        }

                        for (int i = 0; i < numberNotes; i++)
                        {
                            object objItemMusicXML = measureData.Items[i];
                            if (objItemMusicXML.GetType() == typeof(attributes))
                            {
                                attributes attributes = (attributes)objItemMusicXML;
                                if (attributes.clef != null && attributes.clef.Length != 0)
                                {
                                    for (int j = 0; j < attributes.clef.Length; j++)
                                    {
                                        // Later matches overwrite earlier ones, so the last clef
                                        // change before the cursor wins.
                                        if (attributes.clef[j].getNumberInt() == cursorPosition.Staff)
                                            currentClef = attributes.clef[j];
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return currentClef;
        }

        /// <summary>
        /// Recomputes the touched editor line from the current scroll position.
        /// </summary>
        public void calculateYTouchEditor(bool isDown)
        {
            // Scroll is divided by the zoom level to bring the pixel offset back into unzoomed
            // score units.
            float scroll = scoreViewer.getDrawPerformer().getScrollYPos() / scoreViewer.getZoomLevel();
            scoreViewer.getScoreDrawer().calculateYTouchEditor(scroll, isDown);
        }

        public void drawLineAddNote()
        {
            // The add-note guide is drawn only for tools at or after the add/erase index, and only
            // while the editor submenu is active.
            if (toolIndex >= ADD_ERASE_NOTE_INDEX && scoreViewer.getSubmenuIndex() == ScoreScreen.EDITOR_INDEX)
            {
                scoreViewer.getScoreDrawer().drawLineAddNote();
            }
        }

        /// <summary>
        /// Draws the guide for a line-type notation between the press and release positions.
        /// </summary>
        public void drawLineNotations()
        {
            // Both the press and release positions must exist, because the line runs from one to
            // the other.
            if (cursorPositionDown != null && cursorPositionUp != null)
            {
                PointF down = getPointCursorPosition(cursorPositionDown);
                PointF up = getPointCursorPosition(cursorPositionUp);

                // Draws only for the lines tool with a notation chosen, meaning an index above 0.
                if (toolIndex == LINES_INDEX && notationSelected > 0)
                {
                    scoreViewer.getScoreDrawer().drawLineNotations(down, up, cursorPositionDown.IndexTrack, cursorPositionDown.IndexMeasure, cursorPositionUp.IndexMeasure,
                    cursorPositionUp.Placement);
                }
            }
        }

        /// <summary>
        /// Re-flows measures from startMeasure up to the next time change after endMeasure. Items
        /// of every part are gathered per voice onto one running timeline, snapped measure lengths
        /// are summed, and every voice is padded with a rest to the longest end. Each part's
        /// measures are then rebuilt by createNewMeasuresFroMusicData and spliced back over the old
        /// range.
        /// </summary>
        public void updateMeasureItemsDuration(int startMeasure, int endMeasure, scorepartwise scorePartwise)
        {
            if (scorePartwise.part != null && scorePartwise.part.Length != 0)
            {
                List<List<List<MusicDataRepresentation>>> partsMeasureItemsDividedByVoices = new List<List<List<MusicDataRepresentation>>>();

                int numberOfMeasureParts = 0;
                foreach (scorepartwisePart part in scorePartwise.part)
                {
                    // The largest measure count over all parts. Every part must have a non-null
                    // measure array here.
                    numberOfMeasureParts = Math.Max(numberOfMeasureParts, part.measure.Length);
                }

                int minMeasuresForAllParts = numberOfMeasureParts;

                foreach (scorepartwisePart part in scorePartwise.part)
                {
                    // Only the first part with the largest measure count is searched, and the
                    // break below ends the loop after it.
                    if (part.measure.Length == numberOfMeasureParts)
                    {
                        // The search starts at endMeasure, so time changes inside the edited range
                        // do not shorten it. For example, with endMeasure 4 and the next time
                        // element in measure 6, measures from startMeasure to 5 are rebuilt.
                        for (int searchMeasureAttributes = endMeasure; searchMeasureAttributes < part.measure.Length; searchMeasureAttributes++)
                        {
                            scorepartwisePartMeasure measure = part.measure[searchMeasureAttributes];
                            bool attributesWithTime = false;

                            if (measure.Items != null)
                            {
                                foreach (object item in measure.Items)
                                {
                                    if (item.GetType() == typeof(attributes))
                                    {
                                        attributes attributes = (attributes)item;
                                        if (attributes.time != null && attributes.time.Length != 0)
                                        {
                                            attributesWithTime = true;
                                        }
                                    }
                                }
                            }

                            if (attributesWithTime)
                            {
                                // The measure with the time change becomes the exclusive end, so
                                // it and later measures keep their original layout.
                                minMeasuresForAllParts = searchMeasureAttributes;
                                break;
                            }
                        }
                        break;
                    }
                }

                decimal startDurationAccumulatedMax = 0;
                // The measure length expected at startMeasure. It is the snap target and the first
                // measure length handed to the rebuild.
                decimal expectedInitialMeasureDuration = dataReader.getExpectedMeasureDurationAcordingToTimeMeasure(scorePartwise, startMeasure);
                decimal max = expectedInitialMeasureDuration;

                for (int indexMeasure = startMeasure; indexMeasure < minMeasuresForAllParts; indexMeasure++)
                {
                    decimal duration = 0;
                    for (int indexPart = 0; indexPart < scorePartwise.part.Length; indexPart++)
                    {
                        if (scorePartwise.part[indexPart].measure != null && indexMeasure < scorePartwise.part[indexPart].measure.Length)
                        {
                            scorepartwisePartMeasure measure = scorePartwise.part[indexPart].measure[indexMeasure];

                            List<List<MusicDataRepresentation>> measureItemsDividedByVoices = getMeasureDataDividedByVoices(measure);
                            foreach (List<MusicDataRepresentation> measureItemsDividedByVoicesThisTrack in measureItemsDividedByVoices)
                            {
                                foreach (MusicDataRepresentation musicData in measureItemsDividedByVoicesThisTrack)
                                {
                                    // A time element inside the range changes the snap target, and
                                    // the last one found is used.
                                    int timeDurationMeasure = getTimeDuration(musicData);
                                    if (timeDurationMeasure > 0)
                                    {
                                        max = timeDurationMeasure;
                                    }
                                }
                            }

                            List<List<MusicDataRepresentation>> partsMeasureItemsDividedByVoicesThisPart = null;
                            // The list for a part is created on first sight, so the outer list's
                            // position matches indexPart when parts are met in order.
                            if (indexPart >= partsMeasureItemsDividedByVoices.Count)
                            {
                                partsMeasureItemsDividedByVoicesThisPart = new List<List<MusicDataRepresentation>>();
                                partsMeasureItemsDividedByVoices.Add(partsMeasureItemsDividedByVoicesThisPart);
                            }
                            else
                            {
                                partsMeasureItemsDividedByVoicesThisPart = partsMeasureItemsDividedByVoices[indexPart];
                            }

                            // The measure's length is the longest voice found over all parts at
                            // this measure index.
                            decimal maxDurationThisMeasure = getMaxDuration(measureItemsDividedByVoices);
                            duration = Math.Max(maxDurationThisMeasure, duration);

                            // The running total of earlier measure lengths is handed over before
                            // merging, so StartDuration values from different measures can be
                            // compared on one timeline.
                            increaseStartDuration(measureItemsDividedByVoices, startDurationAccumulatedMax);

                            foreach (List<MusicDataRepresentation> measureItemsDividedByVoicesThisTrack in measureItemsDividedByVoices)
                            {
                                // getVoiceStaff returns [voice, staff]. A staff of -1 is treated
                                // below as "no staff known".
                                List<int> voiceStaff = getVoiceStaff(measureItemsDividedByVoicesThisTrack);

                                int voice = voiceStaff[0];
                                int staff = voiceStaff[1];

                                int indexEmptyStaff = -1;

                                bool find = false;
                                for (int indexPartMeasure = 0; indexPartMeasure < partsMeasureItemsDividedByVoicesThisPart.Count; indexPartMeasure++)
                                {
                                    List<MusicDataRepresentation> measureItemsThis = partsMeasureItemsDividedByVoicesThisPart[indexPartMeasure];

                                    List<int> voiceStaffOther = getVoiceStaff(measureItemsThis);
                                    int voiceOther = voiceStaffOther[0];
                                    int staffOther = voiceStaffOther[1];


                                    // A voice with the same voice and staff continues the existing
                                    // list, so a voice spans all rebuilt measures.
                                    if (voice == voiceOther && staff == staffOther)
                                    {
                                        measureItemsThis.AddRange(measureItemsDividedByVoicesThisTrack);
                                        find = true;
                                    }

                                    if (voice == voiceOther)
                                    {
                                        // A list with the same voice number where either staff is
                                        // -1 is remembered as a fallback target.
                                        if (staff == -1 || staffOther == -1)
                                        {
                                            indexEmptyStaff = indexPartMeasure;
                                        }
                                    }

                                }

                                if (!find)
                                {
                                    // When there is no exact match, the items join the fallback
                                    // list if there is one; otherwise they start a new voice list.
                                    if (indexEmptyStaff >= 0)
                                    {
                                        partsMeasureItemsDividedByVoices[indexPart][indexEmptyStaff].AddRange(measureItemsDividedByVoicesThisTrack);
                                    }
                                    else
                                    {
                                        List<MusicDataRepresentation> measuresToAdd = new List<MusicDataRepresentation>();
                                        measuresToAdd.AddRange(measureItemsDividedByVoicesThisTrack);
                                        partsMeasureItemsDividedByVoices[indexPart].Add(measuresToAdd);
                                    }
                                }
                            }

                        }
                    }

                    // Small rounding gaps are snapped. For example, a longest voice of 3830
                    // against a target of 3840 gives a residual of 10, so the measure counts as
                    // 3840. Residuals of 0 or of 60 and more leave the value unchanged.
                    decimal residualDurationInitialMeasure = Math.Abs(duration - max);
                    if (residualDurationInitialMeasure > 0 && residualDurationInitialMeasure < 60)
                    {
                        duration = max;
                    }


                    // The running total places the next measure's items after this one's.
                    startDurationAccumulatedMax += duration;
                }

                foreach (List<List<MusicDataRepresentation>> partMeasure in partsMeasureItemsDividedByVoices)
                {
                    foreach (List<MusicDataRepresentation> voices in partMeasure)
                    {
                        if (voices.Count > 0)
                        {
                            MusicDataRepresentation firstMeasure = voices[0];
                            // A voice that starts late gets an empty item at 0, because
                            // getItemsObject only fills gaps between consecutive items. This makes
                            // the rest before the first note appear.
                            if (firstMeasure.StartDuration > 0)
                            {
                                MusicDataRepresentation musicDataRepresentation = new MusicDataRepresentation();
                                musicDataRepresentation.StartDuration = 0;
                                voices.Insert(0, musicDataRepresentation);
                            }
                        }
                    }
                }

                // The latest end over every voice of every part. All voices are padded up to this
                // value.
                decimal durationMax = 0;
                foreach (List<List<MusicDataRepresentation>> partMeasure in partsMeasureItemsDividedByVoices)
                {

                    foreach (List<MusicDataRepresentation> voices in partMeasure)
                    {
                        durationMax = Math.Max(durationMax, getEndDuration(voices));
                    }
                }

                for (int indexPart = 0; indexPart < scorePartwise.part.Length; indexPart++)
                {
                    List<decimal> maxDurationVocesIndex = new List<decimal>();
                    List<int> indexVocesIndex = new List<int>();
                    List<int> voiceIndex = new List<int>();
                    List<int> staffIndex = new List<int>();

                    // Several lists can share one voice number. For each number, only the list
                    // ending last is kept as the one to pad, along with its staff.
                    for (int indexVoice = 0; indexVoice < partsMeasureItemsDividedByVoices[indexPart].Count; indexVoice++)
                    {
                        List<MusicDataRepresentation> voice = partsMeasureItemsDividedByVoices[indexPart][indexVoice];
                        decimal durationVoice = getEndDuration(voice);
                        List<int> voiceStaffVoice = getVoiceStaff(voice);
                        int voiceNumber = voiceStaffVoice[0];
                        int staffNumber = voiceStaffVoice[1];

                        int indexVoiceIndex = voiceIndex.IndexOf(voiceNumber);
                        if (indexVoiceIndex == -1)
                        {
                            voiceIndex.Add(voiceNumber);
                            staffIndex.Add(staffNumber);
                            maxDurationVocesIndex.Add(durationVoice);
                            indexVocesIndex.Add(indexVoice);
                        }
                        else if (durationVoice > maxDurationVocesIndex[indexVoiceIndex])
                        {
                            maxDurationVocesIndex[indexVoiceIndex] = durationVoice;
                            indexVocesIndex[indexVoiceIndex] = indexVoice;
                            staffIndex[indexVoiceIndex] = staffNumber;
                        }
                    }

                    for (int indexVoiceIndex = 0; indexVoiceIndex < indexVocesIndex.Count; indexVoiceIndex++)
                    {
                        int voice = voiceIndex[indexVoiceIndex];
                        int staff = staffIndex[indexVoiceIndex];
                        int indexVoice = indexVocesIndex[indexVoiceIndex];
                        decimal durationVoice = maxDurationVocesIndex[indexVoiceIndex];
                        List<MusicDataRepresentation> voiceData = partsMeasureItemsDividedByVoices[indexPart][indexVoice];

                        // For example, if durationMax is 7680 and this voice ends at 5760, a rest
                        // of 1920 is appended starting at 5760.
                        decimal residualDurationMax = durationMax - durationVoice;
                        if (residualDurationMax > 0)
                        {
                            MusicDataRepresentation musicDataRepresentation = new MusicDataRepresentation();
                            musicDataRepresentation.StartDuration = durationVoice;
                            musicDataRepresentation.MuisicData = new List<object>();
                            note noteRest = dataWriter.createNoteRest(staff);
                            noteRest.staff = voice + "";
                            noteRest.voice = staff + "";
                            dataWriter.setDuration(noteRest, residualDurationMax, null);
                            dataWriter.fillMusicXMLNoteType(noteRest, 480, null);
                            musicDataRepresentation.MuisicData.Add(noteRest);
                            voiceData.Add(musicDataRepresentation);
                        }
                    }

                    scorepartwisePart scoreWisePart = scorePartwise.part[indexPart];
                    // Rebuilding consumes the part's voice lists, so each part is rebuilt only
                    // once.
                    List<scorepartwisePartMeasure> newMeasuresFromMusicData = createNewMeasuresFroMusicData(partsMeasureItemsDividedByVoices[indexPart], expectedInitialMeasureDuration);
                    List<scorepartwisePartMeasure> measures = new List<scorepartwisePartMeasure>(scoreWisePart.measure);
                    if (startMeasure < measures.Count)
                    {
                        // Removes the old measures from startMeasure to the range end, capped at
                        // the part's own count, then inserts the rebuilt ones. The number of
                        // measures can therefore grow or shrink.
                        int range = Math.Min(minMeasuresForAllParts, measures.Count) - startMeasure;
                        measures.RemoveRange(startMeasure, range);
                        measures.InsertRange(startMeasure, newMeasuresFromMusicData);

                        // With an undo cache present, the change goes through Edit so it can be
                        // undone; otherwise the array is assigned directly.
                        if (undoRedoActionsCache != null)
                        {
                            scoreWisePart.Edit("measure", measures.ToArray(), undoRedoActionsCache);
                        }
                        else
                        {
                            scoreWisePart.measure = measures.ToArray();
                        }

                    }
                }
            }
        }

        /// <summary>
        /// True if any voice list still has items. An empty outer list gives false, which ends the
        /// measure loop in createNewMeasuresFroMusicData.
        /// </summary>
        private bool existNonEmptyVoice(List<List<MusicDataRepresentation>> measureItemsDividedByVoicesThisTrack)
        {
            foreach (List<MusicDataRepresentation> list in measureItemsDividedByVoicesThisTrack)
            {
                if (list.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Serialises one measure's voices into a flat MusicXML item list. Gaps between a voice's
        /// items become rests, plus a forward for any leftover; overlaps become backup. A backup
        /// also comes before each later voice so every voice starts from the measure's beginning.
        /// </summary>
        private List<object> getItemsObject(List<List<MusicDataRepresentation>> voicesCurMeasure)
        {
            List<object> musicXMLData = new List<object>();

            // Holds how far the previous voice with data advanced, and becomes the length of the
            // backup before the next voice.
            decimal lastChecked = 0;

            for (int voice = 0; voice < voicesCurMeasure.Count; voice++)
            {
                List<MusicDataRepresentation> voiceData = voicesCurMeasure[voice];
                List<int> voiceStaff = getVoiceStaff(voiceData);
                int staff = voiceStaff[0];
                int number = voiceStaff[1];

                decimal duration = 0;

                List<object> noteData = new List<object>();

                bool hasData = false;
                // Barlines are kept only at the voice's start or at this end position.
                decimal endDurationVoice = getEndDuration(voiceData);

                for (int j = 0; j < voiceData.Count; j++)
                {
                    MusicDataRepresentation musicData = voiceData[j];

                    if (musicData.MuisicData != null)
                    {
                        foreach (object md in musicData.MuisicData)
                        {
                            hasData = true;
                            if (md.GetType() == typeof(barline))
                            {
                                // A barline is kept only when it falls at running duration 0 or at
                                // the voice's end. Barlines in the middle are dropped.
                                if (duration == 0 || duration == endDurationVoice)
                                {
                                    noteData.Add(md);
                                }
                            }
                            else
                            {
                                noteData.Add(md);
                            }
                        }
                    }

                    // After item j the running duration equals the next item's start minus the
                    // first item's start, and the last item adds only its own length.
                    decimal instantDuration = getInstantDuration(musicData);
                    duration += instantDuration;
                    if (j + 1 < voiceData.Count)
                    {
                        MusicDataRepresentation next = voiceData[j + 1];
                        decimal residual = next.StartDuration - musicData.StartDuration;

                        // Positive means silence before the next item, and negative means the next
                        // item starts before this one ends. For example, an item at 0 lasting 480
                        // with the next at 960 leaves a 480 gap.
                        decimal residualDurationInstant = residual - instantDuration;

                        if (residualDurationInstant > 0)
                        {
                            decimal durationAuxiliar = residualDurationInstant;

                            while (durationAuxiliar > 0)
                            {
                                // Splits the gap into rest lengths the rounding helper can
                                // express, largest first.
                                decimal durationNote = (decimal)dataWriter.getRoundedDurationWithDots((double)durationAuxiliar, 480, 4, 1);
                                // Stops when the helper returns nothing usable; whatever remains
                                // goes into the forward below.
                                if (durationNote <= 0)
                                {
                                    break;
                                }
                                note noteRest = dataWriter.createNoteRest(number);
                                noteRest.staff = staff + "";
                                noteRest.voice = number + "";
                                dataWriter.setDuration(noteRest, durationNote, null);
                                dataWriter.fillMusicXMLNoteType(noteRest, 480, undoRedoActionsCache);
                                durationAuxiliar -= durationNote;
                                noteData.Add(noteRest);
                            }

                            // If rests cannot cover the whole gap, a forward with the remaining
                            // length is added as well.
                            if (durationAuxiliar > 0)
                            {
                                forward forward = new forward();
                                forward.duration = durationAuxiliar;
                                noteData.Add(forward);
                            }

                        }

                        // For example, an item lasting 480 with the next one starting 240 later
                        // gives a backup of 240, so the next item starts at the right time.
                        if (residualDurationInstant < 0)
                        {
                            backup backup = new backup();
                            backup.duration = Math.Abs(residualDurationInstant);
                            noteData.Add(backup);
                        }
                        // The residual is added even when negative, so the running duration tracks
                        // the next item's start.
                        duration += residualDurationInstant;

                    }
                }

                if (hasData)
                {
                    // A backup by the previous voice's length rewinds to the start of the measure
                    // before this voice's items.
                    if (lastChecked > 0)
                    {
                        backup backup = new backup();
                        backup.duration = lastChecked;
                        musicXMLData.Add(backup);
                        lastChecked = 0;
                    }
                    musicXMLData.AddRange(noteData);
                    // Voices without any data add nothing and do not change lastChecked.
                    lastChecked = duration;
                }

            }
            return musicXMLData;
        }

        /// <summary>
        /// Returns the measure length from the time signature carried by an item, or 0 if it has
        /// none. With several time elements, the last one's value is kept, truncated to int.
        /// </summary>
        private int getTimeDuration(MusicDataRepresentation musicData)
        {
            int timeDurationMeasure = 0;
            if (musicData.MuisicData != null && musicData.MuisicData.Count > 0)
            {
                foreach (object data in musicData.MuisicData)
                {
                    if (data.GetType() == typeof(attributes))
                    {
                        attributes attributes = (attributes)data;

                        if (attributes.time != null)
                        {
                            foreach (time time in attributes.time)
                            {
                                timeDurationMeasure = (int)dataReader.getTimeDuration(time);
                            }
                        }
                    }
                }
            }

            return timeDurationMeasure;
        }

        /// <summary>
        /// Cuts the merged voice lists into measures until every list is empty, removing items from
        /// them as it goes. startTime is used as the length of the first measure; a time signature
        /// in an item changes the length from there on. Items that cross a measure end are split
        /// and tied, tuplets that would cross are undone, and short voices are padded with rests.
        /// </summary>
        private List<scorepartwisePartMeasure> createNewMeasuresFroMusicData(List<List<MusicDataRepresentation>> measureItemsDividedByVoicesThisTrack, decimal startTime)
        {
            List<scorepartwisePartMeasure> measures = new List<scorepartwisePartMeasure>();

            List<List<int>> voiceStaffList = new List<List<int>>();
            for (int i = 0; i < measureItemsDividedByVoicesThisTrack.Count; i++)
            {
                List<MusicDataRepresentation> voiceData = measureItemsDividedByVoicesThisTrack[i];
                List<int> voiceStaff = getVoiceStaff(voiceData);
                voiceStaffList.Add(voiceStaff);
            }

            // The current measure length. It carries over from measure to measure until an item
            // brings a new time signature.
            decimal time = startTime;

            while (existNonEmptyVoice(measureItemsDividedByVoicesThisTrack))
            {
                scorepartwisePartMeasure measureScore = new scorepartwisePartMeasure();
                // Numbers count from 1 within the returned list, not from the measure's place in
                // the whole part.
                measureScore.number = (measures.Count + 1) + "";
                List<List<MusicDataRepresentation>> dataPerVoice = new List<List<MusicDataRepresentation>>();

                // How far the previous voice filled this measure. It stays 0 while the first voice
                // is processed.
                decimal startDurationCheckAccumulated = 0;

                for (int j = 0; j < measureItemsDividedByVoicesThisTrack.Count; j++)
                {
                    List<MusicDataRepresentation> voice = measureItemsDividedByVoicesThisTrack[j];
                    List<MusicDataRepresentation> itemDataMeasure = new List<MusicDataRepresentation>();
                    decimal startDurationNote = 0;
                    List<int> staffVoice = voiceStaffList[j];

                    int voiceNumber = staffVoice[0];
                    int staffNumber = staffVoice[1];

                    // Pulls items from the front of the voice until the measure is full.
                    while (voice.Count > 0)
                    {
                        MusicDataRepresentation musicDataPoll = voice[0];
                        int timeDurationMeasure = getTimeDuration(musicDataPoll);

                        // A time signature after anything has been placed ends the measure, so the
                        // new signature opens the next measure.
                        if (startDurationNote > 0 && timeDurationMeasure > 0)
                        {
                            break;
                        }

                        if (timeDurationMeasure > 0)
                        {
                            time = timeDurationMeasure;
                        }


                        decimal timeApplied = time;
                        if (startDurationCheckAccumulated > 0)
                        {
                            // Voices after the first use the length the previous voice reached,
                            // truncated to int, so all voices in a measure end together.
                            timeApplied = (int)startDurationCheckAccumulated;
                        }


                        bool containsTuplet = this.containsTuplet(musicDataPoll);
                        if (containsTuplet)
                        {
                            tuplet startTuplet = getTuplet(musicDataPoll, startstop.start);
                            if (startTuplet != null)
                            {
                                // Sums lengths from the queue front up to the tuplet's stop.
                                // lastIndexTuplet stays 0 if no stop is found.
                                decimal accumulatedTupletDuration = 0;
                                int lastIndexTuplet = 0;
                                for (int i = 0; i < voice.Count; i++)
                                {
                                    MusicDataRepresentation musicDataRepresentation = voice[i];
                                    accumulatedTupletDuration += getInstantDuration(musicDataRepresentation);
                                    tuplet tupletStop = getTuplet(musicDataRepresentation, startstop.stop);
                                    if (tupletStop != null && tupletStop.type == startstop.stop)
                                    {
                                        lastIndexTuplet = i;
                                        break;
                                    }
                                }


                                // Only a tuplet that would cross the measure length is undone;
                                // tuplets that fit are left intact.
                                if (startDurationNote + accumulatedTupletDuration > time)
                                {
                                    for (int i = 0; i <= lastIndexTuplet; i++)
                                    {
                                        MusicDataRepresentation musicDataRepresentation = voice[i];
                                        if (musicDataRepresentation.MuisicData != null)
                                        {
                                            bool containsTupletMusicData = this.containsTuplet(musicDataRepresentation);
                                            if (containsTupletMusicData)
                                            {
                                                foreach (object dataAux2 in musicDataRepresentation.MuisicData)
                                                {
                                                    if (dataAux2.GetType() == typeof(note))
                                                    {
                                                        note note = (note)dataAux2;
                                                        deleteTuplet(note);
                                                        // The length is read before and after removing the
                                                        // time modification, and the difference is how much
                                                        // the note grew or shrank.
                                                        decimal durationWithoutTupletModification = note.getDuration().Value;
                                                        deleteTimeModification(note);
                                                        decimal duration = note.getDuration().Value;
                                                        decimal dif = duration - durationWithoutTupletModification;
                                                        // Chord notes share the main note's start, so only
                                                        // non-chord notes shift later items. This keeps a
                                                        // chord from moving them twice.
                                                        if (!note.hasChord())
                                                        {
                                                            for (int indexNext = i + 1; indexNext < voice.Count; indexNext++)
                                                            {
                                                                MusicDataRepresentation musicDataRepresentationNext = voice[indexNext];
                                                                // Later start times are shifted by the length change
                                                                // so they stay contiguous with the new note lengths.
                                                                musicDataRepresentationNext.StartDuration += dif;
                                                            }
                                                        }
                                                    }
                                                }

                                            }

                                        }
                                    }
                                }
                            }
                        }

                        // The item is taken off the queue now. Any split remainder created below
                        // is pushed back to the front.
                        voice.RemoveAt(0);

                        decimal instantDuration = getInstantDuration(musicDataPoll);


                        if (voice.Count > 0)
                        {
                            MusicDataRepresentation next = voice[0];
                            decimal residualMusicDataTime = next.StartDuration - musicDataPoll.StartDuration;
                            // Clamps the length to the gap before the next item. For example, a
                            // 960 item whose successor starts 480 later counts as 480.
                            if (instantDuration > residualMusicDataTime)
                            {
                                instantDuration = residualMusicDataTime;
                                updateInstantDuration(musicDataPoll, instantDuration);
                            }
                        }

                        decimal residualDurationInstant = getResidualDuration(instantDuration);
                        // The part getResidualDuration reports is trimmed off non-tuplet items. If
                        // nothing is left, the content is emptied but the item keeps its start
                        // time.
                        if (residualDurationInstant > 0 && !containsTuplet)
                        {
                            instantDuration -= residualDurationInstant;
                            if (instantDuration > 0)
                            {
                                updateInstantDuration(musicDataPoll, instantDuration);
                            }
                            else
                            {
                                musicDataPoll.MuisicData = new List<object>();
                            }
                        }

                        if (timeApplied > 0 && startDurationNote + instantDuration > timeApplied)
                        {
                            // For example, with a length of 3840, a position of 3360 and an item
                            // of 960, dif is 480: 480 stays here and 480 moves on.
                            decimal dif = startDurationNote + instantDuration - timeApplied;
                            if (dif > 0)
                            {
                                instantDuration -= dif;

                                MusicDataRepresentation newMDRV = createNextMusicDataRepresentation(musicDataPoll, instantDuration, dif);
                                // The overflow piece goes back to the front of the queue, so it
                                // becomes the first item of the next measure.
                                voice.Insert(0, newMDRV);

                                decimal durationAuxiliar = instantDuration;

                                int index = 0;
                                MusicDataRepresentation lastMusicDataPoll = musicDataPoll;

                                while (durationAuxiliar > 0)
                                {
                                    // The kept length is broken into lengths the rounding helper
                                    // can express. Each further piece is created from the previous
                                    // one and queued ahead of the overflow piece.
                                    decimal durationCurrent = (decimal)dataWriter.getRoundedDurationWithDots((double)durationAuxiliar, 480, 4, 1);
                                    durationAuxiliar -= durationCurrent;

                                    if (durationAuxiliar <= 0 || durationCurrent <= 0)
                                    {
                                        break;
                                    }

                                    MusicDataRepresentation toInsert = createNextMusicDataRepresentation(lastMusicDataPoll, durationCurrent, durationAuxiliar);
                                    voice.Insert(index, toInsert);
                                    lastMusicDataPoll = toInsert;
                                    index++;
                                }

                                if (lastMusicDataPoll.MuisicData != null)
                                {
                                    foreach (object data in lastMusicDataPoll.MuisicData)
                                    {
                                        if (data.GetType() == typeof(note))
                                        {
                                            note note = (note)data;
                                            // The notes of the last piece created get a tie start,
                                            // so the split still sounds as one note.
                                            dataWriter.AddNoteTie(note, startstopcontinue.start, undoRedoActionsCache);
                                        }
                                    }
                                }

                            }
                        }

                        startDurationNote += instantDuration;

                        bool hasLineBreakLeft = false;

                        if (voice.Count > 0)
                        {
                            MusicDataRepresentation nextMusicData = voice[0];
                            decimal residualMusicDataTime = nextMusicData.StartDuration - musicDataPoll.StartDuration;
                            // Silence between this item's end and the next item's start.
                            decimal toAverage = residualMusicDataTime - instantDuration;

                            // If the silence would cross the measure end, an empty item is placed
                            // exactly at the boundary so the rest of the silence falls into the
                            // next measure. For example, at 1440 with 960 of silence and a length
                            // of 1920, the empty item sits 480 before the next item.
                            if (timeApplied > 0 && startDurationNote + toAverage > timeApplied)
                            {
                                decimal residual = startDurationNote + toAverage - timeApplied;

                                MusicDataRepresentation newMDR = new MusicDataRepresentation();
                                newMDR.StartDuration = nextMusicData.StartDuration - residual;
                                voice.Insert(0, newMDR);
                                nextMusicData = newMDR;
                                toAverage -= residual;
                            }

                            startDurationNote += toAverage;

                            if (nextMusicData.MuisicData != null)
                            {
                                foreach (object obj in nextMusicData.MuisicData)
                                {
                                    if (obj.GetType() == typeof(barline))
                                    {
                                        barline barline = (barline)obj;
                                        // A right barline or a direction in the next item lets an
                                        // exactly full measure take that item too, so it stays
                                        // with the music it follows.
                                        if (barline.location == rightleftmiddle.right)
                                        {
                                            hasLineBreakLeft = true;

                                        }
                                    }
                                    else if (obj.GetType() == typeof(direction))
                                    {
                                        hasLineBreakLeft = true;
                                    }
                                }
                            }
                        }

                        itemDataMeasure.Add(musicDataPoll);

                        // Stops once past the length, or when exactly full unless the next item
                        // must stay in this measure. With a length of 0 nothing stops the voice
                        // and it drains completely.
                        if (timeApplied > 0 && (startDurationNote > timeApplied ||
                         (startDurationNote == timeApplied && !hasLineBreakLeft)))
                        {
                            break;
                        }
                    }

                    dataPerVoice.Add(itemDataMeasure);

                    // The next voice in this measure aligns to where this one stopped.
                    startDurationCheckAccumulated = startDurationNote;

                    // Pads a short voice up to the measure length with rests. For example, a voice
                    // stopping at 2880 in a 3840 measure gets a 960 rest after its last item.
                    decimal residualStartDurationCheck = time - startDurationNote;
                    decimal startDurationResidual = 0;

                    while (residualStartDurationCheck > 0)
                    {
                        decimal durationAdd = (decimal)dataWriter.getRoundedDurationWithDots((double)residualStartDurationCheck, 480, 4, 1);


                        // A voice with no items in this measure gets no padding rests.
                        if (durationAdd <= 0 || itemDataMeasure.Count <= 0)
                        {
                            break;
                        }

                        MusicDataRepresentation lastMusicData = itemDataMeasure[itemDataMeasure.Count - 1];
                        decimal lastMusicDataEnd = lastMusicData.StartDuration + getInstantDuration(lastMusicData);

                        note noteRest = dataWriter.createNoteRest(staffNumber);
                        noteRest.staff = staffVoice[0] + "";
                        noteRest.voice = staffVoice[1] + "";
                        dataWriter.setDuration(noteRest, durationAdd, null);
                        dataWriter.fillMusicXMLNoteType(noteRest, 480, undoRedoActionsCache);
                        residualStartDurationCheck -= durationAdd;

                        MusicDataRepresentation musicDataRepresentation = new MusicDataRepresentation();
                        musicDataRepresentation.MuisicData = new List<object>();
                        musicDataRepresentation.MuisicData.Add(noteRest);
                        // Each padding rest starts where the voice's last real item ends, plus the
                        // padding already added.
                        musicDataRepresentation.StartDuration = lastMusicDataEnd + startDurationResidual;

                        itemDataMeasure.Add(musicDataRepresentation);

                        startDurationResidual += durationAdd;
                    }

                }



                // Converts the per-voice items into the measure's MusicXML items, with rests,
                // forward and backup between them.
                List<object> newItems = getItemsObject(dataPerVoice);

                // Goes through Edit when an undo cache exists, so the new items can be undone.
                if (undoRedoActionsCache != null)
                {
                    measureScore.Edit("Items", newItems.ToArray(), undoRedoActionsCache);
                }
                else
                {
                    measureScore.Items = newItems.ToArray();
                }

                measures.Add(measureScore);

            }

            return measures;
        }

    }
}
