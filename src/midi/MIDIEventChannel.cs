/*
 * Models one channel-voice MIDI message. The status byte lives in the inherited event1 field: its
 * high nibble is the message kind and its low nibble is the channel. Up to two optional data bytes
 * follow it. getCount and write both add a parameter only when it is non-null, so the size they
 * report matches the bytes appended after the base class's output. clone gives the copy its own
 * delta-time list.
 */
using System.Collections.Generic;

namespace WelteRix.midi
{
    public class MIDIEventChannel : MIDIEvent
    {
        private byte? parameter1;
        private byte? parameter2;

        public MIDIEventChannel()
        {

        }

        /// <summary>
        /// midiChannel.Value throws InvalidOperationException when the channel is null. The channel
        /// is ORed in without masking, so only 0–15 leaves the kind nibble intact.
        /// </summary>
        public MIDIEventChannel(byte? midiEvent, byte? midiChannel, byte? parameter1, byte? parameter2)
        {
            this.event1 = midiEvent;
            this.setMidiChannel(midiChannel.Value);
            this.parameter1 = parameter1;
            this.parameter2 = parameter2;
        }

        /// <summary>
        /// Keeps the status byte exactly as given, channel included. This is the form
        /// MIDIFile.readMidiEvent uses.
        /// </summary>
        public MIDIEventChannel(byte? midiEvent, byte? parameter1, byte? parameter2)
        {
            this.event1 = midiEvent;
            this.parameter1 = parameter1;
            this.parameter2 = parameter2;
        }
        
        /// <summary>
        /// Returns the kind without the channel, e.g. 0x93 gives 0x90.
        /// </summary>
        public byte getMidiEvent()
        {
            return quitChannel();
        }
        
        public void setMidiChannel(byte channel)
        {
            // Clears the old channel before ORing in the new one, so calls replace rather than
            // accumulate, e.g. 0x93 with channel 5 gives 0x90 | 5 = 0x95.
            this.event1 = (byte)(this.quitChannel() | channel);
        }
        
        private byte quitChannel()
        {
            int? a = this.event1;
            int b = 0xF0;
            // If event1 is null, a & b is null and the explicit cast to byte throws
            // InvalidOperationException.
            return (byte)(a & b);
        }
        
        public byte getMidiChannel()
        {
            int? a = this.event1;
            int b = 0x0F;
            // Low nibble only, e.g. 0x93 gives channel 3.
            return (byte)(a & b);
        }
        
        public byte? getParameter1()
        {
            return parameter1;
        }
        
        public void setParameter1(byte parameter1)
        {
            this.parameter1 = parameter1;
        }
        
        public byte? getParameter2()
        {
            return parameter2;
        }
        
        public void setParameter2(byte parameter2)
        {
            this.parameter2 = parameter2;
        }
        
        /// <summary>
        /// Must stay in step with write, because MIDIFile.prepareMidi sums getCount into the
        /// track's chunk size.
        /// </summary>
        public override int getCount()
        {
            int count = base.getCount();
            if (parameter1 != null)
            {
                count++;
            }
            if (parameter2 != null)
            {
                count++;
            }
            return count;
        }
        
        public override void write(List<byte> stream)
        {
            base.write(stream);
            if (parameter1 != null)
            {
                stream.Add(parameter1.Value);
            }
            if (parameter2 != null)
            {
                stream.Add(parameter2.Value);
            }
        }
        
        public MIDIEventChannel clone()
        {
            MIDIEventChannel eventChannel = new MIDIEventChannel();
            eventChannel.event1 = event1;
            // A fresh list, so editing the copy's delta bytes leaves the original untouched; the
            // nullable parameters are plain values.
            eventChannel.deltaTime = deltaTime == null ? null : new List<byte>(deltaTime);
            eventChannel.parameter1 = parameter1;
            eventChannel.parameter2 = parameter2;
            return eventChannel;
        }
    }
}
