/*
 * Parses a SoundFont 2 byte stream into flat lists of header, zone, generator and sample records.
 * loadSoundfont checks the RIFF sfbk header, walks the top-level chunks and passes the sdta and
 * pdta lists to readSubChunks. readSubChunks dispatches on each sub-chunk id, reads fixed-size
 * little-endian records through the shared BinaryReader, and appends them to the fields. Every
 * chunk is left by seeking to its padded end, so skipped fields and unknown chunks do not shift
 * the walk. For smpl only the byte offset is stored, and the audio stays in the file.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace AudioCreation.soundfontFormat
{
    /// <summary>
    /// SoundFont 2 file (RIFF "sfbk"). Reads the preset, instrument and sample headers of the pdta
    /// list and only the position of the sample data (smpl), which is read later from the file.
    /// The terminal records (EOP, EOI, EOS and the last bag and generator) are not kept: the end of
    /// the last record of each list is the count of the list that it points into.
    /// </summary>
    public class SF2File
    {
        private string path;
        private List<Preset> presets = new List<Preset>();
        /// <summary>
        /// Each list keeps the file's record order, so an index read from one record is a position
        /// in the next list. Loading again into the same object appends to these lists.
        /// </summary>
        private List<sfPresetBag> presetBags = new List<sfPresetBag>();
        private List<sfGenList> sfPresetGenLists = new List<sfGenList>();
        private List<sfInst> sfInstList = new List<sfInst>();
        private List<sfInstBag> sfInstBagList = new List<sfInstBag>();
        private List<sfGenList> sfInstGenLists = new List<sfGenList>();
        private List<sfSample> sfSamples = new List<sfSample>();
        private int startIndexSampleData;

        public string Path { get => path; set => path = value; }
        public List<Preset> Presets { get => presets; set => presets = value; }
        public List<sfPresetBag> PresetBags { get => presetBags; set => presetBags = value; }
        public List<sfGenList> SfPresetGenLists { get => sfPresetGenLists; set => sfPresetGenLists = value; }
        public List<sfInst> SfInstList { get => sfInstList; set => sfInstList = value; }
        public List<sfInstBag> SfInstBagList { get => sfInstBagList; set => sfInstBagList = value; }
        public List<sfGenList> SfInstGenLists { get => sfInstGenLists; set => sfInstGenLists = value; }
        public List<sfSample> SfSamples { get => sfSamples; set => sfSamples = value; }
        /// <summary>
        /// Byte offset in the file of the first sample point of the smpl chunk.
        /// </summary>
        public int StartIndexSampleData { get => startIndexSampleData; set => startIndexSampleData = value; }

        public async Task loadSoundfont(string path)
        {
            // Opens the file read-only and closes it once the stream overload has returned.
            using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                loadSoundfont(fileStream);
            }
        }

        public void loadSoundfont(Stream stream)
        {
            // The reader is not disposed, so a caller's stream stays open; BinaryReader reads
            // little-endian, as RIFF sizes and SoundFont words are stored.
            BinaryReader reader = new BinaryReader(stream);
            string riffId = readId(reader);
            int riffSize = reader.ReadInt32();
            string formType = readId(reader);
            if (riffId != "RIFF" || formType != "sfbk")
            {
                throw new InvalidDataException("Not a SoundFont 2 file: " + riffId + " " + formType);
            }
            // riffSize counts from the form type on, which has already been read. After the
            // 12-byte header Position is 12, so a riffSize of 1000 ends the form at 12 - 4 + 1000
            // = 1008.
            long riffEnd = stream.Position - 4 + riffSize;
            // Stops once a full 8-byte chunk header no longer fits before the form's end.
            while (stream.Position + 8 <= riffEnd)
            {
                string chunkId = readId(reader);
                int chunkSize = reader.ReadInt32();
                // RIFF chunks are padded to an even length: a size of 7 ends 8 bytes after the
                // header, and a size of 8 also ends after 8.
                long chunkEnd = stream.Position + chunkSize + (chunkSize & 1);
                if (chunkId == "LIST")
                {
                    string listType = readId(reader);
                    if (listType == "sdta" || listType == "pdta")
                    {
                        // The list's size includes its 4-byte type, already read, so its
                        // sub-chunks end chunkSize - 4 bytes from here.
                        readSubChunks(reader, stream.Position + chunkSize - 4);
                    }
                }
                // Seeking to the padded end skips any list or chunk type not handled above, and
                // whatever a handler left unread.
                stream.Seek(chunkEnd, SeekOrigin.Begin);
            }
        }

        private void readSubChunks(BinaryReader reader, long listEnd)
        {
            Stream stream = reader.BaseStream;
            while (stream.Position + 8 <= listEnd)
            {
                string chunkId = readId(reader);
                int chunkSize = reader.ReadInt32();
                long chunkEnd = stream.Position + chunkSize + (chunkSize & 1);
                switch (chunkId)
                {
                    case "smpl":
                        // Only the offset of the first sample byte is kept; the seek below skips
                        // the sample data itself.
                        this.startIndexSampleData = (int)stream.Position;
                        break;
                    case "phdr":
                        // A phdr record is 38 bytes: a 20-byte name, three words and three skipped
                        // dwords. The reads in each loop must add up to the record size, or every
                        // later record is misread. The - 1 leaves out the terminal record, so a
                        // 380-byte chunk gives 9 presets, and a chunk shorter than two records
                        // gives none.
                        for (int i = 0; i < chunkSize / 38 - 1; i++)
                        {
                            Preset preset = new Preset();
                            preset.PresetName = readName(reader);
                            preset.WPreset = reader.ReadUInt16();
                            preset.WBank = reader.ReadUInt16();
                            preset.WPresetBagNdx = reader.ReadUInt16();
                            reader.ReadBytes(12); // dwLibrary, dwGenre, dwMorphology
                            this.presets.Add(preset);
                        }
                        break;
                    case "pbag":
                        // 4-byte records: the generator index is kept and the modulator index is
                        // read and dropped.
                        for (int i = 0; i < chunkSize / 4 - 1; i++)
                        {
                            sfPresetBag presetBag = new sfPresetBag();
                            presetBag.WGenNdx = reader.ReadUInt16();
                            reader.ReadUInt16(); // wModNdx
                            this.presetBags.Add(presetBag);
                        }
                        break;
                    case "pgen":
                        readGenerators(reader, chunkSize, this.sfPresetGenLists);
                        break;
                    case "inst":
                        // 22-byte records: a name and a bag index.
                        for (int i = 0; i < chunkSize / 22 - 1; i++)
                        {
                            sfInst inst = new sfInst();
                            inst.AchInstName = readName(reader);
                            inst.WInstBagNdx = reader.ReadUInt16();
                            this.sfInstList.Add(inst);
                        }
                        break;
                    case "ibag":
                        for (int i = 0; i < chunkSize / 4 - 1; i++)
                        {
                            sfInstBag instBag = new sfInstBag();
                            instBag.WInstGenNdx = reader.ReadUInt16();
                            reader.ReadUInt16(); // wInstModNdx
                            this.sfInstBagList.Add(instBag);
                        }
                        break;
                    case "igen":
                        readGenerators(reader, chunkSize, this.sfInstGenLists);
                        break;
                    case "shdr":
                        // 46-byte records: name, five dwords, two bytes and the four skipped
                        // bytes.
                        for (int i = 0; i < chunkSize / 46 - 1; i++)
                        {
                            sfSample sample = new sfSample();
                            sample.AchSampleName = readName(reader);
                            sample.DwStart = reader.ReadInt32();
                            sample.DwEnd = reader.ReadInt32();
                            sample.DwStartloop = reader.ReadInt32();
                            sample.DwEndloop = reader.ReadInt32();
                            sample.DwSampleRate = reader.ReadInt32();
                            sample.ByOriginalKey = reader.ReadByte();
                            sample.ChCorrection = reader.ReadByte();
                            reader.ReadBytes(4); // wSampleLink, sfSampleType
                            this.sfSamples.Add(sample);
                        }
                        break;
                }
                // Same padded seek as the outer loop, so records of the terminal entry or unknown
                // chunks such as pmod are passed over.
                stream.Seek(chunkEnd, SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// pgen and igen records: the generator id and its two-byte amount, read as a signed and
        /// an unsigned word and as a low/high byte range.
        /// </summary>
        private void readGenerators(BinaryReader reader, int chunkSize, List<sfGenList> genLists)
        {
            // pgen and igen records are 4 bytes each; the terminal generator is left out, as in
            // the other lists.
            for (int i = 0; i < chunkSize / 4 - 1; i++)
            {
                sfGenList genList = new sfGenList();
                genList.SfGenOper = (Generators)reader.ReadUInt16();
                byte low = reader.ReadByte();
                byte high = reader.ReadByte();
                genAmountType amount = new genAmountType();
                amount.RangesType = new rangesType();
                amount.RangesType.ByLo = low;
                amount.RangesType.ByHi = high;
                // Low byte first: bytes 0xFF, 0xFF give WAmount 65535 and, through the cast below,
                // ShAmount -1. Bytes 60, 72 give a range with ByLo 60 and ByHi 72.
                amount.WAmount = (ushort)(low | (high << 8));
                amount.ShAmount = (short)amount.WAmount;
                genList.AmoutType = amount;
                genLists.Add(genList);
            }
        }

        private string readId(BinaryReader reader)
        {
            // Ids are four ASCII characters and are compared exactly, case included.
            return Encoding.ASCII.GetString(reader.ReadBytes(4));
        }

        /// <summary>
        /// 20-byte name, ended by the first zero byte.
        /// </summary>
        private string readName(BinaryReader reader)
        {
            string name = Encoding.ASCII.GetString(reader.ReadBytes(20));
            int end = name.IndexOf('\0');
            // A name that fills all 20 bytes has no zero byte and is returned whole.
            return end >= 0 ? name.Substring(0, end) : name;
        }
    }
}
