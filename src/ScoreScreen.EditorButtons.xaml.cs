/*
 * Refreshes the score page's editor toolbar so that its colours and open panels match the state
 * held by scoreViewer and its score editor. updateBackgroundButtonsEditor first hides all thirteen
 * option panels. It then compares scoreViewer.getToolIndex() against each ScoreEditor tool
 * constant, tinting the matching tool button with bgColorBtn and showing its panel, and turning
 * the other tool buttons transparent. After that it goes through each option group (accidentals,
 * editor mode, dynamics, accents, ornaments, notations, grace notes, keys, clefs, time signatures,
 * repeats, tempo figure and tempo dot), resetting the group and tinting the button whose index the
 * editor reports. Besides colours and visibility, it calls cleanMeasureSelection while the
 * settings tool is not active and calls updateNoteDuration after the mode buttons.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using MailChimp.Net;
using MailChimp.Net.Models;
using WelteRix.viewers;
using WelteRix.environmentModels;
using System.Net.Http;
using Android.Media;
using System.Net.Http.Headers;

namespace WelteRix
{
    public partial class ScoreScreen : ContentPage, ScoreUI
    {

        /// <summary>
        /// Each group is set to transparent before one member is tinted, so calling this again with
        /// unchanged editor state gives the same colours, and a highlight from an earlier selection
        /// cannot linger. Every tool branch and every selection group is evaluated on every call,
        /// whichever tool is active. The hidden panels therefore already hold correct colours when
        /// their tool is chosen later.
        /// </summary>
        private void updateBackgroundButtonsEditor()
        {

            // Hiding every panel first means the tool checks below only ever switch panels on. A
            // panel stays visible only if its tool constant equals the current tool index. An
            // index that matches no branch, and the lyrics tool, which has no panel of its own,
            // leave all thirteen panels hidden.
            lySettingsNotes1.IsVisible = false;
            lyFigures1.IsVisible = false;
            lyAccidentals1.IsVisible = false;
            lyKeys1.IsVisible = false;
            lyClefs1.IsVisible = false;
            lyTimes1.IsVisible = false;
            lyDynamics1.IsVisible = false;
            lyOrnaments1.IsVisible = false;
            lyAccents1.IsVisible = false;
            lyNotations1.IsVisible = false;
            lyRepeats1.IsVisible = false;
            lyGraceNotes1.IsVisible = false;
            lyTempo1.IsVisible = false;

            // Each tool test calls getToolIndex() again rather than reading a stored value. For
            // example, with the settings tool active, btnSettings1 takes bgColorBtn and
            // lySettingsNotes1 reappears. Every later tool test then falls into its else branch
            // and sets its button to transparent.
            if (scoreViewer.getToolIndex() == ScoreEditor.SCORE_SETTINGS_INDEX)
            {
                btnSettings1.BackgroundColor = bgColorBtn;
                lySettingsNotes1.IsVisible = true;
            }
            else
            {
                btnSettings1.BackgroundColor = Color.Transparent;
                // This call sits in the else branch, so it runs on every refresh while any tool
                // other than settings is active, not only when the user leaves settings. As a
                // result, whatever it clears cannot stay in place while another tool is in use.
                cleanMeasureSelection();
            }

            // The add/erase tool pairs btnAddote1 with the lyFigures1 panel. The editor-mode
            // buttons and updateNoteDuration further down are refreshed whatever tool is active,
            // so they are already up to date when this panel is shown.
            if (scoreViewer.getToolIndex() == ScoreEditor.ADD_ERASE_NOTE_INDEX)
            {
                btnAddote1.BackgroundColor = bgColorBtn;
                lyFigures1.IsVisible = true;
            }
            else
            {
                btnAddote1.BackgroundColor = Color.Transparent;
            }


            // The accidental tool pairs btnAlterationNote1 with lyAccidentals1. The five
            // btnAccidental_ buttons tinted later from getAccidentalSelected() belong to this
            // choice.
            if (scoreViewer.getToolIndex() == ScoreEditor.ALTERATION_INDEX)
            {
                btnAlterationNote1.BackgroundColor = bgColorBtn;
                lyAccidentals1.IsVisible = true;
            }
            else
            {
                btnAlterationNote1.BackgroundColor = Color.Transparent;
            }

            // The key tool pairs btnKey1 with lyKeys1. The key choices are tinted later from
            // getKeySelected(), using the btnAccidentals0N buttons. Those are a different set from
            // the btnAccidental_N buttons of the accidental tool.
            if (scoreViewer.getToolIndex() == ScoreEditor.KEY_INDEX)
            {
                btnKey1.BackgroundColor = bgColorBtn;
                lyKeys1.IsVisible = true;

            }
            else
            {
                btnKey1.BackgroundColor = Color.Transparent;
            }

            // The clef tool pairs btnClefs1 with lyClefs1. Its option buttons are tinted later
            // from getClefSelected().
            if (scoreViewer.getToolIndex() == ScoreEditor.CLEF_INDEX)
            {
                btnClefs1.BackgroundColor = bgColorBtn;
                lyClefs1.IsVisible = true;
            }
            else
            {
                btnClefs1.BackgroundColor = Color.Transparent;
            }

            // The time tool pairs btnTimes1 with lyTimes1. Its option buttons are tinted later
            // from getTimeSelected().
            if (scoreViewer.getToolIndex() == ScoreEditor.TIME_INDEX)
            {
                btnTimes1.BackgroundColor = bgColorBtn;
                lyTimes1.IsVisible = true;
            }
            else
            {
                btnTimes1.BackgroundColor = Color.Transparent;
            }

            // The dynamics tool pairs btnDynamics1 with lyDynamics1. Its buttons are tinted later
            // from getDynamicsSelected().
            if (scoreViewer.getToolIndex() == ScoreEditor.DYNAMICS_INDEX)
            {
                btnDynamics1.BackgroundColor = bgColorBtn;
                lyDynamics1.IsVisible = true;
            }
            else
            {
                btnDynamics1.BackgroundColor = Color.Transparent;
            }

            // The ornaments tool pairs btnOrnaments1 with lyOrnaments1. Its buttons are tinted
            // later from getOrnamentsSelected().
            if (scoreViewer.getToolIndex() == ScoreEditor.ORNAMENTS_INDEX)
            {
                btnOrnaments1.BackgroundColor = bgColorBtn;
                lyOrnaments1.IsVisible = true;
            }
            else
            {
                btnOrnaments1.BackgroundColor = Color.Transparent;
            }

            // The constant ACENTS_INDEX pairs btnAcents1 with the lyAccents1 panel. That panel's
            // buttons are tinted later from getAcentsSelected().
            if (scoreViewer.getToolIndex() == ScoreEditor.ACENTS_INDEX)
            {
                btnAcents1.BackgroundColor = bgColorBtn;
                lyAccents1.IsVisible = true;
            }
            else
            {
                btnAcents1.BackgroundColor = Color.Transparent;
            }

            // The lyrics tool only changes its own button colour and shows no panel. With lyrics
            // active, every panel hidden at the top stays hidden.
            if (scoreViewer.getToolIndex() == ScoreEditor.LYRICS_INDEX)
            {
                btnLyrics1.BackgroundColor = bgColorBtn;
            }
            else
            {
                btnLyrics1.BackgroundColor = Color.Transparent;
            }

            // LINES_INDEX pairs btnNotations1 with lyNotations1. The notation buttons are tinted
            // later from getNotationSelected().
            if (scoreViewer.getToolIndex() == ScoreEditor.LINES_INDEX)
            {
                btnNotations1.BackgroundColor = bgColorBtn;
                lyNotations1.IsVisible = true;
            }
            else
            {
                btnNotations1.BackgroundColor = Color.Transparent;
            }

            // The repeat tool pairs btnRepeatSymbol1 with lyRepeats1. Its buttons are tinted later
            // from getRepeatSelected().
            if (scoreViewer.getToolIndex() == ScoreEditor.REPEAT_INDEX)
            {
                btnRepeatSymbol1.BackgroundColor = bgColorBtn;
                lyRepeats1.IsVisible = true;
            }
            else
            {
                btnRepeatSymbol1.BackgroundColor = Color.Transparent;
            }

            // The grace tool pairs btnGraceSymbol1 with lyGraceNotes1. The grace buttons tinted
            // later from getGraceSelected() belong to it.
            if (scoreViewer.getToolIndex() == ScoreEditor.GRACE_INDEX)
            {
                btnGraceSymbol1.BackgroundColor = bgColorBtn;
                lyGraceNotes1.IsVisible = true;
            }
            else
            {
                btnGraceSymbol1.BackgroundColor = Color.Transparent;
            }

            // The tempo tool pairs btnTempo1 with lyTempo1. That panel's tempo figure and dot
            // buttons are tinted at the end of the method.
            if (scoreViewer.getToolIndex() == ScoreEditor.TEMPO_INDEX)
            {
                btnTempo1.BackgroundColor = bgColorBtn;
                lyTempo1.IsVisible = true;
            }
            else
            {
                btnTempo1.BackgroundColor = Color.Transparent;
            }


            // Unlike the groups further down, which start at zero, the accidental selection is
            // one-based. Values 1 to 5 map to btnAccidental_1 through btnAccidental_5, and 0 or
            // any value outside 1 to 5 leaves all five transparent. For example,
            // getAccidentalSelected() returning 3 tints only btnAccidental_3.
            btnAccidental_1.BackgroundColor = Color.Transparent;
            btnAccidental_2.BackgroundColor = Color.Transparent;
            btnAccidental_3.BackgroundColor = Color.Transparent;
            btnAccidental_4.BackgroundColor = Color.Transparent;
            btnAccidental_5.BackgroundColor = Color.Transparent;
            // Every test calls scoreViewer.getScoreEditor() and the getter again. The tests are
            // separate ifs rather than else-if chains, and each compares against a distinct
            // literal, so their order does not change the result for a stable value.
            if (scoreViewer.getScoreEditor().getAccidentalSelected() == 1)
            {
                btnAccidental_1.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAccidentalSelected() == 2)
            {
                btnAccidental_2.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAccidentalSelected() == 3)
            {
                btnAccidental_3.BackgroundColor = bgColorBtn;
            }         
            if (scoreViewer.getScoreEditor().getAccidentalSelected() == 4)
            {
                btnAccidental_4.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAccidentalSelected() == 5)
            {
                btnAccidental_5.BackgroundColor = bgColorBtn;
            }


            // Editor mode 0 tints the eraser, 1 the add-note button, 2 the silence button and 3
            // btnPercussion. Any other mode value leaves all four transparent, because the reset
            // happens before the tests.
            btnEraser1.BackgroundColor = Color.Transparent;
            btnAddNoteActive1.BackgroundColor = Color.Transparent;
            btnAddSilence1.BackgroundColor = Color.Transparent;
            btnPercussion.BackgroundColor = Color.Transparent;
            if (scoreViewer.getScoreEditor().getEditorMode() == 0)
            {
                btnEraser1.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getEditorMode() == 1)
            {
                btnAddNoteActive1.BackgroundColor = bgColorBtn;
            }           
            if (scoreViewer.getScoreEditor().getEditorMode() == 2)
            {
                btnAddSilence1.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getEditorMode() == 3)
            {
                btnPercussion.BackgroundColor = bgColorBtn;
            }
            // updateNoteDuration is called here, after the mode buttons have been settled and
            // before the dynamics group is processed.
            updateNoteDuration();



            // Thirteen dynamics controls are reset before one is tinted. The tint below is chosen
            // from getDynamicsSelected(), compared against fixed literal values.
            btnDeleteDynamic0.BackgroundColor = Color.Transparent;
            btnDynamic01.BackgroundColor = Color.Transparent;
            btnDynamic02.BackgroundColor = Color.Transparent;
            btnDynamic03.BackgroundColor = Color.Transparent;
            btnDynamic04.BackgroundColor = Color.Transparent;
            btnDynamic05.BackgroundColor = Color.Transparent;
            btnDynamic06.BackgroundColor = Color.Transparent;
            btnDynamic07.BackgroundColor = Color.Transparent;
            btnDynamic08.BackgroundColor = Color.Transparent;
            btnDynamic09.BackgroundColor = Color.Transparent;
            btnDynamic010.BackgroundColor = Color.Transparent;
            btnDynamic011.BackgroundColor = Color.Transparent;
            btnDynamic018.BackgroundColor = Color.Transparent;

            // Dynamics values 0 to 10 map to btnDynamic01 through btnDynamic011, so each button's
            // suffix is the value plus one. For example, a value of 4 tints btnDynamic05. Values
            // 11 to 15 have no branch and leave the group untinted.
            if (scoreViewer.getScoreEditor().getDynamicsSelected() == 0)
            {
                btnDynamic01.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getDynamicsSelected() == 1)
            {
                btnDynamic02.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getDynamicsSelected() == 2)
            {
                btnDynamic03.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getDynamicsSelected() == 3)
            {
                btnDynamic04.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getDynamicsSelected() == 4)
            {
                btnDynamic05.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getDynamicsSelected() == 5)
            {
                btnDynamic06.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getDynamicsSelected() == 6)
            {
                btnDynamic07.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getDynamicsSelected() == 7)
            {
                btnDynamic08.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getDynamicsSelected() == 8)
            {
                btnDynamic09.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getDynamicsSelected() == 9)
            {
                btnDynamic010.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getDynamicsSelected() == 10)
            {
                btnDynamic011.BackgroundColor = bgColorBtn;
            }
            // Value 16 jumps to btnDynamic018, so for this button the suffix is the value plus two
            // rather than plus one.
            if (scoreViewer.getScoreEditor().getDynamicsSelected() == 16)
            {
                btnDynamic018.BackgroundColor = bgColorBtn;
            }
            // Value 17 is the last dynamics case and tints btnDeleteDynamic.
            if (scoreViewer.getScoreEditor().getDynamicsSelected() == 17)
            {
                btnDeleteDynamic.BackgroundColor = bgColorBtn;
            }



            // The accents group has thirty-five controls: btnDeleteAccent0 and btnAccent01 through
            // btnAccent034. All are cleared here before the selection from getAcentsSelected() is
            // applied.
            btnDeleteAccent0.BackgroundColor = Color.Transparent;
            btnAccent01.BackgroundColor = Color.Transparent;
            btnAccent02.BackgroundColor = Color.Transparent;
            btnAccent03.BackgroundColor = Color.Transparent;
            btnAccent04.BackgroundColor = Color.Transparent;
            btnAccent05.BackgroundColor = Color.Transparent;
            btnAccent06.BackgroundColor = Color.Transparent;
            btnAccent07.BackgroundColor = Color.Transparent;
            btnAccent08.BackgroundColor = Color.Transparent;
            btnAccent09.BackgroundColor = Color.Transparent;
            btnAccent010.BackgroundColor = Color.Transparent;
            btnAccent011.BackgroundColor = Color.Transparent;
            btnAccent012.BackgroundColor = Color.Transparent;
            btnAccent013.BackgroundColor = Color.Transparent;
            btnAccent014.BackgroundColor = Color.Transparent;
            btnAccent015.BackgroundColor = Color.Transparent;
            btnAccent016.BackgroundColor = Color.Transparent;
            btnAccent017.BackgroundColor = Color.Transparent;
            btnAccent018.BackgroundColor = Color.Transparent;
            btnAccent019.BackgroundColor = Color.Transparent;
            btnAccent020.BackgroundColor = Color.Transparent;
            btnAccent021.BackgroundColor = Color.Transparent;
            btnAccent022.BackgroundColor = Color.Transparent;
            btnAccent023.BackgroundColor = Color.Transparent;
            btnAccent024.BackgroundColor = Color.Transparent;
            btnAccent025.BackgroundColor = Color.Transparent;
            btnAccent026.BackgroundColor = Color.Transparent;
            btnAccent027.BackgroundColor = Color.Transparent;
            btnAccent028.BackgroundColor = Color.Transparent;
            btnAccent029.BackgroundColor = Color.Transparent;
            btnAccent030.BackgroundColor = Color.Transparent;
            btnAccent031.BackgroundColor = Color.Transparent;
            btnAccent032.BackgroundColor = Color.Transparent;
            btnAccent033.BackgroundColor = Color.Transparent;
            btnAccent034.BackgroundColor = Color.Transparent;

            // Accent values 0 to 32 map to btnAccent01 through btnAccent033, with a suffix of the
            // value plus one. For example, a value of 20 tints btnAccent021.
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 0)
            {
                btnAccent01.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 1)
            {
                btnAccent02.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 2)
            {
                btnAccent03.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 3)
            {
                btnAccent04.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 4)
            {
                btnAccent05.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 5)
            {
                btnAccent06.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 6)
            {
                btnAccent07.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 7)
            {
                btnAccent08.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 8)
            {
                btnAccent09.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 9)
            {
                btnAccent010.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 10)
            {
                btnAccent011.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 11)
            {
                btnAccent012.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 12)
            {
                btnAccent013.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 13)
            {
                btnAccent014.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 14)
            {
                btnAccent015.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 15)
            {
                btnAccent016.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 16)
            {
                btnAccent017.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 17)
            {
                btnAccent018.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 18)
            {
                btnAccent019.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 19)
            {
                btnAccent020.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 20)
            {
                btnAccent021.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 21)
            {
                btnAccent022.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 22)
            {
                btnAccent023.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 23)
            {
                btnAccent024.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 24)
            {
                btnAccent025.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 25)
            {
                btnAccent026.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 26)
            {
                btnAccent027.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 27)
            {
                btnAccent028.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 28)
            {
                btnAccent029.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 29)
            {
                btnAccent030.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 30)
            {
                btnAccent031.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 31)
            {
                btnAccent032.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 32)
            {
                btnAccent033.BackgroundColor = bgColorBtn;
            }
            // Value 33 selects the accents delete control, btnDeleteAccent0, rather than a
            // numbered accent button.
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 33)
            {
                btnDeleteAccent0.BackgroundColor = bgColorBtn;
            }
            // Value 34 comes after the delete slot and maps to btnAccent034. This is the one
            // accent where the suffix equals the value instead of the value plus one.
            if (scoreViewer.getScoreEditor().getAcentsSelected() == 34)
            {
                btnAccent034.BackgroundColor = bgColorBtn;
            }




            // Each group's delete control usually takes the index just past its last symbol: 23
            // for ornaments, 13 for notations, 8 for grace notes, 15 for keys, 20 for clefs, 11
            // for time and 14 for repeats. The accents group places its delete control at 33,
            // before the final accent at 34. The twenty-four ornament controls are cleared here.
            btnDeleteOrnaments0.BackgroundColor = Color.Transparent;
            btnOrnament01.BackgroundColor = Color.Transparent;
            btnOrnament02.BackgroundColor = Color.Transparent;
            btnOrnament03.BackgroundColor = Color.Transparent;
            btnOrnament04.BackgroundColor = Color.Transparent;
            btnOrnament05.BackgroundColor = Color.Transparent;
            btnOrnament06.BackgroundColor = Color.Transparent;
            btnOrnament07.BackgroundColor = Color.Transparent;
            btnOrnament08.BackgroundColor = Color.Transparent;
            btnOrnament09.BackgroundColor = Color.Transparent;
            btnOrnament010.BackgroundColor = Color.Transparent;
            btnOrnament011.BackgroundColor = Color.Transparent;
            btnOrnament012.BackgroundColor = Color.Transparent;
            btnOrnament013.BackgroundColor = Color.Transparent;
            btnOrnament014.BackgroundColor = Color.Transparent;
            btnOrnament015.BackgroundColor = Color.Transparent;
            btnOrnament016.BackgroundColor = Color.Transparent;
            btnOrnament017.BackgroundColor = Color.Transparent;
            btnOrnament018.BackgroundColor = Color.Transparent;
            btnOrnament019.BackgroundColor = Color.Transparent;
            btnOrnament020.BackgroundColor = Color.Transparent;
            btnOrnament021.BackgroundColor = Color.Transparent;
            btnOrnament022.BackgroundColor = Color.Transparent;
            btnOrnament023.BackgroundColor = Color.Transparent;

            // Ornament values 0 to 22 map to btnOrnament01 through btnOrnament023, with a suffix
            // of the value plus one. For example, a value of 9 tints btnOrnament010.
            if (scoreViewer.getScoreEditor().getOrnamentsSelected() == 0)
            {
                btnOrnament01.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getOrnamentsSelected() == 1)
            {
                btnOrnament02.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getOrnamentsSelected() == 2)
            {
                btnOrnament03.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getOrnamentsSelected() == 3)
            {
                btnOrnament04.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getOrnamentsSelected() == 4)
            {
                btnOrnament05.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getOrnamentsSelected() == 5)
            {
                btnOrnament06.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getOrnamentsSelected() == 6)
            {
                btnOrnament07.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getOrnamentsSelected() == 7)
            {
                btnOrnament08.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getOrnamentsSelected() == 8)
            {
                btnOrnament09.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getOrnamentsSelected() == 9)
            {
                btnOrnament010.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getOrnamentsSelected() == 10)
            {
                btnOrnament011.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getOrnamentsSelected() == 11)
            {
                btnOrnament012.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getOrnamentsSelected() == 12)
            {
                btnOrnament013.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getOrnamentsSelected() == 13)
            {
                btnOrnament014.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getOrnamentsSelected() == 14)
            {
                btnOrnament015.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getOrnamentsSelected() == 15)
            {
                btnOrnament016.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getOrnamentsSelected() == 16)
            {
                btnOrnament017.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getOrnamentsSelected() == 17)
            {
                btnOrnament018.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getOrnamentsSelected() == 18)
            {
                btnOrnament019.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getOrnamentsSelected() == 19)
            {
                btnOrnament020.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getOrnamentsSelected() == 20)
            {
                btnOrnament021.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getOrnamentsSelected() == 21)
            {
                btnOrnament022.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getOrnamentsSelected() == 22)
            {
                btnOrnament023.BackgroundColor = bgColorBtn;
            }
            // Value 23, one past the last ornament, tints the ornaments delete control.
            if (scoreViewer.getScoreEditor().getOrnamentsSelected() == 23)
            {
                btnDeleteOrnaments0.BackgroundColor = bgColorBtn;
            }



            // Fourteen notation controls are cleared here: btnDeleteNotations0 and btnNotations01
            // through btnNotations013.
            btnDeleteNotations0.BackgroundColor = Color.Transparent;
            btnNotations01.BackgroundColor = Color.Transparent;
            btnNotations02.BackgroundColor = Color.Transparent;
            btnNotations03.BackgroundColor = Color.Transparent;
            btnNotations04.BackgroundColor = Color.Transparent;
            btnNotations05.BackgroundColor = Color.Transparent;
            btnNotations06.BackgroundColor = Color.Transparent;
            btnNotations07.BackgroundColor = Color.Transparent;
            btnNotations08.BackgroundColor = Color.Transparent;
            btnNotations09.BackgroundColor = Color.Transparent;
            btnNotations010.BackgroundColor = Color.Transparent;
            btnNotations011.BackgroundColor = Color.Transparent;
            btnNotations012.BackgroundColor = Color.Transparent;
            btnNotations013.BackgroundColor = Color.Transparent;

            // The delete case, value 13, is tested before the numbered ones. Because every test is
            // an independent comparison with a distinct literal, this ordering has no effect on
            // which button is tinted.
            if (scoreViewer.getScoreEditor().getNotationSelected() == 13)
            {
                btnDeleteNotations0.BackgroundColor = bgColorBtn;
            }
            // Notation values 0 to 12 map to btnNotations01 through btnNotations013. For example,
            // a value of 7 tints btnNotations08.
            if (scoreViewer.getScoreEditor().getNotationSelected() == 0)
            {
                btnNotations01.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getNotationSelected() == 1)
            {
                btnNotations02.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getNotationSelected() == 2)
            {
                btnNotations03.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getNotationSelected() == 3)
            {
                btnNotations04.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getNotationSelected() == 4)
            {
                btnNotations05.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getNotationSelected() == 5)
            {
                btnNotations06.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getNotationSelected() == 6)
            {
                btnNotations07.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getNotationSelected() == 7)
            {
                btnNotations08.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getNotationSelected() == 8)
            {
                btnNotations09.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getNotationSelected() == 9)
            {
                btnNotations010.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getNotationSelected() == 10)
            {
                btnNotations011.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getNotationSelected() == 11)
            {
                btnNotations012.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getNotationSelected() == 12)
            {
                btnNotations013.BackgroundColor = bgColorBtn;
            }

            // The grace group has nine controls. Its symbol buttons are named grace001 through
            // grace008 without the btn prefix used elsewhere, which matters when searching for
            // them.
            btnDeleteGrace0.BackgroundColor = Color.Transparent;
            grace001.BackgroundColor = Color.Transparent;
            grace002.BackgroundColor = Color.Transparent;
            grace003.BackgroundColor = Color.Transparent;
            grace004.BackgroundColor = Color.Transparent;
            grace005.BackgroundColor = Color.Transparent;
            grace006.BackgroundColor = Color.Transparent;
            grace007.BackgroundColor = Color.Transparent;
            grace008.BackgroundColor = Color.Transparent;

            // Grace values 0 to 7 map to grace001 through grace008, with a suffix of the value
            // plus one. For example, a value of 2 tints grace003.
            if (scoreViewer.getScoreEditor().getGraceSelected() == 0)
            {
                grace001.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getGraceSelected() == 1)
            {
                grace002.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getGraceSelected() == 2)
            {
                grace003.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getGraceSelected() == 3)
            {
                grace004.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getGraceSelected() == 4)
            {
                grace005.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getGraceSelected() == 5)
            {
                grace006.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getGraceSelected() == 6)
            {
                grace007.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getGraceSelected() == 7)
            {
                grace008.BackgroundColor = bgColorBtn;
            }
            // Value 8, one past the last grace symbol, tints btnDeleteGrace0.
            if (scoreViewer.getScoreEditor().getGraceSelected() == 8)
            {
                btnDeleteGrace0.BackgroundColor = bgColorBtn;
            }

            // Sixteen key controls are cleared here: btnDeleteKey and btnAccidentals01 through
            // btnAccidentals015. Despite their names, they reflect getKeySelected(), not the
            // accidental tool.
            btnDeleteKey.BackgroundColor = Color.Transparent;
            btnAccidentals01.BackgroundColor = Color.Transparent;
            btnAccidentals02.BackgroundColor = Color.Transparent;
            btnAccidentals03.BackgroundColor = Color.Transparent;
            btnAccidentals04.BackgroundColor = Color.Transparent;
            btnAccidentals05.BackgroundColor = Color.Transparent;
            btnAccidentals06.BackgroundColor = Color.Transparent;
            btnAccidentals07.BackgroundColor = Color.Transparent;
            btnAccidentals08.BackgroundColor = Color.Transparent;
            btnAccidentals09.BackgroundColor = Color.Transparent;
            btnAccidentals010.BackgroundColor = Color.Transparent;
            btnAccidentals011.BackgroundColor = Color.Transparent;
            btnAccidentals012.BackgroundColor = Color.Transparent;
            btnAccidentals013.BackgroundColor = Color.Transparent;
            btnAccidentals014.BackgroundColor = Color.Transparent;
            btnAccidentals015.BackgroundColor = Color.Transparent;

            // Key value 15 tints the delete control. It is tested before the numbered cases, which
            // does not affect the result because the literals are all distinct.
            if (scoreViewer.getScoreEditor().getKeySelected() == 15)
            {
                btnDeleteKey.BackgroundColor = bgColorBtn;
            }
            // Key values 0 to 14 map to btnAccidentals01 through btnAccidentals015. For example, a
            // key value of 4 tints btnAccidentals05.
            if (scoreViewer.getScoreEditor().getKeySelected() == 0)
            {
                btnAccidentals01.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getKeySelected() == 1)
            {
                btnAccidentals02.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getKeySelected() == 2)
            {
                btnAccidentals03.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getKeySelected() == 3)
            {
                btnAccidentals04.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getKeySelected() == 4)
            {
                btnAccidentals05.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getKeySelected() == 5)
            {
                btnAccidentals06.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getKeySelected() == 6)
            {
                btnAccidentals07.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getKeySelected() == 7)
            {
                btnAccidentals08.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getKeySelected() == 8)
            {
                btnAccidentals09.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getKeySelected() == 9)
            {
                btnAccidentals010.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getKeySelected() == 10)
            {
                btnAccidentals011.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getKeySelected() == 11)
            {
                btnAccidentals012.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getKeySelected() == 12)
            {
                btnAccidentals013.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getKeySelected() == 13)
            {
                btnAccidentals014.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getKeySelected() == 14)
            {
                btnAccidentals015.BackgroundColor = bgColorBtn;
            }


            // Nineteen clef controls are cleared here. The numbered names run btnClef01 to
            // btnClef010 and then btnClef013 to btnClef020, with no 011 or 012.
            btnDeleteClefs.BackgroundColor = Color.Transparent;
            btnClef01.BackgroundColor = Color.Transparent;
            btnClef02.BackgroundColor = Color.Transparent;
            btnClef03.BackgroundColor = Color.Transparent;
            btnClef04.BackgroundColor = Color.Transparent;
            btnClef05.BackgroundColor = Color.Transparent;
            btnClef06.BackgroundColor = Color.Transparent;
            btnClef07.BackgroundColor = Color.Transparent;
            btnClef08.BackgroundColor = Color.Transparent;
            btnClef09.BackgroundColor = Color.Transparent;
            btnClef010.BackgroundColor = Color.Transparent;
            btnClef013.BackgroundColor = Color.Transparent;
            btnClef014.BackgroundColor = Color.Transparent;
            btnClef015.BackgroundColor = Color.Transparent;
            btnClef016.BackgroundColor = Color.Transparent;
            btnClef017.BackgroundColor = Color.Transparent;
            btnClef018.BackgroundColor = Color.Transparent;
            btnClef019.BackgroundColor = Color.Transparent;
            btnClef020.BackgroundColor = Color.Transparent;

            // Clef values 0 to 9 map to btnClef01 through btnClef010, with a suffix of the value
            // plus one. For example, a value of 5 tints btnClef06.
            if (scoreViewer.getScoreEditor().getClefSelected() == 0)
            {
                btnClef01.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getClefSelected() == 1)
            {
                btnClef02.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getClefSelected() == 2)
            {
                btnClef03.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getClefSelected() == 3)
            {
                btnClef04.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getClefSelected() == 4)
            {
                btnClef05.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getClefSelected() == 5)
            {
                btnClef06.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getClefSelected() == 6)
            {
                btnClef07.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getClefSelected() == 7)
            {
                btnClef08.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getClefSelected() == 8)
            {
                btnClef09.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getClefSelected() == 9)
            {
                btnClef010.BackgroundColor = bgColorBtn;
            }
            // Clef values 10 and 11 have no branch, so they leave every clef button transparent.
            // From 12 to 19 the suffix is again the value plus one, so a value of 12 tints
            // btnClef013.
            if (scoreViewer.getScoreEditor().getClefSelected() == 12)
            {
                btnClef013.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getClefSelected() == 13)
            {
                btnClef014.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getClefSelected() == 14)
            {
                btnClef015.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getClefSelected() == 15)
            {
                btnClef016.BackgroundColor = bgColorBtn;
            }

            if (scoreViewer.getScoreEditor().getClefSelected() == 16)
            {
                btnClef017.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getClefSelected() == 17)
            {
                btnClef018.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getClefSelected() == 18)
            {
                btnClef019.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getClefSelected() == 19)
            {
                btnClef020.BackgroundColor = bgColorBtn;
            }
            // Value 20, one past the last numbered clef, tints btnDeleteClefs.
            if (scoreViewer.getScoreEditor().getClefSelected() == 20)
            {
                btnDeleteClefs.BackgroundColor = bgColorBtn;
            }

            // Twelve time-signature controls are cleared here: btnDeleteTime and btnTime01 through
            // btnTime011.
            btnDeleteTime.BackgroundColor = Color.Transparent;
            btnTime01.BackgroundColor = Color.Transparent;
            btnTime02.BackgroundColor = Color.Transparent;
            btnTime03.BackgroundColor = Color.Transparent;
            btnTime04.BackgroundColor = Color.Transparent;
            btnTime05.BackgroundColor = Color.Transparent;
            btnTime06.BackgroundColor = Color.Transparent;
            btnTime07.BackgroundColor = Color.Transparent;
            btnTime08.BackgroundColor = Color.Transparent;
            btnTime09.BackgroundColor = Color.Transparent;
            btnTime010.BackgroundColor = Color.Transparent;
            btnTime011.BackgroundColor = Color.Transparent;

            // Time values 0 to 10 map to btnTime01 through btnTime011. For example, a value of 3
            // tints btnTime04.
            if (scoreViewer.getScoreEditor().getTimeSelected() == 0)
            {
                btnTime01.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getTimeSelected() == 1)
            {
                btnTime02.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getTimeSelected() == 2)
            {
                btnTime03.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getTimeSelected() == 3)
            {
                btnTime04.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getTimeSelected() == 4)
            {
                btnTime05.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getTimeSelected() == 5)
            {
                btnTime06.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getTimeSelected() == 6)
            {
                btnTime07.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getTimeSelected() == 7)
            {
                btnTime08.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getTimeSelected() == 8)
            {
                btnTime09.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getTimeSelected() == 9)
            {
                btnTime010.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getTimeSelected() == 10)
            {
                btnTime011.BackgroundColor = bgColorBtn;
            }
            // Value 11, one past the last time button, tints btnDeleteTime.
            if (scoreViewer.getScoreEditor().getTimeSelected() == 11)
            {
                btnDeleteTime.BackgroundColor = bgColorBtn;
            }

            // Fifteen repeat controls are cleared here: btnDeleteRepeats0 and btnRepeats01 through
            // btnRepeats014.
            btnDeleteRepeats0.BackgroundColor = Color.Transparent;
            btnRepeats01.BackgroundColor = Color.Transparent;
            btnRepeats02.BackgroundColor = Color.Transparent;
            btnRepeats03.BackgroundColor = Color.Transparent;
            btnRepeats04.BackgroundColor = Color.Transparent;
            btnRepeats05.BackgroundColor = Color.Transparent;
            btnRepeats06.BackgroundColor = Color.Transparent;
            btnRepeats07.BackgroundColor = Color.Transparent;
            btnRepeats08.BackgroundColor = Color.Transparent;
            btnRepeats09.BackgroundColor = Color.Transparent;
            btnRepeats010.BackgroundColor = Color.Transparent;
            btnRepeats011.BackgroundColor = Color.Transparent;
            btnRepeats012.BackgroundColor = Color.Transparent;
            btnRepeats013.BackgroundColor = Color.Transparent;
            btnRepeats014.BackgroundColor = Color.Transparent;

            // Repeat values 0 to 13 map to btnRepeats01 through btnRepeats014, with a suffix of
            // the value plus one. For example, a value of 13 tints btnRepeats014.
            if (scoreViewer.getScoreEditor().getRepeatSelected() == 0)
            {
                btnRepeats01.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getRepeatSelected() == 1)
            {
                btnRepeats02.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getRepeatSelected() == 2)
            {
                btnRepeats03.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getRepeatSelected() == 3)
            {
                btnRepeats04.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getRepeatSelected() == 4)
            {
                btnRepeats05.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getRepeatSelected() == 5)
            {
                btnRepeats06.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getRepeatSelected() == 6)
            {
                btnRepeats07.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getRepeatSelected() == 7)
            {
                btnRepeats08.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getRepeatSelected() == 8)
            {
                btnRepeats09.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getRepeatSelected() == 9)
            {
                btnRepeats010.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getRepeatSelected() == 10)
            {
                btnRepeats011.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getRepeatSelected() == 11)
            {
                btnRepeats012.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getRepeatSelected() == 12)
            {
                btnRepeats013.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getRepeatSelected() == 13)
            {
                btnRepeats014.BackgroundColor = bgColorBtn;
            }
            // Value 14, one past the last repeat symbol, tints btnDeleteRepeats0.
            if (scoreViewer.getScoreEditor().getRepeatSelected() == 14)
            {
                btnDeleteRepeats0.BackgroundColor = bgColorBtn;
            }

            // The tempo figure group has five buttons and no delete control. Values 0 to 4 map to
            // btnFigureTempo01 through btnFigureTempo05, and any other value leaves all five
            // transparent.
            btnFigureTempo01.BackgroundColor = Color.Transparent;
            btnFigureTempo02.BackgroundColor = Color.Transparent;
            btnFigureTempo03.BackgroundColor = Color.Transparent;
            btnFigureTempo04.BackgroundColor = Color.Transparent;
            btnFigureTempo05.BackgroundColor = Color.Transparent;

            if (scoreViewer.getScoreEditor().getFigureTempoSelected() == 0)
            {
                btnFigureTempo01.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getFigureTempoSelected() == 1)
            {
                btnFigureTempo02.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getFigureTempoSelected() == 2)
            {
                btnFigureTempo03.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getFigureTempoSelected() == 3)
            {
                btnFigureTempo04.BackgroundColor = bgColorBtn;
            }
            if (scoreViewer.getScoreEditor().getFigureTempoSelected() == 4)
            {
                btnFigureTempo05.BackgroundColor = bgColorBtn;
            }

            // The dot is a separate boolean and is independent of the figure choice, so both can
            // be tinted together. For example, figure value 2 with getTempoDot() true tints
            // btnFigureTempo03 and btnDotTempo1.
            btnDotTempo1.BackgroundColor = Color.Transparent;
            if (scoreViewer.getScoreEditor().getTempoDot())
            {
                btnDotTempo1.BackgroundColor = bgColorBtn;
            }

        }

    }
}
