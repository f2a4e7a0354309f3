// Stand-in for Xamarin.Essentials.FilePicker: the user picks the file that the device's `file` command named;
// with none named, the picker is dismissed.
using System.IO;
using System.Threading.Tasks;
using Host;

namespace Xamarin.Essentials
{
    public static class FilePicker
    {
        public static Task<FileResult> PickAsync()
        {
            string path = Phone.TakeFile();
            Phone.Print(path == null ? "file picker: dismissed" : "file picker: " + path);
            return Task.FromResult(path == null ? null : new FileResult(path));
        }
    }

    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }

        public Task<Stream> OpenReadAsync()
        {
            return Task.FromResult<Stream>(File.OpenRead(FullPath));
        }
    }
}
