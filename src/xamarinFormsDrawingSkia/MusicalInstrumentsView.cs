/*
 * Draws an interactive instrument strip (a piano keyboard, guitar, bass or flute, chosen by
 * instrumentId) onto a Skia canvas, marks the notes the score viewer reports as played, and turns
 * taps on it into note edits. drawFrame draws the instrument twice: once zoomed and scrolled below
 * a top strip, and once squeezed into a mini overview inside that strip, next to the arrow, zoom
 * and chord buttons, with translucent shading over the off-screen part of the mini copy. Each
 * instrument routine sets instrument_width, and the scroll clamp, zoom limits and touch mapping
 * read it on later frames and touches. onTouch hit-tests against the geometry fields the last
 * drawFrame left behind, so a frame must be drawn before touches map correctly. Zoom and chord
 * mode are written to the application properties so they persist.
 */
using System;
using System.IO;
using System.Collections.Generic;
using WelteRix.utilities;
using WelteRix.musicxmlUtilities;
using Xamarin.Forms;
using WelteRix.viewers;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System.Drawing;
using Color = SkiaSharp.SKColor;

namespace WelteRix.xamarinFormsDrawingSkia
{
    class MusicalInstrumentsView
    {
        //Images
        private SKBitmap imgGuitar;
        private SKBitmap imgBass;
        private SKBitmap imgFlute;
        private SKBitmap imgTeclaNegra;
        private SKBitmap imgTeclaBlanca;
        private SKBitmap imgFlecha;
        private SKBitmap imgFlecha2;
        private SKBitmap imgZoomPlus;
        private SKBitmap imgZoomLess;
        private SKBitmap imgChord;
        private const int R = 4;
        /// <summary>
        /// User-adjustable offset added to MIN_ZOOM; getCorrectedZoom returns (MIN_ZOOM + zoom) *
        /// zoomCorrection, and the zoom buttons step this value by 0.1.
        /// </summary>
        private float zoom = 0.2f;
        /// <summary>
        /// Multiplier applied by getCorrectedZoom. While it keeps its starting value of -1, the
        /// corrected zoom is negative and calculateZoomBoundaries falls back to a MIN_ZOOM of 0.5.
        /// </summary>
        private float zoomCorrection = -1;
        /// <summary>
        /// These starting limits only last until the first frame, because calculateZoomBoundaries
        /// recomputes both of them at the end of every drawFrame.
        /// </summary>
        private float MAX_ZOOM = 1.3f;
        private float MIN_ZOOM = 0.4f;
        public int InstrumentId
        {
            get { return instrumentId; }
            set { instrumentId = value; }
        }
        /// <summary>
        /// Height of the top strip relative to the white-key image, and also the vertical scale of
        /// the mini copy relative to the corrected zoom.
        /// </summary>
        private float fractionMiniInstrument = 0.3f;
        /// <summary>
        /// 0 draws the keyboard, 1 the guitar, 2 the bass and 3 the flute; any other value draws
        /// nothing and leaves instrument_width unchanged.
        /// </summary>
        private int instrumentId = -1;


        private StackLayout instrumentsView;

        private ScoreViewer scoreViewerField;
        private SKCanvasView sKCanvasView; 

        /// <summary>
        /// Screen-pixel geometry written by drawFrame and read by onTouch. xDesp is the width of
        /// one button, the four left buttons fill [0, 4 * xDesp), the mini copy starts at
        /// xStartMiniKeyboard, and the right arrow occupies the last xDesp of the view.
        /// </summary>
        float xDesp, widthView, widthVisible, scrollX, xStartMiniKeyboard;
        /// <summary>
        /// Unscaled height of the top strip; the main instrument is drawn below it.
        /// </summary>
        int yInstrumentStart;
        
        /// <summary>
        /// Rebuilt on every draw. notesPlayedStaff holds the played notes inside the cursor's voice
        /// ranges, and notesPlayed holds the remaining played notes.
        /// </summary>
        private List<note> notesPlayed = new List<note>();
        private List<note> notesPlayedStaff = new List<note>();

        private MusicXMLDataWriter dataWriter = new MusicXMLDataWriter();

        /// <summary>
        /// Shared paint whose colour each instrument routine and the shading code overwrite. It
        /// marks notes in the cursor's measure and fills the translucent overlays.
        /// </summary>
        SKPaint blacPaing = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            Color = new Color(0, 0, 0, 120),
            IsAntialias = true,
            TextSize = 40
        };

        /// <summary>
        /// Darker companion paint, used to mark played notes that fall outside the cursor's voice
        /// ranges.
        /// </summary>
        SKPaint blacPaing2 = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            Color = new Color(0, 0, 0, 120),
            IsAntialias = true,
            TextSize = 40
        };

        /// <summary>
        /// Paired x and y offsets on the flute bitmap for each of the 10 markers; index j matches
        /// column j of fluteNotes.
        /// </summary>
        private int[] flutePointsXs = { 360, 364, 409, 456, 503, 544, 586, 587, 632, 633 };
        private int[] flutePointsYs = { 7, 56, 56, 56, 58, 58, 63, 50, 66, 54};
        /// <summary>
        /// Rows are indexed by MIDI pitch minus 72, so its 27 rows cover pitches 72 to 98. In each
        /// column, 1 draws a full circle, 0.5 a right half-disc and 0 nothing.
        /// </summary>
        private float[,] fluteNotes = { {1,1,1,1,1,1,1,1,1,1},//B4
                                       {1,1,1,1,1,1,1,1,1,0},//C5
                                       {1,1,1,1,1,1,1,1,0,0},//D5
                                       {1,1,1,1,1,1,1,0,0,0},//E5
                                       {1,1,1,1,1,1,0,0,0,0},//F5
                                       {1,1,1,1,1,0,0,0,0,0},//G5
                                       {1,1,1,1,0,1,1,1,1,1},//A5
                                       {1,1,1,1,0,0,0,0,0,0},//B5
                                       {1,1,1,0,1,1,1,0,0,0},//C6
                                       {1,1,1,0,0,0,0,0,0,0},//D6
                                       {1,1,0,1,1,0,0,0,0,0},//E6
                                       {1,1,0,0,0,0,0,0,0,0},//F6
                                       {1,0,1,0,0,0,0,0,0,0},//G6
                                       {0,1,1,0,0,0,0,0,0,0},//A6
                                       {0,0,1,0,0,0,0,0,0,0},//B6
                                       {0,0,1,1,1,1,1,1,0,0},//B6
                                       {0.5f,1,1,1,1,1,0,0,0,0},
                                       {0.5f,1,1,1,1,0,0,0,0,0},
                                       {0.5f,1,1,1,0,1,0,0,1,1},
                                       {0.5f,1,1,1,0,0,0,0,0,0},
                                       {0.5f,1,1,1,0,1,1,1,1,1},
                                       {0.5f,1,1,0,0,0,0,0,0,0},
                                       {0.5f,1,1,0,1,1,1,1,0,0},
                                       {0.5f,1,1,0,1,1,0,0,0,0},
                                       {0.5f,1,0,0,1,1,0,0,0,0},
                                       {0.5f,1,0,1,1,0,1,1,1,1},//C2
                                       {0.5f,1,0,1,1,0,1,1,0,0},//C#2
        };

        /// <summary>
        /// X offsets on the guitar and bass bitmaps, indexed by fret number 0 to 24. Its length
        /// also caps the highest fret that can be drawn or tapped.
        /// </summary>
        private int[] guitarArrays = { 4, 42, 120, 198, 267, 330, 386, 438, 486, 528, 568, 604, 638, 670, 699, 726, 751, 774, 795, 815, 832, 848, 865, 880, 896 };

        /// <summary>
        /// Decodes every image stream once; the streams are only read here, never disposed. It then
        /// restores chord mode from the application properties.
        /// </summary>
        public MusicalInstrumentsView(Stream imgGuitarStream,
                                      Stream imgBassStream,
                                      Stream imgFluteStream,
                                      Stream imgTeclaBlancaStream,
                                      Stream imgTeclaNegraStream,
                                      Stream imgFlechaStream,
                                      Stream imgFlecha2Stream,
                                      Stream imgZoomPlusStream,
                                      Stream imgZoomLessStream,
                                      Stream imgChordStream,
                                      StackLayout instrumentsView, SKCanvasView sKCanvasView, ScoreViewer scoreViewerField)
        {
            imgGuitar = SKBitmap.Decode(imgGuitarStream);
            imgBass = SKBitmap.Decode(imgBassStream);
            imgFlute = SKBitmap.Decode(imgFluteStream);
            imgTeclaNegra = SKBitmap.Decode(imgTeclaNegraStream);
            imgTeclaBlanca = SKBitmap.Decode(imgTeclaBlancaStream);
            imgFlecha = SKBitmap.Decode(imgFlechaStream);
            imgFlecha2 = SKBitmap.Decode(imgFlecha2Stream);
            imgZoomPlus = SKBitmap.Decode(imgZoomPlusStream);
            imgZoomLess = SKBitmap.Decode(imgZoomLessStream);
            imgChord = SKBitmap.Decode(imgChordStream);

            this.instrumentsView = instrumentsView;
            this.scoreViewerField = scoreViewerField;
            this.sKCanvasView = sKCanvasView;
            
            // If the key is absent, chordSelected keeps its default of false.
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey(ScoreScreen.CHORD_KEY))
            {
                chordSelected = (bool) Xamarin.Forms.Application.Current.Properties[ScoreScreen.CHORD_KEY];
            }
        }

        int heightView;
        int yStart;
        /// <summary>
        /// Width of the current instrument in unscaled units, set by its draw routine; it is zero
        /// until the first draw.
        /// </summary>
        int instrument_width;
        bool chordSelected = false;
        /// <summary>
        /// Renders one frame. It clears the canvas, clamps scrollX, draws the main instrument with
        /// a scroll translate and zoom scale, and then draws the mini copy squeezed into the strip
        /// between the buttons and the right arrow. After that it shades the parts of the mini copy
        /// that lie outside the visible window, draws the buttons, requests the layout height and
        /// recomputes the zoom limits. Each transform is undone in reverse order, so every later
        /// step draws in screen coordinates.
        /// </summary>
        public void drawFrame(SKCanvas canvas, SKImageInfo info)
        {
            widthView = sKCanvasView.CanvasSize.Width;

            canvas.DrawColor(new Color(255, 255, 255), SKBlendMode.Src);
             
            // Min is applied after Max, so an instrument narrower than the view leaves scrollX
            // negative. For example, a scaled width of 800 in a 1200-pixel view gives -400, which
            // shifts the drawing 400 pixels to the right.
            scrollX = Math.Max(0, scrollX);
            scrollX = Math.Min(instrument_width * getCorrectedZoom() - widthView, scrollX);
            
            // For example, a white-key image 300 pixels high gives a top strip 90 units high.
            yInstrumentStart = (int)(imgTeclaBlanca.Height * fractionMiniInstrument); 
            // Uses MIN_ZOOM + zoom without zoomCorrection, so the requested height does not follow
            // the correction factor.
            heightView = (int)((double)(imgTeclaBlanca.Height + yInstrumentStart + 3) * (MIN_ZOOM + zoom));
            int topPadding = yInstrumentStart;

            canvas.Translate(-scrollX, 0);
            canvas.Scale(getCorrectedZoom(), getCorrectedZoom());
            drawInstrument(canvas, yInstrumentStart);
            canvas.Scale(1 / getCorrectedZoom(), 1 / getCorrectedZoom());
            canvas.Translate(scrollX, 0);

            // escala scales an arrow bitmap so its height fills the scaled top strip. For example,
            // a strip of 90 at zoom 1 with a 45-pixel arrow gives escala 2; a 40-pixel-wide arrow
            // then gives xDesp 80 and a mini-copy start of 320.
            float escala = ((float)yInstrumentStart * getCorrectedZoom()) / imgFlecha.Height;
            xDesp = imgFlecha.Width * escala;
            xStartMiniKeyboard = xDesp * 4;
            // Horizontal squeeze that fits the whole instrument_width between the mini-copy start
            // and the right arrow. For example, with a 1200 view, a start of 320 and xDesp 80, it
            // is 800 / instrument_width.
            float escala2 = ((float) widthView - (xStartMiniKeyboard +  xDesp)) / instrument_width;            
            canvas.Translate(xStartMiniKeyboard, 0);
            canvas.Scale(escala2, fractionMiniInstrument * getCorrectedZoom());

            // Draws the mini copy at the field yStart, which nothing here assigns, so at its
            // default of 0 it sits at the top of the strip.
            drawInstrument(canvas, yStart);
            canvas.Scale(1 / escala2, 1 / (fractionMiniInstrument * getCorrectedZoom()));
            canvas.Translate(-xStartMiniKeyboard, 0);

            // widthVisible is the width on the mini copy that corresponds to the visible window.
            // For example, with a strip 800 wide, a 1200 view and a scaled instrument 2000 wide,
            // it is 800 * 0.6 = 480; with scrollX 500, the window then starts 800 * 500 / 2000 =
            // 200 pixels into the mini copy.
            widthVisible = ((float) widthView - (xStartMiniKeyboard + xDesp)) * ((float) widthView / (instrument_width * getCorrectedZoom()));
            float viewWidthOnMiniKeyboard = (float)widthView - (xStartMiniKeyboard + xDesp);
            float xVisibleKeyboardOnMiniKeyboard =viewWidthOnMiniKeyboard *  scrollX/(instrument_width * getCorrectedZoom());
            Color colorTranslucid = new Color(0, 0, 0, 120);
            blacPaing.Color = colorTranslucid;

            // The left region is only shaded once the view has scrolled right; the right region is
            // shaded on every frame.
            if (xVisibleKeyboardOnMiniKeyboard > 0)
            {
                SKRect rect = new SKRect(xStartMiniKeyboard, 0,
                                         xStartMiniKeyboard + xVisibleKeyboardOnMiniKeyboard, yInstrumentStart * getCorrectedZoom());
                canvas.DrawRect(rect, blacPaing);
            }
            canvas.DrawRect(new SKRect(xStartMiniKeyboard + xVisibleKeyboardOnMiniKeyboard + widthVisible, 0, (float)widthView - xDesp, yInstrumentStart * getCorrectedZoom()), blacPaing);

            // Drawn after the shading so the buttons stay on top.
            drawArroys(canvas, escala);

            // The layout height grows and shrinks with the zoom.
            instrumentsView.HeightRequest = heightView;

            // Uses this frame's widthView and instrument_width, so the new limits only take effect
            // on the next frame and in onTouch.
            calculateZoomBoundaries();
        }

        /// <summary>
        /// MIN_ZOOM becomes the zoom at which the whole instrument fits the view width. For
        /// example, a 1200-pixel view, an instrument 2000 wide and a correction of 1 give 0.6 and a
        /// MAX_ZOOM of 1.3. A negative result, or an infinite one from a zero width, falls back to
        /// 0.5.
        /// </summary>
        private void calculateZoomBoundaries()
        {
            MIN_ZOOM =  widthView / (instrument_width * zoomCorrection);
            if (MIN_ZOOM < 0 || MIN_ZOOM > 10)
            {
                MIN_ZOOM = 0.5f;
            }

            MAX_ZOOM = MIN_ZOOM + 0.7f;
        }

        private void drawInstrument(SKCanvas canvas, int yStart)
        {
            if (instrumentId == 0)
            {
                drawKeyboard(canvas, yStart);
            }
            if (instrumentId == 1)
            {
                drawGuitar(canvas, 0, yStart);
            }
            if (instrumentId == 2)
            {
                drawBass(canvas, 0, yStart);
            }
            if (instrumentId == 3)
            {
                drawFlute(canvas, 0, yStart);
            }
        }
        
        /// <summary>
        /// First pass lays the white keys edge to edge. The second pass draws the black keys on
        /// top: x starts a quarter white width to the left and advances one white width at each
        /// natural note. With a white width of 40, C occupies 0 to 40 and C# starts at 30,
        /// straddling the C/D edge. The final x, which is the white-key count times 40 minus 10,
        /// becomes instrument_width.
        /// </summary>
        private void drawKeyboard(SKCanvas canvas, int yStart)
        {
            int x = 0;
            blacPaing.Color = new Color(0, 210, 0);
            blacPaing2.Color = new Color(0, 130, 0);
            // The staff notes are fetched first because the list of other notes is built by
            // removing them.
            notesPlayedStaff = getPlayedNotesStaff();
            notesPlayed = getAllPlayedNotes(notesPlayedStaff);
            //Draw keyboard
            for (int n = Constants.MINIMUM_NOTE; n <= Constants.MAXIMUM_NOTE; n++)
            {
                int nAux = n % 12;
                if (isNaturalNote(nAux))
                {
                    drawWhiteKey(canvas, x, yStart, n);
                    x += imgTeclaBlanca.Width;
                }
            }

            x = -imgTeclaBlanca.Width / 4;
            for (int n = Constants.MINIMUM_NOTE; n <= Constants.MAXIMUM_NOTE; n++)
            {
                int nAux = n % 12;
                if (isNaturalNote(nAux))
                {
                    x += imgTeclaBlanca.Width;
                }
                if (!isNaturalNote(nAux))
                {
                    drawBlackKey(canvas, x, yStart, n);
                }
            }

            instrument_width = x;
        }

        /// <summary>
        /// Takes the viewer's played-note list and, for each staff note, Remove takes out its first
        /// equal entry, so the result keeps only the notes outside the cursor's voice ranges.
        /// </summary>
        private List<note> getAllPlayedNotes(List<note> staffExclude)
        {
            List<note> allPlayedNotes = scoreViewerField.getPlayedNotes();
            foreach (note noteRemove in staffExclude)
            {
                allPlayedNotes.Remove(noteRemove);
            }
            return allPlayedNotes;
        }
        /// <summary>
        /// Collects the notes of the cursor's measure that have a pitch and are neither rests nor
        /// grace notes, scanning each voice's range from StartIndexNote up to but not including
        /// EndIndexNote. The indices address the measure's Items directly. The exact type check
        /// skips anything that is not exactly a note.
        /// </summary>
        private List<note> getPlayedNotesStaff()
        {
            List<note> notesPlayed = new List<note>();
            CursorPosition cursorPosition = scoreViewerField.getScoreEditor().getCursorPosition();
            scorepartwisePartMeasure measure = scoreViewerField.getScore().part[cursorPosition.IndexTrack].measure[cursorPosition.IndexMeasure];
            if (measure.Items != null)
            {
                List<object> objects = new List<object>(measure.Items);
                if (cursorPosition.VoicePositions != null)
                {
                    for (int i = 0; i < cursorPosition.VoicePositions.Count; i++)
                    {
                        //object order inside staff with all voices
                        for (int j = cursorPosition.VoicePositions[i].StartIndexNote; j < cursorPosition.VoicePositions[i].EndIndexNote; j++)
                        {
                            object obj = objects[j];
                            if (obj.GetType() == typeof(note))
                            {
                                note noteObj = (note)obj;
                                if (!noteObj.isRest() && !noteObj.isGraceNote() && noteObj.getPitch()!=null)
                                {
                                    notesPlayed.Add(noteObj);
                                }
                            }
                        }
                    }
                }
            }
            return notesPlayed;
        }

        /// <summary>
        /// Draws the dark marker first and the bright one second, so a note in both lists shows the
        /// bright colour. The marker sits at 4/5 of the key height.
        /// </summary>
        private void drawWhiteKey(SKCanvas canvas, int x, int y, int note)
        {
            canvas.DrawBitmap(imgTeclaBlanca, new SKRect((float)x, (float)y, x + imgTeclaBlanca.Width, y + imgTeclaBlanca.Height));
            if (containsNote(notesPlayed, note))
            {
                canvas.DrawCircle(x + imgTeclaBlanca.Width / 2, y + 4 * imgTeclaBlanca.Height / 5, 5, blacPaing2);
            }
            if (containsNote(notesPlayedStaff, note))
            {
                canvas.DrawCircle(x + imgTeclaBlanca.Width / 2, y + 4 * imgTeclaBlanca.Height / 5, 5, blacPaing);
            }
        }

        private void drawBlackKey(SKCanvas canvas, int x, int y, int note)
        {
            canvas.DrawBitmap(imgTeclaNegra, new SKRect((float)x, (float)y, x + imgTeclaNegra.Width, y + imgTeclaNegra.Height));
            if (containsNote(notesPlayed, note))
            {
                canvas.DrawCircle(x + imgTeclaNegra.Width / 2, y + imgTeclaNegra.Height / 2, 5, blacPaing2);
            }
            if (containsNote(notesPlayedStaff, note))
            {
                canvas.DrawCircle(x + imgTeclaNegra.Width / 2, y + imgTeclaNegra.Height / 2, 5, blacPaing);
            }
        }

        /// <summary>
        /// Converts each listed pitch to MIDI on every call, so the cost grows with the list length
        /// for every key drawn.
        /// </summary>
        private bool containsNote(List<note> notesPlayed, int noteVal)
        {
            foreach (note n in notesPlayed)
            {
                int val = dataWriter.musicXMLPitchToMidiPitch(n.getPitch());
                if (noteVal == val)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reduces the value to a pitch class; a negative input keeps a negative remainder, matches
        /// no case and returns false.
        /// </summary>
        private bool isNaturalNote(int nota)
        {
            nota = nota % 12;
            switch (nota)
            {
                // Do(0), Re(2), Mi(4), Fa(5), Sol(7), La(9), Si(11)
                case 0: case 2: case 4: case 5: case 7: case 9: case 11:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Scales by escala so each bitmap, drawn at its native size, fills one button slot. The
        /// slots hold, in order, the left arrow, zoom-out, zoom-in and chord; the right arrow ends
        /// at finWidth, which is widthView in scaled units. The chord shading is drawn before its
        /// icon so the icon stays visible.
        /// </summary>
        private void drawArroys(SKCanvas canvas, float escala)
        {
            float finWidth = (float) widthView / escala;
            canvas.Scale(escala, escala);
            canvas.DrawBitmap(imgFlecha, new SKRect(0, 0, imgFlecha.Width, imgFlecha.Height));
            canvas.DrawBitmap(imgZoomLess, new SKRect(imgFlecha.Width, 0, imgFlecha.Width * 2, imgFlecha.Height));
            canvas.DrawBitmap(imgZoomPlus, new SKRect(imgFlecha.Width * 2, 0, imgFlecha.Width * 3, imgFlecha.Height));

            //Chord mode selected
            if (chordSelected)
            {
                Color translucidBlack = new Color(0, 0, 0, 50);
                blacPaing.Color = translucidBlack;
                canvas.DrawRect(imgFlecha.Width * 3, 0, imgFlecha.Width, imgFlecha.Height, blacPaing);
            }
            canvas.DrawBitmap(imgChord, new SKRect(imgFlecha.Width * 3, 0, imgFlecha.Width * 4, imgFlecha.Height));
            canvas.DrawBitmap(imgFlecha2, new SKRect(finWidth - imgFlecha.Width, 0, finWidth, imgFlecha.Height));
            canvas.Scale(1 / escala, 1 / escala);
        }

        /// <summary>
        /// Marks notes outside the cursor's ranges in dark red first, then the cursor's notes in
        /// bright red. Each call to drawListNoteGuitar starts with every string free.
        /// instrument_width is set to twice the bitmap width.
        /// </summary>
        public void drawGuitar(SKCanvas canvas, int x, int y)
        {
            Color colorRed = new Color(255, 0, 0);
            blacPaing.Color = colorRed;
            blacPaing2.Color = new Color(100, 0, 0);
            notesPlayedStaff = getPlayedNotesStaff();
            notesPlayed = getAllPlayedNotes(notesPlayedStaff);
            // Any staff note still present in notesPlayed is moved to the end, so the other notes
            // claim strings first.
            moveNotesToTheEnd(notesPlayed, notesPlayedStaff);
            canvas.DrawBitmap(imgGuitar, new SKRect(x, y, x + imgGuitar.Width, y + imgGuitar.Height));
            instrument_width = x + imgGuitar.Width * 2;

            drawListNoteGuitar(notesPlayed, blacPaing2, canvas, x, y);
            drawListNoteGuitar(notesPlayedStaff, blacPaing, canvas, x, y);            
        }

        private void moveNotesToTheEnd(List<note> notesPlayed, List<note> notesPlayedStaff)
        {
            foreach (note n in notesPlayedStaff)
            {
                int indexExistsInList = notesPlayed.IndexOf(n);
                if (indexExistsInList >= 0)
                {
                    notesPlayed.RemoveAt(indexExistsInList);
                    notesPlayed.Add(n);
                }
            }
        }

        /// <summary>
        /// Assigns strings greedily. Each note takes the free string with the smallest non-negative
        /// pitch difference, which is the lowest fret, unless its tab string and fret reproduce the
        /// pitch, in which case that string is used. For example, pitch 67 against open pitches 64,
        /// 59 and so on takes string 0 at fret 3 and is drawn at x + 198. If it is tabbed on string
        /// 2 at fret 8 (59 + 8), string index 1 at fret 8 is used instead. Notes needing a fret of
        /// 25 or more are skipped.
        /// </summary>
        private void drawListNoteGuitar(List<note> notesToDraw, SKPaint blacPaing, SKCanvas canvas, int x, int y)
        {
            List<int> stringList = getStringList();
            List<bool> isStringSelectedList = new List<bool>();
            for (int i = 0; i < stringList.Count; i++)
            {
                isStringSelectedList.Add(false);
            }
            
            for (int i = 0; i < notesToDraw.Count; i++)
            {
                int pitchNote = dataWriter.musicXMLPitchToMidiPitch(notesToDraw[i].getPitch());
                // 1000 is a sentinel larger than any pitch difference, so the first string that
                // qualifies always wins.
                int pitchDiff = 1000;
                int stringIndex = -1;
                for (int j = 0; j < stringList.Count; j++)
                {
                    int pitchStringDiff = pitchNote - stringList[j];
                    if (j < isStringSelectedList.Count && pitchStringDiff >= 0 && pitchStringDiff < (pitchDiff) && !isStringSelectedList[j])
                    {
                        stringIndex = j;
                        pitchDiff = pitchStringDiff;
                    }
                }

                if (stringIndex >= 0 && pitchDiff < guitarArrays.Length)
                {
                    int nString = notesToDraw[i].getString() - 1;
                    if (nString >= 0 && nString < stringList.Count)
                    {
                        int noteAitString = stringList[nString] + notesToDraw[i].getFret();
                        if (pitchNote == noteAitString)
                        {
                            stringIndex = nString;
                            pitchDiff = notesToDraw[i].getFret();
                        }
                    }


                    if (stringIndex >= 0 && stringIndex < isStringSelectedList.Count)
                    {
                        isStringSelectedList[stringIndex] = true;
                        canvas.DrawCircle(x + guitarArrays[pitchDiff], getYString(y, stringIndex), 4, blacPaing);
                    }
                }
            }
        }

        /// <summary>
        /// Default open-string MIDI pitches, highest at index 0. Staff tuning, when present,
        /// replaces them, and Insert(0) reverses its order: tunings [40, 45, 50] become [50, 45,
        /// 40].
        /// </summary>
        private List<int> getStringList()
        {
            List<int> stringList = new List<int>();
            stringList.Add(64);
            stringList.Add(59);
            stringList.Add(55);
            stringList.Add(50);
            stringList.Add(45);
            stringList.Add(40);

            List<int> notesStaff = getNotesFromStaffLines();

            if (notesStaff.Count > 0)
            {
                stringList = new List<int>();
                for (int i = 0; i < notesStaff.Count; i++)
                {
                    stringList.Insert(0, notesStaff[i]);
                }
            }

            return stringList;
        }

        /// <summary>
        /// Reads only the first measure of the cursor's part. The last attributes entry that has
        /// staffdetails wins, and the tunings from all of its staffdetails are concatenated. An
        /// out-of-range track, or no tuning at all, returns an empty list, which makes the callers
        /// use their defaults.
        /// </summary>
        private List<int> getNotesFromStaffLines()
        {
            staffdetails[] staffDetailsMeasureAttributes = null;
            CursorPosition cursorPosition = scoreViewerField.getScoreEditor().getCursorPosition();
            if (cursorPosition.IndexTrack < scoreViewerField.getScore().part.Length)
            {
                scorepartwisePart part = scoreViewerField.getScore().part[cursorPosition.IndexTrack];
                if (part.measure!=null && part.measure.Length>0)
                {
                    scorepartwisePartMeasure measure = part.measure[0];
                    if (measure.Items != null)
                    {
                        foreach (object obj in measure.Items)
                        {
                            if (obj.GetType() == typeof(attributes))
                            {
                                attributes attributes = (attributes)obj;
                                if (attributes.staffdetails!=null)
                                {
                                    staffDetailsMeasureAttributes = attributes.staffdetails;
                                }
                            }
                        }
                    }
                }
            }

            List<int> notesFromMeasureAttributes = new List<int>();
            if (staffDetailsMeasureAttributes != null)
            {
                foreach (staffdetails stD in staffDetailsMeasureAttributes)
                {
                    if (stD.stafftuning != null)
                    {
                        foreach (stafftuning sTuning in stD.stafftuning)
                        {
                            int stuningPitch = getPitchFromStaffTunning(sTuning);
                            notesFromMeasureAttributes.Add(stuningPitch);
                        }
                    }
                }
            }

            return notesFromMeasureAttributes;
        }

        /// <summary>
        /// Only the step and the octave are copied, so any alteration in the tuning is dropped from
        /// the pitch.
        /// </summary>
        private int getPitchFromStaffTunning(stafftuning staffTuning)
        {
            pitch p = new pitch();
            p.step = staffTuning.tuningstep;
            p.octave = staffTuning.tuningoctave;
            return dataWriter.musicXMLPitchToMidiPitch(p);
        }

        /// <summary>
        /// Y position of a guitar string: string 0 is at y + 7 and string 5 at y + 96 + 7 = y +
        /// 103.
        /// </summary>
        private float getYString(int y, int stringN)
        {
            return y + 10 + stringN * 19.2f - 4 + 1;
        }

        /// <summary>
        /// Works like drawGuitar but uses the bass bitmap and four default strings.
        /// instrument_width is still taken from the guitar bitmap width.
        /// </summary>
        public void drawBass(SKCanvas canvas, int x, int y)
        {
            Color colorRed = new Color(255, 0, 0);
            blacPaing.Color = colorRed;
            blacPaing2.Color = new Color(100, 0, 0);
            notesPlayedStaff = getPlayedNotesStaff();
            notesPlayed = getAllPlayedNotes(notesPlayedStaff);
            moveNotesToTheEnd(notesPlayed, notesPlayedStaff);
            
            canvas.DrawBitmap(imgBass, new SKRect(x, y, x + imgBass.Width, y + imgBass.Height));
            instrument_width = x + imgGuitar.Width * 2;

            drawListNoteBass(notesPlayed, blacPaing2, canvas, x, y);
            drawListNoteBass(notesPlayedStaff, blacPaing, canvas, x, y);
        }

        /// <summary>
        /// Uses the same greedy string assignment as drawListNoteGuitar, with the bass tuning list
        /// and bass string positions.
        /// </summary>
        private void drawListNoteBass(List<note> notesToDraw, SKPaint blacPaing, SKCanvas canvas, int x, int y)
        {
            List<int> stringList = getStringListBass();
            List<bool> isStringSelectedList = new List<bool>();
            for (int i = 0; i < stringList.Count; i++)
            {
                isStringSelectedList.Add(false);
            }

            for (int i = 0; i < notesToDraw.Count; i++)
            {
                int pitchNote = dataWriter.musicXMLPitchToMidiPitch(notesToDraw[i].getPitch());
                int pitchDiff = 1000;
                int stringIndex = -1;
                for (int j = 0; j < stringList.Count; j++)
                {
                    int pitchStringDiff = pitchNote - stringList[j];
                    if (j < isStringSelectedList.Count && pitchStringDiff >= 0 && pitchStringDiff < (pitchDiff) && !isStringSelectedList[j])
                    {
                        stringIndex = j;
                        pitchDiff = pitchStringDiff;
                    }
                }

                if (stringIndex >= 0 && pitchDiff < guitarArrays.Length)
                {
                    int nString = notesToDraw[i].getString() - 1;
                    if (nString >= 0 && nString < stringList.Count)
                    {
                        int noteAitString = stringList[nString] + notesToDraw[i].getFret();
                        if (pitchNote == noteAitString)
                        {
                            stringIndex = nString;
                            pitchDiff = notesToDraw[i].getFret();
                        }
                    }


                    if (stringIndex >= 0 && stringIndex < isStringSelectedList.Count)
                    {
                        isStringSelectedList[stringIndex] = true;

                        canvas.DrawCircle(x + guitarArrays[pitchDiff], getYStringBass(y, stringIndex), 4, blacPaing);
                    }
                }
            }
        }

        /// <summary>
        /// Four default open-string MIDI pitches, highest first; staff tuning replaces and reverses
        /// them exactly as in getStringList.
        /// </summary>
        private List<int> getStringListBass()
        {
            List<int> stringList = new List<int>();
            stringList.Add(43);
            stringList.Add(38);
            stringList.Add(33);
            stringList.Add(28);

            List<int> notesStaff = getNotesFromStaffLines();

            if (notesStaff.Count > 0)
            {
                stringList = new List<int>();
                for (int i = 0; i < notesStaff.Count; i++)
                {
                    stringList.Insert(0, notesStaff[i]);
                }
            }

            return stringList;
        }

        /// <summary>
        /// Y position of a bass string: string 0 is at y + 17 and string 3 at y + 98.
        /// </summary>
        private float getYStringBass(int y, int stringN)
        {
            return y + 20 + stringN * 27 - 4 + 1;
        }

        /// <summary>
        /// Uses every played note without splitting them by staff. Only the first note whose pitch
        /// minus 72 falls in [0, 27) is drawn, then the method returns. For example, pitch 74 draws
        /// row 2. Markers 7 and 9 use radius 4 instead of 6.
        /// </summary>
        public void drawFlute(SKCanvas canvas, int x, int y)
        {
            Color colorRed = new Color(255, 0, 0);
            blacPaing.Color = colorRed;


            notesPlayed = scoreViewerField.getPlayedNotes();
            canvas.DrawBitmap(imgFlute, new SKRect(x, y, x + imgFlute.Width, y + imgFlute.Height));
            instrument_width = x + imgFlute.Width * 3;

            for (int i = 0; i < notesPlayed.Count; i++)
            {
                int val = dataWriter.musicXMLPitchToMidiPitch(notesPlayed[i].getPitch()) - 72;
                if (val >= 0 && val < fluteNotes.GetLength(0))
                {
                    for (int j = 0; j < fluteNotes.GetLength(1); j++)
                    {
                        float r = 6;
                        if (j == 7 || j == 9)
                        {
                            r = 4;                            
                        }
                        drawArc(canvas, fluteNotes[val, j], x + flutePointsXs[j], y + flutePointsYs[j], r);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// A value of 0.5 fills a half-disc: the arc starts at -90 degrees (the top) and sweeps 180
        /// degrees clockwise through the right side. A value of 1 draws a full circle, and any
        /// other value draws nothing. Exact float comparison works because the table holds these
        /// literal values.
        /// </summary>
        private void drawArc(SKCanvas canvas, float type, float x, float y, float R)
        {
            if (type == 0.5f)
            {
                SKPath path = new SKPath();
                path.AddArc(new SKRect(x - R, y - R, x + R, y + R), -90.0f, 180.0f);
                canvas.DrawPath(path, blacPaing);
            }
            if (type == 1)
            {
                canvas.DrawCircle(x, y, R, blacPaing);
            }
        }

        /// <summary>
        /// Ignored while MIDI is playing. Touches in the top strip handle zoom, scrolling, chord
        /// mode and the mini copy. Touches below it add or delete notes, but only in the
        /// FORTE_EDITOR_VERSION and only on taps, not moves.
        /// </summary>
        public void onTouch(float x, float y, bool moved)
        {
            if (!scoreViewerField.getMidiPlayer().isPlaying())
            {
                if (y < yInstrumentStart * getCorrectedZoom())
                {
                    float zoomOld = zoom;
                    bool zoomSelected = false;
                    // One arrow tap scrolls a thirtieth of the scaled instrument; for example,
                    // 2000 wide at zoom 1 gives about 66.7 pixels.
                    float quinseteScroll = instrument_width * getCorrectedZoom() / 30;
                    if (!moved)
                    {
                        if (x >= xDesp && x <= xDesp * 2)
                        {
                            // From 0.2, steps of 0.1 can bring zoom down to about 0 but not below
                            // it.
                            if (zoom > 0.05f)
                            {
                                zoom = zoom - 0.1f;
                            }
                            zoomSelected = true;
                        }
                        if (x >= xDesp * 2 && x <= xDesp * 3)
                        {
                            // Zoom can rise until MIN_ZOOM + zoom reaches about MAX_ZOOM, which is
                            // MIN_ZOOM + 0.7.
                            if (zoom < MAX_ZOOM - MIN_ZOOM)
                            {
                                zoom = zoom + 0.1f;
                            }
                            zoomSelected = true;
                        }
                        if (zoomSelected)
                        {
                            // Rescales scrollX so the same fraction of the instrument stays at the
                            // left edge; zoomCorrection cancels out of the ratio. For example,
                            // scrollX 300 with MIN_ZOOM 0.6, going from zoom 0.2 to 0.3, gives 300
                            // * 0.9 / 0.8 = 337.5.
                            scrollX = scrollX * (zoom + MIN_ZOOM) / (zoomOld + MIN_ZOOM);
                        }
                    }
                    if (!zoomSelected)
                    {
                        // Below three button widths this can only be the left arrow on a tap,
                        // because zoom taps were already handled. A drag over the first three
                        // slots does nothing.
                        if (x < xDesp * 3)
                        {
                            if (!moved)
                            {
                                scrollX -= quinseteScroll;
                            }
                        }
                        else
                            if (x < xDesp * 4 && !moved)
                        {
                            // Toggles chord mode and saves it so the constructor can restore it
                            // later.
                            chordSelected = !chordSelected;
                            Xamarin.Forms.Application.Current.Properties[ScoreScreen.CHORD_KEY] = chordSelected;
                            Xamarin.Forms.Application.Current.SavePropertiesAsync();
                        }
                        else
                            if (x > widthView - xDesp)
                        {
                            if (!moved)
                            {
                                scrollX += quinseteScroll;
                            }
                        }
                        else
                        //Press on mini piano do change scroll
                        {
                            // Inverts the mini-copy mapping from drawFrame so the visible window
                            // centres on the touched point. For example, x = 600, a start of 320,
                            // widthVisible 480 and a ratio of 0.4 give (600 - 320 - 240) / 0.4 =
                            // 100. The next drawFrame clamps the result.
                            scrollX = (x - xStartMiniKeyboard - widthVisible / 2) / (((float)widthView - (xStartMiniKeyboard + xDesp)) / (instrument_width * getCorrectedZoom()));
                        }
                    }

                    // Zoom is saved only when it actually changed.
                    if (zoom != zoomOld)
                    {
                        //Save state of properties
                        Xamarin.Forms.Application.Current.Properties[ScoreScreen.ZOOM_KEY] = zoom;
                        Xamarin.Forms.Application.Current.SavePropertiesAsync();
                    }
                }
                else 
                {
                    if (Constants.VERSION==Constants.FORTE_EDITOR_VERSION && !moved)
                    {
                        // Converts the touch to scaled instrument coordinates; the hit tests below
                        // then either scale the key sizes or divide by the zoom.
                        x += scrollX;
                        //Keyboard
                        if (instrumentId == 0)
                        {
                            int yStart = (int)(yInstrumentStart * getCorrectedZoom());                            
                            float xAux = 0;
                            float whiteKeyWidth = imgTeclaBlanca.Width * getCorrectedZoom();
                            float whiteKeyHeight = imgTeclaBlanca.Height * getCorrectedZoom();
                            float blackKeyWidth = imgTeclaNegra.Width * getCorrectedZoom();
                            float blackKeyHeight = imgTeclaNegra.Height * getCorrectedZoom();
                            int whiteNote = -1;
                            int blackNote = -1;
                            //Check white note
                            for (int n = Constants.MINIMUM_NOTE; n <= Constants.MAXIMUM_NOTE; n++)
                            {
                                int nAux = n % 12;
                                if (isNaturalNote(nAux))
                                {
                                    // The white-key test accepts anything from the strip down to
                                    // ten unscaled key heights, so only the x position really
                                    // decides the key.
                                    if (x >= xAux && x <= xAux + whiteKeyWidth && y >= yStart && y <= yStart + imgTeclaBlanca.Height * 10)
                                    {
                                        whiteNote = n;
                                    }
                                    xAux = xAux + whiteKeyWidth;
                                }
                            }

                            xAux = -whiteKeyWidth / 4;
                            //Check black note
                            for (int n = Constants.MINIMUM_NOTE; n <= Constants.MAXIMUM_NOTE; n++)
                            {
                                int nAux = n % 12;
                                if (isNaturalNote(nAux))
                                {
                                    xAux = xAux + whiteKeyWidth;
                                }
                                if (!isNaturalNote(nAux))
                                {
                                    if (x >= xAux && x <= xAux + blackKeyWidth && y >= yStart && y <= yStart + blackKeyHeight)
                                    {
                                        blackNote = n;
                                    }
                                }
                            }

                            //Precedence over black note
                            int selectedNote = -1;
                            // Black keys take precedence because they are drawn over the white
                            // keys.
                            if (blackNote != -1)
                            {
                                selectedNote = blackNote;
                            }
                            else
                            if (whiteNote != -1)
                            {
                                selectedNote = whiteNote;
                            }


                            if (selectedNote >= 0)
                            {
                                // Keyboard notes pass -1 for both string and fret, and the last
                                // argument is the inverse of chord mode.
                                scoreViewerField.getScoreEditor().addDeleteNote(selectedNote, true, -1, -1, !chordSelected);
                            }
                        }

                        if (instrumentId == 1)
                        {
                            int stringIndex = -1;
                            int fretNumber = -1;
                            double minDist = 1000;

                            List<int> AStringList = getStringList();

                            // Finds the nearest fret point across six string lines by Euclidean
                            // distance in unscaled units. yInstrumentStart is unscaled, which
                            // matches y divided by the zoom.
                            for (int stringN = 0; stringN < 6; stringN++)
                            {
                                float yAxisString = getYString(yInstrumentStart, stringN);
                                float xAxis = x / getCorrectedZoom();
                                float yAxis = y / getCorrectedZoom();
                                for(int i=0;i< guitarArrays.Length; i++)
                                {
                                    int guitarAxies = guitarArrays[i];
                                    double dist = Math.Sqrt(Math.Pow((xAxis - guitarAxies), 2) + Math.Pow((yAxis - yAxisString), 2));
                                    if (dist< minDist)
                                    {
                                        minDist = dist;
                                        stringIndex = stringN;
                                        fretNumber = i;
                                    }
                                }
                            }

                            // The chosen string must exist in the tuning list; with only four
                            // staff tunings, taps nearest strings 4 and 5 are ignored. For
                            // example, string 0 (64) at fret 3 gives pitch 67.
                            if (stringIndex >= 0 && stringIndex < AStringList.Count && fretNumber >= 0)
                            {
                                int val = AStringList[stringIndex] + fretNumber;
                                scoreViewerField.getScoreEditor().addDeleteNote(val, true, stringIndex, fretNumber, !chordSelected);
                            }
                        }

                        if (instrumentId == 2)
                        {
                            int stringIndex = -1;
                            int fretNumber = -1;
                            double minDist = 1000;
                            // Tests six string lines even though the bass list may be shorter; the
                            // count check further down drops any string index beyond the tuning
                            // list.
                            for (int stringN = 0; stringN < 6; stringN++)
                            {
                                float yAxisString = getYStringBass(yInstrumentStart, stringN);
                                float xAxis = x / getCorrectedZoom();
                                float yAxis = y / getCorrectedZoom();
                                for (int i = 0; i < guitarArrays.Length; i++)
                                {
                                    int guitarAxies = guitarArrays[i];
                                    double dist = Math.Sqrt(Math.Pow((xAxis - guitarAxies), 2) + Math.Pow((yAxis - yAxisString), 2));
                                    if (dist < minDist)
                                    {
                                        minDist = dist;
                                        stringIndex = stringN;
                                        fretNumber = i;
                                    }
                                }
                            }

                            if (stringIndex >= 0 && fretNumber >= 0)
                            {
                                List<int> AStringList = getStringListBass();
                                if (stringIndex < AStringList.Count)
                                {
                                    int val = AStringList[stringIndex] + fretNumber;
                                    scoreViewerField.getScoreEditor().addDeleteNote(val, true, stringIndex, fretNumber, !chordSelected);
                                }
                            }
                        }
                    }
                }
            }
        }

        public float getZoom()
        {
            return zoom;
        }

        /// <summary>
        /// Stores the value as given, without clamping it or rescaling scrollX.
        /// </summary>
        public void setZoom(float zoom)
        {
            this.zoom = zoom;
        }

        /// <summary>
        /// For example, MIN_ZOOM 0.6, zoom 0.2 and a correction of 1.5 give 1.2.
        /// </summary>
        public float getCorrectedZoom()
        {
            return (MIN_ZOOM + zoom) * zoomCorrection;
        }

        public float getZoomCorrection()
        {
            return (zoomCorrection);
        }

        public void setZoomCorrection(float zoomCorrection)
        {
            this.zoomCorrection = zoomCorrection;
        }

        public bool getChordSelected()
        {
            return (chordSelected);
        }
    }
}
