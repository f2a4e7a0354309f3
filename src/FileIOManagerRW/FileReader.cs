/*
 * Wraps a BinaryReader over either a file opened by path or a stream supplied by the caller. It
 * exposes little-endian integer reads, single-byte reads, fixed-length text fields, relative skips
 * and position queries. One of the openFile overloads must run before any read, because every
 * method goes through the shared reader field. close releases that reader.
 */
using Android.Content;

using System.IO;
using System.Threading.Tasks;

namespace WelteRix.FileIOManagerRW
{
    /// <summary>
    /// A file reader for Android.
    /// </summary>
    public class FileReader
    {

        private BinaryReader reader;

        /// <summary>
        /// Prerequisite: filePath or fileUri
        /// <para>Open a file for reading.</para>
        /// </summary>
        public async Task openFile(string filePath)
        {
            FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(fileStream);
            // The StreamReader is only used to hand back its BaseStream, which is the same
            // FileStream, so the BinaryReader reads raw bytes with no text decoding.
            reader = new BinaryReader(sr.BaseStream);
        }

        public void openFile(Stream file)
        {
            StreamReader sr = new StreamReader(file);
            reader = new BinaryReader(sr.BaseStream);
        }

        /// <summary>
        /// Prerequisite: openFile();
        /// <para>Read a string of specified length.</para>
        /// </summary>
        public string readString(int length)
        {
            // Always consumes exactly length bytes. It keeps printable ASCII (32 to 126) only up
            // to the first other byte, and reads the later bytes but drops them. For example, the
            // bytes 'A','B',0,'C' with length 4 give "AB" and move the position on by 4.
            string result = "";
            bool noPrint = false;
            for (int i = 0; i < length; i++)
            {
                byte character = reader.ReadByte();
                if (character >= 32 && character < 127 && !noPrint)
                {
                    result += ((char)character).ToString();
                }
                else
                {
                    noPrint = true;
                }
            }
            return result;
        }
        public int readInt()
        {
            return reader.ReadInt32();
        }
        public short readShort()
        {
            return reader.ReadInt16();
        }

        public byte readByte()
        {
            return reader.ReadByte();
        }

        public char readChar()
        {
            // One byte is turned straight into a char (0 to 255), with no encoding applied.
            return (char)reader.ReadByte();
        }

        public void skip(int bytes)
        {
            reader.BaseStream.Seek(bytes, SeekOrigin.Current);
        }

        public byte[] read(int count)
        {
            return reader.ReadBytes(count);
        }

        public int getPos()
        {
            // The stream position is cast to int.
            return (int)reader.BaseStream.Position;
        }

        public void close()
        {
            reader.Close();
        }
    }


}
