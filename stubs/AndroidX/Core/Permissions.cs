// Stand-in for AndroidX.Core.Content.ContextCompat and AndroidX.Core.App.ActivityCompat permissions: the
// app starts with none granted; a request is answered as by a user who allows them all.
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Xamarin.Forms;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        internal static readonly HashSet<string> granted = new HashSet<string>();

        public static Permission CheckSelfPermission(Context context, string permission)
        {
            return granted.Contains(permission) ? Permission.Granted : Permission.Denied;
        }
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        /// <summary>
        /// Android answers a request later, on the main thread, through OnRequestPermissionsResult.
        /// </summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                foreach (string permission in permissions)
                {
                    AndroidX.Core.Content.ContextCompat.granted.Add(permission);
                }
                activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray());
            });
        }
    }
}
