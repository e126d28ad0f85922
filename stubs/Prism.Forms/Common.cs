// Stand-in for the Prism.Forms package: helpers for finding the page on screen and calling its page and view model.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Common
{
    public static class PageUtilities
    {
        // The page the user sees inside page: the selected tab or the top of a navigation stack, all the way down.
        public static Page GetCurrentPage(Page page)
        {
            return DisplayedPages(page).LastOrDefault();
        }

        // The top modal page, else the main page.
        internal static Page GetTopPage(Application application)
        {
            var main = application?.MainPage;
            return main?.Navigation.ModalStack.LastOrDefault() ?? main;
        }

        // page, then its current child, then that child's current child, and so on.
        internal static IEnumerable<Page> DisplayedPages(Page page)
        {
            while (page != null)
            {
                yield return page;
                var next = (page as IPageContainer<Page>)?.CurrentPage;
                page = ReferenceEquals(next, page) ? null : next;
            }
        }

        // The pages page holds: tabs, or the pages of a navigation stack.
        internal static IEnumerable<Page> ChildPages(Page page)
        {
            if (page is MultiPage<Page> tabs)
                return tabs.Children;
            if (page is NavigationPage navigationPage)
                return navigationPage.Navigation.NavigationStack;
            return Enumerable.Empty<Page>();
        }

        // Calls action once on each page, and on each page's binding context, that implements T.
        internal static void Invoke<T>(IEnumerable<Page> pages, Action<T> action) where T : class
        {
            var called = new HashSet<object>();
            foreach (var page in pages.ToList())
            {
                foreach (var target in new object[] { page, page.BindingContext })
                {
                    if (target is T aware && called.Add(target))
                        action(aware);
                }
            }
        }

        // Destroys the pages page holds (last first), then page; each page and view model once.
        internal static void DestroyPage(Page page)
        {
            if (page != null)
                Invoke<IDestructible>(PagesInside(page), destructible => destructible.Destroy());
        }

        static IEnumerable<Page> PagesInside(Page page)
        {
            return ChildPages(page).Reverse().ToList().SelectMany(PagesInside).Concat(new[] { page });
        }
    }

    // Runs work on the Forms main thread; with no Forms platform installed it runs inline.
    internal static class MainThread
    {
        static bool HasPlatform
        {
            get
            {
                try
                {
                    return Device.PlatformServices != null;
                }
                catch (InvalidOperationException)
                {
                    return false;
                }
            }
        }

        internal static void Post(Action action)
        {
            if (HasPlatform)
                Device.BeginInvokeOnMainThread(action);
            else
                action();
        }

        // Runs function at once on the main thread, else posts it there.
        internal static Task<T> InvokeAsync<T>(Func<Task<T>> function)
        {
            return HasPlatform && Device.IsInvokeRequired ? Device.InvokeOnMainThreadAsync(function) : function();
        }
    }
}
