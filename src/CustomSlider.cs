using Xamarin.Forms;

namespace WelteRix
{
    /// <summary>
    /// A slider subclass that adds no behaviour to the base slider.
    /// </summary>
    class CustomSlider : Slider
    {
        public CustomSlider()
        {

        }
    }
}
