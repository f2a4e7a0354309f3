/*
 * Holds two byte values, a frame rate and a ticks-per-frame count, behind plain getters and
 * setters; both start at zero and any byte from 0 to 255 is accepted unchecked.
 */
namespace WelteRix.midi
{
    public class FramesPerSecond
    {
        private byte frameRate; // Frame rate value
        private byte ticksPerFrame; // Ticks per frame value
        public byte getFrameRate()
        {
            return frameRate;
        }

        public void setFrameRate(byte frameRate)
        {
            this.frameRate = frameRate;
        }

        public byte getTicksPerFrame()
        {
            return ticksPerFrame;
        }

        public void setTicksPerFrame(byte ticksPerFrame)
        {
            this.ticksPerFrame = ticksPerFrame;
        }
    }
}
