namespace WelteRix.utilities
{
    /// <summary>
    /// A file chosen in a picker page: its name, its full path and, when the page read it, its bytes.
    /// Lists show it by its name.
    /// </summary>
    public class FilePickerResult
    {
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public byte[] Data { get; set; }

        public override string ToString()
        {
            return FileName;
        }
    }
}
