using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Host;
using Plugin.InAppBilling;
using SkiaSharp;
using WelteRix.utilities;
using WelteRix.viewers;
using Xunit;

namespace WelteRix.Tests
{
    public class ScoreScreenTests
    {
        static string workspace => Path.Combine(Phone.DataFolder, "ForteWorkspace");

        static string testScore => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "two-parts.musicxml"));

        /// <summary>
        /// Starts the app with the file in its workspace folder and opens it from the folder tile.
        /// </summary>
        static void openFromFolder(string fileName, string text)
        {
            StartTests.start();
            Directory.CreateDirectory(workspace);
            File.WriteAllText(Path.Combine(workspace, fileName), text);
            Phone.Tap("frameFolder");
            Phone.Select("ListView", 0);
            Assert.IsType<ScoreScreen>(Phone.Top);
        }

        /// <summary>
        /// Buys the editor from the score screen as a reader does (editor button, Get Premium, No to the
        /// newsletter, the purchase) with billing answering paid, then runs the steps in the editor edition.
        /// </summary>
        internal static void asEditor(Action steps)
        {
            IInAppBilling billing = CrossInAppBilling.Current;
            CrossInAppBilling.Current = new InAppBillingImplementation { AnswersPaid = true };
            try
            {
                Phone.Tap("btnEditor");
                Phone.Tap("Get Premium");
                Phone.Answer("No");
                Assert.Equal(Constants.FORTE_EDITOR_VERSION, Constants.VERSION);
                Assert.IsType<ScoreScreen>(Phone.Top);
                steps();
            }
            finally
            {
                CrossInAppBilling.Current = billing;
                Constants.VERSION = Constants.FORTE_READER_VERSION;
            }
        }

        [Fact]
        public void AScoreOpenedFromTheFolderTileIsShown()
        {
            openFromFolder("two-parts.musicxml", testScore);
            string png = Path.Combine(Phone.DataFolder, "score.png");
            Phone.Shot("canvasView", png);
            using (SKBitmap shot = SKBitmap.Decode(png))
            {
                // Rows dark across most of the canvas: the staff lines, five for each of the two staves.
                bool[] line = Enumerable.Range(0, shot.Height).Select(y => Enumerable.Range(0, shot.Width).Count(x => shot.GetPixel(x, y).Red < 128) > shot.Width / 2).ToArray();
                Assert.Equal(10, Enumerable.Range(0, line.Length).Count(y => line[y] && (y == 0 || !line[y - 1])));
            }
        }

        [Fact]
        public void PlaySoundsTheScoreAndTheScreenReturnsToStoppedAtItsEnd()
        {
            openFromFolder("two-parts.musicxml", testScore);
            // The loop dialog closes with its start field cleared, and the score plays.
            Phone.Tap("playButtonOptions");
            Phone.Tap("btnLoop");
            Phone.Type("1", "");
            Phone.Tap("Ok");
            Phone.Tap("btnPlayBack");
            // The transport buttons hide while playing.
            Assert.DoesNotContain("btnPlayBack", Phone.Screen());
            Phone.Wait(2.5);
            Assert.DoesNotContain("btnPlayBack", Phone.Screen());
            Phone.Wait(1.5);
            Assert.Contains("btnPlayBack", Phone.Screen());
            // Two 3/4 measures at 120 bpm: 3 s of 44.1 kHz 16-bit mono, not silent.
            byte[] wav = File.ReadAllBytes(Path.Combine(Phone.DataFolder, "speaker.wav"));
            Assert.Equal(44 + 3 * 44100 * 2, wav.Length);
            Assert.Contains(wav.Skip(44), b => b != 0);
        }

        [Fact]
        public void AnEditFromThePaletteIsUndoneAndSavedAsMusicXml()
        {
            openFromFolder("two-parts.musicxml", testScore);
            asEditor(() =>
            {
                ScoreViewer viewer = (ScoreViewer)typeof(ScoreScreen).GetField("scoreViewer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Phone.Top);
                Phone.Tap("btnEditor");
                Phone.Tap("btnAddNote");
                Phone.Wait(0.1);
                // A finger on the rest of the first measure, on the second line from the bottom: a G4.
                scorepartwisePartMeasure measure = viewer.getScore().part[0].measure[0];
                note rest = measure.Items.OfType<note>().First(n => n.isRest());
                float zoom = viewer.getZoomLevel();
                Phone.Touch("canvasView", (measure.X + (float)rest.defaultx + 6) * zoom - viewer.getDrawPerformer().getScrollXPos(),
                    (measure.Y + measure.Ystaffs[0] + 30) * zoom - viewer.getDrawPerformer().getScrollYPos());
                Assert.Equal("A4,480 +C5,480 G4,480 F4,480", ScoreViewTests.notes(viewer.getScore().part[0].measure[0]));
                Phone.Tap("btnUndo");
                Assert.Equal("A4,480 +C5,480 rest,480 F4,480", ScoreViewTests.notes(viewer.getScore().part[0].measure[0]));
                Phone.Tap("btnRedo");
                // Save-as offers the file's own format, MusicXML, then the folder picker in save mode.
                Phone.Tap("imageShare");
                Phone.Type("two-parts", "edited");
                Phone.Tap("Save");
                Assert.IsType<xamarinFormsModals.FilePickerModal>(Phone.Top);
                Phone.Tap("Save");
                Phone.Answer("OK");
            });
            scorepartwise saved = MainScreen.readScore("edited.musicxml", File.ReadAllBytes(Path.Combine(workspace, "edited.musicxml")));
            Assert.Equal("A4,480 +C5,480 G4,480 F4,480", ScoreViewTests.notes(saved.part[0].measure[0]));
        }

        [Fact]
        public void MeasureDurationAndScoreInformationChangesAreSavedInPlace()
        {
            openFromFolder("two-parts.musicxml", testScore);
            string file = Path.Combine(workspace, "two-parts.musicxml");
            asEditor(() =>
            {
                Phone.Tap("btnEditor");
                Phone.Tap("btnTimes");
                Phone.Touch("canvasView", 300, 200);
                Phone.Tap("btnMeasureProperties");
                // Two beats instead of three: the first measure loses its last quarter.
                Phone.Choose("Picker", 1);
                Phone.Tap("Ok");
                Phone.Back();
                Assert.Contains("Save the changes before closing?", Phone.Screen());
                Phone.Tap("Cancel");
                Phone.Tap("imageSaveFile");
                Assert.Equal("A4,480 +C5,480 rest,480", ScoreViewTests.notes(MainScreen.readScore(file, File.ReadAllBytes(file)).part[0].measure[0]));

                Phone.Tap("btnSettings");
                Phone.Tap("btnFileSettings");
                Phone.Type("CustomEntry", "Renamed");
                Phone.Tap("Done");
                Phone.Back();
                Assert.Contains("Save the changes before closing?", Phone.Screen());
                Phone.Tap("Cancel");
                Phone.Tap("imageSaveFile");
                Assert.Contains(">Renamed</credit-words>", File.ReadAllText(file));
            });
        }

        [Fact]
        public void TheMixerTransposesAPartToTheChosenKey()
        {
            openFromFolder("two-parts.musicxml", testScore);
            string file = Path.Combine(workspace, "two-parts.musicxml");
            asEditor(() =>
            {
                Phone.Tap("mixerButton");
                Phone.Tap("transpose_mixer.png");
                Phone.Choose("C Major", 9);
                Assert.Contains("Picker \"D Major\"", Phone.Screen());
                Phone.Tap("Ok");
                Phone.Tap("Done");
                Phone.Tap("imageSaveFile");
                // Written a tone up, from F major to G major, for an instrument that sounds a tone lower.
                attributes first = MainScreen.readScore(file, File.ReadAllBytes(file)).part[0].measure[0].Items.OfType<attributes>().First();
                Assert.Equal("1 -2", first.key[0].getFifthsInt() + " " + first.transpose[0].chromatic);
            });
        }

        [Fact]
        public void PdfExportWritesAPagePerScorePage()
        {
            // 250 whole notes: at the PDF's page width 17 measures a line and 10 lines a page, so two pages.
            string measures = string.Concat(Enumerable.Range(2, 249).Select(i => "<measure number=\"" + i + "\"><note><pitch><step>C</step><octave>5</octave></pitch><duration>4</duration></note></measure>"));
            openFromFolder("long.musicxml", "<score-partwise version=\"3.0\"><part-list><score-part id=\"P1\"><part-name>Flute</part-name></score-part></part-list><part id=\"P1\">" +
                "<measure number=\"1\"><attributes><divisions>1</divisions><time><beats>4</beats><beat-type>4</beat-type></time><clef><sign>G</sign><line>2</line></clef></attributes>" +
                "<note><pitch><step>C</step><octave>5</octave></pitch><duration>4</duration></note></measure>" + measures + "</part></score-partwise>");
            asEditor(() =>
            {
                Phone.Tap("imageShare");
                // The fourth of the formats not chosen (FNFM, MXL, MIDI, PDF, WAV).
                Phone.Tap("radio_button_free.png", 3);
                Phone.Tap("Save");
                // The pages are drawn for the PDF at the next paint.
                Phone.Wait(0.1);
                Phone.Tap("Save");
                Phone.Answer("OK");
            });
            string pdf = Encoding.Latin1.GetString(File.ReadAllBytes(Path.Combine(workspace, "long.pdf")));
            Assert.StartsWith("%PDF-1.4", pdf);
            Assert.Contains("/Count 2\n", pdf);
            Assert.Equal(2, Regex.Matches(pdf, "/Type /Page\n/MediaBox\\[0 0 1480 1914\\]").Count);
            Assert.Equal(2, Regex.Matches(pdf, "/Subtype /Image\n/Width 1480\n/Height 1914\n").Count);
            // The cross-reference table gives where each object starts, and startxref where the table starts.
            int xref = int.Parse(Regex.Match(pdf, "startxref\n(\\d+)").Groups[1].Value);
            Assert.StartsWith("xref\n0 10\n", pdf.Substring(xref));
            MatchCollection entries = Regex.Matches(pdf.Substring(xref), "(\\d{10}) 00000 n \n");
            Assert.Equal(9, entries.Count);
            for (int i = 0; i < entries.Count; i++)
                Assert.StartsWith((i + 1) + " 0 obj\n", pdf.Substring(int.Parse(entries[i].Groups[1].Value)));
        }
    }
}
