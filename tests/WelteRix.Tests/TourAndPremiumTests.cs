/*
 * Covers the first-run tour, the premium purchase and its restore, and the newsletter form.
 * startFirstTime leaves the tour on screen. openEditor, also used by SoundfontAndOcrTests, goes
 * through StartTests.start and the library to the editor button. Tests that change billing or the
 * edition restore both in finally, because they are static and shared with other tests.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using Plugin.InAppBilling;
using WelteRix.utilities;
using Xamarin.Essentials;
using Xunit;

namespace WelteRix.Tests
{
    public class TourAndPremiumTests
    {
        /// <summary>
        /// The first start, with a data folder of its own: the tour is on screen.
        /// </summary>
        static void startFirstTime()
        {
            // Unlike StartTests.start, this does not skip the tour.
            Environment.SetEnvironmentVariable("WELTERIX_HOME", Path.Combine(Path.GetTempPath(), "welterix-test-" + Guid.NewGuid().ToString("N")));
            Launcher.Start();
        }

        [Fact]
        public void TheTranslatedTourShowsOnTheFirstStartOnly()
        {
            startFirstTime();
            // The tour page sits inside the OnBoarding container, so its parent is what is
            // checked.
            Assert.IsType<OnBoarding>(Phone.Top.Parent);
            string screen = Phone.Screen();
            Assert.Contains("Label \"Welcome\"", screen);
            // The label shows the translated text, not its resource key.
            Assert.DoesNotContain("WelcomeToForte", screen);
            Phone.Tap("lblNext1");
            Assert.Contains("Label \"Playback\"", Phone.Screen());
            Phone.Tap("lblSkip2");
            Assert.IsType<MainScreen>(Phone.Top);
            // A second start in the same data folder goes straight to the main screen, so the tour
            // is not shown again.
            Launcher.Start();
            Assert.IsType<MainScreen>(Phone.Top);
        }

        /// <summary>
        /// Opens a sample score from the library and taps the editor, which a reader sends to GetPremium.
        /// </summary>
        internal static void openEditor()
        {
            StartTests.start();
            Phone.Tap("frameLibrary");
            Phone.Select("ListView", 0);
            Phone.Wait(1);
            Phone.Tap("btnEditor");
        }

        [Fact]
        public void UnpaidPurchaseLeavesTheEditorLockedAndAPaidOneOrItsRestoreUnlocksIt()
        {
            IInAppBilling unpaid = CrossInAppBilling.Current;
            try
            {
                openEditor();
                Phone.Tap("lblPrivacyPolicy");
                Assert.Equal("https://www.scoreeditor.example/en/privacy-policy/", Browser.Opened.Last().ToString());
                Phone.Tap("Get Premium");
                Phone.Answer("No");
                // The default billing does not answer paid, so after Not now the editor button
                // still leads to GetPremium.
                Phone.Tap("Not now");
                Phone.Tap("btnEditor");
                Assert.IsType<GetPremium>(Phone.Top);

                // Now billing answers paid: the same purchase steps return to the score screen,
                // and the editor grid opens.
                CrossInAppBilling.Current = new InAppBillingImplementation { AnswersPaid = true };
                Phone.Tap("Get Premium");
                Phone.Answer("No");
                Assert.IsType<ScoreScreen>(Phone.Top);
                Phone.Tap("btnEditor");
                Assert.Contains("lyEditor Grid", Phone.Screen());

                // Another install on the same account: the purchase is restored.
                Constants.VERSION = Constants.FORTE_READER_VERSION;
                // With the edition set back to the reader, as on a new install, Restore purchases
                // unlocks the editor without buying again.
                openEditor();
                Phone.Tap("Restore purchases");
                Assert.Equal("alert \"Restore purchases\": Purchase successfully restored [Ok]", Phone.Dialog);
                Phone.Answer("Ok");
                Phone.Tap("btnEditor");
                Assert.Contains("lyEditor Grid", Phone.Screen());
            }
            finally
            {
                CrossInAppBilling.Current = unpaid;
                Constants.VERSION = Constants.FORTE_READER_VERSION;
            }
        }

        [Fact]
        public void NewsletterSignUpFromTheTourIsRecordedAndAMalformedAddressIsRefused()
        {
            startFirstTime();
            Phone.Tap("lblNext1");
            Phone.Tap("lblNext2");
            Phone.Tap("Subscribe");
            Phone.Type("Entry", "Ann");
            Phone.Type("", "Lee");
            Phone.Type("", "ann@");
            Phone.Tap("Subscribe");
            // An address with nothing after the @ is refused, and no record is written.
            Assert.StartsWith("alert \"Error\": Invalid Resource", Phone.Dialog);
            Phone.Answer("Ok");
            Assert.False(File.Exists(Path.Combine(Phone.DataFolder, "newsletter.txt")));

            Phone.Tap("Subscribe");
            Phone.Type("Entry", "Ann");
            Phone.Type("", "Lee");
            Phone.Type("", "ann@example.com");
            Phone.Tap("Subscribe");
            Assert.Equal("alert \"Success\": Successfully subscribed [Ok]", Phone.Dialog);
            Phone.Answer("Ok");
            // The record holds the address and the comma-joined names, separated by tabs.
            Assert.Contains("\tann@example.com\tAnn,Lee\t", File.ReadAllText(Path.Combine(Phone.DataFolder, "newsletter.txt")));
        }
    }
}
