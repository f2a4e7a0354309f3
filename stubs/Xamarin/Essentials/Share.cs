// Stand-in for Xamarin.Essentials.Share and FileSystem: the share sheet prints the file it was asked to share and
// keeps it for tests; the cache directory is a folder in the app's data folder.
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Host;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string CacheDirectory
        {
            get
            {
                string cache = Path.Combine(Phone.DataFolder, "cache");
                Directory.CreateDirectory(cache);
                return cache;
            }
        }
    }

    public class ShareFile
    {
        public string FullPath { get; }

        public ShareFile(string fullPath)
        {
            FullPath = fullPath;
        }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
        public System.Drawing.Rectangle PresentationSourceBounds { get; set; }
    }

    public static class Share
    {
        /// <summary>
        /// The files shared, in order.
        /// </summary>
        public static List<ShareFileRequest> Shared { get; } = new List<ShareFileRequest>();

        public static Task RequestAsync(ShareFileRequest request)
        {
            Shared.Add(request);
            Phone.Print("share: " + request.File.FullPath);
            return Task.CompletedTask;
        }
    }
}
