using WelteRix.utilities;
using WelteRix.xamarinFormsCustomComponents;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelteRix
{
    /// <summary>
    /// The first page: tiles for the online library, the library and the device folder, help and about,
    /// a new score and the recent files.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainScreen : ContentPage
    {
        PELRIRAInterfaceBuilder pelriraInterfaceBuilder = new PELRIRAInterfaceBuilder();

        public MainScreen()
        {
            InitializeComponent();

            // The PELRIRA edition rebrands the page, as ScoreScreen does with buildScoreScreen.
            if (Constants.VERSION == Constants.PELRIRA_VERSION)
            {
                pelriraInterfaceBuilder.buildMainScreen(this);
            }
        }
    }
}
