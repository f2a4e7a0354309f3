/*
 * Editing commands for the score editor: it steps the lyric selection and the note cursor through
 * a part, saves lyrics, and inserts or deletes tempo marks, key signatures, accidentals, grace
 * notes, repeat symbols and ties. The code shares state with the rest of the class.
 * noteLyricsSelected and measureSelectedLyric hold the current lyric target. cursorPositionStart
 * is refreshed from getCursorPosition before each move, and changeCurPosXSaved and
 * changeCurPosYSaved hold the clicked coordinates used for hit tests. Navigation ends by handing
 * screen coordinates to scoreViewer.setCursorPositionDown. Edits copy an item array into a list,
 * change the list, and write it back through Edit with undoRedoActionsCache.
 */
using WelteRix.musicxml;
using WelteRix.musicxmlUtilities;
using WelteRix.utilities;
using System;
using System.Collections.Generic;

namespace WelteRix.viewers
{
    public partial class ScoreEditor
    {
        /// <summary>
        /// Moves the lyric selection to the next non-chord normal note with the same voice and
        /// staff as the current one. The search starts just after the selected note in its own
        /// measure and continues through the later measures of the same part. If no such note
        /// exists, the selection is left unchanged and the cursor is placed on the current note
        /// again.
        /// </summary>
        public void nextLyricSelect()
        {
            cursorPositionStart = getCursorPosition(changeCurPosYSaved);

            if (cursorPositionStart != null && noteLyricsSelected != null && measureSelectedLyric != null)
            {
                scorepartwisePart part = scoreViewer.getScore().part[cursorPositionStart.IndexTrack];
                // The measure array is copied into a list so that IndexOf can find the selected
                // measure's index within the part.
                List<scorepartwisePartMeasure> measures = new List<scorepartwisePartMeasure>(part.measure);

                int i1 = measures.IndexOf(measureSelectedLyric);
                for (int i = i1; i < measures.Count; i++)
                {
                    scorepartwisePartMeasure measure = measures[i];
                    if (measure.Items != null)
                    {
                        List<Object> measureItems = new List<Object>(measure.Items);

                        int j0 = 0;
                        // Only the measure that holds the current selection starts after the
                        // selected note; every later measure is scanned from its first item.
                        if (i == i1)
                        {
                            j0 = measureItems.IndexOf(noteLyricsSelected) + 1;
                        }

                        bool nextLyricFound = false;
                        for (int j = j0; j < measureItems.Count; j++)
                        {
                            Object item = measureItems[j];
                            if (dataReader.isNormalNote(item))
                            {
                                note note = (note)item;
                                // Chord members are skipped, so only the first note of a chord can
                                // become the lyric target.
                                if (!note.hasChord() && note.getVoice() == noteLyricsSelected.getVoice() && note.getStaffN() == noteLyricsSelected.getStaffN())
                                {
                                    noteLyricsSelected = note;
                                    measureSelectedLyric = measure;
                                    nextLyricFound = true;
                                    break;
                                }
                            }
                        }
                        // The inner break only leaves the item loop; this flag stops the measure
                        // loop as well.
                        if (nextLyricFound)
                        {
                            break;
                        }
                    }
                }

                // MusicXML default-y counts upward from the top line of the staff, so it is
                // subtracted from the measure's Y plus the offset of the note's staff (getStaffN
                // is 1-based, Ystaffs is 0-based).
                float curPosX = (float)(measureSelectedLyric.X + (float)noteLyricsSelected.defaultx);
                float curPosY = (float)(measureSelectedLyric.Y + measureSelectedLyric.Ystaffs[noteLyricsSelected.getStaffN() - 1] - (float)noteLyricsSelected.defaulty);
                scoreViewer.setCursorPositionDown(curPosX, curPosY);
            }
        }

        /// <summary>
        /// Returns the lyric texts of the selected note as read by dataReader; what it yields when
        /// nothing is selected depends on getLyricsFromNote.
        /// </summary>
        public List<String> getLyricsSelected()
        {
            return dataReader.getLyricsFromNote(noteLyricsSelected);
        }

        /// <summary>
        /// Mirror of nextLyricSelect that walks backwards. It starts just before the selected note,
        /// then scans earlier measures from their last item towards the first. It uses the same
        /// voice, staff and non-chord rules for a match.
        /// </summary>
        public void previousLyricSelect()
        {
            cursorPositionStart = getCursorPosition(changeCurPosYSaved);

            if (cursorPositionStart != null && noteLyricsSelected != null && measureSelectedLyric != null)
            {
                scorepartwisePart part = scoreViewer.getScore().part[cursorPositionStart.IndexTrack];
                List<scorepartwisePartMeasure> measures = new List<scorepartwisePartMeasure>(part.measure);

                int i1 = measures.IndexOf(measureSelectedLyric);
                for (int i = i1; i >= 0; i--)
                {
                    scorepartwisePartMeasure measure = measures[i];
                    if (measure.Items != null)
                    {
                        List<Object> measureItems = new List<Object>(measure.Items);

                        // For measures before the starting one, the scan begins at the last item.
                        int j0 = measureItems.Count - 1;
                        if (i == i1)
                        {
                            // If the selected note is the first item of its measure, j0 becomes -1
                            // and the scan moves on to the previous measure.
                            j0 = measureItems.IndexOf(noteLyricsSelected) - 1;
                        }

                        bool previousLyricFound = false;
                        for (int j = j0; j >= 0; j--)
                        {
                            Object item = measureItems[j];
                            if (dataReader.isNormalNote(item))
                            {
                                note note = (note)item;
                                if (!note.hasChord() && note.getVoice() == noteLyricsSelected.getVoice() && note.getStaffN() == noteLyricsSelected.getStaffN())
                                {
                                    noteLyricsSelected = note;
                                    measureSelectedLyric = measure;
                                    previousLyricFound = true;
                                    break;
                                }
                            }
                        }
                        if (previousLyricFound)
                        {
                            break;
                        }
                    }
                }

                float curPosX = (float)(measureSelectedLyric.X + (float)noteLyricsSelected.defaultx);
                float curPosY = (float)(measureSelectedLyric.Y + measureSelectedLyric.Ystaffs[noteLyricsSelected.getStaffN() - 1] - (float)noteLyricsSelected.defaulty);
                scoreViewer.setCursorPositionDown(curPosX, curPosY);
            }
        }

        /// <summary>
        /// Moves the cursor one staff up at the same measure index, keeping the selected note's
        /// horizontal offset. From a part's first staff it goes to the last staff of the previous
        /// showable part. On the top staff of the first showable part it stays at staff 0 of that
        /// part.
        /// </summary>
        public void upLyricSelect()
        {
            List<scorepartwisePart> showableParts = scoreViewer.getShowableParts();
            cursorPositionStart = getCursorPosition(changeCurPosYSaved);
            if (cursorPositionStart != null && noteLyricsSelected != null && measureSelectedLyric != null)
            {
                int trackUp = showableParts.IndexOf(scoreViewer.getScore().part[cursorPositionStart.IndexTrack]);
                // The staff number is turned into a 0-based index and then lowered by one. For
                // example, staff 2 becomes index 1 and then 0, which is the part's first staff.
                int staffUp = noteLyricsSelected.getStaffN() - 1;
                staffUp--;
                if (staffUp < 0)
                {
                    trackUp--;
                    if (trackUp < 0)
                    {
                        trackUp = 0;
                        staffUp = 0;
                    }
                    else
                    {
                        scorepartwisePart partUp = showableParts[trackUp];
                        scorepartwisePartMeasure measureUp = partUp.measure[cursorPositionStart.IndexMeasure];
                        // The last staff of the part above is taken from the Ystaffs count of its
                        // measure at the cursor's measure index.
                        staffUp = measureUp.Ystaffs.Count - 1;
                    }
                }

                scorepartwisePart newPart = showableParts[trackUp];
                scorepartwisePartMeasure newMeasure = newPart.measure[cursorPositionStart.IndexMeasure];
                // The new X reuses the old note's defaultx against the new measure's X, so the
                // cursor keeps its horizontal place inside the measure.
                float newCurPosX = (float)(newMeasure.X + (float)noteLyricsSelected.defaultx);
                float newCurPosY = (float)(newMeasure.Y + newMeasure.Ystaffs[staffUp] - (float)noteLyricsSelected.defaulty);

                scoreViewer.setCursorPositionDown(newCurPosX, newCurPosY);
            }
        }

        /// <summary>
        /// Moves the cursor one staff down at the same measure index. Past a part's last staff it
        /// goes to staff 0 of the next showable part. On the last staff of the last showable part
        /// it stays where it was.
        /// </summary>
        public void downLyricSelect()
        {
            List<scorepartwisePart> showableParts = scoreViewer.getShowableParts();
            cursorPositionStart = getCursorPosition(changeCurPosYSaved);
            if (cursorPositionStart != null && noteLyricsSelected != null && measureSelectedLyric != null)
            {
                int trackDown = showableParts.IndexOf(scoreViewer.getScore().part[cursorPositionStart.IndexTrack]);
                int staffDown = noteLyricsSelected.getStaffN() - 1;
                staffDown++;

                scorepartwisePart part = showableParts[trackDown];
                scorepartwisePartMeasure measure = part.measure[cursorPositionStart.IndexMeasure];
                // The staff count comes from the current part's measure. For example, a two-staff
                // part has indices 0 and 1, so stepping down from index 1 gives 2 and moves on to
                // the next part.
                if (staffDown > measure.Ystaffs.Count - 1)
                {
                    trackDown++;
                    if (trackDown >= showableParts.Count)
                    {
                        // Both increments are undone here, so on the bottom staff of the last part
                        // the cursor stays put.
                        trackDown--;
                        staffDown--;
                    }
                    else
                    {
                        staffDown = 0;
                    }
                }

                scorepartwisePart newPart = showableParts[trackDown];
                scorepartwisePartMeasure newMeasure = newPart.measure[cursorPositionStart.IndexMeasure];
                float newCurPosX = (float)(newMeasure.X + (float)noteLyricsSelected.defaultx);
                float newCurPosY = (float)(newMeasure.Y + newMeasure.Ystaffs[staffDown] - (float)noteLyricsSelected.defaulty);

                scoreViewer.setCursorPositionDown(newCurPosX, newCurPosY);
            }
        }

        /// <summary>
        /// Replaces the selected note's lyrics with one lyric per string in newLyrics, numbered
        /// from "1" upward in list order. Each lyric holds a single text element, with a matching
        /// entry in the parallel ItemsElementName array. Nothing is written, redrawn or saved for
        /// undo unless isLyricsModified reports a difference. An empty list removes all lyrics by
        /// storing null.
        /// </summary>
        public void saveLyrics(List<String> newLyrics)
        {
            if (noteLyricsSelected != null && measureSelectedLyric != null)
            {
                List<lyric> lyricsStart = new List<lyric>();
                // A note without lyrics is treated as having an empty list, so it compares as
                // unchanged against an empty newLyrics.
                if (noteLyricsSelected.lyric != null)
                {
                    lyricsStart = new List<lyric>(noteLyricsSelected.lyric);
                }

                List<lyric> newLyricsList = new List<lyric>();
                for (int i = 0; i < newLyrics.Count; i++)
                {

                    textelementdata text = new textelementdata();
                    text.Value = newLyrics[i];

                    List<Object> textsList = new List<Object>();
                    textsList.Add(text);

                    List<ItemsChoiceType6> itemChoiceTypeList = new List<ItemsChoiceType6>();
                    // Items and ItemsElementName are parallel arrays: position 0 of each describes
                    // the same text element.
                    itemChoiceTypeList.Add(ItemsChoiceType6.text);

                    lyric lyric = new lyric();
                    lyric.number = (i + 1).ToString();
                    lyric.Items = textsList.ToArray();
                    lyric.ItemsElementName = itemChoiceTypeList.ToArray();

                    newLyricsList.Add(lyric);
                }

                if (isLyricsModified(lyricsStart, newLyricsList))
                {
                    lyric[] addedLyricsArray = newLyricsList.ToArray();
                    // Null is stored in place of an empty array, so a note that loses all its
                    // lyrics has no lyric element at all.
                    if (addedLyricsArray.Length == 0)
                    {
                        addedLyricsArray = null;
                    }
                    noteLyricsSelected.Edit("lyric", addedLyricsArray, undoRedoActionsCache);

                    updateGraphicData();
                    saveUndoRedoOperations();
                }
            }
        }

        /// <summary>
        /// Lists of different length always count as modified. Lists of equal length are compared
        /// by text, position by position. The lyric number and any other lyric content are not
        /// compared.
        /// </summary>
        private bool isLyricsModified(List<lyric> lyricsStart, List<lyric> lyrics)
        {
            if (lyricsStart.Count == lyrics.Count)
            {
                for (int j = 0; j < lyricsStart.Count; j++)
                {
                    if (!lyricsStart[j].getText().Equals(lyrics[j].getText()))
                    {
                        return true;
                    }
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Inserts or deletes a note at the cursor through editorInsertDeleteNote, passing a
        /// technical element built from stringN and fret. On a TAB staff the edit needs
        /// non-negative string and fret values. On any staff stringN must be below the staff's line
        /// count, so a negative stringN passes that check. The undo operations are saved even when
        /// no edit was made.
        /// </summary>
        public void addDeleteNote(int noteToAdd, bool playNote, int stringN, int fret, bool moveToNextNote)
        {
            CursorPosition cursorPosition = getCursorPosition(changeCurPosYSaved);
            clef staffClef = getCurrentClef(cursorPosition);
            bool TAB = staffClef.sign == clefsign.TAB;
            if (!TAB || (stringN >= 0 && fret >= 0))
            {
                scorepartwisePartMeasure measureSelected = scoreViewer.getScore().part[cursorPosition.IndexTrack].measure[cursorPosition.IndexMeasure];
                if (stringN < scoreViewer.getScore().part[cursorPosition.IndexTrack].StaffLinesCount[cursorPosition.Staff - 1])
                {
                    // The move-to-next-note flag is set before the edit so that the viewer can use
                    // it when the cursor is updated after the insert.
                    scoreViewer.setMoveToNextNote(moveToNextNote);
                    editorInsertDeleteNote(TAB, noteToAdd, measureSelected, cursorPosition, 0, true, dataWriter.createTechnical(stringN, fret), true);

                    updateGraphicData();

                    if (playNote)
                    {
                        // Asks the viewer to play the inserted note straight away.
                        scoreViewer.setPlayScoreInstant(true);
                    }
                }
            }
            saveUndoRedoOperations();
        }

        /// <summary>
        /// Moves the cursor to the next non-chord normal note in the same voice and staff. The
        /// search starts from the item at the first voice position's start index and continues
        /// through later measures. If that item is not a note or no later match exists, the cursor
        /// is not moved or is placed back on the starting note.
        /// </summary>
        public void nextNote()
        {
            cursorPositionStart = getCursorPosition();

            if (cursorPositionStart != null)
            {
                scorepartwisePart part = scoreViewer.getScore().part[cursorPositionStart.IndexTrack];
                List<scorepartwisePartMeasure> measures = new List<scorepartwisePartMeasure>(part.measure);
                scorepartwisePartMeasure measure = measures[cursorPositionStart.IndexMeasure];
                if (cursorPositionStart.VoicePositions.Count > 0)
                {
                    // Only the first voice position is used as the starting point of the search.
                    Object objAux = measure.Items[cursorPositionStart.VoicePositions[0].StartIndexNote];
                    if (objAux.GetType() == typeof(note))
                    {
                        note noteSelected = (note)objAux;
                        for (int i = cursorPositionStart.IndexMeasure; i < measures.Count; i++)
                        {
                            scorepartwisePartMeasure measure2 = measures[i];
                            if (measure2.Items != null)
                            {
                                List<Object> measureItems = new List<Object>(measure2.Items);

                                int j0 = 0;
                                if (i == cursorPositionStart.IndexMeasure)
                                {
                                    j0 = measureItems.IndexOf(noteSelected) + 1;
                                }
                                bool nextNoteFound = false;
                                for (int j = j0; j < measureItems.Count; j++)
                                {
                                    Object item2 = measureItems[j];
                                    if (dataReader.isNormalNote(item2))
                                    {
                                        note note = (note)item2;
                                        if (!note.hasChord() && note.getVoice() == noteSelected.getVoice() && note.getStaffN() == noteSelected.getStaffN())
                                        {
                                            noteSelected = note;
                                            measure = measure2;
                                            nextNoteFound = true;
                                            break;
                                        }
                                    }
                                }
                                if (nextNoteFound)
                                {
                                    break;
                                }
                            }
                        }

                        // Uses the same staff-relative Y formula as the lyric navigation, with
                        // defaulty subtracted from the staff offset.
                        float noteX = measure.X + (float)noteSelected.defaultx;
                        float noteY = measure.Y + measure.Ystaffs[noteSelected.getStaffN() - 1] - (float)noteSelected.defaulty;
                        scoreViewer.setCursorPositionDown(noteX, noteY);
                    }
                }
            }
        }
        /// <summary>
        /// Inserts a tempo direction into the first part's measure at the same index, at the time
        /// offset of the cursor in the cursor's own part. The direction is inserted only when the
        /// cursor range of the first voice contains a note. The walk over part 0 finds the item
        /// where that offset is reached. When the offset falls inside a note, or beyond the end of
        /// the measure, the direction is wrapped in a backup and forward pair so that it sits at
        /// the exact offset.
        /// </summary>
        private void editorTempo(CursorPosition cursorPosition)
        {
            scorepartwisePartMeasure measure1 = scoreViewer.getScore().part[cursorPosition.IndexTrack].measure[cursorPosition.IndexMeasure];
            bool tempoOnNote = false;
            // EndIndexNote is exclusive.
            for (int i = cursorPosition.VoicePositions[0].StartIndexNote; i < cursorPosition.VoicePositions[0].EndIndexNote; i++)
            {
                Object item = measure1.Items[i];
                if (item.GetType() == typeof(note))
                {
                    tempoOnNote = true;
                }
            }

            if (tempoOnNote)
            {
                int dotTempo = 0;
                if (dotTempoSelected)
                {
                    dotTempo = 1;
                }
                scorepartwisePartMeasure measureCursor = scoreViewer.getScore().part[cursorPosition.IndexTrack].measure[cursorPosition.IndexMeasure];

                // The offset is measured in the cursor's part, while the insertion is made in part
                // 0 at the same measure index.
                decimal durationCursor = getDurationTempo(cursorPosition, measureCursor);

                scorepartwisePartMeasure measure11 = scoreViewer.getScore().part[0].measure[cursorPosition.IndexMeasure];
                List<Object> measureItemsTemp1 = new List<Object>(measure11.Items);

                direction tempoDirection = dataWriter.createTempo(wordsTempo, tempoValue, getFigureTempo(), dotTempo);

                // durationAux1 is the running time position after each item. durationAux2 is the
                // position where the latest note began, or the position after a backup or forward.
                // A note's start is compared with the cursor so that the direction lands in front
                // of the note that starts there.
                decimal durationAux1 = 0;
                decimal durationAux2 = 0;
                int indexInsert = -1;
                bool backupNeeded = false;
                for (int i = 0; i < measureItemsTemp1.Count; i++)
                {
                    Object item = measureItemsTemp1[i];
                    if (item.GetType() == typeof(note) && dataReader.isNormalNote(item))
                    {
                        note note = (note)item;
                        if (note.getDuration().HasValue && !note.hasChord())
                        {
                            durationAux2 = durationAux1;
                            durationAux1 += note.getDuration().Value;
                        }
                    }
                    if (item.GetType() == typeof(backup))
                    {
                        backup backupItem = (backup)item;
                        durationAux1 -= backupItem.duration;
                        durationAux2 = durationAux1;
                    }
                    if (item.GetType() == typeof(forward))
                    {
                        forward forward = (forward)item;
                        durationAux1 += forward.duration;
                        durationAux2 = durationAux1;
                    }

                    // On an exact match at a note the search stops, and the direction goes before
                    // that note. A match at a backup or forward only records the index and the
                    // loop goes on, so a later match replaces it.
                    if (durationAux2 == durationCursor)
                    {
                        indexInsert = i;
                        if (item.GetType() == typeof(note))
                        {
                            break;
                        }
                    }
                    else if (durationAux2 > durationCursor)
                    {
                        // The cursor lies inside the time span before this item. For example, with
                        // three notes of duration 4 and a cursor offset of 6, the third note
                        // starts at 8 > 6. A backup of 2, the tempo direction and a forward of 2
                        // are then inserted before it, so the direction sits at 6 and the position
                        // returns to 8.
                        backupNeeded = true;
                        indexInsert = i;
                        break;
                    }
                }

                if (indexInsert >= 0)
                {
                    if (backupNeeded)
                    {
                        decimal backupDuration = durationAux2 - durationCursor;
                        backup b2 = new backup();
                        b2.duration = backupDuration;
                        measureItemsTemp1.Insert(indexInsert, b2);
                        indexInsert++;

                        measureItemsTemp1.Insert(indexInsert, tempoDirection);
                        indexInsert++;

                        forward f3 = new forward();
                        f3.duration = backupDuration;
                        measureItemsTemp1.Insert(indexInsert, f3);

                        // Clearing tempoDirection marks it as placed, so the end-of-measure branch
                        // below is skipped.
                        tempoDirection = null;
                    }
                    else
                    {
                        measureItemsTemp1.Insert(indexInsert, tempoDirection);
                        tempoDirection = null;
                    }
                }
                // No insertion point was found in the loop, so the direction is appended, using
                // the position after the last item. For example, if the items end at 8 and the
                // cursor is at 10, a forward of 2, the direction and a backup of 2 are added.
                if (tempoDirection != null)
                {
                    if (durationAux1 == durationCursor)
                    {
                        measureItemsTemp1.Insert(measureItemsTemp1.Count, tempoDirection);
                    }
                    else if (durationAux1 > durationCursor)
                    {
                        // The items end past the cursor, so the backup rewinds to the cursor
                        // offset and the forward restores the end position.
                        decimal backupDuration = durationAux1 - durationCursor;
                        backup b2 = new backup();
                        b2.duration = backupDuration;
                        measureItemsTemp1.Insert(measureItemsTemp1.Count, b2);
                        measureItemsTemp1.Insert(measureItemsTemp1.Count, tempoDirection);
                        forward f2 = new forward();
                        f2.duration = backupDuration;
                        measureItemsTemp1.Insert(measureItemsTemp1.Count, f2);
                    }
                    else if (durationAux1 < durationCursor)
                    {
                        decimal forwardDuration = durationCursor - durationAux1;
                        forward f2 = new forward();
                        f2.duration = forwardDuration;
                        measureItemsTemp1.Insert(measureItemsTemp1.Count, f2);
                        measureItemsTemp1.Insert(measureItemsTemp1.Count, tempoDirection);
                        backup b2 = new backup();
                        b2.duration = forwardDuration;
                        measureItemsTemp1.Insert(measureItemsTemp1.Count, b2);
                    }
                }

                // The whole item array of part 0's measure is replaced in one Edit, so the insert
                // is recorded in the undo cache.
                measure11.Edit("Items", measureItemsTemp1.ToArray(), undoRedoActionsCache);
            }
        }

        /// <summary>
        /// Returns the time offset of the cursor inside measureStart. It adds the durations of
        /// non-chord normal notes and forwards and subtracts backups, for the items before the
        /// first voice position's start index. Without voice positions the offset is 0.
        /// </summary>
        private decimal getDurationTempo(CursorPosition cursorPosition, scorepartwisePartMeasure measureStart)
        {
            decimal durationCursor = 0M;
            if (cursorPosition.VoicePositions.Count > 0)
            {
                for (int i = 0; i < cursorPosition.VoicePositions[0].StartIndexNote; i++)
                {
                    Object itemAux = measureStart.Items[i];
                    if (itemAux.GetType() == typeof(note))
                    {
                        note note = (note)itemAux;
                        if (dataReader.isNormalNote(note))
                        {
                            if (note.getDuration().HasValue && !note.hasChord())
                            {
                                durationCursor += note.getDuration().Value;
                            }
                        }
                    }
                    if (itemAux.GetType() == typeof(backup))
                    {
                        backup backup = (backup)itemAux;
                        durationCursor -= backup.duration;
                    }
                    if (itemAux.GetType() == typeof(forward))
                    {
                        forward forward = (forward)itemAux;
                        durationCursor += forward.duration;
                    }
                }
            }
            return durationCursor;
        }

        /// <summary>
        /// Deletes the tempo marks whose metronome lies under the saved click point, in every part,
        /// across the measures of the system line that holds the cursor. The line's limits come
        /// from the NewLine flags of part 0. A direction is removed from a measure only when
        /// deleteTempoFromObj reports that nothing else is left in it.
        /// </summary>
        private void editorDeleteTempo(CursorPosition cursorPosition)
        {
            scorepartwisePart part1 = scoreViewer.getScore().part[0];
            int measureStart = cursorPosition.IndexMeasure;
            // Walks back to the nearest measure marked NewLine, counting the cursor's own measure.
            // If none is found, the range starts at the cursor's measure.
            for (int i = measureStart; i >= 0; i--)
            {
                scorepartwisePartMeasure mm = part1.measure[i];
                if (mm.NewLine)
                {
                    measureStart = i;
                    break;
                }
            }
            // measureEnd is exclusive. It grows until the next measure that starts a new line, or
            // until the end of the part.
            int measureEnd = cursorPosition.IndexMeasure + 1;
            for (int i = measureEnd; i < part1.measure.Length; i++)
            {
                scorepartwisePartMeasure mm = part1.measure[i];
                if (mm.NewLine)
                {
                    break;
                }
                else
                {
                    measureEnd = i + 1;
                }
            }
            for (int p = 0; p < scoreViewer.getScore().part.Length; p++)
            {
                for (int m = measureStart; m < measureEnd; m++)
                {
                    scorepartwisePartMeasure measure1 = scoreViewer.getScore().part[p].measure[m];
                    if (measure1.Items != null)
                    {
                        List<Object> measureItemsTemp1 = new List<Object>(measure1.Items);
                        bool tempoDeleted = false;
                        for (int i = 0; i < measureItemsTemp1.Count; i++)
                        {
                            Object item = measureItemsTemp1[i];
                            if (item.GetType() == typeof(direction) && isTempoObject(item))
                            {
                                direction direction1 = (direction)item;
                                metronome metro = dataReader.getMetronome(direction1);

                                // Hit box: from the metronome's X up to 70 units to its right, and
                                // from 20 units above its Y up to its Y. The Y is measure.Y minus
                                // defaulty, because default-y grows upward.
                                if (metro != null && changeCurPosXSaved >= measure1.X + (float)metro.defaultx.Value && changeCurPosXSaved < measure1.X + (float)metro.defaultx.Value + 70)
                                {
                                    if (changeCurPosYSaved >= measure1.Y - (float)metro.defaulty.Value - 20 && changeCurPosYSaved < measure1.Y - (float)metro.defaulty.Value)
                                    {
                                        bool removeObj = deleteTempoFromObj(item);
                                        if (removeObj)
                                        {
                                            tempoDeleted = true;
                                            measureItemsTemp1.Remove(item);
                                            // The index is stepped back after the removal so that
                                            // the item that moved into this slot is not skipped.
                                            i--;
                                        }
                                    }
                                }
                            }
                        }
                        if (tempoDeleted)
                        {
                            measure1.Edit("Items", measureItemsTemp1.ToArray(), undoRedoActionsCache);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A sound item, or a direction carrying a sound, counts as a tempo object.
        /// </summary>
        private bool isTempoObject(Object item)
        {
            if (item.GetType() == typeof(sound))
            {
                return true;
            }

            if (item.GetType() == typeof(direction))
            {
                direction d = (direction)item;
                if (d.sound != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Strips the tempo from a direction by clearing its sound and removing every metronome
        /// from its direction types. Direction types left with no items are dropped. Returns true
        /// when the direction has no direction type left, or when item is a bare sound, meaning the
        /// caller should remove the item itself. A direction that keeps other direction types stays
        /// in place without its sound.
        /// </summary>
        private bool deleteTempoFromObj(Object item)
        {
            if (item.GetType() == typeof(sound))
            {
                return true;
            }

            if (item.GetType() == typeof(direction))
            {
                direction d = (direction)item;
                if (d.sound != null)
                {
                    // The sound is cleared through Edit, so undo records this change.
                    d.Edit("sound", null, undoRedoActionsCache);

                    if (d.directiontype != null)
                    {
                        bool directionTypeRemoved = false;
                        List<directiontype> directionTypes = new List<directiontype>(d.directiontype);
                        for (int i = 0; i < directionTypes.Count; i++)
                        {
                            directiontype dt = directionTypes[i];
                            if (dt.Items != null)
                            {
                                bool deleteDirType = false;
                                List<Object> dtItems = new List<Object>(dt.Items);
                                for (int j = 0; j < dtItems.Count; j++)
                                {
                                    Object dtItem = dtItems[j];
                                    if (dtItem.GetType() == typeof(metronome))
                                    {
                                        deleteDirType = true;
                                        dtItems.RemoveAt(j);
                                        j--;
                                    }
                                }

                                // An emptied item list is stored as null rather than an empty
                                // array, so the null check below drops that direction type.
                                Object dtItemsA = dtItems.ToArray();
                                if (dtItems.Count == 0)
                                {
                                    dtItemsA = null;
                                }
                                if (deleteDirType)
                                {
                                    dt.Edit("Items", dtItemsA, undoRedoActionsCache);
                                }
                            }
                            // This also drops direction types whose Items were already null.
                            if (dt.Items == null)
                            {
                                directionTypeRemoved = true;
                                directionTypes.RemoveAt(i);
                                i--;
                            }
                        }

                        Object directionTypesA = directionTypes.ToArray();
                        if (directionTypes.Count == 0)
                        {
                            directionTypesA = null;
                        }
                        if (directionTypeRemoved)
                        {
                            d.Edit("directiontype", directionTypesA, undoRedoActionsCache);
                        }
                    }
                    // Any direction types still present, such as non-metronome marks, keep the
                    // direction, and false is returned.
                    if (d.directiontype == null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private int getStringTechnical()
        {
            int stringN = -1;
            if (technicalPitch != null)
            {
                for (int i = 0; i < technicalPitch.Items.Length; i++)
                {
                    Object o = technicalPitch.Items[i];
                    if (o.GetType() == typeof(@string))
                    {
                        @string s = (@string)o;
                        if (s.Value != null)
                        {
                            // Int32.TryParse writes 0 to its out argument when parsing fails, so a
                            // non-numeric value yields 0, not -1.
                            Int32.TryParse(s.Value, out stringN);
                        }
                    }
                }
            }
            return stringN;
        }

        /// <summary>
        /// Removes the grace notes at height defaulty whose horizontal span holds the saved click
        /// X. The span runs from the note's X to its X plus one quarter-note width from the
        /// graphics calculator. The measure items are written back once, and only if something was
        /// removed.
        /// </summary>
        private void deleteGraceNotes(CursorPosition cursorPosition, scorepartwisePartMeasure curMeasure, decimal defaulty)
        {
            bool isRemoved = false;
            List<Object> measureItemsTemp1 = new List<Object>(curMeasure.Items);
            for (int i = 0; i < cursorPosition.VoicePositions.Count; i++)
            {
                for (int j = 0; j < measureItemsTemp1.Count; j++)
                {
                    Object objAux = measureItemsTemp1[j];
                    if (objAux.GetType() == typeof(note))
                    {
                        note note = (note)objAux;
                        if (note.isGraceNote())
                        {
                            float notePos = curMeasure.X + (float)note.defaultx;
                            // defaulty is compared exactly, so only grace notes at the clicked
                            // height are removed.
                            if (note.defaulty == defaulty && changeCurPosXSaved >= notePos && changeCurPosXSaved <= notePos + scoreViewer.getGraphicsCalculator().getNEGRA_WIDTH())
                            {
                                isRemoved = true;
                                measureItemsTemp1.RemoveAt(j);
                                j--;
                            }
                        }
                    }
                }
            }

            if (isRemoved)
            {
                curMeasure.Edit("Items", measureItemsTemp1.ToArray(), undoRedoActionsCache);
            }
        }

        /// <summary>
        /// Removes every barline, and every direction whose sound carries coda, to-coda, segno, dal
        /// segno or da capo, from the measure at indexCurMeasure in every part.
        /// </summary>
        private void deleteRepeatSymbols()
        {
            for (int i = 0; i < scoreViewer.getScore().part.Length; i++)
            {
                scorepartwisePartMeasure measure = scoreViewer.getScore().part[i].measure[indexCurMeasure];
                List<Object> measureItemsTemp = new List<Object>(measure.Items);

                bool isRemoved = false;
                for (int j = 0; j < measureItemsTemp.Count; j++)
                {
                    if (measureItemsTemp[j].GetType() == typeof(barline))
                    {
                        isRemoved = true;
                        measureItemsTemp.RemoveAt(j);
                        j--;
                    }
                    else if (measureItemsTemp[j].GetType() == typeof(direction))
                    {
                        direction d = (direction)measureItemsTemp[j];
                        if (d.sound != null)
                        {
                            if (d.sound.coda != null || d.sound.tocoda != null || d.sound.segno != null || d.sound.dalsegno != null || d.sound.dacapoSpecified)
                            {
                                isRemoved = true;
                                // Remove(d) takes out the item at index j, so stepping j back
                                // keeps the next item from being skipped.
                                measureItemsTemp.Remove(d);
                                j--;
                            }
                        }
                    }
                }

                if (isRemoved)
                {
                    measure.Edit("Items", measureItemsTemp.ToArray(), undoRedoActionsCache);
                }
            }
        }

        /// <summary>
        /// Finds the note that closes a tie with deletedNote and removes its stop tie through
        /// dataWriter. Returns what removeNoteTie returns, or false when no such note is found.
        /// </summary>
        private bool removeTieStop(CursorPosition cursorPosition, note deletedNote)
        {
            bool tieRemoved = false;
            note tieToRemove = getNoteStopTie(cursorPosition.IndexTrack, cursorPosition.IndexMeasure, deletedNote);
            if (tieToRemove != null)
            {
                tieRemoved = dataWriter.removeNoteTie(tieToRemove, startstopcontinue.stop, undoRedoActionsCache);
            }
            return tieRemoved;
        }

        /// <summary>
        /// Searches forward from the item after deletedNote, through the rest of the part, for the
        /// first note that can be tied to it and holds a stop tie. The measure index of that note
        /// is stored in indexMeasureNoteTieStop.
        /// </summary>
        private note getNoteStopTie(int IndexTrack, int IndexMeasure, note deletedNote)
        {
            scorepartwisePart part = scoreViewer.getScore().part[IndexTrack];
            for (int i = IndexMeasure; i < part.measure.Length; i++)
            {
                scorepartwisePartMeasure measure = part.measure[i];
                List<Object> measureItems = new List<Object>(measure.Items);
                int k = 0;
                if (i == IndexMeasure)
                {
                    // If deletedNote is not in this measure, IndexOf gives -1, so the scan starts
                    // at index 0.
                    k = measureItems.IndexOf(deletedNote) + 1;
                }
                for (int j = k; j < measureItems.Count; j++)
                {
                    Object item = measureItems[j];
                    if (item.GetType() == typeof(note))
                    {
                        note note = (note)item;
                        if (dataReader.canNotesBeTied(note, deletedNote) && dataReader.containsTie(note, startstopcontinue.stop))
                        {
                            indexMeasureNoteTieStop = i;
                            return note;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Counterpart of removeTieStop: finds the earlier note whose start tie points at
        /// deletedNote and removes that start tie.
        /// </summary>
        private bool removeTieStart(CursorPosition cursorPosition, note deletedNote)
        {
            bool tieRemoved = false;
            note tieToRemove = getNoteStartTie(cursorPosition.IndexTrack, cursorPosition.IndexMeasure, deletedNote);
            if (tieToRemove != null)
            {
                tieRemoved = dataWriter.removeNoteTie(tieToRemove, startstopcontinue.start, undoRedoActionsCache);
            }
            return tieRemoved;
        }

        /// <summary>
        /// Searches backwards from the item before deletedNote, through earlier measures, for the
        /// first note that can be tied to it and holds a start tie. The measure index of that note
        /// is stored in indexMeasureNoteTieStart.
        /// </summary>
        private note getNoteStartTie(int IndexTrack, int IndexMeasure, note deletedNote)
        {
            scorepartwisePart part = scoreViewer.getScore().part[IndexTrack];
            for (int i = IndexMeasure; i >= 0; i--)
            {
                scorepartwisePartMeasure measure = part.measure[i];
                List<Object> measureItems = new List<Object>(measure.Items);
                int k = measureItems.Count - 1;
                if (i == IndexMeasure)
                {
                    // If deletedNote is not in this measure, k becomes -2 and the scan moves on to
                    // the previous measure.
                    k = measureItems.IndexOf(deletedNote) - 1;
                }
                for (int j = k; j >= 0; j--)
                {
                    Object item = measureItems[j];
                    if (item.GetType() == typeof(note))
                    {
                        note note = (note)item;
                        if (dataReader.canNotesBeTied(note, deletedNote) && dataReader.containsTie(note, startstopcontinue.start))
                        {
                            indexMeasureNoteTieStart = i;
                            return note;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Maps the selected voice to a voice number across staves, with four voices per staff. For
        /// example, staff 2 and voice 3 give (2-1)*4+3 = 7. If voiceSelected is below 1, voice 1 is
        /// used.
        /// </summary>
        private int getVoiceStaff(CursorPosition cursorPosition)
        {
            int voice = 1;
            if (voiceSelected >= 1)
            {
                voice = ((cursorPosition.Staff - 1) * 4) + voiceSelected;
            }
            return voice;
        }

        /// <summary>
        /// Returns the key in force at the cursor by scanning attributes from the first measure up
        /// to the cursor's measure in the cursor's part. The last key whose number matches the
        /// cursor's staff wins. If none matches, the last key seen of any number is used. If the
        /// part has no key up to there, null is returned.
        /// </summary>
        public key getKeySignature(CursorPosition cursorPosition)
        {
            key key = null;
            key keyFist = null;
            scorepartwisePartMeasure[] measures = scoreViewer.getScore().part[cursorPosition.IndexTrack].measure;
            for (int i = 0; i <= cursorPosition.IndexMeasure; i++)
            {
                scorepartwisePartMeasure measure = measures[i];
                if (measure.Items != null)
                {
                    foreach (Object item in measure.Items)
                    {
                        if (item.GetType() == typeof(attributes))
                        {
                            attributes attr = (attributes)item;
                            if (attr.key != null)
                            {
                                foreach (key k in attr.key)
                                {
                                    keyFist = k;
                                    if (cursorPosition.Staff == k.getNumberInt())
                                    {
                                        key = k;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (key == null)
            {
                key = keyFist;
            }
            return key;
        }

        /// <summary>
        /// Returns the accidental the key signature gives to pitch.step: +1 for a sharp key that
        /// alters that step, -1 for a flat key that alters it, and 0 otherwise or when key is null.
        /// </summary>
        private int getAccidental(key key, pitch pitch)
        {
            if (key == null)
            {
                return 0;
            }
            int[] sharps = Constants.KEY_SIGNATURE_SHARPS;
            int from = 0;
            // For flat keys the index range is negative, so Math.Abs(j) below walks the sharps
            // table from its last entry backwards. With a table of length n and fifths -2, j runs
            // over -(n-1) and -(n-2), which reads the last two entries.
            if (key.getFifthsInt() < 0)
            {
                from = -sharps.Length + 1;
            }
            int to = from + Math.Abs(key.getFifthsInt());
            int accidental = 0;
            for (int j = from; j < to; j++)
            {
                if (MusicXMLConstants.musicXMLPitches[sharps[Math.Abs(j)]].Equals(pitch.step))
                {
                    accidental = Math.Sign(key.getFifthsInt());
                }
            }
            return accidental;
        }

        /// <summary>
        /// Sets the alter of the first non-rest note whose defaulty equals yEditor, within each
        /// voice position's item range. The stored alter is accidentalSelected minus 3, so 3 gives
        /// 0, 4 gives +1 and 1 gives -2. A negative accidentalSelected leaves the measure
        /// unchanged.
        /// </summary>
        private void editorAlterNote(scorepartwisePartMeasure measureSelected, CursorPosition cursorPosition, int yEditor)
        {
            if (accidentalSelected >= 0)
            {
                List<Object> measureItemsTemp = new List<Object>(measureSelected.Items);
                for (int i = 0; i < cursorPosition.VoicePositions.Count; i++)
                {
                    for (int j = cursorPosition.VoicePositions[i].StartIndexNote; j < cursorPosition.VoicePositions[i].EndIndexNote; j++)
                    {
                        Object objAux = measureItemsTemp[j];
                        if (objAux.GetType() == typeof(note))
                        {
                            note noteAux = (note)objAux;
                            // defaulty is cast to int before the comparison, so fractional
                            // positions are truncated.
                            if ((int)noteAux.defaulty == yEditor)
                            {
                                note noteTemp = (note)measureItemsTemp[j];
                                if (!noteTemp.isRest())
                                {
                                    // The pitch is edited in place; the measure's item array
                                    // itself is not rewritten.
                                    noteTemp.getPitch().Edit("alter", (decimal)(accidentalSelected - 3), undoRedoActionsCache);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets or clears the key signature at the start of the cursor's measure in every part. For
        /// each part it removes keys that do not match the chosen one from attributes at time
        /// offset 0, and drops attributes left empty. Unless a matching key is already present, it
        /// then writes one key per staff. That key is transposed back by the part's chromatic
        /// transposition, if the part has one. keySelected 15 only clears keys.
        /// </summary>
        private void editorKey(CursorPosition cursorPosition)
        {
            for (int i = 0; i < scoreViewer.getScore().part.Length; i++)
            {
                scorepartwisePartMeasure measure1 = scoreViewer.getScore().part[i].measure[cursorPosition.IndexMeasure];

                attributes firstAttribute = null;
                List<Object> measureItemsTemp1 = new List<Object>(measure1.Items);
                decimal durationCursorTemp;
                durationCursorTemp = 0;

                bool attributesRemoved = false;
                bool keyAdded = false;

                // Maps keySelected to a fifths count. 0-6 give 1-7 sharps, 7 gives -7, 13 gives -1
                // and 14 gives 0, because for values above 7 the result is fifthsV - 15.
                int fifthsV = keySelected + 1;
                if (fifthsV > 7)
                {
                    fifthsV = -(7 - (fifthsV - 8));
                }

                for (int j = 0; j < measureItemsTemp1.Count; j++)
                {
                    Object item = measureItemsTemp1[j];
                    if (item.GetType() == typeof(note))
                    {
                        note noteAux = (note)item;
                        if (!noteAux.isGraceNote() && !noteAux.hasChord())
                        {
                            if (noteAux.getDuration().HasValue)
                            {
                                durationCursorTemp += noteAux.getDuration().Value;
                            }
                        }
                    }
                    else if (item.GetType() == typeof(backup))
                    {
                        backup backupAux = (backup)item;
                        durationCursorTemp -= backupAux.duration;
                    }
                    else if (item.GetType() == typeof(forward))
                    {
                        forward forwardAux = (forward)item;
                        durationCursorTemp += forwardAux.duration;
                    }
                    else if (item.GetType() == typeof(attributes) && durationCursorTemp == 0)
                    {
                        // Only attributes before any time has passed in the measure are treated as
                        // the measure's opening attributes.
                        attributes attributesTemp = (attributes)item;

                        if (attributesTemp.key != null)
                        {
                            foreach (key k in attributesTemp.key)
                            {
                                if (k.getFifthsInt() == fifthsV)
                                {
                                    keyAdded = true;
                                }
                            }

                            // The old keys are cleared when removing the key, or when none of them
                            // matches the chosen fifths; a matching key is left as it is.
                            if (keySelected == 15 || (!keyAdded && keySelected >= 0))
                            {
                                attributesTemp.Edit("key", null, undoRedoActionsCache);
                            }
                        }
                        // Attributes that became empty are taken out of the measure. The first
                        // attributes that remain become the place for the new key.
                        if (dataReader.isEmptyAttributes(attributesTemp))
                        {
                            attributesRemoved = true;
                            measureItemsTemp1.RemoveAt(j);
                            j--;
                        }
                        else if (firstAttribute == null)
                        {
                            firstAttribute = attributesTemp;
                        }
                    }
                }

                // With no matching key present and a key chosen in the range 0-14, the new key is
                // added.
                if (keySelected >= 0 && keySelected < 15 && !keyAdded)
                {
                    if (firstAttribute == null)
                    {
                        firstAttribute = new attributes();
                        // A new attributes object goes in front of every item. The flag that
                        // forces the item array to be written back is reused for this insert.
                        measureItemsTemp1.Insert(0, firstAttribute);
                        attributesRemoved = true;
                    }
                    key keyTemp = dataWriter.createKey(fifthsV, "major");

                    transpose transpose = dataReader.getTranspose(scoreViewer.getScore().part[i]);
                    if (transpose != null)
                    {
                        // The key is transposed by minus the chromatic value, so the written key
                        // matches the chosen sounding key for a transposing part.
                        keyTemp = dataWriter.getTransposedKey(keyTemp, -(int)transpose.chromatic);
                    }

                    List<key> nKeysList = new List<key>();

                    // One clone per staff, numbered from "1", so that each staff of the part gets
                    // its own key element.
                    for (int j = 0; j < measure1.Ystaffs.Count; j++)
                    {
                        key k = (key)keyTemp.Clone();
                        k.number = (j + 1).ToString();
                        nKeysList.Add(k);
                    }
                    firstAttribute.Edit("key", nKeysList.ToArray(), undoRedoActionsCache);
                }

                // The item array is written back only when attributes were removed or inserted;
                // key changes inside existing attributes were already recorded by their own Edit
                // calls.
                if (attributesRemoved)
                {
                    measure1.Edit("Items", measureItemsTemp1.ToArray(), undoRedoActionsCache);
                }
            }
        }
    }
}
