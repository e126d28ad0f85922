/*
 * Lets the user pick one payment method for a booking, either from the online list or the PAYLATER
 * entry, and return it. OnNavigatedTo loads the methods from the common data service, marks the
 * one that was passed in as active and works out whether PAYLATER is allowed from the departure
 * date. The selection commands keep the chosen entry in _phuongThucTTHienTai and clear the
 * IsActive flag on the other entries. OkCommand either hands the choice back to the previous page
 * or starts a payment-method update for an existing booking. That update is finished in the
 * FinishUpdatePaymentMethodEvent handler, which may open a payment popup or go back.
 */
using System;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using GarsaTec.Common.Models;
using GarsaTec.Common.Services;
using GarsaTec.Common.Events;
using GarsaTec.CheckOut.Services;
using Infra.Common.Form.Helpers;
using Infra.Common.Events;
using Rg.Plugins.Popup.Services;
using GarsaTec.CheckOut.Controls.Popups;
using Xamarin.Forms;
using GarsaTec.Common.Dto;
using Plugin.Multilingual;

namespace GarsaTec.CheckOut.ViewModels
{
    public class PhuongThucThanhToanPageViewModel : Infra.Common.ViewModels.BaseViewModel
    {
        private ICheckOutDataService _dataService;
        private ICheckOutService _checkOutServices;
        private readonly ICommonDataService _commonDataServices;
        private readonly IPageDialogService _pageDialogService;

        private IEventAggregator _eventAggregator { get; }

        #region --Task Func--

        /// <summary>
        /// Holds the last update call started by OkCommand, so a second tap while it is still
        /// running starts no new call.
        /// </summary>
        private Task _task { get; set; }

        #endregion

        #region --Property--

        /// <summary>
        /// For an SML selection these two flags act as a pair of radio buttons: the tap commands
        /// set one and clear the other.
        /// </summary>
        private bool _IsCheckedTheNoiDia;
        public bool IsCheckedTheNoiDia
        {
            get => _IsCheckedTheNoiDia;
            set { SetProperty(ref _IsCheckedTheNoiDia, value, () => RaisePropertyChanged(nameof(IsCheckedTheNoiDia))); }
        }

        private bool _IsCheckedTheQuocTe;
        public bool IsCheckedTheQuocTe
        {
            get => _IsCheckedTheQuocTe;
            set { SetProperty(ref _IsCheckedTheQuocTe, value, () => RaisePropertyChanged(nameof(IsCheckedTheQuocTe))); }
        }

        private BookingInfo _bookingInfo { get; set; }

        /// <summary>
        /// True when the page was opened with frompage "vecuatoi". OkCommand then updates the
        /// booking instead of returning the choice to the previous page.
        /// </summary>
        private bool _isFromVeCuaToi { get; set; }

        /// <summary>
        /// Left at default(DateTime) if no date arrives. Any current time plus BOOK_TS hours is
        /// then later than it, so PAYLATER shows as disabled.
        /// </summary>
        private DateTime ngayDiTau { get; set; }

        private PThucThanhToan _phuongThucTTTraSau;
        public PThucThanhToan PhuongThucTTTraSau
        {
            get => _phuongThucTTTraSau;
            set { SetProperty(ref _phuongThucTTTraSau, value, () => RaisePropertyChanged(nameof(PhuongThucTTTraSau))); }
        }

        /// <summary>
        /// The selected method. After navigation it is replaced by the matching list instance, so
        /// changes to IsActive reach the object the view shows.
        /// </summary>
        private PThucThanhToan _phuongThucTTHienTai;
        public PThucThanhToan PhuongThucTTHienTai
        {
            get => _phuongThucTTHienTai;
            set { SetProperty(ref _phuongThucTTHienTai, value, () => RaisePropertyChanged(nameof(PhuongThucTTHienTai))); }
        }

        private ObservableCollection<PThucThanhToan> _dsPhuongThucThanhToanTrucTuyen;
        public ObservableCollection<PThucThanhToan> DSPhuongThucThanhToanTrucTuyen
        {
            get => _dsPhuongThucThanhToanTrucTuyen;
            set { SetProperty(ref _dsPhuongThucThanhToanTrucTuyen, value, () => RaisePropertyChanged(nameof(DSPhuongThucThanhToanTrucTuyen))); }
        }

        /// <summary>
        /// Copied once from the LOCK_TS setting in the constructor and raised again on each
        /// navigation.
        /// </summary>
        private int _lock_ts;
        public int Lock_TS
        {
            get => _lock_ts;
            set
            {
                SetProperty(ref _lock_ts, value, () => RaisePropertyChanged(nameof(Lock_TS)));
            }
        }

        /// <summary>
        /// Copied from the BOOK_TS setting. It is only used here to build the hour count in the
        /// PAYLATER warning text.
        /// </summary>
        private int _book_ts;
        public int Book_TS
        {
            get => _book_ts;
            set
            {
                SetProperty(ref _book_ts, value, () => RaisePropertyChanged(nameof(Book_TS)));
            }
        }

        /// <summary>
        /// Reads BOOK_TS from settings on every get, not the Book_TS property. The gray icon is
        /// used when PAYLATER is blocked; otherwise the icon comes from the PAYLATER entry.
        /// </summary>
        public string IconPayLater
        {
            get
            {
                if (DateTime.Now.AddHours(_commonDataServices.GetSettings().BOOK_TS) >= ngayDiTau)
                {
                    return "logo_paylater_gray";
                }
                return _phuongThucTTTraSau.Icon;
            }
        }

        /// <summary>
        /// Blocked when now plus BOOK_TS hours reaches the departure. With BOOK_TS 24 at 10:00, a
        /// 09:00 departure the next day gives 10:00 ≥ 09:00, so it is false; an 11:00 departure
        /// gives true.
        /// </summary>
        public bool IsEnabledPayLater
        {
            get
            {
                if (DateTime.Now.AddHours(_commonDataServices.GetSettings().BOOK_TS) >= ngayDiTau)
                {
                    return false;
                }
                return true;
            }
        }

        public bool IsVisibleCanhBao
        {
            get
            {
                return !IsEnabledPayLater;
            }
        }


        #endregion

        #region --Contructor--
        [Obsolete]
        public PhuongThucThanhToanPageViewModel(INavigationService navigationService, ICheckOutService checkOutServices, IPageDialogService pageDialogService,
            IEventAggregator eventAggregator, ICommonDataService commonDataServices, ICheckOutDataService dataService) : base(navigationService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _checkOutServices = checkOutServices;
            _commonDataServices = commonDataServices;
            _dataService = dataService;

            GoBackCommand = new DelegateCommand(OnBackCommandExecuted);
            OkCommand = new DelegateCommand(OnOkCommandExecuted);
            ItemSelectedCommand = new DelegateCommand<Object>(OnItemSelectedCommandExecuted);
            TapThanhToanTraSauCommand = new DelegateCommand<Object>(OnTapThanhToanTraSauCommandExecuted);
            TapTheQuocTeCommand = new DelegateCommand(OnTapTheQuocTeCommandExecuted);
            TapTheNoiDiaCommand = new DelegateCommand(OnTapTheNoiDiaCommandExecuted);

            // Placeholders so that bindings and handlers have objects to read before OnNavigatedTo
            // fills in the real values.
            _dsPhuongThucThanhToanTrucTuyen = new ObservableCollection<PThucThanhToan>();
            _phuongThucTTHienTai = new PThucThanhToan();
            _phuongThucTTTraSau = new PThucThanhToan();
            _lock_ts = _commonDataServices.GetSettings().LOCK_TS;
            _book_ts = _commonDataServices.GetSettings().BOOK_TS;
            _isFromVeCuaToi = false;
            _bookingInfo = new BookingInfo();

            _IsCheckedTheNoiDia = false;
            _IsCheckedTheQuocTe = false;

            // Results arrive on the UI thread, because the handler shows dialogs and navigates.
            // The subscription is removed in Destroy.
            _eventAggregator.GetEvent<FinishUpdatePaymentMethodEvent>().Subscribe(onFinishUpdatePaymentMethodEvent, ThreadOption.UIThread);

            // When the payment popup or the result page sends these messages, this page leaves the
            // stack as well.
            MessagingCenter.Subscribe<CongThanhToanPopup, string>(this,
           "vecuatoi_thanhtoanthanhcong",
           async (sender, bookingCode) =>
           {
               await _navigationService.GoBackAsync();
           });

            MessagingCenter.Subscribe<KetQuaThanhToan, string>(this,
           "backvecuatoi",
           async (sender, bookingCode) =>
           {
               await _navigationService.GoBackAsync();
           });
        }

        #endregion

        /// <summary>
        /// Works out the selection, the departure date and the method lists. Backing fields are
        /// assigned directly here, so the PropertyChanged calls at the end are needed to refresh
        /// the view.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            var frompage = parameters.GetValue<string>("frompage");

            // A missing parameter gives null, which is replaced by an empty method so the MaPTTT
            // comparisons below do not fail.
            _phuongThucTTHienTai = parameters.GetValue<PThucThanhToan>("phuongthucthanhtoan");

            if (_phuongThucTTHienTai == null)
            {
                _phuongThucTTHienTai = new PThucThanhToan();
            }

            // Only an SML method carries card-type choices, so only then are they restored to the
            // page flags.
            if (_phuongThucTTHienTai.MaPTTT == "SML")
            {
                IsCheckedTheNoiDia = _phuongThucTTHienTai.IsCheckedTheNoiDia;
                IsCheckedTheQuocTe = _phuongThucTTHienTai.IsCheckedTheQuocTe;
            }

            // Any other frompage value leaves ngayDiTau and _isFromVeCuaToi as they were.
            if (frompage == "thongtinhanhkhach")
            {
                ngayDiTau = parameters.GetValue<DateTime>("ngayditau");
                _isFromVeCuaToi = false;
            }
            else if (frompage == "vecuatoi")
            {
                _isFromVeCuaToi = true;
                _bookingInfo = parameters.GetValue<BookingInfo>("bookinginfo");

                if (_bookingInfo != null)
                {
                    if (_bookingInfo.VeChieuDi != null)
                    {
                        if (_bookingInfo.VeChieuDi.DanhSachVe != null)
                        {
                            // The departure comes from the first ticket of the outbound leg. If
                            // any object on the way is null, the date is not changed.
                            this.ngayDiTau = _bookingInfo.VeChieuDi.DanhSachVe[0].NgayDi;
                        }
                    }
                }
            }

            // The PAYLATER code is matched case-insensitively through ToUpper, while "Partner"
            // must match exactly. Both are left out of the online list.
            var dsPhuongThucThanhToanTrucTuyen = _commonDataServices.getDSPhuongThucTT().Where((x) => x.MaPTTT.ToUpper() != "PAYLATER" && x.MaPTTT != "Partner");
            _dsPhuongThucThanhToanTrucTuyen = new ObservableCollection<PThucThanhToan>(dsPhuongThucThanhToanTrucTuyen);
            if (_dsPhuongThucThanhToanTrucTuyen != null)
            {
                foreach (var item in _dsPhuongThucThanhToanTrucTuyen)
                {
                    MappingCongThanhToan(item);
                }
            }

            // The PAYLATER entry is kept apart from the list and bound on its own through
            // PhuongThucTTTraSau.
            var phuongThucTraSau = _commonDataServices.getDSPhuongThucTT().Where((X) => X.MaPTTT.ToUpper() == "PAYLATER").FirstOrDefault();
            if (phuongThucTraSau != null)
            {
                MappingCongThanhToan(phuongThucTraSau);
                _phuongThucTTTraSau = phuongThucTraSau;

                // The incoming selection is PAYLATER. That shared entry becomes the selection, and
                // every list item is switched off.
                if (_phuongThucTTTraSau.MaPTTT == _phuongThucTTHienTai.MaPTTT)
                {
                    if (_phuongThucTTTraSau.IsActive == false)
                    {
                        _phuongThucTTTraSau.IsActive = true;
                    }
                    _phuongThucTTHienTai = _phuongThucTTTraSau;
                    // Select is lazy, so ToList is what actually runs the resets and the change
                    // notifications.
                    _dsPhuongThucThanhToanTrucTuyen.Where((x) => x.IsActive == true).Select((c) => { c.IsActive = false; c.RaisePropertyChange(nameof(c.BackGroundColor)); c.RaisePropertyChange(nameof(c.IsShowTheNoiDia_QuocTe)); return c; }).ToList();
                }
                else
                {
                    // Otherwise the list item whose code matches becomes active and replaces the
                    // incoming object. If no code matches, _phuongThucTTHienTai keeps the incoming
                    // object and nothing is active.
                    _phuongThucTTTraSau.IsActive = false;
                    foreach (var item in _dsPhuongThucThanhToanTrucTuyen)
                    {
                        if (item.MaPTTT == _phuongThucTTHienTai.MaPTTT)
                        {
                            item.IsActive = true;
                            _phuongThucTTHienTai = item;
                        }
                        else
                        {
                            item.IsActive = false;
                        }
                    }
                }
            }

            RaisePropertyChanged(nameof(PhuongThucTTTraSau));
            RaisePropertyChanged(nameof(Lock_TS));
            RaisePropertyChanged(nameof(IconPayLater));

            //Kiem tra PayLater co duoc phep dung hay ko
            RaisePropertyChanged(nameof(IsEnabledPayLater));
            RaisePropertyChanged(nameof(IsVisibleCanhBao));
            RaisePropertyChanged(nameof(DSPhuongThucThanhToanTrucTuyen));
        }

        [Obsolete]
        public override void Destroy()
        {
            _eventAggregator.GetEvent<FinishUpdatePaymentMethodEvent>().Unsubscribe(onFinishUpdatePaymentMethodEvent);
            // A page that has gone must not go back again on a later payment message.
            MessagingCenter.Unsubscribe<CongThanhToanPopup, string>(this, "vecuatoi_thanhtoanthanhcong");
            MessagingCenter.Unsubscribe<KetQuaThanhToan, string>(this, "backvecuatoi");
        }

        #region --Command--

        public DelegateCommand GoBackCommand { get; }
        private async void OnBackCommandExecuted()
        {
            await _navigationService.GoBackAsync();
        }

        public DelegateCommand OkCommand { get; }
        private async void OnOkCommandExecuted()
        {
            // An empty code means nothing was chosen, for example the placeholder created when no
            // method was passed in.
            if (!String.IsNullOrEmpty(_phuongThucTTHienTai.MaPTTT))
            {
                // The page's card-type flags are copied onto the SML method so the choice travels
                // with the returned object.
                if (_phuongThucTTHienTai.MaPTTT == "SML")
                {
                    _phuongThucTTHienTai.IsCheckedTheNoiDia = this.IsCheckedTheNoiDia;
                    _phuongThucTTHienTai.IsCheckedTheQuocTe = this.IsCheckedTheQuocTe;
                }

                // Opened from the passenger flow: the choice goes back as a "phuongthucthanhtoan"
                // parameter with frompage "thanhtoan", so the previous page knows where it came
                // from.
                if (!_isFromVeCuaToi)
                {
                    var navigationParams = new NavigationParameters
                  {
                      { "frompage", "thanhtoan" },
                      { "phuongthucthanhtoan", _phuongThucTTHienTai },
                  };

                    await _navigationService.GoBackAsync(navigationParams);
                }
                else
                {
                    // A call that is still running blocks a new one. The outcome is handled in
                    // onFinishUpdatePaymentMethodEvent, not here.
                    if (_task == null || _task.IsCompleted)
                    {
                        // Example: SML with IsCheckedTheNoiDia true and culture vi-VN sends Locale
                        // "vn" and CardScheme "AtmCard". Any non-SML method sends an empty
                        // CardScheme, and other cultures send "en".
                        _task = _checkOutServices.UpdatePaymentMethodAsync(new UpdateBookingInput
                        {
                            BookingCode = _bookingInfo.BookingPerson.BookingCode,
                            CongTT = _phuongThucTTHienTai.MaPTTT,
                            Locale = CrossMultilingual.Current.CurrentCultureInfo.Name == "vi-VN" ? "vn" : "en",
                            CardScheme = _phuongThucTTHienTai.MaPTTT == "SML" ? (_phuongThucTTHienTai.IsCheckedTheNoiDia == true ? "AtmCard" : "CreditCard") : ""
                        });
                    }
                }
            }
            else
            {
                await _pageDialogService.DisplayAlertAsync(
                       TranslateExtension.GetStringTransplated("Notification"),
                       TranslateExtension.GetStringTransplated("You_have_not_selected_a_payment_method"),
                       TranslateExtension.GetStringTransplated("Close"));
            }
        }

        public DelegateCommand<Object> ItemSelectedCommand { get; }
        /// <summary>
        /// Selecting an entry that is already active does nothing. Otherwise the old entry is
        /// switched off and the new one on, and BackGroundColor is raised on both so their colours
        /// refresh.
        /// </summary>
        public void OnItemSelectedCommandExecuted(Object item)
        {
            var phuongThuc = item as PThucThanhToan;
            if (phuongThuc.IsActive == false)
            {
                _phuongThucTTHienTai.IsActive = false;
                _phuongThucTTHienTai.RaisePropertyChange(nameof(_phuongThucTTHienTai.BackGroundColor));
                phuongThuc.IsActive = !phuongThuc.IsActive;
                _phuongThucTTHienTai = phuongThuc;
                _phuongThucTTHienTai.RaisePropertyChange(nameof(_phuongThucTTHienTai.BackGroundColor));

                // A newly chosen SML method starts with the IsCheckedTheNoiDia option checked, and
                // any other method clears both flags.
                if (_phuongThucTTHienTai.MaPTTT == "SML")
                {
                    IsCheckedTheNoiDia = true;
                    IsCheckedTheQuocTe = false;
                }
                else
                {
                    IsCheckedTheNoiDia = false;
                    IsCheckedTheQuocTe = false;
                }

                // Picking from the list always clears the separately bound PAYLATER entry.
                _phuongThucTTTraSau.IsActive = false;
                RaisePropertyChanged(nameof(PhuongThucTTTraSau));
            }
        }

        public DelegateCommand<Object> TapThanhToanTraSauCommand { get; }
        /// <summary>
        /// Tapping PAYLATER while it is blocked only shows a warning that contains the Book_TS hour
        /// count. An entry that is already active is ignored.
        /// </summary>
        public async void OnTapThanhToanTraSauCommandExecuted(Object item)
        {
            if (IsEnabledPayLater)
            {
                var phuongThucTraSau = item as PThucThanhToan;
                if (phuongThucTraSau.IsActive == false)
                {
                    // Card-type flags left over from an SML selection are cleared.
                    if (_phuongThucTTHienTai.MaPTTT == "SML")
                    {
                        IsCheckedTheNoiDia = false;
                        IsCheckedTheQuocTe = false;
                    }

                    phuongThucTraSau.IsActive = !phuongThucTraSau.IsActive;
                    _phuongThucTTHienTai = phuongThucTraSau;

                    // Every list item is switched off. ToList forces the lazy Select to run for
                    // its side effects.
                    _dsPhuongThucThanhToanTrucTuyen.Select((c) =>
                    {
                        c.IsActive = false;
                        c.RaisePropertyChange(nameof(c.BackGroundColor));
                        return c;
                    }).ToList();
                    phuongThucTraSau.RaisePropertyChange(nameof(phuongThucTraSau.BackGroundColor));
                }
            }
            else
            {
                await _pageDialogService.DisplayAlertAsync(
                      TranslateExtension.GetStringTransplated("Notification"),
                      TranslateExtension.GetStringTransplated("You_are_only_allowed_to_choose_to_pay_after_departure_time") + " " + this.Book_TS.ToString() + " " + TranslateExtension.GetStringTransplated("hours_ please_choose_online_payment"),
                      TranslateExtension.GetStringTransplated("Close"));
            }
        }

        public DelegateCommand TapTheNoiDiaCommand { get; }
        /// <summary>
        /// Works only while an active SML method is selected. Tapping the option that is already
        /// checked does nothing, so one of the two stays checked.
        /// </summary>
        private void OnTapTheNoiDiaCommandExecuted()
        {

            if (_phuongThucTTHienTai.MaPTTT == "SML" && _phuongThucTTHienTai.IsActive == true)
            {
                if (!IsCheckedTheNoiDia)
                {
                    IsCheckedTheNoiDia = true;
                    IsCheckedTheQuocTe = !IsCheckedTheNoiDia;
                }
            }
        }

        public DelegateCommand TapTheQuocTeCommand { get; }
        /// <summary>
        /// Mirror of the IsCheckedTheNoiDia tap: the IsCheckedTheQuocTe option is checked and the
        /// other is cleared.
        /// </summary>
        private void OnTapTheQuocTeCommandExecuted()
        {
            if (_phuongThucTTHienTai.MaPTTT == "SML" && _phuongThucTTHienTai.IsActive == true)
            {
                if (!IsCheckedTheQuocTe)
                {
                    IsCheckedTheQuocTe = true;
                    IsCheckedTheNoiDia = !IsCheckedTheQuocTe;
                }
            }
        }

        #endregion

        #region --Event Func--

        [Obsolete]
        private async void onFinishUpdatePaymentMethodEvent(BackGrndMsg msg)
        {
            if (msg.Code != "ERROR")
            {
                var result = (UpdateBookingOutput)msg.Data;
                if (result != null)
                {
                    // Status 1 stores the PaymentId, status 0 shows ErrorMsg and goes back, and
                    // any other status does nothing.
                    if (result.Status == 1)
                    {
                        _bookingInfo.PaymentId = result.PaymentId;

                        // A redirect URL means payment continues in a popup opened with
                        // "vecuatoi". Its success message goes back through the MessagingCenter
                        // subscription in the constructor.
                        if (!String.IsNullOrEmpty(result.RedirectUrl))
                        {
                            var bookingInfoInput = new BookingInfoInput
                            {
                                bookingCode = _bookingInfo.BookingPerson.BookingCode,
                                mobile = _bookingInfo.BookingPerson.Mobile,
                                email = _bookingInfo.BookingPerson.Email
                            };

                            var congTT = new CongThanhToanPopup("vecuatoi", _bookingInfo.BookingPerson.BookingCode, result.RedirectUrl, bookingInfoInput, _bookingInfo.PaymentId, _bookingInfo.TongTienText, _pageDialogService, _checkOutServices);
                            await PopupNavigation.PushAsync(congTT, true);
                        }
                        else
                        {
                            // Without a redirect no gateway step is needed. The booking details
                            // are requested again and then the page goes back.
                            var bookingInfoInput = new BookingInfoInput
                            {
                                bookingCode = _bookingInfo.BookingPerson.BookingCode,
                                mobile = _bookingInfo.BookingPerson.Mobile,
                                email = _bookingInfo.BookingPerson.Email
                            };

                            await _checkOutServices.GetBookingInfosAsync(bookingInfoInput);
                            await _navigationService.GoBackAsync();
                        }
                    }
                    else if (result.Status == 0)
                    {
                        await _pageDialogService.DisplayAlertAsync(
                                      TranslateExtension.GetStringTransplated("Notification"),
                                      result.ErrorMsg,
                                      TranslateExtension.GetStringTransplated("Close"));

                        await _navigationService.GoBackAsync();
                    }
                }
            }
            else
            {
                if (!String.IsNullOrEmpty(msg.Message))
                {
                    await _pageDialogService.DisplayAlertAsync(
                           TranslateExtension.GetStringTransplated("Error_message"),
                           msg.Message,
                           TranslateExtension.GetStringTransplated("Close"));
                }
            }
        }

        /// <summary>
        /// Fills in the translated title and description for known gateway codes, and shows the
        /// card-type options only for SML. Codes match exactly, so a "PAYLATER" entry gets no text,
        /// and unknown codes are left unchanged.
        /// </summary>
        private void MappingCongThanhToan(PThucThanhToan congTT)
        {
            if (congTT == null)
            {
                return;
            }

            switch (congTT.MaPTTT)
            {
                case "NL":
                    congTT.TieuDe = TranslateExtension.GetStringTransplated("NganLuong_title");
                    congTT.MoTa = TranslateExtension.GetStringTransplated("NganLuong_description") + "\n" + TranslateExtension.GetStringTransplated("NganLuong_description1");
                    congTT.IsShowTheNoiDia_QuocTe = false;
                    break;
                case "SML":
                    congTT.TieuDe = TranslateExtension.GetStringTransplated("Napas_title");
                    congTT.MoTa = TranslateExtension.GetStringTransplated("Napas_description");
                    congTT.IsShowTheNoiDia_QuocTe = true;
                    break;
                case "VNP":
                    congTT.TieuDe = TranslateExtension.GetStringTransplated("VNPay_title");
                    congTT.MoTa = TranslateExtension.GetStringTransplated("VNPay_description");
                    congTT.IsShowTheNoiDia_QuocTe = false;
                    break;
                case "PAYOO":
                    congTT.TieuDe = TranslateExtension.GetStringTransplated("Payoo_title");
                    congTT.MoTa = TranslateExtension.GetStringTransplated("Payoo_description");
                    congTT.IsShowTheNoiDia_QuocTe = false;
                    break;
                case "PayLater":
                    congTT.TieuDe = TranslateExtension.GetStringTransplated("Paylater_title");
                    congTT.MoTa = TranslateExtension.GetStringTransplated("Paylater_description");
                    congTT.IsShowTheNoiDia_QuocTe = false;
                    break;
                default:
                    break;
            }
        }

        #endregion
    }
}
