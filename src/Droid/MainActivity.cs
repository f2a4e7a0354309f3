/*
 * Launcher activity that starts Xamarin.Forms and Xamarin.Essentials, loads the shared App,
 * requests camera and storage permissions at start-up, and passes the back button to the score
 * screen first. It publishes itself through the static context0 and FileManagerPlatform.activity0
 * so that other code can reach the running activity. Both are set in OnCreate, so they stay null
 * until the activity is first created, and each later OnCreate overwrites them.
 */
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.OS;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Xamarin.Essentials;
using static WelteRix.utilities.Constants;
using Android.Content;
using WelteRix.xamarinFormsDrawingSkia;
using Android.Hardware.Usb;
using Java.IO;
using Android.Media;
using Xamarin.Forms;

namespace WelteRix.Droid
{
    /// <summary>
    /// Declaring screen-size and orientation changes keeps the activity alive on rotation instead
    /// of recreating it, so OnCreate does not run again then.
    /// </summary>
    [Activity(Label = "Forte", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {

        /// <summary>
        /// Request code sent with the permission request and returned to OnRequestPermissionsResult
        /// with the answer.
        /// </summary>
        static int STORAGE_PERMISSION = 1;

        public static MainActivity context0;


        protected override void OnCreate(Bundle bundle)
        {

            context0 = this;


            // The tab bar and toolbar layouts are assigned before base.OnCreate, which builds them
            // from these values.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(bundle);
            // KeepScreenOn stops the display from sleeping while this window is visible.
            this.Window.SetFlags(Android.Views.WindowManagerFlags.KeepScreenOn, Android.Views.WindowManagerFlags.KeepScreenOn);

            global::Xamarin.Forms.Forms.Init(this, bundle);

            FileManagerPlatform.activity0 = this;
            Xamarin.Essentials.Platform.Init(this, bundle);
            LoadApplication(new App());
            // If any one of the four permissions is missing, all four are requested together in a
            // single request.
            if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.Camera) != Permission.Granted ||
                ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) != Permission.Granted ||
				ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.ReadExternalStorage) != Permission.Granted ||
				ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.ManageDocuments) != Permission.Granted)
			{
                ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.Camera, Android.Manifest.Permission.ReadExternalStorage, Android.Manifest.Permission.WriteExternalStorage, Android.Manifest.Permission.ManageDocuments }, STORAGE_PERMISSION);
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Forwarding the result lets Xamarin.Essentials complete its own pending permission
            // requests.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
        }


        public override void OnBackPressed()
        {
            // The score screen reports whether it handled the press; the default back behaviour
            // runs only when it returns false.
            bool isBackPressedOnScorePage = ScoreScreen.backPressedPage();

            if (!isBackPressedOnScorePage)
            {
                base.OnBackPressed();
            }

        }
    }
}
