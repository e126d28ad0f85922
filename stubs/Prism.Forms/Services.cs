// Stand-in for the Prism.Forms package: page dialogs on the page on screen, and DependencyService access.
using System;
using System.Threading.Tasks;
using Prism.Common;
using Xamarin.Forms;

namespace Prism.Services
{
    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);
        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);
        Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons);
    }

    // Shows each dialog on the main thread, on the page on screen: the top modal page or the main page, down to its current tab.
    internal sealed class PageDialogService : IPageDialogService
    {
        readonly Application _application;

        internal PageDialogService(Application application)
        {
            _application = application;
        }

        public Task DisplayAlertAsync(string title, string message, string cancelButton)
        {
            return OnPage(async page =>
            {
                await page.DisplayAlert(title, message, cancelButton);
                return true;
            });
        }

        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton)
        {
            return OnPage(page => page.DisplayAlert(title, message, acceptButton, cancelButton));
        }

        public Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons)
        {
            return OnPage(page => page.DisplayActionSheet(title, cancelButton, destroyButton, otherButtons));
        }

        Task<T> OnPage<T>(Func<Page, Task<T>> show)
        {
            return MainThread.InvokeAsync(() =>
            {
                var page = PageUtilities.GetCurrentPage(PageUtilities.GetTopPage(_application));
                if (page == null)
                    throw new InvalidOperationException("There is no page to show the dialog on.");
                return show(page);
            });
        }
    }

    // Hands Get<T> to Xamarin.Forms' DependencyService.
    public class DependencyService
    {
        public T Get<T>() where T : class
        {
            return Xamarin.Forms.DependencyService.Get<T>();
        }
    }
}
