/*
 * Writes a 44-byte PCM WAV header through a FileDirectoryPicker. After that the caller streams raw
 * sample bytes with write and finishes with close. writeHeader must come first, because it stores
 * the picker that write and close use.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using WelteRix.Pickers.src;
namespace WelteRix.forteSynth
{
    public class WavExporter
    {
        private FileDirectoryPicker directoryPicker;

        public async Task writeHeader(FileDirectoryPicker directoryPicker, int sampleRate, int channels, int bitsPerSample, int countBytes)
        {
            int samplelength = bitsPerSample / 8;
            this.directoryPicker = directoryPicker;
            await writeString("RIFF");
            // RIFF size is countBytes + 36: 4 for "WAVE", 24 for the fmt chunk and 8 for the data
            // chunk header.
            await writeInt(countBytes + 36);
            await writeString("WAVE");
            await writeString("fmt ");
            // fmt chunk body length 16, followed by audio format 1 (PCM).
            await writeInt(16);
            await writeShort(1);
            await writeShort((short)channels);
            await writeInt(sampleRate);
            // Byte rate. For example, 44100 Hz with 2 channels of 16 bits gives 44100*2*2 =
            // 176400.
            int value = sampleRate * channels * samplelength;
            await writeInt(value);
            // Block align, the bytes in one frame: 2 channels × 2 bytes = 4.
            short v = (short)(channels * samplelength);
            await writeShort(v);
            await writeShort((short)bitsPerSample);
            await writeString("data");
            // countBytes must equal the data later passed to write, because nothing here rewrites
            // the header.
            await writeInt(countBytes);
        }

        private async Task writeString(string value)
        {
            await write(Encoding.ASCII.GetBytes(value));
        }

        private async Task writeInt(int value)
        {
            await write(intLittleEndian(value));
        }

        private byte[] intLittleEndian(int data)
        {
            byte[] res = new byte[4];
            // Low byte first (little-endian), as WAV requires.
            res[0] = (byte)(data);
            res[1] = (byte)((data >> 8) & 0xFF);
            res[2] = (byte)((data >> 16) & 0xFF);
            res[3] = (byte)((data >> 24) & 0xFF);
            return res;
        }

        private async Task writeShort(short value)
        {
            await write(shortLittleEndian(value));
        }

        private byte[] shortLittleEndian(short data)
        {
            byte[] res = new byte[2];
            res[0] = (byte)(data);
            res[1] = (byte)((data >> 8) & 0xFF);
            return res;
        }

        public async Task write(byte[] data)
        {
            await directoryPicker.writeBytes(data);
        }

        public async Task close()
        {
            await directoryPicker.close();
        }
    }
}
