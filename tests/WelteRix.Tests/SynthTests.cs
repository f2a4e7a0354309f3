using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using WelteRix.forteSynth;
using WelteRix.midi;
using WelteRix.musicxmlUtilities;
using WelteRix.sf2.soundfontFormat.samples;
using WelteRix.utilities;
using Xunit;

namespace WelteRix.Tests
{
    public class SynthTests
    {
        /// <summary>
        /// Output mode 1: the embedded default soundfont, installed in the ForteSoundfonts folder, is read into presets, the part's preset
        /// is loaded on its channel as ScoreScreen.loadInstrumentsInMemory does, and ForteSynth plays the
        /// score's MIDI through the speaker (speaker.wav in the data folder).
        /// </summary>
        [Fact]
        public async Task SynthPlaysARisingScaleFromTheSoundfont()
        {
            string home = Path.Combine(Path.GetTempPath(), "welterix-test-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("WELTERIX_HOME", home);
            SoundfontManager soundfontManager = new SoundfontManager();
            await soundfontManager.installDefaultSoundfont();
            await soundfontManager.loadSoundfonts();
            List<AudioCreation.soundfontFormat.samples.MidiPreset> presets = soundfontManager.getMidiPresets();
            Assert.Equal(new[] { "Tone 0 0", "Drums 0 128", "- None - -1 -1" }, presets.Select(p => p.Name + " " + p.Program + " " + p.Bank));
            MusicXMLDataReader dataReader = new MusicXMLDataReader();
            soundfontManager.loadInstrumentsInMemory(new List<int> { dataReader.getMidiPresetWithProgram(presets, 1, 1), dataReader.getMidiPresetWithProgram(presets, 1, 129) }, new List<int> { 1, 10 });
            await soundfontManager.loadSamples(false);

            // C4 E4 G4 C5, a quarter each at 240 bpm (120 at 200%): 250 ms a note.
            string scale = "<score-partwise version=\"3.0\"><part-list><score-part id=\"P1\"><part-name>Tone</part-name></score-part></part-list>" +
                "<part id=\"P1\"><measure number=\"1\"><attributes><divisions>480</divisions></attributes>" +
                string.Concat(new[] { "C4", "E4", "G4", "C5" }.Select(n => "<note><pitch><step>" + n[0] + "</step><octave>" + n[1] + "</octave></pitch><duration>480</duration></note>")) +
                "</measure></part></score-partwise>";
            scorepartwise score = new FileManager().loadMusicXMLFile(Encoding.UTF8.GetBytes(scale));
            MIDIFile midiFile = new MusicXMLMidiConversor().musicXMLToMidi(score, new List<double> { 1920 }, new List<direction>(), 200, 100);

            soundfontManager.loadForteSynth();
            ForteSynth forteSynth = soundfontManager.getForteSynth();
            forteSynth.playMidiFile(soundfontManager, midiFile);
            for (int waited = 0; forteSynth.isPlaying() && waited < 100; waited++)
            {
                Thread.Sleep(100);
            }
            Assert.False(forteSynth.isPlaying());

            byte[] wav = File.ReadAllBytes(Path.Combine(home, "speaker.wav"));
            short[] pcm = new short[(wav.Length - 44) / 2];
            Buffer.BlockCopy(wav, 44, pcm, 0, pcm.Length * 2);
            // The first buffer (1/16 s) only starts the song; each note then lasts 250 ms (11025 samples).
            List<int> crossings = new List<int>();
            for (int note = 0; note < 4; note++)
            {
                int start = 44100 / 16 + note * 11025 + 1000;
                short[] part = pcm.Skip(start).Take(8000).ToArray();
                Assert.True(part.Max(s => Math.Abs((int)s)) > 1000);
                crossings.Add(Enumerable.Range(1, part.Length - 1).Count(i => (part[i - 1] < 0) != (part[i] < 0)));
            }
            // 8000 samples are 0.18 s: about 95, 120, 142 and 190 crossings.
            for (int note = 1; note < 4; note++)
            {
                Assert.True(crossings[note] > crossings[note - 1] * 1.1, string.Join(",", crossings));
            }
        }
    }
}
