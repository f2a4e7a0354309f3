using System.Linq;
using Host;
using Xamarin.Essentials;
using Xunit;

namespace WelteRix.Tests
{
    public class HelpTests
    {
        [Fact]
        public void HelpIconShowsTheHelpPageAndItsLinkOpensTheBrowser()
        {
            StartTests.start();
            Phone.Tap("imgHelp");
            string screen = Phone.Screen();
            // The help modal must be the top screen, and its web view must show the help text.
            Assert.StartsWith("HelpModal", screen);
            Assert.Contains("WebView \"Help Open a score", screen);
            // The link is tapped by its address; the browser receives exactly that URL as the last
            // one it was asked to open.
            Phone.Tap("https://www.scoreeditor.example/");
            Assert.Equal("https://www.scoreeditor.example/", Browser.Opened.Last().ToString());
        }
    }
}
