// The host: what Android does when the user opens the app, on a machine without Android. It points the app's
// server addresses at one server, starts the main thread, creates MainActivity and runs its start-up
// (OnCreate, OnStart, OnResume), and records what the headless screen shows, one line each:
//   PAGE: <type>            a page came on screen
//   ALERT: / SHEET: / PROMPT: <title | message> [buttons] -> <button chosen>
//   TOAST: <text>           an Android or plugin toast
//   NOTIFY: <title | text>  a notification posted on the device
//   OPEN: <uri>             a link handed to the browser or store
//   CRASH: <exception>      an exception escaped work on the main thread (the loop goes on; see Errors)
// Dialogs are answered from Answers (button texts, first in first out: for an alert, the accept text
// accepts and anything else cancels; for a prompt, the text entered) and otherwise cancelled.
// One app runs at a time in a process; Start again after the previous one has exited.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GarsaTec.Droid;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Configuration = Infra.Common.Config.Configuration;
using Screen = Android.Runtime.HeadlessScreen;

namespace GarsaTec.Host
{
    public sealed class AppHost
    {
        public const string DefaultServer = "http://127.0.0.1:5080/";
        private static readonly object Gate = new object();
        private static AppHost running;
        private static string cacheDirectorySet;

        private readonly object linesGate = new object();
        private readonly List<string> lines = new List<string>();
        private readonly List<Exception> errors = new List<Exception>();
        private readonly List<Page> pages = new List<Page>();
        private readonly TaskCompletionSource<bool> exited = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        private event Action linesChanged;

        private AppHost(string serverUrl)
        {
            ServerUrl = serverUrl;
        }

        /// <summary>The server every address of the app points at, ending in "/".</summary>
        public string ServerUrl { get; }

        public MainActivity Activity { get; private set; }

        /// <summary>Write each screen line to the console as well.</summary>
        public bool Echo { get; set; }

        /// <summary>Scripted dialog answers (button texts, or a prompt's text), used first in first out.</summary>
        public ConcurrentQueue<string> Answers { get; } = new ConcurrentQueue<string>();

        /// <summary>Every line the screen showed, in order.</summary>
        public IReadOnlyList<string> Lines
        {
            get
            {
                lock (linesGate)
                {
                    return lines.ToList();
                }
            }
        }

        /// <summary>Every page that came on screen (each "PAGE:" line), in order.</summary>
        public IReadOnlyList<Page> PagesShown
        {
            get
            {
                lock (linesGate)
                {
                    return pages.ToList();
                }
            }
        }

        /// <summary>Exceptions that escaped work on the main thread.</summary>
        public IReadOnlyList<Exception> Errors
        {
            get
            {
                lock (linesGate)
                {
                    return errors.ToList();
                }
            }
        }

        /// <summary>Completes when the app has quit (its activity finished) and the main thread ended.</summary>
        public Task Exited => exited.Task;

        public Application App => Application.Current;

        /// <summary>The page on top: the top popup if one is open, else the innermost page on screen. Read it on the main thread.</summary>
        public Page CurrentPage => (Page)PopupNavigation.Instance.PopupStack.LastOrDefault() ?? HeadlessPlatform.CurrentPage;

        public event Action<string> LineShown;

        /// <summary>
        /// Opens the app against <paramref name="serverUrl"/> (null: GARSATEC_SERVER, else http://127.0.0.1:5080/)
        /// and returns once the app has its MainPage. <paramref name="dataDirectory"/> is the app's private folder
        /// (null: the platform's default); the cache (MONKEYCACHE_DIR) goes under it unless the environment sets
        /// it. <paramref name="answers"/> go into <see cref="Answers"/> before the app starts.
        /// </summary>
        public static AppHost Start(string serverUrl = null, string dataDirectory = null, bool echo = false, TimeSpan? timeout = null, IEnumerable<string> answers = null)
        {
            var host = new AppHost(ServerAddress(serverUrl)) { Echo = echo };
            foreach (var answer in answers ?? Enumerable.Empty<string>())
            {
                host.Answers.Enqueue(answer);
            }
            lock (Gate)
            {
                if (running != null)
                {
                    throw new InvalidOperationException("An app is running already; stop it first.");
                }
                running = host;
            }
            try
            {
                host.Open(dataDirectory, timeout ?? TimeSpan.FromSeconds(60));
            }
            catch
            {
                MainThread.Stop();
                host.Exited.Wait(TimeSpan.FromSeconds(10));
                host.Detach();
                throw;
            }
            return host;
        }

        public static string ServerAddress(string serverUrl)
        {
            var url = serverUrl ?? Environment.GetEnvironmentVariable("GARSATEC_SERVER");
            if (string.IsNullOrWhiteSpace(url))
            {
                url = DefaultServer;
            }
            return url.EndsWith("/", StringComparison.Ordinal) ? url : url + "/";
        }

        /// <summary>
        /// Points every server address of the app at one server, the production ones the shipped app
        /// uses and the development ones its developer switch picks; product_env stays as the app sets it.
        /// </summary>
        public static void PointAppAt(string url)
        {
            Configuration.Pro_GarsaTec_api = Configuration.Dev_GarsaTec_api = url;
            Configuration.Pro_KhuyenMai_api = Configuration.Dev_KhuyenMai_api = url;
            Configuration.Pro_web = Configuration.Dev_web = url;
            Configuration.Pro_msg = Configuration.Dev_msg = url;
            Configuration.Pro_Auth = Configuration.Dev_Auth = url;
            Configuration.Pro_Auth_FogotPassword = Configuration.Dev_Auth_FogotPassword = url;
            Configuration.Pro_MGarsaTec_api = Configuration.Dev_MGarsaTec_api = url;
            Configuration.Pro_KeyCloak_Root = Configuration.Dev_KeyCloak_Root = url;
            Configuration.Pro_Web_api = Configuration.Dev_Web_api = url;
            Configuration.Pro_Mobile_api = Configuration.Dev_Mobile_api = url;
            Configuration.Pro_DanhMuc_api = Configuration.Dev_DanhMuc_api = url;
            Configuration.Pro_File_url = Configuration.Dev_File_url = url;
            Configuration.Pro_Admin_url = Configuration.Dev_Admin_url = url;
            Configuration.Pro_HoaDonHN_web = Configuration.Dev_HoaDonHN_web = url;
            Configuration.Pro_HoaDonSG_web = Configuration.Dev_HoaDonSG_web = url;
        }

        private void Open(string dataDirectory, TimeSpan timeout)
        {
            PointAppAt(ServerUrl);
            if (dataDirectory != null)
            {
                HeadlessPlatform.AppDataDirectory = dataDirectory;
            }
            var cache = Environment.GetEnvironmentVariable("MONKEYCACHE_DIR");
            if (string.IsNullOrEmpty(cache) || cache == cacheDirectorySet)
            {
                cacheDirectorySet = Path.Combine(HeadlessPlatform.AppDataDirectory, "cache");
                Environment.SetEnvironmentVariable("MONKEYCACHE_DIR", cacheDirectorySet);
            }
            Screen.Shown += Show;
            Plugin.Toast.CrossToastPopUp.ToastShown += ShowToast;
            MainThread.UnhandledException += Crashed;
            HeadlessPlatform.PageShown += PageShown;
            HeadlessPlatform.AnswerAlert = AnswerAlert;
            HeadlessPlatform.AnswerActionSheet = AnswerActionSheet;
            HeadlessPlatform.AnswerPrompt = AnswerPrompt;

            var thread = new Thread(() =>
            {
                try
                {
                    MainThread.Run();
                }
                finally
                {
                    Detach();
                    exited.TrySetResult(true);
                }
            })
            {
                Name = "main",
                IsBackground = true,
            };
            thread.Start();

            // The system creates the activity and brings it to the front, one lifecycle step at a time.
            Wait(MainThread.InvokeAsync(() =>
            {
                Activity = new MainActivity();
                Activity.PerformCreate(null);
            }), timeout, "MainActivity.OnCreate");
            Wait(MainThread.InvokeAsync(() => Activity.PerformStart()), timeout, "MainActivity.OnStart");
            Wait(MainThread.InvokeAsync(() => Activity.PerformResume()), timeout, "MainActivity.OnResume");
            var deadline = DateTime.UtcNow + timeout;
            while (!Wait(MainThread.InvokeAsync(() => App?.MainPage != null), timeout, "MainPage"))
            {
                if (Exited.IsCompleted)
                {
                    throw new InvalidOperationException("The app quit before it showed a page.");
                }
                if (DateTime.UtcNow > deadline)
                {
                    throw new TimeoutException("The app set no MainPage within " + timeout + ".");
                }
                Thread.Sleep(20);
            }
        }

        private T Wait<T>(Task<T> task, TimeSpan timeout, string what)
        {
            if (Task.WhenAny(task, Exited, Task.Delay(timeout)).GetAwaiter().GetResult() != task)
            {
                throw new TimeoutException(what + " did not finish within " + timeout + ".");
            }
            return task.GetAwaiter().GetResult();
        }

        private void Wait(Task task, TimeSpan timeout, string what) => Wait(task.ContinueWith(t =>
        {
            t.GetAwaiter().GetResult();
            return true;
        }, TaskScheduler.Default), timeout, what);

        private void Detach()
        {
            Screen.Shown -= Show;
            Plugin.Toast.CrossToastPopUp.ToastShown -= ShowToast;
            MainThread.UnhandledException -= Crashed;
            HeadlessPlatform.PageShown -= PageShown;
            lock (Gate)
            {
                if (running == this)
                {
                    running = null;
                }
            }
        }

        public Task InvokeAsync(Action action) => MainThread.InvokeAsync(action);

        public Task<T> InvokeAsync<T>(Func<T> func) => MainThread.InvokeAsync(func);

        public Task InvokeAsync(Func<Task> func) => MainThread.InvokeAsync(func);

        public Task<T> InvokeAsync<T>(Func<Task<T>> func) => MainThread.InvokeAsync(func);

        /// <summary>The back button.</summary>
        public Task PressBackAsync() => InvokeAsync(() => Activity.OnBackPressed());

        /// <summary>Closes the app (as when its activity finishes) and waits until it has quit.</summary>
        public void Stop(TimeSpan? timeout = null)
        {
            if (!Exited.IsCompleted)
            {
                MainThread.Post(() => Activity?.Finish());
                Exited.Wait(timeout ?? TimeSpan.FromSeconds(30));
            }
        }

        /// <summary>Waits for a screen line that matches, looking from line number <paramref name="from"/> on.</summary>
        public async Task<string> WaitForLineAsync(Func<string, bool> match, TimeSpan? timeout = null, int from = 0)
        {
            var changed = new SemaphoreSlim(0);
            Action signal = () => changed.Release();
            linesChanged += signal;
            try
            {
                var deadline = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(30));
                while (true)
                {
                    var found = Lines.Skip(from).FirstOrDefault(match);
                    if (found != null)
                    {
                        return found;
                    }
                    var left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || Exited.IsCompleted)
                    {
                        throw new TimeoutException("No matching screen line. Lines:\n" + string.Join("\n", Lines.Skip(from)));
                    }
                    await changed.WaitAsync(left).ConfigureAwait(false);
                }
            }
            finally
            {
                linesChanged -= signal;
            }
        }

        /// <summary>
        /// Waits until a page of type <typeparamref name="TPage"/> has come on screen, as page number
        /// <paramref name="from"/> of <see cref="PagesShown"/> or later, and returns it (it may have been covered since).
        /// </summary>
        public async Task<TPage> WaitForPageAsync<TPage>(TimeSpan? timeout = null, int from = 0) where TPage : Page
        {
            var deadline = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(30));
            while (true)
            {
                if (PagesShown.Skip(from).OfType<TPage>().FirstOrDefault() is TPage page)
                {
                    return page;
                }
                if (DateTime.UtcNow > deadline || Exited.IsCompleted)
                {
                    throw new TimeoutException(typeof(TPage).Name + " did not come on screen. Lines:\n" + string.Join("\n", Lines));
                }
                await Task.Delay(20).ConfigureAwait(false);
            }
        }

        private void Show(string line)
        {
            lock (linesGate)
            {
                lines.Add(line);
            }
            if (Echo)
            {
                Console.WriteLine(line);
            }
            LineShown?.Invoke(line);
            linesChanged?.Invoke();
        }

        private void PageShown(Page page)
        {
            lock (linesGate)
            {
                pages.Add(page);
            }
        }

        private void ShowToast(string text) => Show("TOAST: " + text);

        private void Crashed(Exception e)
        {
            lock (linesGate)
            {
                errors.Add(e);
            }
            Show("CRASH: " + e.GetType().FullName + ": " + e.Message);
        }

        private bool AnswerAlert(AlertArguments args) => Answers.TryDequeue(out var answer) && args.Accept != null && answer == args.Accept;

        private string AnswerActionSheet(ActionSheetArguments args) => Answers.TryDequeue(out var answer) ? answer : args.Cancel;

        private string AnswerPrompt(PromptArguments args) => Answers.TryDequeue(out var answer) ? answer : null;
    }
}
