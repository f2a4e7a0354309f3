/*
 * Shows help HTML packaged as an embedded resource in a web view, with a back bar and a tappable
 * link underneath. The constructor picks a translation key based on isPELRIRA, uses the translated
 * value as the resource file name, and reads that resource as ISO-8859-1 text into an
 * HtmlWebViewSource. GetEmbeddedResourceStream locates the resource by a case-insensitive name
 * suffix and requires exactly one match. Tapping the back image or its bar removes the last page
 * from the navigation stack, and tapping the link opens it in the system browser.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using Xamarin.Essentials;
using LocalizationDemo;

namespace WelteRix.xamarinFormsModals
{
    class HelpModal : ContentPage
    {
        TranslateExtension translateExt = new TranslateExtension();
        
        public HelpModal(Boolean isPELRIRA)
        {
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                this.Padding = new Thickness(0, 20, 0, 0);
            }

            NavigationPage.SetHasNavigationBar(this, false);

            // The assembly holding the help resources is found through the LibraryModal type.
            Assembly assembly = typeof(LibraryModal).GetTypeInfo().Assembly;
            string keyName = "helpHTML";
            if (isPELRIRA)
                keyName = "helpPAOHTML";

            // The resource file name is itself a translated string, so each language can point to
            // its own HTML file.
            string resourceName = translateExt.transltR(keyName);
            
            Stream stream = GetEmbeddedResourceStream(assembly, resourceName);

            // The resource bytes are decoded as ISO-8859-1, so the HTML files must be stored in
            // that encoding for accented text to display correctly.
            StreamReader reader = new StreamReader(stream, Encoding.GetEncoding("iso-8859-1"));
            string text = reader.ReadToEnd();

            HtmlWebViewSource source = new HtmlWebViewSource();
            source.Html = text;

            String labelHelp = translateExt.transltR("Help");

            Label header = new Label
            {
                Text = labelHelp,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center
            };

            // The top margin moves the page content down inside the grid cell it shares with the
            // back bar.
            WebView webview = new WebView
            {
                Source = source,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0,20,0,0)
            };

            Image BackImage = new Image
            {
                Source = "back.png",
                HorizontalOptions = LayoutOptions.Start,
                BackgroundColor = Color.Transparent,
                WidthRequest= 55,
                HeightRequest = 55
            };
            TapGestureRecognizer backEv = new TapGestureRecognizer
            {
                Command = new Command(() => backPressedEv()),
                NumberOfTapsRequired = 1
            };
            BackImage.GestureRecognizers.Add(backEv);

            StackLayout LayoutInferior = new StackLayout
            {
                Children =
                {
                    BackImage
                },
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 55,
                Padding = new Thickness(10,0,10,0)
            };

            // A second recognizer on the whole bar lets a tap anywhere on it go back, not only on
            // the image.
            TapGestureRecognizer backEv2 = new TapGestureRecognizer
            {
                Command = new Command(() => backPressed()),
                NumberOfTapsRequired = 1
            };
            LayoutInferior.GestureRecognizers.Add(backEv2);

            Label labelPoweredBy = new Label()
            {
                Text = translateExt.transltR("PoweredBy"),
                TextColor = Color.Black,
                FontSize=17,
                Margin = new Thickness(10,0,10,0)
            };
            Label lblUrl = new Label()
            {
                Text = translateExt.transltR("ForteNotationLink"),
                TextColor = Color.Blue,
                FontSize = 17,
                Margin = new Thickness(10,0,10,10)
            };
            // The link label's own text is parsed as the URI, so the "ForteNotationLink"
            // translation must be an absolute address.
            TapGestureRecognizer openBrowser = new TapGestureRecognizer
            {
                Command = new Command(() => OpenBrowser(new Uri(lblUrl.Text))),
                NumberOfTapsRequired = 1
            };
            lblUrl.GestureRecognizers.Add(openBrowser);

            // Both children go into the grid's single default cell, so the 55-unit back bar,
            // aligned to the start, is drawn over the top of the web view.
            Grid layoutWeb = new Grid()
            {
                Children =
                {
                    webview,
                    LayoutInferior
                },
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions =LayoutOptions.FillAndExpand
            };

            StackLayout stackLayout3 = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions =LayoutOptions.FillAndExpand,
                Children =
                {
                    header,
                    layoutWeb,
                    labelPoweredBy,
                    lblUrl
                }

            };

            // Build the page.
            this.Content = stackLayout3;
        }

        /// <summary>
        /// Manifest resource names include namespace prefixes, so matching is by case-insensitive
        /// suffix. For example, "help.html" matches "App.Resources.help.html". Throws if nothing
        /// matches or if more than one name matches, so the result is never ambiguous.
        /// </summary>
        public Stream GetEmbeddedResourceStream(Assembly assembly, string resourceFileName)
        {
            string[] resources = assembly.GetManifestResourceNames();
                        string[] candidates = resources.Where(x => x.EndsWith(resourceFileName, StringComparison.InvariantCultureIgnoreCase)).ToArray();

            if (!candidates.Any())
            {
                throw new Exception($"Resource ending with {resourceFileName} not found.");
            }

            if (candidates.Count() > 1)
            {
                throw new Exception($"Multiple resources ending with {resourceFileName} found: {Environment.NewLine}{string.Join(Environment.NewLine, candidates)}");
            }

            return assembly.GetManifestResourceStream(candidates.Single());
        }

        private void backPressedEv()
        {
            backPressed();
        }

        /// <summary>
        /// Removes whatever page is last on the navigation stack.
        /// </summary>
        private void backPressed()
        {
            var lastPage = Navigation.NavigationStack.Last();
            Navigation.RemovePage(lastPage);
        }

        private void OpenBrowser(Uri uri)
        {
            try
            {
                // The returned task is not awaited; the catch covers only exceptions raised when
                // the call starts.
                Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception)
            {
                // An unexpected error occured. No browser may be installed on the device.
            }
        }
    }
}
