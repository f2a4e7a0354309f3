/*
 * Converts packed RGB pixels to black and white, then searches the result for horizontal staff
 * lines. DO_OCR stores the image width and has ImageBinarizer turn each pixel into 0 or packed
 * white. It then reshapes the flat array into rows of that width and scans every row for long runs
 * of black. Colored pixels are forced to white before any threshold applies, so only grayish ink
 * can become black.
 */
using System;
using System.Collections.Generic;
namespace WelteRix.OCR
{
    public class ImageBinarizer
    {
        // how similar channels of the color should be? (in %)
        int COLOR_TOLERANCE = 15;

        // binarize Image
        public int[] binarize(int[] pixelColors)
        {
            int brightness = 170;
            int[] newImageData = binarizeImage(pixelColors, brightness);

            return newImageData;
        }

        /// <summary>
        /// Picks a threshold from the image itself. Gray values are sorted, and the largest jump
        /// between neighbours is sought only between the 2.5% and 20% positions. For 400 pixels, i
        /// runs from 10 to 79, comparing each value with the next. The lower value of the widest
        /// gap is returned, or 130 if no neighbours differ.
        /// </summary>
        private int getAverageBrightness(int[] pixelColors)
        {
            int[] brightnessValues = new int[pixelColors.Length];
            for (int i = 0; i < pixelColors.Length; ++i)
            {
                int R = getRed(pixelColors[i]);
                int G = getGreen(pixelColors[i]);
                int B = getBlue(pixelColors[i]);

                int blackWhiteColor = this.blackWhiteColor(R, G, B);

                brightnessValues[i] = blackWhiteColor;
            }

            Array.Sort(brightnessValues);

            int lowerthreshold = brightnessValues.Length / 40;
            int upperthreshold = brightnessValues.Length / 5;
            int max_diff_value = 0;
            int bestThreshold = 130; // preset value

            for (int i = lowerthreshold; i < upperthreshold; ++i)
            {
                int diff = Math.Abs(brightnessValues[i] - brightnessValues[i + 1]);

                if (diff > max_diff_value)
                {
                    max_diff_value = diff;
                    bestThreshold = brightnessValues[i];
                }
            }

            return bestThreshold;
        }

        private int[] binarizeImage(int[] pixelColors, int brithness)
        {
            int[] newImageData = new int[pixelColors.Length];

            for (int i = 0; i < pixelColors.Length; ++i)
            {
                int R = getRed(pixelColors[i]);
                int G = getGreen(pixelColors[i]);
                int B = getBlue(pixelColors[i]);

                newImageData[i] = binarizeColor(R, G, B, brithness);
            }

            return newImageData;
        }

        private int binarizeColor(int R, int G, int B, int brightness)
        {
            int S = blackWhiteColor(R, G, B);

            if (S <= brightness)
            {
                S = 0;
            }
            else
            {
                // This is 0xFFFFFF (16777215). After the byte cast in getBidimentionalArray only
                // its low byte remains, which is 255 and matches WHITE.
                S = RGBToInt(255, 255, 255);
            }

            return S;
        }

        /// <summary>
        /// Returns a 0-255 gray value. Any pair of channels differing by 15 or more returns 255;
        /// for example, (200,190,180) gives 255 because red and blue differ by 20. Otherwise the
        /// weights sum to 1 and are truncated, so (100,100,100) gives 100.
        /// </summary>
        public int blackWhiteColor(int R, int G, int B)
        {
            // colored pixels are treated as white:
            int diffRG = Math.Abs(R - G);
            int diffRB = Math.Abs(R - B);
            int diffGB = Math.Abs(G - B);

            if (diffRG >= COLOR_TOLERANCE || diffRB >= COLOR_TOLERANCE || diffGB >= COLOR_TOLERANCE)
            {
                return 255;
            }

            // 'real' brightness of color:
            return (int)(0.2125 * (double)R + 0.7154 * (double)G + 0.0721 * (double)B);
        }

        public static int getBlue(int color)
        {
            // Masked, so the alpha byte of a packed ARGB int (negative when set) does not spill
            // into the channels.
            return color & 0xff;
        }

        public static int getGreen(int color)
        {
            return (color >> 8) & 0xff;
        }

        public static int getRed(int color)
        {
            return (color >> 16) & 0xff;
        }

        private int RGBToInt(int red, int green, int blue)
        {
            int value = red;
            value = (value << 8) + green;
            value = (value << 8) + blue;
            return value;
        }
    }

    public class OCRSheetMusic
    {
        private const int WHITE = 255;
        private const int BLACK = 0;

        private ImageBinarizer imageBinarizer = new ImageBinarizer();
        /// <summary>
        /// Row length used by getBidimentionalArray; it is only valid after DO_OCR sets it.
        /// </summary>
        private int width;

        /// <summary>
        /// Returns the binarized pixels, not the staff lines. width must be positive and should
        /// divide imageData.Length.
        /// </summary>
        public int[] DO_OCR(int[] imageData, int width)
        {
            this.width = width;

            // converte para preto e branco
            int[] binarizedImg = imageBinarizer.binarize(imageData);
            byte[][] imageDataBidimentional = getBidimentionalArray(binarizedImg);

            //acha pautas
            List<EndPointStaff> endPointStaffs = getStaffLines(imageDataBidimentional);



            return binarizedImg;
        }

        private byte[][] getBidimentionalArray(int[] binarizedImg)
        {
            // One row per full width of pixels. Here x is the row and y the column, and each row
            // array is created when y wraps to 0.
            byte[][] array = new byte[binarizedImg.Length / width][];

            for (int i = 0; i < binarizedImg.Length; i++)
            {
                int x = i / width;
                int y = i % width;
                if (y == 0)
                {
                    array[x] = new byte[width];
                }
                array[x][y] = (byte)binarizedImg[i];
            }

            return array;
        }

        /// <summary>
        /// Returns one EndPointStaff per staff line, holding the first and last column where that
        /// row read black.
        /// </summary>
        private List<EndPointStaff> getStaffLines(byte[][] imageDataBidimentional)
        {
            List<EndPointStaff> endPointStaffs = new List<EndPointStaff>();

            // Starts far below 0 so that row 0 can pass the 5-row spacing check.
            int lastLineFound = -100;
            for (int line = 0; line < imageDataBidimentional.Length; line++)
            {
                EndPointStaff endPointStaff = new EndPointStaff();

                bool noiselessLine = false;
                int angle = 0;
                int blackPixelCont = 0;
                int whitePixelCont = 0;

                for (int column = 0; column < imageDataBidimentional[line].Length; ++column)
                {
                    // With angle 0 the displacement is 0, so the scan follows the row itself.
                    double _angle = (Math.PI * angle) / 180;

                    int displacement = (int)((column / Math.Cos(_angle)) * Math.Sin(_angle));

                    int _line = line - displacement;
                    int pixel = WHITE;

                    if (_line >= 0 && _line < imageDataBidimentional.Length)
                    {
                        pixel = imageDataBidimentional[_line][column];

                        // A white pixel takes the value of the row above, then the row below, so a
                        // line one pixel off still counts as black.
                        int beforeLine = _line - 1;
                        int afterLine = _line + 1;

                        if (pixel == WHITE && beforeLine >= 0 )
                        {
                            pixel = imageDataBidimentional[beforeLine][column];
                        }
                        if (pixel==WHITE && afterLine < imageDataBidimentional.Length)
                            {
                            pixel = imageDataBidimentional[afterLine][column];
                        }
                        
                    }

                    if (pixel == BLACK)
                    {
                        if (endPointStaff.X1 == -1 && endPointStaff.Y1 == -1)
                        {
                            endPointStaff.X1 = column;
                            endPointStaff.Y1 = line;
                        }

                        endPointStaff.X2 = column;
                        endPointStaff.Y2 = line;

                        blackPixelCont++;
                    }
                    else
                    {
                        whitePixelCont++;
                    }
                    // Once past the first quarter of the row, the row counts as a line if black
                    // pixels so far are at least twice the white ones. The flag is never cleared
                    // later in the row. For width 100, 18 black and 8 white at column 25
                    // qualifies.
                    if (column >= (imageDataBidimentional[line].Length / 4) && blackPixelCont >= (whitePixelCont * 2))
                    {
                        noiselessLine = true;
                    }
                }

                if (noiselessLine)
                {
                    // Rows within 5 of the last qualifying row are not added, so a thick line
                    // yields only its first row. Rows 10, 11 and 12 give one entry, and row 20
                    // starts another.
                    if ((line - lastLineFound) >= 5)
                    {
                        endPointStaffs.Add(endPointStaff);
                    }

                    lastLineFound = line;
                }
            }

            return endPointStaffs;
        }
    }
}
