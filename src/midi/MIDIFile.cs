/*
 * Parses a Standard MIDI File byte array into header fields and MIDITrack objects, and writes them
 * back. Reading goes loadMidi → readHeader → readTrack → readMidiEvent → readVariableLenght. Each
 * step returns the next read position, either directly or as the last element of a List<object>.
 * Running status works by passing the last channel event into readMidiEvent. Saving runs
 * prepareMidi, which forces format 1, sets the track count, appends end-of-track events and
 * recomputes length fields and chunk sizes, then writeMidi emits everything big-endian. The header
 * fields and the track list are the state both directions share.
 */
using System;
using System.Collections.Generic;

namespace WelteRix.midi
{
    public class MIDIFile
    {
        private const string chunk_ID = "MThd";
        private const int chunk_size = 6;
        /// <summary>
        /// Nullable so writeHeader can skip a field that was never set.
        /// </summary>
        private short? format;
        private short? trackCount;
        /// <summary>
        /// Non-negative means ticks per quarter note; negative, i.e. high bit set, means the
        /// frame-based form handled by getTimeDivisions.
        /// </summary>
        private short? timeDivisions;
        private List<MIDITrack> track;
        private IOManager iOManager = new IOManager();

        public short? getFormat()
        {
            return format;
        }
        
        public void setFormat(short format)
        {
            this.format = format;
        }

        public short? getTrackCount()
        {
            return trackCount;
        }
        
        public void setTrackCount(short trackCount)
        {
            this.trackCount = trackCount;
        }
        
        /// <summary>
        /// Frame-based example: a raw value of 0xE728 gives ticks per frame 0x28 (40) and frame
        /// rate (0xE728 &amp; 0x7F00) / 0x100 = 0x67 (103). If the field is null, the comparison is
        /// false and the cast of null throws.
        /// </summary>
        public object getTimeDivisions()
        {
            if (timeDivisions >= 0)
            {
                return timeDivisions;
            }
            FramesPerSecond frame = new FramesPerSecond();
            frame.setTicksPerFrame((byte)(timeDivisions & 0xFF));
            frame.setFrameRate((byte)((timeDivisions & 0x7F00) / 0x100));
            return frame;
        }
        
        /// <summary>
        /// A boxed short or int is stored directly, with an int truncated to 16 bits. Anything else
        /// must be a FramesPerSecond or the cast throws, and null throws at GetType. Frame example:
        /// (128 + 103) * 0x100 + 40 = 59176, which wraps to 0xE728 in the default unchecked
        /// context, the inverse of the getter.
        /// </summary>
        public void setTimeDivisions(object timeDivisions)
        {
            if (timeDivisions.GetType() == typeof(short))
            {
                this.timeDivisions = (short)timeDivisions;
                return;
            }
            if (timeDivisions is int)
            {
                this.timeDivisions = (short)(int)timeDivisions;
                return;
            }
            FramesPerSecond frames = (FramesPerSecond)timeDivisions;
            this.timeDivisions = (short)((128 + frames.getFrameRate()) * 0x100 + frames.getTicksPerFrame());
        }
        
        public List<MIDITrack> getTrack()
        {
            return track;
        }
        
        public void setTrack(List<MIDITrack> track)
        {
            this.track = track;
        }
        
        /// <summary>
        /// readHeader leaves the index at 14. Tracks are read while more than 10 bytes remain, and
        /// reading stops at the first chunk not tagged MTrk. Any previous track list is replaced.
        /// </summary>
        public void loadMidi(byte[] stream)
        {
            int streamIndex = readHeader(stream);
            setTrack(new List<MIDITrack>());
            while (streamIndex < stream.Length - 10)
            {
                List<object> read = readTrack(stream, streamIndex);
                if (read == null)
                {
                    break;
                }
                MIDITrack track = (MIDITrack)read[0];
                streamIndex = (int)read[1];
                getTrack().Add(track);
            }
        }
        
        private int readHeader(byte[] stream)
        {
            int index = 0;
            // Checks all 14 header bytes up front, so the fixed-offset reads below cannot run past
            // the array.
            checkBounds(stream, index, 14);
            string chunkId = iOManager.readString(stream, 4, index);
            if (!chunkId.Equals(MIDIFile.chunk_ID))
            {
                throw new InvalidProgramException("Invalid chunk_ID of midi file, expected: MThd, found: " + chunkId);
            }
            
            index += 4;
            // The value from BitConverter goes through SwapEndianness before it is compared with
            // 6; the same applies to every header field below.
            int chunkSize = iOManager.SwapEndianness(BitConverter.ToInt32(stream, index));
            if (chunkSize != MIDIFile.chunk_size)
            {
                throw new InvalidProgramException("Invalid chunk_size of midi file, expected: " + MIDIFile.chunk_size + ", found: " + chunkSize);
            }
            
            index += 4;
            format = iOManager.SwapEndianness(BitConverter.ToInt16(stream, index));
            if (format < 0 || format > 2)
            {
                throw new InvalidProgramException("Invalid format of midi file, the value should be contained in (0, 1, 2) found: " + format);
            }
            index += 2;
            trackCount = iOManager.SwapEndianness(BitConverter.ToInt16(stream, index));
            index += 2;
            timeDivisions = iOManager.SwapEndianness(BitConverter.ToInt16(stream, index));
            index += 2;
            // Frame-based timing is rejected here, so a loaded file always has non-negative
            // divisions; the frame branch of getTimeDivisions is reached only through the setter.
            if (timeDivisions < 0)
            {
                throw new InvalidProgramException("This midi file use SMPTE timecode wich is not supported in this software");
            }
            return index;
        }
        
        /// <summary>
        /// Returns null when the chunk tag is not MTrk, which ends loadMidi's loop. Events are read
        /// until an end-of-track event appears; the stored chunk size does not bound the loop.
        /// </summary>
        private List<object> readTrack(byte[] stream, int startindex)
        {
            MIDITrack track = new MIDITrack();
            string chunkId = iOManager.readString(stream, 4, startindex);
            if (!chunkId.Equals(track.getChunk_ID()))
            {
                return null;
            }
            startindex += 4;
            // Stored without the SwapEndianness step the header uses; prepareMidi recomputes it
            // before any save.
            track.setChunk_size(BitConverter.ToInt32(stream, startindex));
            startindex += 4;
            track.setEvent(new List<MIDIEvent>());
            MIDIEvent lastEvent = null;
            MIDIEvent read = null;
            
            while (!MIDIConstants.isEndOfTrackEvent(read))
            {
                List<object> banana = readMidiEvent(stream, startindex, lastEvent);
                read = (MIDIEvent)banana[0];
                startindex = (int)banana[1];
                // Only channel events become lastEvent, so running status always refers back to
                // the latest channel message, even across meta events.
                if (MIDIConstants.isChannelEvent(read.getEvent().Value))
                {
                    lastEvent = read;
                }
                track.getEvent().Add(read);
            }
            List<object> ret = new List<object>();
            ret.Add(track);
            ret.Add(startindex);
            return ret;
        }

        /// <summary>
        /// Reads delta-time bytes, then a status byte. A byte below 0x80 is a data byte under
        /// running status: it becomes param1 and the status comes from lastEvent. Example: after
        /// 0x93 0x3C 0x40, the bytes 00 3E 40 yield delta [0x00] and status 0x93 with param1 0x3E,
        /// then param2 0x40.
        /// </summary>
        private List<object> readMidiEvent(byte[] stream, int startindex, MIDIEvent lastEvent)
        {
            List<object> event1 = new List<object>();
            List<object> read = readVariableLenght(stream, startindex);
            startindex = (int)read[1];
            List<byte> deltaTime = (List<byte>)read[0];
            byte? midiEvent = readByte(stream, startindex);
            startindex++;
            byte? param1 = null;
            if (0 <= midiEvent && midiEvent < 0x80)
            {
                param1 = midiEvent;
                if (lastEvent == null)
                {
                    throw new InvalidProgramException("Expected channel event when no specified event, found: " + midiEvent);
                }
                midiEvent = lastEvent.getEvent();
                if (!MIDIConstants.isChannelEvent(midiEvent.Value))
                {
                    throw new InvalidProgramException("Expected channel event when no specified event, found: " + midiEvent);
                }
            }
            
            if (MIDIConstants.isChannelEvent(midiEvent.Value))
            {
                if (param1 == null)
                {
                    param1 = readByte(stream, startindex);
                    startindex++;
                }
                MIDIEventChannel midiEventCH = new MIDIEventChannel(midiEvent, param1, null);
                midiEventCH.setDeltaTime(deltaTime);
                // getMidiEvent strips the channel, so every program change (0xCn) and channel
                // pressure (0xDn) message reads one data byte; all other channel kinds read two.
                if (midiEventCH.getMidiEvent() != 0xC0 && midiEventCH.getMidiEvent() != 0xD0)
                {
                    midiEventCH.setParameter2(readByte(stream, startindex));
                    startindex++;
                }
                event1.Add(midiEventCH);
            } else if (MIDIConstants.isMetaEvent(midiEvent.Value)){
                MIDIEventMeta eventMeta = new MIDIEventMeta();
                eventMeta.setDeltaTime(deltaTime);
                eventMeta.setType(readByte(stream, startindex));
                startindex++;
                List<object> metaLengthRead = readVariableLenght(stream, startindex);
                startindex = (int)metaLengthRead[1];
                eventMeta.setLenght((List<byte>)metaLengthRead[0]);
                checkBounds(stream, startindex, eventMeta.getLength());
                eventMeta.setData(iOManager.readString(stream, (int)eventMeta.getLength(), startindex));
                startindex += (int)(eventMeta.getLength());
                event1.Add(eventMeta);
            } else if (MIDIConstants.isSysExEvent(midiEvent.Value))
            {
                MIDIEventSysEx eventSys = new MIDIEventSysEx();
                eventSys.setDeltaTime(deltaTime);
                eventSys.setEvent(midiEvent.Value);
                List<object> sysLenghtRead = readVariableLenght(stream, startindex);
                startindex = (int)sysLenghtRead[1];
                eventSys.setLenght((List<byte>)sysLenghtRead[0]);
                checkBounds(stream, startindex, eventSys.getLenght());
                eventSys.setMessage(iOManager.readString(stream, (int)eventSys.getLenght(), startindex));
                startindex += (int)eventSys.getLenght();
                event1.Add(eventSys);
            } else if (MIDIConstants.isSystemCommonMessage(midiEvent.Value))
            {
                MIDIEventSysCommon eventSysCmn = new MIDIEventSysCommon();
                eventSysCmn.setDeltaTime(deltaTime);
                eventSysCmn.setEvent(midiEvent.Value);
                // 0xF1 and 0xF3 carry one data byte, 0xF2 carries two, and any other common status
                // carries none.
                if (midiEvent == 0xF1 || midiEvent == 0xF3)
                {
                    eventSysCmn.setParam1(readByte(stream, startindex));
                    startindex++;
                } else if (midiEvent == 0xF2)
                {
                    eventSysCmn.setParam1(readByte(stream, startindex));
                    startindex++;
                    eventSysCmn.setParam2(readByte(stream, startindex));
                    startindex++;
                }
                event1.Add(eventSysCmn);
            } else if (MIDIConstants.isSystemRealTimeMessage(midiEvent.Value))
            {
                MIDIEventSysRealTime eventRealTime = new MIDIEventSysRealTime();
                eventRealTime.setDeltaTime(deltaTime);
                eventRealTime.setEvent(midiEvent.Value);
                event1.Add(eventRealTime);
            } else
            {
                throw new InvalidProgramException("Unknow event: " + midiEvent);
            }
            // The next unread index is always the second element, which readTrack unpacks.
            event1.Add(startindex);
            return event1;
        }
        
        /// <summary>
        /// Collects bytes while the high bit is set, then the final byte, and returns them
        /// undecoded with the new index. Example: 0x81 0x48 gives [0x81, 0x48] and advances the
        /// index by 2. No cap on the number of bytes is applied.
        /// </summary>
        private List<object> readVariableLenght(byte[] stream, int startindex)
        {
            List<object> ret = new List<object>();
            List<byte> deltaTime = new List<byte>();
            byte? midiEvent = readByte(stream, startindex);
            startindex++;
            while (midiEvent > 0x7F)
            {
                deltaTime.Add(midiEvent.Value);
                midiEvent = readByte(stream, startindex);
                startindex++;
            }
            deltaTime.Add(midiEvent.Value);
            ret.Add(deltaTime);
            ret.Add(startindex);
            return ret;
        }

        private byte readByte(byte[] stream, int index)
        {
            checkBounds(stream, index, 1);
            return stream[index];
        }

        private void checkBounds(byte[] stream, int index, long count)
        {
            // Uses long arithmetic so a large count cannot overflow. Example: length 10, index 8,
            // count 3 gives 3 > 2, so it throws.
            if (index < 0 || count < 0 || count > stream.Length - (long)index)
            {
                throw new InvalidProgramException("Unexpected end of midi file at index: " + index);
            }
        }
        
        public byte[] saveMidi()
        {
            prepareMidi();
            return writeMidi();
        }
        
        /// <summary>
        /// track must be non-null. Appending end-of-track at the last index raises Count, so the
        /// loop goes on to size the new event too. A 0xF4 event is removed and its delta added to
        /// the next event; j-- then revisits the shifted event. A trailing 0xF4 first gains an
        /// end-of-track event, so its delta still has somewhere to go. Each sysex event must have a
        /// message set.
        /// </summary>
        public void prepareMidi()
        {
            format = 1;
            trackCount = (short)track.Count;
            for (int i = 0; i < track.Count; i++)
            {
                int sizeTrack = 0;
                if (track[i].getEvent().Count == 0)
                {
                    track[i].getEvent().Add(getEndOfTrackEvent());
                }
                for (int j = 0; j < track[i].getEvent().Count; j++)
                {
                    if (j == track[i].getEvent().Count - 1 && !MIDIConstants.isEndOfTrackEvent(track[i].getEvent()[j]))
                    {
                        track[i].getEvent().Add(getEndOfTrackEvent());
                    }

                    if (track[i].getEvent()[j].getEvent() == 0xF4 && j + 1 < track[i].getEvent().Count)
                    {
                        track[i].getEvent()[j + 1].setDeltaTime(track[i].getEvent()[j].getDeltaTime() + track[i].getEvent()[j + 1].getDeltaTime());
                        track[i].getEvent().RemoveAt(j);
                        j--;
                        continue;
                    }
                    
                    if (MIDIConstants.isMetaEvent(track[i].getEvent()[j].getEvent().Value))
                    {
                        MIDIEventMeta midi = (MIDIEventMeta)track[i].getEvent()[j];
                        if (midi.getData() != null)
                        {
                            midi.setLength(midi.getData().Length);
                        } else
                        {
                            midi.setLength(0);
                        }
                    }
                    
                    if (MIDIConstants.isSysExEvent(track[i].getEvent()[j].getEvent().Value))
                    {

                        MIDIEventSysEx sysEx = (MIDIEventSysEx)track[i].getEvent()[j];
                        sysEx.setLenght(sysEx.getMessage().Length);
                    }
                    
                    // The chunk size is the sum of every remaining event's getCount, so the count
                    // and write overrides must agree.
                    sizeTrack += track[i].getEvent()[j].getCount();
                }
                track[i].setChunk_size(sizeTrack);
            }
        }
        
        /// <summary>
        /// Delta 0, type 0x2F, no payload; prepareMidi later gives it length 0.
        /// </summary>
        private MIDIEvent getEndOfTrackEvent()
        {
            MIDIEventMeta meta = new MIDIEventMeta();
            meta.setDeltaTime(0);
            meta.setType((byte)0x2F);
            return meta;
        }
        
        /// <summary>
        /// Does not prepare: called directly, it writes whatever chunk sizes and lengths are
        /// currently stored.
        /// </summary>
        private byte[] writeMidi()
        {
            List<byte> stream = new List<byte>();
            writeHeader(stream);
            if (track != null)
            {
                foreach (MIDITrack track in track)
                {
                    track.write(stream);
                }
            }
            return stream.ToArray();
        }
        
        /// <summary>
        /// BitConverter uses machine byte order, so the Array.Reverse calls give big-endian output
        /// on little-endian hosts. Null fields are skipped; after prepareMidi, format and track
        /// count are always set.
        /// </summary>
        private void writeHeader(List<byte> midiBytes)
        {
            iOManager.writeString(MIDIFile.chunk_ID, midiBytes);
            byte[] sizeChunk = BitConverter.GetBytes(chunk_size);
            Array.Reverse(sizeChunk);
            midiBytes.AddRange(sizeChunk);
            if (format != null)
            {
                byte[] formatArray = BitConverter.GetBytes((short)format);
                Array.Reverse(formatArray);
                midiBytes.AddRange(formatArray);
            }
            if (trackCount != null)
            {
                byte[] trackCountArray = BitConverter.GetBytes((short)trackCount);
                Array.Reverse(trackCountArray);
                midiBytes.AddRange(trackCountArray);
            }
            if (timeDivisions != null)
            {
                byte[] delta_timeArray = BitConverter.GetBytes((short)timeDivisions);
                Array.Reverse(delta_timeArray);
                midiBytes.AddRange(delta_timeArray);
            }
        }
    }
}
