/*
 * Holds the shared start helper that other test classes call, plus checks of the main screen and
 * of the edition switch. Each start points WELTERIX_HOME at a new temporary folder, so every run
 * begins with no app data.
 */
using System;
using System.IO;
using Host;
using WelteRix.utilities;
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
            // With a fresh folder every start is a first start, so the tour always shows and is
            // skipped here.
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
            // The edition is a static value, so it is reset in finally for the tests that follow.
            Constants.VERSION = Constants.PELRIRA_VERSION;
            try
            {
                start();
                Assert.Equal("Play Along Orchestra", Phone.Top.Title);
                string screen = Phone.Screen();
                Assert.Contains("imgPELRIRALogoLetters Image", screen);
                Assert.DoesNotContain("txtForte", screen);
            }
            finally
            {
                Constants.VERSION = Constants.FORTE_READER_VERSION;
            }
        }
    }
}
