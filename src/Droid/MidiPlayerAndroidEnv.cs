/*
 * Plays a MIDIFile through Android's MediaPlayer by writing it to a temporary .mid file in local
 * app data and giving that file's descriptor to a new player. All methods share the single
 * midiPlayerOS field. Playback replaces it, while stopPlayback, isPlaying and getCurrentPosition
 * read it and treat a null player as stopped at position 0.
 */
using Android.Media;
using WelteRix.midi;
using WelteRix.midiTools;
using WelteRix.utilities;
using WelteRix.xamarinFormsDrawingSkia;
using System.IO;
using System;

namespace WelteRix.Droid
{
    class MidiPlayerAndroidEnv : MidiPlayerModel
    {
        MediaPlayer midiPlayerOS;
        FileManagerPlatform fileManagerPlatform = new FileManagerPlatform();
        public MidiPlayerAndroidEnv()
        {

        }

        public void playMidiFile(MIDIFile midiFile)
        {
            try
            {
                // Every call uses the same path, so FileMode.Create overwrites the previous song's
                // file.
                string filePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "tempFile.mid");
                FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                byte[] data = midiFile.saveMidi();

                fileStream.Write(data, 0, data.Length);
                fileStream.Close();

                Java.IO.FileInputStream fileInput = new Java.IO.FileInputStream(filePath);

                // The previous player is released before it is replaced, so its native resources
                // do not stay tied to the old track.
                if (midiPlayerOS != null)
                {
                    midiPlayerOS.Release();
                }
                midiPlayerOS = new MediaPlayer();
                midiPlayerOS.SetDataSource(fileInput.FD);
                midiPlayerOS.Prepare();
                // Playback always starts from the beginning of the new file.
                midiPlayerOS.SeekTo(0);
                midiPlayerOS.Start();

            }
            catch (Java.IO.IOException ex)
            {
                ex.PrintStackTrace();
            }
            catch (Java.Lang.IllegalAccessException ex)
            {
                ex.PrintStackTrace();
            }


        }

        public void stopPlayback()
        {
            if (midiPlayerOS != null && midiPlayerOS.IsPlaying)
            {
                midiPlayerOS.Stop();
            }
        }

        public bool isPlaying()
        {

            if (midiPlayerOS != null && midiPlayerOS.IsPlaying)
            {
                return true;
            }


            return false;
        }

        public long getCurrentPosition()
        {
            if (midiPlayerOS != null)
            {
                // MediaPlayer reports this position in milliseconds.
                return midiPlayerOS.CurrentPosition;
            }

            return 0;
        }

        public void setScorePartWise(scorepartwise scorePartwise)
        {


        }

    }
}
