/*
 * Subclasses the Xamarin.Forms Picker and adds only an empty constructor.
 */
using Xamarin.Forms;

namespace WelteRix.xamarinFormsCustomComponents
{
    public class CustomPicker : Picker
    {
        public CustomPicker()
        {
        }
    }
}
