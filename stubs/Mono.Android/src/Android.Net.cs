// Stand-in for Android.Net.Uri (Mono.Android): the address of a file that one app hands to another in an
// intent (a file:// address here; a device's apps also use content:// addresses).
namespace Android.Net
{
    public class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        private Uri(string scheme, string path)
        {
            Scheme = scheme;
            Path = path;
        }

        public string Scheme { get; }

        public string Path { get; }

        public static Uri FromFile(Java.IO.File file) => new Uri("file", file.AbsolutePath);

        public override string ToString() => Scheme + "://" + Path;
    }
}
