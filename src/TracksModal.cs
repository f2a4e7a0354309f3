/*
 * Shows a mixer page that lists each scorepart of the score held by scoreViewerField as a row of
 * controls (name, instrument preset, volume, pan, MIDI channel, solo, mute, show) and writes those
 * controls back into the score only when the page is closed with Done. Reordering, adding,
 * deleting and transposing parts take effect at once through the data reader, data writer and
 * score editor, after which fillLayoutTracks rebuilds every row. Row controls live in parallel
 * lists indexed like scoreParts, and the change handlers and OnDisappearing rely on that shared
 * index. Dialogs and the loading message are overlays placed in the second row of gridContent.
 * Changing the output picker reloads the preset list and refills the instrument pickers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AudioCreation.soundfontFormat.samples;
using WelteRix.midi;
using WelteRix.musicxmlUtilities;
using WelteRix.sf2.soundfontFormat.samples;
using WelteRix.utilities;
using WelteRix.viewers;
using WelteRix.xamarinFormsCustomComponents;
using WelteRix.xamarinFormsDrawingSkia;
using WelteRix.xamarinFormsModals;
using LocalizationDemo;
using Xamarin.Forms;

namespace WelteRix
{
    class TracksModal : ContentPage
    {
        /// <summary>
        /// Resolves the visible strings through transltR; every label, button and picker item on
        /// the page goes through this instance, apart from "Soundfonts", "MidiUSB", "Ok" and
        /// "Cancel" in the channel dialog, which stay fixed.
        /// </summary>
        private TranslateExtension translateExt = new TranslateExtension();
        Color TEXT_COLOR = Color.Black;
        Color BUTTONS_COLOR = Color.FromRgb(145, 186, 82);

        #region Fields

        /// <summary>
        /// Index of the output picker: 0 is System Synth, 1 is Soundfonts and 2 is MidiUSB.
        /// loadPresets refreshes it from the picker, and only the value 1 switches the preset
        /// source to the soundfont manager.
        /// </summary>
        int outputMode;
        Picker pickerOutputHeader;

        /// <summary>
        /// Scrolled column of the page. Its first two children are the output/add-track bar and the
        /// column header; fillLayoutTracks removes everything after those two, so any new fixed
        /// child must be inserted before them or counted in that limit.
        /// </summary>
        StackLayout layoutTracks;
        ScoreViewer scoreViewerField;
        /// <summary>
        /// Snapshot of the score's scorepart entries taken in fillLayoutTracks. Entry i describes
        /// the same part as element i of every control list below, so the lists must always be
        /// rebuilt together with it.
        /// </summary>
        List<scorepart> scoreParts;

        /// <summary>
        /// Parallel per-row control lists, each filled in the same loop order as scoreParts; the
        /// change handlers find a row by locating the sender in one list and then read the same
        /// index from the others.
        /// </summary>
        List<Entry> instrumentsNames;
        List<Picker> pickerInstrumentsList;
        List<Slider> sliderVolumeList;
        List<Slider> sliderPanList;
        List<CustomCheckbox> customCheckboxSoloList;
        List<CustomCheckbox> customCheckboxMuteList;
        List<CustomCheckbox> customCheckboxShowList;
        ScoreScreen scoreScreen;

        /// <summary>
        /// Presets shown in every instrument picker, in the same order as the picker items, so a
        /// picker's SelectedIndex indexes straight into this list when saving.
        /// </summary>
        List<MidiPreset> presetsList;
        /// <summary>
        /// Two-row page grid: row 0 holds the back/title/Done bar and row 1 the track list; every
        /// overlay is also put in row 1, so it covers the tracks but leaves the Back and Done
        /// controls reachable.
        /// </summary>
        Grid gridContent;
        SoundfontManager soundfontManager;

        /// <summary>
        /// Set on the first close so a second tap on Back or Done does not pop the modal again;
        /// nothing clears it afterwards.
        /// </summary>
        bool isDonePressed;
        /// <summary>
        /// Only when true does OnDisappearing copy the row controls into the score; Back leaves it
        /// false, so edits in the controls are dropped while structural changes already made stay.
        /// </summary>
        bool saveChanges;
        /// <summary>
        /// Id of the part whose channel dialog is open; pickChannel_SelectedIndexChanged reads it
        /// because the picker event carries no part.
        /// </summary>
        string scorePartId;

        /// <summary>
        /// Channel dialog overlay while it is open, null otherwise.
        /// </summary>
        StackLayout stackLayoutChannel;
        /// <summary>
        /// Loading overlay, built once on first use and afterwards only shown or hidden.
        /// </summary>
        StackLayout stackLayout2;

        /// <summary>
        /// Transposition overlay while open; a non-null value blocks showTransposeAlert from
        /// building a second one.
        /// </summary>
        StackLayout stackLayoutTranspose;
        Picker pickerKey;
        scorepartwisePart partSelected;
        /// <summary>
        /// Fifths of the key the transposition dialog started from; transposeTrack measures the
        /// interval from this value to the picked key.
        /// </summary>
        int keyFifthsStart;

        string RADIOBUTTON_SELECTED = "radio_button_selected.png";
        string RADIOBUTTON_UNSELECTED = "radio_button_free.png";
        List<Image> radioButtonsTranspose;
        /// <summary>
        /// Chosen transposition option (0 key, 1 octave up, 2 octave down). It is never reset, so
        /// the dialog reopens with the last choice.
        /// </summary>
        int selectedRadioButton;

        /// <summary>
        /// Add-track overlay while open, null otherwise.
        /// </summary>
        StackLayout layoutContent;
        #endregion

        FileManagerPlatform fileManagerPlatform = new FileManagerPlatform();
        PELRIRAInterfaceBuilder pelriraIB = new PELRIRAInterfaceBuilder();
        MusicXMLDataReader dataReader = new MusicXMLDataReader();
        MusicXMLDataWriter dataWriter = new MusicXMLDataWriter();
        PELRIRAInterfaceBuilder pelriraInterfaceBuilder = new PELRIRAInterfaceBuilder();

        /// <summary>
        /// Builds the fixed page: header bar, output and add-track bar, column titles and an empty
        /// track list. Rows are not built here; OnAppearing fills them, so nothing that needs the
        /// part lists may run before the page first appears.
        /// </summary>
        public TracksModal(SoundfontManager soundfontManager, INavigation navigation, int outputMode, ScoreViewer scoreViewerField, ScoreScreen contentPage)
        {
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                Padding = new Thickness(0, 20, 0, 0);
            }

            this.soundfontManager = soundfontManager;
            this.outputMode = outputMode;
            this.scoreViewerField = scoreViewerField;
            layoutTracks = new StackLayout
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
            };

            scoreScreen = contentPage;

            Label lbOutput = new Label()
            {
                Text = translateExt.transltR("Output"),
                FontAttributes = FontAttributes.Bold,
                TextColor = TEXT_COLOR,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = 14,
                FontFamily = "appfont",
            };

            // SelectedIndex is set before SelectedIndexChanged is attached further down, so
            // opening the page with a given output mode does not start a preset reload on its own.
            pickerOutputHeader = new Picker
            {
                Items = {
                    translateExt.transltR("System Synth"),
                    "Soundfonts",
                    "MidiUSB"
                },
                WidthRequest = 210,
                SelectedIndex = outputMode,
                TextColor = TEXT_COLOR,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 14,
                FontFamily = "appfont",
            };

            Button buttonCheckSoundfonts = new Button
            {
                Text = translateExt.transltR("Check Soundfonts"),
                BackgroundColor = Color.White,
                TextColor = TEXT_COLOR,
                FontSize = 12,
                FontFamily = "appfont",
                Padding = new Thickness(10, 0, 10, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            // Opens the soundfont download page on top of this one, sharing the same
            // soundfontManager, so soundfonts it loads are the ones loadPresets later reads.
            buttonCheckSoundfonts.Clicked += async (s, e) =>
            {
                DownloadSoundfontsModal downloadSoundfontsModal = new DownloadSoundfontsModal(soundfontManager);
                await Navigation.PushModalAsync(downloadSoundfontsModal);
            };

            Button buttonAddTrack = new Button
            {
                Text = translateExt.transltR("AddTrack"),
                BackgroundColor = Color.White,
                TextColor = TEXT_COLOR,
                HeightRequest = 50,
                FontSize = 12,
                FontFamily = "appfont",
                Padding = new Thickness(10, 0, 10, 0),
            };

            // Opens the add-track overlay; the part is created only when that overlay's Add button
            // is pressed.
            buttonAddTrack.Clicked += async (s, e) =>
            {
                addTrack();
            };

            StackLayout stackOuput = new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0, 10, 0, 10),
                Children = {
                    lbOutput,
                    pickerOutputHeader,
                    buttonCheckSoundfonts
            }
            };

            StackLayout stackAddTrack = new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children = {
                    buttonAddTrack,
                }
            };

            StackLayout stackLayoutParent = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.LightGray,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 1,
                Children =
                {
                    stackOuput,
                    stackAddTrack
                }
            };

            // First fixed child of layoutTracks; fillLayoutTracks relies on it and the column
            // header being the only two entries before the track rows.
            layoutTracks.Children.Add(stackLayoutParent);

            pickerOutputHeader.BackgroundColor = Color.Transparent;
            // Any later change of output mode reloads the presets in the background through
            // indexSelectedChange.
            pickerOutputHeader.SelectedIndexChanged += myPickerSelectedIndexChanged;

            // Each title width matches the control below it in a track row: 50, 50, 120, 230, 110,
            // 110, 80, 80, 80, 80, then 110 for a 30 wide transpose icon with 40 margins on both
            // sides and 90 for a 30 wide trash icon with 30 margins. Change both together or the
            // columns drift apart.
            Label lbOrder = new Label
            {
                Text = translateExt.transltR("Order"),
                WidthRequest = 50,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = TEXT_COLOR,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = "appfont",
            };

            Label lbOrderTrack = new Label
            {
                Text = translateExt.transltR("Track"),
                WidthRequest = 50,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = TEXT_COLOR,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = "appfont",
            };

            Label lbTrackName = new Label
            {
                Text = translateExt.transltR("Name"),
                WidthRequest = 120,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = TEXT_COLOR,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = "appfont",
            };

            Label lbTrackInstrument = new Label
            {
                Text = translateExt.transltR("Instrument"),
                WidthRequest = 230,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = TEXT_COLOR,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = "appfont",
            };

            Label lbTrackVolume = new Label
            {
                Text = translateExt.transltR("Volume"),
                WidthRequest = 110,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = TEXT_COLOR,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = "appfont",
            };

            Label lbTrackPan = new Label
            {
                Text = translateExt.transltR("Pan"),
                WidthRequest = 110,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = TEXT_COLOR,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = "appfont",
            };

            Label lbTrackChannel = new Label
            {
                Text = translateExt.transltR("Channel"),
                WidthRequest = 80,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = TEXT_COLOR,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = "appfont",
            };

            Label lbTrackSolo = new Label
            {
                Text = translateExt.transltR("Solo"),
                WidthRequest = 80,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = TEXT_COLOR,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = "appfont",
            };

            Label lbTrackMute = new Label
            {
                Text = translateExt.transltR("Mute"),
                WidthRequest = 80,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = TEXT_COLOR,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = "appfont",
            };

            Label lbTrackShow = new Label
            {
                Text = translateExt.transltR("Show"),
                WidthRequest = 80,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = TEXT_COLOR,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = "appfont",
            };

            Label lbTrackTranspose = new Label
            {
                Text = translateExt.transltR("Transposition"),
                WidthRequest = 110,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = TEXT_COLOR,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = "appfont",
            };

            Label lbTrackRemove = new Label
            {
                Text = translateExt.transltR("Remove"),
                WidthRequest = 90,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = TEXT_COLOR,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = "appfont",
            };

            StackLayout stackLayoutHeader = new StackLayout
            {
                BackgroundColor = Color.FromRgba(242, 245, 237, 255),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 40,

                Children =
                {
                    lbOrder,
                    lbOrderTrack,
                    lbTrackName,
                    lbTrackInstrument,
                    lbTrackVolume,
                    lbTrackPan,
                    lbTrackChannel,
                    lbTrackSolo,
                    lbTrackMute,
                    lbTrackShow,
                    lbTrackTranspose,
                    lbTrackRemove
                }
            };

            layoutTracks.Children.Add(stackLayoutHeader);

            // Scrolls both ways because a full row with all columns is wider than many screens.
            ScrollView scrollView = new ScrollView
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = layoutTracks,
                Orientation = ScrollOrientation.Both,
                IsTabStop = false
            };


            StackLayout stackLayoutMain = new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    scrollView
                }
            };

            // Row 0 is a fixed 50 unit bar and row 1 takes the rest; the one unit spacing over a
            // light gray background draws the dividing line.
            gridContent = new Grid
            {
                BackgroundColor = Color.LightGray,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                },
                RowSpacing = 1,
            };

            Grid gridHeader = new Grid
            {
                BackgroundColor = Color.White,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(120, GridUnitType.Absolute) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(120, GridUnitType.Absolute) },
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            Image imageBack = new Image
            {
                Source = "back.png",
                HorizontalOptions = LayoutOptions.Start,
            };

            TapGestureRecognizer tapGestureRecognizerBack = new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // Back closes without setting saveChanges, so OnDisappearing discards the row
                    // controls.
                    closeEvent();
                }),
                NumberOfTapsRequired = 1,
            };


            imageBack.GestureRecognizers.Add(tapGestureRecognizerBack);

            Label lbHeader = new Label
            {
                Text = translateExt.transltR("Mixer"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            Label lbDone = new Label
            {
                Text = translateExt.transltR("Done"),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.FromRgb(145, 186, 82),
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 0, 15, 0),
                Padding = new Thickness(12, 12, 12, 12),
            };

            TapGestureRecognizer IfTapGestureRecognizerDone = new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // Done marks the edits for saving before closing.
                    doneEvent();
                }),
                NumberOfTapsRequired = 1,
            };
            lbDone.GestureRecognizers.Add(IfTapGestureRecognizerDone);

            Grid.SetColumn(imageBack, 0);
            Grid.SetColumn(lbHeader, 1);
            Grid.SetColumn(lbDone, 2);

            gridHeader.Children.Add(imageBack);
            gridHeader.Children.Add(lbHeader);
            gridHeader.Children.Add(lbDone);

            Grid.SetRow(gridHeader, 0);
            Grid.SetRow(stackLayoutMain, 1);

            gridContent.Children.Add(gridHeader);
            gridContent.Children.Add(stackLayoutMain);

            Content = gridContent;
        }

        /// <summary>
        /// Pops this modal once; the page's own OnDisappearing then saves (if requested) and
        /// notifies scoreScreen.
        /// </summary>
        private void closeEvent()
        {
            if (!isDonePressed)
            {
                isDonePressed = true;
                Navigation.PopModalAsync();
            }
        }

        /// <summary>
        /// Order matters: saveChanges must be true before the pop so it is already set when
        /// OnDisappearing runs.
        /// </summary>
        void doneEvent()
        {
            saveChanges = true;
            closeEvent();
        }

        /// <summary>
        /// Wrapper that lets a synchronous tap Command start the channel dialog; the awaited task
        /// completes with null when that dialog is cancelled.
        /// </summary>
        async void inputTrackChannel(String scorePartId)
        {
            await InputBoxChannel(scorePartId);
        }

        /// <summary>
        /// Rebuilds every track row from the score. It shows the loading overlay, awaits the
        /// presets for the current output mode, removes the old rows and recreates the parallel
        /// control lists, then fills the instrument pickers. Callers do not await it, so code after
        /// a call runs before the rows exist again.
        /// </summary>
        async void fillLayoutTracks()
        {
            showLoadingMessage();
            await loadPresets();

            // Deletes from the end until only the two fixed children remain, dropping old rows and
            // the trailing spacer.
            while (layoutTracks.Children.Count > 2)
            {
                layoutTracks.Children.RemoveAt(layoutTracks.Children.Count - 1);
            }

            // Without a score or a part list no rows are built and the lists keep their previous
            // contents, while the loading overlay is still hidden below.
            if (scoreViewerField != null && scoreViewerField.getScore().partlist != null && scoreViewerField.getScore().partlist.Items != null)
            {
                int partNumber = 1;
                scoreParts = getScoreParts();
                instrumentsNames = new List<Entry>();
                pickerInstrumentsList = new List<Picker>();
                sliderVolumeList = new List<Slider>();
                sliderPanList = new List<Slider>();
                customCheckboxSoloList = new List<CustomCheckbox>();
                customCheckboxMuteList = new List<CustomCheckbox>();
                customCheckboxShowList = new List<CustomCheckbox>();

                // Each scorepart entry gets one row and one entry in every control list, in
                // partlist order.
                foreach (scorepart scorePart in scoreParts)
                {
                    Image imageUp = new Image
                    {
                        Source = "track_up.png",
                        WidthRequest = 25,
                        HeightRequest = 25,
                        HorizontalOptions = LayoutOptions.Center,
                    };

                    // The captured scorePart is this loop's own variable, so each row's arrows
                    // move their own part even after the loop ends.
                    TapGestureRecognizer tapGestureRecognizerClefUp = new TapGestureRecognizer()
                    {
                        Command = new Command(() =>
                        {
                            moveTrackUp(scorePart);
                        }),
                        NumberOfTapsRequired = 1,
                    };
                    imageUp.GestureRecognizers.Add(tapGestureRecognizerClefUp);

                    Image imageDown = new Image
                    {
                        Source = "track_down.png",
                        WidthRequest = 25,
                        HeightRequest = 25,
                        HorizontalOptions = LayoutOptions.Center,
                    };

                    TapGestureRecognizer tapGestureRecognizerClefDown = new TapGestureRecognizer()
                    {
                        Command = new Command(() =>
                        {
                            moveTrackDown(scorePart);
                        }),
                        NumberOfTapsRequired = 1,
                    };
                    imageDown.GestureRecognizers.Add(tapGestureRecognizerClefDown);


                    StackLayout stackClefCommand = new StackLayout
                    {
                        Children =
                    {
                        imageUp,
                        imageDown
                    },
                        Orientation = StackOrientation.Vertical,
                        VerticalOptions = LayoutOptions.Center,
                        WidthRequest = 50,
                    };


                    Label lbTitle = new Label
                    {
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Text = scorePart.id,
                        WidthRequest = 50,
                        HorizontalTextAlignment = TextAlignment.Center,
                        TextColor = TEXT_COLOR,
                        FontFamily = "appfont",
                    };

                    // Starts from the part's current name; edits reach the score only through
                    // setTrackName when saving with Done.
                    Entry inputTextName = new Entry
                    {
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Text = dataReader.getPartName(scoreViewerField.getScore(), scorePart.id),
                        WidthRequest = 120,
                        HorizontalTextAlignment = TextAlignment.Center,
                        TextColor = TEXT_COLOR,
                        BackgroundColor = Color.White,
                        FontFamily = "appfont",
                        FontSize = 14,
                    };

                    // Created empty with index 0; updatePickers fills items and picks the real
                    // preset after all rows exist.
                    Picker pickerSelectInstrument = new Picker
                    {
                        WidthRequest = 230,
                        SelectedIndex = 0,
                        TextColor = TEXT_COLOR,
                        FontFamily = "appfont",
                        FontSize = 14
                    };

                    // Minimum stays at the default 0, so volume runs from 0 to 100.
                    CustomSlider sliderVolume = new CustomSlider
                    {
                        Maximum = 100,
                        WidthRequest = 110
                    };

                    CustomSlider sliderPan = new CustomSlider
                    {
                        Minimum = -180,
                        Maximum = 180,
                        WidthRequest = 110
                    };

                    // playMode 1 marks a muted part and 2 a soloed one; any other value leaves
                    // both boxes clear.
                    bool playMode1 = scorePart.playMode == 1;
                    bool playMode2 = scorePart.playMode == 2;

                    // The channel read here is the one every sync handler compares, so parts
                    // sharing it end up with the same preset, volume and pan.
                    int channelNumber = dataReader.getMidiChannel(scorePart);

                    Label lbChannel = new Label
                    {
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Text = channelNumber + "",
                        WidthRequest = 80,
                        HorizontalTextAlignment = TextAlignment.Center,
                        TextColor = TEXT_COLOR,
                        FontFamily = "appfont",
                    };

                    CustomCheckbox customCheckboxSolo = new CustomCheckbox
                    {
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        WidthRequest = 80,
                        Checked = playMode2,
                        BackgroundColor = Color.Transparent,
                    };

                    CustomCheckbox customCheckboxMute = new CustomCheckbox
                    {
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        WidthRequest = 80,
                        Checked = playMode1,
                        BackgroundColor = Color.Transparent,
                    };

                    CustomCheckbox customCheckboxShow = new CustomCheckbox
                    {
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        WidthRequest = 80,
                        Checked = scorePart.show,
                        BackgroundColor = Color.Transparent,
                    };

                    Image imageTranspose = new Image
                    {
                        Source = "transpose_mixer.png",
                        WidthRequest = 30,
                        HeightRequest = 30,
                        Margin = new Thickness(40, 0, 40, 0),
                    };

                    TapGestureRecognizer tapGestureRecognizerClefDeleteTrack = new TapGestureRecognizer()
                    {
                        Command = new Command(() =>
                        {
                            showTransposeAlert(scorePart.id);
                        }),
                        NumberOfTapsRequired = 1,
                    };
                    imageTranspose.GestureRecognizers.Add(tapGestureRecognizerClefDeleteTrack);

                    Image imageDeleteTrack = new Image
                    {
                        Source = "trash_icon.png",
                        WidthRequest = 30,
                        HeightRequest = 30,
                        Margin = new Thickness(30, 0, 30, 0),
                    };

                    TapGestureRecognizer tapGestureRecognizerClefDelete = new TapGestureRecognizer()
                    {
                        Command = new Command(() =>
                        {
                            confirmDeleteTrack(scorePart.id);
                        }),
                        NumberOfTapsRequired = 1,
                    };
                    imageDeleteTrack.GestureRecognizers.Add(tapGestureRecognizerClefDelete);

                    // Tapping the channel number opens the channel dialog for this part.
                    TapGestureRecognizer IfTapGestureRecognizerChannel = new TapGestureRecognizer()
                    {
                        Command = new Command(() =>
                        {
                            inputTrackChannel(scorePart.id);
                        }),
                        NumberOfTapsRequired = 1,
                    };
                    lbChannel.GestureRecognizers.Add(IfTapGestureRecognizerChannel);

                    // Handlers are attached before values are assigned, so the initial assignments
                    // below already run the same-channel sync.
                    pickerSelectInstrument.SelectedIndexChanged += pickerChangedInstruments;

                    sliderVolume.ValueChanged += sliderChangedVolume;

                    sliderPan.ValueChanged += sliderChangedPan;

                    customCheckboxSolo.CheckedChanged += checkedChangedSolo;

                    customCheckboxMute.CheckedChanged += checkedChangedMute;

                    // Added before the slider values are set, because the value handlers search
                    // these lists for the sender.
                    instrumentsNames.Add(inputTextName);
                    pickerInstrumentsList.Add(pickerSelectInstrument);
                    sliderVolumeList.Add(sliderVolume);
                    sliderPanList.Add(sliderPan);
                    customCheckboxSoloList.Add(customCheckboxSolo);
                    customCheckboxMuteList.Add(customCheckboxMute);
                    customCheckboxShowList.Add(customCheckboxShow);

                    // Setting the value fires the sync against rows already built. Example: part A
                    // on channel 1 with volume 80 is built first, then part B on channel 1 with
                    // volume 50; B's assignment copies 50 to A, so the later part's stored value
                    // wins for the whole channel.
                    sliderVolume.Value = dataReader.getVolume(scorePart);
                    sliderPan.Value = dataReader.getPan(scorePart);

                    StackLayout stackLayoutTrackData = new StackLayout
                    {
                        BackgroundColor = Color.White,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            stackClefCommand,
                            lbTitle,
                            inputTextName,
                            pickerSelectInstrument,
                            sliderVolume,
                            sliderPan,
                            lbChannel,
                            customCheckboxSolo,
                            customCheckboxMute,
                            customCheckboxShow,
                            imageTranspose,
                            imageDeleteTrack
                        }
                    };

                    layoutTracks.Children.Add(stackLayoutTrackData);

                    pickerSelectInstrument.BackgroundColor = Color.Transparent;
                    partNumber++;
                }

                // Empty block with vertical margins that leaves space below the last row.
                StackLayout stackLayoutEnterPrompt = new StackLayout
                {
                    Margin = new Thickness(0, 20, 0, 20),
                };

                layoutTracks.Children.Add(stackLayoutEnterPrompt);
                // Runs once every row and the presets exist, because each picker's items come from
                // presetsList.
                updatePickers();
            }

            removeLoadingMessage();
        }

        /// <summary>
        /// Moves a part one place earlier in both the part list and the part data. Example: parts
        /// A, B, C with B moved up give B, A, C in partlist.Items and the same order in the score's
        /// part array.
        /// </summary>
        void moveTrackUp(scorepart scorePart)
        {
            List<scorepart> scoreParts = getScoreParts();
            int indexOfPart = scoreParts.IndexOf(scorePart);

            // An index of 0 means the part is already first and nothing changes.
            if (indexOfPart > 0)
            {
                scorepart swapPart = scoreParts[indexOfPart];
                scoreParts.Remove(swapPart);
                indexOfPart--;
                scoreParts.Insert(indexOfPart, swapPart);

                int index = 0;

                // Writes the reordered parts back only into slots that hold a scorepart, so any
                // other entry in partlist.Items keeps its place.
                for (int i = 0; i < scoreViewerField.getScore().partlist.Items.Length; i++)
                {
                    object o = scoreViewerField.getScore().partlist.Items[i];
                    Type type = o.GetType();
                    if (type == typeof(scorepart))
                    {
                        scoreViewerField.getScore().partlist.Items[i] = scoreParts[index];
                        index++;
                    }
                }

                // Steps back to the old index to take the matching part data; this assumes the
                // part array has the same order as the scorepart entries.
                indexOfPart++;
                List<scorepartwisePart> scoreParts2 = new List<scorepartwisePart>(scoreViewerField.getScore().part);
                scorepartwisePart scorePartWisePart = scoreParts2[indexOfPart];
                scoreParts2.RemoveAt(indexOfPart);
                indexOfPart--;
                scoreParts2.Insert(indexOfPart, scorePartWisePart);

                scoreViewerField.getScore().part = scoreParts2.ToArray();

                // The moved part became first; the former first part, now at index 1, holds the
                // repeat symbols and endings, and the tempos are read too. All are captured before
                // prepareGraphingData and then stored on the new first part.
                if (indexOfPart == 0)
                {
                    List<direction> oldDirections = dataReader.getRepeatSymbols(scoreParts2[1]);
                    List<direction> oldTempos = scoreViewerField.getTempos();
                    List<barline> oldEndings = dataReader.getEndings(scoreParts2[1]);

                    scoreViewerField.prepareGraphingData();

                    dataWriter.saveDirectionsOnFirstTrack(scoreParts2[0], oldDirections);
                    dataWriter.saveDirectionsOnFirstTrack(scoreParts2[0], oldTempos);
                    dataWriter.saveEndingsOnFirstTrack(scoreParts2[0], oldEndings);
                }

                // The rows are rebuilt from the new order and the undo history is cleared, so no
                // undo step spans the reorder.
                fillLayoutTracks();
                scoreViewerField.getScoreEditor().resetUndoRedo();
            }
        }

        /// <summary>
        /// Mirror of moveTrackUp that moves a part one place later. Example: parts A, B, C with A
        /// moved down give B, A, C.
        /// </summary>
        void moveTrackDown(scorepart scorePart)
        {
            List<scorepart> scoreParts = getScoreParts();
            int indexOfPart = scoreParts.IndexOf(scorePart);

            // The last part cannot move further down.
            if (indexOfPart < scoreParts.Count - 1)
            {
                scorepart swapPart = scoreParts[indexOfPart];
                scoreParts.Remove(swapPart);
                indexOfPart++;
                scoreParts.Insert(indexOfPart, swapPart);

                int index = 0;

                for (int i = 0; i < scoreViewerField.getScore().partlist.Items.Length; i++)
                {
                    object o = scoreViewerField.getScore().partlist.Items[i];
                    Type type = o.GetType();
                    if (type == typeof(scorepart))
                    {
                        scoreViewerField.getScore().partlist.Items[i] = scoreParts[index];
                        index++;
                    }
                }

                // Steps back to the old index so the part data moves the same way as the scorepart
                // entries.
                indexOfPart--;
                List<scorepartwisePart> scoreParts2 = new List<scorepartwisePart>(scoreViewerField.getScore().part);
                scorepartwisePart scorePartWisePart = scoreParts2[indexOfPart];
                scoreParts2.RemoveAt(indexOfPart);
                indexOfPart++;
                scoreParts2.Insert(indexOfPart, scorePartWisePart);

                scoreViewerField.getScore().part = scoreParts2.ToArray();

                // A new index of 1 means the moved part used to be first, so its repeat symbols,
                // endings and the tempos are carried over to the part now at index 0.
                if (indexOfPart == 1)
                {
                    List<direction> oldDirections = dataReader.getRepeatSymbols(scorePartWisePart);
                    List<direction> oldTempos = scoreViewerField.getTempos();
                    List<barline> oldEndings = dataReader.getEndings(scorePartWisePart);

                    scoreViewerField.prepareGraphingData();

                    dataWriter.saveDirectionsOnFirstTrack(scoreParts2[0], oldDirections);
                    dataWriter.saveDirectionsOnFirstTrack(scoreParts2[0], oldTempos);
                    dataWriter.saveEndingsOnFirstTrack(scoreParts2[0], oldEndings);
                }

                fillLayoutTracks();
                scoreViewerField.getScoreEditor().resetUndoRedo();
            }
        }

        /// <summary>
        /// Returns, in order, only the scorepart entries of the part list, skipping every other
        /// kind of entry. The returned list is new, so reordering it does not touch the score until
        /// the entries are written back.
        /// </summary>
        public List<scorepart> getScoreParts()
        {
            List<scorepart> localScoreParts = new List<scorepart>();

            foreach (object o in scoreViewerField.getScore().partlist.Items)
            {
                Type type = o.GetType();
                if (type == typeof(scorepart))
                {
                    scorepart myScorePart = (scorepart)o;
                    localScoreParts.Add(myScorePart);
                }
            }

            return localScoreParts;
        }

        /// <summary>
        /// Removes a part after a Yes/No prompt. A score with one part or fewer is refused with a
        /// message, so at least one part always stays.
        /// </summary>
        async void confirmDeleteTrack(String id)
        {
            bool result = await DisplayAlert(translateExt.transltR("Remove"), translateExt.transltR("SureDeleteTrack"), translateExt.transltR("Yes"), translateExt.transltR("No"));

            if (result)
            {
                if (scoreViewerField.getScore().part.Length <= 1)
                {
                    await DisplayAlert(translateExt.transltR("Remove"), translateExt.transltR("ContainsAtLeastOneTrack"), "OK");
                }
                else
                {
                    // The tempos are passed along so deleteTrack can keep them when the part
                    // holding them goes away; afterwards the rows are rebuilt and the undo history
                    // cleared.
                    dataWriter.deleteTrack(scoreViewerField.getTempos(), scoreViewerField.getScore(), id);
                    fillLayoutTracks();
                    scoreViewerField.getScoreEditor().resetUndoRedo();
                }
            }
        }

        /// <summary>
        /// Refills every instrument picker from presetsList and selects the preset matching its
        /// part's program and bank. Each selection fires pickerChangedInstruments, so parts that
        /// share a channel end with one preset, the later part's choice overriding earlier ones.
        /// </summary>
        void updatePickers()
        {
            for (int i = 0; i < pickerInstrumentsList.Count; i++)
            {
                Picker instrumentPicker = pickerInstrumentsList[i];
                // Items are removed one by one until the picker is empty before the current list
                // is added.
                while (instrumentPicker.Items.Count > 0)
                {
                    instrumentPicker.Items.RemoveAt(0);
                }

                scorepart scorePart = scoreParts[i];

                foreach (MidiPreset midiPreset in presetsList)
                {
                    instrumentPicker.Items.Add(midiPreset.Name);
                }

                int program = dataReader.getMidiProgram(scorePart);
                int bank = dataReader.getMidiBank(scorePart);
                // A negative result means no preset in the list matches this program and bank.
                int preset = dataReader.getMidiPresetWithProgram(presetsList, program, bank);

                if (preset >= 0)
                {
                    instrumentPicker.SelectedIndex = preset;
                }
                else
                {
                    // Falls back to the last preset in the list when nothing matches; on an empty
                    // list this becomes -1, meaning no selection.
                    instrumentPicker.SelectedIndex = presetsList.Count - 1;
                }
            }
        }

        /// <summary>
        /// Copies a new instrument selection to every other row on the same MIDI channel. Each copy
        /// fires this handler again for that picker, and the inequality check below ends the chain
        /// once all such rows match.
        /// </summary>
        void pickerChangedInstruments(object sender, EventArgs e)
        {
            Picker picker = (Picker)sender;
            for (int i = 0; i < pickerInstrumentsList.Count; i++)
            {
                Picker instrumentsPicker = pickerInstrumentsList[i];
                if (picker.Equals(instrumentsPicker))
                {
                    scorepart scorePart2 = scoreParts[i];
                    for (int j = 0; j < pickerInstrumentsList.Count; j++)
                    {
                        if (j != i)
                        {
                            scorepart scorePart = scoreParts[j];

                            // Channels are read from the score data, not the label, so a channel
                            // changed in the dialog counts only after it is written and the rows
                            // rebuilt.
                            if (dataReader.getMidiChannel(scorePart) == dataReader.getMidiChannel(scorePart2))
                            {
                                Picker instrumentsPicker2 = pickerInstrumentsList[j];

                                if (instrumentsPicker2.SelectedIndex != instrumentsPicker.SelectedIndex)
                                {
                                    instrumentsPicker2.SelectedIndex = instrumentsPicker.SelectedIndex;
                                }
                            }
                        }
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Same channel sync as the instrument picker, applied to volume: the changed value is
        /// copied to every other row on the channel.
        /// </summary>
        void sliderChangedVolume(object sender, EventArgs e)
        {
            Slider slider = (Slider)sender;
            for (int i = 0; i < sliderVolumeList.Count; i++)
            {
                Slider sliderVolume = sliderVolumeList[i];
                if (slider.Equals(sliderVolume))
                {
                    scorepart scorePart2 = scoreParts[i];

                    for (int j = 0; j < sliderVolumeList.Count; j++)
                    {
                        if (j != i)
                        {
                            scorepart scorePart = scoreParts[j];

                            if (dataReader.getMidiChannel(scorePart) == dataReader.getMidiChannel(scorePart2))
                            {
                                Slider sliderVolume2 = sliderVolumeList[j];

                                // Skipping equal values stops the handlers from firing each other
                                // endlessly.
                                if (sliderVolume2.Value != sliderVolume.Value)
                                {
                                    sliderVolume2.Value = sliderVolume.Value;
                                }
                            }
                        }
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Same channel sync for pan; rows on one channel always show one pan value.
        /// </summary>
        void sliderChangedPan(object sender, EventArgs e)
        {
            Slider slider = (Slider)sender;
            for (int i = 0; i < sliderPanList.Count; i++)
            {
                Slider sliderPan = sliderPanList[i];

                if (slider.Equals(sliderPan))
                {
                    scorepart scorePart2 = scoreParts[i];

                    for (int j = 0; j < sliderPanList.Count; j++)
                    {
                        if (j != i)
                        {
                            scorepart scorePart = scoreParts[j];

                            if (dataReader.getMidiChannel(scorePart) == dataReader.getMidiChannel(scorePart2))
                            {
                                Slider sliderPan2 = sliderPanList[j];

                                if (sliderPan2.Value != sliderPan.Value)
                                {
                                    sliderPan2.Value = sliderPan.Value;
                                }
                            }
                        }
                    }

                    break;
                }
            }
        }

        //change solo checkbox
        void checkedChangedSolo(object sender, EventArgs e)
        {
            CustomCheckbox customCheckbox = (CustomCheckbox)sender;
            // Only a newly checked box acts: solo and mute of one row are exclusive, so checking
            // solo clears that row's mute. Unchecking does nothing, and the mute handler ignores
            // the false value it receives.
            if (customCheckbox.Checked.Value)
            {
                for (int i = 0; i < customCheckboxSoloList.Count; i++)
                {
                    CustomCheckbox customCheckboxSolo = customCheckboxSoloList[i];

                    if (customCheckbox.Equals(customCheckboxSolo))
                    {
                        CustomCheckbox customCheckboxMute = customCheckboxMuteList[i];
                        customCheckboxMute.Checked = false;
                        break;
                    }
                }
            }
        }

        //change mute checkbox
        void checkedChangedMute(object sender, EventArgs e)
        {
            CustomCheckbox customCheckbox = (CustomCheckbox)sender;
            // Mirror of the solo rule: checking mute clears the same row's solo box.
            if (customCheckbox.Checked.Value)
            {
                for (int i = 0; i < customCheckboxMuteList.Count; i++)
                {
                    CustomCheckbox customCheckboxMute = customCheckboxMuteList[i];

                    if (customCheckboxMute.Equals(customCheckbox))
                    {
                        CustomCheckbox customCheckboxSolo = customCheckboxSoloList[i];
                        customCheckboxSolo.Checked = false;
                        break;
                    }
                }
            }
        }

        void myPickerSelectedIndexChanged(object sender, EventArgs e)
        {
            indexSelectedChange();
        }

        /// <summary>
        /// Shows the loading overlay at once and loads presets on a background task so the page
        /// stays responsive while soundfonts may load.
        /// </summary>
        async void indexSelectedChange()
        {
            showLoadingMessage();
            Task taskChangePreset = new Task(() =>
            {
                loadPresetsTask();
            });

            taskChangePreset.Start();
        }

        /// <summary>
        /// Loads presets off the main thread, then hands the view updates back to it, since
        /// updatePickers and the overlay change views.
        /// </summary>
        async void loadPresetsTask()
        {
            await loadPresets();

            Device.BeginInvokeOnMainThread(() =>
            {
                updatePickers();
                removeLoadingMessage();
            });
        }

        /// <summary>
        /// Picks the preset source from the output picker. Soundfonts (index 1) use the soundfont
        /// manager's presets; any other index uses the General MIDI instrument list.
        /// </summary>
        async Task loadPresets()
        {
            outputMode = pickerOutputHeader.SelectedIndex;

            if (outputMode == 1)
            {
                // Soundfonts are loaded only when none are loaded yet, and the manager is cleaned
                // first; a manager that already holds files is reused as is.
                if (soundfontManager.Sf2File.Count == 0)
                {
                    soundfontManager.cleanSoundfonts();
                    await soundfontManager.loadSoundfonts();
                }

                presetsList = soundfontManager.getMidiPresets();
            }
            else
            {
                presetsList = MIDIConstants.getGeneralMidiInstruments();
            }
        }

        /// <summary>
        /// Shows a channel picker overlay for one part and returns a task for the dialog's outcome.
        /// Ok writes the chosen channel and rebuilds the rows; Cancel completes the task with null.
        /// </summary>
        public Task<string> InputBoxChannel(String scorePartId)
        {
            // Stored for pickChannel_SelectedIndexChanged, which has to look the part up again.
            this.scorePartId = scorePartId;
            var tcs = new TaskCompletionSource<string>();

            Label lbChannel = new Label
            {
                Text = translateExt.transltR("Channel"),
                HorizontalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
                FontFamily = "appfont",
                VerticalOptions = LayoutOptions.Center
            };

            Picker pickerChannel = new Picker
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                WidthRequest = 80
            };

            // Items are channels 1 to 16, so picker index equals channel minus one.
            for (int i = 1; i <= 16; i++)
            {
                pickerChannel.Items.Add(i + "");
            }

            pickerChannel.FontFamily = "appfont";

            scorepart scorepart = dataReader.getPartInHeader(scoreViewerField.getScore(), scorePartId);
            int channelNumberLocal = dataReader.getMidiChannel(scorepart);

            // Example: a part on channel 3 opens with index 2 selected. The change handler is
            // attached only after this, so the initial selection is not checked by it.
            pickerChannel.SelectedIndex = channelNumberLocal - 1;
            pickerChannel.SelectedIndexChanged += pickChannel_SelectedIndexChanged;
            pickerChannel.BackgroundColor = Color.White;
            pickerChannel.TextColor = Color.Black;

            StackLayout stackLayoutRow = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };

            stackLayoutRow.Children.Add(lbChannel);
            stackLayoutRow.Children.Add(pickerChannel);
            stackLayoutRow.Margin = new Thickness(15, 15, 15, 0);
            stackLayoutRow.HorizontalOptions = LayoutOptions.Center;

            Button buttonOk = new Button
            {
                Text = "Ok",
                BackgroundColor = BUTTONS_COLOR,
                TextColor = Color.White,
                Padding = new Thickness(15, 8, 15, 8),
                FontFamily = "appfont",
            };

            // Converts back from index to channel, e.g. index 4 stores channel 5, then removes the
            // overlay and rebuilds so labels and same-channel sync use the new value.
            buttonOk.Clicked += async (s, e) =>
            {
                int channel = pickerChannel.SelectedIndex + 1;
                dataWriter.setMidiChannel(scorepart, channel);
                removeChanelDialog();
                fillLayoutTracks();
            };

            Button buttonClose = new Button
            {
                Text = "Cancel",
                BackgroundColor = BUTTONS_COLOR,
                TextColor = Color.White,
                Padding = new Thickness(15, 8, 15, 8),
                FontFamily = "appfont",
            };

            buttonClose.Clicked += async (s, e) =>
            {
                tcs.SetResult(null);
                removeChanelDialog();
            };

            StackLayout stackLayoutRow2 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            stackLayoutRow2.Children.Add(buttonOk);
            stackLayoutRow2.Children.Add(buttonClose);

            stackLayoutRow2.Margin = new Thickness(15, 0, 15, 15);

            StackLayout alertStackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical
            };

            alertStackLayout.Children.Add(stackLayoutRow);
            alertStackLayout.Children.Add(stackLayoutRow2);

            alertStackLayout.BackgroundColor = Color.FromRgba(255, 255, 255, 255);

            stackLayoutChannel = new StackLayout
            {
                Children =
                {
                    alertStackLayout
                },
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(0, 0, 0, 130)
            };

            // Placed in grid row 1 so it darkens only the track area.
            Grid.SetRow(stackLayoutChannel, 1);
            gridContent.Children.Add(stackLayoutChannel);

            alertStackLayout.IsVisible = true;

            return tcs.Task;
        }

        /// <summary>
        /// Keeps channel 10 (index 9) fixed: a part cannot be moved onto it, and a part already on
        /// it cannot leave it. Example: a part on channel 3 that picks 10 goes back to index 2; a
        /// part on channel 10 that picks 5 goes back to index 9.
        /// </summary>
        private void pickChannel_SelectedIndexChanged(object sender, EventArgs e)
        {
            Picker picker = sender as Picker;
            scorepart scorepart = dataReader.getPartInHeader(scoreViewerField.getScore(), scorePartId);
            int channelNumberLocal = dataReader.getMidiChannel(scorepart);

            // Resetting the index fires this handler again, but the reset value passes the checks
            // unchanged, so it stops there.
            if (picker.SelectedIndex == 9)
            {
                picker.SelectedIndex = channelNumberLocal - 1;
            }
            else
            {
                if (channelNumberLocal == 10)
                {
                    picker.SelectedIndex = 9;
                }
            }
        }

        /// <summary>
        /// Drops the channel overlay and clears the field so a new dialog can be built next time.
        /// </summary>
        void removeChanelDialog()
        {
            stackLayoutChannel.IsVisible = true;
            gridContent.Children.Remove(stackLayoutChannel);
            stackLayoutChannel = null;
        }

        /// <summary>
        /// Runs each time the page appears, so the rows are rebuilt from the score, including after
        /// a page pushed on top is closed.
        /// </summary>
        protected override void OnAppearing()
        {
            fillLayoutTracks();
        }

        /// <summary>
        /// Writes the row controls into the score when Done was used, then always tells scoreScreen
        /// the output mode picked, even when closing with Back.
        /// </summary>
        protected override void OnDisappearing()
        {
            // Null means the rows were never built, so there is nothing to save.
            if (pickerInstrumentsList != null)
            {
                if (saveChanges)
                {
                    // Reads row i from every parallel list; the lists and scoreParts must still
                    // have equal length here.
                    for (int i = 0; i < pickerInstrumentsList.Count; i++)
                    {
                        Entry instrumentName = instrumentsNames[i];
                        Picker pickerInstrument = pickerInstrumentsList[i];
                        Slider sliderVolume = sliderVolumeList[i];
                        Slider sliderPan = sliderPanList[i];
                        CustomCheckbox customCheckboxSolo = customCheckboxSoloList[i];
                        CustomCheckbox customCheckboxMute = customCheckboxMuteList[i];
                        CustomCheckbox customCheckboxShow = customCheckboxShowList[i];
                        scorepart scorePart = scoreParts[i];

                        // Only a row with a chosen preset writes volume, pan and instrument and
                        // resets playMode; without one, the part keeps its previous play mode
                        // unless solo or mute is checked.
                        if (pickerInstrument.SelectedIndex >= 0)
                        {
                            MidiPreset midiPreset = presetsList[pickerInstrument.SelectedIndex];

                            // Casting truncates the slider value, e.g. a volume of 72.9 is stored
                            // as 72 and a pan of -10.6 as -10.
                            dataWriter.setVolume(scoreViewerField.getScore(), scorePart, (int)sliderVolume.Value);
                            dataWriter.setPan(scoreViewerField.getScore(), scorePart, (int)sliderPan.Value);

                            // A preset with a negative program leaves the part's program and bank
                            // untouched. Otherwise both are stored plus one, so a preset with
                            // Program 0 and Bank 0 is written as 1 and 1.
                            if (midiPreset.Program >= 0)
                            {
                                dataWriter.setMidiProgram(scoreViewerField.getScore(), scorePart, midiPreset.Program + 1);
                                dataWriter.setMidiBank(scoreViewerField.getScore(), scorePart, midiPreset.Bank + 1);
                            }

                            scorePart.playMode = 0;
                        }

                        if (customCheckboxSolo.Checked.Value)
                        {
                            scorePart.playMode = 2;
                        }

                        // Mute is applied after solo, so if both boxes were somehow checked the
                        // part is stored as muted.
                        if (customCheckboxMute.Checked.Value)
                        {
                            scorePart.playMode = 1;
                        }

                        scorePart.show = customCheckboxShow.Checked.Value;

                        dataWriter.setTrackName(scorePart, instrumentName.Text);
                    }
                }
            }

            scoreScreen.onTracksModalClosed(pickerOutputHeader.SelectedIndex);
        }

        /// <summary>
        /// Builds the loading overlay on first call and merely shows it afterwards, so repeated
        /// calls never stack overlays.
        /// </summary>
        void showLoadingMessage()
        {
            if (stackLayout2 == null)
            {
                Label lb = new Label
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Text = translateExt.transltR("Loading"),
                    TextColor = BUTTONS_COLOR,
                    FontFamily = "appfont",
                };

                ActivityIndicator ac = new ActivityIndicator()
                {
                    Color = BUTTONS_COLOR,
                    IsVisible = true,
                    IsRunning = true,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };

                // The PELRIRA version colours the label and spinner with getPELRIRAColor instead
                // of BUTTONS_COLOR.
                if (WelteRix.utilities.Constants.VERSION == WelteRix.utilities.Constants.PELRIRA_VERSION)
                {
                    lb.TextColor = pelriraInterfaceBuilder.getPELRIRAColor();
                    ac.Color = pelriraInterfaceBuilder.getPELRIRAColor();
                }

                StackLayout stackLayoutMessage = new StackLayout
                {
                    Children =
                    {
                        lb,
                        ac
                    },
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                };

                stackLayout2 = new StackLayout
                {
                    Children = { stackLayoutMessage },
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.FromRgba(0, 0, 0, 130)
                };

                Grid.SetRow(stackLayout2, 1);
                gridContent.Children.Add(stackLayout2);
            }
            stackLayout2.IsVisible = true;
        }



        /// <summary>
        /// Hides the overlay without removing it; showLoadingMessage must have run before, or
        /// stackLayout2 is still null.
        /// </summary>
        void removeLoadingMessage()
        {
            stackLayout2.IsVisible = false;
        }

        /// <summary>
        /// Builds the transposition overlay for one part unless one is already open. The picker
        /// starts at the part's current sounding key, worked out from C major and the part's
        /// transpose element.
        /// </summary>
        void showTransposeAlert(String id)
        {
            if (stackLayoutTranspose == null)
            {
                radioButtonsTranspose = new List<Image>();

                partSelected = dataReader.getPart(scoreViewerField.getScore(), id);

                // Starting point is C major; with no transpose element, keyFifthsStart is 0 and
                // the picker opens on CMajor.
                key keyToTranspose = dataWriter.createKey(0, "major");

                transpose transpose = dataReader.getTranspose(partSelected);
                if (transpose != null)
                {
                    // The chromatic value is negated before shifting, so a part with chromatic -2
                    // starts from C major moved by +2 semitones.
                    keyToTranspose = dataWriter.getTransposedKey(keyToTranspose, -(int)transpose.chromatic);
                }

                keyFifthsStart = keyToTranspose.getFifthsInt();
                // Maps fifths to picker index as fifths + 7. For example, 0 fifths gives index 7
                // and 2 fifths gives index 9. transposeTrack reverses this with fifths = index -
                // 7, so the two formulas must stay inverse. Valid fifths run from -7 to 7,
                // matching the 15 items.
                int keyPosition = keyToTranspose.getFifthsInt() + 7;

                Label labelTranspose = new Label()
                {
                    Text = translateExt.transltR("Transposition"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(40, 10, 40, 5),
                    FontFamily = "appfont",
                    TextColor = Color.Black,
                };

                Image imageRadioTransposition = new Image
                {
                    Source = RADIOBUTTON_UNSELECTED,
                    WidthRequest = 20,
                    HeightRequest = 20,
                    Margin = new Thickness(5, 5, 5, 5)
                };

                TapGestureRecognizer tapGestureRecognizer1 = new TapGestureRecognizer()
                {
                    Command = new Command(() =>
                    {
                        selectTransposeOption(0);
                    }),
                    NumberOfTapsRequired = 1,
                };
                imageRadioTransposition.GestureRecognizers.Add(tapGestureRecognizer1);

                radioButtonsTranspose.Add(imageRadioTransposition);

                // Fifteen keys in fifths order from -7 to 7, so each item's index minus 7 is its
                // fifths count and CMajor sits at index 7.
                pickerKey = new Picker
                {
                    Items =
                {
                    translateExt.transltR("CBMajor"),
                    translateExt.transltR("GBMajor"),
                    translateExt.transltR("DBMajor"),
                    translateExt.transltR("ABMajor"),
                    translateExt.transltR("EBMajor"),
                    translateExt.transltR("BBMajor"),
                    translateExt.transltR("FMajor"),
                    translateExt.transltR("CMajor"),
                    translateExt.transltR("GMajor"),
                    translateExt.transltR("DMajor"),
                    translateExt.transltR("AMajor"),
                    translateExt.transltR("EMajor"),
                    translateExt.transltR("BMajor"),
                    translateExt.transltR("FSMajor"),
                    translateExt.transltR("CSMajor"),
                },
                    SelectedIndex = keyPosition,
                    HorizontalTextAlignment = TextAlignment.Center,
                    WidthRequest = 80,
                };

                pickerKey.FontFamily = "appfont";
                pickerKey.TextColor = Color.Black;
                pickerKey.BackgroundColor = Color.White;


                StackLayout stackLayoutTransposeOptions = new StackLayout
                {
                    Children =
                {
                    imageRadioTransposition,
                    pickerKey
                },
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start,
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(40, 5, 40, 10)
                };

                Image imageRadioOctaveUp = new Image
                {
                    Source = RADIOBUTTON_UNSELECTED,
                    WidthRequest = 20,
                    HeightRequest = 20,
                    Margin = new Thickness(5, 5, 5, 5)
                };

                TapGestureRecognizer tapGestureRecognizerOctaveUp = new TapGestureRecognizer()
                {
                    Command = new Command(() =>
                    {
                        selectTransposeOption(1);
                    }),
                    NumberOfTapsRequired = 1,
                };
                imageRadioOctaveUp.GestureRecognizers.Add(tapGestureRecognizerOctaveUp);

                radioButtonsTranspose.Add(imageRadioOctaveUp);

                Label labelOctaveUp = new Label
                {
                    Text = translateExt.transltR("OctaveUp"),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontFamily = "appfont",
                    TextColor = Color.Black
                };

                StackLayout stackLayoutOctaveUp = new StackLayout
                {
                    Children =
                {
                    imageRadioOctaveUp,
                    labelOctaveUp
                },
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start,
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(40, 5, 40, 10)
                };

                Image imageRadioOctaveDown = new Image
                {
                    Source = RADIOBUTTON_UNSELECTED,
                    WidthRequest = 20,
                    HeightRequest = 20,
                    Margin = new Thickness(5, 5, 5, 5)
                };

                TapGestureRecognizer tapGestureRecognizerOctaveDown = new TapGestureRecognizer()
                {
                    Command = new Command(() =>
                    {
                        selectTransposeOption(2);
                    }),
                    NumberOfTapsRequired = 1,
                };
                imageRadioOctaveDown.GestureRecognizers.Add(tapGestureRecognizerOctaveDown);

                radioButtonsTranspose.Add(imageRadioOctaveDown);

                Label labelOctaveDown = new Label
                {
                    Text = translateExt.transltR("OctaveDown"),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontFamily = "appfont",
                    TextColor = Color.Black
                };

                StackLayout stackLayoutOctaveDown = new StackLayout
                {
                    Children =
                {
                    imageRadioOctaveDown,
                    labelOctaveDown
                },
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start,
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(40, 5, 40, 10)
                };

                Button btnOk = new Button
                {
                    BackgroundColor = BUTTONS_COLOR,
                    Text = translateExt.transltR("Ok"),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.Center,
                    FontFamily = "appfont",
                    TextColor = Color.White,
                    Padding = new Thickness(15, 8, 15, 8)
                };

                // Passes the picked key index; the chosen radio option decides whether the key or
                // an octave shift is used.
                btnOk.Clicked += (object sender, EventArgs args) =>
                {
                    transposeTrack(pickerKey.SelectedIndex);
                };

                Button btnCancel = new Button
                {
                    BackgroundColor = BUTTONS_COLOR,
                    Text = translateExt.transltR("Cancel"),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.Center,
                    FontFamily = "appfont",
                    TextColor = Color.White,
                    Padding = new Thickness(15, 8, 15, 8)
                };

                // Cancel only closes the overlay; the score is not changed.
                btnCancel.Clicked += (object sender, EventArgs args) =>
                {
                    removeTransposeAlert();
                };

                StackLayout stackLayoutButtons = new StackLayout
                {
                    Children =
                {
                    btnOk,
                    btnCancel
                },
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(40, 5, 40, 10)
                };

                StackLayout stackLayoutContent = new StackLayout
                {
                    Children =
                {
                    labelTranspose,
                    stackLayoutTransposeOptions,
                    stackLayoutOctaveUp,
                    stackLayoutOctaveDown,
                    stackLayoutButtons
                },
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = Color.FromRgba(255, 255, 255, 255),
                };


                stackLayoutTranspose = new StackLayout
                {
                    Children =
                {
                    stackLayoutContent
                },
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.FromRgba(0, 0, 0, 130)
                };

                Grid.SetRow(stackLayoutTranspose, 1);
                gridContent.Children.Add(stackLayoutTranspose);

                stackLayoutTranspose.IsVisible = true;

                // Marks the option kept from the previous opening, or the key option on first use.
                selectTransposeOption(selectedRadioButton);
            }
        }

        /// <summary>
        /// Stores the option and shows exactly one filled radio image, the one whose index matches.
        /// </summary>
        void selectTransposeOption(int selection)
        {
            selectedRadioButton = selection;

            for (int i = 0; i < radioButtonsTranspose.Count; i++)
            {
                if (i == selectedRadioButton)
                {
                    radioButtonsTranspose[i].Source = RADIOBUTTON_SELECTED;
                }
                else
                {
                    radioButtonsTranspose[i].Source = RADIOBUTTON_UNSELECTED;
                }
            }
        }

        /// <summary>
        /// Removes the overlay and nulls the field so showTransposeAlert builds a fresh one next
        /// time.
        /// </summary>
        void removeTransposeAlert()
        {
            stackLayoutTranspose.IsVisible = false;
            gridContent.Children.Remove(stackLayoutTranspose);
            stackLayoutTranspose = null;
        }

        /// <summary>
        /// Transposes the selected part by the interval from keyFifthsStart to the picked key, or
        /// by an octave when an octave option is chosen, then closes the overlay.
        /// </summary>
        void transposeTrack(int selectedIndex)
        {
            // Inverse of keyPosition: index 8 gives fifths 1 and index 7 gives 0.
            key transposedKey = dataWriter.createKey(selectedIndex - 7, "major");

            // Interval in semitones from the starting key to the picked key as computed by the
            // data writer.
            int transposedNotesFifths = transposedKey.getFifthsInt();
            int semitonesToTranspose = dataWriter.getSemitonesToTranspose(keyFifthsStart, transposedNotesFifths);

            // Values above 6 are wrapped to the shorter downward move, e.g. 7 becomes -5 and 11
            // becomes -1, so a part never moves more than about half an octave.
            if (semitonesToTranspose > 6)
            {
                semitonesToTranspose = semitonesToTranspose - 12;
            }

            // The all flag passed to transposePart is true only for the key option; the octave
            // options pass false.
            bool all = selectedRadioButton == 0;

            if (selectedRadioButton == 1)
            {
                semitonesToTranspose = 12;
            }

            if (selectedRadioButton == 2)
            {
                semitonesToTranspose = -12;
            }

            // completeTranspose is called right after transposePart, in this order.
            scoreViewerField.getScoreEditor().transposePart(partSelected, semitonesToTranspose, all);
            scoreViewerField.getScoreEditor().completeTranspose();

            removeTransposeAlert();
        }

        /// <summary>
        /// Shows an overlay to name a new part and pick its instrument from the preset list for new
        /// scores; nothing is added until Add is pressed.
        /// </summary>
        void addTrack()
        {
            Label lbTitle = new Label
            {
                Text = translateExt.transltR("AddTrack"),
                HorizontalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
                FontFamily = "appfont",
            };

            Label lbName = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 120,
                Text = translateExt.transltR("Name") + ":",
                TextColor = Color.Black,
                FontFamily = "appfont",
            };

            CustomEntry txtInputName = new CustomEntry
            {
                WidthRequest = 230,
                Text = "",
                TextColor = Color.Black,
                BackgroundColor = Color.White,
                FontFamily = "appfont",
            };

            Label lbInstrument = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 120,
                Text = translateExt.transltR("Instrument") + ":",
                TextColor = Color.Black,
                FontFamily = "appfont",
            };
            // The picker items follow this list's order, so the picker's index selects the
            // matching PresetInstrument when adding.
            List<PresetInstrument> instrumentsList = dataWriter.getInstrumentsListPresetNewScore(translateExt);

            Picker pickerInstruments = new Picker
            {
                WidthRequest = 230,
                SelectedIndex = 0,
                TextColor = Color.Black,
                BackgroundColor = Color.White,
                FontFamily = "appfont",
            };

            foreach (PresetInstrument presetInstrument in instrumentsList)
            {
                pickerInstruments.Items.Add(presetInstrument.Name);
            }

            pickerInstruments.SelectedIndex = 0;


            StackLayout stackLayoutAccept = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            StackLayout stackLayoutCancel = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            Button btnAccept = new Button
            {
                Text = translateExt.transltR("Add"),
                TextColor = Color.White,
                BackgroundColor = BUTTONS_COLOR,
                FontFamily = "appfont",
                Padding = new Thickness(15, 10, 15, 10)
            };

            // Creates the part with the chosen instrument and typed name (empty text is passed as
            // it is), clears the undo history, closes the overlay and rebuilds the rows.
            btnAccept.Clicked += async (s, e) =>
            {
                dataWriter.createNewScorePart(scoreViewerField, instrumentsList[pickerInstruments.SelectedIndex], txtInputName.Text);
                scoreViewerField.getScoreEditor().resetUndoRedo();
                removeAddTracksDialog();
                fillLayoutTracks();
            };

            Button btnCancel = new Button
            {
                Text = translateExt.transltR("Cancel"),
                TextColor = Color.White,
                BackgroundColor = BUTTONS_COLOR,
                FontFamily = "appfont",
                Padding = new Thickness(15, 10, 15, 10)
            };

            btnCancel.Clicked += async (s, e) =>
            {
                removeAddTracksDialog();
            };

            StackLayout stackLayoutButtons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center
            };

            stackLayoutButtons.Children.Add(btnAccept);
            stackLayoutButtons.Children.Add(btnCancel);

            StackLayout stackLayoutKey = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            stackLayoutKey.Children.Add(lbName);
            stackLayoutKey.Children.Add(txtInputName);

            StackLayout stackLayoutInstrument = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            stackLayoutInstrument.Children.Add(lbInstrument);
            stackLayoutInstrument.Children.Add(pickerInstruments);

            StackLayout stackLayoutAlert = new StackLayout
            {
                Padding = new Thickness(20, 20, 20, 20),
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical
            };

            stackLayoutAlert.Children.Add(lbTitle);
            stackLayoutAlert.Children.Add(stackLayoutKey);
            stackLayoutAlert.Children.Add(stackLayoutInstrument);
            stackLayoutAlert.Children.Add(stackLayoutAccept);
            stackLayoutAlert.Children.Add(stackLayoutCancel);
            stackLayoutAlert.Children.Add(stackLayoutButtons);

            StackLayout content = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            StackLayout contentEnd = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            StackLayout stackLayoutParent = new StackLayout
            {
                BackgroundColor = Color.FromRgba(0, 0, 0, 130),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            stackLayoutParent.Children.Add(content);
            stackLayoutParent.Children.Add(stackLayoutAlert);
            stackLayoutParent.Children.Add(contentEnd);

            // Kept in a field so removeAddTracksDialog can find and remove this overlay.
            layoutContent = stackLayoutParent;

            Grid.SetRow(layoutContent, 1);
            gridContent.Children.Add(layoutContent);
            layoutContent.IsVisible = true;
        }

        /// <summary>
        /// Removes the add-track overlay if one is open; a null field makes repeated calls do
        /// nothing.
        /// </summary>
        void removeAddTracksDialog()
        {
            if (layoutContent != null)
            {
                gridContent.Children.Remove(layoutContent);
                layoutContent.IsVisible = true;
                layoutContent = null;
            }
        }
    }
}
