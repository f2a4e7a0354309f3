/*
 * Turns SoundFont 2 files into flat lists of MIDI presets, instruments and samples, and controls
 * which sample data is held in memory. loadSF2 and loadResourceSoundfont parse a file and hand it
 * to loadPresetList. That method walks the preset, bag, generator and instrument tables and
 * records each sample's byte range in the file rather than its data. loadInstrumentsInMemory then
 * binds MIDI channels to entries of the sorted preset list and drops data that is no longer
 * needed, after which loadSamples reads the missing bytes for every channel's samples.
 * unloadSoundfonts cuts these object links and starts over with empty lists.
 */
using AudioCreation.soundfontFormat;
using AudioCreation.soundfontFormat.samples;
using WelteRix.FileIOManagerRW;
using WelteRix.forteSynth;
using WelteRix.forteSynth.sf2Samples;
using WelteRix.pelriraBibliothek;
using WelteRix.utilities;
using WelteRix.xamarinFormsDrawingSkia;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace WelteRix.sf2.soundfontFormat.samples
{
    public class SoundfontManager
    {
        /// <summary>
        /// Shared reader that loadSamples opens, positions, reads and closes once for each sample
        /// whose data is missing.
        /// </summary>
        private FileReader fileReader = new FileReader();
        private FileManagerPlatform fileManagerPlatform = new FileManagerPlatform();
        /// <summary>
        /// Stays null until loadForteSynth creates it, so getForteSynth returns null before that
        /// call.
        /// </summary>
        private ForteSynth forteSynth;



        /// <summary>
        /// Every parsed file is appended here, and MidiPreset.Sf2File points back to its file
        /// object so loadSamples can find the path to read from.
        /// </summary>
        private List<SF2File> sf2File;
        public List<SF2File> Sf2File
        {
            get
            {
                return this.sf2File;
            }
            set
            {
                this.sf2File = value;
            }
        }

        /// <summary>
        /// Presets from all loaded files in load order. Each program/bank pair appears once, taken
        /// from the first file that defines it. Channels are indexed through the sorted copy from
        /// getMidiPresets, not through this list.
        /// </summary>
        private List<MidiPreset> midiPresets;
        public List<MidiPreset> MidiPresets
        {
            get
            {
                return this.midiPresets;
            }
            set
            {
                this.midiPresets = value;
            }
        }

        /// <summary>
        /// Collects instruments across all files. Within one file, each instrument index is built
        /// once and shared by every preset that refers to it.
        /// </summary>
        private List<MidiInstrument> midiInstruments;
        public List<MidiInstrument> MidiInstruments
        {
            get
            {
                return this.midiInstruments;
            }
            set
            {
                this.midiInstruments = value;
            }
        }

        /// <summary>
        /// Each sample is built once per file by its sample index, so several ExtendedSample zones
        /// can point at the same Sample and share its data.
        /// </summary>
        private List<Sample> samples;
        public List<Sample> Samples
        {
            get
            {
                return this.samples;
            }
            set
            {
                this.samples = value;
            }
        }

        /// <summary>
        /// Channel bindings built by loadInstrumentsInMemory and walked by loadSamples. Each
        /// channel's InstrumentIndex is a position in the list returned by getMidiPresets.
        /// </summary>
        private List<MidiChannelSynth> midiChannels;
        public List<MidiChannelSynth> MidiChannels
        {
            get
            {
                return midiChannels;
            }
            set
            {
                this.midiChannels = value;
            }
        }




        /// <summary>
        /// Starts with empty, non-null lists so the load and lookup methods can add to them and
        /// iterate them at once.
        /// </summary>
        public SoundfontManager()
        {
            this.cleanSoundfonts();
        }

        /// <summary>
        /// Replaces all five lists with new empty ones and leaves the objects of the old lists
        /// untouched, so anything still holding an old preset keeps its sample data.
        /// </summary>
        public void cleanSoundfonts()
        {
            this.sf2File = new List<SF2File>();
            this.midiPresets = new List<MidiPreset>();
            this.midiInstruments = new List<MidiInstrument>();
            this.samples = new List<Sample>();
            this.midiChannels = new List<MidiChannelSynth>();
        }


        /// <summary>
        /// Must run after loadInstrumentsInMemory: it walks only the current channels and fills
        /// each sample whose SampleData is null, leaving samples that are already loaded as they
        /// are. Because samples can be shared between presets, data freed for a dropped channel is
        /// read again here if a kept channel uses it.
        /// </summary>
        public async Task loadSamples(bool useResourceSF2)
        {
            foreach (MidiChannelSynth midiChannel in this.midiChannels)
            {
                foreach (MidiInstrument midiInstrument in midiChannel.MidiPreset.MidiInstruments)
                {
                    foreach (ExtendedSample extendedSample in midiInstrument.Samples)
                    {
                        Sample sample = extendedSample.Sample;
                        if (sample.SampleData == null)
                        {
                            // With useResourceSF2, every sample is read from the embedded
                            // unison.SF2 resource whatever the preset's own file, while the stored
                            // offsets were computed from the file the preset was parsed from.
                            if (useResourceSF2)
                            {
                                var assembly = typeof(MainScreen).GetTypeInfo().Assembly;
                                Stream stream = GetEmbeddedResourceStream(assembly, "unison.SF2");
                                fileReader.openFile(stream);
                            }
                            else
                            {
                                await fileReader.openFile(midiChannel.MidiPreset.Sf2File.Path);
                            }

                            // Example: ByteArrayStart 7008 and ByteArrayEnd 7808 skip 7008 bytes
                            // and read 800 bytes, which is 400 16-bit sample points.
                            fileReader.skip(sample.ByteArrayStart);
                            int length = sample.ByteArrayEnd - sample.ByteArrayStart;
                            sample.SampleData = fileReader.read(length);
                            // Closed after each sample, so the next missing sample opens its file
                            // again.
                            fileReader.close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks only midiPresets. An instrument shared by several presets is visited more than
        /// once, and the null checks cover the later visits, after its Samples list has already
        /// been set to null. At the end, cleanSoundfonts replaces every list, so midiPresets is
        /// null only briefly.
        /// </summary>
        public void unloadSoundfonts()
        {
            foreach (MidiPreset midiPreset in this.midiPresets)
            {
                if (midiPreset.MidiInstruments != null)
                {
                    foreach (MidiInstrument midiInstrument in midiPreset.MidiInstruments)
                    {
                        if (midiInstrument.Samples != null)
                        {
                            foreach (ExtendedSample extendedSample in midiInstrument.Samples)
                            {
                                Sample sample = extendedSample.Sample;
                                // Clearing SampleData on the shared Sample frees the bytes for
                                // every zone that uses it, not only for this one.
                                sample.SampleData = null;
                                extendedSample.Sample = null;
                            }
                        }
                        midiInstrument.Samples = null;
                    }
                }
                midiPreset.MidiInstruments = null;
            }
            this.midiPresets = null;
            cleanSoundfonts();
        }

        /// <summary>
        /// Synchronous counterpart of loadSF2 for a soundfont given as a stream. path is only
        /// stored, and it is what loadSamples opens when it is not told to use the resource.
        /// </summary>
        public void loadResourceSoundfont(Stream streamFile, string path)
        {
            SF2File sf2File = new SF2File();
            sf2File.loadSoundfont(streamFile);
            this.sf2File.Add(sf2File);
            sf2File.Path = path;
            this.loadPresetList(sf2File);
        }




        /// <summary>
        /// With no soundfont downloaded yet, the embedded default one is installed in the folder, so a
        /// score can be played; the mixer leaves the folder empty until its soundfonts are downloaded.
        /// </summary>
        public async Task installDefaultSoundfont()
        {
            List<FilePickerResult> list = await this.fileManagerPlatform.getSoundfontsList();
            if (list.Count == 0)
            {
                Stream stream = GetEmbeddedResourceStream(typeof(MainScreen).GetTypeInfo().Assembly, "unison.SF2");
                // The resource is copied into memory to get the whole file as one byte array for
                // saving, and it is written under a lower-case .sf2 name.
                MemoryStream memoryStream = new MemoryStream();
                stream.CopyTo(memoryStream);
                await this.fileManagerPlatform.saveFileOnSoundfontsDirectory("unison.sf2", memoryStream.ToArray());
            }
        }

        /// <summary>
        /// Loads every file in the soundfonts folder one after another. Presets whose program and
        /// bank already exist are skipped, so a file listed earlier takes precedence. Calling this
        /// again without cleanSoundfonts appends the same files once more, while their presets are
        /// skipped.
        /// </summary>
        public async Task loadSoundfonts()
        {
            List<FilePickerResult> list = await this.fileManagerPlatform.getSoundfontsList();
            foreach (FilePickerResult filePickerResult in list)
            {
                await this.loadSF2(filePickerResult.FilePath);
            }
        }

        /// <summary>
        /// Creates the synth only once; later calls keep the existing instance.
        /// </summary>
        public void loadForteSynth()
        {
            if (this.forteSynth == null)
            {
                this.forteSynth = new ForteSynth();
            }
        }

        /// <summary>
        /// Parses the file, appends it, records its path for loadSamples, then adds its presets;
        /// presets already known by program and bank are not added again.
        /// </summary>
        public async Task loadSF2(string path)
        {
            SF2File sf2F = new SF2File();
            await sf2F.loadSoundfont(path);
            this.sf2File.Add(sf2F);
            sf2F.Path = path;
            this.loadPresetList(sf2F);
        }

 

  
        /// <summary>
        /// instrumentsIndex[i] selects the preset for channel midiChannelsValues[i].
        /// instrumentsIndex needs at least as many entries as midiChannelsValues, and each index
        /// used must be below the count of the list from getMidiPresets, or the indexing throws.
        /// </summary>
        public void loadInstrumentsInMemory(List<int> instrumentsIndex, List<int> midiChannelsValues)
        {
            List<MidiPreset> presetList = this.getMidiPresets();

            //Descargar de memoria el resto de instrumentos
            foreach (MidiChannelSynth channel in this.midiChannels)
            {
                // Channels from the previous call whose preset index is no longer requested have
                // their sample data released. Data of kept channels stays, so loadSamples does not
                // read it again.
                if (!instrumentsIndex.Contains(channel.InstrumentIndex))
                {
                    foreach (MidiInstrument midiInstrument in channel.MidiPreset.MidiInstruments)
                    {
                        foreach (ExtendedSample extendedSample in midiInstrument.Samples)
                        {
                            if (extendedSample.Sample.SampleData != null)
                            {
                                extendedSample.Sample.SampleData = null;
                            }
                        }
                    }
                }
            }

            //Cargar de memoria los que sí se necesitan
            this.midiChannels = new List<MidiChannelSynth>();
            for (int i = 0; i < midiChannelsValues.Count; i++)
            {
                MidiChannelSynth channel = null;
                // The search runs over the list being rebuilt in this call, so it finds only a
                // channel added for an earlier value. With a repeated channel number, the later
                // entry overwrites that same channel object.
                foreach (MidiChannelSynth ch in this.midiChannels)
                {
                    if (ch.Channel == midiChannelsValues[i])
                    {
                        channel = ch;
                    }
                }
                if (channel == null)
                {
                    channel = new MidiChannelSynth();
                    this.midiChannels.Add(channel);
                }


                channel.Channel = midiChannelsValues[i];
                channel.InstrumentIndex = instrumentsIndex[i];
                // The index goes into the list sorted by bank and then program. Example: bank 0
                // program 0, bank 0 program 5 and bank 128 program 0, plus the appended - None -
                // entry, give index 1 to bank 0 program 5 and index 3 to - None -.
                channel.MidiPreset = presetList[channel.InstrumentIndex];
                // Each binding starts with no sounding notes and full volume, even when the
                // channel number was used before.
                channel.NotesChannel = new List<MidiNoteSynth>();
                channel.Volume = 1.0;
                channel.LocalVolume = 1.0;
            }
        }

        public ForteSynth getForteSynth()
        {
            return this.forteSynth;
        }






        /// <summary>
        /// Builds presets, instruments and zone samples by following index ranges through the
        /// parsed tables. Each record's range runs from its own start index up to the next record's
        /// start index, and the last record runs to the end of the target list. Example: presets
        /// with bag indexes 0, 3 and 5 over 7 bags cover bags 0-2, 3-4 and 5-6.
        /// </summary>
        private void loadPresetList(SF2File sf2File)
        {
            // Lookup lists for this file only. Instrument and sample indexes are per file, so
            // reuse by index must not reach objects from other files, while the class-wide lists
            // collect everything.
            List<MidiInstrument> midiInstrumentsLocal = new List<MidiInstrument>();
            List<Sample> samplesLocal = new List<Sample>();

            for (int i = 0; i < sf2File.Presets.Count; i++)
            {
                Preset preset = sf2File.Presets[i];
                int presetStart = preset.WPresetBagNdx;
                int presetStop = sf2File.PresetBags.Count;
                if ((i + 1) < sf2File.Presets.Count)
                {
                    presetStop = sf2File.Presets[i + 1].WPresetBagNdx;
                }

                // A preset whose program and bank were already added, from this file or an earlier
                // one, is skipped entirely, together with its instruments and samples.
                if (!existAlreadyInstrument(preset.WPreset, preset.WBank))
                {
                    MidiPreset mPreset = new MidiPreset(preset.PresetName, preset.WPreset, preset.WBank);
                    mPreset.Sf2File = sf2File;
                    mPreset.MidiInstruments = new List<MidiInstrument>();
                    this.midiPresets.Add(mPreset);

                    //Parametros del preset(si son null son los predeterminados de la fuente)
                    int globalAttack = -32768;
                    bool globalAttackLoaded = false;
                    int globalRelease = -32768;
                    bool globalReleaseLoaded = false;


                    // Generators of all the preset's bags are read in order, so when several bags
                    // carry an attack or release the last one wins. An instrument generator is
                    // handled as soon as it is met, so values from later bags do not reach the
                    // zones already built for that instrument.
                    for (int j = presetStart; j < presetStop; j++)
                    {
                        int presetGenStart = sf2File.PresetBags[j].WGenNdx;

                        int presetGenStop = sf2File.SfPresetGenLists.Count;
                        if ((j + 1) < sf2File.PresetBags.Count)
                        {
                            presetGenStop = sf2File.PresetBags[j + 1].WGenNdx;
                        }

                        for (int k = presetGenStart; k < presetGenStop; k++)
                        {
                            sfGenList sfGenListG = sf2File.SfPresetGenLists[k];

                            if (sfGenListG.SfGenOper == Generators.attackVolEnv)
                            {
                                /**********************/
                                // This is the second area. ADSR from level 0 to level 1

                                globalAttack = sfGenListG.AmoutType.WAmount;
                                globalAttackLoaded = true;
                            }

                            if (sfGenListG.SfGenOper == Generators.releaseVolEnv)
                            {
                                /**********************/
                                // This is the fourth stage. ADSR from sustained level to 0 again

                                globalRelease = sfGenListG.AmoutType.WAmount;
                                globalReleaseLoaded = true;
                            }

                            if (sfGenListG.SfGenOper == Generators.instrument)
                            {
                                // This is the instrument to use for this preset
                                int instIndex = sfGenListG.AmoutType.ShAmount;

                                sfInst sfInst = sf2File.SfInstList[instIndex];
                                // Reuses the instrument already built for this index in this file,
                                // so presets that use it share one object and one Samples list.
                                // Zones are appended again on each use, so that list grows with
                                // every preset or bag that refers to the instrument.
                                MidiInstrument midiInstrument = this.getMidiInstrumentById(midiInstrumentsLocal, instIndex);

                                if (midiInstrument == null)
                                {
                                    midiInstrument = new MidiInstrument();
                                    midiInstrument.Id = instIndex;
                                    midiInstrument.Name = sfInst.AchInstName;
                                    midiInstrument.Samples = new List<ExtendedSample>();
                                    this.midiInstruments.Add(midiInstrument);
                                    midiInstrumentsLocal.Add(midiInstrument);
                                }

                                
                                // Added on every reference, so a preset that names the same
                                // instrument in two bags lists it twice.
                                mPreset.MidiInstruments.Add(midiInstrument);

                                int instStart = sfInst.WInstBagNdx;

                                // Range of the instrument's bags, ending at the next instrument's
                                // first bag or at the end of the bag list.
                                int instStop = sf2File.SfInstBagList.Count;
                                if ((instIndex + 1) < sf2File.SfInstList.Count)
                                {
                                    instStop = sf2File.SfInstList[instIndex + 1].WInstBagNdx;
                                }




                                ExtendedSample extendedSample = null;
                                // Tuning persists across the instrument's bags until a sampleID
                                // uses it and resets both values to 0. Tuning set in a zone
                                // without a sample therefore reaches only the next sample zone.
                                short fineTune = 0;
                                short coarseTune = 0;
                                for (int l = instStart; l < instStop; l++)
                                {
                                    int instGenStart = sf2File.SfInstBagList[l].WInstGenNdx;

                                    int instGenStop = sf2File.SfInstGenLists.Count;
                                    if ((l + 1) < sf2File.SfInstBagList.Count)
                                    {
                                        instGenStop = sf2File.SfInstBagList[l + 1].WInstGenNdx;
                                    }

                                    sfGenList sfGenListK = null;
                                    sfGenList sfGenListAttack = null;
                                    sfGenList sfGenListRelease = null;
                                    sfGenList sfGenListFilterFc = null;
                                    sfGenList sfGenListFilterQ = null;
                                    bool zoneSampleLoaded = false;
                                    // Per-zone values are reset at the start of each bag; only the
                                    // global attack and release and the tuning carry over.
                                    extendedSample = null;

                                    // -1 means no override: the sample keeps its original key
                                    // unless the zone sets a value of 0 or more.
                                    int overridingRootKey = -1;
                                    int sampleModesKey = 0;

                                    //Delta values
                                    short s16DeltaStart = 0;
                                    short s16DeltaEnd = 0;

                                    short s16DeltaStartLoop = 0;
                                    short s16DeltaEndLoop = 0;

                                    short s16DeltaStartCoarse = 0;
                                    short s16DeltaEndCoarse = 0;

                                    short s16DeltaStartLoopCoarse = 0;
                                    short s16DeltaEndLoopCoarse = 0;

                                    // Generators are applied in file order. Values met before
                                    // sampleID are gathered and copied onto the new zone, while
                                    // attack, release and filter values met after it in the same
                                    // bag are written straight onto that zone.
                                    for (int m = instGenStart; m < instGenStop; m++)
                                    {

                                        sfGenList sfGenList = sf2File.SfInstGenLists[m];

                                        if (sfGenList.SfGenOper == Generators.coarseTune)
                                        {
                                            coarseTune = sfGenList.AmoutType.ShAmount;
                                        }

                                        if (sfGenList.SfGenOper == Generators.fineTune)
                                        {
                                            // Pitch fine tune in cents, up to 99, relative to midi_note
                                            fineTune = sfGenList.AmoutType.ShAmount;
                                        }

                                        //Delta values
                                        if (sfGenList.SfGenOper == Generators.startAddrsOffset)
                                        {
                                            s16DeltaStart = sfGenList.AmoutType.ShAmount;
                                        }
                                        if (sfGenList.SfGenOper == Generators.endAddrsOffset)
                                        {
                                            s16DeltaEnd = sfGenList.AmoutType.ShAmount;
                                        }

                                        if (sfGenList.SfGenOper == Generators.startloopAddrsOffset)
                                        {
                                            s16DeltaStartLoop = sfGenList.AmoutType.ShAmount;
                                        }
                                        if (sfGenList.SfGenOper == Generators.endloopAddrsOffset)
                                        {
                                            s16DeltaEndLoop = sfGenList.AmoutType.ShAmount;
                                        }

                                        if (sfGenList.SfGenOper == Generators.startAddrsCoarseOffset)
                                        {
                                            s16DeltaStartCoarse = sfGenList.AmoutType.ShAmount;
                                        }

                                        if (sfGenList.SfGenOper == Generators.endAddrsCoarseOffset)
                                        {
                                            s16DeltaEndCoarse = sfGenList.AmoutType.ShAmount;
                                        }

                                        if (sfGenList.SfGenOper == Generators.startloopAddrsCoarseOffset)
                                        {
                                            s16DeltaStartLoopCoarse = sfGenList.AmoutType.ShAmount;
                                        }
                                        if (sfGenList.SfGenOper == Generators.endloopAddrsCoarseOffset)
                                        {
                                            s16DeltaEndLoopCoarse = sfGenList.AmoutType.ShAmount;
                                        }

                                        if (sfGenList.SfGenOper == Generators.overridingRootKey)
                                        {
                                            overridingRootKey = sfGenList.AmoutType.ShAmount;
                                        }

                                        if (sfGenList.SfGenOper == Generators.keyRange)
                                        {
                                            sfGenListK = sfGenList;
                                        }
                                        if (sfGenList.SfGenOper == Generators.attackVolEnv)
                                        {
                                            if (extendedSample != null)
                                            {
                                                //Second area. ADSR from level 0 to level 1 . Sin Modificadores(SF1) This value multiplied by 1200 gives the
                                                //onset time in absolute timecents. Thus, the duration from level 0 to level 1 is 0.001 * 2 ^ (AMOUNT/1200) seconds

                                                extendedSample.AttackVolEnv = sfGenList.AmoutType.WAmount;
                                            }
                                            else
                                            {
                                                sfGenListAttack = sfGenList;
                                            }
                                        }
                                        if (sfGenList.SfGenOper == Generators.releaseVolEnv)
                                        {
                                            if(extendedSample != null)
                                            {
                                                //This value is 1200log2 of the average notes length, measured in number of semitones. It is used to default the ADSR parameters
                                                //when the sound font file does not explicitly pro-vide a value.Thus, the duration from level 0 to level 2 is given by 0.001*2^(AMOUNT/1200) seconds.
                                                extendedSample.ReleaseVolEnv = sfGenList.AmoutType.WAmount;
                                            }
                                            else
                                            {
                                                sfGenListRelease = sfGenList;
                                            }
                                        }
                                        // Filter values are kept for copying onto the zone and are
                                        // also written to it directly when a zone already exists
                                        // in this bag.
                                        if (sfGenList.SfGenOper == Generators.initialFilterFc)
                                        {
                                            sfGenListFilterFc = sfGenList;
                                        }
                                        if (sfGenList.SfGenOper == Generators.initialFilterQ)
                                        {
                                            sfGenListFilterQ = sfGenList;
                                        }
                                        if (sfGenList.SfGenOper == Generators.initialFilterFc && extendedSample != null)
                                        {
                                            //Cutoff Frequency
                                            extendedSample.InitialFilterFc = sfGenList.AmoutType.WAmount;
                                        }
                                        if (sfGenList.SfGenOper == Generators.initialFilterQ && extendedSample != null)
                                        {
                                            //Resonance peak
                                            extendedSample.InitialFilterQ = sfGenList.AmoutType.WAmount;
                                        }
                                        // Like the offsets, this must come before sampleID in the
                                        // bag to reach the zone.
                                        if (sfGenList.SfGenOper == Generators.sampleModes)
                                        {
                                            sampleModesKey = sfGenList.AmoutType.WAmount;
                                        }
                                        if (sfGenList.SfGenOper == Generators.sampleID)
                                        {
                                            // Sample ID

                                            int sampleId2 = sfGenList.AmoutType.ShAmount;
                                            // sampleID indexes the sample header table of this
                                            // file.
                                            sfSample sfSample = sf2File.SfSamples[sampleId2];

                                            // Offsets are counted in 16-bit sample points, doubled
                                            // to get bytes and shifted by the start of the sample
                                            // data, and each coarse offset counts 32768 points.
                                            // Example: DwStart 1000, start offset 4, coarse offset
                                            // 0 and data starting at byte 5000 give (1000 + 4) * 2
                                            // + 5000 = 7008.
                                            int byteArrayStart = (sfSample.DwStart + s16DeltaStart + (s16DeltaStartCoarse * 32768)) * 2 + sf2File.StartIndexSampleData;
                                            int byteArrayEnd = (sfSample.DwEnd + s16DeltaEnd + (s16DeltaEndCoarse * 32768)) * 2 + sf2File.StartIndexSampleData;

                                            // A sample already built for this file keeps the
                                            // offsets, root key and loop points of the first zone
                                            // that created it. Later zones that use it with other
                                            // offsets or another overridingRootKey still share
                                            // that one Sample.
                                            Sample sample = this.getSampleById(samplesLocal, sampleId2);

                                            if (sample == null)
                                            {
                                                sample = new Sample();
                                                sample.Id = sampleId2;
                                                sample.ByteArrayStart = byteArrayStart;
                                                sample.ByteArrayEnd = byteArrayEnd;
                                                sample.Name = sfSample.AchSampleName;
                                                sample.MidiKey = sfSample.ByOriginalKey;
                                                sample.SampleRate = sfSample.DwSampleRate;
                                                if (overridingRootKey >= 0)
                                                {
                                                    sample.MidiKey = overridingRootKey;
                                                }

                                                // Loop points are byte offsets measured from the
                                                // header's DwStart, and start offsets do not change
                                                // them. Example: DwStartloop 1500, DwStart 1000 and
                                                // no loop offsets give (1500 - 1000) * 2 = 1000.
                                                sample.StartLooping = ((sfSample.DwStartloop - sfSample.DwStart) + s16DeltaStartLoop + (s16DeltaStartLoopCoarse * 32768)) * 2;
                                                sample.EndLooping = ((sfSample.DwEndloop - sfSample.DwStart) + s16DeltaEndLoop + (s16DeltaEndLoopCoarse * 32768)) * 2;
                                                // Cast to a signed byte so that negative pitch
                                                // corrections keep their sign.
                                                sample.ChCorrection = (sbyte)sfSample.ChCorrection;

                                                this.samples.Add(sample);
                                                samplesLocal.Add(sample);
                                            }

                                            extendedSample = new ExtendedSample();


                                            extendedSample.Sample = sample;
                                            // Precedence for attack and release: a value gathered
                                            // in this bag before sampleID, else the preset or
                                            // instrument global value, else -32768.
                                            extendedSample.AttackVolEnv = globalAttack;
                                            extendedSample.ReleaseVolEnv = globalRelease;
                                            extendedSample.LoopType = sampleModesKey;
                                            if (sfGenListAttack != null)
                                            {
                                                extendedSample.AttackVolEnv = sfGenListAttack.AmoutType.WAmount;
                                            }
                                            if (sfGenListRelease != null)
                                            {
                                                extendedSample.ReleaseVolEnv = sfGenListRelease.AmoutType.WAmount;
                                            }
                                            if (sfGenListFilterFc != null)
                                            {
                                                extendedSample.InitialFilterFc = sfGenListFilterFc.AmoutType.WAmount;
                                            }
                                            if (sfGenListFilterQ != null)
                                            {
                                                extendedSample.InitialFilterQ = sfGenListFilterQ.AmoutType.WAmount;
                                            }
                                            zoneSampleLoaded = true;

                                            //Adaptacion al intervalo del sintetizador
                                            extendedSample.FineTune = fineTune;
                                            extendedSample.CoarseTune = coarseTune;

                                            if (sfGenListK != null)
                                            {
                                                extendedSample.KeyStart = sfGenListK.AmoutType.RangesType.ByLo;
                                                extendedSample.KeyEnd = sfGenListK.AmoutType.RangesType.ByHi;
                                            }
                                            else
                                            {
                                                // Without a key range, the zone covers keys 0
                                                // through 128.
                                                extendedSample.KeyStart = 0;
                                                extendedSample.KeyEnd = 128;
                                            }

                                            // Attached to the instrument object, which several
                                            // presets of this file may share.
                                            midiInstrument.Samples.Add(extendedSample);
                                            fineTune = 0;
                                            coarseTune = 0;
                                        }
                                    }

                                    // A bag that produced no zone is treated as a global zone. Its
                                    // attack and release become the preset-wide values for later
                                    // zones, in this and later instruments of the preset, unless
                                    // the preset itself set them.
                                    if (!zoneSampleLoaded)
                                    {
                                        if (sfGenListAttack != null && !globalAttackLoaded)
                                        {
                                            globalAttack = sfGenListAttack.AmoutType.WAmount;
                                        }
                                        if (sfGenListRelease != null && !globalReleaseLoaded)
                                        {
                                            globalRelease = sfGenListRelease.AmoutType.WAmount;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear search by instrument index in the per-file list; null means the instrument has
        /// not been built yet.
        /// </summary>
        private MidiInstrument getMidiInstrumentById(List<MidiInstrument> midiInstrumentsLocal, int id)
        {
            foreach (MidiInstrument midiInstrument in midiInstrumentsLocal)
            {
                if (midiInstrument.Id == id)
                {
                    return midiInstrument;
                }
            }
            return null;
        }

        /// <summary>
        /// Linear search by sample index in the per-file list; null means the sample has not been
        /// built yet.
        /// </summary>
        private Sample getSampleById(List<Sample> samplesLocal, int id)
        {
            foreach (Sample sample in samplesLocal)
            {
                if (sample.Id == id)
                {
                    return sample;
                }
            }
            return null;
        }




        /// <summary>
        /// Returns a freshly sorted copy on every call, so positions can shift when presets are
        /// added, and channel InstrumentIndex values refer to these positions.
        /// </summary>
        public List<MidiPreset> getMidiPresets()
        {
            return this.orderMidiPresets(this.midiPresets);
        }

        /// <summary>
        /// Insertion sort: each preset is placed after every entry with a lower or equal bank and
        /// program, so equal keys keep load order. Example: inserting bank 0 program 3 into (0,0),
        /// (0,5), (128,0) stops at (0,5) and lands at index 1.
        /// </summary>
        private List<MidiPreset> orderMidiPresets(List<MidiPreset> instrumentos_soundfonts)
        {
            List<MidiPreset> copy = new List<MidiPreset>();
            bool noneInstrument = false;
            foreach (MidiPreset instrument in instrumentos_soundfonts)
            {
                int indexAdd = 0;
                for (int i = 0; i < copy.Count; i++)
                {
                    if ((copy[i].Bank > instrument.Bank)
                       || ((copy[i].Bank == instrument.Bank) && (copy[i].Program > instrument.Program)))
                    {
                        break;
                    }

                    indexAdd = i + 1;
                }

                copy.Insert(indexAdd, instrument);

                if ((instrument.Program == -1) && (instrument.Bank == -1))
                {
                    noneInstrument = true;
                }
            }

            // The - None - entry, with program and bank -1, is appended last rather than sorted,
            // and only when no loaded preset already has those values. It is created anew on each
            // call and never stored in midiPresets.
            if (!noneInstrument)
            {
                copy.Add(new MidiPreset("- None -", -1, -1));
            }

            return copy;
        }

        /// <summary>
        /// Compared against the presets of every file loaded so far.
        /// </summary>
        private bool existAlreadyInstrument(int program, int bank)
        {
            foreach (MidiPreset midiPreset in this.midiPresets)
            {
                if (midiPreset.Program == program && midiPreset.Bank == bank)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Matches resource names by case-insensitive suffix, so a name with a prefix that ends in
        /// the file name is found. Zero matches or several matches throw.
        /// </summary>
        public Stream GetEmbeddedResourceStream(Assembly assembly, string resourceFileName)
        {
            var manifestResourceNames = assembly.GetManifestResourceNames();

            var selectedResources = manifestResourceNames.Where(x => x.EndsWith(resourceFileName,
                   StringComparison.CurrentCultureIgnoreCase)).ToArray();

            if (!selectedResources.Any())
            {
                throw new Exception(string.Format("Resource ending with {0} not found.", resourceFileName));
            }

            if (selectedResources.Count() > 1)
            {
                throw new Exception(string.Format("Multiple resources ending with {0} found: {1}{2}", resourceFileName,
                    Environment.NewLine, string.Join(Environment.NewLine, selectedResources)));
            }
            return assembly.GetManifestResourceStream(selectedResources.Single());
        }




    }
}
