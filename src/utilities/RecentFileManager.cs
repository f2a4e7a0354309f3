using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using static WelteRix.xamarinFormsModals.LibraryModal;

namespace WelteRix.utilities
{
    /// <summary>
    /// The files last opened from the phone or saved, newest first. They are kept in
    /// Application.Properties, one "path TAB name" line each, so the list outlasts a restart.
    /// </summary>
    public class RecentFileManager
    {
        public static string RECENT_FILES_KEY = "RECENT_FILES";
        public static int MAX_RECENT_FILES = 10;

        /// <summary>
        /// A path already in the list moves to the top; the oldest entry beyond MAX_RECENT_FILES is dropped.
        /// </summary>
        public void saveRecentFile(string path, string name)
        {
            List<string> lines = getLines();
            lines.RemoveAll(line => line.Split('\t')[0].Equals(path));
            lines.Insert(0, path + "\t" + name);
            if (lines.Count > MAX_RECENT_FILES)
            {
                lines.RemoveRange(MAX_RECENT_FILES, lines.Count - MAX_RECENT_FILES);
            }
            Application.Current.Properties[RECENT_FILES_KEY] = string.Join("\n", lines);
            Application.Current.SavePropertiesAsync();
        }

        public IEnumerable<RecentFilePath> getRecentFiles()
        {
            List<RecentFilePath> recentFiles = new List<RecentFilePath>();
            foreach (string line in getLines())
            {
                string[] pathName = line.Split('\t');
                recentFiles.Add(new RecentFilePath
                {
                    FilePath = pathName[0],
                    FileName = pathName[1],
                    FileIcon = getFileIcon(pathName[1])
                });
            }
            return recentFiles;
        }

        private List<string> getLines()
        {
            if (!Application.Current.Properties.ContainsKey(RECENT_FILES_KEY))
            {
                return new List<string>();
            }
            string recentFiles = (string)Application.Current.Properties[RECENT_FILES_KEY];
            return recentFiles.Split('\n').Where(line => line.Length > 0).ToList();
        }

        /// <summary>
        /// The library's icon for the file's format.
        /// </summary>
        private string getFileIcon(string fileName)
        {
            if (fileName.EndsWith(".fnfm"))
                return FORTE_FILE_IMAGE;
            if (fileName.EndsWith(".mid") || fileName.EndsWith(".midi") || fileName.EndsWith(".kar"))
                return MIDI_FILE_IMAGE;
            if (fileName.EndsWith(".pelrira"))
                return PELRIRA_FILE_IMAGE;
            return XML_FILE_IMAGE;
        }
    }
}
