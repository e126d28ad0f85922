/*
 * Backs a station-picking page that fills either the departure or the destination station, using
 * the departure/destination flag, the two current stations and the station-list fields shared by
 * the methods below. On navigation it reads which side is active and both current stations, loads
 * up to five recent routes for the signed-in user and builds an ordered station list. Typed text
 * filters that list, and picking a station either returns both stations to the previous page or
 * switches to the other side. The "gadi"/"gaden" messages tell the view which side is active, and
 * RaiseChanged refreshes the bindings after fields are set directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Infra.Common.Form.Helpers;
using Infra.Common.ViewModels;
using GarsaTec.Common.Helpers;
using GarsaTec.Common.Models;
using GarsaTec.Common.Services;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

namespace GarsaTec.TimVe.ViewModels
{
    public class DanhSachGaPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Supplies the station list used by SapXepDSGa and the route cache read in OnNavigatedTo.
        /// </summary>
        ICommonDataService _commonDataServices;
        public DanhSachGaPageViewModel(INavigationService navigationService, ICommonDataService commonDataServices) : base(navigationService)
        {
            _commonDataServices = commonDataServices;
            GoBackCommand = new DelegateCommand(OnBackCommandExecuted);
            ActiveGaDiCommand = new DelegateCommand(OnActiveGaDiCommandExecuted);
            ActiveGaDenCommand = new DelegateCommand(OnActiveGaDenCommandExecuted);
            TextChangedGaDiCommand = new DelegateCommand(OnTextChangedGaDiCommandExecuted);
            TextChangedGaDenCommand = new DelegateCommand(OnTextChangedGaDenCommandExecuted);
            // The parameterized commands receive the tapped item or field name from the view.
            ItemSelectedGaCommand = new DelegateCommand<object>(OnItemSelectedGaCommandExecuted);
            TapGaTextCommand = new DelegateCommand<object>(OnTapGaTextCommandExecuted);
            TapCungChangCommand = new DelegateCommand<object>(OnTapCungChangCommandExecuted);
            DanhSachGaBak = new ObservableCollection<DMGa>();
            _danhSachGa = new ObservableCollection<DMGa>();
            _danhSachCungChang = new ObservableCollection<CungChangCache>();
            _isGaDi = true;
            _gaDiText = "";
            _gaDenText = "";
            // Priority station codes, where each code's index is its intended position at the head
            // of DanhSachGaBak. Station codes are upper-cased before they are compared with these,
            // so entries must be upper case.
            _dsGaSapXep = new List<string>(new string[] { "HNO", "SGO", "DNA", "NTR", "HUE", "VIN", "QNG", "THA", "HPH", "LCA", "DTR", "THO" });
            
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            _isGaDi = parameters.GetValue<bool>("isGaDi");
            _gaDi = parameters.GetValue<DMGa>("GaDi");
            _gaDen = parameters.GetValue<DMGa>("GaDen");
            // An Id of 0 marks a side with no station chosen yet, so the received object's TenGa
            // is overwritten with the localized prompt.
            if(_gaDi != null && _gaDi.Id == 0)
            {
                _gaDi.TenGa = TranslateExtension.GetStringTransplated("Select_station_from");
                RaisePropertyChanged("GaDi");
            }
            if (_gaDen != null && _gaDen.Id == 0)
            {
                _gaDen.TenGa = TranslateExtension.GetStringTransplated("Select_station_to");
                RaisePropertyChanged("GaDen");
            }
            // Keeps only the current user's routes, newest NgayTimKiem first, at most five. It is
            // assigned to the field, so the RaiseChanged call below is what notifies the view.
            _danhSachCungChang = new ObservableCollection<CungChangCache>(_commonDataServices.getListCungChangCache().Where(x => x.UserName == Settings.Current.UserName).OrderByDescending(x => x.NgayTimKiem).Take(5)) ;
            SapXepDSGa();
            RaiseChanged();

            // Tells the view which entry field is active.
            if (_isGaDi)
            {
                MessagingCenter.Send<DanhSachGaPageViewModel, string>(this, "gadi", null);
            }
            else MessagingCenter.Send<DanhSachGaPageViewModel, string>(this, "gaden", null);
        }

        #region Properties
        /// <summary>
        /// The page title follows whichever side is active.
        /// </summary>
        public string TieuDe
        {
            get { 
                if(_isGaDi)
                    return TranslateExtension.GetStringTransplated("Select_station_from");
                else return TranslateExtension.GetStringTransplated("Select_station_to");
            }
        }

        public string TenGaDiText
        {
            get
            {
                // A null station and an Id of 0 both show the prompt text instead of a station
                // name.
                if ((_gaDi == null) || (_gaDi != null && _gaDi.Id == 0))
                    return TranslateExtension.GetStringTransplated("Select_station_from");
                else return _gaDi.TenGa;
            }
        }
        public string TenGaDenText
        {
            get
            {
                if ((_gaDen == null) || (_gaDen != null && _gaDen.Id == 0))
                    return TranslateExtension.GetStringTransplated("Select_station_to");
                else return _gaDen.TenGa;
            }
        }
        List<string> _dsGaSapXep { get; set; }

        /// <summary>
        /// When true, selection, tap and filter logic act on the departure side. Most methods
        /// assign this field directly and then call RaiseChanged rather than going through the
        /// setter.
        /// </summary>
        bool _isGaDi;
        public bool IsGaDi
        {
            get { return _isGaDi; }
            set { SetProperty(ref _isGaDi, value, () => {
                RaisePropertyChanged(nameof(IsGaDi));                              
                }); }
        }
        /// <summary>
        /// Has no backing field and is only the inverse of the flag, so it is refreshed through
        /// RaiseChanged.
        /// </summary>
        public bool IsGaDen
        {
            get { return !_isGaDi; }
        }

        DMGa _gaDi;
        public DMGa GaDi
        {
            get { return _gaDi; }
            set { SetProperty(ref _gaDi, value, () => {
                    RaisePropertyChanged(nameof(GaDi));
                }); }
        }

        DMGa _gaDen;
        public DMGa GaDen
        {
            get { return _gaDen; }
            set
            {
                SetProperty(ref _gaDen, value, () => {
                    RaisePropertyChanged(nameof(GaDen));
                });
            }
        }

        ObservableCollection<DMGa> _danhSachGa;
        public ObservableCollection<DMGa> DanhSachGa
        {
            get { return _danhSachGa; }
            set
            {
                SetProperty(ref _danhSachGa, value, () => {
                    RaisePropertyChanged(nameof(DanhSachGa));
                });
            }
        }

        /// <summary>
        /// The full ordered station list, built by SapXepDSGa. It serves as the source that the
        /// text filters and resets copy from into DanhSachGa.
        /// </summary>
        public ObservableCollection<DMGa> DanhSachGaBak { get;  }

        string _gaDenText;
        public string GaDenText
        {
            get { return _gaDenText; }
            set
            {
                SetProperty(ref _gaDenText, value, () => {
                    RaisePropertyChanged(nameof(GaDenText));
                });
            }
        }

        string _gaDiText;
        public string GaDiText
        {
            get { return _gaDiText; }
            set
            {
                SetProperty(ref _gaDiText, value, () => {
                    RaisePropertyChanged(nameof(GaDiText));
                });
            }
        }

        ObservableCollection<CungChangCache> _danhSachCungChang;
        public ObservableCollection<CungChangCache> DanhSachCungChang
        {
            get { return _danhSachCungChang; }
            set
            {
                SetProperty(ref _danhSachCungChang, value, () => {
                    RaisePropertyChanged(nameof(DanhSachCungChang));
                });
            }
        }

        /// <summary>
        /// Shows the recent-routes section only when at least one cached route was loaded.
        /// </summary>
        public bool IsShowCungChang {
            get {
                if(_danhSachCungChang.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }
        #endregion
        #region Command




        public DelegateCommand GoBackCommand { get; }
        /// <summary>
        /// Restores the prompt text on unchosen stations, then goes back without return parameters.
        /// </summary>
        private async void OnBackCommandExecuted()
        {
            if (_gaDi.Id == 0)
            {
                _gaDi.TenGa = TranslateExtension.GetStringTransplated("Select_station_from");
            }
            if (_gaDen.Id == 0)
            {
                _gaDen.TenGa = TranslateExtension.GetStringTransplated("Select_station_to");
            }
            await _navigationService.GoBackAsync();

        }

        public DelegateCommand TextChangedGaDiCommand { get; }
        private void OnTextChangedGaDiCommandExecuted()
        {
            // Case-insensitive substring match on name, SKeys or code. For example, "hu" keeps any
            // station where one of those contains "hu". An empty text matches every station. The
            // result replaces the collection, so the change must be raised by hand.
            var dsGa = DanhSachGaBak.Where(x => x.TenGa.ToLower().Contains(_gaDiText.ToLower())
                                       || x.SKeys.ToLower().Contains(_gaDiText.ToLower())
                                       || x.MaGa.ToLower().Contains(_gaDiText.ToLower()));
            _danhSachGa = new ObservableCollection<DMGa>(dsGa);
            RaisePropertyChanged(nameof(DanhSachGa));
        }

        public DelegateCommand TextChangedGaDenCommand { get; }
        private void OnTextChangedGaDenCommandExecuted()
        {
            // Same filter as the departure side, driven by the destination text.
            var dsGa = DanhSachGaBak.Where(x => x.TenGa.ToLower().Contains(_gaDenText.ToLower())
                                       || x.SKeys.ToLower().Contains(_gaDenText.ToLower())
                                       || x.MaGa.ToLower().Contains(_gaDenText.ToLower()));
            _danhSachGa = new ObservableCollection<DMGa>(dsGa);
            RaisePropertyChanged(nameof(DanhSachGa));
        }

        public DelegateCommand<object> ItemSelectedGaCommand { get; }
        async public void OnItemSelectedGaCommandExecuted(object item)
        {
            var ga = item as DMGa;
            // The picked station is stored on whichever side is active.
            if (_isGaDi)
            {
                _gaDi = ga;
            }
            else _gaDen = ga;

            // Once both sides hold a real station (Id above 0), both are returned to the previous
            // page and the keyboard is hidden.
            if (_gaDi.Id > 0 && _gaDen.Id > 0)
            {
                var returnParams = new NavigationParameters();
                returnParams.Add("GaDi", _gaDi);
                returnParams.Add("GaDen", _gaDen);                
                await _navigationService.GoBackAsync(returnParams);
                HidenKeyboard();
            }
            else
            {
                // Otherwise the active side flips and the station just chosen is hidden from the
                // list for the other side. For example, picking HNO as departure with no
                // destination flips to destination, sends "gaden" and sets HNO's IsShow to false.
                _isGaDi = !_isGaDi;                
                if (_isGaDi)
                {
                    MessagingCenter.Send<DanhSachGaPageViewModel, string>(this, "gadi", null);
                    // ToList forces the Select to run; the lambda sets IsShow and raises the
                    // item's change.
                    _danhSachGa.Where(x => x.MaGa == _gaDen.MaGa).Select(c => { c.IsShow = false; c.RaiseObjChange(); return c; }).ToList();
                }
                else
                {
                    MessagingCenter.Send<DanhSachGaPageViewModel, string>(this, "gaden", null);
                    _danhSachGa.Where(x => x.MaGa == _gaDi.MaGa).Select(c => { c.IsShow = false; c.RaiseObjChange(); return c; }).ToList();
                }
                // Clears any filter by copying the full list again; the entries are the same DMGa
                // objects, so the IsShow change carries over.
                _danhSachGa = new ObservableCollection<DMGa>(DanhSachGaBak);
                RaiseChanged();

            }
        }

        public DelegateCommand ActiveGaDiCommand { get; }

        public void OnActiveGaDiCommandExecuted()
        {
            // Only switches the active side; the station list is left as it is.
            _isGaDi = true;
            RaiseChanged();

        }

        public DelegateCommand ActiveGaDenCommand { get; }

        public void OnActiveGaDenCommandExecuted()
        {
            _isGaDi = false;
            RaiseChanged();
        }

        public DelegateCommand<object> TapGaTextCommand { get; }
        public void OnTapGaTextCommandExecuted(object field)
        {
            // "gadi" selects the departure side and any other value, including null, selects
            // destination. The station currently chosen on that side is made visible again so it
            // can be picked.
            if ((field as string) == "gadi")
            {
                _isGaDi = true;
                _danhSachGa.Where(x => x.MaGa == _gaDi.MaGa).Select(c => { c.IsShow = true; c.RaiseObjChange(); return c; }).ToList();

            }
            else
            {
                _isGaDi = false;
                _danhSachGa.Where(x => x.MaGa == _gaDen.MaGa).Select(c => { c.IsShow = true; c.RaiseObjChange(); return c; }).ToList();
            }
            RaiseChanged();
        }

        public DelegateCommand<object> TapCungChangCommand { get; }

        async public void OnTapCungChangCommandExecuted(object obj)
        {
            // Anything that is not a CungChangCache is ignored, and RaiseChanged still runs below.
            var cungChang = obj as CungChangCache;
            if (cungChang != null)
            {
                var returnParams = new NavigationParameters();
                // The cached route's stations are returned as stored, without the Id check used
                // for manual picks.
                returnParams.Add("GaDi", cungChang.GaDi);
                returnParams.Add("GaDen", cungChang.GaDen);
                await _navigationService.GoBackAsync(returnParams);
                HidenKeyboard();
            }
            RaiseChanged();
        }

        #endregion

        /// <summary>
        /// The first loop places each priority code found in the station list at index Math.Min(i,
        /// count), so the order holds when codes are missing. For example, with an empty list and
        /// HNO absent, SGO (i = 1) goes to index 0. The second loop appends every other station
        /// sorted by MaGa. Every added station has IsShow set to true.
        /// </summary>
        public void SapXepDSGa()
        {
            for (int i = 0; i < _dsGaSapXep.Count; i++)
            {
                var ga = _commonDataServices.getListGaBacNam().Where(x => x.MaGa.ToUpper() == _dsGaSapXep[i]).FirstOrDefault();

                if (ga != null)
                {
                    if (!ga.IsShow)
                    {
                        ga.IsShow = true;
                    }
                    DanhSachGaBak.Insert(Math.Min(i, DanhSachGaBak.Count), ga);
                }
            }
            foreach (var item in _commonDataServices.getListGaBacNam().OrderBy(x => x.MaGa))
            {
                if (!_dsGaSapXep.Contains(item.MaGa.ToUpper()))
                {
                    if (!item.IsShow)
                    {
                        item.IsShow = true;
                    }
                    DanhSachGaBak.Add(item);
                }
            }
            // Publishes the full ordered list as the initial unfiltered view.
            _danhSachGa = new ObservableCollection<DMGa>(DanhSachGaBak);
            RaisePropertyChanged(nameof(DanhSachGa));
        }

        /// <summary>
        /// Raises change for every bound property, since commands update fields directly instead of
        /// through setters.
        /// </summary>
        public void RaiseChanged()
        {
            RaisePropertyChanged(nameof(TieuDe));
            RaisePropertyChanged(nameof(IsGaDi));
            RaisePropertyChanged(nameof(IsGaDen));
            RaisePropertyChanged(nameof(GaDi));
            RaisePropertyChanged(nameof(GaDen));
            RaisePropertyChanged(nameof(GaDiText));
            RaisePropertyChanged(nameof(GaDenText));
            RaisePropertyChanged(nameof(TenGaDiText));
            RaisePropertyChanged(nameof(TenGaDenText));
            RaisePropertyChanged(nameof(DanhSachGa));
            RaisePropertyChanged(nameof(IsShowCungChang));
            RaisePropertyChanged(nameof(DanhSachCungChang));
        }


    }
}
