// Stand-in for Android.Content.PM.ConfigChanges and Permission (Mono.Android).
using System;

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}
