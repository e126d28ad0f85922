/*
 * Drives the seat-selection page for one train, or for two on a round trip: it lists the coaches,
 * filters them by seat group, loads a coach's seats, and holds or releases seats through
 * ITimVeService. Results of the service calls come back as event-aggregator events handled on the
 * UI thread. Those handlers update the per-direction held lists in Settings and the countdown in
 * Settings.Duration. A one-second timer counts that countdown down and drops expired holds from
 * the lists. A SignalR connection joins one group per shown coach, and its pushes update seat
 * status in place. Ok moves from outbound to return; Back moves the other way.
 */
using Infra.Common.Services;
using Infra.Common.ViewModels;
using GarsaTec.Common.Constants;
using GarsaTec.Common.Dto;
using GarsaTec.Common.Events;
using GarsaTec.Common.Models;
using GarsaTec.TimVe.Events;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Infra.Common.Form.Helpers;
using Infra.Common.Events;
using System.Timers;
using GarsaTec.Common.Helpers;
using Xamarin.Forms;
using GarsaTec.TimVe.Services;
using Microsoft.AspNet.SignalR.Client;
using Infra.Common.Config;
using GarsaTec.Common.Services;
using GarsaTec.Common.Constants.Enums;

namespace GarsaTec.TimVe.ViewModels
{
    /// <summary>
    /// Several fields travel together. _tau is the train being shown and _toaXeHienTai the shown
    /// coach. _danhSachToaXe is the coach strip after the group filter, and _danhSachVeXin is the
    /// held list of the shown direction. _isChieuDi tells which direction is shown. The direction
    /// switches in OnOkCommandExecuted and OnBackCommandExecuted reassign all of these before
    /// calling RaiseChanged, so a change to one of them must keep the others in step.
    /// </summary>
    public class ChiTietTauPageViewModel : BaseViewModel
    {
        private ITimVeService _timVeServices;
        private IPageDialogService _pageDialogService;
        private IEventAggregator _eventAggregator { get; }

        /// <summary>
        /// Wires the commands, creates the group filters and empty collections, restarts the shared
        /// countdown timer, and subscribes to the service results and page messages. It also
        /// prepares the hub connection and its handlers without starting it; JoinGroupByName starts
        /// the connection the first time a coach is shown.
        /// </summary>
        [Obsolete]
        public ChiTietTauPageViewModel(INavigationService navigationService, ITimVeService timVeServices, IEventAggregator eventAggregator, IPageDialogService pageDialogService) : base(navigationService)
        {
            _eventAggregator = eventAggregator;
            _timVeServices = timVeServices;
            _pageDialogService = pageDialogService;
            // Commands with an object parameter receive the tapped coach or seat from the view and
            // cast it themselves; anything of another type is ignored by the handlers.
            SelectAllNhomChoCommand = new DelegateCommand(OnSelectAllNhomChoCommandExecuted);
            ChonNgoiCungCommand = new DelegateCommand(OnChonNgoiCungCommandExecuted);
            ChonNgoiMemCommand = new DelegateCommand(OnChonNgoiMemCommandExecuted);
            ChonNamKhoang4Command = new DelegateCommand(OnChonNamKhoang4CommandExecuted);
            ChonNamKhoang6Command = new DelegateCommand(OnChonNamKhoang6CommandExecuted);
            ChonChoCommand = new DelegateCommand<object>(OnChonChoCommandExecuted);
            ItemSelectedToaXeCommand = new DelegateCommand<object>(OnItemSelectedToaXeCommandExecuted);
            GoBackCommand = new DelegateCommand(OnBackCommandExecuted);
            OkCommand = new DelegateCommand(OnOkCommandExecuted);
            NhaVeCommand = new DelegateCommand<object>(OnNhaVeCommandExecuted);
            // The five group filters work like radio buttons: each command that picks a group sets
            // it active and the other four inactive, and the page starts on _nhomChoAll. Its null
            // Code marks the unfiltered view, and it is never matched against a coach. The other
            // codes are compared with each coach's NhomChoWeb by the filter commands and by
            // IsShowNhomGiuongNam.
            _nhomChoAll = new NhomCho() { Code = null, Name = "All".GetStringTransplated(), IsActive = true };
            _ngoiCung = new NhomCho() { Code = "NGC", Name = "Hard_seat".GetStringTransplated(), IsActive = false };
            _ngoiMem = new NhomCho() { Code = "NGM", Name = "Soft_seat".GetStringTransplated(), IsActive = false };
            _namKhoang6 = new NhomCho() { Code = "NAC", Name = "Room_6_beds".GetStringTransplated(), IsActive = false };
            _namKhoang4 = new NhomCho() { Code = "NAM", Name = "Room_4_beds".GetStringTransplated(), IsActive = false };
            // _input is reused by OnItemSelectedToaXeCommandExecuted, which overwrites its fields
            // in place, while the other seat loaders replace it with a new instance.
            _input = new TimKiemChoByToaXeInput();
            _tau = new DMTau();
            _toaXeHienTai = new DMToaXeVatLy();
            _danhSachToaXe = new ObservableCollection<DMToaXeVatLy>();
            _danhSachVeXin = new ObservableCollection<DMLoaiChoVatLy>();
            // The page opens on the outbound direction. _isLoading starts true so the page shows
            // its loading state until OnNavigatedTo or a seat-search result clears it.
            _isChieuDi = true;
            _isLoading = true;
            _datasource = new ObservableCollection<object>();
            // A new Timer is put in Settings on every construction; the one of an earlier visit is
            // stopped first, so only this instance's tick counts the hold down.
            if (Settings.TimerDuration != null)
            {
                Settings.TimerDuration.Stop();
                Settings.TimerDuration.Dispose();
            }
            Settings.TimerDuration = new Timer();
            Settings.TimerDuration.Elapsed += new ElapsedEventHandler(timer_Tick);
            // An interval of 1000 ms makes each Elapsed call one second of the hold countdown kept
            // in Settings.Duration.
            Settings.TimerDuration.Interval = 1000;
            Settings.TimerDuration.Enabled = true;
            Settings.TimerDuration.Start();
            // Results from the background service are delivered on the UI thread, so the handlers
            // can touch bound collections directly. Destroy unsubscribes these five, the
            // MessagingCenter subscriptions and the hub connection.
            _eventAggregator.GetEvent<FinishTimKiemChoByToaXeEvent>().Subscribe(onFinishTimKiemChoByToaXeListEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FinishNhaVeEvent>().Subscribe(onFinishNhaVeEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FinishXinVeEvent>().Subscribe(onFinishXinVeEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FinishNhaVeListEvent>().Subscribe(onFinishNhaVeListEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FinishGetBangGiaVeByTauIdEvent>().Subscribe(onFinishGetBangGiaVeEvent, ThreadOption.UIThread);
            // On a language message, the group objects are renamed in place and each group
            // property is notified so the bound labels read the new names. TieuDeText and
            // XacNhanText are computed on every read, so a notification is all they need.
            MessagingCenter.Subscribe<CommonDataService, string>(this, "language", (CommonDataService sender, string key) =>
            {
                RaisePropertyChanged("TieuDeText");
                RaisePropertyChanged("XacNhanText");
                if (ToaXeHienTai != null)
                {
                    ToaXeHienTai.RaisePropertyChange("MoTa");
                }
                _nhomChoAll.Name = "All".GetStringTransplated();
                _ngoiCung.Name = "Hard_seat".GetStringTransplated();
                _ngoiMem.Name = "Soft_seat".GetStringTransplated();
                _namKhoang6.Name = "Room_6_beds".GetStringTransplated();
                _namKhoang4.Name = "Room_4_beds".GetStringTransplated();
                RaisePropertyChanged("NhomChoAll");
                RaisePropertyChanged("NgoiCung");
                RaisePropertyChanged("NgoiMem");
                RaisePropertyChanged("NamKhoang4");
                RaisePropertyChanged("NamKhoang6");
            });
            // Another page can ask for a seat to be released by sending it with the "nhave"
            // message; the request takes the same guarded path as the NhaVe command, so a release
            // already running for that seat is not repeated.
            MessagingCenter.Subscribe<object, DMLoaiChoVatLy>(this, "nhave", (object sender, DMLoaiChoVatLy cho) =>
            {
                OnNhaVeCommandExecuted(cho);
            });
            // The connection is only created here. JoinGroupByName starts it lazily, and
            // LeaveGroupByName stops it again.
            TicketHubConnection = new HubConnection(Configuration.Msg_Url + "wss");
            TicketHubProxy = TicketHubConnection.CreateHubProxy("TicketHub");
            // Pushes named JoinGroupTauCount are received and ignored.
            TicketHubProxy.On<ClientTicketStatus>("JoinGroupTauCount", (data) =>
            {

            });
            // Status pushes are applied by UpdateStatusFromServer directly inside the hub
            // callback, with no hop to the UI thread.
            TicketHubProxy.On<ClientTicketStatus>("UpdateStatusFromServer", (data) =>
            {
                UpdateStatusFromServer(data);
            });
        }
        /// <summary>
        /// The connection and its proxy live as long as this view model, and Destroy disposes the
        /// connection.
        /// </summary>
        private HubConnection TicketHubConnection;
        private IHubProxy TicketHubProxy;
        /// <summary>
        /// _isConnected is set by JoinGroupByName once a start did not fault, and reset by
        /// LeaveGroupByName after it stops the connection; both methods decide whether to start or
        /// invoke from it.
        /// </summary>
        private bool _isConnected;
        [Obsolete]
        public bool IsConnected
        {
            get { return _isConnected; }
            set { _isConnected = value; OnPropertyChanged("IsConnected"); }
        }
        /// <summary>
        /// Each aggregator subscription from the constructor is removed with the same handler
        /// delegate, so results published after this point no longer reach this instance.
        /// </summary>
        public override void Destroy()
        {
            _eventAggregator.GetEvent<FinishTimKiemChoByToaXeEvent>().Unsubscribe(onFinishTimKiemChoByToaXeListEvent);
            _eventAggregator.GetEvent<FinishNhaVeEvent>().Unsubscribe(onFinishNhaVeEvent);
            _eventAggregator.GetEvent<FinishXinVeEvent>().Unsubscribe(onFinishXinVeEvent);
            _eventAggregator.GetEvent<FinishNhaVeListEvent>().Unsubscribe(onFinishNhaVeListEvent);
            _eventAggregator.GetEvent<FinishGetBangGiaVeByTauIdEvent>().Unsubscribe(onFinishGetBangGiaVeEvent);
            // The timer and the messages would otherwise keep this page alive and ticking, so the
            // next visit would count the hold down twice as fast and release a seat twice.
            if (Settings.TimerDuration != null)
            {
                Settings.TimerDuration.Stop();
                Settings.TimerDuration.Elapsed -= timer_Tick;
                Settings.TimerDuration.Dispose();
                Settings.TimerDuration = null;
            }
            MessagingCenter.Unsubscribe<CommonDataService, string>(this, "language");
            MessagingCenter.Unsubscribe<object, DMLoaiChoVatLy>(this, "nhave");
            // Disposing ends the hub traffic of this page. A later visit builds a new connection
            // in its own constructor.
            TicketHubConnection.Dispose();
        }
        /// <summary>
        /// Only the New and Back navigation modes do anything; any other mode leaves the page state
        /// as it is.
        /// </summary>
        [Obsolete]
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                // Both trains come from the navigation parameters. TauVe stays null for a one-way
                // search and is read only when the Ok command switches direction or a return seat
                // is released.
                TauDi = parameters.GetValue<DMTau>("taudi");
                TauVe = parameters.GetValue<DMTau>("tauve");
                _tau = TauDi;
                // A fresh visit starts with no held seats in either direction and no countdown,
                // and discards whatever Settings kept from an earlier visit.
                Settings.Duration = 0;
                Settings.DanhSachVeXinChieuDi = new ObservableCollection<DMLoaiChoVatLy>();
                Settings.DanhSachVeXinChieuVe = new ObservableCollection<DMLoaiChoVatLy>();
                RaisePropertyChanged("XacNhanText");
                // When the outbound train has no coach list, nothing is loaded and the page shows
                // that the train has no coach.
                if (_tau.ToaXes != null)
                {
                    // The price-table request is awaited, but its data reach
                    // onFinishGetBangGiaVeEvent through FinishGetBangGiaVeByTauIdEvent, where the
                    // group price ranges are computed.
                    await _timVeServices.GetBangGiaVeByTauIdAsync(new GetBangGiaVeByTauInput { BookingCode = Settings.BookingCode, DMTauId = _tau.Id });
                    // A coach already flagged IsActive wins. Otherwise the lowest ToaNo with
                    // ToaXeStatus 1 is taken, and failing that the first coach in list order. For
                    // coaches numbered 1, 2, 3 with statuses 0, 1, 1, coach 2 is picked and
                    // flagged IsActive. The flag stays on the coach object, so a later return to
                    // this train picks the same coach again.
                    var toaxe = _tau.ToaXes.Where(x => x.IsActive).FirstOrDefault();
                    if (toaxe != null)
                    {
                        _toaXeHienTai = toaxe;
                    }
                    else
                    {
                        var toaxes = _tau.ToaXes.Where(x => x.ToaXeStatus == 1);
                        if (toaxes != null && toaxes.Count() > 0)
                        {
                            _toaXeHienTai = toaxes.OrderBy(x => x.ToaNo).First();
                        }
                        else
                        {
                            _toaXeHienTai = _tau.ToaXes[0];
                        }
                        _toaXeHienTai.IsActive = true;
                    }
                    // The group key is the physical train id and the coach id joined as text; ids
                    // 12 and 345 give "12345".
                    await JoinGroupByName("JoinGroupTauCount", _toaXeHienTai.DMTauVatLyId.ToString() + _toaXeHienTai.Id.ToString());
                    // A coach without a seat list triggers a search whose result goes to
                    // onFinishTimKiemChoByToaXeListEvent, which fills DataSource and clears the
                    // loading state. A coach that already has seats is shown at once.
                    if (_toaXeHienTai.Chos == null)
                    {
                        _input = new TimKiemChoByToaXeInput { DMTauId = _tau.Id, LoaiCho = _toaXeHienTai.ListLoaiCho.ToArray(), DMToaVLId = _toaXeHienTai.Id, BookingCode = Settings.BookingCode };
                        await _timVeServices.TimKiemChoByToaXeAsync(_input, _toaXeHienTai);
                    }
                    else
                    {
                        _isLoading = false;
                        _datasource.Clear();
                        _datasource.Add(_toaXeHienTai);
                    }
                    // From here on the page shows the outbound held list, the same collection
                    // instance that Settings keeps.
                    _danhSachVeXin = Settings.DanhSachVeXinChieuDi;
                    // The coach strip starts unfiltered, ordered by ToaNo.
                    _danhSachToaXe = new ObservableCollection<DMToaXeVatLy>(_tau.ToaXes.OrderBy(x => x.ToaNo));
                    RaiseChanged();
                }
                else
                {
                    _isLoading = false;
                    RaiseChanged();
                }
            }
            else if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                // isbackroot asks each page on the way to keep going back. This page leaves its
                // coach group and passes the same flag on, so the chain of pages unwinds in one
                // go.
                if (parameters.GetValue<bool>("isbackroot"))
                {
                    if (_toaXeHienTai != null)
                    {
                        await LeaveGroupByName("LeaveGroup", _toaXeHienTai.DMTauVatLyId.ToString() + _toaXeHienTai.Id.ToString());
                    }
                    NavigationParameters backRootParams = new NavigationParameters
                    {
                        { "isbackroot", true }
                    };
                    await _navigationService.GoBackAsync(backRootParams, null, false);
                    return;
                }
                // Coming back from a later page, the data are as they were left, so only the
                // visibility bindings are refreshed. The coach group was left before navigating
                // forward, so it is joined again here.
                IsLoading = false;
                RaisePropertyChanged("IsShow");
                RaisePropertyChanged("IsShowToaGhePhu");
                RaisePropertyChanged("DanhSachVeXin");
                RaisePropertyChanged("DataSource");
                if (_toaXeHienTai != null)
                {
                    await JoinGroupByName("JoinGroupTauCount", _toaXeHienTai.DMTauVatLyId.ToString() + _toaXeHienTai.Id.ToString());
                }
            }
        }
        /// <summary>
        /// Both are set only on a New navigation; _tau points at one of them, depending on the
        /// shown direction.
        /// </summary>
        public DMTau TauDi { get; set; }
        public DMTau TauVe { get; set; }
        /// <summary>
        /// _task keeps the last forward navigation, so the Ok command starts no second one while
        /// the first is still running.
        /// </summary>
        private Task _task { get; set; }
        private TimKiemChoByToaXeInput _input;

        public TimKiemChoByToaXeInput Input
        {
            get { return _input; }
            set { SetProperty(ref _input, value); }
        }

        /// <summary>
        /// Points at the Settings held list of the shown direction. Seats added here are therefore
        /// also seen by the timer, by NhaVeList and by the release handler.
        /// </summary>
        private ObservableCollection<DMLoaiChoVatLy> _danhSachVeXin;

        public ObservableCollection<DMLoaiChoVatLy> DanhSachVeXin
        {
            get { return _danhSachVeXin; }
            set { SetProperty(ref _danhSachVeXin, value, () => { RaisePropertyChanged("DanhSachVeXin"); }); }
        }

        private bool _isLoading;

        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value, () => { RaisePropertyChanged("IsLoading"); }); }
        }
        /// <summary>
        /// IsShow is the inverse of the loading state and has no setter, so every change to
        /// _isLoading is followed by a notification for IsShow.
        /// </summary>
        public bool IsShow
        {
            get { return !_isLoading; }
        }

        /// <summary>
        /// True only once loading is over and the filtered coach list is null or empty, which is
        /// how a group with no matching coach shows its empty message.
        /// </summary>
        public bool IsShowKhongCoToaXe
        {
            get
            {
                if (!IsLoading && (_danhSachToaXe == null || _danhSachToaXe.Count <= 0))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The extra-seat area shows only when loading is over and the shown coach has at least one
        /// entry in ChoPhus.
        /// </summary>
        public bool IsShowToaGhePhu
        {
            get
            {
                if (!IsLoading && _toaXeHienTai != null)
                {
                    if (_toaXeHienTai.ChoPhus != null && _toaXeHienTai.ChoPhus.Count > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }


        private DMTau _tau;

        public DMTau Tau
        {
            get { return _tau; }
            set { SetProperty(ref _tau, value, () => { RaisePropertyChanged("Tau"); }); }
        }

        /// <summary>
        /// The coaches in the strip: either all of _tau's coaches or those of the active group.
        /// Every assignment orders them by ToaNo.
        /// </summary>
        private ObservableCollection<DMToaXeVatLy> _danhSachToaXe;
        public ObservableCollection<DMToaXeVatLy> DanhSachToaXe
        {
            get
            {
                return _danhSachToaXe;
            }
            set
            {
                _danhSachToaXe = value;
                RaisePropertyChanged("DanhSachToaXe");
            }
        }

        /// <summary>
        /// DataSource holds at most one item, the shown coach. Each loader clears it and then adds
        /// the coach, so the list view renders a single coach template.
        /// </summary>
        private ObservableCollection<object> _datasource { get; set; }
        public ObservableCollection<object> DataSource
        {
            get
            {
                return _datasource;
            }
            set
            {
                _datasource = value;
                RaisePropertyChanged("DataSource");
            }
        }
        /// <summary>
        /// The shown coach. After a filter that matches nothing, it is a blank DMToaXeVatLy.
        /// OnBackCommandExecuted and the one-way Ok path leave a group only when its ids are above
        /// zero.
        /// </summary>
        private DMToaXeVatLy _toaXeHienTai;

        public DMToaXeVatLy ToaXeHienTai
        {
            get { return _toaXeHienTai; }
            set { SetProperty(ref _toaXeHienTai, value, () => { RaisePropertyChanged("ToaXeHienTai"); }); }
        }

        public string TieuDeText
        {
            get
            {
                if (_isChieuDi)
                {
                    return "Select_departing_direction_seat".GetStringTransplated();
                }
                else
                {
                    return "Select_return_direction_seat".GetStringTransplated();
                }
            }
        }

        /// <summary>
        /// A train code shorter than four characters gets the larger font: "ABC" gives 16 and
        /// "ABCD" gives 12. No train, or an empty code, also gives 12.
        /// </summary>
        public int MacTauFontZize
        {
            get
            {
                if (_tau != null && !string.IsNullOrEmpty(_tau.MacTau))
                {
                    if (_tau.MacTau.Length < 4)
                    {
                        return 16;
                    }
                    return 12;
                }
                return 12;
            }
        }

        private bool _isChieuDi;

        public bool IsChieuDi
        {
            get { return _isChieuDi; }
            set { SetProperty(ref _isChieuDi, value, () => { RaisePropertyChanged("IsChieuDi"); }); }
        }

        /// <summary>
        /// Returns null when there is no train and an empty string when its MacTau is empty.
        /// Otherwise it returns the two station names, two spaces, the departure time as hh:mm and
        /// the day as dd/MM.
        /// </summary>
        public string MoTaTauText
        {
            get
            {
                if (_tau != null)
                {
                    if (!string.IsNullOrEmpty(_tau.MacTau))
                    {
                        return $"{_tau.TenGaDi} - {_tau.TenGaDen}  {_tau.GioDi.ToString(@"hh\:mm")} - {_tau.NgayDi.ToString("dd/MM")}";
                    }
                    return "";
                }
                return null;
            }
        }

        /// <summary>
        /// Prices are stored in thousands and are multiplied by 1000 here. For example,
        /// GiaVe 250 plus BaoHiem 1 gives 251000, shown as "251,000 đ". An empty list formats 0
        /// with "#,###,###", which yields an empty number before " đ".
        /// </summary>
        public string TongTienText
        {
            get
            {
                if (_danhSachVeXin != null)
                {
                    return (_danhSachVeXin.Sum(x => x.GiaVe + x.BaoHiem) * 1000).ToString("#,###,###") + " đ";
                }
                return "0 đ";
            }
        }

        /// <summary>
        /// While Settings.Duration is positive, the button text carries the remaining hold time as
        /// mm:ss: 95 seconds shows " (01:35)". The format has no hour field, so 3700 seconds shows
        /// "01:40". At zero or below, only the translated word is shown.
        /// </summary>
        public string XacNhanText
        {
            get
            {
                return "Continue".GetStringTransplated() + (Settings.Duration > 0 ? " (" + TimeSpan.FromSeconds(Settings.Duration).ToString(@"mm\:ss") + ")" : "");
            }
        }

        /// <summary>
        /// The coach list is 100 high until the shown coach has a seat list. After that it takes
        /// the height CalHeightListViewByLoaiToaXe gives for the coach's ToaXe type.
        /// </summary>
        public int HeightListViewToa
        {
            get
            {
                if (_toaXeHienTai != null && _toaXeHienTai.Chos != null)
                {
                    return CalHeightListViewByLoaiToaXe(_toaXeHienTai.ToaXe);
                }
                return 100;
            }
        }

        /// <summary>
        /// The held-seat list shows when the shown direction holds at least one seat and nothing is
        /// loading.
        /// </summary>
        public bool IsShowListVeXin
        {
            get
            {
                if (_danhSachVeXin != null && _danhSachVeXin.Count > 0 && !_isLoading)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// True when any coach's NhomChoWeb contains, ignoring case, the NamKhoang4 or NamKhoang6
        /// code; "ngm,nac" matches. With no train or no coach list it also returns true, so the
        /// groups stay visible.
        /// </summary>
        public bool IsShowNhomGiuongNam
        {
            get
            {
                if (_tau != null && _tau.ToaXes != null)
                {
                    var toas = _tau.ToaXes.Where(x => x.NhomChoWeb.ToLower().Contains(NamKhoang4.Code.ToLower()) || x.NhomChoWeb.ToLower().Contains(NamKhoang6.Code.ToLower()));
                    if (toas == null || toas != null && toas.Count() == 0)
                    {
                        return false;
                    }
                    return true;
                }
                return true;
            }
        }

        private NhomCho _nhomChoAll;
        public NhomCho NhomChoAll
        {
            get { return _nhomChoAll; }
            set { SetProperty(ref _nhomChoAll, value, () => { RaisePropertyChanged("NhomChoAll"); }); }
        }

        private NhomCho _ngoiCung;
        public NhomCho NgoiCung
        {
            get { return _ngoiCung; }
            set { SetProperty(ref _ngoiCung, value, () => { RaisePropertyChanged("NgoiCung"); }); }
        }

        private NhomCho _ngoiMem;
        public NhomCho NgoiMem
        {
            get { return _ngoiMem; }
            set { SetProperty(ref _ngoiMem, value, () => { RaisePropertyChanged("NgoiMem"); }); }
        }

        private NhomCho _namKhoang6;
        public NhomCho NamKhoang6
        {
            get { return _namKhoang6; }
            set { SetProperty(ref _namKhoang6, value, () => { RaisePropertyChanged("NamKhoang6"); }); }
        }

        private NhomCho _namKhoang4;
        public NhomCho NamKhoang4
        {
            get { return _namKhoang4; }
            set { SetProperty(ref _namKhoang4, value, () => { RaisePropertyChanged("NamKhoang4"); }); }
        }

        #region Command
        public DelegateCommand GoBackCommand { get; }
        /// <summary>
        /// Back does two different things. On the outbound direction it leaves the page, first
        /// releasing every held seat in both directions once the user agrees. On the return
        /// direction it stays on the page and switches back to the outbound train.
        /// </summary>
        [Obsolete]
        private async void OnBackCommandExecuted()
        {
            if (_isChieuDi)
            {
                // Ids of zero or below skip the leave call, which covers the blank coach set after
                // an empty filter.
                if (_toaXeHienTai != null && _toaXeHienTai.DMTauVatLyId > 0 && _toaXeHienTai.Id > 0)
                {
                    await LeaveGroupByName("LeaveGroup", _toaXeHienTai.DMTauVatLyId.ToString() + _toaXeHienTai.Id.ToString());
                }
                if (Settings.DanhSachVeXinChieuDi != null && Settings.DanhSachVeXinChieuDi.Count > 0 || Settings.DanhSachVeXinChieuVe != null && Settings.DanhSachVeXinChieuVe.Count > 0)
                {
                    bool result = await _pageDialogService.DisplayAlertAsync("Warning".GetStringTransplated(), "Your_tickets_will_be_dropped_on_return_Do_you_want_to_go_back".GetStringTransplated(), "Yes".GetStringTransplated(), "No".GetStringTransplated());
                    if (result)
                    {
                        // NhaVeList only sends the batch. The page goes back when
                        // onFinishNhaVeListEvent handles the reply, so navigation waits for the
                        // server's answer.
                        await NhaVeList();
                    }
                    else
                    {
                        // The group was left above; the user stays on the page, so it is joined again.
                        if (_toaXeHienTai != null && _toaXeHienTai.DMTauVatLyId > 0 && _toaXeHienTai.Id > 0)
                        {
                            await JoinGroupByName("JoinGroupTauCount", _toaXeHienTai.DMTauVatLyId.ToString() + _toaXeHienTai.Id.ToString());
                        }
                        return;
                    }
                }
                else
                {
                    // With nothing held, the page goes back at once; the group was already left
                    // above.
                    await _navigationService.GoBackAsync();
                }
            }
            else
            {
                // Switching back to outbound: the filter returns to All, and the loading state is
                // announced before the awaited calls so the page shows it in the meantime.
                IsLoading = true;
                _nhomChoAll.IsActive = true;
                _ngoiMem.IsActive = false;
                _ngoiCung.IsActive = false;
                _namKhoang4.IsActive = false;
                _namKhoang6.IsActive = false;
                RaisePropertyChanged("IsShow");
                RaisePropertyChanged("IsShowToaGhePhu");
                RaisePropertyChanged("IsShowListVeXin");
                RaiseChangedNhomCho();
                // _isChieuDi is false on this branch, so the toggle makes it true.
                _isChieuDi = !_isChieuDi;

                _tau = TauDi;

                await _timVeServices.GetBangGiaVeByTauIdAsync(new GetBangGiaVeByTauInput { BookingCode = Settings.BookingCode, DMTauId = _tau.Id });
                // The outbound coach list is rebuilt unfiltered, and the coach that was flagged
                // IsActive on this train earlier is picked again.
                _danhSachToaXe = new ObservableCollection<DMToaXeVatLy>(_tau.ToaXes.OrderBy(x => x.ToaNo));
                RaisePropertyChanged("IsShowNhomGiuongNam");
                var toaxe = _danhSachToaXe.Where(x => x.IsActive).FirstOrDefault();
                if (toaxe != null)
                {
                    if (_toaXeHienTai != null)
                    {
                        // _toaXeHienTai still holds the return train's coach at this point, so its
                        // group is left before the switch.
                        await LeaveGroupByName("LeaveGroup", _toaXeHienTai.DMTauVatLyId.ToString() + _toaXeHienTai.Id.ToString());
                    }
                    _toaXeHienTai = toaxe;
                }
                else
                {
                    if (_toaXeHienTai != null)
                    {
                        await LeaveGroupByName("LeaveGroup", _toaXeHienTai.DMTauVatLyId.ToString() + _toaXeHienTai.Id.ToString());
                    }
                    // Indexing [0] assumes the outbound train has at least one coach. A coach with
                    // free seats is preferred, as when the train is first opened.
                    _toaXeHienTai = _danhSachToaXe.Where(x => x.ToaXeStatus == 1).FirstOrDefault() ?? _danhSachToaXe[0];
                    _toaXeHienTai.IsActive = true;
                }
                await JoinGroupByName("JoinGroupTauCount", _toaXeHienTai.DMTauVatLyId.ToString() + _toaXeHienTai.Id.ToString());
                // No seat search runs on this path. The outbound coach is shown with whatever seat
                // list it already holds from before.
                _datasource.Clear();
                _datasource.Add(_toaXeHienTai);
                // The shown held list is the outbound Settings list again, the same instance, so
                // later holds land there.
                _danhSachVeXin = Settings.DanhSachVeXinChieuDi;
                _isLoading = false;

                RaiseChanged();
            }
        }


        public DelegateCommand<object> NhaVeCommand { get; }
        /// <summary>
        /// Releases one held seat. A seat whose previous request Task is still running is ignored,
        /// so a double tap sends only one request. The new Task is stored on the seat, and the
        /// outcome arrives through onFinishNhaVeEvent.
        /// </summary>
        private void OnNhaVeCommandExecuted(object obj)
        {
            var item = obj as DMLoaiChoVatLy;
            if (item != null)
            {
                if (item.Task == null || (item.Task != null && item.Task.IsCompleted))
                {
                    // The seat may belong to the other direction (a card of the held list, or a
                    // release asked by the passenger page), so the train is taken from the seat.
                    var tau = item.IsChieuDi ? (TauDi ?? _tau) : (TauVe ?? _tau);
                    NhaVeInput nhaveInput = new NhaVeInput
                    {
                        TicketId = item.TicketId,
                        BookingCode = Settings.BookingCode,
                        DMTauId = tau.Id,
                        DMToaVLId = item.DMToaXeVatLyId,
                        DMChoVLId = item.Id,
                        DMTauVLId = tau.DMTauVatLyId
                    };
                    // The request is not awaited here; the stored Task is what later taps check
                    // against.
                    item.Task = _timVeServices.NhaVeAsync(nhaveInput, item);
                }

            }
        }

        public DelegateCommand<object> ItemSelectedToaXeCommand { get; }
        /// <summary>
        /// Switches the shown coach when the user taps a coach other than the current one. Tapping
        /// the current coach, or having no current coach, does nothing. The hub group moves first.
        /// Then the IsActive flag moves from the old coach to the new one, and each flag change is
        /// raised on the coach objects so the strip recolors.
        /// </summary>
        [Obsolete]
        public async void OnItemSelectedToaXeCommandExecuted(object item)
        {
            var toaxe = item as DMToaXeVatLy;
            if (toaxe != null && _toaXeHienTai != null)
            {
                if (toaxe.Id != _toaXeHienTai.Id)
                {
                    await LeaveGroupByName("LeaveGroup", _toaXeHienTai.DMTauVatLyId.ToString() + _toaXeHienTai.Id.ToString());
                    await JoinGroupByName("JoinGroupTauCount", toaxe.DMTauVatLyId.ToString() + toaxe.Id.ToString());
                    _isLoading = true;
                    RaisePropertyChanged("IsLoading");
                    RaisePropertyChanged("IsShow");
                    RaisePropertyChanged("IsShowToaGhePhu");
                    _toaXeHienTai.IsActive = false;
                    _toaXeHienTai.RaisePropertyChange("IsActive");
                    _toaXeHienTai.RaisePropertyChange("IsNotActive");
                    _toaXeHienTai.RaisePropertyChange("SelectedColor");
                    _toaXeHienTai = toaxe;
                    _toaXeHienTai.IsActive = true;
                    _toaXeHienTai.RaisePropertyChange("IsActive");
                    _toaXeHienTai.RaisePropertyChange("IsNotActive");
                    _toaXeHienTai.RaisePropertyChange("SelectedColor");
                    // Each awaited Task.Delay hands control back to the UI loop for that long,
                    // letting it process the notifications raised before it.
                    await Task.Delay(50);
                    // A coach whose seats were loaded earlier is shown from memory. The loading
                    // field is cleared at once, but the view is told only after 250 ms.
                    if (toaxe.Chos != null && toaxe.Chos.Count > 0)
                    {
                        _datasource.Clear();
                        _datasource.Add(_toaXeHienTai);
                        _isLoading = false;
                        RaisePropertyChanged("ToaXeHienTai");
                        RaisePropertyChanged("DataSource");
                        RaisePropertyChanged("HeightListViewToa");
                        await Task.Delay(250);
                        RaisePropertyChanged("IsLoading");
                        RaisePropertyChanged("IsShow");
                        RaisePropertyChanged("IsShowToaGhePhu");
                    }
                    else
                    {
                        // Otherwise the shared _input is rewritten for this coach and the seat
                        // search is awaited. The coach appears when
                        // onFinishTimKiemChoByToaXeListEvent receives a result whose Id matches
                        // the current coach.
                        _isLoading = true;
                        _input.DMTauId = _tau.Id;
                        _input.DMToaVLId = _toaXeHienTai.Id;
                        _input.LoaiCho = _toaXeHienTai.ListLoaiCho.ToArray();
                        _input.BookingCode = Settings.BookingCode;
                        RaisePropertyChanged("IsLoading");
                        RaisePropertyChanged("IsShow");
                        RaisePropertyChanged("IsShowToaGhePhu");
                        await _timVeServices.TimKiemChoByToaXeAsync(_input, _toaXeHienTai);
                    }
                }
            }
        }

        public DelegateCommand<object> ChonChoCommand { get; }
        /// <summary>
        /// Tapping a seat toggles it. Only a seat whose last request has finished is handled.
        /// Status 3 sends a hold request through XinVeAsync, Status 0 sends a release through
        /// NhaVeAsync, and any other status does nothing. Their results arrive through
        /// onFinishXinVeEvent and onFinishNhaVeEvent.
        /// </summary>
        public async void OnChonChoCommandExecuted(object item)
        {
            var cho = item as DMLoaiChoVatLy;
            if (cho != null)
            {
                if (cho.Task == null || (cho.Task != null && cho.Task.IsCompleted))
                {
                    if (cho.Status.Status == 3)
                    {
                        // A seat with a GiaVe of zero or below is refused with a message before
                        // any request is sent.
                        if (cho.GiaVe > 0)
                        {
                            // The count covers entries of the shown held list with Id above zero,
                            // checked at tap time. With three held, a fourth request goes out;
                            // with four held, the alert is shown instead.
                            var choVeXin = _danhSachVeXin.Where(x => x.Id > 0);
                            if (choVeXin != null && choVeXin.Count() < 4)
                            {
                                // The direction is written on the seat before the request, so
                                // later releases and NhaVeList find the seat's train through
                                // IsChieuDi.
                                cho.IsChieuDi = _isChieuDi;
                                // ChieuDi is sent as 0 for outbound and 1 for return, and the
                                // train's Ngay is narrowed to short.
                                XinVeInput input = new XinVeInput
                                {
                                    Ngay = (short)_tau.Ngay,
                                    TicketId = cho.TicketId,
                                    BookingCode = Settings.BookingCode,
                                    ChieuDi = _isChieuDi ? (short)0 : (short)1,
                                    DMTauId = _tau.Id,
                                    DMToaVLId = cho.DMToaXeVatLyId,
                                    DMChoVLId = cho.Id,
                                    DMTauVLId = _tau.DMTauVatLyId
                                };
                                cho.Task = _timVeServices.XinVeAsync(input, cho);
                            }
                            else
                            {
                                await _pageDialogService.DisplayAlertAsync("Notification".GetStringTransplated(), "You_have_selected_up_to_4_tickets_for_this_train".GetStringTransplated(), "Close".GetStringTransplated());
                            }
                        }
                        else
                        {
                            await _pageDialogService.DisplayAlertAsync("Notification".GetStringTransplated(), "This_place_has_no_price_Please_choose_another_one".GetStringTransplated(), "Close".GetStringTransplated());
                        }
                    }
                    else if (cho.Status.Status == 0)
                    {
                        // A seat with Status 0 is released against the train of the shown
                        // direction.
                        NhaVeInput nhaveInput = new NhaVeInput
                        {
                            TicketId = cho.TicketId,
                            BookingCode = Settings.BookingCode,
                            DMTauId = _tau.Id,
                            DMToaVLId = cho.DMToaXeVatLyId,
                            DMChoVLId = cho.Id,
                            DMTauVLId = _tau.DMTauVatLyId
                        };
                        cho.Task = _timVeServices.NhaVeAsync(nhaveInput, cho);
                    }
                }
            }
        }

        public DelegateCommand SelectAllNhomChoCommand { get; }
        /// <summary>
        /// Shows every coach of the current train again, and runs only when All is not already the
        /// active group. The coach choice is the lowest ToaNo with ToaXeStatus 1, or else the first
        /// coach; unlike the first visit, an earlier IsActive flag is not consulted. The flag is
        /// cleared on the old coach and set on the new one. Unlike the four group filters, this one
        /// awaits the seat search.
        /// </summary>
        [Obsolete]
        public async void OnSelectAllNhomChoCommandExecuted()
        {
            if (!_nhomChoAll.IsActive)
            {
                _nhomChoAll.IsActive = true;
                _ngoiMem.IsActive = false;
                _ngoiCung.IsActive = false;
                _namKhoang4.IsActive = false;
                _namKhoang6.IsActive = false;
                _isLoading = true;
                // The strip is rebuilt from _tau.ToaXes every time, so filters never stack on each
                // other.
                _danhSachToaXe = new ObservableCollection<DMToaXeVatLy>(_tau.ToaXes.OrderBy(x => x.ToaNo));
                _toaXeHienTai.IsActive = false;
                RaiseChangedNhomCho();
                if (_danhSachToaXe.Count > 0)
                {
                    if (_toaXeHienTai != null)
                    {
                        await LeaveGroupByName("LeaveGroup", _toaXeHienTai.DMTauVatLyId.ToString() + _toaXeHienTai.Id.ToString());
                    }
                    var toaxes = _danhSachToaXe.Where(x => x.ToaXeStatus == 1);
                    if (toaxes != null && toaxes.Count() > 0)
                    {
                        _toaXeHienTai = toaxes.OrderBy(x => x.ToaNo).First();
                    }
                    else
                    {
                        _toaXeHienTai = _danhSachToaXe[0];
                    }
                    await JoinGroupByName("JoinGroupTauCount", _toaXeHienTai.DMTauVatLyId.ToString() + _toaXeHienTai.Id.ToString());
                    _toaXeHienTai.IsActive = true;
                    RaisePropertyChanged("ToaXeHienTai");
                    RaisePropertyChanged("DanhSachToaXe");
                    // The 10 ms await returns control to the UI loop so the strip can redraw with
                    // the new selection before the seat search starts.
                    await Task.Delay(10);
                    if (_toaXeHienTai.Chos == null)
                    {
                        _input = new TimKiemChoByToaXeInput { DMTauId = _tau.Id, LoaiCho = _toaXeHienTai.ListLoaiCho.ToArray(), DMToaVLId = _toaXeHienTai.Id, BookingCode = Settings.BookingCode };
                        await _timVeServices.TimKiemChoByToaXeAsync(_input, _toaXeHienTai);
                    }
                }
                else
                {
                    // A train without coaches leaves a blank coach as current so DataSource still
                    // holds one item, and IsShowKhongCoToaXe turns true.
                    _toaXeHienTai = new DMToaXeVatLy();
                }
                // The loading state is cleared once the search call returns. The seats themselves
                // are placed by onFinishTimKiemChoByToaXeListEvent, which clears and refills
                // DataSource again.
                _isLoading = false;
                _datasource.Clear();
                _datasource.Add(_toaXeHienTai);
                RaiseChanged();
            }
        }


        public DelegateCommand ChonNgoiMemCommand { get; }
        /// <summary>
        /// Shows only coaches whose NhomChoWeb contains the NgoiMem code, ignoring case, ordered by
        /// ToaNo. With "NGM", a coach marked "ngm,ngc" is kept and one marked "nac" is dropped. The
        /// remaining steps match SelectAll: leave the old group, pick the lowest ToaNo with
        /// ToaXeStatus 1 or else the first coach, join its group, and start a seat search if the
        /// coach has none.
        /// </summary>
        public async void OnChonNgoiMemCommandExecuted()
        {
            if (!_ngoiMem.IsActive)
            {
                _ngoiMem.IsActive = true;
                _nhomChoAll.IsActive = false;
                _ngoiCung.IsActive = false;
                _namKhoang4.IsActive = false;
                _namKhoang6.IsActive = false;
                _isLoading = true;
                // The filter reads NhomChoWeb of every coach of _tau, not of the already filtered
                // strip.
                _danhSachToaXe = new ObservableCollection<DMToaXeVatLy>(_tau.ToaXes.Where(x => x.NhomChoWeb.ToLower().Contains(_ngoiMem.Code.ToLower())).OrderBy(x => x.ToaNo));
                _toaXeHienTai.IsActive = false;
                RaiseChangedNhomCho();
                if (_danhSachToaXe.Count > 0)
                {
                    if (_toaXeHienTai != null)
                    {
                        // The group is left before the next one is joined; the seat search below
                        // is not awaited, so it can finish after the UI updates that follow.
                        await LeaveGroupByName("LeaveGroup", _toaXeHienTai.DMTauVatLyId.ToString() + _toaXeHienTai.Id.ToString());
                    }
                    var toaxes = _danhSachToaXe.Where(x => x.ToaXeStatus == 1);
                    if (toaxes != null && toaxes.Count() > 0)
                    {
                        _toaXeHienTai = toaxes.OrderBy(x => x.ToaNo).First();
                    }
                    else
                    {
                        _toaXeHienTai = _danhSachToaXe[0];
                    }
                    await JoinGroupByName("JoinGroupTauCount", _toaXeHienTai.DMTauVatLyId.ToString() + _toaXeHienTai.Id.ToString());
                    _toaXeHienTai.IsActive = true;
                    RaisePropertyChanged("ToaXeHienTai");
                    RaisePropertyChanged("DanhSachToaXe");
                    await Task.Delay(10);
                    if (_toaXeHienTai.Chos == null)
                    {
                        _input = new TimKiemChoByToaXeInput { DMTauId = _tau.Id, LoaiCho = _toaXeHienTai.ListLoaiCho.ToArray(), DMToaVLId = _toaXeHienTai.Id, BookingCode = Settings.BookingCode };
                        _timVeServices.TimKiemChoByToaXeAsync(_input, _toaXeHienTai);
                    }
                }
                else
                {
                    // With no coach in the group, a blank coach is shown and the empty-group
                    // message appears through IsShowKhongCoToaXe.
                    _toaXeHienTai = new DMToaXeVatLy();
                }
                _isLoading = false;
                _datasource.Clear();
                _datasource.Add(_toaXeHienTai);
                RaiseChanged();
            }
        }


        public DelegateCommand ChonNgoiCungCommand { get; }
        /// <summary>
        /// Same flow as OnChonNgoiMemCommandExecuted, with the NgoiCung code as the filter; the
        /// other four groups are switched off.
        /// </summary>
        public async void OnChonNgoiCungCommandExecuted()
        {
            if (!_ngoiCung.IsActive)
            {
                _ngoiCung.IsActive = true;
                _nhomChoAll.IsActive = false;
                _ngoiMem.IsActive = false;
                _namKhoang4.IsActive = false;
                _namKhoang6.IsActive = false;
                _isLoading = true;
                _danhSachToaXe = new ObservableCollection<DMToaXeVatLy>(_tau.ToaXes.Where(x => x.NhomChoWeb.ToLower().Contains(_ngoiCung.Code.ToLower())).OrderBy(x => x.ToaNo));
                _toaXeHienTai.IsActive = false;
                RaiseChangedNhomCho();
                if (_danhSachToaXe.Count > 0)
                {
                    if (_toaXeHienTai != null)
                    {
                        await LeaveGroupByName("LeaveGroup", _toaXeHienTai.DMTauVatLyId.ToString() + _toaXeHienTai.Id.ToString());
                    }
                    var toaxes = _danhSachToaXe.Where(x => x.ToaXeStatus == 1);
                    if (toaxes != null && toaxes.Count() > 0)
                    {
                        _toaXeHienTai = toaxes.OrderBy(x => x.ToaNo).First();
                    }
                    else
                    {
                        _toaXeHienTai = _danhSachToaXe[0];
                    }
                    await JoinGroupByName("JoinGroupTauCount", _toaXeHienTai.DMTauVatLyId.ToString() + _toaXeHienTai.Id.ToString());
                    _toaXeHienTai.IsActive = true;
                    RaisePropertyChanged("ToaXeHienTai");
                    RaisePropertyChanged("DanhSachToaXe");
                    await Task.Delay(10);
                    if (_toaXeHienTai.Chos == null)
                    {
                        _input = new TimKiemChoByToaXeInput { DMTauId = _tau.Id, LoaiCho = _toaXeHienTai.ListLoaiCho.ToArray(), DMToaVLId = _toaXeHienTai.Id, BookingCode = Settings.BookingCode };
                        _timVeServices.TimKiemChoByToaXeAsync(_input, _toaXeHienTai);
                    }
                }
                else
                {
                    _toaXeHienTai = new DMToaXeVatLy();
                }
                _isLoading = false;
                _datasource.Clear();
                _datasource.Add(_toaXeHienTai);
                RaiseChanged();
            }
        }

        public DelegateCommand ChonNamKhoang6Command { get; }
        /// <summary>
        /// Same flow as OnChonNgoiMemCommandExecuted, with the NamKhoang6 code "NAC" as the filter.
        /// </summary>
        public async void OnChonNamKhoang6CommandExecuted()
        {
            if (!_namKhoang6.IsActive)
            {
                _namKhoang6.IsActive = true;
                _nhomChoAll.IsActive = false;
                _ngoiMem.IsActive = false;
                _ngoiCung.IsActive = false;
                _namKhoang4.IsActive = false;
                _isLoading = true;
                _danhSachToaXe = new ObservableCollection<DMToaXeVatLy>(_tau.ToaXes.Where(x => x.NhomChoWeb.ToLower().Contains(_namKhoang6.Code.ToLower())).OrderBy(x => x.ToaNo));
                _toaXeHienTai.IsActive = false;
                RaiseChangedNhomCho();
                if (_danhSachToaXe.Count > 0)
                {
                    if (_toaXeHienTai != null)
                    {
                        await LeaveGroupByName("LeaveGroup", _toaXeHienTai.DMTauVatLyId.ToString() + _toaXeHienTai.Id.ToString());
                    }
                    var toaxes = _danhSachToaXe.Where(x => x.ToaXeStatus == 1);
                    if (toaxes != null && toaxes.Count() > 0)
                    {
                        _toaXeHienTai = toaxes.OrderBy(x=>x.ToaNo).First();
                    }
                    else
                    {
                        _toaXeHienTai = _danhSachToaXe[0];
                    }
                    await JoinGroupByName("JoinGroupTauCount", _toaXeHienTai.DMTauVatLyId.ToString() + _toaXeHienTai.Id.ToString());
                    _toaXeHienTai.IsActive = true;
                    RaisePropertyChanged("ToaXeHienTai");
                    RaisePropertyChanged("DanhSachToaXe");
                    await Task.Delay(10);
                    if (_toaXeHienTai.Chos == null)
                    {
                        _input = new TimKiemChoByToaXeInput { DMTauId = _tau.Id, LoaiCho = _toaXeHienTai.ListLoaiCho.ToArray(), DMToaVLId = _toaXeHienTai.Id, BookingCode = Settings.BookingCode };
                        _timVeServices.TimKiemChoByToaXeAsync(_input, _toaXeHienTai);
                    }
                }
                else
                {
                    _toaXeHienTai = new DMToaXeVatLy();
                }
                _isLoading = false;
                _datasource.Clear();
                _datasource.Add(_toaXeHienTai);
                RaiseChanged();
            }
        }

        public DelegateCommand ChonNamKhoang4Command { get; }
        /// <summary>
        /// Same flow as OnChonNgoiMemCommandExecuted, with the NamKhoang4 code "NAM" as the filter.
        /// </summary>
        public async void OnChonNamKhoang4CommandExecuted()
        {
            if (!_namKhoang4.IsActive)
            {
                _namKhoang4.IsActive = true;
                _nhomChoAll.IsActive = false;
                _ngoiMem.IsActive = false;
                _ngoiCung.IsActive = false;
                _namKhoang6.IsActive = false;
                _isLoading = true;
                _danhSachToaXe = new ObservableCollection<DMToaXeVatLy>(_tau.ToaXes.Where(x => x.NhomChoWeb.ToLower().Contains(_namKhoang4.Code.ToLower())).OrderBy(x => x.ToaNo));
                _toaXeHienTai.IsActive = false;
                RaiseChangedNhomCho();
                if (_danhSachToaXe.Count > 0)
                {
                    if (_toaXeHienTai != null)
                    {
                        await LeaveGroupByName("LeaveGroup", _toaXeHienTai.DMTauVatLyId.ToString() + _toaXeHienTai.Id.ToString());
                    }
                    var toaxes = _danhSachToaXe.Where(x => x.ToaXeStatus == 1);
                    if (toaxes != null && toaxes.Count() > 0)
                    {
                        _toaXeHienTai = toaxes.OrderBy(x => x.ToaNo).First();
                    }
                    else
                    {
                        _toaXeHienTai = _danhSachToaXe[0];
                    }
                    await JoinGroupByName("JoinGroupTauCount", _toaXeHienTai.DMTauVatLyId.ToString() + _toaXeHienTai.Id.ToString());
                    _toaXeHienTai.IsActive = true;
                    RaisePropertyChanged("ToaXeHienTai");
                    RaisePropertyChanged("DanhSachToaXe");
                    await Task.Delay(10);
                    if (_toaXeHienTai.Chos == null)
                    {
                        _input = new TimKiemChoByToaXeInput { DMTauId = _tau.Id, LoaiCho = _toaXeHienTai.ListLoaiCho.ToArray(), DMToaVLId = _toaXeHienTai.Id, BookingCode = Settings.BookingCode };
                        _timVeServices.TimKiemChoByToaXeAsync(_input, _toaXeHienTai);
                    }
                }
                else
                {
                    _toaXeHienTai = new DMToaXeVatLy();
                }
                _isLoading = false;
                _datasource.Clear();
                _datasource.Add(_toaXeHienTai);
                RaiseChanged();
            }
        }

        public DelegateCommand OkCommand { get; }
        /// <summary>
        /// Ok moves the booking forward. For a one-way search it opens the passenger page once at
        /// least one seat is held. For a round trip, a press on the outbound direction switches the
        /// page to the return train. A press on the return direction opens the passenger page with
        /// both trains.
        /// </summary>
        [Obsolete]
        private async void OnOkCommandExecuted()
        {
            if (!Settings.IsKhuHoi)
            {
                if (_danhSachVeXin != null && _danhSachVeXin.Count > 0)
                {
                    // A press while an earlier navigation Task is still running does nothing.
                    if (_task == null || (_task != null && _task.IsCompleted))
                    {
                        if (_toaXeHienTai != null && _toaXeHienTai.DMTauVatLyId > 0 && _toaXeHienTai.Id > 0)
                        {
                            await LeaveGroupByName("LeaveGroup", _toaXeHienTai.DMTauVatLyId.ToString() + _toaXeHienTai.Id.ToString());
                        }
                        _isLoading = false;
                        NavigationParameters hanhKhachParams = new NavigationParameters
                        {
                            { "taudi",_tau }
                        };
                        // Only the shown train is passed, under "taudi".
                        _task = _navigationService.NavigateAsync("ThongTinHanhKhach", hanhKhachParams);
                    }
                }
                else
                {
                    await _pageDialogService.DisplayAlertAsync("Notification".GetStringTransplated(), "Please_choose_an_departure_ticket_Please_check_again".GetStringTransplated(), "Close".GetStringTransplated());
                }
            }
            else
            {
                if (_isChieuDi)
                {
                    // Switching to the return train: the filter resets to All, and the loading
                    // state is announced before the awaited service calls.
                    _isLoading = true;
                    _nhomChoAll.IsActive = true;
                    _ngoiMem.IsActive = false;
                    _ngoiCung.IsActive = false;
                    _namKhoang4.IsActive = false;
                    _namKhoang6.IsActive = false;
                    RaisePropertyChanged("IsLoading");
                    RaisePropertyChanged("IsShow");
                    RaisePropertyChanged("IsShowToaGhePhu");
                    RaisePropertyChanged("IsShowListVeXin");
                    RaiseChangedNhomCho();
                    _isChieuDi = !_isChieuDi;

                    // From here on _tau is TauVe, so the price request, the coach list and the
                    // seat search below all use the return train.
                    _tau = TauVe;

                    await _timVeServices.GetBangGiaVeByTauIdAsync(new GetBangGiaVeByTauInput { BookingCode = Settings.BookingCode, DMTauId = _tau.Id });
                    _danhSachToaXe = new ObservableCollection<DMToaXeVatLy>(_tau.ToaXes.OrderBy(x => x.ToaNo));
                    RaisePropertyChanged("IsShowNhomGiuongNam");
                    // The outbound coach's group is left before the return coach is picked. The
                    // outbound coach keeps its IsActive flag, which OnBackCommandExecuted uses to
                    // return to it.
                    if (_toaXeHienTai != null)
                    {
                        await LeaveGroupByName("LeaveGroup", _toaXeHienTai.DMTauVatLyId.ToString() + _toaXeHienTai.Id.ToString());
                    }
                    // The return train's coach flagged IsActive wins; otherwise the first coach
                    // with ToaXeStatus 1 in ToaNo order; otherwise the first coach.
                    var toaxe = _danhSachToaXe.Where(x => x.IsActive).FirstOrDefault();
                    if (toaxe != null)
                    {
                        _toaXeHienTai = toaxe;
                    }
                    else
                    {
                        _toaXeHienTai = _danhSachToaXe.Where(x => x.ToaXeStatus == 1).FirstOrDefault() ?? _danhSachToaXe[0];
                        _toaXeHienTai.IsActive = true;
                    }
                    await JoinGroupByName("JoinGroupTauCount", _toaXeHienTai.DMTauVatLyId.ToString() + _toaXeHienTai.Id.ToString());
                    // Seats are searched only when the coach has none yet. On a second visit to
                    // the return train they are shown from memory.
                    if (_toaXeHienTai.Chos == null)
                    {
                        _input = new TimKiemChoByToaXeInput { DMTauId = _tau.Id, LoaiCho = _toaXeHienTai.ListLoaiCho.ToArray(), DMToaVLId = _toaXeHienTai.Id, BookingCode = Settings.BookingCode };
                        await _timVeServices.TimKiemChoByToaXeAsync(_input, _toaXeHienTai);
                    }
                    else
                    {
                        _isLoading = false;
                        _datasource.Clear();
                        _datasource.Add(_toaXeHienTai);
                    }
                    // The return held list is created if absent and becomes _danhSachVeXin, shared
                    // by reference like the outbound one.
                    if (Settings.DanhSachVeXinChieuVe == null)
                    {
                        Settings.DanhSachVeXinChieuVe = new ObservableCollection<DMLoaiChoVatLy>();
                    }
                    _danhSachVeXin = Settings.DanhSachVeXinChieuVe;
                    RaiseChanged();
                }
                else
                {
                    // An empty return list asks first. No keeps the user on the page. Yes with an
                    // empty outbound list shows a notice and calls OnBackCommandExecuted, which on
                    // the return direction switches the page back to the outbound train.
                    if (_danhSachVeXin == null || (_danhSachVeXin != null && _danhSachVeXin.Count == 0))
                    {
                        bool result = await _pageDialogService.DisplayAlertAsync("Notification".GetStringTransplated(), "You_have_not_selected_a_return_ticket_yet_do_you_want_to_continue".GetStringTransplated(), "Yes".GetStringTransplated(), "No".GetStringTransplated());
                        if (!result)
                        {
                            _isLoading = false;
                            return;
                        }
                        if (Settings.DanhSachVeXinChieuDi != null && Settings.DanhSachVeXinChieuDi.Count == 0)
                        {
                            await _pageDialogService.DisplayAlertAsync("Notification".GetStringTransplated(), "Please_choose_an_departure_ticket_Please_check_again".GetStringTransplated(), "Close".GetStringTransplated());
                            OnBackCommandExecuted();
                            return;
                        }

                    }
                    if (_task == null || (_task != null && _task.IsCompleted))
                    {
                        if (_toaXeHienTai != null)
                        {
                            await LeaveGroupByName("LeaveGroup", _toaXeHienTai.DMTauVatLyId.ToString() + _toaXeHienTai.Id.ToString());
                        }
                        // Both trains go to the passenger page, under "taudi" and "tauve".
                        NavigationParameters hanhKhachParams = new NavigationParameters
                    {
                        { "taudi", TauDi},
                        { "tauve", TauVe}
                    };
                        _task = _navigationService.NavigateAsync("ThongTinHanhKhach", hanhKhachParams);
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Notifies the five group buttons and the loading and visibility flags that a filter
        /// change affects.
        /// </summary>
        public void RaiseChangedNhomCho()
        {
            RaisePropertyChanged("NhomChoAll");
            RaisePropertyChanged("NgoiCung");
            RaisePropertyChanged("NgoiMem");
            RaisePropertyChanged("NamKhoang4");
            RaisePropertyChanged("NamKhoang6");
            RaisePropertyChanged("IsLoading");
            RaisePropertyChanged("IsShow");
            RaisePropertyChanged("IsShowToaGhePhu");
            RaisePropertyChanged("IsShowKhongCoToaXe");
        }
        /// <summary>
        /// Notifies every computed property that depends on _tau, _toaXeHienTai, the held list or
        /// the loading state. Callers change these fields directly, bypassing the setters, and then
        /// call this once.
        /// </summary>
        public void RaiseChanged()
        {
            RaisePropertyChanged("ToaXeHienTai");
            RaisePropertyChanged("TongTienText");
            RaisePropertyChanged("MoTaTauText");
            RaisePropertyChanged("TieuDeText");
            RaisePropertyChanged("Tau");
            RaisePropertyChanged("MacTauFontZize");
            RaisePropertyChanged("DanhSachVeXin");
            RaisePropertyChanged("DanhSachToaXe");
            RaisePropertyChanged("DataSource");
            RaisePropertyChanged("IsShowListVeXin");
            RaisePropertyChanged("IsShowNhomGiuongNam");
            RaisePropertyChanged("IsShowKhongCoToaXe");
            RaisePropertyChanged("IsLoading");
            RaisePropertyChanged("IsShow");
            RaisePropertyChanged("IsShowToaGhePhu");
        }
        /// <summary>
        /// Handles the answer to a hold request. A code other than ERROR with an empty message
        /// means the hold succeeded. A code other than ERROR with a message is shown as a notice,
        /// and the seat is not added. ERROR shows its message if it has one.
        /// </summary>
        private async void onFinishXinVeEvent(BackGrndMsg msg)
        {
            if (msg.Code != "ERROR")
            {
                if (string.IsNullOrEmpty(msg.Message))
                {
                    var cho = (DMLoaiChoVatLy)msg.Data;
                    if (_danhSachVeXin == null)
                    {
                        _danhSachVeXin = new ObservableCollection<DMLoaiChoVatLy>();
                    }
                    // When _danhSachVeXin already points at a Settings list, this adds the seat to
                    // that list too, so the Concat below sees it.
                    _danhSachVeXin.Add(cho);
                    // Only holds whose deadline is still ahead count. The seat whose hold ends first
                    // is chosen, and the countdown is its ThoiHanGiuVe minus now,
                    // truncated to whole seconds. For example, 95.7 seconds left sets Duration to
                    // 95.
                    var min = Settings.DanhSachVeXinChieuDi.Concat(Settings.DanhSachVeXinChieuVe).Where(x => (x.ThoiHanGiuVe - DateTime.Now).TotalSeconds > 0).OrderBy(x => x.ThoiHanGiuVe).FirstOrDefault();
                    if (min == null)
                    {
                        Settings.Duration = 0;
                    }
                    else
                    {
                        Settings.Duration = (int)(min.ThoiHanGiuVe - DateTime.Now).TotalSeconds;
                    }
                }
                else
                {
                    await _pageDialogService.DisplayAlertAsync("Notification".GetStringTransplated(), msg.Message, "Close".GetStringTransplated());
                }
                // XacNhanText is not raised here; the next timer tick shows the new countdown.
                RaisePropertyChanged("TongTienText");
                RaisePropertyChanged("DanhSachVeXin");
                RaisePropertyChanged("IsShowListVeXin");
            }
            else
            {
                if (!string.IsNullOrEmpty(msg.Message))
                {
                    await _pageDialogService.DisplayAlertAsync("Error_message".GetStringTransplated(), msg.Message, "Close".GetStringTransplated());
                }
            }
        }
        /// <summary>
        /// Handles a finished release: a server answer, or a local expiry published by
        /// UpdateDuration. The seat is looked up by Id in the outbound list first, then in the
        /// return list, and the first match is removed.
        /// </summary>
        private async void onFinishNhaVeEvent(BackGrndMsg msg)
        {
            // A release the server refused leaves the seat held there, so it stays in the list.
            if (msg.Code == "ERROR")
            {
                if (!string.IsNullOrEmpty(msg.Message))
                {
                    await _pageDialogService.DisplayAlertAsync("Error_message".GetStringTransplated(), msg.Message, "Close".GetStringTransplated());
                }
                return;
            }
            var cho = (DMLoaiChoVatLy)msg.Data;
            var seat = Settings.DanhSachVeXinChieuDi.Where(x => x.Id == cho.Id).FirstOrDefault();
            if (seat != null)
            {
                Settings.DanhSachVeXinChieuDi.Remove(seat);
            }
            else
            {
                seat = Settings.DanhSachVeXinChieuVe.Where(x => x.Id == cho.Id).FirstOrDefault();
                if (seat != null)
                {
                    Settings.DanhSachVeXinChieuVe.Remove(seat);
                }
            }
            // The seat object from the message goes back to Status 3 with a deadline of now, and
            // its change is raised so the seat map redraws.
            cho.Status.Status = 3;
            cho.ThoiHanGiuVe = DateTime.Now;
            cho.RaiseObjChange();
            // Unlike onFinishXinVeEvent, this picks the next deadline without dropping past ones,
            // so an already expired hold gives a Duration of zero or below, and the next tick
            // calls UpdateDuration again. With holds ending in 40 s and 300 s and the first one
            // released, Duration becomes 300.
            var min = Settings.DanhSachVeXinChieuDi.Concat(Settings.DanhSachVeXinChieuVe).OrderBy(x => x.ThoiHanGiuVe).FirstOrDefault();
            if (min == null)
            {
                Settings.Duration = 0;
            }
            else
            {
                Settings.Duration = (int)(min.ThoiHanGiuVe - DateTime.Now).TotalSeconds;
            }
            RaisePropertyChanged("TongTienText");
            RaisePropertyChanged("XacNhanText");
            RaisePropertyChanged("DanhSachVeXin");
            RaisePropertyChanged("IsShowListVeXin");
        }
        /// <summary>
        /// Handles the answer to the batch release sent by NhaVeList. Each result with Status 1
        /// resets the matching held seat, found by TicketId across both lists, to Status 3.
        /// Whatever the outcome, both held lists are then replaced with empty ones and the page
        /// goes back.
        /// </summary>
        private async void onFinishNhaVeListEvent(BackGrndMsg msg)
        {
            var res = (NhaVeListOutput)msg.Data;
            if (res != null)
            {
                if (res.Result != null)
                {
                    var union = Settings.DanhSachVeXinChieuDi.Concat(Settings.DanhSachVeXinChieuVe);
                    foreach (var item in res.Result)
                    {
                        if (item != null && item.Status == 1)
                        {
                            // union is a lazy Concat, so each lookup scans both lists as they are
                            // at that moment.
                            var seat = union.Where(x => x.TicketId == item.TicketId).FirstOrDefault();
                            if (seat != null)
                            {
                                seat.Status.Status = 3;
                                seat.RaiseObjChange();
                            }
                        }
                    }
                }
            }
            if (msg.Code == "ERROR" && !string.IsNullOrEmpty(msg.Message))
            {
                await _pageDialogService.DisplayAlertAsync("Error_message".GetStringTransplated(), msg.Message, "Close".GetStringTransplated());
            }
            // Replacing the lists, rather than clearing them, leaves any collection still held by
            // _danhSachVeXin unchanged.
            Settings.DanhSachVeXinChieuDi = new ObservableCollection<DMLoaiChoVatLy>();
            Settings.DanhSachVeXinChieuVe = new ObservableCollection<DMLoaiChoVatLy>();
            await _navigationService.GoBackAsync();
        }
        /// <summary>
        /// Shows the coach returned by a seat search. The loading flags are announced 1000 ms after
        /// DataSource changes, so the loading state stays up for a second after the seats arrive.
        /// An ERROR result only shows its message, and the page keeps whatever loading state it
        /// had.
        /// </summary>
        private async void onFinishTimKiemChoByToaXeListEvent(BackGrndMsg msg)
        {
            if (msg.Code != "ERROR")
            {
                var res = (DMToaXeVatLy)msg.Data;
                // The seats stay stored on their coach; they are shown only if the user has not
                // picked another coach meanwhile.
                if (_toaXeHienTai != null && _toaXeHienTai.Id != res.Id)
                {
                    return;
                }
                // The result object becomes the shown coach and the single item of DataSource.
                _toaXeHienTai = res;

                _isLoading = false;
                _datasource.Clear();
                _datasource.Add(_toaXeHienTai);
                RaisePropertyChanged("ToaXeHienTai");
                RaisePropertyChanged("DanhSachToaXe");
                RaisePropertyChanged("DataSource");
                RaisePropertyChanged("HeightListViewToa");
                await Task.Delay(1000);
                RaisePropertyChanged("IsLoading");
                RaisePropertyChanged("IsShow");
                RaisePropertyChanged("IsShowToaGhePhu");
            }
            else
            {
                if (!string.IsNullOrEmpty(msg.Message))
                {
                    await _pageDialogService.DisplayAlertAsync("Error_message".GetStringTransplated(), msg.Message, "Close".GetStringTransplated());
                }
            }
        }
        /// <summary>
        /// Uses the price table to compute the price range of each of the four named groups over
        /// the coaches of _tau. The calls are not awaited. The four group properties are notified
        /// at once, even when the result was an error.
        /// </summary>
        private void onFinishGetBangGiaVeEvent(BackGrndMsg msg)
        {
            if (msg.Code != "ERROR")
            {
                var res = (List<DMLoaiCho>)msg.Data;
                if (res != null)
                {
                    _timVeServices.CalcKhoangGiaByNhomChoAsync(res, _tau.ToaXes, _ngoiMem);
                    _timVeServices.CalcKhoangGiaByNhomChoAsync(res, _tau.ToaXes, _ngoiCung);
                    _timVeServices.CalcKhoangGiaByNhomChoAsync(res, _tau.ToaXes, _namKhoang4);
                    _timVeServices.CalcKhoangGiaByNhomChoAsync(res, _tau.ToaXes, _namKhoang6);
                }
            }
            RaisePropertyChanged("NamKhoang4");
            RaisePropertyChanged("NamKhoang6");
            RaisePropertyChanged("NgoiCung");
            RaisePropertyChanged("NgoiMem");
        }
        private void timer_Tick(object sender, EventArgs e)
        {
            // The Timer's Elapsed event fires on a thread-pool thread; the work is pushed onto the
            // UI thread, which also changes the held lists and the bound texts.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Settings.Duration drops by one each second while positive, and other pages hear
                // of it through the "UpdateDuration" message. From 2 it goes to 1, then 0, and the
                // tick after that calls UpdateDuration. With nothing held, Duration stays 0, so
                // every tick calls UpdateDuration, which then finds no expired seat.
                if (Settings.Duration > 0)
                {
                    Settings.Duration--;
                    RaisePropertyChanged("XacNhanText");
                    MessagingCenter.Send<object>(this, "UpdateDuration");
                }
                else
                {
                    UpdateDuration();
                }
            });
        }
        /// <summary>
        /// Publishes a FinishNhaVeEvent for each held seat in either direction whose ThoiHanGiuVe
        /// is now or past, so each one goes through onFinishNhaVeEvent as if it had been released.
        /// No release request is sent from here, and the tick does not await the returned Task.
        /// </summary>
        public Task UpdateDuration()
        {
            // The expired holds are copied here, on the UI thread that changes the lists; the
            // subscriber removes seats from the same lists later on the UI thread.
            var expired = Settings.DanhSachVeXinChieuDi.Concat(Settings.DanhSachVeXinChieuVe).Where(x => (x.ThoiHanGiuVe - DateTime.Now).TotalSeconds <= 0).ToList();
            // The publishing runs on a pool thread, but the subscriber was registered with
            // ThreadOption.UIThread, so it still runs on the UI thread.
            return Task.Run(() =>
            {
                if (expired != null && expired.Count() > 0)
                {
                    foreach (var item in expired)
                    {
                        _eventAggregator.GetEvent<FinishNhaVeEvent>().Publish(new BackGrndMsg("Finish_NhaVe", "Nhả vé thành công", item));
                    }
                    expired = null;
                }
            });
        }


        /// <summary>
        /// Builds one request per held seat in both directions and sends them as a single batch
        /// from a pool thread. Each seat's train comes from its IsChieuDi flag, so TauVe has to be
        /// set whenever a return seat is held. The answer arrives through FinishNhaVeListEvent.
        /// </summary>
        private Task NhaVeList()
        {
            return Task.Run(async () =>
           {
               var input = new NhaVeListInput { ListVe = new List<NhaVeInput>() };
               foreach (var cho in Settings.DanhSachVeXinChieuDi.Concat(Settings.DanhSachVeXinChieuVe))
               {
                   input.ListVe.Add(new NhaVeInput
                   {
                       TicketId = cho.TicketId,
                       BookingCode = Settings.BookingCode,
                       DMTauId = cho.IsChieuDi ? TauDi.Id : TauVe.Id,
                       DMToaVLId = cho.DMToaXeVatLyId,
                       DMChoVLId = cho.Id,
                       DMTauVLId = cho.IsChieuDi ? TauDi.DMTauVatLyId : TauVe.DMTauVatLyId
                   });
               }
               await _timVeServices.NhaVeListAsync(input);
           });
        }
        /// <summary>
        /// Cáu hình hiển thị GIÁ TRỊ CHIỀU CAO CỦA LIST VIEW CÁC TOA XE KHI CHỌN TOA
        /// </summary>
        /// <param name="strLoaiToa"></param>
        /// <returns></returns>
        public int CalHeightListViewByLoaiToaXe(string strLoaiToa)
        {
            // Maps the category that GetCoachCategory derives from the type string to a fixed
            // height for the coach list; a string mapped to N gives 150. A category without a case
            // here gives 200, and so does any exception thrown while the category is worked out.
            try
            {
                ToaXeExtensions.CoachCategory coachCategory = ToaXeExtensions.GetCoachCategory(strLoaiToa);

                switch (coachCategory)
                {
                    case ToaXeExtensions.CoachCategory.NKV:
                        return 1250;
                    case ToaXeExtensions.CoachCategory.WL:
                        return 1700;
                    case ToaXeExtensions.CoachCategory.NKS:
                        return 1350;
                    case ToaXeExtensions.CoachCategory.NDL:
                        return 2300;
                    case ToaXeExtensions.CoachCategory.NPV:
                        return 2100;

                    case ToaXeExtensions.CoachCategory.AC2:
                        return 1150;

                    case ToaXeExtensions.CoachCategory.AC4:
                        return 1100;

                    case ToaXeExtensions.CoachCategory.MLNX:
                        return 2450;

                    case ToaXeExtensions.CoachCategory.MLN6:
                        return 2450;

                    case ToaXeExtensions.CoachCategory.MLNK:
                        return 2200;

                    case ToaXeExtensions.CoachCategory.MLND:
                        return 2450;

                    case ToaXeExtensions.CoachCategory.MLND3:
                        return 2450;

                    case ToaXeExtensions.CoachCategory.MLND4:
                        return 2450;

                    case ToaXeExtensions.CoachCategory.DLVIP:
                        return 1200;

                    case ToaXeExtensions.CoachCategory.DLVIP2:
                        return 1150;

                    case ToaXeExtensions.CoachCategory.CLKHÔNGĐIỀUHÒA:
                        return 1100;

                    case ToaXeExtensions.CoachCategory.CLKHÔNGĐIỀUHÒA2:
                        return 1000;

                    case ToaXeExtensions.CoachCategory.CLĐIỀUHÒA2:
                        return 1100;

                    case ToaXeExtensions.CoachCategory.CLĐIỀUHÒA:
                        return 1000;

                    case ToaXeExtensions.CoachCategory.CLĐIỀUHÒA3:
                        return 1100;

                    case ToaXeExtensions.CoachCategory.VPHN:
                        return 1680;

                    case ToaXeExtensions.CoachCategory.N:
                        return 150;

                    // The layouts that GetCoachCategory gives for the coach type codes, one height
                    // each, roughly their rows of seats or compartments.
                    case ToaXeExtensions.CoachCategory.ChairSoftCode:
                        return 1100;
                    case ToaXeExtensions.CoachCategory.ChairSoftCode56:
                        return 1000;
                    case ToaXeExtensions.CoachCategory.ChairSoftA2TCode:
                        return 1250;
                    case ToaXeExtensions.CoachCategory.ChairSoftA2T108Code:
                        return 1700;
                    case ToaXeExtensions.CoachCategory.ChairSoftA2T80LCode:
                        return 1350;
                    case ToaXeExtensions.CoachCategory.ChairSoftA2T84LCode:
                        return 1350;
                    case ToaXeExtensions.CoachCategory.ChairSoftA2THLCode:
                        return 1250;
                    case ToaXeExtensions.CoachCategory.ChairSoftA2TTLCode:
                        return 1250;
                    case ToaXeExtensions.CoachCategory.ChairSoftA44LCode:
                        return 900;
                    case ToaXeExtensions.CoachCategory.ChairSoftCDCode:
                        return 1000;

                    case ToaXeExtensions.CoachCategory.ChairHardCode:
                        return 1150;
                    case ToaXeExtensions.CoachCategory.ChairHardBr104Code:
                        return 1700;
                    case ToaXeExtensions.CoachCategory.ChairHardBr124Code:
                        return 2000;
                    case ToaXeExtensions.CoachCategory.ChairHardC70Code:
                        return 1100;
                    case ToaXeExtensions.CoachCategory.ChairHardNCKCCode:
                        return 1100;

                    case ToaXeExtensions.CoachCategory.Bed4Code:
                        return 1000;
                    case ToaXeExtensions.CoachCategory.Bed20Code:
                        return 800;
                    case ToaXeExtensions.CoachCategory.Bed22LCode:
                        return 900;
                    case ToaXeExtensions.CoachCategory.Bed22LGCode:
                        return 900;
                    case ToaXeExtensions.CoachCategory.Bed24L2VCode:
                        return 900;
                    case ToaXeExtensions.CoachCategory.Bed6Code:
                        return 1100;
                    case ToaXeExtensions.CoachCategory.Bed6BDCode:
                        return 1100;

                    default:
                        return 200;
                }
            }
            catch (Exception)
            {
                return 200;
            }
        }
        /// <summary>
        /// Applies a pushed status to one seat, based on the seat's current Status. From 3, the
        /// seat takes the pushed status, and a push of 2 also copies Duration. From 2 or 6, a push
        /// of 2 refreshes only Duration, while any other push replaces the status. A seat in any
        /// other status keeps it, but RaiseObjChange still fires. For example, a seat in Status 2
        /// receiving 3 becomes 3.
        /// </summary>
        public void UpdateSeat(DMLoaiChoVatLy seat, ClientTicketStatus data)
        {
            if (seat.Status.Status == 3)
            {
                if (data.Status == 2)
                {
                    seat.Status.Status = 2;
                    seat.Status.Duration = data.Duration;
                }
                else if (data.Status == 1)
                {
                    seat.Status.Status = 1;
                }
                else
                {
                    // The pushed status is narrowed to short to fit the seat's Status field.
                    seat.Status.Status = (short)data.Status;
                }
            }
            else if (seat.Status.Status == 2)
            {
                if (data.Status == 3)
                {
                    seat.Status.Status = 3;
                }
                else if (data.Status == 2)
                {
                    seat.Status.Duration = data.Duration;
                }
                else
                {
                    seat.Status.Status = (short)data.Status;
                }
            }
            else if (seat.Status.Status == 6)
            {
                if (data.Status == 2)
                {
                    seat.Status.Duration = data.Duration;
                }
                else
                {
                    seat.Status.Status = (short)data.Status;
                }
            }
            seat.RaiseObjChange();
        }
        /// <summary>
        /// Finds the seat a hub push refers to and updates it. It searches Settings.TauDi and
        /// Settings.TauVe, not this view model's TauDi and TauVe. At each level the search stops at
        /// the first match: the train by DMTauVatLyId, then the coach by Id with a non-empty Chos,
        /// then the seat. A push for a coach whose seats are not loaded therefore changes nothing.
        /// </summary>
        public void UpdateStatusFromServer(ClientTicketStatus data)
        {
            if (data == null)
            {
                return;
            }
            var taus = new ObservableCollection<DMTau>();
            if (Settings.TauDi != null)
            {
                taus.Add(Settings.TauDi);
            }
            if (Settings.TauVe != null)
            {
                taus.Add(Settings.TauVe);
            }

            for (int t = 0; t < taus.Count; t++)
            {
                if (taus[t].DMTauVatLyId == data.DMTauVLId)
                {
                    var toas = taus[t].ToaXes;
                    for (int i = 0; i < toas.Count; i++)
                    {
                        if (toas[i].Id == data.DMToaVLId && toas[i].Chos != null && toas[i].Chos.Count > 0)
                        {
                            List<DMLoaiChoVatLy> seats = toas[i].Chos.Union(toas[i].ChoPhus).ToList();
                            for (int j = 0; j < seats.Count; j++)
                            {
                                // A seat must match both DMChoVLId and the TicketId on its Status;
                                // main and extra seats of the coach are searched together.
                                if (seats[j].Id == data.DMChoVLId && seats[j].Status.TicketId == data.TicketId)
                                {
                                    UpdateSeat(seats[j], data);
                                    return;
                                }
                            }
                            return;
                        }
                    }
                    return;
                }
            }
        }
        #region Connect hub
        /// <summary>
        /// Calls the hub method named groupName with the group key, starting the connection first
        /// when IsConnected is false. The start counts as successful only if its Task did not
        /// fault; a failed start leaves IsConnected false and skips the invoke. Any exception is
        /// caught here, so the awaiting commands never see a hub failure.
        /// </summary>
        [Obsolete]
        private Task JoinGroupByName(string groupName, object data)
        {
            return Task.Run(async () =>
            {
                try
                {
                    if (!IsConnected)
                    {
                        await TicketHubConnection.Start().ContinueWith(task =>
                        {
                            if (!task.IsFaulted)
                            {
                                IsConnected = true;
                            }
                        });
                        // A new pair of empty Error and Closed handlers is attached after each
                        // start attempt.
                        TicketHubConnection.Error += (ex) =>
                        {
                        };
                        TicketHubConnection.Closed += () =>
                        {
                        };
                    }
                    if (IsConnected)
                    {
                        await TicketHubProxy.Invoke(groupName, data);
                    }
                }
                catch (Exception)
                {
                }
            });
        }
        /// <summary>
        /// Calls the leaving hub method and then stops the whole connection. Each coach change
        /// therefore restarts the connection in the JoinGroupByName that follows. Nothing is sent
        /// when IsConnected is false, and any exception is caught here.
        /// </summary>
        [Obsolete]
        private Task LeaveGroupByName(string groupName, object data)
        {
            return Task.Run(async () =>
            {
                try
                {
                    if (IsConnected)
                    {
                        await TicketHubProxy.Invoke(groupName, data);
                        // After Stop, IsConnected turns false, so the next JoinGroupByName starts
                        // the connection again before it invokes anything.
                        TicketHubConnection.Stop();
                        IsConnected = false;
                    }
                }
                catch (Exception)
                {
                }
            });
        }
        #endregion
    }

}
