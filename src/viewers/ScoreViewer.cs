/*
 * Runs a zoomable, scrollable score view. Each frame it swaps in a pending score, lays the score
 * out again when the zoom or the usable width changes, and applies queued touch positions to the
 * playback and editor cursor. It then animates scrolling and draws the score, the cursor and the
 * editor guides. The touch handlers only record coordinates, targets and speeds in fields, and
 * prepareFrame consumes them on the next runFrame, so a gesture takes effect one frame later.
 * Stored positions are in unzoomed score units, computed as (scroll + screen) / zoom. The MIDI
 * player supplies the play position that calculateCursorPosition maps to a measure and a column,
 * and seeking goes back through midiPlayer.moveTo.
 */
using System;
using System.Collections.Generic;
using WelteRix.midiTools;
using WelteRix.musicxmlUtilities;
using WelteRix.plaform;
using WelteRix.utilities;

namespace WelteRix.viewers
{
    /// <summary>
    /// Owns the layout calculator and the reader, writer and loader helpers, and shares itself with
    /// the ScoreDrawer and ScoreEditor it creates. Once a score is loaded, prepareFrame reads from
    /// the MIDI player, so setMidiPlayer has to be called before that.
    /// </summary>
    public class ScoreViewer
    {
        /// <summary>
        /// Lower bound applied in calculatePageWidth. When view width / zoom falls below this
        /// value, the layout keeps this width, and the page is then wider than the view and scrolls
        /// horizontally.
        /// </summary>
        private const float MINIMUM_PAGE_WIDTH = 1300;
        /// <summary>
        /// The zoom bounds are applied only in actionZoom. setZoomLevel and the fit-to-width zoom
        /// in runFrame bypass them.
        /// </summary>
        private const float MAXIMUN_ZOOM_LEVEL = 3.2f;
        private const float MINIMUM_ZOOM_LEVEL = 0.4f;
        private const float DEFAULT_ZOOM_LEVEL = 1.4f;
        /// <summary>
        /// Divisor for eased scrolling: each frame moves one tenth of the remaining distance to the
        /// target. For example, a target 500 px away gives steps of 50, then 45, and so on.
        /// </summary>
        private const int SPEED_SCROLL = 10;
        private ScoreScreen scoreScreen;
        private MusicXMLDataReader dataReader = new MusicXMLDataReader();
        private MusicXMLDataWriter dataWriter = new MusicXMLDataWriter();
        private MusicXMLGraphicsCalculator graphicsCalculator = new MusicXMLGraphicsCalculator();
        private MusicXMLoader musicXMLoader = new MusicXMLoader();
        private scorepartwise score;
        /// <summary>
        /// Set by setScore and moved into score by prepareFrame at the start of a later frame. A
        /// second call before that frame replaces the first.
        /// </summary>
        private scorepartwise pendingScore;
        private List<scorepartwisePart> showableParts;
        private MidiPlayer midiPlayer;
        private DrawPerformerPlatforms drawPerformer;
        private ScoreDrawer scoreDrawer;
        private ScoreEditor scoreEditor;
        /// <summary>
        /// Used only until the first loaded frame, after which prepareFrame recomputes it every
        /// frame.
        /// </summary>
        private float pageWidth = 1233.87f;
        /// <summary>
        /// Usable width from the last layout. Setting it to -1 forces the next prepareFrame to lay
        /// the score out again.
        /// </summary>
        private float previousPageWidth;
        private float pageHeight;
        private float zoomLevel = DEFAULT_ZOOM_LEVEL;
        /// <summary>
        /// Requested zoom. prepareFrame copies it into zoomLevel and lays the score out again
        /// whenever the two differ.
        /// </summary>
        private float changeZoomLevelTo = -1;
        /// <summary>
        /// The down, move and up coordinate pairs are queued touch events in unzoomed score units.
        /// -1 means nothing is pending, and each pair is cleared once prepareFrame handles it.
        /// </summary>
        private float changeCurPosXDown = -1;
        private float changeCurPosYDown = -1;
        private float changeCurPosXMove = -1;
        private float changeCurPosYMove = -1;
        private float changeCurPosXUp = -1;
        private float changeCurPosYUp = -1;
        /// <summary>
        /// One-shot absolute scroll positions in zoomed pixels, applied and reset to -1 by
        /// moveScroll. -1 also serves as the "unset" marker for scrollY.
        /// </summary>
        private float scrollX = -1;
        private int submenuIndex = -1;
        private float scrollY = -1;
        private bool drawcursor = true;
        private bool autoscroll = true;
        private bool newSwitchAll = true;
        /// <summary>
        /// Playback position read from the MIDI player. It is compared against the calculator's
        /// measure durations, so it is in the same units.
        /// </summary>
        private double curPlayPosition = 0;
        /// <summary>
        /// A seek sets updateCursor. The next updateCurrentPosition turns that into
        /// updateVerticalScroll, which makes drawCursor scroll to the cursor once.
        /// </summary>
        private bool updateVerticalScroll = false;
        private bool updateCursor = false;
        private int tempo;
        private string wordsTempo = null;
        private int fret = 0;
        private bool usePageDividers;
        private bool showAll;
        private bool switchShowAll1;
        private int playOption;
        /// <summary>
        /// Frames counted since the start of the current one-second window tracked by
        /// timeSinceLastFPS.
        /// </summary>
        private int FPS;
        private long timeSinceLastFPS;
        private int outputMode;
        /// <summary>
        /// Pitched, non-rest, non-grace notes in the cursor's column. The list is replaced with a
        /// new one on each recompute.
        /// </summary>
        private List<note> playedNotes = new List<note>();
        /// <summary>
        /// Measure-representation index and column index of the play cursor, both set by
        /// calculateCursorPosition.
        /// </summary>
        private int indexMeasure = 0;
        private int indexMeasureRepresentationData = 0;
        /// <summary>
        /// Seek targets for moveToNext and moveToPrevious: the start of the following column, and
        /// just before the start of the current column.
        /// </summary>
        private double nextInstantDuration = 0;
        private double previousInstantDuration = 0;
        /// <summary>
        /// Smallest defaultx among the notes in the cursor column. It is relative to the first
        /// measure of its representation, and getCursorX adds that measure's X.
        /// </summary>
        private decimal xCursor;
        private decimal noteDuration;
        /// <summary>
        /// Last move coordinates in screen pixels. onActionUp resets y to -1, which turns off edge
        /// scrolling in prepareFrame.
        /// </summary>
        private float x = -1;
        private float y = -1;
        /// <summary>
        /// Target scroll in zoomed pixels. -1 means no target, and moveScroll then lets the current
        /// speed coast down instead of easing toward a position.
        /// </summary>
        private float expectedXScroll = -1;
        /// <summary>
        /// Previous finger position within a drag. -1 marks the start of a gesture, so the first
        /// move event only records a position.
        /// </summary>
        private float Touch_x_anterior = -1;
        private double speed_scrollX = 0;
        private float expectedYScroll = -1;
        private float Touch_y_anterior = -1;
        private double speed_scrollY = 0;
        private bool moved = false;
        private bool zoomed = false;
        private bool scrolled = false;
        /// <summary>
        /// Pinch distance from the previous zoom event. -1 at the start of a gesture, so the first
        /// pinch event only records it.
        /// </summary>
        private double radio_anterior = -1;
        private bool moveToNextNote = false;
        /// <summary>
        /// Set from outside together with moveToNextNote. prepareFrame acts on it only on the frame
        /// after a score has been swapped in.
        /// </summary>
        private bool playScoreInstant;
        private bool loadedScore;

        /// <summary>
        /// Makes changeZoomLevelTo match zoomLevel, so only a real request or a width change
        /// triggers a layout. The drawer and editor are created here and keep this viewer as their
        /// owner.
        /// </summary>
        public ScoreViewer(DrawPerformerPlatforms drawPerformer, bool usePageDividers, ScoreScreen scoreScreen)
        {
            this.scoreScreen = scoreScreen;
            this.drawPerformer = drawPerformer;
            this.usePageDividers = usePageDividers;
            scoreDrawer = new ScoreDrawer(this.drawPerformer, this);
            scoreEditor = new ScoreEditor(this);
            changeZoomLevelTo = zoomLevel;
        }

        /// <summary>
        /// Step order matters: prepareFrame must apply zoom, layout and queued input before
        /// scaleDisplay and drawFrame use zoomLevel and pageWidth.
        /// </summary>
        public void runFrame(bool drawAllScore)
        {
            float zoomLevelTmp = zoomLevel;
            if (drawAllScore)
            {
                // Fit-to-width zoom. For example, a view 740.322 px wide gives a zoom of 0.5, so
                // calculatePageWidth yields 1480.644 and prepareFrame lays the score out again for
                // that width.
                zoomLevel = drawPerformer.getWidthView() / (1480.644f);
                changeZoomLevelTo = zoomLevel;
            }
            frameCounter();
            prepareFrame();
            scaleDisplay();

            drawFrame(drawAllScore);
            // The cursor and the editor guide lines are drawn only in normal mode, not when the
            // whole score is rendered.
            if (!drawAllScore)
            {
                drawCursor();

                scoreEditor.calculateYTouchEditor(false);
                scoreEditor.drawLineAddNote();
                scoreEditor.drawLineNotations();
            }
            else
            {
                // Restores the interactive zoom. The following normal frame usually sees a
                // different page width and lays the score out again.
                zoomLevel = zoomLevelTmp;
                changeZoomLevelTo = zoomLevel;
            }
        }

        /// <summary>
        /// The first call always starts a new window because timeSinceLastFPS starts at 0. After a
        /// reset FPS becomes 1, counting the current frame.
        /// </summary>
        public void frameCounter()
        {
            long currentTimeMillis = this.currentTimeMillis();
            long timeConsuming = currentTimeMillis - timeSinceLastFPS;
            if (timeConsuming >= 1000)
            {
                timeSinceLastFPS = this.currentTimeMillis();
                FPS = 0;
            }
            FPS++;
        }

        private long currentTimeMillis()
        {
            // Wall-clock milliseconds derived from DateTime ticks.
            long currentTimeMillis = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            return currentTimeMillis;
        }

        /// <summary>
        /// Consumes everything the input handlers queued, in a fixed order. It swaps the score,
        /// lays it out again, and applies the down, move and up events. It then handles edge
        /// scrolling and the show-all toggle, and finally runs scrolling, reads the play position
        /// and performs any instant play.
        /// </summary>
        public void prepareFrame()
        {
            // True only on the frame a score is swapped in. It is stored in loadedScore at the
            // end, so the instant-play check sees the previous frame's value.
            bool loadedScoreTmp = false;
            if (pendingScore != null)
            {
                // Because && binds tighter than ||, the swap happens when no score exists yet, or
                // when no down event is queued. A pending tap is therefore resolved against the
                // layout it was made on.
                if (score == null ||  changeCurPosXDown == -1 && changeCurPosYDown == -1)
                {
                    loadedScoreTmp = true;
                    // Only the very first score resets the scroll to the origin. A later
                    // replacement keeps the current view.
                    if (score == null) {
                        changeZoomLevelTo = zoomLevel;
                        scrollX = 0;
                        scrollY = 0;
                    }
                    score = pendingScore;
                    pendingScore = null;
                    prepareGraphingData();
                    // Forces the relayout branch below to run for the new score.
                    previousPageWidth = -1;
                }
            }
            if (score != null)
            {
                pageWidth = calculatePageWidth();
                // Fixed page aspect ratio. For example, a width of 1300 gives a height of about
                // 1682.
                pageHeight = pageWidth / 0.7727287f;
                float pageWidthWithoutScroll = getPageWidthWithoutScroll();

                // Lays the score out again on a zoom request, or when the width without the scroll
                // bar changed, for example after the view was resized or a new score was loaded.
                if (changeZoomLevelTo != zoomLevel || previousPageWidth != pageWidthWithoutScroll)
                {
                    float zoomLevelTmp = zoomLevel;

                    zoomLevel = changeZoomLevelTo;
                    previousPageWidth = pageWidthWithoutScroll;

                    pageWidth = calculatePageWidth();

                    graphicsCalculator.calculateGraphingData(score, showableParts, pageWidthWithoutScroll, pageHeight, usePageDividers);
                    // After a zoom change, recentres the scroll on the editor cursor: scroll =
                    // cursor × zoom − half the view. For example, x 800 at zoom 2 in a 1000 px
                    // view gives scrollX 1100. getCursorX and getCursorY return -1 when there is
                    // no layout, and then the scroll is left alone.
                    if (zoomLevelTmp != zoomLevel)
                    {
                        decimal tmpXCursor = getCursorX();
                        if(tmpXCursor >= 0)
                        {
                            decimal tmpScrollX = tmpXCursor * (decimal)changeZoomLevelTo - (decimal)drawPerformer.getWidthView() / new decimal(2.0);
                            scrollX = (int)tmpScrollX;
                        }
                        decimal tmpYCursor = getCursorY();
                        if(tmpYCursor >= 0)
                        {                               
                            decimal tmpScrollY = getCursorY() * (decimal)changeZoomLevelTo - drawPerformer.getHeightView() / new decimal(2.0);
                            scrollY = (int)tmpScrollY;
                        }
                    }
                }

                // A down event moves the cursor first. The editor selection then works from the
                // new cursor position.
                if (changeCurPosXDown >= 0 && changeCurPosYDown >= 0)
                {
                    changeCursorPosition(changeCurPosXDown, changeCurPosYDown, ScoreEditor.ACTION_DOWN);
                    if(submenuIndex == ScoreScreen.EDITOR_INDEX)
                    {
                        // With the note tool active, a tap selects a note, unless the mode is
                        // erase note, add note or add rest.
                        if (scoreEditor.getToolIndex() == ScoreEditor.ADD_ERASE_NOTE_INDEX && scoreEditor.getEditorMode() != ScoreEditor.ERASE_NOTE_INDEX && scoreEditor.getEditorMode() != ScoreEditor.ADD_NOTE_INDEX && scoreEditor.getEditorMode() != ScoreEditor.ADD_REST_INDEX)
                        {
                            scoreEditor.editorSelectNote();
                        }
                        if (scoreEditor.getToolIndex() == ScoreEditor.LYRICS_INDEX)
                        {
                            scoreEditor.editorSelectLyrics();
                            scoreScreen.updateLyricsDisplay();
                        }
                    }
                    // Cleared so each down event is handled exactly once. Clearing it also allows
                    // a pending score to be swapped in.
                    changeCurPosXDown = -1;
                    changeCurPosYDown = -1;
                }
                // A move repositions the cursor only in the editor, with a tool other than the
                // note tool. The coordinates are cleared even when ignored, so a stale move is
                // never applied later.
                if (changeCurPosXMove >= 0 && changeCurPosYMove >= 0)
                {
                    if (submenuIndex == ScoreScreen.EDITOR_INDEX && scoreEditor.getToolIndex() != ScoreEditor.ADD_ERASE_NOTE_INDEX)
                    {
                        changeCursorPosition(changeCurPosXMove, changeCurPosYMove, ScoreEditor.ACTION_MOVE);
                    }
                    changeCurPosXMove = -1;
                    changeCurPosYMove = -1;
                }
                // Clearing y after an up event stops edge scrolling until the next move event.
                if (changeCurPosXUp >= 0 && changeCurPosYUp >= 0)
                {
                    changeCursorPosition(changeCurPosXUp, changeCurPosYUp, ScoreEditor.ACTION_UP);
                    changeCurPosXUp = -1;
                    changeCurPosYUp = -1;
                    y = -1;

                    // The duration display is refreshed only in this build version, and not while
                    // the note tool is adding or erasing.
                    if (Constants.VERSION == Constants.FORTE_EDITOR_VERSION)
                    {
                        if (submenuIndex != ScoreScreen.EDITOR_INDEX || scoreEditor.getToolIndex() != ScoreEditor.ADD_ERASE_NOTE_INDEX ||
                            (scoreEditor.getEditorMode() != ScoreEditor.ADD_NOTE_INDEX && scoreEditor.getEditorMode() != ScoreEditor.ADD_REST_INDEX &&
                            scoreEditor.getEditorMode() != ScoreEditor.ERASE_NOTE_INDEX))
                        {
                            updateNoteDuration();
                        }
                    }
                }
                // Edge auto-scroll while a finger is down in lines or settings mode. Within a
                // sixth of the view height from the top or bottom, the vertical speed is set to
                // ±10; for example, a 600 px view gives a 100 px band. The horizontal speed is set
                // the same way using the rightEdgeX band. moveScroll later in this frame applies
                // these speeds.
                if (isOnLinesMode() || isOnSettingsMode())
                {
                    if (y >= 0)
                    {
                        speed_scrollY = 0;
                        int topEdgeY = drawPerformer.getHeightView() / 6;
                        if (y < topEdgeY)
                        {
                            speed_scrollY = -10;
                        }
                        if (y > drawPerformer.getHeightView() - topEdgeY)
                        {
                            speed_scrollY = 10;
                        }
                        int rightEdgeX = drawPerformer.getHeightView() / 6;
                        if (x < rightEdgeX)
                        {
                            speed_scrollX = -10;
                        }
                        if (x > drawPerformer.getWidthView() - rightEdgeX)
                        {
                            speed_scrollX = 10;
                        }
                    }
                }
                // Applies the deferred show-all toggle, then re-queues the same score. The next
                // frame therefore recomputes showableParts and the layout for the new visibility.
                if (switchShowAll1)
                {
                    switchShowAll();
                    switchShowAll1 = false;
                    pendingScore = score;
                }
            }
            // Scrolls first, then pushes the cursor indices computed last frame to the editor,
            // then reads the current play position.
            moveScroll();
            updateEditorCurrentPosition();
            updateCurrentPosition();
            // Runs the editor's instant playback at its cursor position, and optionally moves on
            // to the next note. Both flags stay set until a frame that follows a score swap.
            if (playScoreInstant && loadedScore)
            {
                scoreEditor.playScoreInstant(scoreEditor.getCursorPosition());
                playScoreInstant = false;
                if (moveToNextNote)
                {
                    scoreEditor.nextNote();
                    moveToNextNote = false;
                }
            }
            loadedScore = loadedScoreTmp;
        }

        /// <summary>
        /// For each of nine tools, checks whether the tool's current selection equals one fixed
        /// index hard-coded per tool. Any other tool returns false.
        /// </summary>
        public bool isSomeEraserSelected()
        {
            if (getToolIndex() == ScoreEditor.KEY_INDEX && getScoreEditor().getKeySelected() == 15)
            {
                return true;
            }
            if (getToolIndex() == ScoreEditor.CLEF_INDEX && getScoreEditor().getClefSelected() == 20)
            {
                return true;
            }
            if (getToolIndex() == ScoreEditor.TIME_INDEX && getScoreEditor().getTimeSelected() == 11)
            {
                return true;
            }
            if (getToolIndex() == ScoreEditor.DYNAMICS_INDEX && getScoreEditor().getDynamicsSelected() == 17)
            {
                return true;
            }
            if (getToolIndex() == ScoreEditor.ACENTS_INDEX && getScoreEditor().getAcentsSelected() == 33)
            {
                return true;
            }
            if (getToolIndex() == ScoreEditor.ORNAMENTS_INDEX && getScoreEditor().getOrnamentsSelected() == 23)
            {
                return true;
            }
            if (getToolIndex() == ScoreEditor.REPEAT_INDEX && getScoreEditor().getRepeatSelected() == 14)
            {
                return true;
            }
            if (getToolIndex() == ScoreEditor.LINES_INDEX && getScoreEditor().getNotationSelected() == 13)
            {
                return true;
            }
            if (getToolIndex() == ScoreEditor.GRACE_INDEX && getScoreEditor().getGraceSelected() == 8)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gives the absolute unzoomed x of the play cursor column: the xCursor offset plus the X
        /// of the first measure in the editor cursor's representation. It returns -1 when there is
        /// no layout or that representation has no measures. The editor's IndexMeasure must be a
        /// valid representation index.
        /// </summary>
        public decimal getCursorX()
        {
            decimal tmpXCursor = xCursor;
            CursorPosition cursorPos = getScoreEditor().getCursorPosition();
            if(graphicsCalculator.getMeasureRepresentations() != null && graphicsCalculator.getMeasureRepresentations().Count > 0)
            {
                MeasureRepresentation measureRepresentation = graphicsCalculator.getMeasureRepresentations()[cursorPos.IndexMeasure];
                if(measureRepresentation.getMeasures().Count > 0)
                {
                    tmpXCursor += (decimal)measureRepresentation.getMeasures()[0].X;
                    return tmpXCursor;
                }
            }
            return -1;
        }
        /// <summary>
        /// Gives the Y of the measure row for the editor cursor's track. It finds the row by the
        /// track's part's position in showableParts. It returns -1 when there is no layout, the
        /// track index is out of range, or the part is hidden.
        /// </summary>
        public decimal getCursorY()
        {
            CursorPosition cursorPos = getScoreEditor().getCursorPosition();
            if(graphicsCalculator.getMeasureRepresentations() != null && graphicsCalculator.getMeasureRepresentations().Count > 0)
            {
                MeasureRepresentation measureRepresentation = graphicsCalculator.getMeasureRepresentations()[cursorPos.IndexMeasure];
                if(measureRepresentation.getMeasures().Count > 0 && cursorPos.IndexTrack >= 0 && cursorPos.IndexTrack < score.part.Length)
                {
                    int indexPart = showableParts.IndexOf(score.part[cursorPos.IndexTrack]);
                    if (indexPart >= 0)
                    {
                        return (decimal)measureRepresentation.getMeasures()[indexPart].Y;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Recomputes the visible parts before the calculator prepares data for them, so the two
        /// always match the current score.
        /// </summary>
        public void prepareGraphingData()
        {
            showableParts = dataReader.getShowableParts(score);
            graphicsCalculator.prepareGraphingData(score, showableParts, getPageWidthWithoutScroll());
        }

        /// <summary>
        /// Width available to the score once the drawer's scroll bar is subtracted.
        /// </summary>
        private float getPageWidthWithoutScroll()
        {
            return pageWidth - scoreDrawer.getScrollBarWidth();
        }

        /// <summary>
        /// For example, a 1400 px view at zoom 1.4 gives 1000, which is raised to 1300, while a
        /// 2100 px view gives 1500.
        /// </summary>
        private float calculatePageWidth()
        {
            float pageWidth = drawPerformer.getWidthView() / zoomLevel;
            if (pageWidth < MINIMUM_PAGE_WIDTH)
            {
                pageWidth = MINIMUM_PAGE_WIDTH;
            }
            return pageWidth;
        }

        public void loadShowableParts()
        {
            showableParts = dataReader.getShowableParts(score);
        }

        /// <summary>
        /// Maps an unzoomed point to a playback time and an editor cursor in two passes. The first
        /// pass finds the measure row whose vertical band contains y, and within it the column
        /// whose note centre is nearest to x. The second pass walks that measure's items in the
        /// editor's track to find the nearest note start on the cursor staff. The sum of the two
        /// times becomes the seek target. The method then updates the copy selection for the action
        /// and lets the editor edit.
        /// </summary>
        private void changeCursorPosition(float changeCurPosX, float changeCurPosY, int action)
        {
            CursorPosition curIndexMeasure = scoreEditor.getCursorPosition();
            scoreEditor.setChangeCurPosYSaved(changeCurPosX, changeCurPosY);
            double accumulatedDuration = 0;
            double nextInstant = -1;
            // Sentinel distance, larger than any on-screen gap, so the first candidate always
            // wins.
            float minXDist = 100000;
            // Measure 0 is the fallback when no column matches, and nextInstant then stays at -1.
            int indexMeasureCursor = 0;
            for(int indexMeasure = 0; indexMeasure < graphicsCalculator.getMeasureRepresentations().Count; indexMeasure++)
            {
                MeasureRepresentation measureRepresentation = graphicsCalculator.getMeasureRepresentations()[indexMeasure];
                if(measureRepresentation.getMeasures().Count > 0)
                {
                    scorepartwisePartMeasure measureStart = measureRepresentation.getMeasures()[0];
                    scorepartwisePartMeasure measureEnd = measureRepresentation.getMeasures()[measureRepresentation.getMeasures().Count - 1];
                    // The bottom of the row is the last measure's Y, plus its last staff offset,
                    // plus one staff length.
                    float yEnd = (float)(measureEnd.Y + measureEnd.Ystaffs[measureEnd.Ystaffs.Count - 1] + graphicsCalculator.getStaffLenght());
                    // The band is widened by one stem length above and below, so taps just outside
                    // the staves still hit the row.
                    if (changeCurPosY >= measureStart.Y - graphicsCalculator.getLENGHT_NOTES_VERTICAL_LINE()
                            && changeCurPosY <= yEnd + graphicsCalculator.getLENGHT_NOTES_VERTICAL_LINE())
                    {

                        for (int indexMeasureData = 0; indexMeasureData < measureRepresentation.getMeasureData().Count; indexMeasureData++)
                        {
                            List<object> measureData = measureRepresentation.getMeasureData()[indexMeasureData];
                            if (measureData.Count > 0)
                            {
                                note firstNote = null;
                                decimal firstNoteDefaultx = -1;
                                foreach (object o in measureData)
                                {
                                    if (o.GetType() == typeof(note))
                                    {
                                        note noteSelected = (note)o;
                                        // Keeps the smallest defaultx in the column. The -1
                                        // sentinel is replaced by the first note found.
                                        if (firstNoteDefaultx == -1)
                                        {
                                            firstNoteDefaultx = noteSelected.defaultx;
                                        }
                                        firstNoteDefaultx = Math.Min(firstNoteDefaultx, noteSelected.defaultx);
                                        firstNote = noteSelected;
                                    }
                                }
                                if(firstNoteDefaultx >= 0)
                                {
                                    // Note centre = measure X + leftmost note offset + half of
                                    // getNEGRA_WIDTH().
                                    float noteX = (float)(measureStart.X + (double)firstNoteDefaultx + graphicsCalculator.getNEGRA_WIDTH() / (float)2.0);
                                    float noteDist = Math.Abs(noteX - changeCurPosX);

                                    if (noteDist < minXDist)
                                    {
                                        minXDist = noteDist;
                                        nextInstant = accumulatedDuration;
                                        indexMeasureCursor = indexMeasure;
                                    }
                                }
                            }
                        }
                    }
                }
                // Added for every representation whether or not it matched, so nextInstant is the
                // start time of the chosen measure. For example, with durations 4, 4, 4 and index
                // 2 chosen, nextInstant is 8. The durations list must be at least as long as the
                // representations list.
                accumulatedDuration += graphicsCalculator.getDurationsMeasures()[indexMeasure];
            }
            // The editor turns the chosen measure index into a track, measure and staff position,
            // which must be validated before indexing the score.
            CursorPosition indexMeasureCurrent = scoreEditor.getCursorPosition(indexMeasureCursor);

            if (indexMeasureCurrent != null && indexMeasureCurrent.IndexTrack >= 0 && indexMeasureCurrent.IndexTrack < score.part.Length &&
                indexMeasureCurrent.IndexMeasure >= 0 && indexMeasureCurrent.IndexMeasure < score.part[indexMeasureCurrent.IndexTrack].measure.Length)
            {
                scorepartwisePartMeasure measure = score.part[indexMeasureCurrent.IndexTrack].measure[indexMeasureCurrent.IndexMeasure];
                double accumulatedDurationMeasureNote = 0;
                double nextInstantNote = 0;
                minXDist = 100000;
                if (measure.Items != null)
                {
                    for (int i = 0; i < measure.Items.Length; i++)
                    {
                        object o = measure.Items[i];
                        if (o.GetType() == typeof(note))
                        {
                            note noteSelected = (note)o;
                            // Chord members and grace notes are skipped because, in MusicXML, they
                            // do not advance time. A chord note shares the start of the note
                            // before it.
                            if (!noteSelected.hasChord() && !noteSelected.isGraceNote())
                            {
                                // Only notes on the cursor staff are candidates, but notes on
                                // every staff advance the running offset below.
                                if(noteSelected.getStaffN() == indexMeasureCurrent.Staff)
                                {
                                    decimal noteStart = noteSelected.defaultx;
                                    float noteX = (float)(measure.X + (double)noteStart + graphicsCalculator.getNEGRA_WIDTH() / 2.0);
                                    float noteDist = Math.Abs(noteX - changeCurPosX);

                                    if (noteDist < minXDist)
                                    {
                                        minXDist = noteDist;
                                        nextInstantNote = accumulatedDurationMeasureNote;
                                    }
                                }   
                                // Running offset in MusicXML terms: notes and forward move it
                                // ahead, backup moves it back. For example, note 2 and note 2 on
                                // staff 1, then backup 4, then a staff-2 note start at 0, 2 and 0.
                                if (noteSelected.getDuration().HasValue)
                                {
                                    accumulatedDurationMeasureNote += (double) noteSelected.getDuration().Value;
                                }
                            }
                        }
                        if (o.GetType() == typeof(backup))
                        {
                            backup b = (backup)o;
                            accumulatedDurationMeasureNote -= (double)b.duration;
                        }
                        if (o.GetType() == typeof(forward))
                        {
                            forward f = (forward)o;
                            accumulatedDurationMeasureNote += (double) f.duration;
                        }
                    }
                    // Adds the offset of the nearest note within the measure to the measure start
                    // from the first pass.
                    nextInstant += nextInstantNote;
                    // Seeks playback only when the editor's vertical miss distance is at most 32.5
                    // and x falls inside the chosen measure's horizontal span.
                    if (nextInstant >= 0 && scoreEditor.getYMinDist() <= 32.5 &&
                            changeCurPosX >= measure.X && changeCurPosX <= (measure.X + (float)measure.width) && score != null)
                    {
                        midiPlayer.moveTo(nextInstant, (int)graphicsCalculator.getDivisionsUsed(), graphicsCalculator.getTempos(), graphicsCalculator.getMeasuresPlayOrder(), graphicsCalculator.getDurationsMeasures(), score.playSpeed);
                    }

                    // After a down event, the play position is read again, mapped to a column, and
                    // pushed to the editor. The position is then fetched again so the selection
                    // uses the updated voice data.
                    if (action == ScoreEditor.ACTION_DOWN) {

                        updateCurrentPosition();
                        calculateCursorPosition();
                        updateEditorCurrentPosition();

                        indexMeasureCurrent = scoreEditor.getCursorPosition(indexMeasureCursor);
                        // A scroll-bar drag sets scrolled. The down event that follows it leaves
                        // the copy selection unchanged, and the flag is cleared here.
                        if(isOnEditorSettingsMode() && !scrolled)
                        {
                            // A tap outside the hit area resets all eight selection fields to -1.
                            if (scoreEditor.getYMinDist() > 32.5 || changeCurPosX < measure.X || changeCurPosX > (measure.X + (float)measure.width))
                            {
                                scoreDrawer.setMeasureCopyStart(-1);
                                scoreDrawer.setMeasureCopyEnd(-1);
                                scoreDrawer.setTrackStart(-1);
                                scoreDrawer.setStaffStart(-1);
                                scoreDrawer.setTrackEnd(-1);
                                scoreDrawer.setStaffEnd(-1);
                                scoreDrawer.setIndexNoteMeasureStart(-1);
                                scoreDrawer.setIndexNoteMeasureEnd(-1);
                            }
                            else
                            {
                                // A tap inside starts a one-measure, one-staff selection covering
                                // the first voice's note index range.
                                scoreDrawer.setMeasureCopyStart(indexMeasureCurrent.IndexMeasure);
                                scoreDrawer.setMeasureCopyEnd(indexMeasureCurrent.IndexMeasure);
                                scoreDrawer.setTrackStart(indexMeasureCurrent.IndexTrack);
                                scoreDrawer.setStaffStart(indexMeasureCurrent.Staff);
                                scoreDrawer.setTrackEnd(indexMeasureCurrent.IndexTrack);
                                scoreDrawer.setStaffEnd(indexMeasureCurrent.Staff);
                                if(indexMeasureCurrent.VoicePositions != null && indexMeasureCurrent.VoicePositions.Count > 0)
                                {
                                    scoreDrawer.setIndexNoteMeasureStart(indexMeasureCurrent.VoicePositions[0].StartIndexNote);
                                    scoreDrawer.setIndexNoteMeasureEnd(indexMeasureCurrent.VoicePositions[0].EndIndexNote);
                                }
                            }
                        }
                        scrolled = false;
                    }
                    else if (isOnEditorSettingsMode() && scoreDrawer.getMeasureCopyStart() >= 0 &&
                            changeCurPosX >= measure.X && changeCurPosX <= (measure.X + (float)measure.width))
                    {
                        // Extends an existing selection on move or up events in settings mode. The
                        // band runs from two line gaps above the measure to seven gaps below the
                        // cursor staff; Staff is used 1-based as an index into Ystaffs.
                        float yStartStaff = (float)measure.Y - graphicsCalculator.getSEPARATION_LINES_IN_STAFF() * 2;
                        float yEndStaff = (float)(measure.Y + measure.Ystaffs[indexMeasureCurrent.Staff - 1]) + graphicsCalculator.getSEPARATION_LINES_IN_STAFF() * 7;

                        // Extends only while the editor cursor measure read at entry equals the
                        // one now resolved.
                        if (changeCurPosY >= yStartStaff && changeCurPosY <= yEndStaff && curIndexMeasure.IndexMeasure == indexMeasureCurrent.IndexMeasure)
                        {
                            scoreDrawer.setMeasureCopyEnd(indexMeasureCurrent.IndexMeasure);

                            // Track and staff are extended only when the measure range does not
                            // cross a line break. Across rows only the end measure moves.
                            if (!containNewLine())
                            {
                                scoreDrawer.setTrackEnd(indexMeasureCurrent.IndexTrack);
                                if(indexMeasureCurrent.IndexTrack < scoreDrawer.getTrackStart())
                                {
                                    // Moving to a track above the start track also moves the start
                                    // staff to the new staff.
                                    scoreDrawer.setStaffStart(indexMeasureCurrent.Staff);
                                } 
                                scoreDrawer.setTrackStart(Math.Min(indexMeasureCurrent.IndexTrack, scoreDrawer.getTrackStart()));
                                scoreDrawer.setStaffEnd(indexMeasureCurrent.Staff);
                                // Within a single track, the start staff is kept as the smaller of
                                // the two staves, so the range runs top-down.
                                if(scoreDrawer.getTrackEnd() == scoreDrawer.getTrackStart())
                                {
                                
                                    scoreDrawer.setStaffStart(Math.Min(scoreDrawer.getStaffStart(), scoreDrawer.getStaffEnd()));
                                }
                            }

                            if(indexMeasureCurrent.VoicePositions != null && indexMeasureCurrent.VoicePositions.Count > 0)
                            {
                                scoreDrawer.setIndexNoteMeasureEnd(indexMeasureCurrent.VoicePositions[0].EndIndexNote);
                            }
                        }
                    }
                    // Editing runs for every action while the editor submenu is open, after the
                    // cursor and selection are settled.
                    if(submenuIndex == ScoreScreen.EDITOR_INDEX)
                    {
                        scoreEditor.editMusicData(action);
                    }
                    scoreScreen.showPercussionButtons();
                }
            }

        }

        /// <summary>
        /// Scans measures after the selection start up to its end, in the start track. It returns
        /// false when end ≤ start. Both indices must lie within that part's measures.
        /// </summary>
        private bool containNewLine()
        {
            scorepartwisePart part = score.part[scoreDrawer.getTrackStart()];
            for(int i = scoreDrawer.getMeasureCopyStart() + 1; i <= scoreDrawer.getMeasureCopyEnd(); i++)
            {
                scorepartwisePartMeasure measure = part.measure[i];
                if (measure.NewLine)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Maps curPlayPosition to a measure representation and a column. It also updates xCursor,
        /// noteDuration, playedNotes and the next and previous seek times. It does nothing until a
        /// layout exists.
        /// </summary>
        private void calculateCursorPosition()
        {
            if (graphicsCalculator.getMeasureRepresentations().Count > 0)
            {
                double accumulatedDuration = 0;
                double nextInstant = 0;
                indexMeasure = 0;
                // Stops at the first measure whose end time exceeds the position, and past the end
                // it stays on the last measure. For example, with durations 4, 4, 4 and position
                // 5, it picks index 1, with accumulatedDuration 4 and nextInstant 8.
                for (int i1 = 0; i1 < graphicsCalculator.getMeasureRepresentations().Count; i1++)
                {
                    indexMeasure = i1;
                    accumulatedDuration = nextInstant;
                    nextInstant = accumulatedDuration + graphicsCalculator.getDurationsMeasures()[i1];
                    if (nextInstant > curPlayPosition)
                    {
                        break;
                    }
                }

                MeasureRepresentation measureRepresentation1 = graphicsCalculator.getMeasureRepresentations()[indexMeasure];
                if (measureRepresentation1.getMeasureData().Count > 0)
                {
                    nextInstantDuration = nextInstant;
                    // Keeps the last column starting at or before the position whose first item is
                    // a non-grace note. The first later column supplies nextInstantDuration, and
                    // if none is later, the measure end stays the target.
                    for (int i2 = 0; i2 < measureRepresentation1.getMeasureData().Count; i2++)
                    {
                        if (curPlayPosition >= accumulatedDuration + measureRepresentation1.getDuracionesAcumuladas()[i2])
                        {
                            List<object> measureData = measureRepresentation1.getMeasureData()[i2];
                            if (measureData.Count > 0)
                            {
                                object o = measureData[0];
                                if (o.GetType() == typeof(note))
                                {
                                    note firstNote = (note)o;
                                    if (!firstNote.isGraceNote())
                                    {
                                        indexMeasureRepresentationData = i2;
                                    }
                                }
                            }
                        }
                        else
                        {
                            nextInstantDuration = accumulatedDuration + measureRepresentation1.getDuracionesAcumuladas()[i2];
                            break;
                        }
                    }
                    if(indexMeasureRepresentationData < measureRepresentation1.getDuracionesAcumuladas().Count)
                    {
                        // Set just before the column start, so moveToPrevious lands in the
                        // preceding column. For example, a column start of 4 gives 3.95, which
                        // moveToPrevious truncates to 3.
                        previousInstantDuration = accumulatedDuration + measureRepresentation1.getDuracionesAcumuladas()[indexMeasureRepresentationData] - 0.05f;
                    }
                    if (indexMeasureRepresentationData < measureRepresentation1.getMeasureData().Count)
                    {
                        List<object> obs = measureRepresentation1.getMeasureData()[indexMeasureRepresentationData];
                        playedNotes = new List<note>();
                        if (obs.Count > 0)
                        {
                            // xCursor becomes the leftmost note offset in the column, and
                            // noteDuration the duration of the first note found.
                            decimal firstNoteDefaultx = -1;
                            noteDuration = 0;
                            foreach (object o in obs)
                            {
                                if (o.GetType() == typeof(note))
                                {
                                    note noteSelected = (note)o;
                                    if (!noteSelected.isRest() && !noteSelected.isGraceNote() && noteSelected.getPitch() != null)
                                    {
                                        playedNotes.Add(noteSelected);
                                    }
                                    if (firstNoteDefaultx == -1)
                                    {
                                        firstNoteDefaultx = noteSelected.defaultx;
                                        if (noteSelected.getDuration().HasValue)
                                        {
                                            noteDuration = noteSelected.getDuration().Value;
                                        }
                                    }
                                    firstNoteDefaultx = Math.Min(firstNoteDefaultx, noteSelected.defaultx);
                                }
                            }
                            xCursor = firstNoteDefaultx;
                        }
                        // Collapses entries that compare equal with ==, keeping the one whose
                        // getString() is 0 or more.
                        for(int i = 0; i < playedNotes.Count; i++)
                        {
                            for(int j = i + 1; j < playedNotes.Count; j++)
                            {
                                if(playedNotes[i] == playedNotes[j])
                                {
                                    if(playedNotes[j].getString() >= 0)
                                    {
                                        playedNotes[i] = playedNotes[j];
                                    }
                                    playedNotes.RemoveAt(j);
                                    j--;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Holds the value last set by calculateCursorPosition or updateNoteDuration.
        /// </summary>
        public decimal getSelectedDuration()
        {
            return noteDuration;
        }

        public bool isOnEditorSettingsMode()
        {
            if (submenuIndex == ScoreScreen.EDITOR_INDEX &&
                getToolIndex() == ScoreEditor.SCORE_SETTINGS_INDEX)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gives the editor the column and measure computed by the last calculateCursorPosition.
        /// </summary>
        private void updateEditorCurrentPosition()
        {
            scoreEditor.setColumnMeasureRep(indexMeasureRepresentationData);
            scoreEditor.setIndexCurMeasure(indexMeasure);
        }

        /// <summary>
        /// Reads the duration of the last non-chord, non-grace note in the cursor voice's index
        /// range. It then converts that duration into a figure index and a dot count for the
        /// editor. If no note qualifies, the previous noteDuration is used. The cursor's
        /// IndexMeasure must be valid for the track.
        /// </summary>
        public void updateNoteDuration()
        {
            CursorPosition cursorPos = scoreEditor.getCursorPosition();
            if (cursorPos != null && cursorPos.IndexTrack < score.part.Length)
            {
                scorepartwisePartMeasure measure = score.part[cursorPos.IndexTrack].measure[cursorPos.IndexMeasure];
                if (measure.Items != null)
                {
                    int indexVoice = scoreEditor.getVoiceIndex(cursorPos);

                    if (cursorPos.VoicePositions != null && indexVoice < cursorPos.VoicePositions.Count)
                    {
                        for (int i = cursorPos.VoicePositions[indexVoice].StartIndexNote; i < cursorPos.VoicePositions[indexVoice].EndIndexNote && i < measure.Items.Length; i++)
                        {
                            object o = measure.Items[i];
                            if (o.GetType() == typeof(note))
                            {
                                note noteSelected = (note)o;
                                if (!noteSelected.hasChord() && !noteSelected.isGraceNote())
                                {
                                    if (noteSelected.getDuration().HasValue)
                                    {
                                        noteDuration = dataWriter.getDurationTimeModification(noteSelected);
                                    }
                                }
                            }
                        }
                    }
                }


                // Starting from 30 at index 8, the value doubles and the index drops while the
                // double still fits. For example, 180 passes 60 (7) and 120 (6) and stops before
                // 240.
                int figureIndex = 8;
                int rythmFigureDur = 30;
                while ((decimal)(rythmFigureDur * 2) <= noteDuration)
                {
                    rythmFigureDur = rythmFigureDur * 2;
                    figureIndex--;
                }
                // The dot count is -1, 0 or 1. 120 gives -1, 180 gives 0 because 120 + 60 fits,
                // and 210 gives 1 because 180 + 30 also fits.
                int dots = -1;
                int auxDuration = rythmFigureDur / 2;
                if ((decimal)(rythmFigureDur + auxDuration) <= noteDuration)
                {
                    rythmFigureDur = rythmFigureDur + auxDuration;
                    dots = dots + 1;
                    auxDuration = auxDuration / 2;
                    if ((decimal)(rythmFigureDur + auxDuration) <= noteDuration)
                    {
                        dots = dots + 1;
                    }
                }

                scoreEditor.setFigureSelected(figureIndex);

                scoreEditor.setDotSelected(dots);

                scoreScreen.updateNoteDuration();
            }
        }
        
        /// <summary>
        /// Requires midiPlayer once a score is loaded. Turning updateCursor into
        /// updateVerticalScroll delays the scroll-to-cursor until drawCursor on the same frame.
        /// </summary>
        private void updateCurrentPosition()
        {
            if (score != null)
            {
                curPlayPosition = midiPlayer.getCurrentPosition((int) graphicsCalculator.getDivisionsUsed(), graphicsCalculator.getTempos(), graphicsCalculator.getMeasuresPlayOrder(),
                        graphicsCalculator.getDurationsMeasures(), score.playSpeed);
                if (updateCursor)
                {
                    updateVerticalScroll = true;
                    updateCursor = false;
                }
            }
        }

        public void scaleDisplay()
        {
            drawPerformer.scaleDisplay(zoomLevel);
        }

        public void drawFrame(bool drawAllScore)
        {
            if (score != null)
            {
                scoreDrawer.drawScore(score, showableParts, drawAllScore, zoomLevel, pageWidth);
            }
        }

        /// <summary>
        /// Recomputes the cursor every frame so it follows playback. It scrolls to the cursor while
        /// playing with autoscroll on, or once after a seek. The drawer's returned height is the
        /// vertical target, and it stays 0 when the cursor is hidden.
        /// </summary>
        public void drawCursor()
        {
            calculateCursorPosition();
            updateEditorCurrentPosition();
            float height = 0;
            if (drawcursor)
            {
                height = (float)scoreDrawer.drawCursor(xCursor, indexMeasure);
            }
            if (midiPlayer.isPlaying() && autoscroll || updateVerticalScroll)
            {
                MeasureRepresentation measureRepresentation = graphicsCalculator.getMeasureRepresentations()[indexMeasure];
                scorepartwisePartMeasure measureStart = measureRepresentation.getMeasures()[0];
                updateVerticalScrollSpeed((float)measureStart.X + (float)xCursor, height);
                updateVerticalScroll = false;
            }
        }

        /// <summary>
        /// Runs vertical and horizontal scrolling the same way. With a target, the speed eases as
        /// remaining / 10, and the target is dropped once the step is under 1 px. Without a target,
        /// the speed decays by 2 per frame and stops below 3. For example, a speed of 9 moves 7, 5,
        /// 3 and 1.
        /// </summary>
        private void moveScroll()
        {
            bool reset_scroll_mov_y = false;
            if (expectedYScroll >= 0)
            {
                speed_scrollY = (expectedYScroll - drawPerformer.getScrollYPos()) / SPEED_SCROLL;
            }
            else
            {
                if (Math.Abs(speed_scrollY) >= 3)
                {
                    speed_scrollY = speed_scrollY - 2 * Math.Sign(speed_scrollY);
                }
                else
                {
                    reset_scroll_mov_y = true;
                }
            }
            if (Math.Abs(speed_scrollY) < 1)
            {
                reset_scroll_mov_y = true;
            }
            if (reset_scroll_mov_y)
            {
                resetScrollMoveCountersY();
            }

            bool reset_scroll_mov_x = false;
            if (expectedXScroll >= 0)
            {
                speed_scrollX = (expectedXScroll - drawPerformer.getScrollXPos()) / SPEED_SCROLL;
            }
            else
            {
                if (Math.Abs(speed_scrollX) >= 3)
                {
                    speed_scrollX = speed_scrollX - 2 * Math.Sign(speed_scrollX);
                }
                else
                {
                    reset_scroll_mov_x = true;
                }
            }
            if (Math.Abs(speed_scrollX) < 1)
            {
                reset_scroll_mov_x = true;
            }
            if (reset_scroll_mov_x)
            {
                resetScrollMoveCountersX();
            }
            if (speed_scrollY != 0 || speed_scrollX != 0)
            {
                // The result tells which axis was clamped: 1 stops vertical motion, 2 stops
                // horizontal. When both clamp, 2 is returned.
                int result = performScrollMove((int)(drawPerformer.getScrollXPos() + speed_scrollX), (int)(drawPerformer.getScrollYPos() + speed_scrollY));
                if (result == 1)
                {
                    resetScrollMoveCountersY();
                }
                if(result == 2)
                {
                    resetScrollMoveCountersX();
                }
            }

            // A one-shot absolute scroll from a zoom recentre, a first load or the scroll bar. An
            // unset axis keeps its current position.
            if (scrollX != -1 || scrollY != -1)
            {
                performScrollMove(scrollX != -1 ? scrollX : (float)drawPerformer.getScrollXPos(), scrollY != -1 ? scrollY : (float)drawPerformer.getScrollYPos());
                scrollY = -1;
                scrollX = -1;
            }
        }

        /// <summary>
        /// Clamps y to [0, score height − view] and x to [0, max(widest measure, page width) × zoom
        /// − view]. When the content is smaller than the view, the upper bound is negative and the
        /// second check sets 0.
        /// </summary>
        private int performScrollMove(float scrollx, float scrolly)
        {
            int resetX_Y = 0;
            if (scrolly > getScoreHeight() - drawPerformer.getHeightView())
            {
                scrolly = (float)(getScoreHeight() - drawPerformer.getHeightView());
                resetX_Y = 1;
            }
            if (scrolly < 0)
            {
                scrolly = 0;
                resetX_Y = 1;
            }

            float maxMeasureWidthZoomed = scoreDrawer.getMaxMeasureWidth() * zoomLevel;
            float maxWidth = Math.Max(maxMeasureWidthZoomed, (float) getScoreWidth());

            if (scrollx > maxWidth - drawPerformer.getWidthView())
            {
                scrollx = (float)(maxWidth - drawPerformer.getWidthView());
                resetX_Y =2;
            }
            if (scrollx < 0)
            {
                scrollx = 0;
                resetX_Y = 2;
            }

            drawPerformer.scrollToPos(scrollx, scrolly);
            return resetX_Y;
        }

        /// <summary>
        /// Stops horizontal motion and drops its target. The vertical counterpart below does the
        /// same for y.
        /// </summary>
        private void resetScrollMoveCountersX()
        {
            speed_scrollX = 0;
            expectedXScroll = -1;
        }

        private void resetScrollMoveCountersY()
        {
            speed_scrollY = 0;
            expectedYScroll = -1;
        }

        /// <summary>
        /// Sets scroll targets from unzoomed cursor coordinates. Vertically it leaves four
        /// staff-line gaps above the cursor. Horizontally it is centred using half the view width,
        /// and never goes below 0.
        /// </summary>
        private void updateVerticalScrollSpeed(float xCursor, float yCursor)
        {
            // For example, a cursor y of 300 at zoom 2 with a separation of 10 gives 560. A
            // negative result counts as "no target" in moveScroll, which then only coasts.
            expectedYScroll =  (float) (yCursor * zoomLevel -
                    (graphicsCalculator.getSEPARATION_LINES_IN_STAFF() * 4));
            expectedXScroll = (float)(xCursor * zoomLevel  - (drawPerformer.getWidthView() / 2.0));
            if (expectedXScroll < 0){
                expectedXScroll = 0;
            }
        }

        /// <summary>
        /// Pinch zoom. A change of more than 5 px in finger distance since the last event nudges
        /// the requested zoom by 0.02, clamped to [0.4, 3.2]. Any exception raised inside the try
        /// block is caught and ignored.
        /// </summary>
        public void actionZoom(float x0, float y0, float x1, float y1)
        {
            try
            {
                float ax = x0 - x1;
                float ay = y0 - y1;

                int radio = (int)(Math.Sqrt(ax * ax + ay * ay));
                if (radio_anterior > -1)
                {
                    if (radio - radio_anterior > 5)
                    {
                        changeZoomLevelTo = changeZoomLevelTo + 0.02f;
                    }
                    if (radio - radio_anterior < -5)
                    {
                        changeZoomLevelTo = changeZoomLevelTo - 0.02f;
                    }

                    changeZoomLevelTo = Math.Min(changeZoomLevelTo, MAXIMUN_ZOOM_LEVEL);
                    changeZoomLevelTo = Math.Max(changeZoomLevelTo, MINIMUM_ZOOM_LEVEL);
                }
                radio_anterior = radio;
                moved = true;
            }
            catch (Exception)
            {
            }

            // Resets the drag anchors so a pinch does not turn into a scroll, and sets zoomed so
            // the matching up event queues no tap.
            Touch_x_anterior = -1;
            Touch_y_anterior = -1;
            zoomed = true;
            scoreDrawer.setDrawLineAddNote(-1, -1);
        }

        /// <summary>
        /// Queues the tap in unzoomed score coordinates. For example, scroll 200 plus x 100 at zoom
        /// 2 gives 150. The add-note guide gets view-relative coordinates without scroll.
        /// </summary>
        public void onActionDown(float x, float y)
        {
            zoomed = false;
            moved = false;

            scoreDrawer.setDrawLineAddNote(x / zoomLevel, y / zoomLevel);
            scoreEditor.calculateYTouchEditor(true);

            changeCurPosXDown = (drawPerformer.getScrollXPos() + x) / zoomLevel;
            changeCurPosYDown = (drawPerformer.getScrollYPos() + y) / zoomLevel;
        }

        /// <summary>
        /// Drag scrolling is skipped in editor modes, with the settings tool, and while a note's
        /// pitch is being dragged. Every move event is still queued for prepareFrame.
        /// </summary>
        public void onActionMove(float x, float y)
        {
            bool movPitch = false;
            if (!zoomed)
            {
                scoreDrawer.setDrawLineAddNote(x / zoomLevel, y / zoomLevel);

                movPitch = scoreEditor.movePitchSelectedNote();
            }

            if (!isOnEditorMode() && scoreEditor.getToolIndex() != ScoreEditor.SCORE_SETTINGS_INDEX && !movPitch)
            {
                if (Touch_y_anterior != -1)
                {
                    // The finger delta is rounded toward zero to a multiple of 3, because C# %
                    // keeps the sign. For example, 8 gives 6 and -8 gives -6.
                    speed_scrollY = (int)(Touch_y_anterior - y - (Touch_y_anterior - y) % 3);
                    expectedYScroll = -1;
                    if (Math.Abs(Touch_y_anterior - y) > 3)
                    {
                        moved = true;
                    }
                }
                Touch_y_anterior = y;

                if (Touch_x_anterior != -1)
                {
                    speed_scrollX = (int)(Touch_x_anterior - x - (Touch_x_anterior - x) % 3);
                    expectedXScroll = -1;
                    if (Math.Abs(Touch_x_anterior - x) > 3)
                    {
                        moved = true ;
                    }
                }
                Touch_x_anterior = x;
            }

            this.x = x;
            this.y = y;

            changeCurPosXMove = getXPos(x);
            changeCurPosYMove = getYPos(y);
        }

        private float getXPos(float x)
        {
            return (drawPerformer.getScrollXPos() + x) / zoomLevel;
        }

        private float getYPos(float y)
        {
            return (drawPerformer.getScrollYPos() + y) / zoomLevel;
        }

        /// <summary>
        /// Ends the gesture and passes the stored tempo values to the editor. The release is queued
        /// as a tap only if no pinch happened during the gesture.
        /// </summary>
        public void onActionUp(float x, float y)
        {
            Touch_x_anterior = -1;
            Touch_y_anterior = -1;

            radio_anterior = -1;

            scoreEditor.setTempoValue(tempo);
            scoreEditor.setWordsTempo(wordsTempo);

            if (!zoomed)
            {
                changeCurPosXUp = (drawPerformer.getScrollXPos() + x) / zoomLevel;
                changeCurPosYUp = (drawPerformer.getScrollYPos() + y) / zoomLevel;
            }
            scoreDrawer.setDrawLineAddNote(1, -1);
            zoomed = false;
            moved = false;
        }

        /// <summary>
        /// Scroll-bar drag: stops any eased or coasting motion, and sets a one-shot scrollY from
        /// the drawer's mapping of the bar position.
        /// </summary>
        public void onActionScroll(float x, float y)
        {
            scrolled = true;
            resetScrollMoveCountersX();
            resetScrollMoveCountersY();
            scrollY = scoreDrawer.moveScoreAcordingScrollBar(y);
        }

        private void switchShowAll()
        {
            // Adopts the value requested through setSwitchShowAll and asks the loader to change
            // part visibility on the score. prepareFrame then re-queues the score.
            showAll = newSwitchAll;
            if (showAll){
                musicXMLoader.showAllParts(score);
            } else
            {
                musicXMLoader.updateShowParts(score);
            }
        }

        public void moveToStart()
        {
            midiPlayer.moveToStart();
		    // Each seek sets updateCursor, so the view scrolls to the new cursor once, even when
		    // autoscroll is off.
		    updateCursor = true;
        }

        public void moveToEnd()
        {
            if (score != null){
                midiPlayer.moveToEnd(graphicsCalculator.getDurationsMeasures(), (int) graphicsCalculator.getDivisionsUsed(), graphicsCalculator.getTempos(),
                        graphicsCalculator.getMeasuresPlayOrder(), graphicsCalculator.getDurationsMeasures(), score.playSpeed);
            }
		    updateCursor = true;
        }

        public void moveToNext()
        {
            if (score != null){
                // The target time is truncated to an integer before seeking.
                midiPlayer.moveTo((int) nextInstantDuration, (int) graphicsCalculator.getDivisionsUsed(), graphicsCalculator.getTempos(),
                        graphicsCalculator.getMeasuresPlayOrder(), graphicsCalculator.getDurationsMeasures(), score.playSpeed);
            }
		    updateCursor = true;
        }

        public void moveToPrevious()
        {
            if (score != null) {
                midiPlayer.moveTo((int) previousInstantDuration, (int) graphicsCalculator.getDivisionsUsed(), graphicsCalculator.getTempos(),
                        graphicsCalculator.getMeasuresPlayOrder(), graphicsCalculator.getDurationsMeasures(), score.playSpeed);
            }
		    updateCursor = true;
        }

        /// <summary>
        /// Jumps to the origin immediately, stops any scroll animation, and rewinds playback.
        /// </summary>
        public void resetScroll()
        {
            drawPerformer.scrollToPos(0, 0);
            resetScrollMoveCountersX();
            resetScrollMoveCountersY();
            moveToStart();
        }

        /// <summary>
        /// True for the note tool with a mode set, or for the alteration or lines tools. In these
        /// modes onActionMove does not scroll.
        /// </summary>
        public bool isOnEditorMode()
        {
            if (submenuIndex == ScoreScreen.EDITOR_INDEX )
            {
                if (scoreEditor.getToolIndex() == ScoreEditor.ADD_ERASE_NOTE_INDEX && scoreEditor.getEditorMode() >= 0)
                {
                    return true;
                }
                if (scoreEditor.getToolIndex() == ScoreEditor.ALTERATION_INDEX)
                {
                    return true;
                }
                if (scoreEditor.getToolIndex() == ScoreEditor.LINES_INDEX)
                {
                    return true;
                }
            }
            return false;
        }

        public bool isOnLinesMode()
        {
            if (submenuIndex == ScoreScreen.EDITOR_INDEX && scoreEditor.getToolIndex() == ScoreEditor.LINES_INDEX)
            {
                return true;
            }
            return false;
        }

        public bool isOnSettingsMode()
        {
            if (submenuIndex == ScoreScreen.EDITOR_INDEX && scoreEditor.getToolIndex()  == ScoreEditor.SCORE_SETTINGS_INDEX)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only records the request. prepareFrame applies it when a score is loaded.
        /// </summary>
        public void setSwitchShowAll(bool switchShowAll)
        {
            switchShowAll1 = true;
            newSwitchAll = switchShowAll;
        }

        /// <summary>
        /// Carries the playback position from the previous player to the new one before the swap,
        /// then reads the position if a score is loaded.
        /// </summary>
        public void setMidiPlayer(MidiPlayer midiPlayer) 
        {
            if (this.midiPlayer != null)
            {
                midiPlayer.setCurrentPosition(this.midiPlayer.getCurrentPos());
            }
		    this.midiPlayer = midiPlayer;
            updateCurrentPosition();
        }

        public void setMidiPlayerInstant(MidiPlayer midiPlayerInstant)
        {
            scoreEditor.setMidiPlayerInstant(midiPlayerInstant);
        }

        /// <summary>
        /// Expects unzoomed score coordinates, the same units onActionDown produces.
        /// </summary>
        public void setCursorPositionDown(float changeCurPosXDown, float changeCurPosYDown)
        {
            this.changeCurPosXDown = changeCurPosXDown;
            this.changeCurPosYDown = changeCurPosYDown;
        }

        public ScoreDrawer getScoreDrawer()
        {
            return scoreDrawer;
        }

        public ScoreEditor getScoreEditor()
        {
            return scoreEditor;
        }

        /// <summary>
        /// Score height in zoomed pixels, used as the vertical scroll limit.
        /// </summary>
        public double getScoreHeight()
        {
            return graphicsCalculator.getScoreHeight() * zoomLevel;
        }

        public double getScoreWidth()
        {
            return pageWidth * zoomLevel;
        }

        public List<double> getDursMeasures()
        {
            return graphicsCalculator.getDurationsMeasures();
        }

        public List<direction> getTempos()
        {
            return graphicsCalculator.getTempos();
        }

        public List<time> getTimes()
        {
            return graphicsCalculator.getTimes();
        }

        public List<int> getMeasuresPlayOrder()
        {
            return graphicsCalculator.getMeasuresPlayOrder();
        }

        public List<int> getMeasureNumberTimes()
        {
            return graphicsCalculator.getMeasureNumberTimes();
        }

        public int getIndexMeasure()
        {
            return indexMeasure;
        }

        /// <summary>
        /// Target in zoomed pixels. -1 means no target.
        /// </summary>
        public void setExpectedYScroll(float expectedYScroll)
        {
            this.expectedYScroll = expectedYScroll;
        }

        public float getExpectedYScroll()
        {
            return expectedYScroll;
        }

        public void setspeed_scrollY(double speed_scrollY)
        {
            this.speed_scrollY = speed_scrollY;
        }

        public void switchDrawcursor()
        {
            drawcursor = !drawcursor;
        }

        public bool isDrawcursor()
        {
            return drawcursor;
        }

        public void switchAutoScroll()
        {
            autoscroll = !autoscroll;
        }

        public bool isAutoscroll()
        {
            return autoscroll;
        }

        public bool isSwitchToAll()
        {
            return switchShowAll1;
        }

        /// <summary>
        /// Has a lasting effect only while no score is loaded, because prepareFrame recomputes
        /// pageWidth every frame afterwards.
        /// </summary>
        public void setPageWidth(float pageWidth)
        {
            this.pageWidth = pageWidth;
        }

        public float getPageWidth()
        {
            return pageWidth;
        }

        public  float getMAXIMUN_ZOOM_LEVEL()
        {
            return  MAXIMUN_ZOOM_LEVEL;
        }

        public float getMINIMUN_ZOOM_LEVEL()
        {
            return  MINIMUM_ZOOM_LEVEL;
        }

        public DrawPerformerPlatforms getDrawPerformer()
        {
            return drawPerformer;
        }

        public float getZoomLevel()
        {
            return zoomLevel;
        }

        public int getPageCount()
        {
            return graphicsCalculator.getPageCount();
        }

        public float getPageHeight()
        {
            return pageHeight;
        }

        /// <summary>
        /// Deferred to the next prepareFrame, which lays the score out again and recentres the
        /// scroll. The value is not clamped here.
        /// </summary>
        public void setZoomLevel(float zoomLevel)
        {
            changeZoomLevelTo = zoomLevel;
        }

        public MidiPlayer getMidiPlayer()
        {
            return midiPlayer;
        }

        public bool isShowAll()
        {
            return showAll;
        }

        public void setShowAll(bool showAll)
        {
            this.showAll = showAll;
        }

        /// <summary>
        /// Ignored when score is null. It acts on the score passed in, not the loaded one.
        /// </summary>
        public void setPlayMode(scorepartwise score, int newPlayOption)
        {
            if (score != null)
            {
                playOption = newPlayOption;
                musicXMLoader.setPlayMode(score, playOption);
            }
        }

        public scorepartwise getScore()
        {
            return score;
        }

        /// <summary>
        /// The swap waits for the next frame with no queued down event.
        /// </summary>
        public void setScore(scorepartwise pendingScore)
        {
            this.pendingScore = pendingScore;
        }

        /// <summary>
        /// A new list is created on each recompute, so a reference held by a caller keeps the old
        /// contents.
        /// </summary>
        public List<note> getPlayedNotes()
        {
            return playedNotes;
        }

        public MusicXMLGraphicsCalculator getGraphicsCalculator()
        {
            return graphicsCalculator;
        }

        public int getOutputMode()
        {
            return outputMode;
        }

        public void setOutputMode(int outputMode)
        {
            this.outputMode = outputMode;
        }

        public List<scorepartwisePart> getShowableParts() 
        {
            return showableParts;
        }

        public bool isUsePageDividers()
        {
            return usePageDividers;
        }

        public void setToolIndex(int toolIndex)
        {
            scoreEditor.setToolIndex(toolIndex);
        }

        public int getToolIndex()
        {
            return scoreEditor.getToolIndex();
        }

        public void setSubmenuIndex(int submenuIndex)
        {
            this.submenuIndex = submenuIndex;
        }

        public int getSubmenuIndex()
        {
            return submenuIndex;
        }

        public ScoreScreen getScoreScreen()
        {
            return scoreScreen;
        }

        public  void setTempo(int tempo) 
        {
            this.tempo = tempo;
        }

        public void setWordsTempo(string wordsTempo) 
        {
            this.wordsTempo = wordsTempo;
        }

        public void setFret(int fret)
        {
            this.fret = fret;
        }

        public int getFret()
        {
            return this.fret;
        }

        /// <summary>
        /// Takes effect only together with setPlayScoreInstant, on the frame after a score swap.
        /// </summary>
        public void setMoveToNextNote(bool moveToNextNote)
        {
            this.moveToNextNote = moveToNextNote;
        }

        public void setPlayScoreInstant(bool playScoreInstant)
        {
            this.playScoreInstant = playScoreInstant;
        }
    }
}
