/*
 * Wraps a SkiaSharp canvas with drawing calls for lines, filled curves, rectangles, circles and
 * text. Text is drawn either in a music symbol font or in Roboto faces. Every call shares one
 * mutable paint, so color, stroke, typeface and alignment set by one call can carry over to later
 * calls unless a method resets them. Scroll and zoom are recorded by scrollToPos and applied by
 * scaleDisplay. For export, initPdfExport starts a page list, newPage sends all drawing to a fresh
 * white bitmap shifted to a vertical start, and endPage encodes that bitmap as JPEG into the list,
 * which getPdfExported returns and closePdfExport drops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using SkiaSharp;
using WelteRix.utilities;
using WelteRix.xamarinFormsCustomComponents;

namespace WelteRix.plaform
{
    public class DrawPerformerPlatforms
    {
        /// <summary>
        /// Alignment codes read by allignText; any other value leaves the paint's previous
        /// alignment in place.
        /// </summary>
        public const int ALLIGN_LEFT = 0, ALLIGN_CENTER = 1, ALLIGN_RIGHT = 2;
        /// <summary>
        /// Typeface codes read by drawTextNormalSymbol for non-Chinese text; any other value keeps
        /// whatever typeface the paint last had.
        /// </summary>
        public const int TEXT_TYPOGRAPHY_REGULAR = 0, TEXT_TYPOGRAPHY_ONLY_BOLD = 1, TEXT_TYPOGRAPHY_ONLY_ITALIC = 2, TEXT_TYPOGRAPHY_BOLD_ITALIC = 3;

        private SKCanvas canvas;
        private SKTypeface midisoft;
        private SKTypeface robotoFont, robotoBoldFont, robotoItalicFont, robotoItalicBoldFont, simsunFont;

        /// <summary>
        /// One paint shared by every draw method. It starts as black, anti-aliased fill at text
        /// size 40. Methods change its stroke width, color, style, typeface, size and alignment in
        /// place, so the order of calls matters.
        /// </summary>
        private SKPaint blacPaing = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            Color = SKColors.Black,
            IsAntialias = true,
            TextSize = 40.0f
        };



        /// <summary>
        /// Scroll offsets stored by scrollToPos and subtracted in scaleDisplay.
        /// </summary>
        private float translateX, translateY;
        /// <summary>
        /// Non-null only between initPdfExport and closePdfExport; newPage and endPage do nothing
        /// while it is null.
        /// </summary>
        private List<PDF.Picture> pagesPdf;
        /// <summary>
        /// Export size from initPdfExport, used once by the next newPage to derive the page height,
        /// then zeroed.
        /// </summary>
        private int width, height;
        private int pageWidth, pageHeight;
        /// <summary>
        /// Current export page bitmap and its canvas, disposed and replaced by each newPage.
        /// </summary>
        private SKBitmap bitmapScorePage;
        private SKCanvas pageCanvas;
        /// <summary>
        /// Green by default, blue when the build constant selects the PELRIRA version.
        /// </summary>
        private SKColor cursorColor = SKColors.Green;
        PELRIRAInterfaceBuilder pelriraInterfaceBuilder = new PELRIRAInterfaceBuilder();
        /// <summary>
        /// Loads six typefaces from the given streams; the midisoft face is used for symbol text
        /// and the Roboto faces for normal text.
        /// </summary>
        public DrawPerformerPlatforms(Stream midisoftFont, Stream robotoFont, Stream robotoFontBold, Stream robotoFontItalic, Stream robotoFontItalicBold, Stream simsunFont)
        {

            midisoft = SKTypeface.FromStream(midisoftFont);
            this.robotoFont = SKTypeface.FromStream(robotoFont);
            this.robotoBoldFont = SKTypeface.FromStream(robotoFontBold);
            this.robotoItalicFont = SKTypeface.FromStream(robotoFontItalic);
            this.robotoItalicBoldFont = SKTypeface.FromStream(robotoFontItalicBold);
            this.simsunFont = SKTypeface.FromStream(simsunFont);


            if (Constants.VERSION == Constants.PELRIRA_VERSION)
            {
                cursorColor = SKColors.Blue;
            }
        }


        /// <summary>
        /// All drawing methods use this canvas. newPage replaces it with the export page canvas, so
        /// drawing stays on the page until this is called again.
        /// </summary>
        public void setCanvas(SKCanvas canvas)
        {
            this.canvas = canvas;
        }


        /// <summary>
        /// Adds 0.015 to the requested width, so a width of 0 still gives a positive stroke; color
        /// and style are whatever the shared paint currently holds.
        /// </summary>
        public void drawLine(float x0, float y0, float x1, float y1, float strokeWidth)
        {
            blacPaing.StrokeWidth = strokeWidth + 0.015f;
            canvas.DrawLine(x0, y0, x1, y1, blacPaing);
        }


        /// <summary>
        /// Builds a closed shape: a cubic from start to end through the two control points, then
        /// back to the start through the same control points in reverse order, shifted down by
        /// grosor. The filled area is therefore thickest in the middle and tapers to the shared end
        /// points.
        /// </summary>
        public void drawPath(float x1, float y1, float xm1, float ym1, float xm2, float ym2, float x2, float y2, float grosor)
        {
            SKPath path = new SKPath();
            path.MoveTo(x1, y1);
            SKPoint p1 = new SKPoint(xm1, ym1);
            SKPoint p2 = new SKPoint(xm2, ym2);
            SKPoint p3 = new SKPoint(x2, y2);
            path.CubicTo(p1, p2, p3);

            SKPoint p12 = new SKPoint(xm2, ym2 + grosor);
            SKPoint p22 = new SKPoint(xm1, ym1 + grosor);
            SKPoint p32 = new SKPoint(x1, y1);
            path.CubicTo(p12, p22, p32);

            canvas.DrawPath(path, blacPaing);
        }

        /// <summary>
        /// Same small width offset as drawLine, 0.02 here.
        /// </summary>
        public void drawPoint(float x, float y, float strokeWidth)
        {
            blacPaing.StrokeWidth = strokeWidth + 0.02f;
            canvas.DrawPoint(x, y, blacPaing);
        }


        /// <summary>
        /// Color and fill/stroke mode apply only to this rectangle; black fill is restored
        /// afterwards, but the stroke width stays at 2.
        /// </summary>
        public void drawRect(float xStart, float yStart, float xEnd, float yEnd, byte r, byte g, byte b, byte a, bool stroke)
        {
            blacPaing.StrokeWidth = 2f;
            blacPaing.IsStroke = stroke;
            blacPaing.Color = new SKColor(r, g, b, a);
            canvas.DrawRect(new SKRect(xStart, yStart, xEnd, yEnd), blacPaing);
            blacPaing.Color = new SKColor(0, 0, 0, 255);  //pongo negro despues del cuadrado verde
            blacPaing.IsStroke = false;
        }

        /// <summary>
        /// Always draws a 1-unit black outline, then turns stroke mode off again.
        /// </summary>
        public void drawCircle(float xCenter, float yCenter, float radious)
        {
            blacPaing.StrokeWidth = 1f;
            blacPaing.IsStroke = true;
            blacPaing.Color = new SKColor(0, 0, 0, 255);
            canvas.DrawCircle(xCenter, yCenter, radious, blacPaing);
            blacPaing.IsStroke = false;
        }


        /// <summary>
        /// Fills a gray band from x 0 to pageWidth, heightRectangle tall, starting at yDraw, then
        /// restores black.
        /// </summary>
        public void drawRectPageDivision(float yDraw, float pageWidth, float heightRectangle)
        {
            blacPaing.Color = SKColors.Gray;
            canvas.DrawRect(new SKRect(0, yDraw, pageWidth, yDraw + heightRectangle), blacPaing);
            blacPaing.Color = new SKColor(0, 0, 0, 255);
        }

        /// <summary>
        /// Rotates the canvas by the negated angle around the start point. It then repeats the
        /// glyph every 15 units along the rotated x axis while the offset is below distance; e.g.
        /// distance 40 draws at offsets 0, 15 and 30. Save and Restore keep the rotation out of
        /// later drawing.
        /// </summary>
        public void drawRotatedGlissando(double angulo, double distance, PointF pointStartGlissando, string glissandoChar, float fontSize, float fontScaleWidth, int allign)
        {
            canvas.Save();
            canvas.RotateRadians((float)-angulo, pointStartGlissando.x, pointStartGlissando.y);
            for (float space = 0; space < distance; space += 15)
            {
                drawTextForteSymbol(glissandoChar, pointStartGlissando.x + space, pointStartGlissando.y, fontSize, fontScaleWidth, allign, false);
            }
            canvas.Restore();
        }

        /// <summary>
        /// Draws with the midisoft typeface, stretched horizontally by fontScaleWidth, optionally
        /// in red.
        /// </summary>
        public void drawTextForteSymbol(String val, float x, float y, float fontSize, float fontScaleWidth, int allign, bool isRed)
        {
            allignText(allign);
            blacPaing.Typeface = midisoft;
            blacPaing.TextSize = fontSize;
            if (isRed)
            {
                blacPaing.Color = new SKColor(255, 0, 0, 255);
            }
            // x is divided by the scale so the glyph still lands at the requested x. With scale 2
            // and x 100, it is drawn at 50 in scaled space, which maps back to 100.
            canvas.Scale(fontScaleWidth, 1);
            if (val != null)
            {
                canvas.DrawText(val, x / fontScaleWidth, y, blacPaing);

            }
            // No Save/Restore here, so this inverse scale is what returns the canvas to its
            // earlier horizontal scale.
            canvas.Scale(1 / fontScaleWidth, 1);
            if (isRed)
            {
                blacPaing.Color = new SKColor(0, 0, 0, 255);
            }
        }

        public void drawTextNormalSymbol(String val, float x, float y, float fontSize, int allign, int typeFace)
        {
            allignText(allign);

            // For text with CJK ideographs, the string is cut at its last newline (code 10). The
            // default font manager then picks a typeface covering the first character. With
            // newlines at indexes 2 and 5, only the first 5 characters are kept.
            if (IsChinese(val))
            {
                char[] chars = val.ToCharArray();
                int endIndex = chars.Length;
                for (int i = 0; i < chars.Length; i++)
                {
                    int temp = chars[i];
                    if (temp == 10)
                    {
                        endIndex = i;
                    }
                }
                val = val.Substring(0, endIndex);
                if (chars.Length > 0)
                {
                    SKTypeface typeFaceChinese = SKFontManager.Default.MatchCharacter(chars[0]);
                    blacPaing.Typeface = typeFaceChinese;
                }
            }
            else
            {
                // Values 0 to 3 map to regular, bold, italic and bold italic Roboto.
                if (typeFace == 0)
                {
                    blacPaing.Typeface = robotoFont;
                }
                if (typeFace == 1)
                {
                    blacPaing.Typeface = robotoBoldFont;

                }
                if (typeFace == 2)
                {
                    blacPaing.Typeface = robotoItalicFont;

                }
                if (typeFace == 3)
                {
                    blacPaing.Typeface = robotoItalicBoldFont;

                }
            }


            blacPaing.TextSize = fontSize;
            if (val != null)
            {
                canvas.DrawText(val, x, y, blacPaing);
            }

        }
        /// <summary>
        /// True when any character falls in the tested range starting at 0x4E00, the start of the
        /// CJK Unified Ideographs block; null gives false.
        /// </summary>
        public bool IsChinese(string text)
        {
            if (text == null)
                return false;

            return text.Any(c => c >= 0x4E00 && c <= 0x31350);
        }


        /// <summary>
        /// Height of the current clip in local, transformed coordinates, truncated to int.
        /// </summary>
        public int getHeightView()
        {
            return (int)canvas.LocalClipBounds.Height;
        }

        public float getScrollXPos()
        {
            return translateX;
        }

        public float getScrollYPos()
        {
            return translateY;
        }

        /// <summary>
        /// Truncated to int before being returned as float.
        /// </summary>
        public float getWidthView()
        {
            return (int)canvas.LocalClipBounds.Width;
        }

        /// <summary>
        /// Starts collecting export pages; width and height give the aspect ratio applied on the
        /// next newPage.
        /// </summary>
        public void initPdfExport(int width, int height)
        {
            pagesPdf = new List<PDF.Picture>();
            this.width = width;
            this.height = height;

        }

        /// <summary>
        /// Sends drawing to a new white page bitmap with content shifted up by yStartPage, so the
        /// region starting at that y appears at the top of the page.
        /// </summary>
        public void newPage(float yStartPage)
        {


            if (pagesPdf != null)
            {

                // Only the first page after initPdfExport sets the size. Width comes from the
                // current canvas clip and height keeps the export aspect ratio: export 595 by 842
                // with clip width 1190 gives 1684. Zeroing width then makes later pages reuse that
                // size.
                if (width > 0)
                {
                    pageWidth = (int)canvas.LocalClipBounds.Width;
                    pageHeight = (height * pageWidth) / width;
                    width = 0;
                    height = 0;

                }
                // The previous page is disposed here, so endPage must run before the next newPage
                // or that page is never stored.
                pageCanvas?.Dispose();
                bitmapScorePage?.Dispose();
                bitmapScorePage = new SKBitmap(pageWidth, pageHeight, false);
                SKCanvas canvasAux = new SKCanvas(bitmapScorePage);
                pageCanvas = canvasAux;

                using (SKPaint paint = new SKPaint())
                {
                    paint.Color = SKColors.White;
                    canvasAux.DrawRect(0, 0, pageWidth, pageHeight, paint);
                }
                // The translate comes after the white fill, so the background covers the whole
                // bitmap whatever the offset.
                canvasAux.Translate(0, -yStartPage);
                canvas = canvasAux;
            }

        }

        /// <summary>
        /// Encodes the current page bitmap as JPEG at quality 100 and appends it with the page
        /// size. Calling it twice without a newPage in between appends the same image twice.
        /// </summary>
        public void endPage()
        {
            if (pagesPdf != null && bitmapScorePage != null)
            {

                using (SKImage image = SKImage.FromBitmap(bitmapScorePage))
                using (SKData data = image.Encode(SKEncodedImageFormat.Jpeg, 100))
                {
                    byte[] imgPerBloq = ReadFully(data.AsStream());
                    PDF.Picture pdfPage = new PDF.Picture();
                    pdfPage.Data = imgPerBloq;
                    pdfPage.Width = pageWidth;
                    pdfPage.Height = pageHeight;
                    pagesPdf.Add(pdfPage);
                }
            }
        }

        /// <summary>
        /// Returns the live list, or null before initPdfExport or after closePdfExport.
        /// </summary>
        public List<PDF.Picture> getPdfExported()
        {

            return pagesPdf;
        }


        /// <summary>
        /// Only drops the list; the canvas field still points at the last page canvas.
        /// </summary>
        public void closePdfExport()
        {
            pagesPdf = null;
        }

        /// <summary>
        /// Copies the stream into a byte array in 16 KiB chunks until Read returns 0.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }


        /// <summary>
        /// Translate comes before scale, so the scroll offsets are in unscaled screen units while
        /// drawing coordinates are multiplied by zoom. Scroll x 100 with zoom 2 maps x 60 to 20.
        /// Each call adds to the canvas's existing matrix.
        /// </summary>
        public void scaleDisplay(float zoomLevel)
        {
            canvas.Translate(-translateX, -translateY);
            canvas.Scale(zoomLevel);
        }

        /// <summary>
        /// Only stores the offsets; they take effect at the next scaleDisplay.
        /// </summary>
        public void scrollToPos(float scrollx, float scrolly)
        {

            translateX = scrollx;
            translateY = scrolly;

        }


        private void allignText(int allignOriginal)
        {
            if (allignOriginal == 0)
            {
                blacPaing.TextAlign = SKTextAlign.Left;
            }
            if (allignOriginal == 1)
            {
                blacPaing.TextAlign = SKTextAlign.Center;
            }
            if (allignOriginal == 2)
            {
                blacPaing.TextAlign = SKTextAlign.Right;
            }


        }

        /// <summary>
        /// Persists until a call that resets the color, such as drawRect, drawCircle,
        /// drawRectPageDivision or red symbol text.
        /// </summary>
        public void setColor(byte r, byte g, byte b, byte a)
        {
            blacPaing.Color = new SKColor(r, g, b, a);
        }
    }
}
