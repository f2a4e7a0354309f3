/*
 * Builds the score page and wires it to the score viewer, the MIDI players and a drawing surface
 * for instruments. The constructor runs in a fixed order: first the XAML tree, then the embedded
 * font and image streams, then the drawing platform and score viewer with its two players and the
 * score. After that it looks up named controls and gives each a single-tap recognizer that calls a
 * handler, often with a fixed integer code. Last, it restores stored output mode and zoom, decides
 * whether the advertisement shows and locks to landscape. startRedrawTimer repaints both canvases
 * about sixty times a second, and a generation counter ensures that only the newest timer keeps
 * running. The fields after the constructor hold editor, loop, metronome and file-format state
 * that the handlers share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WelteRix.musicxmlUtilities;
using LocalizationDemo;

using Xamarin.Forms;
using Plugin.InAppBilling;

namespace WelteRix
{
public partial class ScoreScreen : ContentPage, environmentModels.ScoreUI
{



    /// <summary>
    /// Translator used later for the three metronome picker entries and the tempo label; transltR
    /// takes the English text as its lookup key.
    /// </summary>
    TranslateExtension translateExt = new TranslateExtension();

    /// <summary>
    /// filePath decides the save icon state (non-null means the score came from a stored file),
    /// fileName is kept without its extension, and score is handed straight to the viewer. The
    /// soundfont manager both feeds the main MIDI player's synth and is kept in a field.
    /// </summary>
    public ScoreScreen(sf2.soundfontFormat.samples.SoundfontManager sounfontManager, string filePath, string fileName, scorepartwise score)
    {


        // Has to run first. Every FindByName call below depends on the tree it builds. FindByName
        // returns null for an unknown name, so a missing element would make the cast succeed but
        // the following GestureRecognizers access throw NullReferenceException.
        InitializeComponent();

        // Records this instance as the current score screen before any viewer or player that
        // receives `this` is created.
        curScoreScreen = this;

        // Multiplier applied to each colour channel, so every channel of the button colour keeps
        // 70% of its value.
        float factorLighten = 0.7f;

        // Color channels are doubles from 0 to 1. With BUTTONS_COLOR built from (145, 186, 82),
        // the channels are about 0.569, 0.729 and 0.322. Scaled by 0.7 they become about 0.398,
        // 0.511 and 0.225, and alpha is fixed at 0.15, giving a faint, darker tint. BUTTONS_COLOR
        // is a field initializer, so it is already set when this line runs.
        bgColorBtn = Xamarin.Forms.Color.FromRgba((float)(BUTTONS_COLOR.R * factorLighten), (float)(BUTTONS_COLOR.G * factorLighten), (float)(BUTTONS_COLOR.B * factorLighten), 0.15f);

        // Removes the NavigationPage title bar from this page. Navigation back goes through the
        // btnBack and btnBackGetPremium taps wired below.
        NavigationPage.SetHasNavigationBar(this, false);



        // Resources are looked up in the assembly that defines ScoreScreen, so the embedded file
        // names below must be present in that assembly.
        System.Reflection.Assembly thisAssembly = System.Reflection.Assembly.GetAssembly(typeof(ScoreScreen));
        // The six font streams are passed positionally to DrawPerformerPlatforms, so the order T,
        // R, B, I, BI, C here must match that constructor's parameter order.
        Stream fileStreamT = GetEmbeddedResourceStream(thisAssembly, "MidisoftClassic.ttf");
        Stream fileStreamR = GetEmbeddedResourceStream(thisAssembly, "Roboto-Regular.ttf");
        Stream fileStreamB = GetEmbeddedResourceStream(thisAssembly, "Roboto-Bold.ttf");
        Stream fileStreamI = GetEmbeddedResourceStream(thisAssembly, "Roboto-Italic.ttf");
        Stream fileStreamBI = GetEmbeddedResourceStream(thisAssembly, "Roboto-BoldItalic.ttf");
        Stream fileStreamC = GetEmbeddedResourceStream(thisAssembly, "SimSun.ttf");

        // The guitar, bass and flute images are only handed to MusicalInstrumentsView at the end
        // of the constructor, which is why they stay in locals until then.
        Stream guitarStream = GetEmbeddedResourceStream(thisAssembly, "guitar.png");

        Stream bassStream = GetEmbeddedResourceStream(thisAssembly, "bass.png");

        Stream fluteStream = GetEmbeddedResourceStream(thisAssembly, "flute.png");



        // White and black key images, passed as one pair to MusicalInstrumentsView.
        Stream keyStream = GetEmbeddedResourceStream(thisAssembly, "tecla.png");
        Stream keyBlackStream = GetEmbeddedResourceStream(thisAssembly, "tecla_negra.png");

        // Previous and next arrow images for the instruments view. They are separate from the
        // btnPrevious and btnNext page buttons wired later.
        Stream arrowPreviousStream = GetEmbeddedResourceStream(thisAssembly, "arrow_previous.png");
        Stream arrowNextStream = GetEmbeddedResourceStream(thisAssembly, "arrow_next.png");

        // Default zoom-in icon. In the PELRIRA edition the same local is reassigned before it is
        // used.
        Stream zoomPlusStream = GetEmbeddedResourceStream(thisAssembly, "zoom+.png");

        // Default zoom-out icon, reassigned under the same condition as the zoom-in icon.
        Stream zoomLessStream = GetEmbeddedResourceStream(thisAssembly, "zoom-.png");

        // Chord image, the last stream given to MusicalInstrumentsView.
        Stream chordStream = GetEmbeddedResourceStream(thisAssembly, "chord.png");

        // In the PELRIRA edition only the two zoom icons are replaced. This has to happen before the
        // streams are handed to MusicalInstrumentsView below.
        if (utilities.Constants.VERSION == utilities.Constants.PELRIRA_VERSION)
        {
            // Reassigns the local, so the PELRIRA image is the one MusicalInstrumentsView
            // receives.
            zoomPlusStream = GetEmbeddedResourceStream(thisAssembly, "zoom+_pelrira.png");
            // Same swap for the zoom-out icon. Both must happen together so the pair of icons
            // matches.
            zoomLessStream = GetEmbeddedResourceStream(thisAssembly, "zoom-_pelrira.png");
        }


        // Builds the text-drawing platform from the six fonts. It has to exist before the score
        // viewer, which takes it as its first argument.
        drawPerformerPlatforms = new plaform.DrawPerformerPlatforms(fileStreamT, fileStreamR, fileStreamB, fileStreamI, fileStreamBI, fileStreamC);

        // The viewer gets the platform, a true flag and this page as its ScoreUI, which is how it
        // calls back into the page.
        scoreViewer = new viewers.ScoreViewer(drawPerformerPlatforms, true, this);

        // Main player, built on the synth taken from the soundfont manager.
        scoreViewer.setMidiPlayer(new midiTools.MidiPlayer(this, sounfontManager.getForteSynth()));

        // Second player, built with no synth and attached as the viewer's instant player.
        scoreViewer.setMidiPlayerInstant(new midiTools.MidiPlayer(this, null));

        // The score is set only after both players are attached, so the viewer already has them
        // when it receives the score.
        scoreViewer.setScore(score);

        // Tempo label kept in a field for later updates.
        labelTempo1 = (Xamarin.Forms.Label)FindByName("LabelTempo");

        // Tempo slider kept in a field so its range and value can be set below.
        sliderTempo = (Xamarin.Forms.Slider)FindByName("SliderTempo");

        // Maximum is set before Value because a Xamarin.Forms Slider clamps Value into [Minimum,
        // Maximum]. With the default maximum of 1, setting Value to 50 first would leave it at 1.
        // The slider now runs from the default minimum of 0 up to 150.
        sliderTempo.Maximum = 150;
        // Starting tempo value, inside the 0 to 150 range set just above.
        sliderTempo.Value = 50;

        // Metronome options panel. It is hidden further down in the constructor.
        lyMetronomeOptions1 = (Xamarin.Forms.StackLayout)FindByName("lyMetronomeOptions");
        // Play options panel, hidden together with the metronome panel.
        lyPlayOptions1 = (Xamarin.Forms.StackLayout)FindByName("lyPlayOptions");
        // Image that toggles the play options panel. The same element is found again by name when
        // its tap is wired.
        playButtonOptions1 = (Xamarin.Forms.Image)FindByName("playButtonOptions");

        // Kept in a field. The tap on this image is wired separately through a fresh FindByName
        // call.
        metronomeButtonOptions1 = (Xamarin.Forms.Image)FindByName("metronomeButtonOptions");
        // Editor toggle button, kept in a field so other code can reach it after construction.
        btnEditor1 = ((Xamarin.Forms.Image)FindByName("btnEditor"));
        // Every recognizer in this constructor follows the same pattern: one tap runs a Command
        // whose lambda calls a handler on this page. The lambda captures `this`, so the handler
        // always sees the page's current field values.
        btnEditor1.GestureRecognizers.Add(new TapGestureRecognizer
        {

            Command = new Command(() => editorShowHideClicked()),
            NumberOfTapsRequired = 1
        });

        ((Xamarin.Forms.Image)FindByName("mixerButton")).GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => enableTracks()),
            NumberOfTapsRequired = 1
        });

        ((Xamarin.Forms.Image)FindByName("pianoButton")).GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchKeyboard()),
            NumberOfTapsRequired = 1
        });


        ((Xamarin.Forms.Image)FindByName("btnPlayBack")).GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => playButtonClicked()),
            NumberOfTapsRequired = 1
        });


        ((Xamarin.Forms.Image)FindByName("metronomeButtonOptions")).GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => metronomeShowHideClicked()),
            NumberOfTapsRequired = 1
        });


        // Cursor switch button, stored in a field and wired to switchCursor.
        ChangeCursor1 = ((Xamarin.Forms.Image)FindByName("ChangeCursor"));
        // One tap calls switchCursor with no arguments.
        ChangeCursor1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchCursor()),
            NumberOfTapsRequired = 1
        });
        // Loop button, stored in a field. enableLoop presumably works with the loopStart and
        // loopEnd fields declared below, which both start at 1.
        btnLoop1 = ((Xamarin.Forms.Image)FindByName("btnLoop"));
        // One tap calls enableLoop.
        btnLoop1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => enableLoop()),
            NumberOfTapsRequired = 1
        });
        ((Xamarin.Forms.Image)FindByName("btnPlay2")).GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => moveToStart()),
            NumberOfTapsRequired = 1
        });
        ((Xamarin.Forms.Image)FindByName("btnPlay5")).GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => moveToEnd()),
            NumberOfTapsRequired = 1
        });

        ((Xamarin.Forms.Image)FindByName("playButtonOptions")).GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => playShowHideClicked()),
            NumberOfTapsRequired = 1
        });

        ((Xamarin.Forms.Image)FindByName("btnPlay1")).GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => moveToPrevious()),
            NumberOfTapsRequired = 1
        });
        ((Xamarin.Forms.Image)FindByName("btnPlay6")).GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => moveToNext()),
            NumberOfTapsRequired = 1
        });
        ((Xamarin.Forms.Image)FindByName("btnBack")).GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => backPressed()),
            NumberOfTapsRequired = 1
        });
        ((Xamarin.Forms.Image)FindByName("btnBackGetPremium")).GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => backPressed()),
            NumberOfTapsRequired = 1
        });


        // Share button. The tap always calls showShareAlert with the fixed arguments true and
        // false.
        imageShare1 = ((Xamarin.Forms.Image)FindByName("imageShare"));
        // The flags are constants in the lambda, so every tap on this image opens the same share
        // variant.
        imageShare1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => showShareAlert(true, false)),
            NumberOfTapsRequired = 1
        });
        // Save button, stored in a field so updateSaveFileIcon can act on it.
        imageSaveFile1 = ((Xamarin.Forms.Image)FindByName("imageSaveFile"));
        // One tap calls saveFile.
        imageSaveFile1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => saveFile()),
            NumberOfTapsRequired = 1
        });

        // Passes true only when a file path was supplied. A score created without a path starts
        // with the other icon state.
        updateSaveFileIcon(filePath != null);

        ((Xamarin.Forms.StackLayout)FindByName("lyMetronomeOptions")).IsVisible = false;
        ((Xamarin.Forms.StackLayout)FindByName("lyPlayOptions")).IsVisible = false;

        // Volume slider kept in a field. Its range is left as set in the markup.
        sliderVolume = (Slider)FindByName("SliderVolume");
        // Zoom slider, whose range is taken from the viewer below.
        sliderZoom = (Slider)FindByName("SliderZoom");
        // Label shown next to the zoom slider.
        labelZoom = (Xamarin.Forms.Label)FindByName("LabelZoom");
        // The viewer's zoom factors are scaled by 100 and truncated to whole numbers. For example,
        // a minimum factor of 0.5 gives a slider minimum of 50, and 0.255 would give 25.
        sliderZoom.Minimum = (int)(scoreViewer.getMINIMUN_ZOOM_LEVEL() * 100);
        // Same scaling for the maximum. A factor of 3.0 would give 300, so slider values read as
        // percentages of normal size.
        sliderZoom.Maximum = (int)(scoreViewer.getMAXIMUN_ZOOM_LEVEL() * 100);

        // The PELRIRA edition rebuilds parts of the screen after the viewer is set up, but
        // before the file fields and editor buttons are assigned.
        if (utilities.Constants.VERSION == utilities.Constants.PELRIRA_VERSION)
        {
            // The PELRIRA builder gets the whole page after the viewer and zoom range exist, but
            // before the file fields and editor buttons are assigned.
            pelriRaInterfaceBuilder.buildScoreScreen(this);

        }


        // Kept so later handlers can reach the soundfont manager after construction.
        this.sounfontManager = sounfontManager;

        // Stored as given, including null for a score that has no file yet.
        this.filePath = filePath;

        // When fileName is null the field keeps its default and no extension stripping is
        // attempted.
        if (fileName != null)
        {
            // Only the name without its extension is kept. fileManager is a field initializer, so
            // it already exists at this point.
            this.fileName = fileManager.removeFileExtension(fileName);
        }

        // Label kept in a field for the percussion editor.
        labelPercussion1 = (Xamarin.Forms.Label)FindByName("labelPercussion");
        // Note settings button. One tap calls switchNoteSettings.
        btnSettings1 = (Xamarin.Forms.Image)FindByName("btnSettings");
        btnSettings1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchNoteSettings()),
            NumberOfTapsRequired = 1
        });

        // Field btnAddote1 holds the element named btnAddNote. One tap calls switchEdit, which is
        // separate from the btnAddNoteActive button that sets editor mode 1.
        btnAddote1 = (Xamarin.Forms.Image)FindByName("btnAddNote");
        btnAddote1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchEdit()),
            NumberOfTapsRequired = 1
        });


        // Alteration button. One tap calls switchAlteration, while the five accidental buttons
        // further down select a specific value.
        btnAlterationNote1 = (Xamarin.Forms.Image)FindByName("btnAlterationNote");
        btnAlterationNote1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAlteration()),
            NumberOfTapsRequired = 1
        });

        // Submenu containers kept in fields so the switch handlers can show or hide them.
        lyInstruments1 = (Xamarin.Forms.StackLayout)FindByName("lyInstruments");
        lySettingsNotes1 = (Xamarin.Forms.StackLayout)FindByName("lySettingsNotes");
        lyFigures1 = (Xamarin.Forms.StackLayout)FindByName("lyFigures");
        lyAccidentals1 = (Xamarin.Forms.StackLayout)FindByName("lyAccidentals");
        // Key button. The tap uses the no-argument switchKeys overload, while the key items below
        // use switchKeys(int).
        btnKey1 = (Xamarin.Forms.Image)FindByName("btnKey");
        btnKey1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchKeys()),
            NumberOfTapsRequired = 1
        });
        // Layout that holds the key items.
        lyKeys1 = (Xamarin.Forms.StackLayout)FindByName("lyKeys");
        // Clef button. One tap calls switchClefs, the plural name. Individual clefs go through
        // switchClef(int).
        btnClefs1 = (Xamarin.Forms.Image)FindByName("btnClef");
        btnClefs1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchClefs()),
            NumberOfTapsRequired = 1
        });
        // Layout that holds the clef items.
        lyClefs1 = (Xamarin.Forms.StackLayout)FindByName("lyClefs");
        // Time signature button. One tap calls switchTimes; individual items call switchTime(int).
        btnTimes1 = (Xamarin.Forms.Image)FindByName("btnTimes");
        btnTimes1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchTimes()),
            NumberOfTapsRequired = 1
        });
        // Layout that holds the time signature items.
        lyTimes1 = (Xamarin.Forms.StackLayout)FindByName("lyTimes");
        // Dynamics button. It uses the no-argument switchDynamics overload, while the dynamic
        // items use switchDynamics(int).
        btnDynamics1 = (Xamarin.Forms.Image)FindByName("btnDynamics");
        btnDynamics1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchDynamics()),
            NumberOfTapsRequired = 1
        });
        // Layout that holds the dynamics items.
        lyDynamics1 = (Xamarin.Forms.StackLayout)FindByName("lyDynamics");
        // Accents button. It calls switchAcents, spelled as it stands, while items call
        // switchAccents(int).
        btnAcents1 = (Xamarin.Forms.Image)FindByName("btnAccents");
        btnAcents1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAcents()),
            NumberOfTapsRequired = 1
        });
        // Layout that holds the accent items.
        lyAccents1 = (Xamarin.Forms.StackLayout)FindByName("lyAccents");
        // Ornaments button. It calls switchOrnaments; items call switchOrnament(int).
        btnOrnaments1 = (Xamarin.Forms.Image)FindByName("btnOrnaments");
        btnOrnaments1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchOrnaments()),
            NumberOfTapsRequired = 1
        });
        // Layout that holds the ornament items.
        lyOrnaments1 = (Xamarin.Forms.StackLayout)FindByName("lyOrnaments");
        // Lyrics button. It toggles lyric visibility and has no submenu layout of its own.
        btnLyrics1 = (Xamarin.Forms.Image)FindByName("btnLyrics");
        btnLyrics1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchLyricsVisibility()),
            NumberOfTapsRequired = 1
        });
        // Notations button. It calls switchNotations; items call switchNotation(int).
        btnNotations1 = (Xamarin.Forms.Image)FindByName("btnNotations");
        btnNotations1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchNotations()),
            NumberOfTapsRequired = 1
        });
        // Layout that holds the notation items.
        lyNotations1 = (Xamarin.Forms.StackLayout)FindByName("lyNotations");
        // Repeat button. It calls switchRepeatLayout; items call switchRepeat(int).
        btnRepeatSymbol1 = (Xamarin.Forms.Image)FindByName("btnRepeatSymbol");
        btnRepeatSymbol1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchRepeatLayout()),
            NumberOfTapsRequired = 1
        });
        // Layout that holds the repeat items.
        lyRepeats1 = (Xamarin.Forms.StackLayout)FindByName("lyRepeats");

        // Fret text entry, cast to CustomEntry. The cast throws InvalidCastException if the named
        // element has another type.
        entryFretText0 = (CustomEntry)FindByName("entryFretText");
        // Grace note layout, found before its button is wired.
        lyGraceNotes1 = (Xamarin.Forms.StackLayout)FindByName("lyGraceNotes");
        // Grace button. It calls switchGraceLayout; items call switchGrace(int).
        btnGraceSymbol1 = (Xamarin.Forms.Image)FindByName("btnGraceSymbol");
        btnGraceSymbol1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchGraceLayout()),
            NumberOfTapsRequired = 1
        });

        // The editor container is a Grid, unlike the StackLayout submenus, so it is cast
        // accordingly.
        lyEditor1 = (Xamarin.Forms.Grid)FindByName("lyEditor");
        // Tempo submenu layout.
        lyTempo1 = (Xamarin.Forms.StackLayout)FindByName("lyTempo");

        // Tempo button. One tap calls switchTempoLayout.
        btnTempo1 = (Xamarin.Forms.Image)FindByName("btnTempo");
        btnTempo1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchTempoLayout()),
            NumberOfTapsRequired = 1
        });



        // The five accidental buttons pass the same number as their name suffix, 1 through 5, to
        // switchAccidental.
        btnAccidental_1 = (Xamarin.Forms.Image)FindByName("btnAccidental1");
        // One tap calls switchAccidental(1).
        btnAccidental_1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccidental(1)),
            NumberOfTapsRequired = 1
        });
        // Calls switchAccidental(2).
        btnAccidental_2 = (Xamarin.Forms.Image)FindByName("btnAccidental2");
        btnAccidental_2.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccidental(2)),
            NumberOfTapsRequired = 1
        });
        // Calls switchAccidental(3).
        btnAccidental_3 = (Xamarin.Forms.Image)FindByName("btnAccidental3");
        btnAccidental_3.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccidental(3)),
            NumberOfTapsRequired = 1
        });
        // Calls switchAccidental(4).
        btnAccidental_4 = (Xamarin.Forms.Image)FindByName("btnAccidental4");
        btnAccidental_4.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccidental(4)),
            NumberOfTapsRequired = 1
        });
        // Calls switchAccidental(5), the last value wired here.
        btnAccidental_5 = (Xamarin.Forms.Image)FindByName("btnAccidental5");
        btnAccidental_5.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccidental(5)),
            NumberOfTapsRequired = 1
        });


        //SIGNOS DE EDITOR
        //mode 0 -> eraser
        //mode 1 -> add note
        //mode 2 -> add silence
        //mode 3 -> percussion set


        btnPercussionSet = (Xamarin.Forms.Image)FindByName("btnPercussion");
        // Passes editor mode 3. The mode codes are fixed integers inside each lambda, so the four
        // buttons cannot drift apart at run time.
        btnPercussionSet.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchEditorMode(3)),
            NumberOfTapsRequired = 1
        });

        // Passes editor mode 0.
        btnEraser1 = (Xamarin.Forms.Image)FindByName("btnEraser");
        btnEraser1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchEditorMode(0)),
            NumberOfTapsRequired = 1
        });

        // Passes editor mode 1. This is separate from the btnAddNote button, which calls
        // switchEdit.
        btnAddNoteActive1 = (Xamarin.Forms.Image)FindByName("btnAddNoteActive");
        btnAddNoteActive1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchEditorMode(1)),
            NumberOfTapsRequired = 1
        });

        // Passes editor mode 2.
        btnAddSilence1 = (Xamarin.Forms.Image)FindByName("btnAddSilence");
        btnAddSilence1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchEditorMode(2)),
            NumberOfTapsRequired = 1
        });

        // Figure buttons are offset by one: btnFigure0 through btnFigure7 pass 1 through 8 to
        // switchFigure. So btnFigure3 sends 4.
        btnFigure_0 = (Xamarin.Forms.Image)FindByName("btnFigure0");
        // One tap calls switchFigure(1).
        btnFigure_0.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchFigure(1)),
            NumberOfTapsRequired = 1
        });
        // Calls switchFigure(2).
        btnFigure_1 = (Xamarin.Forms.Image)FindByName("btnFigure1");
        btnFigure_1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchFigure(2)),
            NumberOfTapsRequired = 1
        });
        // Calls switchFigure(3).
        btnFigure_2 = (Xamarin.Forms.Image)FindByName("btnFigure2");
        btnFigure_2.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchFigure(3)),
            NumberOfTapsRequired = 1
        });
        // Calls switchFigure(4).
        btnFigure_3 = (Xamarin.Forms.Image)FindByName("btnFigure3");
        btnFigure_3.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchFigure(4)),
            NumberOfTapsRequired = 1
        });
        // Calls switchFigure(5).
        btnFigure_4 = (Xamarin.Forms.Image)FindByName("btnFigure4");
        btnFigure_4.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchFigure(5)),
            NumberOfTapsRequired = 1
        });
        // Calls switchFigure(6).
        btnFigure_5 = (Xamarin.Forms.Image)FindByName("btnFigure5");
        btnFigure_5.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchFigure(6)),
            NumberOfTapsRequired = 1
        });
        // Calls switchFigure(7).
        btnFigure_6 = (Xamarin.Forms.Image)FindByName("btnFigure6");
        btnFigure_6.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchFigure(7)),
            NumberOfTapsRequired = 1
        });
        // Calls switchFigure(8), the highest figure code wired.
        btnFigure_7 = (Xamarin.Forms.Image)FindByName("btnFigure7");
        btnFigure_7.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchFigure(8)),
            NumberOfTapsRequired = 1
        });


        // Dot buttons are zero-based: btnDot1 passes 0 and btnDot2 passes 1.
        btnDot_1 = (Xamarin.Forms.Image)FindByName("btnDot1");
        btnDot_1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchDot(0)),
            NumberOfTapsRequired = 1
        });
        // Passes 1 to switchDot.
        btnDot_2 = (Xamarin.Forms.Image)FindByName("btnDot2");
        btnDot_2.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchDot(1)),
            NumberOfTapsRequired = 1
        });


        // The delete button for dynamics sends 17, one above the highest item code of 16 used by
        // btnDynamic18.
        btnDeleteDynamic0 = (Xamarin.Forms.Image)FindByName("btnDeleteDynamic");
        btnDeleteDynamic0.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchDynamics(17)),
            NumberOfTapsRequired = 1
        });

        // btnDynamic1 through btnDynamic11 pass 0 through 10, which is the suffix minus one.
        btnDynamic01 = (Xamarin.Forms.Image)FindByName("btnDynamic1");
        btnDynamic01.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchDynamics(0)),
            NumberOfTapsRequired = 1
        });
        // Passes 1.
        btnDynamic02 = (Xamarin.Forms.Image)FindByName("btnDynamic2");
        btnDynamic02.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchDynamics(1)),
            NumberOfTapsRequired = 1
        });
        // Passes 2.
        btnDynamic03 = (Xamarin.Forms.Image)FindByName("btnDynamic3");
        btnDynamic03.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchDynamics(2)),
            NumberOfTapsRequired = 1
        });
        // Passes 3.
        btnDynamic04 = (Xamarin.Forms.Image)FindByName("btnDynamic4");
        btnDynamic04.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchDynamics(3)),
            NumberOfTapsRequired = 1
        });
        // Passes 4.
        btnDynamic05 = (Xamarin.Forms.Image)FindByName("btnDynamic5");
        btnDynamic05.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchDynamics(4)),
            NumberOfTapsRequired = 1
        });
        // Passes 5.
        btnDynamic06 = (Xamarin.Forms.Image)FindByName("btnDynamic6");
        btnDynamic06.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchDynamics(5)),
            NumberOfTapsRequired = 1
        });
        // Passes 6.
        btnDynamic07 = (Xamarin.Forms.Image)FindByName("btnDynamic7");
        btnDynamic07.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchDynamics(6)),
            NumberOfTapsRequired = 1
        });
        // Passes 7.
        btnDynamic08 = (Xamarin.Forms.Image)FindByName("btnDynamic8");
        btnDynamic08.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchDynamics(7)),
            NumberOfTapsRequired = 1
        });
        // Passes 8.
        btnDynamic09 = (Xamarin.Forms.Image)FindByName("btnDynamic9");
        btnDynamic09.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchDynamics(8)),
            NumberOfTapsRequired = 1
        });
        // Passes 9.
        btnDynamic010 = (Xamarin.Forms.Image)FindByName("btnDynamic10");
        btnDynamic010.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchDynamics(9)),
            NumberOfTapsRequired = 1
        });
        // Passes 10, the end of the continuous run.
        btnDynamic011 = (Xamarin.Forms.Image)FindByName("btnDynamic11");
        btnDynamic011.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchDynamics(10)),
            NumberOfTapsRequired = 1
        });
        // btnDynamic18 passes 16, following the same suffix-minus-one rule. Codes 11 to 15 are not
        // bound to any button in this constructor.
        btnDynamic018 = (Xamarin.Forms.Image)FindByName("btnDynamic18");
        btnDynamic018.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchDynamics(16)),
            NumberOfTapsRequired = 1
        });





        // The grace delete button sends 8, the code just past the eight grace items numbered 0 to
        // 7.
        btnDeleteGrace0 = (Xamarin.Forms.Image)FindByName("btnDeleteGrace");
        btnDeleteGrace0.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchGrace(8)),
            NumberOfTapsRequired = 1
        });

        // grace01 through grace08 pass 0 through 7 to switchGrace.
        grace001 = (Xamarin.Forms.Image)FindByName("grace01");
        grace001.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchGrace(0)),
            NumberOfTapsRequired = 1
        });
        // Passes 1.
        grace002 = (Xamarin.Forms.Image)FindByName("grace02");
        grace002.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchGrace(1)),
            NumberOfTapsRequired = 1
        });
        // Passes 2.
        grace003 = (Xamarin.Forms.Image)FindByName("grace03");
        grace003.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchGrace(2)),
            NumberOfTapsRequired = 1
        });
        // Passes 3.
        grace004 = (Xamarin.Forms.Image)FindByName("grace04");
        grace004.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchGrace(3)),
            NumberOfTapsRequired = 1
        });
        // Passes 4.
        grace005 = (Xamarin.Forms.Image)FindByName("grace05");
        grace005.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchGrace(4)),
            NumberOfTapsRequired = 1
        });
        // Passes 5.
        grace006 = (Xamarin.Forms.Image)FindByName("grace06");
        grace006.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchGrace(5)),
            NumberOfTapsRequired = 1
        });
        // Passes 6.
        grace007 = (Xamarin.Forms.Image)FindByName("grace07");
        grace007.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchGrace(6)),
            NumberOfTapsRequired = 1
        });

        // Passes 7, the last grace code.
        grace008 = (Xamarin.Forms.Image)FindByName("grace08");
        grace008.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchGrace(7)),
            NumberOfTapsRequired = 1
        });

        // The key delete button, found by the name btnDeleteKey, sends 15, just past the fifteen
        // key codes 0 to 14.
        btnAccidentalsDelete = (Xamarin.Forms.Image)FindByName("btnDeleteKey");
        btnAccidentalsDelete.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchKeys(15)),
            NumberOfTapsRequired = 1
        });
        // btnAccidentals1 through btnAccidentals15 pass 0 through 14 to switchKeys(int). Despite
        // the accidental names, they go through the key handler.
        btnAccidentals01 = (Xamarin.Forms.Image)FindByName("btnAccidentals1");
        btnAccidentals01.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchKeys(0)),
            NumberOfTapsRequired = 1
        });
        // Passes 1.
        btnAccidentals02 = (Xamarin.Forms.Image)FindByName("btnAccidentals2");
        btnAccidentals02.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchKeys(1)),
            NumberOfTapsRequired = 1
        });
        // Passes 2.
        btnAccidentals03 = (Xamarin.Forms.Image)FindByName("btnAccidentals3");
        btnAccidentals03.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchKeys(2)),
            NumberOfTapsRequired = 1
        });
        // Passes 3.
        btnAccidentals04 = (Xamarin.Forms.Image)FindByName("btnAccidentals4");
        btnAccidentals04.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchKeys(3)),
            NumberOfTapsRequired = 1
        });
        // Passes 4.
        btnAccidentals05 = (Xamarin.Forms.Image)FindByName("btnAccidentals5");
        btnAccidentals05.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchKeys(4)),
            NumberOfTapsRequired = 1
        });
        // Passes 5.
        btnAccidentals06 = (Xamarin.Forms.Image)FindByName("btnAccidentals6");
        btnAccidentals06.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchKeys(5)),
            NumberOfTapsRequired = 1
        });
        // Passes 6.
        btnAccidentals07 = (Xamarin.Forms.Image)FindByName("btnAccidentals7");
        btnAccidentals07.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchKeys(6)),
            NumberOfTapsRequired = 1
        });
        // Passes 7.
        btnAccidentals08 = (Xamarin.Forms.Image)FindByName("btnAccidentals8");
        btnAccidentals08.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchKeys(7)),
            NumberOfTapsRequired = 1
        });
        // Passes 8.
        btnAccidentals09 = (Xamarin.Forms.Image)FindByName("btnAccidentals9");
        btnAccidentals09.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchKeys(8)),
            NumberOfTapsRequired = 1
        });
        // Passes 9.
        btnAccidentals010 = (Xamarin.Forms.Image)FindByName("btnAccidentals10");
        btnAccidentals010.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchKeys(9)),
            NumberOfTapsRequired = 1
        });
        // Passes 10.
        btnAccidentals011 = (Xamarin.Forms.Image)FindByName("btnAccidentals11");
        btnAccidentals011.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchKeys(10)),
            NumberOfTapsRequired = 1
        });
        // Passes 11.
        btnAccidentals012 = (Xamarin.Forms.Image)FindByName("btnAccidentals12");
        btnAccidentals012.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchKeys(11)),
            NumberOfTapsRequired = 1
        });
        // Passes 12.
        btnAccidentals013 = (Xamarin.Forms.Image)FindByName("btnAccidentals13");
        btnAccidentals013.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchKeys(12)),
            NumberOfTapsRequired = 1
        });
        // Passes 13.
        btnAccidentals014 = (Xamarin.Forms.Image)FindByName("btnAccidentals14");
        btnAccidentals014.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchKeys(13)),
            NumberOfTapsRequired = 1
        });
        // Passes 14, the last key code.
        btnAccidentals015 = (Xamarin.Forms.Image)FindByName("btnAccidentals15");
        btnAccidentals015.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchKeys(14)),
            NumberOfTapsRequired = 1
        });




        // The clef delete button sends 20, one above the highest clef code, 19.
        btnClefDelete = (Xamarin.Forms.Image)FindByName("btnDeleteClefs");
        btnClefDelete.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchClef(20)),
            NumberOfTapsRequired = 1
        });
        // btnClef1 through btnClef10 pass 0 through 9 to switchClef.
        btnClef01 = (Xamarin.Forms.Image)FindByName("btnClef1");
        btnClef01.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchClef(0)),
            NumberOfTapsRequired = 1
        });
        // Passes 1.
        btnClef02 = (Xamarin.Forms.Image)FindByName("btnClef2");
        btnClef02.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchClef(1)),
            NumberOfTapsRequired = 1
        });
        // Passes 2.
        btnClef03 = (Xamarin.Forms.Image)FindByName("btnClef3");
        btnClef03.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchClef(2)),
            NumberOfTapsRequired = 1
        });
        // Passes 3.
        btnClef04 = (Xamarin.Forms.Image)FindByName("btnClef4");
        btnClef04.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchClef(3)),
            NumberOfTapsRequired = 1
        });
        // Passes 4.
        btnClef05 = (Xamarin.Forms.Image)FindByName("btnClef5");
        btnClef05.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchClef(4)),
            NumberOfTapsRequired = 1
        });
        // Passes 5.
        btnClef06 = (Xamarin.Forms.Image)FindByName("btnClef6");
        btnClef06.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchClef(5)),
            NumberOfTapsRequired = 1
        });
        // Passes 6.
        btnClef07 = (Xamarin.Forms.Image)FindByName("btnClef7");
        btnClef07.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchClef(6)),
            NumberOfTapsRequired = 1
        });
        // Passes 7.
        btnClef08 = (Xamarin.Forms.Image)FindByName("btnClef8");
        btnClef08.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchClef(7)),
            NumberOfTapsRequired = 1
        });
        // Passes 8.
        btnClef09 = (Xamarin.Forms.Image)FindByName("btnClef9");
        btnClef09.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchClef(8)),
            NumberOfTapsRequired = 1
        });



        // Passes 9. Clef codes 10 and 11 are not bound to any button here; the run resumes with
        // btnClef13.
        btnClef010 = (Xamarin.Forms.Image)FindByName("btnClef10");
        btnClef010.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchClef(9)),
            NumberOfTapsRequired = 1
        });
        // btnClef13 through btnClef20 pass 12 through 19, keeping the suffix-minus-one rule.
        btnClef013 = (Xamarin.Forms.Image)FindByName("btnClef13");
        btnClef013.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchClef(12)),
            NumberOfTapsRequired = 1
        });
        // Passes 13.
        btnClef014 = (Xamarin.Forms.Image)FindByName("btnClef14");
        btnClef014.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchClef(13)),
            NumberOfTapsRequired = 1
        });
        // Passes 14.
        btnClef015 = (Xamarin.Forms.Image)FindByName("btnClef15");
        btnClef015.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchClef(14)),
            NumberOfTapsRequired = 1
        });
        // Passes 15.
        btnClef016 = (Xamarin.Forms.Image)FindByName("btnClef16");
        btnClef016.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchClef(15)),
            NumberOfTapsRequired = 1
        });
        // Passes 16.
        btnClef017 = (Xamarin.Forms.Image)FindByName("btnClef17");
        btnClef017.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchClef(16)),
            NumberOfTapsRequired = 1
        });
        // Passes 17.
        btnClef018 = (Xamarin.Forms.Image)FindByName("btnClef18");
        btnClef018.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchClef(17)),
            NumberOfTapsRequired = 1
        });
        // Passes 18.
        btnClef019 = (Xamarin.Forms.Image)FindByName("btnClef19");
        btnClef019.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchClef(18)),
            NumberOfTapsRequired = 1
        });
        // Passes 19, the highest clef code.
        btnClef020 = (Xamarin.Forms.Image)FindByName("btnClef20");
        btnClef020.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchClef(19)),
            NumberOfTapsRequired = 1
        });

        // The time signature delete button sends 11, just past the item codes 0 to 10.
        btnTimeDelete = (Xamarin.Forms.Image)FindByName("btnDeleteTime");
        btnTimeDelete.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchTime(11)),
            NumberOfTapsRequired = 1
        });
        // btnTime1 through btnTime11 pass 0 through 10 to switchTime.
        btnTime01 = (Xamarin.Forms.Image)FindByName("btnTime1");
        btnTime01.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchTime(0)),
            NumberOfTapsRequired = 1
        });
        // Passes 1.
        btnTime02 = (Xamarin.Forms.Image)FindByName("btnTime2");
        btnTime02.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchTime(1)),
            NumberOfTapsRequired = 1
        });
        // Passes 2.
        btnTime03 = (Xamarin.Forms.Image)FindByName("btnTime3");
        btnTime03.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchTime(2)),
            NumberOfTapsRequired = 1
        });
        // Passes 3.
        btnTime04 = (Xamarin.Forms.Image)FindByName("btnTime4");
        btnTime04.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchTime(3)),
            NumberOfTapsRequired = 1
        });
        // Passes 4.
        btnTime05 = (Xamarin.Forms.Image)FindByName("btnTime5");
        btnTime05.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchTime(4)),
            NumberOfTapsRequired = 1
        });
        // Passes 5.
        btnTime06 = (Xamarin.Forms.Image)FindByName("btnTime6");
        btnTime06.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchTime(5)),
            NumberOfTapsRequired = 1
        });
        // Passes 6.
        btnTime07 = (Xamarin.Forms.Image)FindByName("btnTime7");
        btnTime07.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchTime(6)),
            NumberOfTapsRequired = 1
        });
        // Passes 7.
        btnTime08 = (Xamarin.Forms.Image)FindByName("btnTime8");
        btnTime08.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchTime(7)),
            NumberOfTapsRequired = 1
        });
        // Passes 8.
        btnTime09 = (Xamarin.Forms.Image)FindByName("btnTime9");
        btnTime09.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchTime(8)),
            NumberOfTapsRequired = 1
        });
        // Passes 9.
        btnTime010 = (Xamarin.Forms.Image)FindByName("btnTime10");
        btnTime010.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchTime(9)),
            NumberOfTapsRequired = 1
        });
        // Passes 10.
        btnTime011 = (Xamarin.Forms.Image)FindByName("btnTime11");
        btnTime011.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchTime(10)),
            NumberOfTapsRequired = 1
        });
        // Measure properties button, found in the time signature group. One tap opens the measure
        // duration alert.
        btnMeasureProperties0 = (Xamarin.Forms.Image)FindByName("btnMeasureProperties");
        btnMeasureProperties0.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => showMeasureDurationAlert()),
            NumberOfTapsRequired = 1
        });




        // btnAccent1 through btnAccent33 pass 0 through 32 to switchAccents.
        btnAccent01 = (Xamarin.Forms.Image)FindByName("btnAccent1");
        btnAccent01.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(0)),
            NumberOfTapsRequired = 1
        });
        // Passes 1.
        btnAccent02 = (Xamarin.Forms.Image)FindByName("btnAccent2");
        btnAccent02.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(1)),
            NumberOfTapsRequired = 1
        });
        // Passes 2.
        btnAccent03 = (Xamarin.Forms.Image)FindByName("btnAccent3");
        btnAccent03.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(2)),
            NumberOfTapsRequired = 1
        });
        // Passes 3.
        btnAccent04 = (Xamarin.Forms.Image)FindByName("btnAccent4");
        btnAccent04.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(3)),
            NumberOfTapsRequired = 1
        });
        // Passes 4.
        btnAccent05 = (Xamarin.Forms.Image)FindByName("btnAccent5");
        btnAccent05.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(4)),
            NumberOfTapsRequired = 1
        });
        // Passes 5.
        btnAccent06 = (Xamarin.Forms.Image)FindByName("btnAccent6");
        btnAccent06.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(5)),
            NumberOfTapsRequired = 1
        });
        // Passes 6.
        btnAccent07 = (Xamarin.Forms.Image)FindByName("btnAccent7");
        btnAccent07.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(6)),
            NumberOfTapsRequired = 1
        });
        // Passes 7.
        btnAccent08 = (Xamarin.Forms.Image)FindByName("btnAccent8");
        btnAccent08.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(7)),
            NumberOfTapsRequired = 1
        });
        // Passes 8.
        btnAccent09 = (Xamarin.Forms.Image)FindByName("btnAccent9");
        btnAccent09.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(8)),
            NumberOfTapsRequired = 1
        });

        // Passes 9.
        btnAccent010 = (Xamarin.Forms.Image)FindByName("btnAccent10");
        btnAccent010.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(9)),
            NumberOfTapsRequired = 1
        });
        // Passes 10.
        btnAccent011 = (Xamarin.Forms.Image)FindByName("btnAccent11");
        btnAccent011.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(10)),
            NumberOfTapsRequired = 1
        });
        // Passes 11.
        btnAccent012 = (Xamarin.Forms.Image)FindByName("btnAccent12");
        btnAccent012.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(11)),
            NumberOfTapsRequired = 1
        });
        // Passes 12.
        btnAccent013 = (Xamarin.Forms.Image)FindByName("btnAccent13");
        btnAccent013.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(12)),
            NumberOfTapsRequired = 1
        });
        // Passes 13.
        btnAccent014 = (Xamarin.Forms.Image)FindByName("btnAccent14");
        btnAccent014.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(13)),
            NumberOfTapsRequired = 1
        });
        // Passes 14.
        btnAccent015 = (Xamarin.Forms.Image)FindByName("btnAccent15");
        btnAccent015.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(14)),
            NumberOfTapsRequired = 1
        });
        // Passes 15.
        btnAccent016 = (Xamarin.Forms.Image)FindByName("btnAccent16");
        btnAccent016.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(15)),
            NumberOfTapsRequired = 1
        });
        // Passes 16.
        btnAccent017 = (Xamarin.Forms.Image)FindByName("btnAccent17");
        btnAccent017.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(16)),
            NumberOfTapsRequired = 1
        });
        // Passes 17.
        btnAccent018 = (Xamarin.Forms.Image)FindByName("btnAccent18");
        btnAccent018.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(17)),
            NumberOfTapsRequired = 1
        });
        // Passes 18.
        btnAccent019 = (Xamarin.Forms.Image)FindByName("btnAccent19");
        btnAccent019.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(18)),
            NumberOfTapsRequired = 1
        });
        // Passes 19.
        btnAccent020 = (Xamarin.Forms.Image)FindByName("btnAccent20");
        btnAccent020.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(19)),
            NumberOfTapsRequired = 1
        });
        // Passes 20.
        btnAccent021 = (Xamarin.Forms.Image)FindByName("btnAccent21");
        btnAccent021.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(20)),
            NumberOfTapsRequired = 1
        });
        // Passes 21.
        btnAccent022 = (Xamarin.Forms.Image)FindByName("btnAccent22");
        btnAccent022.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(21)),
            NumberOfTapsRequired = 1
        });
        // Passes 22.
        btnAccent023 = (Xamarin.Forms.Image)FindByName("btnAccent23");
        btnAccent023.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(22)),
            NumberOfTapsRequired = 1
        });
        // Passes 23.
        btnAccent024 = (Xamarin.Forms.Image)FindByName("btnAccent24");
        btnAccent024.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(23)),
            NumberOfTapsRequired = 1
        });
        // Passes 24.
        btnAccent025 = (Xamarin.Forms.Image)FindByName("btnAccent25");
        btnAccent025.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(24)),
            NumberOfTapsRequired = 1
        });
        // Passes 25.
        btnAccent026 = (Xamarin.Forms.Image)FindByName("btnAccent26");
        btnAccent026.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(25)),
            NumberOfTapsRequired = 1
        });
        // Passes 26.
        btnAccent027 = (Xamarin.Forms.Image)FindByName("btnAccent27");
        btnAccent027.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(26)),
            NumberOfTapsRequired = 1
        });
        // Passes 27.
        btnAccent028 = (Xamarin.Forms.Image)FindByName("btnAccent28");
        btnAccent028.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(27)),
            NumberOfTapsRequired = 1
        });
        // Passes 28.
        btnAccent029 = (Xamarin.Forms.Image)FindByName("btnAccent29");
        btnAccent029.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(28)),
            NumberOfTapsRequired = 1
        });
        // Passes 29.
        btnAccent030 = (Xamarin.Forms.Image)FindByName("btnAccent30");
        btnAccent030.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(29)),
            NumberOfTapsRequired = 1
        });
        // Passes 30.
        btnAccent031 = (Xamarin.Forms.Image)FindByName("btnAccent31");
        btnAccent031.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(30)),
            NumberOfTapsRequired = 1
        });
        // Passes 31.
        btnAccent032 = (Xamarin.Forms.Image)FindByName("btnAccent32");
        btnAccent032.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(31)),
            NumberOfTapsRequired = 1
        });
        // Passes 32, the last code in the continuous run.
        btnAccent033 = (Xamarin.Forms.Image)FindByName("btnAccent33");
        btnAccent033.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(32)),
            NumberOfTapsRequired = 1
        });

        // Accent delete sends 33. Unlike the other groups, the delete code here is not the highest
        // one, because btnAccent34 follows it.
        btnDeleteAccent0 = (Xamarin.Forms.Image)FindByName("btnDeleteAccent");
        btnDeleteAccent0.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(33)),
            NumberOfTapsRequired = 1
        });
        // btnAccent34 passes 34, which breaks the suffix-minus-one rule of the earlier accents.
        // Code 33 belongs to the delete button instead.
        btnAccent034 = (Xamarin.Forms.Image)FindByName("btnAccent34");
        btnAccent034.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchAccents(34)),
            NumberOfTapsRequired = 1
        });


        // Ornament delete sends 23, just past the item codes 0 to 22.
        btnDeleteOrnaments0 = (Xamarin.Forms.Image)FindByName("btnDeleteOrnament");
        btnDeleteOrnaments0.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchOrnament(23)),
            NumberOfTapsRequired = 1
        });
        // The element names use the prefix btnOrnamet as they stand. The string must match the
        // control's x:Name exactly, or FindByName returns null.
        btnOrnament01 = (Xamarin.Forms.Image)FindByName("btnOrnamet1");
        btnOrnament01.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchOrnament(0)),
            NumberOfTapsRequired = 1
        });
        // Passes 1 to switchOrnament.
        btnOrnament02 = (Xamarin.Forms.Image)FindByName("btnOrnamet2");
        btnOrnament02.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchOrnament(1)),
            NumberOfTapsRequired = 1
        });
        // Passes 2.
        btnOrnament03 = (Xamarin.Forms.Image)FindByName("btnOrnamet3");
        btnOrnament03.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchOrnament(2)),
            NumberOfTapsRequired = 1
        });
        // Passes 3.
        btnOrnament04 = (Xamarin.Forms.Image)FindByName("btnOrnamet4");
        btnOrnament04.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchOrnament(3)),
            NumberOfTapsRequired = 1
        });
        // Passes 4.
        btnOrnament05 = (Xamarin.Forms.Image)FindByName("btnOrnamet5");
        btnOrnament05.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchOrnament(4)),
            NumberOfTapsRequired = 1
        });
        // Passes 5.
        btnOrnament06 = (Xamarin.Forms.Image)FindByName("btnOrnamet6");
        btnOrnament06.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchOrnament(5)),
            NumberOfTapsRequired = 1
        });
        // Passes 6.
        btnOrnament07 = (Xamarin.Forms.Image)FindByName("btnOrnamet7");
        btnOrnament07.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchOrnament(6)),
            NumberOfTapsRequired = 1
        });
        // Passes 7.
        btnOrnament08 = (Xamarin.Forms.Image)FindByName("btnOrnamet8");
        btnOrnament08.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchOrnament(7)),
            NumberOfTapsRequired = 1
        });
        // Passes 8.
        btnOrnament09 = (Xamarin.Forms.Image)FindByName("btnOrnamet9");
        btnOrnament09.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchOrnament(8)),
            NumberOfTapsRequired = 1
        });

        // Passes 9.
        btnOrnament010 = (Xamarin.Forms.Image)FindByName("btnOrnamet10");
        btnOrnament010.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchOrnament(9)),
            NumberOfTapsRequired = 1
        });
        // Passes 10.
        btnOrnament011 = (Xamarin.Forms.Image)FindByName("btnOrnamet11");
        btnOrnament011.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchOrnament(10)),
            NumberOfTapsRequired = 1
        });
        // Passes 11.
        btnOrnament012 = (Xamarin.Forms.Image)FindByName("btnOrnamet12");
        btnOrnament012.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchOrnament(11)),
            NumberOfTapsRequired = 1
        });
        // Passes 12.
        btnOrnament013 = (Xamarin.Forms.Image)FindByName("btnOrnamet13");
        btnOrnament013.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchOrnament(12)),
            NumberOfTapsRequired = 1
        });
        // Passes 13.
        btnOrnament014 = (Xamarin.Forms.Image)FindByName("btnOrnamet14");
        btnOrnament014.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchOrnament(13)),
            NumberOfTapsRequired = 1
        });
        // Passes 14.
        btnOrnament015 = (Xamarin.Forms.Image)FindByName("btnOrnamet15");
        btnOrnament015.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchOrnament(14)),
            NumberOfTapsRequired = 1
        });
        // Passes 15.
        btnOrnament016 = (Xamarin.Forms.Image)FindByName("btnOrnamet16");
        btnOrnament016.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchOrnament(15)),
            NumberOfTapsRequired = 1
        });
        // Passes 16.
        btnOrnament017 = (Xamarin.Forms.Image)FindByName("btnOrnamet17");
        btnOrnament017.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchOrnament(16)),
            NumberOfTapsRequired = 1
        });
        // Passes 17.
        btnOrnament018 = (Xamarin.Forms.Image)FindByName("btnOrnamet18");
        btnOrnament018.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchOrnament(17)),
            NumberOfTapsRequired = 1
        });
        // Passes 18.
        btnOrnament019 = (Xamarin.Forms.Image)FindByName("btnOrnamet19");
        btnOrnament019.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchOrnament(18)),
            NumberOfTapsRequired = 1
        });
        // Passes 19.
        btnOrnament020 = (Xamarin.Forms.Image)FindByName("btnOrnamet20");
        btnOrnament020.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchOrnament(19)),
            NumberOfTapsRequired = 1
        });
        // Passes 20.
        btnOrnament021 = (Xamarin.Forms.Image)FindByName("btnOrnamet21");
        btnOrnament021.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchOrnament(20)),
            NumberOfTapsRequired = 1
        });
        // Passes 21.
        btnOrnament022 = (Xamarin.Forms.Image)FindByName("btnOrnamet22");
        btnOrnament022.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchOrnament(21)),
            NumberOfTapsRequired = 1
        });
        // Passes 22, the last ornament code.
        btnOrnament023 = (Xamarin.Forms.Image)FindByName("btnOrnamet23");
        btnOrnament023.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchOrnament(22)),
            NumberOfTapsRequired = 1
        });
        // Repeat delete sends 14, just past the repeat codes 0 to 13.
        btnDeleteRepeats0 = (Xamarin.Forms.Image)FindByName("btnDeleteRepeats");
        btnDeleteRepeats0.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchRepeat(14)),
            NumberOfTapsRequired = 1
        });
        // The repeat items are named repeat1 through repeat14, without the btn prefix, and pass 0
        // through 13 to switchRepeat.
        btnRepeats01 = (Xamarin.Forms.Image)FindByName("repeat1");
        btnRepeats01.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchRepeat(0)),
            NumberOfTapsRequired = 1
        });
        // Passes 1.
        btnRepeats02 = (Xamarin.Forms.Image)FindByName("repeat2");
        btnRepeats02.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchRepeat(1)),
            NumberOfTapsRequired = 1
        });
        // Passes 2.
        btnRepeats03 = (Xamarin.Forms.Image)FindByName("repeat3");
        btnRepeats03.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchRepeat(2)),
            NumberOfTapsRequired = 1
        });
        // Passes 3.
        btnRepeats04 = (Xamarin.Forms.Image)FindByName("repeat4");
        btnRepeats04.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchRepeat(3)),
            NumberOfTapsRequired = 1
        });
        // Passes 4.
        btnRepeats05 = (Xamarin.Forms.Image)FindByName("repeat5");
        btnRepeats05.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchRepeat(4)),
            NumberOfTapsRequired = 1
        });
        // Passes 5.
        btnRepeats06 = (Xamarin.Forms.Image)FindByName("repeat6");
        btnRepeats06.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchRepeat(5)),
            NumberOfTapsRequired = 1
        });
        // Passes 6.
        btnRepeats07 = (Xamarin.Forms.Image)FindByName("repeat7");
        btnRepeats07.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchRepeat(6)),
            NumberOfTapsRequired = 1
        });
        // Passes 7.
        btnRepeats08 = (Xamarin.Forms.Image)FindByName("repeat8");
        btnRepeats08.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchRepeat(7)),
            NumberOfTapsRequired = 1
        });
        // Passes 8.
        btnRepeats09 = (Xamarin.Forms.Image)FindByName("repeat9");
        btnRepeats09.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchRepeat(8)),
            NumberOfTapsRequired = 1
        });

        // Passes 9.
        btnRepeats010 = (Xamarin.Forms.Image)FindByName("repeat10");
        btnRepeats010.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchRepeat(9)),
            NumberOfTapsRequired = 1
        });
        // Passes 10.
        btnRepeats011 = (Xamarin.Forms.Image)FindByName("repeat11");
        btnRepeats011.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchRepeat(10)),
            NumberOfTapsRequired = 1
        });
        // Passes 11.
        btnRepeats012 = (Xamarin.Forms.Image)FindByName("repeat12");
        btnRepeats012.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchRepeat(11)),
            NumberOfTapsRequired = 1
        });
        // Passes 12.
        btnRepeats013 = (Xamarin.Forms.Image)FindByName("repeat13");
        btnRepeats013.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchRepeat(12)),
            NumberOfTapsRequired = 1
        });
        // Passes 13.
        btnRepeats014 = (Xamarin.Forms.Image)FindByName("repeat14");
        btnRepeats014.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchRepeat(13)),
            NumberOfTapsRequired = 1
        });
        // Notation delete sends 13, just past the notation codes 0 to 12.
        btnDeleteNotations0 = (Xamarin.Forms.Image)FindByName("btnDeleteNotations");
        btnDeleteNotations0.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchNotation(13)),
            NumberOfTapsRequired = 1
        });
        // btnNotations1 through btnNotations13 pass 0 through 12 to switchNotation.
        btnNotations01 = (Xamarin.Forms.Image)FindByName("btnNotations1");
        btnNotations01.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchNotation(0)),
            NumberOfTapsRequired = 1
        });
        // Passes 1.
        btnNotations02 = (Xamarin.Forms.Image)FindByName("btnNotations2");
        btnNotations02.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchNotation(1)),
            NumberOfTapsRequired = 1
        });
        // Passes 2.
        btnNotations03 = (Xamarin.Forms.Image)FindByName("btnNotations3");
        btnNotations03.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchNotation(2)),
            NumberOfTapsRequired = 1
        });
        // Passes 3.
        btnNotations04 = (Xamarin.Forms.Image)FindByName("btnNotations4");
        btnNotations04.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchNotation(3)),
            NumberOfTapsRequired = 1
        });
        // Passes 4.
        btnNotations05 = (Xamarin.Forms.Image)FindByName("btnNotations5");
        btnNotations05.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchNotation(4)),
            NumberOfTapsRequired = 1
        });
        // Passes 5.
        btnNotations06 = (Xamarin.Forms.Image)FindByName("btnNotations6");
        btnNotations06.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchNotation(5)),
            NumberOfTapsRequired = 1
        });
        // Passes 6.
        btnNotations07 = (Xamarin.Forms.Image)FindByName("btnNotations7");
        btnNotations07.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchNotation(6)),
            NumberOfTapsRequired = 1
        });
        // Passes 7.
        btnNotations08 = (Xamarin.Forms.Image)FindByName("btnNotations8");
        btnNotations08.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchNotation(7)),
            NumberOfTapsRequired = 1
        });
        // Passes 8.
        btnNotations09 = (Xamarin.Forms.Image)FindByName("btnNotations9");
        btnNotations09.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchNotation(8)),
            NumberOfTapsRequired = 1
        });

        // Passes 9.
        btnNotations010 = (Xamarin.Forms.Image)FindByName("btnNotations10");
        btnNotations010.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchNotation(9)),
            NumberOfTapsRequired = 1
        });
        // Passes 10.
        btnNotations011 = (Xamarin.Forms.Image)FindByName("btnNotations11");
        btnNotations011.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchNotation(10)),
            NumberOfTapsRequired = 1
        });
        // Passes 11.
        btnNotations012 = (Xamarin.Forms.Image)FindByName("btnNotations12");
        btnNotations012.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchNotation(11)),
            NumberOfTapsRequired = 1
        });
        // Passes 12.
        btnNotations013 = (Xamarin.Forms.Image)FindByName("btnNotations13");
        btnNotations013.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchNotation(12)),
            NumberOfTapsRequired = 1
        });


        // File settings button. One tap opens the score credits modal.
        btnFileSettings1 = (Xamarin.Forms.Image)FindByName("btnFileSettings");
        btnFileSettings1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => openScoreCreditsModal()),
            NumberOfTapsRequired = 1
        });

        // Undo and redo are separate buttons, each calling its own handler with no arguments.
        btnUndo1 = (Xamarin.Forms.Image)FindByName("btnUndo");
        btnUndo1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => undoOperation()),
            NumberOfTapsRequired = 1
        });
        btnRedo1 = (Xamarin.Forms.Image)FindByName("btnRedo");
        btnRedo1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => redoOperation()),
            NumberOfTapsRequired = 1
        });
        // Measure tools: delete, add at the end, add at the start, copy and paste. Each is a
        // single handler call.
        btnDeleteMeasure1 = (Xamarin.Forms.Image)FindByName("btnDeleteMeasure");
        btnDeleteMeasure1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => deleteMeasures()),
            NumberOfTapsRequired = 1
        });
        btnAddMeasure1 = (Xamarin.Forms.Image)FindByName("btnAddMeasure");
        btnAddMeasure1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => addMeasureEnd()),
            NumberOfTapsRequired = 1
        });
        // Field btnAddMeasure02 holds btnAddMeasure2, which adds at the start. btnAddMeasure adds
        // at the end.
        btnAddMeasure02 = (Xamarin.Forms.Image)FindByName("btnAddMeasure2");
        btnAddMeasure02.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => addMeasureStart()),
            NumberOfTapsRequired = 1
        });
        btnCopyMeasure1 = (Xamarin.Forms.Image)FindByName("btnCopyMeasure");
        btnCopyMeasure1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => copyMeasures()),
            NumberOfTapsRequired = 1
        });
        btnPasteMeasure01 = (Xamarin.Forms.Image)FindByName("btnPasteMeasure");
        btnPasteMeasure01.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => pasteMeasures()),
            NumberOfTapsRequired = 1
        });
        // The transpose tap goes through checkSelectionForTransposing, not straight to a
        // transposition.
        btnTranspose01 = (Xamarin.Forms.Image)FindByName("btnTranspose");
        btnTranspose01.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => checkSelectionForTransposing()),
            NumberOfTapsRequired = 1
        });





        // The instrument buttons pass 0 to 3 in the order piano, guitar, bass, flute to
        // updateInstruments.
        btnPiano0 = (Xamarin.Forms.Image)FindByName("btnPiano");
        btnPiano0.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => updateInstruments(0)),
            NumberOfTapsRequired = 1
        });
        // Passes 1.
        btnGuitar0 = (Xamarin.Forms.Image)FindByName("btnGuitar");
        btnGuitar0.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => updateInstruments(1)),
            NumberOfTapsRequired = 1
        });
        // Passes 2.
        btnBass0 = (Xamarin.Forms.Image)FindByName("btnBass");
        btnBass0.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => updateInstruments(2)),
            NumberOfTapsRequired = 1
        });
        // Passes 3.
        btnFlute0 = (Xamarin.Forms.Image)FindByName("btnFlute");
        btnFlute0.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => updateInstruments(3)),
            NumberOfTapsRequired = 1
        });


        // The picker is filled in code, so its item order sets the meaning of each index.
        pickerMetronomeOptions1 = (Xamarin.Forms.Picker)FindByName("pickerMetronomeOptions");
        // Index 0.
        pickerMetronomeOptions1.Items.Add(translateExt.transltR("Metronome disabled"));
        // Index 1.
        pickerMetronomeOptions1.Items.Add(translateExt.transltR("Metronome only during count-in"));
        // Index 2.
        pickerMetronomeOptions1.Items.Add(translateExt.transltR("Metronome during count-in and while playing"));

        // Maps metronomeMode 1, 2 or 3 to picker index 0, 1 or 2. The field initializer sets it to
        // 1, so the first entry is selected. A mode of 0 would give index -1, which in
        // Xamarin.Forms means no selection.
        pickerMetronomeOptions1.SelectedIndex = metronomeMode - 1;

        // The tempo label text is set here through the translator, not taken from the markup.
        lblTempo1 = (Xamarin.Forms.Label)FindByName("lblTempo");
        lblTempo1.Text = translateExt.transltR("Tempo");
        // Tempo figure buttons 1 through 5 pass 0 through 4 to switchTempoFigure.
        btnFigureTempo01 = (Xamarin.Forms.Image)FindByName("btnFigureTempo1");
        btnFigureTempo01.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchTempoFigure(0)),
            NumberOfTapsRequired = 1
        });
        // Passes 1.
        btnFigureTempo02 = (Xamarin.Forms.Image)FindByName("btnFigureTempo2");
        btnFigureTempo02.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchTempoFigure(1)),
            NumberOfTapsRequired = 1
        });
        // Passes 2.
        btnFigureTempo03 = (Xamarin.Forms.Image)FindByName("btnFigureTempo3");
        btnFigureTempo03.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchTempoFigure(2)),
            NumberOfTapsRequired = 1
        });
        // Passes 3.
        btnFigureTempo04 = (Xamarin.Forms.Image)FindByName("btnFigureTempo4");
        btnFigureTempo04.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchTempoFigure(3)),
            NumberOfTapsRequired = 1
        });
        // Passes 4.
        btnFigureTempo05 = (Xamarin.Forms.Image)FindByName("btnFigureTempo5");
        btnFigureTempo05.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchTempoFigure(4)),
            NumberOfTapsRequired = 1
        });
        // The tempo dot toggle takes no argument, unlike the note dots, which pass 0 or 1.
        btnDotTempo1 = (Xamarin.Forms.Image)FindByName("btnDotTempo");
        btnDotTempo1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => switchTempoFigureDot()),
            NumberOfTapsRequired = 1
        });
        // Removes a tempo marking through deleteTempo.
        btnDeleteTempo1 = (Xamarin.Forms.Image)FindByName("btnDeleteTempo");
        btnDeleteTempo1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => deleteTempo()),
            NumberOfTapsRequired = 1
        });
        // Adds a tempo marking through addTempo.
        btnAddTempo1 = (Xamarin.Forms.Image)FindByName("btnAddTempo");
        btnAddTempo1.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => addTempo()),
            NumberOfTapsRequired = 1
        });


        // The numeric tempo entry is a CustomEntry, while the tempo text entry below is a plain
        // Entry. The casts must match the element types.
        entryTempo1 = (CustomEntry)FindByName("entryTempo");
        entryTempoText1 = (Xamarin.Forms.Entry)FindByName("entryTempoText");

        // Voice labels pass the same number as their suffix, 1 through 4, with no offset.
        labelVoice01 = (Xamarin.Forms.Label)FindByName("labelVoice1");
        labelVoice01.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => pressVoice(1)),
            NumberOfTapsRequired = 1
        });
        // Passes 2.
        labelVoice02 = (Xamarin.Forms.Label)FindByName("labelVoice2");
        labelVoice02.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => pressVoice(2)),
            NumberOfTapsRequired = 1
        });
        // Passes 3.
        labelVoice03 = (Xamarin.Forms.Label)FindByName("labelVoice3");
        labelVoice03.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => pressVoice(3)),
            NumberOfTapsRequired = 1
        });
        // Passes 4.
        labelVoice04 = (Xamarin.Forms.Label)FindByName("labelVoice4");
        labelVoice04.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => pressVoice(4)),
            NumberOfTapsRequired = 1
        });
        // Selects voice 1 at startup. It runs only after all four voice label fields are assigned,
        // so pressVoice sees them as non-null.
        pressVoice(1);

        // Submenu container and helper layouts kept in fields.
        lyEditorSubmenus1 = (Xamarin.Forms.StackLayout)FindByName("lyEditorSubmenus");
        stkLayout0 = (Xamarin.Forms.StackLayout)FindByName("stkLayout");
        lyPercussions0 = (Xamarin.Forms.StackLayout)FindByName("lyPercussions");

        ((Xamarin.Forms.Image)FindByName("btnPrevious")).GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => previousPage()),
            NumberOfTapsRequired = 1
        });
        ((Xamarin.Forms.Image)FindByName("btnNext")).GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => nextPage()),
            NumberOfTapsRequired = 1
        });





        // SkiaSharp canvas that the instruments view draws on. It is also one of the two surfaces
        // invalidated by the redraw timer.
        instrumentsView1 = (SkiaSharp.Views.Forms.SKCanvasView)FindByName("instrumentsView");


        // Needs the streams loaded above, including any PELRIRA zoom icons, plus the instruments
        // layout, this canvas and the already configured score viewer. It therefore has to come
        // after all of them.
        musicalInstrumentsView = new xamarinFormsDrawingSkia.MusicalInstrumentsView(guitarStream, bassStream, fluteStream, keyStream, keyBlackStream, arrowPreviousStream, arrowNextStream, zoomPlusStream, zoomLessStream, chordStream, lyInstruments1, instrumentsView1, scoreViewer);

        // Application.Current.Properties persists across runs. The output mode is applied only
        // when it has been stored before.
        if (Xamarin.Forms.Application.Current.Properties.ContainsKey(OUTPUT_MODE_KEY))
        {
            // The stored object is unboxed as int, so a value stored under this key with any other
            // type throws InvalidCastException.
            scoreViewer.setOutputMode((int)Xamarin.Forms.Application.Current.Properties[OUTPUT_MODE_KEY]);
        }

        // Zoom is restored only if stored, and only after musicalInstrumentsView exists, since
        // setZoom is called on it.
        if (Xamarin.Forms.Application.Current.Properties.ContainsKey(ZOOM_KEY))
        {
            // Unboxed as float. A double stored under ZOOM_KEY would throw InvalidCastException
            // here.
            musicalInstrumentsView.setZoom((float)Xamarin.Forms.Application.Current.Properties[ZOOM_KEY]);

        }

        // The advertisement layout is hidden unless the check below shows it.
        layoutAdvertisement0 = (StackLayout)FindByName("layoutAdvertisement");

        // Both conditions must hold. If the key is present at all, its value is ignored and the
        // advertisement stays hidden.
        if (!Xamarin.Forms.Application.Current.Properties.ContainsKey(SHOW_ADVERTISEMENT_KEY) && utilities.Constants.VERSION == utilities.Constants.FORTE_READER_VERSION)
        {
            // Shown only in the FORTE_READER edition, and only while SHOW_ADVERTISEMENT_KEY is
            // absent.
            layoutAdvertisement0.IsVisible = true;
        }

        // Locks to landscape at the end of construction. The rotation button wired next lets the
        // user change it.
        orientationManager.Landscape();

        ((Xamarin.Forms.Image)FindByName("rotationButton")).GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => rotateScreen()),
            NumberOfTapsRequired = 1
        });


    }

    /// <summary>
    /// Counts calls to startRedrawTimer. Each running timer compares its own copy against this
    /// field to decide whether to continue.
    /// </summary>
    int redrawGeneration;

    /// <summary>
    /// The timer fires every 1/60 s, about 16.7 ms, while the page is shown: OnAppearing starts it
    /// and OnDisappearing stops it. Device.StartTimer runs its callback on the main thread.
    /// </summary>
    private void startRedrawTimer()
    {
        // Worked example: the first call sets generation to 1 and the second call sets it to 2. On
        // its next tick the first timer sees 1 != 2 and stops, so only one timer keeps repainting.
        // Any other code that increments the field ends the current timer the same way.
        int generation = ++redrawGeneration;
        // Device.StartTimer keeps calling the callback while it returns true.
        Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(1f / 60f), () =>
        {
            if (generation != redrawGeneration)
            {
                // Returning false stops this timer for good. A new timer needs another call to
                // startRedrawTimer.
                return false;
            }
            // Requests a repaint of the instruments canvas. The drawing itself happens in its
            // paint handler.
            instrumentsView1.InvalidateSurface();
            // Requests a repaint of the score canvas on the same tick, so both surfaces stay in
            // step.
            canvasView.InvalidateSurface();
            // True keeps this timer alive for the next 1/60 s tick.
            return true;
        });
    }

    /// <summary>
    /// Used by the constructor to force landscape.
    /// </summary>
    src.OrientationManager orientationManager = new src.OrientationManager();
    /// <summary>
    /// Base button colour. The constructor derives bgColorBtn from it by scaling each channel by
    /// 0.7.
    /// </summary>
    Color BUTTONS_COLOR = Color.FromRgb(145, 186, 82);
    /// <summary>
    /// Used only in the PELRIRA edition, where it rebuilds parts of the page during construction.
    /// </summary>
    xamarinFormsCustomComponents.PELRIRAInterfaceBuilder pelriRaInterfaceBuilder = new xamarinFormsCustomComponents.PELRIRAInterfaceBuilder();


    /// <summary>
    /// The loop bounds both start at 1. metronomeMode counts from 1 because the picker index is
    /// metronomeMode - 1. volumeMetronome starts at 127.
    /// </summary>
    int loopStart = 1, loopEnd = 1, metronomeMode = 1, volumeMetronome = 127;

    /// <summary>
    /// Key string for stored settings.
    /// </summary>
    string FIRST_TIME_PERCUSSION = "FIRST_TIME_PERCUSSION";


    /// <summary>
    /// Platform file manager instance held for the page's handlers.
    /// </summary>
    xamarinFormsDrawingSkia.FileManagerPlatform FileManagerPlatform = new xamarinFormsDrawingSkia.FileManagerPlatform();

    /// <summary>
    /// File and directory picker held for the page's handlers.
    /// </summary>
    Pickers.src.FileDirectoryPicker fileDirPicker = new Pickers.src.FileDirectoryPicker();

    /// <summary>
    /// Used in the constructor to strip the extension from fileName. As a field initializer, it
    /// exists before the constructor body runs.
    /// </summary>
    utilities.FileManager fileManager = new utilities.FileManager();

    /// <summary>
    /// Reader for MusicXML data, held for the page's handlers.
    /// </summary>
    musicxmlUtilities.MusicXMLDataReader dataReader = new musicxmlUtilities.MusicXMLDataReader();

    /// <summary>
    /// Recent-file manager held for the page's handlers.
    /// </summary>
    utilities.RecentFileManager recentFileManager = new utilities.RecentFileManager();



    /// <summary>
    /// Starts at -1, a value no 0-based track index can equal.
    /// </summary>
    int percussionTrackSelected = -1;
    /// <summary>
    /// Image file names for the selected and unselected radio button states.
    /// </summary>
    string RADIOBUTTON_SELECTED = "radio_button_selected.png", RADIOBUTTON_UNSELECTED = "radio_button_free.png";



    /// <summary>
    /// Maps a long key to a SkiaSharp point. SkiaSharp uses long for touch ids, so one entry can be
    /// kept per active touch.
    /// </summary>
    Dictionary<long, SkiaSharp.SKPoint> dragDictionary = new Dictionary<long, SkiaSharp.SKPoint>();

    /// <summary>
    /// Checked in the constructor. Its mere presence in Application.Current.Properties hides the
    /// advertisement.
    /// </summary>
    string SHOW_ADVERTISEMENT_KEY = "SHOW_ADVERTISEMENT";


    /// <summary>
    /// Starts at -1, outside any non-negative submenu index.
    /// </summary>
    int submenuBeforePlaying = -1;





    /// <summary>
    /// Starts as true.
    /// </summary>
    bool upDirection = true;

    /// <summary>
    /// The extension list and the icon list below are parallel arrays. Index i of one belongs with
    /// index i of the other, so both must keep the same length (six) and order.
    /// </summary>
    string[] formatsExtensions = { "fnfm", "xml", "mxl", "midi" , "pdf" , "wav" };
    /// <summary>
    /// Icon for each entry of formatsExtensions, at the same index.
    /// </summary>
    string[] formatsIcons = { "fnfm_format.png", "xml_format.png", "mxl_format.png", "midi_format.png", "pdf_format.png" , "wav_format.png"};


    /// <summary>
    /// The same six slots, used as save extensions. Index 1 uses musicxml where the list above has
    /// xml, and index 3 uses mid where the list above has midi; the other slots match.
    /// </summary>
    string[] formatsExtensionsSave = { "fnfm", "musicxml", "mxl", "mid", "pdf", "wav" };

}
}
