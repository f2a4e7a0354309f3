using System;
using System.Threading;
using Android.Media;

namespace WelteRix.forteSynth
{
    /// <summary>
    /// Bridge from the synthesizer to the audio device. While started, a thread keeps asking the
    /// synthesizer for the next buffer (ForteSynth.readBuffer) and writes it to a streaming
    /// AudioTrack, whose blocking write keeps the pace of the speaker.
    /// </summary>
    public static class MIDIAudioBufferWriter
    {
        private static readonly object lockWriter = new object();
        private static ForteSynth forteSynth;
        private static AudioTrack audioTrack;
        private static byte[] buffer;
        private static Thread writerThread;
        private static bool started;

        public static void nOpen(ForteSynth synth, int sampleRate, int bitsPerSample, int channels)
        {
            lock (lockWriter)
            {
                forteSynth = synth;
                // Each buffer is 1/16 of a second in whole frames, as in the WAV export.
                int frameBytes = channels * (bitsPerSample / 8);
                buffer = new byte[sampleRate * frameBytes / 16 / frameBytes * frameBytes];
                audioTrack = new AudioTrack(Stream.Music, sampleRate, channels == 1 ? ChannelOut.Mono : ChannelOut.Stereo,
                    bitsPerSample == 16 ? Encoding.Pcm16bit : Encoding.Pcm8bit, buffer.Length * 2, AudioTrackMode.Stream);
            }
        }

        public static void nStart()
        {
            lock (lockWriter)
            {
                started = true;
                audioTrack.Play();
                if (writerThread == null)
                {
                    writerThread = new Thread(writeBuffers);
                    writerThread.IsBackground = true;
                    writerThread.Start();
                }
            }
        }

        /// <summary>
        /// Also called by the synthesizer itself, from the writer thread, when the song ends.
        /// </summary>
        public static void nStop()
        {
            lock (lockWriter)
            {
                started = false;
                audioTrack.Stop();
            }
        }

        private static void writeBuffers()
        {
            while (true)
            {
                lock (lockWriter)
                {
                    if (!started)
                    {
                        writerThread = null;
                        return;
                    }
                }
                // The synthesizer adds each note onto the buffer, so it starts silent every time.
                Array.Clear(buffer, 0, buffer.Length);
                int length = forteSynth.readBuffer(buffer);
                audioTrack.Write(buffer, 0, length);
            }
        }
    }
}
