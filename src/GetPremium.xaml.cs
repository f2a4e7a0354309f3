/*
 * Shows a premium-subscription page whose constructor wires two labels to open web pages, finds
 * the button container grid by name and creates a subscribe modal hosted by this page. The
 * subscribe button asks a localized yes/no question and then hands that grid and the button color
 * to the modal, calling show on Yes and makePurchase on No. The restore button awaits
 * purchaseManager's restore, reports the outcome in an alert, and leaves the page only on success.
 * Every appearance also calls orientationManager.Sensor.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelteRix.xamarinFormsDrawingSkia;
using WelteRix.xamarinFormsModals;
using WelteRix.utilities;
using Plugin.InAppBilling;
using Xamarin.Essentials;
using WelteRix.src;

namespace WelteRix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GetPremium : ContentPage
    {
        private PurchaseManager purchaseManager = new PurchaseManager();
        private LocalizationDemo.TranslateExtension translateExt = new LocalizationDemo.TranslateExtension();
        private FileManagerPlatform fileManager = new FileManagerPlatform();
        private OrientationManager orientationManager = new OrientationManager();

        /// <summary>
        /// Passed with the button container to the subscribe modal in both branches of
        /// OnButtonClicked.
        /// </summary>
        private Color BUTTONS_COLOR = Color.FromRgb(145, 186, 82);
        private Grid gridContainer0;
        private SubscribeModal subscribeModal;

        public GetPremium()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            lblPrivacyPolicy.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    OpenBrowser(new Uri("https://www.scoreeditor.example/en/privacy-policy/"));
                }),
                NumberOfTapsRequired = 1
            });

            lblTermsOfService.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    OpenBrowser(new Uri("https://www.scoreeditor.example/en/help/contact/"));
                }),
                NumberOfTapsRequired = 1
            });

            // FindByName returns null if the markup has no element named "btnContainer", and that
            // null would then reach the modal.
            gridContainer0 = this.FindByName<Grid>("btnContainer");
            subscribeModal = new xamarinFormsModals.SubscribeModal(this);
        }

        private async void OnButtonClicked(object sender, EventArgs args)
        {
            // DisplayAlert returns true for the accept ("Yes") button and false for cancel ("No");
            // each text is a key passed through transltR.
            bool response = await DisplayAlert(translateExt.transltR("Subscribe"),
                translateExt.transltR("WouldYouLikeToSubscribe"), translateExt.transltR("Yes"), translateExt.transltR("No"));


            if (response == true)
                subscribeModal.show(gridContainer0, BUTTONS_COLOR, true);
            else
                await subscribeModal.makePurchase(gridContainer0, BUTTONS_COLOR);
        }

        private void OnBackClicked(object sender, EventArgs args)
        {
            Navigation.PopAsync();
        }


        private async void OnRestoreClicked(object sender, EventArgs args)
        {
            // A true result is the only case that counts as restored; false shows the
            // "PurchaseWasNotFound" alert and keeps the page open.
            bool restoreExecuted = await purchaseManager.restorePurchasesAsynk();
            if (restoreExecuted == true)
            {
                await DisplayAlert(translateExt.transltR("RestorePurchases"), translateExt.transltR("PurchaseSuccessfullyRestored"),
                    translateExt.transltR("Ok"));

                // Runs only after the alert is dismissed, because the awaited DisplayAlert task
                // completes when the user closes it.
                await Navigation.PopAsync();
            } else
            {
                await DisplayAlert(translateExt.transltR("RestorePurchases"), translateExt.transltR("PurchaseWasNotFound"),
                    translateExt.transltR("Ok"));
            }
        }

        private async Task OpenBrowser(Uri uri)
        {
            try
            {
                
                // Any exception from the launch is caught and ignored, so a failed open leaves the
                // page unchanged.
                await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                // An unexpected error occured. No browser may be installed on the device.
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // OnAppearing runs each time the page becomes visible, including on return from a
            // pushed page, so Sensor is called again on each appearance.
            orientationManager.Sensor();
        }
    }
}
