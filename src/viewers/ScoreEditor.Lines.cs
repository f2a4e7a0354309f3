/*
 * Adds and removes notations that span a stretch of a MusicXML score (ties, wedges, octave shifts,
 * endings, slurs, pedal marks, tuplets), with the kind picked by notationSelected. editorLines is
 * the adding path. It builds start and stop items between two cursor positions and takes a free
 * number from getCrescendoNumber, getOctaveShiftNumber or getSlurNumber. It refuses overlapping
 * endings through existEndingInBoundaries. editorDeleteLines is the removing path: it widens the
 * cursor's voice range and hands each item to a per-kind remover, of which removeWedgeItem
 * hit-tests drawn wedge geometry. The number helpers read the cursorPositionUp and
 * cursorPositionDown fields rather than arguments, and every change passes undoRedoActionsCache.
 */
using WelteRix.musicxml;
using System;
using System.Collections.Generic;
using WelteRix.musicxmlUtilities;
using WelteRix.utilities;

namespace WelteRix.viewers
{
    public partial class ScoreEditor
    {
        /// <summary>
        /// Inserts the notation chosen by notationSelected between cursorPositionDown (start side)
        /// and cursorPositionUp (stop side). The values are 0 tie, 1 crescendo, 2 diminuendo, 3 to
        /// 6 octave shifts, 7 to 9 endings 1 to 3, 10 slur, 11 pedal and 12 tuplet; any other value
        /// changes nothing. Only the tie branch uses yEditor. Wedges, octave shifts and pedals are
        /// collected into editItemDown and editItemUp and inserted at the end. Ties, endings, slurs
        /// and tuplets edit the score directly inside their branches.
        /// </summary>
        private void editorLines(CursorPosition cursorPositionDown, CursorPosition cursorPositionUp, int yEditor)
        {
            // Both ends must lie on the same staff of the same part; otherwise the call does
            // nothing, so spans across staves or parts are not created here.
            if (cursorPositionUp.Staff == cursorPositionDown.Staff && cursorPositionUp.IndexTrack == cursorPositionDown.IndexTrack)
            {
                // Requires the up position to be at or after the down position: either a later
                // measure, or the same measure with a start note index at least as large. A
                // reversed drag is ignored rather than swapped. Example: down in measure 3 at
                // index 5 and up in measure 3 at index 2 fail both tests, so nothing is added.
                if (cursorPositionUp.IndexMeasure > cursorPositionDown.IndexMeasure
                    || (cursorPositionUp.IndexMeasure == cursorPositionDown.IndexMeasure
                        && cursorPositionUp.VoicePositions[getVoiceIndex(cursorPositionUp)].StartIndexNote
                                >= cursorPositionDown.VoicePositions[getVoiceIndex(cursorPositionDown)].StartIndexNote)
                    )
                {
                    // Both measures come from the same part, since the check above forced equal
                    // IndexTrack; the ending branch later replaces them with part 0 measures.
                    scorepartwisePartMeasure fromMeasure = scoreViewer.getScore().part[cursorPositionDown.IndexTrack].measure[cursorPositionDown.IndexMeasure];
                    scorepartwisePartMeasure toMeasure = scoreViewer.getScore().part[cursorPositionUp.IndexTrack].measure[cursorPositionUp.IndexMeasure];

                    // A copy of the start measure's items, read only by the tie branch to look for
                    // the note under yEditor.
                    List<Object> measureItemsDown = new List<Object>(fromMeasure.Items);
                    Object editItemDown = null;
                    Object editItemUp = null;
                    // Tie: scans the down voice's range [StartIndexNote, EndIndexNote) for the
                    // first note whose defaulty, truncated to int, equals yEditor. The loop stops
                    // at the first matching note whether or not the tie could be made.
                    if (this.notationSelected == 0)
                    {
                        int voiceIndex = getVoiceIndex(cursorPositionDown);
                        // Guards the VoicePositions lookup; if getVoiceIndex gives an index past
                        // the list, no tie is attempted.
                        if (voiceIndex < cursorPositionDown.VoicePositions.Count)
                        {
                            for (int i = cursorPositionDown.VoicePositions[voiceIndex].StartIndexNote; i < cursorPositionDown.VoicePositions[voiceIndex].EndIndexNote; i++)
                            {
                                Object measureItemDown = measureItemsDown[i];
                                if (measureItemDown.GetType() == typeof(note))
                                {
                                    note n = (note)measureItemDown;
                                    // The cast truncates toward zero: defaulty -25.7 becomes -25,
                                    // so it matches yEditor -25 but not -26.
                                    if ((int)n.defaulty == yEditor)
                                    {
                                        // The stop side is attached to a note at the up cursor
                                        // first; a false result leaves the loop without touching
                                        // this note.
                                        bool success = addTieStop(cursorPositionUp, n);
                                        if (!success)
                                        {
                                            break;
                                        }
                                        // The start tie goes on this note only after addTieStop
                                        // has succeeded, so a failed stop does not leave a lone
                                        // start behind.
                                        dataWriter.AddNoteTie(n, startstopcontinue.start, undoRedoActionsCache);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // A crescendo or diminuendo shares one wedge number between its start item and
                    // its stop item. In this branch and in the octave and pedal branches,
                    // placement comes from the up cursor and staff from the down cursor.
                    if (this.notationSelected == 1)
                    {
                        // getCrescendoNumber returns one more than the highest wedge number that
                        // is open across the up cursor or used in the selected measures; with no
                        // wedges nearby it returns 1.
                        int numCrescendo = getCrescendoNumber();
                        editItemDown = dataWriter.createWedgeCrescendo(numCrescendo, cursorPositionUp.Placement, cursorPositionDown.Staff);
                        editItemUp = dataWriter.createWedgeStop(numCrescendo, cursorPositionUp.Placement, cursorPositionDown.Staff);
                    }
                    if (this.notationSelected == 2)
                    {
                        int numCrescendo = getCrescendoNumber();
                        editItemDown = dataWriter.createWedgeDiminuendo(numCrescendo, cursorPositionUp.Placement, cursorPositionDown.Staff);
                        editItemUp = dataWriter.createWedgeStop(numCrescendo, cursorPositionUp.Placement, cursorPositionDown.Staff);
                    }
                    // Octave shifts: 3 and 4 start with type down and sizes 8 and 15, while 5 and
                    // 6 start with type up and sizes 8 and 15. The end item carries the same
                    // number and size as its start.
                    if (this.notationSelected == 3)
                    {
                        int numOctaveShift = getOctaveShiftNumber();
                        editItemDown = dataWriter.createOctaveStart(numOctaveShift, 8, cursorPositionDown.Staff, updownstopcontinue.down, cursorPositionUp.Placement);
                        editItemUp = dataWriter.createOctaveEnd(numOctaveShift, 8, cursorPositionDown.Staff, cursorPositionUp.Placement);
                    }
                    if (this.notationSelected == 4)
                    {
                        int numOctaveShift = getOctaveShiftNumber();
                        editItemDown = dataWriter.createOctaveStart(numOctaveShift, 15, cursorPositionDown.Staff, updownstopcontinue.down, cursorPositionUp.Placement);
                        editItemUp = dataWriter.createOctaveEnd(numOctaveShift, 15, cursorPositionDown.Staff, cursorPositionUp.Placement);
                    }
                    if (this.notationSelected == 5)
                    {
                        int numOctaveShift = getOctaveShiftNumber();
                        editItemDown = dataWriter.createOctaveStart(numOctaveShift, 8, cursorPositionDown.Staff, updownstopcontinue.up, cursorPositionUp.Placement);
                        editItemUp = dataWriter.createOctaveEnd(numOctaveShift, 8, cursorPositionDown.Staff, cursorPositionUp.Placement);
                    }
                    if (this.notationSelected == 6)
                    {
                        int numOctaveShift = getOctaveShiftNumber();
                        editItemDown = dataWriter.createOctaveStart(numOctaveShift, 15, cursorPositionDown.Staff, updownstopcontinue.up, cursorPositionUp.Placement);
                        editItemUp = dataWriter.createOctaveEnd(numOctaveShift, 15, cursorPositionDown.Staff, cursorPositionUp.Placement);
                    }
                    // Endings are kept on part 0 whatever part the cursors are on, so both
                    // measures are re-read from part 0 at the same measure indexes. Values 7, 8
                    // and 9 give ending numbers 1, 2 and 3. Nothing is added when
                    // existEndingInBoundaries reports an ending that is open across the up cursor
                    // or lies in the selected measures.
                    if (this.notationSelected >= 7 && this.notationSelected <= 9)
                    {
                        fromMeasure = scoreViewer.getScore().part[0].measure[cursorPositionDown.IndexMeasure];
                        toMeasure = scoreViewer.getScore().part[0].measure[cursorPositionUp.IndexMeasure];
                        if (this.notationSelected == 7)
                        {
                            bool hasEndingInBoundaries = existEndingInBoundaries();
                            if (!hasEndingInBoundaries)
                            {
                                barline barlineItemStart = dataWriter.createEndingStart(1);
                                barline barlineItemStop = dataWriter.createEndingStop(1);
                                List<Object> measureItems = new List<Object>(fromMeasure.Items);
                                // The start barline goes first among the start measure's items.
                                measureItems.Insert(0, barlineItemStart);
                                fromMeasure.Edit("Items", measureItems.ToArray(), undoRedoActionsCache);

                                List<Object> measureItems2 = new List<Object>(toMeasure.Items);
                                // The stop barline goes ahead of the end measure's last item, at
                                // index Count - 1. With four items it lands at index 3 and the old
                                // last item moves to 4. The measure must hold at least one item,
                                // since an empty list would give index -1.
                                measureItems2.Insert(measureItems2.Count - 1, barlineItemStop);
                                toMeasure.Edit("Items", measureItems2.ToArray(), undoRedoActionsCache);
                            }
                        }
                        if (this.notationSelected == 8)
                        {
                            bool hasEndingInBoundaries = existEndingInBoundaries();
                            if (!hasEndingInBoundaries)
                            {
                                barline barlineItemStart = dataWriter.createEndingStart(2);
                                barline barlineItemStop = dataWriter.createEndingStop(2);
                                List<Object> measureItems = new List<Object>(fromMeasure.Items);
                                measureItems.Insert(0, barlineItemStart);
                                fromMeasure.Edit("Items", measureItems.ToArray(), undoRedoActionsCache);

                                List<Object> measureItems2 = new List<Object>(toMeasure.Items);
                                measureItems2.Insert(measureItems2.Count - 1, barlineItemStop);
                                toMeasure.Edit("Items", measureItems2.ToArray(), undoRedoActionsCache);
                            }
                        }
                        if (this.notationSelected == 9)
                        {
                            bool hasEndingInBoundaries = existEndingInBoundaries();
                            if (!hasEndingInBoundaries)
                            {
                                barline barlineItemStart = dataWriter.createEndingStart(3);
                                barline barlineItemStop = dataWriter.createEndingStop(3);
                                List<Object> measureItems = new List<Object>(fromMeasure.Items);
                                measureItems.Insert(0, barlineItemStart);
                                fromMeasure.Edit("Items", measureItems.ToArray(), undoRedoActionsCache);

                                List<Object> measureItems2 = new List<Object>(toMeasure.Items);
                                measureItems2.Insert(measureItems2.Count - 1, barlineItemStop);
                                toMeasure.Edit("Items", measureItems2.ToArray(), undoRedoActionsCache);
                            }
                        }
                    }
                    // Slur: the start notation is appended to the item at the down cursor's start
                    // index, and the stop notation to the item at the up cursor's start index.
                    // Both items are cast straight to note, so each must be a note.
                    if (this.notationSelected == 10)
                    {
                        // getSlurNumber skips numbers held by slurs that are open across the up
                        // cursor or that sit in the selected measures, so the new pair shares no
                        // number with them.
                        int numSlur = getSlurNumber();

                        notations measureItemSlurStart = dataWriter.createSlurStart(cursorPositionUp.Placement, numSlur);
                        notations measureItemSlurStop = dataWriter.createSlurStop(cursorPositionUp.Placement, numSlur);

                        // fromMeasure here is still the cursor part's measure, since only the
                        // ending branch swaps in part 0.
                        note noteStart = (note)fromMeasure.Items[cursorPositionDown.VoicePositions[getVoiceIndex(cursorPositionDown)].StartIndexNote];
                        List<notations> noteNotationsStart = new List<notations>();
                        // A note without notations starts from an empty list; otherwise the
                        // existing array is copied, so Edit receives the old notations followed by
                        // the new slur rather than the slur alone.
                        if (noteStart.notations != null)
                        {
                            noteNotationsStart = new List<notations>(noteStart.notations);
                        }
                        noteNotationsStart.Add(measureItemSlurStart);
                        noteStart.Edit("notations", noteNotationsStart.ToArray(), undoRedoActionsCache);

                        // The stop note is looked up at the up cursor's start index in toMeasure,
                        // which may be the same measure as the start when both cursors share one.
                        note noteStop = (note)toMeasure.Items[cursorPositionUp.VoicePositions[getVoiceIndex(cursorPositionUp)].StartIndexNote];
                        List<notations> noteNotationsStop = new List<notations>();
                        if (noteStop.notations != null)
                        {
                            noteNotationsStop = new List<notations>(noteStop.notations);
                        }
                        noteNotationsStop.Add(measureItemSlurStop);
                        noteStop.Edit("notations", noteNotationsStop.ToArray(), undoRedoActionsCache);
                    }
                    // Pedal start and stop are created without a number, unlike wedges and octave
                    // shifts.
                    if (this.notationSelected == 11)
                    {
                        editItemDown = dataWriter.createPedalStart(cursorPositionUp.Placement, cursorPositionDown.Staff);
                        editItemUp = dataWriter.createPedalStop(cursorPositionUp.Placement, cursorPositionDown.Staff);
                    }
                    // Tuplet: addTuplet receives only the down cursor, with the arguments 3 and 2,
                    // so the up cursor plays no part in it.
                    if (this.notationSelected == 12)
                    {
                        addTuplet(cursorPositionDown, 3, 2);
                    }

                    // For all four octave kinds transposeOctave runs with both cursors, after the
                    // items are built and before they are inserted below.
                    if (this.notationSelected >= 3 && this.notationSelected <= 6)
                    {
                        transposeOctave(cursorPositionDown, cursorPositionUp);
                    }
                    // The stop is inserted before the start. The up index is at or after the down
                    // index, so inserting at the later position first leaves the down index on the
                    // same item. Example: with both at index 4 of one measure, the stop goes to 4,
                    // then the start goes to 4 and pushes the stop to 5, so the start comes first.
                    if (editItemUp != null)
                    {
                        List<Object> measureItems = new List<Object>(toMeasure.Items);
                        // Placed at the up note's start index, so the item comes just before that
                        // note in the item order.
                        measureItems.Insert(cursorPositionUp.VoicePositions[getVoiceIndex(cursorPositionUp)].StartIndexNote, editItemUp);
                        toMeasure.Edit("Items", measureItems.ToArray(), undoRedoActionsCache);
                    }
                    if (editItemDown != null)
                    {
                        // Items are read again rather than reusing measureItemsDown, so an
                        // insertion just made into the same measure is kept.
                        List<Object> measureItemsDownTemp = new List<Object>(fromMeasure.Items);
                        measureItemsDownTemp.Insert(cursorPositionDown.VoicePositions[getVoiceIndex(cursorPositionDown)].StartIndexNote, editItemDown);
                        fromMeasure.Edit("Items", measureItemsDownTemp.ToArray(), undoRedoActionsCache);
                    }
                }
            }
        }

        /// <summary>
        /// Picks a wedge number for a new crescendo or diminuendo. A backward scan from the up
        /// cursor to measure 0 finds starts with no later stop, which are wedges still open at the
        /// cursor. A forward scan to the last measure finds stops with no earlier start, which are
        /// wedges opened before the cursor. These numbers count as taken, as do the numbers of all
        /// wedges the backward scan meets in measures from the down cursor's measure onward. Pairs
        /// match by number and staff. The result is the highest taken number plus 1.
        /// </summary>
        private int getCrescendoNumber()
        {
            // Stops met while walking backward, each waiting for the start that opens it; a start
            // that finds its stop here is closed before the cursor and does not count.
            List<wedge> existsNumbers = new List<wedge>();
            int maxNumber = 0;
            // Walks from the up cursor's measure down to measure 0. In the cursor's own measure it
            // begins at the up note's start index, and elsewhere at the last item.
            for (int i = cursorPositionUp.IndexMeasure; i >= 0; i--)
            {
                scorepartwisePartMeasure measure = scoreViewer.getScore().part[cursorPositionUp.IndexTrack].measure[i];
                int startIndexNote = measure.Items.Length - 1;
                if (i == cursorPositionUp.IndexMeasure)
                {
                    startIndexNote = cursorPositionUp.VoicePositions[getVoiceIndex(cursorPositionUp)].StartIndexNote;
                }
                if (measure.Items != null)
                {
                    for (int j = startIndexNote; j >= 0; j--)
                    {
                        Object measureItem = measure.Items[j];

                        if (measureItem.GetType() == typeof(direction))
                        {
                            direction directionItem = (direction)measureItem;
                            List<wedge> wedges = dataReader.getWedge(directionItem);
                            foreach (wedge w in wedges)
                            {
                                // Stamps each wedge with its direction's staff, so the pairing
                                // test below can compare staffs.
                                w.staff = (short)directionItem.getStaffN();
                                if (w.type == wedgetype.crescendo || w.type == wedgetype.diminuendo)
                                {
                                    int foundIndex = -1;
                                    // Removes the first waiting stop with the same number and
                                    // staff; foundIndex stays -1 only when no such stop is
                                    // waiting.
                                    for (int k = 0; k < existsNumbers.Count; k++)
                                    {
                                        wedge existsW = existsNumbers[k];
                                        if (existsW.getNumberInt() == w.getNumberInt() && existsW.staff == w.staff)
                                        {
                                            foundIndex = k;
                                            existsNumbers.RemoveAt(k);
                                            k--;
                                            break;
                                        }
                                    }
                                    // Example: a crescendo 2 whose stop 2 lies between it and the
                                    // cursor is paired, removed and ignored, while an unpaired
                                    // crescendo 2 raises maxNumber to 2.
                                    if (foundIndex == -1)
                                    {
                                        maxNumber = Math.Max(maxNumber, w.getNumberInt());
                                    }
                                }
                                else if (w.type == wedgetype.stop)
                                {
                                    existsNumbers.Add(w);
                                }
                                // Every wedge in a measure at or after the down cursor's measure
                                // counts, paired or not, so the new number also differs from
                                // wedges inside the selection. Example: with down in measure 4 and
                                // up in measure 6, a closed wedge 3 in measure 5 still makes
                                // maxNumber at least 3.
                                if (cursorPositionDown.IndexMeasure <= i)
                                {
                                    maxNumber = Math.Max(maxNumber, w.getNumberInt());
                                }
                            }
                        }
                    }
                }
            }
            // Starts met while walking forward, each waiting for its stop.
            List<wedge> missingNumbers = new List<wedge>();
            // Walks forward from the up cursor's start index to the end of the part; a stop whose
            // start is not waiting in the list was opened before the cursor.
            for (int i = cursorPositionUp.IndexMeasure; i < scoreViewer.getScore().part[cursorPositionUp.IndexTrack].measure.Length; i++)
            {
                scorepartwisePartMeasure measure = scoreViewer.getScore().part[cursorPositionUp.IndexTrack].measure[i];
                int startIndexNote = 0;
                if (i == cursorPositionUp.IndexMeasure)
                {
                    startIndexNote = cursorPositionUp.VoicePositions[getVoiceIndex(cursorPositionUp)].StartIndexNote;
                }

                if (measure.Items != null)
                {
                    for (int j = startIndexNote; j < measure.Items.Length; j++)
                    {
                        Object measureItem = measure.Items[j];
                        if (measureItem.GetType() == typeof(direction))
                        {
                            direction directionItem = (direction)measureItem;
                            List<wedge> wedges = dataReader.getWedge(directionItem);
                            foreach (wedge w in wedges)
                            {
                                w.staff = (short)directionItem.getStaffN();
                                if (w.type == wedgetype.stop)
                                {
                                    int foundIndex = -1;
                                    for (int k = 0; k < missingNumbers.Count; k++)
                                    {
                                        wedge existsW = missingNumbers[k];
                                        if (existsW.getNumberInt() == w.getNumberInt() && existsW.staff == w.staff)
                                        {
                                            foundIndex = k;
                                            missingNumbers.RemoveAt(k);
                                            k--;
                                            break;
                                        }
                                    }
                                    if (foundIndex == -1)
                                    {
                                        maxNumber = Math.Max(maxNumber, w.getNumberInt());
                                    }
                                }
                                else if (w.type == wedgetype.crescendo || w.type == wedgetype.diminuendo)
                                {
                                    missingNumbers.Add(w);
                                }
                            }
                        }
                    }
                }
            }
            // Example: crescendo 1 opens before the cursor and its stop 1 lies after it. The
            // backward scan sees start 1 unpaired and the forward scan sees stop 1 unpaired, so
            // maxNumber is 1 and 2 is returned.
            return maxNumber + 1;
        }

        /// <summary>
        /// Uses the same two-way scan as getCrescendoNumber on octave shifts read from directions:
        /// types up and down open a shift, type stop closes it, and pairs match on number and
        /// staff. It returns the highest number open across the up cursor or used from the down
        /// cursor's measure onward, plus 1, which is 1 when the part has no octave shifts.
        /// </summary>
        private int getOctaveShiftNumber()
        {
            List<octaveshift> existsNumbers = new List<octaveshift>();
            int maxNumber = 0;

            for (int i = cursorPositionUp.IndexMeasure; i >= 0; i--)
            {
                scorepartwisePartMeasure measure = scoreViewer.getScore().part[cursorPositionUp.IndexTrack].measure[i];
                int startIndexNote = measure.Items.Length - 1;
                if (i == cursorPositionUp.IndexMeasure)
                {
                    startIndexNote = cursorPositionUp.VoicePositions[getVoiceIndex(cursorPositionUp)].StartIndexNote;
                }
                if (measure.Items != null)
                {
                    for (int j = startIndexNote; j >= 0; j--)
                    {
                        Object measureItem = measure.Items[j];

                        if (measureItem.GetType() == typeof(direction))
                        {
                            direction directionItem = (direction)measureItem;
                            List<octaveshift> wedges = dataReader.getOctaveShift(directionItem);
                            foreach (octaveshift w in wedges)
                            {
                                // The direction's staff is written onto each shift so that shifts
                                // on different staves with equal numbers are kept apart.
                                w.staff = (short)directionItem.getStaffN();
                                if (w.type == updownstopcontinue.up || w.type == updownstopcontinue.down)
                                {
                                    int foundIndex = -1;
                                    for (int k = 0; k < existsNumbers.Count; k++)
                                    {
                                        octaveshift existsW = existsNumbers[k];
                                        if (existsW.getNumberInt() == w.getNumberInt() && existsW.staff == w.staff)
                                        {
                                            foundIndex = k;
                                            existsNumbers.RemoveAt(k);
                                            k--;
                                            break;
                                        }
                                    }
                                    if (foundIndex == -1)
                                    {
                                        maxNumber = Math.Max(maxNumber, w.getNumberInt());
                                    }
                                }
                                else if (w.type == updownstopcontinue.stop)
                                {
                                    existsNumbers.Add(w);
                                }
                                // As with wedges, every shift met in a measure from the down
                                // cursor's measure onward counts, paired or not.
                                if (cursorPositionDown.IndexMeasure <= i)
                                {
                                    maxNumber = Math.Max(maxNumber, w.getNumberInt());
                                }
                            }
                        }
                    }
                }
            }
            // Forward scan: a stop with no start seen since the cursor belongs to a shift opened
            // before the cursor, so its number is taken.
            List<octaveshift> missingNumbers = new List<octaveshift>();
            for (int i = cursorPositionUp.IndexMeasure; i < scoreViewer.getScore().part[cursorPositionUp.IndexTrack].measure.Length; i++)
            {
                scorepartwisePartMeasure measure = scoreViewer.getScore().part[cursorPositionUp.IndexTrack].measure[i];
                int startIndexNote = 0;
                if (i == cursorPositionUp.IndexMeasure)
                {
                    startIndexNote = cursorPositionUp.VoicePositions[getVoiceIndex(cursorPositionUp)].StartIndexNote;
                }

                if (measure.Items != null)
                {
                    for (int j = startIndexNote; j < measure.Items.Length; j++)
                    {
                        Object measureItem = measure.Items[j];
                        if (measureItem.GetType() == typeof(direction))
                        {
                            direction directionItem = (direction)measureItem;
                            List<octaveshift> wedges = dataReader.getOctaveShift(directionItem);
                            foreach (octaveshift w in wedges)
                            {
                                w.staff = (short)directionItem.getStaffN();
                                if (w.type == updownstopcontinue.stop)
                                {
                                    int foundIndex = -1;
                                    for (int k = 0; k < missingNumbers.Count; k++)
                                    {
                                        octaveshift existsW = missingNumbers[k];
                                        if (existsW.getNumberInt() == w.getNumberInt() && existsW.staff == w.staff)
                                        {
                                            foundIndex = k;
                                            missingNumbers.RemoveAt(k);
                                            k--;
                                            break;
                                        }
                                    }
                                    if (foundIndex == -1)
                                    {
                                        maxNumber = Math.Max(maxNumber, w.getNumberInt());
                                    }
                                }
                                else if (w.type == updownstopcontinue.up || w.type == updownstopcontinue.down)
                                {
                                    missingNumbers.Add(w);
                                }
                            }
                        }
                    }
                }
            }
            return maxNumber + 1;
        }

        /// <summary>
        /// Reports whether a new ending would clash with an existing one on part 0. It returns true
        /// in three cases. The first is an ending start or discontinue before the up cursor with no
        /// stop between it and the cursor. The second is any ending in a measure from the down
        /// cursor's measure up to the up cursor. The third is a stop after the cursor with no start
        /// between the cursor and it. Endings pair by number only, without a staff test; otherwise
        /// the result is false.
        /// </summary>
        private bool existEndingInBoundaries()
        {
            List<ending> existsNumbers = new List<ending>();
            for (int i = cursorPositionUp.IndexMeasure; i >= 0; i--)
            {
                // Searched on part 0 only, which is where editorLines writes endings.
                scorepartwisePartMeasure measure = scoreViewer.getScore().part[0].measure[i];
                int startIndexNote = measure.Items.Length - 1;
                if (i == cursorPositionUp.IndexMeasure)
                {
                    startIndexNote = cursorPositionUp.VoicePositions[getVoiceIndex(cursorPositionUp)].StartIndexNote;
                }
                if (measure.Items != null)
                {
                    for (int j = startIndexNote; j >= 0; j--)
                    {
                        Object measureItem = measure.Items[j];

                        if (measureItem.GetType() == typeof(barline))
                        {
                            barline barlineItem = (barline)measureItem;
                            if (barlineItem.ending != null)
                            {
                                ending end = barlineItem.ending;
                                // Start and discontinue both open an ending. One that finds no
                                // waiting stop is still open at the cursor, and the method returns
                                // at once.
                                if (end.type == startstopdiscontinue.start || end.type == startstopdiscontinue.discontinue)
                                {
                                    int foundIndex = -1;
                                    for (int k = 0; k < existsNumbers.Count; k++)
                                    {
                                        ending existsEnding = existsNumbers[k];
                                        if (existsEnding.getNumberInt() == end.getNumberInt())
                                        {
                                            foundIndex = k;
                                            existsNumbers.RemoveAt(k);
                                            k--;
                                            break;
                                        }
                                    }
                                    if (foundIndex == -1)
                                    {
                                        return true;
                                    }
                                }
                                else if (end.type == startstopdiscontinue.stop)
                                {
                                    existsNumbers.Add(end);
                                }
                                // Any ending in a measure at or after the down cursor's measure
                                // means the selection overlaps it, whether or not it is paired.
                                // Example: with down in measure 2 and up in measure 5, a closed
                                // ending in measure 3 returns true.
                                if (cursorPositionDown.IndexMeasure <= i)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            // Forward scan from the up cursor: a stop with no start seen since the cursor closes
            // an ending that spans the cursor.
            List<ending> missingNumbers = new List<ending>();
            for (int i = cursorPositionUp.IndexMeasure; i < scoreViewer.getScore().part[0].measure.Length; i++)
            {
                scorepartwisePartMeasure measure = scoreViewer.getScore().part[0].measure[i];
                int startIndexNote = 0;
                if (i == cursorPositionUp.IndexMeasure)
                {
                    startIndexNote = cursorPositionUp.VoicePositions[getVoiceIndex(cursorPositionUp)].StartIndexNote;
                }

                if (measure.Items != null)
                {
                    for (int j = startIndexNote; j < measure.Items.Length; j++)
                    {
                        Object measureItem = measure.Items[j];
                        if (measureItem.GetType() == typeof(barline))
                        {
                            barline barlineItem = (barline)measureItem;
                            if (barlineItem.ending != null)
                            {
                                ending end = barlineItem.ending;
                                if (end.type == startstopdiscontinue.stop)
                                {
                                    int foundIndex = -1;
                                    // This matching loop has no break, so every waiting start with
                                    // the stop's number is removed, not only the first.
                                    for (int k = 0; k < missingNumbers.Count; k++)
                                    {
                                        ending existsEnding = missingNumbers[k];
                                        if (existsEnding.getNumberInt() == end.getNumberInt())
                                        {
                                            foundIndex = k;
                                            missingNumbers.RemoveAt(k);
                                            k--;
                                        }
                                    }
                                    if (foundIndex == -1)
                                    {
                                        return true;
                                    }
                                }
                                else if (end.type == startstopdiscontinue.start || end.type == startstopdiscontinue.discontinue)
                                {
                                    missingNumbers.Add(end);
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Picks a slur number with the same backward and forward scans, reading slurs from notes
        /// instead of directions. In the backward scan, starts and stops in measures from the down
        /// cursor's measure onward count toward the maximum, and a start also counts when no later
        /// stop with the same number and staff is waiting. In the forward scan, a stop counts when
        /// no start seen since the cursor matches it. The result is the maximum plus 1, or 1 when
        /// there are no slurs.
        /// </summary>
        private int getSlurNumber()
        {
            List<slur> existsNumbers = new List<slur>();
            int maxNumber = 0;

            for (int i = cursorPositionUp.IndexMeasure; i >= 0; i--)
            {
                scorepartwisePartMeasure measure = scoreViewer.getScore().part[cursorPositionUp.IndexTrack].measure[i];
                int startIndexNote = measure.Items.Length - 1;
                if (i == cursorPositionUp.IndexMeasure)
                {
                    startIndexNote = cursorPositionUp.VoicePositions[getVoiceIndex(cursorPositionUp)].StartIndexNote;
                }
                if (measure.Items != null)
                {
                    for (int j = startIndexNote; j >= 0; j--)
                    {
                        Object measureItem = measure.Items[j];
                        if (measureItem.GetType() == typeof(note))
                        {
                            note noteItem = (note)measureItem;
                            List<slur> slurs = dataReader.getSlurs(noteItem);
                            foreach (slur s in slurs)
                            {
                                if (s.type == startstopcontinue.start)
                                {
                                    int foundIndex = -1;
                                    for (int k = 0; k < existsNumbers.Count; k++)
                                    {
                                        slur existsS = existsNumbers[k];
                                        if (existsS.getNumberInt() == s.getNumberInt() && existsS.staff == s.staff)
                                        {
                                            foundIndex = k;
                                            existsNumbers.RemoveAt(k);
                                            k--;
                                            break;
                                        }
                                    }
                                    if (foundIndex == -1)
                                    {
                                        maxNumber = Math.Max(maxNumber, s.getNumberInt());
                                    }
                                    // Starts inside the selected measures count whether or not a
                                    // stop pairs them.
                                    if (cursorPositionDown.IndexMeasure <= i)
                                    {
                                        maxNumber = Math.Max(maxNumber, s.getNumberInt());
                                    }
                                }
                                if (s.type == startstopcontinue.stop)
                                {
                                    // Stops take their staff from the note before being stored, so
                                    // that starts met later are matched on number and staff.
                                    s.staff = (short)noteItem.getStaffN();
                                    existsNumbers.Add(s);
                                    if (cursorPositionDown.IndexMeasure <= i)
                                    {
                                        maxNumber = Math.Max(maxNumber, s.getNumberInt());
                                    }
                                }
                            }
                        }
                    }
                }
            }
            List<slur> missingNumbers = new List<slur>();
            for (int i = cursorPositionUp.IndexMeasure; i < scoreViewer.getScore().part[cursorPositionUp.IndexTrack].measure.Length; i++)
            {
                scorepartwisePartMeasure measure = scoreViewer.getScore().part[cursorPositionUp.IndexTrack].measure[i];
                int startIndexNote = 0;
                if (i == cursorPositionUp.IndexMeasure)
                {
                    startIndexNote = cursorPositionUp.VoicePositions[getVoiceIndex(cursorPositionUp)].StartIndexNote;
                }

                if (measure.Items != null)
                {
                    for (int j = startIndexNote; j < measure.Items.Length; j++)
                    {
                        Object measureItem = measure.Items[j];
                        if (measureItem.GetType() == typeof(note))
                        {
                            note noteItem = (note)measureItem;
                            List<slur> slurs = dataReader.getSlurs(noteItem);
                            foreach (slur s in slurs)
                            {
                                // Forward scan: a stop with no matching start since the cursor
                                // belongs to a slur opened before the cursor.
                                if (s.type == startstopcontinue.stop)
                                {
                                    s.staff = (short)noteItem.getStaffN();
                                    int foundIndex = -1;
                                    for (int k = 0; k < missingNumbers.Count; k++)
                                    {
                                        slur existsS = missingNumbers[k];
                                        if (existsS.getNumberInt() == s.getNumberInt() && existsS.staff == s.staff)
                                        {
                                            foundIndex = k;
                                            missingNumbers.RemoveAt(k);
                                            k--;
                                            break;
                                        }
                                    }
                                    if (foundIndex == -1)
                                    {
                                        maxNumber = Math.Max(maxNumber, s.getNumberInt());
                                    }
                                }
                                if (s.type == startstopcontinue.start)
                                {
                                    missingNumbers.Add(s);
                                }
                            }
                        }
                    }
                }
            }
            return maxNumber + 1;
        }

        /// <summary>
        /// Removes the notation of the selected kind near cursorPosition in measure indexMeasure.
        /// Value 13 tries every kind, and each later remover runs only while editedSomething is
        /// still false. Endings are handled once per call. The other kinds are tried for each item
        /// of the cursor's voice range, widened as below. In tuplet mode, or in mode 13 with
        /// nothing removed, the measure's duration is finally adjusted.
        /// </summary>
        private void editorDeleteLines(CursorPosition cursorPosition, int indexMeasure, scorepartwisePartMeasure[] scorepartwisePartMeasures, decimal yEditor)
        {
            bool editedSomething = false;
            scorepartwisePartMeasure measure = scorepartwisePartMeasures[indexMeasure];
            List<List<MusicDataRepresentation>> measureTripleDivisions = getMeasureDataDividedByVoices(measure);
            // The longest voice duration is measured before anything is removed, and that value is
            // handed to adjustMeasureDuration at the end.
            decimal maxDuration = getMaxDuration(measureTripleDivisions);
            Object[] measureItems = measure.Items;
            // editedSomething is still false at this point, so mode 13 always tries removeEnding.
            if (this.notationSelected == 7 ||
                this.notationSelected == 8 ||
                this.notationSelected == 9 ||
                (this.notationSelected == 13 && !editedSomething))
            {
                // removeEnding receives only the measure index and the measure array, not the
                // cursor or yEditor.
                editedSomething = removeEnding(indexMeasure, scorepartwisePartMeasures);
            }
            int voiceIndex = getVoiceIndex(cursorPosition);
            int startIndex = cursorPosition.VoicePositions[voiceIndex].StartIndexNote;
            int endIndex = cursorPosition.VoicePositions[voiceIndex].EndIndexNote;
            // The voice range must lie within the measure's items; otherwise only the ending
            // removal above and the duration step below run.
            if (startIndex >= 0 && endIndex <= measureItems.Length)
            {
                // Widens the start backward over items that isNormalNote rejects, up to the
                // previous normal note, so that items placed just before the voice's first note
                // are included. Example: with items n0, d1, n2, d3, n4 and range [2,3), the start
                // becomes 1.
                for (int i = cursorPosition.VoicePositions[getVoiceIndex(cursorPosition)].StartIndexNote - 1; i >= 0; i--)
                {
                    Object item = measureItems[i];
                    if (dataReader.isNormalNote(item))
                    {
                        break;
                    }
                    else
                    {
                        startIndex = i;
                    }
                }
                // Moves the exclusive end to the first normal note at or after EndIndexNote.
                // Continuing the example, i = 3 is not a normal note and i = 4 is, so endIndex is
                // 4 and items 1 to 3 are visited.
                for (int i = cursorPosition.VoicePositions[getVoiceIndex(cursorPosition)].EndIndexNote; i < measureItems.Length; i++)
                {
                    endIndex = i;
                    Object item = measureItems[i];
                    if (dataReader.isNormalNote(item))
                    {
                        break;
                    }
                }
                // Each remover runs once per item in the widened range. The wedge, octave and
                // tuplet removers do not take the item index, and each result overwrites
                // editedSomething.
                for (int i = startIndex; i < endIndex && i < measureItems.Length; i++)
                {
                    Object item = measureItems[i];
                    if (this.notationSelected == 0 || (this.notationSelected == 13 && !editedSomething))
                    {
                        if (item.GetType() == typeof(note))
                        {
                            note n = (note)item;
                            // Ties are removed only from a note whose defaulty truncates to the
                            // same int as yEditor; a note holding both a start and a stop has both
                            // handled.
                            if ((int)n.defaulty == (int)yEditor)
                            {
                                if (dataReader.containsTie(n, startstopcontinue.start))
                                {
                                    dataWriter.removeNoteTie(n, startstopcontinue.start, undoRedoActionsCache);
                                    // editedSomething takes the result of removing the partner
                                    // note's tie, not of removing this note's own tie.
                                    editedSomething = removeTieStop(cursorPosition, n);
                                }
                                if (dataReader.containsTie(n, startstopcontinue.stop))
                                {
                                    dataWriter.removeNoteTie(n, startstopcontinue.stop, undoRedoActionsCache);
                                    editedSomething = removeTieStart(cursorPosition, n);
                                }
                            }
                        }

                    }
                    if (this.notationSelected==1 || this.notationSelected==2 || (this.notationSelected==13 && !editedSomething))
                    {
                        editedSomething = removeWedgeItem(scorepartwisePartMeasures, cursorPosition, yEditor);
                    }
                    if ((this.notationSelected==3||this.notationSelected==4|| 
                        this.notationSelected==5|| this.notationSelected==6 || 
                         (this.notationSelected==13 && !editedSomething)) )
                    {
                        editedSomething = removeOctaveItem(scorepartwisePartMeasures, cursorPosition, yEditor);
                    }
                    if (this.notationSelected==10 || (this.notationSelected==13 && !editedSomething))
                    {
                        editedSomething = removeSlurItem(i,measure,cursorPosition);
                    }
                    if (this.notationSelected==11 || (this.notationSelected==13 && !editedSomething))
                    {
                        editedSomething = removePedalItem(i,measure);
                    }
                    if (this.notationSelected==12 || (this.notationSelected==13 && !editedSomething))
                    {
                        editedSomething = removeTupletItem(scorepartwisePartMeasures,cursorPosition, yEditor);
                    }
                }
            }
            // Runs after the item loop. Tuplet mode always adjusts the measure, using the duration
            // measured before the edits. Mode 13 does the same and counts it as an edit when no
            // remover has reported one.
            if (this.notationSelected==12 || (this.notationSelected==13 && !editedSomething))
            {
                editedSomething = true;
                adjustMeasureDuration(cursorPosition, scorepartwisePartMeasures[indexMeasure], maxDuration, false, false);
            }
        }

        /// <summary>
        /// Finds a drawn wedge under the editor cursor and removes it. The search covers every part
        /// but only the measures of the system that holds cursorPosition, which the NewLine flags
        /// bound. A wedge is hit when changeCurPosXSaved falls inside its horizontal extent and the
        /// cursor's y lies within half of LENGHT_CRESCENDO of the wedge's y. A hit goes to the
        /// index-based removeWedgeItem overload, and the method returns what that overload reports.
        /// </summary>
        private bool removeWedgeItem(scorepartwisePartMeasure[] scorepartwisePartMeasures, CursorPosition cursorPosition, decimal yEditor)
        {
            bool editedSomething = false;
            // The system starts at the nearest measure at or before the cursor whose NewLine is
            // set; if there is none, it starts at the cursor's own measure.
            int minIndexMeasure = cursorPosition.IndexMeasure;
            for (int i = cursorPosition.IndexMeasure; i >= 0; i--)
            {
                scorepartwisePartMeasure measure = scorepartwisePartMeasures[i];
                if (measure.NewLine)
                {
                    minIndexMeasure = i;
                    break;
                }
            }
            // The system ends at the last measure before the next one with NewLine set, or at the
            // last measure. Example: with NewLine on measures 0, 4 and 8 and the cursor in measure
            // 5, measures 4 to 7 are searched.
            int maxIndexMeasure = cursorPosition.IndexMeasure;
            for (int i = cursorPosition.IndexMeasure + 1; i < scorepartwisePartMeasures.Length; i++)
            {
                scorepartwisePartMeasure measure = scorepartwisePartMeasures[i];
                if (measure.NewLine)
                {
                    break;
                }
                maxIndexMeasure = i;
            }

            // Every part is searched, while the y test below always uses cursorPosition.Staff and
            // the staff offsets of the given measures.
            for (int t = 0; t < scoreViewer.getScore().part.Length; t++)
            {
                scorepartwisePart trackItem = scoreViewer.getScore().part[t];
                if (trackItem.measure != null)
                {

                    for (int i = minIndexMeasure; i <= maxIndexMeasure; i++)
                    {
                        scorepartwisePartMeasure measure = trackItem.measure[i];
                        for (int j = 0; j < measure.Items.Length; j++)
                        {
                            Object measureItem = measure.Items[j];
                            if (measureItem.GetType() == typeof(direction))
                            {
                                direction directionItem = (direction)measureItem;
                                List<wedge> wedges = dataReader.getWedge(directionItem);
                                foreach (wedge w in wedges)
                                {
                                    // A start wedge extends right from defaultx by spacelength,
                                    // and measure.Y minus defaulty gives its drawn y.
                                    float x1Realx = measure.X + (float)w.defaultx;
                                    float x2Realx = x1Realx + (float)w.spacelength;
                                    float yRealx = measure.Y - (float)w.defaulty;
                                    // The cursor's y on the page is the measure's Y plus the
                                    // offset of the cursor's staff, minus yEditor; Ystaffs is
                                    // indexed from 0 and Staff counts from 1.
                                    float yEditorRealx = scorepartwisePartMeasures[i].Y + scorepartwisePartMeasures[i].Ystaffs[cursorPosition.Staff - 1] - (float)yEditor;
                                    // A stop wedge is anchored at its right end, so its extent
                                    // runs leftward. Example: with measure X 100, defaultx 40 and
                                    // spacelength 30, a start covers 140 to 170 and a stop covers
                                    // 110 to 140.
                                    if (w.type.Equals(wedgetype.stop))
                                    {
                                        x2Realx = measure.X + (float)w.defaultx;
                                        x1Realx = x2Realx - (float)w.spacelength;
                                    }

                                    // The vertical tolerance is half of LENGHT_CRESCENDO on each
                                    // side. With a length of 20, a wedge at y 300 is hit for
                                    // cursor y from 290 to 310.
                                    if (yEditorRealx >= yRealx - scoreViewer.getGraphicsCalculator().getLENGHT_CRESCENDO() / 2
                                        && yEditorRealx <= yRealx + scoreViewer.getGraphicsCalculator().getLENGHT_CRESCENDO() / 2
                                        && changeCurPosXSaved >= x1Realx && changeCurPosXSaved <= x2Realx)
                                    {
                                        // Only IndexTrack and IndexMeasure are set on the position
                                        // handed to the overload; the item index j is passed
                                        // separately.
                                        CursorPosition cursorPositionToRemove = new CursorPosition();
                                        cursorPositionToRemove.IndexTrack = t;
                                        cursorPositionToRemove.IndexMeasure = i;
                                        editedSomething = removeWedgeItem(j, measure, cursorPositionToRemove);
                                    }
                                    // Once an edit is reported, these breaks leave the wedge loop,
                                    // the item loop and then the measure loop.
                                    if (editedSomething)
                                    {
                                        break;
                                    }
                                }
                            }
                            if (editedSomething)
                            {
                                break;
                            }
                        }
                        // MeasureExtraData holds wedges drawn in this measure but stored
                        // elsewhere. When one is hit, earlier measures are searched for the first
                        // direction with the same wedge number and staff, and that one is removed.
                        if (measure.MeasureExtraData != null)
                        {
                            foreach (Object measureExtraData in measure.MeasureExtraData)
                            {
                                if (measureExtraData.GetType() == typeof(direction))
                                {
                                    direction directionItem = (direction)measureExtraData;
                                    List<wedge> wedges = dataReader.getWedge(directionItem);
                                    foreach (wedge w in wedges)
                                    {
                                        // The hit box is built from this measure's X and Y, the
                                        // same way as for items stored in the measure.
                                        float x1Realx = measure.X + (float)w.defaultx;
                                        float x2Realx = x1Realx + (float)w.spacelength;
                                        float yRealx = measure.Y - (float)w.defaulty;
                                        if (w.type.Equals(wedgetype.stop))
                                        {
                                            x2Realx = measure.X + (float)w.defaultx;
                                            x1Realx = x2Realx - (float)w.spacelength;
                                        }
                                        float yEditorRealx = scorepartwisePartMeasures[i].Y + scorepartwisePartMeasures[i].Ystaffs[cursorPosition.Staff - 1] - (float)yEditor;
                                        if (yEditorRealx >= yRealx - scoreViewer.getGraphicsCalculator().getLENGHT_CRESCENDO() / 2
                                            && yEditorRealx <= yRealx + scoreViewer.getGraphicsCalculator().getLENGHT_CRESCENDO() / 2
                                            && changeCurPosXSaved >= x1Realx && changeCurPosXSaved <= x2Realx)
                                        {
                                            // Walks earlier measures starting from the nearest.
                                            // The first wedge with the same number and staff,
                                            // whether start or stop, is the one removed.
                                            for (int iNext = i - 1; iNext >= 0; iNext--)
                                            {
                                                scorepartwisePartMeasure measureNext = trackItem.measure[iNext];
                                                for (int j = 0; j < measureNext.Items.Length; j++)
                                                {
                                                    Object measureItem = measureNext.Items[j];
                                                    if (measureItem.GetType() == typeof(direction))
                                                    {
                                                        direction directionItemNext = (direction)measureItem;
                                                        List<wedge> wedgesNext = dataReader.getWedge(directionItemNext);
                                                        foreach (wedge wNext in wedgesNext)
                                                        {
                                                            // Staffs are compared through getStaffN on the two
                                                            // directions rather than through the wedges' staff
                                                            // fields.
                                                            if (wNext.getNumberInt() == w.getNumberInt() && directionItemNext.getStaffN() == directionItem.getStaffN())
                                                            {
                                                                CursorPosition cursorPositionToRemove = new CursorPosition();
                                                                cursorPositionToRemove.IndexTrack = t;
                                                                cursorPositionToRemove.IndexMeasure = iNext;
                                                                editedSomething = removeWedgeItem(j, measureNext, cursorPositionToRemove);
                                                            }
                                                            if (editedSomething)
                                                            {
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    if (editedSomething)
                                                    {
                                                        break;
                                                    }
                                                }
                                                if (editedSomething)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        if (editedSomething)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        if (editedSomething)
                        {
                            break;
                        }
                    }
                }
            }
            // False when no wedge in the system was hit, or when the overload reported nothing
            // removed.
            return editedSomething;
        }
    }
}
