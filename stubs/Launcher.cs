// Stand-in for Android's start of the app: Main creates the activity marked MainLauncher, calls its OnCreate, and
// then reads device commands (see Host.Phone) from standard input.
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Host;

public static class Launcher
{
    public static void Main(string[] args)
    {
        Start();
        string line;
        while (!Phone.Ended && (line = Console.ReadLine()) != null)
        {
            Phone.Run(line);
        }
    }

    /// <summary>
    /// Starts the app as Android does: the activity whose [Activity] attribute says MainLauncher = true is
    /// created on this thread, which becomes the main thread, and its OnCreate is called with no saved state.
    /// </summary>
    public static Activity Start()
    {
        if (Environment.GetEnvironmentVariable("WELTERIX_LIBRARY_URL") == null)
            Environment.SetEnvironmentVariable("WELTERIX_LIBRARY_URL", LibraryServer.Start());
        // On Android the app's local application data is its own files folder.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Phone.DataFolder);
        Type type = typeof(Launcher).Assembly.GetTypes()
            .FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
        if (type == null)
            throw new InvalidOperationException("no activity with MainLauncher = true is in the build");
        if (Environment.GetEnvironmentVariable(SoundfontSite.Setting) == null)
            Environment.SetEnvironmentVariable(SoundfontSite.Setting, SoundfontSite.Start());
        var activity = (Activity)Activator.CreateInstance(type);
        Phone.Launch(activity);
        return activity;
    }
}
