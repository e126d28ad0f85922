// Stand-in for Android.OS (Mono.Android): Bundle (string and parcelable values by key), the parcelable
// marker and the platform version.
using System.Collections.Generic;

namespace Android.OS
{
    /// <summary>A value that can travel in an intent (a file's address, for instance).</summary>
    public interface IParcelable
    {
    }

    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public ICollection<string> KeySet() => values.Keys;

        public string GetString(string key) => values.TryGetValue(key, out var value) ? value as string : null;

        public void PutString(string key, string value) => values[key] = value;

        public IParcelable GetParcelable(string key) => values.TryGetValue(key, out var value) ? value as IParcelable : null;

        public void PutParcelable(string key, IParcelable value) => values[key] = value;
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        O = 26,
        Q = 29,
        Tiramisu = 33,
    }

    public static class Build
    {
        public static class VERSION
        {
            // The API level the app is built for (Android 13).
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Tiramisu;
        }
    }
}
