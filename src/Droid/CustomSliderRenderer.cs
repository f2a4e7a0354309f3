/*
 * Android renderer registered for the shared CustomSlider element. When a slider element is
 * attached, it colours the native seek bar's progress track and thumb with one hex colour, which
 * depends on the app edition.
 */
using Android.Content;
using WelteRix.xamarinFormsCustomComponents;
using WelteRix.utilities;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(WelteRix.CustomSlider), typeof(WelteRix.Droid.CustomSliderRenderer))]
namespace WelteRix.Droid
{
    public class CustomSliderRenderer : SliderRenderer
    {
        PELRIRAInterfaceBuilder pelriraInterfaceBuilder = new PELRIRAInterfaceBuilder();

        public CustomSliderRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Tints the track and thumb with one colour: the PELRIRA edition colour, otherwise the default
        /// green.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Slider> e)
        {
            base.OnElementChanged(e);

            // This is skipped when the element is detached (NewElement is null), so Control is
            // only tinted while a live slider is shown.
            if (e.NewElement != null)
            {

                string sliderColor = "#8FBA52";
                if (Constants.VERSION == Constants.PELRIRA_VERSION)
                {
                    sliderColor = pelriraInterfaceBuilder.getPELRIRAHexColor();
                }

                // SrcIn keeps each drawable's shape and alpha but replaces its colour, so the
                // track and thumb show a flat tint rather than a blend.
                Control.ProgressDrawable.SetColorFilter(Xamarin.Forms.Color.FromHex(sliderColor).ToAndroid(), Android.Graphics.PorterDuff.Mode.SrcIn);
                Control.Thumb.SetColorFilter(Xamarin.Forms.Color.FromHex(sliderColor).ToAndroid(), Android.Graphics.PorterDuff.Mode.SrcIn);

            }
        }
    }
}
