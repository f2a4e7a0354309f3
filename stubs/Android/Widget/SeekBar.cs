// Stand-in for Android.Widget.SeekBar (Mono.Android): the slider's native view, with its track and thumb drawables.
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Widget
{
    public class SeekBar
    {
        public SeekBar(Context context)
        {
        }

        public Drawable ProgressDrawable { get; } = new Drawable();

        public Drawable Thumb { get; } = new Drawable();
    }
}
