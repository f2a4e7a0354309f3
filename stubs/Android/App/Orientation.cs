// Stand-in for Activity.RequestedOrientation and Android.Content.PM.ScreenOrientation (Mono.Android): the
// activity keeps the orientation that the app asks for.
using Android.Content.PM;

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Sensor = 4,
        SensorLandscape = 6,
        SensorPortrait = 7
    }
}

namespace Android.App
{
    public partial class Activity
    {
        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;
    }
}
