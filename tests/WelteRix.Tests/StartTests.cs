using System;
using System.IO;
using Host;
using WelteRix.utilities;
using Xamarin.Forms;
using Xunit;

namespace WelteRix.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Starts the app as Android does, with a data folder of its own, and skips the first-run tour.
        /// </summary>
        internal static void start()
        {
            string home = Path.Combine(Path.GetTempPath(), "welterix-test-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("WELTERIX_HOME", home);
            Launcher.Start();
            Phone.Tap("lblSkip1");
        }

        [Fact]
        public void StartsOnMainScreenAndBackEndsTheApp()
        {
            start();
            Assert.IsType<MainScreen>(Phone.Top);
            Assert.Contains("frameLibrary Frame", Phone.Screen());
            Phone.Back();
            Assert.True(Phone.Ended);
        }

        [Fact]
        public void ThePelriraEditionRebrandsMainScreen()
        {
            Xamarin.Forms.Forms.Init(null, null);
            Constants.VERSION = Constants.PELRIRA_VERSION;
            try
            {
                var page = new MainScreen();
                Assert.Equal("Play Along Orchestra", page.Title);
                Assert.True(page.FindByName<Image>("imgPELRIRALogoLetters").IsVisible);
                Assert.False(page.FindByName<Label>("txtForte").IsVisible);
            }
            finally
            {
                Constants.VERSION = Constants.FORTE_READER_VERSION;
            }
        }
    }
}
