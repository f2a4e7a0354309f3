/*
 * Edits clefs, time signatures, dynamics, articulation-style marks and ornaments in a
 * MusicXML-shaped score, using the chosen palette index (clefSelected, timeSelected,
 * dynamicsSelected, acentsSelected, ornamentsSelected) and a CursorPosition. Placement follows the
 * cursor voice's StartIndexNote and EndIndexNote inside the measure's Items array. Removal instead
 * hit-tests the saved click (changeCurPosXSaved, changeCurPosYSaved) against each mark's
 * defaultx/defaulty added to the measure's drawn X/Y. The editors copy arrays into Lists, insert
 * or remove elements, and write results back through Edit calls with undoRedoActionsCache.
 * Parallel Items and ItemsElementName arrays lose the same index together, emptied arrays are
 * stored as null, and emptied containers are removed from their parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using WelteRix.musicxmlUtilities;
using WelteRix.utilities;
using WelteRix.musicxml;

namespace WelteRix.viewers {
    public partial class ScoreEditor {

        // * * * * * * * * * * * * * *
        // clef Functions
        // * * * * * * * * * * * * * *
        private void editorClef(scorepartwisePartMeasure measureSelected, CursorPosition cursorPosition) {
            // A negative clefSelected means no clef is chosen. Otherwise the method works at one
            // time offset, the accumulated duration before the cursor voice's StartIndexNote.
            // Attributes at that offset lose their clef for the cursor staff when it differs from
            // the chosen one, or always when erasing with 20. The chosen clef is then written into
            // the first attributes that remains at that offset, or into a new attributes inserted
            // at the note index.
            if (clefSelected < 0) {
                return;
            }

            // The clef from getClefObjectSelected is moved to the cursor's staff, so the staff
            // number written into the score matches where the user clicked. A null result skips
            // this and leaves currentClef null.
            clef currentClef = getClefObjectSelected();
            if (currentClef != null) {
                currentClef.number = cursorPosition.Staff + "";              //update staff positon
            }

            // The copied list is written back only when emptyAttrib is set, that is when an
            // attributes element was removed or inserted. Clef changes inside an attributes that
            // is kept go through that element's own Edit.
            object[] items = measureSelected.Items;
            List<object> listItems = new List<object>(items);       //easier to add and remove objects into List

            attributes attribMeasure = null;
            // Offset of the cursor. Example: two non-chord notes of duration 4 before
            // StartIndexNote 2 give 8, so only attributes met while the running sum below is 8 are
            // touched.
            decimal durationByIndex = getAccumulattedDuration(listItems, cursorPosition.VoicePositions[getVoiceIndex(cursorPosition)].StartIndexNote);
            decimal accumulateDuration = 0;
            bool emptyAttrib = false;
            // exitsSameClef is not reset for each attributes element. Once any matching element
            // holds the chosen clef for this staff, no later element at this offset loses its clef
            // for that staff, and no new clef is added.
            bool exitsSameClef = false;
            // The running sum follows the same rules as getAccumulattedDuration, so the test
            // against durationByIndex compares like with like. It already includes every item
            // before i when an attributes element is reached.
            for (int i = 0; i < listItems.Count; i++) {
                object obj = listItems[i];
                if (obj.GetType() == typeof(note)) {
                    note note = (note)obj;
                    if (!note.isGraceNote()) {
                        if (!note.hasChord()) {
                            if (note.getDuration() != null) {
                                accumulateDuration += (decimal)note.getDuration();
                            }
                        }
                    }
                }
                else if (obj.GetType() == typeof(backup)) {
                    backup backup = (backup)obj;
                    accumulateDuration -= backup.duration;
                }
                else if (obj.GetType() == typeof(forward)) {
                    forward forward = (forward)obj;
                    accumulateDuration += forward.duration;
                }
                else if (obj.GetType() == typeof(attributes) && accumulateDuration == durationByIndex) {
                    attributes attrib = (attributes)obj;
                    //1st: verify is exits a clef for select staff
                    if (attrib.clef != null) {
                        foreach (clef clefAux in attrib.clef) {
                            if (clefAux.getNumberInt() == cursorPosition.Staff) {
                                // Comparison uses dataReader.isSameClef and only looks at clefs
                                // numbered for the cursor staff. A null currentClef never counts
                                // as the same.
                                if (currentClef != null && dataReader.isSameClef(clefAux, currentClef)) {
                                    exitsSameClef = true;
                                }
                            }
                        }

                        // + edit
                        if (clefSelected == 20 || !exitsSameClef) {         //20: means erass
                                                                            //delete 1st
                            List<clef> listClef = new List<clef>(attrib.clef);
                            // Every clef of the cursor staff is removed from this element, and j--
                            // keeps the index on the entry that slid into the freed slot. An
                            // emptied array is stored as null, so the emptiness check below can
                            // see it.
                            bool changed = false;
                            for (int j = 0; j < listClef.Count; j++) {
                                clef clefAux = listClef[j];
                                if (clefAux.getNumberInt() == cursorPosition.Staff) {
                                    changed = true;
                                    listClef.RemoveAt(j);
                                    j--;
                                }
                            }
                            // The element is edited only if a clef was actually taken out, so an
                            // attributes without a clef for this staff records no change.
                            if (changed) {
                                clef[] clefArrayAux = listClef.ToArray();
                                if (clefArrayAux.Length == 0) { clefArrayAux = null; }
                                attrib.Edit("clef", clefArrayAux, undoRedoActionsCache);
                            }
                        }
                    }

                    //check attrib empty
                    if (dataReader.isEmptyAttributes(attrib)) {
                        // An attributes left with nothing is dropped from the list, and i--
                        // revisits the slot. emptyAttrib then forces the list back into the
                        // measure. The first non-empty match is kept as the target for the new
                        // clef.
                        emptyAttrib = true;
                        listItems.RemoveAt(i);
                        i--;
                    }
                    else if (attribMeasure == null) {
                        attribMeasure = attrib;
                    }
                }
            }

            // new clef
            if (clefSelected != 20 && !exitsSameClef) {             //20: means erass
                // When an attributes survives at the offset, its clef array is copied. The last
                // entry for the cursor staff is replaced, or currentClef is appended when there is
                // none, and the whole array is stored with one Edit.
                if (attribMeasure != null) {
                    List<clef> listClef = new List<clef>();
                    if (attribMeasure.clef != null) {
                        listClef = new List<clef>(attribMeasure.clef);
                    }
                    //verify if should change clef
                    int number = -1;
                    for (int i = 0; i < listClef.Count; i++) {
                        if (listClef[i].getNumberInt() == cursorPosition.Staff) {
                            number = i;
                        }
                    }
                    // number stays -1 when the staff has no clef here, for example after the
                    // removal loop above cleared it, so the chosen clef is appended rather than
                    // replacing another staff's clef.
                    if (number >= 0) {
                        listClef[number] = currentClef;
                    }
                    else {
                        listClef.Add(currentClef);
                    }
                    attribMeasure.Edit("clef", listClef.ToArray(), undoRedoActionsCache);
                }
                else {                  //create new attributes
                    // With no attributes at the offset, a new one holding only currentClef is
                    // filled by direct assignment, since it is not yet part of the measure. It is
                    // then inserted at the voice's StartIndexNote, just before the voice's first
                    // note. emptyAttrib is set so the insertion reaches the measure through its
                    // Edit.
                    attributes attrib = new attributes();
                    attrib.clef = new clef[1];
                    attrib.clef[0] = currentClef;
                    listItems.Insert(cursorPosition.VoicePositions[getVoiceIndex(cursorPosition)].StartIndexNote, attrib);
                    emptyAttrib = true;
                }
            }

            // Measure Items are replaced only when the item list itself changed: an attributes
            // removed or one inserted.
            if (emptyAttrib) {
                measureSelected.Edit("Items", listItems.ToArray(), undoRedoActionsCache);
            }

        }

        /// <summary>
        /// Returns the time offset of position index in the measure. Non-grace notes that are not
        /// chord members add their duration, backup subtracts and forward adds. Chord members start
        /// with the note before them, so counting them would push the offset forward. Example: note
        /// 2, chord note 2, backup 2, forward 1 gives 2 + 0 - 2 + 1 = 1. Notes without a duration
        /// add nothing, and index 0 gives 0.
        /// </summary>
        private decimal getAccumulattedDuration(List<object> listItems, int index) {
            decimal accumulateDuration = 0;
            for (int i = 0; i < index; i++) {
                object obj = listItems[i];
                if (obj.GetType() == typeof(note)) {
                    note note = (note)obj;
                    if (!note.isGraceNote()) {
                        if (!note.hasChord()) {
                            if (note.getDuration() != null) {
                                accumulateDuration += (decimal)note.getDuration();
                            }
                        }
                    }
                }
                else if (obj.GetType() == typeof(backup)) {
                    backup backup = (backup)obj;
                    accumulateDuration -= backup.duration;
                }
                else if (obj.GetType() == typeof(forward)) {
                    forward forward = (forward)obj;
                    accumulateDuration += forward.duration;
                }
            }
            return accumulateDuration;
        }

        // * * * * * * * * * * * * * * *
        // Time Functions
        // * * * * * * * * * * * * * * * *
        private void editorTime(CursorPosition cursorPosition) {
            // A negative timeSelected means nothing is chosen. The value 11 clears time signatures
            // and adds none. Any other value goes through getTime and is written into the measure
            // at cursorPosition.IndexMeasure in every part, so all parts get the same meter.
            if (timeSelected < 0) {
                return;
            }

            // Clearing with 11 is refused on the first measure, index 0 or less.
            if (timeSelected == 11 && cursorPosition.IndexMeasure <= 0) {
                return;
            }

            for (int i = 0; i < scoreViewer.getScore().part.Length; i++) {

                // Each part keeps its own measure array, and the same measure index is edited in
                // each of them.
                scorepartwisePartMeasure currentMeasure = scoreViewer.getScore().part[i].measure[cursorPosition.IndexMeasure];

                attributes attribMeasure = null;
                object[] itemsObj = currentMeasure.Items;
                List<object> itemsArray = new List<object>(itemsObj);

                // An existing time signature counts as "the same" when its beats, beat type and
                // symbol are those of the chosen one; 6/8 is not 3/4, nor C plain 4/4.
                time actualTime = getTime(timeSelected);
                int actualTimeDuration = 0;
                if (actualTime != null) {
                    actualTimeDuration = (int)dataReader.getTimeDuration(actualTime);
                }

                // sameTime becomes true when any scanned attributes already holds the chosen time.
                // It is not reset between attributes elements, so from then on later elements keep
                // their time arrays.
                bool sameTime = false;
                bool isEmpty = false;
                // Only attributes before the first note are scanned, because the loop breaks at
                // the first note. A time signature in mid-measure attributes is neither compared
                // nor cleared.
                for (int j = 0; j < itemsArray.Count; j++) {
                    if (itemsArray[j].GetType() == typeof(attributes)) {
                        attributes attrib = (attributes)itemsArray[j];
                        if (attrib.time != null) {
                            foreach (time timeAux in attrib.time) {     //verify is same time for each staff
                                if (dataReader.isSameTime(timeAux, actualTime) && timeAux.symbolSpecified == actualTime.symbolSpecified && timeAux.symbol == actualTime.symbol) {
                                    sameTime = true;
                                }
                            }

                            //remove
                            if (timeSelected == 11 || !sameTime) {
                                // Clearing, or a stored time that differs, removes the whole time
                                // array of this attributes for every staff at once. A matching
                                // time leaves it unchanged.
                                attrib.Edit("time", null, undoRedoActionsCache);
                            }

                            //check attrib empty
                            bool empty = dataReader.isEmptyAttributes(attrib);
                            // An attributes emptied by the clear is taken out of the list, and
                            // isEmpty marks the list for write-back. The first one that keeps
                            // other content becomes the target for the new time.
                            if (empty) {
                                isEmpty = true;
                                itemsArray.Remove(attrib);
                            }
                            else if (attribMeasure == null) {
                                attribMeasure = attrib;
                            }
                        }
                    }
                    if (itemsArray[j].GetType() == typeof(note)) {
                        break;
                    }
                }

                //new time
                if (timeSelected != 11 && !sameTime) {
                    // With no usable attributes before the first note, a new one is inserted at
                    // index 0, so the time sits at the very start of the measure.
                    if (attribMeasure == null) {  //attributes doesnt exist
                        isEmpty = true;
                        attribMeasure = new attributes();
                        itemsArray.Insert(0, attribMeasure);
                    }
                    List<time> objects = new List<time>();
                    // One clone for each staff of the measure, numbered "1" to Ystaffs.Count, so
                    // each staff has its own time object. Example: a two-staff measure gets times
                    // numbered "1" and "2".
                    for (int j = 0; j < currentMeasure.Ystaffs.Count; j++) {
                        time timeAux = (time)actualTime.Clone();
                        timeAux.number = (j + 1) + "";
                        objects.Add(timeAux);
                    }
                    // The new array replaces any time array still on the target attributes.
                    attribMeasure.Edit("time", objects.ToArray(), undoRedoActionsCache);
                }
                // The measure's Items are rewritten only when attributes were inserted or dropped.
                if (isEmpty) {
                    currentMeasure.Edit("Items", itemsArray.ToArray(), undoRedoActionsCache);
                }
            }

            // After all parts are edited, item durations are recomputed for the range
            // indexCurMeasure to indexCurMeasure + 1, and measure numbers are rewritten across the
            // whole score.
            updateMeasureItemsDuration(indexCurMeasure, indexCurMeasure + 1, scoreViewer.getScore());

            //rewrite measure numbers
            dataWriter.rewriteMeasureNumbers(scoreViewer.getScore());
        }

        // * * * * * * * * * * * * * *
        // dynamics Functions
        // * * * * * * * * * * * * * *
        private void editorDynamics(scorepartwisePartMeasure measureSelected, CursorPosition cursorPosition, int yEditor) {
            // A negative dynamicsSelected means nothing is chosen. The value 17 switches to
            // deleting dynamics at the click; any other value inserts a new dynamics direction.
            if (dynamicsSelected < 0) {
                return;
            }


            if (dynamicsSelected != 17) {
                object[] items = measureSelected.Items;
                List<object> listItems = new List<object>(items);        //easier to add and remove objects into List
                // The direction comes from createDynamic, built from the mapped palette index, the
                // cursor placement and the staff. It is inserted just before the voice's first
                // note, at StartIndexNote.
                int voiceIndex = getVoiceIndex(cursorPosition);
                if (voiceIndex >= 0 && voiceIndex < cursorPosition.VoicePositions.Count) {
                    int insertIndex = cursorPosition.VoicePositions[voiceIndex].StartIndexNote;
                    // Both indexes are range-checked. An invalid voice, or a start index equal to
                    // the item count, leaves the measure unchanged.
                    if (insertIndex >= 0 && insertIndex < listItems.Count) {
                        listItems.Insert(insertIndex, dataWriter.createDynamic(getDynamicIndex(dynamicsSelected), cursorPosition.Placement, cursorPosition.Staff));
                        measureSelected.Edit("Items", listItems.ToArray(), undoRedoActionsCache);
                    }
                }
            }
            else {
                deleteDynamics(measureSelected, cursorPosition, yEditor);
            }
        }

        /// <summary>
        /// Every direction that holds dynamics has the dynamics under the click stripped by
        /// deleteDynamicsFromObj, and a direction left empty is removed from the item list. The
        /// outer loop repeats the scan once for each voice. Each removal before the current voice's
        /// StartIndexNote moves that start back by one, so it still points at the same note.
        /// Example: removing item 1 with StartIndexNote 3 makes it 2.
        /// </summary>
        private void deleteDynamics(scorepartwisePartMeasure measureSelected, CursorPosition cursorPosition, int yEditor) {
            bool isChanged = false;
            object[] items = measureSelected.Items;
            List<object> listItems = new List<object>(items);        //easier to add and remove objects into List
            for (int v = 0; v < cursorPosition.VoicePositions.Count; v++) {
                for (int i = 0; i < listItems.Count; i++) {
                    object obj = listItems[i];
                    if (obj.GetType() == typeof(direction)) {
                        direction direction = (direction)obj;
                        if (dataReader.hasDynamics(direction)) {
                            deleteDynamicsFromObj(measureSelected, direction, yEditor);
                            if (dataReader.isEmptyDirection(direction)) {
                                isChanged = true;
                                listItems.RemoveAt(i);
                                if (cursorPosition.VoicePositions[v].StartIndexNote > i) {
                                    cursorPosition.VoicePositions[v].StartIndexNote -= 1;
                                }
                                // i-- re-reads the item that moved into the freed slot.
                                i--;
                            }
                        }
                    }
                }
            }
            // Items are written back only if a whole direction was removed. Dynamics taken out of
            // a direction that is kept were already edited on its directiontype.
            if (isChanged) {
                measureSelected.Edit("Items", listItems.ToArray(), undoRedoActionsCache);
            }

        }


        /// <summary>
        /// Removes dynamics drawn under the saved click from one direction. A directiontype keeps
        /// parallel Items and ItemsElementName arrays, the second naming each item's kind, so a
        /// dynamics is found by its element name and both lists lose the same index. The
        /// direction's directiontype array is replaced once at the end, or set to null when
        /// emptied.
        /// </summary>
        private void deleteDynamicsFromObj(scorepartwisePartMeasure measureSelected, direction direction0, int yEditor) {
            if (direction0.directiontype != null) {
                List<directiontype> listDirectiontype = new List<directiontype>(direction0.directiontype);
                bool changed = false;
                for (int i = 0; i < listDirectiontype.Count; i++) {
                    directiontype directiontype = listDirectiontype[i];
                    if (directiontype.ItemsElementName != null && directiontype.Items != null) {
                        List<object> listItems = new List<object>(directiontype.Items);
                        List<ItemsChoiceType7> listItemsType = new List<ItemsChoiceType7>(directiontype.ItemsElementName);
                        bool dynamicsChanged = false;
                        for (int j = 0; j < listItemsType.Count; j++) {
                            // The cast to dynamics relies on Items and ItemsElementName being
                            // aligned by index.
                            if (listItemsType[j] == ItemsChoiceType7.dynamics) {
                                dynamics dynamics = (dynamics)listItems[j];
                                // Hit box: x from the measure X plus defaultx, over two
                                // quarter-note widths, and defaulty within one staff line spacing
                                // of yEditor on either side. Example: measure X 100, defaultx 10
                                // and note width 12 give x in [110, 134). yEditor 40 with spacing
                                // 8 accepts defaulty in [32, 48).
                                float dynamicsX = measureSelected.X + (float)dynamics.defaultx;
                                int NOTE_WIDTH = (int)scoreViewer.getGraphicsCalculator().getNEGRA_WIDTH() * 2;
                                int SEPARATION_LINES_IN_STAFF = (int)scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF();
                                if (changeCurPosXSaved >= dynamicsX && changeCurPosXSaved < dynamicsX + NOTE_WIDTH) {
                                    if (dynamics.defaulty >= (decimal)(yEditor - SEPARATION_LINES_IN_STAFF) && dynamics.defaulty < (decimal)(yEditor + SEPARATION_LINES_IN_STAFF)) {
                                        dynamicsChanged = true;
                                        listItems.RemoveAt(j);
                                        listItemsType.RemoveAt(j);
                                        j--;
                                    }
                                }
                            }
                        }

                        //edit
                        object[] itemsAux = listItems.ToArray();
                        // Emptied arrays are stored as null. Both arrays are edited together, so
                        // they keep the same length.
                        if (itemsAux.Length == 0) { itemsAux = null; }
                        ItemsChoiceType7[] itemsTypeAux = listItemsType.ToArray();
                        if (itemsTypeAux.Length == 0) { itemsTypeAux = null; }
                        if (dynamicsChanged) {
                            directiontype.Edit("Items", itemsAux, undoRedoActionsCache);
                            directiontype.Edit("ItemsElementName", itemsTypeAux, undoRedoActionsCache);
                        }

                        // A directiontype whose lists are now empty is removed from the direction.
                        // This includes one that had zero-length arrays to begin with, since this
                        // test runs even when nothing was taken out.
                        if (itemsAux == null && itemsTypeAux == null) {
                            changed = true;
                            listDirectiontype.RemoveAt(i);
                            i--;
                        }
                    }
                    else {
                        // A directiontype missing Items or ItemsElementName is dropped as well.
                        changed = true;
                        listDirectiontype.RemoveAt(i);
                        i--;
                    }
                }
                if (changed) {
                    // A direction left without any directiontype gets null, which is what
                    // dataReader.isEmptyDirection is then asked about in deleteDynamics.
                    directiontype[] designDataArray = listDirectiontype.ToArray();
                    if (designDataArray.Length == 0) { designDataArray = null; }
                    direction0.Edit("directiontype", designDataArray, undoRedoActionsCache);
                }
            }
        }

        // * * * * * * * * * * * * * *
        // accents Functions
        // * * * * * * * * * * * * * *
        private void editorAccents(scorepartwisePartMeasure measureSelected, CursorPosition cursorPosition) {
            // Maps acentsSelected to one notations element from the matching dataWriter create
            // method. 0-20 and 34 each have their own method, 21-26 are fingerings "0" to "5", and
            // 27-32 are strings "1" to "6". Any value with no case, such as 33 or anything above
            // 34, leaves notationItem null, and that later selects removal.
            notations notationItem = null;

            if (acentsSelected == 0) {
                notationItem = dataWriter.createStaccato();
            }
            if (acentsSelected == 1) {
                notationItem = dataWriter.createStaccatissimo();
            }
            if (acentsSelected == 2) {
                notationItem = dataWriter.createAccent();
            }
            if (acentsSelected == 3) {
                notationItem = dataWriter.createAccentTenuto();
            }
            if (acentsSelected == 4) {
                notationItem = dataWriter.createAccentStaccato();
            }
            if (acentsSelected == 5) {
                notationItem = dataWriter.createAccentStaccatissimo();
            }
            if (acentsSelected == 6) {
                notationItem = dataWriter.createTenuto();
            }
            if (acentsSelected == 7) {
                notationItem = dataWriter.createDetachedLegato();
            }
            if (acentsSelected == 8) {
                notationItem = dataWriter.createSnapPizzicato();
            }
            if (acentsSelected == 9) {
                notationItem = dataWriter.createHarmonic();
            }
            if (acentsSelected == 10) {
                notationItem = dataWriter.createStrongAccent();
            }
            if (acentsSelected == 11) {
                notationItem = dataWriter.createStrongAccentTenuto();
            }
            if (acentsSelected == 12) {
                notationItem = dataWriter.createStrongAccentStaccato();
            }
            if (acentsSelected == 13) {
                notationItem = dataWriter.createStrongAccentStaccatissimo();
            }
            if (acentsSelected == 14) {
                notationItem = dataWriter.createBreathMark();
            }
            if (acentsSelected == 15) {
                notationItem = dataWriter.createUpBow();
            }
            if (acentsSelected == 16) {
                notationItem = dataWriter.createDownBow();
            }
            if (acentsSelected == 17) {
                notationItem = dataWriter.createStopped();
            }
            if (acentsSelected == 18) {
                notationItem = dataWriter.createDoubleTongue();
            }
            if (acentsSelected == 19) {
                notationItem = dataWriter.createTripleTongue();
            }
            if (acentsSelected == 20) {
                notationItem = dataWriter.createFermata(uprightinverted.upright);
            }
            if (acentsSelected == 21) {
                notationItem = dataWriter.createFingering("0");
            }
            if (acentsSelected == 22) {
                notationItem = dataWriter.createFingering("1");
            }
            if (acentsSelected == 23) {
                notationItem = dataWriter.createFingering("2");
            }
            if (acentsSelected == 24) {
                notationItem = dataWriter.createFingering("3");
            }
            if (acentsSelected == 25) {
                notationItem = dataWriter.createFingering("4");
            }
            if (acentsSelected == 26) {
                notationItem = dataWriter.createFingering("5");
            }
            if (acentsSelected == 27) {
                notationItem = dataWriter.createString("1");
            }
            if (acentsSelected == 28) {
                notationItem = dataWriter.createString("2");
            }
            if (acentsSelected == 29) {
                notationItem = dataWriter.createString("3");
            }
            if (acentsSelected == 30) {
                notationItem = dataWriter.createString("4");
            }
            if (acentsSelected == 31) {
                notationItem = dataWriter.createString("5");
            }
            if (acentsSelected == 32) {
                notationItem = dataWriter.createString("6");
            }
            if (acentsSelected == 34) {
                notationItem = dataWriter.createFermata(uprightinverted.inverted);
            }



            object[] items = measureSelected.Items;
            List<object> listItems = new List<object>(items);        //easier to add and remove objects into List

            // The mark goes on the first note in the voice range [StartIndexNote, EndIndexNote)
            // that is not a chord member and passes isNormalNote, and the loop stops there, so
            // only one note gets it. Chord members are skipped, so a chord carries the mark on its
            // first note.
            int voiceIndex = getVoiceIndex(cursorPosition);
            if (voiceIndex < cursorPosition.VoicePositions.Count) {
                for (int i = cursorPosition.VoicePositions[voiceIndex].StartIndexNote; i < cursorPosition.VoicePositions[voiceIndex].EndIndexNote; i++) {
                    if (i < listItems.Count) {
                        object obj = listItems[i];
                        if (obj.GetType() == typeof(note)) {
                            note note = (note)listItems[i];
                            if (notationItem != null && !note.hasChord() && dataReader.isNormalNote(note)) {
                                List<notations> listNotation = new List<notations>();
                                // The note's existing notations are copied. The new element is
                                // appended beside them, and the whole array is replaced through
                                // Edit.
                                if (note.notations != null) {
                                    listNotation = new List<notations>(note.notations);
                                }
                                listNotation.Add(notationItem);
                                note.Edit("notations", listNotation.ToArray(), undoRedoActionsCache);
                                break;
                            }
                        }
                    }
                }
            }

            // A non-negative choice with nothing to add means erase: marks near the saved click
            // are removed across the line of measures.
            if (notationItem == null && acentsSelected >= 0) {      //removing
                deleteAccentsByPosition(cursorPosition);
            }
        }

        /// <summary>
        /// Finds the line of measures around the cursor, using the NewLine flags of the first
        /// showable part. The start is the nearest measure at or before the cursor with NewLine
        /// set, or else the cursor measure. The end is the next measure after the cursor with
        /// NewLine set, or else the measure count. Example: NewLine on measures 4 and 8 with the
        /// cursor at 6 gives measures 4 to 7.
        /// </summary>
        private void deleteAccentsByPosition(CursorPosition cursorPosition) {
            List<scorepartwisePart> parts = scoreViewer.getShowableParts();
            if (parts.Count > 0) {
                scorepartwisePart part = parts[0];
                int indexMeasureStart = cursorPosition.IndexMeasure;
                int indexMeasureEnd = part.measure.Length;
                for (int i = cursorPosition.IndexMeasure; i >= 0; i--) {
                    scorepartwisePartMeasure measure = part.measure[i];
                    if (measure.NewLine == true) {
                        indexMeasureStart = i;
                        break;
                    }
                }
                for (int i = cursorPosition.IndexMeasure + 1; i < part.measure.Length; i++) {
                    scorepartwisePartMeasure measure = part.measure[i];
                    if (measure.NewLine == true) {
                        indexMeasureEnd = i;
                        break;
                    }
                }
                // Every showable part is checked for each measure in that range. A measure is
                // searched only when the saved x lies in its drawn span [X, X + width). The y test
                // is done per mark, so measures stacked at the same x are all tried.
                for (int j = indexMeasureStart; j < indexMeasureEnd; j++) {
                    foreach (scorepartwisePart partAux in parts) {
                        scorepartwisePartMeasure measureSelected = partAux.measure[j];
                        if (measureSelected.Items != null) {
                            if (changeCurPosXSaved >= measureSelected.X && changeCurPosXSaved < measureSelected.X + (float)measureSelected.width) {
                                object[] items = measureSelected.Items;
                                foreach (object item in items) {
                                    if (item.GetType() == typeof(note)) {
                                        note note = (note)item;
                                        removeNotationIfExistAccents(measureSelected, note);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes from note0 every articulation, technical mark or fermata drawn under the saved
        /// click. The base point is the measure's X, and its Y plus the offset of the note's staff,
        /// where Ystaffs is indexed by staff number - 1. Each mark adds its defaultx and subtracts
        /// its defaulty, so a positive defaulty is above the base. The hit width is two
        /// quarter-note widths; the vertical band depends on the kind of mark.
        /// </summary>
        private void removeNotationIfExistAccents(scorepartwisePartMeasure measureSelected, note note0) {
            decimal XPosition = (decimal)measureSelected.X;
            decimal YPosition = (decimal)measureSelected.Y + (decimal)measureSelected.Ystaffs[note0.getStaffN() - 1];

            List<notations> listNotations = new List<notations>();
            if (note0.notations != null) {
                listNotations = new List<notations>(note0.notations);
            }

            bool notationRemoved = false;
            decimal NOTE_WIDTH = (decimal)(scoreViewer.getGraphicsCalculator().getNEGRA_WIDTH() * 2);
            decimal NEGRA_WIDTH = (decimal)scoreViewer.getGraphicsCalculator().getNEGRA_WIDTH();
            // Each notations element of the note is scanned in turn, and its Items may hold
            // articulations or technical containers or a fermata.
            for (int i = 0; i < listNotations.Count; i++) {
                notations notation = listNotations[i];
                if (notation.Items != null) {
                    bool notationChanged = false;
                    List<object> listAccents = new List<object>();
                    if (notation.Items != null) {
                        listAccents = new List<object>(notation.Items);
                    }
                    for (int j = 0; j < listAccents.Count; j++) {
                        object accent = listAccents[j];
                        decimal accentX = XPosition;
                        decimal accentY = YPosition;
                        // An articulations container keeps its marks in parallel Items and
                        // ItemsElementName arrays, so a hit removes the same index from both.
                        if (accent.GetType() == typeof(articulations)) {
                            articulations articulations = (articulations)accent;
                            List<object> listArticulations = new List<object>();
                            if (articulations.Items != null) {
                                listArticulations = new List<object>(articulations.Items);
                            }
                            List<ItemsChoiceType4> listArticulationsTypes = new List<ItemsChoiceType4>();
                            if (articulations.ItemsElementName != null) {
                                listArticulationsTypes = new List<ItemsChoiceType4>(articulations.ItemsElementName);
                            }
                            bool changed = false;
                            for (int a = 0; a < listArticulations.Count; a++) {
                                object articulation = listArticulations[a];
                                // The position is reset for each mark. Kinds other than the three
                                // listed keep the base point.
                                accentX = XPosition;
                                accentY = YPosition;
                                if (articulation.GetType() == typeof(emptyplacement)) {
                                    emptyplacement obj = (emptyplacement)articulation;
                                    accentX += obj.defaultx;
                                    accentY -= obj.defaulty;
                                }
                                if (articulation.GetType() == typeof(breathmark)) {
                                    breathmark obj = (breathmark)articulation;
                                    accentX += obj.defaultx;
                                    accentY -= obj.defaulty;
                                }
                                if (articulation.GetType() == typeof(strongaccent)) {
                                    strongaccent obj = (strongaccent)articulation;
                                    accentX += obj.defaultx;
                                    accentY -= obj.defaulty;
                                }
                                // Articulation band: x in [ax, ax + NOTE_WIDTH], and y from half a
                                // quarter width above to a full width below. Example: measure at
                                // (200, 50), staff offset 0, defaultx 5 and defaulty 10 give (205,
                                // 40). With NEGRA_WIDTH 12 the click must lie at x 205 to 229 and
                                // y 34 to 52.
                                if (changeCurPosXSaved >= (float)accentX && changeCurPosXSaved <= (float)accentX + (float)NOTE_WIDTH) {
                                    if (changeCurPosYSaved >= (float)accentY - (float)NEGRA_WIDTH / 2 && changeCurPosYSaved <= (float)accentY + (float)NEGRA_WIDTH) {
                                        listArticulationsTypes.RemoveAt(a);
                                        listArticulations.RemoveAt(a);
                                        a--;
                                        changed = true;
                                    }
                                }
                            }
                            // Emptied lists are stored as null. When the articulations container
                            // is left empty, it is also taken out of the notation's items, and j--
                            // revisits that slot.
                            if (changed) {//remove
                                object[] newArticulationsArray = null;
                                ItemsChoiceType4[] newArticulationsTypesArray = null;
                                if (listArticulations.Count > 0) {
                                    newArticulationsArray = listArticulations.ToArray();
                                    newArticulationsTypesArray = listArticulationsTypes.ToArray();
                                }
                                articulations.Edit("Items", newArticulationsArray, undoRedoActionsCache);
                                articulations.Edit("ItemsElementName", newArticulationsTypesArray, undoRedoActionsCache);
                                if (newArticulationsArray == null) {   //remove accent
                                    listAccents.RemoveAt(j);
                                    j--;
                                    notationChanged = true;
                                }
                            }
                        }
                        else if (accent.GetType() == typeof(technical)) {
                            technical technical = (technical)accent;
                            List<object> listTechnical = new List<object>();
                            if (technical.Items != null) {
                                listTechnical = new List<object>(technical.Items);
                            }
                            List<ItemsChoiceType3> listTechnicalTypes = new List<ItemsChoiceType3>();
                            if (technical.ItemsElementName != null) {
                                listTechnicalTypes = new List<ItemsChoiceType3>(technical.ItemsElementName);
                            }
                            bool changed = false;
                            for (int a = 0; a < listTechnical.Count; a++) {
                                // Technical marks use a band half a quarter width above and a
                                // quarter width below. emptyplacement marks widen the upper side
                                // to one and a half widths.
                                decimal marginAbove = NEGRA_WIDTH / 2;
                                decimal marginBelow = NEGRA_WIDTH / 4;
                                object techinique = listTechnical[a];
                                accentX = XPosition;
                                accentY = YPosition;
                                if (techinique.GetType() == typeof(emptyplacement)) {
                                    marginAbove = NEGRA_WIDTH * 1.5M;
                                    emptyplacement obj = (emptyplacement)techinique;
                                    accentX += obj.defaultx;
                                    accentY -= obj.defaulty;
                                }
                                if (techinique.GetType() == typeof(harmonic)) {
                                    harmonic obj = (harmonic)techinique;
                                    accentX += obj.defaultx;
                                    accentY -= obj.defaulty;
                                }
                                if (techinique.GetType() == typeof(bend)) {
                                    bend obj = (bend)techinique;
                                    accentX += obj.defaultx;
                                    accentY -= obj.defaulty;
                                }
                                if (techinique.GetType() == typeof(@string)) {
                                    @string obj = (@string)techinique;
                                    accentX += obj.defaultx;
                                    accentY -= obj.defaulty;
                                }
                                if (techinique.GetType() == typeof(fingering)) {
                                    fingering obj = (fingering)techinique;
                                    accentX += obj.defaultx;
                                    accentY -= obj.defaulty;
                                }
                                if (changeCurPosXSaved >= (float)accentX && changeCurPosXSaved <= (float)accentX + (float)NOTE_WIDTH) {
                                    if (changeCurPosYSaved >= (float)accentY - (float)marginAbove && changeCurPosYSaved <= (float)accentY + (float)marginBelow) {
                                        listTechnical.RemoveAt(a);
                                        // The type list is trimmed only if it has that index, so a
                                        // shorter ItemsElementName does not throw here.
                                        if (a < listTechnicalTypes.Count) {
                                            listTechnicalTypes.RemoveAt(a);
                                        }
                                        a--;
                                        changed = true;
                                    }
                                }
                            }
                            // Same write-back as for articulations: both arrays become null when
                            // emptied, and an empty technical container leaves the notation.
                            if (changed) { //remove
                                object[] newTechnicalArray = null;
                                ItemsChoiceType3[] newTechnicalTypesArray = null;
                                if (listTechnical.Count > 0) {
                                    newTechnicalArray = listTechnical.ToArray();
                                    newTechnicalTypesArray = listTechnicalTypes.ToArray();
                                }
                                technical.Edit("Items", newTechnicalArray, undoRedoActionsCache);
                                technical.Edit("ItemsElementName", newTechnicalTypesArray, undoRedoActionsCache);
                                if (newTechnicalArray == null) {   //remove accent
                                    listAccents.RemoveAt(j);
                                    j--;
                                    notationChanged = true;
                                }
                            }
                        }
                        else if (accent.GetType() == typeof(fermata)) {
                            // A fermata is an item of the notation itself, so a hit removes it
                            // directly. Its band reaches 1.2 quarter widths above and one width
                            // below.
                            fermata fermata = (fermata)accent;
                            accentX += fermata.defaultx;
                            accentY -= fermata.defaulty;
                            if (changeCurPosXSaved >= (float)accentX && changeCurPosXSaved <= (float)accentX + (float)NOTE_WIDTH) {
                                if (changeCurPosYSaved >= (float)(accentY - NEGRA_WIDTH * 1.2M) && changeCurPosYSaved <= (float)accentY + (float)NEGRA_WIDTH) {
                                    listAccents.RemoveAt(j);
                                    j--;
                                    notationChanged = true;
                                }
                            }
                        }
                    }
                    // The notation's items are replaced once after the scan, with null when
                    // nothing is left.
                    if (notationChanged) {
                        object[] listAccentsArray = null;
                        if (listAccents.Count > 0) {
                            listAccentsArray = listAccents.ToArray();
                        }
                        notation.Edit("Items", listAccentsArray, undoRedoActionsCache);
                    }
                }
                // A notations element with null Items, whether emptied here or empty from the
                // start, is dropped from the note.
                if (notation.Items == null) {
                    notationRemoved = true;
                    listNotations.RemoveAt(i);
                    i--;
                }
            }
            // The note's notations array is replaced once, and set to null when no element
            // remains.
            if (notationRemoved) {
                notations[] notationsArray = null;
                if (listNotations.Count > 0) {
                    notationsArray = listNotations.ToArray();
                }
                note0.Edit("notations", notationsArray, undoRedoActionsCache);
            }
        }


        // * * * * * * * * * * * * * *
        // ornaments Functions
        // * * * * * * * * * * * * * *
        private void editorOrnaments(scorepartwisePartMeasure measureSelected, CursorPosition cursorPosition) {
            // Maps ornamentsSelected to a notations element. Values 0-11 are the createTrino,
            // createTurn and createInvertedTurn groups, each plain then sharp, natural and flat.
            // Values 12-15 are mordents with the yesno values shown, and 16-19 are createTremolo1
            // to createTremolo4. Values 20-22 build arpeggiates per note instead, and any other
            // value leaves notationToAdd null.
            notations notationToAdd = null;

            if (ornamentsSelected == 0) {
                notationToAdd = dataWriter.createTrino();
            }
            if (ornamentsSelected == 1) {
                notationToAdd = dataWriter.createTrino(accidentalvalue.sharp);
            }
            if (ornamentsSelected == 2) {
                notationToAdd = dataWriter.createTrino(accidentalvalue.natural);
            }
            if (ornamentsSelected == 3) {
                notationToAdd = dataWriter.createTrino(accidentalvalue.flat);
            }
            if (ornamentsSelected == 4) {
                notationToAdd = dataWriter.createTurn();
            }
            if (ornamentsSelected == 5) {
                notationToAdd = dataWriter.createTurn(accidentalvalue.sharp);
            }
            if (ornamentsSelected == 6) {
                notationToAdd = dataWriter.createTurn(accidentalvalue.natural);
            }
            if (ornamentsSelected == 7) {
                notationToAdd = dataWriter.createTurn(accidentalvalue.flat);
            }
            if (ornamentsSelected == 8) {
                notationToAdd = dataWriter.createInvertedTurn();
            }
            if (ornamentsSelected == 9) {
                notationToAdd = dataWriter.createInvertedTurn(accidentalvalue.sharp);
            }
            if (ornamentsSelected == 10) {
                notationToAdd = dataWriter.createInvertedTurn(accidentalvalue.natural);
            }
            if (ornamentsSelected == 11) {
                notationToAdd = dataWriter.createInvertedTurn(accidentalvalue.flat);
            }
            if (ornamentsSelected == 12) {
                notationToAdd = dataWriter.createMordent(yesno.no);
            }
            if (ornamentsSelected == 13) {
                notationToAdd = dataWriter.createMordent(yesno.yes);
            }
            if (ornamentsSelected == 14) {
                notationToAdd = dataWriter.createInvertedMordent(yesno.yes);
            }
            if (ornamentsSelected == 15) {
                notationToAdd = dataWriter.createInvertedMordent(yesno.no);
            }
            if (ornamentsSelected == 16) {
                notationToAdd = dataWriter.createTremolo1();
            }
            if (ornamentsSelected == 17) {
                notationToAdd = dataWriter.createTremolo2();
            }
            if (ornamentsSelected == 18) {
                notationToAdd = dataWriter.createTremolo3();
            }
            if (ornamentsSelected == 19) {
                notationToAdd = dataWriter.createTremolo4();
            }

            object[] items = measureSelected.Items;
            List<object> listItems = new List<object>(items);        //easier to add and remove objects into List

            if (ornamentsSelected >= 20 && ornamentsSelected <= 22) {   //arpeggiates
                // Every normal note in the voice range gets an arpeggiate, chord members included
                // and without stopping after the first. The direction comes from
                // getUpDown(ornamentsSelected).
                int voiceIndex = getVoiceIndex(cursorPosition);
                if (voiceIndex < cursorPosition.VoicePositions.Count) {
                    for (int i = cursorPosition.VoicePositions[voiceIndex].StartIndexNote; i < cursorPosition.VoicePositions[voiceIndex].EndIndexNote; i++) {
                        object obj = listItems[i];
                        if (obj.GetType() == typeof(note)) {
                            note note = (note)listItems[i];
                            if (dataReader.isNormalNote(note)) {
                                List<notations> listNotation = new List<notations>();
                                if (note.notations != null) {
                                    listNotation = new List<notations>(note.notations);
                                }
                                // A new arpeggiate is created for each note, so notes never share
                                // one object.
                                listNotation.Add(dataWriter.createArpegiate(getUpDown(ornamentsSelected)));
                                note.Edit("notations", listNotation.ToArray(), undoRedoActionsCache);
                            }
                        }
                    }
                }
            }
            else {                                                                     //ornaments
                // Other ornaments go only to the first non-chord normal note in the range, as in
                // editorAccents; notes beyond the item count are skipped.
                int voiceIndex = getVoiceIndex(cursorPosition);
                if (voiceIndex < cursorPosition.VoicePositions.Count) {
                    for (int i = cursorPosition.VoicePositions[voiceIndex].StartIndexNote; i < cursorPosition.VoicePositions[voiceIndex].EndIndexNote; i++) {
                        if (i < listItems.Count) {
                            object obj = listItems[i];
                            if (obj.GetType() == typeof(note)) {
                                note note = (note)listItems[i];
                                if (notationToAdd != null && !note.hasChord() && dataReader.isNormalNote(note)) {
                                    List<notations> listNotation = new List<notations>();
                                    if (note.notations != null) {
                                        listNotation = new List<notations>(note.notations);
                                    }
                                    // The list overload of removeNotationIfExistOrnaments is given
                                    // the copied list before the new ornament is appended.
                                    // Whatever it takes out of that list is left out of the array
                                    // written back.
                                    removeNotationIfExistOrnaments(listNotation, notationToAdd);
                                    listNotation.Add(notationToAdd);
                                    note.Edit("notations", listNotation.ToArray(), undoRedoActionsCache);
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Removal runs only for a non-negative choice outside 20-22 that produced nothing to
            // add.
            if (notationToAdd == null && ornamentsSelected >= 0 && (ornamentsSelected < 20 || ornamentsSelected > 22)) { //removing
                deleteOrnamentsByPosition(cursorPosition);
            }

        }

        /// <summary>
        /// Uses the same line search as deleteAccentsByPosition. It then calls the measure-and-note
        /// overload of removeNotationIfExistOrnaments for each note of every showable part's
        /// measure whose drawn span contains the saved x.
        /// </summary>
        private void deleteOrnamentsByPosition(CursorPosition cursorPosition) {
            List<scorepartwisePart> parts = scoreViewer.getShowableParts();
            if (parts.Count > 0) {
                scorepartwisePart part = parts[0];
                int indexMeasureStart = cursorPosition.IndexMeasure;
                int indexMeasureEnd = part.measure.Length;
                for (int i = cursorPosition.IndexMeasure; i >= 0; i--) {
                    scorepartwisePartMeasure measure = part.measure[i];
                    if (measure.NewLine == true) {
                        indexMeasureStart = i;
                        break;
                    }
                }
                for (int i = cursorPosition.IndexMeasure + 1; i < part.measure.Length; i++) {
                    scorepartwisePartMeasure measure = part.measure[i];
                    if (measure.NewLine == true) {
                        indexMeasureEnd = i;
                        break;
                    }
                }
                // Measures from indexMeasureStart up to, but not including, indexMeasureEnd are
                // visited in every showable part.
                for (int j = indexMeasureStart; j < indexMeasureEnd; j++) {
                    foreach (scorepartwisePart partAux in parts) {
                        scorepartwisePartMeasure measureSelected = partAux.measure[j];
                        if (measureSelected.Items != null) {
                            if (changeCurPosXSaved >= measureSelected.X && changeCurPosXSaved < measureSelected.X + (float)measureSelected.width) {
                                object[] items = measureSelected.Items;
                                foreach (object item in items) {
                                    if (item.GetType() == typeof(note)) {
                                        note note = (note)item;
                                        removeNotationIfExistOrnaments(measureSelected, note);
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
