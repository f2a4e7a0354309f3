/*
 * Shows a dimmed overlay form for name, last name and email, and on Subscribe adds or updates that
 * person in a MailChimp list with language and device tags. The overlay is built once and added to
 * the grid passed to the first show; later calls only clear it and make it visible again. On both
 * subscribe and cancel the overlay is hidden. If show was called with purchase set, the in-app
 * purchase flow then runs behind a loading message. A failed subscription clears that flag, so no
 * purchase follows it.
 */
using System;
using Xamarin.Forms;
using WelteRix.utilities;
using LocalizationDemo;
using WelteRix.xamarinFormsDrawingSkia;
using System.Threading.Tasks;

namespace WelteRix.xamarinFormsModals

{
    /// <summary>
    /// Holds the overlay controls and the state shared by show, the button handlers and the
    /// purchase step.
    /// </summary>
    class SubscribeModal
    {
        private StackLayout stackLayout20;
        private ContentPage contentPage;

        private Grid gridContainer0;
        private FileManagerPlatform fileManager = new FileManagerPlatform();
        private Entry entryName;
        private Entry entryLastName;
        private Entry entryEmail;
        private Color BUTTONS_COLOR;
        /// <summary>
        /// Set by show; decides whether closing the form starts makePurchase. SubscribeToNewsletter
        /// clears it on failure.
        /// </summary>
        bool purchase;
        /// <summary>
        /// Set while a subscribe request runs, so further taps are ignored until it ends.
        /// </summary>
        bool isSubscribe;
        PurchaseManager purchaseManager = new PurchaseManager();
        LoadingMessage loadingMessage = new LoadingMessage();
        LocalizationDemo.TranslateExtension translateExt = new LocalizationDemo.TranslateExtension();

        public SubscribeModal(ContentPage contentPage)
        {
            this.contentPage = contentPage;
        }

        /// <summary>
        /// Lets the same modal send its alerts and navigation to a different page.
        /// </summary>
        public void setContentPage(ContentPage contentPage)
        {
            this.contentPage = contentPage;
        }
        /// <summary>
        /// The handlers read these fields when clicked, so they use the grid, color and purchase
        /// flag from the latest call.
        /// </summary>
        public void show(Grid gridContainer0, Color BUTTONS_COLOR, bool purchase)
        {
            this.purchase = purchase;
            this.gridContainer0 = gridContainer0;
            this.BUTTONS_COLOR = BUTTONS_COLOR;

            // Built only on the first call; later calls reuse these controls, so a different grid
            // or button color passed then does not change the existing overlay.
            if (stackLayout20 == null)
            {
                Button subscribeButton = new Button
                {
                    Text = translateExt.transltR("Subscribe"), BackgroundColor = BUTTONS_COLOR, TextColor = Color.White, WidthRequest = 100
                };
                subscribeButton.Clicked += async (sender, args) =>
                {
                    SubscribeToNewsletter();
                };
                Button cancelButton = new Button
                {
                    Text = translateExt.transltR("Cancel"), BackgroundColor = BUTTONS_COLOR, TextColor = Color.White, WidthRequest = 100
                };
                // Cancel hides the form and still goes on to the purchase when the purchase flag
                // is set.
                cancelButton.Clicked += async (sender, args) =>
                {
                    removeInputSubscriber();
                };

                // Empty expanding stacks above and below the white form keep it vertically
                // centered. The outer stack's black background at alpha 130 dims the page behind
                // it.
                stackLayout20 = new StackLayout
                {
                    Children = {
                        new StackLayout
                        {
                            VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                            HorizontalOptions = Xamarin.Forms.LayoutOptions.Center,
                            Orientation = Xamarin.Forms.StackOrientation.Vertical,
                        },
                        new StackLayout
                        {
                            Children = {
                                new Label { HorizontalOptions= Xamarin.Forms.LayoutOptions.CenterAndExpand, TextColor = BUTTONS_COLOR,FontFamily="appfont", Text= translateExt.transltR("Subscribe"), VerticalOptions = Xamarin.Forms.LayoutOptions.Center },

                                new StackLayout{
                                    Children={
                                            new Label { HorizontalOptions= Xamarin.Forms.LayoutOptions.CenterAndExpand, TextColor = BUTTONS_COLOR,FontFamily="appfont", Text= translateExt.transltR("Name"), VerticalOptions = Xamarin.Forms.LayoutOptions.Center },
                                            (entryName = new Entry
                                            {
                                                WidthRequest = 150,
                                                TextColor = Color.Black,
                                                BackgroundColor = Color.White
                                            })
                                    },
                                    VerticalOptions = Xamarin.Forms.LayoutOptions.Center,
                                    HorizontalOptions =Xamarin.Forms.LayoutOptions.End,
                                    Orientation = Xamarin.Forms.StackOrientation.Horizontal
                                },
                                new StackLayout{
                                    Children={
                                            new Label { HorizontalOptions= Xamarin.Forms.LayoutOptions.CenterAndExpand, TextColor = BUTTONS_COLOR,FontFamily="appfont", Text= translateExt.transltR("LastName"), VerticalOptions = Xamarin.Forms.LayoutOptions.Center },
                                            (entryLastName = new Entry
                                            {
                                                WidthRequest = 150,
                                                TextColor = Color.Black,
                                                BackgroundColor = Color.White
                                            })
                                    },
                                    VerticalOptions = Xamarin.Forms.LayoutOptions.Center,
                                    HorizontalOptions = Xamarin.Forms.LayoutOptions.End,
                                    Orientation = Xamarin.Forms.StackOrientation.Horizontal
                                },
                                new StackLayout{
                                    Children={
                                            new Label { HorizontalOptions= Xamarin.Forms.LayoutOptions.CenterAndExpand, TextColor = BUTTONS_COLOR,FontFamily="appfont", Text= translateExt.transltR("Email"), VerticalOptions = Xamarin.Forms.LayoutOptions.Center },
                                            (entryEmail   = new Entry
                                            {
                                                WidthRequest = 150,
                                                TextColor = Color.Black,
                                                BackgroundColor = Color.White
                                            })
                                    },
                                    VerticalOptions = Xamarin.Forms.LayoutOptions.Center,
                                    HorizontalOptions = Xamarin.Forms.LayoutOptions.End,
                                    Orientation = Xamarin.Forms.StackOrientation.Horizontal
                                },
                                new StackLayout{
                                    Children={
                                                subscribeButton,
                                                cancelButton
                                        },
                                    VerticalOptions = Xamarin.Forms.LayoutOptions.Center,
                                    HorizontalOptions = Xamarin.Forms.LayoutOptions.End,
                                    Orientation = Xamarin.Forms.StackOrientation.Horizontal
                                }
                            },
                            VerticalOptions = Xamarin.Forms.LayoutOptions.Center,
                            HorizontalOptions = Xamarin.Forms.LayoutOptions.Center,
                            Orientation = Xamarin.Forms.StackOrientation.Vertical,
                            Padding = new Thickness(15, 15, 15, 15),
                            BackgroundColor = Color.White,
                        },
                        new StackLayout
                        {
                            VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                            HorizontalOptions = Xamarin.Forms.LayoutOptions.Center,
                            Orientation = Xamarin.Forms.StackOrientation.Vertical,
                        }
                    },
                    VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                    HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.FromRgba(0, 0, 0, 130)
                };
                // Added once, to the first grid; later shows only toggle visibility.
                gridContainer0.Children.Add(stackLayout20);
            }

            // Cleared on every show so earlier input is not shown again.
            entryName.Text = "";
            entryLastName.Text = "";
            entryEmail.Text = "";

            stackLayout20.IsVisible = true;     // Activate STackLayout
        }

        private async Task removeInputSubscriber()
        {
            stackLayout20.IsVisible = false;
            if (purchase)
            {
                await makePurchase(gridContainer0, BUTTONS_COLOR);
            }

        }

        /// <summary>
        /// Sends the entered values as they are, with no local check of the email; the service's
        /// reply decides success.
        /// </summary>
        private async System.Threading.Tasks.Task SubscribeToNewsletter()
        {
            if (!isSubscribe)
            {
                // Set before the try and cleared only at the end, after any purchase step has
                // finished.
                isSubscribe = true;
                try
                {
                    MailChimp.Net.Interfaces.IMailChimpManager manager = new MailChimp.Net.MailChimpManager("YOUR_MAILCHIMP_API_KEY");

                    string listId = "YOUR_MAILCHIMP_LIST_ID";

                    // StatusIfNew marks new members as subscribed; the entries fill the FNAME and
                    // LNAME merge fields.
                    var member = new MailChimp.Net.Models.Member { EmailAddress = entryEmail.Text, StatusIfNew = MailChimp.Net.Models.Status.Subscribed };
                    member.MergeFields.Add("FNAME", entryName.Text);

                    member.MergeFields.Add("LNAME", entryLastName.Text);

                    MailChimp.Net.Models.MemberTag TimeZoneTag = new MailChimp.Net.Models.MemberTag();
                    // The language tag is DE for any app language starting with "de", otherwise
                    // EN.
                    if (fileManager.getLanguage().StartsWith("de"))
                    {
                        TimeZoneTag.Name = "DE";
                    }
                    else
                    {
                        TimeZoneTag.Name = "EN";
                    }
                    member.Tags.Add(TimeZoneTag);

                    // A device tag is added only on Android or iOS; other platforms get none.
                    if (Device.RuntimePlatform.Equals("Android"))
                    {
                        MailChimp.Net.Models.MemberTag AndroidTag = new MailChimp.Net.Models.MemberTag();
                        AndroidTag.Name = "Android Device";
                        member.Tags.Add(AndroidTag);
                    }
                    else if (Device.RuntimePlatform.Equals("iOS"))
                    {
                        MailChimp.Net.Models.MemberTag IosTag = new MailChimp.Net.Models.MemberTag();
                        IosTag.Name = "Apple Device";
                        member.Tags.Add(IosTag);
                    }



                    // AddOrUpdateAsync updates an email that is already in the list instead of
                    // failing on it.
                    var subcriber = await manager.Members.AddOrUpdateAsync(listId, member);


                    // A returned member with a non-empty email counts as success; anything else
                    // clears purchase and shows an error.
                    if (subcriber.EmailAddress != null && subcriber.EmailAddress.Length > 0)
                    {
                        await contentPage.DisplayAlert(translateExt.transltR("Success"), translateExt.transltR("SuccessfullySubscribed"), translateExt.transltR("Ok"));

                    }
                    else
                    {
                        purchase = false;
                        await contentPage.DisplayAlert(translateExt.transltR("Error"), translateExt.transltR("ErrorOnSubscription"), translateExt.transltR("Ok"));
                    }
                }
                catch (Exception e)
                {
                    // Any exception shows its message and also cancels the purchase step.
                    purchase = false;
                    await contentPage.DisplayAlert(translateExt.transltR("Error"), e.Message, translateExt.transltR("Ok"));
                }


                // The overlay hides only after the awaited alert is dismissed.
                stackLayout20.IsVisible = false;
                if (purchase)
                {
                    await makePurchase(gridContainer0, BUTTONS_COLOR);
                }
                isSubscribe = false;
            }

        }

        /// <summary>
        /// Shows a loading message, waits for purchaseEditor, then acts on its code. 2 pops the
        /// current page; 1 shows the restored-purchase alert and then pops; any other value leaves
        /// the page in place.
        /// </summary>
        public async Task makePurchase(Grid gridContainer0, Color BUTTONS_COLOR)
        {
            loadingMessage.show(gridContainer0, BUTTONS_COLOR, translateExt.transltR("ProcesingPurchasePleaseWait") + "...");
            int response = await purchaseManager.purchaseEditor();
            switch (response)
            {
                case 2:
                    await contentPage.Navigation.PopAsync();
                    break;
                case 1:
                    await contentPage.DisplayAlert(translateExt.transltR("RestorePurchases"), translateExt.transltR("PurchaseSuccessfullyRestored"), translateExt.transltR("Ok"));
                    await contentPage.Navigation.PopAsync();
                    break;
                default:
                    break;
            }
            // Reached after every switch branch, so the loading message is removed whatever the
            // code was.
            loadingMessage.hide();
        }
    }

}
