using WelteRix.musicxmlUtilities;
using WelteRix.utilities;
using Xamarin.Forms;

namespace WelteRix
{
    public partial class MainScreen : ContentPage
    {
        /// <summary>
        /// The reading half of openFileTask: the score held by a .xml/.musicxml/.fnfm (MusicXML
        /// text) or .mxl (zipped MusicXML) file, normalised for the viewer (480 divisions per
        /// quarter, complete first-measure attributes). Null for any other extension.
        /// </summary>
        internal static scorepartwise readScore(string fileName, byte[] data)
        {
            if (fileName.EndsWith(".mxl"))
            {
                data = new MXLLoader().extractMXLFile(data);
            }
            else if (!fileName.EndsWith(".xml") && !fileName.EndsWith(".musicxml") && !fileName.EndsWith(".fnfm"))
            {
                return null;
            }
            scorepartwise score = new FileManager().loadMusicXMLFile(data);
            new MusicXMLoader().makeCConsistent(score);
            return score;
        }
    }
}
