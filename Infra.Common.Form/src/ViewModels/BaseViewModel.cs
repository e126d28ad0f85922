using System;
using System.Threading.Tasks;
using Infra.Common.Form.Controls;
using Infra.Common.Services;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

namespace Infra.Common.ViewModels
{
    /// <summary>
    /// Base of the page view models: keeps the navigation service bound to the page, gives the
    /// property-change helpers of BindableBase and receives the navigation callbacks.
    /// </summary>
    public class BaseViewModel : BindableBase, INavigationAware, IDestructible
    {
        protected INavigationService _navigationService;

        private bool _isBusy;

        public BaseViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        /// <summary>
        /// Raised by Destroy, once the page of this view model has left the screen for good.
        /// </summary>
        internal event EventHandler Destroyed;

        internal INavigationService NavigationService => _navigationService;

        /// <summary>
        /// True while the view model loads data; pages show a loading hint.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public virtual void Destroy()
        {
            Destroyed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Navigates from this view model's page; a name starting with "/" replaces the main page.
        /// </summary>
        public Task NavigateAsync(string name, INavigationParameters parameters = null)
        {
            return _navigationService.NavigateAsync(name, parameters);
        }

        /// <summary>
        /// Closes this view model's page.
        /// </summary>
        public Task GoBackAsync()
        {
            return _navigationService.GoBackAsync();
        }

        /// <summary>
        /// Takes the focus from the input field that has it and asks the platform to close the soft
        /// keyboard.
        /// </summary>
        public void HidenKeyboard()
        {
            (FocusControl.FocusedObject as VisualElement)?.Unfocus();
            try
            {
                DependencyService.Get<IKeyboardService>()?.HideKeyboard();
            }
            catch (InvalidOperationException)
            {
                // Forms is not initialised, so there is no platform keyboard to close.
            }
        }
    }
}
