// Stand-in for Java.IO.File (Mono.Android) over System.IO: a path on the device's file system.
using System.IO;
using System.Linq;

namespace Java.IO
{
    public class File
    {
        public static readonly string Separator = System.IO.Path.DirectorySeparatorChar.ToString();

        /// <summary>
        /// As in Java, the path is kept without a trailing separator.
        /// </summary>
        public File(string path)
        {
            Path = path.Length > 1 ? path.TrimEnd(System.IO.Path.DirectorySeparatorChar) : path;
        }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public string Name => System.IO.Path.GetFileName(Path);

        public bool IsDirectory => Directory.Exists(Path);

        public bool IsFile => System.IO.File.Exists(Path);

        public bool Exists()
        {
            return IsFile || IsDirectory;
        }

        /// <summary>
        /// 0 for a missing file, as in Java.
        /// </summary>
        public long Length()
        {
            return IsFile ? new FileInfo(Path).Length : 0;
        }

        /// <summary>
        /// False when the folder could not be made or was already there.
        /// </summary>
        public bool Mkdirs()
        {
            if (Exists())
                return false;
            try
            {
                Directory.CreateDirectory(Path);
                return true;
            }
            catch (System.Exception e) when (e is System.IO.IOException || e is System.UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes a file or an empty folder; false when there was nothing to delete or it could not be deleted.
        /// </summary>
        public bool Delete()
        {
            try
            {
                if (IsFile)
                    System.IO.File.Delete(Path);
                else if (IsDirectory)
                    Directory.Delete(Path);
                else
                    return false;
                return true;
            }
            catch (System.Exception e) when (e is System.IO.IOException || e is System.UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// The folder's entries, in no particular order; null when this is not a folder.
        /// </summary>
        public File[] ListFiles()
        {
            if (!IsDirectory)
                return null;
            return Directory.EnumerateFileSystemEntries(Path).Select(entry => new File(entry)).ToArray();
        }
    }
}
