/*
 * Builds the last page of a new-score setup flow, where the user picks a meter, a key signature, a
 * measure count and a tempo, and then fills the passed-in score with empty measures. The
 * constructor lays out the controls and wires taps to selectRadioButtonIndex and
 * selectKeySignature, which store the choices in selectedTime and selectedKey. Tapping Done runs
 * nextEvent, which calls addMeasureToSheetMusic to append measures to every part and then replaces
 * this page with a ScoreScreen. The score and the instrument lists come from the previous page,
 * and the same references are handed back to it when going back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace WelteRix.xamarinFormsModals
{
    /// <summary>
    /// A page that ends score setup: it edits the score it receives in place before opening the
    /// score screen.
    /// </summary>
    public class NewScore3Modal : ContentPage
    {
        LocalizationDemo.TranslateExtension translateExt = new LocalizationDemo.TranslateExtension();

        /// <summary>
        /// Black at 20% alpha, used as the highlight behind the selected key image.
        /// </summary>
        Color COLOR_LIST = new Color(0, 0, 0, 0.2f);

        /// <summary>
        /// Three images that act as one radio group: index 0 is the custom picker meter, 1 is
        /// btnTime1 (common time) and 2 is btnTime2 (cut time).
        /// </summary>
        Image btnRadioButton1, btnRadioButton2, btnRadioButton3;
        scorepartwise score;
        WelteRix.sf2.soundfontFormat.samples.SoundfontManager soundManager;
        WelteRix.musicxmlUtilities.MusicXMLDataReader musicXMLDataReader = new WelteRix.musicxmlUtilities.MusicXMLDataReader();
        WelteRix.musicxmlUtilities.MusicXMLDataWriter musicXMLDataWriter = new WelteRix.musicxmlUtilities.MusicXMLDataWriter();
        /// <summary>
        /// Item N holds the index into midiPrograms of the instrument chosen for score.part[N], so
        /// its order must match the order of the score's parts.
        /// </summary>
        List<int> instrumentsSelected;
        List<WelteRix.utilities.PointF> instrumentsSelectedPosition;
        /// <summary>
        /// Preset list indexed by the values in instrumentsSelected; it supplies MIDI program,
        /// clefs, transposition and staff details per part.
        /// </summary>
        List<WelteRix.utilities.PresetInstrument> midiPrograms;

        Image btnTime1, btnTime2;

        Picker pickerTime1, pickerTime2;
        /// <summary>
        /// Meter option in the range 0 to 2, as set by selectRadioButtonIndex.
        /// </summary>
        int selectedTime;
        /// <summary>
        /// Key image index from 0 to 14; getSelectedKeySignature turns it into a fifths value.
        /// </summary>
        int selectedKey;
        Image imageKey1, imageKey2, imageKey3, imageKey4, imageKey5, imageKey6, imageKey7, imageKey8, imageKey9, imageKey10,
              imageKey11, imageKey12, imageKey13, imageKey14, imageKey15;
        Entry txtMeasures, txtTimes;
        /// <summary>
        /// Set on the first accepted Done tap so that a second tap cannot append the measures
        /// again.
        /// </summary>
        bool nextActionPressed = false;

        /// <summary>
        /// Builds the whole view tree in code; the selection methods are only called at the end,
        /// because they read controls that are created along the way.
        /// </summary>
        public NewScore3Modal(WelteRix.sf2.soundfontFormat.samples.SoundfontManager soundManager, INavigation navigation, scorepartwise score, List<int> instrumentsSelected, List<WelteRix.utilities.PointF> instrumentsSelectedPosition)
        {
            // On iOS the content is pushed down by 20 units at the top.
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                this.Padding = new Thickness(0, 20, 0, 0);
            }
            NavigationPage.SetHasNavigationBar(this, false);

            this.soundManager = soundManager;
            this.score = score;
            this.instrumentsSelected = instrumentsSelected;
            this.instrumentsSelectedPosition = instrumentsSelectedPosition;

            // Loaded once per page; addMeasureToSheetMusic looks up presets in it by the values in
            // instrumentsSelected.
            midiPrograms = musicXMLDataWriter.getInstrumentsListPresetNewScore(translateExt);

            // Each radio image gets a single-tap recognizer whose command passes its fixed index
            // to selectRadioButtonIndex.
            btnRadioButton1 = new Image { Source = "radio_button_free.png", WidthRequest = 20, HeightRequest = 20, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
            TapGestureRecognizer tapBtnRadioButton1 = new TapGestureRecognizer() { Command = new Command(() => { selectRadioButtonIndex(0); }), NumberOfTapsRequired = 1 };
            btnRadioButton1.GestureRecognizers.Add(tapBtnRadioButton1);
            btnRadioButton2 = new Image { Source = "radio_button_free.png", WidthRequest = 20, HeightRequest = 20, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
            TapGestureRecognizer tapBtnRadioButton2 = new TapGestureRecognizer() { Command = new Command(() => { selectRadioButtonIndex(1); }), NumberOfTapsRequired = 1 };
            btnRadioButton2.GestureRecognizers.Add(tapBtnRadioButton2);
            btnRadioButton3 = new Image { Source = "radio_button_free.png", WidthRequest = 20, HeightRequest = 20, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
            TapGestureRecognizer tapBtnRadioButton3 = new TapGestureRecognizer() { Command = new Command(() => { selectRadioButtonIndex(2); }), NumberOfTapsRequired = 1 };
            btnRadioButton3.GestureRecognizers.Add(tapBtnRadioButton3);

            // These two images have no tap handlers; they only show the common and cut meters, and
            // selectRadioButtonIndex toggles their IsEnabled.
            btnTime1 = new Image { Source = "time10.png", WidthRequest = 50, HeightRequest = 50, VerticalOptions=LayoutOptions.Center };
            btnTime2 = new Image { Source = "time11.png", WidthRequest = 50, HeightRequest = 50, VerticalOptions = LayoutOptions.Center };

            pickerTime1 = new Picker();
            pickerTime1.TextColor = Color.Black;
            pickerTime1.BackgroundColor = Color.White;
            pickerTime1.FontFamily = "appfont";
            pickerTime1.WidthRequest = 80;
            // The numerator picker offers 1 to 64, so item index = value - 1; index 3 chosen at
            // the end is "4".
            for (var timeValue = 1; timeValue <= 64; timeValue++)
            {
                pickerTime1.Items.Add(timeValue + "");
            }
            Label dashLabel = new Label();
            dashLabel.FontSize = 23;
            dashLabel.Text = "/";
            dashLabel.HorizontalOptions = LayoutOptions.Center;
            dashLabel.VerticalOptions = LayoutOptions.Center;
            dashLabel.FontFamily = "appfont";
            dashLabel.TextColor = Color.Black;
            pickerTime2 = new Picker();
            pickerTime2.TextColor = Color.Black;
            pickerTime2.BackgroundColor = Color.White;
            pickerTime2.WidthRequest = 80;
            // The denominator picker offers powers of two from 1 to 64; index 2 chosen at the end
            // is "4", so the default custom meter is 4/4.
            pickerTime2.Items.Add("1");
            pickerTime2.Items.Add("2");
            pickerTime2.Items.Add("4");
            pickerTime2.Items.Add("8");
            pickerTime2.Items.Add("16");
            pickerTime2.Items.Add("32");
            pickerTime2.Items.Add("64");
            pickerTime2.FontFamily = "appfont";

            // Columns alternate 1 and 3 stars, so each radio image sits in a narrow column
            // followed by a wider column for the control it selects.
            Grid timingGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width=new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width=new GridLength(3, GridUnitType.Star) },
                    new ColumnDefinition { Width=new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width=new GridLength(3, GridUnitType.Star) },
                    new ColumnDefinition { Width=new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width=new GridLength(3, GridUnitType.Star) },
                    new ColumnDefinition { Width=new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width=new GridLength(3, GridUnitType.Star) },
                },
                Children =
                {
                    {btnRadioButton1, 0,0 }, { pickerTime1, 1,0 }, { dashLabel, 2,0 }, {pickerTime2, 3,0 },
                    {btnRadioButton2, 4,0 }, {btnTime1, 5,0 },
                    {btnRadioButton3, 6,0 }, {btnTime2, 7,0 }
                },
                Margin = new Thickness(20, 10, 20, 0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            // Key images come in two rows: the first row maps to indices 0 to 7 and the second to
            // 8 to 14, matching the order of the array in selectKeySignature.
            imageKey15 = new Image { Source = "key15.png", WidthRequest = 50, HeightRequest = 50};
            TapGestureRecognizer tapKeyImage15 = new TapGestureRecognizer() { Command = new Command(() => { selectKeySignature(0); }), NumberOfTapsRequired = 1 };
            imageKey15.GestureRecognizers.Add(tapKeyImage15);
            imageKey1 = new Image { Source = "key1.png", WidthRequest = 50, HeightRequest = 50};
            TapGestureRecognizer tapKeyImage1 = new TapGestureRecognizer() { Command = new Command(() => { selectKeySignature(1); }), NumberOfTapsRequired = 1 };
            imageKey1.GestureRecognizers.Add(tapKeyImage1);
            imageKey2 = new Image { Source = "key2.png", WidthRequest = 50, HeightRequest = 50};
            TapGestureRecognizer tapKeyImage2 = new TapGestureRecognizer() { Command = new Command(() => { selectKeySignature(2); }), NumberOfTapsRequired = 1 };
            imageKey2.GestureRecognizers.Add(tapKeyImage2);
            imageKey3 = new Image { Source = "key3.png", WidthRequest = 50, HeightRequest = 50};
            TapGestureRecognizer tapKeyImage3 = new TapGestureRecognizer() { Command = new Command(() => { selectKeySignature(3); }), NumberOfTapsRequired = 1 };
            imageKey3.GestureRecognizers.Add(tapKeyImage3);
            imageKey4 = new Image { Source = "key4.png", WidthRequest = 50, HeightRequest = 50};
            TapGestureRecognizer tapKeyImage4 = new TapGestureRecognizer() { Command = new Command(() => { selectKeySignature(4); }), NumberOfTapsRequired = 1 };
            imageKey4.GestureRecognizers.Add(tapKeyImage4);
            imageKey5 = new Image { Source = "key5.png", WidthRequest = 50, HeightRequest = 50};
            TapGestureRecognizer tapKeyImage5 = new TapGestureRecognizer() { Command = new Command(() => { selectKeySignature(5); }), NumberOfTapsRequired = 1 };
            imageKey5.GestureRecognizers.Add(tapKeyImage5);
            imageKey6 = new Image { Source = "key6.png", WidthRequest = 50, HeightRequest = 50};
            TapGestureRecognizer tapKeyImage6 = new TapGestureRecognizer() { Command = new Command(() => { selectKeySignature(6); }), NumberOfTapsRequired = 1 };
            imageKey6.GestureRecognizers.Add(tapKeyImage6);
            imageKey7 = new Image { Source = "key7.png", WidthRequest = 50, HeightRequest = 50};
            TapGestureRecognizer tapKeyImage7 = new TapGestureRecognizer() { Command = new Command(() => { selectKeySignature(7); }), NumberOfTapsRequired = 1 };
            imageKey7.GestureRecognizers.Add(tapKeyImage7);
            imageKey14 = new Image { Source = "key14.png", WidthRequest = 50, HeightRequest = 50};
            TapGestureRecognizer tapKeyImage14 = new TapGestureRecognizer() { Command = new Command(() => { selectKeySignature(8); }), NumberOfTapsRequired = 1 };
            imageKey14.GestureRecognizers.Add(tapKeyImage14);
            imageKey13 = new Image { Source = "key13.png", WidthRequest = 50, HeightRequest = 50};
            TapGestureRecognizer tapKeyImage13 = new TapGestureRecognizer() { Command = new Command(() => { selectKeySignature(9); }), NumberOfTapsRequired = 1 };
            imageKey13.GestureRecognizers.Add(tapKeyImage13);
            imageKey12 = new Image { Source = "key12.png", WidthRequest = 50, HeightRequest = 50 };
            TapGestureRecognizer tapKeyImage12 = new TapGestureRecognizer() { Command = new Command(() => { selectKeySignature(10); }), NumberOfTapsRequired = 1 };
            imageKey12.GestureRecognizers.Add(tapKeyImage12);
            imageKey11 = new Image { Source = "key11.png", WidthRequest = 50, HeightRequest = 50};
            TapGestureRecognizer tapKeyImage11 = new TapGestureRecognizer() { Command = new Command(() => { selectKeySignature(11); }), NumberOfTapsRequired = 1 };
            imageKey11.GestureRecognizers.Add(tapKeyImage11);
            imageKey10 = new Image { Source = "key10.png", WidthRequest = 50, HeightRequest = 50};
            TapGestureRecognizer tapKeyImage10 = new TapGestureRecognizer() { Command = new Command(() => { selectKeySignature(12); }), NumberOfTapsRequired = 1 };
            imageKey10.GestureRecognizers.Add(tapKeyImage10);
            imageKey9 = new Image { Source = "key9.png", WidthRequest = 50, HeightRequest = 50};
            TapGestureRecognizer tapKeyImage9 = new TapGestureRecognizer() { Command = new Command(() => { selectKeySignature(13); }), NumberOfTapsRequired = 1 };
            imageKey9.GestureRecognizers.Add(tapKeyImage9);
            imageKey8 = new Image { Source = "key8.png", WidthRequest = 50, HeightRequest = 50};
            TapGestureRecognizer tapKeyImage8 = new TapGestureRecognizer() { Command = new Command(() => { selectKeySignature(14); }), NumberOfTapsRequired = 1 };
            imageKey8.GestureRecognizers.Add(tapKeyImage8);
            // Eight equal columns for key indices 0 to 7 (fifths 0 to 7).
            Grid keyGridRow1 = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width=new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width=new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width=new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width=new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width=new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width=new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width=new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width=new GridLength(1, GridUnitType.Star)},
                },
                Children =
                {
                    { imageKey15, 0, 0 }, { imageKey1, 1,0 }, { imageKey2, 2,0 }, {imageKey3, 3,0 },
                    {imageKey4, 4,0 }, {imageKey5, 5,0 }, { imageKey6, 6,0 }, { imageKey7, 7,0 }
                },
                Margin = new Thickness(20, 0, 20, 0),
                HorizontalOptions = LayoutOptions.Start
            };
            // Seven equal columns for key indices 8 to 14, which getSelectedKeySignature turns
            // into fifths -1 to -7.
            Grid keyGridRow2 = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width=new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width=new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width=new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width=new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width=new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width=new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width=new GridLength(1, GridUnitType.Star)}
                },
                Children =
                {
                    { imageKey14, 0, 0 }, { imageKey13,1,0 }, { imageKey12,2,0 }, {imageKey11,3,0 },
                    {imageKey10,4,0 }, {imageKey9,5,0 }, { imageKey8,6,0 }
                },
                Margin = new Thickness(20, 0, 20, 0),
                HorizontalOptions = LayoutOptions.Start
            };
            Label measuresLabel = new Label();
            measuresLabel.Text = translateExt.transltR("Measures");
            measuresLabel.TextColor = Color.Black;
            measuresLabel.FontFamily = "appfont";
            measuresLabel.VerticalOptions = LayoutOptions.Center;
            measuresLabel.HorizontalOptions = LayoutOptions.Center;
            // Numeric entry limited to three characters and prefilled with 32; getMeasuresCount
            // falls back to 32 only when the text is empty.
            txtMeasures = new CustomEntry { WidthRequest = 100, Keyboard = Keyboard.Numeric, TextColor = Color.Black, IsNumeric = true, MaxLength = 3, FontFamily = "appfont", BackgroundColor = Color.White };
            txtMeasures.Text = "32";
            txtMeasures.PlaceholderColor = Color.White;
            txtMeasures.VerticalOptions = LayoutOptions.Center;
            Label tempoLabel = new Label();
            tempoLabel.Text = translateExt.transltR("Tempo");
            tempoLabel.TextColor = Color.Black;
            tempoLabel.FontFamily = "appfont";
            tempoLabel.VerticalOptions = LayoutOptions.Center;
            tempoLabel.HorizontalOptions = LayoutOptions.Center;
            // Tempo entry limited to three characters and prefilled with 120;
            // addMeasureToSheetMusic uses 120 when it is empty.
            txtTimes = new CustomEntry { WidthRequest = 100, Keyboard = Keyboard.Numeric, TextColor = Color.Black, IsNumeric = true, MaxLength = 3, FontFamily = "appfont", BackgroundColor = Color.White };
            txtTimes.Text = "120";
            txtTimes.PlaceholderColor = Color.White;
            txtTimes.VerticalOptions = LayoutOptions.Center;

            txtMeasures.VerticalOptions = LayoutOptions.Center;

            Grid measuresGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width=new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width=new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width=new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width=new GridLength(1, GridUnitType.Star)}
                },
                Children =
                {
                    { measuresLabel, 0,0 }, { txtMeasures, 1,0 }, { tempoLabel, 2,0 }, {txtTimes, 3,0 }
                },
                Margin = new Thickness(20, 0, 20, 0),
                HorizontalOptions = LayoutOptions.Start
            };

            // Stacks the timing row, both key rows and the measures/tempo row in rows 0 to 3 of a
            // single column.
            Grid optionsGrid = new Grid
            {
                RowDefinitions =
                {
                    { new RowDefinition() },
                    { new RowDefinition() },
                    { new RowDefinition() },
                    { new RowDefinition() },
                    { new RowDefinition() },
                },
                Children =
                {
                    { timingGrid, 0, 0 }, { keyGridRow1, 0, 1 }, {keyGridRow2, 0, 2  }, { measuresGrid, 0, 3 } },
                BackgroundColor = COLOR_LIST,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            // Overrides the COLOR_LIST background set in the initializer, so the options area
            // matches the page background.
            optionsGrid.BackgroundColor = Color.FromRgb(246, 246, 246);

            // Row 0 is a fixed 50-unit header bar and row 1 takes the rest of the height for the
            // options.
            Grid grid = new Grid
            {
                BackgroundColor = Color.FromRgb(246, 246, 246),
                RowDefinitions =
                {
                    { new RowDefinition { Height=new GridLength(50) } },
                    { new RowDefinition { Height=new GridLength(1,GridUnitType.Star) } }
                },
                Children =
                {
                    { optionsGrid, 0, 1 }
                }
            };

            // The 120-unit side columns hold the back image and the Done label, which keeps the
            // title centered between them.
            Grid gridPopupRow1 = new Grid
            {
                BackgroundColor = Color.White,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width=new GridLength(120) },
                    new ColumnDefinition { Width=new GridLength(1,GridUnitType.Star)  },
                    new ColumnDefinition { Width=new GridLength(120) }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            Image imageBack = new Image() { Source = "back.png", HorizontalOptions = LayoutOptions.Start };
            TapGestureRecognizer tapImageBack = new TapGestureRecognizer() { Command = new Command(() => { backEvent(); }), NumberOfTapsRequired = 1 };
            imageBack.GestureRecognizers.Add(tapImageBack);
            Label titleCenterLabel = new Label { Text = translateExt.transltR("ScoreInformation") };
            titleCenterLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            titleCenterLabel.HorizontalTextAlignment = TextAlignment.Center;
            titleCenterLabel.VerticalTextAlignment = TextAlignment.Center;
            titleCenterLabel.VerticalOptions = LayoutOptions.FillAndExpand;
            Label doneLabel = new Label { Text = translateExt.transltR("Done"), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center, TextColor = Color.FromRgb(145,186,82), FontAttributes = FontAttributes.Bold, Margin = new Thickness(0, 0, 15, 0), Padding = new Thickness(12) };
            TapGestureRecognizer tapDone = new TapGestureRecognizer() { Command = new Command(() => { nextEvent(); }), NumberOfTapsRequired = 1 };
            doneLabel.GestureRecognizers.Add(tapDone);

            gridPopupRow1.Children.Add(imageBack, 0, 0);
            gridPopupRow1.Children.Add(titleCenterLabel, 1, 0);
            gridPopupRow1.Children.Add(doneLabel, 2, 0);

            grid.Children.Add(gridPopupRow1, 0, 0);

            Content = grid;

            Content = grid;
            BackgroundColor = Color.FromRgb(246, 246, 246);

            // Sets the initial state: custom meter selected, first key image (fifths 0)
            // highlighted, pickers showing 4 / 4.
            selectRadioButtonIndex(0);
            selectKeySignature(0);
            pickerTime1.SelectedIndex = 3;
            pickerTime2.SelectedIndex = 2;
        }

        /// <summary>
        /// Goes back by pushing a new NewScore2Modal with the same shared score and lists, then
        /// removing this page from the stack.
        /// </summary>
        void backEvent()
        {
            // Captured before the push, since after the push Last() would return the new page.
            var currentPage = Navigation.NavigationStack.Last();
            NewScore2Modal newScore2Modal = new NewScore2Modal(soundManager, Navigation, score, instrumentsSelected, instrumentsSelectedPosition);
            Navigation.PushAsync(newScore2Modal);
            Navigation.RemovePage(currentPage);
        }

        /// <summary>
        /// Handles Done: it checks the measure count, appends the measures, and on success swaps
        /// this page for a ScoreScreen built on the same score.
        /// </summary>
        async void nextEvent()
        {
            int measuresCount = getMeasuresCount();
            if (measuresCount > 0)
            {
                // Guards against repeated taps while the asynchronous navigation runs, so measures
                // are added only once.
                if (!nextActionPressed)
                {
                    nextActionPressed = true;
                    try
                    {
                        addMeasureToSheetMusic();
                    }
                    catch (Exception ex)
                    {
                        await DisplayAlert(translateExt.transltR("Error"), ex.Message, "OK");
                        return;
                    }
                    // Captured before the push so that only this page is removed; the ScoreScreen
                    // then replaces it in the stack.
                    var currentPage = Navigation.NavigationStack.Last();
                    ScoreScreen scoreScreen = new ScoreScreen(soundManager, null, musicXMLDataReader.getTitle(score).Value, score);
                    await Navigation.PushAsync(scoreScreen);
                    Navigation.RemovePage(currentPage);
                } 
            }
            else
            {
                // A count of zero or less, for example "0" typed in, leads here instead of editing
                // the score.
                await DisplayAlert(translateExt.transltR("Error"), translateExt.transltR("ScoreMustContainAtLeast1Instrument"), "OK");
            }
        }

        /// <summary>
        /// Reads the measure count from the entry, using 32 when the text is empty; "12" yields 12.
        /// </summary>
        int getMeasuresCount()
        {
            int measures = 32;
            if (txtMeasures.Text.Length > 0)
            {
                measures = int.Parse(txtMeasures.Text);
            }
            return measures;
        }

        /// <summary>
        /// Radio-group logic: it records the index, clears all three images and disables every
        /// meter control, then marks and enables only the ones that belong to the chosen index.
        /// </summary>
        void selectRadioButtonIndex(int index)
        {
            selectedTime = index;

            // Everything is reset first, so exactly one image shows as selected for indices 0 to
            // 2; any other index leaves none selected.
            btnRadioButton1.Source = "radio_button_free.png";
            btnRadioButton2.Source = "radio_button_free.png";
            btnRadioButton3.Source = "radio_button_free.png";

            btnTime1.IsEnabled = false;
            btnTime2.IsEnabled = false;

            pickerTime1.IsEnabled = false;
            pickerTime2.IsEnabled = false;

            if (index == 0)
            {
                btnRadioButton1.Source = "radio_button_selected.png";

                pickerTime1.IsEnabled = true;
                pickerTime2.IsEnabled = true;
            }

            if (index == 1)
            {
                btnRadioButton2.Source = "radio_button_selected.png";

                btnTime1.IsEnabled = true;
            }
            if (index == 2)
            {
                btnRadioButton3.Source = "radio_button_selected.png";

                btnTime2.IsEnabled = true;
            }
        }

        /// <summary>
        /// Stores the key index and moves the highlight: it clears all 15 backgrounds, then colors
        /// the one at keySignatureIndex.
        /// </summary>
        void selectKeySignature(int keySignatureIndex)
        {
            selectedKey = keySignatureIndex;
            // The order matches the indices given to the tap commands (imageKey15 is 0, imageKey14
            // is 8, imageKey8 is 14), so an index outside 0 to 14 throws here.
            Image[] keyImage = { imageKey15, imageKey1, imageKey2, imageKey3, imageKey4, imageKey5, imageKey6, imageKey7, imageKey14, imageKey13, imageKey12, imageKey11, imageKey10, imageKey9, imageKey8 };
            for (int imageIndex = 0; imageIndex < keyImage.Length; imageIndex++)
            {
                keyImage[imageIndex].BackgroundColor = Color.Transparent;
            }
            keyImage[keySignatureIndex].BackgroundColor = COLOR_LIST;
        }

        /// <summary>
        /// For each part in order: sets the MIDI program from the chosen preset, then appends
        /// measures numbered 1 to measures; measure 1 carries the attributes, every measure gets
        /// one whole-measure rest per staff, and the last gets a closing barline.
        /// </summary>
        void addMeasureToSheetMusic()
        {
            try
            {
                int measures = getMeasuresCount();

                // Tempo defaults to 120 when the entry is empty, for example "90" gives 90.
                int tempoValue = 120;
                if (txtTimes.Text.Length > 0)
                {
                    tempoValue = int.Parse(txtTimes.Text);
                }

                // This time object is built from the pickers even when common or cut time is
                // chosen. The full-measure rest duration below uses the selected time signature.
                time time = musicXMLDataWriter.createTime(int.Parse((string)pickerTime1.SelectedItem), int.Parse((string)pickerTime2.SelectedItem));

                // Part N uses instrumentsSelected[N], so the two must be in the same order and
                // instrumentsSelected needs at least as many items as score.part.
                for (int partIndex = 0; partIndex < score.part.Length; partIndex++)
                {
                    scorepart part = musicXMLDataReader.getPartInHeader(score, score.part[partIndex].id);
                    // Writes the program into the header entry that getPartInHeader finds by this
                    // part's id; element 0 of midiinstrument must exist at this point.
                    WelteRix.utilities.PresetInstrument preset = midiPrograms[instrumentsSelected[partIndex]];
                    part.midiinstrument[0].midiprogram = "" + preset.Program;
                    part.midiinstrument[0].midibank = "1";
                    // Program 128 marks a percussion preset: the instrument array is emptied,
                    // filled by addAllPercussions, and element 0 of the result is set to program 1
                    // on bank 128.
                    if (preset.Program == 128)
                    {
                        part.midiinstrument = new midiinstrument[0];
                        musicXMLDataWriter.addAllPercussions(part);
                        part.midiinstrument[0].midiprogram = "1";
                        part.midiinstrument[0].midibank = "128";
                    }

                    // Measure numbers start at 1, and each new measure is appended after any
                    // measures the part already has.
                    for (int measureIndex = 1; measureIndex <= measures; measureIndex++)
                    {
                        // Copies the part's current array so one measure can be appended; it is
                        // written back at the end of each pass, so the next pass sees it. The
                        // array must not be null, since the List constructor throws on null.
                        List<scorepartwisePartMeasure> measureList = new List<scorepartwisePartMeasure>(score.part[partIndex].measure);
                        scorepartwisePartMeasure measure = musicXMLDataWriter.createMeasure(measureIndex);
                        List<object> measureContent = new List<object>(measure.Items);

                        List<clef> clefs = preset.Clefs;

                        // Only the first new measure gets attributes, and in the first part only
                        // it also gets the tempo.
                        if (measureIndex == 1)
                        {
                            attributes attributes = new attributes();

                            // Number of staves equals the number of preset clefs; a piano-style
                            // preset with two clefs gives "2".
                            attributes.staves = "" + clefs.Count;
                            // 480 divisions per quarter note; the rest duration below is computed
                            // with the same 480.
                            attributes.divisions = 480;

                            attributes.time = new time[1];
                            // Picks the meter that selectedTime stands for: a copy of the picker
                            // time, the common time or the cut time from the writer.
                            if (selectedTime == 0)
                            {
                                attributes.time[0] = (time)time.Clone();
                            }
                            if (selectedTime == 1)
                            {
                                attributes.time[0] = musicXMLDataWriter.createTimeCommon();
                            }
                            if (selectedTime == 2)
                            {
                                attributes.time[0] = musicXMLDataWriter.createTimeCut();
                            }

                            // Cloned so that each part's attributes have their own key object.
                            attributes.key = new key[1];
                            attributes.key[0] = (key)getSelectedKeySignature().Clone();

                            // For transposing presets the transpose element is copied in, and the
                            // written key is moved by the negated chromatic value, so chromatic -2
                            // passes 2 to getTransposedKey.
                            transpose transpose = preset.Transpose;
                            if (transpose != null)
                            {
                                List<transpose> transposes = new List<transpose>();
                                transposes.Add((transpose)transpose.Clone());
                                attributes.transpose = transposes.ToArray();

                                attributes.key[0] = musicXMLDataWriter.getTransposedKey(attributes.key[0], -(int)transpose.chromatic);
                            }

                            // ToArray gives a new array, and each clef is then replaced by its
                            // clone so the measure does not hold the preset's clef objects.
                            attributes.clef = clefs.ToArray();
                            for (int clefIndex = 0; clefIndex < attributes.clef.Length; clefIndex++)
                            {
                                attributes.clef[clefIndex] = (clef)attributes.clef[clefIndex].Clone();
                            }

                            // Staff details are optional; when the preset has none, the attributes
                            // have none too.
                            attributes.staffdetails = preset.StaffDetails;
                            if (attributes.staffdetails != null)
                            {
                                for (int staffdetailIndex = 0; staffdetailIndex < attributes.staffdetails.Length; staffdetailIndex++)
                                {
                                    attributes.staffdetails[staffdetailIndex] = (staffdetails)attributes.staffdetails[staffdetailIndex].Clone();
                                }
                            }

                            measureContent.Add(attributes);

                            if (partIndex == 0)
                            {
                                measureContent.Add(musicXMLDataWriter.createTempo("", tempoValue, notetypevalue.quarter, 0));
                            }
                        }

                        // Rest length for a full measure, using the same meter that measure 1
                        // declares, so common and cut time use the writer's objects rather than
                        // the pickers.
                        decimal duracion = (decimal)musicXMLDataWriter.calculateTimeDuration(selectedTime == 1 ? musicXMLDataWriter.createTimeCommon() : selectedTime == 2 ? musicXMLDataWriter.createTimeCut() : time, 480);
                        // One whole-measure rest per staff, with staves numbered from 1 to
                        // clefs.Count.
                        for (int clefIndex = 1; clefIndex <= clefs.Count; clefIndex++)
                        {
                            // Gives 1, 5, 9 for the first, second and third staff; this value is
                            // passed only to createNoteRest.
                            int staffNum = ((clefIndex - 1) * 4) + 1;
                            note noteRest = musicXMLDataWriter.createNoteRest(staffNum);

                            noteRest.staff = "" + clefIndex;
                            noteRest.setRestMeasure(yesno.yes);

                            musicXMLDataWriter.setDuration(noteRest, duracion, null);
                            measureContent.Add(noteRest);
                            // A backup of one measure follows each rest except the last, which
                            // moves the time position back to the start of the measure before the
                            // next staff's rest; two staves give rest, backup, rest.
                            if (clefIndex < clefs.Count)
                            {
                                backup backup = new backup();
                                backup.duration = duracion;
                                measureContent.Add(backup);
                            }
                        }

                        // Only the final appended measure gets the right barline.
                        if (measureIndex == measures)
                        {
                            measureContent.Add(musicXMLDataWriter.createBarlineRigth());
                        }

                        measure.Items = measureContent.ToArray();

                        measureList.Add(measure);
                        // Written back on every pass so the next iteration's copy includes this
                        // measure.
                        score.part[partIndex].measure = measureList.ToArray();
                    }
                }

            }
            catch (Exception)
            {
                // Rethrows the original exception, so nextEvent's handler shows its message in an
                // alert.
                throw;

            }
        }

        /// <summary>
        /// Builds a key element with a single fifths item: indices 0 to 7 stay as they are, and 8
        /// to 14 become 7 - index, so 8 gives -1 and 14 gives -7.
        /// </summary>
        key getSelectedKeySignature()
        {
            key key = new key();
            key.Items = new object[1];
            key.ItemsElementName = new ItemsChoiceType8[1];
            int fifthValue = selectedKey;
            // In MusicXML a negative fifths value counts flats, so the second row of images covers
            // one to seven flats.
            if (selectedKey > 7)
            {
                fifthValue = 7 - selectedKey;
            }
            key.Items[0] = "" + fifthValue;
            key.ItemsElementName[0] = ItemsChoiceType8.fifths;
            return key;
        }

    }
}
