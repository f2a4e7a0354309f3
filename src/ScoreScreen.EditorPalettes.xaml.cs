/*
 * Handles the score screen's editor palettes by switching tools, options and measure operations on
 * the score viewer and its editor, then repainting the buttons. A tool toggle compares
 * getToolIndex with a ScoreEditor constant and falls back to NONE_INDEX when the active tool is
 * pressed again. Option toggles inside a tool use -1 in the editor to mean nothing selected.
 * Measure operations read the range held by the score drawer (measure, track and staff start and
 * end, -1 when unset) and hand it to the editor. The measure-duration dialog is built in code over
 * the btnContainer grid and kept in stackLayoutMeasureDur until OK or Cancel removes it.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using WelteRix.viewers;
using WelteRix.utilities;
using WelteRix.environmentModels;
using Xamarin.Essentials;
using WelteRix.musicxmlUtilities;
using System.Net.Http;
using Plugin.InAppBilling;
using Plugin.StoreReview;
using SkiaSharp;

namespace WelteRix
{
    public partial class ScoreScreen : ContentPage, ScoreUI
    {

        /// <summary>
        /// Toggles auto-scroll on the viewer and then reads the state back with isAutoscroll, so
        /// the footswitch image shows the viewer's actual state rather than assuming the toggle
        /// flipped it.
        /// </summary>
        private void pedalFootSwitch(object sender, EventArgs args)
        {
            // The cast assumes this handler is only wired to a Button; any other sender would
            // throw here.
            var button = (Button)sender;
            scoreViewer.switchAutoScroll();
            if (scoreViewer.isAutoscroll())
            {
                button.ImageSource = "footswitch_on.png";
            }
            else
            {
                button.ImageSource = "footswitch_off.png";
            }
        }



        /// <summary>
        /// Opens or closes the instrument chooser panel and highlights the piano button while the
        /// chooser is open.
        /// </summary>
        private void switchKeyboard()
        {
            // Read before lyInstruments1 is hidden below. If either panel is open, a press closes
            // both. If neither is open, the chooser opens.
            bool visible = lyInstrumentsChooser.IsVisible || lyInstruments1.IsVisible;
            // The piano button is an Image looked up by name, and its background is used as the
            // highlight.
            Image btnKeyboard = this.FindByName<Image>("pianoButton");
            lyInstruments1.IsVisible = false;
            lyInstrumentsChooser.IsVisible = !visible;
            if (lyInstrumentsChooser.IsVisible)
            {
                btnKeyboard.BackgroundColor = bgColorBtn;

            } else
            {
                btnKeyboard.BackgroundColor = Color.Transparent;

            }
            // Playback layouts are hidden every time so they never overlap the instrument panels.
            hidePlayBackLayouts();

        }


       

        /// <summary>
        /// Same toggle pattern as the other tool switches: pressing the active tool returns to
        /// NONE_INDEX, and any other state selects the tool. updateBackgroundButtonsEditor then
        /// refreshes every palette highlight from the new tool index.
        /// </summary>
        private void switchNoteSettings()
        {
            if (scoreViewer.getToolIndex() == ScoreEditor.SCORE_SETTINGS_INDEX)
            {
                scoreViewer.setToolIndex(ScoreEditor.NONE_INDEX);
            } else
            {
                scoreViewer.setToolIndex(ScoreEditor.SCORE_SETTINGS_INDEX);
                
            }
            updateBackgroundButtonsEditor();
        }

 
        /// <summary>
        /// Toggles the add/erase-note tool.
        /// </summary>
        private void switchEdit()
        {
            if (scoreViewer.getToolIndex() == ScoreEditor.ADD_ERASE_NOTE_INDEX)
            {
                scoreViewer.setToolIndex(ScoreEditor.NONE_INDEX);
            }
            else
            {
                scoreViewer.setToolIndex(ScoreEditor.ADD_ERASE_NOTE_INDEX);
                // Entering the tool also forces editor mode 1. Leaving it does not reset the mode,
                // so the next entry sets it again.
                scoreViewer.getScoreEditor().setEditorMode(1);

            }
            updateBackgroundButtonsEditor();
        }

        /// <summary>
        /// Each switch method from here down to switchTempoLayout follows the same rule. Only one
        /// tool index is active at a time, so choosing one replaces whatever tool was active
        /// before.
        /// </summary>
        private void switchAlteration()
        {
            if (scoreViewer.getToolIndex() == ScoreEditor.ALTERATION_INDEX)
            {
                scoreViewer.setToolIndex(ScoreEditor.NONE_INDEX);
            }
            else
            {
                scoreViewer.setToolIndex(ScoreEditor.ALTERATION_INDEX);

            }
            updateBackgroundButtonsEditor();
        }

        private void switchKeys()
        {
            if (scoreViewer.getToolIndex() == ScoreEditor.KEY_INDEX)
            {
                scoreViewer.setToolIndex(ScoreEditor.NONE_INDEX);
            }
            else
            {
                scoreViewer.setToolIndex(ScoreEditor.KEY_INDEX);

            }
            updateBackgroundButtonsEditor();
        }

        private void switchClefs()
        {
            if (scoreViewer.getToolIndex() == ScoreEditor.CLEF_INDEX)
            {
                scoreViewer.setToolIndex(ScoreEditor.NONE_INDEX);
            }
            else
            {
                scoreViewer.setToolIndex(ScoreEditor.CLEF_INDEX);

            }
            updateBackgroundButtonsEditor();
        }


        private void switchTimes()
        {
            if (scoreViewer.getToolIndex() == ScoreEditor.TIME_INDEX)
            {
                scoreViewer.setToolIndex(ScoreEditor.NONE_INDEX);
            }
            else
            {
                scoreViewer.setToolIndex(ScoreEditor.TIME_INDEX);

            }
            updateBackgroundButtonsEditor();
        }



        private void switchDynamics()
        {
            if (scoreViewer.getToolIndex() == ScoreEditor.DYNAMICS_INDEX)
            {
                scoreViewer.setToolIndex(ScoreEditor.NONE_INDEX);
            }
            else
            {
                scoreViewer.setToolIndex(ScoreEditor.DYNAMICS_INDEX);

            }
            updateBackgroundButtonsEditor();
        }

        private void switchOrnaments()
        {
            if (scoreViewer.getToolIndex() == ScoreEditor.ORNAMENTS_INDEX)
            {
                scoreViewer.setToolIndex(ScoreEditor.NONE_INDEX);
            }
            else
            {
                scoreViewer.setToolIndex(ScoreEditor.ORNAMENTS_INDEX);

            }
            updateBackgroundButtonsEditor();
        }

        private void switchAcents()
        {
            if (scoreViewer.getToolIndex() == ScoreEditor.ACENTS_INDEX)
            {
                scoreViewer.setToolIndex(ScoreEditor.NONE_INDEX);
            }
            else
            {
                scoreViewer.setToolIndex(ScoreEditor.ACENTS_INDEX);

            }
            updateBackgroundButtonsEditor();
        }

        /// <summary>
        /// Unlike the other tool switches, this one always selects LYRICS_INDEX. Pressing it again
        /// does not return to NONE_INDEX.
        /// </summary>
        private void switchLyricsVisibility()
        {
            scoreViewer.setToolIndex(ScoreEditor.LYRICS_INDEX);
            updateBackgroundButtonsEditor();
            // The lyrics selection is made in the editor first, so that getLyricsSelected on the
            // next line passes the fresh result to the alert.
            scoreViewer.getScoreEditor().editorSelectLyrics();
            showLyricsAlert(scoreViewer.getScoreEditor().getLyricsSelected());
        }



        private void switchNotations()
        {
            if (scoreViewer.getToolIndex() == ScoreEditor.LINES_INDEX)
            {
                scoreViewer.setToolIndex(ScoreEditor.NONE_INDEX);
            }
            else
            {
                scoreViewer.setToolIndex(ScoreEditor.LINES_INDEX);

            }
            updateBackgroundButtonsEditor();
        }

        private void switchRepeatLayout()
        {
            if (scoreViewer.getToolIndex() == ScoreEditor.REPEAT_INDEX)
            {
                scoreViewer.setToolIndex(ScoreEditor.NONE_INDEX);
            }
            else
            {
                scoreViewer.setToolIndex(ScoreEditor.REPEAT_INDEX);

            }
            updateBackgroundButtonsEditor();
        }

        private void switchGraceLayout()
        {
            if (scoreViewer.getToolIndex() == ScoreEditor.GRACE_INDEX)
            {
                scoreViewer.setToolIndex(ScoreEditor.NONE_INDEX);
            }
            else
            {
                scoreViewer.setToolIndex(ScoreEditor.GRACE_INDEX);

            }
            updateBackgroundButtonsEditor();
        }

        private void switchTempoLayout()
        {
            if (scoreViewer.getToolIndex() == ScoreEditor.TEMPO_INDEX)
            {
                scoreViewer.setToolIndex(ScoreEditor.NONE_INDEX);
            }
            else
            {
                scoreViewer.setToolIndex(ScoreEditor.TEMPO_INDEX);

            }
            updateBackgroundButtonsEditor();
        }

        /// <summary>
        /// Selects an accidental option, or clears it with -1 when the same index is pressed again.
        /// For example, pressing index 2 twice ends with no accidental selected.
        /// </summary>
        private void switchAccidental(int accidentalIndex)
        {
            if (scoreViewer.getScoreEditor().getAccidentalSelected() == accidentalIndex)
            {
                scoreViewer.getScoreEditor().setAccidentalSelected(-1);
            }
            else
            {
                scoreViewer.getScoreEditor().setAccidentalSelected(accidentalIndex);
            }
            updateBackgroundButtonsEditor();
        }

        /// <summary>
        /// Overload of the tool switch that takes an index. It toggles the chosen dynamics option
        /// inside the dynamics tool, and -1 means none.
        /// </summary>
        private void switchDynamics(int dynamicsIndex)
        {
            if (scoreViewer.getScoreEditor().getDynamicsSelected() == dynamicsIndex)
            {
                scoreViewer.getScoreEditor().setDynamicsSelected(-1);
            }
            else
            {
                scoreViewer.getScoreEditor().setDynamicsSelected(dynamicsIndex);
            }
            updateBackgroundButtonsEditor();
        }

       

        /// <summary>
        /// Selects an input mode in the editor. Pressing the current mode again sets -1 and hides
        /// the percussion panel. The percussion panel is visible only while the mode is 3.
        /// </summary>
        private void switchEditorMode(int editorMode)
        {
            if (scoreViewer.getScoreEditor().getEditorMode() == editorMode)
            {
                scoreViewer.getScoreEditor().setEditorMode(-1);
                lyPercussion.IsVisible = false;
            }
            else
            {
                scoreViewer.getScoreEditor().setEditorMode(editorMode);
                if (editorMode == 3)
                {
                    // The tutorial is shown only while the FIRST_TIME_PERCUSSION key is absent
                    // from the application properties. Storing the flag right after the tutorial
                    // keeps it from appearing on later entries into mode 3.
                    if (!Application.Current.Properties.ContainsKey(FIRST_TIME_PERCUSSION))
                    {

                        showTutorialPercussion();
                        Application.Current.Properties[FIRST_TIME_PERCUSSION] = true;
                        // The save is not awaited, so the method goes on without waiting for the
                        // properties to be written.
                        Application.Current.SavePropertiesAsync();
                    }
                    lyPercussion.IsVisible = true;
                    // Runs after the panel is made visible, so the percussion buttons are filled
                    // in a layout that is already shown.
                    showPercussionButtons();
                } else
                {
                    lyPercussion.IsVisible = false;
                }
            }
            updateBackgroundButtonsEditor();

        }

        /// <summary>
        /// Selects a note figure. Pressing the figure that is already selected does nothing, so a
        /// figure cannot be deselected this way.
        /// </summary>
        private void switchFigure(int figureIndex)
        {
            if (figureIndex != scoreViewer.getScoreEditor().getFigureSelected())
            {
                // Any dot selection is cleared before the new figure is set, so a dot chosen for
                // the previous figure is not carried over.
                scoreViewer.getScoreEditor().setDotSelected(-1);
                scoreViewer.getScoreEditor().setFigureSelected(figureIndex);
                updateBackgroundButtonsEditor();
            }
        }

        /// <summary>
        /// Sets the figure for tempo marks without toggling. Pressing the same figure again keeps
        /// it selected.
        /// </summary>
        private void switchTempoFigure(int figureTempoIndex)
        {
            scoreViewer.getScoreEditor().setFigureTempoSelected(figureTempoIndex);
            updateBackgroundButtonsEditor();
        }

        /// <summary>
        /// Flips the dot flag for the tempo figure each time it is pressed.
        /// </summary>
        private void switchTempoFigureDot()
        {
            scoreViewer.getScoreEditor().setTempoDot(!scoreViewer.getScoreEditor().getTempoDot()); 
            updateBackgroundButtonsEditor();
        }

        /// <summary>
        /// Delete-tempo and add-tempo exclude each other: turning either on or off also sets the
        /// other to false. For example, with add active, pressing delete leaves delete on and add
        /// off.
        /// </summary>
        private void deleteTempo()
        {
            scoreViewer.getScoreEditor().setDeleteTempo(!scoreViewer.getScoreEditor().isDeleteTempo());
            scoreViewer.getScoreEditor().setAddTempo(false);
            // Only the two tempo buttons depend on these flags, so updateTempoUI is called instead
            // of the full palette refresh.
            updateTempoUI();
        }

        private void addTempo()
        {
            scoreViewer.getScoreEditor().setAddTempo(!scoreViewer.getScoreEditor().isAddTempo());
            scoreViewer.getScoreEditor().setDeleteTempo(false);
            updateTempoUI();
        }

        /// <summary>
        /// Paints each tempo button with bgColorBtn while its editor flag is set, and transparent
        /// otherwise.
        /// </summary>
        private void updateTempoUI()
        {
            if (scoreViewer.getScoreEditor().isDeleteTempo())
            {
                btnDeleteTempo1.BackgroundColor = bgColorBtn;
            } else
            {
                btnDeleteTempo1.BackgroundColor = Color.Transparent;
            }
            if (scoreViewer.getScoreEditor().isAddTempo())
            {
                btnAddTempo1.BackgroundColor = bgColorBtn;
            }
            else
            {
                btnAddTempo1.BackgroundColor = Color.Transparent;
            }
        }

        /// <summary>
        /// The option switches below share one rule. The editor keeps one selected index per
        /// palette, and pressing the selected entry stores -1 to clear it.
        /// </summary>
        private void switchAccents(int accentIndex)
        {
            if (scoreViewer.getScoreEditor().getAcentsSelected() == accentIndex)
            {
                scoreViewer.getScoreEditor().setAcentsSelected(-1);
            }
            else
            {
                scoreViewer.getScoreEditor().setAcentsSelected(accentIndex);
            }
            updateBackgroundButtonsEditor();
        }

        private void switchOrnament(int ornamentIndex)
        {
            if (scoreViewer.getScoreEditor().getOrnamentsSelected() == ornamentIndex)
            {
                scoreViewer.getScoreEditor().setOrnamentsSelected(-1);
            }
            else
            {
                scoreViewer.getScoreEditor().setOrnamentsSelected(ornamentIndex);
            }
            updateBackgroundButtonsEditor();
        }


        private void switchGrace(int graceIndex)
        {
            if (scoreViewer.getScoreEditor().getGraceSelected() == graceIndex)
            {
                scoreViewer.getScoreEditor().setGraceSelected(-1);
            }
            else
            {
                scoreViewer.getScoreEditor().setGraceSelected(graceIndex);
            }
            updateBackgroundButtonsEditor();
        }

        private void switchKeys(int keyIndex)
        {
            if (scoreViewer.getScoreEditor().getKeySelected() == keyIndex)
            {
                scoreViewer.getScoreEditor().setKeySelected(-1);
            }
            else
            {
                scoreViewer.getScoreEditor().setKeySelected(keyIndex);
            }
            updateBackgroundButtonsEditor();
        }

        private void switchClef(int clefIndex)
        {
            if (scoreViewer.getScoreEditor().getClefSelected() == clefIndex)
            {
                scoreViewer.getScoreEditor().setClefSelected(-1);
            }
            else
            {
                scoreViewer.getScoreEditor().setClefSelected(clefIndex);
            }
            updateBackgroundButtonsEditor();
        }

        private void switchTime(int timeIndex)
        {
            if (scoreViewer.getScoreEditor().getTimeSelected() == timeIndex)
            {
                scoreViewer.getScoreEditor().setTimeSelected(-1);
            }
            else
            {
                scoreViewer.getScoreEditor().setTimeSelected(timeIndex);
            }
            updateBackgroundButtonsEditor();
        }

        private void switchRepeat(int repeatSelected)
        {
            if (scoreViewer.getScoreEditor().getRepeatSelected() == repeatSelected)
            {
                scoreViewer.getScoreEditor().setRepeatSelected(-1);
            }
            else
            {
                scoreViewer.getScoreEditor().setRepeatSelected(repeatSelected);
            }
            updateBackgroundButtonsEditor();
        }

        private void switchNotation(int notationSelected)
        {
            if (scoreViewer.getScoreEditor().getNotationSelected() == notationSelected)
            {
                scoreViewer.getScoreEditor().setNotationSelected(-1);
            }
            else
            {
                scoreViewer.getScoreEditor().setNotationSelected(notationSelected);
            }
            updateBackgroundButtonsEditor();
        }

        /// <summary>
        /// Dot selection follows the same toggle. switchFigure also resets it to -1 whenever the
        /// figure changes.
        /// </summary>
        private void switchDot(int dotIndex)
        {
            if (scoreViewer.getScoreEditor().getDotSelected() == dotIndex)
            {
                scoreViewer.getScoreEditor().setDotSelected(-1);
            }
            else
            {
                scoreViewer.getScoreEditor().setDotSelected(dotIndex);
            }
            updateBackgroundButtonsEditor();
        }

        /// <summary>
        /// Resets all six bounds of the drawer's selection to -1, which the measure operations
        /// below read as no selection.
        /// </summary>
        private void cleanMeasureSelection()
        {
            scoreViewer.getScoreDrawer().setMeasureCopyStart(-1);
            scoreViewer.getScoreDrawer().setMeasureCopyEnd(-1);
            scoreViewer.getScoreDrawer().setTrackStart(-1);
            scoreViewer.getScoreDrawer().setTrackEnd(-1);
            scoreViewer.getScoreDrawer().setStaffStart(-1);
            scoreViewer.getScoreDrawer().setStaffEnd(-1);
        }

        /// <summary>
        /// Deletes the selected block of measures. It needs only the two measure bounds to be set,
        /// and passes the track and staff bounds as they are.
        /// </summary>
        private void deleteMeasures()
        {
            int initMeasure = scoreViewer.getScoreDrawer().getMeasureCopyStart();
            int endMeasure = scoreViewer.getScoreDrawer().getMeasureCopyEnd();
            int initStaff = scoreViewer.getScoreDrawer().getTrackStart();
            int initDouble = scoreViewer.getScoreDrawer().getStaffStart();

            int endStaff = scoreViewer.getScoreDrawer().getTrackEnd();
            int endDouble = scoreViewer.getScoreDrawer().getStaffEnd();

            if (initMeasure >= 0 && endMeasure >= 0)
            {
                scoreViewer.getScoreEditor().deleteMeasures(initMeasure, endMeasure, initStaff, initDouble, endStaff, endDouble);
                // The selection is cleared after deleting, so later operations and highlights do
                // not use the removed range.
                cleanMeasureSelection();

            }
        }

        /// <summary>
        /// Inserts a measure at the start of the selection, then shifts both bounds by one. With a
        /// selection of 3..5, the insert happens at 3 and the selection becomes 4..6, so it stays
        /// on the measures that followed the insert point.
        /// </summary>
        private void addMeasureStart()
        {
            int initMeasure = scoreViewer.getScoreDrawer().getMeasureCopyStart();
            int endMeasure = scoreViewer.getScoreDrawer().getMeasureCopyEnd();
            if (initMeasure >= 0 && endMeasure >= 0)
            {
                scoreViewer.getScoreEditor().addMeasure(initMeasure, true, scoreViewer.getScore());
                scoreViewer.getScoreDrawer().setMeasureCopyStart(initMeasure+1);
                scoreViewer.getScoreDrawer().setMeasureCopyEnd(endMeasure+1);
            }
        }

        /// <summary>
        /// Inserts a measure right after the selection, at endMeasure + 1. A selection of 3..5
        /// inserts at 6. The bounds are not moved because the insert lies after them.
        /// </summary>
        private void addMeasureEnd()
        {
            int initMeasure = scoreViewer.getScoreDrawer().getMeasureCopyStart();
            int endMeasure = scoreViewer.getScoreDrawer().getMeasureCopyEnd();
            if (initMeasure >= 0 && endMeasure >= 0)
            {
                scoreViewer.getScoreEditor().addMeasure(endMeasure+1, true, scoreViewer.getScore());
                
            }
        }

        /// <summary>
        /// Copies the selected range in the editor. Besides the measure, track and staff bounds, it
        /// passes the note indices within the first and last measures, so a copy can start or end
        /// partway through a measure.
        /// </summary>
        private void copyMeasures()
        {
            int initMeasure = scoreViewer.getScoreDrawer().getMeasureCopyStart();
            int endMeasure = scoreViewer.getScoreDrawer().getMeasureCopyEnd();
            int initStaff = scoreViewer.getScoreDrawer().getTrackStart();
            int initDouble = scoreViewer.getScoreDrawer().getStaffStart();

            int endStaff = scoreViewer.getScoreDrawer().getTrackEnd();
            int endDouble = scoreViewer.getScoreDrawer().getStaffEnd();

            int initNoteMeasure = scoreViewer.getScoreDrawer().getIndexNoteMeasureStart();
            int endNoteMeasure = scoreViewer.getScoreDrawer().getIndexNoteMeasureEnd();

            if (initMeasure >= 0 && endMeasure >= 0)
            {
                scoreViewer.getScoreEditor().copyMeasures(initMeasure, endMeasure, initStaff, initDouble, endStaff, endDouble, initNoteMeasure, endNoteMeasure);
            }
        }

        /// <summary>
        /// Pastes what copyMeasures stored at the editor's cursor. Without a cursor position
        /// nothing happens.
        /// </summary>
        private void pasteMeasures()
        {
            CursorPosition cursorPosition = scoreViewer.getScoreEditor().getCursorPosition();

            if (cursorPosition != null)
            {
                scoreViewer.getScoreEditor().pasteMeasures(cursorPosition);

            }
        }

       


        /// <summary>
        /// Opens the transpose alert. With a measure selection, only that range is transposed.
        /// Without one, the user is asked whether to transpose the whole score. wholeScore is set
        /// before showTransposeAlert is called, so the alert sees the chosen scope.
        /// </summary>
        private async void checkSelectionForTransposing()
        {
            if (scoreViewer.getScoreDrawer().getMeasureCopyStart() >= 0 && scoreViewer.getScoreDrawer().getMeasureCopyEnd() >= 0)
            {
                wholeScore = false;
                showTransposeAlert();
            }
            else
            {
                bool answer = await DisplayAlert(translateExt.transltR("Transpose"), translateExt.transltR ("NoSelectionFound"), translateExt.transltR("Yes"), translateExt.transltR("No"));
                // If the user answers No, nothing further happens and wholeScore keeps its
                // previous value.
                if (answer)
                {
                    wholeScore = true;
                    showTransposeAlert();
                }
            }
        }

        /// <summary>
        /// Builds a modal dialog that edits the time signature of the measure under the cursor. It
        /// is shown only when a time exists at that measure and has at least one beats value and
        /// one beat-type value.
        /// </summary>
        private void showMeasureDurationAlert()
        {
            CursorPosition cursorPosition = scoreViewer.getScoreEditor().getCursorPosition();
            time timeAtCursor = dataReader.getTimeAtMeasure(scoreViewer.getScore(), cursorPosition.IndexMeasure);
            
            if (timeAtCursor != null && timeAtCursor.beats != null && timeAtCursor.beats.Length>0 && timeAtCursor.beatType != null && timeAtCursor.beatType.Length > 0)
            {
                // Only the first beats and beat-type entries are used, even when the time holds
                // several.
                string beats = timeAtCursor.beats[0];
                string beatType = timeAtCursor.beatType[0];
                Grid resultGrid = this.FindByName<Grid>("btnContainer");

                Label measureDurationLabel = new Label()
                {
                    Text = translateExt.transltR("MeasureDuration"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(40, 10, 40, 5),
                    FontFamily = "appfont",
                    TextColor = Color.Black
                };

                // Both pickers offer the values 1 to 12, so the dialog can only set beats and beat
                // types inside that range.
                List<string> pickerValues = new List<string>() { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12" };
                Picker pickerBeat = new Picker { SelectedIndex = 0,  HorizontalTextAlignment = TextAlignment.Center };
                pickerBeat.FontFamily = "appfont";
                pickerBeat.TextColor = Color.Black;
                pickerBeat.BackgroundColor = Color.White;
                foreach (string item in pickerValues)
                {
                    pickerBeat.Items.Add(item);
                }
                // IndexOf returns -1 when the current value is not in the list. For example, a
                // beat type of 16 leaves the picker with nothing selected.
                pickerBeat.SelectedIndex = pickerValues.IndexOf(beats);

                Picker pickerBeatType = new Picker { SelectedIndex = 0, HorizontalTextAlignment = TextAlignment.Center };
                pickerBeatType.FontFamily = "appfont";
                pickerBeatType.TextColor = Color.Black;
                pickerBeatType.BackgroundColor = Color.White;
                foreach (string item in pickerValues)
                {
                    pickerBeatType.Items.Add(item);
                }
                pickerBeatType.SelectedIndex = pickerValues.IndexOf(beatType);

                StackLayout pickerLayout = new StackLayout
                {
                    Children = { pickerBeat, pickerBeatType },
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(40, 5, 40, 10)
                };

                Button okBtn = new Button
                {
                    Text = translateExt.transltR("Ok"),
                    FontFamily = "appfont",
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.Center,
                    BackgroundColor = BUTTONS_COLOR,
                    TextColor = Color.White,
                    Padding = new Thickness(15, 8, 15, 8)
                };

                // A picker with nothing selected returns null, so the ?? falls back to the
                // original value. For example, a measure in 3/16 left unchanged still submits 16.
                // The measure index is captured when the dialog opens, so moving the cursor later
                // does not change the target measure.
                okBtn.Clicked += (sender, args) =>
                {

                    changeMeasureDuration((string)pickerBeat.SelectedItem ?? beats,(string) pickerBeatType.SelectedItem ?? beatType, cursorPosition.IndexMeasure);

                };

                Button cancelBtn = new Button
                {
                    Text = translateExt.transltR("Cancel"),
                    FontFamily = "appfont",
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.Center,
                    BackgroundColor = BUTTONS_COLOR,
                    TextColor = Color.White,
                    Padding = new Thickness(15, 8, 15, 8)
                };

                // Cancel only closes the dialog. The score is left unchanged.
                cancelBtn.Clicked += (sender, args) =>
                {
                    removeMeasureDurationAlert();
                };
                StackLayout btnLayout = new StackLayout
                {
                    Children = { okBtn, cancelBtn },
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(40, 5, 40, 10)
                };


                // The white panel holds the label, the two pickers and the buttons, and is
                // centered inside the overlay.
                StackLayout layoutRoot = new StackLayout
                {
                    Children = { measureDurationLabel, pickerLayout, btnLayout },
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = Color.FromRgba(255, 255, 255, 255)

                };
                // The overlay fills the grid with a translucent black background that covers the
                // screen behind it. It is kept in a field so that removeMeasureDurationAlert can
                // find it and take it off again.
                stackLayoutMeasureDur = new StackLayout
                {
                    Children = { layoutRoot },
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.FromRgba(0, 0, 0, 130)
                };
                resultGrid.Children.Add(stackLayoutMeasureDur);
                stackLayoutMeasureDur.IsVisible = true;
            }
        }

        /// <summary>
        /// Applies a new time signature to one measure in every part. It builds a one-entry time
        /// object to compute the duration from beats and beat type, then has the editor fit each
        /// part's measure at indexMeasure to that duration.
        /// </summary>
        private void changeMeasureDuration(string beats, string beatType, int indexMeasure)
        {
            time time = new time();
            time.beats = new string[] { beats };
            time.beatType = new string[] { beatType };
            decimal duration = dataReader.getTimeDuration(time);
            // A score without parts skips the loop but still records the undo step and closes the
            // dialog.
            if (scoreViewer.getScore().part != null)
            {
                foreach (scorepartwisePart scorepartwisePart in scoreViewer.getScore().part)
                {
                    if (scorepartwisePart.measure != null)
                    {
                        
                        // Every part that has measures must hold a measure at indexMeasure. The
                        // index is used directly, with no bounds check.
                        scorepartwisePartMeasure measure = scorepartwisePart.measure[indexMeasure];
                       
                        scoreViewer.getScoreEditor().adjustMeasureDuration(null, measure, duration, false, false);

                    }
                }
            }
            // The changes of every part make one undo step, which marks the score unsaved.
            scoreViewer.getScoreEditor().saveUndoRedoOperations();
            // The dialog is closed before the graphic data is rebuilt, so the redraw shows the
            // updated measures without the overlay.
            removeMeasureDurationAlert();
            scoreViewer.getScoreEditor().updateGraphicData();
        }

        /// <summary>
        /// Hides the overlay, takes it out of btnContainer and clears the field, so the next
        /// showMeasureDurationAlert builds a fresh dialog. Both OK and Cancel end here.
        /// </summary>
        private void removeMeasureDurationAlert()
        {
            stackLayoutMeasureDur.IsVisible = false;
            Grid mainGrid = this.FindByName<Grid>("btnContainer");
            mainGrid.Children.Remove(stackLayoutMeasureDur);
            stackLayoutMeasureDur = null;
        }

    }
}
