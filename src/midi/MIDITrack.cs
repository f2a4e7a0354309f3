/*
 * Holds one track chunk: the fixed tag MTrk, a chunk size and the event list. write emits the tag,
 * the size as four reversed BitConverter bytes, then each event's own bytes in list order. The
 * size is not computed here, so MIDIFile.prepareMidi has to set it before writing for the header
 * to match the events.
 */
using System;
using System.Collections.Generic;

namespace WelteRix.midi
{
    public class MIDITrack
    {
        private const string chunk_ID = "MTrk";
        /// <summary>
        /// Set either from the file when loading or from the summed event counts in prepareMidi.
        /// </summary>
        private int chunk_size;
        private List<MIDIEvent> event1;
        private IOManager cloner = new IOManager();

        public string getChunk_ID()
        {
            return chunk_ID;
        }

        public int getChunk_size()
        {
            return chunk_size;
        }
        
        public void setChunk_size(int chunk_size)
        {
            this.chunk_size = chunk_size;
        }
        
        public List<MIDIEvent> getEvent()
        {
            return event1;
        }
        
        public void setEvent(List<MIDIEvent> event1)
        {
            this.event1 = event1;
        }
        
        public void write(List<byte> stream)
        {
            cloner.writeString(chunk_ID, stream);
            byte[] sizeArray = BitConverter.GetBytes(chunk_size);
            // Reversed so the size is written big-endian on little-endian hosts, matching the file
            // header.
            Array.Reverse(sizeArray);
            stream.AddRange(sizeArray);
            if (event1 != null)
            {
                foreach (MIDIEvent event1 in event1)
                {
                    event1.write(stream);
                }
            }
        }
    }
}
