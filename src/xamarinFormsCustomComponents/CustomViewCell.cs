/*
 * Declares a Xamarin.Forms view cell with a bindable SelectedBackgroundColor property, stored
 * through the bindable property system and defaulting to Color.Default.
 */
using Xamarin.Forms;

namespace WelteRix.xamarinFormsCustomComponents
{
    class CustomViewCell : ViewCell
    {
        public static readonly BindableProperty SelectedBackgroundColorProperty =
        BindableProperty.Create("SelectedBackgroundColor", typeof(Color), typeof(CustomViewCell), Color.Default);

        public Color SelectedBackgroundColor
        {
            get { return (Color)GetValue(SelectedBackgroundColorProperty); }
            set { SetValue(SelectedBackgroundColorProperty, value); }
        }
    }
}
