using System;
using System.Collections.Generic;
using WelteRix.plaform;
using WelteRix.utilities;
using WelteRix.musicxmlUtilities;
using WelteRix.xamarinFormsDrawingSkia;

namespace WelteRix.viewers
{
    /// <summary>
    /// One instance is kept across redraws, so page counters, clef tracking, the touch band and the
    /// copy range persist between calls to drawScore.
    /// </summary>
    public class ScoreDrawer
    {
        /// <summary>
        /// Font sizes here are passed unchanged to the draw performer, except where scaled at draw
        /// time: grace notes and grace flags use 0.6 of their size, cue clefs use getFACTOR_CLEF.
        /// </summary>
        private const float FONT_SIZE_NOTE_TYPES = 43F;
        private const float FONT_SIZE_TEMPO_QUARTER_TEXT = 16f;

        private const float FONT_SIZE_CLEFS = 42F;
        private const float FONT_SIZE_TIME = 40F;
        private const float FONT_SIZE_REST = 38F;
        private const float FONT_SIZE_ACCIDENTAL = 32F;
        private const float FONT_SIZE_ACCIDENTAL_ORNAMENTS = 20F;
        private const float FONT_SIZE_CHORCHEAS = 28F;
        private const float FONT_SIZE_BRACKET = 50F;
        private const float FONT_SIZE_NOTATIONS = 45F;
        private const float FONT_SIZE_NUMBERS = 18F;
        private const float FONT_SIZE_OCTAVE = 16F;
        private const float FONT_SIZE_ENDINGS = 20F;
        private const float FONT_SIZE_REPEATS = 21F;
        private const float FONT_SIZE_SEGNO = 30F;
        private const float FONT_SIZE_CODA = 60F;
        private const float FONT_SIZE_OCTAVE_SHIFTS = 40F;
        private const float FONT_SIZE_TAB = 22F;
        private const float FONT_SIZE_FRET = 15F;
        /// <summary>
        /// Brace glyph size grows with the span it covers while its width factor shrinks with it:
        /// for a 200-unit span the font size is 0.4 * 200 = 80 and the width factor 150 / 200 =
        /// 0.75.
        /// </summary>
        private const float CONSTANT_FONT_SIZE__BRACE = 0.4F;
        private const float CONSTANT_FONT_WIDTH_BRACE = 150F;
        /// <summary>
        /// Also reused as the dash step in drawCuttedLine, the vertical margin of the copy
        /// selection, the line spacing of multi-line part names and, divided by 4, the ending text
        /// inset and the ending line shortening.
        /// </summary>
        private const float LINES_NOTES_OVER_STAFF_LENGHT = 20F; //en identation (division del xml)
        private const float SEPARATION_MEASURE_NUMBER = 15F;
        private const float SEPARATION_GRUPETO_ACCIDENTAL = 15F;
        private const float SEPARATION_TRINO_ACCIDENTAL = 25F;
        private const float SEPARATION_LINE_NOTATIONS = 25F;
        /// <summary>
        /// Vertical gap between stacked flags of one note, in drawing units; grace notes use 0.6 of
        /// it (4.8).
        /// </summary>
        private const float BEAM_HOOK_VERTICAL_SEPARATION = 8;
        /// <summary>
        /// Shared small length: tuplet bracket hook height, half the width of a ledger line, dash
        /// length of notation lines, twice the wedge tip gap, gap before part names and half the
        /// fret-number background box.
        /// </summary>
        private const float VERTICAL_LENGHT_TUPLET = 10F;
        private const float LENGHT_NOTES_VERTICAL_LINE = 40F; //en identation (division del xml)
        private const float LENGHT_NEW_PAGE_DIVISION = 25F;
        private const float CODA_TEXT_WIDTH = 0.7F;
        private const float GRACE_LINE_WIDTH = 2.5F;
        private const float HEADER_PAGE_HEIGHT = 1596.77F;
        private const int NORMAL_LINE_WIDTH = 1;
        private const int BEAM_LINE_WIDTH = 4;
        private const int NORMAL_TEXT_WIDTH = 1;
        private const int DOT_WIDTH = 4;
        private const int PATH_WIDTH = 3;
        /// <summary>
        /// Not a const because the constructor narrows it to 20 on PC platforms; the width actually
        /// drawn is this times scaleScrollBar, divided by zoom in getScrollBarWidth.
        /// </summary>
        private int SCROLL_BAR_WIDTH = 30;

        /// <summary>
        /// Touch position for the note-entry band, set by setDrawLineAddNote; a negative y means no
        /// touch is active, and both calculateYTouchEditor and drawLineAddNote then do nothing.
        /// </summary>
        private float xDrawLineAddNote = -1;
        private float yDrawLineAddNote = -1;
        /// <summary>
        /// yTouchedEditor is the snapped top of the note-entry band; yDownEditor keeps the value
        /// from the last press and decides which staff later moves snap to.
        /// </summary>
        private float yTouchedEditor = -1;
        private float yDownEditor = -1;

        /// <summary>
        /// Per-draw values copied from the drawScore arguments; all drawing in this class reads
        /// them.
        /// </summary>
        private float zoomLevel;
        private float groupSymbolsLength;
        private float pageWidth;
        /// <summary>
        /// Right edge of the widest drawn measure plus FONT_SIZE_CODA, reset at each drawScore and
        /// read through getMaxMeasureWidth.
        /// </summary>
        private float maxMeasureWidth = 0f;
        /// <summary>
        /// Top of the current page in score units (first-part measure Y minus 116 at each page
        /// break) and a page counter, both reset at each drawScore.
        /// </summary>
        private float yStartPage;
        private int curPage;
        /// <summary>
        /// Scroll-bar geometry stored by drawScrolling so moveScoreAcordingScrollBar and
        /// isScrollArea can invert it later; they stay at their previous values when drawScrolling
        /// is not called.
        /// </summary>
        private float startY;
        private float heightSmall;
        private float heightScreen;
        private float widthView;
        /// <summary>
        /// True when calculateYTouchEditor snapped to a tablature staff; drawLineAddNote then uses
        /// the tablature line spacing for the band height.
        /// </summary>
        private bool isTab;

        /// <summary>
        /// Cursor colour; alpha 40 gives the translucent fills, while outlines and range edges are
        /// drawn with alpha 255.
        /// </summary>
        private byte CURSOR_R = 145;
        private byte CURSOR_G = 186;
        private byte CURSOR_B = 82;
        private byte CURSOR_A = 40;

        #region Clipboard copy, cut paste drawing

        /// <summary>
        /// Copy range: tracks index score.part directly, staffs are 1-based (drawCopyPasteClipboard
        /// requires at least 1 and subtracts 1), measures form an inclusive range, and -1 means
        /// unset so nothing is drawn.
        /// </summary>
        private int trackStart = -1;
        private int staffStart = -1;
        private int trackEnd = -1;
        private int staffEnd = -1;
        private int measureCopyStart = -1;
        private int measureCopyEnd = -1;

        /// <summary>
        /// Item indexes inside the first and last selected measures where the selection begins and
        /// ends; they refine the left and right edges of the shaded area.
        /// </summary>
        private int indexNoteMeasureStart;
        private int indexNoteMeasureEnd;

        #endregion

        private MusicXMLDataReader dataReader = new MusicXMLDataReader();
        private MusicFontCharacterFinder musicFontCharacterFinder = new MusicFontCharacterFinder();

        /// <summary>
        /// Page-jump requests set by nextPage and previousPage; drawScoreParts consumes them during
        /// the next redraw and clears both at the end of that pass, so each request acts at most
        /// once.
        /// </summary>
        private bool moveToNextPage = false;
        private bool moveToPreviousPage = false;

        /// <summary>
        /// Starts at 0, so the scroll bar has zero width and isScrollArea compares against
        /// widthView alone until setScaleScrollBar is called.
        /// </summary>
        private float scaleScrollBar = 0;
        /// <summary>
        /// Parallel lists: entry i pairs the latest clef seen for one staff with the visible-part
        /// index it belongs to. drawAttributes fills them while measures are walked in order, and
        /// later notes read them to decide whether their staff is tablature.
        /// </summary>
        private List<clef> currentClefsTracks;
        private List<int> clefsTracks;

        /// <summary>
        /// Measure of the first visible part at the measure number being drawn; its NewPage flag
        /// drives both page tracking and drawNewPage.
        /// </summary>
        private scorepartwisePartMeasure firstMeasure;
        private ScoreViewer scoreViewer;

        private scorepartwise score;

        private DrawPerformerPlatforms drawPerformer;

        /// <summary>
        /// Parts actually drawn. The track numbers used while drawing are positions in this list,
        /// while the copy overlay and drawLineNotations index score.part directly.
        /// </summary>
        private List<scorepartwisePart> showableParts;

        private FileManagerPlatform fileManagerPlatform = new FileManagerPlatform();

        public ScoreDrawer(DrawPerformerPlatforms drawPerformer, ScoreViewer scoreViewer)
        {
            this.drawPerformer = drawPerformer;
            this.scoreViewer = scoreViewer;
            // PC platforms get a narrower base scroll bar.
            if (fileManagerPlatform.isPCPlatform())
            {
                SCROLL_BAR_WIDTH = 20;
            }
        }

        /// <summary>
        /// Draws the editor cursor only when curMeasure is the cursor's measure and a layout
        /// exists. xCursor arrives relative to the measure and is made absolute by adding the first
        /// part's measure X. A translucent column covers the whole system, and an opaque outline
        /// marks the staff at cursorPosition.YMeasure. Returns the system top Y, or 0 when nothing
        /// is drawn.
        /// </summary>
        public double drawCursor(decimal xCursor, int curMeasure)
        {
            CursorPosition cursorPosition = scoreViewer.getScoreEditor().getCursorPosition();
            if (scoreViewer.getGraphicsCalculator().getMeasureRepresentations() != null
                && scoreViewer.getGraphicsCalculator().getMeasureRepresentations().Count > 0
                && curMeasure == cursorPosition.IndexMeasure)
            {
                MeasureRepresentation measureRepresentation = scoreViewer.getGraphicsCalculator().getMeasureRepresentations()[cursorPosition.IndexMeasure];
                double yMeasureStart = 0;
                double yMeasureEnd = 0;
                // With no measures in the representation, both Y bounds stay 0 and xCursor stays
                // relative, so the column runs from -40 to 40.
                if (measureRepresentation.getMeasures().Count > 0)
                {
                    xCursor += (decimal)measureRepresentation.getMeasures()[0].X;
                    yMeasureStart = measureRepresentation.getMeasures()[0].Y;

                    int lastMeasure = measureRepresentation.getMeasures().Count - 1;
                    scorepartwisePartMeasure scorepartwisePartMeasure = measureRepresentation.getMeasures()[lastMeasure];
                    int lastYStaff = scorepartwisePartMeasure.Ystaffs.Count - 1;
                    // Bottom of the lowest staff: last part's measure Y plus its last staff offset
                    // plus staff length; for example Y 500, offset 120 and length 40 give 660, and
                    // the column then reaches 700.
                    yMeasureEnd = scorepartwisePartMeasure.Y +
                        scorepartwisePartMeasure.Ystaffs[lastYStaff] +
                        scoreViewer.getGraphicsCalculator().getStaffLenght();
                }
                // Column runs from half a getNEGRA_WIDTH left of xCursor to two of them to its
                // right, padded 40 units above and below; the false flag fills rather than
                // strokes.
                drawPerformer.drawRect((float)xCursor - scoreViewer.getGraphicsCalculator().getNEGRA_WIDTH() / 2,
                    (float)(yMeasureStart - 40),
                    (float)xCursor + scoreViewer.getGraphicsCalculator().getNEGRA_WIDTH() * 2,
                    (float)(yMeasureEnd + 40),
                    CURSOR_R, CURSOR_G, CURSOR_B, CURSOR_A, false
                );
                // Outline is 5 units wider on each side than the fill and covers only the cursor's
                // own staff, using the cursor position's Y rather than the system bounds.
                drawPerformer.drawRect((float)xCursor - scoreViewer.getGraphicsCalculator().getNEGRA_WIDTH() / 2 - 5,
                    cursorPosition.YMeasure - 40,
                    (float)xCursor + scoreViewer.getGraphicsCalculator().getNEGRA_WIDTH() * 2 + 5,
                    cursorPosition.YMeasure + scoreViewer.getGraphicsCalculator().getStaffLenght() + 40,
                    CURSOR_R, CURSOR_G, CURSOR_B, 255, true
                );
                return yMeasureStart;
            }
            return 0;
        }

        /// <summary>
        /// Turns the stored touch y into a snapped band position. The raw value is scroll plus
        /// touch y minus half a staff spacing. On a press (isDownEditor) that value is kept in
        /// yDownEditor, and the staff whose top lies nearest yDownEditor across all visible parts
        /// is the one used for snapping. A normal staff snaps to half-spacings (lines and spaces);
        /// a tablature staff snaps to whole tablature spacings shifted half a step, so the band
        /// centres on a string.
        /// </summary>
        public void calculateYTouchEditor(float yScroll, bool isDownEditor)
        {
            isTab = false;
            yTouchedEditor = yScroll + yDrawLineAddNote - scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF() / 2;
            if (isDownEditor)
            {
                yDownEditor = yTouchedEditor;
            }
            // With no touch stored (negative y), only the raw value is kept and no snapping
            // occurs.
            if (yDrawLineAddNote >= 0)
            {
                float currYPosMeasureTab = 0;
                float currXPosMeasureTab = 0;
                float minYDistanceTab = 100000;
                float separationLines = scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF() / 2;
                // Exhaustive search over every part, measure and staff; the strict less-than keeps
                // the first staff found at the smallest distance. If no staff exists, the snap
                // origin stays at 0.
                if (showableParts.Count > 0)
                {
                    for (int j = 0; j < showableParts.Count; j++)
                    {
                        for (int i = 0; i < showableParts[j].measure.Length; i++)
                        {
                            for (int k = 0; k < showableParts[j].measure[i].Ystaffs.Count; k++)
                            {
                                float ystaffCalculed = (float)(showableParts[j].measure[i].Y + showableParts[j].measure[i].Ystaffs[k]);
                                if (Math.Abs(ystaffCalculed - yDownEditor) < minYDistanceTab)
                                {
                                    if (showableParts[j].IsTAB[k])
                                    {
                                        separationLines = scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_TAB();
                                        isTab = true;
                                    }
                                    else
                                    {
                                        separationLines = scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF() / 2;
                                        isTab = false;
                                    }
                                    currXPosMeasureTab = showableParts[j].measure[i].X;
                                    currYPosMeasureTab = ystaffCalculed;
                                    minYDistanceTab = Math.Abs(ystaffCalculed - yDownEditor);
                                }
                            }
                        }
                    }
                }
                float line = yTouchedEditor - currYPosMeasureTab;
                if (isTab)
                {
                    // Tablature offsets the grid by half a spacing so that, after rounding, the
                    // band sits across a string line rather than between two strings.
                    line = yTouchedEditor - (currYPosMeasureTab - separationLines / 2);
                }
                // Math.Round uses banker's rounding on exact halves, so 2.5 steps snap to 2 and
                // 3.5 to 4.
                line = (int)Math.Round(line / separationLines);
                line = line * separationLines;
                yTouchedEditor = currYPosMeasureTab + line;
                if (isTab)
                {
                    yTouchedEditor = currYPosMeasureTab - separationLines / 2 + line;
                }
            }
        }

        public void drawLineAddNote()
        {
            // The band is drawn only while a touch exists and some tool needs a pitch row:
            // add/erase in mode 0, any tool in mode 1, alteration, grace with a grace chosen,
            // lines with notation 0, or any eraser.
            if (yDrawLineAddNote >= 0 && (
                ((scoreViewer.getToolIndex() == ScoreEditor.ADD_ERASE_NOTE_INDEX && scoreViewer.getScoreEditor().getEditorMode() == 0) ||
                scoreViewer.getScoreEditor().getEditorMode() == 1 ||
                scoreViewer.getToolIndex() == ScoreEditor.ALTERATION_INDEX ||
                (scoreViewer.getToolIndex() == ScoreEditor.GRACE_INDEX && scoreViewer.getScoreEditor().getGraceSelected() >= 0) ||
                (scoreViewer.getToolIndex() == ScoreEditor.LINES_INDEX && scoreViewer.getScoreEditor().getNotationSelected() == 0) ||
                scoreViewer.isSomeEraserSelected()
                )))
            {
                // Band height is one full spacing of the snapped staff kind, twice the snapping
                // step used for a normal staff.
                float separationLines = scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF();
                if (isTab)
                {
                    separationLines = scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_TAB();
                }
                // The band spans the full page width in a darker cursor colour (each channel
                // divided by 1.2) with doubled alpha (80).
                drawPerformer.drawRect(0, yTouchedEditor, pageWidth, yTouchedEditor + separationLines,
                    (byte)(CURSOR_R / 1.2f), (byte)(CURSOR_G / 1.2f), (byte)(CURSOR_B / 1.2f), (byte)(CURSOR_A * 2), false);
            }
        }

        /// <summary>
        /// Draws a dashed notation line that may cross measures of score.part[indexTrack]. The
        /// staff is the one in the start measure whose top is nearest pointStart.y within 1000
        /// units; otherwise staff 0 is used. Each measure from start to end gets one segment at
        /// that staff, from its left edge (pointStart.x in the first) to its right edge (pointEnd.x
        /// in the last).
        /// </summary>
        public void drawLineNotations(PointF pointStart, PointF pointEnd, int indexTrack, int indexStartMeasure, int indexEndMeasure, abovebelow placement)
        {
            int indexStaff = 0;
            if (indexStartMeasure >= 0 && indexStartMeasure < score.part[indexTrack].measure.Length)
            {
                scorepartwisePartMeasure startMeasure = score.part[indexTrack].measure[indexStartMeasure];
                float minDistance = 1000;
                for (int i = 0; i < startMeasure.Ystaffs.Count; i++)
                {
                    float yStaff = (float)(startMeasure.Y + startMeasure.Ystaffs[i]);
                    float distance = Math.Abs(yStaff - pointStart.y);
                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        indexStaff = i;
                    }
                }
            }
            // Measures in the range are drawn individually because each may sit on a different
            // system with its own X and Y.
            for (int i = indexStartMeasure; i <= indexEndMeasure; i++)
            {
                scorepartwisePartMeasure scorepartwiseMeasure = score.part[indexTrack].measure[i];
                float xStart = scorepartwiseMeasure.X;
                if (i == indexStartMeasure)
                {
                    xStart = pointStart.x;
                }
                float xEnd = scorepartwiseMeasure.X + (float)scorepartwiseMeasure.width;
                if (i == indexEndMeasure)
                {
                    xEnd = pointEnd.x;
                }
                drawCuttedLine(xStart, xEnd,
                    (float)(scorepartwiseMeasure.Y + scorepartwiseMeasure.Ystaffs[indexStaff]),
                    placement);
            }
        }

        /// <summary>
        /// Draws dashes 10 units long every 20 units, so dash and gap are equal, starting at xStart
        /// while the dash start is before xEnd. "above" places them 25 units over the staff top;
        /// "below" shifts them down by four spacings plus 37.5.
        /// </summary>
        private void drawCuttedLine(float xStart, float xEnd, float yLine, abovebelow placement)
        {
            float delta = 0;
            if (placement == abovebelow.below)
            {
                // With spacing 10, delta is 40 + 25 + 12.5 = 77.5, so the line lands 52.5 below
                // the staff top, which is 12.5 below the bottom of a five-line staff.
                delta = scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF() * 4 + SEPARATION_LINE_NOTATIONS + 12.5F;
            }
            for (float i = xStart; i < xEnd; i += LINES_NOTES_OVER_STAFF_LENGHT * 1)
            {
                drawPerformer.drawLine(i, yLine - SEPARATION_LINE_NOTATIONS + delta, i + VERTICAL_LENGHT_TUPLET, yLine - SEPARATION_LINE_NOTATIONS + delta, NORMAL_LINE_WIDTH);
            }
        }

        /// <summary>
        /// Entry point for a full redraw. Stores the per-draw state, clears measure width, clef
        /// tracking and page counters, draws everything, then closes the last page.
        /// drawPerformer.newPage is called at the start of the private drawScore and endPage here,
        /// and drawNewPage inserts endPage/newPage pairs in between.
        /// </summary>
        public void drawScore(scorepartwise score, List<scorepartwisePart> showableParts, bool drawAllScore, float zoomLevel, float pageWidth)
        {
            this.showableParts = showableParts;
            this.zoomLevel = zoomLevel;
            this.pageWidth = pageWidth;
            maxMeasureWidth = 0;
            this.score = score;
            // Clef lists are rebuilt from scratch on every redraw, so notes drawn before the first
            // clef of their staff find no clef and are treated as normal notation.
            currentClefsTracks = new List<clef>();
            clefsTracks = new List<int>();
            curPage = 0;
            yStartPage = 0;
            drawScore(drawAllScore);
            drawPerformer.endPage();
        }

        private void drawScore(bool drawAllScore)
        {
            drawPerformer.newPage(0);
            drawTitle();
            drawSubtitle();
            drawComposer();
            drawPoet();
            drawScoreParts(drawAllScore);
            drawCopyright();
            if (scoreViewer.isOnEditorSettingsMode())
            {
                drawCopyPasteClipboard();
            }
            if (!drawAllScore)
            {
                drawScrolling();
            }
        }

        /// <summary>
        /// Each header text (title here, and likewise subtitle, composer and poet) is fetched from
        /// the score and drawn only if present, positioned against HEADER_PAGE_HEIGHT.
        /// </summary>
        private void drawTitle()
        {
            formattedtext title = dataReader.getTitle(score);
            drawFormatedText(title, HEADER_PAGE_HEIGHT);
        }

        private void drawSubtitle()
        {
            formattedtext subTitle = dataReader.getSubTitle(score);
            drawFormatedText(subTitle, HEADER_PAGE_HEIGHT);
        }

        private void drawComposer()
        {
            formattedtext composer = dataReader.getComposer(score);
            drawFormatedText(composer, HEADER_PAGE_HEIGHT);
        }

        private void drawPoet()
        {
            formattedtext poet = dataReader.getPoet(score);
            drawFormatedText(poet, HEADER_PAGE_HEIGHT);
        }

        /// <summary>
        /// Rights text is measured from the full score height rather than the header reference, so
        /// its defaulty places it relative to the end of the score.
        /// </summary>
        private void drawCopyright()
        {
            formattedtext rights = dataReader.getRights(score);
            drawFormatedText(rights, (float)scoreViewer.getGraphicsCalculator().getScoreHeight());
        }

        /// <summary>
        /// Draws the scroll bar at the right edge of the visible view. Scroll offsets are divided
        /// by zoom to get score units, so the bar follows the view. The track is light grey and
        /// opaque; the thumb is black at alpha 25.
        /// </summary>
        private void drawScrolling()
        {
            widthView = (float)drawPerformer.getWidthView();
            float yPosAdd = drawPerformer.getScrollYPos() / zoomLevel;
            float xPosAdd = drawPerformer.getScrollXPos() / zoomLevel;
            heightScreen = drawPerformer.getHeightView();
            // Thumb top and height are proportional: with view height 800, score height 4000 and
            // yPosAdd 1000, startY = 800 * 1000 / 4000 = 200 and heightSmall = 800 * 800 / 4000 =
            // 160.
            startY = (float)(heightScreen
                    * yPosAdd / scoreViewer.getGraphicsCalculator().getScoreHeight());
            heightSmall = (float)(heightScreen * heightScreen / scoreViewer.getGraphicsCalculator().getScoreHeight());
            drawPerformer.drawRect(xPosAdd + widthView - getScrollBarWidth(), yPosAdd,
                xPosAdd + widthView, yPosAdd + heightScreen, 220, 220, 220, 255, false
            );
            drawPerformer.drawRect(xPosAdd + widthView - getScrollBarWidth(), (float)(yPosAdd + startY),
                xPosAdd + widthView, (float)(yPosAdd + startY) + heightSmall, 0, 0, 0, 25, false
            );
        }

        #region Clipboard copy paste
        /// <summary>
        /// Shades the copy selection, measure by measure, from measureCopyStart to measureCopyEnd.
        /// It needs tracks set and 1-based staffs of at least 1. The vertical extent runs from 20
        /// units above one staff of the trackStart part to 20 below the bottom of one staff of the
        /// trackEnd part. The horizontal extent is each measure inset by 5, refined in the first
        /// and last measures to the selected notes. Opaque vertical edges mark the ends of the
        /// range.
        /// </summary>
        private void drawCopyPasteClipboard()
        {
            if (showableParts.Count > 0 && trackStart >= 0 && trackEnd >= 0 && staffStart >= 1 && staffEnd >= 1)
            {
                scorepartwisePart scorepartwisePartStart = score.part[trackStart];
                scorepartwisePart scorepartwisePartEnd = score.part[trackEnd];
                int staffNstart = -1;
                int voiceStart = -1;
                int staffNend = -1;
                int voiceEnd = -1;
                // Measures outside the start part's measure array are skipped; the range end is
                // not clamped.
                for (int i = measureCopyStart; i <= measureCopyEnd; i++)
                {
                    if (i >= 0 && i < scorepartwisePartStart.measure.Length)
                    {
                        scorepartwisePartMeasure scorepartwisePartMeasureStart = scorepartwisePartStart.measure[i];
                        scorepartwisePartMeasure scorepartwisePartMeasureEnd = scorepartwisePartEnd.measure[i];
                        int yStartStaffIndex = staffEnd - 1;
                        int yEndStaffIndex = staffStart - 1;
                        // A measure where either chosen staff does not exist draws nothing for
                        // that measure.
                        if (yStartStaffIndex < scorepartwisePartMeasureEnd.Ystaffs.Count && yEndStaffIndex < scorepartwisePartMeasureStart.Ystaffs.Count)
                        {
                            float xStartMeasure = scorepartwisePartMeasureStart.X + 5;
                            float yStartMeasure = scorepartwisePartMeasureStart.Y + (float)scorepartwisePartMeasureStart.Ystaffs[yEndStaffIndex] - LINES_NOTES_OVER_STAFF_LENGHT;
                            float xEndMeasure = scorepartwisePartMeasureStart.X + (float)scorepartwisePartMeasureStart.width - 5;
                            float yEndMeasure = scorepartwisePartMeasureEnd.Y + (float)scorepartwisePartMeasureEnd.Ystaffs[yStartStaffIndex] + scoreViewer.getGraphicsCalculator().getStaffLenght() + LINES_NOTES_OVER_STAFF_LENGHT;
                            // In the first measure, the first normal note at or after
                            // indexNoteMeasureStart gives the staff and voice to match; the left
                            // edge moves to that voice's note x minus 16.
                            if (i == measureCopyStart)
                            {
                                if (scorepartwisePartMeasureStart.Items != null)
                                {
                                    for (int j = indexNoteMeasureStart; j < scorepartwisePartMeasureStart.Items.Length; j++)
                                    {
                                        object musicData = scorepartwisePartMeasureStart.Items[j];
                                        if (musicData.GetType() == typeof(note))
                                        {
                                            note note1 = (note)musicData;
                                            if (dataReader.isNormalNote(note1))
                                            {
                                                staffNstart = note1.getStaffN();
                                                voiceStart = note1.getVoice();
                                                break;
                                            }
                                        }
                                    }
                                }
                                // When no normal note was found, staff and voice stay -1;
                                // getFirstNotePosition then returns -1 unless a note carries those
                                // values, and a negative result keeps the measure's own left edge.
                                float xDesp = getFirstNotePosition(scorepartwisePartMeasureStart, indexNoteMeasureStart, staffNstart, voiceStart);
                                if (xDesp >= 0) xStartMeasure += xDesp - 16;
                            }
                            // In the last measure the scan runs backward from indexNoteMeasureEnd,
                            // clamped to the last item, to find the staff and voice; the forward
                            // position lookup from that index then sets the right edge 5 units
                            // before that note.
                            if (i == measureCopyEnd)
                            {
                                if (scorepartwisePartMeasureEnd.Items != null)
                                {
                                    int endInfex = Math.Min(indexNoteMeasureEnd, scorepartwisePartMeasureEnd.Items.Length - 1);
                                    for (int j = endInfex; j >= 0; j--)
                                    {
                                        object musicData = scorepartwisePartMeasureEnd.Items[j];
                                        if (musicData.GetType() == typeof(note))
                                        {
                                            note note1 = (note)musicData;
                                            if (dataReader.isNormalNote(note1))
                                            {
                                                staffNend = note1.getStaffN();
                                                voiceEnd = note1.getVoice();
                                                break;
                                            }
                                        }
                                    }
                                }
                                float xDesp = getFirstNotePosition(scorepartwisePartMeasureEnd, indexNoteMeasureEnd, staffNend, voiceEnd);
                                if (xDesp >= 0) xEndMeasure = scorepartwisePartMeasureStart.X + xDesp - 5;
                            }
                            drawPerformer.drawRect(xStartMeasure,
                                yStartMeasure,
                                xEndMeasure,
                                yEndMeasure,
                                CURSOR_R, CURSOR_G, CURSOR_B, CURSOR_A, false
                            );
                            // Colour is set to opaque cursor for the range edges, then set back to
                            // black so later draws are not tinted.
                            drawPerformer.setColor(CURSOR_R, CURSOR_G, CURSOR_B, 255);
                            if (i == measureCopyStart)
                            {
                                drawPerformer.drawLine(xStartMeasure, yStartMeasure, xStartMeasure, yEndMeasure, 2);
                            }
                            if (i == measureCopyEnd)
                            {
                                drawPerformer.drawLine(xEndMeasure, yStartMeasure, xEndMeasure, yEndMeasure, 2);
                            }
                            drawPerformer.setColor(0, 0, 0, 255);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans Items from indexStart for the first note on the given staff and voice and returns
        /// its defaultx, an offset from the measure's left edge. A whole-measure rest, a missing
        /// match or null Items returns -1, which callers treat as "keep the default edge".
        /// </summary>
        private float getFirstNotePosition(scorepartwisePartMeasure measure, int indexStart, int staff, int voice)
        {
            if (measure.Items != null)
            {
                for (int i = indexStart; i < measure.Items.Length; i++)
                {
                    object musicData = measure.Items[i];
                    if (musicData.GetType() == typeof(note))
                    {
                        note note1 = (note)musicData;
                        if (note1.getStaffN() == staff && note1.getVoice() == voice)
                        {
                            if (note1.isRestMeasureYes())
                            {
                                return -1;
                            }
                            return (float)note1.defaultx;
                        }
                    }
                }
            }
            return -1;
        }
        #endregion

        /// <summary>
        /// Inverts the thumb mapping of drawScrolling to turn a touch y on the bar into a score
        /// scroll. The thumb is centred on the touch, so half the thumb height, times zoom, is
        /// removed first: with heightSmall 160, zoom 1, heightScreen 800 and score height 4000, y =
        /// 480 gives 400 / 800 = 0.5, so the result is 2000.
        /// </summary>
        public float moveScoreAcordingScrollBar(float y)
        {
            float yAux = heightSmall / 2 * zoomLevel;
            float pointFromMiddle = y - yAux;
            float scrollTotalScore = pointFromMiddle / heightScreen;
            float yScroll = (float)(scoreViewer.getGraphicsCalculator().getScoreHeight() * scrollTotalScore);
            return yScroll;
        }

        /// <summary>
        /// Tests a touch x, converted by zoom, against the bar's left edge; widthView comes from
        /// the last drawScrolling call, so the test follows the view width of the previous frame.
        /// </summary>
        public bool isScrollArea(float x)
        {
            return x / zoomLevel >= widthView - getScrollBarWidth();
        }

        /// <summary>
        /// Null text or null value draws nothing. Otherwise y is pageHeight minus defaulty, and the
        /// text's own font size, justification and weight/style are forwarded.
        /// </summary>
        private void drawFormatedText(formattedtext formattedtext1, float pageHeight)
        {
            if (formattedtext1 != null && formattedtext1.Value != null)
            {
                drawPerformer.drawTextNormalSymbol(formattedtext1.Value
                        , (float)formattedtext1.defaultx, (float)(pageHeight - (float)formattedtext1.defaulty),
                        formattedtext1.fontsize, getAllign(formattedtext1), getTypeface(formattedtext1));
            }
        }

        /// <summary>
        /// Maps justify to platform alignment: center and right map directly, and anything else
        /// falls back to left.
        /// </summary>
        private int getAllign(formattedtext formattedText)
        {
            if (formattedText.justify.Equals(leftcenterright.center))
            {
                return DrawPerformerPlatforms.ALLIGN_CENTER;
            }
            else if (formattedText.justify.Equals(leftcenterright.right))
            {
                return DrawPerformerPlatforms.ALLIGN_RIGHT;
            }
            return DrawPerformerPlatforms.ALLIGN_LEFT;
        }

        /// <summary>
        /// Bold italic needs its own branch first, because the bold-only check below would
        /// otherwise win for text that is both.
        /// </summary>
        private int getTypeface(formattedtext formattedText)
        {
            if (formattedText.fontstyle.Equals(fontstyle.italic))
            {
                if (formattedText.fontweight.Equals(fontweight.bold))
                {
                    return DrawPerformerPlatforms.TEXT_TYPOGRAPHY_BOLD_ITALIC;
                }
            }
            if (formattedText.fontweight.Equals(fontweight.bold))
            {
                return DrawPerformerPlatforms.TEXT_TYPOGRAPHY_ONLY_BOLD;
            }
            else if (formattedText.fontstyle.Equals(fontstyle.italic))
            {
                return DrawPerformerPlatforms.TEXT_TYPOGRAPHY_ONLY_ITALIC;
            }
            return DrawPerformerPlatforms.TEXT_TYPOGRAPHY_REGULAR;
        }

        /// <summary>
        /// Walks measure numbers up to the score's maximum. Page breaks are detected on the first
        /// visible part only. Page tracking and page-jump requests are handled before each measure
        /// is drawn, so drawNewPage sees the updated yStartPage. Both jump flags are cleared after
        /// the pass whether or not they fired.
        /// </summary>
        private void drawScoreParts(bool drawAllScore)
        {
            if (showableParts != null && showableParts.Count > 0)
            {
                int measuresNumber = dataReader.getMaxMeasureNumbers(score);
                groupSymbolsLength = (float)scoreViewer.getGraphicsCalculator().getMaxGroupSymbol(score);
                for (int measureNumber = 0; measureNumber < measuresNumber; measureNumber++)
                {
                    firstMeasure = showableParts[0].measure[measureNumber];
                    if (firstMeasure.NewPage)
                    {
                        float oldPageStart = yStartPage;
                        // Page top is stored as the break measure's Y minus 116; isDrawableArea
                        // applies the same 116 offset when testing visibility.
                        yStartPage = firstMeasure.Y - 116;
                        float yStartPageY = yStartPage * zoomLevel;
                        float currentScroll = drawPerformer.getScrollYPos();
                        // A pending expected scroll (0 or more) stands in for the actual scroll
                        // position, so repeated jump requests chain from the target rather than
                        // from where the view still is.
                        if (scoreViewer.getExpectedYScroll() >= 0)
                        {
                            currentScroll = scoreViewer.getExpectedYScroll();
                        }
                        curPage++;
                        // Next page: the first page start lying more than 1/16 of the zoomed view
                        // height below the current scroll wins. With zoom 1, view 800 (margin 50),
                        // scroll 1000 and page starts 0, 900 and 1900, the page at 900 fails (900
                        // < 1050) and the page at 1900 is chosen.
                        if (moveToNextPage && yStartPageY >= currentScroll + drawPerformer.getHeightView() * zoomLevel / 16)
                        {
                            moveToNextPage = false;
                            scoreViewer.setExpectedYScroll(yStartPageY);
                        }
                        // Previous page: at the first page start that is at least the current
                        // scroll minus the margin, the page start before it is used. In the same
                        // example, 900 < 950 is skipped and at 1900 the stored oldPageStart of 900
                        // becomes the target.
                        if (moveToPreviousPage && yStartPageY >= currentScroll - drawPerformer.getHeightView() * zoomLevel / 16)
                        {
                            float oldPageStartY = oldPageStart * zoomLevel;
                            moveToPreviousPage = false;
                            scoreViewer.setExpectedYScroll(oldPageStartY);
                        }
                    }
                    // If no later page start satisfied the test, the last page start seen is used
                    // once the final measure is reached.
                    if (moveToPreviousPage && measureNumber == measuresNumber - 1)
                    {
                        moveToPreviousPage = false;
                        float yStartPageY = yStartPage * zoomLevel;
                        scoreViewer.setExpectedYScroll(yStartPageY);
                    }
                    drawMeasure(measureNumber, drawAllScore);
                }
                moveToNextPage = false;
                moveToPreviousPage = false;
            }
        }

        /// <summary>
        /// Does nothing until the graphics calculator has built measure representations. A measure
        /// is drawn when drawing everything or when it overlaps the view. Only drawn measures
        /// contribute to maxMeasureWidth.
        /// </summary>
        private void drawMeasure(int measureNumber, bool drawAllScore)
        {
            if (scoreViewer.getGraphicsCalculator().getMeasureRepresentations() != null)
            {
                if (drawAllScore || isDrawableArea(measureNumber))
                {
                    drawNewPage();
                    drawNormalMeasure(measureNumber);
                    for (int i = 0; i < showableParts.Count; i++)
                    {
                        scorepartwisePart currPart = showableParts[i];
                        if (currPart.measure != null)
                        {
                            if (measureNumber < currPart.measure.Length)
                            {
                                // Tracks the rightmost measure edge across parts, with
                                // FONT_SIZE_CODA (60) added as a margin.
                                maxMeasureWidth = Math.Max(maxMeasureWidth, currPart.measure[measureNumber].X + (float)currPart.measure[measureNumber].width + FONT_SIZE_CODA);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Vertical visibility test in zoomed pixels. The top uses the first part's Y minus 116.
        /// The bottom estimate uses the last part's Y plus (staff length + 65) per staff of that
        /// part. Example with zoom 1, scroll 1000 and view 800: a measure whose first-part Y is
        /// 2000 starts at 1884 &gt; 1800 and is skipped.
        /// </summary>
        private bool isDrawableArea(int measureNumber)
        {
            scorepartwisePartMeasure startScorepartwisePartMeasure = showableParts[0].measure[measureNumber];
            scorepartwisePartMeasure endScorepartwisePartMeasure = showableParts[showableParts.Count - 1].measure[measureNumber];
            float pageYstart = (startScorepartwisePartMeasure.Y - 116) * zoomLevel;
            if (pageYstart > drawPerformer.getScrollYPos() + drawPerformer.getHeightView() * zoomLevel)
            {
                return false;
            }
            double pageYend = (endScorepartwisePartMeasure.Y + (scoreViewer.getGraphicsCalculator().getStaffLenght() + 65) * showableParts[showableParts.Count - 1].staffs) * zoomLevel;
            if (pageYend < drawPerformer.getScrollYPos())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// On a page-break measure, closes the current page, opens a new one at yStartPage and
        /// draws a 25-unit divider just above it. It runs only for measures drawMeasure actually
        /// draws, so a page break on a skipped measure issues no page pair.
        /// </summary>
        private void drawNewPage()
        {
            if (firstMeasure.NewPage)
            {
                drawPerformer.endPage();
                drawPerformer.newPage(yStartPage);
                drawPerformer.drawRectPageDivision(yStartPage - LENGHT_NEW_PAGE_DIVISION, pageWidth, LENGHT_NEW_PAGE_DIVISION);
            }
        }

        /// <summary>
        /// Draws this measure number for every visible part; track is the part's position in the
        /// visible list, which clef tracking keys on.
        /// </summary>
        private void drawNormalMeasure(int measureNumber)
        {
            for (int track = 0; track < showableParts.Count; track++)
            {
                scorepartwisePart currPart = showableParts[track];
                if (currPart.measure != null)
                {
                    if (measureNumber < currPart.measure.Length)
                    {
                        drawMeasureOfPart(currPart, currPart.measure[measureNumber], measureNumber, track);
                    }
                }
            }
        }

        /// <summary>
        /// At the start of a system, group symbols and part names are drawn for each part. For the
        /// first part only, the measure number (not on measure 0) and the left vertical line
        /// joining all parts are drawn. Then come the staff lines, the measure-repeat signs and the
        /// music data.
        /// </summary>
        private void drawMeasureOfPart(scorepartwisePart part, scorepartwisePartMeasure measure, int measureNumber, int track)
        {
            if (measure.NewLine)
            {
                drawGroupSymbols(measureNumber);
                if (track == 0)
                {
                    if (measureNumber > 0)
                    {
                        drawMeasureNumber(measure, measureNumber);
                    }
                    drawVerticalLine(measureNumber);
                }
                drawPartName(measure, measure.X, measure.Y, track, measureNumber);
            }
            if (measure.Ystaffs != null)
            {
                for (int staff = 0; staff < measure.Ystaffs.Count; staff++)
                {
                    drawStaffLines(part, measure, (float)measure.Ystaffs[staff], track, staff);
                }
            }
            // Repeats must be drawn first because the returned staff numbers tell drawMusicData
            // which staves' notes to suppress.
            List<int> repeatMeasureStaffs = drawMeasureRepeat(measure);
            drawMusicData(part, measure, track, repeatMeasureStaffs);
        }

        /// <summary>
        /// Finds measure-repeat styles in the measure's attributes, draws a start repeat on its
        /// staff and returns the 1-based staff numbers covered.
        /// </summary>
        private List<int> drawMeasureRepeat(scorepartwisePartMeasure curMeasure)
        {
            List<int> repeatMeasureStaffs = new List<int>();
            if (curMeasure.Items != null)
            {
                foreach (object item in curMeasure.Items)
                {
                    if (item.GetType() == typeof(attributes))
                    {
                        attributes attributes = (attributes)item;
                        if (attributes.measurestyle != null)
                        {
                            foreach (measurestyle styles in attributes.measurestyle)
                            {
                                if (styles.Item != null && styles.Item.GetType() == typeof(measurerepeat))
                                {
                                    measurerepeat measureRepeat = (measurerepeat)styles.Item;
                                    int type;
                                    // Value parses to the bar count; an unparseable value leaves 0
                                    // and is treated as a one-bar repeat.
                                    int.TryParse(measureRepeat.Value, out type);
                                    float separationBetweenLines = scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF();
                                    // Staff defaults to 1 when the style has no number;
                                    // staffNumber - 1 then indexes Ystaffs.
                                    int staffNumber = 1;
                                    if (styles.number != null)
                                    {
                                        int.TryParse(styles.number, out staffNumber);
                                    }
                                    // A one-bar repeat sits at the measure centre; a two-bar
                                    // repeat (type 2) sits on the right barline with a "2" drawn
                                    // above the measure.
                                    float xMeasure = curMeasure.X + (float)curMeasure.width / 2;
                                    if (type == 2)
                                    {
                                        xMeasure = curMeasure.X + (float)curMeasure.width;
                                    }
                                    if (curMeasure.Ystaffs != null && curMeasure.Ystaffs.Count > 0)
                                    {
                                        // Only start elements draw a sign and mark their staff;
                                        // stop elements change nothing.
                                        if (measureRepeat.type == startstop.start)
                                        {
                                            if (type == 2)
                                            {
                                                formattedtext text = new formattedtext();
                                                text.justify = leftcenterright.center;
                                                drawTextNormalSymbol("2", xMeasure, curMeasure.Y - 6, scoreViewer.getGraphicsCalculator().getFONT_SIZE_WORDS(), getAllign(text), getTypeface(text));
                                            }
                                            drawTextForteSymbol(musicFontCharacterFinder.getCharacterRepeatMeasure(), xMeasure,
                                                curMeasure.Y + (float)curMeasure.Ystaffs[staffNumber - 1] + separationBetweenLines * 3,
                                                FONT_SIZE_ACCIDENTAL, 1, DrawPerformerPlatforms.ALLIGN_CENTER, false);
                                            repeatMeasureStaffs.Add(staffNumber);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return repeatMeasureStaffs;
        }

        /// <summary>
        /// Draws the horizontal lines of one staff plus its left and right vertical edges. Line
        /// spacing comes from the part's staff-line count and whether the staff is tablature.
        /// </summary>
        private void drawStaffLines(scorepartwisePart part, scorepartwisePartMeasure measure, float yStaffAdded, int track, int staff)
        {
            clef headerClef = getClefTrackStaff(staff, track);
            int staffLines = part.StaffLinesCount[staff];
            float xMeasureEnd = measure.X + (float)measure.width;
            float yMeasure = measure.Y + (float)yStaffAdded;
            float separationLinesStaff = scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF();
            if (part.IsTAB[staff])
            {
                separationLinesStaff = scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_TAB();
            }
            float yEnd = 0;
            float yAddStaffLines = 0;
            float yAddStaffLinesSeparation = 0;

            // A one-line staff puts its single line two spacings down, at the middle of a normal
            // staff's height.
            if (staffLines == 1)
            {
                yAddStaffLines = separationLinesStaff * 2;
            }
            // Two- or three-line staves double their spacing: with spacing 10, three lines land at
            // 0, 20 and 40.
            if (staffLines > 1 && staffLines < 4)
            {
                yAddStaffLinesSeparation = separationLinesStaff;
            }

            for (int i = 0; i < staffLines; i++)
            {
                float yLine = yMeasure + yAddStaffLines + (separationLinesStaff + yAddStaffLinesSeparation) * i;
                yEnd = yLine;
                drawLine(measure.X, yLine, xMeasureEnd, yLine, NORMAL_LINE_WIDTH);
            }
            // Non-tablature edges reach at least four spacings, so a one-line staff (line at +20)
            // still gets edges down to +40 like a five-line staff; tablature edges stop at the
            // last string.
            if (!part.IsTAB[staff])
            {
                yEnd = Math.Max(yEnd, yMeasure + separationLinesStaff * 4);
            }
            drawLine(measure.X, yMeasure, measure.X, yEnd, NORMAL_LINE_WIDTH);
            drawLine(xMeasureEnd, yMeasure, xMeasureEnd, yEnd, NORMAL_LINE_WIDTH);
        }

        /// <summary>
        /// System line from the top of the first visible part's measure down to the top of the last
        /// part's last staff.
        /// </summary>
        private void drawVerticalLine(int measureNumber)
        {
            scorepartwisePartMeasure startScorepartwisePartMeasure = showableParts[0].measure[measureNumber];
            scorepartwisePartMeasure endScorepartwisePartMeasure = showableParts[showableParts.Count - 1].measure[measureNumber];
            drawLine(startScorepartwisePartMeasure.X, startScorepartwisePartMeasure.Y,
                startScorepartwisePartMeasure.X, endScorepartwisePartMeasure.Y + (float)endScorepartwisePartMeasure.Ystaffs[endScorepartwisePartMeasure.Ystaffs.Count - 1],
                NORMAL_LINE_WIDTH);
        }

        /// <summary>
        /// Measure numbers are shown 1-based, centred on the measure's left edge and 15 units above
        /// it.
        /// </summary>
        private void drawMeasureNumber(scorepartwisePartMeasure measure, int measureNumber)
        {
            formattedtext text = new formattedtext();
            text.justify = leftcenterright.center;
            int num = measureNumber + 1;
            string measureNumberString = num + "";
            drawTextNormalSymbol(measureNumberString, measure.X, measure.Y - SEPARATION_MEASURE_NUMBER, FONT_SIZE_NUMBERS, getAllign(text), getTypeface(text));
        }

        /// <summary>
        /// Draws each group symbol whose start and end indexes fall within the visible-part list. x
        /// is the start part's measure X plus the symbol's defaultx; the span runs from that
        /// measure's top to the bottom of the end part's last staff.
        /// </summary>
        private void drawGroupSymbols(int measureNumber)
        {
            if (score.groupSymbols != null)
            {
                foreach (groupsymbol groupSymbol in score.groupSymbols)
                {
                    if (groupSymbol.startIndex.HasValue && groupSymbol.endIndex.HasValue)
                    {
                        int startIndex = (int)groupSymbol.startIndex;
                        int endIndex = (int)groupSymbol.endIndex;
                        // Indexes are checked against the visible list because they are used as
                        // positions in it, not as score.part indexes.
                        if (startIndex < showableParts.Count && endIndex < showableParts.Count)
                        {
                            scorepartwisePartMeasure startScorepartwisePartMeasure = showableParts[startIndex].measure[measureNumber];
                            scorepartwisePartMeasure endScorepartwisePartMeasure = showableParts[endIndex].measure[measureNumber];
                            float xMeasureStart = startScorepartwisePartMeasure.X + (float)groupSymbol.defaultx;
                            float yMeasureEnd = endScorepartwisePartMeasure.Y + (float)endScorepartwisePartMeasure.Ystaffs[endScorepartwisePartMeasure.Ystaffs.Count - 1] + scoreViewer.getGraphicsCalculator().getStaffLenght();
                            if (groupSymbol.Value.Equals(groupsymbolvalue.brace))
                            {
                                drawBrace(xMeasureStart, startScorepartwisePartMeasure.Y, yMeasureEnd);
                            }
                            else if (groupSymbol.Value.Equals(groupsymbolvalue.line))
                            {
                                drawLine(xMeasureStart, startScorepartwisePartMeasure.Y, yMeasureEnd);
                            }
                            else if (groupSymbol.Value.Equals(groupsymbolvalue.bracket))
                            {
                                drawBracket(xMeasureStart, startScorepartwisePartMeasure.Y, yMeasureEnd);
                            }
                            else if (groupSymbol.Value.Equals(groupsymbolvalue.square))
                            {
                                drawSquare(xMeasureStart, startScorepartwisePartMeasure.Y, yMeasureEnd);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A brace is two glyph halves anchored at the vertical midpoint, sized from the span as
        /// described at the brace constants.
        /// </summary>
        private void drawBrace(float xMeasureStart, float yMeasureStart, float yMeasureEnd)
        {
            float yMiddlePoint = (yMeasureStart + yMeasureEnd) / 2;
            float selectionMargin = yMeasureEnd - yMeasureStart;
            float fontSize = CONSTANT_FONT_SIZE__BRACE * selectionMargin;
            float fontWidth = CONSTANT_FONT_WIDTH_BRACE / selectionMargin;
            drawTextForteSymbol(musicFontCharacterFinder.getCharacterLlavesSuperior(), xMeasureStart, yMiddlePoint, fontSize, fontWidth, DrawPerformerPlatforms.ALLIGN_LEFT, false);
            drawTextForteSymbol(musicFontCharacterFinder.getCharacterLlavesInferior(), xMeasureStart, yMiddlePoint, fontSize, fontWidth, DrawPerformerPlatforms.ALLIGN_LEFT, false);
        }

        /// <summary>
        /// Group "line" symbol: a vertical line at the thick beam width.
        /// </summary>
        private void drawLine(float xMeasureStart, float yMeasureStart, float yMeasureEnd)
        {
            drawLine(xMeasureStart, yMeasureStart, xMeasureStart, yMeasureEnd, BEAM_LINE_WIDTH);
        }

        /// <summary>
        /// Bracket: a thick vertical line with end glyphs nudged 2 units left and 4 units inward at
        /// top and bottom.
        /// </summary>
        private void drawBracket(float xMeasureStart, float yMeasureStart, float yMeasureEnd)
        {
            drawLine(xMeasureStart, yMeasureStart, xMeasureStart, yMeasureEnd, BEAM_LINE_WIDTH);
            drawTextForteSymbol(musicFontCharacterFinder.getCharacterBracketSuperior(), xMeasureStart - 2, yMeasureStart + 4, FONT_SIZE_BRACKET, 1, DrawPerformerPlatforms.ALLIGN_LEFT, false);
            drawTextForteSymbol(musicFontCharacterFinder.getCharacterBracketInferior(), xMeasureStart - 2, yMeasureEnd - 4, FONT_SIZE_BRACKET, 1, DrawPerformerPlatforms.ALLIGN_LEFT, false);
        }

        /// <summary>
        /// Square: a thin vertical line with 5-unit ticks pointing right at both ends.
        /// </summary>
        private void drawSquare(float xMeasureStart, float yMeasureStart, float yMeasureEnd)
        {
            drawLine(xMeasureStart, yMeasureStart, xMeasureStart, yMeasureEnd, NORMAL_LINE_WIDTH);
            drawLine(xMeasureStart, yMeasureStart, xMeasureStart + 5, yMeasureStart, NORMAL_LINE_WIDTH);
            drawLine(xMeasureStart, yMeasureEnd, xMeasureStart + 5, yMeasureEnd, NORMAL_LINE_WIDTH);
        }

        /// <summary>
        /// On measure 0 the full, possibly multi-line, part name is drawn; on later systems only
        /// the abbreviation. Text is right-aligned so it ends 10 units plus the widest group-symbol
        /// length left of the measure.
        /// </summary>
        private void drawPartName(scorepartwisePartMeasure measure, float xMesure, float yMeasure, int track, int measureNumber)
        {
            List<string> partNameMultiLine = new List<string>();
            if (measureNumber > 0)
            {
                partNameMultiLine.Add(dataReader.getPartAbreviation(score, showableParts[track].id));
            }
            else
            {
                partNameMultiLine = dataReader.getPartNameMultiline(score, showableParts[track].id);
            }
            int adddedDesp = 0;
            formattedtext text = new formattedtext();
            text.justify = leftcenterright.right;
            for (int i = 0; i < partNameMultiLine.Count; i++)
            {
                string groupString = partNameMultiLine[i];
                float yCenter = (float)((measure.Ystaffs[measure.Ystaffs.Count - 1] + scoreViewer.getGraphicsCalculator().getStaffLenght()) / 2);
                drawTextNormalSymbol(groupString, xMesure - VERTICAL_LENGHT_TUPLET - groupSymbolsLength,
                    yMeasure + adddedDesp + yCenter + LINES_NOTES_OVER_STAFF_LENGHT / 4, scoreViewer.getGraphicsCalculator().getFONT_SIZE_WORDS(), getAllign(text), getTypeface(text));
                adddedDesp += (int)LINES_NOTES_OVER_STAFF_LENGHT;
            }
        }

        /// <summary>
        /// Extra data (flag true) is drawn before the regular items; both are skipped without staff
        /// offsets. The flag changes how endings are drawn.
        /// </summary>
        private void drawMusicData(scorepartwisePart scorePart, scorepartwisePartMeasure measure, int track,
                List<int> repeatMeasureStaffs)
        {
            if (measure.MeasureExtraData != null && measure.Ystaffs != null)
            {
                foreach (object musicData in measure.MeasureExtraData)
                {
                    parseMusicData(musicData, scorePart, measure, track, true, repeatMeasureStaffs);
                }
            }
            if (measure.Items != null && measure.Ystaffs != null)
            {
                foreach (object musicData in measure.Items)
                {
                    parseMusicData(musicData, scorePart, measure, track, false, repeatMeasureStaffs);
                }
            }
        }

        /// <summary>
        /// Dispatches one item by exact runtime type; the checks use GetType equality, so
        /// subclasses are not matched. Staff numbers in notes and slurs are 1-based and index
        /// Ystaffs after subtracting 1.
        /// </summary>
        private void parseMusicData(object musicData, scorepartwisePart scorePart, scorepartwisePartMeasure measure, int track,
                bool isExtraData, List<int> repeatMeasureStaffs)
        {
            if (musicData.GetType() == typeof(attributes))
            {
                drawAttributes(scorePart, (attributes)musicData, measure, measure.X, measure.Y, track);
            }
            if (musicData.GetType() == typeof(note))
            {
                note note1 = (note)musicData;
                // Notes on staves covered by a measure-repeat sign are not drawn.
                if (!repeatMeasureStaffs.Contains(note1.getStaffN()))
                {
                    float yStaff = measure.Y + (float)measure.Ystaffs[note1.getStaffN() - 1];
                    if (note1.isRest())
                    {
                        // Rests on a staff whose current clef is tablature are not drawn.
                        if (!currentClefIsTAB(note1.getStaffN(), track))
                        {
                            drawRest(note1, measure.X, yStaff);
                        }
                    }
                    else
                    {
                        drawNote(measure, note1, measure.X, yStaff, track);
                    }
                }
            }
            if (musicData.GetType() == typeof(direction))
            {
                drawDirection(measure, (direction)musicData, measure.X, measure.Y);
            }
            if (musicData.GetType() == typeof(ending))
            {
                drawEndingBarline((ending)musicData, measure.X, measure.Y, isExtraData);
            }
            if (musicData.GetType() == typeof(barline))
            {
                drawBarline(scorePart, measure, (barline)musicData, measure.X, measure.Y, isExtraData);
            }
            if (musicData.GetType() == typeof(slur))
            {
                slur slur1 = (slur)musicData;
                // A standalone slur item uses its own staff field to find its y.
                float yStaff = measure.Y + (float)measure.Ystaffs[slur1.staff - 1];
                drawSlur(slur1, measure.X, yStaff);
            }
            if (musicData.GetType() == typeof(harmony))
            {
                drawHarmony((harmony)musicData, measure.X, measure.Y);
            }
        }

        private void drawHarmony(harmony harmony0, float measureX, float measureY)
        {
            float yStart = 5;
            int deltaY = 0;
            if (harmony0.frame != null)
            {
                int strings = 0;
                int frets = 0;
                int delta = 9;
                int deltaFrets = 9;
                if (harmony0.frame.framestrings != null && harmony0.frame.framefrets != null)
                {
                    strings = int.Parse(harmony0.frame.framestrings);
                    frets = int.Parse(harmony0.frame.framefrets);
                    // Grid height is frets * 9 + 6, so strings extend 6 units past the last fret.
                    // Example with 6 strings and 4 frets: height 42, width 45, text raised by 57.
                    deltaY = frets * deltaFrets + 6;
                    yStart = deltaY + 15;
                    for (int i = 0; i < strings; i++)
                    {
                        drawLine((measureX + (float)harmony0.defaultx + delta * i), (measureY - (float)harmony0.defaulty - deltaY),
                        (measureX + (float)harmony0.defaultx + delta * i), (measureY - (float)harmony0.defaulty - deltaY) + deltaY,
                        NORMAL_LINE_WIDTH);
                    }
                    // frets + 1 horizontal lines; the top one (the nut) is drawn 3 units wide.
                    for (int i = 0; i < frets + 1; i++)
                    {
                        int width = NORMAL_LINE_WIDTH;
                        if (i == 0)
                        {
                            width = 3;
                        }
                        drawLine((measureX + (float)harmony0.defaultx), (measureY - (float)harmony0.defaulty - deltaY) + deltaFrets * i,
                        (measureX + (float)harmony0.defaultx + delta * (strings - 1)), (measureY - (float)harmony0.defaulty - deltaY) + deltaFrets * i,
                        width);
                    }
                }

                // Strings count from the right: a string number n is drawn at (strings - n) * 9,
                // so the highest number is the leftmost line.
                int stringsMax = 1;
                if (harmony0.frame.framenote != null)
                {
                    foreach (framenote framenote0 in harmony0.frame.framenote)
                    {
                        if (framenote0.@string != null && framenote0.fret != null && framenote0.@string.Value != null && framenote0.fret.Value != null)
                        {
                            int string1 = int.Parse(framenote0.@string.Value);
                            int fret = int.Parse(framenote0.fret.Value);
                            stringsMax = Math.Max(string1, stringsMax);
                            // Open string: fret becomes -1 and a radius-3 circle is drawn above
                            // the nut at top - 9 + 4 - 2 = top - 7 (integer division makes 9 / 2
                            // equal 4).
                            if (fret == 0)
                            {
                                fret = -1;
                                drawCircle((measureX + (float)harmony0.defaultx + (strings - string1) * delta), (measureY - (float)harmony0.defaulty - deltaY) + fret * deltaFrets + deltaFrets / 2 - 2, 3);
                            }
                            else
                            {
                                // Fretted note: a dot in the middle of its fret cell, for fret 2
                                // at top + 18 - 4 = top + 14.
                                drawPoint((measureX + (float)harmony0.defaultx + (strings - string1) * delta), (measureY - (float)harmony0.defaulty - deltaY) + fret * deltaFrets - deltaFrets / 2, 2.25F * 2);
                            }
                        }
                    }
                    // An X is drawn over each leftmost string beyond the highest string number
                    // used; with 6 strings and highest used 5, one X goes over the leftmost line.
                    for (int i = 0; i < strings - stringsMax; i++)
                    {
                        drawTextNormalSymbol("X", (measureX + (float)harmony0.defaultx + delta * i),
                           (measureY - (float)harmony0.defaulty - deltaY) - 3, scoreViewer.getGraphicsCalculator().getFONT_SIZE_HARMONIC(), DrawPerformerPlatforms.ALLIGN_CENTER, DrawPerformerPlatforms.TEXT_TYPOGRAPHY_REGULAR);
                    }
                }
            }
            string harmonyDisplay = dataReader.getTextHarmony(harmony0);
            drawTextNormalSymbol(harmonyDisplay, (measureX + (float)harmony0.defaultx),
                (measureY - (float)harmony0.defaulty) - yStart, scoreViewer.getGraphicsCalculator().getFONT_SIZE_WORDS(), DrawPerformerPlatforms.ALLIGN_LEFT, DrawPerformerPlatforms.TEXT_TYPOGRAPHY_REGULAR);
        }

        /// <summary>
        /// Draws clefs, key signatures and time signatures on their staves, updating clef tracking
        /// as a side effect. Tracking must be updated in measure order, because later notes on the
        /// staff check it to decide between tablature and normal drawing.
        /// </summary>
        private void drawAttributes(scorepartwisePart part, attributes attributes, scorepartwisePartMeasure measure, float measureX, float measureY,
            int track)
        {
            if (attributes.clef != null)
            {
                foreach (clef clef1 in attributes.clef)
                {
                    float yStaff = (float)measure.Ystaffs[clef1.getNumberInt() - 1];
                    bool currentClefNumberFound = false;
                    // An existing entry for the same track is replaced when both clefs lack a
                    // number or their numbers match, so each staff keeps only its latest clef.
                    for (int i = 0; i < currentClefsTracks.Count; i++)
                    {
                        if (currentClefsTracks[i].number == null && clef1.number == null && clefsTracks[i] == track)
                        {
                            currentClefsTracks[i] = clef1;
                            clefsTracks[i] = track;
                            currentClefNumberFound = true;
                        }
                        else if (currentClefsTracks[i].getNumberInt() == clef1.getNumberInt() && clefsTracks[i] == track)
                        {
                            currentClefsTracks[i] = clef1;
                            clefsTracks[i] = track;
                            currentClefNumberFound = true;
                        }
                    }
                    // First clef for this staff and track: both parallel lists grow together so
                    // their indexes stay aligned.
                    if (!currentClefNumberFound)
                    {
                        currentClefsTracks.Add(clef1);
                        clefsTracks.Add(track);
                    }
                    // The staff's line count is passed so a tablature clef can scale its letters.
                    drawClef(clef1, measureX, measureY + yStaff, part.StaffLinesCount[clef1.getNumberInt() - 1]);
                }
            }
            if (attributes.key != null)
            {
                foreach (key key1 in attributes.key)
                {
                    int indexStaff = key1.getNumberInt() - 1;
                    float yStaff = (float)measure.Ystaffs[indexStaff];
                    drawKeySignature(part, key1, measureX, measureY + yStaff);
                }
            }
            if (attributes.time != null)
            {
                foreach (time time1 in attributes.time)
                {
                    int indexStaff = time1.getNumberInt() - 1;
                    float yStaff = (float)measure.Ystaffs[indexStaff];
                    // Time signatures are not drawn on tablature staves; keys are filtered inside
                    // drawKeySignature.
                    if (!part.IsTAB[indexStaff])
                    {
                        drawTimeSignature(time1, measureX, measureY + yStaff);
                    }
                }
            }
        }

        /// <summary>
        /// Draws a clef only when defaultx is not negative. A tablature clef is written as stacked
        /// bold letters T, A and B; other clefs use a font glyph. An octave-change marker is
        /// centred half a clef width to the right.
        /// </summary>
        private void drawClef(clef clef1, float measureX, float measureY, int staffLinesCount)
        {
            if (clef1.defaultx >= 0)
            {
                string clefStr = musicFontCharacterFinder.getCharacterClef(clef1.sign);
                float x1 = measureX + (float)(clef1.defaultx);
                float y1 = measureY - (float)(clef1.defaulty);
                float fontSize = FONT_SIZE_CLEFS;
                float fontSizeOctaveShift = FONT_SIZE_OCTAVE;
                float xAdded = scoreViewer.getGraphicsCalculator().getCLEF_WIDTH() / 2;
                // Cue-size clefs scale the glyph, the octave text and its x offset by the same
                // factor.
                if (clef1.size.Equals(symbolsize.cue))
                {
                    fontSize *= scoreViewer.getGraphicsCalculator().getFACTOR_CLEF();
                    fontSizeOctaveShift *= scoreViewer.getGraphicsCalculator().getFACTOR_CLEF();
                    xAdded *= scoreViewer.getGraphicsCalculator().getFACTOR_CLEF();
                }
                if (clef1.sign == clefsign.TAB)
                {
                    // Letter scale follows the string count: 6 lines give 1 (font 22, letters at
                    // 1.8, 4 and 6.2 spacings down); 4 lines give 4 / 6.5 ≈ 0.615 (font about
                    // 13.5).
                    float factor = staffLinesCount / 6f;
                    if (staffLinesCount < 5)
                    {
                        factor = staffLinesCount / 6.5f;
                    }
                    drawTextNormalSymbol("T", x1, y1 + scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF() * 1.8f * factor, FONT_SIZE_TAB * factor, DrawPerformerPlatforms.ALLIGN_LEFT, DrawPerformerPlatforms.TEXT_TYPOGRAPHY_ONLY_BOLD);
                    drawTextNormalSymbol("A", x1, y1 + scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF() * 4 * factor, FONT_SIZE_TAB * factor, DrawPerformerPlatforms.ALLIGN_LEFT, DrawPerformerPlatforms.TEXT_TYPOGRAPHY_ONLY_BOLD);
                    drawTextNormalSymbol("B", x1, y1 + scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF() * 6.2F * factor, FONT_SIZE_TAB * factor, DrawPerformerPlatforms.ALLIGN_LEFT, DrawPerformerPlatforms.TEXT_TYPOGRAPHY_ONLY_BOLD);
                }
                else
                {
                    drawTextForteSymbol(clefStr, x1, y1, fontSize, 1, DrawPerformerPlatforms.ALLIGN_LEFT, false);
                }
                if (clef1.clefoctavechange != null)
                {
                    formattedtext text = new formattedtext();
                    text.justify = leftcenterright.center;
                    string clefOctaveDisplay = scoreViewer.getGraphicsCalculator().getClefOctaveDisplay(clef1);
                    float yStart = y1 + (float)scoreViewer.getGraphicsCalculator().getClefOctaveDesp(clef1);
                    drawTextNormalSymbol(clefOctaveDisplay, x1 + xAdded, yStart,
                        fontSizeOctaveShift, getAllign(text), getTypeface(text));
                }
            }
        }

        /// <summary>
        /// Tablature staves get no key signature; otherwise each key accidental is drawn at its own
        /// default offsets.
        /// </summary>
        private void drawKeySignature(scorepartwisePart part, key key1, float measureX, float measureY)
        {
            if (!part.IsTAB[key1.getNumberInt() - 1])
            {
                if (key1.açcidentals != null)
                {
                    foreach (accidental accidental1 in key1.açcidentals)
                    {
                        drawAccidental(accidental1, measureX, measureY);
                    }
                }
            }
        }

        /// <summary>
        /// Nothing is drawn for an accidental without a value or one the font finder has no glyph
        /// for.
        /// </summary>
        private void drawAccidental(accidental accidental, float measureX, float measureY)
        {
            if (!accidental.isAccidentalValueNull())
            {
                string accidentalStr = musicFontCharacterFinder.getCharacterAccidental(accidental.Value);
                if (accidentalStr != null)
                {
                    drawTextForteSymbol(accidentalStr, measureX + (float)accidental.defaultx,
                        measureY - (float)accidental.defaulty,
                        FONT_SIZE_ACCIDENTAL, 1, DrawPerformerPlatforms.ALLIGN_LEFT, false);
                }
            }
        }

        /// <summary>
        /// Draws a time signature when defaultx is not negative. A symbolic time (such as common
        /// time) is drawn as one glyph and returns early. Otherwise each beats string is centred at
        /// the anchor and each beat-type string two spacings below it.
        /// </summary>
        private void drawTimeSignature(time time1, float measureX, float measureY)
        {
            if (time1.defaultx >= 0)
            {
                float x1 = measureX + (float)(time1.defaultx);
                float y1 = measureY - (float)(time1.defaulty);
                if (!time1.isNullSymbol())
                {
                    string timeSymbol = musicFontCharacterFinder.getCharacterTimeSignature(time1.symbol);
                    drawTextForteSymbol(timeSymbol, x1, y1, FONT_SIZE_TIME, 1, DrawPerformerPlatforms.ALLIGN_LEFT, false);
                    return;
                }
                if (time1.beats != null)
                {
                    foreach (string beat1 in time1.beats)
                    {
                        drawTextForteSymbol(beat1, x1, y1, FONT_SIZE_TIME, 1, DrawPerformerPlatforms.ALLIGN_CENTER, false);
                    }
                }
                if (time1.beatType != null)
                {
                    foreach (string beat1 in time1.beatType)
                    {
                        drawTextForteSymbol(beat1, x1, y1 + scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF() * 2, FONT_SIZE_TIME, 1,
                                DrawPerformerPlatforms.ALLIGN_CENTER, false);
                    }
                }
            }
        }

        /// <summary>
        /// Draws one barline of the measure, its repeat dots and count, and any attached ending.
        /// barline1.X is relative to the measure, and a second line sits getSEPARATION_BARLINES to
        /// its left. The height runs from the measure top to the last line of the last staff,
        /// treating staves with fewer than five lines as five.
        /// </summary>
        private void drawBarline(scorepartwisePart scorePart, scorepartwisePartMeasure measure, barline barline1,
                float measureX, float measureY, bool isExtraData)
        {
            if (barline1.X >= 0)
            {
                float xBarline = barline1.X;
                float xBarline2 = xBarline - scoreViewer.getGraphicsCalculator().getSEPARATION_BARLINES();
                float separationLinesStaff = scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF();
                if (scorePart.IsTAB[scorePart.IsTAB.Count - 1])
                {
                    separationLinesStaff = scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_TAB();
                }
                // Height example: last staff offset 100 with a 6-line tablature staff of spacing
                // 12 gives 100 + 5 * 12 = 160; a 3-line normal staff with spacing 10 still gives
                // 100 + 4 * 10.
                float heightBarline = (float)measure.Ystaffs[measure.Ystaffs.Count - 1] + (Math.Max(scorePart.StaffLinesCount[scorePart.StaffLinesCount.Count - 1], 5) - 1) * separationLinesStaff;
                drawLinesBarline(barline1, measureX, measureY, heightBarline, xBarline2, xBarline);

                if (barline1.repeat != null)
                {
                    drawPointsBarline(measure, barline1, measureX, measureY, xBarline2, xBarline);
                    drawNumberBarline(barline1, measureX, measureY, xBarline2);
                }
                if (barline1.ending != null)
                {
                    drawEndingBarline(barline1.ending, measureX, measureY, isExtraData);
                }
            }
        }

        /// <summary>
        /// The caller passes the left line position first. The barstyle name is split after five
        /// characters, and each half draws one line: for a name made of "light" then "heavy", a
        /// thin line at the left position and a thick one at the barline. Names of five or fewer
        /// characters draw nothing.
        /// </summary>
        private void drawLinesBarline(barline barline1, float measureX, float measureY, float heightBarline,
                float xBarline, float xBarline2)
        {
            if (barline1.barstyle != null)
            {
                string barStyleStr = Enum.GetName(typeof(barstyle), barline1.barstyle.Value);
                if (barStyleStr != null && barStyleStr.Length > 5)
                {
                    drawLinesBar(barStyleStr.Substring(0, 5), measureX + xBarline, measureY, heightBarline);
                    drawLinesBar(barStyleStr.Substring(5), measureX + xBarline2, measureY, heightBarline);
                }
            }
        }

        /// <summary>
        /// Only the exact piece "heavy" gets the thick width (DOT_WIDTH, 4); any other piece is
        /// drawn thin.
        /// </summary>
        private void drawLinesBar(string style, float xBarline, float yBarline, float heightBarline)
        {
            float width = NORMAL_LINE_WIDTH;
            if (style.Equals("heavy"))
            {
                width = DOT_WIDTH;
            }
            drawLine(xBarline, yBarline,
                xBarline, yBarline + heightBarline,
                width);
        }

        /// <summary>
        /// Repeat dots go one dot-separation left of the left line for a backward repeat, or right
        /// of the right line for a forward repeat. Each staff gets two dots half a spacing above
        /// and below its middle.
        /// </summary>
        private void drawPointsBarline(scorepartwisePartMeasure measure, barline barline1, float measureX, float measureY, float xBarline,
            float xBarline2)
        {
            repeat rep = barline1.repeat;
            float xExtraDesp = xBarline - scoreViewer.getGraphicsCalculator().getSEPARATION_BALINES_DOTS();
            if (rep.direction.Equals(backwardforward.forward))
            {
                xExtraDesp = xBarline2 + scoreViewer.getGraphicsCalculator().getSEPARATION_BALINES_DOTS();
            }
            for (int i = 0; i < measure.Ystaffs.Count; i++)
            {
                float yStaff = (float)measure.Ystaffs[i] + scoreViewer.getGraphicsCalculator().getStaffLenght() / 2;
                drawPoint(measureX + xExtraDesp,
                    measureY + yStaff - scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF() / 2,
                    DOT_WIDTH);
                drawPoint(measureX + xExtraDesp,
                    measureY + yStaff + scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF() / 2,
                    DOT_WIDTH);
            }
        }

        /// <summary>
        /// The repeat count, when present, is centred over the left line, one spacing above
        /// barline1.Y.
        /// </summary>
        private void drawNumberBarline(barline barline1, float measureX, float measureY, float xBarline)
        {
            repeat rep = barline1.repeat;
            if (rep.times != null)
            {
                drawTextNormalSymbol(rep.times,
                    measureX + xBarline,
                    measureY + barline1.Y - scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF(),
                    FONT_SIZE_REPEATS, DrawPerformerPlatforms.ALLIGN_CENTER, DrawPerformerPlatforms.TEXT_TYPOGRAPHY_REGULAR);
            }
        }

        /// <summary>
        /// Draws an ending (volta) bracket. Its right end is endlength past x1, shortened by 5.
        /// From regular items a start draws the left hook, the right hook unless divided, and the
        /// number text "n." (or the ending's own text). From extra data only the horizontal line is
        /// drawn. A divided stop draws its own left hook and line.
        /// </summary>
        private void drawEndingBarline(ending ending1, float measureX, float measureY, bool isExtraData)
        {
            float x1 = measureX + (float)(ending1.defaultx);
            float y1 = measureY - (float)(ending1.defaulty);
            float xEnd = (float)(x1 + (float)(ending1.endlength) - LINES_NOTES_OVER_STAFF_LENGHT / 4);
            if (ending1.type.Equals(startstopdiscontinue.start))
            {
                if (!isExtraData)
                {
                    if (!ending1.divided)
                    {
                        drawLine(xEnd, y1, xEnd, y1 + scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF() * 2, NORMAL_LINE_WIDTH);
                    }
                    drawLine(x1, y1, x1, y1 + scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF() * 2, NORMAL_LINE_WIDTH);
                }
                drawLine(x1, y1, xEnd, y1, NORMAL_LINE_WIDTH);
                if (ending1.number != null && !isExtraData)
                {
                    string endingText = ending1.number + ".";
                    if (ending1.Value != null)
                    {
                        endingText = ending1.Value;
                    }
                    drawTextNormalSymbol(endingText,
                        x1 + LINES_NOTES_OVER_STAFF_LENGHT / 4, y1 + scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF() * 2,
                        FONT_SIZE_ENDINGS, DrawPerformerPlatforms.ALLIGN_LEFT, DrawPerformerPlatforms.TEXT_TYPOGRAPHY_REGULAR);
                }
            }
            if (ending1.type.Equals(startstopdiscontinue.stop))
            {
                if (ending1.divided)
                {
                    drawLine(x1, y1, x1, y1 + scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF() * 2, NORMAL_LINE_WIDTH);
                    drawLine(x1, y1, xEnd, y1, NORMAL_LINE_WIDTH);
                }
            }
        }

        /// <summary>
        /// Draws a direction's items on its staff. The staff offset is added once to measureY for
        /// every item. Dynamics, pedals, wedges, octave shifts, segno and coda are drawn as they
        /// are met. Metronome and words are only remembered, the last of each winning; afterwards a
        /// metronome is drawn if present, otherwise the words.
        /// </summary>
        private void drawDirection(scorepartwisePartMeasure measure, direction direction1, float measureX, float measureY)
        {
            if (direction1.directiontype != null)
            {
                measureY += (float)measure.Ystaffs[direction1.getStaffN() - 1];
                metronome metronome1 = null;
                formattedtext words = null;
                foreach (directiontype directiontype1 in direction1.directiontype)
                {
                    if (directiontype1.Items != null)
                    {
                        for (int i = 0; i < directiontype1.Items.Length; i++)
                        {
                            ItemsChoiceType7 type = directiontype1.ItemsElementName[i];
                            object obj = directiontype1.Items[i];
                            if (type == ItemsChoiceType7.dynamics)
                            {
                                drawDynamic((dynamics)obj, measureX, measureY);
                            }
                            if (type == ItemsChoiceType7.pedal)
                            {
                                drawPedal((pedal)obj, measureX, measureY);
                            }
                            if (type == ItemsChoiceType7.wedge)
                            {
                                drawWedge((wedge)obj, measureX, measureY);
                            }
                            if (type == ItemsChoiceType7.octaveshift)
                            {
                                drawOctaveShift((octaveshift)obj, measureX, measureY);
                            }
                            if (type == ItemsChoiceType7.segno)
                            {
                                drawSegno(measureX, measureY);
                            }
                            if (type == ItemsChoiceType7.coda)
                            {
                                drawCoda(measureX, measureY);
                            }
                            if (type == ItemsChoiceType7.metronome)
                            {
                                metronome1 = (metronome)obj;
                            }
                            if (type == ItemsChoiceType7.words)
                            {
                                words = (formattedtext)obj;
                            }
                        }
                    }
                }
                if (metronome1 != null)
                {
                    drawTempoMark(metronome1, measureX, measureY);
                }
                else if (words != null)
                {
                    drawWords(words, measureX, measureY);
                }
            }
        }

        private void drawDynamic(dynamics dynamic1, float measureX, float measureY)
        {
            string dynamicsStr = dataReader.getDynamicsStr(dynamic1);
            if (dynamicsStr != null && dynamic1.defaultx >= 0)
            {
                drawTextForteSymbol(dynamicsStr, measureX + (float)dynamic1.defaultx,
                        measureY - (float)dynamic1.defaulty,
                        scoreViewer.getGraphicsCalculator().getFONT_SIZE_DYMANICS(), 1, DrawPerformerPlatforms.ALLIGN_LEFT, false);
            }
        }

        private void drawPedal(pedal pedal1, float measureX, float measureY)
        {
            if (pedal1.defaultx >= 0)
            {
                string pedalStr = musicFontCharacterFinder.getCharacterPedal(pedal1.type);
                drawTextForteSymbol(pedalStr, measureX + (float)pedal1.defaultx,
                       measureY - (float)pedal1.defaulty,
                       scoreViewer.getGraphicsCalculator().getFONT_SIZE_PEDAL(), 1, DrawPerformerPlatforms.ALLIGN_LEFT, false);
            }
        }

        /// <summary>
        /// Draws a hairpin when it has a length. A start runs from defaultx forward by spacelength;
        /// a stop runs backward from defaultx and takes its shape from otherType. The open end
        /// spreads half of getLENGHT_CRESCENDO to each side of y. The closed end gets a 5-unit gap
        /// on each side when the added or divided flags call for it.
        /// </summary>
        private void drawWedge(wedge wedge1, float measureX, float measureY)
        {
            if (!wedge1.isSpaceLenghtNull())
            {
                // The gap is 0 by default; "added" sets it before any type check, and for
                // diminuendos and stop-crescendos "divided" also sets it.
                float extraDistance = 0;
                if (wedge1.added)
                {
                    extraDistance = VERTICAL_LENGHT_TUPLET / 2;
                }
                float x1 = measureX + (float)wedge1.defaultx;
                float x2 = x1 + (float)wedge1.spacelength;
                float y = measureY - (float)wedge1.defaulty;
                if (wedge1.type.Equals(wedgetype.crescendo))
                {
                    drawLine(x1, y - extraDistance, x2, y - scoreViewer.getGraphicsCalculator().getLENGHT_CRESCENDO() / 2, NORMAL_LINE_WIDTH);
                    drawLine(x1, y + extraDistance, x2, y + scoreViewer.getGraphicsCalculator().getLENGHT_CRESCENDO() / 2, NORMAL_LINE_WIDTH);
                }
                if (wedge1.type.Equals(wedgetype.diminuendo))
                {
                    if (wedge1.divided)
                    {
                        extraDistance = VERTICAL_LENGHT_TUPLET / 2;
                    }
                    drawLine(x1, y - scoreViewer.getGraphicsCalculator().getLENGHT_CRESCENDO() / 2, x2, y - extraDistance, NORMAL_LINE_WIDTH);
                    drawLine(x1, y + scoreViewer.getGraphicsCalculator().getLENGHT_CRESCENDO() / 2, x2, y + extraDistance, NORMAL_LINE_WIDTH);
                }
                if (wedge1.type.Equals(wedgetype.stop))
                {
                    x2 = measureX + (float)wedge1.defaultx;
                    x1 = x2 - (float)wedge1.spacelength;
                    if (wedge1.otherType != null)
                    {
                        if (wedge1.otherType.Equals(wedgetype.crescendo))
                        {
                            if (wedge1.divided)
                            {
                                extraDistance = VERTICAL_LENGHT_TUPLET / 2;
                            }
                            drawLine(x1, y - extraDistance, x2, y - scoreViewer.getGraphicsCalculator().getLENGHT_CRESCENDO() / 2, NORMAL_LINE_WIDTH);
                            drawLine(x1, y + extraDistance, x2, y + scoreViewer.getGraphicsCalculator().getLENGHT_CRESCENDO() / 2, NORMAL_LINE_WIDTH);
                        }
                        if (wedge1.otherType.Equals(wedgetype.diminuendo))
                        {
                            drawLine(x1, y - scoreViewer.getGraphicsCalculator().getLENGHT_CRESCENDO() / 2, x2, y - extraDistance, NORMAL_LINE_WIDTH);
                            drawLine(x1, y + scoreViewer.getGraphicsCalculator().getLENGHT_CRESCENDO() / 2, x2, y + extraDistance, NORMAL_LINE_WIDTH);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws an octave-shift dashed line with its glyph and end hook. The hook points down when
        /// defaulty is zero or positive and up when defaulty is negative. A stop measures backward
        /// from defaultx, and otherType, when set, selects the glyph instead of the element's own
        /// type.
        /// </summary>
        private void drawOctaveShift(octaveshift octaveShift1, float measureX, float measureY)
        {
            if (!octaveShift1.isSpaceLenghtNull())
            {
                float deltaY = -scoreViewer.getGraphicsCalculator().getLENGHT_LINE_OCTAVE_SHIFT();
                float y = measureY - (float)octaveShift1.defaulty;
                if (octaveShift1.defaulty < 0)
                {
                    deltaY *= -1;
                }
                float x1 = measureX + (float)octaveShift1.defaultx;
                float x2 = x1 + (float)octaveShift1.spacelength;
                updownstopcontinue shiftType = octaveShift1.type;
                if (shiftType.Equals(updownstopcontinue.stop))
                {
                    x2 = measureX + (float)octaveShift1.defaultx;
                    x1 = x2 - (float)octaveShift1.spacelength;
                }
                if (octaveShift1.otherType != null)
                {
                    shiftType = (updownstopcontinue)octaveShift1.otherType;
                }
                // Dashes of length L start 20 units in and repeat every 2L while a dash fits
                // before x2: with x1 = 0, x2 = 60 and L = 5, dashes start at 20, 30, 40 and 50.
                for (float i = x1 + 20f; i + scoreViewer.getGraphicsCalculator().getLENGHT_LINE_OCTAVE_SHIFT() < x2; i += scoreViewer.getGraphicsCalculator().getLENGHT_LINE_OCTAVE_SHIFT() * 2)
                {
                    drawLine(i, y, i + scoreViewer.getGraphicsCalculator().getLENGHT_LINE_OCTAVE_SHIFT(), y, NORMAL_LINE_WIDTH);
                }
                string updownstopcontinueStr = Enum.GetName(typeof(updownstopcontinue), shiftType);
                string octaveShiftStr = musicFontCharacterFinder.getCharacterOctaveShift(updownstopcontinueStr + octaveShift1.size);
                if (octaveShiftStr != null)
                {
                    drawTextForteSymbol(octaveShiftStr, x1, y, FONT_SIZE_OCTAVE_SHIFTS, 1, DrawPerformerPlatforms.ALLIGN_LEFT, false);
                }
                // The end hook is two segments of length L with an L gap: with L = 5 above the
                // staff, from y to y + 5 and from y + 10 to y + 15.
                if (!octaveShift1.divided)
                {
                    drawLine(x2, y, x2, y - deltaY, NORMAL_LINE_WIDTH);
                    drawLine(x2, y - deltaY * 2, x2, y - deltaY * 3, NORMAL_LINE_WIDTH);
                }
            }
        }

        /// <summary>
        /// Segno and coda ignore any default offsets and sit 8 units left of the measure start and
        /// two spacings above the staff top; the coda glyph is narrowed to 0.7 width.
        /// </summary>
        private void drawSegno(float measureX, float measureY)
        {
            drawTextForteSymbol(musicFontCharacterFinder.getCharacterSegno(),
                    measureX - 8, measureY - scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF() * 2, FONT_SIZE_SEGNO, 1, DrawPerformerPlatforms.ALLIGN_LEFT, false);
        }

        private void drawCoda(float measureX, float measureY)
        {
            drawTextForteSymbol(musicFontCharacterFinder.getCharacterCoda(),
                    measureX - 8, measureY - scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF() * 2, FONT_SIZE_CODA, CODA_TEXT_WIDTH, DrawPerformerPlatforms.ALLIGN_LEFT, false);
        }

        /// <summary>
        /// Tempo marks need both defaultx and defaulty; the display string is built by the data
        /// reader using the font finder, and a null result draws nothing.
        /// </summary>
        private void drawTempoMark(metronome metronome1, float measureX, float measureY)
        {
            if (metronome1.defaultx.HasValue && metronome1.defaulty.HasValue)
            {
                float x1 = measureX + (float)metronome1.defaultx.Value;
                float y1 = measureY - (float)metronome1.defaulty.Value;
                string tempoMarkStr = dataReader.getTempoDisplay(metronome1, musicFontCharacterFinder);
                if (tempoMarkStr != null)
                {
                    drawTextNormalSymbol(tempoMarkStr, x1, y1, scoreViewer.getGraphicsCalculator().getFONT_SIZE_WORDS(), DrawPerformerPlatforms.ALLIGN_LEFT, DrawPerformerPlatforms.TEXT_TYPOGRAPHY_REGULAR);
                }
            }
        }

        /// <summary>
        /// Words keep their own justification and style, but their size comes from the graphics
        /// calculator rather than the text's fontsize.
        /// </summary>
        private void drawWords(formattedtext word, float measureX, float measureY)
        {
            drawTextNormalSymbol(word.Value, measureX + (float)word.defaultx,
                    measureY - (float)word.defaulty,
                    scoreViewer.getGraphicsCalculator().getFONT_SIZE_WORDS(), getAllign(word), getTypeface(word));
        }

        /// <summary>
        /// Needs both default positions specified. On a tablature staff, head, ledger lines, stem,
        /// accidental, dots, beams and flags are skipped, while notations (which draw fret numbers)
        /// and lyrics are still drawn. A note draws beams when it has beam data and flags
        /// otherwise, never both.
        /// </summary>
        private void drawNote(scorepartwisePartMeasure measure, note note, float measureX, float measureY, int track)
        {
            if (note.defaultxSpecified && note.defaultySpecified)
            {
                bool isTablature = currentClefIsTAB(note.getStaffN(), track);
                if (!isTablature)
                {
                    if (note.type != null)
                    {
                        drawNoteSymbol(note, measureX, measureY, track);
                        drawLinesOver(note, measureX, measureY);
                        drawStick(note, measureX, measureY);
                    }
                    if (note.accidental != null)
                    {
                        drawAccidental(note.accidental, measureX, measureY);
                    }
                    if (note.dot != null)
                    {
                        drawDots(note.dot, measureX, measureY);
                    }
                    if (note.beam != null)
                    {
                        drawBeams(note, measureX, measureY);
                    }
                    else
                    {
                        drawCorcheas(note, measureX, measureY);
                    }
                }
                if (note.notations != null)
                {
                    drawNotations(note, note.stem, measureX, measureY, isTablature);
                }
                if (note.lyric != null)
                {
                    drawLyrics(note.lyric, measureX, measureY);
                }
            }
        }

        /// <summary>
        /// A staff counts as tablature only if the latest clef recorded for it is TAB; a staff with
        /// no clef yet is treated as normal.
        /// </summary>
        private bool currentClefIsTAB(int staff, int track)
        {
            clef curr = getClefTrackStaff(staff, track);
            if (curr != null && curr.sign == clefsign.TAB)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Linear search in the parallel clef lists by the clef's number (getNumberInt) and
        /// visible-part index; returns null when nothing matches.
        /// </summary>
        private clef getClefTrackStaff(int staff, int track)
        {
            if (currentClefsTracks != null)
            {
                for (int i = 0; i < currentClefsTracks.Count; i++)
                {
                    if (currentClefsTracks[i].getNumberInt() == staff && clefsTracks[i] == track)
                    {
                        return currentClefsTracks[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Picks the note-head glyph by note type, or the percussion glyph from the data reader
        /// when the note has an unpitched item. Grace notes are drawn at 0.6 size (25.8), and
        /// redNote is passed through as the colour flag.
        /// </summary>
        private void drawNoteSymbol(note note, float measureX, float measureY, int track)
        {
            string txt = musicFontCharacterFinder.getCharacterNote(note.type.Value);
            if (note.Items != null)
            {
                foreach (object o in note.Items)
                {
                    if (o.GetType() == typeof(unpitched))
                    {
                        txt = dataReader.getPercussionSymbolNote(score, note, track, musicFontCharacterFinder);
                    }
                }
            }
            if (txt != null)
            {
                float fontSize = FONT_SIZE_NOTE_TYPES;
                if (note.isGraceNote())
                {
                    fontSize *= 0.6f;
                }
                drawTextForteSymbol(txt,
                       (float)(measureX + (float)(note.defaultx)),
                       (float)(measureY - (float)(note.defaulty)), fontSize, 1, DrawPerformerPlatforms.ALLIGN_LEFT, note.redNote);
            }
        }

        /// <summary>
        /// Each dot uses its own offsets; dots with negative defaultx are skipped.
        /// </summary>
        private void drawDots(emptyplacement[] dots, float measureX, float measureY)
        {
            for (int i = 0; i < dots.Length; i++)
            {
                if (dots[i].defaultx >= 0)
                {
                    drawPoint(measureX + (float)dots[i].defaultx,
                           measureY - (float)dots[i].defaulty, DOT_WIDTH);
                }
            }
        }

        private void drawLinesOver(note note, float measureX, float measureY)
        {
            float x1 = measureX + (float)note.defaultx
                    + scoreViewer.getGraphicsCalculator().getNEGRA_WIDTH() / 2 - VERTICAL_LENGHT_TUPLET;
            float x2 = measureX + (float)note.defaultx
                    + scoreViewer.getGraphicsCalculator().getNEGRA_WIDTH() / 2 + VERTICAL_LENGHT_TUPLET;
            int lines1 = (int)((float)note.defaulty / scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF());
            for (int i = 1; i <= lines1; i++)
            {
                float y = measureY - i * scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF();
                drawLine(x1, (y), x2, (y), NORMAL_LINE_WIDTH);
            }
            int lines2 = (int)((-scoreViewer.getGraphicsCalculator().getStaffLenght() - (float)note.defaulty) / scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF());
            for (int i = 1; i <= lines2; i++)
            {
                float y = measureY
                        + scoreViewer.getGraphicsCalculator().getStaffLenght()
                        + i * scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF();
                drawLine(x1, (y), x2, (y), NORMAL_LINE_WIDTH);
            }
        }

        /// <summary>
        /// A tie needs spacelength; it is drawn as a level arc from defaultx over spacelength,
        /// curving according to its orientation.
        /// </summary>
        private void drawTies(tied tie1, float measureX, float measureY)
        {
            if (tie1.spacelengthSpecified)
            {
                float x1 = measureX + (float)(tie1.defaultx);
                float y1 = measureY - (float)(tie1.defaulty);
                float x2 = x1 + (float)(tie1.spacelength);
                drawArc(x1, y1, x2, y1, tie1.orientation);
            }
        }

        /// <summary>
        /// Dispatches each notation item by exact type. Technical items also get the note's
        /// defaultx so fret numbers can be centred on the note head.
        /// </summary>
        private void drawNotations(note note, stem steam, float measureX, float measureY, bool isTablature)
        {
            foreach (notations notation1 in note.notations)
            {
                if (notation1.Items != null)
                {
                    foreach (object obj in notation1.Items)
                    {
                        if (obj.GetType() == typeof(glissando))
                        {
                            drawGlissando((glissando)obj, measureX, measureY);
                        }
                        if (obj.GetType() == typeof(ornaments))
                        {
                            drawOrnaments((ornaments)obj, measureX, measureY);
                        }
                        if (obj.GetType() == typeof(fermata))
                        {
                            drawFermata((fermata)obj, measureX, measureY);
                        }
                        if (obj.GetType() == typeof(articulations))
                        {
                            drawArticulations((articulations)obj, steam, measureX, measureY);
                        }
                        if (obj.GetType() == typeof(technical))
                        {
                            drawTechnical((technical)obj, (float)note.defaultx, measureX, measureY, isTablature);
                        }
                        if (obj.GetType() == typeof(slur))
                        {
                            drawSlur((slur)obj, measureX, measureY);
                        }
                        if (obj.GetType() == typeof(arpeggiate))
                        {
                            drawArpegiate((arpeggiate)obj, measureX, measureY);
                        }
                        if (obj.GetType() == typeof(tuplet))
                        {
                            drawTuplet((tuplet)obj, measureX, measureY, note);
                        }
                        if (obj.GetType() == typeof(tied))
                        {
                            drawTies((tied)obj, measureX, measureY);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Needs the paired glissando and a non-negative defaultx. When the two notes are on
        /// different systems (different yMeasure), each end draws its own piece: a start goes out
        /// to xLineEnd, and a stop comes in from xLineStart to one note width before its note, both
        /// using the partner's defaulty. On the same system only the start element draws, with
        /// pointStart from the partner and pointEnd from itself.
        /// </summary>
        private void drawGlissando(glissando glissando, float measureX, float measureY)
        {
            glissando otherGlissando = glissando.otherGlissando;
            if (otherGlissando != null && glissando.defaultx >= 0)
            {
                if (otherGlissando.yMeasure != glissando.yMeasure)
                {
                    if (glissando.type.Equals(startstop.start))
                    {
                        float xStart = glissando.xMeasure + (float)glissando.defaultx;
                        float yStart = (float)measureY - (float)(glissando.defaulty);
                        PointF pointStart = new PointF(xStart, yStart);

                        float xEnd = (float)(glissando.xLineEnd);
                        float yEnd = (float)measureY - (float)(otherGlissando.defaulty);
                        PointF pointEnd = new PointF(xEnd, yEnd);
                        drawGlissandoWithPoints(pointStart, pointEnd);
                    }
                    else
                    {
                        float xStart = glissando.xMeasure + (float)glissando.defaultx - scoreViewer.getGraphicsCalculator().getNEGRA_WIDTH();
                        float yStart = (float)measureY - (float)(glissando.defaulty);
                        PointF pointStart = new PointF(xStart, yStart);

                        float xEnd = (float)(glissando.xLineStart);
                        float yEnd = (float)measureY - (float)(otherGlissando.defaulty);
                        PointF pointEnd = new PointF(xEnd, yEnd);
                        drawGlissandoWithPoints(pointStart, pointEnd);
                    }
                }
                else
                {
                    if (glissando.type.Equals(startstop.start))
                    {
                        PointF pointStart = new PointF(otherGlissando.xMeasure + (float)otherGlissando.defaultx - scoreViewer.getGraphicsCalculator().getNEGRA_WIDTH(),
                        measureY - (float)(otherGlissando.defaulty));
                        PointF pointEnd = new PointF(measureX + (float)glissando.defaultx,
                        measureY - (float)(glissando.defaulty));
                        drawGlissandoWithPoints(pointStart, pointEnd);
                    }
                }
            }
        }

        /// <summary>
        /// The angle uses start.y - end.y because screen y grows downward, so a positive angle
        /// means the line rises: from (0,100) to (40,70) it is atan2(30, 40) ≈ 0.64 rad. The length
        /// is the straight distance (50 here) minus one getNEGRA_WIDTH.
        /// </summary>
        private void drawGlissandoWithPoints(PointF startPoint, PointF endPoint)
        {
            double ang = Math.Atan2(startPoint.y - endPoint.y, endPoint.x - startPoint.x);
            float width = Math.Abs(endPoint.x - startPoint.x);
            float height = Math.Abs(endPoint.y - startPoint.y);
            double distance = Math.Sqrt(width * width + height * height) - scoreViewer.getGraphicsCalculator().getNEGRA_WIDTH();
            drawRotatedGlissando(ang, distance, startPoint,
            musicFontCharacterFinder.getCharacterGlissando(), FONT_SIZE_NOTATIONS, 1, DrawPerformerPlatforms.ALLIGN_LEFT);
        }

        /// <summary>
        /// Draws each ornament glyph at its own defaults. Turns and trills also set an anchor for
        /// following accidental marks: one note width right and 15 up for turns, half a width right
        /// and 25 up for trills. Long or short mordents and tremolos pick a variant glyph by
        /// appending their value to the name; a tremolo stop keeps the plain glyph.
        /// </summary>
        private void drawOrnaments(ornaments Ornaments, float measureX, float measureY)
        {
            double yDesp = 0;
            double xDesp = 0;
            double x1 = 0;
            double y1 = 0;
            for (int i = 0; i < Ornaments.Items.Length; i++)
            {
                string ornamentsName = Enum.GetName(typeof(ItemsChoiceType2), Ornaments.ItemsElementName[i]);
                object obj = Ornaments.Items[i];
                string ornamentStr = musicFontCharacterFinder.getCharacterOrnament(ornamentsName);
                if (Ornaments.ItemsElementName[i] == ItemsChoiceType2.turn)
                {
                    horizontalturn horizontalTurn = (horizontalturn)obj;
                    x1 = (float)horizontalTurn.defaultx;
                    y1 = (float)horizontalTurn.defaulty;
                    xDesp = x1 + scoreViewer.getGraphicsCalculator().getNEGRA_WIDTH();
                    yDesp = y1 + SEPARATION_GRUPETO_ACCIDENTAL;
                }
                if (Ornaments.ItemsElementName[i] == ItemsChoiceType2.invertedturn)
                {
                    horizontalturn horizontalTurn = (horizontalturn)obj;
                    x1 = (float)horizontalTurn.defaultx;
                    y1 = (float)horizontalTurn.defaulty;
                    xDesp = x1 + scoreViewer.getGraphicsCalculator().getNEGRA_WIDTH();
                    yDesp = y1 + SEPARATION_GRUPETO_ACCIDENTAL;
                }
                if (Ornaments.ItemsElementName[i] == ItemsChoiceType2.trillmark)
                {
                    emptytrillsound horizontalTurn = (emptytrillsound)obj;
                    x1 = (float)horizontalTurn.defaultx;
                    y1 = (float)horizontalTurn.defaulty;
                    xDesp = x1 + scoreViewer.getGraphicsCalculator().getNEGRA_WIDTH() / 2;
                    yDesp = y1 + SEPARATION_TRINO_ACCIDENTAL;
                }
                if (Ornaments.ItemsElementName[i] == ItemsChoiceType2.invertedmordent)
                {
                    mordent mordent1 = (mordent)obj;
                    if (mordent1.@long != yesno.nullVal)
                    {
                        ornamentStr = musicFontCharacterFinder.getCharacterOrnament("invertedmordent" + mordent1.@long.ToString());
                    }
                    x1 = (float)mordent1.defaultx;
                    y1 = (float)mordent1.defaulty;
                }
                if (Ornaments.ItemsElementName[i] == ItemsChoiceType2.mordent)
                {
                    mordent mordent1 = (mordent)obj;
                    if (mordent1.@long != yesno.nullVal)
                    {
                        ornamentStr = musicFontCharacterFinder.getCharacterOrnament("mordent" + mordent1.@long.ToString());
                    }
                    x1 = (float)mordent1.defaultx;
                    y1 = (float)mordent1.defaulty;
                }
                if (Ornaments.ItemsElementName[i] == ItemsChoiceType2.tremolo)
                {
                    tremolo tremolo1 = (tremolo)obj;
                    if (tremolo1.Value != null && tremolo1.type != startstopsingle.stop)
                    {
                        ornamentStr = musicFontCharacterFinder.getCharacterOrnament("tremolo" + tremolo1.Value);
                    }
                    x1 = (float)tremolo1.defaultx;
                    y1 = (float)tremolo1.defaulty;
                }
                // Accidental marks are drawn at the anchor of the preceding turn or trill, and
                // each further one goes 30 units lower: with turn defaulty 20 the first mark is 35
                // above the staff reference and the next 5 above.
                if (Ornaments.ItemsElementName[i] == ItemsChoiceType2.accidentalmark && x1 >= 0)
                {
                    accidentalmark accidentalMark = (accidentalmark)Ornaments.Items[i];
                    string accidentalStr = musicFontCharacterFinder.getCharacterAccidental(accidentalMark.Value);
                    drawTextForteSymbol(accidentalStr, (float)(measureX + xDesp), (float)(measureY - yDesp), FONT_SIZE_ACCIDENTAL_ORNAMENTS, 1, DrawPerformerPlatforms.ALLIGN_LEFT, false);
                    yDesp -= 30;
                }
                if (ornamentStr != null && x1 >= 0)
                {
                    drawTextForteSymbol(ornamentStr, (float)(measureX + x1),
                            (float)(measureY - y1), FONT_SIZE_NOTATIONS, 1, DrawPerformerPlatforms.ALLIGN_LEFT, false);
                }
            }
        }

        private void drawFermata(fermata fermata1, float measureX, float measureY)
        {
            string fermataStr = musicFontCharacterFinder.getCharacterFermata(fermata1.type);
            if (fermataStr != null && fermata1.defaultx >= 0)
            {
                drawTextForteSymbol(fermataStr,
                        (float)(measureX + (float)(fermata1.defaultx)),
                        (float)(measureY - (float)(fermata1.defaulty)), FONT_SIZE_NOTATIONS, 1, DrawPerformerPlatforms.ALLIGN_LEFT, false);
            }
        }

        /// <summary>
        /// Draws each articulation glyph at its own defaults. The stem direction name is appended
        /// to pick variants for strong accent, staccatissimo and detached legato. Tenuto is drawn 5
        /// units lower at FONT_SIZE_CODA; staccatissimo at half size (22.5); the breath mark one
        /// note width to the left.
        /// </summary>
        private void drawArticulations(articulations articulations, stem steam, float measureX, float measureY)
        {
            string suffix = Enum.GetName(typeof(stemvalue), steam.Value);
            for (int i = 0; i < articulations.ItemsElementName.Length; i++)
            {
                string articulationsName = Enum.GetName(typeof(ItemsChoiceType4), articulations.ItemsElementName[i]);
                string articulationStr = musicFontCharacterFinder.getCharacterArticulations(articulationsName);
                double x = 0;
                double y = 0;
                float fontSize = FONT_SIZE_NOTATIONS;
                if (articulations.ItemsElementName[i] == ItemsChoiceType4.accent)
                {
                    emptyplacement emptyPlacement1 = (emptyplacement)articulations.Items[i];
                    x = (float)emptyPlacement1.defaultx;
                    y = (float)emptyPlacement1.defaulty;
                }
                if (articulations.ItemsElementName[i] == ItemsChoiceType4.strongaccent)
                {
                    string direction = articulationsName + suffix;
                    articulationStr = musicFontCharacterFinder.getCharacterArticulations(direction);
                    strongaccent strongAccent1 = (strongaccent)articulations.Items[i];
                    x = (float)strongAccent1.defaultx;
                    y = (float)strongAccent1.defaulty;
                }
                if (articulations.ItemsElementName[i] == ItemsChoiceType4.tenuto)
                {
                    emptyplacement emptyPlacement1 = (emptyplacement)articulations.Items[i];
                    x = (float)emptyPlacement1.defaultx;
                    y = (float)emptyPlacement1.defaulty - 5;
                    fontSize = FONT_SIZE_CODA;
                }
                if (articulations.ItemsElementName[i] == ItemsChoiceType4.staccato)
                {
                    emptyplacement emptyPlacement1 = (emptyplacement)articulations.Items[i];
                    x = (float)emptyPlacement1.defaultx;
                    y = (float)emptyPlacement1.defaulty;
                }
                if (articulations.ItemsElementName[i] == ItemsChoiceType4.staccatissimo)
                {
                    fontSize *= 0.5f;
                    string staccatissimoSymbol = "staccatissimo" + suffix;
                    articulationStr = musicFontCharacterFinder.getCharacterArticulations(staccatissimoSymbol);
                    emptyplacement emptyPlacement1 = (emptyplacement)articulations.Items[i];
                    x = (float)emptyPlacement1.defaultx;
                    y = (float)emptyPlacement1.defaulty;
                }
                if (articulations.ItemsElementName[i] == ItemsChoiceType4.detachedlegato)
                {
                    string detachedlegatoSymbol = "detachedlegato" + suffix;
                    articulationStr = musicFontCharacterFinder.getCharacterArticulations(detachedlegatoSymbol);
                    emptyplacement emptyPlacement1 = (emptyplacement)articulations.Items[i];
                    x = (float)emptyPlacement1.defaultx;
                    y = (float)emptyPlacement1.defaulty;
                }
                if (articulations.ItemsElementName[i] == ItemsChoiceType4.breathmark)
                {
                    breathmark breathmark1 = (breathmark)articulations.Items[i];
                    x = (float)breathmark1.defaultx - scoreViewer.getGraphicsCalculator().getNEGRA_WIDTH();
                    y = (float)breathmark1.defaulty;
                    articulationStr = musicFontCharacterFinder.getCharacterArticulations("breathmark");
                }
                if (articulationStr != null && x >= 0)
                {
                    drawTextForteSymbol(articulationStr,
                            (float)(measureX + x),
                            (float)(measureY - y),
                            fontSize, 1, DrawPerformerPlatforms.ALLIGN_LEFT, false);
                }
            }
        }

        /// <summary>
        /// Reads every technical item but keeps only the last values of position, glyph and font
        /// size, so one symbol is drawn per technical element. Fret and string values are
        /// remembered separately. On normal staves without a fret, the symbol is drawn, with a
        /// circle when a string number parsed above 0. On tablature staves with a fret, the fret
        /// number is drawn on the string line.
        /// </summary>
        private void drawTechnical(technical technicals, float noteDefaultX, float measureX, float measureY, bool isTabTrack)
        {
            int strings = 0;
            string fretStringValue = null;
            string technicalStr = null;
            double x = 0;
            double y = 0;
            float fontSize = FONT_SIZE_NOTATIONS;
            for (int i = 0; i < technicals.ItemsElementName.Length; i++)
            {
                ItemsChoiceType3 technicalsItemsChoiceType = technicals.ItemsElementName[i];
                string technicalsName = Enum.GetName(typeof(ItemsChoiceType3), technicalsItemsChoiceType);
                technicalStr = musicFontCharacterFinder.getCharacterTechnical(technicalsName);
                if (technicalsItemsChoiceType == ItemsChoiceType3.upbow)
                {
                    emptyplacement emptyPlacement1 = (emptyplacement)technicals.Items[i];
                    x = (double)emptyPlacement1.defaultx;
                    y = (double)emptyPlacement1.defaulty;
                }
                if (technicalsItemsChoiceType == ItemsChoiceType3.downbow)
                {
                    emptyplacement emptyPlacement1 = (emptyplacement)technicals.Items[i];
                    x = (double)emptyPlacement1.defaultx;
                    y = (double)emptyPlacement1.defaulty;
                }
                if (technicalsItemsChoiceType == ItemsChoiceType3.harmonic)
                {
                    harmonic harmonic1 = (harmonic)technicals.Items[i];
                    x = (double)harmonic1.defaultx;
                    y = (double)harmonic1.defaulty;
                }
                if (technicalsItemsChoiceType == ItemsChoiceType3.stopped)
                {
                    emptyplacement emptyPlacement1 = (emptyplacement)technicals.Items[i];
                    x = (double)emptyPlacement1.defaultx;
                    y = (double)emptyPlacement1.defaulty;
                }
                if (technicalsItemsChoiceType == ItemsChoiceType3.snappizzicato)
                {
                    emptyplacement emptyPlacement1 = (emptyplacement)technicals.Items[i];
                    x = (double)emptyPlacement1.defaultx;
                    y = (double)emptyPlacement1.defaulty;
                }
                if (technicalsItemsChoiceType == ItemsChoiceType3.doubletongue)
                {
                    emptyplacement emptyPlacement1 = (emptyplacement)technicals.Items[i];
                    x = (double)emptyPlacement1.defaultx;
                    y = (double)emptyPlacement1.defaulty;
                }
                if (technicalsItemsChoiceType == ItemsChoiceType3.tripletongue)
                {
                    emptyplacement emptyPlacement1 = (emptyplacement)technicals.Items[i];
                    x = (double)emptyPlacement1.defaultx;
                    y = (double)emptyPlacement1.defaulty;
                }
                if (technicalsItemsChoiceType == ItemsChoiceType3.bend)
                {
                    bend bend1 = (bend)technicals.Items[i];
                    x = (double)bend1.defaultx;
                    y = (double)bend1.defaulty;
                }
                if (technicalsItemsChoiceType == ItemsChoiceType3.fret)
                {
                    fret fret1 = (fret)technicals.Items[i];
                    fretStringValue = fret1.Value;
                }
                if (technicalsItemsChoiceType == ItemsChoiceType3.@string)
                {
                    @string string0 = (@string)technicals.Items[i];
                    x = (double)string0.defaultx;
                    y = (double)string0.defaulty;
                    technicalStr = string0.Value != null ? string0.Value : "";
                    int.TryParse(string0.Value, out strings);
                    fontSize = FONT_SIZE_NUMBERS;
                }
                if (technicalsItemsChoiceType == ItemsChoiceType3.fingering)
                {
                    fingering fingering0 = (fingering)technicals.Items[i];
                    x = (double)fingering0.defaultx;
                    y = (double)fingering0.defaulty;
                    technicalStr = fingering0.Value != null ? fingering0.Value : "";
                    fontSize = FONT_SIZE_NUMBERS;
                }
            }
            if (!isTabTrack && fretStringValue == null && x >= 0)
            {
                if (strings > 0)
                {
                    drawCircle((float)(measureX + x + 3), (float)(measureY - y), 9);
                }
                if (technicalStr != null)
                {
                    drawTextForteSymbol(technicalStr,
                                (float)(measureX + x),
                                (float)(measureY - y),
                                fontSize, 1, DrawPerformerPlatforms.ALLIGN_LEFT, false);
                }
            }
            if (fretStringValue != null & isTabTrack && x >= 0)
            {
                // x centres on the note head; y is the middle of the string's slot: with tablature
                // spacing 12 and string 3, y = top + 24 + 6 = top + 30.
                float realX = (float)(measureX + noteDefaultX + scoreViewer.getGraphicsCalculator().getNEGRA_WIDTH() / 2);
                float realY = measureY + (strings - 1) * scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_TAB() + scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_TAB() / 2;
                // A white 20-by-10 box ending at the text baseline blanks the string line behind
                // the fret number.
                drawRect(realX - VERTICAL_LENGHT_TUPLET, realY - VERTICAL_LENGHT_TUPLET, realX + VERTICAL_LENGHT_TUPLET, realY, 255, 255, 255, 255, false);
                drawTextNormalSymbol(fretStringValue,
                           realX,
                           realY,
                           FONT_SIZE_FRET, DrawPerformerPlatforms.ALLIGN_CENTER, DrawPerformerPlatforms.TEXT_TYPOGRAPHY_REGULAR);
            }
        }

        /// <summary>
        /// A slur needs spacelength; dashlength is used as the rise of the end point, so the arc
        /// can slope between x1 and x1 + spacelength.
        /// </summary>
        private void drawSlur(slur slur1, float measureX, float measureY)
        {
            if (slur1.spacelengthSpecified)
            {
                float x1 = measureX + (float)(slur1.defaultx);
                float y1 = measureY - (float)(slur1.defaulty);
                float x2 = x1 + (float)(slur1.spacelength);
                float y2 = y1 - (float)(slur1.dashlength);
                drawArc(x1, y1, x2, y2, slur1.orientation);
            }
        }

        /// <summary>
        /// Stacks arpeggio glyphs one staff spacing apart, from half a spacing below defaulty up to
        /// stick plus half a spacing above it. With spacing 10, defaulty 0 and stick 30, glyphs sit
        /// at -5, 5, 15 and 25. An upward arpeggio swaps the last glyph (25, since 35 &gt; 25) for
        /// an arrow; a downward one swaps the first.
        /// </summary>
        private void drawArpegiate(arpeggiate arpeggiate1, double measureX, double measureY)
        {
            if (arpeggiate1.defaultx >= 0)
            {
                double separationLines = scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF();
                double yMax = (float)arpeggiate1.defaulty + arpeggiate1.stick + scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF() / 2;
                double yStart = (float)arpeggiate1.defaulty - scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF() / 2;
                for (double i = yStart; i <= yMax - separationLines; i += separationLines)
                {
                    float yPos = (float)i;
                    string arpeggiateString = musicFontCharacterFinder.getCharacterArpegiate();
                    if (arpeggiate1.directionSpecified)
                    {
                        if (arpeggiate1.direction.Equals(updown.up))
                        {
                            if (i + separationLines > yMax - separationLines)
                            {
                                arpeggiateString = musicFontCharacterFinder.getCharacterArpegiateUp();
                            }
                        }
                        else if (arpeggiate1.direction.Equals(updown.down))
                        {
                            if (i == yStart)
                            {
                                arpeggiateString = musicFontCharacterFinder.getCharacterArpegiateDown();
                            }
                        }
                    }
                    drawTextForteSymbol(arpeggiateString,
                        (float)measureX + (float)arpeggiate1.defaultx, (float)measureY - yPos,
                        FONT_SIZE_NOTATIONS, 1, DrawPerformerPlatforms.ALLIGN_LEFT, false);
                }
            }
        }

        /// <summary>
        /// Drawn only from the start element that has its pair. With a bracket, 10-unit hooks rise
        /// at both ends, and two sloped halves leave a 15-unit gap in the middle where the
        /// actual-notes count is centred, half a spacing above the midpoint. Example with ends at 0
        /// and 115 on one level: segments 0–50 and 65–115.
        /// </summary>
        private void drawTuplet(tuplet tuplet1, double measureX, double measureY, note note)
        {
            tuplet otherTuplet = tuplet1.otherTuplet;
            if (otherTuplet != null)
            {
                if (tuplet1.type.Equals(startstop.start))
                {
                    float xStart = (float)measureX + (float)tuplet1.defaultx;
                    float yStart = (float)measureY - (float)tuplet1.defaulty;
                    float xEnd = (float)measureX + (float)otherTuplet.defaultx;
                    float yEnd = (float)measureY - (float)otherTuplet.defaulty;
                    if (tuplet1.bracket.Equals(yesno.yes))
                    {
                        drawLine(xStart, yStart, xStart, yStart - VERTICAL_LENGHT_TUPLET, NORMAL_LINE_WIDTH);
                        drawLine(xEnd, yEnd, xEnd, yEnd - VERTICAL_LENGHT_TUPLET, NORMAL_LINE_WIDTH);
                        float addedSeparation = 15;
                        float deltaX = (xEnd - xStart - addedSeparation) / 2;
                        float factor = deltaX / (xEnd - xStart);
                        float deltaY = (yEnd - yStart) * factor;
                        drawLine(xStart, yStart - VERTICAL_LENGHT_TUPLET, xStart + deltaX, yStart + deltaY - VERTICAL_LENGHT_TUPLET, NORMAL_LINE_WIDTH);
                        drawLine(xEnd - deltaX, yEnd - deltaY - VERTICAL_LENGHT_TUPLET, xEnd, yEnd - VERTICAL_LENGHT_TUPLET, NORMAL_LINE_WIDTH);
                    }
                    if (note.timemodification != null)
                    {
                        formattedtext text = new formattedtext();
                        text.justify = leftcenterright.center;
                        string actualNotes = note.timemodification.actualnotes != null ? note.timemodification.actualnotes : "";
                        drawTextNormalSymbol(actualNotes, (xStart + xEnd) / 2,
                                (yStart + yEnd) / 2 - scoreViewer.getGraphicsCalculator().getSEPARATION_LINES_IN_STAFF() / 2,
                                FONT_SIZE_TEMPO_QUARTER_TEXT, getAllign(text), getTypeface(text));
                    }
                }
            }
        }

        /// <summary>
        /// The graphics calculator supplies two middle points for the curve, and the path is drawn
        /// 3 units wide through the draw performer.
        /// </summary>
        private void drawArc(float x1, float y1, float x2, float y2, overunder orientationUp)
        {
            List<PointF> midPoints = scoreViewer.getGraphicsCalculator().getArcMiddlePoints(x1, y1, x2, y2, orientationUp);
            drawPath(x1, y1, midPoints[0].x, midPoints[0].y, midPoints[1].x, midPoints[1].y, x2, y2, PATH_WIDTH);
        }

        /// <summary>
        /// Lyrics are drawn left-aligned at their own offsets; the centred text object only
        /// supplies the regular typeface.
        /// </summary>
        private void drawLyrics(lyric[] lyrics, float measureX, float measureY)
        {
            formattedtext text = new formattedtext();
            text.justify = leftcenterright.center;
            foreach (lyric lyric0 in lyrics)
            {
                string lyricsText = dataReader.getLyricsText(lyric0);
                drawTextNormalSymbol(lyricsText, measureX + (float)lyric0.defaultx, measureY - (float)lyric0.defaulty,
                        scoreViewer.getGraphicsCalculator().getFONT_SIZE_LYRICS(), DrawPerformerPlatforms.ALLIGN_LEFT, getTypeface(text));
            }
        }

        /// <summary>
        /// Draws flags at the stem end (note x plus xAddStick, note y raised by yAddStick), one per
        /// count in corcheas, stepping 8 units toward the head. Grace notes use 0.6 size and step,
        /// and a slashed grace note gets a diagonal stroke across the stem.
        /// </summary>
        private void drawCorcheas(note note, float measureX, float measureY)
        {
            if (note.xAddStick.HasValue)
            {
                if (note.yAddStick.HasValue)
                {
                    if (note.corcheas > 0)
                    {
                        for (int i = 0; i < note.corcheas; i++)
                        {
                            float addToX = (float)note.xAddStick.Value;
                            float addToY = (float)note.yAddStick.Value;
                            float fontSize = FONT_SIZE_CHORCHEAS;
                            float hookSeparation = BEAM_HOOK_VERTICAL_SEPARATION;
                            float x1 = (float)measureX + (float)note.defaultx + addToX;
                            float y1 = (float)measureY - ((float)note.defaulty + addToY);
                            if (note.isGraceNote())
                            {
                                fontSize *= 0.6f;
                                hookSeparation *= 0.6f;
                                if (note.hasSlash())
                                {
                                    drawLine(x1 - VERTICAL_LENGHT_TUPLET, y1 + LINES_NOTES_OVER_STAFF_LENGHT, x1 + VERTICAL_LENGHT_TUPLET, y1, NORMAL_LINE_WIDTH);
                                }
                            }
                            // For stem up, the flags are drawn progressively lower down the stem;
                            // for stem down, progressively higher.
                            if (note.stem.Value.Equals(stemvalue.up))
                            {
                                y1 = y1 + hookSeparation * i;
                                drawTextForteSymbol(musicFontCharacterFinder.getCharacterCorcheasSuperior(),
                                       x1, y1, fontSize, 1, DrawPerformerPlatforms.ALLIGN_LEFT, false);
                            }
                            else
                            {
                                y1 = y1 - hookSeparation * i;
                                drawTextForteSymbol(musicFontCharacterFinder.getCharacterCorcheasInferior(),
                                       x1, y1, fontSize, 1, DrawPerformerPlatforms.ALLIGN_LEFT, false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Beam segments come with start and end points already relative to the measure and staff;
        /// grace beams are drawn thinner (2.5 instead of 4).
        /// </summary>
        private void drawBeams(note note, float measureX, float measureY)
        {
            float beamLineWidth = BEAM_LINE_WIDTH;
            if (note.isGraceNote())
            {
                beamLineWidth = GRACE_LINE_WIDTH;
            }
            foreach (beam b in note.beam)
            {
                if (b.startPoint != null && b.endPoint != null)
                {
                    drawLine(measureX + b.startPoint.x, measureY - b.startPoint.y, measureX + b.endPoint.x, measureY - b.endPoint.y, beamLineWidth);
                }
            }
        }

        /// <summary>
        /// The stem runs from the note head up by yAddStick (a negative value draws it downward),
        /// offset right by xAddStick.
        /// </summary>
        private void drawStick(note note, float measureX, float measureY)
        {
            if (note.xAddStick.HasValue)
            {
                if (note.yAddStick.HasValue)
                {
                    float xDraw = measureX + (float)(note.defaultx) + (float)note.xAddStick;
                    float yDraw = measureY - (float)(note.defaulty);
                    drawLine(xDraw, yDraw, xDraw, yDraw - (float)note.yAddStick, NORMAL_LINE_WIDTH);
                }
            }
        }

        /// <summary>
        /// Draws a rest glyph by type. A whole-measure rest uses the getCharacterRestHalf glyph
        /// unless its type is breve, long or maxima, and the whole-rest glyph when it has no type.
        /// Only rests that are not whole-measure rests draw dots. Lyrics attached to rests are
        /// drawn too.
        /// </summary>
        private void drawRest(note note, float measureX, float measureY)
        {
            if (note.defaultxSpecified && note.defaultySpecified)
            {
                string restStr = null;
                if (note.type != null)
                {
                    restStr = musicFontCharacterFinder.getCharacterRest(note.type.Value);
                }
                float x1 = measureX + (float)(note.defaultx);
                float y1 = measureY - (float)(note.defaulty);
                if (note.isRestMeasureYes())
                {
                    if (note.type != null)
                    {
                        if (!note.type.Equals(notetypevalue.breve))
                        {
                            if (!note.type.Equals(notetypevalue.@long))
                            {
                                if (!note.type.Equals(notetypevalue.maxima))
                                {
                                    restStr = musicFontCharacterFinder.getCharacterRestHalf();
                                }
                            }
                        }
                    }
                    else
                    {
                        restStr = musicFontCharacterFinder.getCharacterRest(notetypevalue.whole);
                    }
                }
                else
                {
                    if (note.dot != null)
                    {
                        drawDots(note.dot, measureX, measureY);
                    }
                }
                if (restStr != null)
                {
                    drawTextForteSymbol(restStr, x1, y1, FONT_SIZE_REST, 1, DrawPerformerPlatforms.ALLIGN_LEFT, false);
                }
                if (note.lyric != null)
                {
                    drawLyrics(note.lyric, measureX, measureY);
                }
            }
        }

        /// <summary>
        /// These wrappers forward unchanged to drawPerformer, so all output of the class goes
        /// through the one platform object.
        /// </summary>
        private void drawLine(float x0, float y0, float x1, float y1, float strokeWidth)
        {
            drawPerformer.drawLine(x0, y0, x1, y1, strokeWidth);
        }

        private void drawTextNormalSymbol(string val, float x, float y, float fontSize, int allign, int typeFace )
        {
            drawPerformer.drawTextNormalSymbol(val, x, y, fontSize, allign, typeFace);
        }

        private void drawTextForteSymbol(string val, float x, float y, float fontSize, float fontScaleWidth, int allign, bool isRed)
        {
            drawPerformer.drawTextForteSymbol(val, x, y, fontSize, fontScaleWidth, allign, isRed);
        }

        private void drawCircle(float xCenter, float yCenter, float radious)
        {
            drawPerformer.drawCircle(xCenter, yCenter, radious);
        }

        private void drawPoint(float x, float y, float strokeWidth)
        {
            drawPerformer.drawPoint(x, y, strokeWidth);
        }

        private void drawRotatedGlissando(double angulo, double distance, PointF pointStartGlissando, string glissandoChar, float fontSize, float fontScaleWidth, int allign)
        {
            drawPerformer.drawRotatedGlissando(angulo, distance, pointStartGlissando, glissandoChar, fontSize, fontScaleWidth, allign);
        }

        private void drawRect(float xStart, float yStart, float xEnd, float yEnd, byte r, byte g, byte b, byte a, bool stroke)
        {
            drawPerformer.drawRect(xStart, yStart, xEnd, yEnd, r, g, b, a, stroke);
        }

        private void drawPath(float x1, float y1, float xm1, float ym1, float xm2, float ym2, float x2, float y2, float grosor)
        {
            drawPerformer.drawPath(x1, y1, xm1, ym1, xm2, ym2, x2, y2, grosor);
        }

        /// <summary>
        /// Stores the raw touch for the note-entry band; the band moves only after
        /// calculateYTouchEditor runs and the next redraw calls drawLineAddNote.
        /// </summary>
        public void setDrawLineAddNote(float xDrawLineAddNote, float yDrawLineAddNote)
        {
            this.xDrawLineAddNote = xDrawLineAddNote;
            this.yDrawLineAddNote = yDrawLineAddNote;
        }

        /// <summary>
        /// Multiplies the base scroll-bar width; the default 0 gives a zero-width bar.
        /// </summary>
        public void setScaleScrollBar(float scaleScrollBar)
        {
            this.scaleScrollBar = scaleScrollBar;
        }

        public float getYTouchedEditor()
        {
            return yTouchedEditor;
        }

        public float getxDrawLineAddNote()
        {
            return xDrawLineAddNote;
        }

        /// <summary>
        /// Copy-range setters take effect on the next redraw in editor-settings mode; staffs are
        /// 1-based and -1 disables the overlay.
        /// </summary>
        public void setMeasureCopyStart(int measureCopyStart)
        {
            this.measureCopyStart = measureCopyStart;
        }

        public void setMeasureCopyEnd(int measureCopyEnd)
        {
            this.measureCopyEnd = measureCopyEnd;
        }

        public void setTrackStart(int trackStart)
        {
            this.trackStart = trackStart;
        }

        public void setStaffStart(int staffStart)
        {
            this.staffStart = staffStart;
        }

        public void setTrackEnd(int trackEnd)
        {
            this.trackEnd = trackEnd;
        }

        public void setStaffEnd(int staffEnd)
        {
            this.staffEnd = staffEnd;
        }

        public int getMeasureCopyStart()
        {
            return measureCopyStart;
        }

        public int getMeasureCopyEnd()
        {
            return measureCopyEnd;
        }

        public int getTrackStart()
        {
            return trackStart;
        }

        public int getStaffStart()
        {
            return staffStart;
        }

        public int getTrackEnd()
        {
            return trackEnd;
        }

        public int getStaffEnd()
        {
            return staffEnd;
        }

        /// <summary>
        /// Value from the last redraw, covering only measures actually drawn in that pass.
        /// </summary>
        public float getMaxMeasureWidth()
        {
            return maxMeasureWidth;
        }

        public void setIndexNoteMeasureStart(int indexNoteMeasureStart)
        {
            this.indexNoteMeasureStart = indexNoteMeasureStart;
        }

        public int getIndexNoteMeasureStart()
        {
            return indexNoteMeasureStart;
        }

        public void setIndexNoteMeasureEnd(int indexNoteMeasureEnd)
        {
            this.indexNoteMeasureEnd = indexNoteMeasureEnd;
        }

        public int getIndexNoteMeasureEnd()
        {
            return indexNoteMeasureEnd;
        }

        /// <summary>
        /// Only raise a flag; the jump happens during the next drawScore, whose pass also clears
        /// it.
        /// </summary>
        public void nextPage()
        {
            moveToNextPage = true;
        }

        public void previousPage()
        {
            moveToPreviousPage = true;
        }

        /// <summary>
        /// Width in score units: base width times scale, divided by zoom, so at zoom 2 a base 30 at
        /// scale 1 becomes 15 and the bar does not widen on screen when zooming; with zoom 0 or
        /// below it is left undivided.
        /// </summary>
        public float getScrollBarWidth()
        {
            float scrollWidth = SCROLL_BAR_WIDTH * scaleScrollBar;
            if (zoomLevel > 0)
            {
                scrollWidth = scrollWidth / zoomLevel;
            }            
            return scrollWidth;
        }
    }
}
