/*
 * Drives the score page's interactive side by turning touches on the score canvas and the
 * instrument canvas into calls on the score viewer. It also builds the percussion palette for the
 * track under the cursor, keeps at most one submenu open, and starts and stops MIDI playback.
 * Playback runs from StartPlayBack into playScore, which configures the metronome, optionally
 * loads soundfont instruments, converts the MusicXML score to a MIDI file and hands it to the
 * player. The play button, a touch release and onComplete all stop it through StopPlayBack. The
 * playing flag gates touch editing, and the viewer's submenu index is kept in step with the
 * visible layouts by enableSubmenu and hidePlayBackLayouts.
 */
using PDF;
using WelteRix.environmentModels;
using WelteRix.midi;
using WelteRix.musicxml;
using WelteRix.musicxmlUtilities;
using WelteRix.utilities;
using WelteRix.xamarinFormsModals;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Net.Mime;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelteRix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScoreScreen : ContentPage, ScoreUI
    {
        private void rotateScreen()
        {
            orientationManager.switchScreenOrientation();
        }

        /// <summary>
        /// Stores the chosen voice in the editor and then refreshes the four voice labels so the
        /// highlight matches the stored value.
        /// </summary>
        private void pressVoice(int voiceSelected)
        {
            scoreViewer.getScoreEditor().setVoiceIndex(voiceSelected);
            selectVoice();
        }

        public void selectVoice()
        {
            // All four labels are cleared first, so one label is highlighted when the editor's
            // voice index is 1 to 4 and none for any other value; for example index 3 leaves only
            // labelVoice03 coloured.
            labelVoice01.BackgroundColor = Color.Transparent;
            labelVoice02.BackgroundColor = Color.Transparent;
            labelVoice03.BackgroundColor = Color.Transparent;
            labelVoice04.BackgroundColor = Color.Transparent;

            if (scoreViewer.getScoreEditor().getVoiceIndex() == 1)
            {
                labelVoice01.BackgroundColor = bgColorBtn;
            }

            if (scoreViewer.getScoreEditor().getVoiceIndex() == 2)
            {
                labelVoice02.BackgroundColor = bgColorBtn;
            }

            if (scoreViewer.getScoreEditor().getVoiceIndex() == 3)
            {
                labelVoice03.BackgroundColor = bgColorBtn;
            }

            if (scoreViewer.getScoreEditor().getVoiceIndex() == 4)
            {
                labelVoice04.BackgroundColor = bgColorBtn;
            }

        }

        /// <summary>
        /// Plays the percussion sound first, then shows its name and highlights its button. The
        /// name list is indexed by percussionIndex minus 28, so 35 reads entry 7. Values below 28
        /// or past the end of the list still play the sound but leave the label and the highlight
        /// unchanged.
        /// </summary>
        private void onPercussionTouched(int percussionIndex, int index)
        {
            scoreViewer.getScoreEditor().playNotePercussion(percussionIndex);

            List<String> percussionNamesUpper = MIDIConstants.getMidiPercussionNames();

            int indexPercussion = percussionIndex - 28;

            if (indexPercussion >= 0 && indexPercussion < percussionNamesUpper.Count)
            {
                labelPercussion1.Text = percussionNamesUpper[indexPercussion];
                selectPercussion(index);
            }
        }

        /// <summary>
        /// indexPercussion is a child position in lyPercussions0, as captured in
        /// showPercussionButtons, not a MIDI id; every child is reset before the chosen one is
        /// coloured.
        /// </summary>
        private void selectPercussion(int indexPercussion)
        {
            for (int i =0; i < lyPercussions0.Children.Count; i++)
            {
                lyPercussions0.Children[i].BackgroundColor = Color.Transparent;
            }

            lyPercussions0.Children[indexPercussion].BackgroundColor = bgColorBtn;
        }

        /// <summary>
        /// Double-tap action that adds or deletes a note only when the cursor's track is a
        /// percussion track. It passes the MIDI id minus one, so 38 becomes 37, and the last
        /// argument is the inverse of the instrument view's chord selection.
        /// </summary>
        private void addPercussionNote(int percussionNote)
        {
            if (scoreViewer.getScoreEditor().isPercussionTrack())
            {
                scoreViewer.getScoreEditor().addDeleteNote(percussionNote - 1, false, -1, -1, !musicalInstrumentsView.getChordSelected());
            }
        }

        /// <summary>
        /// Rebuilds the palette only when the cursor is on a different track than the one cached in
        /// percussionTrackSelected, so repeated calls on the same track keep the existing buttons
        /// and the current highlight. A track whose header has no MIDI instruments ends up with an
        /// empty palette.
        /// </summary>
        public void showPercussionButtons()
        {
            CursorPosition cursorPosition = scoreViewer.getScoreEditor().getCursorPosition();
            
            if (percussionTrackSelected != cursorPosition.IndexTrack)
            {
                scorepartwisePart part = scoreViewer.getScore().part[cursorPosition.IndexTrack];

                scorepart headerInstruments = dataReader.getPartInHeader(scoreViewer.getScore(), part.id);

                lyPercussions0.Children.Clear();

                if (headerInstruments.midiinstrument != null)
                {
                    for (int i = 0; i < headerInstruments.midiinstrument.Length; i++)
                    {
                        // This takes the position the button will have among the children, so
                        // each tap command captures its own button position.
                        int index = lyPercussions0.Children.Count;
                        midiinstrument midiInstrument = headerInstruments.midiinstrument[i];

                        // Only instruments on MIDI channel 10, the General MIDI percussion
                        // channel, get a button. The child position and i may differ when
                        // non-percussion instruments come between.
                        if (midiInstrument.midichannel != null && midiInstrument.midichannel.Equals("10"))
                        {
                            // The id comes from the instrument's unpitched value when it is
                            // present, and a value that fails to parse leaves midiId at 0 through
                            // TryParse. Without an unpitched value, the id is looked up from the
                            // instrument id instead.
                            int midiId = 0;

                            if (midiInstrument.midiunpitched != null && midiInstrument.midiunpitched.Length > 0)
                            {
                                Int32.TryParse(midiInstrument.midiunpitched, out midiId);
                            } else
                            {
                                midiId = dataReader.getInstrumentId(midiInstrument.id);
                            }

                            // Each button carries two recognizers: a single tap previews the sound
                            // and selects the button, and a double tap enters a note. midiId is
                            // declared inside this iteration, so each lambda keeps the id of its
                            // own instrument.
                            Image imgCanvas = new Image();
                            imgCanvas.Source = getPercussionSource(midiId);
                            imgCanvas.WidthRequest = 18;
                           
                            TapGestureRecognizer onTouch = new TapGestureRecognizer
                            {
                                Command = new Command(() => onPercussionTouched(midiId, index)),
                                NumberOfTapsRequired = 1
                            };

                            imgCanvas.GestureRecognizers.Add(onTouch);

                            TapGestureRecognizer onTouch2 = new TapGestureRecognizer
                            {
                                Command = new Command(() => addPercussionNote(midiId)),
                                NumberOfTapsRequired = 2
                            };

                            imgCanvas.GestureRecognizers.Add(onTouch2);

                            lyPercussions0.Children.Add(imgCanvas);
                        }
                    }
                }

                // The track is cached even when no buttons were added, so the header is not read
                // again until the cursor changes track.
                percussionTrackSelected = cursorPosition.IndexTrack;
            }            
        }

        /// <summary>
        /// Chooses one of three icons by list membership. Ids in the first list get
        /// icon_percussion2 and ids in the second get icon_percussion3. Anything else, including 0
        /// from a failed parse, gets icon_percussion1; for example 42 gives icon 2 and 35 gives
        /// icon 1.
        /// </summary>
        private String getPercussionSource(int instrumentId)
        {
            List<int> idsNew = new List<int>() { 38, 42, 44, 46, 49, 51, 52, 55, 57, 58, 59, 60 };
            List<int> ids = new List<int>() { 53, 54, 56 };

            if (idsNew.Contains(instrumentId))
            {
                return "icon_percussion2.png";
            }
            else if (ids.Contains(instrumentId))
            {
                return "icon_percussion3.png";
            } else
            {
                return "icon_percussion1.png";
            }          
        }

        private void openScoreCreditsModal()
        {
            // The credits modal receives the current score and editor, and the push is not
            // awaited.
            NewScore1Modal newScore1Modal = new NewScore1Modal(sounfontManager, scoreViewer.getScore(), scoreViewer.getScoreEditor());
            Navigation.PushAsync(newScore1Modal);         
        }

        void OnPickerSelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = (Picker)sender;
            int selectedIndex = picker.SelectedIndex;
            // The picker's zero-based index is stored plus one, so index 0 becomes mode 1 and
            // index 2 becomes mode 3.
            metronomeMode = selectedIndex+1; //Number index 1
        }

        void canvasView_PaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKSurface surface = args.Surface;
            SKCanvas canvas = surface.Canvas;

            canvas.Clear(new SKColor(246, 246, 246));

            // The scroll bar scale is the canvas pixel width divided by the view width in
            // device-independent units; for example 2160 / 1080 gives 2.
            float scaleView = (float)(canvas.LocalClipBounds.Width / canvasView.Width);
            scoreViewer.getScoreDrawer().setScaleScrollBar(scaleView);
            

            // initSaveAsPdf is a one-shot request that is cleared before rendering, so the next
            // paint draws normally. In export mode the frame is rendered with true into a PDF
            // export sized to the viewer's page dimensions. The collected pictures are then handed
            // to the save routine, and the export is closed afterwards.
            if (initSaveAsPdf)
            {
                initSaveAsPdf = false;
                drawPerformerPlatforms.setCanvas(canvas);
                drawPerformerPlatforms.initPdfExport((int)scoreViewer.getPageWidth(), (int)scoreViewer.getPageHeight());
                scoreViewer.runFrame(true);

                List<Picture> pdfExported = drawPerformerPlatforms.getPdfExported();
                saveFileUsingFilePickerPDF(pdfExported);

                drawPerformerPlatforms.closePdfExport();
            } else
            {
                // setCanvas runs before runFrame on every paint, so drawing targets the canvas
                // supplied with the current PaintSurface call.
                drawPerformerPlatforms.setCanvas(canvas);
                scoreViewer.runFrame(false);
            }
        }

        void instrumentsView_PaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKSurface surface = args.Surface;
            SKCanvas canvas = surface.Canvas;

            canvas.Clear(SKColors.White);

            // The zoom correction is computed only once. A negative value marks it as unset, and
            // it stays unset until the view has a real height. It is the pixel height divided by
            // the view height; for example 600 / 300 gives 2.
            if (musicalInstrumentsView.getZoomCorrection() < 0 && instrumentsView1.Height > 0)
            {
                musicalInstrumentsView.setZoomCorrection(info.Height / (float)instrumentsView1.Height);
            }

            musicalInstrumentsView.drawFrame(canvas, info);
        }

        /// <summary>
        /// Touch handler for the score canvas. While playing, touches are only tracked and any
        /// release requests a stop. Otherwise a press chooses between scrolling and editing from
        /// the x position, two or more touches zoom, and a release commits the tempo and fret
        /// entries before the edit is applied.
        /// </summary>
        private void OnTouch(object sender, SKTouchEventArgs e)
        {
            switch (e.ActionType)
            {
                case SKTouchAction.Pressed: //Ya toco la pantalla
                    if (!playing)
                    {
                        // isScrollArea is decided once per press and is reused by the following
                        // moves and the release, so a drag that starts in the scroll area keeps
                        // scrolling even after it leaves that area.
                        isScrollArea = scoreViewer.getScoreDrawer().isScrollArea(e.Location.X);

                        if (isScrollArea)
                        {
                            scoreViewer.onActionScroll(e.Location.X, e.Location.Y);
                        } else
                        {
                            scoreViewer.onActionDown(e.Location.X, e.Location.Y);
                        }

                        hidePlayBackLayouts();
                    }
                    // dragDictionary holds one location per active touch id. Its count decides
                    // between zoom and single-touch handling in Moved, and Released removes the id
                    // again.
                    dragDictionary[e.Id] = e.Location; // add pressed second finger
                    break;

                case SKTouchAction.Moved: //Estoy haciendo scroll en la pantalla
                    if (!playing)
                    {
                        // With two or more touches, the first two locations met while enumerating
                        // the keys become the zoom fingers, and any further touches are ignored.
                        if (dragDictionary.Keys.Count > 1)
                        {
                            dragDictionary[e.Id] = e.Location;

                            SKPoint? firstFinger = null;
                            SKPoint? secondFinger = null;

                            foreach (long id in dragDictionary.Keys)
                            {
                                if (!firstFinger.HasValue)
                                {
                                    firstFinger = dragDictionary[id];
                                }
                                else if (!secondFinger.HasValue)
                                {
                                    secondFinger = dragDictionary[id];
                                }
                            }

                            scoreViewer.actionZoom(firstFinger.Value.X, firstFinger.Value.Y, secondFinger.Value.X, secondFinger.Value.Y);
                        } else if (dragDictionary.Keys.Count > 0)
                        {
                            if (isScrollArea)
                            {
                                scoreViewer.onActionScroll(e.Location.X, e.Location.Y);
                            }
                            else
                            {
                                scoreViewer.onActionMove(e.Location.X, e.Location.Y);
                            }
                        }
                    }
                    break;

                case SKTouchAction.Released:
                    dragDictionary.Remove(e.Id);

                    // Releasing any touch during playback requests a stop, which StopPlayBack
                    // ignores during the first second. A release that ends a scroll skips the
                    // commit below and only clears the add-note guide line.
                    if (playing)
                    {
                        StopPlayBack();
                    }
                    else if (!isScrollArea)
                    {
                        // Tempo text is read this way: empty text keeps 120, a number is used as
                        // it is, and non-numeric text becomes -1 because a failed TryParse would
                        // otherwise leave 0. For example "90" gives 90, "" gives 120 and "abc"
                        // gives -1.
                        int tempo = 120;
                        bool ok = false;
                        if (entryTempo1.Text.Length > 0)
                        {
                            ok = Int32.TryParse(entryTempo1.Text, out tempo);

                            if (!ok)
                            {
                                tempo = -1;
                            }
                        }
                        scoreViewer.setTempo(tempo);
                        scoreViewer.setWordsTempo(entryTempoText1.Text);

                        // The fret entry follows the same pattern with a default of 0, so "" gives
                        // 0, "5" gives 5 and "x" gives -1. Tempo, tempo words and fret are all set
                        // before onActionUp, which runs last.
                        int fretValue = 0;
                        if (entryFretText0.Text.Length > 0)
                        {
                            ok = Int32.TryParse(entryFretText0.Text, out fretValue);

                            if (!ok)
                            {
                                fretValue = -1;
                            }
                        }
                        scoreViewer.setFret(fretValue);

                        scoreViewer.onActionUp(e.Location.X, e.Location.Y);
                    }

                    // This runs for every release, including during playback, and passes -1, -1 to
                    // the drawer's add-note guide line.
                    scoreViewer.getScoreDrawer().setDrawLineAddNote(-1, -1);
                    break;

                case SKTouchAction.Cancelled:
                    break;
                case SKTouchAction.Entered:
                    break;
                case SKTouchAction.Exited:
                    break;
                default:
                    break;
            }

            // mark the event as handled, so the Skia event doesn’t propagate
            e.Handled = true;

            // Update the UI
            ((SKCanvasView)sender).InvalidateSurface();
        }

        /// <summary>
        /// Touch handler for the instrument canvas. A press sends its position with false and sets
        /// isPressed, moves send their position with true only while isPressed is set, and a
        /// release clears the flag. Each event also repaints the view.
        /// </summary>
        private void OnTouchInstrument(object sender, SKTouchEventArgs e)
        {
            switch (e.ActionType)
            {
                case SKTouchAction.Pressed: //Ya toco la pantalla
                    musicalInstrumentsView.onTouch(e.Location.X, e.Location.Y, false);
                    isPressed = true;
                    hidePlayBackLayouts();
                    break;

                case SKTouchAction.Moved: //Estoy haciendo scroll en la pantalla
                    if (isPressed)
                    {
                        musicalInstrumentsView.onTouch(e.Location.X, e.Location.Y, true);
                    }
                    break;

                case SKTouchAction.Released:
                    isPressed = false;
                    break;
                default:
                    break;
            }

            // mark the event as handled, so the Skia event doesn’t propagate
            e.Handled = true;

            // Update the UI
            ((SKCanvasView)sender).InvalidateSurface();
        }

        /// <summary>
        /// Finds a manifest resource by a case-insensitive suffix of its full name, so "score.xml"
        /// matches "App.Resources.score.xml". It throws when nothing matches and also when more
        /// than one name matches, listing the matches in the message. The returned stream therefore
        /// always comes from exactly one resource.
        /// </summary>
        public System.IO.Stream GetEmbeddedResourceStream(Assembly assembly, string resourceFileName)
        {
            var names = assembly.GetManifestResourceNames();
            var matches = names.Where(x => x.EndsWith(resourceFileName, StringComparison.CurrentCultureIgnoreCase)).ToArray();

            if (!matches.Any())
            {
                throw new Exception($"Resource ending with {resourceFileName} not found.");
            }

            if (matches.Count() > 1)
            {
                throw new Exception($"Multiple resources ending with {resourceFileName} found: {Environment.NewLine}{string.Join(Environment.NewLine, matches)}");
            }

            return assembly.GetManifestResourceStream(matches.Single());
        }

        private void moveToPrevious()
        {
            scoreViewer.moveToPrevious();
        }

        private void moveToStart()
        {
            scoreViewer.moveToStart();
        }

        /// <summary>
        /// Toggles playback, and hidePlayBackLayouts runs in either case, closing the play and
        /// metronome options.
        /// </summary>
        private void playButtonClicked()
        {
            if (playing)
            {
                StopPlayBack();
            } else
            {
                StartPlayBack();
            }

            hidePlayBackLayouts();
        }
        
        /// <summary>
        /// Stops only when playing and when at least 1000 ms have passed since StartPlayBack
        /// recorded playTime. With playTime 5000, a call at 5600 is ignored and playback continues.
        /// A call at 6100 stops the player, shows stkLayout0 again, restores the submenu that was
        /// open before playback and refreshes the button colours.
        /// </summary>
        private void StopPlayBack() {
            if (playing && getCurrentTime() - playTime >= 1000) {
                scoreViewer.getMidiPlayer().stopPlayBack();
                stkLayout0.IsVisible = true;
                playing = false;

                enableSubmenu(submenuBeforePlaying);
                updateBackgroundButtons();
            }
        }

        /// <summary>
        /// playing is set before playScore is called, and playScore is async void. When it awaits
        /// instrument loading it returns early, so the lines below can run while loading is still
        /// in progress. The open submenu index is saved for StopPlayBack, and all submenus are
        /// closed with -1.
        /// </summary>
        private void StartPlayBack()
        {
            if (!playing) {
                playing = true;
                playScore(); //Play Score         

                stkLayout0.IsVisible = false;

                submenuBeforePlaying = scoreViewer.getSubmenuIndex();
                enableSubmenu(-1);
                
                playTime = getCurrentTime();
            }
        }

        private long getCurrentTime()
        {
            // Local time in milliseconds from DateTime ticks, at 10,000 ticks per millisecond; for
            // example 50,000,000 ticks gives 5000.
            return DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
        }

        /// <summary>
        /// Prepares and starts one playback run: it sets up the metronome, optionally loads
        /// soundfonts, converts the score to MIDI and then plays it either looped or in full.
        /// </summary>
        private async void playScore()
        {
            byte noteToPlay = 33; 

            if (scoreViewer.getOutputMode() == 0) {
                noteToPlay = 33;
            }

            bool metronomeSound = false;
            bool metronomeVoice = false;

            // metronomeMode 2 turns on only the sound flag, 4 turns on only the voice flag, 3
            // turns on both, and 1 or any other value turns on neither.
            if (metronomeMode == 2 || metronomeMode == 3)
            {
                metronomeSound = true;
            }

            if (metronomeMode == 4 || metronomeMode == 3)
            {
                metronomeVoice = true;
            }

            scoreViewer.getMidiPlayer().setMetronomeData(scoreViewer.getTimes(), scoreViewer.getMeasureNumberTimes(), scoreViewer.getDursMeasures(), scoreViewer.getMeasuresPlayOrder());
            
            // The metronome starts from the viewer's current measure index.
            scoreViewer.getMidiPlayer().setMetronomeConfig(metronomeSound, metronomeVoice, scoreViewer.getIndexMeasure());

            scoreViewer.getMidiPlayer().setVolumeMetronome(volumeMetronome);

            scoreViewer.getMidiPlayer().setByteNote(noteToPlay);

            // Output mode 1 needs soundfont instruments in memory before playback. playing is
            // checked again after the await, because playback may have been stopped while loading;
            // in that case nothing is converted or played.
            if (scoreViewer.getOutputMode() == 1)
            {
                await loadInstrumentsInMemory();

                if (!playing)
                {
                    return;
                }
            }

            MusicXMLMidiConversor midiConversor = new MusicXMLMidiConversor();
            // The score is converted using the slider tempo passed through
            // dataReader.getTempoValue and the slider volume, both truncated to int.
            MIDIFile midiFile = midiConversor.musicXMLToMidi(scoreViewer.getScore(), scoreViewer.getDursMeasures(), scoreViewer.getTempos(), dataReader.getTempoValue((int)sliderTempo.Value), (int)sliderVolume.Value);

            if (loopActivated)
            {
                // The loop bounds from the loop dialog are passed reduced by one, so a loop from 3
                // to 5 is passed as 2 and 4, together with the measure durations, tempos and play
                // order.
                scoreViewer.getMidiPlayer().playLoop(sounfontManager, midiFile, loopStart - 1, loopEnd - 1, scoreViewer.getDursMeasures(), 480, scoreViewer.getTempos(), scoreViewer.getMeasuresPlayOrder(), scoreViewer.getOutputMode(), scoreViewer.getScore());
            } else
            {
                scoreViewer.getMidiPlayer().playMidi(sounfontManager, midiFile, true, scoreViewer.getOutputMode(), scoreViewer.getScore());
            }
        }
                
        /// <summary>
        /// Makes sure soundfonts exist, then registers one preset per audible part, plus a drum
        /// preset when needed, and loads the samples. The two loading messages bracket these two
        /// phases.
        /// </summary>
        private async Task loadInstrumentsInMemory()
        {
            showLoadingMessage(translateExt.transltR("LoadingSoundfonts"));

            // When no soundfont file is loaded, the list is cleaned, the default soundfont is
            // installed and soundfonts are loaded. Otherwise the soundfonts already loaded are
            // reused.
            if (sounfontManager.Sf2File.Count == 0)
            {
                sounfontManager.cleanSoundfonts();
                await sounfontManager.installDefaultSoundfont();
                await sounfontManager.loadSoundfonts();
            }

            removeLoadingMessage();

            showLoadingMessage(translateExt.transltR("LoadingSamples"));

            // instrumentsId and channels are parallel lists in which entry i pairs a preset index
            // with its MIDI channel. For example, a part on channel 1 whose program and bank match
            // the preset at index 4 adds 4 to the first list and 1 to the second.
            List<int> instrumentsId = new List<int>();
            List<int> channels = new List<int>();

            List<String> audibleTracks = dataReader.getAudibleTracks(scoreViewer.getScore());
            bool drumsOnit = false;

            /*Extract instruments and channels of the score*/
            foreach (object element in scoreViewer.getScore().partlist.Items)
            {
                // Only scorepart items from the part list are considered, and only those listed as
                // audible. A part whose program and bank have no matching preset, giving an index
                // below 0, is skipped and loads nothing.
                if (element.GetType() == typeof(scorepart))
                {
                    scorepart scorePart = (scorepart)element;
                    scorepartwisePart part = dataReader.getPart(scoreViewer.getScore(), scorePart.id);
                    if (audibleTracks.Contains(scorePart.id))
                    {
                        int program = dataReader.getMidiProgram(scorePart);
                        int bank = dataReader.getMidiBank(scorePart);


                        int presetIndex = dataReader.getMidiPresetWithProgram(sounfontManager.getMidiPresets(), program, bank);

                        if (presetIndex >= 0)
                        {
                            int channel = dataReader.getMidiChannel(scorePart);
                            channels.Add(channel);
                            instrumentsId.Add(presetIndex);

                            // drumsOnit records whether any part that was added already uses
                            // channel 10.
                            if (channel == 10)
                            {
                                drumsOnit = true;
                            }
                        }
                    }
                }
            }

            // A drum preset, program 1 in bank 129, is added on channel 10 when no audible
            // part uses that channel. This presumably keeps percussion available, for example for
            // the metronome. If no preset matches (a soundfont without drums), no channel is added.
            if (!drumsOnit)
            {
                int drumsIndex = dataReader.getMidiPresetWithProgram(sounfontManager.getMidiPresets(), 1, 129);
                if (drumsIndex >= 0)
                {
                    channels.Add(10);
                    instrumentsId.Add(drumsIndex);
                }
            }


            sounfontManager.loadInstrumentsInMemory(instrumentsId, channels);
            await sounfontManager.loadSamples(false);

            removeLoadingMessage();
        }

        public void onComplete() {
            // Completion also goes through StopPlayBack, so it is subject to the same one-second
            // rule as a manual stop.
            StopPlayBack();
        }

        /// <summary>
        /// Static entry point for the back button. It returns true when a score screen is current
        /// and has taken the press, and false otherwise.
        /// </summary>
        public static bool backPressedPage()
        {
            if (curScoreScreen != null)
            {
                curScoreScreen.backPressed();
                return true;
            }

            return false;
        }

        public async void backPressed()
        {
            // In the editor version, unsaved changes open the save dialog instead of closing the
            // page; every other case closes the page.
            if (Constants.VERSION == Constants.FORTE_EDITOR_VERSION && !isSaveFileDone)
            {
                showSaveDialog(translateExt.transltR("SaveChangesBeforeClosing"));
            } else
            {
                await closePage();
            }
        }

        private async Task closePage()
        {
            // curScoreScreen is cleared before the pop, so backPressedPage stops routing back
            // presses to this page while the pop is still in progress.
            curScoreScreen = null;
            await Navigation.PopAsync();
        }

        private void moveToEnd()
        {
            scoreViewer.moveToEnd();
        }

        private void moveToNext()
        {
            scoreViewer.moveToNext();
        }

        private void playShowHideClicked()
        {
            enableSubmenu(0);
            updateBackgroundButtons();
            // The zoom slider is synced to the viewer's zoom, so zoom 1.5 sets the slider to 150.
            sliderZoom.Value = (int)(100.0f * scoreViewer.getZoomLevel());
        }

        private void metronomeShowHideClicked()
        {
            enableSubmenu(1);
            updateBackgroundButtons();
        }

        private void editorShowHideClicked()
        {
            // In the reader version the editor is not opened and getPremium runs instead.
            if (Constants.VERSION == Constants.FORTE_READER_VERSION)
            {
                getPremium();
            } else
            {
                enableSubmenu(2);
                updateBackgroundButtons();
            }
        }

        /// <summary>
        /// Shows at most one submenu: 0 means play options, 1 means metronome and EDITOR_INDEX
        /// means editor, while any other value such as -1 hides all three. Selecting the submenu
        /// that is already open hides it and records -1, so repeated clicks toggle it. For example,
        /// enableSubmenu(1) while the metronome options are visible hides them and stores -1 in the
        /// viewer.
        /// </summary>
        private void enableSubmenu(int submenuIndex)
        {
            if (submenuIndex != 0)
            {
                lyPlayOptions1.IsVisible = false;
            }

            if (submenuIndex != 1)
            {
                lyMetronomeOptions1.IsVisible = false;
            }

            if (submenuIndex != EDITOR_INDEX)
            {
                lyEditor1.IsVisible = false;
            }

            if (submenuIndex == 0)
            {
                if (lyPlayOptions1.IsVisible)
                {
                    lyPlayOptions1.IsVisible = false;
                    submenuIndex = -1;
                } else
                {
                    lyPlayOptions1.IsVisible = true;
                }
            }

            if (submenuIndex == 1)
            {
                if (lyMetronomeOptions1.IsVisible)
                {
                    lyMetronomeOptions1.IsVisible = false;
                    submenuIndex = -1;
                }
                else
                {
                    lyMetronomeOptions1.IsVisible = true;
                }
            }

            if (submenuIndex == EDITOR_INDEX)
            {
                if (lyEditor1.IsVisible)
                {
                    lyEditor1.IsVisible = false;
                    submenuIndex = -1;
                }
                else
                {
                    lyEditor1.IsVisible = true;
                    // Opening the editor on non-PC platforms raises the zoom to at least 3, and a
                    // zoom that is already higher is kept.
                    if (!FileManagerPlatform.isPCPlatform() && scoreViewer.getZoomLevel() < 3)
                    {
                        scoreViewer.setZoomLevel(3);
                    }
                }
            }

            // The editor's secondary row follows the final visibility of the editor layout.
            lyEditorSubmenus1.IsVisible = lyEditor1.IsVisible;

            scoreViewer.setSubmenuIndex(submenuIndex);
        }

        private void hidePlayBackLayouts()
        {
            // The viewer's index is reset only when the play or metronome options were the open
            // submenu, so an open editor keeps its index.
            if (scoreViewer.getSubmenuIndex() == 0 || scoreViewer.getSubmenuIndex() == 1)
            {
                scoreViewer.setSubmenuIndex(-1);
            }

            lyMetronomeOptions1.IsVisible = false;
            lyPlayOptions1.IsVisible = false;
            updateBackgroundButtons();
        }

        /// <summary>
        /// Colours each submenu button from its layout's visibility, which is why it is called
        /// after visibility changes.
        /// </summary>
        private void updateBackgroundButtons()
        {
            if (lyMetronomeOptions1.IsVisible)
            {
                metronomeButtonOptions1.BackgroundColor = bgColorBtn;
            } else
            {
                metronomeButtonOptions1.BackgroundColor = Color.Transparent;
            }

            if (lyPlayOptions1.IsVisible)
            {
                playButtonOptions1.BackgroundColor = bgColorBtn;
            }
            else
            {
                playButtonOptions1.BackgroundColor = Color.Transparent;
            }

            if (lyEditor1.IsVisible)
            {
                btnEditor1.BackgroundColor = bgColorBtn;
            }
            else
            {
                btnEditor1.BackgroundColor = Color.Transparent;
            }
        }

        private void enableLoop()
        {
            showLoopAlert();
        }

        public void onLoopDialogClosed(bool loopActivated, int loopStart, int loopEnd)
        {
            // The stored loop settings are read only by playScore, so they take effect at the next
            // playback start, not on a run already in progress.
            this.loopActivated = loopActivated;
            this.loopStart = loopStart;
            this.loopEnd = loopEnd;
        }

        /// <summary>
        /// Shows a modal page holding the given default file name. It returns a task that completes
        /// with the entered text on Ok or with null on Cancel, in both cases after the modal has
        /// been popped.
        /// </summary>
        public Task<string> InputBoxFileName(INavigation navigation, string fileNameDefault)
        {
            var tcs = new TaskCompletionSource<string>();

            Label lblFile = new Label { Text = translateExt.transltR("File"), HorizontalOptions = LayoutOptions.Center, FontAttributes = FontAttributes.Bold, TextColor = Color.White };

            Label lblMessage = new Label { Text = translateExt.transltR("EnterFileName"), TextColor = Color.White };

            Entry txtInput = new Entry
            {
                Text = fileNameDefault,
                BackgroundColor = Color.White,
                TextColor = Color.Black
            };

            Button okButton = new Button { Text = "Ok", WidthRequest = 100, BackgroundColor = Color.FromRgb(0.8, 0.8, 0.8), Padding = new Thickness(15, 8, 15, 8) };
            okButton.Clicked += async (s, e) => {
                // Close the modal first and wait for it
                var result = txtInput.Text;
                await navigation.PopModalAsync();
                tcs.SetResult(result);
            };

            Button cancelButton = new Button { Text = "Cancel", WidthRequest = 100, BackgroundColor = Color.FromRgb(0.8, 0.8, 0.8), Padding = new Thickness(15, 8, 15, 8) };
            cancelButton.Clicked += async (s, e) => {
                await navigation.PopModalAsync();
                tcs.SetResult(null);
            };

            StackLayout buttonStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { okButton, cancelButton }
            };

            var stackLayout = new StackLayout
            {
                Padding = new Thickness(0, 40, 0, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical,
                Children = { lblFile, lblMessage, txtInput, buttonStack }
            };

            var page = new ContentPage
            {
                Content = stackLayout,
                BackgroundImageSource = "background2.png"
            };

            navigation.PushModalAsync(page);

            // Focus the entry after the modal is shown
            txtInput.Focus();

            return tcs.Task;
        }

        /// <summary>
        /// Replaces the last extension with .fnfm, or appends .fnfm when there is none. For example
        /// "song.xml" gives "song.fnfm", "a.b.xml" gives "a.b.fnfm" and "song" gives "song.fnfm".
        /// </summary>
        private String getFNFMName(String fileName)
        {
            String result = fileName;
            int index = fileName.LastIndexOf(".");

            if (index >= 0)
            {
                result = result.Substring(0, index);
            }
            result += ".fnfm";

            return result;
        }

        private void enableTracks()
        {
            // pressedEnableTracks blocks a second tracks modal until onTracksModalClosed clears
            // it. In the reader version getPremium runs instead and the flag stays unset.
            if (!pressedEnableTracks)
            {
                if (Constants.VERSION == Constants.FORTE_READER_VERSION)
                {
                    getPremium();
                } else
                {
                    TracksModal tracksModal = new TracksModal(sounfontManager, Navigation, scoreViewer.getOutputMode(), scoreViewer, this);

                    Navigation.PushModalAsync(tracksModal);

                    pressedEnableTracks = true;
                }
            }            
        }

        /// <summary>
        /// Applies the output mode chosen in the tracks modal and refreshes the editor's graphic
        /// data. It persists the mode under OUTPUT_MODE_KEY in the application properties, and that
        /// save is started without being awaited.
        /// </summary>
        public void onTracksModalClosed(int outputMode)
        {
            pressedEnableTracks = false;
            scoreViewer.setOutputMode(outputMode);
            scoreViewer.getScoreEditor().updateGraphicData();
            hidePlayBackLayouts();

            Application.Current.Properties[OUTPUT_MODE_KEY] = scoreViewer.getOutputMode();
            Application.Current.SavePropertiesAsync();
            onUIUndoRedoButtonsUpdate();
        }

        private void moveTempo(object sender, EventArgs args)
        {
            // The label shows the slider value after it has passed through
            // dataReader.getTempoValue, followed by a percent sign.
            labelTempo1.Text = translateExt.transltR("Tempo") + "  " + dataReader.getTempoValue((int)sliderTempo.Value).ToString() + "%";            
        }

        private void moveZoom(object sender, EventArgs args)
        {
            // The slider holds a percentage and the viewer zoom is a factor, so 150 on the slider
            // sets zoom 1.5 and the label "Zoom  150%".
            scoreViewer.setZoomLevel((float)(sliderZoom.Value / 100.0));
            labelZoom.Text = "Zoom" + "  " + ((int)sliderZoom.Value).ToString() + "%";   
        }

        private void switchCursor()
        {
            // Toggles cursor drawing first, so the icon chosen below matches the new state;
            // PELRIRA_VERSION uses its own icon for the on state.
            scoreViewer.switchDrawcursor();

            if (scoreViewer.isDrawcursor())
            {
                if (Constants.VERSION == Constants.PELRIRA_VERSION) { 
                    ChangeCursor1.Source = "cursor_on_pelrira.png";
                } else { 
                    ChangeCursor1.Source = "cursor_on.png";
                }
            }
            else
            {
                ChangeCursor1.Source = "cursor_out.png";
            }
        }
    }
}
