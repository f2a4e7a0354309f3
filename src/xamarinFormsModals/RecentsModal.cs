/*
 * Shows the recent files from RecentFileManager as rows of icon, name and path, and reports the
 * chosen entry to the caller. Selecting a row opens nothing itself. openRecentFileLocal copies the
 * entry's icon, name and path into the RecentFilePath object handed to the constructor, and the
 * top page of the navigation stack is then removed. The back image removes that page without
 * changing the shared object.
 */
using System;
using Xamarin.Forms;
using WelteRix.utilities;
using WelteRix.xamarinFormsDrawingSkia;
using WelteRix.xamarinFormsCustomComponents;
using System.Linq;
using LocalizationDemo;
using static WelteRix.xamarinFormsModals.LibraryModal;

namespace WelteRix.xamarinFormsModals
{
    class RecentsModal : ContentPage
    {
        private Grid gridContent;
        private RecentFileManager recentFileManager = new RecentFileManager();
        private ListView listViewFiles;
        private MainScreen mainScreen;
        /// <summary>
        /// Caller-owned object that receives the selected entry's fields. It is never replaced,
        /// only updated.
        /// </summary>
        private RecentFilePath recentFile1;
        TranslateExtension translateExt = new TranslateExtension();

        public RecentsModal(MainScreen mainScreen, RecentFilePath recentFile1)
        {
            //For IOS
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                Padding = new Thickness(0, 20, 0, 0);
            }

            NavigationPage.SetHasNavigationBar(this, false);
            this.recentFile1 = recentFile1;
            this.mainScreen = mainScreen;
            BackgroundColor = Color.White;
            // Unlike LibraryModal, the list is built synchronously, so Content is set before the
            // constructor returns.
            fillFiles();
        }

        private void fillFiles()
        {
            var recentTitle = translateExt.transltR("RecentFiles");

            Label header = new Label
            {
                Text = recentTitle,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                FontFamily = "appfont",
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
            };

            //Back 
            var btnBack = new Image
            {
                Source = "back.png",
                HorizontalOptions = LayoutOptions.Start,
                BackgroundColor = Color.Transparent,
                WidthRequest = 55,
                HeightRequest = 55
            };
            var tapGestureRecognizer = new TapGestureRecognizer()
            {
                Command = new Command(() => backPressedEv()),
                NumberOfTapsRequired = 1
            };

            btnBack.GestureRecognizers.Add(tapGestureRecognizer);

            
            Color forteColor = Color.FromRgb(210, 230, 210);

            // The items are RecentFilePath objects, whose FileName, FileIcon and FilePath
            // properties the template binds to.
            this.listViewFiles = new ListView()
            {
                ItemsSource = recentFileManager.getRecentFiles(),
                ItemTemplate = new DataTemplate(() =>
                {
                    //item1 
                    Label nameLabel = new Label();
                    nameLabel.SetBinding(Label.TextProperty, "FileName");
                    nameLabel.FontFamily = "appfont";
                    nameLabel.TextColor = Color.Black;

                    //item4 
                    Image picture = new Image();
                    picture.SetBinding(Image.SourceProperty, "FileIcon");
                    picture.WidthRequest = 36;
                    // Pins the icon to the top so it lines up with the file name when a long path
                    // wraps.
                    picture.VerticalOptions = LayoutOptions.Start;

                    //item5 
                    Label filePath = new Label();
                    filePath.SetBinding(Label.TextProperty, "FilePath");
                    filePath.FontFamily = "appfont";
                    filePath.FontSize = 10;
                    filePath.TextColor = Color.Gray;

                    //stacklayout1
                    StackLayout stackLayout = new StackLayout
                    {
                        Padding = new Thickness(0, 5),
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Center,
                        Children = { picture,
                           new StackLayout {
                               HorizontalOptions = LayoutOptions.FillAndExpand,
                               VerticalOptions = LayoutOptions.FillAndExpand,
                               Orientation = StackOrientation.Vertical,
                               Spacing = 0,
                               Children = {
                                    nameLabel,filePath
                               }
                           },
                        }
                    };

                    return new CustomViewCell
                    {
                        View = stackLayout,
                        SelectedBackgroundColor = forteColor
                    };
                })
            };

            listViewFiles.ItemSelected += new EventHandler<SelectedItemChangedEventArgs>(OnItemSelected);
            // Fixed height that leaves room for the name and the small gray path beneath it.
            listViewFiles.RowHeight = 100;
            listViewFiles.BackgroundColor = Color.White;

            var content = new StackLayout
            {
                Children = { header,btnBack ,listViewFiles },
                BackgroundColor = Color.Transparent
            };

            gridContent = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = {  content }
            };

            Content = gridContent;
        }

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared, and openRecent handles that
            // case.
            var item = (RecentFilePath)e.SelectedItem;

            openRecent(item);
        }

        private void backPressedEv()
        {
            Page page = this.Navigation.NavigationStack.Last();
            this.Navigation.RemovePage(page);
        }

        private void openRecent(RecentFilePath recentFile1)
        {
            if (recentFile1 != null)
            {
                openRecentFileLocal(recentFile1);
            }
            // The page is removed even when no entry was chosen.
            backPressedEv();
        }

        private void openRecentFileLocal(RecentFilePath recentFile1)
        {
            // The parameter shadows the field, so "this." marks the caller's object as the copy
            // target. Copying the fields, not the reference, is what makes the change visible to
            // the caller.
            this.recentFile1.FileIcon = recentFile1.FileIcon;
            this.recentFile1.FileName = recentFile1.FileName;
            this.recentFile1.FilePath = recentFile1.FilePath;
        }
    }
}
