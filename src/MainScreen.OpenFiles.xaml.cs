using System;
using System.IO;
using System.Threading.Tasks;
using LocalizationDemo;
using WelteRix.midi;
using WelteRix.midiTools;
using WelteRix.musicxmlUtilities;
using WelteRix.pelriraBibliothek;
using WelteRix.sf2.soundfontFormat.samples;
using WelteRix.utilities;
using WelteRix.xamarinFormsDrawingSkia;
using WelteRix.xamarinFormsModals;
using Xamarin.Forms;

namespace WelteRix
{
    public partial class MainScreen : ContentPage
    {
        /// <summary>
        /// One soundfont manager for the whole app, handed to every score screen and to the wizard.
        /// </summary>
        SoundfontManager soundfontManager = new SoundfontManager();
        FileManagerPlatform fileManagerPlatform = new FileManagerPlatform();
        TranslateExtension translateExt = new TranslateExtension();
        BibliotekManager bibliotekManager = new BibliotekManager();
        bool onBoardingShown;

        /// <summary>
        /// Turns a file into a score and opens it in a score screen. data may be null when only the
        /// path is known (device folder, recent files); the file is read from the path then, and goes
        /// into the recent files once it opens.
        /// </summary>
        public async Task openFileTask(string filePath, string fileName, byte[] data, bool fromOnlineLibrary)
        {
            try
            {
                bool fromPath = data == null;
                if (fromPath)
                {
                    data = await fileManagerPlatform.openFile(filePath);
                }
                scorepartwise score = readScore(fileName, data);
                if (score == null)
                {
                    await DisplayAlert(translateExt.transltR("Error"), fileName, translateExt.transltR("Ok"));
                    return;
                }
                if (fromPath)
                {
                    new RecentFileManager().saveRecentFile(filePath, fileName);
                }
                await Navigation.PushAsync(new ScoreScreen(soundfontManager, filePath, fileName, score));
            }
            catch (Exception e)
            {
                await DisplayAlert(translateExt.transltR("Error"), e.Message, translateExt.transltR("Ok"));
            }
        }

        /// <summary>
        /// The reading half of openFileTask: the score held by a .xml/.musicxml/.fnfm/.pelrira
        /// (MusicXML text), .mxl (zipped MusicXML) or .mid/.midi/.kar file, normalised for the viewer (480
        /// divisions per quarter, complete first-measure attributes). Null for any other extension.
        /// </summary>
        internal static scorepartwise readScore(string fileName, byte[] data)
        {
            string extension = Path.GetExtension(fileName).ToLowerInvariant();
            scorepartwise score;
            if (extension == ".mid" || extension == ".midi" || extension == ".kar")
            {
                MIDIFile midiFile = new MIDIFile();
                midiFile.loadMidi(data);
                score = new MidiMusicXMLConversor().midiToMusicXML(midiFile, 0);
            }
            else if (extension == ".mxl")
            {
                score = new FileManager().loadMusicXMLFile(new MXLLoader().extractMXLFile(data));
            }
            else if (extension == ".xml" || extension == ".musicxml" || extension == ".fnfm" || extension == ".pelrira")
            {
                score = new FileManager().loadMusicXMLFile(data);
            }
            else
            {
                return null;
            }
            new MusicXMLoader().makeCConsistent(score);
            return score;
        }

        /// <summary>
        /// Pushes a page that fills a result object and waits until it is gone, as FileDirectoryPicker
        /// does.
        /// </summary>
        async Task pushAndWait(Page page)
        {
            TaskCompletionSource<bool> closed = new TaskCompletionSource<bool>();
            page.Disappearing += (sender, e) => closed.TrySetResult(true);
            await Navigation.PushAsync(page);
            await closed.Task;
        }

        async void openLibrary()
        {
            FilePickerResult pickerResult = new FilePickerResult();
            await pushAndWait(new LibraryModal(this, pickerResult));
            if (pickerResult.Data != null)
            {
                await openFileTask(pickerResult.FilePath, pickerResult.FileName, pickerResult.Data, false);
            }
        }

        async void openWorkspace()
        {
            // No file name: the picker opens in open mode.
            FilePickerResult pickerResult = new FilePickerResult();
            await pushAndWait(new FilePickerModal(pickerResult));
            if (pickerResult.FilePath != null)
            {
                await openFileTask(pickerResult.FilePath, pickerResult.FileName, null, false);
            }
        }

        async void openRecentFiles()
        {
            RecentFilePath recentFile = new RecentFilePath();
            await pushAndWait(new RecentsModal(this, recentFile));
            if (recentFile.FilePath != null)
            {
                await openFileTask(recentFile.FilePath, recentFile.FileName, null, false);
            }
        }

        /// <summary>
        /// Only the PELRIRA edition has an online library; the Dropbox chooser that the other editions'
        /// tile opened is not in the code.
        /// </summary>
        void openOnlineLibrary()
        {
            if (Constants.VERSION == Constants.PELRIRA_VERSION)
            {
                Navigation.PushAsync(new PelriraLogin(this, bibliotekManager));
            }
        }

        void openNewScore()
        {
            Navigation.PushAsync(new NewScore1Modal(soundfontManager, null, null));
        }

        void openHelp()
        {
            Navigation.PushAsync(new HelpModal(Constants.VERSION == Constants.PELRIRA_VERSION));
        }
    }
}
