// Stand-in for Android.Widget.Toast (Mono.Android): a toast shown prints its text as "toast: TEXT".
using Android.Content;
using Host;

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast
    {
        private readonly string text;

        private Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        public void Show()
        {
            Phone.Print("toast: " + text);
        }
    }
}
