// Stand-in for the services that the Forms Android platform gives Xamarin.Forms.Core (Device.PlatformServices,
// Device.Info, the animation ticker and the app's isolated storage), for a phone without a screen: work goes
// to MainThread, sizes are estimated from text and font size, storage is a folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Answers Forms' platform calls without a screen: work and timer ticks are posted to
    /// MainThread, named font sizes are fixed numbers, native sizes come from NativeSize's text
    /// estimate, and storage is a folder under HeadlessPlatform.AppDataDirectory.
    /// </summary>
    internal sealed class HeadlessPlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly global::Android.App.Activity activity;

        public HeadlessPlatformServices(global::Android.App.Activity activity)
        {
            this.activity = activity;
        }

        public bool IsInvokeRequired => !MainThread.IsMainThread;

        /// <summary>
        /// Always Light in this stub, whereas the Android platform reads the night-mode bits of the
        /// current configuration.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => MainThread.Post(action);

        public Ticker CreateTicker() => new HeadlessTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
            return string.Concat(hash.Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await Http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }
            return await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStorage(HeadlessPlatform.AppDataDirectory);

        /// <summary>
        /// The URI is only printed as an "OPEN:" line in this stub; the Android platform starts an
        /// activity with a view intent for it.
        /// </summary>
        public void OpenUriAction(Uri uri) => global::Android.Runtime.HeadlessScreen.Show("OPEN: " + uri);

        public void QuitApplication() => activity.Finish();

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var run = MainThread.Generation;
            Timer timer = null;
            timer = new Timer(_ => MainThread.Post(() =>
            {
                if (run != MainThread.Generation || !callback())
                {
                    timer.Dispose();
                    return;
                }
                timer.Change(interval, Timeout.InfiniteTimeSpan);
            }));
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// This is an estimate from text length and font size, not a measurement; the Android
        /// platform measures the control's native view instead.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => NativeSize.Estimate(view, widthConstraint, heightConstraint);
    }

    /// <summary>Sizes a native control would ask for: text is about 0.55 em wide a character and 1.2 em a line.</summary>
    internal static class NativeSize
    {
        public static SizeRequest Estimate(VisualElement view, double widthConstraint, double heightConstraint)
        {
            switch (view)
            {
                case Label label:
                    return Text(label.Text ?? label.FormattedText?.ToString(), label.FontSize, 0, 0, widthConstraint, heightConstraint, true);
                case Button button:
                    return Text(button.Text, button.FontSize, 32, 24, widthConstraint, heightConstraint, false, 48);
                case Entry entry:
                    return Text(string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text, entry.FontSize, 8, 16, widthConstraint, heightConstraint, false, 48);
                case Editor editor:
                    return Text(editor.Text, editor.FontSize, 8, 16, widthConstraint, heightConstraint, true, 48);
                case SearchBar searchBar:
                    return Text(searchBar.Text ?? searchBar.Placeholder, searchBar.FontSize, 48, 16, widthConstraint, heightConstraint, false, 48);
                case Picker picker:
                    return Text(picker.SelectedItem?.ToString() ?? picker.Title, picker.FontSize, 8, 16, widthConstraint, heightConstraint, false, 48);
                case DatePicker datePicker:
                    return Text(datePicker.Date.ToString(datePicker.Format), datePicker.FontSize, 8, 16, widthConstraint, heightConstraint, false, 48);
                case TimePicker timePicker:
                    return Text(DateTime.Today.Add(timePicker.Time).ToString(timePicker.Format), timePicker.FontSize, 8, 16, widthConstraint, heightConstraint, false, 48);
                case Switch _:
                    return Fixed(51, 31, widthConstraint, heightConstraint);
                case CheckBox _:
                    return Fixed(32, 32, widthConstraint, heightConstraint);
                case Image _:
                    // No picture is decoded here, so an image has no size of its own.
                    return new SizeRequest(Size.Zero);
                default:
                    return Fixed(40, 40, widthConstraint, heightConstraint);
            }
        }

        private static SizeRequest Fixed(double width, double height, double widthConstraint, double heightConstraint)
            => new SizeRequest(new Size(Math.Min(width, widthConstraint), Math.Min(height, heightConstraint)));

        private static SizeRequest Text(string text, double fontSize, double padX, double padY, double widthConstraint, double heightConstraint, bool wraps, double minHeight = 0)
        {
            if (fontSize <= 0)
            {
                fontSize = 14;
            }
            var charWidth = fontSize * 0.55;
            var lineHeight = Math.Ceiling(fontSize * 1.2);
            var lines = (text ?? string.Empty).Split('\n');
            var longest = lines.Max(l => l.Length) * charWidth;
            var available = Math.Max(charWidth, widthConstraint - padX);
            var lineCount = wraps ? lines.Sum(l => Math.Max(1, (int)Math.Ceiling(l.Length * charWidth / available))) : 1;
            var width = Math.Min(Math.Ceiling(longest) + padX, widthConstraint);
            var height = Math.Min(Math.Max(lineCount * lineHeight + padY, minHeight), heightConstraint);
            return new SizeRequest(new Size(width, height), new Size(Math.Min(charWidth + padX, width), Math.Min(lineHeight + padY, height)));
        }
    }

    /// <summary>The animation clock: about 60 frames a second on the main thread while animations run.</summary>
    internal sealed class HeadlessTicker : Ticker
    {
        private Timer timer;
        private int pending;

        protected override void EnableTimer()
        {
            timer ??= new Timer(_ =>
            {
                if (Interlocked.Exchange(ref pending, 1) == 0)
                {
                    MainThread.Post(() =>
                    {
                        pending = 0;
                        SendSignals();
                    });
                }
            }, null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    internal sealed class HeadlessDeviceInfo : DeviceInfo
    {
        private readonly global::Android.Util.DisplayMetrics metrics;

        public HeadlessDeviceInfo(global::Android.Util.DisplayMetrics metrics)
        {
            this.metrics = metrics;
            // Orientation is set once here, from the metrics given at construction; the Android
            // platform updates it when the configuration changes.
            CurrentOrientation = metrics.HeightPixels >= metrics.WidthPixels ? DeviceOrientation.Portrait : DeviceOrientation.Landscape;
        }

        public override Size PixelScreenSize => new Size(metrics.WidthPixels, metrics.HeightPixels);

        public override Size ScaledScreenSize => new Size(metrics.WidthPixels / metrics.Density, metrics.HeightPixels / metrics.Density);

        public override double ScalingFactor => metrics.Density;
    }

    /// <summary>The app's private storage: files under one folder.</summary>
    internal sealed class FolderStorage : IIsolatedStorageFile
    {
        private readonly string root;

        public FolderStorage(string root)
        {
            this.root = root;
            Directory.CreateDirectory(root);
        }

        private string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path)), TimeSpan.Zero));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }
}
