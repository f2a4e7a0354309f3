// Stand-in for Android.Media.AudioTrack (Mono.Android), the speaker. What is written to the track is
// appended to speaker.wav in the app's data folder ($WELTERIX_HOME, default ~/.welterix), whose RIFF
// sizes are fixed after each write, so a run can measure what was played. While playing, Write blocks
// as a streaming track does once its buffer is full, so the sound keeps the pace of a real speaker.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Android.Media
{
    public enum Stream
    {
        Music = 3
    }

    public enum ChannelOut
    {
        Mono = 4,
        Stereo = 12
    }

    public enum Encoding
    {
        Pcm16bit = 2,
        Pcm8bit = 3
    }

    public enum AudioTrackMode
    {
        Static = 0,
        Stream = 1
    }

    public class AudioTrack
    {
        private static readonly object fileLock = new object();
        private readonly int sampleRate;
        private readonly int channels;
        private readonly int bitsPerSample;
        private readonly int bufferSizeInBytes;
        private readonly Stopwatch clock = new Stopwatch();
        private long bytesSinceStart;
        private bool playing;

        public AudioTrack(Stream streamType, int sampleRateInHz, ChannelOut channelConfig, Encoding audioFormat, int bufferSizeInBytes, AudioTrackMode mode)
        {
            // The stream type and mode are ignored, so a static track is written like a streaming
            // one; Android keeps a static track's data in its buffer for Play to sound.
            this.sampleRate = sampleRateInHz;
            this.channels = channelConfig == ChannelOut.Stereo ? 2 : 1;
            this.bitsPerSample = audioFormat == Encoding.Pcm8bit ? 8 : 16;
            this.bufferSizeInBytes = bufferSizeInBytes;
        }

        public void Play()
        {
            if (!playing)
            {
                playing = true;
                bytesSinceStart = 0;
                clock.Restart();
            }
        }

        public void Stop()
        {
            playing = false;
        }

        public int Write(byte[] audioData, int offsetInBytes, int sizeInBytes)
        {
            lock (fileLock)
            {
                string folder = Host.Phone.DataFolder;
                Directory.CreateDirectory(folder);
                using (FileStream file = new FileStream(Path.Combine(folder, "speaker.wav"), FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    BinaryWriter writer = new BinaryWriter(file);
                    if (file.Length < 44)
                    {
                        int blockAlign = channels * bitsPerSample / 8;
                        file.SetLength(0);
                        writer.Write("RIFF".ToCharArray());
                        writer.Write(36);
                        writer.Write("WAVEfmt ".ToCharArray());
                        writer.Write(16);
                        writer.Write((short)1);
                        writer.Write((short)channels);
                        writer.Write(sampleRate);
                        writer.Write(sampleRate * blockAlign);
                        writer.Write((short)blockAlign);
                        writer.Write((short)bitsPerSample);
                        writer.Write("data".ToCharArray());
                        writer.Write(0);
                    }
                    file.Seek(0, SeekOrigin.End);
                    writer.Write(audioData, offsetInBytes, sizeInBytes);
                    long length = file.Length;
                    file.Seek(4, SeekOrigin.Begin);
                    writer.Write((int)(length - 8));
                    file.Seek(40, SeekOrigin.Begin);
                    writer.Write((int)(length - 44));
                    writer.Flush();
                }
            }
            if (playing)
            {
                // Blocks until what is still queued fits in the track's buffer.
                bytesSinceStart += sizeInBytes;
                double bytesPerSecond = sampleRate * channels * bitsPerSample / 8.0;
                double queued = (bytesSinceStart - bufferSizeInBytes) / bytesPerSecond - clock.Elapsed.TotalSeconds;
                if (queued > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(queued));
                }
            }
            // Any offset and size are accepted here; Android's Write returns an error code such as
            // ERROR_BAD_VALUE when they fall outside the array.
            return sizeInBytes;
        }
    }
}
