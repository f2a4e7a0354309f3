/*
 * Starts the app with the main screen as the root of a navigation stack.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelteRix
{
    
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            MainPage = new NavigationPage(new MainScreen());
        }
    } 
}
