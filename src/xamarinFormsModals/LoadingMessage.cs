/*
 * Shows a busy overlay over a grid: a message label and a spinning indicator on a translucent
 * black layer. The views are built and added on the first show call, and later calls only update
 * the text and visibility.
 */
using Xamarin.Forms;

namespace WelteRix.xamarinFormsModals
{
    class LoadingMessage
    {
        Label lblTitle;
        StackLayout stackLayout2;

        public void show(Grid gridContainer0, Color BUTTONS_COLOR, string message)
        {
            // The overlay is built only once, so it stays in the grid passed on the first call,
            // and that call's color is kept for later calls.
            if (stackLayout2 == null)
            {
                lblTitle = new Label
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    TextColor = BUTTONS_COLOR,
                    FontFamily = "appfont"
                };

                ActivityIndicator statusLoader = new ActivityIndicator
                {
                    Color = BUTTONS_COLOR,
                    IsVisible = true,
                    IsRunning = true,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };

                StackLayout stackLayout = new StackLayout
                {
                    Children =
                    {
                        lblTitle,
                        statusLoader
                    },
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };

                // An alpha of 130 out of 255 makes the background about half transparent, so the
                // page behind stays dimly visible.
                stackLayout2 = new StackLayout
                {

                    Children =
                    {
                                stackLayout
                    },
                    VerticalOptions = LayoutOptions.FillAndExpand,

                    BackgroundColor = Color.FromRgba(0, 0, 0, 130)
                };
                // Added last, so it sits above the grid's earlier children.
                gridContainer0.Children.Add(stackLayout2);
            }
            lblTitle.Text = message;
            stackLayout2.IsVisible = true;
        }

        /// <summary>
        /// This only hides the overlay; it stays in the grid and is reused by the next show.
        /// </summary>
        public void hide()
        {
            stackLayout2.IsVisible = false;
        }
    }
}
