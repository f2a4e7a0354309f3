using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content.PM;
using Host;
using Plugin.InAppBilling;
using WelteRix.Droid;
using WelteRix.midi;
using WelteRix.utilities;
using Xamarin.Forms;
using Xunit;

namespace WelteRix.Tests
{
    public class DeviceOutputTests
    {
        // C4, E4, G4: three quarters in one 3/4 measure.
        const string score =
            "<score-partwise version=\"3.0\"><part-list><score-part id=\"P1\"><part-name>Piano</part-name></score-part></part-list>" +
            "<part id=\"P1\"><measure number=\"1\"><attributes><divisions>1</divisions><time><beats>3</beats><beat-type>4</beat-type></time>" +
            "<clef><sign>G</sign><line>2</line></clef></attributes>" +
            "<note><pitch><step>C</step><octave>4</octave></pitch><duration>1</duration><type>quarter</type></note>" +
            "<note><pitch><step>E</step><octave>4</octave></pitch><duration>1</duration><type>quarter</type></note>" +
            "<note><pitch><step>G</step><octave>4</octave></pitch><duration>1</duration><type>quarter</type></note>" +
            "</measure></part></score-partwise>";

        /// <summary>
        /// The expected order is each key on and then off before the next key, written as "+" for
        /// note-on and "-" for note-off with the MIDI key number: 60, 64 and 67 are C4, E4 and G4.
        /// </summary>
        static readonly string[] notes = { "+60", "-60", "+64", "-64", "+67", "-67" };

        /// <summary>
        /// Starts the app and opens the three-note score from the workspace folder.
        /// </summary>
        static void openScore()
        {
            StartTests.start();
            Directory.CreateDirectory(Path.Combine(Phone.DataFolder, "ForteWorkspace"));
            File.WriteAllText(Path.Combine(Phone.DataFolder, "ForteWorkspace", "three.musicxml"), score);
            // Opens the folder tile and picks the list's first row, then waits so the app has time
            // to push the score screen that the last line checks.
            Phone.Tap("frameFolder");
            Phone.Select("ListView", 0);
            Phone.Wait(0.2);
            Assert.IsType<ScoreScreen>(Phone.Top);
        }

        /// <summary>
        /// The note-on (+key) and note-off (-key) packets sent to the USB device so far.
        /// </summary>
        static List<string> usbNotes()
        {
            // Playback writes to this file, which stands for the USB device; with nothing sent yet
            // the file is absent and the result is empty.
            string path = Path.Combine(Phone.DataFolder, "usb-midi.bin");
            byte[] bytes = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
            List<string> sent = new List<string>();
            // The bytes are read as 4-byte USB-MIDI event packets, and a trailing partial packet
            // is dropped by the i + 3 bound.
            for (int i = 0; i + 3 < bytes.Length; i += 4)
            {
                // The low nibble of the first byte is the code index: 9 is note-on and 8 is
                // note-off, and other packets are skipped.
                if ((bytes[i] & 0x0F) == 0x09 || (bytes[i] & 0x0F) == 0x08)
                {
                    // The third byte is the key and the fourth is the velocity; a note-on with
                    // velocity 0 counts as an off. For example, 09 90 3C 40 gives "+60" and 09 90
                    // 3C 00 gives "-60".
                    sent.Add(((bytes[i] & 0x0F) == 0x09 && bytes[i + 3] > 0 ? "+" : "-") + bytes[i + 2]);
                }
            }
            return sent;
        }

        static IEnumerable<Element> elements(Element element)
        {
            // Pre-order walk of the logical tree: the element comes first, then each child's
            // subtree in order, so First() on the result returns the earliest match in that order.
            return new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(elements));
        }

        [Fact]
        public void MidiUsbOutputChosenInTheMixerSendsTheNotesToTheUsbDevice()
        {
            // Kept so that finally can restore the billing plugin even when an assertion fails.
            IInAppBilling billing = CrossInAppBilling.Current;
            try
            {
                openScore();
                // Swapped in after openScore has started the app. The steps that follow tap Get
                // Premium in the mixer's prompt, answer No to the next dialog and reopen the
                // mixer, which the assertion then expects to be the tracks modal.
                CrossInAppBilling.Current = new InAppBillingImplementation { AnswersPaid = true };
                Phone.Tap("mixerButton");
                Phone.Tap("Get Premium");
                Phone.Answer("No");
                Phone.Tap("mixerButton");
                Assert.IsType<TracksModal>(Phone.Top);
                // The mixer's sliders are tinted by their renderer.
                CustomSliderRenderer renderer = Assert.IsType<CustomSliderRenderer>(Phone.RendererOf(elements(Phone.Top).OfType<CustomSlider>().First()));
                // The expected tint is 8F BA 52 and fully opaque; comparing Android Color values
                // checks all four channels.
                Assert.Equal(new Android.Graphics.Color(0x8F, 0xBA, 0x52, 255), renderer.Control.ProgressDrawable.FilterColor);
                // According to the test's name, this choice is the MIDI USB output; tapping Done
                // closes the mixer with it.
                Phone.Choose("System Synth", 2);
                Phone.Tap("Done");

                // With no device attached nothing is sent; a touch on the score stops the playback.
                Assert.Contains("toast: No device found", Phone.Run("tap btnPlayBack"));
                Phone.Wait(1.1);
                Phone.Touch("canvasView", 600, 400);

                Phone.Usb("attach");
                Phone.Tap("btnPlayBack");
                // Polls up to 50 times at 0.2 s each (about 10 s) until six note messages have
                // arrived. A slow playback then fails the equality check below instead of hanging
                // the test.
                for (int i = 0; i < 50 && usbNotes().Count < notes.Length; i++)
                {
                    Phone.Wait(0.2);
                }
                Assert.Equal(notes, usbNotes());
            }
            finally
            {
                // These values are statics that every test starts from, so they are restored
                // whatever happens above. The USB device is also detached, so the next test begins
                // with none attached.
                Constants.VERSION = Constants.FORTE_READER_VERSION;
                CrossInAppBilling.Current = billing;
                Phone.Usb("detach");
            }
        }

        [Fact]
        public void SystemSynthOutputHandsTheMediaPlayerAMidiFileOfTheNotes()
        {
            openScore();
            Assert.Contains("media player: tempFile.mid", Phone.Run("tap btnPlayBack"));

            MIDIFile midiFile = new MIDIFile();
            midiFile.loadMidi(File.ReadAllBytes(Path.Combine(Phone.DataFolder, "tempFile.mid")));
            List<string> played = new List<string>();
            // Reads the file back with the app's own MIDI reader and collects the channel events,
            // track by track in event order.
            foreach (MIDITrack track in midiFile.getTrack())
            {
                foreach (MIDIEventChannel midiEvent in track.getEvent().OfType<MIDIEventChannel>())
                {
                    if (midiEvent.getMidiEvent() == MIDIConstants.ChannelEventNoteOn || midiEvent.getMidiEvent() == MIDIConstants.ChannelEventNoteOff)
                    {
                        // Parameter 1 is the key and parameter 2 the velocity; as in usbNotes, a
                        // note-on with velocity 0 is written as an off.
                        played.Add((midiEvent.getMidiEvent() == MIDIConstants.ChannelEventNoteOn && midiEvent.getParameter2() > 0 ? "+" : "-") + midiEvent.getParameter1());
                    }
                }
            }
            Assert.Equal(notes, played);
        }

        [Fact]
        public void RotateButtonSwitchesTheOrientation()
        {
            openScore();
            // An opened score starts in sensor landscape, and each tap switches between landscape
            // and portrait.
            Assert.Equal(ScreenOrientation.SensorLandscape, Phone.Activity.RequestedOrientation);
            Phone.Tap("rotationButton");
            Assert.Equal(ScreenOrientation.SensorPortrait, Phone.Activity.RequestedOrientation);
            Phone.Tap("rotationButton");
            Assert.Equal(ScreenOrientation.SensorLandscape, Phone.Activity.RequestedOrientation);
        }
    }
}
