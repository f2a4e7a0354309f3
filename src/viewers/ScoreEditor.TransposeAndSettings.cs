/*
 * Shifts a part's or the whole score's pitches by a number of semitones on the parsed MusicXML
 * model, and keeps the editor's current tool, selection and tempo settings in plain fields.
 * transposePart walks the measures in order, rewriting key signatures as it meets them and reading
 * the keys seen so far when it moves each note. Every change goes through dataWriter or Edit
 * together with undoRedoActionsCache, and saveUndoRedoOperations closes the operation.
 * transposeAllScore runs transposePart on each part without a save per part, then saves once. The
 * remaining methods are accessors, two voice-index searches over a CursorPosition, and a reset
 * that empties the undo history.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WelteRix.musicxml;
using WelteRix.utilities;

using SkiaSharp;

using WelteRix.musicxmlUtilities;
using WelteRix.viewers;
using WelteRix.midiTools;

namespace WelteRix.viewers
{

    public partial class ScoreEditor
    {


        //edit menu
        public static int NONE_INDEX = -1;
        /// <summary>
        /// Edit-menu indices run from 0 to 13 without gaps. NONE_INDEX, just above, is -1, so it
        /// can't match any of them.
        /// </summary>
        public static int SCORE_SETTINGS_INDEX = 0;
        public static int ADD_ERASE_NOTE_INDEX = 1;
        public static int ALTERATION_INDEX = 2;
        public static int KEY_INDEX = 3;
        public static int CLEF_INDEX = 4;
        public static int TIME_INDEX = 5;
        public static int DYNAMICS_INDEX = 6;
        public static int ORNAMENTS_INDEX = 7;
        public static int LINES_INDEX = 8;
        public static int REPEAT_INDEX = 9;
        public static int GRACE_INDEX = 10;
        public static int TEMPO_INDEX = 11;
        public static int ACENTS_INDEX = 12;
        public static int LYRICS_INDEX = 13;

        /// <summary>
        /// Three action codes, 0 to 2, numbered separately from both menu sets.
        /// </summary>
        public static int ACTION_DOWN = 0;
        public static int ACTION_MOVE = 1;
        public static int ACTION_UP = 2;

        //add-erase note menu
        public static int ERASE_NOTE_INDEX = 0;
        /// <summary>
        /// The add/erase sub-menu counts from 0 again, so its values overlap the edit-menu ones.
        /// ADD_NOTE_INDEX and ADD_ERASE_NOTE_INDEX are both 1, and only the menu being read tells
        /// them apart.
        /// </summary>
        public static int ADD_NOTE_INDEX = 1;
        public static int ADD_REST_INDEX = 2;

        //transpositor whole score
        public void transposeAllScore(int semitonesToTranspose)
        {
            // Each part is transposed with alterTranspose false, so note pitches and key
            // signatures move but no transpose element is touched, and transposePart skips its own
            // save. The single save after the loop records every part's edits together.
            foreach (scorepartwisePart part in scoreViewer.getScore().part)
            {
                transposePart(part,semitonesToTranspose,false);
            }
            saveUndoRedoOperations();
        }

        /// <summary>
        /// Keeps running state across the measure loop. keysAlter holds the key signatures in
        /// force, transposeAlter and attributesAlterTranspose track the last transpose element seen
        /// and its owner, and attributesAlterKey keeps the first attributes item met. Key fifths
        /// are rewritten in both modes. When alterTranspose is false every note's pitch moves; when
        /// it is true the notes stay and the first measure's written transpose interval is adjusted
        /// instead.
        /// </summary>
        public void transposePart(scorepartwisePart scorePart, int semitonesToTranspose, bool alterTranspose)
        {

            transpose transposeAlter = null;


            attributes attributesAlterKey = null;
            attributes attributesAlterTranspose = null;

            List<key> keysAlter = new List<key>();


            if (scorePart.measure != null)
            {
                for (int i = 0; i < scorePart.measure.Length; i++)
                {
                    scorepartwisePartMeasure measure = scorePart.measure[i];

                    if (measure.Items != null)
                    {

                        foreach(var item in measure.Items)
                        {
                            if(item.GetType().Equals(typeof(attributes)))
                            {
                                attributes attributes = (attributes)item;

                                if (attributes.key != null)
                                {
                                    foreach(key keyItem in attributes.key)
                                    {
                                        // A key with no number applies to all staves, so it
                                        // replaces the whole list. A numbered key replaces the
                                        // entry with the same number or is appended. For example,
                                        // keys numbered 1 and 2 followed by an unnumbered key
                                        // leave only the unnumbered one.
                                        if(keyItem.number == null)
                                        {
                                            keysAlter = new List<key>();
                                            keysAlter.Add(keyItem);
                                        }
                                        else
                                        {
                                            int idx = -1;
                                            for(int j = 0; j < keysAlter.Count;j++)
                                            {
                                                if(keysAlter[j].number!=null&&keysAlter[j].getNumberInt()==keyItem.getNumberInt())
                                                {
                                                    idx = j;
                                                }
                                            }
                                            if(idx>=0)
                                            {
                                                keysAlter[idx] = keyItem;
                                            }
                                            else
                                            {
                                                keysAlter.Add(keyItem);
                                            }
                                        }


                                        // keysAlter holds these same key objects, so notes later
                                        // in this measure, and in later measures, read the fifths
                                        // set here rather than the old value.
                                        key keyTransposed = dataWriter.getTransposedKey(keyItem, semitonesToTranspose);
                                        keyItem.setFifthsInt(keyTransposed.getFifthsInt(),undoRedoActionsCache);
                                    }
                                }

                                // Stores the first attributes item met, whether or not it had a
                                // key; a newly created transpose element is attached to this item
                                // further down.
                                if(attributesAlterKey ==null)
                                {
                                    attributesAlterKey = attributes;
                                }


                                if (attributes.transpose != null)
                                {
                                    // The loop keeps overwriting, so the last transpose in the
                                    // last attributes item scanned so far wins.
                                    foreach(transpose transpose in attributes.transpose)
                                    {
                                        transposeAlter = transpose;
                                        attributesAlterTranspose = attributes;
                                    }
                                }
                            }

                            if(!alterTranspose&&item.GetType().Equals(typeof(note)))
                            {
                                note pitchesNote = (note)item;
                                if (pitchesNote.getPitch() != null)
                                {
                                    int fifths = 0;
                                    // fifths stays 0 when no key has been seen yet. An unnumbered
                                    // key applies to every note and a numbered one only to notes
                                    // on the staff with that number. Because the loop doesn't stop
                                    // at a match, later entries in the list override earlier ones.
                                    foreach (key keyItem in keysAlter)
                                    {
                                        if(keyItem.number==null)
                                        {
                                            fifths = keyItem.getFifthsInt();
                                        }
                                        else if(keyItem.getNumberInt()==pitchesNote.getStaffN())
                                        {
                                            fifths = keyItem.getFifthsInt();
                                        }
                                    }

                                    // The pitch is moved as a MIDI number: for example, 60 moved
                                    // by 3 becomes 63. It is then written back as a MusicXML
                                    // pitch, with whether the key's fifths is zero or more passed
                                    // as the second argument.
                                    int midiPitch = dataWriter.musicXMLPitchToMidiPitch(pitchesNote.getPitch());
                                    midiPitch += semitonesToTranspose;

                                    // Results outside Constants.MINIMUM_NOTE to MAXIMUM_NOTE are
                                    // pinned to the nearest bound. A pinned note therefore doesn't
                                    // return to its old pitch when the score is transposed back.
                                    midiPitch = Math.Max(Constants.MINIMUM_NOTE, midiPitch);
                                    midiPitch = Math.Min(Constants.MAXIMUM_NOTE, midiPitch);
                                    pitch newPitch = dataWriter.midiPitchToMusicXMLPitch(midiPitch,fifths>=0);
                                    dataWriter.setPitch(pitchesNote, newPitch, undoRedoActionsCache);

                                }
                            }


                        }

                    }
                    // Runs once, after the first measure has been scanned, and only when shifting
                    // the written interval by a nonzero amount; transpose elements in later
                    // measures are never adjusted.
                    if (i == 0 && (semitonesToTranspose != 0)&&alterTranspose)
                    {
                        if(transposeAlter==null)
                        {
                            // If the first measure has no transpose, a new one is made, but it is
                            // attached only if that measure had an attributes item. Attaching it
                            // replaces that item's transpose array with this single element.
                            transposeAlter = new transpose();
                            if (attributesAlterKey != null)
                            {
                                List<transpose> transposeDirectionList = new List<transpose>();
                                transposeDirectionList.Add(transposeAlter);
                                attributesAlterKey.Edit("transpose", transposeDirectionList.ToArray(),undoRedoActionsCache);
                                attributesAlterTranspose = attributesAlterKey;
                            }
                        }

                        // chromatic is lowered by the semitone count, then reduced with the C#
                        // decimal remainder, which keeps the dividend's sign. For example, -10
                        // shifted by 5 gives -15 % 12 = -3, and 0 shifted by -3 gives 3.
                        decimal chromatic = transposeAlter.chromatic;

                        chromatic -= (decimal)semitonesToTranspose;
                        chromatic %= 12;

                        transposeAlter.Edit("chromatic", chromatic,undoRedoActionsCache);
                        // Runs after chromatic is stored, so calculateDiatonic sees the new value.
                        dataWriter.calculateDiatonic(transposeAlter,undoRedoActionsCache);

                        //Limpar transpose se for 0
                        if (transposeAlter.chromatic == 0 && attributesAlterTranspose != null)
                        {
                            // Passing null drops the owner's entire transpose array, not only this
                            // element.
                            attributesAlterTranspose.Edit("transpose", null,undoRedoActionsCache);
                        }
                    }

                }
            }

            // In note mode the caller saves instead, as transposeAllScore does after every part.
            if(alterTranspose)
                saveUndoRedoOperations();


        }

        /// <summary>
        /// The transpose methods here don't call this. It reaches updateGraphicData through
        /// scoreViewer's editor rather than calling it on this instance.
        /// </summary>
        public void completeTranspose()
        {
            scoreViewer.getScoreEditor().updateGraphicData();
        }



        public void setMidiPlayerInstant(MidiPlayer midiPlayerInstant)
        {
            this.midiPlayerInstant = midiPlayerInstant;
        }


        /// <summary>
        /// This and the following setter/getter pairs only store or return a value. None checks its
        /// argument, so -1 or any out-of-range index is kept as given.
        /// </summary>
        public void setAccidentalSelected(int accidentalSelected)
        {
            this.accidentalSelected = accidentalSelected;
        }

        public int getAccidentalSelected()
        {
            return accidentalSelected;
        }


        public void setEditorMode(int editorMode)
        {
            this.editorMode = editorMode;
        }

        public int getEditorMode()
        {
            return editorMode;
        }

        public void setFigureSelected(int figureSelected)
        {
            this.figureSelected = figureSelected;
        }

        public int getFigureSelected()
        {
            return figureSelected;
        }

        public void setFigureTempoSelected(int figureTempoSelected)
        {
            this.figureTempoSelected = figureTempoSelected;
        }

        public int getFigureTempoSelected()
        {
            return figureTempoSelected;
        }

        public void setKeySelected(int keySelected)
        {
            this.keySelected = keySelected;
        }

        public int getKeySelected()
        {
            return keySelected;
        }



        public void setClefSelected(int clefSelected)
        {
            this.clefSelected = clefSelected;
        }

        public int getClefSelected()
        {
            return clefSelected;
        }

        public void setTimeSelected(int timeSelected)
        {
            this.timeSelected = timeSelected;
        }

        public int getTimeSelected()
        {
            return timeSelected;
        }



        public void setDotSelected(int dotSelected)
        {
            this.dotSelected = dotSelected;
        }

        public int getDotSelected()
        {
            return dotSelected;
        }

        public void setDynamicsSelected(int dynamicsSelected)
        {
            this.dynamicsSelected = dynamicsSelected;
        }

        public int getDynamicsSelected()
        {
            return dynamicsSelected;
        }

        public void setOrnamentsSelected(int ornamentsSelected)
        {
            this.ornamentsSelected = ornamentsSelected;
        }

        public int getOrnamentsSelected()
        {
            return ornamentsSelected;
        }

        public void setAcentsSelected(int acentsSelected)
        {
            this.acentsSelected = acentsSelected;
        }

        public int getAcentsSelected()
        {
            return acentsSelected;
        }


        public void setRepeatSelected(int repeatSelected)
        {
            this.repeatSelected = repeatSelected;
        }

        public int getRepeatSelected()
        {
            return repeatSelected;
        }

        public void setNotationSelected(int notationSelected)
        {
            this.notationSelected = notationSelected;
        }

        public int getNotationSelected()
        {
            return notationSelected;
        }

        public void setGraceSelected(int graceSelected)
        {
            this.graceSelected = graceSelected;
        }

        public int getGraceSelected()
        {
            return graceSelected;
        }

        public void setToolIndex(int toolIndex)
        {
            this.toolIndex = toolIndex;
        }

        public int getToolIndex()
        {
            return toolIndex;
        }



        /// <summary>
        /// Despite the name, stores both the X and the Y position.
        /// </summary>
        public void setChangeCurPosYSaved(float changeCurPosXSaved,float changeCurPosYSaved)
        {
            this.changeCurPosXSaved = changeCurPosXSaved;
            this.changeCurPosYSaved = changeCurPosYSaved;
        }


        public void setIndexCurMeasure(int indexCurMeasure)
        {
            this.indexCurMeasure = indexCurMeasure;
        }


        public void setColumnMeasureRep(int columnMeasureRep)
        {
            this.columnMeasureRep = columnMeasureRep;
        }



        public void setTempoDot(bool dotTempoSelected)
        {
            this.dotTempoSelected = dotTempoSelected;
        }

        public bool getTempoDot()
        {
            return dotTempoSelected;
        }

        public void setTempoValue(double tempoValue)
        {
            this.tempoValue = tempoValue;
        }

        public void setWordsTempo(string wordsTempo)
        {
            this.wordsTempo = wordsTempo;
        }


        public void setAddTempo(bool addTempo)
        {
            this.addTempo = addTempo;
        }

        public bool isAddTempo()
        {
            return addTempo;
        }

        public void setDeleteTempo(bool deleteTempo)
        {
            this.deleteTempo = deleteTempo;
        }

        public bool isDeleteTempo()
        {
            return deleteTempo;
        }


        /// <summary>
        /// Stores a voice number, not a list position; getVoiceIndex(CursorPosition) compares
        /// folded voice numbers against it.
        /// </summary>
        public void setVoiceIndex(int voiceSelected)
        {
            this.voiceSelected = voiceSelected;
        }

        public int getVoiceIndex()
        {
            return voiceSelected;
        }

        public float getYMinDist()
        {
            return yMinDist;
        }


        /// <summary>
        /// Folds each voice into 1 to 4 with ((voice - 1) % 4) + 1 before comparing, so voice 6
        /// counts as 2: (5 % 4) + 1 = 2. Returns the first matching list position, or 0 when the
        /// list is null or nothing matches, so 0 can mean either the first entry or no match.
        /// </summary>
        public int getVoiceIndex(CursorPosition cursorPosition)
        {
            if (cursorPosition.VoicePositions != null)
            {
                for (int i = 0; i < cursorPosition.VoicePositions.Count; i++)
                {
                    int curVoice = ((cursorPosition.VoicePositions[i].Voice - 1) % 4) + 1;
                    if (curVoice == voiceSelected)
                    {
                        return i;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Compares voice numbers exactly, without folding. When none matches it returns 0 if
        /// voiceSelected is -1, and -1 otherwise, so callers must handle a negative result.
        /// </summary>
        public int getVoiceIndexSelected(CursorPosition cursorPosition, int voice)
        {
            if (cursorPosition.VoicePositions != null)
            {
                for (int i = 0; i < cursorPosition.VoicePositions.Count; i++)
                {
                    if (cursorPosition.VoicePositions[i].Voice == voice)
                    {
                        return i;
                    }
                }
            }
            if (voiceSelected == -1)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }

        public int getColumnMeasureRep()
        {
            return columnMeasureRep;
        }

        public ScoreViewer getScoreViewer()
        {
            return scoreViewer;
        }



        /// <summary>
        /// Replaces both undo lists with new empty ones, sets indexUndoRedo to -1 (below any list
        /// index), then passes false to updateSaveFileIcon.
        /// </summary>
        public void resetUndoRedo()
        {
            undoRedoActionsCache = new List<UndoRedoAction>();
            undoRedoActionsAllMeasures = new List<List<UndoRedoAction>>();
            indexUndoRedo = -1;
            scoreViewer.getScoreScreen().updateSaveFileIcon(false);
        }


    }
}
