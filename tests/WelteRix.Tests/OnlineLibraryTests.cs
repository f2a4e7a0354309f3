using Host;
using WelteRix.musicxmlUtilities;
using WelteRix.pelriraBibliothek.UI;
using WelteRix.utilities;
using WelteRix.viewers;
using Xunit;

namespace WelteRix.Tests
{
    public class OnlineLibraryTests
    {
        /// <summary>
        /// Starts the PELRIRA edition and signs in on its online-library tile; the server answers asynchronously.
        /// </summary>
        private static void signIn(string password)
        {
            StartTests.start();
            Phone.Tap("frameDropbox");
            Phone.Type("txtUserName", "tester@example.com");
            Phone.Type("txtPassword", password);
            Phone.Tap("Login");
            Phone.Wait(1);
        }

        [Fact]
        public void SignInSearchPageDownloadAndOpenASongThenSignOut()
        {
            // Set before signIn starts the app, so the app starts as the PELRIRA edition.
            Constants.VERSION = Constants.PELRIRA_VERSION;
            LibraryServer.SetSubscription("tester@example.com", true);
            try
            {
                signIn("secret");
                Assert.IsType<PelriraBibliothek>(Phone.Top);
                // For this account, the song list spans two pages.
                Assert.Contains("lblPage Label \"Page 1 / 2\"", Phone.Screen());
                Phone.Tap("btnNextPage");
                Phone.Wait(1);
                Assert.Contains("lblPage Label \"Page 2 / 2\"", Phone.Screen());
                Assert.Contains("lblTtitle2 Label \"Yankee Doodle\"", Phone.Screen());
                // An empty cell opens nothing, and no spinner is left on screen.
                Phone.Tap("lblTtitle3");
                Phone.Wait(1);
                Assert.IsType<PelriraBibliothek>(Phone.Top);
                Assert.DoesNotContain("Loading", Phone.Screen());

                Phone.Type("txtSearch", "jingle");
                Phone.Tap("searchButton");
                Phone.Wait(1);
                Assert.Contains("lblPage Label \"Page 1 / 1\"", Phone.Screen());
                Phone.Tap("lblTtitle1");
                Phone.Wait(1);
                ScoreScreen screen = Assert.IsType<ScoreScreen>(Phone.Top);
                // scoreViewer is a private field of ScoreScreen; it is read by reflection to check
                // which score was loaded.
                ScoreViewer viewer = (ScoreViewer)typeof(ScoreScreen).GetField("scoreViewer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(screen);
                Assert.Equal("Jingle Bells", new MusicXMLDataReader().getTitle(viewer.getScore()).Value);
                Assert.Contains("lblTitle Label \"PlayAlong Orchestra\"", Phone.Screen());

                // Going back from the score returns to the library page, which must not be left
                // showing a spinner.
                Phone.Back();
                Phone.Wait(1);
                Assert.IsType<PelriraBibliothek>(Phone.Top);
                Assert.DoesNotContain("Loading", Phone.Screen());
                // Signing out returns to the main screen.
                Phone.Tap("btnLogout");
                Assert.IsType<MainScreen>(Phone.Top);
                // Remember me was ticked: the next sign-in page is filled in.
                Phone.Tap("frameDropbox");
                Phone.Wait(1);
                Assert.Contains("txtUserName Entry \"tester@example.com\"", Phone.Screen());
                Assert.Contains("txtPassword Entry \"secret\"", Phone.Screen());
            }
            finally
            {
                LibraryServer.SetSubscription("tester@example.com", false);
                Constants.VERSION = Constants.FORTE_READER_VERSION;
            }
        }

        [Fact]
        public void AWrongPasswordAndAnInactiveSubscriptionAreRefused()
        {
            Constants.VERSION = Constants.PELRIRA_VERSION;
            try
            {
                signIn("wrong");
                // Phone.Dialog is the open alert as text: its title, message and buttons.
                Assert.Equal("alert \"Error\": Wrong email or password [Ok] [Cancel]", Phone.Dialog);
                Phone.Answer("Ok");
                // The right password is refused here too, because the subscription is off: this
                // test never turns it on, and the first test turns it off in finally.
                Phone.Type("txtPassword", "secret");
                Phone.Tap("Login");
                Phone.Wait(1);
                Assert.Equal("alert \"Error\": SUBSCRIPTION NOT ACTIVE [Ok] [Cancel]", Phone.Dialog);
                // After both refusals the app is still on the sign-in page.
                Assert.IsType<PelriraLogin>(Phone.Top);
            }
            finally
            {
                Constants.VERSION = Constants.FORTE_READER_VERSION;
            }
        }
    }
}
