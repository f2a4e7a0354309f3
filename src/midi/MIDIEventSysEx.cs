/*
 * Holds a system-exclusive message. After the base's bytes, write emits a variable-length byte
 * count and then the message text through IOManager.writeString. The count is stored already
 * encoded. setLenght(long) encodes a number, which prepareMidi uses with the message length.
 * setLenght(List) keeps the bytes as read from a file. getCount adds the encoded byte count plus
 * the message character count.
 */
using System.Collections.Generic;

namespace WelteRix.midi
{
    public class MIDIEventSysEx : MIDIEvent
    {
        /// <summary>
        /// Encoded length bytes; getLenght decodes them on each call.
        /// </summary>
        private List<byte> lenght;
        private string message;
        private IOManager cloner = new IOManager();
        
        public MIDIEventSysEx()
        {
        }
        
        public long getLenght()
        {
            return getVariableLegthValueFromByteList(lenght);
        }
        
        public void setLenght(long lenght)
        {
            this.lenght = getByteListFromVariableLength(lenght);
        }
        
        /// <summary>
        /// Stores the reader's list by reference, keeping the original encoding.
        /// </summary>
        public void setLenght(List<byte> lenght)
        {
            this.lenght = lenght;
        }

        public string getMessage()
        {
            return message;
        }
        
        public void setMessage(string message)
        {
            this.message = message;
        }

        /// <summary>
        /// Must match write byte for byte, because it feeds the track chunk size.
        /// </summary>
        public override int getCount()
        {
            int count = base.getCount();
            if (lenght != null)
            {
                count += lenght.Count;
            }
            if (message != null)
            {
                count += message.Length;
            }
            return count;
        }
        
        public override void write(List<byte> stream)
        {
            base.write(stream);
            if (lenght != null)
            {
                foreach (byte lenght in lenght)
                {
                    stream.Add(lenght);
                }
            }
            if (message != null)
            {
                cloner.writeString(message, stream);
            }
        }
    }
}
