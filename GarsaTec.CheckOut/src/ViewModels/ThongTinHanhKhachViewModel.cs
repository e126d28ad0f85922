/*
 * Drives a Prism/Xamarin.Forms checkout page. It turns the seats held in the static Settings lists
 * into one row per passenger, pairs outbound and return tickets, asks the checkout service for
 * promotions, checks buyer and passenger input, and submits the booking. The service calls are not
 * awaited: GetKhuyenMaiOnlyAsync, SaveBookingsAsync and the adult-ticket popup report back through
 * aggregator events, whose handlers are subscribed in the constructor and change this object's
 * state on the UI thread. The shared _task field gates popups, navigations and the save call, so a
 * second tap is ignored while one is still running. After a successful save, the save handler
 * refreshes the local caches, resets Settings and navigates back with "isbackroot" set.
 */
using Infra.Common.Events;
using Infra.Common.Form.Helpers;
using GarsaTec.Common.Events;
using GarsaTec.Common.Helpers;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;


using GarsaTec.CheckOut.Controls.Popups;
using GarsaTec.CheckOut.Events;
using GarsaTec.CheckOut.Services;
using GarsaTec.Common.Dto;
using GarsaTec.Common.Models;
using Newtonsoft.Json;
using Plugin.Multilingual;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;


namespace GarsaTec.CheckOut.ViewModels
{
    /// <summary>
    /// State is split between fields of this object and static Settings values (the seat lists,
    /// BookingCode, IsKhuHoi, Duration, DanhSachHK). OnNavigatedTo reads those Settings values on
    /// its first arrival, and the save handler resets them.
    /// </summary>
    public class ThongTinHanhKhachViewModel : Infra.Common.ViewModels.BaseViewModel
    {
        ICheckOutDataService _dataService;
        ICheckOutService _checkOutServices;
        GarsaTec.Common.Services.ICommonDataService _commonDataServices;
        /// <summary>
        /// Get-only property, assigned only in the constructor. Destroy must unsubscribe through
        /// this same aggregator instance.
        /// </summary>
        IEventAggregator _eventAggregator { get; }

        IPageDialogService _pageDialogService;
        /// <summary>
        /// Backing field for IsLoading. OnOkCommandExecuted sets it at the start. On the direct
        /// save path it stays true until onFinishSaveBookingsEvent clears it.
        /// </summary>
        bool _IsLoading;
        /// <summary>
        /// The three aggregator subscriptions and the two MessagingCenter subscriptions made here
        /// are removed again in Destroy.
        /// </summary>
        public ThongTinHanhKhachViewModel(INavigationService navigationService,
                                            ICheckOutDataService dataService,
                                            ICheckOutService checkOutServices,
                                            GarsaTec.Common.Services.ICommonDataService commonDataServices,
                                            IEventAggregator eventAggregator,
                                            IPageDialogService pageDialogService) : base(navigationService)
        {
            _eventAggregator = eventAggregator;
            _checkOutServices = checkOutServices;
            _dataService = dataService;
            _commonDataServices = commonDataServices;
            _pageDialogService = pageDialogService;

            // Several of these handlers check the shared _task before starting anything, so a
            // navigation or popup that is still in progress is not started a second time.
            GoBackCommand = new DelegateCommand(OnBackCommandExecuted);
            OkCommand = new DelegateCommand(OnOkCommandExecuted);
            ChonHanhKhachCommand = new DelegateCommand<object>(OnChonHanhKhachCommandExecuted);
            TapChonKhuyenMaiCommand = new DelegateCommand<object>(OnTapChonKhuyenMaiCommandExecuted);
            ChonNhapThongTinNguoiMuaCommand = new DelegateCommand(OnChonNhapThongTinNguoiMuaCommandExecuted);
            ChonPhuongThucThanhToanCommand = new DelegateCommand(OnChonPhuongThucThanhToanCommandExecuted);
            ChonNhapThongTinHoaDonCommand = new DelegateCommand(OnChonNhapThongTinHoaDonCommandExecuted);
            ChonXacThucThongTinCommand = new DelegateCommand(OnChonXacThucThongTinCommandExecuted);
            NhaVeCommand = new DelegateCommand<object>(OnNhaVeCommandExecuted);
            // Starts with Settings.BookingCode, the same code that goes into the promotion request
            // and later into BookingInfoInput. OnNavigatedTo copies cached buyer fields into this
            // object instead of replacing it, so the code is kept.
            _nguoiDatVe = new BookingPerson() { BookingCode = Settings.BookingCode };

            // Stays empty until OnNavigatedTo builds the rows on a New arrival.
            _danhSachHK = new ObservableCollection<ThongTinHanhKhach>();

            // SaveBookings builds its own SaveBookingInput rather than reading this one.
            _bookingInfo = new SaveBookingInput();
            _inputKhuyenMai = new InputKhuyenMaiOnly();
            _khuyenMai = new OutputKhuyenMaiOnly();
            // Both ticks start off. OnNavigatedTo restores the agreement tick from the cache.
            _isCheckedHoaDon = false;
            _isCheckedXacThuc = false;
            // Gives bindings an empty train until OnNavigatedTo replaces it with the "taudi"
            // parameter. TauVe stays null until a round trip sets it.
            TauDi = new DMTau();
            _IsLoading = false;
            // UIThread makes Prism run each handler on the UI thread, so the handlers can change
            // bound collections and raise property changes directly. These three events carry the
            // results of calls this class starts without awaiting.
            _eventAggregator.GetEvent<FinishGetKhuyenMaiOnlyEvent>().Subscribe(onFinishGetKhuyenMaiOnlyEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FinishSaveBookingEvent>().Subscribe(onFinishSaveBookingsEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FinishCheckAdultTicketEvent>().Subscribe(onFinishCheckAdultTicketEvent, ThreadOption.UIThread);
            // Starts with no MaPTTT. So IsShowChonPTTTText is true, and OkCommand stops at the
            // payment check until the payment page returns a method.
            _phuongThucThanhToan = new PThucThanhToan();

            // Handles a promotion chosen in KhuyenMaiPopup. The ticket received is updated in
            // place by UpdateKhuyenMaiInfo, and the total is then re-read through TongTienText. A
            // null ticket is ignored.
            MessagingCenter.Subscribe<KhuyenMaiPopup, HanhKhach>(this, "UpdateKhuyenMai", (sender, hanhKhach) =>
            {
                if (hanhKhach != null)
                {
                    UpdateKhuyenMaiInfo(hanhKhach);
                    RaisePropertyChanged(nameof(TongTienText));
                }
            });
            // Lets whatever counts down Settings.Duration refresh the button text built by
            // XacNhanText. The sender type is object, so a message from any sender matches.
            MessagingCenter.Subscribe<object>(this, "UpdateDuration", (sender) =>
            {
                RaisePropertyChanged(nameof(XacNhanText));
            });
        }

        [Obsolete]
        public override void Destroy()
        {
            // Each Unsubscribe passes the same method group or message key used when subscribing,
            // which is how the aggregator and MessagingCenter find the entry to remove.
            _eventAggregator.GetEvent<FinishGetKhuyenMaiOnlyEvent>().Unsubscribe(onFinishGetKhuyenMaiOnlyEvent);
            _eventAggregator.GetEvent<FinishSaveBookingEvent>().Unsubscribe(onFinishSaveBookingsEvent);
            _eventAggregator.GetEvent<FinishCheckAdultTicketEvent>().Unsubscribe(onFinishCheckAdultTicketEvent);
            MessagingCenter.Unsubscribe<KhuyenMaiPopup, HanhKhach>(this, "UpdateKhuyenMai");
            MessagingCenter.Unsubscribe<object>(this, "UpdateDuration");
        }
        /// <summary>
        /// Prism calls this on every arrival. A New arrival builds the passenger rows, starts the
        /// promotion request and pre-fills the buyer. A Back arrival only reacts to the holding
        /// time and to what the returning child page sent.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                // Keeps only the buyers cached under the current user name. The first of them
                // pre-fills the buyer further down.
                listNguoiDatVeCache = new ObservableCollection<BookingPerson>(_dataService.getListNguoiDatVeCache().Where(x => x.UserName == Settings.Current.UserName));

                TauDi = parameters.GetValue<DMTau>("taudi");
                // Restores the agreement tick that SaveIsCheckXacThuc stored after a previous
                // successful booking.
                _isCheckedXacThuc = _dataService.getIsCheckXacThucCache();

                // listTicketChieuVe exists only on round trips. It records the return tickets
                // already paired, so each return ticket is given to one row.
                if (Settings.IsKhuHoi)
                {
                    TauVe = parameters.GetValue<DMTau>("tauve");
                    listTicketChieuVe = new ObservableCollection<long>();
                }
                List<ListInputKhuyenMaiVeDetail> dsVeChieuDi = new List<ListInputKhuyenMaiVeDetail>();
                // Header and user parts of the promotion request. Only the list of ticket details
                // is built per seat.
                InputKhuyenMaiInfo inputKhuyenMaiInfo = new InputKhuyenMaiInfo()
                {
                    KenhBanVe = "PARTNER",
                    MaCV = Infra.Common.Config.Configuration.MaCV,
                    BookingCode = Settings.BookingCode
                };
                InputKhuyenMaiUserInfo inputKhuyenMaiUserInfo = new InputKhuyenMaiUserInfo()
                {
                    BookingType = 0,
                    VoucherCode = "",
                    HoiVien = ""
                };
                // One row per outbound seat. Each row starts with the first passenger type from
                // the common data, or an empty PThuc when that list is empty, and that type is
                // marked selected.
                foreach (DMLoaiChoVatLy item in Settings.DanhSachVeXinChieuDi)
                {
                    ThongTinHanhKhach thongTinHK = new ThongTinHanhKhach
                    {
                        DoiTuong = _commonDataServices.getListDoiTuongKH().FirstOrDefault() ?? new PThuc(),
                    };
                    thongTinHK.DoiTuong.IsSelected = true;
                    // GetItemHanhKhach returns a new object for each seat, so the block below runs
                    // for every outbound seat.
                    HanhKhach veChieuDi = GetItemHanhKhach(item, true);
                    if (veChieuDi != null)
                    {
                        thongTinHK.VeChieuDi = veChieuDi;
                        // Settings.DanhSachHK holds the rows that GoBackCommand saved. Coming back
                        // to this page therefore restores name, ID and type by matching the
                        // outbound TicketId.
                        if (Settings.DanhSachHK != null)
                        {
                            ThongTinHanhKhach hk = Settings.DanhSachHK
                                                                    .Where(x => x.VeChieuDi != null && x.VeChieuDi.TicketId == item.TicketId)
                                                                    .FirstOrDefault();
                            if (hk != null)
                            {
                                // The restored DoiTuong is the saved row's own object, not a new
                                // one, and it is marked selected again.
                                thongTinHK.DoiTuong = hk.DoiTuong ?? new PThuc();
                                thongTinHK.HoTen = hk.HoTen;
                                thongTinHK.SoGiayTo = hk.SoGiayTo;
                                thongTinHK.DoiTuong.IsSelected = true;
                            }
                        }
                        // Promotion detail for this outbound ticket. RefTicketID starts at 0 and
                        // is linked further down if a return ticket gets paired. MaPT comes from
                        // the row's type as it stands now, including a restored one.
                        dsVeChieuDi.Add(new ListInputKhuyenMaiVeDetail()
                        {
                            ChoSo = veChieuDi.ChoSo,
                            GaDenKM = TauDi.GaDenKM,
                            GaDiKM = TauDi.GaDiKM,
                            GiaVe = veChieuDi.GiaVe,
                            GioDi = TauDi.GioDi.ToString("hh\\:mm\\:ss"),
                            LoaiCho = veChieuDi.LoaiCho,
                            MaGaDen = TauDi.MaGaDen,
                            MaGaDi = TauDi.MaGaDi,
                            MaPT = thongTinHK.DoiTuong.MaPT,
                            MacTau = TauDi.MacTau,
                            NgayDi = TauDi.NgayDi.ToString("yyyy-MM-dd"),
                            NgayXP = TauDi.NgayXP.ToString("yyyy-MM-dd"),
                            TicketID = (int)item.TicketId,
                            ToaXe = veChieuDi.ToaXe,
                            ToaSo = veChieuDi.ToaSo,
                            RefTicketID = 0,
                            IsVeChieuVe = false
                        });
                    }
                    if (Settings.IsKhuHoi)
                    {
                        // GetVeChieuVe pairs the first unused return seat that runs the opposite
                        // way, on or after this departure date, and links both tickets'
                        // RefTicketID. A null result leaves the row outbound-only.
                        thongTinHK.VeChieuVe = GetVeChieuVe(veChieuDi);
                        if (thongTinHK.VeChieuVe != null)
                        {
                            // The return ticket is used for restoring only when the outbound match
                            // left both name and ID empty, so an outbound match takes precedence.
                            if (Settings.DanhSachHK != null && String.IsNullOrEmpty(thongTinHK.HoTen) && string.IsNullOrEmpty(thongTinHK.SoGiayTo))
                            {
                                ThongTinHanhKhach hk = Settings.DanhSachHK
                                                                        .Where(x => x.VeChieuVe != null && x.VeChieuVe.TicketId == thongTinHK.VeChieuVe.TicketId)
                                                                        .FirstOrDefault();
                                if (hk != null)
                                {
                                    thongTinHK.DoiTuong = hk.DoiTuong ?? new PThuc();
                                    thongTinHK.HoTen = hk.HoTen;
                                    thongTinHK.SoGiayTo = hk.SoGiayTo;
                                    thongTinHK.DoiTuong.IsSelected = true;
                                }

                            }
                            // Return detail entry. Its RefTicketID points back to the outbound
                            // ticket, as set by GetVeChieuVe.
                            dsVeChieuDi.Add(new ListInputKhuyenMaiVeDetail()
                            {
                                ChoSo = thongTinHK.VeChieuVe.ChoSo,
                                GaDenKM = TauVe.GaDenKM,
                                GaDiKM = TauVe.GaDiKM,
                                GiaVe = thongTinHK.VeChieuVe.GiaVe,
                                GioDi = TauVe.GioDi.ToString("dd\\.hh\\:mm\\:ss"),
                                LoaiCho = thongTinHK.VeChieuVe.LoaiCho,
                                MaGaDen = TauVe.MaGaDen,
                                MaGaDi = TauVe.MaGaDi,
                                MacTau = TauVe.MacTau,
                                NgayDi = TauVe.NgayDi.ToString("yyyy-MM-dd"),
                                NgayXP = TauVe.NgayXP.ToString("yyyy-MM-dd"),
                                TicketID = (int)thongTinHK.VeChieuVe.TicketId,
                                ToaXe = thongTinHK.VeChieuVe.ToaXe,
                                ToaSo = thongTinHK.VeChieuVe.ToaSo,
                                RefTicketID = (int)thongTinHK.VeChieuVe.RefTicketID,
                                MaPT = thongTinHK.DoiTuong.MaPT,
                                IsVeChieuVe = true
                            });
                            // The outbound detail was added with RefTicketID 0 before the pairing
                            // was known. It is found again by TicketID and linked to the return
                            // ticket.
                            var veDi = dsVeChieuDi
                                                .Where(x => x.TicketID == thongTinHK.VeChieuDi.TicketId)
                                                .FirstOrDefault();
                            if (veDi != null)
                            {
                                veDi.RefTicketID = (int)thongTinHK.VeChieuVe.TicketId;
                            }
                            thongTinHK.VeChieuDi.RefTicketID = thongTinHK.VeChieuVe.TicketId;
                        }
                    }
                    // The local discount reads the tickets' LoaiKhach, so it follows the passenger
                    // type, including a type restored above.
                    if (thongTinHK.VeChieuDi != null)
                    {
                        thongTinHK.VeChieuDi.LoaiKhach = thongTinHK.DoiTuong;
                    }
                    if (thongTinHK.VeChieuVe != null)
                    {
                        thongTinHK.VeChieuVe.LoaiKhach = thongTinHK.DoiTuong;
                    }
                    _danhSachHK.Add(thongTinHK);
                }

                // Return seats left over after pairing get rows of their own, but only when there
                // are more return seats than outbound seats.
                if (Settings.DanhSachVeXinChieuDi.Count < Settings.DanhSachVeXinChieuVe.Count)
                {
                    foreach (DMLoaiChoVatLy item in Settings.DanhSachVeXinChieuVe)
                    {
                        // Skips return tickets that are already paired with an outbound row.
                        if (listTicketChieuVe.IndexOf(item.TicketId) == -1)
                        {
                            ThongTinHanhKhach thongTinHK = new ThongTinHanhKhach
                            {
                                DoiTuong = _commonDataServices.getListDoiTuongKH().FirstOrDefault() ?? new PThuc(),
                            };
                            thongTinHK.DoiTuong.IsSelected = true;
                            // These rows have no outbound ticket, so the saved row is matched by
                            // the return TicketId.
                            if (Settings.DanhSachHK != null)
                            {
                                ThongTinHanhKhach hk = Settings.DanhSachHK
                                                                        .Where(x => x.VeChieuVe != null && x.VeChieuVe.TicketId == item.TicketId)
                                                                        .FirstOrDefault();
                                if (hk != null)
                                {
                                    thongTinHK.DoiTuong = hk.DoiTuong ?? new PThuc();
                                    thongTinHK.HoTen = hk.HoTen;
                                    thongTinHK.SoGiayTo = hk.SoGiayTo;
                                    thongTinHK.DoiTuong.IsSelected = true;
                                }

                            }
                            // Built from the TauVe train data, which is set only on round trips.
                            HanhKhach veChieuVe = GetItemHanhKhach(item, false);
                            if (veChieuVe != null)
                            {
                                thongTinHK.VeChieuVe = veChieuVe;
                                dsVeChieuDi.Add(new ListInputKhuyenMaiVeDetail()
                                {
                                    ChoSo = veChieuVe.ChoSo,
                                    GaDenKM = TauVe.GaDenKM,
                                    GaDiKM = TauVe.GaDiKM,
                                    GiaVe = veChieuVe.GiaVe,
                                    GioDi = TauVe.GioDi.ToString("hh\\:mm\\:ss"),
                                    LoaiCho = veChieuVe.LoaiCho,
                                    MaGaDen = TauVe.MaGaDen,
                                    MaGaDi = TauVe.MaGaDi,
                                    MaPT = thongTinHK.DoiTuong.MaPT,
                                    MacTau = TauVe.MacTau,
                                    NgayDi = TauVe.NgayDi.ToString("yyyy-MM-dd"),
                                    NgayXP = TauVe.NgayXP.ToString("yyyy-MM-dd"),
                                    TicketID = (int)item.TicketId,
                                    ToaXe = veChieuVe.ToaXe,
                                    ToaSo = veChieuVe.ToaSo,
                                    RefTicketID = 0,
                                    IsVeChieuVe = true

                                });
                                // Gives the ticket the row's type, the same rule used for paired
                                // rows above, so the local discount follows it.
                                veChieuVe.LoaiKhach = thongTinHK.DoiTuong;
                                _danhSachHK.Add(thongTinHK);
                            }
                        }
                    }
                }
                // Replaces the placeholder input from the constructor. The row detail page and
                // NhaVeCommand later work on this same object.
                _inputKhuyenMai = new InputKhuyenMaiOnly()
                {
                    ListInputKhuyenMaiVeDetail = dsVeChieuDi,
                    InputKhuyenMaiInfo = inputKhuyenMaiInfo,
                    InputKhuyenMaiUserInfo = inputKhuyenMaiUserInfo
                };

                // Not awaited. The result comes back through FinishGetKhuyenMaiOnlyEvent to
                // onFinishGetKhuyenMaiOnlyEvent, which fills each ticket's promotions and TienThu.
                _checkOutServices.GetKhuyenMaiOnlyAsync(_inputKhuyenMai);
                // Copies the first cached buyer field by field into the existing _nguoiDatVe,
                // which keeps its BookingCode. TaiKhoanID is 0 when the user name is empty.
                if (listNguoiDatVeCache.Count > 0)
                {
                    _nguoiDatVe.Key = listNguoiDatVeCache[0].Key;
                    _nguoiDatVe.HoTen = listNguoiDatVeCache[0].HoTen;
                    _nguoiDatVe.SoGiayTo = listNguoiDatVeCache[0].SoGiayTo;
                    _nguoiDatVe.Email = listNguoiDatVeCache[0].Email;
                    _nguoiDatVe.Mobile = listNguoiDatVeCache[0].Mobile;
                    _nguoiDatVe.TaiKhoanID = string.IsNullOrEmpty(Settings.Current.UserName) ? 0 : Settings.Current.TaiKhoanID;
                    RaisePropertyChanged(nameof(NguoiDatVe));
                }
                // The bindings were read before the rows and the tick existed, so they are
                // refreshed once everything is built.
                RaisePropertyChanged(nameof(XacNhanText));
                RaisePropertyChanged(nameof(DanhSachHK));
                RaisePropertyChanged(nameof(IsCheckedXacThuc));
            }
            else if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                // When no holding time is left (Duration 0), the page goes back.
                if (Settings.Duration == 0)
                {
                    await _navigationService.GoBackAsync();
                }
                string frompage;
                // frompage tells which child page returned. A missing value or any other value
                // only leads to the keyboard being hidden.
                if (parameters.Count > 0 && parameters.TryGetValue("frompage", out frompage) && frompage != null)
                {
                    // The invoice page received this same _nguoiDatVe object, so the tick follows
                    // whether CongTy and DiaChi are both filled. The field is written instead of
                    // the IsCheckedHoaDon setter, because the setter with true would open the
                    // invoice page again.
                    if (frompage == "hoadonchitiet")
                    {
                        if (string.IsNullOrEmpty(_nguoiDatVe.CongTy) || string.IsNullOrEmpty(_nguoiDatVe.DiaChi))
                        {
                            _isCheckedHoaDon = false;
                            RaisePropertyChanged(nameof(IsCheckedHoaDon));
                            RaisePropertyChanged(nameof(IsNotCheckedHoaDon));
                        }
                        else
                        {
                            _isCheckedHoaDon = true;
                            RaisePropertyChanged(nameof(IsCheckedHoaDon));
                            RaisePropertyChanged(nameof(IsNotCheckedHoaDon));
                        }
                    }
                    else if (frompage == "thanhtoan")
                    {
                        // The payment page returns its choice as a parameter. The field is
                        // replaced and the bindings that depend on it are refreshed.
                        PThucThanhToan phuongThucThanhToan = parameters.GetValue<PThucThanhToan>("phuongthucthanhtoan");
                        _phuongThucThanhToan = phuongThucThanhToan;
                        RaisePropertyChanged(nameof(IsShowChonPTTTText));
                        RaisePropertyChanged(nameof(PhuongThucThanhToan));
                    }
                }
                this.HidenKeyboard();
            }
        }
        /// <summary>
        /// Counts held seats from the Settings lists, not rows, so a paired passenger counts twice
        /// on a round trip. Example: 2 outbound and 2 return seats give the translated Sum text,
        /// then 4, then the translated Ticket text.
        /// </summary>
        public string TongSoVeText
        {
            get
            {
                if (Settings.IsKhuHoi)
                {
                    return $"{TranslateExtension.GetStringTransplated("Sum")} {Settings.DanhSachVeXinChieuDi.Count + Settings.DanhSachVeXinChieuVe.Count} {TranslateExtension.GetStringTransplated("Ticket")}";
                }
                return $"{TranslateExtension.GetStringTransplated("Sum")}  {Settings.DanhSachVeXinChieuDi.Count} {TranslateExtension.GetStringTransplated("Ticket")}";
            }
        }
        /// <summary>
        /// Duration is read as seconds: 125 shows as 02:05 after the Continue text. At 0 or below,
        /// the out-of-time text is shown instead. The "UpdateDuration" message makes bindings read
        /// this again.
        /// </summary>
        public string XacNhanText
        {
            get
            {
                if (Settings.Duration > 0)
                {
                    return $"{TranslateExtension.GetStringTransplated("Continue")} ({TimeSpan.FromSeconds(Settings.Duration):mm\\:ss})";
                }
                return $"{TranslateExtension.GetStringTransplated("Out_of_holding_time")}";
            }
        }
        public bool IsLoading
        {
            get => _IsLoading;
            // SetProperty already raises IsLoading when the value changes. IsLoaded has no backing
            // field, so its change must be raised here by hand.
            set
            {
                SetProperty(ref _IsLoading, value);
                RaisePropertyChanged(nameof(IsLoading));
                RaisePropertyChanged(nameof(IsLoaded));
            }
        }
        public bool IsLoaded
        {
            get => !_IsLoading;
        }
        public DMTau TauDi { get; set; }
        public DMTau TauVe { get; set; }
        /// <summary>
        /// The last popup, navigation or save task started behind the gate. A new gated action
        /// starts only when this is null or completed.
        /// </summary>
        Task _task { get; set; }
        /// <summary>
        /// Cached buyers for the current user, loaded on a New arrival.
        /// </summary>
        ObservableCollection<BookingPerson> listNguoiDatVeCache { get; set; }
        /// <summary>
        /// Return TicketIds already given to a row. It is null on one-way trips.
        /// </summary>
        public ObservableCollection<long> listTicketChieuVe { get; set; }
        private BookingPerson _nguoiDatVe;
        /// <summary>
        /// Người đặt vé
        /// </summary>
        public BookingPerson NguoiDatVe
        {
            get => _nguoiDatVe;
            set => SetProperty(ref _nguoiDatVe, value, () =>
            {
                RaisePropertyChanged(nameof(NguoiDatVe));
            });
        }
        private SaveBookingInput _bookingInfo;
        /// <summary>
        /// Thông tin đặt vé
        /// </summary>
        public SaveBookingInput BookingInfo
        {
            get => _bookingInfo;
            set => SetProperty(ref _bookingInfo, value, () =>
            {
                RaisePropertyChanged(nameof(BookingInfo));
            });
        }
        private InputKhuyenMaiOnly _inputKhuyenMai;
        /// <summary>
        /// Input khuyến mãi
        /// </summary>
        public InputKhuyenMaiOnly InputKhuyenMai
        {
            get => _inputKhuyenMai;
            set => SetProperty(ref _inputKhuyenMai, value, () =>
            {
                RaisePropertyChanged(nameof(InputKhuyenMai));
            });
        }

        private bool _isCheckedHoaDon;
        /// <summary>
        /// Check có nhập thông tin hóa đơn
        /// </summary>
        public bool IsCheckedHoaDon
        {
            get => _isCheckedHoaDon;
            // Setting true opens the invoice page through the same gated handler as the tap.
            // IsNotCheckedHoaDon is refreshed here only on false. For true, it is refreshed when
            // the invoice page returns, in OnNavigatedTo.
            set
            {
                SetProperty(ref _isCheckedHoaDon, value, () =>
                {
                    RaisePropertyChanged(nameof(IsCheckedHoaDon));
                });
                if (value)
                {
                    OnChonNhapThongTinHoaDonCommandExecuted();
                }
                else
                {
                    RaisePropertyChanged(nameof(IsNotCheckedHoaDon));
                }
            }
        }
        public bool IsNotCheckedHoaDon
        {
            get => !IsCheckedHoaDon;
        }

        private ObservableCollection<ThongTinHanhKhach> _danhSachHK;
        /// <summary>
        /// Danh sách hành khách
        /// </summary>
        public ObservableCollection<ThongTinHanhKhach> DanhSachHK
        {
            get => _danhSachHK;
            set => SetProperty(ref _danhSachHK, value, () =>
            {
                RaisePropertyChanged(nameof(DanhSachHK));
            });
        }
        /// <summary>
        /// Last promotion result from the server, replaced each time FinishGetKhuyenMaiOnlyEvent
        /// arrives without an error.
        /// </summary>
        OutputKhuyenMaiOnly _khuyenMai { get; set; }
        /// <summary>
        /// Recomputed from the rows on every read, so code that changes any TienThu raises
        /// TongTienText afterwards.
        /// </summary>
        public string TongTienText
        {
            get
            {
                return GetTongTienText();
            }
        }
        private bool _isCheckedXacThuc;
        /// <summary>
        /// Check xác thực thông tin
        /// </summary>
        public bool IsCheckedXacThuc
        {
            get => _isCheckedXacThuc;
            set => SetProperty(ref _isCheckedXacThuc, value, () =>
            {
                RaisePropertyChanged(nameof(IsCheckedXacThuc));
            });
        }

        private PThucThanhToan _phuongThucThanhToan;
        /// <summary>
        /// Phương thức thanh toán
        /// </summary>
        public PThucThanhToan PhuongThucThanhToan
        {
            get { return _phuongThucThanhToan; }
            set => SetProperty(ref _phuongThucThanhToan, value, () =>
            {
                RaisePropertyChanged(nameof(PhuongThucThanhToan));
            });
        }
        /// <summary>
        /// True while no payment method code is set. The payment check in OnOkCommandExecuted uses
        /// the same test.
        /// </summary>
        public bool IsShowChonPTTTText
        {
            get
            {
                if (string.IsNullOrEmpty(_phuongThucThanhToan.MaPTTT))
                {
                    return true;
                }
                return false;
            }
        }

        public DelegateCommand GoBackCommand { get; }
        /// <summary>
        /// Saves the rows to Settings.DanhSachHK before leaving. OnNavigatedTo restores names, IDs
        /// and types from there on the next New arrival.
        /// </summary>
        private async void OnBackCommandExecuted()
        {
            Settings.DanhSachHK = DanhSachHK;
            await _navigationService.GoBackAsync();
        }

        public DelegateCommand<object> NhaVeCommand { get; }
        private async void OnNhaVeCommandExecuted(object obj)
        {
            // Nothing changes unless the user confirms the delete.
            if (await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"),
                                                TranslateExtension.GetStringTransplated("Are_you_sure_you_want_to_delete_this_ticket"),
                                                TranslateExtension.GetStringTransplated("Yes"),
                                                TranslateExtension.GetStringTransplated("No")))
            {
                HanhKhach hk = obj as HanhKhach;
                if (hk != null)
                {
                    // Looks up the held seat in either Settings list. The "nhave" message carries
                    // that seat, or null when no seat has this TicketId.
                    DMLoaiChoVatLy ticket = Settings.DanhSachVeXinChieuDi
                                                    .Concat(Settings.DanhSachVeXinChieuVe)
                                                    .Where(x => x.TicketId == hk.TicketId)
                                                    .FirstOrDefault();
                    MessagingCenter.Send<object, DMLoaiChoVatLy>(this, "nhave", ticket);
                    // Only the first row holding the ticket is changed. The break after each
                    // change also stops the foreach before it moves on over a collection that
                    // Remove may have just changed, which would throw.
                    foreach (ThongTinHanhKhach item in _danhSachHK)
                    {
                        if (item.VeChieuDi != null && item.VeChieuDi.TicketId == hk.TicketId)
                        {
                            // Clearing one leg keeps the row if the other leg is still there. A
                            // row with neither leg is removed.
                            item.VeChieuDi = null;
                            item.RaiseObjChange();
                            if (item.VeChieuDi == null && item.VeChieuVe == null)
                            {
                                _danhSachHK.Remove(item);
                                RaisePropertyChanged(nameof(DanhSachHK));
                            }
                            RaisePropertyChanged(nameof(TongTienText));
                            RaisePropertyChanged(nameof(XacNhanText));
                            break;
                        }
                        if (item.VeChieuVe != null && item.VeChieuVe.TicketId == hk.TicketId)
                        {
                            item.VeChieuVe = null;
                            item.RaiseObjChange();
                            if (item.VeChieuDi == null && item.VeChieuVe == null)
                            {
                                _danhSachHK.Remove(item);
                                RaisePropertyChanged(nameof(DanhSachHK));
                            }
                            RaisePropertyChanged(nameof(TongTienText));
                            RaisePropertyChanged(nameof(XacNhanText));
                            break;
                        }
                    }
                    // With no rows left, the page goes back the same way the back command does.
                    // The code below still runs.
                    if (_danhSachHK != null && _danhSachHK.Count == 0)
                    {
                        OnBackCommandExecuted();
                    }
                    // The promotion request is sent again without the removed ticket, so the
                    // remaining tickets get fresh results through onFinishGetKhuyenMaiOnlyEvent.
                    if (_inputKhuyenMai != null && _inputKhuyenMai.ListInputKhuyenMaiVeDetail != null)
                    {
                        var inputKhuyenMai = _inputKhuyenMai.ListInputKhuyenMaiVeDetail.Where(x => x.TicketID == hk.TicketId).FirstOrDefault();
                        if (inputKhuyenMai != null)
                        {
                            _inputKhuyenMai.ListInputKhuyenMaiVeDetail.Remove(inputKhuyenMai);
                        }
                        _checkOutServices.GetKhuyenMaiOnlyAsync(_inputKhuyenMai);
                    }
                }
            }
        }
        public DelegateCommand OkCommand { get; }
        /// <summary>
        /// The checks run in a fixed order and stop at the first failure, which shows an alert and
        /// clears IsLoading. On success the method either opens the adult-ticket popup or calls
        /// SaveBookings. In the second case IsLoading stays true until onFinishSaveBookingsEvent
        /// clears it.
        /// </summary>
        private async void OnOkCommandExecuted()
        {
            // IsLoading also guards against re-entry: a second tap while this runs returns at
            // once.
            if (IsLoading) return;
            IsLoading = true;
            // One-second pause before the checks. IsLoading keeps further taps out during it.
            await Task.Delay(1000);
            // An expired holding time sends the user back instead of running the checks.
            if (Settings.Duration <= 0)
            {
                await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification")
                                    , TranslateExtension.GetStringTransplated("Booking_time_has_expired_please_re_select_your_ticket")
                                    , TranslateExtension.GetStringTransplated("Close"));
                await Task.Delay(250);
                IsLoading = false;
                await _navigationService.GoBackAsync();
                return;
            }
            // A name of only spaces counts as empty. The trimmed name must split on single spaces
            // into at least 2 parts: "A B" passes, "A" fails.
            if (string.IsNullOrEmpty(_nguoiDatVe.HoTen) || (!string.IsNullOrEmpty(_nguoiDatVe.HoTen) && _nguoiDatVe.HoTen.Trim().Length == 0))
            {
                await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification")
                                                , TranslateExtension.GetStringTransplated("You_need_to_fill_in_the_full_name_of_the_buyer_with_the_same_ID_card")
                                                , TranslateExtension.GetStringTransplated("Close"));
                IsLoading = false;
                return;
            }
            // The trimmed name is written back, so the booking sent later gets it without outer
            // spaces.
            _nguoiDatVe.HoTen = _nguoiDatVe.HoTen.Trim();
            if (_nguoiDatVe.HoTen.Split(' ').Count() < 2)
            {
                await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification")
                                                , TranslateExtension.GetStringTransplated("Full_name_must_contain_2_words_or_more_Check_the_information")
                                                , TranslateExtension.GetStringTransplated("Close"));
                IsLoading = false;
                return;
            }
            // The ID and mobile checks reject only empty or blank values. No format is checked
            // here.
            if (string.IsNullOrEmpty(_nguoiDatVe.SoGiayTo) || (!string.IsNullOrEmpty(_nguoiDatVe.SoGiayTo) && _nguoiDatVe.SoGiayTo.Trim().Length == 0))
            {
                await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification")
                                                , TranslateExtension.GetStringTransplated("Please_enter_buyer_information")
                                                , TranslateExtension.GetStringTransplated("Close"));
                IsLoading = false;
                return;
            }
            if (string.IsNullOrEmpty(_nguoiDatVe.Mobile) || (!string.IsNullOrEmpty(_nguoiDatVe.Mobile) && _nguoiDatVe.Mobile.Trim().Length == 0))
            {
                await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification")
                                                , TranslateExtension.GetStringTransplated("Please_enter_the_information_of_the_buyer_phone_number")
                                                , TranslateExtension.GetStringTransplated("Close"));
                IsLoading = false;
                return;
            }
            // Each row needs a name of at least 2 words and an ID. Names are trimmed in place, so
            // rows checked before a failing row keep their trimmed names.
            foreach (ThongTinHanhKhach item in _danhSachHK)
            {
                if (string.IsNullOrEmpty(item.HoTen) || (!string.IsNullOrEmpty(item.HoTen) && item.HoTen.Trim().Length == 0))
                {
                    await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification")
                                                , TranslateExtension.GetStringTransplated("Full_name_cannot_be_left_blank")
                                                , TranslateExtension.GetStringTransplated("Close"));
                    IsLoading = false;
                    return;
                }
                item.HoTen = item.HoTen.Trim();
                if (item.HoTen.Split(' ').Count() < 2)
                {
                    await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification")
                                                , TranslateExtension.GetStringTransplated("Full_name_must_contain_2_words_or_more_Check_the_information")
                                                , TranslateExtension.GetStringTransplated("Close"));
                    IsLoading = false;
                    return;
                }
                if (string.IsNullOrEmpty(item.SoGiayTo) || (!string.IsNullOrEmpty(item.SoGiayTo) && item.SoGiayTo.Trim().Length == 0))
                {
                    await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification")
                                                , TranslateExtension.GetStringTransplated("ID_card_cannot_be_left_blank")
                                                , TranslateExtension.GetStringTransplated("Close"));
                    IsLoading = false;
                    return;
                }
            }
            // With the invoice ticked, CongTy and DiaChi are required but MST is not. With it
            // unticked, all three invoice fields are cleared, so the booking sent by SaveBookings
            // carries none of them.
            if (IsCheckedHoaDon)
            {
                if (string.IsNullOrEmpty(_nguoiDatVe.CongTy) || _nguoiDatVe.CongTy.Trim().Length == 0
                    || string.IsNullOrEmpty(_nguoiDatVe.DiaChi) || _nguoiDatVe.DiaChi.Trim().Length == 0)
                {
                    await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification")
                                                , TranslateExtension.GetStringTransplated("Please_enter_your_company_information_to_invoice")
                                                , TranslateExtension.GetStringTransplated("Close"));
                    IsLoading = false;
                    return;
                }
            }
            else
            {
                _nguoiDatVe.CongTy = null;
                _nguoiDatVe.MST = null;
                _nguoiDatVe.DiaChi = null;
            }

            // Checked after the invoice step. An unticked invoice has therefore already cleared
            // its fields even when this check fails.
            if (string.IsNullOrEmpty(_phuongThucThanhToan.MaPTTT))
            {
                await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification")
                                                , TranslateExtension.GetStringTransplated("Please_choose_your_payment_method")
                                                , TranslateExtension.GetStringTransplated("Close"));
                IsLoading = false;
                return;
            }
            // The booking goes further only when the agreement is ticked.
            if (_isCheckedXacThuc)
            {
                // When every row has DoiTuong.MaPT 2 and there is at least one row, those tickets
                // go into Children (and, on round trips, ReturnChildren) for the NhapMaVeNguoiLon
                // popup. Its result arrives at onFinishCheckAdultTicketEvent. If any row has
                // another MaPT, this step is skipped and the booking is saved directly.
                var dsChild = _danhSachHK.Where(x => x.DoiTuong.MaPT == 2);
                if (dsChild != null && dsChild.Count() > 0 && dsChild.Count() == _danhSachHK.Count())
                {
                    CheckAdultTicketInput checkAdultTicketInput = new CheckAdultTicketInput()
                    {
                        Children = new List<CheckAdultTicketInputChild>(),
                        ReturnChildren = new List<CheckAdultTicketInputChild>(),
                        AdultTicketID = 0,
                        ReturnAdultTicketID = 0
                    };
                    foreach (ThongTinHanhKhach item in _danhSachHK)
                    {
                        if (item.VeChieuDi != null && item.DoiTuong.MaPT == 2)
                        {
                            checkAdultTicketInput.Children.Add(new CheckAdultTicketInputChild()
                            {
                                TicketId = item.VeChieuDi.TicketId,
                                DMTauVLId = item.VeChieuDi.DMTauVLId,
                                DMToaVLId = item.VeChieuDi.DMToaVLId,
                                DMChoVLId = item.VeChieuDi.DMChoVLId,
                                DMTauId = item.VeChieuDi.DMTauId
                            });
                        }
                        if (Settings.IsKhuHoi && item.VeChieuVe != null && item.DoiTuong.MaPT == 2)
                        {
                            checkAdultTicketInput.ReturnChildren.Add(new CheckAdultTicketInputChild()
                            {
                                TicketId = item.VeChieuVe.TicketId,
                                DMTauVLId = item.VeChieuVe.DMTauVLId,
                                DMToaVLId = item.VeChieuVe.DMToaVLId,
                                DMChoVLId = item.VeChieuVe.DMChoVLId,
                                DMTauId = item.VeChieuVe.DMTauId
                            });
                        }

                    }
                    // The popup is pushed without awaiting, and _task gates other taps until the
                    // push completes. IsLoading is cleared because the save is now started by the
                    // check result.
                    _task = PopupNavigation.PushAsync(new NhapMaVeNguoiLon(checkAdultTicketInput, _pageDialogService, _checkOutServices));
                    IsLoading = false;
                    return;
                }
                SaveBookings();
            }
            else
            {
                IsLoading = false;
                await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification")
                                                , TranslateExtension.GetStringTransplated("You_have_not_agreed_to_the_online_ticket_purchase_rules")
                                                , TranslateExtension.GetStringTransplated("Close"));
            }
        }
        public DelegateCommand<object> TapChonKhuyenMaiCommand { get; }
        /// <summary>
        /// Opens the promotion popup for the tapped ticket only when no gated task is running. The
        /// choice comes back as an "UpdateKhuyenMai" message.
        /// </summary>
        private void OnTapChonKhuyenMaiCommandExecuted(object item)
        {
            if (_task == null || (_task != null && _task.IsCompleted))
                _task = PopupNavigation.PushAsync(new KhuyenMaiPopup(item as HanhKhach));
        }

        public DelegateCommand<object> ChonHanhKhachCommand { get; }
        /// <summary>
        /// Hands the detail page the tapped row, the buyer object, the current promotion input and
        /// the outbound departure date. The gate keeps a double tap from opening it twice.
        /// </summary>
        private void OnChonHanhKhachCommandExecuted(object item)
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                NavigationParameters navigationParams
                                                    = new NavigationParameters
                                                    {
                                                        { "hanhkhach", item },
                                                        { "nguoidatve", _nguoiDatVe },
                                                        { "inputkhuyenmai", _inputKhuyenMai},
                                                        { "ngaygioditau",TauDi.NgayDi }
                                                    };
                _task = _navigationService.NavigateAsync("ThongTinHanhKhachChiTiet", navigationParams);
            }
        }
        public DelegateCommand ChonNhapThongTinNguoiMuaCommand { get; }
        /// <summary>
        /// Rows with a name or an ID are offered as candidates to the buyer pages. A user with
        /// cached buyers goes to the list page. Otherwise the detail page opens with isupdate false
        /// and frompage set. This handler does not use the _task gate.
        /// </summary>
        private async void OnChonNhapThongTinNguoiMuaCommandExecuted()
        {
            var dsNguoiDatVeCache = _dataService.getListNguoiDatVeCache().Where(x => x.UserName == Settings.Current.UserName);
            ObservableCollection<ThongTinHanhKhach> dsNguoiDiTau = new ObservableCollection<ThongTinHanhKhach>();
            foreach (ThongTinHanhKhach item in DanhSachHK)
            {
                if (!String.IsNullOrEmpty(item.HoTen) || !string.IsNullOrEmpty(item.SoGiayTo))
                {
                    dsNguoiDiTau.Add(item);
                }
            }
            NavigationParameters navigationParams;
            if (dsNguoiDatVeCache != null && dsNguoiDatVeCache.Count() > 0)
            {
                navigationParams = new NavigationParameters()
                            {
                                { "nguoidatve", _nguoiDatVe },
                                { "dsnguoiditau", dsNguoiDiTau }
                            };
                await _navigationService.NavigateAsync("DanhSachThongTinNguoiMua", navigationParams);
            }
            else
            {
                navigationParams = new NavigationParameters()
                            {
                                { "nguoidatve", _nguoiDatVe },
                                { "isupdate" , false},
                                { "dsnguoiditau", dsNguoiDiTau },
                                { "frompage", "thongtinhanhkhach" }
                            };
                await _navigationService.NavigateAsync("ThongTinNguoiMuaChiTiet", navigationParams);
            }
        }
        public DelegateCommand ChonPhuongThucThanhToanCommand { get; }
        /// <summary>
        /// Passes the current method and the outbound date. The choice returns to OnNavigatedTo
        /// under frompage "thanhtoan".
        /// </summary>
        private void OnChonPhuongThucThanhToanCommandExecuted()
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                NavigationParameters navigationParams
                                                = new NavigationParameters
                                                {
                                                        {"frompage","thongtinhanhkhach" },
                                                        {"phuongthucthanhtoan" , _phuongThucThanhToan },
                                                        {"ngayditau" , TauDi.NgayDi}
                                                };
                _task = _navigationService.NavigateAsync("PhuongThucThanhToan", navigationParams);
            }

        }
        public DelegateCommand ChonXacThucThongTinCommand { get; }
        /// <summary>
        /// Flips the field directly instead of going through SetProperty, so the property change is
        /// raised by hand.
        /// </summary>
        private void OnChonXacThucThongTinCommandExecuted()
        {
            _isCheckedXacThuc = !_isCheckedXacThuc;
            RaisePropertyChanged(nameof(IsCheckedXacThuc));
        }
        public DelegateCommand ChonNhapThongTinHoaDonCommand { get; }
        /// <summary>
        /// The invoice page gets the buyer object. On return, OnNavigatedTo sets the tick from its
        /// CongTy and DiaChi.
        /// </summary>
        private void OnChonNhapThongTinHoaDonCommandExecuted()
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                NavigationParameters navigationParams
                                                    = new NavigationParameters
                                                    {
                                                        { "nguoidatve", _nguoiDatVe }
                                                    };
                _task = _navigationService.NavigateAsync("ThongTinHoaDonChiTiet", navigationParams);
            }
        }

        [Obsolete]
        private async void onFinishSaveBookingsEvent(BackGrndMsg msg)
        {
            var code = msg.Code;
            var message = msg.Message;
            if (code != "ERROR")
            {
                BookingInfoInput bookingInfoInput = new BookingInfoInput
                {
                    bookingCode = _nguoiDatVe.BookingCode,
                    mobile = _nguoiDatVe.Mobile,
                    email = _nguoiDatVe.Email
                };

                // Data is cast with as. RedirectUrl and PaymentId are read from it only on the
                // payment-popup path.
                var result = msg.Data as SaveBookingOutput;


                // Notifies subscribers of GoToMyTicketTabEvent before anything else here is
                // awaited.
                _eventAggregator.GetEvent<GoToMyTicketTabEvent>().Publish(new BackGrndMsg("GoToMyTicketTab"));

                Settings.IsAddBookingToForm = true;

                await _checkOutServices.GetBookingInfosAsync(bookingInfoInput);
                // ToUpper makes the PAYLATER comparison case-insensitive. Any other method opens
                // CongThanhToanPopup with the server's redirect URL, the payment id and the
                // current total text. PAYLATER only sends "hanhkhach_thanhtoanloi" with the
                // booking code.
                if (_phuongThucThanhToan.MaPTTT.ToUpper() != "PAYLATER")
                {
                    var congThanhToanPopup = new CongThanhToanPopup(
                                                        "hanhkhach",
                                                        _nguoiDatVe.BookingCode,
                                                        result.RedirectUrl,
                                                        bookingInfoInput,
                                                        result.PaymentId,
                                                        GetTongTienText(),
                                                        _pageDialogService,
                                                        _checkOutServices);
                    await PopupNavigation.PushAsync(congThanhToanPopup);
                }
                else
                {
                    MessagingCenter.Send(this, "hanhkhach_thanhtoanloi", bookingInfoInput.bookingCode);
                }
                // Passenger cache entries are matched by SoGiayTo and user name. A new entry goes
                // to the server only for a logged-in user, and the returned id is stored; a
                // guest's entry keeps id 0. The row object itself is added to the cache.
                var listHKCache = _dataService.getListHanhKhachCache();
                foreach (ThongTinHanhKhach item in _danhSachHK)
                {
                    var hk = listHKCache.Where(x => x.SoGiayTo == item.SoGiayTo && x.UserName == Settings.Current.UserName).FirstOrDefault();
                    if (hk == null)
                    {
                        long idThongTinNguoiDiTau = 0;
                        if (!String.IsNullOrEmpty(Settings.Current.UserName))
                        {
                            idThongTinNguoiDiTau = await _checkOutServices.UpdateThongTinNguoiDiTauByUserAsync(new ThongTinNguoiDiTauItem()
                            {
                                HoTen = item.HoTen,
                                SoGiayTo = item.SoGiayTo,
                                Id = 0,
                                PThuc = item.DoiTuong.MaPT
                            });
                        }
                        item.Id = idThongTinNguoiDiTau;
                        item.UserName = Settings.Current.UserName;
                        listHKCache.Add(item);
                    }
                    else
                    {
                        // An existing entry is sent to the server only when its name or type
                        // differs, using the cached Id. The cache entry then takes the row's
                        // values and moves to index 0, so the most recently used entry comes
                        // first.
                        if (!string.IsNullOrEmpty(Settings.Current.UserName))
                        {
                            if (hk.HoTen != item.HoTen ||
                                hk.DoiTuong.MaPT != item.DoiTuong.MaPT
                                )
                                await _checkOutServices.UpdateThongTinNguoiDiTauByUserAsync(new ThongTinNguoiDiTauItem()
                                {
                                    HoTen = item.HoTen,
                                    SoGiayTo = item.SoGiayTo,
                                    Id = hk.Id,
                                    PThuc = item.DoiTuong.MaPT
                                });
                        }

                        int index = listHKCache.IndexOf(hk);
                        hk.SoGiayTo = item.SoGiayTo;
                        hk.HoTen = item.HoTen;
                        hk.DoiTuong = item.DoiTuong;
                        hk.RaiseObjChange();
                        //.........Di chuyển lên đầu
                        listHKCache.Move(index, 0);
                    }
                }

                // The buyer is matched by Key and user name, refreshed and moved first. A buyer
                // that is not in the cache is not added here.
                var listNguoiDatVeCache = _dataService.getListNguoiDatVeCache();
                var nguoiDatVe = listNguoiDatVeCache.Where(x => x.Key == _nguoiDatVe.Key && x.UserName == Settings.Current.UserName).FirstOrDefault();
                if (nguoiDatVe != null)
                {
                    int index = listNguoiDatVeCache.IndexOf(nguoiDatVe);
                    nguoiDatVe.SoGiayTo = _nguoiDatVe.SoGiayTo;
                    nguoiDatVe.HoTen = _nguoiDatVe.HoTen;
                    nguoiDatVe.Mobile = _nguoiDatVe.Mobile;
                    nguoiDatVe.Email = _nguoiDatVe.Email;
                    nguoiDatVe.RaiseObjChange();
                    //.........Di chuyển lên đầu
                    listNguoiDatVeCache.Move(index, 0);
                }

                // Route history is keyed by the MaGa codes of Settings.GaDi and GaDen plus the
                // user. A new route is appended at the end with the server id, or 0 for guests. A
                // known route gets NgayTimKiem set to now and moves to index 0. The empty-cache
                // branch adds a route the same way.
                var listCungChangCache = _commonDataServices.getListCungChangCache();

                if (listCungChangCache.Count > 0)
                {
                    var itemCungChang = listCungChangCache.Where(x => x.GaDi.MaGa == Settings.GaDi.MaGa
                                                                            && x.GaDen.MaGa == Settings.GaDen.MaGa
                                                                            && x.UserName == Settings.Current.UserName).FirstOrDefault();
                    if (itemCungChang == null)
                    {
                        long id = 0;
                        if (!String.IsNullOrEmpty(Settings.Current.UserName))
                        {
                            id = await _checkOutServices.AddCungChangByUserAsync(new CungChangItem()
                            {
                                MaGaDi = Settings.GaDi.MaGa,
                                MaGaDen = Settings.GaDen.MaGa
                            });
                        }
                        listCungChangCache.Add(new CungChangCache()
                        {
                            Id = id,
                            GaDi = Settings.GaDi,
                            GaDen = Settings.GaDen,
                            NgayTimKiem = DateTime.Now,
                            UserName = Settings.Current.UserName
                        });
                    }
                    else
                    {
                        var index = listCungChangCache.IndexOf(itemCungChang);
                        itemCungChang.NgayTimKiem = DateTime.Now;
                        itemCungChang.RaiseObjChange();
                        listCungChangCache.Move(index, 0);
                    }
                }
                else
                {
                    long id = 0;
                    if (!String.IsNullOrEmpty(Settings.Current.UserName))
                    {
                        id = await _checkOutServices.AddCungChangByUserAsync(new CungChangItem()
                        {
                            MaGaDi = Settings.GaDi.MaGa,
                            MaGaDen = Settings.GaDen.MaGa
                        });
                    }
                    listCungChangCache.Add(new CungChangCache()
                    {
                        Id = id,
                        GaDi = Settings.GaDi,
                        GaDen = Settings.GaDen,
                        NgayTimKiem = DateTime.Now,
                        UserName = Settings.Current.UserName
                    });
                }

                // The invoice cache is touched only when the invoice is ticked. OkCommand has
                // already required CongTy and DiaChi in that case.
                if (IsCheckedHoaDon)
                {
                    ObservableCollection<ThongTinHoaDon> listHoaDonCache = _dataService.getListHoaDonCache();
                    if (listHoaDonCache.Count > 0)
                    {
                        // Invoices are matched by tax code and user. A changed invoice is sent to
                        // the server under the cached Id, and the cache is then given the new
                        // values.
                        var hoaDon = listHoaDonCache.Where(x => x.MST == _nguoiDatVe.MST && x.UserName == Settings.Current.UserName).FirstOrDefault();
                        if (hoaDon == null)
                        {
                            long id = 0;
                            if (!String.IsNullOrEmpty(Settings.Current.UserName))
                            {
                                id = await _checkOutServices.UpdateThongTinHoaDonByUserAsync(new ThongTinHoaDonItem()
                                {
                                    Id = 0,
                                    CongTy = _nguoiDatVe.CongTy,
                                    MST = _nguoiDatVe.MST,
                                    DiaChi = _nguoiDatVe.DiaChi
                                });
                            }
                            listHoaDonCache.Add(new ThongTinHoaDon()
                            {
                                Id = id,
                                CongTy = _nguoiDatVe.CongTy,
                                MST = _nguoiDatVe.MST,
                                DiaChi = _nguoiDatVe.DiaChi,
                                UserName = Settings.Current.UserName,
                                CreatedDate = DateTime.Now
                            });
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(Settings.Current.UserName))
                            {
                                if (hoaDon.CongTy != _nguoiDatVe.CongTy ||
                                    hoaDon.DiaChi != _nguoiDatVe.DiaChi)
                                {
                                    await _checkOutServices.UpdateThongTinHoaDonByUserAsync(new ThongTinHoaDonItem()
                                    {
                                        Id = hoaDon.Id,
                                        CongTy = _nguoiDatVe.CongTy,
                                        MST = _nguoiDatVe.MST,
                                        DiaChi = _nguoiDatVe.DiaChi
                                    });
                                }
                            }
                            int index = listHoaDonCache.IndexOf(hoaDon);
                            hoaDon.CongTy = _nguoiDatVe.CongTy;
                            hoaDon.MST = _nguoiDatVe.MST;
                            hoaDon.DiaChi = _nguoiDatVe.DiaChi;
                            //.........Di chuyển lên đầu
                            listHoaDonCache.Move(index, 0);
                        }
                    }
                    else
                    {
                        long id = 0;
                        if (!String.IsNullOrEmpty(Settings.Current.UserName))
                        {
                            id = await _checkOutServices.UpdateThongTinHoaDonByUserAsync(new ThongTinHoaDonItem()
                            {
                                Id = 0,
                                CongTy = _nguoiDatVe.CongTy,
                                MST = _nguoiDatVe.MST,
                                DiaChi = _nguoiDatVe.DiaChi
                            });
                        }
                        listHoaDonCache.Add(new ThongTinHoaDon()
                        {
                            Id = id,
                            CongTy = _nguoiDatVe.CongTy,
                            MST = _nguoiDatVe.MST,
                            DiaChi = _nguoiDatVe.DiaChi,
                            UserName = Settings.Current.UserName,
                            CreatedDate = DateTime.Now
                        });
                    }
                }

                // Stores the agreement tick so the next New arrival starts with it.
                _dataService.SaveIsCheckXacThuc(_isCheckedXacThuc);
                // Resets the held seats, the saved rows and the search fields: NgayDi becomes now,
                // NgayVe and both stations become null, and IsKhuHoi goes back to true.
                Settings.DanhSachHK = null;
                Settings.DanhSachVeXinChieuDi = new ObservableCollection<DMLoaiChoVatLy>();
                Settings.DanhSachVeXinChieuVe = new ObservableCollection<DMLoaiChoVatLy>();
                Settings.DanhSachHK = new ObservableCollection<ThongTinHanhKhach>();

                Settings.NgayDi = DateTime.Now;
                Settings.NgayVe = null;
                Settings.GaDi = null;
                Settings.GaDen = null;
                Settings.IsKhuHoi = true;

                NavigationParameters navigationParams
                                                = new NavigationParameters
                                                {
                                                        { "isbackroot", true }
                                                };
                // Goes back with isbackroot true for the receiving page. The third argument is
                // Prism's animated flag.
                await _navigationService.GoBackAsync(navigationParams, null, true);
            }
            else if (!string.IsNullOrEmpty(message))
            {
                await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Error_message")
                                                , message
                                                , TranslateExtension.GetStringTransplated("Close"));
            }
            // Reached after both success and error, releasing the guard that OkCommand set.
            IsLoading = false;
        }

        /// <summary>
        /// Applies the result when the code is not "ERROR" and Data is an OutputKhuyenMaiOnly. Each
        /// ticket gets the CalcListKhuyenMai entries with its TicketID, and MapKhuyenMaiInfo picks
        /// one or falls back to the local price. Any other Data leaves the rows as they were.
        /// </summary>
        private async void onFinishGetKhuyenMaiOnlyEvent(BackGrndMsg msg)
        {
            var code = msg.Code;
            var message = msg.Message;
            if (code != "ERROR")
            {
                _khuyenMai = msg.Data as OutputKhuyenMaiOnly;

                if (_khuyenMai != null)
                {
                    foreach (ThongTinHanhKhach item in _danhSachHK)
                    {
                        if (item.VeChieuDi != null)
                        {
                            var dsKhuyenMaiChuyenDi = _khuyenMai.CalcListKhuyenMai.Where(x => x.TicketID == item.VeChieuDi.TicketId).ToList();
                            MapKhuyenMaiInfo(item.VeChieuDi, dsKhuyenMaiChuyenDi);
                        }
                        if (item.VeChieuVe != null)
                        {
                            var dsKhuyenMaiChuyenVe = _khuyenMai.CalcListKhuyenMai.Where(x => x.TicketID == item.VeChieuVe.TicketId).ToList();
                            MapKhuyenMaiInfo(item.VeChieuVe, dsKhuyenMaiChuyenVe);
                        }
                        item.RaiseObjChange();
                    }
                    RaisePropertyChanged(nameof(DanhSachHK));
                    RaisePropertyChanged(nameof(TongTienText));
                }
            }
            else if (!string.IsNullOrEmpty(message))
            {
                await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Error_message")
                                                , message
                                                , TranslateExtension.GetStringTransplated("Close"));
            }
        }
        /// <summary>
        /// Only Status 0 goes on to SaveBookings. Any other status does nothing here, so the user
        /// stays on the page. On "ERROR" the message is shown as received.
        /// </summary>
        private async void onFinishCheckAdultTicketEvent(BackGrndMsg msg)
        {
            var code = msg.Code;
            var message = msg.Message;
            if (code != "ERROR")
            {
                CheckAdultTicketOutput result = msg.Data as CheckAdultTicketOutput;
                if (result != null)
                {
                    if (result.Status == 0)
                    {
                        SaveBookings();
                    }
                }
            }
            else
            {
                await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Error_message")
                                                , message
                                                , TranslateExtension.GetStringTransplated("Close"));
            }
        }

        /// <summary>
        /// Applies the server promotions for one ticket. The entry with the largest GiamGiaTG is
        /// selected (on ties the first in server order, since OrderByDescending is stable), and its
        /// amounts are copied onto the ticket. The list kept for the popup gets a placeholder first
        /// entry with TenKhuyenMai "Không sử dụng" and no Id. With no entries, the price is
        /// computed locally.
        /// </summary>
        void MapKhuyenMaiInfo(HanhKhach ve, List<CalcListKhuyenMai> dsKhuyenMai)
        {
            if (dsKhuyenMai != null && dsKhuyenMai.Count > 0)
            {
                var item = dsKhuyenMai.OrderByDescending(x => x.CalcKhuyenMai.GiamGiaTG).FirstOrDefault();
                if (item != null)
                {
                    item.IsSelected = true;
                    ve.KhuyenMaiApDung = item;
                    ve.GiamGiaTG = item.CalcKhuyenMai.GiamGiaTG;
                    ve.Signature = item.CalcKhuyenMai.Signature;
                    ve.TienThu = item.CalcKhuyenMai.TienThu;
                    ve.GiamGiaPT = item.CalcKhuyenMai.GiamGiaPT;
                    ve.BaoHiem = item.CalcKhuyenMai.BaoHiem;
                    ve.ListKhuyenMaiApDung = dsKhuyenMai;
                    // dsKhuyenMai is the list that ToList built in the caller, so this insert
                    // changes only that list, which is now also the ticket's list.
                    ve.ListKhuyenMaiApDung.Insert(0, new CalcListKhuyenMai()
                    {
                        TenKhuyenMai = "Không sử dụng",
                        IsSelected = false
                    });
                    // ListKhuyenMai is rebuilt from the chosen entry's ListKhuyenMaiIDApDung,
                    // skipping parts whose DetailID is 0.
                    ve.ListKhuyenMai = new List<HanhKhachKhuyenMai>();
                    foreach (ListKhuyenMaiIDApDung khuyenMaiApDung in ve.KhuyenMaiApDung.ListKhuyenMaiIDApDung)
                    {
                        if (khuyenMaiApDung.DetailID != 0)
                        {
                            ve.ListKhuyenMai.Add(new HanhKhachKhuyenMai()
                            {
                                MasterID = khuyenMaiApDung.MasterID,
                                DetailID = khuyenMaiApDung.DetailID,
                                GiaTriDC = (decimal)khuyenMaiApDung.GiaTriDC,
                                LoaiDC = khuyenMaiApDung.LoaiDC,
                                SoTienGiam = khuyenMaiApDung.SoTienGiam
                            });
                        }
                    }
                }
            }
            else
            {
                // Local price: TienThu = GiaVe − GiamGiaPT − GiamGiaTG + BaoHiem, with GiamGiaTG 0
                // and GiamGiaPT taken from the passenger type. Example: GiaVe 400, TyLe 75 and
                // BaoHiem 1 give GiamGiaPT 100 and TienThu 301.
                ve.ListKhuyenMai = new List<HanhKhachKhuyenMai>();
                ve.GiamGiaTG = 0;
                ve.GiamGiaPT = GetDiscountByPassenger(ve);
                ve.Signature = null;
                ve.TienThu = ve.GiaVe - ve.GiamGiaPT - ve.GiamGiaTG + ve.BaoHiem;
            }
            ve.RaiseObjChange();
        }
        /// <summary>
        /// Re-applies a ticket after the popup choice. A chosen entry with an Id copies its amounts
        /// from CalcKhuyenMai. An entry without one, such as the placeholder that MapKhuyenMaiInfo
        /// inserts, switches to the local price. A ticket with no chosen entry is left unchanged.
        /// </summary>
        void UpdateKhuyenMaiInfo(HanhKhach ve)
        {
            if (ve.KhuyenMaiApDung != null)
            {
                if (!String.IsNullOrEmpty(ve.KhuyenMaiApDung.Id))
                {
                    ve.GiamGiaTG = ve.KhuyenMaiApDung.CalcKhuyenMai.GiamGiaTG;
                    ve.Signature = ve.KhuyenMaiApDung.CalcKhuyenMai.Signature;
                    ve.TienThu = ve.KhuyenMaiApDung.CalcKhuyenMai.TienThu;
                    ve.GiamGiaPT = ve.KhuyenMaiApDung.CalcKhuyenMai.GiamGiaPT;
                    ve.BaoHiem = ve.KhuyenMaiApDung.CalcKhuyenMai.BaoHiem;

                    if (ve.KhuyenMaiApDung != null)
                    {
                        ve.ListKhuyenMai = new List<HanhKhachKhuyenMai>();
                        foreach (ListKhuyenMaiIDApDung khuyenMaiApDung in ve.KhuyenMaiApDung.ListKhuyenMaiIDApDung)
                        {
                            if (khuyenMaiApDung.DetailID != 0)
                            {
                                ve.ListKhuyenMai.Add(new HanhKhachKhuyenMai()
                                {
                                    MasterID = khuyenMaiApDung.MasterID,
                                    DetailID = khuyenMaiApDung.DetailID,
                                    GiaTriDC = (decimal)khuyenMaiApDung.GiaTriDC,
                                    LoaiDC = khuyenMaiApDung.LoaiDC,
                                    SoTienGiam = khuyenMaiApDung.SoTienGiam
                                });
                            }
                        }
                    }
                }
                else
                {
                    ve.ListKhuyenMai = new List<HanhKhachKhuyenMai>();
                    ve.GiamGiaTG = 0;
                    ve.GiamGiaPT = GetDiscountByPassenger(ve);
                    ve.Signature = null;
                    ve.TienThu = ve.GiaVe - ve.GiamGiaPT - ve.GiamGiaTG + ve.BaoHiem;
                }
                ve.RaiseObjChange();
            }
        }
        /// <summary>
        /// Returns GiaVe × (1 − TyLe/100), rounded to an int. The −0.0001 pushes exact halves down:
        /// GiaVe 103 with TyLe 50 gives 51.5, which Math.Round alone would make 52, but 51.4999
        /// rounds to 51. A null ticket gives 0. LoaiKhach is read without a check; GetItemHanhKhach
        /// gives every ticket a non-null one.
        /// </summary>
        int GetDiscountByPassenger(HanhKhach ve)
        {
            if (ve != null)
            {
                double tyLe = 1.00 - ((double)ve.LoaiKhach.TyLe / 100);
                double result = ve.GiaVe * tyLe;
                return (int)Math.Round(result - 0.0001);
            }
            return 0;
        }
        /// <summary>
        /// Builds a fresh ticket from a held seat and either the outbound (TauDi) or the return
        /// (TauVe) train. The seat's GiaVe is also the starting TienThu until promotions are
        /// applied.
        /// </summary>
        HanhKhach GetItemHanhKhach(DMLoaiChoVatLy cho, bool isChieuDi)
        {
            HanhKhach hk = new HanhKhach();
            hk.TicketId = cho.TicketId;
            hk.DMChoVLId = cho.Id;
            hk.DMToaVLId = cho.DMToaXeVatLyId;
            hk.DMLoaiChoId = cho.DMLoaiChoId;
            hk.ToaSo = cho.ToaSo;
            // Extra seats (IsGhePhu) get ChoSo 0 and the text "GP". Other seats show their seat
            // number.
            hk.ChoSo = cho.IsGhePhu ? (short)0 : cho.ChoSo;
            hk.ChoSoText = cho.IsGhePhu ? "GP" : cho.ChoSo + "";
            hk.GiaVe = cho.GiaVe;
            hk.LoaiCho = cho.LoaiCho;
            hk.ToaXe = cho.ToaXe;
            hk.BaoHiem = cho.BaoHiem;

            hk.GaDiKM = isChieuDi ? TauDi.GaDiKM : TauVe.GaDiKM;
            hk.GaDenKM = isChieuDi ? TauDi.GaDenKM : TauVe.GaDenKM;
            hk.Ngay = isChieuDi ? (byte)TauDi.Ngay : (byte)TauVe.Ngay;
            hk.DMTauId = isChieuDi ? TauDi.Id : TauVe.Id;
            hk.DMTauVLId = isChieuDi ? TauDi.DMTauVatLyId : TauVe.DMTauVatLyId;
            hk.NgayDi = isChieuDi ? TauDi.NgayDi : TauVe.NgayDi;
            hk.MaGaDi = isChieuDi ? TauDi.MaGaDi : TauVe.MaGaDi;
            hk.MaGaDen = isChieuDi ? TauDi.MaGaDen : TauVe.MaGaDen;
            hk.TenGaDi = isChieuDi ? TauDi.TenGaDi : TauVe.TenGaDi;
            hk.TenGaDen = isChieuDi ? TauDi.TenGaDen : TauVe.TenGaDen;
            hk.IsVeChieuVe = !isChieuDi;
            hk.TienThu = cho.GiaVe;
            // Starts with the passenger type whose MaPT is 1, or an empty PThuc. OnNavigatedTo
            // then overwrites it with the row's type.
            hk.LoaiKhach = _commonDataServices.getListDoiTuongKH().Where(x => x.MaPT == 1).FirstOrDefault() ?? new PThuc();
            if (hk.IsVeChieuVe)
            {
                // Display line: the translated leg word, the train code, the hh:mm departure time
                // and the day/month, separated by double spaces.
                hk.ThogTinChuyenDi = TranslateExtension.GetStringTransplated("Return") + " " + TauVe.MacTau + "  " + TauVe.GioDi.ToString("hh\\:mm") + "  " + TauVe.NgayDi.ToString("dd/MM");
            }
            else
            {
                hk.ThogTinChuyenDi = TranslateExtension.GetStringTransplated("Go") + " " + TauDi.MacTau + "  " + TauDi.GioDi.ToString("hh\\:mm") + "  " + TauDi.NgayDi.ToString("dd/MM");
            }
            // TenLoaiCho stays unset when LoaiCho has no match in the seat-type list.
            var itemLoaiCho = _commonDataServices.getListLoaiCho().Where(x => x.MaLoaiCho == hk.LoaiCho).FirstOrDefault();
            if (itemLoaiCho != null)
            {
                hk.TenLoaiCho = itemLoaiCho.DienGiai;
            }
            return hk;
        }
        /// <summary>
        /// Walks the return seats in Settings order and returns the first one not yet in
        /// listTicketChieuVe whose stations reverse the outbound ones (outbound X to Y matches a
        /// return Y to X) and whose NgayDi is not earlier. Both tickets then get each other's
        /// TicketId as RefTicketID, and the return id is recorded so later outbound seats cannot
        /// take it. It needs listTicketChieuVe to exist, which OnNavigatedTo creates on round
        /// trips.
        /// </summary>
        HanhKhach GetVeChieuVe(HanhKhach veChieuDi)
        {
            HanhKhach hanhKhach = null;
            foreach (DMLoaiChoVatLy cho in Settings.DanhSachVeXinChieuVe)
            {
                HanhKhach item = GetItemHanhKhach(cho, false);
                if (listTicketChieuVe.Count == 0 || listTicketChieuVe.IndexOf(cho.TicketId) == -1)
                {
                    if (item.MaGaDi == veChieuDi.MaGaDen && item.MaGaDen == veChieuDi.MaGaDi && item.NgayDi >= veChieuDi.NgayDi)
                    {
                        hanhKhach = item;
                        break;
                    }
                }
            }

            if (hanhKhach != null)
            {
                veChieuDi.RefTicketID = hanhKhach.TicketId;
                hanhKhach.RefTicketID = veChieuDi.TicketId;
                listTicketChieuVe.Add(hanhKhach.TicketId);
            }

            return hanhKhach;
        }
        /// <summary>
        /// Builds the request from the buyer, the payment code and every row, then starts
        /// SaveBookingsAsync unless a gated task is running. The result arrives through
        /// FinishSaveBookingEvent.
        /// </summary>
        public void SaveBookings()
        {
            // Locale is "vn" only for the vi-VN culture and "en" otherwise. CardScheme is set only
            // for the SML method: AtmCard when IsCheckedTheNoiDia is true, CreditCard otherwise.
            SaveBookingInput input = new SaveBookingInput()
            {
                BookingPerson = _nguoiDatVe,
                AppVersion = null,
                CongTT = _phuongThucThanhToan.MaPTTT,
                DataVersion = null,
                HanhKhachs = new List<HanhKhachDto>(),
                Locale = CrossMultilingual.Current.CurrentCultureInfo.Name == "vi-VN" ? "vn" : "en",
                CardScheme = _phuongThucThanhToan.MaPTTT == "SML" ? (_phuongThucThanhToan.IsCheckedTheNoiDia ? "AtmCard" : "CreditCard") : ""
            };
            // The row's name, ID and type are copied onto each of its tickets before conversion,
            // so every ticket sent carries the row's current values. Tickets are added row by row,
            // outbound before return.
            foreach (ThongTinHanhKhach item in _danhSachHK)
            {
                if (item.VeChieuDi != null)
                {
                    item.VeChieuDi.HoTen = item.HoTen;
                    item.VeChieuDi.SoGiayTo = item.SoGiayTo;
                    item.VeChieuDi.MaPT = item.DoiTuong.MaPT;

                    // Converted by a JSON round trip, so HanhKhachDto receives each property whose
                    // name matches. Properties it does not have are dropped.
                    HanhKhachDto vechieudi = JsonConvert.DeserializeObject<HanhKhachDto>(JsonConvert.SerializeObject(item.VeChieuDi));
                    input.HanhKhachs.Add(vechieudi);
                }
                if (item.VeChieuVe != null)
                {
                    item.VeChieuVe.HoTen = item.HoTen;
                    item.VeChieuVe.SoGiayTo = item.SoGiayTo;
                    item.VeChieuVe.MaPT = item.DoiTuong.MaPT;
                }
                if (item.VeChieuVe != null)
                {
                    HanhKhachDto vechieuve = JsonConvert.DeserializeObject<HanhKhachDto>(JsonConvert.SerializeObject(item.VeChieuVe));
                    input.HanhKhachs.Add(vechieuve);
                }
            }
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                _task = _checkOutServices.SaveBookingsAsync(input);
            }
        }

        /// <summary>
        /// Sums the TienThu of every remaining leg and multiplies by 1000 for display, grouping
        /// digits with the current culture's separator. Example: legs of 120 and 85 give 205, shown
        /// as "205,000 đ" with a comma separator. A zero total prints no digits, because # places
        /// show nothing for 0.
        /// </summary>
        private string GetTongTienText()
        {
            int totalMoney = 0;
            foreach (var item in _danhSachHK)
            {
                if (item.VeChieuDi != null)
                {
                    totalMoney += item.VeChieuDi.TienThu;
                }
                if (item.VeChieuVe != null)
                {
                    totalMoney += item.VeChieuVe.TienThu;
                }
            }
            return $"{(totalMoney * 1000).ToString("#,###,###")} đ";
        }
    }
}
