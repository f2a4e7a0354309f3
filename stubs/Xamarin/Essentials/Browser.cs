// Stand-in for Xamarin.Essentials.Browser: the browser prints the address it was asked to open and keeps it
// for tests.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Host;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred = 0
    }

    public static class Browser
    {
        /// <summary>
        /// The addresses opened, in order.
        /// </summary>
        public static List<Uri> Opened { get; } = new List<Uri>();

        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            Opened.Add(uri);
            Phone.Print("browser: " + uri);
            return Task.CompletedTask;
        }
    }
}
