// Stand-in for Android.App.Application.Context and Context.GetExternalFilesDir (Mono.Android): the app's
// external files folder is the device's data folder ($WELTERIX_HOME, or ~/.welterix).
using System.IO;
using Host;

namespace Android.App
{
    public class Application : Android.Content.Context
    {
        /// <summary>
        /// The application's context.
        /// </summary>
        public static Android.Content.Context Context { get; } = new Application();
    }
}

namespace Android.Content
{
    public partial class Context
    {
        /// <summary>
        /// The app's own folder (type null) or its subfolder of that type; Android makes it when it is missing.
        /// </summary>
        public Java.IO.File GetExternalFilesDir(string type)
        {
            string path = type == null ? Phone.DataFolder : Path.Combine(Phone.DataFolder, type);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
    }
}
