/*
 * Supplies a web view page with its URL and title, taken from the "url" and "tieude" navigation
 * parameters, and goes back when GoBackCommand runs.
 */
using System;
using Prism.Commands;
using Prism.Navigation;
using Infra.Common.ViewModels;

namespace GarsaTec.MyTicket.ViewModels
{
    public class WebViewHoaDonViewModel : BaseViewModel
    {
        public WebViewHoaDonViewModel(INavigationService navigationService) : base(navigationService)
        {
            GoBackCommand = new DelegateCommand(OnBackCommandExecuted);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // The values are read on every navigation to this page, including back navigation, and
            // a missing parameter gives null. The fields are set directly and then raised, so the
            // bindings update even when the value is the same.
            _url = parameters.GetValue<string>("url");
            _tieuDe = parameters.GetValue<string>("tieude");

            RaisePropertyChanged(nameof(Url));
            RaisePropertyChanged(nameof(TieuDe));
        }

        string _tieuDe;
        public string TieuDe
        {
            get { return _tieuDe; }
            set { SetProperty(ref _tieuDe, value, () => RaisePropertyChanged(nameof(TieuDe))); }
        }

        string _url;
        public string Url
        {
            get { return _url; }
            set { SetProperty(ref _url, value, () => RaisePropertyChanged(nameof(Url))); }
        }

        public DelegateCommand GoBackCommand { get; }
        private async void OnBackCommandExecuted()
        {
            await _navigationService.GoBackAsync();
        }
    }
}
