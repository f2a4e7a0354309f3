// Stand-in for Java.IO.FileDescriptor and FileInputStream(path).FD (Mono.Android): the descriptor of an open
// file stream, from which a reader such as the MediaPlayer takes the file's bytes.
using System.IO;

namespace Java.IO
{
    public sealed class FileDescriptor
    {
        internal readonly FileStream stream;

        internal FileDescriptor(FileStream stream)
        {
            this.stream = stream;
        }
    }

    public partial class FileInputStream
    {
        public FileInputStream(string path)
        {
            stream = open(path, FileMode.Open, FileAccess.Read);
        }

        public FileDescriptor FD => new FileDescriptor(stream);
    }
}
