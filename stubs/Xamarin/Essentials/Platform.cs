// Stand-in for Xamarin.Essentials.Platform (Android): Init and the forwarding of permission answers.
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>
        /// Essentials keeps the activity for its device calls; its stand-ins need none.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle)
        {
        }

        /// <summary>
        /// Essentials completes its own permission requests here; the app makes none through Essentials,
        /// so there is none to complete.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
