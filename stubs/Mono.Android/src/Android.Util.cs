// Stand-in for Android.Util (Mono.Android): Log writes to the debug trace (what logcat is on a device: not
// the screen), and DisplayMetrics holds the screen size.
namespace Android.Util
{
    public enum LogPriority
    {
        Verbose = 2,
        Debug = 3,
        Info = 4,
        Warn = 5,
        Error = 6,
        Assert = 7,
    }

    public static class Log
    {
        public static int WriteLine(LogPriority priority, string tag, string msg)
        {
            System.Diagnostics.Debug.WriteLine(priority.ToString()[0] + "/" + tag + ": " + msg);
            return 0;
        }

        public static int Debug(string tag, string msg) => WriteLine(LogPriority.Debug, tag, msg);

        public static int Warn(string tag, string msg) => WriteLine(LogPriority.Warn, tag, msg);
    }

    public class DisplayMetrics
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
    }
}
