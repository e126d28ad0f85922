// Stand-in for the Prism.Forms package: the navigation service, bound to one page, that creates pages and wires their view models.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public interface INavigationService
    {
        Task NavigateAsync(string name);
        Task NavigateAsync(string name, INavigationParameters parameters);
        Task NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated);
        Task GoBackAsync();
        Task GoBackAsync(INavigationParameters parameters);
        Task GoBackAsync(INavigationParameters parameters, bool? useModalNavigation, bool animated);
    }

    // Relative names push on top of the bound page: inside its NavigationPage if it has one (unless
    // useModalNavigation is true), else modally. "/Name", or any name while there is no main page, replaces
    // the main page. GoBack pops the bound page. Failures go to the error output and are never thrown.
    internal sealed class PageNavigationService : INavigationService
    {
        readonly IContainerProvider _container;
        readonly Application _application;

        internal PageNavigationService(IContainerProvider container, Application application, Page page)
        {
            _container = container;
            _application = application;
            Page = page;
        }

        // The page this service belongs to; null for the application's service, which works on the page on top.
        internal Page Page { get; private set; }

        public Task NavigateAsync(string name) => NavigateAsync(name, null, null, true);

        public Task NavigateAsync(string name, INavigationParameters parameters) => NavigateAsync(name, parameters, null, true);

        public async Task NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            try
            {
                await Navigate(name, Prepare(parameters, NavigationMode.New), useModalNavigation, animated);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Navigation to '" + name + "' failed: " + ex.Message);
            }
        }

        public Task GoBackAsync() => GoBackAsync(null, null, true);

        public Task GoBackAsync(INavigationParameters parameters) => GoBackAsync(parameters, null, true);

        public async Task GoBackAsync(INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            try
            {
                // The useModalNavigation argument is ignored here, unlike Prism, which uses it to
                // choose between a modal pop and a NavigationPage pop; this stub decides from
                // where the page sits.
                await GoBack(Prepare(parameters, NavigationMode.Back), animated);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Going back from '" + (Page ?? PageUtilities.GetTopPage(_application))?.GetType().Name + "' failed: " + ex.Message);
            }
        }

        static NavigationParameters Prepare(INavigationParameters parameters, NavigationMode mode)
        {
            var prepared = parameters as NavigationParameters ?? new NavigationParameters();
            if (parameters != null && !ReferenceEquals(parameters, prepared))
            {
                foreach (var entry in parameters)
                    prepared.Add(entry.Key, entry.Value);
            }
            prepared.Mode = mode;
            return prepared;
        }

        async Task Navigate(string name, NavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            var absolute = name.StartsWith("/", StringComparison.Ordinal);
            var key = name.Trim('/');
            // Prism parses deep links such as "A/B" and query strings such as "A?id=1" into
            // several pages and parameters, while this stub rejects both, so such a call ends in
            // the error output and navigates nowhere.
            if (key.Length == 0 || key.IndexOfAny(new[] { '/', '?' }) >= 0)
                throw new NotSupportedException("only a single page name, optionally with a leading '/', is supported");
            var page = CreatePage(key);
            var oldMain = _application.MainPage;

            if (absolute || oldMain == null)
            {
                var leaving = PageUtilities.DisplayedPages(PageUtilities.GetTopPage(_application)).ToList();
                var oldModals = oldMain?.Navigation.ModalStack.ToList() ?? new List<Page>();
                Popping = true;
                try
                {
                    for (var i = oldModals.Count; i > 0; i--)
                        await oldMain.Navigation.PopModalAsync(false);
                }
                finally
                {
                    Popping = false;
                }
                _application.MainPage = page;
                PageUtilities.Invoke<INavigationAware>(leaving, aware => aware.OnNavigatedFrom(parameters));
                OnNavigatedToNewPage(page, parameters);
                foreach (var old in oldModals.AsEnumerable().Reverse().Concat(new[] { oldMain }))
                    PageUtilities.DestroyPage(old);
                return;
            }

            var source = Page ?? PageUtilities.GetTopPage(_application);
            var navigationPage = source as NavigationPage ?? source.Parent as NavigationPage;
            var leavingPages = PageUtilities.DisplayedPages(source).ToList();
            if (navigationPage != null && useModalNavigation != true)
                await navigationPage.PushAsync(page, animated);
            else
                await source.Navigation.PushModalAsync(page, animated);
            PageUtilities.Invoke<INavigationAware>(leavingPages, aware => aware.OnNavigatedFrom(parameters));
            OnNavigatedToNewPage(page, parameters);
        }

        async Task GoBack(NavigationParameters parameters, bool animated)
        {
            var page = Page ?? PageUtilities.GetTopPage(_application);
            while (page?.Parent is MultiPage<Page> holder)
                page = holder;
            if (page == null)
                throw new InvalidOperationException("there is no page");

            Page popped;
            Page returnedTo;
            if (page.Parent is NavigationPage navigationPage && navigationPage.Navigation.NavigationStack.Count > 1
                && ReferenceEquals(navigationPage.CurrentPage, page))
            {
                await navigationPage.PopAsync(animated);
                popped = page;
                returnedTo = navigationPage;
            }
            else
            {
                var modal = page.Parent as NavigationPage ?? page;
                if (!ReferenceEquals(_application.MainPage?.Navigation.ModalStack.LastOrDefault(), modal))
                    throw new InvalidOperationException("the page is not on top of a navigation or modal stack");
                Popping = true;
                try
                {
                    await modal.Navigation.PopModalAsync(animated);
                }
                finally
                {
                    Popping = false;
                }
                popped = modal;
                returnedTo = PageUtilities.GetTopPage(_application);
            }

            OnPopped(popped, returnedTo, parameters);
        }

        // True while this service pops a modal page itself.
        internal static bool Popping { get; private set; }

        internal static void OnPopped(Page popped, Page returnedTo, NavigationParameters parameters = null)
        {
            parameters = parameters ?? Prepare(null, NavigationMode.Back);
            PageUtilities.Invoke<INavigationAware>(PageUtilities.DisplayedPages(popped), aware => aware.OnNavigatedFrom(parameters));
            PageUtilities.Invoke<INavigationAware>(PageUtilities.DisplayedPages(returnedTo), aware => aware.OnNavigatedTo(parameters));
            PageUtilities.DestroyPage(popped);
        }

        // A new page and, for a tabbed page, every tab hear OnNavigatedTo.
        static void OnNavigatedToNewPage(Page page, NavigationParameters parameters)
        {
            PageUtilities.Invoke<INavigationAware>(new[] { page }.Concat(PageUtilities.ChildPages(page)), aware => aware.OnNavigatedTo(parameters));
        }

        // Resolves the page registered under name with a service bound to it, then wires its view model
        // and those of its tabs that have none.
        Page CreatePage(string name)
        {
            var navigation = new PageNavigationService(_container, _application, null);
            var page = _container.Resolve(typeof(object), name, (typeof(INavigationService), navigation)) as Page;
            if (page == null)
                throw new InvalidOperationException("no page is registered for navigation under this name");
            navigation.Page = page;
            if (page is MultiPage<Page> tabs)
            {
                foreach (var tab in tabs.Children.Where(child => child.BindingContext == null && !WiredOrOptedOut(child)).ToList())
                    WireViewModel(_container, _application, tab, null);
            }
            if (!WiredOrOptedOut(page))
                WireViewModel(_container, _application, page, navigation);
            return page;
        }

        // A view that set ViewModelLocator.AutowireViewModel itself was wired then (true) or opted out (false).
        static bool WiredOrOptedOut(Page page) => ViewModelLocator.GetAutowireViewModel(page).HasValue;

        // Sets view.BindingContext to its view model, resolved with a navigation service bound to view,
        // when one is registered for the view or found by name; otherwise leaves it as it is.
        internal static void WireViewModel(IContainerProvider container, Application application, BindableObject view, PageNavigationService navigation)
        {
            var viewModelType = ViewModelLocator.GetViewModelType(view.GetType());
            if (viewModelType == null)
                return;
            navigation = navigation ?? new PageNavigationService(container, application, view as Page);
            view.BindingContext = container.Resolve(viewModelType, (typeof(INavigationService), navigation));
        }
    }
}
