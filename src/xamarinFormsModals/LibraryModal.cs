/*
 * Builds a page that lists music score files embedded as resources in this assembly, plus the
 * user's favorites outside the PELRIRA build, and returns the chosen file to the caller. The
 * constructor starts fillFiles, which awaits getFileList and then puts a header, a back image and
 * the list view into the page content. Picking a row runs openScorePage. It reads the file's bytes
 * from the embedded resource or from the library folder, writes data, name and path into the
 * FilePickerResult given to the constructor, and removes the top page from the navigation stack.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using System.Linq;
using WelteRix.utilities;
using WelteRix.xamarinFormsDrawingSkia;
using System.Reflection;
using System.IO;
using System.IO.Compression;
using WelteRix.xamarinFormsCustomComponents;
using LocalizationDemo;

namespace WelteRix.xamarinFormsModals
{
    class LibraryModal : ContentPage
    {
        /// <summary>
        /// These image file names fill each FileItem's Picture, and isFolder compares Picture
        /// against FOLDER_IMAGE and BACK_IMAGE to tell folder rows from file rows.
        /// </summary>
        public static string FORTE_FILE_IMAGE = "forte_file.png";
        public static string MIDI_FILE_IMAGE = "midi_file.png";
        public static string XML_FILE_IMAGE = "musicxml_file.png";
        public static string PELRIRA_FILE_IMAGE = "new_doc1.png";
        public static string FOLDER_IMAGE = "folder_icon.png";
        public static string BACK_IMAGE = "atras.png";

        private List<FileItem> filesList = new List<FileItem>();
        private MainScreen mainScreen;
        private Grid gridContent;
        private ListView listViewFiles;
        /// <summary>
        /// Supplied by the caller. openScorePage fills it with the selected file, which is how this
        /// page hands its result back.
        /// </summary>
        private FilePickerResult pickerResult;
        /// <summary>
        /// The field shares its type's name. It supplies the favorites list and reads favorite
        /// files that are not embedded resources.
        /// </summary>
        FileManagerPlatform FileManagerPlatform = new FileManagerPlatform();

        TranslateExtension translateExt = new TranslateExtension();

        PELRIRAInterfaceBuilder pelriraInterfaceBuilder = new PELRIRAInterfaceBuilder();

        public LibraryModal(MainScreen mainScreen, FilePickerResult pickerResult)
        {
            //For IOS
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                Padding = new Thickness(0, 20, 0, 0);
            }

            NavigationPage.SetHasNavigationBar(this, false);
            this.pickerResult = pickerResult;
            this.mainScreen = mainScreen;
            BackgroundColor = Color.White;
            // fillFiles is async void, so the constructor returns before the list exists and the
            // page has no Content until getFileList completes.
            fillFiles();
        }

        /// <summary>
        /// Rebuilds the whole page: a localized header, a tappable back image and a list view of
        /// FileItem rows bound to Name and Picture. Its result is assigned to Content at the end.
        /// </summary>
        private async void fillFiles()
        {
            var localLibraryTitle = translateExt.transltR("Local Library");

            Label header = new Label
            {
                Text = localLibraryTitle,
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
            // An Image has no click event, so a single-tap gesture recognizer runs backPressed.
            var tapGestureRecognizer = new TapGestureRecognizer()
            {
                Command = new Command(() => backPressed()),
                NumberOfTapsRequired = 1
            };

            btnBack.GestureRecognizers.Add(tapGestureRecognizer);

            // Default background for a selected row. The cell template lambda captures it, so
            // every row created later uses the value chosen here.
            Color forteColor = Color.FromRgb(210, 230, 210);

            // The PELRIRA build uses its own selection highlight color in place of the default green.
            if (Constants.VERSION == Constants.PELRIRA_VERSION)
            {
                forteColor = pelriraInterfaceBuilder.getPELRIRAColor();
            }

            // getFileList is awaited inside the initializer, so the ListView is only constructed
            // after resources and favorites have been gathered.
            this.listViewFiles = new ListView()
            {
                ItemsSource = await getFileList(),
                ItemTemplate = new DataTemplate(() =>
                {
                    //item 1 
                    Label nameLabel = new Label();
                    // Binds to FileItem.Name, the display name with extension and namespace
                    // removed.
                    nameLabel.SetBinding(Label.TextProperty, "Name");
                    nameLabel.FontFamily = "appfont";
                    nameLabel.TextColor = Color.Black;

                    //item 4 
                    Image picture = new Image();
                    // Picture holds an image file name such as MIDI_FILE_IMAGE, which Image.Source
                    // resolves as a file source.
                    picture.SetBinding(Image.SourceProperty, "Picture");
                    picture.WidthRequest = 36;

                    CustomViewCell customViewCell = new CustomViewCell();
                    customViewCell.View = new StackLayout
                    {
                        Padding = new Thickness(0, 5),
                        Orientation = StackOrientation.Horizontal,
                        Children = { picture, new StackLayout {
                                    VerticalOptions= LayoutOptions.Center,
                                    Spacing= 0,
                                    Children = {
                                        nameLabel
                                    }
                                } },
                    };
                    customViewCell.SelectedBackgroundColor = forteColor;
                    return customViewCell;
                })
            };
            listViewFiles.BackgroundColor = Color.White;

            // Selecting a row opens it. Clearing the selection also raises this event, with a null
            // item.
            listViewFiles.ItemSelected += new EventHandler<SelectedItemChangedEventArgs>(OnItemSelected);

            var content = new StackLayout
            {
                Children = { header, btnBack, listViewFiles },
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

        /// <summary>
        /// Non-PELRIRA builds list fnfm, MIDI and MusicXML resources plus favorites; the PELRIRA build
        /// lists only .pelrira resources and no favorites.
        /// </summary>
        private async Task<List<FileItem>> getFileList()
        {
            // Resources are read from the assembly that defines this class.
            var assembly = typeof(LibraryModal).GetTypeInfo().Assembly;
            // find all resource names of forte and midi
            string[] forteFiles = GetEmbeddedResourceStream(assembly, ".fnfm");
            // ".mid" does not match names ending in ".midi", so the separate ".midi" query adds no
            // duplicates. The same holds for ".xml" and ".musicxml". Matching ignores case.
            string[] midiFiles = GetEmbeddedResourceStream(assembly, ".mid");
            string[] midiFiles1 = GetEmbeddedResourceStream(assembly, ".midi");
            string[] xmlFiles = GetEmbeddedResourceStream(assembly, ".xml");
            string[] xmlFiles1 = GetEmbeddedResourceStream(assembly, ".mxl");
            string[] xmlFiles2 = GetEmbeddedResourceStream(assembly, ".musicxml");
            string[] pelriraFiles = GetEmbeddedResourceStream(assembly, ".pelrira");

            List<FileItem> fileFormats = new List<FileItem>();
            // Only the non-PELRIRA build merges favorites into the list.
            if (Constants.VERSION != Constants.PELRIRA_VERSION)
            {
                foreach (string forteFile in forteFiles)
                {
                    fileFormats.Add(new FileItem(forteFile,
                       getFileName(forteFile), FORTE_FILE_IMAGE));
                }

                foreach (string midiFile in midiFiles)
                {
                    fileFormats.Add(new FileItem(midiFile,
                       getFileName(midiFile), MIDI_FILE_IMAGE));
                }

                foreach (string midiFile in midiFiles1)
                {
                    fileFormats.Add(new FileItem(midiFile,
                      getFileName(midiFile), MIDI_FILE_IMAGE));
                }

                foreach (string xmlFile in xmlFiles)
                {
                    fileFormats.Add(new FileItem(xmlFile,
                     getFileName(xmlFile), XML_FILE_IMAGE));
                }

                foreach (string xmlFile in xmlFiles1)
                {
                    fileFormats.Add(new FileItem(xmlFile,
                     getFileName(xmlFile), XML_FILE_IMAGE));
                }

                foreach (string xmlFile in xmlFiles2)
                {
                    fileFormats.Add(new FileItem(xmlFile,
                     getFileName(xmlFile), XML_FILE_IMAGE));
                }
                // Each favorite first removes resource rows with the same name and is then
                // appended with an icon chosen by its extension.
                var favoriteFiles = await FileManagerPlatform.getFavoriteList();
                foreach (string favoriteFile in favoriteFiles)
                {
                    // remove the same favorite file in resource list  
                    for (int i = 0; i < fileFormats.Count; i++)
                    {
                        // Only ".fnfm" is stripped before comparing. A favorite "song.fnfm"
                        // removes every listed item whose Name is "song", whatever that item's
                        // type.
                        if (fileFormats[i].Name.Equals(favoriteFile.Replace(".fnfm", "")))
                        {
                            fileFormats.RemoveAt(i);
                            // Stepping back after RemoveAt keeps the element that slid into slot i
                            // from being skipped.
                            i--;
                        }
                    }
                    var image = (string)null;
                    // The checks run in sequence, so a later match would override an earlier one.
                    // ".kar" is recognized for favorites only.
                    if (favoriteFile.EndsWith(".mid") || favoriteFile.EndsWith(".midi") || favoriteFile.EndsWith(".kar"))
                    {
                        image = MIDI_FILE_IMAGE;
                    }
                    if (favoriteFile.EndsWith(".fnfm"))
                    {
                        image = FORTE_FILE_IMAGE;
                    }
                    if (favoriteFile.EndsWith(".xml") || favoriteFile.EndsWith(".mxl") || favoriteFile.EndsWith(".musicxml"))
                    {
                        image = XML_FILE_IMAGE;
                    }
                    // Favorites whose extension matches none of the checks get no icon and are
                    // left out.
                    if (image != null)
                    {
                        // exclude another type of file in the list 
                        fileFormats.Add(new FileItem(favoriteFile,
                    getFileName(favoriteFile), image));
                    }
                }
            }
            else
            {
                // The PELRIRA build lists only .pelrira resources.
                foreach (string pelriraFile in pelriraFiles)
                {
                    fileFormats.Add(new FileItem(pelriraFile,
                       getFileName(pelriraFile), PELRIRA_FILE_IMAGE));
                }
            }

            return fileFormats;
        }

        /// <summary>
        /// Strips the extension and then everything up to the last remaining dot.
        /// "App.Res.song.fnfm" becomes "App.Res.song" and then "song". For a favorite "song.fnfm"
        /// the second search finds no dot, so Substring(0) keeps "song". The name must contain at
        /// least one dot.
        /// </summary>
        private string getFileName(string resourceName)
        {
            // remove last format (fnfm .mid .midi)
            int dotIndex = resourceName.LastIndexOf(".");
            resourceName = resourceName.Substring(0, dotIndex);
            // remove namespace
            dotIndex = resourceName.LastIndexOf(".");
            resourceName = resourceName.Substring(dotIndex + 1);
            return resourceName;
        }

        private string[] GetEmbeddedResourceStream(Assembly assembly, string resourceFileName)
        {
            var resourceNames = assembly.GetManifestResourceNames();
            // Returns full manifest resource names that end with the given suffix, matched without
            // regard to case.
            return resourceNames.Where(x => x.EndsWith(resourceFileName, StringComparison.OrdinalIgnoreCase)).ToArray();
        }

        private void backPressed()
        {
            // Removes whatever page is on top of the stack, which is this page as long as nothing
            // was pushed over it.
            Page page = this.Navigation.NavigationStack.Last();
            this.Navigation.RemovePage(page);
        }

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = (FileItem)e.SelectedItem;

            //Open selected item
            if (item != null)
            {
                // Folder or back rows rebuild the page through fillFiles, and every other row is
                // opened as a score.
                if (isFolder(item))
                {
                    this.fillFiles();
                }
                else
                {
                    openScorePage(item);
                }
            }
        }

        private bool isFolder(FileItem item)
        {
            if (item.Picture.Equals(FOLDER_IMAGE) || item.Picture.Equals(BACK_IMAGE))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the resource named by FullName; favorites, which are not embedded resources (their
        /// stream is null), are read from the library folder.
        /// </summary>
        private async void openScorePage(FileItem item)
        {
            // setting fields
            // FileName
            int dotIndex = item.FullName.LastIndexOf(".");
            var assembly = typeof(LibraryModal).GetTypeInfo().Assembly;
            // A favorite is not a manifest resource, so its stream is null and its bytes come from
            // the library folder instead.
            Stream stream = assembly.GetManifestResourceStream(item.FullName);
            byte[] data = stream != null ? ReadFully(stream) : await FileManagerPlatform.openFileLibrary(item.FullName);
            pickerResult.Data = data;
            // Rebuilds "Name.ext" from the display name and the extension taken from FullName.
            // FullName "App.Res.song.mid" gives "song" + ".mid".
            pickerResult.FileName = item.Name + item.FullName.Substring(dotIndex);
            pickerResult.FilePath = item.FullName;
            // Pops this page only after pickerResult is filled, so the caller sees a complete
            // result.
            backPressed();
        }


        public byte[] ReadFully(Stream input)
        {
            // Copies the stream in 16 KB chunks until Read returns 0, then returns all the bytes
            // gathered.
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        // Used to show correctly on list view
        public class FileItem
        {
            /// <summary>
            /// FullName is the manifest resource name or the favorite's file name and is used to
            /// load the data. Name is what the row shows, and Picture is the icon file.
            /// </summary>
            public FileItem(string fullName, string name, string picture)
            {
                FullName = fullName;
                Name = name;
                Picture = picture;
            }

            public string Name { get; private set; }
            public string FullName { get; private set; }
            public string Picture { get; private set; }
        }
    }
}
