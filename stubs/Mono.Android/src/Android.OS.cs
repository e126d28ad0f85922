// Stand-in for Android.OS (Mono.Android): Bundle (string values by key) and the platform version.
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public ICollection<string> KeySet() => values.Keys;

        public string GetString(string key) => values.TryGetValue(key, out var value) ? value : null;

        public void PutString(string key, string value) => values[key] = value;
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
