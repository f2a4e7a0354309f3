/*
 * Checks the MusicXML-to-MIDI export and the metronome track. A two-part score with a repeat is
 * loaded and saved as MIDI through FileManager.saveMidiFile. describe then reads the bytes back
 * and turns every track into a line of events at absolute ticks, so one string comparison checks
 * tempo, instrument setup, note timing and the repeat. The same score is saved again with the drum
 * part soloed. MidiMetronome is checked on its own, from hand-built meters, measure durations and
 * a play order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelteRix.midi;
using WelteRix.midiTools;
using WelteRix.utilities;
using Xunit;

namespace WelteRix.Tests
{
    public class PlayTests
    {
        // Two 2/4 measures at 480 divisions (as the app normalises scores), repeated: a violin in F with a
        // tempo, a dynamics mark, a chord, a rest and a tie over the barline; a snare on channel 10.
        const string score =
            "<score-partwise version=\"3.0\"><part-list>" +
            "<score-part id=\"P1\"><part-name>Violin</part-name><midi-instrument id=\"P1-I1\"><midi-channel>1</midi-channel><midi-program>41</midi-program><volume>100</volume><pan>-45</pan></midi-instrument></score-part>" +
            "<score-part id=\"P2\"><part-name>Drums</part-name><score-instrument id=\"P2-I39\"><instrument-name>Snare</instrument-name></score-instrument>" +
            "<midi-instrument id=\"P2-I39\"><midi-channel>10</midi-channel><midi-unpitched>39</midi-unpitched></midi-instrument></score-part></part-list>" +
            "<part id=\"P1\"><measure number=\"1\"><attributes><divisions>480</divisions><key><fifths>-1</fifths></key><time><beats>2</beats><beat-type>4</beat-type></time></attributes>" +
            "<direction><direction-type><dynamics><p/></dynamics></direction-type><sound tempo=\"90\"/></direction>" +
            "<note><pitch><step>C</step><octave>4</octave></pitch><duration>480</duration></note>" +
            "<note><chord/><pitch><step>E</step><alter>-1</alter><octave>4</octave></pitch><duration>480</duration></note>" +
            "<note><rest/><duration>240</duration></note>" +
            "<note><pitch><step>G</step><octave>4</octave></pitch><duration>240</duration><notations><tied type=\"start\"/></notations></note></measure>" +
            "<measure number=\"2\"><note><pitch><step>G</step><octave>4</octave></pitch><duration>480</duration><notations><tied type=\"stop\"/></notations></note>" +
            "<note><pitch><step>G</step><octave>4</octave></pitch><duration>480</duration></note>" +
            "<barline location=\"right\"><repeat direction=\"backward\"/></barline></measure></part>" +
            "<part id=\"P2\"><measure number=\"1\"><attributes><divisions>480</divisions></attributes>" +
            "<note><unpitched><display-step>C</display-step><display-octave>5</display-octave></unpitched><duration>480</duration><instrument id=\"P2-I39\"/></note>" +
            "<note><rest/><duration>480</duration></note></measure>" +
            "<measure number=\"2\"><note><rest measure=\"yes\"/><duration>960</duration></note></measure></part></score-partwise>";

        /// <summary>
        /// Each track's events as "event@tick": tempo (bpm), program, controller=value, +key/velocity
        /// (note-on), -key (note-off).
        /// </summary>
        static string describe(byte[] midiBytes)
        {
            MIDIFile midiFile = new MIDIFile();
            midiFile.loadMidi(midiBytes);
            // Every expected tick below is in 480 divisions per quarter, so a file written at
            // another resolution fails here rather than in the string comparison.
            Assert.Equal((short)480, midiFile.getTimeDivisions());
            StringBuilder text = new StringBuilder();
            foreach (MIDITrack track in midiFile.getTrack())
            {
                // Events store the delta from the previous event, so tick adds them up into an
                // absolute position; it restarts at zero for each track.
                long tick = 0;
                foreach (MIDIEvent midiEvent in track.getEvent())
                {
                    tick += midiEvent.getDeltaTime();
                    if (midiEvent is MIDIEventMeta meta && meta.getType() == MIDIConstants.MetaEventSetTempo)
                    {
                        // The tempo meta event's data is microseconds per quarter; converting it
                        // back to beats per minute lets the expected text show the played tempo.
                        text.Append(" tempo" + new MidiUtilities().getBPMFromMidiTempo(meta.getData()) + "@" + tick);
                    }
                    if (midiEvent is MIDIEventChannel channelEvent)
                    {
                        // Channels print as stored in the event: the expected text shows 0 for the
                        // violin's MusicXML channel 1 and 9 for the drums' channel 10.
                        text.Append(" " + channelEvent.getMidiChannel() + ":");
                        // Channel events of any other kind still print their channel and tick,
                        // with nothing in between.
                        switch (channelEvent.getMidiEvent())
                        {
                            case MIDIConstants.ChannelEventProgramChange: text.Append("program" + channelEvent.getParameter1()); break;
                            case MIDIConstants.ChannelEventController: text.Append("cc" + channelEvent.getParameter1() + "=" + channelEvent.getParameter2()); break;
                            case MIDIConstants.ChannelEventNoteOn: text.Append("+" + channelEvent.getParameter1() + "/" + channelEvent.getParameter2()); break;
                            case MIDIConstants.ChannelEventNoteOff: text.Append("-" + channelEvent.getParameter1()); break;
                        }
                        text.Append("@" + tick);
                    }
                }
                // One line per track, so counting newlines counts tracks.
                text.Append('\n');
            }
            return text.ToString();
        }

        [Fact]
        public void TwoPartScoreIsSavedAsMidiInPlayOrder()
        {
            FileManager fileManager = new FileManager();
            scorepartwise scorePartwise = fileManager.loadMusicXMLFile(Encoding.UTF8.GetBytes(score));
            // The viewer's tempo list and measure durations (MusicXMLGraphicsCalculator).
            direction tempo = (direction)scorePartwise.part[0].measure[0].Items[1];
            List<direction> tempos = new List<direction> { tempo };
            // Each 2/4 measure lasts 960 ticks at 480 per quarter.
            List<double> durs = new List<double> { 960, 960 };

            // With speed 50, tempo 90 is written as 45 bpm. The repeat plays measures 1 and 2
            // twice, so the tempo is written again at 1920 and every note recurs 1920 ticks later.
            byte[] midiBytes = fileManager.saveMidiFile(scorePartwise, durs, tempos, 50, 100);
            string midi = describe(midiBytes);
            // Violin: program 41 becomes program40, pan -45 becomes cc10=32 and p becomes velocity
            // 30. The chord C4/E-flat4 (keys 60 and 63) sounds from 0 to 480. The rest moves G4 to
            // 720, and the tie joins its 240 and 480 ticks into one note from 720 to 1440. The
            // snare's unpitched 39 plays key 38 at velocity 88, only in measure 1 of each pass.
            Assert.Equal(
                " tempo45@0 tempo45@1920\n" +
                " 0:cc0=0@0 0:program40@0 0:cc7=127@0 0:cc10=32@0" +
                " 0:+60/30@0 0:+63/30@0 0:-60@480 0:-63@480 0:+67/30@720 0:-67@1440 0:+67/30@1440 0:-67@1920" +
                " 0:+60/30@1920 0:+63/30@1920 0:-60@2400 0:-63@2400 0:+67/30@2640 0:-67@3360 0:+67/30@3360 0:-67@3840\n" +
                " 9:cc0=0@0 9:program0@0 9:cc7=101@0 9:cc10=64@0 9:+38/88@0 9:-38@480 9:+38/88@1920 9:-38@2400\n", midi);
            // Reopened, the file keeps the meter and the key.
            attributes reopened = MainScreen.readScore("saved.mid", midiBytes).part[0].measure[0].Items.OfType<attributes>().First();
            // The 2/4 meter and the one-flat key (fifths -1) survive the round trip through MIDI.
            Assert.Equal("2/4 -1", reopened.time[0].beats[0] + "/" + reopened.time[0].beatType[0] + " " + reopened.key[0].getFifthsInt());
            // The player turns positions back into the score at the speed the file was made for.
            Assert.Equal(50, scorePartwise.playSpeed);

            // Solo on the drums leaves the violin out.
            ((scorepart)scorePartwise.partlist.Items[1]).playMode = 2;
            // With playMode 2 on the drum part, only the tempo track and the drum track are
            // written. The last argument, 50 here, shows up as the drum channel's volume
            // controller.
            string solo = describe(fileManager.saveMidiFile(scorePartwise, durs, tempos, 100, 50));
            // Two newlines mean two tracks, against three in the first save.
            Assert.Equal(2, solo.Split('\n').Length - 1);
            Assert.Contains(" 9:cc7=50@0", solo);
        }

        [Fact]
        public void MetronomeClicksOncePerBeat()
        {
            // Meters come as a list plus the measure index where each starts: 3/4 from measure 0
            // and 2/4 from measure 2.
            time threeFour = new time { beats = new[] { "3" }, beatType = new[] { "4" } };
            time twoFour = new time { beats = new[] { "2" }, beatType = new[] { "4" } };
            // Measures 0 and 1 in 3/4, measure 2 in 2/4; measure 1 is repeated.
            MidiMetronome metronome = new MidiMetronome(new List<time> { threeFour, twoFour }, new List<int> { 0, 2 }, new List<double> { 1440, 1440, 960 }, new List<int> { 0, 1, 1, 2 });

            List<long> clicks = new List<long>();
            long tick = 0;
            foreach (MIDIEventChannel click in metronome.getTrackMetronome(100).getEvent())
            {
                tick += click.getDeltaTime();
                // Events with velocity zero are not clicks and are left out of the count.
                if (click.getParameter2() > 0)
                {
                    clicks.Add(tick);
                }
            }
            // Play order 0,1,1,2 lasts 1440+1440+1440+960 = 5280 ticks. A click every 480 ticks
            // gives 3+3+3+2 = 11 clicks, the last at 4800.
            Assert.Equal(new long[] { 0, 480, 960, 1440, 1920, 2400, 2880, 3360, 3840, 4320, 4800 }, clicks);

            // The count-in before measure 0: one click per beat of a 3/4 bar, then a silent event at its end.
            List<MIDIEvent> countIn = metronome.getStartMetronome(0, 100, 0).getTrack()[0].getEvent();
            // After the first click the deltas step by 480, so the fourth, silent event falls at
            // the end of the 1440-tick 3/4 bar.
            Assert.Equal(new long[] { 5, 480, 480, 480 }, countIn.Select(e => e.getDeltaTime()));
            // The three clicks have velocity 100 and the closing event 0, so it marks the bar's
            // end without sounding.
            Assert.Equal(new byte?[] { 100, 100, 100, 0 }, countIn.Select(e => ((MIDIEventChannel)e).getParameter2()));
        }
    }
}
