/*
 * Lets the user pick an image, turns its bytes into a pixel array through the platform file
 * manager, runs OCR on those pixels with the image width, and paints the result on a Skia canvas.
 * The pick handler stores the result and width in fields, then invalidates the canvas so the paint
 * handler redraws from them.
 */
namespace WelteRix
{
    using System;
    using SkiaSharp;
    using SkiaSharp.Views.Forms;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Xamarin.Essentials;
    using System.IO;
    using WelteRix.OCR;
    using WelteRix.xamarinFormsDrawingSkia;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OCRScreen : ContentPage
    {
        
        private SKCanvasView canvasView;
        private SKPaint sKPaint = new SKPaint();

        private int[] pixelData;

        private int width;
        private OCRSheetMusic ocrSheetMusic = new OCRSheetMusic();

        private FileManagerPlatform fileManagerPlatform = new FileManagerPlatform();

        public OCRScreen()
        {
            InitializeComponent();

            canvasView = (SKCanvasView)FindByName("imageView");
            
        }
        
        async void openFile(object sender, EventArgs args)
        {
            var fileResult = await FilePicker.PickAsync();
            if (fileResult == null)
            {
                return;
            }
            using (var stream = await fileResult.OpenReadAsync())
            {
                var bytes = toArray(stream);
                var pixels = await fileManagerPlatform.getPixelsAsync(bytes);
                // Width has to be set before InvalidateSurface, because the paint loop divides
                // array indices by it.
                width = fileManagerPlatform.getImageWidth();
                pixelData = ocrSheetMusic.DO_OCR(pixels, width);
                canvasView.InvalidateSurface();
            }
        }
        private byte[] toArray(Stream input)
        {
            MemoryStream ms = new MemoryStream();
            input.CopyTo(ms);

            return ms.ToArray();
        }
        void imageView_PaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKSurface surface = args.Surface;
            SKCanvas canvas = surface.Canvas;

            canvas.Clear(SKColors.White);
            
            // pixelData stays null until a file has been processed, so earlier paints show only
            // white.
            if (pixelData != null)
            {
                for (var i = 0; i < pixelData.Length; i++)
                {
                    // Each int is read as packed RGB, with red in bits 16 to 23, green in bits 8
                    // to 15 and blue in bits 0 to 7, and the top byte is ignored. For example,
                    // 0x00FF8000 gives r=255, g=128 and b=0.
                    var r = (pixelData[i] >> 16) & 0xff;
                    var g = (pixelData[i] >> 8) & 0xff;
                    var b = (pixelData[i] >> 0) & 0xff;
                    // Indices map row by row: with width 100, i=250 gives x=50 and y=2.
                    var x = i % width;
                    var y = i / width;
                    sKPaint.Color = new SKColor((byte)r, (byte)g, (byte)b);
                    canvas.DrawPoint(new SKPoint(x, y), sKPaint);
                }
            }
        }
                      
    }
    
    
}
