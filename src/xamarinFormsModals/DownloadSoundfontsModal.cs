/*
 * Shows a modal page that lists the soundfont files already in the platform's soundfonts directory
 * and lets the user download missing ones from a remote listing. The constructor starts
 * initListView without awaiting it, and that method awaits the local file list before building the
 * page, so Content is set only once that query finishes. A download fetches list.html, keeps plain
 * .sf2, .dls and .txt names, drops those already present, then downloads and saves each one in
 * turn while a progress overlay built by loadLayoutLoading covers the content row. One
 * FileManagerPlatform instance carries the cancel flag between the Cancel button and the download
 * loop, and Done reloads soundfonts through the SoundfontManager when none are loaded before
 * closing the modal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using WelteRix.sf2.soundfontFormat.samples;
using WelteRix.utilities;
using WelteRix.xamarinFormsCustomComponents;
using WelteRix.xamarinFormsDrawingSkia;
using LocalizationDemo;
using Xamarin.Forms;

namespace WelteRix.xamarinFormsModals
{
    class DownloadSoundfontsModal : ContentPage
    {
        public const String URL_DOWNLOAD_SOUNDFONTS_DESKTOP = "https://downloads.example/dl/soundfontDesktop/";

        /// <summary>
        /// Root grid: row 0 holds the top bar and row 1 holds the download page, plus the loading
        /// overlay while it is shown.
        /// </summary>
        private Grid layoutContent;
        private ActivityIndicator activityIndicator;
        /// <summary>
        /// Overlay rebuilt by loadLayoutLoading on every showLoadingDialog call; hideLoadingDialog
        /// removes whichever instance is current.
        /// </summary>
        private StackLayout stackLayoutLoad;

        /// <summary>
        /// Shared by listing, downloading, saving and cancelling, so the Cancel button's flag is
        /// the one the download loop reads.
        /// </summary>
        private FileManagerPlatform fileManagerPlatform = new FileManagerPlatform();

        private Label lblTitle;
        private Label lblSoundfonts;
        private Label lblTotalFiles;

        private ListView listView;
        private Entry txtPath;

        /// <summary>
        /// Holds whole percentages only, because it is computed with integer division before being
        /// stored as a double.
        /// </summary>
        private double progressVal;
        /// <summary>
        /// Remote file names still to fetch; refilled on every downloadFiles run.
        /// </summary>
        private List<String> sf2Files = null;

        private Color BUTTONS_COLOR = Color.FromRgb(145, 186, 82);

        private TranslateExtension translateExt = new TranslateExtension();

        private PELRIRAInterfaceBuilder pelriraIB = new PELRIRAInterfaceBuilder();

        private SoundfontManager soundfontManager;

        /// <summary>
        /// Set on the first Done tap and never cleared, so repeated taps cannot start a second
        /// reload or pop the modal twice.
        /// </summary>
        bool isDonePressed = false;

        public DownloadSoundfontsModal(SoundfontManager soundfontManager)
        {
            // Adds 20 units of top padding on iOS only; other platforms keep the default.
            if(Device.RuntimePlatform.Equals("iOS")) {
                this.Padding = new Thickness(0, 20, 0, 0);
            }

            NavigationPage.SetHasNavigationBar(this, false);

            this.soundfontManager = soundfontManager;
            // Not awaited, so the constructor returns before the page content exists.
            initListView();
        }

        /// <summary>
        /// Builds a new overlay with progress, file-name and file-count labels and a spinner,
        /// adding a Cancel button only when hasCancel is true. It only creates controls;
        /// showLoadingDialog attaches the overlay to the grid.
        /// </summary>
        private void loadLayoutLoading(bool hasCancel)
        {
            lblTitle = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = translateExt.transltR("Progress") + ": 0%",
                TextColor = BUTTONS_COLOR,
                FontFamily = "appfont",
            };

            lblSoundfonts = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = "",
                TextColor = BUTTONS_COLOR,
                FontFamily = "appfont",
            };

            lblTotalFiles = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = "",
                TextColor = BUTTONS_COLOR,
                FontFamily = "appfont",
            };

            activityIndicator = new ActivityIndicator
            {
                Color = BUTTONS_COLOR,
                IsVisible = false,
                IsRunning = false,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };

            // In the PELRIRA version all loading texts and the spinner take the PELRIRA color instead of
            // BUTTONS_COLOR.
            if (WelteRix.utilities.Constants.VERSION == WelteRix.utilities.Constants.PELRIRA_VERSION)
            {
                activityIndicator.Color = pelriraIB.getPELRIRAColor();
                lblTitle.TextColor = pelriraIB.getPELRIRAColor();
                lblSoundfonts.TextColor = pelriraIB.getPELRIRAColor();
                lblTotalFiles.TextColor = pelriraIB.getPELRIRAColor();
            }

            Button btnCancel = new Button
            {
                Text = translateExt.transltR("Cancel"),
                BackgroundColor = BUTTONS_COLOR,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.White,
                FontFamily = "appfont",
                HeightRequest = 50,
                WidthRequest = 130,
            };

            // Only raises the shared flag; the download loop notices it after the current file's
            // download returns.
            btnCancel.Clicked += async (s, e) =>
            {
                fileManagerPlatform.setCancel(true);
            };

            StackLayout stackLayoutText = new StackLayout
            {
                Children = { lblTitle, lblSoundfonts, lblTotalFiles, activityIndicator },
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };

            if (hasCancel) { stackLayoutText.Children.Add(btnCancel); }

            stackLayoutLoad = new StackLayout
            {
                Children = { stackLayoutText },
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(0, 0, 0, 130),
            };
        }

        /// <summary>
        /// Builds the whole page once the local soundfont list is available: path field, download
        /// button and list in row 1, and back, title and Done controls in row 0.
        /// </summary>
        private async void initListView()
        {
            Button btnDownload = new Button
            {
                Text = translateExt.transltR("Download Soundfonts"),
                HorizontalOptions = LayoutOptions.Start,
                BackgroundColor = BUTTONS_COLOR,
                TextColor = Color.White,
                WidthRequest = 250,
                HeightRequest = 50,
                Margin = new Thickness(0,0,10,0),
                FontFamily = "appfont",
            };

            // The page waits here; nothing is shown until the platform returns the current files.
            List<FilePickerResult> results = await fileManagerPlatform.getSoundfontsList();

            listView = new ListView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ItemsSource = results,
                ItemTemplate = new DataTemplate(() =>
                {
                    Label lblName = new Label();
                    // Binding to "." shows each FilePickerResult through its string form.
                    lblName.SetBinding(Label.TextProperty, ".");
                    lblName.TextColor = Color.Black;
                    lblName.FontFamily = "appfont";

                    var cell = new CustomViewCell();

                    var viewCell = cell;

                    StackLayout actionsLayout = new StackLayout
                    {
                        Padding = new Thickness(0, 5, 0, 5),
                        Orientation = StackOrientation.Horizontal,
                        Children = {
                        new StackLayout{
                            VerticalOptions = LayoutOptions.Center,
                            Spacing = 0,
                            Children = { lblName },
                        },
                    }
                    };

                    viewCell.View = actionsLayout;
                    cell.SelectedBackgroundColor = Color.Black;

                    return cell;
                }),
                BackgroundColor = Color.FromRgb(246, 246, 246),
            };

            StackLayout stackLayoutLocal = new StackLayout
            {
                Children = { btnDownload },
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                BackgroundColor = Color.FromRgb(246, 246, 246),
            };

            Label path = new Label
            {
                Text = "  SF2 " + translateExt.transltR("Path"),
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.Black,
                FontFamily = "appfont",
                BackgroundColor = Color.FromRgb(246, 246, 246),
            };

            txtPath = new Entry
            {
                Text = getPath(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                TextColor = Color.Black,
                FontFamily = "appfont",
            };

            txtPath.TextChanged += Entry_TextChanged;

            StackLayout stackLayoutPath = new StackLayout
            {
                Children = { txtPath },
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
            };

            StackLayout downloadPage = new StackLayout
            {
                Children = { path, stackLayoutPath, stackLayoutLocal, listView },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgb(246, 246, 246),
            };

            layoutContent = new Grid
            {
                BackgroundColor = Color.FromRgb(246, 246, 246),
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(50) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                },
            };

            var topBarLayout = new Grid
            {
                BackgroundColor = Color.White,
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width=new GridLength(120)},
                    new ColumnDefinition {Width=new GridLength(1,GridUnitType.Star)},
                    new ColumnDefinition {Width=new GridLength(120)},
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            Image iconBack = new Image
            {
                Source = "back.png",
                HorizontalOptions = LayoutOptions.Start,
            };

            var tapGPBack = new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    this.backEvent();
                }),
                NumberOfTapsRequired = 1,
            };

            iconBack.GestureRecognizers.Add(tapGPBack);

            var midLabel = new Label { Text = translateExt.transltR("Check Soundfonts"), HorizontalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.FillAndExpand, };

            var actionLabel = new Label
            {
                Text = translateExt.transltR("Done"),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.FromRgb(145, 186, 82),
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 0, 15, 0),
                Padding = new Thickness(12, 12, 12, 12),
            };

            var tapGPAction = new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    this.doneEvent();
                }),
                NumberOfTapsRequired = 1,
            };

            actionLabel.GestureRecognizers.Add(tapGPAction);

            Grid.SetColumn(iconBack, 0);
            Grid.SetColumn(midLabel, 1);
            Grid.SetColumn(actionLabel, 2);

            topBarLayout.Children.Add(iconBack);
            topBarLayout.Children.Add(midLabel);
            topBarLayout.Children.Add(actionLabel);

            Grid.SetRow(topBarLayout, 0);
            Grid.SetRow(downloadPage, 1);

            layoutContent.Children.Add(topBarLayout);
            layoutContent.Children.Add(downloadPage);

            this.Content = layoutContent;

            // Attached last, after Content is set; downloadFiles is async void, so the handler
            // returns at once.
            btnDownload.Clicked += async (s, e) =>
            {
               downloadFiles(); 
            };
        }

        /// <summary>
        /// Closes the modal without reloading soundfonts.
        /// </summary>
        private void backEvent() {
             Navigation.PopModalAsync();
        }

        /// <summary>
        /// Shows the overlay without a Cancel button, reloads soundfonts only when the manager
        /// holds no SF2 files, then hides the overlay and pops the modal.
        /// </summary>
        private async void doneEvent() {
            if(!isDonePressed) {
                isDonePressed = true;
                showLoadingDialog(false);
                if(soundfontManager.Sf2File.Count == 0) {
                    soundfontManager.unloadSoundfonts();
                    await soundfontManager.loadSoundfonts();
                }
                hideLoadingDialog();
                await Navigation.PopModalAsync();
            }
        }

        /// <summary>
        /// Downloads every listed remote file that is not already local, updating the overlay
        /// before each file and refreshing the list after each one. Any exception ends the run and
        /// hides the overlay.
        /// </summary>
        private async void downloadFiles()
        {
            try
            {
                showLoadingDialog(true);
                // Clears any earlier cancel so a previous Cancel does not stop this run at its
                // first file.
                fileManagerPlatform.setCancel(false);
                sf2Files = await querySoundfontsToDownload();

                List<FilePickerResult> results = await fileManagerPlatform.getSoundfontsList();
                // Removes remote names that match a local FileName exactly, so existing files are
                // not fetched again.
                foreach (FilePickerResult result in results)
                {
                    for(int i = 0; i < sf2Files.Count; i++)
                    {
                        if (sf2Files[i].Equals(result.FileName)){
                            sf2Files.RemoveAt(i);
                        }
                    }
                }

                int sf2FilesCount = 0;
                foreach (String sf2File in sf2Files)
                {
                    // Shows the share finished before the current file: with 4 files, the second
                    // iteration has count 1, giving 100 / 4 = 25 and "25%" beside "File: 1/4".
                    progressVal = ((int)(sf2FilesCount * 100) / sf2Files.Count);
                    lblTitle.Text = translateExt.transltR("Progress") + ": " + progressVal + "%";
                    lblSoundfonts.Text = sf2File;
                    lblTotalFiles.Text = translateExt.transltR("File") + ": " + sf2FilesCount + "/" + sf2Files.Count;
                    byte[] sf2 = await fileManagerPlatform.downloadSoundfontsToDownload(sf2File);
                    // Checked after the download returns, so the bytes of the file in progress are
                    // dropped unsaved when Cancel was pressed during it.
                    if (fileManagerPlatform.isCancel()){
                        break;
                    }
                    // A failed download (null) is not saved, so it leaves no empty file behind.
                    if (sf2 != null)
                    {
                        await fileManagerPlatform.saveFileOnSoundfontsDirectory(sf2File, sf2);
                    }

                    sf2FilesCount++;
                    // Reloads the list from disk after each file, so saved files show up while the
                    // rest are still downloading.
                    List<FilePickerResult> resultsUpdate = await fileManagerPlatform.getSoundfontsList();
                    listView.ItemsSource = resultsUpdate;
                }
                // Reached after the last file or after a cancel break; either way the overlay is
                // removed.
                hideLoadingDialog();
            }
            catch (Exception e)
            {
                hideLoadingDialog();
            }
        }

        /// <summary>
        /// Must run before hideLoadingDialog, because the overlay and spinner fields it fills are
        /// the ones the hide step uses. The labels start blank apart from the "Loading" text until
        /// the download loop fills them.
        /// </summary>
        private void showLoadingDialog(bool showCancelButton)
        {
            loadLayoutLoading(showCancelButton);
            activityIndicator.IsRunning = true;
            activityIndicator.IsVisible = true;
            if (showCancelButton)
            {
                // The overlay goes in row 1 only, leaving the top bar uncovered.
                Grid.SetRow(stackLayoutLoad, 1);
                layoutContent.Children.Add(stackLayoutLoad);
            }
            else
            {
                Grid.SetRow(stackLayoutLoad, 1);
                layoutContent.Children.Add(stackLayoutLoad);
            }
            lblTitle.Text = "";
            lblSoundfonts.Text = "";
            lblTotalFiles.Text = translateExt.transltR("Loading");
        }

        private void hideLoadingDialog()
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
            // Removes only the current overlay instance; an overlay replaced by a later show call
            // is no longer referenced here.
            layoutContent.Children.Remove(stackLayoutLoad);
        }

        /// <summary>
        /// Puts the platform path back after any edit, so the field shows the location and typed
        /// changes do not persist.
        /// </summary>
        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            txtPath.Text = getPath();
        }

        private String getPath()
        {
            return fileManagerPlatform.getSoundfontsPath();
        }

        /// <summary>
        /// Reads the remote list.html line by line, strips "&lt;br&gt;" from each line, and keeps
        /// only plain names ending in .sf2, .dls or .txt. For example, "piano.sf2&lt;br&gt;"
        /// becomes "piano.sf2" and is kept, while "../piano.sf2" and "Piano.SF2" are rejected
        /// because the suffix test is case-sensitive. A request failure that raises
        /// HttpRequestException yields an empty list, so the download loop does nothing.
        /// </summary>
        private async System.Threading.Tasks.Task<List<string>> querySoundfontsToDownload()
        {
            try
            {
                List<string> soundfontsFiles = new List<string>();

                string stringMusicXML = await getSoundfontsToDownload(fileManagerPlatform.getSoundfontsURL() + "list.html");
                StringReader reader = new StringReader(stringMusicXML);

                String fileName;
                while ((fileName = reader.ReadLine()) != null)
                {
                    fileName = fileName.Replace("<br>", "");
                    if (!isPlainFileName(fileName))
                    {
                        continue;
                    }
                    if (fileName.EndsWith(".sf2") || fileName.EndsWith(".dls") || fileName.EndsWith(".txt"))
                    {
                        soundfontsFiles.Add(fileName.ToString());
                    }
                }
                return soundfontsFiles;
            }
            catch (HttpRequestException ex)
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Accepts a name only if it is non-empty, has no slash or backslash, is not "." or "..",
        /// and is unchanged by Path.GetFileName. Names that pass are used directly as remote file
        /// names and as save names in the soundfonts directory.
        /// </summary>
        private static bool isPlainFileName(string fileName)
        {
            return fileName.Length > 0
                && fileName.IndexOf('/') < 0
                && fileName.IndexOf('\\') < 0
                && fileName != "."
                && fileName != ".."
                && Path.GetFileName(fileName) == fileName;
        }

        /// <summary>
        /// Creates a new HttpClient for each call and returns the body text on a success status.
        /// Any other status returns null, and transport errors propagate to the caller.
        /// </summary>
        public async System.Threading.Tasks.Task<String> getSoundfontsToDownload(string url)
        {
            HttpClient client = new HttpClient();
            var response = await client.GetAsync(new Uri(url));

            if (response.IsSuccessStatusCode)
            {
                string content = await response.Content.ReadAsStringAsync();
                return content;
            }
            else
            {
                return null;
            }
        }
    }
}
