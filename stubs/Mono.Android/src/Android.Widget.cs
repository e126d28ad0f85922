// Stand-in for Android.Widget.Toast (Mono.Android): Show() puts "TOAST: <text>" on the headless screen.
using Android.Content;
using Android.Runtime;

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public class Toast : Java.Lang.Object
    {
        private readonly string text;

        private Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => HeadlessScreen.Show("TOAST: " + text);
    }
}
