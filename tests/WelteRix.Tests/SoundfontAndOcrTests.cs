/*
 * Drives the app through two flows. One downloads soundfonts from SoundfontSite into the mixer and
 * plays with one; the other renders a generated photo in black and white in the OCR preview. The
 * soundfont test swaps in paid billing and a new site file list. Its finally block restores both
 * and sets the edition back to the reader, so later tests start as an unpaid reader. The photo
 * test draws its input with SkiaSharp, picks it through the logo button and samples pixels of the
 * preview's screenshot.
 */
using System.IO;
using System.Linq;
using System.Text;
using Host;
using Plugin.InAppBilling;
using SkiaSharp;
using WelteRix.utilities;
using Xunit;

namespace WelteRix.Tests
{
    public class SoundfontAndOcrTests
    {
        [Fact]
        public void DownloadedSoundfontIsSavedAndTheMixerOffersItsPresetAndAFailedOneLeavesNoFile()
        {
            IInAppBilling unpaid = CrossInAppBilling.Current;
            // Stays null unless the list was swapped, so finally restores list.html only when it
            // was replaced.
            byte[] list = null;
            try
            {
                CrossInAppBilling.Current = new InAppBillingImplementation { AnswersPaid = true };
                TourAndPremiumTests.openEditor();
                // The site names a file it does not have.
                list = SoundfontSite.Files["list.html"];
                // The list names Missing.sf2, which the site has no bytes for, and TestOrgan.sf2,
                // which it has.
                SoundfontSite.Files["list.html"] = Encoding.ASCII.GetBytes("Missing.sf2<br>\nTestOrgan.sf2<br>\n");
                Phone.Tap("Get Premium");
                Phone.Answer("No");
                Phone.Tap("mixerButton");
                Phone.Choose("System Synth", 1);
                Phone.Wait(1);
                Phone.Tap("Check Soundfonts");
                Phone.Tap("Download Soundfonts");
                Phone.Wait(1);
                // Only the file the site actually holds is listed as downloaded.
                Assert.EndsWith("ListView\n  [0] TestOrgan.sf2\n", Phone.Screen());
                string folder = Path.Combine(Phone.DataFolder, "ForteSoundfonts");
                // The saved bytes match the site's file exactly, and the failed download leaves
                // nothing in the folder.
                Assert.Equal(SoundfontSite.Files["TestOrgan.sf2"], File.ReadAllBytes(Path.Combine(folder, "TestOrgan.sf2")));
                Assert.False(File.Exists(Path.Combine(folder, "Missing.sf2")));
                Phone.Tap("Done");
                Phone.Wait(1);
                // The mixer offers the organ's preset under its display name, followed by - None
                // -.
                Assert.Contains("  [0] Test Organ\n  [1] - None -\n", Phone.Screen());
                // Test Organ has no drum kit: the parts play with its organ and the app goes on.
                Phone.Choose("- None -", 0);
                Phone.Choose("- None -", 0);
                Phone.Tap("Done");
                Phone.Tap("btnPlayBack");
                Phone.Wait(2);
                // The bytes after the 44-byte WAV header include a non-zero sample, so sound came
                // out.
                Assert.Contains(File.ReadAllBytes(Path.Combine(Phone.DataFolder, "speaker.wav")).Skip(44), b => b != 0);
                Phone.Touch("canvasView", 600, 400);
                Phone.Wait(1);
                Assert.Contains("btnPlayBack", Phone.Screen());
            }
            finally
            {
                if (list != null)
                    SoundfontSite.Files["list.html"] = list;
                CrossInAppBilling.Current = unpaid;
                // Buying sets the edition globally; resetting it keeps later tests in the reader
                // edition.
                Constants.VERSION = Constants.FORTE_READER_VERSION;
            }
        }

        [Fact]
        public void OcrPreviewPaintsAStaffPhotoInBlackAndWhite()
        {
            // A 200x100 photo of a staff: five grey lines, a light grey smudge and a red pencil mark.
            string photo = Path.Combine(Path.GetTempPath(), "welterix-staff.png");
            using (SKBitmap bitmap = new SKBitmap(200, 100))
            using (SKCanvas canvas = new SKCanvas(bitmap))
            using (SKPaint paint = new SKPaint())
            {
                canvas.Clear(SKColors.White);
                paint.Color = new SKColor(160, 160, 160);
                for (int y = 30; y <= 70; y += 10)
                    canvas.DrawRect(10, y, 180, 2, paint);
                paint.Color = new SKColor(200, 200, 200);
                canvas.DrawRect(20, 80, 20, 10, paint);
                paint.Color = new SKColor(200, 0, 0);
                canvas.DrawRect(60, 80, 20, 10, paint);
                using (FileStream file = File.Create(photo))
                    bitmap.Encode(file, SKEncodedImageFormat.Png, 100);
            }
            StartTests.start();
            Phone.Tap("imgForteLogo");
            Phone.File(photo);
            Phone.Tap("Choose");
            Phone.Wait(1);
            string shot = photo + ".shot.png";
            Phone.Shot("imageView", shot);
            using (SKBitmap painted = SKBitmap.Decode(shot))
            {
                // Lines drawn in grey 160 come out black; (10,70) is the first pixel of the last
                // line.
                Assert.Equal(SKColors.Black, painted.GetPixel(100, 31));
                Assert.Equal(SKColors.Black, painted.GetPixel(10, 70));
                // (100,35) lies between lines and stays white. The light grey smudge at (30,85)
                // and the red mark at (70,85) both turn white, so neither is kept as ink.
                Assert.Equal(SKColors.White, painted.GetPixel(100, 35));
                Assert.Equal(SKColors.White, painted.GetPixel(30, 85));
                Assert.Equal(SKColors.White, painted.GetPixel(70, 85));
            }
        }
    }
}
