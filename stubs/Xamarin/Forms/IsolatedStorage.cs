// Stand-in for the Android platform's isolated storage of Xamarin.Forms (where UriImageSource keeps its cache of
// downloaded images): a folder in the data folder.
using System;
using System.IO;
using System.Threading.Tasks;
using Host;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    class IsolatedStorage : IIsolatedStorageFile
    {
        static string full(string path) => Path.Combine(Phone.DataFolder, "isolated", path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return Task.FromResult<Stream>(new FileStream(full(path), mode, access, share));
        }
    }
}
