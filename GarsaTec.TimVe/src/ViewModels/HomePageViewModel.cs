/*
 * Backs the train-ticket search form: a departure station, an arrival station, a departure date, a
 * return date and a one-way/round-trip switch, with every label read through TranslateExtension.
 * Station and date pickers are separate pages opened through navigation, and their picks come back
 * through OnNavigatedTo when navigation mode is Back; a normal navigation or a RefreshDataEvent
 * instead restores the user's most recently cached route. The search command checks the inputs in
 * a fixed order, copies them into Settings and opens the train list. The shared task field holds
 * the last navigation started here, so several commands skip a new navigation while one is
 * unfinished.
 */
using System;
using Infra.Common.Config;
using Infra.Common.Events;
using Infra.Common.Form.Helpers;
using Infra.Common.ViewModels;
using GarsaTec.Common.Clients;
using GarsaTec.Common.Dto;
using GarsaTec.Common.Models;
using GarsaTec.Common.Services;
using Prism.Events;
using Prism.Navigation;
using Prism.Commands;
using Prism.Services;
using System.Threading.Tasks;
using GarsaTec.Common.Helpers;
using System.Linq;
using Xamarin.Forms;

namespace GarsaTec.TimVe.ViewModels
{
    /// <summary>
    /// Stations are held as DMGa objects, and an Id of 0 marks a station the user has not chosen
    /// yet, so it shows only a prompt text.
    /// </summary>
    public class HomePageViewModel : ChildBaseViewModel
    {
        /// <summary>
        /// Milliseconds RaiseChanged waits after raising its notifications.
        /// </summary>
        private const int DelayForUIUpdate = 250;
        /// <summary>
        /// Completed once and never reset, so after the first load every later notification tap
        /// goes straight on to navigate.
        /// </summary>
        private TaskCompletionSource<bool> FinishLoadingForm;
        private ICommonDataService _commonDataService;
        public HomePageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IEventAggregator eventAggregator,
            ICommonDataService commonDataService) :
            base(navigationService, eventAggregator, pageDialogService)
        {
            // Completed once the form has loaded (OnNavigatedTo); onNotifyClick waits on it.
            FinishLoadingForm = new TaskCompletionSource<bool>();
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;

            _commonDataService = commonDataService;

            // Runs the handler on the UI thread because it goes on to navigate.
            _eventAggregator.GetEvent<NotificationClickEvent>().Subscribe(onNotifyClick, ThreadOption.UIThread);

            ChonGaCommand = new DelegateCommand<object>(OnChonGaCommandExecuted);
            DoiGaCommand = new DelegateCommand(OnDoiGaCommandExecuted);
            ChonNgayDiCommand = new DelegateCommand(OnChonNgayDiCommandExecuted);
            ChonNgayVeCommand = new DelegateCommand(OnChonNgayVeCommandExecuted);
            ChonKhuHoiCommand = new DelegateCommand(OnChonKhuHoiCommandExecuted);
            TimKiemTauCommand = new DelegateCommand(OnTimKiemTauCommandExecuted);
            ChonHuongDanHoTroCommand = new DelegateCommand(OnChonHuongDanHoTroCommandExecuted);

            // With no dates set, NgayDiText and NgayVeText show their prompt strings.
            _ngayDi = null;
            _ngayVe = null;

            // Placeholder stations that carry only a translated prompt; the Id checks elsewhere
            // treat them as not chosen.
            _gaDi = new DMGa() { TenGa = TranslateExtension.GetStringTransplated("Select_station_from") };
            _gaDen = new DMGa() { TenGa = TranslateExtension.GetStringTransplated("Select_station_to") };
            _isKhuHoi = true;

            TabChangedEvent += (s, e) => { };

            // On a language change, every translated getter is announced again so the bindings
            // call it afresh and pick up the new language.
            MessagingCenter.Subscribe<CommonDataService, string>(this, "language",(sender, key) =>
            {
                RaisePropertyChanged("TitleBannerTranslate");
            
                RaisePropertyChanged("GaDenTextTranslate");
                RaisePropertyChanged("GaDiTextTranslate");
                RaisePropertyChanged("NgayVeTextTranslate");
                RaisePropertyChanged("NgayDiTextTranslate");
                RaisePropertyChanged("NgayDiText");
                RaisePropertyChanged("NgayVeText");
                RaisePropertyChanged("TimTauTextTranslate");
                RaisePropertyChanged("HoTroTextTranslate");
                RaisePropertyChanged("MotChieuTextTranslate");
                RaisePropertyChanged("KhuHoiTextTranslate");

                // Only placeholder stations (Id 0) are renamed; a chosen station keeps its name
                // from its data.
                if(_gaDi != null && _gaDi.Id == 0)
                {
                    _gaDi.TenGa = TranslateExtension.GetStringTransplated("Select_station_from");
                    RaisePropertyChanged("GaDi");
                }

                if(_gaDen != null && _gaDen.Id == 0)
                {
                    _gaDen.TenGa = TranslateExtension.GetStringTransplated("Select_station_to");
                    RaisePropertyChanged("GaDen");
                }
            });

            // Lets other parts of the app reload the cached route without navigating here.
            _eventAggregator.GetEvent<RefreshDataEvent>().Subscribe(RefreshData, ThreadOption.UIThread);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Back navigation carries the picker pages' results, and only the keys present are
            // applied. A station page can return just "GaDi", and the other fields stay untouched.
            if(parameters.GetNavigationMode() == NavigationMode.Back)
            {
                if(parameters.TryGetValue<DMGa>("GaDi", out DMGa gadi))
                {
                    _gaDi = gadi;
                    RaisePropertyChanged("GaDi");
                }

                if (parameters.TryGetValue<DMGa>("GaDen", out DMGa gaden))
                {
                    _gaDen = gaden;
                    RaisePropertyChanged("GaDen");
                }

                if (parameters.TryGetValue<DateTime>("ngaydi", out DateTime ngayDi))
                {
                    _ngayDi = ngayDi;
                    RaisePropertyChanged("NgayDiText");
                }

                if (parameters.TryGetValue<DateTime>("ngayve", out DateTime ngayVe))
                {
                    _ngayVe = ngayVe;
                    RaisePropertyChanged("NgayVeText");
                }

            }
            else
            {
                // Picks the current user's most recent search by NgayTimKiem. If the user has
                // cached routes from two searches, the later one wins and other users' entries are
                // ignored. Dates are not restored, and with no entry the stations are left as they
                // are.
                CungChangCache _cungchang = _commonDataService.getListCungChangCache()
                    .Where(x => x.UserName == Settings.Current.UserName)
                    .OrderByDescending(x => x.NgayTimKiem)
                    .FirstOrDefault();
                if(_cungchang != null)
                {
                    _gaDi = _cungchang.GaDi;
                    _gaDen = _cungchang.GaDen;
                    RaisePropertyChanged("GaDi");
                    RaisePropertyChanged("GaDen");
                }    
            }
            // TrySetResult is used because OnNavigatedTo runs on every navigation; a second call
            // just returns false where SetResult would throw.
            FinishLoadingForm.TrySetResult(true);
        }



        public override void Destroy()
        {
            // Only the notification handler is detached here, so a destroyed page no longer reacts
            // to notification taps.
            _eventAggregator.GetEvent<NotificationClickEvent>().Unsubscribe(onNotifyClick);
        }

        /// <summary>
        /// A tapped notification names the page to open (its notify_type); its item id, when it has
        /// one, goes along as "notify_item_id".
        /// </summary>
        async void onNotifyClick(BackGrndMsg msg)
        {
            // A tap can arrive before the form has loaded; the handler stays suspended until
            // OnNavigatedTo completes the source.
            await FinishLoadingForm.Task;
            // With no page name there is nothing to open, so the tap is dropped.
            if (string.IsNullOrEmpty(msg.Code))
                return;
            var parameters = new NavigationParameters();
            if (msg.Data != null)
                parameters.Add("notify_item_id", msg.Data);
            await NavigateAsync(msg.Code, parameters);
        }

        #region Bindings

        private DMGa _gaDi;
        public DMGa GaDi
        {
            get
            {
                return _gaDi;
            }
            set
            {
                SetProperty(ref _gaDi, value, () => RaisePropertyChanged("GaDi"));
            }
        }

        private DMGa _gaDen;
        public DMGa GaDen
        {
            get
            {
                return _gaDen;
            }
            set
            {
                SetProperty(ref _gaDen, value, () => RaisePropertyChanged("GaDen"));
            }
        }

        private DateTime? _ngayDi;

        public DateTime? NgayDi
        {
            get { return _ngayDi; }

            set
            {
                SetProperty(ref _ngayDi, value, () => RaisePropertyChanged("NgayDi"));
                // NgayDiText is derived from _ngayDi, so it has to be announced whenever the date
                // changes.
                RaisePropertyChanged("NgayDiText");
            }
        }

        private DateTime? _ngayVe;

        public DateTime? NgayVe
        {
            get { return _ngayVe; }

            set
            {
                SetProperty(ref _ngayVe, value, () => RaisePropertyChanged("NgayVe"));
                RaisePropertyChanged("NgayVeText");
            }
        }

        private bool _isKhuHoi;

        public bool IsKhuHoi
        {
            get { return _isKhuHoi; }

            set
            {
                SetProperty(ref _isKhuHoi, value, () => RaisePropertyChanged("IsKhuHoi"));
                // The return date text and the Opacity of the return section both depend on the
                // trip type.
                RaisePropertyChanged("NgayVeText");
                RaisePropertyChanged("Opacity");
            }
        }

        public string TitleBannerTranslate
        {
            get
            {
                return TranslateExtension.GetStringTransplated("Buy_train_ticket");
            }
        }

        public string GaDenTextTranslate
        {
            get
            {
                return TranslateExtension.GetStringTransplated("Station_to");
            }
        }

        public string GaDiTextTranslate
        {
            get
            {
                return TranslateExtension.GetStringTransplated("Station_from");
            }
        }

        public string NgayDiTextTranslate
        {
            get
            {
                return TranslateExtension.GetStringTransplated("Date_departure");
            }
        }

        public string NgayVeTextTranslate
        {
            get
            {
                return TranslateExtension.GetStringTransplated("Date_return");
            }
        }

        public string TimTauTextTranslate
        {
            get
            {
                return TranslateExtension.GetStringTransplated("Search_train");
            }
        }

        public string HoTroTextTranslate
        {
            get
            {
                return TranslateExtension.GetStringTransplated("Helper_support");
            }
        }

        public string MotChieuTextTranslate
        {
            get
            {
                return TranslateExtension.GetStringTransplated("One_way");
            }
        }


        public string KhuHoiTextTranslate
        {
            get
            {
                return TranslateExtension.GetStringTransplated("Round_trip");
            }
        }



        /// <summary>
        /// Dims the return-date area to half opacity when the trip is one-way.
        /// </summary>
        public float Opacity
        {
            get
            {
                if (_isKhuHoi)
                    return 1.0f;
                else
                    return 0.5f;
            }
        }

        /// <summary>
        /// Re-read on every access, so the earliest departure is the current moment, time of day
        /// included.
        /// </summary>
        public DateTime MinDateNgayDi
        {
            get
            {
                return DateTime.Now;
            }
        }

        /// <summary>
        /// A return cannot precede the departure, so a departure on the 10th makes the 10th the
        /// earliest return; before a departure is picked it falls back to now.
        /// </summary>
        public DateTime MinDateNgayVe
        {
            get
            {
                if (_ngayDi == null)
                    return DateTime.Now;
                else
                    return _ngayDi.Value;
            }
        }

        public string NgayDiText
        {
            get
            {
                // Day and month are padded to two digits, so the 5th of March shows as "05/03/"
                // followed by the year.
                if (_ngayDi != null)
                    return _ngayDi.Value.ToString("dd/MM/yyyy");
                return TranslateExtension.GetStringTransplated("Select_date_departure");
            }
        }

        public string NgayVeText
        {
            get
            {
                if (_ngayVe != null)
                    return _ngayVe.Value.ToString("dd/MM/yyyy");
                return TranslateExtension.GetStringTransplated("Select_date_return");
            }
        }

        /// <summary>
        /// Last navigation started by this view model; a null or completed task means no navigation
        /// is running.
        /// </summary>
        private Task task { get; set; }

        #endregion

        #region Command

        public DelegateCommand ChonKhuHoiCommand { get; private set; }



        private void OnChonKhuHoiCommandExecuted()
        {
            // Toggles the field directly, so it raises the same three notifications as the
            // IsKhuHoi setter.
            _isKhuHoi = !_isKhuHoi;
            RaisePropertyChanged("IsKhuHoi");
            RaisePropertyChanged("NgayVeText");
            RaisePropertyChanged("Opacity");
        }

        public DelegateCommand DoiGaCommand { get; private set; }

        private void OnDoiGaCommandExecuted()
        {
            // Swaps only when both stations are real; with a placeholder on either side the tap
            // does nothing.
            if(_gaDi.Id > 0 && _gaDen.Id > 0)
            {
                DMGa _temp = _gaDi;
                _gaDi = _gaDen;
                _gaDen = _temp;
                RaisePropertyChanged("GaDi");
                RaisePropertyChanged("GaDen");
            }
        }

        public DelegateCommand ChonNgayDiCommand { get; private set; }

        private void OnChonNgayDiCommandExecuted()
        {
            // The trip type is stored in Settings before opening the date page.
            Settings.IsKhuHoi = _isKhuHoi;

            NavigationParameters _params = new NavigationParameters();
            _params.Add("ngaydi", _ngayDi);
            _params.Add("ngayve", _ngayVe);
            // ischieudi true tells the date page this is the departure date; OnNavigatedTo reads
            // "ngaydi" and "ngayve" back on return.
            _params.Add("ischieudi", true);

            task = NavigateAsync("ThongTinNgay", _params);
        }

        public DelegateCommand ChonNgayVeCommand { get; private set; }

        private void OnChonNgayVeCommandExecuted()
        {
            Settings.IsKhuHoi = _isKhuHoi;
            NavigationParameters _params = new NavigationParameters();
            _params.Add("ngaydi", _ngayDi);
            _params.Add("ngayve", _ngayVe);
            // Same as the departure picker, except ischieudi is false for the return date.
            _params.Add("ischieudi", false);
            task = NavigateAsync("ThongTinNgay", _params);
        }

        public DelegateCommand<object> ChonGaCommand { get; private set; }

        private void OnChonGaCommandExecuted(object isChonGaDi)
        {
            // A second tap while a navigation is still running is ignored, so the station list
            // cannot open twice.
            if(task == null || (task != null && task.IsCompleted) )
            {
                NavigationParameters _params = new NavigationParameters();
                // The parameter is forwarded as given and tells the station list which end of the
                // route is being chosen. Both current stations go along as well.
                _params.Add("isGaDi", isChonGaDi);
                _params.Add("GaDi", _gaDi);
                _params.Add("GaDen", _gaDen);
                task = NavigateAsync("DanhSachGa", _params);
            }
        }

        public DelegateCommand TimKiemTauCommand { get; private set; }

        /// <summary>
        /// Checks run in order: both stations chosen, stations different, departure date set, then
        /// a return date that is not before departure when the trip is round-trip. The first
        /// failure shows an alert and stops.
        /// </summary>
        private async void OnTimKiemTauCommandExecuted()
        {
            TimKiemTauInput input;

            if ( (_gaDi.Id == 0 || _gaDen.Id == 0) )
            {
                // The alert and redirect happen only when no navigation is running; otherwise the
                // tap is silently dropped.
                if(task == null || (task != null && task.IsCompleted))
                {
                    await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"),
                    TranslateExtension.GetStringTransplated("You_need_to_select_the_departure_and_arrival_terminals_of_the_journey_please_choose_gas_station"),
                        TranslateExtension.GetStringTransplated("Agree"));
                    NavigationParameters _params = new NavigationParameters();
                    // Opens the list on the departure side if that station is missing, otherwise
                    // on the arrival side. For example, departure chosen and arrival at Id 0 gives
                    // false.
                    _params.Add("isGaDi", _gaDi.Id == 0);
                    _params.Add("GaDi", _gaDi);
                    _params.Add("GaDen", _gaDen);
                    
                    task = NavigateAsync("DanhSachGa", _params);
                    return;
                }
                return;
            }
            else if(_gaDi.Id == _gaDen.Id)
            {
                await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"),
                    TranslateExtension.GetStringTransplated("The_two_stations_cannot_overlap,_please_choose_again"),
                    TranslateExtension.GetStringTransplated("Agree"));
                NavigationParameters _params = new NavigationParameters();
                // Equal stations always reopen the list on the departure side, and unlike the
                // branch above, this one does not check the task field first.
                _params.Add("isGaDi", true);
                _params.Add("GaDi", _gaDi);
                _params.Add("GaDen", _gaDen);
                
                task = NavigateAsync("DanhSachGa", _params);
                return;
            }

            if (_ngayDi == null)
            {
                await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"),
                    TranslateExtension.GetStringTransplated("You_need_to_select_the_travel_date_of_the_itinerary"),
                    TranslateExtension.GetStringTransplated("Agree"));
                return;
            }

            if (_isKhuHoi)
            {
                if (_ngayVe == null)
                {
                    await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"),
                        TranslateExtension.GetStringTransplated("You_need_to_select_the_return_date_of_the_itinerary"),
                        TranslateExtension.GetStringTransplated("Agree"));
                    return;
                }

                // Settings.NgayVe is written before the order check, and the comparison reads it
                // back from Settings.
                Settings.NgayVe = _ngayVe;
                if (_ngayDi != null)
                {
                    if (Settings.NgayVe < _ngayDi.Value)
                    {
                        await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"),
                            TranslateExtension.GetStringTransplated("You_need_to_select_a_return_date_that_is_greater_than_the_departure_date_of_the_itinerary"),
                            TranslateExtension.GetStringTransplated("Agree"));
                        // Makes the return picker re-read its minimum, which is the current
                        // departure date.
                        RaisePropertyChanged("MinDateNgayVe");
                        return;
                    }
                }
            }

            Settings.IsKhuHoi = _isKhuHoi;
            // _ngayDi cannot be null here because the null case returned above.
            Settings.NgayDi = _ngayDi.Value;
            Settings.GaDi = _gaDi;
            Settings.GaDen = _gaDen;

            // Only the station codes and the departure date go into the search input; seat type
            // and booking code are left null.
            input = new TimKiemTauInput()
            {
                MaGaDi = _gaDi.MaGa,
                MaGaDen = _gaDen.MaGa,
                NgayDi = _ngayDi.Value,
                LoaiCho = null,
                BookingCode = null
            };

            // The search results page opens only when no navigation is running, and Settings have
            // already been updated either way.
            if (task == null || (task != null && task.IsCompleted))
            {
                NavigationParameters _params = new NavigationParameters();
                _params.Add("input", input);
                // Navigates through _navigationService directly, unlike the other commands here,
                // which use NavigateAsync.
                task = _navigationService.NavigateAsync("DanhSachTau", _params);
            }
        }

        public DelegateCommand ChonHuongDanHoTroCommand { get; private set; }

        private void OnChonHuongDanHoTroCommandExecuted()
        {
            NavigationParameters _params = new NavigationParameters();
            // Appends a fragment route to the configured website address and opens it in the web
            // view page with a translated title.
            _params.Add("url",Configuration.Website + "#/huongdan");
            _params.Add("tieude", TranslateExtension.GetStringTransplated("Helper"));
            task = NavigateAsync("WebViewDanhMuc", _params);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Announces every date-related property and Opacity so bound views refresh. Because the
        /// method is async void, callers cannot await it, and control returns to them at the delay.
        /// </summary>
        public async void RaiseChanged()
        {
            RaisePropertyChanged("NgayDi");
            RaisePropertyChanged("NgayVe");
            RaisePropertyChanged("NgayDiText");
            RaisePropertyChanged("NgayVeText");
            RaisePropertyChanged("Opacity");
            await Task.Delay(DelayForUIUpdate);
        }

        #endregion

        #region Private methods

        private void RefreshData()
        {
            // Same lookup as the non-back branch of OnNavigatedTo, but with no cached route the
            // stations are reset to fresh placeholders rather than left as they were.
            CungChangCache _cungchang = _commonDataService.getListCungChangCache()
                    .Where(x => x.UserName == Settings.Current.UserName)
                    .OrderByDescending(x => x.NgayTimKiem)
                    .FirstOrDefault();
            if(_cungchang != null)
            {
                _gaDi = _cungchang.GaDi;
                _gaDen = _cungchang.GaDen;
            }
            else
            {
                _gaDi = new DMGa() { TenGa = TranslateExtension.GetStringTransplated("Select_station_from") };
                _gaDen = new DMGa() { TenGa = TranslateExtension.GetStringTransplated("Select_station_to") };
            }

            // Raised in both branches, since the stations are always replaced.
            RaisePropertyChanged("GaDi");
            RaisePropertyChanged("GaDen");
        }
        #endregion
    }
}
