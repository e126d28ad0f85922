// Stand-in for Android.Views (Mono.Android): the activity window (status-bar colour and window flags, kept
// as set) and the touch-event and view types that the activity overrides name.
using System;

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 0x80,
        TurnScreenOn = 0x200000,
    }

    public class Window : Java.Lang.Object
    {
        public Android.Graphics.Color StatusBarColor { get; private set; }
        public WindowManagerFlags Flags { get; private set; }

        public void SetStatusBarColor(Android.Graphics.Color color) => StatusBarColor = color;

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
    }

    public class MotionEvent : Java.Lang.Object
    {
    }

    public class View : Java.Lang.Object
    {
    }
}
