// Stand-in for Android.App.PendingIntent and IntentFilterAttribute (Mono.Android): a pending intent keeps the
// intent that the system broadcasts for the app later (see the USB stand-in's RequestPermission).
using System;
using Android.Content;

namespace Android.App
{
    [Flags]
    public enum PendingIntentFlags
    {
        Mutable = 33554432,
        OneShot = 1073741824
    }

    public class PendingIntent
    {
        internal readonly Intent intent;

        private PendingIntent(Intent intent)
        {
            this.intent = intent;
        }

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(intent);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }
}
