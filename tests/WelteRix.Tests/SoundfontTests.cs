using System.IO;
using System.Linq;
using AudioCreation.soundfontFormat;
using Xunit;

namespace WelteRix.Tests
{
    public class SoundfontTests
    {
        // Follows preset -> instrument -> sample the way SoundfontManager.loadPresetList does
        // (SoundfontManager itself does not compile yet).
        [Fact]
        public void EmbeddedSoundfontIsReadIntoPresets()
        {
            var assembly = typeof(SF2File).Assembly;
            string name = assembly.GetManifestResourceNames().Single(n => n.EndsWith("unison.SF2"));
            using Stream stream = assembly.GetManifestResourceStream(name);
            var sf2 = new SF2File();
            sf2.loadSoundfont(stream);

            Assert.Equal(new[] { "Tone 0 0", "Drums 0 128" }, sf2.Presets.Select(p => p.PresetName + " " + p.WPreset + " " + p.WBank));
            Assert.Equal(sf2.Presets.Count, sf2.PresetBags.Count);
            foreach (Preset preset in sf2.Presets)
            {
                sfGenList instrument = sf2.SfPresetGenLists[sf2.PresetBags[preset.WPresetBagNdx].WGenNdx];
                Assert.Equal(Generators.instrument, instrument.SfGenOper);
                sfInst inst = sf2.SfInstList[instrument.AmoutType.ShAmount];
                Assert.Equal(preset.PresetName, inst.AchInstName);
                var zone = sf2.SfInstGenLists.Skip(sf2.SfInstBagList[inst.WInstBagNdx].WInstGenNdx).Take(4).ToList();
                Assert.Equal(new[] { Generators.keyRange, Generators.sampleModes, Generators.overridingRootKey, Generators.sampleID }, zone.Select(g => g.SfGenOper));
                Assert.Equal(127, zone[0].AmoutType.RangesType.ByHi);
                sfSample sample = sf2.SfSamples[zone[3].AmoutType.ShAmount];
                Assert.True(sample.DwStart < sample.DwStartloop && sample.DwStartloop < sample.DwEndloop && sample.DwEndloop < sample.DwEnd);

                // The sample data is read later from the file at StartIndexSampleData.
                stream.Seek(sf2.StartIndexSampleData + sample.DwStart * 2, SeekOrigin.Begin);
                var pcm = new BinaryReader(stream).ReadBytes((sample.DwEnd - sample.DwStart) * 2);
                Assert.Contains(pcm, b => b != 0);
            }
            // The tone loops (sample mode 1) on A4; the drum click plays once.
            Assert.Equal(69, sf2.SfSamples[0].ByOriginalKey);
            Assert.Equal(1, sf2.SfInstGenLists[1].AmoutType.WAmount);
            Assert.Equal(0, sf2.SfInstGenLists[5].AmoutType.WAmount);
        }
    }
}
