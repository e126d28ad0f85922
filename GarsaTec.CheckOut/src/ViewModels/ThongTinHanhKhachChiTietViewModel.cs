/*
 * Backs a page that edits one passenger's full name, ID number and passenger type, and lists the
 * current user's saved passengers so one can be copied in or deleted. OnNavigatedTo takes the
 * booking person, the passenger, the promotion input and the departure time from the navigation
 * parameters. It copies the passenger's fields into private working fields, which the page edits.
 * The type popup sends its changes back through two MessagingCenter messages, subscribed in the
 * constructor and removed in Destroy. OkCommand validates the working fields, writes them into the
 * passenger, updates tickets and promotion details when the type changed, and then navigates back.
 */
using GarsaTec.CheckOut.Services;
using GarsaTec.Common.Dto;
using GarsaTec.Common.Helpers;
using GarsaTec.Common.Models;
using GarsaTec.Common.Services;
using Infra.Common.Form.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Infra.Common.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using System.Threading.Tasks;
using GarsaTec.CheckOut.Controls.Popups;
using Rg.Plugins.Popup.Extensions;
using System.Collections.ObjectModel;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;

namespace GarsaTec.CheckOut.ViewModels
{
    public class ThongTinHanhKhachChiTietViewModel : BaseViewModel
    {
        #region Fields

        ICheckOutDataService _dataService;
        ICheckOutService _checkOutServices;
        ICommonDataService _commonDataServices;
        IPageDialogService _pageDialogService;        
        DateTime _ngayGioDiTau;
        BookingPerson _nguoiDatVe;
        PThuc _doiTuong;
        /// <summary>
        /// Id of the passenger being edited, written into the passenger on OK; selecting a saved
        /// entry replaces it with that entry's id.
        /// </summary>
        long _Id;
        /// <summary>
        /// Working copies of name and ID number; the passenger object itself is only changed in
        /// OnOkCommandExecuted.
        /// </summary>
        string _hoTen;
        string _soGiayTo;
        ObservableCollection<ThongTinHanhKhach> _danhSachHK;
        ThongTinHanhKhach _hanhKhach;        
        InputKhuyenMaiOnly _inputKhuyenMai;
        /// <summary>
        /// Delete mode flag toggled by TapChonXoaHKCommand; TextXoaHK derives its caption from it.
        /// </summary>
        bool _isChonXoa;
        #endregion
        IEventAggregator _eventAggregator { get; }

        public ThongTinHanhKhachChiTietViewModel(
             INavigationService navigationService,
            ICheckOutService checkOutServices,
            IPageDialogService pageDialogService,
            IEventAggregator eventAggregator,
            ICommonDataService commonDataServices,
            ICheckOutDataService dataService
            )
            : base(navigationService)
        {
            this._eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _checkOutServices = checkOutServices;
            this._commonDataServices = commonDataServices;
            this._dataService = dataService;

            GoBackCommand = new DelegateCommand(OnBackCommandExecuted);
            OkCommand = new DelegateCommand(OnOkCommandExecuted);
            ItemSelectedCommand = new DelegateCommand<object>(OnItemSelectedCommandExecuted);
            TapDoiTuongCommand = new DelegateCommand<object>(OnTapDoiTuongCommandExecuted);
            TapXoaHanhKhachCommand = new DelegateCommand<object>(OnTapXoaHanhKhachCommandExecuted);
            TapChonXoaHKCommand = new DelegateCommand(OnTapChonXoaHKCommandExecuted);
            _hanhKhach = new ThongTinHanhKhach();
            _nguoiDatVe = new BookingPerson();
            _inputKhuyenMai = new InputKhuyenMaiOnly();
            _doiTuong = new PThuc();
            _danhSachHK = new ObservableCollection<ThongTinHanhKhach>();
            // The cache is read once, at construction; DanhSachHK is a per-user subset of it
            // holding the same object references, so a delete must remove from both.
            _danhSachHKCache = _dataService.getListHanhKhachCache();
            _isChonXoa = false;
            _Id = 0;
            _ngayGioDiTau = new DateTime();


            // The type is replaced only when the popup's code differs, so picking the same type
            // again keeps the current instance. The three extra notifications are needed because
            // the enabled state, title and placeholder of the ID field are all computed from the
            // type's MaPT.
            MessagingCenter.Subscribe<DoiTuongPopup, PThuc>(this, "UpdateDoiTuong", (sender, doiTuong) =>
            {
                if (doiTuong != null)
                {
                    if (doiTuong.MaPT != _doiTuong.MaPT)
                    {
                        _doiTuong = doiTuong;
                        _doiTuong.IsSelected = true;
                        RaisePropertyChanged("DoiTuong");
                        RaisePropertyChanged("IsEnabledSoGiayTo");
                        RaisePropertyChanged("SoGiayToTitle");
                        RaisePropertyChanged("SoGiayToPlaceholder");
                    }
                }
            });

            // A null value is ignored, but an empty string is accepted and overwrites the ID
            // number.
            MessagingCenter.Subscribe<DoiTuongPopup, string>(this, "UpdateSoGiayTo", (sender, sogiayto) =>
            {
                if (sogiayto != null)
                {
                    _soGiayTo = sogiayto;
                    RaisePropertyChanged("SoGiayTo");
                    RaisePropertyChanged("IsEnabledSoGiayTo");
                }
            });
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Only a fresh navigation loads the data, so returning to this page from another page
            // keeps the user's unsaved edits.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                _nguoiDatVe = parameters.GetValue<BookingPerson>("nguoidatve");
                _hanhKhach = parameters.GetValue<ThongTinHanhKhach>("hanhkhach");
                _inputKhuyenMai = parameters.GetValue<InputKhuyenMaiOnly>("inputkhuyenmai");
                _ngayGioDiTau = parameters.GetValue<DateTime>("ngaygioditau");
                // The "hanhkhach" parameter must be present, because its fields are read right
                // away.
                _hoTen = _hanhKhach.HoTen;
                _soGiayTo = _hanhKhach.SoGiayTo;
                _Id = _hanhKhach.Id;
                // The type is looked up in the common type list by code instead of taking the
                // passenger's own instance, so the selection mark sits on the object the popup
                // lists. An unmatched code falls back to a new PThuc, and only a positive code is
                // marked selected.
                _doiTuong = _commonDataServices.getListDoiTuongKH().Where(x => x.MaPT == _hanhKhach.DoiTuong.MaPT).FirstOrDefault() ?? new PThuc();
                if (_doiTuong.MaPT > 0)
                    _doiTuong.IsSelected = true;

                try
                {
                    // If the cache is null, Where throws; the empty catch then leaves the empty
                    // collection created in the constructor, and the saved list stays hidden.
                    _danhSachHK = new ObservableCollection<ThongTinHanhKhach>(_danhSachHKCache.Where(x => x.UserName == Settings.Current.UserName));
                    // Select is used only for its side effects and is forced by ToList. It clears
                    // the highlight and type selection of every saved entry, so none starts out
                    // active.
                    _danhSachHK.Select(c => { c.IsActive = false; c.DoiTuong.IsSelected = false; c.RaisePropertyChange("BackGroundColor"); return c; }).ToList();
                }
                catch (Exception)
                {

                }

                // The fields above were set directly, bypassing the setters, so every bound
                // property has to be raised by hand.
                RaisePropertyChanged("DoiTuong");
                RaisePropertyChanged("HoTen");
                RaisePropertyChanged("SoGiayTo");
                RaisePropertyChanged("IsEnabledSoGiayTo");
                RaisePropertyChanged("DanhSachHK");
                RaisePropertyChanged("IsChonXoa");
                RaisePropertyChanged("TextXoaHK");
                RaisePropertyChanged("IsShowDanhSachHK");

            }
        }

        [Obsolete]
        public override void Destroy()
        {
            // A page that has gone must not take in a later type popup's messages.
            MessagingCenter.Unsubscribe<DoiTuongPopup, PThuc>(this, "UpdateDoiTuong");
            MessagingCenter.Unsubscribe<DoiTuongPopup, string>(this, "UpdateSoGiayTo");
        }

        /// <summary>
        /// Holds the latest popup push, so that a second tap cannot open another popup while one is
        /// still being pushed.
        /// </summary>
        private Task _task { get; set; }

        public BookingPerson NguoiDatVe
        {
            get { return _nguoiDatVe; }
            set { SetProperty(ref _nguoiDatVe, value, () => { RaisePropertyChanged("NguoiDatVe"); }); }
        }

        public PThuc DoiTuong
        {
            get { return _doiTuong; }
            set { SetProperty(ref _doiTuong, value, () => { RaisePropertyChanged("DoiTuong"); }); }
        }

        public long Id
        {
            get { return _Id; }
            set { SetProperty(ref _Id, value, () => { RaisePropertyChanged("HoTen"); }); }
        }

        public string HoTen
        {
            get { return _hoTen; }
            set { SetProperty(ref _hoTen, value, () => { RaisePropertyChanged("HoTen"); }); }
        }

        

        public string SoGiayTo
        {
            get { return _soGiayTo; }
            set { SetProperty(ref _soGiayTo, value, () => { RaisePropertyChanged("SoGiayTo"); }); }
        }
       private ObservableCollection<ThongTinHanhKhach> _danhSachHKCache { get; set; }
        public ObservableCollection<ThongTinHanhKhach> DanhSachHK
        {
            get { return _danhSachHK; }
            set { SetProperty(ref _danhSachHK, value, () => { RaisePropertyChanged("DanhSachHK"); }); }
        }
        public ThongTinHanhKhach HanhKhach
        {
            get { return _hanhKhach; }
            set { SetProperty(ref _hanhKhach, value, () => { RaisePropertyChanged("HanhKhach"); }); }
        }

        public InputKhuyenMaiOnly InputKhuyenMai
        {
            get { return _inputKhuyenMai; }
            set { SetProperty(ref _inputKhuyenMai, value, () => { RaisePropertyChanged("InputKhuyenMai"); }); }
        }

        /// <summary>
        /// For type codes 2 and 7 the ID field is disabled, and its title and placeholder switch to
        /// the date-of-birth texts. For those types the value therefore arrives through the
        /// UpdateSoGiayTo message.
        /// </summary>
        public bool IsEnabledSoGiayTo
        {
            get
            {
                if(_doiTuong.MaPT == 2 || _doiTuong.MaPT == 7)
                {
                    return false;
                }
                return true;
            }
            
        }

        public bool IsChonXoa
        {
            get { return _isChonXoa; }
            set { SetProperty(ref _isChonXoa, value, () => { RaisePropertyChanged("IsChonXoa"); }); }
        }
        /// <summary>
        /// Computed with no setter, so OnTapChonXoaHKCommandExecuted must raise it after toggling.
        /// </summary>
        public string TextXoaHK
        {
            get
            {
                if (_isChonXoa)
                {
                    return TranslateExtension.GetStringTransplated("Rollback_delete");
                }
                return TranslateExtension.GetStringTransplated("Delete");
            }
        }

        /// <summary>
        /// False when the list is null or empty, e.g. after every saved entry has been deleted.
        /// </summary>
        public bool IsShowDanhSachHK
        {
            get
            {
                if (_danhSachHK != null)
                {
                    if (_danhSachHK.Count > 0)
                        return true;
                    return false;
                }
                return false;
            }
        }

        /// <summary>
        /// A null type falls back to the ID number texts, the same as any code other than 2 or 7.
        /// </summary>
        public string SoGiayToTitle
        {
            get
            {
                if(_doiTuong != null)
                {
                    if (_doiTuong.MaPT == 2 || _doiTuong.MaPT == 7)
                    {
                        return TranslateExtension.GetStringTransplated("Date_of_birth");
                    }
                    else
                    {
                        return TranslateExtension.GetStringTransplated("Passport_number");
                    }
                }
                return TranslateExtension.GetStringTransplated("Passport_number");
            }
        }

        public string SoGiayToPlaceholder
        {
            get
            {
                if (_doiTuong != null)
                {
                    if (_doiTuong.MaPT == 2 || _doiTuong.MaPT == 7)
                    {
                        return TranslateExtension.GetStringTransplated("Select_date_of_birth");
                    }
                    else
                    {
                        return TranslateExtension.GetStringTransplated("Enter_passport_number");
                    }
                }
                return TranslateExtension.GetStringTransplated("Enter_passport_number");
            }
        }

        #region Command  Action

        public DelegateCommand GoBackCommand { get; }
        private async void OnBackCommandExecuted()
        {
            await _navigationService.GoBackAsync();
        }

        public DelegateCommand<object> TapDoiTuongCommand { get; }
        private void OnTapDoiTuongCommandExecuted(object item)
        {
            // A new popup is pushed only when no push has started yet or the previous one has
            // completed.
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                // The popup receives the current type instance and the departure time.
                _task = PopupNavigation.PushAsync(new DoiTuongPopup(_doiTuong, _ngayGioDiTau, _pageDialogService, _commonDataServices));
            }
        }

        public DelegateCommand<object> ItemSelectedCommand { get; }
        /// <summary>
        /// Tapping the entry that is already active does nothing. Otherwise this method moves the
        /// highlight and the type selection to the tapped entry and copies its name, ID number and
        /// id into the working fields.
        /// </summary>
        public void OnItemSelectedCommandExecuted(object item)
        {
            ThongTinHanhKhach hk = item as ThongTinHanhKhach;
            if (!hk.IsActive)
            {
                // Select plus ToList is used only for the side effect of clearing the previously
                // active entry's highlight.
                _danhSachHK.Where(x => x.IsActive).Select(c => { c.IsActive = false; c.RaisePropertyChange("BackGroundColor"); ; return c; }).ToList();
                hk.IsActive = true;

                hk.DoiTuong.IsSelected = true;
                // The old type instance is deselected here, before _doiTuong is replaced below, so
                // its icon stops showing as selected.
                _doiTuong.IsSelected = false;
                _doiTuong.RaisePropertyChange("IsSelected");
                _doiTuong.RaisePropertyChange("Icon");
                hk.DoiTuong.RaisePropertyChange("IsSelected");
                hk.DoiTuong.RaisePropertyChange("Icon");
                hk.RaisePropertyChange("BackGroundColor");


                _hoTen = hk.HoTen;
                _soGiayTo = hk.SoGiayTo;
                _doiTuong = _commonDataServices.getListDoiTuongKH().Where(x => x.MaPT == hk.DoiTuong.MaPT).FirstOrDefault() ?? new PThuc();
                // The shared-list type now current is the one the type popup shows as selected.
                if (_doiTuong.MaPT > 0)
                    _doiTuong.IsSelected = true;
                // With the copied id, OK overwrites the edited passenger's Id with the id of the
                // saved entry.
                _Id = hk.Id;

                RaisePropertyChanged("HanhKhach");
                RaisePropertyChanged("DoiTuong");
                RaisePropertyChanged("HoTen");
                RaisePropertyChanged("SoGiayTo");
            }
        }

        public DelegateCommand<object> TapXoaHanhKhachCommand { get; }
        public async void OnTapXoaHanhKhachCommandExecuted(object item)
        {
            // Nothing is deleted unless the user answers yes.
            bool answer = await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"), TranslateExtension.GetStringTransplated("Are_you_sure_you_want_to_delete_this_passenger_information"), TranslateExtension.GetStringTransplated("Yes"), TranslateExtension.GetStringTransplated("No"));
            if (answer)
            {
                ThongTinHanhKhach hk = item as ThongTinHanhKhach;
                // The server delete only runs for a logged-in user and a positive id; local
                // removal below happens either way.
                if (!string.IsNullOrEmpty(Settings.Current.UserName))
                {
                    if(hk.Id > 0)
                    await _checkOutServices.DeleteThongTinNguoiDiTauByIDAsync(new ThongTinNguoiDiTauItem() { Id = hk.Id });
                }

                _danhSachHK.Remove(hk);
                // Removal from the cache works by reference, because the filtered list holds the
                // same objects as the cache.
                _danhSachHKCache.Remove(hk);

                RaisePropertyChanged("DanhSachHK");
                RaisePropertyChanged("IsShowDanhSachHK");

            }

        }

        public DelegateCommand TapChonXoaHKCommand { get; }
        public void OnTapChonXoaHKCommandExecuted()
        {
            // The setter raises IsChonXoa; the caption is computed, so it is raised separately
            // below.
            IsChonXoa = !IsChonXoa;
            RaisePropertyChanged("TextXoaHK");
        }

        public DelegateCommand OkCommand { get; }
        /// <summary>
        /// Checks run in order and stop at the first failure: a non-blank name, then at least two
        /// words, then a non-blank ID number. Only after all three pass is the passenger changed.
        /// </summary>
        private async void OnOkCommandExecuted()
        {
            if (string.IsNullOrEmpty(_hoTen) || (!string.IsNullOrEmpty(_hoTen) && _hoTen.Trim().Length == 0))
            {
                await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"), TranslateExtension.GetStringTransplated("You_need_to_fill_in_the_full_name_of_the_buyer_with_the_same_ID_card"), TranslateExtension.GetStringTransplated("Close"));
                return;
            }

            //Kiểm tra tên có 2 từ trở lên hay không
            _hoTen = _hoTen.Trim();
            // Splits on single spaces: "A B" gives 2 parts and passes, "A" gives 1 and is
            // rejected. "A  B" with a double space gives 3, because the empty middle entry is
            // counted.
            if (_hoTen.Split(' ').Count() < 2)
            {
                await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"), TranslateExtension.GetStringTransplated("Full_name_must_contain_2_words_or_more_Check_the_information"), TranslateExtension.GetStringTransplated("Close"));
                return;
            }

            if (string.IsNullOrEmpty(_soGiayTo) || (!string.IsNullOrEmpty(_soGiayTo) && _soGiayTo.Trim().Length == 0))
            {
                await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"), TranslateExtension.GetStringTransplated("Please_enter_buyer_information"), TranslateExtension.GetStringTransplated("Close"));
                return;
            }

            // The working values are written into the passenger object received in OnNavigatedTo,
            // with the name and ID number trimmed.
            _hanhKhach.UserName = Settings.Current.UserName;
            _hanhKhach.Id = _Id;
            _hanhKhach.HoTen = _hoTen.Trim();
            _hanhKhach.SoGiayTo = _soGiayTo.Trim();
            // Tickets and promotion details are only touched when the type code actually changed.
            if (_hanhKhach.DoiTuong.MaPT != _doiTuong.MaPT)
            {
                _hanhKhach.DoiTuong = _doiTuong;
                if(_hanhKhach.VeChieuDi != null)
                {
                    _hanhKhach.VeChieuDi.LoaiKhach = _doiTuong;
                }
                if(_hanhKhach.VeChieuVe != null)
                {
                    _hanhKhach.VeChieuVe.LoaiKhach = _doiTuong;
                }
                // Each promotion detail whose ticket matches the outbound or the return ticket
                // gets the new type code.
                foreach (var v in _inputKhuyenMai.ListInputKhuyenMaiVeDetail)
                {
                    if ((_hanhKhach.VeChieuDi != null && _hanhKhach.VeChieuDi.TicketId == v.TicketID) || (_hanhKhach.VeChieuVe != null && _hanhKhach.VeChieuVe.TicketId == v.TicketID))
                    {
                        v.MaPT = _doiTuong.MaPT;
                    }
                }


                // Awaited before navigating back, so the service has handled the updated promotion
                // input first. Its result is not used here.
                await _checkOutServices.GetKhuyenMaiOnlyAsync(_inputKhuyenMai);
            }

            // Raised so that views bound to the passenger and to its type refresh after the direct
            // field writes.
            _hanhKhach.DoiTuong.RaiseObjChange();
            _hanhKhach.RaiseObjChange();

            base.HidenKeyboard();
            // The "frompage" value tells the previous page that it is returning from this detail
            // page.
            NavigationParameters parameters = new NavigationParameters { { "frompage", "hanhkhachchitiet" } };
            await _navigationService.GoBackAsync(parameters);
        }
        #endregion
    }
}
