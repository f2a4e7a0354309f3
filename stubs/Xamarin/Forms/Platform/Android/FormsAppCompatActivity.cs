// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: LoadApplication makes the app current, and
// the device shows its pages; the back button goes to the page on top, and on the first page ends the activity.
using Android.App;
using Xamarin.Forms;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            Application.Current = application;
        }

        /// <summary>
        /// A modal page on top closes (or goes back in its own navigation); otherwise the main page's
        /// navigation goes back. When neither has a page to go back from, Android's back finishes the activity.
        /// </summary>
        public override void OnBackPressed()
        {
            Page mainPage = Application.Current.MainPage;
            var modals = mainPage.Navigation.ModalStack;
            Page page = modals.Count > 0 ? modals[modals.Count - 1] : mainPage;
            if (page.SendBackButtonPressed())
                return;
            base.OnBackPressed();
        }
    }
}
