/*
 * Lets the user fill in, or pick from a saved list, the invoice details (company, tax code,
 * address, buyer name) for a booking person, then writes them back on confirmation. OnNavigatedTo
 * takes the booking person from the navigation parameters and copies its invoice fields into the
 * bound fields. It also rebuilds the visible list from the data service's invoice cache, keeping
 * only entries whose UserName matches the current setting. Picking an entry fills company, tax
 * code and address from it, and the delete command removes an entry from the server when possible
 * and from both lists. OkCommand validates the fields, copies them onto the booking person and
 * navigates back.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using Prism.AppModel;
using Plugin.Multilingual;
using Infra.Common.ViewModels;
using Infra.Common.Form.Helpers;
using GarsaTec.CheckOut.Services;
using GarsaTec.Common.Models;
using GarsaTec.Common.Dto;
using GarsaTec.Common.Helpers;

namespace GarsaTec.CheckOut.ViewModels
{
    public class ThongTinHoaDonChiTietViewModel : BaseViewModel
    {
        IPageDialogService _pageDialogService;
        ICheckOutDataService _dataService;
        ICheckOutService _checkOutService;

        /// <summary>
        /// Invoice entries held by the data service and fetched once in the constructor. The
        /// visible list is rebuilt from it on every visit, and deletions are applied to it as well
        /// so they last across visits.
        /// </summary>
        ObservableCollection<ThongTinHoaDon> _danhSachHDCache;
        /// <summary>
        /// The current user's subset of the cache, shown as the selectable list.
        /// </summary>
        ObservableCollection<ThongTinHoaDon> _danhSachHD;
        string _congTy;
        string _maSoThue;
        string _diaChi;
        string _nguoiMua;
        BookingPerson _nguoiDatVe;
        /// <summary>
        /// Toggled by TapChonXoaHoaDonCommand; TextXoaHD reads it to choose its label.
        /// </summary>
        bool _isChonXoa;

        public ThongTinHoaDonChiTietViewModel(
           INavigationService navigationService,
            IPageDialogService pageDialogService,
            ICheckOutDataService dataService,
            ICheckOutService checkOutService
            )
            : base(navigationService)
        {
            _pageDialogService = pageDialogService;
            _dataService = dataService;
            _checkOutService = checkOutService;

            GoBackCommand = new DelegateCommand(OnBackCommandExecuted);
            OkCommand = new DelegateCommand(OnOkCommandExecuted);
            TapXoaHoaDonCommand = new DelegateCommand<object>(OnTapXoaHoaDonCommandExecuted);
            TapChonXoaHoaDonCommand = new DelegateCommand(OnTapChonXoaHoaDonCommandExecuted);
            ItemSelectedCommand = new DelegateCommand<object>(OnItemSelectedCommandExecuted);

            _nguoiDatVe = new BookingPerson();
            _danhSachHD = new ObservableCollection<ThongTinHoaDon>();
            // Fetched once per view-model instance, so each visit filters this same collection and
            // each delete edits it.
            _danhSachHDCache = _dataService.getListHoaDonCache();

            _isChonXoa = false;

        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // When this yields null, the four invoice fields keep whatever values they already
            // held.
            _nguoiDatVe = parameters.GetValue<BookingPerson>("nguoidatve");
            if (_nguoiDatVe != null)
            {
                _congTy = _nguoiDatVe.CongTy;
                _maSoThue = _nguoiDatVe.MST;
                _diaChi = _nguoiDatVe.DiaChi;
                _nguoiMua = _nguoiDatVe.NguoiMua;
            }

            // Example: a cache with two entries for user A and one for user B shows two rows while
            // A is signed in.
            _danhSachHD = new ObservableCollection<ThongTinHoaDon>(_danhSachHDCache.Where(x => x.UserName == Settings.Current.UserName));

            // Select is lazy, so the trailing ToList is what makes it run. It clears each row's
            // IsActive and refreshes its background, so no row starts highlighted.
            _danhSachHD.Select(c =>
            {
                c.IsActive = false;
                c.RaisePropertyChange("BackGroundColor");
                return c;
            }).ToList();

            // The fields above were assigned directly, bypassing the setters, so every dependent
            // binding is notified here. IsShowDanhSachHD and TextXoaHD have no setters and refresh
            // only through calls like these.
            RaisePropertyChanged("IsShowDanhSachHD");
            RaisePropertyChanged("DanhSachHD");
            RaisePropertyChanged("IsChonXoa");
            RaisePropertyChanged("TextXoaHD");

            RaisePropertyChanged("MaSoThue");
            RaisePropertyChanged("DiaChi");
            RaisePropertyChanged("CongTy");
            RaisePropertyChanged("NguoiMua");
            RaisePropertyChanged("NguoiDatVe");
        }


        #region Binding

        public ObservableCollection<ThongTinHoaDon> DanhSachHD
        {
            get { return _danhSachHD; }
            set { SetProperty(ref _danhSachHD, value, () => RaisePropertyChanged("DanhSachHD")); }
        }

        public string CongTy
        {
            get { return _congTy; }
            set { SetProperty(ref _congTy, value, () => RaisePropertyChanged("CongTy")); }
        }

        public string MaSoThue
        {
            get { return _maSoThue; }
            set { SetProperty(ref _maSoThue, value, () => RaisePropertyChanged("MaSoThue")); }
        }

        public string DiaChi
        {
            get { return _diaChi; }
            set { SetProperty(ref _diaChi, value, () => RaisePropertyChanged("DiaChi")); }
        }

        public string NguoiMua
        {
            get { return _nguoiMua; }
            set { SetProperty(ref _nguoiMua, value, () => RaisePropertyChanged("NguoiMua")); }
        }

        public BookingPerson NguoiDatVe
        {
            get { return _nguoiDatVe; }
            set { SetProperty(ref _nguoiDatVe, value, () => RaisePropertyChanged("NguoiDatVe")); }
        }

        /// <summary>
        /// Computed from the list count with no backing field, so code that changes the list must
        /// raise this property itself, as the delete handler does.
        /// </summary>
        public bool IsShowDanhSachHD
        {
            get
            {
                if (_danhSachHD != null && _danhSachHD.Count > 0)
                    return true;
                return false;
            }

        }

        public bool IsChonXoa
        {
            get { return _isChonXoa; }
            set { SetProperty(ref _isChonXoa, value, () => RaisePropertyChanged("IsChonXoa")); }
        }

        /// <summary>
        /// Label for the delete-mode toggle. It sends no notification of its own, so the toggle
        /// handler raises it after flipping IsChonXoa.
        /// </summary>
        public string TextXoaHD
        {
            get
            {
                if (_isChonXoa)
                    return TranslateExtension.GetStringTransplated("Rollback_delete");
                else
                    return TranslateExtension.GetStringTransplated("Delete");
            }
        }
        #endregion

        #region Actions

        public DelegateCommand GoBackCommand { get; }
        private async void OnBackCommandExecuted()
        {
            // Sends the same frompage value as the OK path, so the previous page gets identical
            // parameters whether or not the edit was confirmed.
            var p = new NavigationParameters();
            p.Add("frompage", "hoadonchitiet");
            await this._navigationService.GoBackAsync(p);
        }

        public DelegateCommand OkCommand { get; }
        private async void OnOkCommandExecuted()
        {
            // Company name and address are required. The tax code is optional, but when given it
            // must pass Utils.KiemTraMaSoThue.
            if (string.IsNullOrEmpty(_congTy) || string.IsNullOrEmpty(_diaChi))
            {
                await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"), TranslateExtension.GetStringTransplated("Company_name_and_address_cannot_be_left_blank"), TranslateExtension.GetStringTransplated("Close"));
                return;
            }

            if (!string.IsNullOrEmpty(_maSoThue))
            {
                if (!Utils.KiemTraMaSoThue(_maSoThue))
                {
                    await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"), TranslateExtension.GetStringTransplated("The_tax_code_entered_is_incorrect_format"), TranslateExtension.GetStringTransplated("Close"));
                    return;
                }
            }

            // Values reach the booking person only after all checks pass. NguoiMua is copied too,
            // though it is never validated, and RaiseObjChange lets bindings on that object
            // refresh.
            _nguoiDatVe.CongTy = _congTy;
            _nguoiDatVe.MST = _maSoThue;
            _nguoiDatVe.DiaChi = _diaChi;
            _nguoiDatVe.NguoiMua = _nguoiMua;
            _nguoiDatVe.RaiseObjChange();

            var p = new NavigationParameters();
            p.Add("frompage", "hoadonchitiet");
            await this._navigationService.GoBackAsync(p);
        }

        public DelegateCommand<object> ItemSelectedCommand { get; }
        public void OnItemSelectedCommandExecuted(object item)
        {
            ThongTinHoaDon p = item as ThongTinHoaDon;
            // Tapping the row that is already active does nothing. Otherwise the previous
            // highlight is cleared first, so at most one row is active before the tapped row is
            // highlighted.
            if (!p.IsActive)
            {
                _danhSachHD.Where(x => x.IsActive).Select(c =>
                {
                    c.IsActive = false;
                    c.RaisePropertyChange("BackGroundColor");
                    return c;
                }).ToList();
                p.IsActive = true;
                p.IsSelected = false;

                p.RaisePropertyChange("IsSelected");
                p.RaisePropertyChange("BackGroundColor");

                // Assigned through the properties so the bound entry fields update. NguoiMua is
                // not taken from the entry and keeps its current value.
                CongTy = p.CongTy;
                MaSoThue = p.MST;
                DiaChi = p.DiaChi;
            }
        }

        public DelegateCommand<object> TapXoaHoaDonCommand { get; }
        public async void OnTapXoaHoaDonCommandExecuted(object item)
        {
            bool result = await _pageDialogService.DisplayAlertAsync(
             TranslateExtension.GetStringTransplated("Notification"),
                TranslateExtension.GetStringTransplated("Are_you_sure_you_want_to_delete_this_invoice_information"),
               TranslateExtension.GetStringTransplated("Yes"),
             TranslateExtension.GetStringTransplated("No")
             );

            // Only a Yes answer deletes; No leaves both lists untouched.
            if (result)
            {
                ThongTinHoaDon p = item as ThongTinHoaDon;

                // The server is called only for a signed-in user and a positive Id; any other
                // entry is removed locally only.
                if (!string.IsNullOrEmpty(Settings.Current.UserName) && p.Id > 0)
                {
                    ThongTinHoaDonItem thongTinHoaDonItem = new ThongTinHoaDonItem();
                    thongTinHoaDonItem.Id = p.Id;

                    await _checkOutService.DeleteThongTinHoaDonByIDAsync(thongTinHoaDonItem);
                }

                // Also removed from the cache, so the entry stays gone when OnNavigatedTo rebuilds
                // the list.
                this._danhSachHD.Remove(p);
                this._danhSachHDCache.Remove(p);
                // Removing an item changes the count, so IsShowDanhSachHD must be raised by hand
                // to hide the list once it is empty.
                RaisePropertyChanged("DanhSachHD");
                RaisePropertyChanged("IsShowDanhSachHD");
            }
        }

        public DelegateCommand TapChonXoaHoaDonCommand { get; }
        public void OnTapChonXoaHoaDonCommandExecuted()
        {
            // The IsChonXoa setter notifies only IsChonXoa, so TextXoaHD is raised separately.
            IsChonXoa = !IsChonXoa;
            RaisePropertyChanged("TextXoaHD");
        }
        #endregion
    }
}
