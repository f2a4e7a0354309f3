/*
 * Edits the MusicXML object model of the score in place for several editor actions: deleting an
 * ornament or arpeggio that the saved cursor point hits, pruning notations that repeat an ornament
 * kind, adding repeat barlines or repeat-related directions to a measure, and inserting grace
 * notes at the cursor. Each routine copies a serialized array (measure Items, note notations,
 * notation or ornament Items) into a List, inserts or removes entries, and writes the result back
 * through Edit with the property name, the new array and undoRedoActionsCache. When a list ends up
 * empty, the code writes null rather than an empty array, and the enclosing level tests for null
 * to drop the now-empty container. The action is chosen by shared editor fields: repeatSelected
 * and graceSelected pick the symbol, changeCurPosXSaved and changeCurPosYSaved give the hit point,
 * and technicalPitch gates grace-note insertion.
 */
using WelteRix.musicxml;
using WelteRix.musicxmlUtilities;
using WelteRix.viewers;
using WelteRix.utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Schema;
using Xamarin.Forms;

namespace WelteRix.viewers{
    /*
     * This class is responsible for editing the Score, like adding/deleting a Note. 
    */
    public partial class ScoreEditor{

        // removes the ornament or arpeggio that lies
        // at the saved cursor position of the note
        private void removeNotationIfExistOrnaments(scorepartwisePartMeasure measureSelected, note note0){
            // Hit-tests each ornament item and arpeggio on note0 against the saved cursor point
            // and deletes those hit, cleaning up containers that become empty at each level:
            // ornament items, then the ornaments or arpeggiate entry in a notation, then the
            // notation in the note. Positions are the measure origin plus each element's default-x
            // and minus its default-y, not offsets from the note head. The Y origin adds the
            // offset of the note's staff, and getStaffN() is used 1-based, so staff 2 reads
            // Ystaffs[1].
            var measurePosX = measureSelected.X;
            var measurePosY = measureSelected.Y + (float)measureSelected.Ystaffs[note0.getStaffN()-1];
            
            // Working copy of the notations. Entries are removed from it while looping and the
            // whole array is written back once at the end, so note0.notations is left alone unless
            // setNote becomes true.
            var notations = new List<notations>();
            if(note0.notations != null){
                notations = new List<notations>(note0.notations);
            }
            // Set only when some notation ends with null Items and is dropped from the list;
            // ornament-level and notation-level edits are written back separately inside the loop.
            bool setNote = false;
            // Hit-box size used for every element tested here: twice the getNEGRA_WIDTH value, so
            // a width of 9 gives a box 18 units wide and 18 tall (the arpeggio box takes its
            // height from stick instead).
            decimal noteRadius = (decimal)(scoreViewer
                .getGraphicsCalculator().getNEGRA_WIDTH() * 2);
            // After a RemoveAt the index is stepped back so the element that slid into slot i is
            // still examined.
            for (int i = 0; i < notations.Count; i++) {
                var notation = notations[i];
                if(notation.Items != null){
                    // Set when this notation's item list changed, either because an ornaments
                    // entry ended with null Items or because an arpeggio was hit; it triggers the
                    // write-back of notation.Items after the inner loop.
                    bool isOrnament = false;
                    var items = new List<object>();
                    if(notation.Items != null){
                        items = new List<object>(notation.Items);
                    }
                    for (int j = 0; j < items.Count; j++){
                        var item = items[j];
                        // GetType() comparisons match the exact type only, so an instance of a
                        // derived class falls through every branch.
                        if (item.GetType() == typeof(ornaments)){
                            var ornament = (ornaments)item;

                            // Items and ItemsElementName are parallel arrays as used for
                            // XmlSerializer choice elements: entry k of the second names the
                            // element held in entry k of the first, so each removal below is
                            // applied to both at the same index.
                            var ornamentContextItems = new List<object>();
                            if(ornament.Items != null){
                                ornamentContextItems = new List<object>(ornament.Items);
                            }

                            var ornamentContextItemsElementName = new List<ItemsChoiceType2>();
                            if(ornament.ItemsElementName != null){
                                ornamentContextItemsElementName =
                                    new List<ItemsChoiceType2>(ornament.ItemsElementName);
                            }
                            // setOrnamentNote records that at least one item of this ornaments
                            // element was removed and both arrays must be written back;
                            // setNextAccidentalMarkNote carries over from the previous iteration
                            // whether that item was just removed.
                            bool setOrnamentNote = false;
                            bool setNextAccidentalMarkNote = false;

                            // Each item's position restarts from the measure origin. Only the
                            // listed ornament types adjust it; any other type that reaches the hit
                            // test (accidentalmark never does) is tested at the bare measure
                            // origin.
                            for (int k = 0; k < ornamentContextItems.Count; k++) {
                                // Extra width added to the right edge of the hit box. It stays 0
                                // except for a mordent whose long is specified and casts to 0,
                                // where it becomes half of noteRadius.
                                decimal relativeYTooHighAccidental = 0; 
                                // Set when the current item is removed by the hit test; copied
                                // into setNextAccidentalMarkNote at the end of the iteration so
                                // the following item is treated as an accidental mark belonging to
                                // it.
                                bool isAccidental = false;
                                decimal ornamentX = (decimal)measurePosX;
                                decimal ornamentY = (decimal)measurePosY;
                                if (ornamentContextItems[k].GetType() ==
                                    typeof(horizontalturn)){
                                    var temp = (horizontalturn)ornamentContextItems[k];
                                    // Each type adds its default-x to X and subtracts its
                                    // default-y from Y, so a positive default-y moves the box
                                    // toward smaller Y.
                                    ornamentX += temp.defaultx;
                                    // For a horizontal turn the box bottom is shifted by half of
                                    // noteRadius. With origin Y 100, default-y 30 and noteRadius
                                    // 18, the result is 100 - (30 - 9) = 79, so the box covers y
                                    // from 61 to 79.
                                    ornamentY -= temp.defaulty - noteRadius/2;
                                }
                                if (ornamentContextItems[k].GetType() ==
                                    typeof(mordent)){
                                    var temp = (mordent)ornamentContextItems[k];
                                    ornamentX += temp.defaultx;
                                    ornamentY -= temp.defaulty;
                                    // The extra width applies only when long is present and its
                                    // enum value is 0; an absent long leaves the standard box.
                                    if (temp.longSpecified){
                                        if((int)temp.@long == 0){
                                            relativeYTooHighAccidental = noteRadius/2;
                                        }
                                    }
                                }
                                if (ornamentContextItems[k].GetType() ==
                                    typeof(emptyplacement)){
                                    var temp = (emptyplacement)ornamentContextItems[k];
                                    ornamentX += temp.defaultx;
                                    ornamentY -= temp.defaulty;
                                }
                                if (ornamentContextItems[k].GetType() ==
                                    typeof(emptytrillsound)){
                                    var temp = (emptytrillsound)ornamentContextItems[k];
                                    ornamentX += temp.defaultx;
                                    ornamentY -= temp.defaulty;
                                }
                                if (ornamentContextItems[k].GetType() ==
                                    typeof(tremolo)){
                                    var temp = (tremolo)ornamentContextItems[k];
                                    ornamentX += temp.defaultx;
                                    ornamentY -= temp.defaulty;
                                }
                                if (ornamentContextItems[k].GetType() ==
                                    typeof(wavyline)){
                                    var temp = (wavyline)ornamentContextItems[k];
                                    ornamentX += temp.defaultx;
                                    ornamentY -= temp.defaulty;
                                }
                                // Directly after a removed item, an accidentalmark is removed with
                                // it, and the flag then clears because isAccidental stays false.
                                // If that next item is not an accidentalmark, it gets no hit test
                                // in this pass. An accidentalmark is otherwise never hit-tested,
                                // so it only disappears together with the item before it.
                                if(setNextAccidentalMarkNote){
                                    if(ornamentContextItems[k].GetType() ==
                                        typeof(accidentalmark)){
                                        ornamentContextItems.RemoveAt(k);
                                        // The bounds check covers an ItemsElementName shorter than
                                        // Items; in that case only the Items entry is removed.
                                        if(k < ornamentContextItemsElementName.Count){
                                            ornamentContextItemsElementName.RemoveAt(k);
                                        }
                                        // Stepping k back makes the item that moved into slot k
                                        // the next one processed.
                                        k--;
                                    }
                                }else if(ornamentContextItems[k].GetType() != typeof(accidentalmark)){
                                    // The hit box is inclusive on all sides: x from ornamentX to
                                    // ornamentX + noteRadius + extra width, and y from ornamentY -
                                    // noteRadius up to ornamentY. With ornamentX 50, ornamentY 79
                                    // and noteRadius 18, a cursor at (60, 70) hits and one at (60,
                                    // 80) misses.
                                    if(changeCurPosXSaved >= (float)ornamentX &&
                                        changeCurPosXSaved <= (float)(ornamentX + noteRadius + relativeYTooHighAccidental) &&
                                        changeCurPosYSaved >= (float)(ornamentY - noteRadius) &&
                                        changeCurPosYSaved <= (float)ornamentY){
                                        ornamentContextItems.RemoveAt(k);
                                        if(k < ornamentContextItemsElementName.Count){
                                            ornamentContextItemsElementName.RemoveAt(k);
                                        }
                                        k--;
                                        setOrnamentNote = true;
                                        // Marks the removal so that an accidentalmark directly
                                        // following this item is deleted in the next iteration.
                                        isAccidental = true;
                                    }
                                }
                                setNextAccidentalMarkNote = isAccidental;
                            }
                            // writing the remaining items back to the ornament
                            if(setOrnamentNote){
                                // Null instead of an empty array when nothing is left; the null
                                // check on ornament.Items below relies on it to drop the whole
                                // ornaments entry.
                                object[] ornamentContextItemsArray = null;
                                ItemsChoiceType2[] ornamentContextItemsElementsNameArray = null;
                                if(ornamentContextItems.Count > 0){
                                    ornamentContextItemsArray = ornamentContextItems.ToArray();
                                    ornamentContextItemsElementsNameArray = ornamentContextItemsElementName
                                        .ToArray();
                                }
                                // Both parallel arrays are rewritten through Edit with
                                // undoRedoActionsCache, Items first and ItemsElementName second,
                                // so they stay the same length.
                                ornament.Edit("Items", ornamentContextItemsArray, undoRedoActionsCache);
                                ornament.Edit("ItemsElementName",
                                    ornamentContextItemsElementsNameArray, undoRedoActionsCache);
                            }
                            // Any ornaments entry whose Items is null here, whether emptied above
                            // or null from the start, is removed from the notation's item list.
                            if(ornament.Items == null){
                                items.RemoveAt(j);
                                j--;
                                isOrnament = true;
                            }
                        }else if (item.GetType() == typeof(arpeggiate)){
                            // An arpeggio is hit when the cursor lies within noteRadius to the
                            // right of its default position and within stick above it. For
                            // example, calculatedY 120 and stick 40 accept y from 80 to 120. A hit
                            // removes the whole arpeggiate entry.
                            var arpeggiate0 = (arpeggiate)item;
                            decimal calculatedX = (decimal)measurePosX;
                            decimal calculatedY = (decimal)measurePosY;
                            calculatedX += arpeggiate0.defaultx;
                            calculatedY -= arpeggiate0.defaulty;
                            if(changeCurPosXSaved >= (float)calculatedX &&
                                changeCurPosXSaved <= (float)(calculatedX + noteRadius) &&
                                changeCurPosYSaved >= (float)(calculatedY - (decimal)arpeggiate0.stick) &&
                                changeCurPosYSaved <= (float)calculatedY){
                                
                                items.RemoveAt(j);
                                j--;
                                isOrnament = true;

                            }
                        }
                    } 
                    // Written back only if an entry was removed; null when empty so that the check
                    // below drops this notation.
                    if(isOrnament){
                        object[] itemsArray = null;
                        if(items.Count > 0){
                            itemsArray = items.ToArray();
                        }
                        notation.Edit("Items", itemsArray, undoRedoActionsCache);
                    }
                }

                // A notation with null Items, either emptied above or already null, is removed
                // from the note's list and flags the final write-back.
                if(notation.Items == null){
                    setNote = true;
                    notations.RemoveAt(i);
                    i--;
                }
            }
            
            // Null again stands for no notations left, so the note ends with no notations array
            // instead of an empty one.
            if(setNote){
                notations[] notationsArray = null;
                if(notations.Count > 0){
                    notationsArray = notations.ToArray();
                }
                note0.Edit("notations", notationsArray, undoRedoActionsCache);
            }
        }
        // User should not be able to place 
        // two Notations like Turns together.
        // this checks the type of the notations
        private void removeNotationIfExistOrnaments(List<notations> listNotations,notations notation0){
            for (int i = 0; i < listNotations.Count; i++) {
                
                var notation = listNotations[i];

                // A notation matching notation0 in any one kind is removed, and i is stepped back
                // so the element shifted into slot i is examined next.
                if(dataReader.hasTremolo(notation) && dataReader.hasTremolo(notation0)){
                    listNotations.RemoveAt(i);
                    i--;
                }else if(dataReader.hasMordent(notation) && dataReader.hasMordent(notation0)){
                    listNotations.RemoveAt(i);
                    i--;
                }else if(dataReader.hasTrino(notation) && dataReader.hasTrino(notation0)){
                    listNotations.RemoveAt(i);
                    i--; 
                }else if(dataReader.hasTurn(notation) && dataReader.hasTurn(notation0)){
                    listNotations.RemoveAt(i);
                    i--; 
                }
            }
        }

        // this methods adds depeding the selected 
        // repeat symbol a barline or direction
        // to the measure
        private void editorRepeat(int indexMeasure){
            // Forward repeat: a heavy-light barline at the left location carrying a forward
            // repeat, added to each part.
            if(repeatSelected == 0){
                for (int i = 0; i < scoreViewer.getScore().part.Length; i++) {
                    scorepartwisePart part = scoreViewer.getScore().part[i];
                    scorepartwisePartMeasure measure = part.measure[indexMeasure];
                    
                    barline barline0 = null;
                    // The search keeps the last barline with a forward repeat; only whether one
                    // exists matters.
                    for (int j = 0; j < measure.Items.Length; j++) {
                        if(measure.Items[j].GetType() == typeof(barline)){
                            var barline1 = (barline)measure.Items[j];
                            if(barline1.repeat != null){
                                if(barline1.repeat.direction == backwardforward.forward){
                                    barline0 = (barline)measure.Items[j];
                                }
                            }
                        }
                    }

                    if(barline0 == null){
                        barline0 = new barline();
                        barline0.location = rightleftmiddle.left;
                        barstylecolor barStyleColor = new barstylecolor();
                        barStyleColor.Value = barstyle.heavylight;
                        barline0.barstyle = barStyleColor;
                        repeat repeat0 = new repeat();
                        repeat0.direction = backwardforward.forward;
                        barline0.repeat = repeat0;

                        // j ends one past the first note in the measure, so items [attributes,
                        // note, note] give an insert index of 2; with no note, j equals Count and
                        // the barline is appended.
                        int j = 0;
                        var items0 = new List<object>(measure.Items);
                        for (int k = 0; k < items0.Count; k++)
                        {
                            j++;
                            if(items0[k].GetType() == typeof(note)){
                                break;
                            }
                        }
                        items0.Insert(j, barline0);
                        // The new array replaces Items through Edit with undoRedoActionsCache.
                        // Measures that already hold a forward repeat barline are left as they
                        // are.
                        measure.Edit("Items", items0.ToArray(), undoRedoActionsCache);
                    }
                }
            }

            // Backward repeat: a light-heavy barline at the right location carrying a backward
            // repeat, appended at the end of each part's measure.
            if(repeatSelected == 1){
                for (int i = 0; i < scoreViewer.getScore().part.Length; i++) {
                    scorepartwisePart part = scoreViewer.getScore().part[i];
                    scorepartwisePartMeasure measure = part.measure[indexMeasure];
                    
                    barline barline0 = null;
                    for (int j = 0; j < measure.Items.Length; j++) {
                        if(measure.Items[j].GetType() == typeof(barline)){
                            var barline1 = (barline)measure.Items[j];
                            if(barline1.repeat != null){
                                if(barline1.repeat.direction == backwardforward.backward){
                                    barline0 = (barline)measure.Items[j];
                                }
                            }
                        }
                    }

                    if(barline0 == null){
                        barline0 = new barline();
                        barline0.location = rightleftmiddle.right;
                        barstylecolor barStyleColor = new barstylecolor();
                        barStyleColor.Value = barstyle.lightheavy;
                        barline0.barstyle = barStyleColor;
                        repeat repeat0 = new repeat();
                        repeat0.direction = backwardforward.backward;
                        barline0.repeat = repeat0;
                        
                        // barline is supposed to be the last inserted 
                        // (always only 1 allowed per measure)
                        var items0 = new List<object>(measure.Items);
                        items0.Add(barline0);
                        measure.Edit("Items", items0.ToArray(), undoRedoActionsCache);
                    }
                }
            }

            // Light-heavy right barline without a repeat. Its presence check looks for a barline
            // with a backward repeat, so a measure holding one gets nothing added.
            if(repeatSelected == 2){
                for (int i = 0; i < scoreViewer.getScore().part.Length; i++) {
                    scorepartwisePart part = scoreViewer.getScore().part[i];
                    scorepartwisePartMeasure measure = part.measure[indexMeasure];
                    
                    barline barline0 = null;
                    for (int j = 0; j < measure.Items.Length; j++) {
                        if(measure.Items[j].GetType() == typeof(barline)){
                            var barline1 = (barline)measure.Items[j];
                            if(barline1.repeat != null){
                                if(barline1.repeat.direction == backwardforward.backward){
                                    barline0 = (barline)measure.Items[j];
                                }
                            }
                        }
                    }

                    if(barline0 == null){
                        barline0 = new barline();
                        barline0.location = rightleftmiddle.right;
                        barstylecolor barStyleColor = new barstylecolor();
                        barStyleColor.Value = barstyle.lightheavy;
                        barline0.barstyle = barStyleColor;
                        
                        // barline is supposed to be the last inserted 
                        // (always only 1 allowed per measure)
                        var items0 = new List<object>(measure.Items);
                        items0.Add(barline0);
                        measure.Edit("Items", items0.ToArray(), undoRedoActionsCache);
                    }
                }
            }

            // Light-light right barline without a repeat, guarded by the same backward-repeat
            // check as case 2.
            if(repeatSelected == 3){
                for (int i = 0; i < scoreViewer.getScore().part.Length; i++) {
                    scorepartwisePart part = scoreViewer.getScore().part[i];
                    scorepartwisePartMeasure measure = part.measure[indexMeasure];
                    
                    barline barline0 = null;
                    for (int j = 0; j < measure.Items.Length; j++) {
                        if(measure.Items[j].GetType() == typeof(barline)){
                            var barline1 = (barline)measure.Items[j];
                            if(barline1.repeat != null){
                                if(barline1.repeat.direction == backwardforward.backward){
                                    barline0 = (barline)measure.Items[j];
                                }
                            }
                        }
                    }

                    if(barline0 == null){
                        barline0 = new barline();
                        barline0.location = rightleftmiddle.right;
                        barstylecolor barStyleColor = new barstylecolor();
                        barStyleColor.Value = barstyle.lightlight;
                        barline0.barstyle = barStyleColor;
                        
                        // barline is supposed to be the last inserted 
                        // (always only 1 allowed per measure)
                        var items0 = new List<object>(measure.Items);
                        items0.Add(barline0);
                        measure.Edit("Items", items0.ToArray(), undoRedoActionsCache);
                    }
                }
            }

            // Segno: only part 0 is changed, and nothing happens when the score has no parts.
            if(repeatSelected == 4){
                if(scoreViewer.getScore().part.Length != 0){
                    scorepartwisePart part = scoreViewer.getScore().part[0];
                    scorepartwisePartMeasure measure = part.measure[indexMeasure];
                    
                    direction direction0 = null;
                    // A direction counts as a segno if any of its direction types lists segno in
                    // ItemsElementName. directiontype and each ItemsElementName must be non-null
                    // for this scan.
                    for (int j = 0; j < measure.Items.Length; j++) {
                        if(measure.Items[j].GetType() == typeof(direction)){
                            var direction1 = (direction)measure.Items[j];
                            for (int k = 0; k < direction1.directiontype.Length; k++) {
                                for (int l = 0; l < direction1.directiontype[k].ItemsElementName.Length; l++) {
                                    if(direction1.directiontype[k].ItemsElementName[l] == ItemsChoiceType7.segno){
                                        direction0 = (direction)measure.Items[j];
                                    }
                                }
                            }
                        }
                    }

                    if(direction0 == null){
                        direction0 = dataWriter.createSegno();
                        

                        var items0 = new List<object>(measure.Items);
                        // The segno direction is inserted at index 0, ahead of every other item in
                        // the measure.
                        items0.Insert(0, direction0);
                        measure.Edit("Items", items0.ToArray(), undoRedoActionsCache);
                    }
                }
            }

            // Coda: same lookup as segno but for the coda element, and the new direction also goes
            // to index 0.
            if(repeatSelected == 5){
                if(scoreViewer.getScore().part.Length != 0){
                    scorepartwisePart part = scoreViewer.getScore().part[0];
                    scorepartwisePartMeasure measure = part.measure[indexMeasure];
                    
                    direction direction0 = null;
                    for (int j = 0; j < measure.Items.Length; j++) {
                        if(measure.Items[j].GetType() == typeof(direction)){
                            var direction1 = (direction)measure.Items[j];
                            for (int k = 0; k < direction1.directiontype.Length; k++) {
                                for (int l = 0; l < direction1.directiontype[k].ItemsElementName.Length; l++) {
                                    if(direction1.directiontype[k].ItemsElementName[l] == ItemsChoiceType7.coda){
                                        direction0 = (direction)measure.Items[j];
                                    }
                                }
                            }
                        }
                    }

                    if(direction0 == null){
                        direction0 = dataWriter.createCoda();
                        

                        var items0 = new List<object>(measure.Items);
                        items0.Insert(0, direction0);
                        measure.Edit("Items", items0.ToArray(), undoRedoActionsCache);
                    }
                }
            }

            // Case 6 appends the direction built by dataWriter.createToCoda. Its check matches any
            // direction containing a words element, and cases 7 to 13 use the same check, so a
            // measure already holding any such words direction receives none of these marks.
            if(repeatSelected == 6){
                if(scoreViewer.getScore().part.Length != 0){
                    scorepartwisePart part = scoreViewer.getScore().part[0];
                    scorepartwisePartMeasure measure = part.measure[indexMeasure];
                    
                    direction direction0 = null;
                    for (int j = 0; j < measure.Items.Length; j++) {
                        if(measure.Items[j].GetType() == typeof(direction)){
                            var direction1 = (direction)measure.Items[j];
                            for (int k = 0; k < direction1.directiontype.Length; k++) {
                                for (int l = 0; l < direction1.directiontype[k].ItemsElementName.Length; l++) {
                                    if(direction1.directiontype[k].ItemsElementName[l] == ItemsChoiceType7.words){
                                        direction0 = (direction)measure.Items[j];
                                    }
                                }
                            }
                        }
                    }

                    if(direction0 == null){
                        direction0 = dataWriter.createToCoda();
                        

                        var items0 = new List<object>(measure.Items);
                        // Appended after all existing items, unlike segno and coda, which are
                        // placed first.
                        items0.Add(direction0);
                        measure.Edit("Items", items0.ToArray(), undoRedoActionsCache);
                    }
                }
            }

            // Direction built by dataWriter.createFine, appended at the end of the first part's
            // measure.
            if(repeatSelected == 7){
                if(scoreViewer.getScore().part.Length != 0){
                    scorepartwisePart part = scoreViewer.getScore().part[0];
                    scorepartwisePartMeasure measure = part.measure[indexMeasure];
                    
                    direction direction0 = null;
                    for (int j = 0; j < measure.Items.Length; j++) {
                        if(measure.Items[j].GetType() == typeof(direction)){
                            var direction1 = (direction)measure.Items[j];
                            for (int k = 0; k < direction1.directiontype.Length; k++) {
                                for (int l = 0; l < direction1.directiontype[k].ItemsElementName.Length; l++) {
                                    if(direction1.directiontype[k].ItemsElementName[l] == ItemsChoiceType7.words){
                                        direction0 = (direction)measure.Items[j];
                                    }

                                }
                            }
                        }
                    }

                    if(direction0 == null){
                        direction0 = dataWriter.createFine();
                        

                        var items0 = new List<object>(measure.Items);
                        items0.Add(direction0);
                        measure.Edit("Items", items0.ToArray(), undoRedoActionsCache);
                    }
                }
            }

            // Direction built by dataWriter.createDC, appended at the end under the same words
            // check.
            if(repeatSelected == 8){
                if(scoreViewer.getScore().part.Length != 0){
                    scorepartwisePart part = scoreViewer.getScore().part[0];
                    scorepartwisePartMeasure measure = part.measure[indexMeasure];
                    
                    direction direction0 = null;
                    for (int j = 0; j < measure.Items.Length; j++) {
                        if(measure.Items[j].GetType() == typeof(direction)){
                            var direction1 = (direction)measure.Items[j];
                            for (int k = 0; k < direction1.directiontype.Length; k++) {
                                for (int l = 0; l < direction1.directiontype[k].ItemsElementName.Length; l++) {
                                    if(direction1.directiontype[k].ItemsElementName[l] == ItemsChoiceType7.words){
                                        direction0 = (direction)measure.Items[j];
                                    }
                                }
                            }
                        }
                    }

                    if(direction0 == null){
                        direction0 = dataWriter.createDC();
                        

                        var items0 = new List<object>(measure.Items);
                        items0.Add(direction0);
                        measure.Edit("Items", items0.ToArray(), undoRedoActionsCache);
                    }
                }
            }

            
            // Direction built by dataWriter.createDS, appended at the end under the same words
            // check.
            if(repeatSelected == 9){
                if(scoreViewer.getScore().part.Length != 0){
                    scorepartwisePart part = scoreViewer.getScore().part[0];
                    scorepartwisePartMeasure measure = part.measure[indexMeasure];
                    
                    direction direction0 = null;
                    for (int j = 0; j < measure.Items.Length; j++) {
                        if(measure.Items[j].GetType() == typeof(direction)){
                            var direction1 = (direction)measure.Items[j];
                            for (int k = 0; k < direction1.directiontype.Length; k++) {
                                for (int l = 0; l < direction1.directiontype[k].ItemsElementName.Length; l++) {
                                    if(direction1.directiontype[k].ItemsElementName[l] == ItemsChoiceType7.words){
                                        direction0 = (direction)measure.Items[j];
                                    }
                                }
                            }
                        }
                    }

                    if(direction0 == null){
                        direction0 = dataWriter.createDS();
                        

                        var items0 = new List<object>(measure.Items);
                        items0.Add(direction0);
                        measure.Edit("Items", items0.ToArray(), undoRedoActionsCache);
                    }
                }
            }

            // Direction built by dataWriter.createDCAlFine, appended at the end under the same
            // words check.
            if(repeatSelected == 10){
                if(scoreViewer.getScore().part.Length != 0){
                    scorepartwisePart part = scoreViewer.getScore().part[0];
                    scorepartwisePartMeasure measure = part.measure[indexMeasure];
                    
                    direction direction0 = null;
                    for (int j = 0; j < measure.Items.Length; j++) {
                        if(measure.Items[j].GetType() == typeof(direction)){
                            var direction1 = (direction)measure.Items[j];
                            for (int k = 0; k < direction1.directiontype.Length; k++) {
                                for (int l = 0; l < direction1.directiontype[k].ItemsElementName.Length; l++) {
                                    if(direction1.directiontype[k].ItemsElementName[l] == ItemsChoiceType7.words){
                                        direction0 = (direction)measure.Items[j];
                                    }
                                }
                            }
                        }
                    }

                    if(direction0 == null){
                        direction0 = dataWriter.createDCAlFine();
                        

                        var items0 = new List<object>(measure.Items);
                        items0.Add(direction0);
                        measure.Edit("Items", items0.ToArray(), undoRedoActionsCache);
                    }
                }
            }

            // Direction built by dataWriter.createDSAlFine, appended at the end under the same
            // words check.
            if(repeatSelected == 11){
                if(scoreViewer.getScore().part.Length != 0){
                    scorepartwisePart part = scoreViewer.getScore().part[0];
                    scorepartwisePartMeasure measure = part.measure[indexMeasure];
                    
                    direction direction0 = null;
                    for (int j = 0; j < measure.Items.Length; j++) {
                        if(measure.Items[j].GetType() == typeof(direction)){
                            var direction1 = (direction)measure.Items[j];
                            for (int k = 0; k < direction1.directiontype.Length; k++) {
                                for (int l = 0; l < direction1.directiontype[k].ItemsElementName.Length; l++) {
                                    if(direction1.directiontype[k].ItemsElementName[l] == ItemsChoiceType7.words){
                                        direction0 = (direction)measure.Items[j];
                                    }
                                }
                            }
                        }
                    }

                    if(direction0 == null){
                        direction0 = dataWriter.createDSAlFine();
                        

                        var items0 = new List<object>(measure.Items);
                        items0.Add(direction0);
                        measure.Edit("Items", items0.ToArray(), undoRedoActionsCache);
                    }
                }
            }

            // Direction built by dataWriter.createDCAlCoda, appended at the end under the same
            // words check.
            if(repeatSelected == 12){
                if(scoreViewer.getScore().part.Length != 0){
                    scorepartwisePart part = scoreViewer.getScore().part[0];
                    scorepartwisePartMeasure measure = part.measure[indexMeasure];
                    
                    direction direction0 = null;
                    for (int j = 0; j < measure.Items.Length; j++) {
                        if(measure.Items[j].GetType() == typeof(direction)){
                            var direction1 = (direction)measure.Items[j];
                            for (int k = 0; k < direction1.directiontype.Length; k++) {
                                for (int l = 0; l < direction1.directiontype[k].ItemsElementName.Length; l++) {
                                    if(direction1.directiontype[k].ItemsElementName[l] == ItemsChoiceType7.words){
                                        direction0 = (direction)measure.Items[j];
                                    }
                                }
                            }
                        }
                    }

                    if(direction0 == null){
                        direction0 = dataWriter.createDCAlCoda();
                        

                        var items0 = new List<object>(measure.Items);
                        items0.Add(direction0);
                        measure.Edit("Items", items0.ToArray(), undoRedoActionsCache);
                    }
                }
            }

            // Direction built by dataWriter.createDSAlCoda, appended at the end under the same
            // words check.
            if(repeatSelected == 13){
                if(scoreViewer.getScore().part.Length != 0){
                    scorepartwisePart part = scoreViewer.getScore().part[0];
                    scorepartwisePartMeasure measure = part.measure[indexMeasure];
                    
                    direction direction0 = null;
                    for (int j = 0; j < measure.Items.Length; j++) {
                        if(measure.Items[j].GetType() == typeof(direction)){
                            var direction1 = (direction)measure.Items[j];
                            for (int k = 0; k < direction1.directiontype.Length; k++) {
                                for (int l = 0; l < direction1.directiontype[k].ItemsElementName.Length; l++) {
                                    if(direction1.directiontype[k].ItemsElementName[l] == ItemsChoiceType7.words){
                                        direction0 = (direction)measure.Items[j];
                                    }
                                }
                            }
                        }
                    }

                    if(direction0 == null){
                        direction0 = dataWriter.createDSAlCoda();
                        

                        var items0 = new List<object>(measure.Items);
                        items0.Add(direction0);
                        measure.Edit("Items", items0.ToArray(), undoRedoActionsCache);
                    }
                }
            }

            // Deletion is delegated to deleteRepeatSymbols; indexMeasure is not passed to it.
            if(repeatSelected == 14){
                deleteRepeatSymbols();
            }
        }


        // this methods adds depeding the selected 
        // grace Note to the correct note
        private void editorGrace(scorepartwisePartMeasure curSelectedMeasure,
            CursorPosition cursorPosition, int yEditor){
           
            // Inserts one grace note into the cursor's measure when technicalPitch is null and the
            // cursor maps to a pitch. Cases 0 to 4 insert at the voice's StartIndexNote and cases
            // 5 to 7 at its EndIndexNote; they differ only in note type and the boolean passed to
            // createGraceNote, which is true only in case 0. setNote records whether Items must be
            // written back.
            bool setNote = false;
            // Copy of the measure items. The List constructor throws ArgumentNullException if
            // Items is null.
            var items0 = new List<object>(curSelectedMeasure
                .Items);
            // With technicalPitch set, no grace note is added, but case 8 below still runs.
            if(technicalPitch == null){
                // The cursor position and yEditor are turned into a semitone value, then into a
                // pitch object. A null pitch means no note is inserted.
                int newSemitone = getPitch(cursorPosition,
                        yEditor);
                var pitch0 = dataWriter.getPitchIntInv(newSemitone);
                if(pitch0 != null){
                    if(graceSelected == 0){
                        note graceNote = dataWriter.createGraceNote(pitch0,
                            notetypevalue.eighth,true);
                        // The staff is stored as a string, so cursor staff 2 becomes "2".
                        graceNote.staff = cursorPosition.Staff+"";
                        // The insert index comes from the voice entry chosen by getVoiceIndex.
                        // List.Insert accepts an index equal to Count (append) and throws
                        // ArgumentOutOfRangeException beyond it.
                        items0.Insert(cursorPosition.VoicePositions[getVoiceIndex(cursorPosition)].StartIndexNote, graceNote);
                        setNote = true;
                    }
                    if(graceSelected == 1){
                        note graceNote = dataWriter.createGraceNote(pitch0,
                            notetypevalue.eighth,false);
                        graceNote.staff = cursorPosition.Staff+"";
                        items0.Insert(cursorPosition.VoicePositions[getVoiceIndex(cursorPosition)].StartIndexNote, graceNote);
                        setNote = true;
                    }
                    if(graceSelected == 2){
                        note graceNote = dataWriter.createGraceNote(pitch0,
                            notetypevalue.quarter,false);
                        graceNote.staff = cursorPosition.Staff+"";
                        items0.Insert(cursorPosition.VoicePositions[getVoiceIndex(cursorPosition)].StartIndexNote, graceNote);
                        setNote = true;
                    }
                    if(graceSelected == 3){
                        note graceNote = dataWriter.createGraceNote(pitch0,
                            notetypevalue.Item16th,false);
                        graceNote.staff = cursorPosition.Staff+"";
                        items0.Insert(cursorPosition.VoicePositions[getVoiceIndex(cursorPosition)].StartIndexNote, graceNote);
                        setNote = true;
                    }
                    if(graceSelected == 4){
                        note graceNote = dataWriter.createGraceNote(pitch0,
                            notetypevalue.Item32nd,false);
                        graceNote.staff = cursorPosition.Staff+"";
                        items0.Insert(cursorPosition.VoicePositions[getVoiceIndex(cursorPosition)].StartIndexNote, graceNote);
                        setNote = true;
                    }

                    if(graceSelected == 5){
                        note graceNote = dataWriter.createGraceNote(pitch0,
                            notetypevalue.eighth,false);
                        graceNote.staff = cursorPosition.Staff+"";
                        // Cases 5 to 7 insert at EndIndexNote instead of StartIndexNote of the
                        // same voice entry.
                        items0.Insert(cursorPosition.VoicePositions[getVoiceIndex(cursorPosition)].EndIndexNote, graceNote);
                        setNote = true;
                    }
                    if(graceSelected == 6){
                        note graceNote = dataWriter.createGraceNote(pitch0,
                            notetypevalue.Item16th,false);
                        graceNote.staff = cursorPosition.Staff+"";
                        items0.Insert(cursorPosition.VoicePositions[getVoiceIndex(cursorPosition)].EndIndexNote, graceNote);
                        setNote = true;
                    }
                    if(graceSelected == 7){
                        note graceNote = dataWriter.createGraceNote(pitch0,
                            notetypevalue.Item32nd,false);
                        graceNote.staff = cursorPosition.Staff+"";
                        items0.Insert(cursorPosition.VoicePositions[getVoiceIndex(cursorPosition)].EndIndexNote, graceNote);
                        setNote = true;
                    }
                }
            }  
            
            // A single Edit writes the updated item array back with undoRedoActionsCache; nothing
            // is written when no case matched or the pitch was null.
            if(setNote){
                curSelectedMeasure
                    .Edit("Items", items0.ToArray(),
                    undoRedoActionsCache);
            }

            // Case 8 removes grace notes through deleteGraceNotes, independent of technicalPitch
            // and of the insertion above.
            if(graceSelected == 8){
                deleteGraceNotes(cursorPosition, curSelectedMeasure, yEditor);
            }
        }
    }
}
