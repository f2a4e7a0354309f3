// Stand-in for Android.Media.MediaPlayer (Mono.Android) playing a MIDI file through the phone's synthesizer.
// The player reads the standard MIDI file it is given, works out how long it plays (its tempo changes
// included), and from Start is playing for that long, reporting its position by the time gone. It prints what
// it plays, and the phone's synthesizer is a plain one: each note sounds as a sine tone, appended from the
// start position on to the speaker (the AudioTrack stand-in's speaker.wav).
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
        private List<long[]> notes;
        private const int SampleRate = 44100;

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
            notes = new List<long[]>();
            duration = getMidiDuration(data, notes);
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
            byte[] pcm = new byte[System.Math.Max(0, duration - startPosition) * SampleRate / 1000 * 2];
            foreach (long[] note in notes)
            {
                double frequency = 440 * System.Math.Pow(2, (note[2] - 69) / 12.0);
                for (long i = System.Math.Max(note[0], startPosition) * SampleRate / 1000; i < note[1] * SampleRate / 1000; i++)
                {
                    long index = (i - startPosition * SampleRate / 1000) * 2;
                    if (index + 1 >= pcm.Length)
                        break;
                    short sample = (short)(System.BitConverter.ToInt16(pcm, (int)index) + 3000 * System.Math.Sin(2 * System.Math.PI * frequency * i / SampleRate));
                    System.BitConverter.GetBytes(sample).CopyTo(pcm, index);
                }
            }
            new AudioTrack(Stream.Music, SampleRate, ChannelOut.Mono, Encoding.Pcm16bit, pcm.Length, AudioTrackMode.Static).Write(pcm, 0, pcm.Length);
        }

        public void Stop()
        {
            startPosition = CurrentPosition;
            stopped = true;
            clock.Stop();
        }

        /// <summary>
        /// A released player stops sounding; it is not used again.
        /// </summary>
        public void Release()
        {
            Stop();
        }

        public bool IsPlaying => clock.IsRunning && !stopped && startPosition + clock.ElapsedMilliseconds < duration;

        /// <summary>
        /// Milliseconds from the start of the file.
        /// </summary>
        public int CurrentPosition => (int)System.Math.Min(duration, startPosition + (clock.IsRunning ? clock.ElapsedMilliseconds : 0));

        /// <summary>
        /// Walks the tracks of a standard MIDI file (ticks per quarter note) for the tick of the last event,
        /// the tempo changes and the notes, then adds up the time; 120 bpm until a tempo says otherwise. Each
        /// note goes into notes as {start ms, end ms, key}.
        /// </summary>
        private static long getMidiDuration(byte[] midi, List<long[]> notes)
        {
            int division = (midi[12] << 8) | midi[13];
            SortedList<long, int> tempos = new SortedList<long, int>();
            List<long[]> noteTicks = new List<long[]>();
            Dictionary<int, long> sounding = new Dictionary<int, long>();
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
                        int key = ((status & 0x0F) << 8) | midi[position];
                        bool noteOn = (status & 0xF0) == 0x90 && midi[position + 1] > 0;
                        if ((noteOn || (status & 0xF0) == 0x80 || (status & 0xF0) == 0x90) && sounding.TryGetValue(key, out long start))
                        {
                            noteTicks.Add(new long[] { start, tick, midi[position] });
                            sounding.Remove(key);
                        }
                        if (noteOn)
                        {
                            sounding[key] = tick;
                        }
                        position += (status & 0xF0) == 0xC0 || (status & 0xF0) == 0xD0 ? 1 : 2;
                    }
                }
                end = System.Math.Max(end, tick);
                index = trackEnd;
            }
            foreach (long[] note in noteTicks)
            {
                notes.Add(new long[] { toMilliseconds(note[0], tempos, division), toMilliseconds(note[1], tempos, division), note[2] });
            }
            return toMilliseconds(end, tempos, division);
        }

        private static long toMilliseconds(long end, SortedList<long, int> tempos, int division)
        {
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
