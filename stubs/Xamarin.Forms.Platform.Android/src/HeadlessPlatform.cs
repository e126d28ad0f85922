// Stand-in for what the Forms Android platform does with the app's pages and dialogs, for a phone without a
// screen; this class itself is not in the real package.
// Pages: each time the main thread runs out of work (when a device would lay out and draw), the page that
// would be on screen is worked out (top modal page, else MainPage, then down through NavigationPage /
// TabbedPage / FlyoutPage to the current page). Pages that left the screen get Disappearing and pages that
// came on it Appearing, as the platform's renderers send them, and the page at the bottom of the screen is
// laid out to the screen's size. A page that appears over the app outside these stacks (a popup library's
// popup, a child of the Application) is treated alike. Each page that appears is shown as
// "PAGE: <type name>"; CurrentPage is the innermost page on screen.
// Dialogs (Page.DisplayAlert, DisplayActionSheet, DisplayPromptAsync) are shown as one line each and
// answered a moment later, as by a tap:
//   AnswerAlert        accept (true) or cancel (false); unset: cancel
//   AnswerActionSheet  the button text chosen; unset: the cancel button
//   AnswerPrompt       the text entered, or null to cancel; unset: cancel
// AppDataDirectory is the app's private folder (Application.Properties, isolated storage).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Forms.Internals;
using Screen = global::Android.Runtime.HeadlessScreen;

namespace Xamarin.Forms.Platform.Android
{
    public static class HeadlessPlatform
    {
        private static readonly object Subscriber = new object();
        private static bool subscribed;
        private static Application application;
        private static bool visible;
        private static List<Page> shown = new List<Page>();
        private static string appDataDirectory;

        /// <summary>Unset: a folder named after the app's package in the user's local application data.</summary>
        public static string AppDataDirectory
        {
            get
            {
                if (appDataDirectory == null)
                {
                    var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
                    return Path.Combine(local.Length > 0 ? local : Path.GetTempPath(), global::Android.App.Application.Context.PackageName);
                }
                return appDataDirectory;
            }
            set => appDataDirectory = value;
        }

        public static Func<AlertArguments, bool> AnswerAlert { get; set; }

        public static Func<ActionSheetArguments, string> AnswerActionSheet { get; set; }

        public static Func<PromptArguments, string> AnswerPrompt { get; set; }

        /// <summary>The page on screen (the innermost current page), or null before the first layout.</summary>
        public static Page CurrentPage => shown.LastOrDefault();

        /// <summary>Raised on the main thread for each page shown as "PAGE: ...", as it comes on screen.</summary>
        public static event Action<Page> PageShown;

        internal static void Init()
        {
            if (subscribed)
            {
                return;
            }
            subscribed = true;
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, args) => ShowAlert(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (page, args) => ShowActionSheet(args));
            MessagingCenter.Subscribe<Page, PromptArguments>(Subscriber, Page.PromptSignalName, (page, args) => ShowPrompt(args));
            MainThread.Idle += Layout;
        }

        internal static void Attach(Application app)
        {
            Detach();
            application = app;
            application.PageAppearing += OnPageAppearing;
        }

        /// <summary>The activity is in front (resumed): its pages are on screen from the next layout on.</summary>
        internal static void SetVisible(bool inFront)
        {
            visible = inFront;
        }

        internal static void Detach()
        {
            if (application != null)
            {
                application.PageAppearing -= OnPageAppearing;
                application = null;
            }
            shown = new List<Page>();
            visible = false;
        }

        private static void OnPageAppearing(object sender, Page page)
        {
            if (!shown.Contains(page) && page.Parent is Application)
            {
                // A page shown over the app outside Forms' own stacks (a popup library's popup).
                Enable(page);
                var screen = new Rectangle(Point.Zero, Device.Info.ScaledScreenSize);
                if (page.Bounds != screen)
                {
                    page.Layout(screen);
                }
                Shown(page);
            }
        }

        private static void Layout()
        {
            if (application == null || !visible)
            {
                return;
            }
            var now = OnScreen(application);
            if (now.SequenceEqual(shown))
            {
                return;
            }
            var before = shown;
            shown = now;
            foreach (var page in now.Where(p => !before.Contains(p)))
            {
                Enable(page);
            }
            foreach (var page in before.AsEnumerable().Reverse().Where(p => !now.Contains(p)))
            {
                page.SendDisappearing();
            }
            var current = now.LastOrDefault();
            if (current != null && current != before.LastOrDefault())
            {
                Shown(current);
            }
            foreach (var page in now.Where(p => !before.Contains(p)))
            {
                page.SendAppearing();
            }
            var screen = new Rectangle(Point.Zero, Device.Info.ScaledScreenSize);
            if (now.Count > 0 && now[0].Bounds != screen)
            {
                now[0].Layout(screen);
            }
        }

        // A page on screen has native views for it and for everything in it (as the platform's renderers
        // mark them); only then does Forms send its dialogs and lay it out.
        private static void Enable(Page page)
        {
            if (page.IsPlatformEnabled)
            {
                return;
            }
            page.IsPlatformEnabled = true;
            foreach (var element in page.Descendants().OfType<VisualElement>())
            {
                element.IsPlatformEnabled = true;
            }
            page.DescendantAdded += (sender, e) =>
            {
                if (e.Element is VisualElement element)
                {
                    element.IsPlatformEnabled = true;
                }
            };
        }

        private static void Shown(Page page)
        {
            Screen.Show("PAGE: " + page.GetType().Name);
            PageShown?.Invoke(page);
        }

        private static List<Page> OnScreen(Application app)
        {
            var pages = new List<Page>();
            var page = app.MainPage;
            if (page == null)
            {
                return pages;
            }
            var modals = page.Navigation.ModalStack;
            if (modals.Count > 0)
            {
                page = modals[modals.Count - 1];
            }
            while (page != null)
            {
                pages.Add(page);
                page = page is IPageContainer<Page> container ? container.CurrentPage
                    : page is FlyoutPage flyout ? flyout.Detail
                    : null;
            }
            return pages;
        }

        private static void ShowAlert(AlertArguments args)
        {
            var accept = AnswerAlert?.Invoke(args) ?? false;
            Screen.Show("ALERT: " + Join(args.Title, args.Message) + " [" + Join(args.Accept, args.Cancel) + "] -> " + (accept ? args.Accept : args.Cancel));
            MainThread.Post(() => args.SetResult(accept));
        }

        private static void ShowActionSheet(ActionSheetArguments args)
        {
            var choice = AnswerActionSheet != null ? AnswerActionSheet(args) : args.Cancel;
            var buttons = new[] { args.Destruction }.Concat(args.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { args.Cancel });
            Screen.Show("SHEET: " + Join(args.Title) + " [" + Join(buttons.ToArray()) + "] -> " + choice);
            MainThread.Post(() => args.SetResult(choice));
        }

        private static void ShowPrompt(PromptArguments args)
        {
            var text = AnswerPrompt?.Invoke(args);
            Screen.Show("PROMPT: " + Join(args.Title, args.Message) + " [" + Join(args.Accept, args.Cancel) + "] -> " + (text ?? args.Cancel));
            MainThread.Post(() => args.SetResult(text));
        }

        private static string Join(params string[] parts) => string.Join(" | ", parts.Where(p => !string.IsNullOrEmpty(p)));
    }
}
