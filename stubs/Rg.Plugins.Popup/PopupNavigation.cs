// Stand-in for the Rg.Plugins.Popup package: the popup stack, kept apart from the Forms modal stack.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public interface IPopupNavigation
    {
        /// <summary>The open popups, bottom first; the last one is on top.</summary>
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
    }

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();

        public static Task PushAsync(PopupPage page, bool animate = true) => Instance.PushAsync(page, animate);

        public static Task PopAsync(bool animate = true) => Instance.PopAsync(animate);
    }

    internal class PopupNavigationImpl : IPopupNavigation
    {
        readonly object _gate = new object();
        readonly List<PopupPage> _stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get { lock (_gate) return _stack.ToList(); }
        }

        /// <summary>
        /// The animate flag is ignored here, unlike Rg.Plugins.Popup, where it decides whether the
        /// page's animation plays.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));
            return OnMainThread(() =>
            {
                lock (_gate)
                {
                    if (_stack.Contains(page))
                        throw new InvalidOperationException("This popup is already open.");
                    _stack.Add(page);
                }
                // Shown over the application, so resources and styles resolve through it. Marking the page and
                // its views as on screen (IsPlatformEnabled) is the platform's part: it reads PopupStack.
                if (Application.Current != null)
                    page.Parent = Application.Current;
                page.SendAppearing();
            });
        }

        public Task PopAsync(bool animate = true) => OnMainThread(() =>
        {
            PopupPage page;
            lock (_gate)
            {
                // An empty stack gives InvalidOperationException here, whereas Rg.Plugins.Popup
                // throws IndexOutOfRangeException.
                if (_stack.Count == 0)
                    throw new InvalidOperationException("There is no popup to close.");
                page = _stack[_stack.Count - 1];
                _stack.RemoveAt(_stack.Count - 1);
            }
            Close(page);
        });

        public Task PopAllAsync(bool animate = true) => OnMainThread(() =>
        {
            List<PopupPage> pages;
            lock (_gate)
            {
                // Rg.Plugins.Popup throws IndexOutOfRangeException here too, not
                // InvalidOperationException.
                if (_stack.Count == 0)
                    throw new InvalidOperationException("There is no popup to close.");
                pages = _stack.ToList();
                _stack.Clear();
            }
            for (var i = pages.Count - 1; i >= 0; i--)
                Close(pages[i]);
        });

        static void Close(PopupPage page)
        {
            page.SendDisappearing();
            if (page.Parent == Application.Current)
                page.Parent = null;
        }

        static Task OnMainThread(Action action)
        {
            if (OffMainThread())
                return Device.InvokeOnMainThreadAsync(action);
            try
            {
                action();
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }

        // Without a Forms platform there is no main-thread queue: run on the caller's thread.
        static bool OffMainThread()
        {
            try { return Device.IsInvokeRequired; }
            catch (InvalidOperationException) { return false; }
        }
    }
}
