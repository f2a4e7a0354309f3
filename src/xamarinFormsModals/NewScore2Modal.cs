/*
 * Runs the second step of new-score creation, a page where the user drags instruments from a
 * preset list on the left into an ordered list on the right. All of it is drawn and hit-tested on
 * one SkiaSharp canvas. The paint handler lays out both lists, eases the selected entries toward
 * their slots and records the content heights and scroll-bar sizes. The touch handler reads those
 * values to start drags, scroll and drop. A repeating redraw timer keeps the animation going, and
 * "Done" writes the chosen parts into the score before replacing this page with the next step.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using System.IO;
using WelteRix.sf2.soundfontFormat.samples;
using SkiaSharp;
using System.Reflection;
using WelteRix.utilities;
using SkiaSharp.Views.Forms;
using WelteRix.musicxmlUtilities;
using static Plugin.InAppBilling.CrossInAppBilling;
using System.Security.Cryptography;
using LocalizationDemo;

namespace WelteRix.xamarinFormsModals
{
    public class NewScore2Modal : ContentPage
    {
        /// <summary>
        /// MusicXML document being built; addInstrumentsToScore replaces its part list and parts,
        /// and it is handed on to the next and previous pages.
        /// </summary>
        private scorepartwise? score;
        private SoundfontManager soundManager;


        /// <summary>
        /// Grab offset of the dragged row, set on press and subtracted from the touch point so the
        /// dragged row stays under the finger where it was picked up.
        /// </summary>
        private float xOffsetInstrumentSelected;
        private float yOffsetInstrumentSelected;



        /// <summary>
        /// Canvas size in drawing units (after scaling), refreshed on each paint and used by touch
        /// hit-testing, so touches before the first paint see zeros.
        /// </summary>
        private float widthView;
        private float heightView;
        private LocalizationDemo.TranslateExtension translateExt = new TranslateExtension();

        private float xTouch;
        private float yTouch;


        /// <summary>
        /// X of the "x" remove marker, set while drawing the selected list and read when a press
        /// hit-tests that marker.
        /// </summary>
        private float xClosePosition;

        /// <summary>
        /// Scroll offset of the left list, in content units; the scroll-bar thumb sits at
        /// yScrollInstruments * heightView / yMax.
        /// </summary>
        private float yScrollInstruments;
        /// <summary>
        /// Total content height of the left list (rows plus two header rows), recomputed on each
        /// paint.
        /// </summary>
        private float yMax;
        private float lengthScrollBar;
        /// <summary>
        /// True while a press that began in the left scroll strip is held.
        /// </summary>
        private bool touchedScroll1;

        private float yScrollInstrumentsSelected;
        private float yMaxSelected;
        private float lengthScrollBarSelected;
        private bool touchedScroll1Selected;
        private MusicXMLDataReader musicXMLDataReader = new MusicXMLDataReader();
        private MusicXMLDataWriter musicXMLDataWriter = new MusicXMLDataWriter();


        Color COLOR_LIST = new Color(1, 1, 1, 50.0 / 255.0);

        private List<PresetInstrument> instrumentsList = new List<PresetInstrument>();

        /// <summary>
        /// Indices into instrumentsList in score order, kept parallel to
        /// instrumentsSelectedPosition: every insert, remove or reorder touches both lists at the
        /// same index.
        /// </summary>
        private List<int> instrumentsSelected = new List<int>();
        private List<PointF> instrumentsSelectedPosition = new List<PointF>();
        /// <summary>
        /// Row of the left list being dragged, or -1 when none; instrumentSelectedIndex does the
        /// same for the right list.
        /// </summary>
        private int instrumentIndex = -1;
        private int instrumentSelectedIndex = -1;


        /// <summary>
        /// Row width in drawing units; reset on each paint to half the view width, so the two lists
        /// each take one half.
        /// </summary>
        private float widthInstrument = 270;
        private float heightInstrument = 30;

        /// <summary>
        /// Width of the scroll strips at the left and right edges of the canvas.
        /// </summary>
        private float WScroll = 20;

        private int maxWordsInstrumentSize;

        /// <summary>
        /// Grab offset inside the left scroll thumb; -1 means the thumb itself is not held, so
        /// Moved events do not drag it.
        /// </summary>
        private float yInstrumentOffset = -1;
        private float yInstrumentOffsetSelected = -1;

        private StackLayout lyHorizontal;

        SKTypeface sKTypeface0;
        SKTypeface sKTypeface0Bold;
        private SKPaint paint = new SKPaint();

        /// <summary>
        /// Canvas-pixels-per-drawing-unit factor from the last paint; touch points are divided by
        /// it to match drawing coordinates.
        /// </summary>
        private float scale = 1;
        /// <summary>
        /// Set once "Done" has started navigation, so repeated taps do not push the next page more
        /// than once.
        /// </summary>
        private bool nextPressed;

        /// <summary>
        /// Previous touch point for list swiping; -1 marks that no earlier point exists yet.
        /// </summary>
        private float xPrevious = -1;
        private float yPrevious = -1;

        private SKCanvasView redrawView;
        /// <summary>
        /// Incremented to cancel redraw timers: a running timer stops once its captured value no
        /// longer matches.
        /// </summary>
        private int redrawGeneration;

        public NewScore2Modal(SoundfontManager soundManager, INavigation navigation, scorepartwise? score,
            List<int> instrumentsSelected, List<PointF> instrumentsSelectedPosition)
        {
            
            // On iOS a 20-unit top padding keeps content below the status bar, since the
            // navigation bar is hidden.
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                this.Padding = new Thickness(0, 20, 0, 0);
            }

            NavigationPage.SetHasNavigationBar(this, false);

            this.soundManager = soundManager;
            Assembly assembly = typeof(ScoreScreen).GetTypeInfo().Assembly;
            // The regular face loads from the embedded appfont.ttf resource, which throws if that
            // name matches no resource or matches more than one.
            sKTypeface0 = SKTypeface.FromStream(GetEmbeddedResourceStream(assembly, "appfont.ttf"));
            sKTypeface0Bold = SKTypeface.FromFamilyName(
                "Arial",
                SKFontStyleWeight.Bold,
                SKFontStyleWidth.Normal,
                SKFontStyleSlant.Upright);

            paint.Typeface = sKTypeface0;
            paint.TextSize = 15;
            // The selection lists are kept as passed rather than copied, so edits here show in the
            // caller's lists and travel on to NewScore3Modal.
            this.instrumentsSelected = instrumentsSelected;
            this.instrumentsSelectedPosition = instrumentsSelectedPosition;
            this.score = score;


            // Builds the full preset list; the integers in instrumentsSelected index into this
            // list.
            instrumentsList = musicXMLDataWriter.getInstrumentsListPresetNewScore(translateExt);


            lyHorizontal = new StackLayout();
            lyHorizontal.Orientation = StackOrientation.Horizontal;
            lyHorizontal.HorizontalOptions = LayoutOptions.FillAndExpand;
            lyHorizontal.VerticalOptions = LayoutOptions.FillAndExpand;
            SKCanvasView instrumentsView = new SKCanvasView();
            instrumentsView.PaintSurface += instrumentsView_PaintSurface;
            instrumentsView.EnableTouchEvents = true;
            instrumentsView.Touch += OnTouchInstrument;
            instrumentsView.VerticalOptions = LayoutOptions.FillAndExpand;
            instrumentsView.HorizontalOptions = LayoutOptions.FillAndExpand;
            lyHorizontal.Children.Add(instrumentsView);

            // Redraws about 60 times a second, which drives the easing in
            // updatePositionInstrumentsSelected. The timer runs while the page is shown.
            redrawView = instrumentsView;

            Grid gr = new Grid()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            gr.Children.Add(lyHorizontal);

    
            // Outer grid with a fixed 50-unit header row above the canvas row, which takes the
            // rest of the height.
            Grid gr2 = new Grid()
            {
                BackgroundColor = Color.FromRgb(246, 246, 246),
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(50) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                },
                RowSpacing = 0
            };



            // GRID 2
            
            Grid gr2_1 = new Grid()
            {
                BackgroundColor = Color.White,
                ColumnDefinitions =
                {
                    new ColumnDefinition{ Width = new GridLength(120) },
                    new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition{ Width = new GridLength(120)}

                },
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // BACK TO CHOOSE INSTRUMENTS
            Image back = new Image()
            {
                Source = "back.png",
                HorizontalOptions = LayoutOptions.Start
            };


            TapGestureRecognizer tgrBack = new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    backEvent();
                }),
                NumberOfTapsRequired = 1
            };
            back.GestureRecognizers.Add(tgrBack);

            //TITLE
            Label title = new Label()
            {
                Text = translateExt.transltR("InstrumentSelection"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            //NEXT
            Label next = new Label()
            {
                Text = translateExt.transltR("Done"),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Xamarin.Forms.Color.FromRgb(145, 186, 82),
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 0, 15, 0),
                Padding = new Thickness(12, 12, 12, 12)
            };
            TapGestureRecognizer tgrNext = new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    nextEvent();
                }),
                NumberOfTapsRequired = 1
            };
            next.GestureRecognizers.Add(tgrNext);

            // GRID 2
            Grid.SetColumn(back, 0);
            Grid.SetColumn(title, 1);
            Grid.SetColumn(next, 2);

            
            gr2_1.Children.Add(back);
            gr2_1.Children.Add(title);
            gr2_1.Children.Add(next);

            Grid.SetRow(gr2_1, 0);
            Grid.SetRow(gr, 1);
            gr2.Children.Add(gr2_1);
            gr2.Children.Add(gr);

            Content = gr2;

            BackgroundColor = Color.FromRgb(246, 246, 246);
        }

        /// <summary>
        /// Starts a timer that invalidates the canvas every 1/60 s. Bumping redrawGeneration first
        /// ends any earlier timer, because its callback returns false once its captured generation
        /// is stale, so calling this again never leaves two timers running.
        /// </summary>
        private void startRedrawTimer()
        {
            int generation = ++redrawGeneration;
            Device.StartTimer(TimeSpan.FromSeconds(1 / 60.0), () =>
            {
                if (generation != redrawGeneration)
                {
                    return false;
                }
                redrawView.InvalidateSurface();
                return true;
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            startRedrawTimer();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Makes the running timer's generation stale so it stops on its next tick.
            redrawGeneration++;
        }

        /// <summary>
        /// Sets up scaling, then draws the selected list before the preset list. Both passes also
        /// update shared state (content heights, thumb lengths, clamped scroll offsets and
        /// reordered selections) that the touch handler depends on.
        /// </summary>
        private void instrumentsView_PaintSurface(object sender,
            SKPaintSurfaceEventArgs args)
        {
            SKSurface surface = args.Surface;
            SKCanvas canvas = surface.Canvas;
            canvas.Clear(SKColors.Transparent);
            // Scale maps layout width to canvas width, but is lowered so at least 715 drawing
            // units fit: with a 1000-pixel canvas on a 400-unit-wide layout the first factor is
            // 2.5, giving 400 units, so it becomes 1000/715, about 1.4.
            scale = (float)(canvas.LocalClipBounds.Width / lyHorizontal.Width);
            float wScreenMin = 715;
            if ((canvas.LocalClipBounds.Width / scale) < wScreenMin)
            {
                scale = (float)(canvas.LocalClipBounds.Width / wScreenMin);
            }
            canvas.Scale(scale);


            // LocalClipBounds is read after Scale, so these sizes are in drawing units, the same
            // units the touch handler gets after dividing by scale.
            widthView = canvas.LocalClipBounds.Width;
            heightView = canvas.LocalClipBounds.Height;
            widthInstrument = widthView / 2;


            drawInstrumentsSelected(canvas);
            drawInstrumentsList(canvas);
        }

        /// <summary>
        /// Handles press, move and release. A press lands in one of three zones: the left scroll
        /// strip, the right scroll strip, or the rows in between. A move then drags a thumb or
        /// swipes the left list, and a release drops any dragged preset and clears all drag state.
        /// </summary>
        private void OnTouchInstrument(object sender, SKTouchEventArgs e)
        {
            xTouch = e.Location.X / scale;
            yTouch = e.Location.Y / scale;
            switch (e.ActionType)
            {
                case SKTouchAction.Pressed:
                    // A press on the thumb records where it was grabbed. A press above or below
                    // the thumb pages the list by 20 units, and the next paint clamps the value.
                    if (xTouch >= 0 && xTouch <= WScroll)
                    {
                        touchedScroll1 = true;
                        float yScrollBar = yScrollInstruments * heightView / yMax;
                        if (yTouch >= yScrollBar && yTouch <= yScrollBar + lengthScrollBar)
                        {
                            yInstrumentOffset = yTouch - yScrollBar;
                        }
                        else if (yTouch < yScrollBar)
                        {
                            yScrollInstruments -= 20;
                        }
                        else if (yTouch > yScrollBar + lengthScrollBar)
                        {
                            yScrollInstruments += 20;
                        }
                    }
                    else if (xTouch >= widthView - WScroll && xTouch <= widthView)
                    {
                        touchedScroll1Selected = true;
                        float yScrollBar = yScrollInstrumentsSelected * heightView / yMaxSelected;
                        if (yTouch >= yScrollBar && yTouch <= yScrollBar + lengthScrollBarSelected)
                        {
                            yInstrumentOffsetSelected = yTouch - yScrollBar;
                        }
                        else if (yTouch < yScrollBar)
                        {
                            yScrollInstrumentsSelected -= 20;
                        }
                        else if (yTouch > yScrollBar + lengthScrollBarSelected)
                        {
                            yScrollInstrumentsSelected += 20;
                        }
                    }
                    else
                    {
                        // Rows start at (i + 1) heights because row 0 holds the header. Each
                        // helper checks its own column and scroll offset, so at most the hit row
                        // in each list takes the drag.
                        for (int i = 0; i < instrumentsList.Count; i++)
                        {
                            float yStart = (i + 1) * heightInstrument;
                            onTouchInstrument(i, xTouch, yTouch, widthInstrument, yStart, heightInstrument);
                        }


                        for (int i = 0; i < instrumentsSelected.Count; i++)
                        {
                            float yStart = (i + 1) * heightInstrument;
                            onTouchSelectedInstrument(i, xTouch, yTouch, widthInstrument, yStart, heightInstrument);
                        }
                    }

                    break;

                case SKTouchAction.Moved:
                    if (touchedScroll1 && yInstrumentOffset >= 0)
                    {
                        yScrollInstruments = updateYScroll(yTouch, lengthScrollBar, yMax, yInstrumentOffset);
                    }

                    if (touchedScroll1Selected && yInstrumentOffsetSelected >= 0)
                    {
                        yScrollInstrumentsSelected = updateYScroll(yTouch, lengthScrollBarSelected, yMaxSelected, yInstrumentOffsetSelected);
                    }

                    // While a preset is held and the finger stays in the left column, vertical
                    // motion scrolls the left list instead of only moving the ghost row.
                    if (instrumentIndex >= 0 && xTouch <= widthInstrument)
                    {
                        moveListView();
                    }
                    else
                    {
                        yPrevious = -1;
                        xPrevious = -1;
                    }
                    break;

                case SKTouchAction.Released:
                    // The drop is resolved before the indices are reset, because
                    // onReleaseInstrument needs instrumentIndex.
                    onReleaseInstrument(xTouch, yTouch);
                    instrumentIndex = -1;
                    instrumentSelectedIndex = -1;
                    touchedScroll1 = false;
                    touchedScroll1Selected = false;
                    yInstrumentOffset = -1;
                    yInstrumentOffsetSelected = -1;
                    yPrevious = -1;
                    xPrevious = -1;
                    break;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Scrolls the left list by the vertical distance since the last Moved event, only when the
        /// motion is more vertical than horizontal, and clamps it to [0, yMax - heightView]. The
        /// first move after a reset only records the point.
        /// </summary>
        private void moveListView()
        {
            if (xPrevious >= 0 && yPrevious >= 0)
            {
                float xDif = MathF.Abs(xPrevious - xTouch);
                float yDif = MathF.Abs(yPrevious - yTouch);

                if (yDif > xDif)
                {
                    yScrollInstruments += (yPrevious - yTouch);
                    if (yScrollInstruments < 0)
                    {
                        yScrollInstruments = 0;
                    }
                    else if (yScrollInstruments > yMax - heightView)
                    {
                        yScrollInstruments = yMax - heightView;
                    }
                }
            }

            yPrevious = yTouch;
            xPrevious = xTouch;
        }

        /// <summary>
        /// With an empty selection it shows an error. Otherwise it writes the parts into the score
        /// and pushes NewScore3Modal, then removes this page so the stack does not grow.
        /// </summary>
        private async void nextEvent()
        {
            if (instrumentsSelected.Count > 0)
            {
                if (!nextPressed)
                {
                    nextPressed = true;

                    addInstrumentsToScore();

                    // The current top page is captured before the push, since after the push
                    // Last() would be the new page.
                    Page pageToRemove = Navigation.NavigationStack.Last();
                    NewScore3Modal score2Modal = new NewScore3Modal(this.soundManager, Navigation, score, instrumentsSelected, instrumentsSelectedPosition);
                    await Navigation.PushAsync(score2Modal);
                    Navigation.RemovePage(pageToRemove);
                }
            }
            else
            {
                await DisplayAlert(translateExt.transltR("Error"), translateExt.transltR("Choose1InstrumentAtLeast"), "OK");
            }
        }

        private void backEvent()
        {
            // Goes back by pushing a fresh NewScore1Modal and removing this page, keeping the
            // stack one page deep for the flow.
            Page pageToRemove = Navigation.NavigationStack.Last();
            NewScore1Modal newScore1Modal = new NewScore1Modal(soundManager, score, null);
            Navigation.PushAsync(newScore1Modal);
            Navigation.RemovePage(pageToRemove);
        }


        /*
        * DRAW LIST OF INSTRUMENTS
        */
        private void drawInstrumentsList(SKCanvas canvas)
        {
            paint.Color = SKColors.Black;

            yMax = 0;

            paint.Typeface = sKTypeface0Bold;
            canvas.DrawText(translateExt.transltR("Instruments"), widthInstrument / 2, heightInstrument, paint);
            paint.Typeface = sKTypeface0;

            for (int i = 0; i < instrumentsList.Count(); i++)
            {
                // After the loop yMax equals the row count times the row height; two extra rows
                // are added below for the header and bottom space.
                yMax = (float)((i + 1) * heightInstrument);

                float offset = (float)(yMax - yScrollInstruments);

                paint.TextAlign = SKTextAlign.Center;


                float yInstrument = offset + heightInstrument;



                // Rows that would overlap the header (top at or above 1.8 row heights) are skipped
                // rather than clipped.
                if (yInstrument > heightInstrument * 1.8F)
                {
                    canvas.DrawText(instrumentsList[i].Name, widthInstrument / 2, yInstrument, paint);
                }
                // Only ever grows across paints, so it holds the longest preset name length seen.
                maxWordsInstrumentSize = Math.Max(instrumentsList[i].Name.Length, maxWordsInstrumentSize);
            }
            yMax += heightInstrument * 2;
            // Ghost of the dragged preset, drawn at the touch point minus the grab offset so it
            // follows the finger.
            if (instrumentIndex >= 0)
            {
                paint.Color = new SKColor(0, 0, 0, 25);
                canvas.DrawRect(xTouch - xOffsetInstrumentSelected + WScroll,
                    yTouch - yOffsetInstrumentSelected + heightInstrument / 3, widthInstrument - WScroll, heightInstrument, paint);
                paint.Color = new SKColor(50, 50, 50, 255);
                paint.TextAlign = SKTextAlign.Center;
                canvas.DrawText(instrumentsList[instrumentIndex].Name, xTouch - xOffsetInstrumentSelected + widthInstrument / 2,
                    yTouch - yOffsetInstrumentSelected + heightInstrument, paint);

            }

            float yScrollBar = yScrollInstruments * heightView / yMax;
            // Thumb length is the visible fraction of the view: with heightView 500 and yMax 1000
            // the thumb is 250 long and moves 0.5 units per scrolled unit.
            lengthScrollBar = MathF.Pow(heightView, 2) / yMax;
            if (lengthScrollBar < yMax)
            {
                paint.Color = new SKColor(0, 0, 0, 10);
                canvas.DrawRect(0, 0, WScroll, heightView, paint);

                paint.Color = new SKColor(0, 0, 0, 15);
                canvas.DrawRect(0, yScrollBar, WScroll, lengthScrollBar, paint);
                paint.Color = SKColors.LightGray;
                canvas.DrawLine(new SKPoint(widthInstrument, 0), new SKPoint(widthInstrument, heightView), paint);

            }

            // If the list bottom would rise above the view bottom, the offset is pulled back, but
            // never below zero, so short lists stay at the top.
            if (yMax - yScrollInstruments < heightView)
            {
                yScrollInstruments = yMax - heightView;

                if (yScrollInstruments < 0)
                {
                    yScrollInstruments = 0;
                }

            }
        }

        

        /// <summary>
        /// Turns a thumb drag position into a content scroll offset. For example, heightView 500,
        /// thumb 250, yMax 1000, touch 300 and grab offset 50 give 250, which is within the 0..250
        /// range, then 250 * 1000 / 500 = 500. A thumb as long as the content forces 0.
        /// </summary>
        private float updateYScroll(float y, float lengthScrollBar, float yMax, float yInstrumentOffset)
        {
            y -= yInstrumentOffset;
            if (y < 0)
            {
                y = 0;
            }
            if (y > heightView - lengthScrollBar)
            {

                y = heightView - lengthScrollBar;

            }

            y = y * yMax / heightView;

            if (lengthScrollBar >= yMax)
            {
                y = 0;
            }

            return y;
        }

        /// <summary>
        /// Draws the right list, opening a one-row gap where a dragged preset would land. It eases
        /// every non-dragged entry toward its slot, applies any reorder, and updates the right
        /// scroll state.
        /// </summary>
        private void drawInstrumentsSelected(SKCanvas canvas)
        {
            paint.Color = SKColors.Black;


            yMaxSelected = 0;

            // A value equal to Count means no gap; it changes only when a dragged preset's
            // estimated right edge (8 units per character) reaches the right column.
            int instrSelIndex = instrumentsSelected.Count;
            if (instrumentIndex >= 0)
            {
                float xInstrument = xTouch - xOffsetInstrumentSelected;
                float yInstrument = yTouch - yOffsetInstrumentSelected;
                float instrumentEnd = xInstrument + instrumentsList[instrumentIndex].Name.Length * 8;
                if (instrumentEnd >= widthView - widthInstrument)
                {
                    for (int i = 0; i < instrumentsSelected.Count; i++)
                    {
                        // The gap goes before the first row whose midline is at or below the
                        // dragged row's top, matching the insert rule in onReleaseInstrument.
                        float yStart = (i + 1) * heightInstrument - yScrollInstrumentsSelected + heightInstrument / 2;
                        if (yInstrument <= yStart)
                        {
                            instrSelIndex = i;
                            break;
                        }
                    }
                }
            }
            paint.Typeface = sKTypeface0Bold;
            canvas.DrawText(translateExt.transltR("SelectedForScore"), widthView - widthInstrument / 2, heightInstrument, paint);
            paint.Typeface = sKTypeface0;
            for (int i = 0; i < instrumentsSelected.Count; i++)
            {
                yMaxSelected = (i + 1) * heightInstrument;

                PointF p1 = instrumentsSelectedPosition[i];


                float xStart = widthView - widthInstrument;
                float yStart = (i + 1) * heightInstrument;
                float offset = p1.y + heightInstrument - yScrollInstrumentsSelected;

                // Rows at or after the gap shift down by one row height to make room.
                if (i >= instrSelIndex)
                {
                    yStart += heightInstrument;
                }

                if (instrumentSelectedIndex != i)
                {
                    updatePositionInstrumentsSelected(p1, xStart + 10, yStart);
                }

                // The held row is always drawn, even under the header, so it stays visible while
                // dragged.
                if (offset > heightInstrument * 1.8F || instrumentSelectedIndex == i)
                {

                    if (instrumentSelectedIndex == i)
                    {
                        // The held row's stored y follows the finger in content coordinates
                        // (scroll added back), which updateSelectedInstrumentIndex reads to
                        // reorder.
                        p1.y = yTouch - yOffsetInstrumentSelected + yScrollInstrumentsSelected;
                        paint.Color = new SKColor(0, 0, 0, 20);
                        canvas.DrawRect(MathF.Min(p1.x - 10, xStart),
                            offset - heightInstrument * 2 / 3, widthInstrument, heightInstrument, paint);

                    }

                    paint.TextAlign = SKTextAlign.Center;
                    paint.Color = SKColors.Black;
                    canvas.DrawText(instrumentsList[instrumentsSelected[i]].Name, p1.x + widthInstrument / 2, offset, paint);
                    // The "x" marker is drawn bold at size 20, then size 15 and the regular face
                    // are restored because paint is shared with all other text.
                    paint.Typeface = sKTypeface0Bold;
                    paint.TextSize = 20;
                    paint.Color = SKColors.Gray;
                    xClosePosition = widthView - widthInstrument / 8;
                    canvas.DrawText("x", xClosePosition, offset, paint);
                    paint.Typeface = sKTypeface0;
                    paint.TextSize = 15;
                    paint.Color = SKColors.Black;
                }


            }

            yMaxSelected += heightInstrument * 2;
            // Reorder runs after drawing, so the new order shows on the next frame.
            updateSelectedInstrumentIndex();

            float yScrollBar = yScrollInstrumentsSelected * heightView / yMaxSelected;
            lengthScrollBarSelected = MathF.Pow(heightView, 2) / yMaxSelected;
            if (lengthScrollBarSelected < yMaxSelected)
            {
                paint.Color = new SKColor(0, 0, 0, 10);
                canvas.DrawRect(widthView - WScroll, 0, WScroll, heightView, paint);

                paint.Color = new SKColor(0, 0, 0, 15);
                canvas.DrawRect(widthView - WScroll, yScrollBar, WScroll, lengthScrollBarSelected, paint);
            }

            if (yMaxSelected - yScrollInstrumentsSelected < heightView)
            {
                yScrollInstrumentsSelected = yMaxSelected - heightView;

                if (yScrollInstrumentsSelected < 0)
                {
                    yScrollInstrumentsSelected = 0;
                }

            }

        }

        /// <summary>
        /// Moves the held entry to the slot matching its current y, keeping both parallel lists in
        /// step. Example with 30-unit rows and four entries: holding entry 0 at y 75 finds slot 2
        /// (75 &lt;= 90), which drops to 1 because removing the entry shifts later slots up, so it
        /// moves from 0 to 1.
        /// </summary>
        private void updateSelectedInstrumentIndex()
        {
            
            if (instrumentSelectedIndex >= 0)
            {
                float yIntrumentSelected = instrumentsSelectedPosition[instrumentSelectedIndex].y;
                int index = instrumentsSelected.Count;

                for (int i = 0; i < instrumentsSelected.Count; i++)
                {
                    float offset = (i + 1) * heightInstrument;
                    if (yIntrumentSelected <= offset)
                    {
                        index = i;
                        break;
                    }
                }

                if (instrumentSelectedIndex != index)
                {

                    PointF tempPos = instrumentsSelectedPosition[instrumentSelectedIndex];
                    int tempInstrument = instrumentsSelected[instrumentSelectedIndex];
                    if (index > instrumentSelectedIndex)
                    {
                        index--;
                    }

                    instrumentsSelectedPosition.RemoveAt(instrumentSelectedIndex);
                    instrumentsSelected.RemoveAt(instrumentSelectedIndex);

                    instrumentsSelectedPosition.Insert(index, tempPos);
                    instrumentsSelected.Insert(index, tempInstrument);

                    instrumentSelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// Moves p1 a fifth of the remaining distance toward the target on each axis, with a step
        /// of at least 0.1 and no overshoot. From x 100 toward 200 the step is 20, giving 120, and
        /// each later frame covers less ground.
        /// </summary>
        private void updatePositionInstrumentsSelected(PointF p1, float xStart, float yStart)
        {

            float xSpeed = MathF.Abs(p1.x - xStart) / 5;

            xSpeed = MathF.Max(xSpeed, 0.1F);

            if (p1.x < xStart)
            {
                p1.x += xSpeed;

                if (p1.x > xStart)
                {
                    p1.x = xStart;
                }
            }
            if (p1.x > xStart)
            {
                p1.x -= xSpeed;

                if (p1.x < xStart)
                {
                    p1.x = xStart;
                }
            }

            float ySpeed = MathF.Abs(p1.y - yStart) / 5;
            ySpeed = MathF.Max(ySpeed, 0.1F);
            if (p1.y < yStart)
            {
                p1.y += ySpeed;

                if (p1.y > yStart)
                {
                    p1.y = yStart;
                }
            }
            if (p1.y > yStart)
            {
                p1.y -= ySpeed;

                if (p1.y < yStart)
                {
                    p1.y = yStart;
                }
            }
        }

        /// <summary>
        /// Starts a preset drag when the press is in the left column and within this row's band,
        /// which begins a third of a row below the row's scrolled top.
        /// </summary>
        private void onTouchInstrument(int indexInstrument, float x, float y, float width, float yStart, float height)
        {
            yStart -= yScrollInstruments;

            if (x <= width)
            {
                if (y >= yStart + heightInstrument / 3 && y <= yStart + heightInstrument / 3 + height)
                {
                    instrumentIndex = indexInstrument;
                    xOffsetInstrumentSelected = x;
                    yOffsetInstrumentSelected = (y - yStart);
                }
            }
        }

        /// <summary>
        /// In the right column, a press within 8 units of the "x" removes the entry from both
        /// lists. Otherwise it starts a reorder drag, with the grab offset measured from the
        /// column's left edge.
        /// </summary>
        private void onTouchSelectedInstrument(int indexInstrument, float x, float y, float width, float yStart, float height)
        {
            yStart -= yScrollInstrumentsSelected;
            float xStart = widthView - widthInstrument;
            if (x >= xStart)
            {
                if (y >= yStart + heightInstrument / 3 && y <= yStart + heightInstrument / 3 + height && indexInstrument >= 0)
                {
                    float yCenterPosition = yStart + heightInstrument / 3 + height / 2;

                    float extraRadius = 8;
                    if (x < xClosePosition + extraRadius && x >= xClosePosition - extraRadius
                        && y + heightInstrument >= yCenterPosition - extraRadius && y <= yCenterPosition + extraRadius)
                    {
                        // Returning here keeps the removed index from also becoming the held
                        // entry.
                        instrumentsSelected.RemoveAt(indexInstrument);
                        instrumentsSelectedPosition.RemoveAt(indexInstrument);
                        return;
                    }

                    instrumentSelectedIndex = indexInstrument;
                    xOffsetInstrumentSelected = x - xStart;
                    yOffsetInstrumentSelected = (y - yStart);

                }
            }
        }

        /// <summary>
        /// Drops a dragged preset when released in the right half. The same preset can be added
        /// more than once, since nothing checks for duplicates.
        /// </summary>
        private void onReleaseInstrument(float x, float y)
        {
            if (instrumentIndex >= 0)
            {
                float xInstrument = x - xOffsetInstrumentSelected;
                float yInstrument = y - yOffsetInstrumentSelected;
                if (x >= widthView / 2)
                {
                    int indexInstrument = instrumentsSelected.Count;
                    for (int i = 0; i < instrumentsSelected.Count; i++)
                    {
                        float yStart = (i + 1) * heightInstrument - yScrollInstrumentsSelected + heightInstrument / 2;
                        if (yInstrument <= yStart)
                        {
                            indexInstrument = i;
                            break;
                        }
                    }
                    instrumentsSelected.Insert(indexInstrument, instrumentIndex);
                    // The stored start position adds the scroll offset back, putting it in content
                    // coordinates so the easing begins from where it was dropped.
                    instrumentsSelectedPosition.Insert(indexInstrument, new PointF(xInstrument, yInstrument + yScrollInstrumentsSelected));
                }
            }
        }

        /// <summary>
        /// Rebuilds the part list and parts from empty, one per selected entry in list order, with
        /// 1-based part numbers and the preset's English name.
        /// </summary>
        private void addInstrumentsToScore()
        {
            score.partlist = new partlist();
            score.partlist.Items = new object[0];
            score.part = new scorepartwisePart[0];
            for (int i = 0; i < instrumentsSelected.Count; i++)
            {
                scorepart scorePart = musicXMLDataWriter.createScorePart(i + 1, instrumentsList[instrumentsSelected[i]].NameInEnglish);
                scorepartwisePart scorepartwisePart = musicXMLDataWriter.createPart(i + 1);


                if (score.partlist.Items != null)
                {
                    List<object> temp = new List<object>(score.partlist.Items);
                    temp.Add(scorePart);
                    score.partlist.Items = temp.ToArray();
                }
                if (score.part != null)
                {
                    List<scorepartwisePart> temp = new List<scorepartwisePart>(score.part);
                    temp.Add(scorepartwisePart);
                    score.part = temp.ToArray();
                }
            }
        }

        /// <summary>
        /// Finds the one manifest resource whose name ends with the file name, ignoring case under
        /// the current culture. It throws if none or several match, so an ambiguous name cannot
        /// silently pick the wrong file.
        /// </summary>
        public Stream GetEmbeddedResourceStream(Assembly assembly, string resourceFileName)
        {
            var resourceNames = assembly.GetManifestResourceNames();

            var resourceNamesThatEndWithFile = resourceNames.Where(x => x.EndsWith(resourceFileName,
                StringComparison.CurrentCultureIgnoreCase)).ToArray();

            if (!resourceNamesThatEndWithFile.Any())
                throw new Exception(string.Format(
                "Resource ending with {0} not found.",
                resourceFileName));

            if (resourceNamesThatEndWithFile.Count() > 1)
                throw new Exception(string.Format(
                    "Multiple resources ending with {0} found: {1}{2}",
                    resourceFileName,
                    Environment.NewLine,
                    string.Join(Environment.NewLine, resourceNamesThatEndWithFile)));

            return assembly.GetManifestResourceStream(
              resourceNamesThatEndWithFile.Single());
        }



    }



}
