/*
 * Collects the buyer's name, ID document number, phone and optional email for a booking, as a new
 * entry or as an update of an existing one, and returns them to the previous page. OnNavigatedTo
 * reads the booking person, the isupdate flag, the source page and the passenger list from the
 * navigation parameters. It clears any highlighted passenger and prefills the fields only in
 * update mode. Tapping a passenger copies its name and document number into the form. OkCommand
 * runs its checks in order and stops at the first failure with an alert, then writes the values
 * onto the booking person. When the source page is thongtinhanhkhach, it also saves the buyer for
 * a signed-in user and adds a copy to the data service's buyer cache.
 */
using System;
using System.Xml.Serialization;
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
using GarsaTec.Common.Models;
using Plugin.InputKit.Shared.Validations;
using GarsaTec.Common.Helpers;
using GarsaTec.CheckOut.Services;
using GarsaTec.Common.Dto;
using Newtonsoft.Json;

namespace GarsaTec.CheckOut.ViewModels
{
    public class ThongTinNguoiMuaChiTietViewModel : BaseViewModel
    {
        IPageDialogService _pageDialogService;
        ICheckOutService _checkOutServices;
        ICheckOutDataService _dataService;

        /// <summary>
        /// Decides whether the fields are prefilled and which button label is shown, and is passed
        /// back unchanged on OK.
        /// </summary>
        bool _isUpdate;
        /// <summary>
        /// Name of the page that opened this one; only thongtinhanhkhach triggers saving and
        /// caching on OK.
        /// </summary>
        string _frompage;

        string _hoTen;
        string _soGiayTo;
        string _soDienThoai;
        string _email;

        BookingPerson _nguoiDatVe;
        /// <summary>
        /// Passenger list supplied by the caller; tapping a row fills the name and document number
        /// from it.
        /// </summary>
        ObservableCollection<ThongTinHanhKhach> _dsNguoiDiTau;

        public ThongTinNguoiMuaChiTietViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            ICheckOutService checkOutServices,
            ICheckOutDataService dataService
            )
            : base(navigationService)
        {
            _pageDialogService = pageDialogService;
            _checkOutServices = checkOutServices;
            _dataService = dataService;

            GoBackCommand = new DelegateCommand(OnBackCommandExecuted);
            OkCommand = new DelegateCommand(OnOkCommandExecuted);
            TapNguoiDiTauCommand = new DelegateCommand<object>(OnTapNguoiDiTauCommandExecuted);

            // Placeholder until OnNavigatedTo replaces it with the value from the navigation
            // parameters.
            _nguoiDatVe = new BookingPerson();
            _isUpdate = false;

            _dsNguoiDiTau = new ObservableCollection<ThongTinHanhKhach>();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            _nguoiDatVe = parameters.GetValue<BookingPerson>("nguoidatve");

            _isUpdate = parameters.GetValue<bool>("isupdate");
            _frompage = parameters.GetValue<string>("frompage");

            // The collection comes straight from the parameters. Its highlights are cleared below,
            // with ToList forcing the lazy Select to run over every active row.
            _dsNguoiDiTau = parameters.GetValue<ObservableCollection<ThongTinHanhKhach>>("dsnguoiditau");

            _dsNguoiDiTau.Where(x => x.IsActive).Select(c =>
            {
                c.IsActive = false;
                c.RaisePropertyChange("BackGroundColor");
                return c;
            }).ToList();

            // Fields are prefilled only when updating; otherwise they keep the values this
            // instance already holds.
            if (_nguoiDatVe != null && _isUpdate)
            {
                _hoTen = _nguoiDatVe.HoTen;
                _soGiayTo = _nguoiDatVe.SoGiayTo;
                _email = _nguoiDatVe.Email;
                _soDienThoai = _nguoiDatVe.Mobile;
                
            }

            // The fields were set directly, so bound views are notified here. XacNhanText and
            // IsShowDanhSachDiTau are computed and refresh only through these calls.
            RaisePropertyChanged("HoTen");
            RaisePropertyChanged("SoGiayTo");
            RaisePropertyChanged("Email");
            RaisePropertyChanged("SoDienThoai");
            RaisePropertyChanged("XacNhanText");

            RaisePropertyChanged("DSNguoiDiTau");
            RaisePropertyChanged("IsShowDanhSachDiTau");

        }

        #region Bindings

        public string HoTen
        {
            get { return _hoTen; }
            set { SetProperty(ref _hoTen, value, () => RaisePropertyChanged("HoTen")); }
        }

        public string SoGiayTo
        {
            get { return _soGiayTo; }
            set { SetProperty(ref _soGiayTo, value, () => RaisePropertyChanged("SoGiayTo")); }
        }

        public string SoDienThoai
        {
            get { return _soDienThoai; }
            set { SetProperty(ref _soDienThoai, value, () => RaisePropertyChanged("SoDienThoai")); }
        }

        public string Email
        {
            get { return _email; }
            set { SetProperty(ref _email, value, () => RaisePropertyChanged("Email")); }
        }

        public BookingPerson NguoiDatVe
        {
            get { return _nguoiDatVe; }
            set { SetProperty(ref _nguoiDatVe, value, () => RaisePropertyChanged("NguoiDatVe")); }
        }

        public ObservableCollection<ThongTinHanhKhach> DSNguoiDiTau
        {
            get { return _dsNguoiDiTau; }
            set { SetProperty(ref _dsNguoiDiTau, value, () => RaisePropertyChanged("DSNguoiDiTau")); }
        }

        /// <summary>
        /// Button label: Confirm for a new entry, Update_infor when editing.
        /// </summary>
        public string XacNhanText
        {
            get
            {
                if (!_isUpdate)
                    return TranslateExtension.GetStringTransplated("Confirm");
                else
                    return TranslateExtension.GetStringTransplated("Update_infor");
            }
        }

        /// <summary>
        /// True only when a passenger list was supplied and it has at least one entry.
        /// </summary>
        public bool IsShowDanhSachDiTau
        {
            get
            {
                if (_dsNguoiDiTau != null && _dsNguoiDiTau.Count > 0)
                    return true;
                return false;
            }
        }

        #endregion

        #region Actions
        public DelegateCommand GoBackCommand { get; }
        /// <summary>
        /// Goes back without parameters, unlike the OK path, so no isupdate value is sent.
        /// </summary>
        private async void OnBackCommandExecuted()
        {
            await this._navigationService.GoBackAsync();
        }

        public DelegateCommand<object> TapNguoiDiTauCommand { get; }
        private void OnTapNguoiDiTauCommandExecuted(object obj)
        {
            ThongTinHanhKhach item = obj as ThongTinHanhKhach;
            if(item != null)
            {
                // Re-tapping the active passenger is ignored. Otherwise the previous highlight is
                // cleared, so at most one passenger is active.
                if (!item.IsActive)
                {
                    _dsNguoiDiTau.Where(x => x.IsActive).Select(c =>
                    {
                        c.IsActive = false;
                        c.RaisePropertyChange("BackGroundColor");
                        return c;
                    }).ToList();
                    // Only the name and document number come from the passenger; phone and email
                    // stay as typed. Backing fields are set directly, hence the manual
                    // notifications below.
                    _hoTen = item.HoTen;
                    _soGiayTo = item.SoGiayTo;

                    item.IsActive = true;
                    item.RaisePropertyChange("BackGroundColor");

                    RaisePropertyChanged("HoTen");
                    RaisePropertyChanged("SoGiayTo");
                    RaisePropertyChanged("IsShowDanhSachDiTau");
                }
            }
        }

        public DelegateCommand OkCommand { get; }
        private async void OnOkCommandExecuted()
        {
            // A name made only of whitespace counts as empty.
            if (string.IsNullOrEmpty(_hoTen) || (!string.IsNullOrEmpty(_hoTen) && _hoTen.Trim().Length == 0))
            {
                await _pageDialogService.DisplayAlertAsync(
                TranslateExtension.GetStringTransplated("Notification"),
                TranslateExtension.GetStringTransplated("You_need_to_fill_in_the_full_name_of_the_buyer_with_the_same_ID_card"),
                TranslateExtension.GetStringTransplated("Close")
                );
                return;
            }

            // Length is measured before trimming, so surrounding spaces count. Example: "  Lan  "
            // has length 7 and passes here, then trims to "Lan", which splits into one part and is
            // rejected below.
            if(_hoTen.Length < 3 || _hoTen.Length > 50)
            {
                await _pageDialogService.DisplayAlertAsync(
                TranslateExtension.GetStringTransplated("Notification"),
                TranslateExtension.GetStringTransplated("Valid_length_fullname"),
                TranslateExtension.GetStringTransplated("Close")
                );
                return;
            }

            {
                // The trimmed name replaces the field before words are counted. Splitting on
                // single spaces keeps empty parts, so "An  Le" with two inner spaces yields three
                // parts and passes.
                _hoTen = _hoTen.Trim();
                if(_hoTen.Split(new char[] { ' ' }).Count() < 2)
                {
                    await _pageDialogService.DisplayAlertAsync(
                    TranslateExtension.GetStringTransplated("Notification"),
                    TranslateExtension.GetStringTransplated("Full_name_must_contain_2_words_or_more_Check_the_information"),
                    TranslateExtension.GetStringTransplated("Close")
                    );
                    return;
                }
            }

            // The document number and phone are both required and may not be whitespace only.
            if (string.IsNullOrEmpty(_soGiayTo) || (!string.IsNullOrEmpty(_soGiayTo) && _soGiayTo.Trim().Length == 0))
            {
                await _pageDialogService.DisplayAlertAsync(
                TranslateExtension.GetStringTransplated("Notification"),
                TranslateExtension.GetStringTransplated("Please_enter_buyer_information"),
                TranslateExtension.GetStringTransplated("Close")
                );
                return;
            }

            if (string.IsNullOrEmpty(_soDienThoai) || (!string.IsNullOrEmpty(_soDienThoai) && _soDienThoai.Trim().Length == 0))
            {
                await _pageDialogService.DisplayAlertAsync(
                TranslateExtension.GetStringTransplated("Notification"),
                TranslateExtension.GetStringTransplated("Please_enter_the_information_of_the_buyer_phone_number"),
                TranslateExtension.GetStringTransplated("Close")
                );
                return;
            }

            // The format check runs on the untrimmed property value, while the number stored below
            // is trimmed.
            if (!Utils.IsPhoneNumber(SoDienThoai))
            {
                await _pageDialogService.DisplayAlertAsync(
                TranslateExtension.GetStringTransplated("Notification"),
                TranslateExtension.GetStringTransplated("Phone_number_is_not_correct_format"),
                TranslateExtension.GetStringTransplated("Close")
                );
                return;
            }

            // Email is optional. When present, it is limited to 50 characters counted before
            // trimming and must pass Utils.IsValidEmail; it is stored as typed, without trimming.
            if (!string.IsNullOrEmpty(_email) && _email.Trim().Length > 0)
            {
                if (_email.Length > 50)
                {
                    await _pageDialogService.DisplayAlertAsync(
                    TranslateExtension.GetStringTransplated("Notification"),
                    TranslateExtension.GetStringTransplated("Valid_length_email"),
                    TranslateExtension.GetStringTransplated("Close")
                    );
                    return;
                }

                if (!Utils.IsValidEmail(_email))
                {
                    await _pageDialogService.DisplayAlertAsync(
                    TranslateExtension.GetStringTransplated("Notification"),
                    TranslateExtension.GetStringTransplated("Email_is_not_correct_format"),
                    TranslateExtension.GetStringTransplated("Close")
                    );
                    return;
                }
            }

            // The booking person changes only after every check passes, and RaiseObjChange
            // notifies listeners of that object.
            _nguoiDatVe.HoTen = _hoTen.Trim();
            _nguoiDatVe.SoGiayTo = _soGiayTo.Trim();
            _nguoiDatVe.Email = _email;
            _nguoiDatVe.Mobile = _soDienThoai.Trim();
            _nguoiDatVe.RaiseObjChange();

            if(_frompage == "thongtinhanhkhach")
            {
                // Without a signed-in user there is no server save, so the person keeps whatever
                // Id, Key, UserName and account ID it already had.
                if (!string.IsNullOrEmpty(Settings.Current.UserName))
                {
                    // The save is sent with Id 0, and the returned number becomes the person's Id.
                    // A new Key is then generated and the current user name and account ID are
                    // attached before the copy is cached.
                    _nguoiDatVe.Id = await _checkOutServices.UpdateThongTinNguoiDatVeByUserAsync(new ThongTinNguoiDatVeItem
                    {
                        Id = 0,
                        HoTen = _nguoiDatVe.HoTen,
                        Email = _nguoiDatVe.Email,
                        SoGiayTo = _nguoiDatVe.SoGiayTo,
                        Mobile = _nguoiDatVe.Mobile

                    });
                    _nguoiDatVe.Key = Guid.NewGuid().ToString();
                    _nguoiDatVe.UserName = Settings.Current.UserName;
                    _nguoiDatVe.TaiKhoanID = Settings.Current.TaiKhoanID;
                }

                // Added for guests too, and no duplicate check is made, so repeated saves add it
                // again. The cache gets a copy, so a later change of the buyer leaves it as saved.
                _dataService.getListNguoiDatVeCache().Add(JsonConvert.DeserializeObject<BookingPerson>(JsonConvert.SerializeObject(_nguoiDatVe)));
            }

            var p = new NavigationParameters();
            // The isupdate flag received on arrival is handed back to the previous page.
            p.Add("isupdate", _isUpdate);
            await this._navigationService.GoBackAsync(p);
        }
        #endregion
    }
}
