// Stand-in for Android.Content, .PM and .Res (Mono.Android): contexts, the clipboard, intents, the manifest enums that the
// [Activity] attribute takes, the installed package's info (read from the AndroidManifest.xml that ships
// beside the app, as a device reads the installed one) and the device resources (screen metrics).
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Android.OS;
using Android.Util;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string ClipboardService = "clipboard";

        // The system services: one of each for the whole device.
        private static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();

        public virtual Android.Content.Res.Resources Resources => Android.Content.Res.Resources.System;

        public virtual string PackageName => PM.PackageManager.Installed.PackageName;

        public virtual PM.PackageManager PackageManager => PM.PackageManager.Installed;

        public virtual PM.ApplicationInfo ApplicationInfo => PM.PackageManager.Installed.ApplicationInfo;

        public virtual ContentResolver ContentResolver { get; } = new ContentResolver();

        /// <summary>The app's cache folder (in the machine's temporary folder, named after the package).</summary>
        public virtual Java.IO.File CacheDir
        {
            get
            {
                var path = Path.Combine(Path.GetTempPath(), PackageName, "cache");
                Directory.CreateDirectory(path);
                return new Java.IO.File(path);
            }
        }

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            lock (services)
            {
                if (!services.TryGetValue(name, out var service))
                {
                    service = name == NotificationService ? new Android.App.NotificationManager()
                        : name == ClipboardService ? new ClipboardManager() : (Java.Lang.Object)null;
                    services[name] = service;
                }
                return service;
            }
        }
    }

    /// <summary>The device clipboard: one clip at a time.</summary>
    public class ClipboardManager : Java.Lang.Object
    {
        public ClipData PrimaryClip { get; set; }
    }

    public class ClipData : Java.Lang.Object
    {
        private readonly Item[] items;

        private ClipData(string label, params Item[] items)
        {
            Label = label;
            this.items = items;
        }

        public string Label { get; }

        public int ItemCount => items.Length;

        public static ClipData NewPlainText(string label, string text) => new ClipData(label, new Item(text));

        public Item GetItemAt(int index) => items[index];

        public class Item : Java.Lang.Object
        {
            public Item(string text)
            {
                Text = text;
            }

            public string Text { get; }
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; set; }

        public string DataString { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string Type { get; private set; }

        public ICollection<string> Categories { get; } = new List<string>();

        public Bundle Extras { get; private set; }

        /// <summary>
        /// Categories is a list in this stub, so adding the same category twice lists it twice;
        /// Android keeps an intent's categories as a set.
        /// </summary>
        public Intent AddCategory(string category)
        {
            Categories.Add(category);
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            (Extras ??= new Bundle()).PutString(name, value);
            return this;
        }

        public Intent PutExtra(string name, IParcelable value)
        {
            (Extras ??= new Bundle()).PutParcelable(name, value);
            return this;
        }

        /// <summary>
        /// Unlike Android, where setting the type clears any Data set before it (and setting Data
        /// clears the type), this stub keeps both.
        /// </summary>
        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }
    }

    public enum TrimMemory
    {
        RunningModerate = 5,
        RunningLow = 10,
        RunningCritical = 15,
        UiHidden = 20,
        Background = 40,
        Moderate = 60,
        Complete = 80,
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        KeyboardHidden = 0x20,
        Orientation = 0x80,
        ScreenSize = 0x400,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        None = 0,
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        /// <summary>The app icon's resource id (0: the manifest names none).</summary>
        public int Icon { get; set; }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public long LongVersionCode { get; set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        private const string AndroidNs = "http://schemas.android.com/apk/res/android";
        private static PackageManager installed;
        private readonly PackageInfo info;

        private PackageManager(PackageInfo info)
        {
            this.info = info;
        }

        /// <summary>The installed app: AndroidManifest.xml beside the app's files, if there is one.</summary>
        internal static PackageManager Installed => installed ??= new PackageManager(ReadManifest(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")));

        internal string PackageName => info.PackageName;

        internal ApplicationInfo ApplicationInfo { get; } = new ApplicationInfo();

        /// <summary>The intent that opens the package as its launcher icon does.</summary>
        public Intent GetLaunchIntentForPackage(string packageName)
        {
            // The intent here names no component, unlike Android's, which is aimed at the
            // package's launcher activity; a package other than the installed one gives null in
            // both.
            return packageName == info.PackageName ? new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher) : null;
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != info.PackageName)
            {
                throw new NameNotFoundException(packageName);
            }
            return info;
        }

        private static PackageInfo ReadManifest(string path)
        {
            if (!File.Exists(path))
            {
                // With no manifest beside the app, the package is the fixed name app at version
                // 1.0 with code 1; a missing or unparsable versionCode in a manifest gives 0.
                return new PackageInfo { PackageName = "app", VersionName = "1.0", LongVersionCode = 1 };
            }
            var manifest = XDocument.Load(path).Root;
            long.TryParse((string)manifest.Attribute(XName.Get("versionCode", AndroidNs)), out var code);
            return new PackageInfo
            {
                PackageName = (string)manifest.Attribute("package"),
                VersionName = (string)manifest.Attribute(XName.Get("versionName", AndroidNs)),
                LongVersionCode = code,
            };
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        /// <summary>The device's resources. Its screen defaults to a 1080 x 1920 phone at density 3 (360 x 640 dp).</summary>
        public static Resources System { get; } = new Resources();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920, Density = 3f };
    }
}
