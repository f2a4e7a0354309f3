namespace WelteRix.utilities
{
    /// <summary>
    /// One entry of the recent files list: the icon of its format, its name and its full path.
    /// </summary>
    public class RecentFilePath
    {
        public string FileIcon { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
    }
}
