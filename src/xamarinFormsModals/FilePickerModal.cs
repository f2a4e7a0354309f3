/*
 * Presents a workspace browser page that works in two modes, chosen by whether the shared
 * FilePickerResult already has a FileName: with no name the user picks an existing file, and with
 * a name the user picks a folder and saves under that name. The constructor fixes the root path
 * and its separator, then fillFiles builds the whole page from getFileList, which asks
 * FileManagerPlatform for the current folder's subfolders and files. Item taps either change
 * filePath and rebuild the page, or write the choice into pickerResult and close it. The isClosed
 * flag is shared by the back and save paths so the page is removed from navigation at most once.
 */
using WelteRix.utilities;
using WelteRix.xamarinFormsCustomComponents;
using WelteRix.xamarinFormsDrawingSkia;
using LocalizationDemo;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace WelteRix.xamarinFormsModals
{
    class FilePickerModal : ContentPage
    {
        /// <summary>
        /// These icon names also act as type tags: isFolder decides whether an item is a folder
        /// purely by comparing its Picture with FOLDER_IMAGE or BACK_IMAGE.
        /// </summary>
        public static string FORTE_FILE_IMAGE = "fnfm_format.png";
        public static string MIDI_FILE_IMAGE = "midi_format.png";
        public static string XML_FILE_IMAGE = "xml_format.png";
        public static string PDF_FILE_IMAGE = "pdf_format.png";
        public static string WAV_FILE_IMAGE = "wav_format.png";
        public static string SF2_FILE_IMAGE = "sf2_format.png";
        public static string PELRIRA_FILE_IMAGE = "new_doc1.png";
        public static string FOLDER_IMAGE = "folder_icon.png";
        public static string BACK_IMAGE = "atras.png";

        private Grid gridContent;
        private Color BUTTONS_COLOR = Color.FromRgb(145, 186, 82);
        private ListView listViewFiles;
        private Entry lblStoragePath;
        /// <summary>
        /// The folder being listed; it always ends with Slash, so a file or folder name can be
        /// appended directly.
        /// </summary>
        private string filePath;
        /// <summary>
        /// The workspace root; navigation back never goes above it, and the back row appears only
        /// when filePath differs from it.
        /// </summary>
        private string startPath;
        private string Slash;

        private FileManagerPlatform FileManagerPlatform = new FileManagerPlatform();
        private TranslateExtension translateExt = new TranslateExtension();

        private FilePickerResult pickerResult;
        /// <summary>
        /// Set once the page has started closing, so further back taps or saves cannot remove
        /// another page.
        /// </summary>
        bool isClosed=false;

        private PELRIRAInterfaceBuilder pelriraInterfaceBuilder = new PELRIRAInterfaceBuilder();
        /// <summary>
        /// The order matters: the separator is read from the raw workspace path before it is
        /// appended, and startPath must carry the trailing separator so it compares equal to
        /// filePath at the root. For example, "/data/ws" gives Slash "/", and both paths become
        /// "/data/ws/".
        /// </summary>
        public FilePickerModal(FilePickerResult pickerResult)
        {
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                this.Padding = new Thickness(0, 20, 0, 0);
            }
            NavigationPage.SetHasNavigationBar(this, false);
            this.pickerResult = pickerResult;

            filePath = FileManagerPlatform.getWorkspacePath();
            Slash = getSlash(filePath);
            filePath += Slash;
            startPath = filePath;

            fillFiles();
        }

        /// <summary>
        /// Rebuilds every control and replaces the page Content on each call; it runs from the
        /// constructor and again after each folder change, so per-folder state lives only in
        /// filePath and no controls are reused.
        /// </summary>
        private async void fillFiles()
        {
            string labelWorkspace = translateExt.transltR("Workspace");

            Label header = new Label
            {
                Text = labelWorkspace,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontFamily = "appfont",
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                BackgroundColor=Color.White
            };

            Image BackImage = new Image
            {
                Source = "back.png",
                HorizontalOptions = LayoutOptions.Start,
                BackgroundColor = Color.Transparent,
                WidthRequest = 55,
                HeightRequest = 55
            };

            TapGestureRecognizer backEv = new TapGestureRecognizer
            {
                Command = new Command(() => backPressedEv()),
                NumberOfTapsRequired = 1
            };
            BackImage.GestureRecognizers.Add(backEv);

            Button buttonSave = new Button
            {
                Text = translateExt.transltR("Save"),
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.White,
                BackgroundColor = BUTTONS_COLOR,
                Margin = new Thickness(0, 0, 15, 0),
                Padding=new Thickness(10,10,10,19)
            };

            // The page stays open while saveFileOnDirectory awaits a possible overwrite prompt.
            buttonSave.Clicked += async (object sender, System.EventArgs args) =>
            {
                 await saveFileOnDirectory();
            };

            StackLayout LayoutTexto = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            StackLayout lyChooseDir = new StackLayout
            {
                Children =
                {
                    BackImage,
                    LayoutTexto,
                    buttonSave
                },
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };

            Label lblFileName = new Label
            {
                Text = pickerResult.FileName,
                FontSize = 18,
                TextColor = Color.Gray,
                Margin = new Thickness(15, 0, 0, 0)
            };

            // A null FileName means open mode: there is nothing to save, so the Save button and
            // name label are hidden and a file tap completes the pick instead.
            if(pickerResult.FileName==null)
            {
                buttonSave.IsVisible = false;
                lblFileName.IsVisible = false;
            }

            // An Entry shows the current folder's full path.
            lblStoragePath = new Entry()
            {
                Text = filePath,
                FontSize = 12,
                BackgroundColor = Color.White,
                TextColor = Color.Black
            };
            Color forteColor = Color.FromRgb(210, 230, 210);
            
            // PELRIRA builds use their own highlight color for selected rows.
            if (Constants.VERSION == Constants.PELRIRA_VERSION)
            {
                forteColor = pelriraInterfaceBuilder.getPELRIRAColor();
            }

            // The listing is awaited before the ListView is built, so Content is replaced only
            // after the folder has been read.
            listViewFiles = new ListView
            {
                ItemsSource = await getFileList(),
                ItemTemplate = new DataTemplate(() =>
                {
                    Label lbl = new Label();
                    lbl.SetBinding(Label.TextProperty, "Name");
                    lbl.FontFamily = "appfont";
                    lbl.TextColor = Color.Black;

                    Image image = new Image();
                    image.SetBinding(Image.SourceProperty, "Picture");
                    image.WidthRequest = 36;
                    
                    CustomViewCell viewCell = new CustomViewCell();
                    viewCell.View = new StackLayout
                    {
                        Children =
                        {
                            image,
                            new StackLayout
                            {
                                Children =
                                {
                                    lbl
                                },
                                VerticalOptions = LayoutOptions.Center,
                                Spacing = 0
                            }
                        },
                        Orientation = StackOrientation.Horizontal,
                        Padding = new Thickness(0, 5)
                    };
                    // Every row uses the same highlight color, chosen once per rebuild above.
                    viewCell.SelectedBackgroundColor = forteColor;
                    return viewCell;
                })
            };

            listViewFiles.ItemSelected += OnItemSelected;
            listViewFiles.BackgroundColor = Color.White;


            StackLayout stackLayout = new StackLayout
            {
                Children =
                {
                    header,
                    lyChooseDir,
                    lblFileName,
                    lblStoragePath,
                    listViewFiles
                },
                BackgroundColor=Color.White,
                Spacing = 0
            };

            gridContent = new Grid()
            {
                Children =
                {
                    stackLayout
                },
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0
            };

            // Build the page.
            this.Content = gridContent;
        }
        

        /// <summary>
        /// Returns rows in display order: a back row first (only below the root), then subfolders,
        /// then files with a recognized extension. Folder FullNames end with Slash, so a tapped
        /// folder's FullName can become filePath unchanged.
        /// </summary>
        private async System.Threading.Tasks.Task<List<FileItem>> getFileList()
        {
            List<string> dirList = await FileManagerPlatform.getFolderList(filePath);

            List<FileItem> fileFormats = new List<FileItem>();

            if (!startPath.Equals(filePath))
            {
                // Its FullName is just the current folder; OnItemSelected sees BACK_IMAGE and
                // replaces it with backPath() before rebuilding.
                FileItem backItem = new FileItem(filePath, "", BACK_IMAGE, true);
                fileFormats.Add(backItem);
            }

            foreach (string dir in dirList)
            {
                string dirPath = filePath + dir + Slash;
                FileItem item = new FileItem(dirPath, dir, FOLDER_IMAGE, true);
                fileFormats.Add(item);
            }

            List<string> fileList = await FileManagerPlatform.getFileList(filePath);

            foreach (string file in fileList)
            {
                string icon = getIcon(file);

                // Files whose extension getIcon does not recognize are left out of the list
                // entirely.
                if (icon != null)
                {
                    FileItem item = new FileItem(filePath + file, file, icon, true);
                    fileFormats.Add(item);
                }
            }

            return fileFormats;
        }

        /// <summary>
        /// Case-sensitive suffix checks, in order, with the first match returning; "song.mid" gives
        /// MIDI_FILE_IMAGE, while "SONG.MID" gives null and that file is not listed.
        /// </summary>
        private string getIcon(string fileName)
        {
            if(fileName.EndsWith(".fnfm"))
                return FORTE_FILE_IMAGE;
            if (fileName.EndsWith(".xml") || fileName.EndsWith(".musicxml") || fileName.EndsWith(".mxl"))
                return XML_FILE_IMAGE;
            if (fileName.EndsWith(".mid") || fileName.EndsWith(".midi") || fileName.EndsWith(".kar"))
                return MIDI_FILE_IMAGE;
            if (fileName.EndsWith(".pelrira"))
                return PELRIRA_FILE_IMAGE;
            if (fileName.EndsWith(".wav"))
                return WAV_FILE_IMAGE;
            if (fileName.EndsWith(".pdf"))
                return PDF_FILE_IMAGE;
            if (fileName.EndsWith(".sf2"))
                return SF2_FILE_IMAGE;

            return null;
        }

        /// <summary>
        /// Row model for the ListView; the item template binds Name to the label and Picture to the
        /// icon, and FullName is the path used on selection.
        /// </summary>
        public class FileItem
        {
            public FileItem(string fullName, string name, string picture, bool IsResource)
            {
                Name = name;
                Picture = picture;
                FullName = fullName;
                this.IsResource = IsResource;
            }

            public string Name { get; private set; }
            public string FullName { get; private set; }
            public string Picture { get; private set; }
            public bool IsResource { get; private set; }
        }

        private void backPressedEv()
        {
            backPressed();

        }

        /// <summary>
        /// Removes whichever page is last on the navigation stack; the isClosed check turns
        /// repeated taps into no-ops.
        /// </summary>
        private void backPressed()
        {
            if (!isClosed)
            {
                isClosed = true;
                var lastPage = Navigation.NavigationStack.Last();
                Navigation.RemovePage(lastPage);
            }
        }

        /// <summary>
        /// Folder and back rows change filePath and rebuild the page. A file row completes the pick
        /// only in open mode.
        /// </summary>
        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            FileItem item = (FileItem)e.SelectedItem;
            if (item != null)
            {
                if (isFolder(item))
                {
                    filePath = item.FullName;
                    if (item.Picture.Equals(BACK_IMAGE))
                    {
                        filePath = backPath();
                    }
                    fillFiles();
                }
                else
                {
                    // In save mode, pickerResult already has a FileName, so tapping a file does
                    // nothing; saving goes through the Save button.
                    if (pickerResult.FileName == null)
                    {
                        pickerResult.FilePath = item.FullName;
                        pickerResult.FileName = item.Name;
                        backPressedEv();
                    }
                }
            }
        }

        /// <summary>
        /// Drops the trailing separator, then cuts after the previous one. For example, with
        /// "/data/ws/a/b/" this gives "/data/ws/a/b", the last "/" is at index 10, and the result
        /// is "/data/ws/a/". A result shorter than startPath is clamped back to the root.
        /// </summary>
        private string backPath()
        {
            string parentPath = filePath.Substring(0, filePath.Length - 1);
            int lastIndexSlash = parentPath.LastIndexOf(Slash);
            if (lastIndexSlash >= 0)
            {
                parentPath = parentPath.Substring(0, lastIndexSlash + 1);
                if (parentPath.Length < startPath.Length)
                {
                    parentPath = startPath;
                }
            }
            return parentPath;
        }

        /// <summary>
        /// Returns the first "/" in the path, or the first "\" if there is no "/". For example,
        /// "C:\ws" gives "\".
        /// </summary>
        private string getSlash(string filePath)
        {
            int indexOfSlash = filePath.IndexOf("/");
            if (indexOfSlash < 0)
                indexOfSlash = filePath.IndexOf("\\");

            return filePath.Substring(indexOfSlash, 1);
        }

        private bool isFolder(FileItem item)
        {
            if (item.Picture.Equals(FOLDER_IMAGE) || item.Picture.Equals(BACK_IMAGE))
                return true;
            return false;
        }

        /// <summary>
        /// Saves to the current folder plus the preset FileName. If that path already exists, the
        /// user must confirm with Yes; No leaves the page open on the same folder.
        /// </summary>
        private async System.Threading.Tasks.Task saveFileOnDirectory()
        {
            if (!isClosed)
            {
                string filePathName = filePath + pickerResult.FileName;
                bool isSave = true;
                if (await FileManagerPlatform.existFilePathOnDevice(filePathName))
                    isSave = await DisplayAlert(translateExt.transltR("Save"), translateExt.transltR("FileAlreadyExist"), translateExt.transltR("Yes"), translateExt.transltR("No"));

                if (isSave)
                {
                    saveAndExit(filePathName);
                }
            }
        }

        /// <summary>
        /// FilePath is written before the pop so the caller can read the chosen target from
        /// pickerResult. Setting isClosed first stops the back handler from removing a second page.
        /// </summary>
        private async void saveAndExit(string filePathName)
        {
            pickerResult.FilePath = filePathName;
            isClosed = true;
            await Navigation.PopAsync();
        }
    }
}
