/*
 * Drives the started app through its main-screen tiles and checks the score each path ends on.
 * Each test copies the bundled two-parts.musicxml into a folder under Phone.DataFolder, then taps,
 * selects and types through Phone. shownScore pulls the score from the ScoreScreen on top, and
 * time reads its opening time signature. The library test also counts staff lines in a canvas
 * screenshot, and the recent-files test restarts the app with Launcher.Start.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using SkiaSharp;
using WelteRix.viewers;
using Xunit;

namespace WelteRix.Tests
{
    public class MainScreenTilesTests
    {
        /// <summary>
        /// Fails unless a ScoreScreen is on top; the viewer comes from its private scoreViewer
        /// field by reflection, so renaming that field breaks these tests.
        /// </summary>
        static scorepartwise shownScore()
        {
            Assert.IsType<ScoreScreen>(Phone.Top);
            ScoreViewer viewer = (ScoreViewer)typeof(ScoreScreen).GetField("scoreViewer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Phone.Top);
            return viewer.getScore();
        }

        static string time(scorepartwise score)
        {
            // Takes the first part, first measure, first attributes and first time: beats 3 and
            // beat type 4 give "3/4".
            time time = score.part[0].measure[0].Items.OfType<attributes>().First().time[0];
            return time.beats[0] + "/" + time.beatType[0];
        }

        [Fact]
        public void TheLibraryOpensTheBundledSampleOfEachFormatAndAFavourite()
        {
            StartTests.start();
            string library = Path.Combine(Phone.DataFolder, "ForteLibrary");
            Directory.CreateDirectory(library);
            // Under a .fnfm name in ForteLibrary the copy is listed after the four samples as the
            // favourite Waltz.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "data", "two-parts.musicxml"), Path.Combine(library, "Waltz.fnfm"));
            // The samples in the order the library lists them: .fnfm, .mid, .mxl, .musicxml.
            foreach (int sample in new[] { 0, 1, 2, 3 })
            {
                Phone.Tap("frameLibrary");
                Phone.Select("ListView", sample);
                scorepartwise score = shownScore();
                Assert.Equal(2, score.part.Length);
                Assert.Equal("3/4", time(score));
                Assert.Equal("G4,480 B4,480 D5,480", ScoreViewTests.notes(score.part[0].measure[0]));
                // The second part must hold 8 measures that each contain at least one note that is
                // not a rest.
                Assert.Equal(8, score.part[1].measure.Count(m => m.Items.OfType<note>().Any(n => !n.isRest())));
                string png = Path.Combine(Phone.DataFolder, "sample" + sample + ".png");
                Phone.Shot("canvasView", png);
                using (SKBitmap shot = SKBitmap.Decode(png))
                {
                    // Shown: rows dark across most of the canvas, the five lines of each of the two staves.
                    bool[] line = Enumerable.Range(0, shot.Height).Select(y => Enumerable.Range(0, shot.Width).Count(x => shot.GetPixel(x, y).Red < 128) > shot.Width / 2).ToArray();
                    // Only a row that starts a dark run counts (y 0, or a dark row under a light
                    // one), so a line two rows thick counts once.
                    Assert.Equal(10, Enumerable.Range(0, line.Length).Count(y => line[y] && (y == 0 || !line[y - 1])));
                }
                Phone.Back();
                Assert.IsType<MainScreen>(Phone.Top);
            }
            // The favourite comes after the samples and is read from the library folder.
            Phone.Tap("frameLibrary");
            Assert.Contains("[4] forte_file.png | Waltz", Phone.Screen());
            Phone.Select("ListView", 4);
            // The favourite shows the copied file's notes, not a sample's, with C5 in a chord on
            // A4.
            Assert.Equal("A4,480 +C5,480 rest,480 F4,480", ScoreViewTests.notes(shownScore().part[0].measure[0]));
        }

        [Fact]
        public void AScoreSavedAsIsListedInRecentFilesAndReopensAfterARestart()
        {
            StartTests.start();
            // The reader records a score it opens from the Workspace tile; not the library's samples.
            string workspace = Path.Combine(Phone.DataFolder, "ForteWorkspace");
            Directory.CreateDirectory(workspace);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "data", "two-parts.musicxml"), Path.Combine(workspace, "two-parts.musicxml"));
            Phone.Tap("frameFolder");
            // Opening the copied file from the Workspace tile records it as a recent file.
            Phone.Select("ListView", 0);
            Phone.Back();
            Phone.Tap("frameLibrary");
            Phone.Select("ListView", 3);
            ScoreScreenTests.asEditor(() =>
            {
                Phone.Tap("imageShare");
                Phone.Type("Minuet", "kept");
                Phone.Tap("Save");
                // A tap on a file that is there keeps the folder that the picker shows.
                Phone.Select("ListView", 0);
                Phone.Tap("Save");
                Phone.Answer("OK");
            });
            // After the restart the list must come from what was stored, not from the pages of the
            // earlier run.
            Launcher.Start();
            Phone.Tap("layRecentFiles");
            // Newest first: kept.musicxml, saved last, at [0], then two-parts.musicxml, opened
            // earlier, at [1], both in the workspace folder.
            Assert.EndsWith("ListView\n  [0] musicxml_file.png | kept.musicxml | " + Path.Combine(workspace, "kept.musicxml") +
                "\n  [1] musicxml_file.png | two-parts.musicxml | " + Path.Combine(workspace, "two-parts.musicxml") + "\n", Phone.Screen());
            Phone.Select("ListView", 0);
            // kept holds the library sample's notes, so the save wrote the sample it had opened.
            Assert.Equal("G4,480 B4,480 D5,480", ScoreViewTests.notes(shownScore().part[0].measure[0]));
            Phone.Back();
            Phone.Tap("layRecentFiles");
            Phone.Select("ListView", 1);
            Assert.Equal("A4,480 +C5,480 rest,480 F4,480", ScoreViewTests.notes(shownScore().part[0].measure[0]));
        }

        [Fact]
        public void TheNewScoreWizardMakesTheScoreChosen()
        {
            StartTests.start();
            Phone.Tap("layNewScore");
            Phone.Type("CustomEntry", "My Waltz");
            Phone.Tap("Done");
            // The instrument canvas is first painted by its timer.
            Phone.Wait(0.2);
            Phone.Tap("Done");
            // Done with no instrument dropped shows this alert, and the wizard stays on the same
            // page.
            Assert.Equal("alert \"Error\": Choose at least one instrument [OK]", Phone.Dialog);
            Phone.Answer("OK");
            // The first two instruments (Accordion, Acoustic Bass) dragged from the list onto the score half.
            Phone.Touch("SKCanvasView", 200, 98, 900, 98);
            Phone.Touch("SKCanvasView", 200, 152, 900, 200);
            Phone.Tap("Done");
            Phone.Choose("Picker", 2);
            // Two flats.
            Phone.Tap("key13.png");
            // The entry showing 32 is set to 8, the measure count every part has below.
            Phone.Type("32", "8");
            Phone.Tap("Done");
            scorepartwise score = shownScore();
            // The parts follow the drag order, with MIDI programs 22 and 33.
            Assert.Equal(new[] { "22", "33" }, score.partlist.Items.OfType<scorepart>().Select(part => part.midiinstrument[0].midiprogram));
            Assert.Equal("3/4", time(score));
            Assert.All(score.part, part => Assert.Equal(8, part.measure.Length));
            // Fifths -2 is the two flats chosen, set in the first measure of every part.
            Assert.All(score.part, part => Assert.Equal("-2", part.measure[0].Items.OfType<attributes>().First().key[0].Items[0].ToString()));
            Assert.Contains("My Waltz", score.credit.SelectMany(credit => credit.Items.OfType<formattedtext>()).Select(text => text.Value));
        }
    }
}
