/*
 * Runs a carousel of onboarding pages. Skip labels store true under the FirstTime application
 * property, save it and pop the page, while Next labels step through the pages. The purchase,
 * restore and subscribe handlers go through a purchase manager or a subscribe modal, and the first
 * two pop the page after a successful result. The button grid captured in the constructor hosts
 * both the loading overlay and the subscribe modal.
 */
using System;
using System.Linq;
using System.Resources;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

using SkiaSharp;
using SkiaSharp.Views.Forms;

using WelteRix.utilities;
using WelteRix.xamarinFormsModals;
using WelteRix.xamarinFormsDrawingSkia;

using LocalizationDemo;

namespace WelteRix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnBoarding : CarouselPage
    {
        SubscribeModal subscribeModal;
        Grid gridContainer0;

        /// <summary>
        /// Set after the properties are saved, so any Skip tap that arrives once it is true does
        /// nothing.
        /// </summary>
        bool skipped = false;

        TranslateExtension trnltExtensions = new TranslateExtension();

        xamarinFormsDrawingSkia.FileManagerPlatform fileManager = new xamarinFormsDrawingSkia.FileManagerPlatform();
        utilities.PurchaseManager purchaseManager = new utilities.PurchaseManager();
        LoadingMessage loadingMessage = new LoadingMessage();

        Color BUTTONS_COLOR = Color.FromRgb(145, 186, 82);

        public OnBoarding()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            // The modal starts bound to the page current at construction; OnSubscribeClicked
            // rebinds it to the visible page before each show.
            subscribeModal = new SubscribeModal(CurrentPage);

            lblSkip1.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => skip()),
                NumberOfTapsRequired = 1
            });

            lblSkip2.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => skip()),
                NumberOfTapsRequired = 1
            });

            lblSkip3.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => skip()),
                NumberOfTapsRequired = 1
            });

            lblNext1.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => next()),
                NumberOfTapsRequired = 1
            });

            lblNext2.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => next()),
                NumberOfTapsRequired = 1
            });

            lblNext3.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => next()),
                NumberOfTapsRequired = 1
            });

            // Keeps the XAML button grid so the loading message and modal can be overlaid on it.
            gridContainer0 = btnContainer;
        }

        async void skip()
        {
            if (!skipped)
            {
                // Saving before popping keeps the flag stored even though the page is gone
                // afterwards.
                Application.Current.Properties["FirstTime"] = true;
                await Xamarin.Forms.Application.Current.SavePropertiesAsync();

                skipped = true;

                await Navigation.PopAsync();
            }
        }

        void next()
        {
            int pagesCount = Children.Count();

            // With zero or one page there is nowhere to move, so the tap is ignored.
            if (pagesCount < 2)
            {
                return;
            }

            int pageIndex = Children.IndexOf(CurrentPage);

            pageIndex = pageIndex + 1;

            // Wraps past the last page: with three pages, index 2 becomes 3, which is not less
            // than 3, so it resets to 0.
            if (pageIndex >= pagesCount)
            {
                pageIndex = 0;
            }

            CurrentPage = Children[pageIndex];
        }

        async void OnPurchaseClicked(object sender, EventArgs args)
        {
            // Shown before the await so the wait is visible; every outcome reaches hide below,
            // including after a pop.
            loadingMessage.show(gridContainer0, BUTTONS_COLOR, trnltExtensions.transltR("ProcesingPurchasePleaseWait") + "...");

            int purchaseOpration = await purchaseManager.purchaseEditor();

            // Code 2 pops straight away, code 1 reports a restored purchase and then pops, and any
            // other value only hides the loading message.
            switch (purchaseOpration)
            {
                case 2:
                    await Navigation.PopAsync();
                    break;

                case 1:
                    await DisplayAlert(trnltExtensions.transltR("RestorePurchases"), trnltExtensions.transltR("PurchaseSuccessfullyRestored"), trnltExtensions.transltR("Ok"));
                    await Navigation.PopAsync();
                    break;
            }

            loadingMessage.hide();
        }

        async void OnRestoreClicked(object sender, EventArgs args)
        {
            // Unlike the purchase path, no loading message is shown while this runs.
            bool existedRemoveAdd = await purchaseManager.restorePurchasesAsynk();

            if (existedRemoveAdd)
            {
                await DisplayAlert(trnltExtensions.transltR("RestorePurchases"), trnltExtensions.transltR("PurchaseSuccessfullyRestored"), trnltExtensions.transltR("Ok"));
                await Navigation.PopAsync();
            }
            else
            {
                await DisplayAlert(trnltExtensions.transltR("RestorePurchases"), trnltExtensions.transltR("PurchaseWasNotFound"), trnltExtensions.transltR("Ok"));
            }
        }

        async void OnSubscribeClicked(object sender, EventArgs args)
        {
            // Rebinds the modal to the page showing now, since the carousel may have moved since
            // construction.
            subscribeModal.setContentPage(CurrentPage);
            subscribeModal.show(gridContainer0, BUTTONS_COLOR, false);
        }
    }
}
