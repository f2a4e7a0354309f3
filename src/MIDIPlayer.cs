/*
 * Plays a MIDI file through one of two output players picked by a mode number, giving the player
 * the score before playback starts. Each player is created on first use and kept, so repeated
 * plays reuse it. Stop, isPlaying and position calls go to whichever player was picked last.
 */
using System;
using WelteRix.Droid;
using WelteRix.midi;
using WelteRix.midiTools;

namespace WelteRix
{
    public class MIDIPlayer
    {

        /// <summary>
        /// Player picked by the last playMidiFile call; null until one is picked.
        /// </summary>
        MidiPlayerModel midiPlayerChoosed;
        
      

        MidiPlayerAndroidEnv midiPlayerAndroidEnv;
        MidiUsbPlayer midiUsbPlayer;




        public MIDIPlayer()
        {



        }

        public void playMidiFile(MIDIFile midiFile, int outputMode, scorepartwise scorePartwise)
        {
            this.chooseMidiPlayer(outputMode);


            this.midiPlayerChoosed.setScorePartWise(scorePartwise);

            this.midiPlayerChoosed.playMidiFile(midiFile);

        }

        /// <summary>
        /// Mode 0 picks the Android environment player and mode 2 the USB player. Any other value
        /// leaves the earlier pick in place. The USB player registers its receiver with the
        /// application context only once, when it is created.
        /// </summary>
        private void chooseMidiPlayer(int outputMode)
        {

            if (outputMode == 0)
            {
                if (this.midiPlayerAndroidEnv == null)
                {

                    this.midiPlayerAndroidEnv = new MidiPlayerAndroidEnv();

                }

                this.midiPlayerChoosed = this.midiPlayerAndroidEnv;

            }



            if (outputMode == 2)
            {
                if (this.midiUsbPlayer == null)
                {

                    this.midiUsbPlayer = new MidiUsbPlayer();

                    this.midiUsbPlayer.registerReceiver(Android.App.Application.Context);
                }

                this.midiPlayerChoosed = this.midiUsbPlayer;

            }

        }



        public void stopPlayback() {
            if (midiPlayerChoosed != null)
            {
                midiPlayerChoosed.stopPlayback();


            }

        }

        public void close() {

        }

        public Boolean isPlaying()
        {
            return midiPlayerChoosed != null && midiPlayerChoosed.isPlaying();
        }

        /// <summary>
        /// Unlike isPlaying, this does not check for null, so call it only after a player has been
        /// picked.
        /// </summary>
        public long getCurrentPosition(){
            return this.midiPlayerChoosed.getCurrentPosition();
		}
    }
}
