/*
 * Renders the bundled two-parts score with a ScoreViewer and checks pixels where the layout put
 * staff lines and a rest, then edits the score on a ScoreScreen with the editor's tools. ink maps
 * a box given in score units onto the 1280-pixel-wide bitmap and counts dark pixels. openInEditor
 * pushes a ScoreScreen laid out at screen size and returns its viewer in the editor submenu. touch
 * turns a point relative to a measure into a screen touch using the viewer's zoom and scroll.
 * Edits are read back with notes, which prints a measure as pitch and duration tokens.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using WelteRix.midiTools;
using WelteRix.plaform;
using WelteRix.sf2.soundfontFormat.samples;
using WelteRix.viewers;
using Xunit;

namespace WelteRix.Tests
{
    public class ScoreViewTests
    {
        private static scorepartwise readTestScore()
        {
            // Reads the file bytes on each call and parses them under the name two-parts.musicxml.
            return MainScreen.readScore("two-parts.musicxml", File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "data", "two-parts.musicxml")));
        }

        private static Stream resource(string name)
        {
            // Resource names carry the WelteRix.Resources. prefix in the assembly holding
            // ScoreViewer, e.g. WelteRix.Resources.Roboto-Regular.ttf; a name that is not found
            // gives null.
            return typeof(ScoreViewer).Assembly.GetManifestResourceStream("WelteRix.Resources." + name);
        }

        /// <summary>
        /// The dark pixels of the frame in a box given in score units (zoom 0.8645, no scroll).
        /// </summary>
        private static int ink(SKBitmap bitmap, float x0, float y0, float x1, float y1)
        {
            // A 1480.644-unit page fitted to 1280 pixels gives about 0.8645 pixels per unit.
            float zoom = 1280 / 1480.644f;
            int count = 0;
            // The box runs from the floor of its start to the ceiling of its end, both included:
            // x0 = x1 = 100 maps to 86.45, so columns 86 and 87 are counted.
            for (int x = (int)(x0 * zoom); x <= (int)Math.Ceiling(x1 * zoom); x++)
            {
                for (int y = (int)(y0 * zoom); y <= (int)Math.Ceiling(y1 * zoom); y++)
                {
                    count += bitmap.GetPixel(x, y).Red < 160 ? 1 : 0;
                }
            }
            return count;
        }

        [Fact]
        public void TheViewerDrawsStaffLinesAndNotesWhereItsLayoutPutsThem()
        {
            DrawPerformerPlatforms drawer = new DrawPerformerPlatforms(resource("MidisoftClassic.ttf"), resource("Roboto-Regular.ttf"), resource("Roboto-Bold.ttf"),
                resource("Roboto-Italic.ttf"), resource("Roboto-BoldItalic.ttf"), resource("SimSun.ttf"));
            ScoreViewer viewer = new ScoreViewer(drawer, true, null);
            viewer.setMidiPlayer(new MidiPlayer(null, null));
            scorepartwise score = readTestScore();
            viewer.setScore(score);
            SKBitmap bitmap = new SKBitmap(1280, 800);
            SKCanvas canvas = new SKCanvas(bitmap);
            canvas.Clear(SKColors.White);
            // The canvas must be set before runFrame paints the frame onto it.
            drawer.setCanvas(canvas);
            viewer.runFrame(true);

            // The whole-score frame fits a 1480.644-unit page to the view width, unscrolled.
            scorepartwisePartMeasure measure = score.part[0].measure[1];
            float xEnd = measure.X + (float)measure.width;
            for (int line = 0; line < 5; line++)
            {
                float y = measure.Y + measure.Ystaffs[0] + 10 * line;
                Assert.True(ink(bitmap, xEnd - 8, y, xEnd - 8, y) > 0, "staff line " + line);
                // The gap 4 to 6 units below each line must be blank, so each hit is a thin line
                // and not a filled band.
                Assert.Equal(0, ink(bitmap, xEnd - 8, y + 4, xEnd - 8, y + 6));
            }
            // The quarter rest's glyph: more ink at its place than on the same box of bare staff.
            note rest = (note)measure.Items[1];
            // default-y is subtracted because it counts upward from the staff top, while screen y
            // grows downward.
            float xRest = measure.X + (float)rest.defaultx, yRest = measure.Y + measure.Ystaffs[0] - (float)rest.defaulty;
            // The 30-unit box at the rest is compared with the same box 60 units to its left; the
            // rest must add more than 60 dark pixels.
            Assert.True(ink(bitmap, xRest - 5, yRest - 25, xRest + 25, yRest + 5) > ink(bitmap, xRest - 65, yRest - 25, xRest - 35, yRest + 5) + 60);

            // A verse on the chord's second note joins the first note's verses, in their order.
            string chordLyric = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "two-parts.musicxml")).Replace("<octave>5</octave></pitch>\n        <duration>2</duration><voice>1</voice><type>quarter</type>",
                "<octave>5</octave></pitch>\n        <duration>2</duration><voice>1</voice><type>quarter</type><lyric number=\"2\"><text>Lo</text></lyric>");
            score = MainScreen.readScore("two-parts.musicxml", System.Text.Encoding.UTF8.GetBytes(chordLyric));
            viewer.setScore(score);
            viewer.runFrame(true);
            // After the frame, the first note lists both verses as number then text, in verse
            // order.
            Assert.Equal("1La 2Lo", string.Join(" ", score.part[0].measure[0].Items.OfType<note>().First().lyric.Select(l => l.getNumberInt() + l.getText())));
        }
        /// <summary>
        /// The test score on a ScoreScreen on top of the started app, laid out at the screen's size, with its
        /// viewer (a private field of the page) in the editor submenu.
        /// </summary>
        private static ScoreViewer openInEditor(scorepartwise score)
        {
            StartTests.start();
            // The canvas gets the screen's size by hand before the page is pushed, and the wait
            // lets the push finish before the viewer is read.
            ScoreScreen screen = new ScoreScreen(new SoundfontManager(), null, "two-parts", score);
            ((SKCanvasView)screen.FindByName("canvasView")).Layout(new Xamarin.Forms.Rectangle(0, 0, Phone.ScreenWidth, Phone.ScreenHeight));
            Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(screen);
            Phone.Wait(0.1);
            ScoreViewer viewer = (ScoreViewer)typeof(ScoreScreen).GetField("scoreViewer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
            viewer.setSubmenuIndex(ScoreScreen.EDITOR_INDEX);
            return viewer;
        }

        /// <summary>
        /// A finger on the score canvas at x, y from the measure's start and its first staff's top line.
        /// </summary>
        private static void touch(ScoreViewer viewer, scorepartwisePartMeasure measure, float x, float y)
        {
            float zoom = viewer.getZoomLevel();
            // Score units times zoom, minus scroll, give screen pixels: with zoom 2, measure.X
            // 100, x 10 and scroll 50, the touch lands at 170.
            Phone.Touch("canvasView", (measure.X + x) * zoom - viewer.getDrawPerformer().getScrollXPos(),
                (measure.Y + measure.Ystaffs[0] + y) * zoom - viewer.getDrawPerformer().getScrollYPos());
            Phone.Wait(0.1);
        }

        internal static string notes(scorepartwisePartMeasure measure)
        {
            // A chord note gets +, a rest prints rest, any other note prints step and octave, and
            // the duration follows a comma, e.g. A4,480 +C5,480 for a two-note chord.
            return string.Join(" ", measure.Items.OfType<note>().Select(n => (n.hasChord() ? "+" : "") + (n.isRest() ? "rest" : n.getPitch().step + n.getPitch().octave) + "," + n.getDuration()));
        }

        [Fact]
        public void TheAddNoteToolAddsANoteThatUndoTakesAwayAndRedoPutsBack()
        {
            scorepartwise score = readTestScore();
            ScoreViewer viewer = openInEditor(score);
            viewer.setToolIndex(ScoreEditor.ADD_ERASE_NOTE_INDEX);
            viewer.getScoreEditor().setEditorMode(ScoreEditor.ADD_NOTE_INDEX);
            scorepartwisePartMeasure measure = score.part[0].measure[0];
            note rest = measure.Items.OfType<note>().First(n => n.isRest());
            // On the rest, on the second line from the bottom: a G4 of the selected figure (480 divisions).
            touch(viewer, measure, (float)rest.defaultx + 6, 30);
            // The rest becomes a G4 of the same 480 divisions, and the chord before it is
            // untouched.
            Assert.Equal("A4,480 +C5,480 G4,480 F4,480", notes(score.part[0].measure[0]));
            viewer.getScoreEditor().undoOperation();
            Assert.Equal("A4,480 +C5,480 rest,480 F4,480", notes(score.part[0].measure[0]));
            viewer.getScoreEditor().redoOperation();
            Assert.Equal("A4,480 +C5,480 G4,480 F4,480", notes(score.part[0].measure[0]));
        }

        [Fact]
        public void TheKeyClefAndTimeToolsChangeTheMeasureAttributes()
        {
            scorepartwise score = readTestScore();
            ScoreViewer viewer = openInEditor(score);
            ScoreEditor editor = viewer.getScoreEditor();
            // Each tool takes its choice first, then a touch 20 units below the top line, on the
            // middle line, at a measure's first note.
            viewer.setToolIndex(ScoreEditor.KEY_INDEX);
            editor.setKeySelected(1);
            touch(viewer, score.part[0].measure[1], (float)((note)score.part[0].measure[1].Items[0]).defaultx + 6, 20);
            viewer.setToolIndex(ScoreEditor.CLEF_INDEX);
            editor.setClefSelected(2);
            touch(viewer, score.part[0].measure[1], (float)score.part[0].measure[1].Items.OfType<note>().First().defaultx + 6, 20);
            viewer.setToolIndex(ScoreEditor.TIME_INDEX);
            editor.setTimeSelected(0);
            touch(viewer, score.part[0].measure[1], (float)score.part[0].measure[1].Items.OfType<note>().First().defaultx + 6, 20);
            // Time 6 is 6/8, as long as the 3/4 that the first measure holds.
            editor.setTimeSelected(6);
            // This touch is on the first measure, so 6/8 lands there while the second measure
            // keeps the 2/4 set just before.
            touch(viewer, score.part[0].measure[0], (float)score.part[0].measure[0].Items.OfType<note>().First().defaultx + 6, 20);
            foreach (scorepartwisePart part in score.part)
            {
                // Single needs exactly one attributes with a time in the measure, so the change
                // must edit the existing time rather than add a second one.
                time time = part.measure[0].Items.OfType<attributes>().Single(a => a.time != null).time[0];
                Assert.Equal("6/8", time.beats[0] + "/" + time.beatType[0]);
            }

            attributes[] voice = score.part[0].measure[1].Items.OfType<attributes>().ToArray();
            attributes[] bass = score.part[1].measure[1].Items.OfType<attributes>().ToArray();
            // Key 1 is two sharps, in every part; clef 2 is C on line 1, on the touched staff; time 0 is 2/4.
            Assert.Equal(2, voice.Single(a => a.key != null).key[0].getFifthsInt());
            Assert.Equal(2, bass.Single(a => a.key != null).key[0].getFifthsInt());
            clef clef = voice.Single(a => a.clef != null).clef[0];
            Assert.Equal("C1", clef.sign + clef.line);
            Assert.All(bass, a => Assert.Null(a.clef));
            foreach (attributes[] part in new[] { voice, bass })
            {
                time time = part.Single(a => a.time != null).time[0];
                Assert.Equal("2/4", time.beats[0] + "/" + time.beatType[0]);
            }
        }

        [Fact]
        public void CopyAndPasteOfAMeasureCopiesItsNotes()
        {
            scorepartwise score = readTestScore();
            ScoreViewer viewer = openInEditor(score);
            viewer.setToolIndex(ScoreEditor.SCORE_SETTINGS_INDEX);
            // Selects the bass's second measure, copies it as ScoreScreen's copy button does, then pastes it
            // at the cursor in the first.
            scorepartwisePartMeasure source = score.part[1].measure[1];
            touch(viewer, source, (float)((note)source.Items[0]).defaultx + 6, 20);
            ScoreDrawer selection = viewer.getScoreDrawer();
            // The selection bounds are passed in the order copyMeasures takes them: start and end
            // measure, track and staff of each end, then the note indexes at each end.
            viewer.getScoreEditor().copyMeasures(selection.getMeasureCopyStart(), selection.getMeasureCopyEnd(), selection.getTrackStart(), selection.getStaffStart(),
                selection.getTrackEnd(), selection.getStaffEnd(), selection.getIndexNoteMeasureStart(), selection.getIndexNoteMeasureEnd());
            // A touch halfway across the bass's first measure places the cursor there, and the
            // paste writes at that cursor.
            touch(viewer, score.part[1].measure[0], (float)score.part[1].measure[0].width / 2, 20);
            viewer.getScoreEditor().pasteMeasures(viewer.getScoreEditor().getCursorPosition());
            // 1440 divisions is 3 × 480, one B2 filling the whole 3/4 measure, now in both bass
            // measures.
            Assert.Equal("B2,1440", notes(score.part[1].measure[0]));
            Assert.Equal("B2,1440", notes(score.part[1].measure[1]));
            // The voice's first measure is unchanged, so the paste covers only the copied staff.
            Assert.Equal("A4,480 +C5,480 rest,480 F4,480", notes(score.part[0].measure[0]));
        }
    }
}
