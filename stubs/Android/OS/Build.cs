// Stand-in for Android.OS.Build.VERSION.SdkInt (Mono.Android): the phone runs Android 13 (API 33).
namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Tiramisu = 33
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }
}
