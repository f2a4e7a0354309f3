using System;
using System.Collections.Generic;
using System.Linq;
using WelteRix.sf2.soundfontFormat.samples;
using WelteRix.src;
using WelteRix.musicxmlUtilities;
using WelteRix.utilities;
using WelteRix.viewers;
using Xamarin.Forms;


    namespace WelteRix.xamarinFormsModals
    {
    public class NewScore1Modal : ContentPage
    {
        /// <summary>
        /// Supplies the localized text for every label and the heading through transltR.
        /// </summary>
        private LocalizationDemo.TranslateExtension translateExt = new LocalizationDemo.TranslateExtension();
        MusicXMLDataReader  musicXMLDataReader = new MusicXMLDataReader();
        MusicXMLDataWriter  musicXMLDataWriter = new MusicXMLDataWriter();

        /// <summary>
        /// Set on the first Done tap and never reset, so only the first tap builds or updates a
        /// score; later taps do nothing.
        /// </summary>
        Boolean nextPressed = false;

        CustomEntry txtInputTitle;
        CustomEntry txtInputSubtitle;
        CustomEntry txtInputComposer;
        CustomEntry txtInputPoet;
        CustomEntry txtCopyright;
        /// <summary>
        /// The score whose text prefills the entries. In the new-score branch of nextEvent it is
        /// replaced by a freshly created score.
        /// </summary>
        private scorepartwise score;
        /// <summary>
        /// Whether this is null picks the mode: null means a new score is created, non-null means
        /// the open score is edited in place.
        /// </summary>
        private ScoreEditor scoreEditor;
        private SoundfontManager soundManager;
        OrientationManager orientationManager = new OrientationManager();


        /// <summary>
        /// Builds and assigns all of the page content synchronously, so the entries exist before
        /// the optional prefill at the end of this constructor. The score can be null for a new
        /// score, while editing needs both score and scoreEditor.
        /// </summary>
        public NewScore1Modal(SoundfontManager soundManager, scorepartwise score, ScoreEditor scoreEditor)
        {
            orientationManager.Landscape();
            // Only on iOS the page content is pushed down by 20 units at the top; other platforms
            // keep no padding.
            if (Device.RuntimePlatform.Equals("iOS"))
                Padding = new Thickness(0, 20, 0, 0);

            // The system navigation bar is hidden because the page draws its own header row with
            // back and Done controls.
            NavigationPage.SetHasNavigationBar(this, false);
            this.score = score;
            this.soundManager = soundManager;
            this.scoreEditor = scoreEditor;

            #region Title



            // Each field row pairs a label that requests a width of 130 with an entry that
            // requests 268. The final widths come from the star columns added below.
            Label label1 = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 130,
                Text = translateExt.transltR("Title") + ":",
                TextColor = Color.Black,
                FontFamily = "appfont"
                };

            // Every entry starts empty and keeps that empty text unless a score is passed in for
            // prefill.
            txtInputTitle = new CustomEntry
            {
                WidthRequest = 268,
                Text = "",
                TextColor = Color.Black,
                FontFamily = "appfont"
            };
            // The white background sets the entry apart from the light grey page behind it.
            txtInputTitle.TextColor = Xamarin.Forms.Color.Black;
            txtInputTitle.BackgroundColor = Xamarin.Forms.Color.White;

            Grid.SetColumn(label1, 0);
            Grid.SetColumn(txtInputTitle, 1);

            Grid grid1 = new Grid();
            grid1.VerticalOptions = LayoutOptions.Center;
            grid1.Children.Add(label1);
            grid1.Children.Add(txtInputTitle);

            // Star widths split the row 1:2, so a row 390 units wide gives the label column 130
            // and the entry column 260.
            grid1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

            #endregion

            #region Subtitle

            Label label2 = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 130,
                Text = translateExt.transltR("Subtitle") + ":",
                TextColor = Color.Black,
                FontFamily = "appfont"
            };

            txtInputSubtitle = new CustomEntry
            {
                WidthRequest = 268,
                Text = "",
                TextColor = Color.Black,
                FontFamily = "appfont"
            };
            txtInputSubtitle.TextColor = Xamarin.Forms.Color.Black;
            txtInputSubtitle.BackgroundColor = Xamarin.Forms.Color.White;

            Grid.SetColumn(label2, 0);
            Grid.SetColumn(txtInputSubtitle, 1);

            Grid grid2 = new Grid();
            grid2.VerticalOptions = LayoutOptions.Center;
            grid2.Children.Add(label2);
            grid2.Children.Add(txtInputSubtitle);

            grid2.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid2.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

            #endregion

            #region Composer

            Label label3 = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 130,
                Text = translateExt.transltR("Composer") + ":",
                TextColor = Color.Black,
                FontFamily = "appfont"
            };

            txtInputComposer = new CustomEntry
            {
                WidthRequest = 268,
                Text = "",
                TextColor = Color.Black,
                FontFamily = "appfont"
            };
            txtInputComposer.TextColor = Xamarin.Forms.Color.Black;
            txtInputComposer.BackgroundColor = Xamarin.Forms.Color.White;

            Grid.SetColumn(label3, 0);
            Grid.SetColumn(txtInputComposer, 1);

            Grid grid3 = new Grid();
            grid3.VerticalOptions = LayoutOptions.Center;
            grid3.Children.Add(label3);
            grid3.Children.Add(txtInputComposer);

            grid3.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid3.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

            #endregion

            #region Poet

            Label label4 = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 130,
                Text = translateExt.transltR("Poet") + ":",
                TextColor = Color.Black,
                FontFamily = "appfont"
            };

            txtInputPoet = new CustomEntry
            {
                WidthRequest = 268,
                Text = "",
                TextColor = Color.Black,
                FontFamily = "appfont"
            };
            txtInputPoet.TextColor = Xamarin.Forms.Color.Black;
            txtInputPoet.BackgroundColor = Xamarin.Forms.Color.White;

            Grid.SetColumn(label4, 0);
            Grid.SetColumn(txtInputPoet, 1);

            Grid grid4 = new Grid();
            grid4.VerticalOptions = LayoutOptions.Center;
            grid4.Children.Add(label4);
            grid4.Children.Add(txtInputPoet);

            grid4.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid4.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

            #endregion

            #region Rights

            Label label5 = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 130,
                Text = translateExt.transltR("Copyright") + ":",
                TextColor = Color.Black,
                FontFamily = "appfont"
            };

            txtCopyright = new CustomEntry
            {
                WidthRequest = 268,
                Text = "",
                TextColor = Color.Black,
                FontFamily = "appfont"
            };
            txtCopyright.TextColor = Xamarin.Forms.Color.Black;
            txtCopyright.BackgroundColor = Xamarin.Forms.Color.White;

            Grid.SetColumn(label5, 0);
            Grid.SetColumn(txtCopyright, 1);

            Grid grid5 = new Grid();
            grid5.VerticalOptions = LayoutOptions.Center;
            grid5.Children.Add(label5);
            grid5.Children.Add(txtCopyright);

            grid5.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid5.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

            #endregion

            Grid.SetRow(grid1, 0);
            Grid.SetRow(grid2, 1);
            Grid.SetRow(grid3, 2);
            Grid.SetRow(grid4, 3);
            Grid.SetRow(grid5, 4);

            Grid grid01 = new Grid();

            // Six rows of equal star height are defined, and the five field rows fill the first
            // five.
            grid01.RowDefinitions.Add(new RowDefinition());
            grid01.RowDefinitions.Add(new RowDefinition());
            grid01.RowDefinitions.Add(new RowDefinition());
            grid01.RowDefinitions.Add(new RowDefinition());
            grid01.RowDefinitions.Add(new RowDefinition());
            grid01.RowDefinitions.Add(new RowDefinition());

            // The field block is centred on the page, with 20 units of side padding and 10 units
            // at the bottom.
            grid01.Padding = new Thickness(20, 0, 20, 10);
            grid01.BackgroundColor = Color.FromRgb(246, 246, 246);
            grid01.VerticalOptions = LayoutOptions.Center;
            grid01.HorizontalOptions = LayoutOptions.Center;
            grid01.Children.Add(grid1);
            grid01.Children.Add(grid2);
            grid01.Children.Add(grid3);
            grid01.Children.Add(grid4);
            grid01.Children.Add(grid5);

            // TITLE
            Grid grid0 = new Grid();
            // The outer grid has a fixed 50-unit header row and gives all remaining height to the
            // field block.
            grid0.BackgroundColor = Color.FromRgb(246, 246, 246);
            grid0.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            grid0.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            Grid grid = new Grid();
            grid.BackgroundColor = Color.White;
            // Fixed 120-unit side columns hold the back icon and the Done label. The star column
            // between them keeps the heading centred whatever the screen width.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(120) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(120) });
            grid.HorizontalOptions = LayoutOptions.FillAndExpand;

            Image backIcon = new Image
            {
                Source = "back.png",
                HorizontalOptions = LayoutOptions.Start,
            };

            // A single tap on the back icon leaves the page without touching the score.
            var gesturebackIcon = new TapGestureRecognizer
            {
                Command = new Command(() => backEvent()),
                NumberOfTapsRequired = 1,
            };
            backIcon.GestureRecognizers.Add(gesturebackIcon);

            Label titleLabel = new Label { Text = translateExt.transltR("ScoreInformation") };
            titleLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            titleLabel.HorizontalTextAlignment = TextAlignment.Center;
            titleLabel.VerticalTextAlignment = TextAlignment.Center;
            titleLabel.VerticalOptions = LayoutOptions.FillAndExpand;

            Label nextLabel = new Label { Text = translateExt.transltR("Done") };
            nextLabel.HorizontalOptions = LayoutOptions.End;
            nextLabel.VerticalOptions = LayoutOptions.Center;
            nextLabel.TextColor = Color.FromRgb(145, 186, 82);
            nextLabel.FontAttributes = FontAttributes.Bold;
            nextLabel.Margin = new Thickness(0, 0, 15, 0);
            nextLabel.Padding=new Thickness(12,12,12,12);

            // A single tap on Done applies the entered text; see nextEvent.
            var gesturenextLabel = new TapGestureRecognizer
            {
                Command = new Command(() => nextEvent()),
                NumberOfTapsRequired = 1,
            };
            nextLabel.GestureRecognizers.Add(gesturenextLabel);

            Grid.SetColumn(backIcon, 0);
            Grid.SetColumn(titleLabel, 1);
            Grid.SetColumn(nextLabel, 2);

            grid.Children.Add(backIcon);
            grid.Children.Add(titleLabel);
            grid.Children.Add(nextLabel);

            Grid.SetRow(grid, 0);
            Grid.SetRow(grid01, 1);

            grid0.Children.Add(grid);
            grid0.Children.Add(grid01);

            this.Content = grid0;
            this.BackgroundColor = Color.FromRgb(246, 246, 246);

            // Prefill reads each credit through the reader's getters and uses their Value. With a
            // null score the entries stay empty.
            if (score != null)
            {

                txtInputTitle.Text = musicXMLDataReader.getTitle(score).Value;
                txtInputSubtitle.Text = musicXMLDataReader.getSubTitle(score).Value;
                txtInputComposer.Text = musicXMLDataReader.getComposer(score).Value;
                txtInputPoet.Text = musicXMLDataReader.getPoet(score).Value;
                txtCopyright.Text = musicXMLDataReader.getRights(score).Value;
            }
        }

        /// <summary>
        /// Removes the current top page without writing any text into the score, so every edit made
        /// on this page is discarded.
        /// </summary>
        private void backEvent()
        {
            Page page = Navigation.NavigationStack.Last();
            Navigation.RemovePage(page);
        }

        private void nextEvent()
        {
            // Guards against a second Done tap creating a second score or pushing a second
            // NewScore2Modal.
            if (!nextPressed)
            {
                nextPressed = true;
                // The top page is captured before anything is pushed. The page removed at the end
                // is therefore the one that showed this form, not NewScore2Modal.
                Page page = Navigation.NavigationStack.Last();

                if (scoreEditor == null)
                {
                    // A new score gets defaults, credits and identification in that order. Any
                    // score passed to the constructor is replaced here, and only its text, already
                    // copied into the entries, carries over.
                    score = new scorepartwise();
                    score.defaults = musicXMLDataWriter.createDefaults();
                    score.credit = musicXMLDataWriter.createCredits(txtInputTitle.Text, txtInputSubtitle.Text,
                        txtInputComposer.Text, txtInputPoet.Text, txtCopyright.Text);
                    score.identification = musicXMLDataWriter.createIdentification(txtCopyright.Text);

	                    // Setup continues in NewScore2Modal, which receives the same sound manager
	                    // and navigation along with the new score and two empty lists.
	                    NewScore2Modal newScore2 = new NewScore2Modal(soundManager, Navigation, score,
		                    new List<int>(), new List<PointF>());
	                    // PushAsync is not awaited, so RemovePage below runs right after the push
	                    // has started.
	                    Navigation.PushAsync(newScore2);
                }
                else
                {
                    // Only the credits and identification are replaced in edit mode. The score's
                    // defaults and all other parts are left as they were.
                    score.credit = musicXMLDataWriter.createCredits(txtInputTitle.Text, txtInputSubtitle.Text,
                        txtInputComposer.Text, txtInputPoet.Text, txtCopyright.Text);
                    score.identification = musicXMLDataWriter.createIdentification(txtCopyright.Text);
                    // The editor is refreshed after the credits and identification are replaced,
                    // so the redraw shows the new text, and the score is marked unsaved.
                    scoreEditor.updateGraphicData();
                    scoreEditor.getScoreViewer().getScoreScreen().updateSaveFileIcon(false);
                }
                // Runs in both branches. In edit mode it returns the user to whatever page lies
                // beneath this one.
                Navigation.RemovePage(page);
                
            }
        }
        
    }
}
