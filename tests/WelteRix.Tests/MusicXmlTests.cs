/*
 * Checks the MusicXML model on a two-part sample score from the data folder next to the test
 * binaries. The tests confirm that MainScreen.readScore normalises the score, that saving it as
 * MusicXML, MXL and fnfm and reading it back keeps the same notes, and that pitch edits undo and
 * redo. describe flattens a score into one line per part using the model's own accessors. Two
 * scores therefore compare equal as strings when the fields it prints match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using WelteRix.musicxml;
using WelteRix.musicxmlUtilities;
using WelteRix.utilities;
using Xunit;

namespace WelteRix.Tests
{
    public class MusicXmlTests
    {
        private static scorepartwise readTestScore()
        {
            // Loads the sample through FileManager alone, without passing it through readScore as
            // the first test does.
            return new FileManager().loadMusicXMLFile(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "data", "two-parts.musicxml")));
        }

        /// <summary>
        /// The parts, measures and their items as text, through the model's own readers.
        /// </summary>
        private static string describe(scorepartwise score)
        {
            StringBuilder text = new StringBuilder();
            foreach (scorepartwisePart part in score.part)
            {
                text.Append(part.id + ":");
                foreach (scorepartwisePartMeasure measure in part.measure)
                {
                    text.Append(" |" + measure.number);
                    foreach (object item in measure.Items)
                    {
                        text.Append(' ');
                        if (item is attributes a)
                        {
                            // Prints divisions, key fifths, time and clef from the first entry of
                            // each, for example "480 key-1 3/4 G2".
                            text.Append(a.divisions + " key" + a.key[0].getFifthsInt() + " " + a.time[0].beats[0] + "/" + a.time[0].beatType[0] + " " + a.clef[0].sign + a.clef[0].line);
                        }
                        else if (item is direction d)
                        {
                            // Prints the element name of the first direction type, the first
                            // dynamics mark and the placement, for example "dynamics,mf,below".
                            text.Append(d.directiontype[0].ItemsElementName[0] + "," + ((dynamics)d.directiontype[0].Items[0]).ItemsElementName[0] + "," + d.placement);
                        }
                        else if (item is barline b)
                        {
                            // Prints location and bar style, for example "right,lightheavy".
                            text.Append(b.location + "," + b.barstyle.Value);
                        }
                        else
                        {
                            note n = (note)item;
                            pitch p = n.getPitch();
                            // A leading "+" marks a chord member. A pitch prints as step, alter
                            // (only when set) and octave, followed by the duration. For example, B
                            // with alter -1 in octave 2 lasting 1440 gives "B-12,1440".
                            text.Append((n.hasChord() ? "+" : "") + (n.isRest() ? "rest" : p.step + (p.isAlterNull() ? "" : p.alter.ToString()) + p.octave) + "," + n.getDuration());
                            // Adds the note type and ",measure" for a whole-measure rest.
                            text.Append(n.type != null ? "," + n.type.Value : "").Append(n.isRestMeasureYes() ? ",measure" : "");
                            foreach (object noteItem in n.Items)
                            {
                                text.Append(noteItem is tie t ? ",tie-" + t.type : "");
                            }
                            // The first item of the first notation is read as tied, giving
                            // ",tied-start" or ",tied-stop".
                            text.Append(n.notations != null ? ",tied-" + ((tied)n.notations[0].Items[0]).type : "");
                            // The lyric prints as its number followed by its text, so number 1
                            // with text La gives ",1La".
                            text.Append(n.lyric != null ? "," + n.lyric[0].getNumberInt() + n.lyric[0].getText() : "");
                        }
                    }
                }
                text.Append('\n');
            }
            return text.ToString();
        }

        [Fact]
        public void OpenedScoreIsNormalisedAndSavedMusicXmlMxlAndFnfmReopenToTheSameNotes()
        {
            byte[] file = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "data", "two-parts.musicxml"));
            scorepartwise score = MainScreen.readScore("two-parts.musicxml", file);
            string notes = describe(score);
            // With 480 divisions per quarter, a 3/4 measure lasts 1440, which is the whole-measure
            // rest of P2.
            Assert.Equal(
                "P1: |1 480 key-1 3/4 G2 dynamics,mf,below A4,480,quarter,1La +C5,480,quarter rest,480,quarter F4,480,quarter,tie-start,tied-start" +
                " |2 F4,960,half,tie-stop,tied-stop rest,480,quarter right,lightheavy\n" +
                "P2: |1 480 key-1 3/4 F4 rest,1440,measure |2 B-12,1440,half\n", notes);
            Assert.Equal("Voice", ((scorepart)score.partlist.Items[0]).partname.Value);

            FileManager fileManager = new FileManager();
            byte[] musicXml = fileManager.saveMusicXMLFile(score);
            // The saved MusicXML carries the DOCTYPE with the public and system identifiers from
            // MusicXMLConstants.
            Assert.Contains("<!DOCTYPE score-partwise PUBLIC \"" + MusicXMLConstants.publicId + "\" \"" + MusicXMLConstants.systemID + "\">", Encoding.UTF8.GetString(musicXml));
            // The file names differ only in extension, each matching the format of the bytes
            // passed with it, and every format has to read back to the same description.
            Assert.Equal(notes, describe(MainScreen.readScore("song.musicxml", musicXml)));
            Assert.Equal(notes, describe(MainScreen.readScore("song.mxl", fileManager.saveMXLFile(score))));
            Assert.Equal(notes, describe(MainScreen.readScore("song.fnfm", fileManager.saveFnfmFile(score))));
            Assert.Equal("song", fileManager.removeFileExtension("song.fnfm"));
        }

        [Fact]
        public void PitchEditIsUndoneAndRedone()
        {
            // Item 2 of part 1's first measure is the A4 quarter, after the attributes and the
            // dynamics direction.
            note n = (note)readTestScore().part[0].measure[0].Items[2];
            List<UndoRedoAction> undoRedoActions = new List<UndoRedoAction>();
            n.getPitch().Edit("alter", (decimal)1, undoRedoActions);
            n.getPitch().Edit("octave", "5", undoRedoActions);
            // Alter 1 followed by octave 5 concatenates to "15".
            Assert.Equal("15", n.getPitch().alter + n.getPitch().octave);

            // Undone from the last recorded action back to the first.
            for (int i = undoRedoActions.Count - 1; i >= 0; i--)
            {
                undoRedoActions[i].ObjToModify.Undo(undoRedoActions[i]);
            }
            // "04" is alter 0 and octave 4, the A4 the note started as.
            Assert.Equal("04", n.getPitch().alter + n.getPitch().octave);

            // Redone in the order the actions were recorded.
            foreach (UndoRedoAction action in undoRedoActions)
            {
                action.ObjToModify.Redo(action);
            }
            Assert.Equal("15", n.getPitch().alter + n.getPitch().octave);
        }
    }
}
