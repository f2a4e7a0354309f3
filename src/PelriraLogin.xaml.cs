/*
 * Runs the login page for the library service. The constructor restores the remembered username,
 * checkbox state and password, and makes the signup label open a membership link. Logging in shows
 * a loading overlay, asks BibliotekManager to log in and check the subscription, and then either
 * replaces this page with the library page or shows an error. After a successful login the
 * credentials are saved or cleared depending on the checkbox: the username goes to the application
 * properties and the password to secure storage.
 */
using System;
using System.Linq;
using WelteRix.pelriraBibliothek;
using WelteRix.pelriraBibliothek.UI;
using LocalizationDemo;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelteRix.xamarinFormsCustomComponents;
using WelteRix.utilities;
using Plugin.InAppBilling;

namespace WelteRix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PelriraLogin : ContentPage
    {
        BibliotekManager bibliotekManager;
        TranslateExtension translateExt = new TranslateExtension();
        PELRIRAInterfaceBuilder pelriraInterfaceBuilder = new PELRIRAInterfaceBuilder();
        MainScreen mainScreen;
        /// <summary>
        /// Built on first use by showLoadingMessage and reused after that, so the overlay is added
        /// to the page only once.
        /// </summary>
        StackLayout stackLayout2; //loading layout
        Entry entryUserName;
        Entry entryPassword;
        Label lblRegister;
        /// <summary>
        /// These strings are keys. passwordLabel names both the secure storage entry and an entry
        /// in the application properties that is only ever read and deleted.
        /// </summary>
        string userNameLabel = "USERNAME_PELRIRA";
        string passwordLabel = "PASSWORD_PELRIRA";
        string rememberMe = "REMEMBER_ME";
        CustomCheckbox cutsomCheckbox;
        public PelriraLogin(MainScreen mainScreen, BibliotekManager bibliotekManager)
        {
            InitializeComponent();

            entryUserName = this.FindByName<Entry>("txtUserName");
            entryPassword = this.FindByName<Entry>("txtPassword");
            cutsomCheckbox = this.FindByName<CustomCheckbox>("customCheckbox");
            lblRegister = this.FindByName<Label>("lblSignup");

            if (Application.Current.Properties.ContainsKey(userNameLabel))
            {
                entryUserName.Text = Application.Current.Properties[userNameLabel].ToString();
            }

            // loadPassword is async void and not awaited, so the constructor returns before the
            // password arrives.
            loadPassword();

            if (Application.Current.Properties.ContainsKey(rememberMe))
            {
                cutsomCheckbox.Checked = (bool)Application.Current.Properties[rememberMe];
            }

            this.mainScreen = mainScreen;
            this.bibliotekManager = bibliotekManager;
            TapGestureRecognizer tapGesture = new TapGestureRecognizer()
            {
                Command = new Command(() =>
                   {
                       openBibliothek();
                   }),
                NumberOfTapsRequired = 1
            };
            lblRegister.GestureRecognizers.Add(tapGesture);
        }

        //Reads the remembered password from the secure storage, moving over a value kept in the application properties
        async void loadPassword()
        {
            string password = null;
            try
            {
                // Any failure from secure storage is swallowed and password stays null, so a value
                // kept in the properties can still be used.
                password = await SecureStorage.GetAsync(passwordLabel);
            }
            catch (Exception)
            {
            }

            // A password in the properties is removed and saved away even when secure storage
            // already had one; it is copied over only when secure storage gave nothing. Example:
            // storage returns null and the properties hold "abc", so "abc" fills the entry, goes
            // to secure storage, and the key leaves the properties.
            if (Application.Current.Properties.ContainsKey(passwordLabel))
            {
                string stored = Application.Current.Properties[passwordLabel]?.ToString();
                Application.Current.Properties.Remove(passwordLabel);
                await Application.Current.SavePropertiesAsync();
                if (password == null && !string.IsNullOrEmpty(stored))
                {
                    password = stored;
                    storePassword(stored);
                }
            }

            // The entry is set only if it is still empty, so text the user typed meanwhile is
            // kept.
            if (password != null && string.IsNullOrEmpty(entryPassword.Text))
            {
                entryPassword.Text = password;
            }
        }

        //Keeps the password in the secure storage, or removes it when it is empty
        async void storePassword(string password)
        {
            try
            {
                // A null or empty value deletes the entry, which is how saveLoginData clears a
                // remembered password.
                if (string.IsNullOrEmpty(password))
                {
                    SecureStorage.Remove(passwordLabel);
                }
                else
                {
                    await SecureStorage.SetAsync(passwordLabel, password);
                }
            }
            catch (Exception)
            {
            }
        }
        //Opens a web site to alow the user to register for a service
        void openBibliothek()
        {
            // The URL comes from a localized resource key, so it can differ per language.
            Device.OpenUri(new Uri(translateExt.transltR("linkPELRIRAMembership")));
        }

        //performs the process to login the user in the pelrira library service
        void login(System.Object sender, System.EventArgs args)
        {
            performLogin();
        }

        //The actual asynchrounus operation to login into the library system
        async void performLogin()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                showLoadingMessage();
            });
            
            // A null result means the login worked; any other value is the message shown in the
            // alert.
            var error = await bibliotekManager.performLogin(entryUserName.Text, entryPassword.Text);
            if (error == null)
            {
                bool result = await bibliotekManager.checkSubscription();
                if (result)
                {
                    openOnlineLibrary();
                }
                else
                {
                    // The user is logged in but has no active subscription, so the session is
                    // closed and a localized message becomes the error.
                    bibliotekManager.logout();
                    error = translateExt.transltR("SUBSCRIPTION NOT ACTIVE");
                }
            }

            // Runs on every path, including after openOnlineLibrary has been started without being
            // awaited.
            Device.BeginInvokeOnMainThread(() =>
            {
                removeLoadingMessage();
            });
            if (error != null)
            {
                bool answer = await DisplayAlert(translateExt.transltR("Error"),
                                  error,
                                  translateExt.transltR("Ok"),
                                  translateExt.transltR("Cancel"));
            }
        }

        //Navigates to the Bibliotek Screen
        async void openOnlineLibrary()
        {
            // Captures the page on top of the stack before the push. It is removed afterwards so
            // that going back skips the login page.
            var navigationPage = this.Navigation.NavigationStack.Last();

            //Open Online Library
            PelriraBibliothek pelriraBibliothek = new PelriraBibliothek(bibliotekManager, mainScreen);
            // Saving happens before navigating, so the remembered data reflects the credentials
            // that just worked.
            saveLoginData();
            await Navigation.PushAsync(pelriraBibliothek);
            this.Navigation.RemovePage(navigationPage);
        }

        //It simply saves the data from the username and password so its value can be used whenever a new login process is performed
        void saveLoginData()
        {
            Application.Current.Properties[rememberMe] = cutsomCheckbox.Checked;
            if (cutsomCheckbox.Checked.Value)
            {
                Application.Current.Properties[userNameLabel] = entryUserName.Text;
                storePassword(entryPassword.Text);
            }
            else
            {
                // The username is stored as an empty string rather than removed, so the next
                // constructor fills the entry with "".
                Application.Current.Properties[userNameLabel] = "";
                storePassword("");
            }
            // Ensures no password is left in the plain application properties, whichever branch
            // ran.
            Application.Current.Properties.Remove(passwordLabel);

            // The save is started but not awaited.
            Application.Current.SavePropertiesAsync();
        }

        void closeLogin(object sender, System.EventArgs args)
        {
            // Closes the login by removing whatever page is currently on top of the navigation
            // stack.
            var navigationPage = this.Navigation.NavigationStack.Last();
            this.Navigation.RemovePage(navigationPage);
        }

        void showLoadingMessage()
        {
            if (stackLayout2 == null)
            {
                Label label = new Label
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Text = translateExt.transltR("Loading"),
                    TextColor = Color.LightGreen
                };

                ActivityIndicator activityIndicator = new ActivityIndicator
                {
                    IsVisible = true,
                    IsRunning = true,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Color = Color.LightGreen
                };

                // In the PELRIRA build the light green defaults are replaced by the PELRIRA
                // colour.
                if(Constants.VERSION == Constants.PELRIRA_VERSION)
                {
                    label.TextColor = pelriraInterfaceBuilder.getPELRIRAColor();
                    activityIndicator.Color = pelriraInterfaceBuilder.getPELRIRAColor();
                }

                StackLayout innerStackLayout = new StackLayout
                {
                    Children =
                    {
                        label,
                        activityIndicator
                    },
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                };

                // Alpha 130 out of 255 gives a half-transparent dark layer that covers the
                // controls while loading.
                StackLayout layout2 = new StackLayout
                {
                    BackgroundColor = Color.FromRgba(0, 0, 0, 130),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {
                        innerStackLayout,
                    },
                };

                stackLayout2 = layout2;
                // btnContainer is defined in the XAML; the overlay is attached to it as a child.
                this.btnContainer.Children.Add(stackLayout2);
            }

            stackLayout2.IsVisible = true;
        }

        void removeLoadingMessage()
        {
            // Relies on showLoadingMessage having created the overlay; performLogin queues both
            // calls on the main thread with show first.
            stackLayout2.IsVisible = false;
        }
    }
}
