using System;
using Infra.Common.Form.Helpers;
using Infra.Common.ViewModels;
using GarsaTec.Common.Helpers;
using Prism.Commands;
using Prism.Navigation;

namespace GarsaTec.TimVe.ViewModels
{
    /// <summary>
    /// Picks the departure or the return date of the trip. It gets "ngaydi", "ngayve" (DateTime?)
    /// and "ischieudi" (true for the departure date), and goes back with the chosen day as
    /// "ngaydi" or "ngayve", a DateTime.
    /// </summary>
    public class ThongTinNgayPageViewModel : BaseViewModel
    {
        public ThongTinNgayPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            GoBackCommand = new DelegateCommand(OnBackCommandExecuted);
            ChonNgayCommand = new DelegateCommand(OnChonNgayCommandExecuted);
            _isChieuDi = true;
            _ngayChon = DateTime.Today;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            _isChieuDi = parameters.GetValue<bool>("ischieudi");
            _ngayDi = parameters.GetValue<DateTime?>("ngaydi");
            _ngayVe = parameters.GetValue<DateTime?>("ngayve");
            // The calendar opens on the date already chosen, else on the earliest allowed day.
            var ngay = _isChieuDi ? _ngayDi : _ngayVe;
            _ngayChon = ngay != null && ngay.Value.Date >= NgayToiThieu ? ngay.Value.Date : NgayToiThieu;
            RaisePropertyChanged(nameof(TieuDe));
            RaisePropertyChanged(nameof(NgayToiThieu));
            RaisePropertyChanged(nameof(NgayChon));
        }

        bool _isChieuDi;
        DateTime? _ngayDi;
        DateTime? _ngayVe;

        public string TieuDe
        {
            get
            {
                if (_isChieuDi)
                    return TranslateExtension.GetStringTransplated("Select_date_departure");
                return TranslateExtension.GetStringTransplated("Select_date_return");
            }
        }

        /// <summary>
        /// The departure can be today at the earliest; the return not before the departure.
        /// </summary>
        public DateTime NgayToiThieu
        {
            get
            {
                if (!_isChieuDi && _ngayDi != null && _ngayDi.Value.Date > DateTime.Today)
                    return _ngayDi.Value.Date;
                return DateTime.Today;
            }
        }

        DateTime _ngayChon;
        public DateTime NgayChon
        {
            get { return _ngayChon; }
            set { SetProperty(ref _ngayChon, value, () => RaisePropertyChanged(nameof(NgayChon))); }
        }

        public DelegateCommand GoBackCommand { get; }
        private async void OnBackCommandExecuted()
        {
            await _navigationService.GoBackAsync();
        }

        public DelegateCommand ChonNgayCommand { get; }
        /// <summary>
        /// On a round trip (Settings.IsKhuHoi) a departure later than the chosen return moves the
        /// return to the same day, so the pair stays in order.
        /// </summary>
        private async void OnChonNgayCommandExecuted()
        {
            var ngay = _ngayChon.Date;
            if (ngay < NgayToiThieu)
            {
                ngay = NgayToiThieu;
            }
            var returnParams = new NavigationParameters();
            if (_isChieuDi)
            {
                returnParams.Add("ngaydi", ngay);
                if (Settings.IsKhuHoi && _ngayVe != null && _ngayVe.Value.Date < ngay)
                {
                    returnParams.Add("ngayve", ngay);
                }
            }
            else
            {
                returnParams.Add("ngayve", ngay);
            }
            await _navigationService.GoBackAsync(returnParams);
        }
    }
}
