/*
 * Handles two overlay dialogs on the score page: a lyric editor and an export dialog for saving or
 * sharing the score. Lyric text lives in three collections kept in the same order: the lyricsEntry
 * entries, the children of stkLayoutLyrics, and the lyrics strings. updateLyrics copies the
 * entries into lyrics before any hand-off to the score editor. showShareAlert adds an overlay to
 * btnContainer with a file-name entry, one radio image per format, and Share, Save and Cancel
 * buttons; the tapped image's position becomes indexChecked, which shareOrSaveFile uses to pick a
 * per-format routine that either writes to the cache and opens the share sheet or saves through
 * fileDirPicker. WAV export runs synthesis on a background task and sends progress and completion
 * back to the main thread, and exitAfterClose decides whether the page closes once the dialog
 * finishes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using WelteRix;
using WelteRix.Pickers.src;
using WelteRix.environmentModels;
using WelteRix.musicxmlUtilities;
using WelteRix.sf2.soundfontFormat.samples;
using WelteRix.utilities;
using WelteRix.viewers;
using LocalizationDemo;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using static WelteRix.viewers.ScoreViewer;

namespace WelteRix {

    public partial class ScoreScreen : ContentPage, ScoreUI {

        #region lyrics

        /// <summary>
        /// Copies the entry texts into lyrics and stores them in the score editor before moving the
        /// selection up, so typed text is kept when the selection changes.
        /// </summary>
        private void upLyric()
        {
            updateLyrics();
            scoreViewer.getScoreEditor().saveLyrics(lyrics);
            scoreViewer.getScoreEditor().upLyricSelect();
        }

        /// <summary>
        /// Same sync-and-save sequence as upLyric, then moves the lyric selection down.
        /// </summary>
        private void downLyric()
        {
            updateLyrics();
            scoreViewer.getScoreEditor().saveLyrics(lyrics);
            scoreViewer.getScoreEditor().downLyricSelect();
        }

        /// <summary>
        /// Removes the same index from all three parallel collections, so they must stay aligned.
        /// An entry not in lyricsEntry gives IndexOf -1, and RemoveAt(-1) throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void deleteLyric(Entry entry)
        {
            // Drops focus from the entry before its view is removed from the layout.
            entry.Unfocus();
            int index = lyricsEntry.IndexOf(entry);
            stkLayoutLyrics.Children.RemoveAt(index);
            lyricsEntry.RemoveAt(index);
            lyrics.RemoveAt(index);

        }

        /// <summary>
        /// Captures the current entry texts first so the appended empty string follows what the
        /// user has already typed.
        /// </summary>
        private async void addLyric()
        {
            updateLyrics();
            lyrics.Add("");
            await updateLyricsViews();
            // Focuses the last entry, which is the one for the newly appended empty lyric. Waits
            // 100 ms after the views update before asking for focus.
            if(lyricsEntry.Count > 0)
            {
                await Task.Delay(100);
                lyricsEntry[lyricsEntry.Count - 1].Focus();
            }
        }

        /// <summary>
        /// Hides the lyrics overlay, detaches it from btnContainer and clears the field. It then
        /// sets the editor tool back to NONE_INDEX and refreshes the editor button backgrounds.
        /// </summary>
        private void removeLyricsAlert()
        {
            stackLayoutLyrics.IsVisible = false;
            Grid btnContainer = this.FindByName<Grid>("btnContainer");
            btnContainer.Children.Remove(stackLayoutLyrics);
            stackLayoutLyrics = null;
            scoreViewer.setToolIndex(ScoreEditor.NONE_INDEX);
            updateBackgroundButtonsEditor();
        }

        /// <summary>
        /// The order matters: sync the entries, save them to the editor, then close. Closing first
        /// would leave nothing on screen to read the text from.
        /// </summary>
        private void saveLyrics()
        {
            updateLyrics();
            scoreViewer.getScoreEditor().saveLyrics(lyrics);
            removeLyricsAlert();
        }

        /// <summary>
        /// Builds a new list on each call instead of clearing the old one, so a list already passed
        /// to saveLyrics is not changed here. With no entries the result is an empty list.
        /// </summary>
        private void updateLyrics()
        {
            lyrics = new List<string>();
            for(int i=0;i<lyricsEntry.Count;i++)
            {
                lyrics.Add(lyricsEntry[i].Text);
            }
        }

        #endregion

        #region share_and_save

        /// <summary>
        /// indexChecked becomes the position of the tapped image in imageButtonsFileFormats, which
        /// is also the format index that shareOrSaveFile dispatches on. All images are repainted so
        /// exactly one shows as selected; for example, tapping the third image sets indexChecked to
        /// 2.
        /// </summary>
        private void checkRadioButtonSelected(Image imageRadioButton)
        {
            indexChecked = imageButtonsFileFormats.IndexOf(imageRadioButton);
            for( int i=0;i<imageButtonsFileFormats.Count;i++)
            {
                Image image = imageButtonsFileFormats[i];
                if (indexChecked == i)
                {
                    image.Source = RADIOBUTTON_SELECTED;
                }
                else
                {
                    image.Source = RADIOBUTTON_UNSELECTED;
                }
            }
        }

        /// <summary>
        /// exitAfterClose is stored on every call, even in the FORTE_READER_VERSION build, where
        /// getPremium runs instead of the dialog. The overlay is built only when stackLayoutShare
        /// is null, so calling this while the dialog is open does nothing.
        /// </summary>
        public void showShareAlert(bool showShare , bool exitAfterClose)
        {
            this.exitAfterClose = exitAfterClose;
            if (Constants.VERSION == Constants.FORTE_READER_VERSION)
            {
                getPremium();
               
            }
            else
            {
                if (stackLayoutShare == null)
                {
                    // Both lists are rebuilt on each opening. Their indexes match
                    // formatsExtensions and formatsIcons position for position.
                    imageButtonsFileFormats = new List<Image>();
                    radioButtonsFileFormats = new List<StackLayout>();
                    Grid btnContainer = this.FindByName<Grid>("btnContainer");

                    entryFileName = new Entry
                    {
                        HorizontalTextAlignment = TextAlignment.Center,
                        Margin = new Thickness(40, 10, 40, 0),
                        FontFamily = "appfont",
                        TextColor = Color.Black,
                        BackgroundColor = Color.White
                    };

                    // The name is shown without its extension; shareOrSaveFile adds the extension
                    // for the chosen format from formatsExtensionsSave.
                    entryFileName.Text = fileManager.removeFileExtension(fileName);

                    StackLayout stackLayoutFiles = new StackLayout()
                    {
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        Orientation = StackOrientation.Vertical,
                        Margin = new Thickness(40,5,40,0)
                    };

                    // Each format gets a radio image next to a column holding its upper-cased
                    // extension label and icon. Because imageRadioButton is declared inside the
                    // loop, each tap command captures its own image.
                    for (int i = 0; i < formatsExtensions.Length; i++)
                    {
                        Label lblExtension = new Label();
                        lblExtension.Text = formatsExtensions[i].ToUpper();
                        lblExtension.FontFamily = "appfont";
                        lblExtension.TextColor = Color.Black;

                        Image imageRadioButton = new Image();
                        imageRadioButton.Source = RADIOBUTTON_UNSELECTED;
                        imageRadioButton.WidthRequest = 20;
                        imageRadioButton.HeightRequest = 20;
                        TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer()
                        {
                            Command = new Command(() =>
                            {
                                checkRadioButtonSelected(imageRadioButton);
                            }),
                            NumberOfTapsRequired = 1
                        };
                        imageRadioButton.GestureRecognizers.Add(tapGestureRecognizer);

                        Image imageFile = new Image();
                        imageFile.Source = formatsIcons[i];
                        imageFile.WidthRequest = 40;
                        imageFile.HeightRequest = 40;

                        StackLayout stackLayoutFileExt = new StackLayout();
                        stackLayoutFileExt.Children.Add(lblExtension);
                        stackLayoutFileExt.Children.Add(imageFile);
                        stackLayoutFileExt.VerticalOptions = LayoutOptions.Start;
                        stackLayoutFileExt.HorizontalOptions = LayoutOptions.Start;
                        stackLayoutFileExt.Orientation = StackOrientation.Vertical;

                        StackLayout stackLayoutRadioFile = new StackLayout();
                        stackLayoutRadioFile.Children.Add(imageRadioButton);
                        stackLayoutRadioFile.Children.Add(stackLayoutFileExt);
                        stackLayoutRadioFile.VerticalOptions = LayoutOptions.Start;
                        stackLayoutRadioFile.HorizontalOptions = LayoutOptions.Start;
                        stackLayoutRadioFile.WidthRequest = 100;
                        stackLayoutRadioFile.Orientation = StackOrientation.Horizontal;

                        radioButtonsFileFormats.Add(stackLayoutRadioFile);

                        imageButtonsFileFormats.Add(imageRadioButton);
                    }


                    StackLayout stackLayoutFilesVertical1 = new StackLayout();
                    stackLayoutFilesVertical1.VerticalOptions = LayoutOptions.Center;
                    stackLayoutFilesVertical1.HorizontalOptions = LayoutOptions.Start;
                    stackLayoutFilesVertical1.Orientation = StackOrientation.Horizontal;
                    // Integer division splits the formats into two rows: six formats give rows of
                    // three and three, and five give two on top and three below.
                    for (int i = 0; i < radioButtonsFileFormats.Count / 2; i++)
                    {
                        stackLayoutFilesVertical1.Children.Add(radioButtonsFileFormats[i]);
                    }

                    stackLayoutFiles.Children.Add(stackLayoutFilesVertical1);

                    StackLayout stackLayoutFilesVertical2 = new StackLayout();
                    stackLayoutFilesVertical2.VerticalOptions = LayoutOptions.Center;
                    stackLayoutFilesVertical2.HorizontalOptions = LayoutOptions.Start;
                    stackLayoutFilesVertical2.Orientation = StackOrientation.Horizontal;

                    // When showShare is false the second row stays empty. Those formats are then
                    // not offered, although their radio images remain in imageButtonsFileFormats.
                    if (showShare)
                    {
                        for (int i = radioButtonsFileFormats.Count / 2; i < radioButtonsFileFormats.Count; i++)
                        {
                            stackLayoutFilesVertical2.Children.Add(radioButtonsFileFormats[i]);
                        }
                    }

                    stackLayoutFiles.Children.Add(stackLayoutFilesVertical2);

                    // Preselection runs only after every radio image exists. getSelectedFormat
                    // returns only 0, 1 or 2, so a later format is never preselected.
                    checkRadioButtonSelected(imageButtonsFileFormats[getSelectedFormat()]);

                    Button btnShare = new Button
                    {
                        Text = translateExt.transltR("Share"),
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.Center,
                        FontFamily = "appfont",
                        BackgroundColor = BUTTONS_COLOR,
                        TextColor = Color.White,
                        Padding = new Thickness(15, 8, 15, 8)
                    };

#pragma warning disable
                    // Share and Save call the same dispatcher and differ only in the share flag.
                    // Warnings are disabled around these handlers; the Cancel handler starts
                    // closeSaveDialog without awaiting it.
                    btnShare.Clicked += (sender, args) =>
                    {
                        shareOrSaveFile(true);
                    };

                    // In save-only mode the Share button is hidden while Save and Cancel remain.
                    btnShare.IsVisible = showShare;

                    Button btnSave = new Button
                    {
                        Text = translateExt.transltR("Save"),
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.Center,
                        FontFamily = "appfont",
                        BackgroundColor = BUTTONS_COLOR,
                        TextColor = Color.White,
                        Padding = new Thickness(15, 8, 15, 8)
                    };

                    btnSave.Clicked += (sender, args) =>
                    {
                        shareOrSaveFile(false);
                    };

                    Button btnCancel = new Button
                    {
                        Text = translateExt.transltR("Cancel"),
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.Center,
                        FontFamily = "appfont",
                        BackgroundColor = BUTTONS_COLOR,
                        TextColor = Color.White,
                        Padding = new Thickness(15, 8, 15, 8)
                    };

                    btnCancel.Clicked += (sender, args) =>
                    {
                        closeSaveDialog();
                    };
#pragma warning restore

                    StackLayout stackLayoutBtns = new StackLayout();
                    stackLayoutBtns.Children.Add(btnShare);
                    stackLayoutBtns.Children.Add(btnSave);
                    stackLayoutBtns.Children.Add(btnCancel);
                    stackLayoutBtns.VerticalOptions = LayoutOptions.Center;
                    stackLayoutBtns.HorizontalOptions = LayoutOptions.Center;
                    stackLayoutBtns.Orientation = StackOrientation.Horizontal;
                    stackLayoutBtns.Margin = new Thickness(10, 5, 10, 10);

                    StackLayout stackLayoutParent = new StackLayout();
                    stackLayoutParent.Children.Add(entryFileName);
                    stackLayoutParent.Children.Add(stackLayoutFiles);
                    stackLayoutParent.Children.Add(stackLayoutBtns);
                    stackLayoutParent.VerticalOptions = LayoutOptions.CenterAndExpand;
                    stackLayoutParent.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    // The dialog card is opaque white.
                    stackLayoutParent.BackgroundColor = Color.FromRgba(255, 255, 255, 255);

                    StackLayout stackLayoutContainer = new StackLayout();
                    stackLayoutContainer.Children.Add(stackLayoutParent);
                    stackLayoutContainer.VerticalOptions = LayoutOptions.FillAndExpand;
                    stackLayoutContainer.HorizontalOptions = LayoutOptions.FillAndExpand;
                    // The outer container fills the page with black at alpha 130 out of 255, which
                    // dims the score behind the card.
                    stackLayoutContainer.BackgroundColor = Color.FromRgba(0, 0, 0, 130);

                    // A non-null stackLayoutShare marks the dialog as open; removeShareAlert sets
                    // it back to null.
                    stackLayoutShare = stackLayoutContainer;
                    btnContainer.Children.Add(stackLayoutShare);
                    stackLayoutShare.IsVisible = true;
                }
            }
            
        }

        /// <summary>
        /// Checks the current filePath against the first three extensions in order and returns the
        /// first match. For example, a path ending in formatsExtensions[1] gives 1. A null path or
        /// no match gives 0.
        /// </summary>
        private int getSelectedFormat()
        {
            if(filePath != null)
            {
                if (filePath.EndsWith(formatsExtensions[0]))
                {
                    return 0;
                }
                if (filePath.EndsWith(formatsExtensions[1]))
                {
                    return 1;
                }
                if (filePath.EndsWith(formatsExtensions[2]))
                {
                    return 2;
                }
            }
            return 0;
                
        }


        /// <summary>
        /// Removes the overlay. Leaves the page only if the dialog was opened with exitAfterClose
        /// set.
        /// </summary>
        private async Task closeSaveDialog()
        {
            removeShareAlert();
            if(exitAfterClose)
            {
                await closePage();
            }
        }

        /// <summary>
        /// Expects the share overlay to be present, because it dereferences stackLayoutShare before
        /// detaching it.
        /// </summary>
        private void removeShareAlert()
        {
            stackLayoutShare.IsVisible = false;
            Grid btnContainer = this.FindByName<Grid>("btnContainer");
            btnContainer.Children.Remove(stackLayoutShare);
            stackLayoutShare = null;
        }

        /// <summary>
        /// share is stored in a field because the per-format routines read it instead of taking a
        /// parameter. fileName is the entry text plus the save extension, for example "song" and
        /// "mid" give "song.mid". The FNFM, XML, MXL and MIDI routines are async void and the WAV
        /// routine is called without awaiting, so removeShareAlert runs as soon as each has
        /// started, not when it finishes. PDF (index 4) only sets a flag.
        /// </summary>
        private void shareOrSaveFile( bool share)
        {
            this.share = share;
            int index = indexChecked;
            fileName = entryFileName.Text+"."+ formatsExtensionsSave[index];
            if (index == 0)
            {
                saveFileUsingFilePickerFNFM();
            }
            if (index == 1)
            {
                saveFileUsingFilePickerXML();
            }
            if (index == 2)
            {
                saveFileUsingFilePickerMXL();
            }
            if (index == 3)
            {
                saveFileUsingFilePickerMIDI();
            }
            if (index == 4)
            {
                saveScoreAsPDF();
            }
            if(index==5)
            {
                saveScoreAsWAV();
            }
            removeShareAlert();

        }

        /// <summary>
        /// Serializes the score to bytes, then either shares them or saves them with the "fnfm"
        /// extension.
        /// </summary>
        private async void saveFileUsingFilePickerFNFM()
        {
            byte[] data = fileManager.saveFnfmFile(scoreViewer.getScore());
            if (share)
            {
                await shareFile(data);
            }
            else
            {
                await saveFile(data, "fnfm");
            }
        }

        /// <summary>
        /// Same pattern as FNFM, using the MusicXML serializer and the "musicxml" extension.
        /// </summary>
        private async void saveFileUsingFilePickerXML()
        {
            byte[] data = fileManager.saveMusicXMLFile(scoreViewer.getScore());
            if (share)
            {
                await shareFile(data);
            }
            else
            {
                await saveFile(data, "musicxml");
            }
        }

        /// <summary>
        /// Same pattern, using the MXL serializer and the "mxl" extension.
        /// </summary>
        private async void saveFileUsingFilePickerMXL()
        {
           byte[] data = fileManager.saveMXLFile(scoreViewer.getScore());
            if (share)
            {
                await shareFile(data);
            }
            else
            {
                await saveFile(data, "mxl");
            }
        }

        /// <summary>
        /// A null picker result means the user cancelled, and nothing happens. A result with a null
        /// FilePath shows a permission alert and calls this method again, repeating until the user
        /// cancels or picks a usable path. On a successful write, filePath and fileName are updated
        /// so the next dialog preselects this format. Only editable formats (not wav, pdf, mid or
        /// midi) update the save icon and the recent-files list. A failed write shows an alert and
        /// ignores exitAfterClose.
        /// </summary>
        private async Task saveFile(byte[] fileData , string extension)
        {
            FilePickerResult result = await fileDirPicker.pickSaveDirectory(fileManager.removeFileExtension(fileName), extension);
            if (result != null)
            {
                if(result.FilePath == null)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(translateExt.transltR("Save"), translateExt.transltR("PermissionDenied"), translateExt.transltR("Ok"));
                    await saveFile(fileData, extension);
                }
                else
                {
                    bool isSave = await fileDirPicker.saveFile(fileData);

                    if (isSave)
                    {
                        await DisplayAlert(translateExt.transltR("Save"), translateExt.transltR("FileSuccessfullySaved"), "OK");
                        filePath = result.FilePath;
                        fileName = result.FileName;
                        if(!extension.Equals("wav") && !extension.Equals("pdf")
                                && !extension.Equals("mid") && !extension.Equals("midi"))
                        {
                            updateSaveFileIcon(true);
                            recentFileManager.saveRecentFile(result.FilePath, result.FileName);
                        }
                        if (exitAfterClose)
                        {
                            await closePage();
                        }
                    }
                    else
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(translateExt.transltR("Save"), translateExt.transltR("PermissionDenied"), translateExt.transltR("Ok"));
                    }
                }
                
            }
        }

        /// <summary>
        /// Same share-or-save pattern, using the MIDI bytes from getMidiFile and the "mid"
        /// extension.
        /// </summary>
        private async void saveFileUsingFilePickerMIDI()
        {
            byte[] data = getMidiFile(scoreViewer.getScore());
            if (share)
            {
                await shareFile(data);
            }
            else
            {
                await saveFile(data, "mid");
            }
        }

        /// <summary>
        /// Passes the measure durations and tempos from the viewer, the tempo slider position
        /// mapped through dataReader.getTempoValue, and the volume slider value truncated to an
        /// int.
        /// </summary>
        private byte[] getMidiFile(scorepartwise score)
        {
            byte[] data = fileManager.saveMidiFile(score, scoreViewer.getDursMeasures(),
                                  scoreViewer.getTempos(), dataReader.getTempoValue((int)sliderTempo.Value), (int)sliderVolume.Value);
            return data;
        }

        /// <summary>
        /// Only sets initSaveAsPdf; no file is written in this method. saveFileUsingFilePickerPDF
        /// is the routine that takes rendered pictures and writes them.
        /// </summary>
        private void saveScoreAsPDF()
        {
            initSaveAsPdf = true;
            
        }

        private async void saveFileUsingFilePickerPDF(List<PDF.Picture> pictures)
        {
            // The cast through Array reinterprets the sbyte[] as byte[]; the runtime allows this
            // between same-sized integer arrays without copying.
            sbyte[] data = exportPDF(pictures);
            if (share)
            {
                await shareFile((byte[])(Array)data);
            }
            else
            {
                await saveFile((byte[])(Array)data, "pdf");
            }

        }

        /// <summary>
        /// Instruments are loaded before export. If no soundfont presets exist, the user sees an
        /// alert and no WAV is produced.
        /// </summary>
        private async void saveScoreAsWAV()
        {
            await loadInstrumentsInMemory();
            if (sounfontManager.MidiPresets.Count == 0)
            {
                await DisplayAlert("", translateExt.transltR("NoSoundfontsFound"), "OK");
            }
            else
            {
                await exportWavFile();
            }
        }

        /// <summary>
        /// Sharing is not offered for WAV; choosing Share only shows an alert. Saving uses the same
        /// cancel and permission-retry handling as saveFile.
        /// </summary>
        private async Task exportWavFile()
        {
            if (!share)
            {
                FilePickerResult result = await fileDirPicker.pickSaveDirectory(fileManager.removeFileExtension(fileName), "wav");
                if (result != null)
                {
                    if (result.FilePath == null)
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(translateExt.transltR("Save"), translateExt.transltR("PermissionDenied"), translateExt.transltR("Ok"));
                        await exportWavFile();
                    }
                    else
                    {
                        // The loading message appears before synthesis starts. The work then runs
                        // on a started Task so the UI thread stays responsive.
                        showLoadingMessage(translateExt.transltR("GeneratingWav"));
                        Task task = new Task(() =>
                        {
                            exportWav();
                        });
                        task.Start();
                    }
                }
            }
            else
            {
                await DisplayAlert(translateExt.transltR("Share"), translateExt.transltR("ShareNotAvailable"), "OK");
            }
        }

        /// <summary>
        /// Builds MIDI with the same tempo and volume inputs as getMidiFile and hands it to the
        /// synth for WAV rendering. Because this method is async void, the surrounding Task ends at
        /// its first await; completion is signalled by posting completeWavExport to the main thread
        /// instead.
        /// </summary>
        private async void exportWav()
        {
            MusicXMLMidiConversor conversor = new MusicXMLMidiConversor();
            WelteRix.midi.MIDIFile midiFile = conversor.musicXMLToMidi(scoreViewer.getScore(), scoreViewer.getDursMeasures(),
                                scoreViewer.getTempos(), dataReader.getTempoValue((int)sliderTempo.Value), (int)sliderVolume.Value);

            await sounfontManager.getForteSynth().exportAsWav(fileDirPicker, sounfontManager, midiFile,
                new WelteRix.forteSynth.ForteSynth.UpdateUIProgress(updateProgress));
            Device.BeginInvokeOnMainThread(() =>
            {
                completeWavExport();
            });
        }

        /// <summary>
        /// Runs on the main thread. It removes the loading message, shows the saved alert and
        /// closes the page when exitAfterClose is set.
        /// </summary>
        private async void completeWavExport()
        {
            removeLoadingMessage();
            await DisplayAlert(translateExt.transltR("Save"), translateExt.transltR("FileSuccessfullySaved"), "OK");
            if(exitAfterClose)
            {
                await closePage();
            }
        }

        /// <summary>
        /// Called from the synthesis work with a percentage. The label update is posted to the main
        /// thread; for example, 42 shows the translated "GeneratingWav" text followed by ": 42%".
        /// </summary>
        private void updateProgress(int progress)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                lblTitleMessage.Text = translateExt.transltR("GeneratingWav")+": " +progress + "%";
            });
        }

        /// <summary>
        /// The local fileName shadows the field and holds the full cache path built from the
        /// field's name, so sharing again under the same name overwrites the earlier cache file.
        /// The 2 by 1 PresentationSourceBounds gives Xamarin.Essentials an anchor rectangle at the
        /// page origin for the share sheet on iPad.
        /// </summary>
        private async Task shareFile(byte[] data)
        {
            var fileName = Path.Combine(FileSystem.CacheDirectory, this.fileName);
            File.WriteAllBytes(fileName, data);
            ShareFileRequest shareFileRequest = new ShareFileRequest();
            shareFileRequest.Title = Title;
            shareFileRequest.File = new ShareFile(fileName);
            shareFileRequest.PresentationSourceBounds = new System.Drawing.Rectangle(0, 0, 2, 1);
            await Share.RequestAsync(shareFileRequest);
            if(exitAfterClose)
            {
                await closePage();
            }
        }

        #endregion
    }
}
