/*
 * Converts between strings and byte lists one character per byte, and reverses the byte order of
 * 32-bit and 16-bit integers; it keeps no state.
 */
using System.Collections.Generic;

namespace WelteRix.midi
{
    public class IOManager
    {

        /// <summary>
        /// Each char is cast to byte, so only its low 8 bits are kept and characters above 255 lose
        /// their high byte.
        /// </summary>
        public void writeString(string value, List<byte> midiBytes)
        {
            char[] valuesc = value.ToCharArray();
            for (int i = 0; i < value.Length; i++)
            {
                midiBytes.Add((byte)valuesc[i]);
            }
        }

        /// <summary>
        /// Positions past the end of stream are skipped rather than failing, so the result can be
        /// shorter than length.
        /// </summary>
        public string readString(byte[] stream, int length, int startindex)
        {
            string result = "";
            for (int index = 0; index < length; index++)
            {
                if ((startindex + index) < stream.Length)
                {
                    result = result + ((char)stream[startindex + index]).ToString();
                }
            }
            return result;
        }

        /// <summary>
        /// For example 0x12345678 becomes 0x78563412.
        /// </summary>
        public int SwapEndianness(int value)
        {
            int b1 = (value >> 0) & 0xff;
            int b2 = (value >> 8) & 0xff;
            int b3 = (value >> 16) & 0xff;
            int b4 = (value >> 24) & 0xff;

            return b1 << 24 | b2 << 16 | b3 << 8 | b4 << 0;
        }

        public short SwapEndianness(short value)
        {
            byte[] bytes = System.BitConverter.GetBytes(value);
            byte b1 = bytes[0];
            bytes[0] = bytes[1];
            bytes[1] = b1;
            return System.BitConverter.ToInt16(bytes, 0);
        }

    }
}
