/*
 * Sets the requested orientation of the activity held in MainActivity.context0. It remembers the
 * last landscape or portrait choice, so that choice can be applied again after Sensor() lets
 * rotation follow the device.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using WelteRix.Droid;
namespace WelteRix.src
{
    public class OrientationManager
    {
        /// <summary>
        /// Holds the enum's default value until Landscape or Portrait runs, so a
        /// RestoreLastOrientation call before either of them applies that default.
        /// </summary>
        private ScreenOrientation lastOrientation;
        public void Landscape() {
            lastOrientation = ScreenOrientation.SensorLandscape;
            ((Activity)MainActivity.context0).RequestedOrientation = lastOrientation;
        }

        public void Portrait()
        {
            lastOrientation = ScreenOrientation.SensorPortrait;
            ((Activity)MainActivity.context0).RequestedOrientation = lastOrientation;
        }

        public void switchScreenOrientation() {
            // Any requested value other than SensorLandscape, including Sensor, leads to
            // landscape.
            if (((Activity)MainActivity.context0).RequestedOrientation == ScreenOrientation.SensorLandscape) {
                Portrait();
            } else {
                Landscape();
            }
        }

        public void RestoreLastOrientation(){
            ((Activity)MainActivity.context0).RequestedOrientation = lastOrientation;
        }

        public void Sensor() {
            ((Activity)MainActivity.context0).RequestedOrientation = ScreenOrientation.Sensor;
        }


    }
}
