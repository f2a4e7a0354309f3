/*
 * Models a meta event, whose status is fixed at 0xFF by the constructor. After the status come a
 * type byte, the length kept as its encoded variable-length bytes, and the payload string.
 * getLength decodes the stored bytes and setLength(long) encodes a number. setLenght(List) keeps
 * raw bytes as the file reader found them. write emits type, length bytes and payload in that
 * order, each only when set.
 */
using System.Collections.Generic;

namespace WelteRix.midi
{
    public class MIDIEventMeta : MIDIEvent
    {
        private byte? type;
        /// <summary>
        /// Kept in encoded form so write can copy the bytes directly and getCount can count them.
        /// </summary>
        private List<byte> length;
        private string data;
        private IOManager cloner = new IOManager();
        
        public MIDIEventMeta()
        {
            event1 = 0xFF;
        }
        
        public byte? getType()
        {
            return type;
        }
        
        public void setType(byte type)
        {
            this.type = type;
        }

        public long getLength()
        {
            return getVariableLegthValueFromByteList(length);
        }
        
        public void setLength(long length)
        {
            this.length = getByteListFromVariableLength(length);
        }

        /// <summary>
        /// Stores the caller's list itself, so the exact bytes read from a file are written back
        /// unchanged.
        /// </summary>
        public void setLenght(List<byte> length)
        {
            this.length = length;
        }
        
        public string getData()
        {
            return data;
        }
        
        public void setData(string data)
        {
            this.data = data;
        }

        /// <summary>
        /// The payload adds data.Length, its character count, to whatever the base counts.
        /// </summary>
        public override int getCount()
        {
            int count = base.getCount();
            if (type != null)
            {
                count++;
            }
            if (length != null)
            {
                count += length.Count;
            }
            if (data != null)
            {
                count += data.Length;
            }
            return count;
        }
        
        public override void write(List<byte> stream)
        {
            base.write(stream);
            if (type != null)
            {
                stream.Add(type.Value);
            }
            if (length != null)
            {
                foreach (byte length in length)
                {
                    stream.Add(length);
                }
            }
            if (data != null)
            {
                // The payload goes through IOManager.writeString; each instance owns its own
                // IOManager.
                cloner.writeString(data, stream);
            }
        }
        
        /// <summary>
        /// Copies the length list so the clone can be re-encoded alone; the string payload is
        /// immutable and is shared.
        /// </summary>
        public MIDIEventMeta clone()
        {
            MIDIEventMeta eventMeta = new MIDIEventMeta();
            eventMeta.event1 = event1;
            eventMeta.deltaTime = deltaTime == null ? null : new List<byte>(deltaTime);
            eventMeta.type = type;
            if (length != null)
            {
                eventMeta.length = new List<byte>(length);
            }
            eventMeta.data = data;
            return eventMeta;
        }
    }
}
