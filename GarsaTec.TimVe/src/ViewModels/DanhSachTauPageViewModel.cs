/*
 * Drives a page that lists trains for a one-way or round-trip search, lets the user step the
 * travel date one day at a time, sort the list four ways and pick a train. Searches are started
 * through ITimVeService without awaiting a result. The trains arrive later through
 * FinishTimKiemTauEvent, which the constructor subscribes on the UI thread and Destroy
 * unsubscribes. On a round trip the page serves both legs in turn: _isChieuDi selects the outbound
 * or the return leg, each leg keeps its own raw list, and DanhSachTau holds a sorted copy of the
 * current leg. Most handlers write backing fields directly and then call RaiseChanged, so bindings
 * re-read every value, including computed ones such as the date arrows and the title.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Infra.Common.Events;
using Infra.Common.Form.Helpers;
using Infra.Common.ViewModels;
using GarsaTec.Common.Dto;
using GarsaTec.Common.Helpers;
using GarsaTec.Common.Models;
using GarsaTec.TimVe.Events;
using GarsaTec.TimVe.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace GarsaTec.TimVe.ViewModels
{
    public class DanhSachTauPageViewModel: BaseViewModel
    {
        /// <summary>
        /// GetDSTauAsync is called without await and its return value is never read; the trains for
        /// a search reach this class only through onFinishTimKiemTauEvent.
        /// </summary>
        ITimVeService _timVeServices;
        IEventAggregator _eventAggregator { get; }
        IPageDialogService _pageDialogService;
        public DanhSachTauPageViewModel(INavigationService navigationService, ITimVeService timVeServices ,IEventAggregator eventAggregator, IPageDialogService pageDialogService) 
            : base(navigationService)
        {
            _timVeServices = timVeServices;
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            GoBackCommand = new DelegateCommand(OnBackCommandExecuted);
            ThayDoiNgayDiCommand = new DelegateCommand<object>(OnThayDoiNgayDiCommandExecuted);
            ItemSelectedCommand = new DelegateCommand<object>(OnItemSelectedCommandExecuted);

            SapXepChoConCommand = new DelegateCommand(OnSapXepChoConCommandExecuted);
            SapXepGioDiCommand = new DelegateCommand(OnSapXepGioDiCommandExecuted);
            SapXepThoiGianCommand = new DelegateCommand(OnSapXepThoiGianCommandExecuted);
            SapXepGioDenCommand = new DelegateCommand(OnSapXepGioDenCommandExecuted);

            // DanhSachTauVe is created only for a round trip. On a one-way trip _isChieuDi is
            // never set to false, so no code path here reads the return list.
            DanhSachTauDi = new ObservableCollection<DMTau>();
            if(Settings.IsKhuHoi)
            {
                DanhSachTauVe = new ObservableCollection<DMTau>();
            }
            // The weekday text is the English DayOfWeek name, for example "Monday", passed through
            // GetStringTransplated. The same two steps are repeated wherever the date changes.
            _currentDate = new DateSelected { Date = Settings.NgayDi };
            _currentDate.DayofWeekText = _currentDate.Date.DayOfWeek.ToString().GetStringTransplated();
            _danhSachTau = new ObservableCollection<DMTau>();
            _input = new TimKiemTauInput();
            // IsDesc = true is the starting direction of each key. For departure time, duration
            // and arrival time it gives earliest or shortest first. For free seats it gives most
            // seats first.
            _gioDiOrder = new SapXepTau { Key = "giodi", IsActive = true, IsDesc = true };
            _gioDenOrder = new SapXepTau { Key = "gioden", IsActive = false, IsDesc = true };
            _thoigianOrder = new SapXepTau { Key = "thoigian", IsActive = false, IsDesc = true };
            _choConOrder = new SapXepTau { Key = "chocon", IsActive = false, IsDesc = true };
            // Loading starts as true, so IsShowDanhSach is false until the first search result or
            // error arrives.
            _isLoading = true;
            _isChieuDi = true;
            _isNotShowDanhSach = false;
            // UIThread delivery lets the handler replace collections and raise property changes
            // that the view is bound to.
            _eventAggregator.GetEvent<FinishTimKiemTauEvent>().Subscribe(onFinishTimKiemTauEvent, ThreadOption.UIThread);
        }
        public override void Destroy()
        { 
            // Unsubscribing keeps the results of searches still running from reaching this view
            // model after the page is torn down.
            _eventAggregator.GetEvent<FinishTimKiemTauEvent>().Unsubscribe(onFinishTimKiemTauEvent);
        }
        /// <summary>
        /// Holds the last navigation started by a train tap. OnItemSelectedCommandExecuted ignores
        /// taps until it has completed, so a double tap does not open the detail page twice.
        /// </summary>
        Task task { get; set; }
        /// <summary>
        /// Raw outbound list, replaced by each outbound result. Every sort command reorders a copy
        /// of it and never changes its order.
        /// </summary>
        public ObservableCollection<DMTau> DanhSachTauDi { get; set; }
        public ObservableCollection<DMTau> DanhSachTauVe { get; set; }
        /// <summary>
        /// The outbound train picked on a round trip, kept so it can be sent as "taudi" when the
        /// return train is chosen.
        /// </summary>
        public DMTau TauDi { get; set; }
        public DMTau TauVe { get; set; }
        /// <summary>
        /// The sorted copy shown by the page. It is null when the last result was empty or an
        /// error.
        /// </summary>
        ObservableCollection<DMTau> _danhSachTau;
        public ObservableCollection<DMTau> DanhSachTau
        {
            get => _danhSachTau;
            set
            {
                _danhSachTau = value;
                RaisePropertyChanged("DanhSachTau");
            }
        }
        /// <summary>
        /// True on the outbound leg and false on the return leg of a round trip. It decides which
        /// raw list the sorts read, which date bounds apply and where an arriving result is stored.
        /// </summary>
        bool _isChieuDi;
        public bool IsChieuDi
        {
            get => _isChieuDi;
            set
            {
                SetProperty(ref _isChieuDi, value, () => RaisePropertyChanged("IsChieuDi"));
            }
        }
        bool _isLoading; 
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                SetProperty(ref _isLoading, value, () => RaisePropertyChanged("IsLoading"));
            }
        }
        /// <summary>
        /// Handlers change Date and DayofWeekText on this same object rather than assigning a new
        /// one, so SetProperty is never triggered by them and RaiseChanged must notify instead.
        /// </summary>
        DateSelected _currentDate;
        public DateSelected CurrentDate
        {
            get => _currentDate;
            set
            {
                SetProperty(ref _currentDate, value, () => RaisePropertyChanged("CurrentDate"));
            }
        }
        /// <summary>
        /// Taken from the "input" navigation parameter on first arrival. It is then changed in
        /// place for each date step and, on a round trip, switched to the return date and reversed
        /// stations.
        /// </summary>
        TimKiemTauInput _input;
        public TimKiemTauInput Input
        {
            get => _input;
            set
            {
                SetProperty(ref _input, value, () => RaisePropertyChanged("Input"));
            }
        }
        /// <summary>
        /// Builds a new object on every read, one day after the current date; a current date of
        /// Friday gives Saturday with its weekday text. Changing it does not move the current date.
        /// </summary>
        public DateSelected NextDate
        {
            get
            {
                var dayInfo = new DateSelected { Date = _currentDate.Date.AddDays(1) };

                dayInfo.DayofWeekText = dayInfo.Date.DayOfWeek.ToString().GetStringTransplated();
                return dayInfo;
            }
        }

        public DateSelected PreDate
        {
            get
            {
                var dayInfo = new DateSelected { Date = _currentDate.Date.AddDays(-1) };

                dayInfo.DayofWeekText = dayInfo.Date.DayOfWeek.ToString().GetStringTransplated();
                return dayInfo;
            }
        }
        /// <summary>
        /// Mirrors the "giam" checks in OnThayDoiNgayDiCommandExecuted. The return leg may not go
        /// earlier than Settings.NgayDi. Every other case needs a date later than DateTime.Now,
        /// which includes the time of day.
        /// </summary>
        public Boolean IsEnabledGiam
        {
            get
            {
                if(!Settings.IsKhuHoi)
                {
                    if(_currentDate.Date>DateTime.Now)
                    {
                        return true;
                    }
                    return false;
                }
                if(_isChieuDi)
                {
                    if (_currentDate.Date > DateTime.Now)
                    {
                        return true;
                    }
                    return false;
                }
                if (_currentDate.Date > Settings.NgayDi)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Only the outbound leg of a round trip has an upper bound, the return date. If
        /// Settings.NgayVe has no value, the lifted comparison is false and the arrow is disabled.
        /// </summary>
        public Boolean IsEnabledTang
        {
            get
            {
                if(!Settings.IsKhuHoi)
                {
                    return true;
                }
                if (_isChieuDi)
                {
                    if (_currentDate.Date < Settings.NgayVe)
                    {
                        return true;
                    }
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Uses the same conditions as IsEnabledGiam, with 1.0 when the arrow works and 0.3 when it
        /// is dimmed; the two must change together.
        /// </summary>
        public float OpacityGiam
        {
            get
            {
                if (!Settings.IsKhuHoi)
                {
                    if (_currentDate.Date > DateTime.Now)
                    {
                        return 1.0f;
                    }
                    return 0.3f;
                }
                if (_isChieuDi)
                {
                    if (_currentDate.Date > DateTime.Now)
                    {
                        return 1.0f;
                    }
                    return 0.3f;
                }
                if (_currentDate.Date > Settings.NgayDi)
                {
                    return 1.0f;
                }
                return 0.3f;
            }
        }

        /// <summary>
        /// Uses the same conditions as IsEnabledTang, giving 1.0 when enabled and 0.3 when dimmed.
        /// </summary>
        public float OpacityTang
        {
            get
            {
                if (!Settings.IsKhuHoi)
                {
                    return 1.0f;
                }
                if (_isChieuDi)
                {
                    if (_currentDate.Date < Settings.NgayVe)
                    {
                        return 1.0f;
                    }
                    return 0.3f;
                }
                return 1.0f;
            }
        }
        // ham not --> hien 
        public Boolean IsShowDanhSach
        {
            get
            {
                return !_isLoading;
            }
        }
        
        /// <summary>
        /// On the return leg the station names swap places. A trip from A to B shows "(A - B)"
        /// while choosing the outbound train and "(B - A)" while choosing the return train.
        /// </summary>
        public String TieuDeText
        {
            get
            {
                if(!Settings.IsKhuHoi)
                {
                    return "Select_train_departure".GetStringTransplated()+" (" + Settings.GaDi.TenGa + " - " + Settings.GaDen.TenGa + ")";
                }
                if(_isChieuDi)
                {
                    return "Select_train_departure".GetStringTransplated() + " (" + Settings.GaDi.TenGa + " - " + Settings.GaDen.TenGa + ")";
                }
                return "Select_train_return".GetStringTransplated() + " (" + Settings.GaDen.TenGa + " - " + Settings.GaDi.TenGa + ")";
            }
        }
        /// <summary>
        /// True when the last result had no trains or ended in error. Each successful result first
        /// clears it.
        /// </summary>
        Boolean _isNotShowDanhSach;
        public Boolean IsNotShowDanhSach
        {
            get => _isNotShowDanhSach;
            set
            {
                SetProperty(ref _isNotShowDanhSach, value, () => RaisePropertyChanged("IsNotShowDanhSach"));
            }
        }

        /// <summary>
        /// After the constructor, exactly one of the four sort states is active. Each sort
        /// command's first click, each result and the return to the outbound leg set one key active
        /// and the other three inactive.
        /// </summary>
        SapXepTau _choConOrder;
        public SapXepTau ChoConOrder
        {
            get => _choConOrder;
            set
            {
                SetProperty(ref _choConOrder, value, () => RaisePropertyChanged("ChoConOrder"));
            }
        }
        SapXepTau _gioDiOrder;
        public SapXepTau GioDiOrder
        {
            get => _gioDiOrder;
            set
            {
                SetProperty(ref _gioDiOrder, value, () => RaisePropertyChanged("GioDiOrder"));
            }
        }
        SapXepTau _thoigianOrder;
        public SapXepTau ThoiGianOrder
        {
            get => _thoigianOrder;
            set
            {
                SetProperty(ref _thoigianOrder, value, () => RaisePropertyChanged("ThoiGianOrder"));
            }
        }
        SapXepTau _gioDenOrder;
        public SapXepTau GioDenOrder
        {
            get => _gioDenOrder;
            set
            {
                SetProperty(ref _gioDenOrder, value, () => RaisePropertyChanged("GioDenOrder"));
            }
        }

        /// <summary>
        /// Sự kiện thoát trang hiện tại
        /// </summary>
        public DelegateCommand GoBackCommand { get; }
        /// <summary>
        /// On the return leg of a round trip, back returns to the outbound choice instead of
        /// leaving the page. The outbound list is rebuilt from the cached DanhSachTauDi without a
        /// new search.
        /// </summary>
        async void OnBackCommandExecuted()
        {
            if(!_isChieuDi && Settings.IsKhuHoi)
            {
                _isChieuDi = true;
                _currentDate.Date = Settings.NgayDi;
                _currentDate.DayofWeekText = _currentDate.Date.DayOfWeek.ToString().GetStringTransplated();
                // The route is restored because choosing an outbound train swapped MaGaDi and
                // MaGaDen for the return search.
                _input.NgayDi = Settings.NgayDi;
                _input.MaGaDi = Settings.GaDi.MaGa;
                _input.MaGaDen = Settings.GaDen.MaGa;
                // The outbound list is shown by departure, earliest first, the same order and sort
                // state a search result gets.
                _danhSachTau = new ObservableCollection<DMTau>(DanhSachTauDi.OrderBy(x => x.NgayDi));
                _isNotShowDanhSach = false;
                _gioDiOrder.IsActive = true;
                _gioDiOrder.IsDesc = true;
                _choConOrder.IsActive = false;
                _thoigianOrder.IsActive = false;
                _gioDenOrder.IsActive = false;
                RaiseChanged();
            }
            else
            {
                // On a one-way trip, or on the outbound leg, back leaves the page.
                await _navigationService.GoBackAsync();
            }
        }

        /// <summary>
        /// A new navigation reads the search request and starts the first search. IsLoading keeps
        /// its constructor value of true until the event handler clears it.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if(parameters.GetNavigationMode()== NavigationMode.New)
            {
                _input = parameters.GetValue<TimKiemTauInput>("input");
                _timVeServices.GetDSTauAsync(_input);
            }
            else if(parameters.GetNavigationMode() == NavigationMode.Back && parameters.GetValue<Boolean>("isbackroot"))
            {
                var backRootParams = new NavigationParameters();
                backRootParams.Add("isbackroot", true);
                _navigationService.GoBackAsync(backRootParams, null, false);
                return;
            }
        }
        public DelegateCommand SapXepGioDiCommand { get; }
        /// <summary>
        /// Clicking a key that is already active flips its direction. Clicking an inactive key
        /// applies its starting direction. From the start state, the first click shows latest
        /// departure first and a second click shows earliest first again.
        /// </summary>
        void OnSapXepGioDiCommandExecuted()
        {
            if (_gioDiOrder.IsActive)
            {
                _gioDiOrder.IsDesc = !_gioDiOrder.IsDesc;
                if (_gioDiOrder.IsDesc)
                {
                    if (_isChieuDi)
                    {
                        this._danhSachTau = new ObservableCollection<DMTau>(this.DanhSachTauDi.OrderBy(x => x.NgayDi));
                    }
                    else
                    {
                        this._danhSachTau = new ObservableCollection<DMTau>(this.DanhSachTauVe.OrderBy(x => x.NgayDi));
                    }
                }
                else
                {
                    if (_isChieuDi)
                    {
                        this._danhSachTau = new ObservableCollection<DMTau>(this.DanhSachTauDi.OrderByDescending(x => x.NgayDi));
                    }
                    else
                    {
                        this._danhSachTau = new ObservableCollection<DMTau>(this.DanhSachTauVe.OrderByDescending(x => x.NgayDi));
                    }
                }
            }
            else
            {
                // The key was inactive, so it starts earliest first and becomes the only active
                // sort.
                if (_isChieuDi)
                {
                    this._danhSachTau = new ObservableCollection<DMTau>(this.DanhSachTauDi.OrderBy(x => x.NgayDi));
                }
                else
                {
                    this._danhSachTau = new ObservableCollection<DMTau>(this.DanhSachTauVe.OrderBy(x => x.NgayDi));
                }
                _gioDiOrder.IsActive = true;
                _gioDiOrder.IsDesc = true;
                _gioDenOrder.IsActive = false;
                _choConOrder.IsActive = false;
                _thoigianOrder.IsActive = false;
            }
            // _danhSachTau was assigned without its setter, so nothing is notified until
            // RaiseChanged.
            RaiseChanged();
        }
        public DelegateCommand SapXepThoiGianCommand { get; }
        /// <summary>
        /// Duration is NgayDen minus NgayDi as a TimeSpan. A train leaving at 08:00 and arriving at
        /// 14:30 sorts by 6 h 30 min. The first click sorts shortest first, and later clicks flip
        /// the direction.
        /// </summary>
        void OnSapXepThoiGianCommandExecuted()
        {
            if (_thoigianOrder.IsActive)
            {
                _thoigianOrder.IsDesc = !_thoigianOrder.IsDesc;
                if (_thoigianOrder.IsDesc)
                {
                    if (_isChieuDi)
                    {
                        this._danhSachTau = new ObservableCollection<DMTau>(this.DanhSachTauDi.OrderBy(x => x.NgayDen-x.NgayDi));
                    }
                    else
                    {
                        this._danhSachTau = new ObservableCollection<DMTau>(this.DanhSachTauVe.OrderBy(x => x.NgayDen - x.NgayDi));
                    }
                }
                else
                {
                    if (_isChieuDi)
                    {
                        this._danhSachTau = new ObservableCollection<DMTau>(this.DanhSachTauDi.OrderByDescending(x => x.NgayDen - x.NgayDi));
                    }
                    else
                    {
                        this._danhSachTau = new ObservableCollection<DMTau>(this.DanhSachTauVe.OrderByDescending(x => x.NgayDen - x.NgayDi));
                    }
                }
            }
            else
            {
                if (_isChieuDi)
                {
                    this._danhSachTau = new ObservableCollection<DMTau>(this.DanhSachTauDi.OrderBy(x => x.NgayDen - x.NgayDi));
                }
                else
                {
                    this._danhSachTau = new ObservableCollection<DMTau>(this.DanhSachTauVe.OrderBy(x =>x.NgayDen - x.NgayDi));
                }
                _thoigianOrder.IsActive = true;
                _thoigianOrder.IsDesc = true;
                _gioDenOrder.IsActive = false;
                _choConOrder.IsActive = false;
                _gioDiOrder.IsActive = false;
            }
            RaiseChanged();
        }
        public DelegateCommand SapXepChoConCommand { get; }
        /// <summary>
        /// For free seats the direction is reversed compared with the other keys: IsDesc = true
        /// uses OrderByDescending on TongChoCon. The first click shows the train with most seats
        /// first, and the next click shows fewest first.
        /// </summary>
        void OnSapXepChoConCommandExecuted()
        {
            if (_choConOrder.IsActive)
            {
                _choConOrder.IsDesc = !_choConOrder.IsDesc;
                if (_choConOrder.IsDesc)
                {
                    if (_isChieuDi)
                    {
                        this._danhSachTau = new ObservableCollection<DMTau>(this.DanhSachTauDi.OrderByDescending(x=>x.TongChoCon));
                    }
                    else
                    {
                        this._danhSachTau = new ObservableCollection<DMTau>(this.DanhSachTauVe.OrderByDescending(x => x.TongChoCon));
                    }
                }
                else
                {
                    if (_isChieuDi)
                    {
                        this._danhSachTau = new ObservableCollection<DMTau>(this.DanhSachTauDi.OrderBy(x => x.TongChoCon));
                    }
                    else
                    {
                        this._danhSachTau = new ObservableCollection<DMTau>(this.DanhSachTauVe.OrderBy(x => x.TongChoCon));
                    }
                }
            }
            else
            {
                if (_isChieuDi)
                {
                    this._danhSachTau = new ObservableCollection<DMTau>(this.DanhSachTauDi.OrderByDescending(x => x.TongChoCon));
                }
                else
                {
                    this._danhSachTau = new ObservableCollection<DMTau>(this.DanhSachTauVe.OrderByDescending(x => x.TongChoCon));
                }
                _choConOrder.IsActive = true;
                _choConOrder.IsDesc = true;
                _gioDenOrder.IsActive = false;
                _thoigianOrder.IsActive = false;
                _gioDiOrder.IsActive = false;
            }
            RaiseChanged();
        }
        public DelegateCommand SapXepGioDenCommand { get; }
        /// <summary>
        /// Sorts by arrival time, NgayDen. The first click shows earliest arrival first, and each
        /// later click on the active key flips the direction.
        /// </summary>
        void OnSapXepGioDenCommandExecuted()
        {
            if (_gioDenOrder.IsActive)
            {
                _gioDenOrder.IsDesc = !_gioDenOrder.IsDesc;
                if (_gioDenOrder.IsDesc)
                {
                    if (_isChieuDi)
                    {
                        this._danhSachTau = new ObservableCollection<DMTau>(this.DanhSachTauDi.OrderBy(x => x.NgayDen));
                    }
                    else
                    {
                        this._danhSachTau = new ObservableCollection<DMTau>(this.DanhSachTauVe.OrderBy(x => x.NgayDen));
                    }
                }
                else
                {
                    if (_isChieuDi)
                    {
                        this._danhSachTau = new ObservableCollection<DMTau>(this.DanhSachTauDi.OrderByDescending(x => x.NgayDen));
                    }
                    else
                    {
                        this._danhSachTau = new ObservableCollection<DMTau>(this.DanhSachTauVe.OrderByDescending(x => x.NgayDen));
                    }
                }
            }
            else
            {
                if (_isChieuDi)
                {
                    this._danhSachTau = new ObservableCollection<DMTau>(this.DanhSachTauDi.OrderBy(x => x.NgayDen));
                }
                else
                {
                    this._danhSachTau = new ObservableCollection<DMTau>(this.DanhSachTauVe.OrderBy(x => x.NgayDen));
                }
                _gioDenOrder.IsActive = true;
                _gioDenOrder.IsDesc = true;
                _choConOrder.IsActive = false;
                _thoigianOrder.IsActive = false;
                _gioDiOrder.IsActive = false;
            }
            RaiseChanged();
        }
        public DelegateCommand<object> ThayDoiNgayDiCommand { get; }
        /// <summary>
        /// Any parameter other than the string "giam", including null, is handled as a step forward
        /// by one day. Each allowed step sets loading and starts a new search for the changed date.
        /// The result then replaces the list through onFinishTimKiemTauEvent.
        /// </summary>
        void OnThayDoiNgayDiCommandExecuted(object direction)
        {
            if (direction as string == "giam")
            {
                // On the return leg the lower bound is the outbound date. With an outbound date of
                // the 10th and a current date of the 12th, the user can step back twice, to the
                // 10th.
                if (Settings.IsKhuHoi && !_isChieuDi)
                {
                    if (_currentDate.Date > Settings.NgayDi)
                    {
                        _currentDate.Date = _currentDate.Date.AddDays(-1);
                        _currentDate.DayofWeekText = _currentDate.Date.DayOfWeek.ToString().GetStringTransplated();
                        _input.NgayDi = _currentDate.Date;
                        _isLoading = true;
                        _input.BookingCode = Settings.BookingCode;
                        _timVeServices.GetDSTauAsync(_input);
                    }
                }
                else
                {
                    // Covers a one-way trip and the outbound leg of a round trip. The date must
                    // still be later than the present moment before one day is subtracted.
                    if (_currentDate.Date > DateTime.Now)
                    {
                        _currentDate.Date = _currentDate.Date.AddDays(-1);
                        _currentDate.DayofWeekText = _currentDate.Date.DayOfWeek.ToString().GetStringTransplated();
                        _input.NgayDi = _currentDate.Date;
                        _input.BookingCode = Settings.BookingCode;
                        _isLoading = true;
                        _timVeServices.GetDSTauAsync(_input);
                    }
                }
            }
            else
            {
                // On the outbound leg of a round trip the date cannot pass the return date.
                if (Settings.IsKhuHoi && _isChieuDi)
                {
                    if (_currentDate.Date < Settings.NgayVe)
                    {
                        _currentDate.Date = _currentDate.Date.AddDays(1);
                        _currentDate.DayofWeekText = _currentDate.Date.DayOfWeek.ToString().GetStringTransplated();
                        _input.NgayDi = _currentDate.Date;
                        _input.BookingCode = Settings.BookingCode;
                        _isLoading = true;
                        _timVeServices.GetDSTauAsync(_input);
                    }
                }
                else
                {
                    // A one-way trip and the return leg have no upper bound.
                    _currentDate.Date = _currentDate.Date.AddDays(1);
                    _currentDate.DayofWeekText = _currentDate.Date.DayOfWeek.ToString().GetStringTransplated();
                    _input.NgayDi = _currentDate.Date;
                    _input.BookingCode = Settings.BookingCode;
                    _isLoading = true;
                    _timVeServices.GetDSTauAsync(_input);
                }
            }
            // Runs even when a bound blocked the step, so the arrows and date are refreshed either
            // way.
            RaiseChanged();
        }
        public DelegateCommand<object> ItemSelectedCommand { get; }
        /// <summary>
        /// A tap that arrives while the previous navigation is still running is ignored. A train
        /// with IsEnabled false only shows an alert. On a round trip, the first valid tap fixes the
        /// outbound train and starts the return search. The second valid tap opens the detail page
        /// with both trains.
        /// </summary>
        public async void OnItemSelectedCommandExecuted(object item)
        {
            var tauDi = item as DMTau;
            if (task == null || (task != null && task.IsCompleted))
            {
                if (!Settings.IsKhuHoi)
                {
                    if (tauDi.IsEnabled)
                    {
                        // The chosen train is stored in Settings and also passed as a parameter;
                        // "tauve" is null on a one-way trip.
                        Settings.TauDi = tauDi;
                        var para = new NavigationParameters();
                        para.Add("taudi", tauDi);
                        para.Add("tauve", null);

                        this.task = _navigationService.NavigateAsync("ChiTietTau", para);
                    }
                    else
                    {
                        if(tauDi!=null)
                        {
                            await _pageDialogService.DisplayAlertAsync("Notification".GetStringTransplated(),
                              "The_train_has_no_vacancies_Please_choose_another_train".GetStringTransplated(), "Close".GetStringTransplated());
                        }
                    }
                }
                else
                {
                    if (tauDi.IsEnabled)
                    {
                        if (!_isChieuDi)
                        {
                            Settings.TauVe = tauDi;
                            var para = new NavigationParameters();
                            // TauDi is the outbound train recorded when the first tap on this
                            // round trip switched to the return leg.
                            para.Add("taudi", TauDi);
                            para.Add("tauve", tauDi);
                            this.task = _navigationService.NavigateAsync("ChiTietTau", para);
                        }
                        else
                        {
                            // Switches to the return leg: the date becomes the return date, and
                            // the stations are swapped so the search runs from the destination
                            // back to the origin.
                            TauDi = tauDi;
                            Settings.TauDi = tauDi;
                            _isChieuDi = !_isChieuDi;
                            // lấy ds tau ve
                            _isLoading = true;
                            _input.NgayDi = Settings.NgayVe.Value;
                            _input.MaGaDi = Settings.GaDen.MaGa;
                            _input.MaGaDen = Settings.GaDi.MaGa;
                            // Settings.NgayDi is saved before _currentDate is overwritten. This
                            // keeps the outbound date the user may have stepped to, which then
                            // becomes the lower bound of the return leg's date arrows.
                            Settings.NgayDi = _currentDate.Date;
                            _currentDate.Date = Settings.NgayVe.Value;
                            _currentDate.DayofWeekText = _currentDate.Date.DayOfWeek.ToString().GetStringTransplated();
                            _timVeServices.GetDSTauAsync(_input);
                            RaiseChanged();
                        }
                    }
                    else
                    {
                        if (tauDi != null)
                        {
                            await _pageDialogService.DisplayAlertAsync("Notification".GetStringTransplated(),
                              "The_departure_train_has_not_finished_its_journey_or_has_no_vacant_space"
                              .GetStringTransplated(), "Close".GetStringTransplated());
                        }
                    }
                }
            }
        }
        /// <summary>
        /// On success the list for the current leg is replaced and the sort resets to departure
        /// time. An empty or null result sets _danhSachTau to null and shows the empty-state view.
        /// On "ERROR" the loading ends on the empty-state view, the lists of each leg stay as they
        /// are, and a dialog appears only when a message is present.
        /// </summary>
        async void onFinishTimKiemTauEvent(BackGrndMsg msg)
        {
            if (msg.Code != "ERROR")
            {

                _isLoading = false;
                // Cleared on every result, so the empty panel of an earlier day does not stay over
                // a list that has trains.
                _isNotShowDanhSach = false;
                if (_isChieuDi)
                {
                    // A null Data passes the cast and leads to the empty-state branch. Data of any
                    // other type than ObservableCollection<DMTau> makes the cast throw.
                    DanhSachTauDi = (ObservableCollection<DMTau>)msg.Data;
                    if (DanhSachTauDi != null && DanhSachTauDi.Count > 0)
                    {
                        this._danhSachTau = new ObservableCollection<DMTau>(DanhSachTauDi.OrderBy(x => x.NgayDi));
                    }
                    else
                    {
                        this._danhSachTau = null;
                        _isNotShowDanhSach = true;
                    }
                }
                else
                {
                    // The result goes to whichever leg _isChieuDi names when it arrives.
                    DanhSachTauVe = (ObservableCollection<DMTau>)msg.Data;
                    foreach (var tau in DanhSachTauVe ?? new ObservableCollection<DMTau>())
                    {
                        // A return train that leaves before the outbound train arrives is
                        // disabled. If the outbound arrives at 14:00, a return leaving at 13:30 is
                        // disabled, and one leaving at 14:00 is not. Trains are only ever switched
                        // off here, never back on.
                        if (TauDi != null && TauDi.NgayDen > tau.NgayDi)
                        {
                            tau.IsEnabled = false;
                        }
                    }
                    if (DanhSachTauVe != null && DanhSachTauVe.Count > 0)
                    {
                        this._danhSachTau = new ObservableCollection<DMTau>(DanhSachTauVe.OrderBy(x => x.NgayDi));
                    }
                    else
                    {
                        this._danhSachTau = null;
                        _isNotShowDanhSach = true;
                    }
                }
                // Every successful result resets the sort to departure time, earliest first,
                // matching the order just applied to _danhSachTau.
                _gioDiOrder.IsActive = true;
                _gioDiOrder.IsDesc = true;
                _choConOrder.IsActive = false;
                _thoigianOrder.IsActive = false;
                _gioDenOrder.IsActive = false;
                RaiseChanged();
            }
            else
            {
                // The search is over; the day shown has no list, so the empty-state view shows.
                _isLoading = false;
                this._danhSachTau = null;
                _isNotShowDanhSach = true;
                RaiseChanged();
                // RaiseChanged runs before the dialog is awaited, so the page leaves the loading
                // state without waiting for the user to close the alert.
                if (!string.IsNullOrEmpty(msg.Message))
                {
                    await _pageDialogService.DisplayAlertAsync("Error_message".GetStringTransplated(), msg.Message, "Close".GetStringTransplated());
                }
            }
        }
        /// <summary>
        /// Raises every property the page binds to. Handlers write fields directly and change
        /// _currentDate and the sort objects in place, and the computed properties depend on
        /// _currentDate, _isChieuDi and Settings. Without this call, none of those changes would
        /// reach the view.
        /// </summary>
        public void RaiseChanged()
        {
            RaisePropertyChanged("DanhSachTau");
            RaisePropertyChanged("TieuDeText");
            RaisePropertyChanged("IsLoading");
            RaisePropertyChanged("IsShowDanhSach");
            RaisePropertyChanged("OpacityGiam");
            RaisePropertyChanged("OpacityTang");
            RaisePropertyChanged("IsEnabledGiam");
            RaisePropertyChanged("IsEnabledTang");
            RaisePropertyChanged("PreDate");
            RaisePropertyChanged("CurrentDate");
            RaisePropertyChanged("NextDate");
            RaisePropertyChanged("IsNotShowDanhSach");

            RaisePropertyChanged("ChoConOrder");
            RaisePropertyChanged("GioDiOrder");
            RaisePropertyChanged("GioDenOrder");
            RaisePropertyChanged("ThoiGianOrder");

        }
    }
}
