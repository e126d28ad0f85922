using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Infra.Common.ViewModels;
using Prism.Navigation;
using Xamarin.Forms;

namespace Infra.Common.Views
{
    /// <summary>
    /// Base of the pages shown in the main tabs. It keeps the navigation service, gives pages the
    /// SetProperty helper for their own bindable state, and tells a ChildBaseViewModel when its tab
    /// becomes the current one.
    /// </summary>
    public class ChildContentPage : ContentPage
    {
        private readonly INavigationService _navigationService;

        public ChildContentPage()
        {
        }

        public ChildContentPage(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        /// <summary>
        /// The service given to the constructor, otherwise the one of the page's view model.
        /// </summary>
        public INavigationService NavigationService =>
            _navigationService ?? (BindingContext as BaseViewModel)?.NavigationService;

        /// <summary>
        /// Stores value and raises PropertyChanged for propertyName; returns false and does nothing
        /// when the value is unchanged.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Inside a TabbedPage a page appears when its tab is selected.
            if (Parent is TabbedPage && BindingContext is ChildBaseViewModel viewModel)
            {
                viewModel.OnTabChanged();
            }
        }
    }
}
