// Stand-in for Android.Media.MediaPlayer (Mono.Android) playing a MIDI file through the phone's synthesizer.
// There is no synthesizer here: the player reads the standard MIDI file it is given, works out how long it
// plays (its tempo changes included), and from Start is playing for that long, reporting its position by
// the time gone. It prints what it plays.
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Host;

namespace Android.Media
{
    public class MediaPlayer
    {
        private byte[] data;
        private string name;
        private long duration;
        private long startPosition;
        private readonly Stopwatch clock = new Stopwatch();
        private bool stopped;

        public void SetDataSource(Java.IO.FileDescriptor fd)
        {
            MemoryStream bytes = new MemoryStream();
            fd.stream.Seek(0, SeekOrigin.Begin);
            fd.stream.CopyTo(bytes);
            data = bytes.ToArray();
            name = Path.GetFileName(fd.stream.Name);
        }

        public void Prepare()
        {
            duration = getMidiDuration(data);
        }

        public void SeekTo(int msec)
        {
            startPosition = msec;
            if (clock.IsRunning)
            {
                clock.Restart();
            }
        }

        public void Start()
        {
            stopped = false;
            clock.Restart();
            Phone.Print("media player: " + name + ", " + duration + " ms");
        }

        public void Stop()
        {
            startPosition = CurrentPosition;
            stopped = true;
            clock.Stop();
        }

        public bool IsPlaying => clock.IsRunning && !stopped && startPosition + clock.ElapsedMilliseconds < duration;

        /// <summary>
        /// Milliseconds from the start of the file.
        /// </summary>
        public int CurrentPosition => (int)System.Math.Min(duration, startPosition + (clock.IsRunning ? clock.ElapsedMilliseconds : 0));

        /// <summary>
        /// Walks the tracks of a standard MIDI file (ticks per quarter note) for the tick of the last event
        /// and the tempo changes, then adds up the time; 120 bpm until a tempo says otherwise.
        /// </summary>
        private static long getMidiDuration(byte[] midi)
        {
            int division = (midi[12] << 8) | midi[13];
            SortedList<long, int> tempos = new SortedList<long, int>();
            long end = 0;
            int index = 14;
            while (index + 8 <= midi.Length)
            {
                int length = (midi[index + 4] << 24) | (midi[index + 5] << 16) | (midi[index + 6] << 8) | midi[index + 7];
                int position = index + 8;
                int trackEnd = position + length;
                long tick = 0;
                int status = 0;
                while (position < trackEnd)
                {
                    tick += readVariableLength(midi, ref position);
                    if (midi[position] >= 0x80)
                    {
                        status = midi[position++];
                    }
                    if (status == 0xFF)
                    {
                        int type = midi[position++];
                        int size = (int)readVariableLength(midi, ref position);
                        if (type == 0x51)
                        {
                            tempos[tick] = (midi[position] << 16) | (midi[position + 1] << 8) | midi[position + 2];
                        }
                        position += size;
                    }
                    else if (status == 0xF0 || status == 0xF7)
                    {
                        position += (int)readVariableLength(midi, ref position);
                    }
                    else
                    {
                        position += (status & 0xF0) == 0xC0 || (status & 0xF0) == 0xD0 ? 1 : 2;
                    }
                }
                end = System.Math.Max(end, tick);
                index = trackEnd;
            }
            double microseconds = 0;
            long lastTick = 0;
            int tempo = 500000;
            foreach (KeyValuePair<long, int> change in tempos)
            {
                if (change.Key >= end)
                {
                    break;
                }
                microseconds += (double)(change.Key - lastTick) * tempo / division;
                lastTick = change.Key;
                tempo = change.Value;
            }
            microseconds += (double)(end - lastTick) * tempo / division;
            return (long)(microseconds / 1000);
        }

        private static long readVariableLength(byte[] midi, ref int position)
        {
            long value = 0;
            byte part;
            do
            {
                part = midi[position++];
                value = (value << 7) | (uint)(part & 0x7F);
            }
            while (part >= 0x80);
            return value;
        }
    }
}
