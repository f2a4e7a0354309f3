using SkiaSharp;
using Color = Xamarin.Forms.Color;
using Keyboard = Xamarin.Forms.Keyboard;
using Xamarin.Forms;
using WelteRix.environmentModels;
using Xamarin.Forms.Xaml;
using SkiaSharp.Views.Forms;
using SKEncodedImageFormat = SkiaSharp.SKEncodedImageFormat;
using View = Xamarin.Forms.View;

namespace WelteRix
{
    public partial class ScoreScreen : ContentPage, ScoreUI
    {
        /// <summary>
        /// Stored preference key names; changing one orphans values already saved under the old
        /// name. These fields are public static and not readonly, so any code can reassign them at
        /// runtime.
        /// </summary>
        public static string OUTPUT_MODE_KEY = "outputMode";
        public static string ZOOM_KEY = "zoom_key_inst";
        public static string CHORD_KEY = "chord_key";
        /// <summary>
        /// The index of the editor's submenu; the play options are 0 and the metronome options 1.
        /// </summary>
        public static int EDITOR_INDEX = 2;
    }
}
