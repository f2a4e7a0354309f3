/*
 * Android file and platform services. It saves, reads, lists and deletes files under the
 * ForteLibrary, ForteSoundfonts and ForteWorkspace folders of the app's external files directory.
 * It also downloads soundfonts over HTTP, decodes images into ARGB pixel arrays and answers small
 * platform queries. The save helpers create the target folder on demand and turn failures into
 * returned strings, while openFile and downloadFile let exceptions pass to the caller. Several
 * async methods contain no await, so they finish synchronously. cancel and imageWidth are instance
 * state that one call sets and another reads.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using AndroidX.Core.Content;
using WelteRix.Droid;
using WelteRix.utilities;
using Java.IO;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;

namespace WelteRix.xamarinFormsDrawingSkia
{
    class FileManagerPlatform
    {
        public static MainActivity activity0;
        public static int DBX_CHOOSER_REQUEST = 2;
        /// <summary>
        /// Read from the environment variable on every access, with a built-in fallback. File names
        /// are appended directly, so the value must end with a slash.
        /// </summary>
        public static string URL_DOWNLOAD_SOUNDFONTS_APP => Environment.GetEnvironmentVariable("WELTERIX_SOUNDFONT_SITE") ?? "https://soundfonts.example/dl/soundfontApp/";
        private bool cancel;
        private int imageWidth;

        public string getSoundfontsURL()
        {
            return URL_DOWNLOAD_SOUNDFONTS_APP;
        }

        /// <summary>
        /// Returns null on success or the exception message on failure. saveFile reports a failed
        /// write as false rather than throwing, so that case returns a message of its own.
        /// </summary>
        public async Task<string> saveFileOnLibraryDirectory(string fileName, byte[] fileData)
        {
            try
            {
                // The folder is created first because FileOutputStream does not create missing
                // parent directories.
                createPathIfNoExist(getLibraryPath());
                if (!await saveFile(getLibraryPath(), fileName, fileData))
                {
                    return "Could not write " + fileName;
                }
            }
            catch (Exception e)
            {
                return e.Message;
            }
            return null;
        }

        /// <summary>
        /// Same contract as the library variant: null on success, otherwise a message.
        /// </summary>
        public async Task<string> saveFileOnSoundfontsDirectory(string fileName, byte[] fileData)
        {
            try
            {
                createPathIfNoExist(getSoundfontsPath());
                if (!await saveFile(getSoundfontsPath(), fileName, fileData))
                {
                    return "Could not write " + fileName;
                }
            }
            catch (Exception e)
            {
                return e.Message;
            }
            return null;
        }

        public async Task<string> saveFileOnWorkspace(string fileName, byte[] fileData)
        {
            try {
                createPathIfNoExist(getWorkspacePath());
                if (!await saveFile(getWorkspacePath(), fileName, fileData)) {
                    return "Could not write " + fileName;
                }
                // Unlike the other two save helpers, success returns the full path of the written
                // file instead of null.
                string path = getWorkspacePath() + Java.IO.File.Separator + fileName;
                return path;
            } catch (Exception e) {
                return e.Message;
            }
        }

        public async Task<bool> saveFile(string path, string fileName, byte[] fileData)
        {
            // Path and name are joined with the Java file separator.
            string fileUriString = path + File.Separator + fileName;
            bool result = await saveFile(fileUriString, fileData);
            return result;
        }

        public async Task<bool> saveFile(string filePath, byte[] fileData)
        {
            try {
                // A FileOutputStream opened without append truncates any existing file. Any
                // exception makes the method return false.
                FileOutputStream stream = new FileOutputStream(filePath);
                stream.Write(fileData, 0, fileData.Length);
                stream.Flush();
                stream.Close();
                return true;
            }
            catch (Exception e) {
                return false;            
            }
        }

        public async Task<byte[]> openFileLibrary(string fileName)
        {
            byte[] content = await openFile(getLibraryPath() + Java.IO.File.Separator + fileName);
            return content;
        }

        public async Task<byte[]> openFile(string filePath)
        {
            File file = new File(filePath);
            InputStream stream = new FileInputStream(file);
            try
            {
                // The buffer is sized from the file length at open time. The finally block closes
                // the stream even if reading throws; a missing file throws from FileInputStream
                // before the try.
                byte[] content = new byte[(int)file.Length()];
                stream.Read(content);
                return content;
            }
            finally
            {
                stream.Close();
            }
        }

        public async Task removeFile(string fileName)
        {
            File file = new File(getLibraryPath() + Java.IO.File.Separator + fileName);
            // The boolean from Delete is ignored, so a missing file passes silently.
            file.Delete();
        }

        public async Task<List<FilePickerResult>> getSoundfontsList()
        {
            createPathIfNoExist(getSoundfontsPath());
            File directory = new File(getSoundfontsPath());
            // ListFiles returns null if the path is not a readable directory, hence the null check
            // below.
            File[] files = directory.ListFiles();
            List<FilePickerResult> soundfonts = new List<FilePickerResult>();
            if (files != null)
            {
                foreach (File file in files)
                {
                    // Case-insensitive match, so both .SF2 and .sf2 are listed.
                    if (file.Name.ToLower().EndsWith(".sf2"))
                    {
                        FilePickerResult result = new FilePickerResult();
                        result.FilePath = file.Path;
                        result.FileName = file.Name;
                        soundfonts.Add(result);
                    }
                }
            }
            return soundfonts;
        }

        public async Task<List<string>> getFavoriteList()
        {
            createPathIfNoExist(getLibraryPath());
            File directory = new File(getLibraryPath());
            File[] files = directory.ListFiles();
            List<string> list = new List<string>();
            if (files != null)
            {
                foreach (File file in files)
                {
                    // Case-sensitive match, unlike the .sf2 check. Only names are returned, not
                    // paths.
                    if (file.Name.EndsWith(".fnfm"))
                    {
                        list.Add(file.Name);
                    }
                }
            }
            return list;
        }

        public string getSoundfontsPath()
        {
            return getStorageDirectory() + "ForteSoundfonts";
        }

        public string getLibraryPath()
        {
            return getStorageDirectory() + "ForteLibrary";
        }

        public string getWorkspacePath() {
            return getStorageDirectory() + "ForteWorkspace";
        }

        public string getStorageDirectory()
        {
            // The app-specific external directory, with a trailing separator so folder names can
            // be appended directly.
            return Android.App.Application.Context.GetExternalFilesDir(null).AbsolutePath + Java.IO.File.Separator;
        }


        private void createPathIfNoExist(string path)
        {
            File directory = new File(path);
            if (!directory.Exists())
            {
                // Mkdirs also creates any missing parents; its result is ignored.
                directory.Mkdirs();
            }
        }

        public async Task<List<string>> getFolderList(string path)
        {
            createPathIfNoExist(path);
            File directory = new File(path);
            File[] folders = directory.ListFiles();
            List<string> list = new List<string>();
            if (folders != null)
            {
                foreach (File folder in folders)
                {
                    // Only immediate children; subfolders are not searched.
                    if (folder.IsDirectory)
                    {
                        list.Add(folder.Name);
                    }
                }
            }
            return list;
        }

        public async Task<List<string>> getFileList(string path)
        {
            createPathIfNoExist(path);
            File directory = new File(path);
            File[] files = directory.ListFiles();
            List<string> list = new List<string>();
            if (files != null)
            {
                foreach (File file in files)
                {
                    if (file.IsFile)
                    {
                        list.Add(file.Name);
                    }
                }
            }
            return list;
        }

        public async Task<byte[]> downloadSoundfontsToDownload(string sf2File)
        {
            // sf2File is appended to the base URL unescaped.
            byte[] data = await downloadFile(URL_DOWNLOAD_SOUNDFONTS_APP + sf2File);
            return data;
        }

        public async Task<byte[]> downloadFile(string URL)
        {
            HttpClient client = new HttpClient();
            HttpResponseMessage response;
            response = await client.GetAsync(new System.Uri(URL));

            // A non-success status returns null, while network failures throw from GetAsync.
            if (response.IsSuccessStatusCode)
            {
                byte[] file = await response.Content.ReadAsByteArrayAsync();
                return file;
            }
            return null;
        }


        public async Task<int[]> getPixelsAsync(byte[] byteData)
        {
            Bitmap image = BitmapFactory.DecodeByteArray(byteData, 0, byteData.Length);
            // Stored so getImageWidth can report the size of the last decoded image.
            imageWidth = image.Width;
            int[] pixels = new int[image.Width * image.Height];
            // Packed ARGB ints in row-major order with stride width, so pixel (x,y) is at
            // y*width+x. For example, (2,1) in a 3x2 image is index 5.
            image.GetPixels(pixels, 0, image.Width, 0, 0, image.Width, image.Height);
            return pixels;
        }

        public int getImageWidth()
        {
            return imageWidth;
        }

        public int getImageHeight()
        {
            // Height is not tracked, so this returns 0.
            return 0;
        }

        public Bitmap ByteArrayToImage(byte[] imageData)
        {
            Bitmap bitmap = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);
            return bitmap;
        }

        public void setCancel(bool cancel)
        {
            // Only stored here; isCancel lets other code poll it.
            this.cancel = cancel;
        }

        public bool isCancel()
        {
            return this.cancel;
        }

        public string getLanguage() {
            // A culture name such as "de-DE".
            return CultureInfo.CurrentCulture.Name;
        }

        public string getColorText() {
            return "#ffffff";
        }

        public bool isPCPlatform() {
            return false;
        }

        public async Task<bool> existFilePathOnDevice(string filePath) {
            // File.Exists returns false, without throwing, for a null or empty path or one that
            // cannot be accessed.
            return System.IO.File.Exists(filePath);
        }

    }
}
