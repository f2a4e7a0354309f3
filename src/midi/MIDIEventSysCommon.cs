/*
 * Holds a system common message: the status byte from the base plus up to two optional data bytes.
 * MIDIFile.readMidiEvent decides how many to fill from the status. write appends the present
 * parameters in order, and getCount adds one per present parameter, so the two always agree.
 */
using System.Collections.Generic;

namespace WelteRix.midi
{
    public class MIDIEventSysCommon : MIDIEvent
    {
        private byte? param1;
        private byte? param2;
        
        public MIDIEventSysCommon()
        {
        }
        
        public byte? getParam1()
        {
            return param1;
        }
        
        /// <summary>
        /// Accepts null, which drops this byte from both the count and the written output.
        /// </summary>
        public void setParam1(byte? param1)
        {
            this.param1 = param1;
        }
        
        public byte? getParam2()
        {
            return param2;
        }
        
        public void setParam2(byte? param2)
        {
            this.param2 = param2;
        }
        
        /// <summary>
        /// Kept equal to the number of bytes write adds, since track chunk sizes are summed from
        /// it.
        /// </summary>
        public override int getCount()
        {
            int count = base.getCount();
            if (param1 != null)
            {
                count++;
            }
            if (param2 != null)
            {
                count++;
            }
            return count;
        }
        
        public override void write(List<byte> stream)
        {
            base.write(stream);
            if (param1 != null)
            {
                stream.Add(param1.Value);
            }
            if (param2 != null)
            {
                stream.Add(param2.Value);
            }
        }
    }
}
