/*
 * Declares fields shared by the pieces of the partial ScoreScreen: playback and save-dialog state,
 * the viewer, the synth and drawing objects, and references to the toolbar, editor and submenu
 * elements. The class also implements ScoreUI, so it must provide onComplete for the player to
 * call when a song ends. None of these fields has an initializer. Reference fields stay null and
 * value fields start at their defaults until the constructor or a handler assigns them, so code
 * that runs earlier must not rely on them.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace WelteRix
{
    public partial class ScoreScreen : ContentPage, environmentModels.ScoreUI
    {
        // Fields the other pieces use and none declares. The x:Name fields come from the code
        // XamlG generates from ScoreScreen.xaml; btnNotations1 is one of them, and the
        // constructor points it at the toolbar button.

        /// <summary>
        /// The page being shown, for the hardware back button (backPressedPage).
        /// </summary>
        static ScoreScreen curScoreScreen;

        /// <summary>
        /// These objects are null until they are assigned; the score cannot be drawn or played
        /// before then.
        /// </summary>
        viewers.ScoreViewer scoreViewer;
        plaform.DrawPerformerPlatforms drawPerformerPlatforms;
        xamarinFormsDrawingSkia.MusicalInstrumentsView musicalInstrumentsView;
        sf2.soundfontFormat.samples.SoundfontManager sounfontManager;
        /// <summary>
        /// Color is a struct, so this field holds the default Color value, not null, until
        /// something stores a button colour in it.
        /// </summary>
        Color bgColorBtn;
        /// <summary>
        /// Both stay null until the page is given a file, so code that builds a save path has to
        /// handle a new, unsaved score.
        /// </summary>
        string filePath, fileName;
        /// <summary>
        /// Every flag here starts false: nothing is playing, no loop is active, no save has
        /// finished, and no share or export is pending when the page opens.
        /// </summary>
        bool playing, loopActivated, isSaveFileDone, isScrollArea, isPressed, initSaveAsPdf, pressedEnableTracks, share,
            exitAfterClose, wholeScore;
        /// <summary>
        /// Starts at 0.
        /// </summary>
        long playTime;
        /// <summary>
        /// Starts at 0, which as an index points at the first entry of whatever list it selects in.
        /// </summary>
        int indexChecked;
        /// <summary>
        /// These lists are null, not empty, until created. Any code that loops over them or adds to
        /// them needs them built first.
        /// </summary>
        List<string> lyrics;
        List<Entry> lyricsEntry;
        List<Image> imageButtonsFileFormats;
        List<StackLayout> radioButtonsFileFormats;
        Entry entryFileName;
        Label lblTitleMessage, lblTitleMessage00;
        StackLayout stackLayout2, stackLayout02, stackLayoutContainer, stackLayoutLyrics, stkLayoutLyrics,
            stackLayoutMeasureDur, stackLayoutShare, stackLayoutTranspose;

        // The elements as the constructor finds them by name (FindByName).
        Image playButtonOptions1, metronomeButtonOptions1, btnEditor1, ChangeCursor1, btnLoop1, imageShare1,
            imageSaveFile1, btnSettings1, btnAddote1, btnAlterationNote1, btnKey1, btnClefs1, btnTimes1, btnDynamics1,
            btnAcents1, btnOrnaments1, btnLyrics1, btnRepeatSymbol1, btnGraceSymbol1, btnTempo1, btnAccidental_1,
            btnAccidental_2, btnAccidental_3, btnAccidental_4, btnAccidental_5, btnPercussionSet, btnEraser1,
            btnAddNoteActive1, btnAddSilence1, btnFigure_0, btnFigure_1, btnFigure_2, btnFigure_3, btnFigure_4,
            btnFigure_5, btnFigure_6, btnFigure_7, btnDot_1, btnDot_2, btnDeleteDynamic0, btnDynamic01, btnDynamic02,
            btnDynamic03, btnDynamic04, btnDynamic05, btnDynamic06, btnDynamic07, btnDynamic08, btnDynamic09,
            btnDynamic010, btnDynamic011, btnDynamic018, btnDeleteGrace0, grace001, grace002, grace003, grace004,
            grace005, grace006, grace007, grace008, btnAccidentalsDelete, btnAccidentals01, btnAccidentals02,
            btnAccidentals03, btnAccidentals04, btnAccidentals05, btnAccidentals06, btnAccidentals07, btnAccidentals08,
            btnAccidentals09, btnAccidentals010, btnAccidentals011, btnAccidentals012, btnAccidentals013,
            btnAccidentals014, btnAccidentals015, btnClefDelete, btnClef01, btnClef02, btnClef03, btnClef04, btnClef05,
            btnClef06, btnClef07, btnClef08, btnClef09, btnClef010, btnClef013, btnClef014, btnClef015, btnClef016,
            btnClef017, btnClef018, btnClef019, btnClef020, btnTimeDelete, btnTime01, btnTime02, btnTime03, btnTime04,
            btnTime05, btnTime06, btnTime07, btnTime08, btnTime09, btnTime010, btnTime011, btnMeasureProperties0,
            btnAccent01, btnAccent02, btnAccent03, btnAccent04, btnAccent05, btnAccent06, btnAccent07, btnAccent08,
            btnAccent09, btnAccent010, btnAccent011, btnAccent012, btnAccent013, btnAccent014, btnAccent015,
            btnAccent016, btnAccent017, btnAccent018, btnAccent019, btnAccent020, btnAccent021, btnAccent022,
            btnAccent023, btnAccent024, btnAccent025, btnAccent026, btnAccent027, btnAccent028, btnAccent029,
            btnAccent030, btnAccent031, btnAccent032, btnAccent033, btnDeleteAccent0, btnAccent034, btnDeleteOrnaments0,
            btnOrnament01, btnOrnament02, btnOrnament03, btnOrnament04, btnOrnament05, btnOrnament06, btnOrnament07,
            btnOrnament08, btnOrnament09, btnOrnament010, btnOrnament011, btnOrnament012, btnOrnament013,
            btnOrnament014, btnOrnament015, btnOrnament016, btnOrnament017, btnOrnament018, btnOrnament019,
            btnOrnament020, btnOrnament021, btnOrnament022, btnOrnament023, btnDeleteRepeats0, btnRepeats01,
            btnRepeats02, btnRepeats03, btnRepeats04, btnRepeats05, btnRepeats06, btnRepeats07, btnRepeats08,
            btnRepeats09, btnRepeats010, btnRepeats011, btnRepeats012, btnRepeats013, btnRepeats014,
            btnDeleteNotations0, btnNotations01, btnNotations02, btnNotations03, btnNotations04, btnNotations05,
            btnNotations06, btnNotations07, btnNotations08, btnNotations09, btnNotations010, btnNotations011,
            btnNotations012, btnNotations013, btnFileSettings1, btnUndo1, btnRedo1, btnDeleteMeasure1, btnAddMeasure1,
            btnAddMeasure02, btnCopyMeasure1, btnPasteMeasure01, btnTranspose01, btnPiano0, btnGuitar0, btnBass0,
            btnFlute0, btnFigureTempo01, btnFigureTempo02, btnFigureTempo03, btnFigureTempo04, btnFigureTempo05,
            btnDotTempo1, btnDeleteTempo1, btnAddTempo1;
        /// <summary>
        /// Like the images above, these layouts are null until the constructor finds them by name.
        /// A name missing from the XAML leaves its field null.
        /// </summary>
        StackLayout lyMetronomeOptions1, lyPlayOptions1, lyInstruments1, lySettingsNotes1, lyFigures1, lyAccidentals1,
            lyKeys1, lyClefs1, lyTimes1, lyDynamics1, lyAccents1, lyOrnaments1, lyNotations1, lyRepeats1, lyGraceNotes1,
            lyTempo1, lyEditorSubmenus1, stkLayout0, lyPercussions0, layoutAdvertisement0;
        Grid lyEditor1;
        /// <summary>
        /// Labels, sliders and entries for tempo, zoom, volume and voices, reached through these
        /// fields once the constructor has resolved them.
        /// </summary>
        Label labelTempo1, labelZoom, labelPercussion1, lblTempo1, labelVoice01, labelVoice02, labelVoice03,
            labelVoice04;
        Slider sliderTempo, sliderVolume, sliderZoom;
        CustomEntry entryFretText0, entryTempo1;
        Entry entryTempoText1;
        Picker pickerMetronomeOptions1;
        /// <summary>
        /// A SkiaSharp canvas view, resolved by name like the other elements. It stays null until
        /// the constructor assigns it.
        /// </summary>
        SkiaSharp.Views.Forms.SKCanvasView instrumentsView1;
    }
}
