using System;
using System.Collections.Generic;
using WelteRix.midiTools;
using WelteRix.musicxml;
using WelteRix.musicxmlUtilities;
using WelteRix.utilities;

namespace WelteRix.viewers
{
    public partial class ScoreEditor
    {

        /*
        *   Class that controls the graphic editor of the score. Performs all operations on the music symbols: deletion, addition, movement, etc.
        */

        private int toolIndex = NONE_INDEX;                                                                             //Index of the tool currently being used in the graphic editor 
        private int editorMode = -1;                                                                                    //Mode of the currently selected tool
        private int figureSelected = 4;                                                                                 //Figure selected for the note or rest
        private int figureTempoSelected = 2;                                                                            //Figure selected for the tempo, corchete by default
        private bool dotTempoSelected;
        private int accidentalSelected = 3;                                                                             //Accidental selected, naturalNatural by default
        private int keySelected = -1;                                                                                   //Index of the key selected in the screen, between all kinds of fifth of each key
        private int clefSelected = -1;                                                                                  //Clef selected
        private int timeSelected = -1;                                                                                  //Time selected
        private int dotSelected = -1;                                                                                   //It is 0 if dot is selected or 1 if remove dot is selected. -1 if none of these options is selected
        private int dynamicsSelected = -1;                                                                              //Dynamics selected
        private int acentsSelected = -1;                                                                                //Accent selected
        private int ornamentsSelected = -1;                                                                             //Ornament selected
        private int repeatSelected = -1;                                                                                //Repeat selected
        private int notationSelected = -1;                                                                              //Notation selected, 2:lines with gliss-text or glissando-text, 3: slur, 4:pedal, 5:octava-shift, 6:bends
        private int graceSelected = -1;                                                                                 //Grace selected
        private int voiceSelected = 1;                                                                                  //Voice selected in the editor
        private int indexCurMeasure;
        private int indexMeasureNoteTieStop;                                                                            //Measure in which the tie end of the note with tie stop or stop-start is
        private int indexMeasureNoteTieStart;                                                                           //Measure in which the tie begin of the note with tie start or stop-start is
        private double tempoValue;                                                                                      //Value of the tempo selected, in bpm
        private string wordsTempo;                                                                                      //Words of the tempo selected
        private bool addTempo;                                                                                          //It is true if user is adding a tempo change
        private bool deleteTempo;                                                                                       //It is true if user is deleting a tempo change
        private float yMinDist;                                                                                         //Minimum vertical distance to select a note
        private float changeCurPosXSaved = -1;                                                                          //Saved position x of the cursor
        private float changeCurPosYSaved = -1;                                                                          //Saved position y of the cursor
        private int columnMeasureRep = -1;                                                                              //Number of column selected for Repetitions
        //Basic classes' instances used editing the score
        private ScoreViewer scoreViewer;
        private MusicXMLMidiConversor musicxmlMidiConversor = new MusicXMLMidiConversor();
        private MusicXMLDataReader dataReader = new MusicXMLDataReader();
        private MusicXMLDataWriter dataWriter = new MusicXMLDataWriter();
        private MidiPlayer midiPlayerInstant;
        //Structures to implement the restore and return undo and redo operations
        private List<List<UndoRedoAction>> undoRedoActionsAllMeasures = new List<List<UndoRedoAction>>();               //List of lists of undo and redo actions of all measures
        /// <summary>
        /// Start at -1 so that no undo is available before the first saved step.
        /// </summary>
        private int indexUndoRedo = -1;                                                                                 //Index of the actions that have been to return or restore. E.g.: if index is 0 and list has 5 operations, 5 undos can be done and 0 will be performed, and if index is 4 and list has 5 operations,no undos can be done and 5 will be performed
        private List<UndoRedoAction> undoRedoActionsCache;                                                              //List of undo and redo actions of the measure being edited in the graphic editor 
        //Information of the cursor settled on the score with the graphic editor 
        private CursorPosition cursorPositionDown;                                                                      //Position of the cursor where the finger was pressed
        private CursorPosition cursorPositionUp;                                                                        //Position of the cursor where the finger was released
        private CursorPosition cursorPositionStart;                                                                     
        //Structures necessary for the implementation of movement of lyrics
        private note noteLyricsSelected = null;                                                                         //Note selected to add lyrics                                                                        
        private scorepartwisePartMeasure measureSelectedLyric = null;                                                   //Measure selected to add lyrics
        private List<List<object>> itemsFromMeasureCopied;                                                              //List of data items for each measure among the ones copied
        private List<clef> clefsFromItems;                                                                              //List of clef for each measure among the ones copied
        private List<int> clefsFromItemsStaffLines;                                                                     //List of staff lines for each staff among the ones of each measure copied
        private List<note> selectedNotes = new List<note>();                                                            //List of notes that are copied for copy and paste operation 
        private List<pitch> selectedNotesPitch = new List<pitch>();                                                     //Pitches of the notes that are copied for copy and paste operation
        private technical technicalPitch;                                                                               //Technical that indicates the string and number of fret to play a note

        public ScoreEditor(ScoreViewer scoreViewer)
        {
            this.scoreViewer = scoreViewer;
            if (scoreViewer != null)
            {
                undoRedoActionsCache = new List<UndoRedoAction>();
            }
        }

        public void editMusicData(int action)
        {
            /*
            *   Identifies the object to change of the score according to the tool that is being used 
            */
            CursorPosition mCurrentPosition = getCursorPosition(scoreViewer.getScoreDrawer().getYTouchedEditor());
            if (action == ACTION_DOWN)
            {
                cursorPositionDown = mCurrentPosition;
            }
            else
            {
                cursorPositionUp = mCurrentPosition;
            }
            // All editing happens on finger release, and only when a press was recorded earlier.
            // The measure to edit comes from the press position, while some tools use the release
            // position, so a drag can span two measures.
            if (action == ACTION_UP && cursorPositionDown != null && mCurrentPosition != null)
            {
                scorepartwisePartMeasure measureToEdit = scoreViewer.getScore().part[cursorPositionDown.IndexTrack].measure[cursorPositionDown.IndexMeasure];
                //Line
                int pitchOnScreenScoreLine = (int)(cursorPositionDown.YMeasure - (scoreViewer.getScoreDrawer().getYTouchedEditor() + scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF() / 2));
                if (toolIndex == TEMPO_INDEX)
                {
                    //Tempo
                    if (tempoValue >= 0)
                    {
                        if (addTempo)
                        {
                            editorTempo(mCurrentPosition);
                        }
                        else if (deleteTempo)
                        {
                            editorDeleteTempo(mCurrentPosition);
                        }
                    }
                }
                int stringPitchInt = getTabNote(cursorPositionDown);
                clef clefCurrent = getCurrentClef(mCurrentPosition);
                bool isTabClef = clefCurrent.sign == clefsign.TAB;
                bool isPercussionTrackCurrent = isPercussionTrack(mCurrentPosition.IndexTrack);
                if (toolIndex == ADD_ERASE_NOTE_INDEX)
                {
                    if (editorMode == ERASE_NOTE_INDEX)
                    {
                        editorInsertDeleteNote(isTabClef, -1, measureToEdit, mCurrentPosition, pitchOnScreenScoreLine, false, technicalPitch, true);
                    }
                    if (editorMode == ADD_NOTE_INDEX && selectedNotes.Count == 0)
                    {
                        //Add note only if old operation of drag and drop of note is not active
                        int mPitch = getPitch(cursorPositionDown, pitchOnScreenScoreLine);
                        // Only pitch indexes 7 to 56 are turned into notes on a normal staff. On a
                        // tab clef the pitch comes from the string under the cursor instead, so
                        // the range check is skipped.
                        if ((mPitch >= 7 && mPitch <= 56) || isTabClef)
                        {
                            int pitchInt = 0;
                            if (!isTabClef)
                            {
                                pitch pitch0 = dataWriter.getPitchIntInv(mPitch);
                                pitchInt = musicxmlMidiConversor.musicXMLPitchToMidiPitch(pitch0);
                            }
                            else
                            {
                                pitchInt = stringPitchInt;
                            }
                            // Notes are never added here on a percussion track, and a negative tab
                            // pitch means no string was hit.
                            if (pitchInt >= 0 && !isPercussionTrackCurrent)
                            {
                                editorInsertDeleteNote(isTabClef, pitchInt, measureToEdit, mCurrentPosition, pitchOnScreenScoreLine, false, technicalPitch, true);
                                scoreViewer.setPlayScoreInstant(true);
                            }
                        }
                    }
                    if (editorMode == ADD_REST_INDEX)
                    {
                        // A noteToAdd of 0 inserts a rest. A noteToAdd of -1, used by the eraser
                        // paths, deletes instead.
                        editorInsertDeleteNote(isTabClef, 0, measureToEdit, mCurrentPosition, pitchOnScreenScoreLine, false, null, true);
                    }
                }
                else if (scoreViewer.isSomeEraserSelected())
                {
                    editorInsertDeleteNote(isTabClef, -1, measureToEdit, mCurrentPosition, pitchOnScreenScoreLine, false, technicalPitch, false);
                }
                if (toolIndex == ALTERATION_INDEX && !isTabClef && !isPercussionTrackCurrent)
                {
                    editorAlterNote(measureToEdit, cursorPositionDown, pitchOnScreenScoreLine);
                }
                if (toolIndex == KEY_INDEX)
                {
                    editorKey(mCurrentPosition);
                }
                if (toolIndex == CLEF_INDEX && !isTabClef && !isPercussionTrackCurrent)
                {
                    editorClef(measureToEdit, mCurrentPosition);
                }
                if (toolIndex == TIME_INDEX)
                {
                    editorTime(mCurrentPosition);
                }
                if (toolIndex == DYNAMICS_INDEX)
                {
                    editorDynamics(measureToEdit, mCurrentPosition, pitchOnScreenScoreLine);
                }
                if (toolIndex == ACENTS_INDEX)
                {
                    editorAccents(measureToEdit, mCurrentPosition);
                }
                if (toolIndex == ORNAMENTS_INDEX)
                {
                    editorOrnaments(measureToEdit, mCurrentPosition);
                }
                if (toolIndex == REPEAT_INDEX)
                {
                    editorRepeat(mCurrentPosition.IndexMeasure);
                }
                if (toolIndex == GRACE_INDEX)
                {
                    editorGrace(measureToEdit, mCurrentPosition, pitchOnScreenScoreLine);
                }
                if (toolIndex == LINES_INDEX)
                {
                    // Value 13 makes the lines tool delete existing lines instead of drawing a new
                    // one.
                    if (notationSelected == 13)
                    {
                        //Pedal sustain off used to delete lines actually
                        editorDeleteLines(mCurrentPosition, cursorPositionDown.IndexMeasure, scoreViewer.getScore().part[cursorPositionDown.IndexTrack].measure, pitchOnScreenScoreLine);
                    }
                    else
                    {
                        editorLines(cursorPositionDown, mCurrentPosition, pitchOnScreenScoreLine);
                    }
                }
                // Clear both positions so that a later release without a new press edits nothing.
                cursorPositionDown = null;
                cursorPositionUp = null;
                // This undoes a pending drag of tied notes. The original pitch is restored without
                // recording anything, and then the dragged pitch is set again while recording.
                // This way the undo step holds the pitch from before the drag, not the
                // intermediate positions.
                if (selectedNotes.Count > 0)
                {
                    for (int i = 0; i < selectedNotes.Count; i++)
                    {
                        note noteSel = selectedNotes[i];
                        noteSel.redNote = false;
                        pitch posterior = noteSel.getPitch();
                        dataWriter.setPitch(noteSel, selectedNotesPitch[i], null);
                        dataWriter.setPitch(noteSel, posterior, undoRedoActionsCache);
                    }
                    selectedNotes = new List<note>();
                    selectedNotesPitch = new List<pitch>();
                }

                // updateGraphicData runs only when something was recorded in the cache.
                // saveUndoRedoOperations is called on every release.
                if (undoRedoActionsCache.Count > 0)
                {
                    //If som modification has been applied, update screenshot data and graphic data
                    updateGraphicData();
                }
                //Save undo redo operations if any change has been applied
                saveUndoRedoOperations();
            }
        }

        private void editorInsertDeleteNote(bool isTabClef, int noteToAdd, scorepartwisePartMeasure measureSelected, CursorPosition cursorPosition, int yEditor, bool insertedByInstrument, technical technicalPitch, bool deleteRest)
        {
            /*
               Insert or delete a note
               - If noteToAdd = 0, a rest will be inserted
               - If noteToAdd= -1, a note will be deleted
               If a note is being deleted, for each part of the array, it is identified if this item is the one to delete. If yes, it is removed from the array.
               If after removing the note, it is a chord, the next note will be in chord position. If it is the unique of the instant, a rest will be set.
               If a note is being inserted, if there is another identical note, it is removed and the new one is added instead, other notes identical are removed too 
               but in every part of the array. If there is no note identical, the new one will be added and others deleted if needed. If a note is added when there is a rest, 
               this will be removed. And if in some part of the array there is already the rest, but it is inserted the first note of the array, the rests of the others arrays will be deleted.
               After inserting , the measure will be adjusted.

            */
            int voiceStaff = getVoiceStaff(cursorPosition);
            // This copy only feeds the duration count. Edits go through the per-voice lists and
            // are written back at the end.
            List<object> itemsList = new List<object>(measureSelected.Items);
            decimal durAccumulated = getDurAccumulatedAtCursorPosition(cursorPosition, itemsList);
            //Divide items of the measure in diferent lists, one per voice, because the original array has the voices mixed up and it is needed to work with each one separately 
            List<List<MusicDataRepresentation>> measureItemsDividedByVoices = getMeasureDataDividedByVoices(measureSelected);
            // The measure length is taken before editing, so a later shrink can still be limited
            // to the original or expected length.
            decimal maxDuration = getMaxDuration(measureItemsDividedByVoices);
            int voiceIndex = getVoiceIndex(measureItemsDividedByVoices, voiceStaff);
            // If the voice has no notes yet in this measure, a new empty voice list is appended
            // for it.
            if (voiceIndex == -1)
            {
                measureItemsDividedByVoices.Add(new List<MusicDataRepresentation>());
                voiceIndex = measureItemsDividedByVoices.Count - 1;
            }
            List<MusicDataRepresentation> voiceDataRepresentations = measureItemsDividedByVoices[voiceIndex];
            //Search the object to modify in the array with the voice that is being edited
            MusicDataRepresentation musicDataRepresentation = getMusicDataRepresentation(voiceDataRepresentations, durAccumulated, true);
            //If the note or rest is not contained in another voice, a rest will be added in this voice, to complete the measure
            List<MusicDataRepresentation> restDataRepresentations = new List<MusicDataRepresentation>();
            //Search the object to modify in all the arrays
            foreach (List<MusicDataRepresentation> list in measureItemsDividedByVoices)
            {
                // Look only for existing instants here, without creating one. Each voice that has
                // something at this time is collected so its item can be replaced or removed.
                MusicDataRepresentation rest = getMusicDataRepresentation(list, durAccumulated, false);
                if (rest != null && rest.MuisicData != null)
                {
                    restDataRepresentations.Add(rest);
                }
            }
            if (musicDataRepresentation != null)
            {
                if (musicDataRepresentation.MuisicData != null)
                {
                    //If a note or rest exist in this instant, it will be deleted
                    bool restInAnotherVoiceIsFound = false;
                    //Indicates if it is being added a note identical to the one that already exists, not to repeat if again if there is another identical note
                    bool noteToAddIdenticalToTheFoundOne = false;
                    foreach (MusicDataRepresentation restData in restDataRepresentations)
                    {
                        bool restIsFoundToDelete = false;
                        for (int i = 0; i < restData.MuisicData.Count; i++)
                        {
                            //Search this note or rest in the rests that are in all voices in this instant, to delete it in all
                            object item = restData.MuisicData[i];
                            if (dataReader.isNormalNote(item))
                            {
                                note noteSelected = (note)item;
                                // Adding 12 puts this value on the same scale as noteToAdd, so the
                                // "identical note" test can match.
                                int pitchInt = dataReader.getPitchInt12(noteSelected.getPitch()) + 12;
                                //Check if the item is the one to delete
                                bool isNoteSelected = (int)noteSelected.defaulty == yEditor && noteToAdd == -1 && !noteSelected.isRest() && noteSelected.getStaffN() == cursorPosition.Staff;
                                bool isNoteSameToInstrumentChanged = !isTabClef && insertedByInstrument && pitchInt == noteToAdd && !noteSelected.isRest();
                                bool isNoteSameToInstrumentChangedForTabClef = isTabClef && technicalPitch != null && technicalPitch.getStringInt() >= 0 && noteSelected.getString() == technicalPitch.getStringInt() && !noteSelected.isRest();
                                // A rest is replaced only in the voice being edited, and only when
                                // deleteRest is set. The eraser call passes false.
                                bool isRest = noteSelected.isRest() && voiceDataRepresentations.Contains(restData) && deleteRest;
                                if (isNoteSelected || isNoteSameToInstrumentChanged || isNoteSameToInstrumentChangedForTabClef || isRest)
                                {
                                    if (pitchInt == noteToAdd)
                                    {
                                        noteToAddIdenticalToTheFoundOne = true;
                                    }
                                    restInAnotherVoiceIsFound = true;
                                    if (noteSelected.isRest())
                                    {
                                        restIsFoundToDelete = true;
                                    }
                                    //Remove extra information of the item to delete
                                    removeNoteInformation(noteSelected, cursorPosition);
                                    //Remove item deleted from the array
                                    restData.MuisicData.RemoveAt(i);
                                    //If the item was a chord, other item will be it
                                    if (!noteSelected.hasChord() && restData.MuisicData.Count > 0)
                                    {
                                        note noteNext = (note)restData.MuisicData[0];
                                        dataWriter.setChord(noteNext, false, undoRedoActionsCache);
                                    }
                                    else if (restData.MuisicData.Count == 0)
                                    {
                                        decimal? noteDurationTemp = noteSelected.getDuration();
                                        // Deleting the only note of an instant leaves a rest of
                                        // the same duration, so the voice timing stays intact.
                                        // When adding, the slot is refilled by the new item
                                        // instead.
                                        if (noteDurationTemp != null && noteToAdd == -1)
                                        {
                                            //If this was the unique note in this instant, a new rest will be added
                                            note rest = dataWriter.createNoteRest(noteSelected.getVoice());
                                            rest.staff = cursorPosition.Staff + "";
                                            dataWriter.setDuration(rest, (decimal)noteDurationTemp, undoRedoActionsCache);
                                            restData.MuisicData.Add(rest);
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                        // When a rest is deleted and nothing replaces it, the whole instant is
                        // dropped from the voice. All later start times are then shifted back by
                        // the gap it filled.
                        if (restIsFoundToDelete && restData.MuisicData.Count == 0 && noteToAdd == -1)
                        {
                            //If a rest is being deleted and there is no rest in another voice with the same duration,
                            //the rest of this voice have to be removed, if the rest instead of being deleted is changed for other thing, it does not have to be removed
                            int indexRest = voiceDataRepresentations.IndexOf(restData);
                            if (indexRest >= 0)
                            {
                                MusicDataRepresentation restRemoved = voiceDataRepresentations[indexRest];
                                voiceDataRepresentations.RemoveAt(indexRest);
                                if (indexRest < voiceDataRepresentations.Count)
                                {
                                    //Modify duration acummulated of next data items
                                    decimal difference = voiceDataRepresentations[indexRest].StartDuration - restRemoved.StartDuration;
                                    for (int j = indexRest; j < voiceDataRepresentations.Count; j++)
                                    {
                                        MusicDataRepresentation dataAfter = voiceDataRepresentations[j];
                                        dataAfter.StartDuration -= difference;
                                    }
                                }
                            }
                        }
                    }
                    // When a rest is added, the instant is emptied of whatever it held and the
                    // rest takes its place. Removed notes first lose their ties and slurs.
                    if (noteToAdd == 0)
                    {
                        //It is being added a rest from one that is already in another voice, a rest is added to the list
                        note rest = dataWriter.createNoteRest(voiceStaff);
                        rest.staff = cursorPosition.Staff + "";
                        dataWriter.setDuration(rest, getDuration(), undoRedoActionsCache);
                        if (musicDataRepresentation.MuisicData != null)
                        {
                            //Remove extra information in the elements of the array before deleting them
                            foreach (object itemDeleted in musicDataRepresentation.MuisicData)
                            {
                                if (itemDeleted.GetType() == typeof(note))
                                {
                                    note noteDeleted = (note)itemDeleted;
                                    removeNoteInformation(noteDeleted, cursorPosition);
                                }
                            }
                        }
                        musicDataRepresentation.MuisicData = new List<object>();
                        musicDataRepresentation.MuisicData.Add(rest);
                    }
                    //Add note
                    decimal duration = getDuration();
                    // With normal input, any positive pitch is added. With input from the
                    // instrument, the note is added unless an identical note was just found and
                    // removed, which makes a second press toggle the note off.
                    if ((noteToAdd > 0 && !insertedByInstrument) || (insertedByInstrument && (!restInAnotherVoiceIsFound || (restInAnotherVoiceIsFound && !noteToAddIdenticalToTheFoundOne))))
                    {
                        //Convert pitch midi to pitch musicXml
                        pitch pitch = dataWriter.midiPitchToMusicXMLPitch(noteToAdd, true);
                        // The key signature alteration is applied only to notes placed by touch on
                        // a normal staff. Instrument and tab input keep the pitch as given.
                        if (!insertedByInstrument && technicalPitch == null)
                        {
                            key keySignature = getKeySignature(cursorPosition);
                            // Alter pitch if needed
                            pitch.alter = getAccidental(keySignature, pitch);
                        }
                        //Create note
                        note noteAdded = dataWriter.createNotePitched(voiceStaff, true, pitch);
                        noteAdded.staff = cursorPosition.Staff + "";
                        //Check in the score partwise if the device is a percussion device
                        scorepartwisePart part = scoreViewer.getScore().part[cursorPosition.IndexTrack];
                        scorepart partInHeader = dataReader.getPartInHeader(scoreViewer.getScore(), part.id);
                        // MIDI channel 10 is the percussion channel, so an unpitched note replaces
                        // the pitched one. Its instrument id is reused from the part's mapping
                        // when one exists, otherwise a custom id of the form part id plus "-I"
                        // plus the number is built.
                        if (dataReader.getMidiChannel(partInHeader) == 10)
                        {
                            unpitched unpitched = dataWriter.mapToUnpitched(noteToAdd);
                            string nameReferenceInDeviceInMapping = dataWriter.mapUnpitched(partInHeader, noteToAdd + 1);
                            //If in the song is used as instrument for unpitched standard music xml percussion instrument, put the same
                            //In other case put this custom
                            string iDReference = partInHeader.id + "-I" + (noteToAdd + 1);
                            if (nameReferenceInDeviceInMapping != null)
                            {
                                iDReference = nameReferenceInDeviceInMapping;
                            }
                            noteAdded = dataWriter.createNoteUnpitched(voiceStaff, true, unpitched, iDReference);
                        }
                        if (technicalPitch != null)
                        {
                            notations notations = new notations();
                            notations.Items = new object[1];
                            notations.Items[0] = technicalPitch;
                            noteAdded.notations = new notations[1];
                            noteAdded.notations[0] = notations;
                        }
                        musicDataRepresentation.MuisicData.Add(noteAdded);
                        // The first item of the instant is the chord head. Every later item is
                        // marked as a chord member.
                        if (musicDataRepresentation.MuisicData.Count == 1)
                        {
                            dataWriter.setChord(noteAdded, false, null);
                        }
                        else
                        {
                            dataWriter.setChord(noteAdded, true, null);
                        }
                        //Adjust tuplets
                        timemodification timemodificationPrevious = null;
                        // Notes without a time modification inherit it from an earlier note in the
                        // chord, so all chord members keep the same tuplet. Every duration is then
                        // reset to the selected figure scaled by that tuplet.
                        foreach (object item in musicDataRepresentation.MuisicData)
                        {
                            if (item.GetType() == typeof(note))
                            {
                                note temp = (note)item;
                                if (temp.timemodification != null)
                                {
                                    timemodificationPrevious = temp.timemodification;
                                }
                                else if (timemodificationPrevious != null)
                                {
                                    //Add current time modification to next notes
                                    temp.timemodification = (timemodification)timemodificationPrevious.Clone();
                                }
                                duration = getDurationModified(getDuration(), temp.timemodification);
                                dataWriter.setDuration(temp, (decimal)duration, undoRedoActionsCache);
                            }
                        }
                    }
                    if (noteToAdd >= 0)
                    {
                        //Adjust data representations of the voice being modified, if needed
                        int indexDataReprtation = voiceDataRepresentations.IndexOf(musicDataRepresentation);
                        // If the new duration is longer than the space up to the next instant, all
                        // later instants are pushed forward by the difference. A shorter item
                        // leaves them in place.
                        if (indexDataReprtation >= 0 && indexDataReprtation + 1 < voiceDataRepresentations.Count)
                        {
                            decimal addedDuration = duration - (voiceDataRepresentations[indexDataReprtation + 1].StartDuration - musicDataRepresentation.StartDuration);
                            if (addedDuration > 0)
                            {
                                //Modify duration acummulated of next data items, only if it is necessary
                                for (int j = indexDataReprtation + 1; j < voiceDataRepresentations.Count; j++)
                                {
                                    voiceDataRepresentations[j].StartDuration += addedDuration;
                                }
                            }
                        }
                    }
                }
                //Adjust duration of the voice edited
                decimal expectedDuration = dataReader.getExpectedMeasureDurationAcordingToTimeMeasure(scoreViewer.getScore(), cursorPosition.IndexMeasure);
                decimal maxDurationAfter = getMaxDuration(measureItemsDividedByVoices);
                //When a rest or a note is added in the final of the measure, the duration of a note or rest can be bigger than it was so the duration has to recalculate in this case
                decimal maxDurationOrigOrFinal = Math.Max(maxDuration, maxDurationAfter);
                //Using again divided items, to adjust duration
                List<object> measureItems = getMusicData(measureItemsDividedByVoices);
                //Modify measure items of the measure edited
                measureSelected.Edit("Items", measureItems.ToArray(), undoRedoActionsCache);
                // Adjust the measure to the longer of its length before and after the edit, but
                // never beyond the length set by the time signature.
                decimal durationFinalIfNeeded = Math.Min(maxDurationOrigOrFinal, expectedDuration);
                adjustMeasureDuration(cursorPosition, measureSelected, durationFinalIfNeeded, false, false);
            }
        }

        private decimal getDurationModified(decimal duration, timemodification timemodification0)
        {
            decimal durationModified = dataWriter.getDurationInvertedTimeModification(duration, timemodification0);
            return durationModified;
        }

        private void removeNoteInformation(note note0, CursorPosition cursorPosition)
        {
            //This method removes extra information of a note deleted from the score that does not correspond to
            //itself, like ties or accidentals at measure level
            if (dataReader.containsTie(note0, startstopcontinue.start))
            {
                //Remove tie start of the note and tie end of the note that has tie stop
                dataWriter.removeNoteTie(note0, startstopcontinue.start, undoRedoActionsCache);
                removeTieStop(cursorPosition, note0);
            }
            if (dataReader.containsTie(note0, startstopcontinue.stop))
            {
                //Remove tie stop of the note and tie start of the note that has tie stop
                dataWriter.removeNoteTie(note0, startstopcontinue.stop, undoRedoActionsCache);
                //Remove tie begin of first note
                removeTieStart(cursorPosition, note0);
            }
            //Remove possible slurs used to pressed alternate notes
            scorepartwisePartMeasure measure = scoreViewer.getScore().part[cursorPosition.IndexTrack].measure[cursorPosition.IndexMeasure];
            List<object> listItems = new List<object>(measure.Items);
            int index = listItems.IndexOf(note0);
            // The note is looked up in the measure at the cursor. A tied partner in another
            // measure is handled above, and a note not found here has no slur removed.
            if (index >= 0)
            {
                removeSlurItem(index, measure, cursorPosition);
            }
        }

        private decimal getDurAccumulatedAtCursorPosition(CursorPosition cursorPosition, List<object> listItems)
        {
            /*
            *   If in the position where the mouse is touching, there is a note, its accumulated duration is returned
            */
            decimal durAccumulated = 0;
            // Sums durations of the items before the touched one. Chord members are skipped,
            // because they share their head's time. Backup moves the count back and forward moves
            // it ahead. For example, items 480, 480, backup 960, then 240 give a count of 240.
            if (cursorPosition.VoicePositions.Count > 0)
            {
                for (int i = 0; i < cursorPosition.VoicePositions[0].StartIndexNote; i++)
                {
                    object item = listItems[i];
                    if (item.GetType() == typeof(note))
                    {
                        //If it is a Note or rest, duration is added to the counter"
                        note noteItem = (note)item;
                        if (dataReader.isNormalNote(noteItem))
                        {
                            if (!noteItem.hasChord())
                            {
                                if (noteItem.getDuration() != null)
                                {
                                    decimal duration = (decimal)noteItem.getDuration();
                                    durAccumulated += duration;
                                }
                            }
                        }
                    }
                    if (item.GetType() == typeof(backup))
                    {
                        //elements backup indicate the come back in the voices
                        backup backup0 = (backup)item;
                        durAccumulated -= backup0.duration;
                    }
                    if (item.GetType() == typeof(forward))
                    {
                        //element forward indicates other voice or bool= forward for repeat
                        forward forward0 = (forward)item;
                        durAccumulated += forward0.duration;
                    }
                }
            }
            return durAccumulated;
        }

        private int getVoiceIndex(List<List<MusicDataRepresentation>> measureItemsDividedByVoices, int voice)
        {
            int voiceIndex = -1;
            for (int i = 0; i < measureItemsDividedByVoices.Count; i++)
            {
                List<MusicDataRepresentation> voiceDataRepresentations = measureItemsDividedByVoices[i];
                foreach (MusicDataRepresentation musicDataRepresentation in voiceDataRepresentations)
                {
                    List<object> items = musicDataRepresentation.MuisicData;
                    foreach (object item in items)
                    {
                        if (item.GetType() == typeof(note))
                        {
                            note noteTemp = (note)item;
                            if (noteTemp.getVoice() == voice)
                            {
                                voiceIndex = i;
                            }
                        }
                    }
                }
            }
            return voiceIndex;
        }

        private MusicDataRepresentation getMusicDataRepresentation(List<MusicDataRepresentation> voiceDataRepresentations, decimal durAccumulated, bool addInstant)
        {
            MusicDataRepresentation musicDataRepresentationBefore = null;
            //Search the object to modify in the array with the voice that is being edited
            for (int i = 0; i < voiceDataRepresentations.Count; i++)
            {
                MusicDataRepresentation musicDataRepresentation = voiceDataRepresentations[i];
                // An instant matches only when its start equals the count exactly and its first
                // item is a note. An empty instant or one holding other items does not match.
                if (musicDataRepresentation.StartDuration == durAccumulated)
                {
                    //An array for the voice that is being edited has been found, to set rest, if needed
                    List<object> items = musicDataRepresentation.MuisicData;
                    if (items.Count > 0)
                    {
                        //If there are items in this instant of this voice, search for a note or rest in this instant, to remove it
                        object itemTemp = items[0];
                        if (itemTemp.GetType() == typeof(note))
                        {
                            return musicDataRepresentation;
                        }
                    }
                }
                // The list is ordered by start time. The first later instant marks where a missing
                // one must be inserted, and this happens only when addInstant is set.
                if (durAccumulated < musicDataRepresentation.StartDuration && addInstant)
                {
                    //The instant does not exist in this voice yet, it is added if it is wanted
                    return createMusicDataRepresentation(voiceDataRepresentations, musicDataRepresentationBefore, durAccumulated, i);
                }
                //Keep starting and ending of read data from the voice
                musicDataRepresentationBefore = musicDataRepresentation;
            }
            // The count lies past every instant of the voice, so a new instant is appended at the
            // end.
            if (addInstant)
            {
                return createMusicDataRepresentation(voiceDataRepresentations, musicDataRepresentationBefore, durAccumulated, voiceDataRepresentations.Count);
            }
            return null;
        }

        private MusicDataRepresentation createMusicDataRepresentation(List<MusicDataRepresentation> voiceDataRepresentations, MusicDataRepresentation musicDataRepresentationBefore, decimal durAccumulated, int index)
        {
            if (musicDataRepresentationBefore != null)
            {
                // Time from the previous instant's start up to the new instant. The code below
                // splits this time into the previous note plus filler rests.
                decimal durAccumulatedInBefore = durAccumulated - musicDataRepresentationBefore.StartDuration;
                //Add rests between
                if (musicDataRepresentationBefore.MuisicData != null && musicDataRepresentationBefore.MuisicData.Count > 0)
                {
                    object temp = musicDataRepresentationBefore.MuisicData[0];
                    if (temp.GetType() == typeof(note))
                    {
                        note noteSelected = (note)temp;
                        if (noteSelected.getDuration() != null)
                        {
                            //Note duration is checked, if it is not the same, a rest is added
                            decimal noteDuration = (decimal)noteSelected.getDuration();
                            decimal subDuration = durAccumulatedInBefore - noteDuration;
                            // If the previous note ends before the new instant, a rest fills the
                            // space right after it, and that rest's instant then becomes the one
                            // to resize.
                            if (subDuration > 0)
                            {
                                durAccumulatedInBefore -= noteDuration;
                                //Create data representation
                                MusicDataRepresentation musicDataRepresentation = new MusicDataRepresentation();
                                musicDataRepresentation.StartDuration = musicDataRepresentationBefore.StartDuration + noteDuration;
                                musicDataRepresentation.MuisicData = new List<object>();
                                voiceDataRepresentations.Insert(index, musicDataRepresentation);
                                index++;
                                musicDataRepresentationBefore = musicDataRepresentation;
                                //Create a rest
                                note rest = dataWriter.createNoteRest(noteSelected.getVoice());
                                rest.staff = noteSelected.staff;
                                dataWriter.setDuration(rest, durAccumulatedInBefore, null);
                                musicDataRepresentation.MuisicData.Add(rest);
                            }
                        }
                    }
                }
                // The previous item is cut or stretched to the largest dotted value that fits,
                // using 480 divisions. The rest of the gap is then split into more rounded pieces.
                decimal? noteDurationNew = (decimal)dataWriter.getRoundedDurationWithDots((double)durAccumulatedInBefore, 480, 4, 1);
                if (musicDataRepresentationBefore.MuisicData != null)
                {
                    foreach (object itemTemp2 in musicDataRepresentationBefore.MuisicData)
                    {
                        if (itemTemp2.GetType() == typeof(note))
                        {
                            //If note or rest, duration is readjusted
                            note noteSelected = (note)itemTemp2;
                            dataWriter.setDuration(noteSelected, (decimal)noteDurationNew, undoRedoActionsCache);
                            dataWriter.fillMusicXMLNoteType(noteSelected, 480, undoRedoActionsCache);
                        }
                    }
                }
                decimal subDurationProv = durAccumulatedInBefore - (decimal)noteDurationNew;
                // Each loop takes the largest rounded value that fits, so the gap is split into
                // standard figures. A zero result stops the loop, so rounding leftovers such as
                // 0.0004 cannot make it run forever.
                while (subDurationProv > 0)
                {
                    noteDurationNew = (decimal)dataWriter.getRoundedDurationWithDots((double)subDurationProv, 480, 4, 1);
                    //Remove extra decimal part using rounded duration. Realized to remove errors as 0,0004
                    decimal subDurationRounded = subDurationProv - (decimal)noteDurationNew;
                    MusicDataRepresentation musicDataRepresentation = new MusicDataRepresentation();
                    musicDataRepresentation.StartDuration = durAccumulated - subDurationRounded;
                    musicDataRepresentation.MuisicData = new List<object>();
                    voiceDataRepresentations.Insert(index, musicDataRepresentation);
                    index++;
                    subDurationProv -= (decimal)noteDurationNew;
                    if (noteDurationNew <= 0)
                    {
                        subDurationProv = 0;
                    }
                }
            }
            MusicDataRepresentation musicDataRepresentationNext = new MusicDataRepresentation();
            musicDataRepresentationNext.StartDuration = durAccumulated;
            musicDataRepresentationNext.MuisicData = new List<object>();
            voiceDataRepresentations.Insert(index, musicDataRepresentationNext);
            return musicDataRepresentationNext;
        }

        public void editorSelectNote()
        {
            /*
            *   When note is selected and it is wanted to select other note, this method identifies the note (or notes if it is a chord) to delete or change
            */
            List<scorepartwisePart> parts = new List<scorepartwisePart>(scoreViewer.getScore().part);
            selectedNotes = new List<note>();
            selectedNotesPitch = new List<pitch>();
            note noteSelected = null;
            // A note is picked only within one and a half quarter-note widths horizontally and
            // half a line gap vertically. Both limits shrink to the best match found so far, so
            // the nearest note wins.
            int xDistMin = (int)(scoreViewer.getGraphicsCalculator().getNEGRA_WIDTH() * 1.5f);
            float yMinDist = scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF() / 2.0f;
            float xPosMeasure = scoreViewer.getDrawPerformer().getScrollXPos() / scoreViewer.getZoomLevel();
            cursorPositionStart = getCursorPosition(scoreViewer.getScoreDrawer().getYTouchedEditor());
            if (cursorPositionStart != null)
            {
                List<scorepartwisePart> parts0 = scoreViewer.getShowableParts();
                for (int i = 0; i < parts0.Count; i++)
                {
                    scorepartwisePartMeasure measure = parts0[i].measure[cursorPositionStart.IndexMeasure];
                    int pitchOnScreenScoreLine = 0;
                    float xPositionMeasure = xPosMeasure + scoreViewer.getScoreDrawer().getxDrawLineAddNote() - measure.X;
                    // measure.X is read before the null test. A null measure entry would fail on
                    // that line, not on this one.
                    if (measure != null && measure.Items != null)
                    {
                        List<object> listItems = new List<object>(measure.Items);
                        for (int j = 0; j < listItems.Count; j++)
                        {
                            if (listItems[j].GetType() == typeof(note))
                            {
                                note noteTemp = (note)listItems[j];
                                float yDefaultNote = (float)(measure.Y + measure.Ystaffs[noteTemp.getStaffN() - 1]);
                                pitchOnScreenScoreLine = (int)(yDefaultNote - (scoreViewer.getScoreDrawer().getYTouchedEditor() + scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF() / 2.0f));
                                int yDist = Math.Abs((int)noteTemp.defaulty - pitchOnScreenScoreLine);
                                int xDist = (int)Math.Abs((int)noteTemp.defaultx + scoreViewer.getGraphicsCalculator().getNEGRA_WIDTH() / 2.0f - (int)xPositionMeasure);
                                //It is in a measure, innacuracy is reduced to improve the selection of the note, so it is only selected the note really wanted, not other accidentally
                                if (yDist <= yMinDist && xDist <= xDistMin && !noteTemp.isRest())
                                {
                                    //If the note is selected, it is saved
                                    xDistMin = xDist;
                                    yMinDist = yDist;
                                    noteSelected = noteTemp;
                                    // Maps the note's voice number into the editor's voices 1 to
                                    // 4. For example, voice 6 gives (5 % 4) + 1 = 2.
                                    voiceSelected = (noteSelected.getVoice() - 1) % 4 + 1;
                                    scoreViewer.getScoreScreen().selectVoice(); 
                                    cursorPositionStart.IndexTrack = parts.IndexOf(parts0[i]);
                                    cursorPositionStart.Staff = noteTemp.getStaffN();
                                    cursorPositionStart.YMeasure = yDefaultNote;
                                    int index = 0;
                                    for (int j2 = 0; j2 < cursorPositionStart.VoicePositions.Count; j2++)
                                    {
                                        if (cursorPositionStart.VoicePositions[j2].Voice == noteTemp.getVoice())
                                        {
                                            index = j2;
                                        }
                                    }
                                    cursorPositionStart.VoicePositions[index].StartIndexNote = j;
                                    cursorPositionStart.VoicePositions[index].EndIndexNote = j + 1;
                                }
                            }
                        }
                    }
                }
            }
            if (noteSelected != null)
            {
                //Select all notes of a chord in tieStart/start and tieStop/stop
                int indexMeasureStart = cursorPositionStart.IndexMeasure;
                note noteTemp2 = noteSelected;
                // Follow tie stops backwards through earlier notes. indexMeasureStart is taken
                // from the lookup each time, so the selection can span several measures.
                while (noteTemp2 != null)
                {
                    selectedNotes.Add(noteTemp2);
                    selectedNotesPitch.Add(noteTemp2.getPitch());
                    if (dataReader.containsTie(noteTemp2, startstopcontinue.stop))
                    {
                        //indexMeasureStart is updated because the start note of tie is in other measure
                        noteTemp2 = getNoteStartTie(cursorPositionStart.IndexTrack, indexMeasureStart, noteTemp2);
                        indexMeasureStart = indexMeasureNoteTieStart;
                    }
                    else
                    {
                        noteTemp2 = null;
                    }
                }
                int indexMeasureStop = cursorPositionStart.IndexMeasure;
                // Then follow tie starts forwards. The whole tied chain is then moved together,
                // and its measure range is redrawn.
                if (dataReader.containsTie(noteSelected, startstopcontinue.start))
                {
                    noteTemp2 = getNoteStopTie(cursorPositionStart.IndexTrack, indexMeasureStop, noteSelected);
                    while (noteTemp2 != null)
                    {
                        //indexMeasureStop is updated because the end note of tie is in other measure
                        indexMeasureStop = indexMeasureNoteTieStop;
                        selectedNotes.Add(noteTemp2);
                        selectedNotesPitch.Add(noteTemp2.getPitch());
                        if (dataReader.containsTie(noteTemp2, startstopcontinue.start))
                        {
                            noteTemp2 = getNoteStopTie(cursorPositionStart.IndexTrack, indexMeasureStop, noteTemp2);
                            indexMeasureStop = indexMeasureNoteTieStop;

                        }
                        else
                        {
                            noteTemp2 = null;
                        }
                    }
                }
                cursorPositionStart.IndexMeasure = indexMeasureStart;
                cursorPositionStart.EndIndexMeasure = indexMeasureStop;
            }
            //Mark the found notes
            foreach(note note0 in selectedNotes)
            {
                note0.redNote = true;
            }
        }

        public Boolean movePitchSelectedNote()
        {
            /*
            *   A note selected is move to another place in its line
            */
            if (selectedNotes.Count > 0 && cursorPositionStart != null)
            {
                bool isPercussionTrackTemp = isPercussionTrack(cursorPositionStart.IndexTrack);
                if (!isPercussionTrackTemp)
                {
                    //Get note pitch
                    int pitchInt5 = (int)(cursorPositionStart.YMeasure - (scoreViewer.getScoreDrawer().getYTouchedEditor() + scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF() / 2.0f));
                    int pitchX = getPitch(cursorPositionStart, pitchInt5);
                    // Uses the same 7 to 56 pitch range as note insertion. Outside that range the
                    // notes stay where they are.
                    if (pitchX >= 7 && pitchX <= 56)
                    {
                        //Convert pitch from int to object
                        pitch pitch0 = dataWriter.getPitchIntInv(pitchX);
                        key keySignature = getKeySignature(cursorPositionStart);
                        //Alter pitch if needed
                        pitch0.alter = getAccidental(keySignature, pitch0);
                        foreach (note noteSelected in selectedNotes)
                        {
                            //Modify pitch and place of the note in the score
                            dataWriter.setPitch(noteSelected, pitch0, null);
                            noteSelected.defaulty = pitchInt5;
                            noteSelected.yAddStick = 0;
                        }
                        scoreViewer.getGraphicsCalculator().updateMeasureNotes(cursorPositionStart.IndexMeasure, cursorPositionStart.EndIndexMeasure);
                    }
                }
            }
            return selectedNotes.Count > 0;
        }

        /// <summary>
        /// Uses the saved cursor Y. getCursorPosition must return a position here, because a null
        /// result is not checked.
        /// </summary>
        public Boolean isPercussionTrack()
        {
            CursorPosition cursorPosition = getCursorPosition(changeCurPosYSaved);
            return cursorPosition.IndexTrack >= 0 && isPercussionTrack(cursorPosition.IndexTrack);
        }

        private Boolean isPercussionTrack(int indexTrack)
        {
            scorepartwisePart part = scoreViewer.getScore().part[indexTrack];
            scorepart partInHeader = dataReader.getPartInHeader(scoreViewer.getScore(), part.id);
            // MIDI channel 10 marks a percussion part.
            if (dataReader.getMidiChannel(partInHeader) == 10)
            {
                return true;
            }
            return false;
        }

        public void editorSelectLyrics()
        {
            /*
            *   It is selected a note to add lyrics below             
           */
            cursorPositionStart = getCursorPosition(changeCurPosYSaved);
            if (cursorPositionStart != null)
            {
                noteLyricsSelected = null;
                measureSelectedLyric = null;
                List<scorepartwisePart> parts = new List<scorepartwisePart>(scoreViewer.getScore().part);
                scorepartwisePartMeasure measure = parts[cursorPositionStart.IndexTrack].measure[cursorPositionStart.IndexMeasure];
                if (measure.Items != null)
                {
                    // A negative voice index falls back to the first voice position.
                    int positionY = getVoiceIndexSelected(cursorPositionStart, getVoiceIndex());
                    if (positionY < 0)
                    {
                        positionY = 0;
                    }
                    if (cursorPositionStart != null && cursorPositionStart.VoicePositions != null && positionY < cursorPositionStart.VoicePositions.Count)
                    {
                        for (int i = cursorPositionStart.VoicePositions[positionY].StartIndexNote; i < cursorPositionStart.VoicePositions[positionY].EndIndexNote; i++)
                        {
                            List<object> listItems = new List<object>(measure.Items);
                            object item = listItems[i];
                            if (item.GetType() == typeof(note))
                            {
                                note noteTemp = (note)item;
                                // Lyrics attach to the first chord head in the touched range.
                                // Chord members are skipped, so a chord gets a single lyric.
                                if (!noteTemp.hasChord())
                                {
                                    noteLyricsSelected = noteTemp;
                                    measureSelectedLyric = measure;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

    }
}
