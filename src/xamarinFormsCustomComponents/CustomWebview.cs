/*
 * Subclasses the Xamarin.Forms WebView and adds only an empty constructor.
 */
using Xamarin.Forms;

namespace WelteRix.xamarinFormsCustomComponents
{
    public class CustomWebview : WebView
    {
        public CustomWebview()
        {
        }
    }
}
