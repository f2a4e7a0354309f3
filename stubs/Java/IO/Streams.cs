// Stand-in for Java.IO.InputStream, FileInputStream, FileOutputStream and IOException (Mono.Android) over
// System.IO file streams.
using System.IO;
using System.Threading.Tasks;

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message, System.Exception cause) : base(message, cause)
        {
        }
    }

    public abstract class InputStream
    {
        /// <summary>
        /// Reads up to buffer.Length bytes; -1 at the end of the stream.
        /// </summary>
        public abstract int Read(byte[] buffer);

        public virtual void Close()
        {
        }
    }

    public partial class FileInputStream : InputStream
    {
        readonly FileStream stream;

        public FileInputStream(File file)
        {
            stream = open(file.Path, FileMode.Open, FileAccess.Read);
        }

        public override int Read(byte[] buffer)
        {
            int read = stream.Read(buffer, 0, buffer.Length);
            return read == 0 && buffer.Length > 0 ? -1 : read;
        }

        public override void Close()
        {
            stream.Dispose();
        }

        /// <summary>
        /// A file that cannot be opened throws an IOException, as in Java.
        /// </summary>
        internal static FileStream open(string path, FileMode mode, FileAccess access)
        {
            try
            {
                return new FileStream(path, mode, access);
            }
            catch (System.Exception e) when (e is System.IO.IOException || e is System.UnauthorizedAccessException)
            {
                throw new IOException(path + ": " + e.Message, e);
            }
        }
    }

    /// <summary>
    /// Opening creates the file, or empties it when it is there.
    /// </summary>
    public class FileOutputStream
    {
        readonly FileStream stream;

        public FileOutputStream(string path)
        {
            stream = FileInputStream.open(path, FileMode.Create, FileAccess.Write);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            stream.Write(buffer, offset, count);
        }

        public Task WriteAsync(byte[] buffer)
        {
            return stream.WriteAsync(buffer, 0, buffer.Length);
        }

        public void Flush()
        {
            stream.Flush();
        }

        public void Close()
        {
            stream.Dispose();
        }
    }
}
