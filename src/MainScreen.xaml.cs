using System;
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

            soundfontManager.loadForteSynth();

            addTap(frameDropbox, () => openOnlineLibrary());
            addTap(frameLibrary, () => openLibrary());
            addTap(frameFolder, () => openWorkspace());
            addTap(layNewScore, () => openNewScore());
            addTap(layRecentFiles, () => openRecentFiles());
            addTap(imgHelp, () => openHelp());
            // The OCR preview is experimental and has no tile of its own: a tap on the logo opens it.
            addTap(imgForteLogo, () => Navigation.PushAsync(new OCRScreen()));
        }

        void addTap(View view, Action action)
        {
            view.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(action),
                NumberOfTapsRequired = 1
            });
        }

        /// <summary>
        /// The first-run tour is shown once, at the first start; its Skip writes FirstTime.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (!onBoardingShown && !Application.Current.Properties.ContainsKey("FirstTime"))
            {
                onBoardingShown = true;
                Navigation.PushAsync(new OnBoarding());
            }
        }
    }
}
