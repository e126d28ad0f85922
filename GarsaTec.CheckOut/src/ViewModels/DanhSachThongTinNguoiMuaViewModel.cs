/*
 * Shows the signed-in user's saved buyer entries, highlights the one matching the current buyer,
 * and lets the user pick, add, edit or delete entries. The buyer object and the passenger list
 * arrive with the first navigation. The buyer is changed in place and announced through
 * RaiseObjChange, so the page that passed it sees every change. Add and edit open the detail page
 * with an "isupdate" flag; when that page returns, OnNavigatedTo applies the result to the shared
 * cache or to the list entry and then pops this screen. Server calls are made only while a user
 * name is set.
 */
namespace GarsaTec.CheckOut.ViewModels
{
    #region Using Directives

    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Infra.Common.Form.Helpers;
    using Infra.Common.Form.Models;
    using Infra.Common.ViewModels;
    using Newtonsoft.Json;
    using GarsaTec.Common.Dto;
    using GarsaTec.Common.Helpers;
    using GarsaTec.Common.Models;
    using GarsaTec.CheckOut.Services;
    using Prism.Commands;
    using Prism.Navigation;
    using Prism.Services;

    #endregion Using Directives

    public class DanhSachThongTinNguoiMuaViewModel : BaseViewModel
    {
        #region Readonly, Static Fields

        /// <summary>
        /// Shows the delete confirmation sheet.
        /// </summary>
        private IPageDialogService _pageDialogService;
        private readonly ICheckOutService _checkOutService;
        private readonly ICheckOutDataService _dataService;

        #endregion Readonly, Static Fields

        #region Fields

        /// <summary>
        /// The buyer object handed in by the opening page; it is never replaced after arrival, only
        /// its fields are overwritten.
        /// </summary>
        private BookingPerson _nguoiDatVe;
        /// <summary>
        /// The entry chosen for editing; the update branch of OnNavigatedTo looks it up by Key, so
        /// the edit command must set it before the detail page returns with "isupdate" true.
        /// </summary>
        private BookingPerson _nguoiDatVeSua;
        private ObservableCollection<BookingPerson> _dsNguoiGarsaTec;
        /// <summary>
        /// Passengers received on arrival; they are only passed on to the detail page.
        /// </summary>
        private ObservableCollection<ThongTinHanhKhach> _dsNguoiDiTau;

        #endregion Fields

        #region Constructors

        public DanhSachThongTinNguoiMuaViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            ICheckOutDataService dataService,
            ICheckOutService checkOutService)
            : base(navigationService)
        {
            _pageDialogService = pageDialogService;
            _dataService = dataService;
            _checkOutService = checkOutService;

            GoBackCommand = new DelegateCommand(OnBackCommandExecuted);
            TapLichSuNguoiDatVeCommand = new DelegateCommand<object>(OnTapLichSuNguoiDatVeCommandExecuted);

            TapUpdateNguoiDatVeCommand = new DelegateCommand<object>(OnTapUpdateNguoiDatVeCommandExecuted);
            TapDeleteNguoiDatVeCommand = new DelegateCommand<object>(OnTapDeleteNguoiDatVeCommandExecuted);
            TapThemNguoiDatVeCommand = new DelegateCommand(OnTapThemNguoiDatVeCommandExecuted);
            TapChonUpdateNguoiDatVeCommand = new DelegateCommand(OnTapChonUpdateNguoiDatVeCommandExecuted);

            _dsNguoiDiTau = new ObservableCollection<ThongTinHanhKhach>();
            _dsNguoiGarsaTec = new ObservableCollection<BookingPerson>();
            // Placeholders until OnNavigatedTo replaces them with the navigation values.
            _nguoiDatVe = new BookingPerson();

            _isSelectUpdate = false;
        }

        #endregion Constructors

        #region Overrides

        /// <summary>
        /// Declared async void because it overrides a void method, so the awaited server and
        /// navigation calls run after this method has already returned to the caller.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // The first arrival carries the buyer and the passengers; the list is loaded then.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                _dsNguoiDiTau = parameters.GetValue<ObservableCollection<ThongTinHanhKhach>>("dsnguoiditau");
                // Select is lazy, so the trailing ToList is what runs the lambda; without it no
                // passenger would lose its highlight.
                _dsNguoiDiTau.Where(x => x.IsActive).Select(c => {
                    c.IsActive = false;
                    c.RaisePropertyChange("BackGroundColor");
                    return c;
                }).ToList();

                _nguoiDatVe = parameters.GetValue<BookingPerson>("nguoidatve");
                // The list is built from the shared cache, filtered to the current user name. A
                // guest's entries carry an empty or null user name and only match while no one is
                // signed in.
                _dsNguoiGarsaTec = new ObservableCollection<BookingPerson>(_dataService.getListNguoiDatVeCache().Where(x => x.UserName == Settings.Current.UserName));
                // The new collection holds the same BookingPerson objects as the cache, so flags
                // and edits made through the list also change the cached entries. Edit icons are
                // hidden on arrival.
                _dsNguoiGarsaTec.Where(x => x.IsShowIconUpdate).Select(c => {
                    c.IsShowIconUpdate = false;
                    c.RaisePropertyChange("IsShowIconUpdate");
                    return c;
                }).ToList();

                if (_dsNguoiGarsaTec.Count > 0)
                {
                    foreach (BookingPerson item in _dsNguoiGarsaTec)
                    {
                        // Entries are matched on document number, email and mobile; the name is
                        // not compared. Two cached entries that share all three values would both
                        // be highlighted.
                        if (_nguoiDatVe.SoGiayTo==item.SoGiayTo && _nguoiDatVe.Email == item.Email && _nguoiDatVe.Mobile == item.Mobile)
                        {
                            item.IsActive = true;
                            item.RaisePropertyChange("BackGroundColor");
                        }
                        else
                        {
                            item.IsActive = false;
                            item.RaisePropertyChange("BackGroundColor");
                        }
                    }

                }

                // The field was set directly rather than through the property setter, so the
                // binding is told here.
                RaisePropertyChanged("DSNguoiGarsaTec");
            }

            // A return with "isupdate" is the detail page handing back its result; this screen
            // applies the change and then pops itself, returning to the page that opened the list.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                // A back navigation without "isupdate", for example from a page that passes no
                // parameters, leaves this screen open and unchanged.
                if (parameters.TryGetValue<bool>("isupdate", out bool isUpdate) == true)
                {
                    if (isUpdate == true)
                    {
                        var nguoimua = _dsNguoiGarsaTec.Where(x => x.Key == _nguoiDatVeSua.Key).FirstOrDefault();
                        if (nguoimua != null)
                        {
                            int indexed = _dsNguoiGarsaTec.IndexOf(nguoimua);
                            // The edited entry goes to the top of the list; from index 3, for
                            // example, it moves to 0 and entries 0 to 2 shift down by one.
                            _dsNguoiGarsaTec.Move(indexed, 0);
                            _nguoiDatVe.Key = nguoimua.Key;
                            _nguoiDatVe.HoTen = nguoimua.HoTen;
                            _nguoiDatVe.SoGiayTo = nguoimua.SoGiayTo;
                            _nguoiDatVe.Mobile = nguoimua.Mobile;
                            _nguoiDatVe.Email = nguoimua.Email;
                            _nguoiDatVe.TaiKhoanID = nguoimua.TaiKhoanID;
                            _nguoiDatVe.RaiseObjChange();

                            if (!String.IsNullOrEmpty(Settings.Current.UserName))
                            {
                                // Entries without a server Id (0 or less) are changed only
                                // locally.
                                if (nguoimua.Id > 0)
                                {
                                    await _checkOutService.UpdateThongTinNguoiDatVeByUserAsync(new ThongTinNguoiDatVeItem()
                                    {
                                        Id = nguoimua.Id,
                                        HoTen = nguoimua.HoTen,
                                        Email = nguoimua.Email,
                                        SoGiayTo = nguoimua.SoGiayTo,
                                        Mobile = _nguoiDatVe.Mobile
                                    });
                                }

                            }

                        }

                    }
                    else
                    {

                        // An entry counts as a duplicate only when all four fields are equal; a
                        // duplicate adds nothing, and the buyer keeps its current Key.
                        var duplicate = _dsNguoiGarsaTec.Where(x => (x.SoGiayTo == _nguoiDatVe.SoGiayTo && x.HoTen == _nguoiDatVe.HoTen && x.Email == _nguoiDatVe.Email && x.Mobile == _nguoiDatVe.Mobile)).FirstOrDefault();
                        if (duplicate == null)
                        {
                            // A copy of the buyer is added to the cache, so a later change of the
                            // buyer (picking or editing another entry) leaves this entry as saved.
                            _nguoiDatVe.Key = Guid.NewGuid().ToString();
                            _nguoiDatVe.UserName = Settings.Current.UserName;
                            _nguoiDatVe.TaiKhoanID = Settings.Current.TaiKhoanID;
                            if (!String.IsNullOrEmpty(Settings.Current.UserName))
                            {
                                // The service is called with Id 0, and its result becomes the
                                // buyer's Id before the copy is made, so the cached entry carries
                                // it. A guest's buyer keeps whatever Id it had.
                                _nguoiDatVe.Id = await _checkOutService.UpdateThongTinNguoiDatVeByUserAsync(new ThongTinNguoiDatVeItem()
                                {
                                    Id = 0,
                                    HoTen = _nguoiDatVe.HoTen,
                                    Email = _nguoiDatVe.Email,
                                    SoGiayTo = _nguoiDatVe.SoGiayTo,
                                    Mobile = _nguoiDatVe.Mobile
                                });
                            }



                            _dataService.getListNguoiDatVeCache().Add(JsonConvert.DeserializeObject<BookingPerson>(JsonConvert.SerializeObject(_nguoiDatVe)));
                        }
                    }

                    // Runs after both the edit and the add branch.
                    await _navigationService.GoBackAsync();

                }


            }
        }

        #endregion Overrides

        #region Properties

        /// <summary>
        /// Exposes the buyer for binding; replacing it here would detach it from the object the
        /// opening page holds.
        /// </summary>
        public BookingPerson NguoiDatVe
        {
            get { return _nguoiDatVe; }
            set { SetProperty(ref _nguoiDatVe, value, () => RaisePropertyChanged(nameof(NguoiDatVe))); }
        }

        public ObservableCollection<BookingPerson> DSNguoiGarsaTec
        {
            get { return _dsNguoiGarsaTec; }
            set { SetProperty(ref _dsNguoiGarsaTec, value, () => RaisePropertyChanged(nameof(DSNguoiGarsaTec))); }
        }

        #endregion Properties


        /// <summary>
        /// Edit mode flag: false on construction and flipped only by
        /// TapChonUpdateNguoiDatVeCommand.
        /// </summary>
        bool _isSelectUpdate { get; set; }
        public string TextSelectUpdate
        {
            get
            {
                // The button label names the action that the next tap performs: "Un_modify" while
                // edit mode is on, "Modify" otherwise.
                return _isSelectUpdate == true ? TranslateExtension.GetStringTransplated("Un_modify") : TranslateExtension.GetStringTransplated("Modify");
            }
        }

        #region Commands

        public DelegateCommand GoBackCommand { get; }
        /// <summary>
        /// Pops this screen without touching the buyer or the cache.
        /// </summary>
        private async void OnBackCommandExecuted()
        {
            await _navigationService.GoBackAsync();
        }

        public DelegateCommand<object> TapLichSuNguoiDatVeCommand { get; }
        /// <summary>
        /// Picking an entry clears any other highlight, copies its Key, name, document, email and
        /// mobile into the buyer, then pops back, so a later save refreshes the picked entry. Id
        /// and TaiKhoanID of the buyer are left unchanged.
        /// </summary>
        private async void OnTapLichSuNguoiDatVeCommandExecuted(object obj)
        {

            if (obj is BookingPerson item)
            {
                // Only currently highlighted entries are cleared; ToList forces the lazy Select to
                // run.
                _dsNguoiGarsaTec.Where(x => x.IsActive).Select(c => {
                    c.IsActive = false;
                    c.RaisePropertyChange("BackGroundColor");
                    return c;
                }).ToList();

                _nguoiDatVe.Key = item.Key;
                _nguoiDatVe.HoTen = item.HoTen;
                _nguoiDatVe.SoGiayTo = item.SoGiayTo;
                _nguoiDatVe.Email = item.Email;
                _nguoiDatVe.Mobile = item.Mobile;

                item.IsActive = true;
                item.RaisePropertyChange("BackGroundColor");

                _nguoiDatVe.RaiseObjChange();

                await _navigationService.GoBackAsync();
            }

        }

        public DelegateCommand TapChonUpdateNguoiDatVeCommand { get; }
        /// <summary>
        /// Toggles edit mode and shows or hides the edit icon on every listed entry to match.
        /// </summary>
        public void OnTapChonUpdateNguoiDatVeCommandExecuted()
        {
            _isSelectUpdate = !_isSelectUpdate;
            if (_isSelectUpdate == true)
            {
                _dsNguoiGarsaTec.Select(c => {
                    c.IsShowIconUpdate = true;
                    c.RaisePropertyChange("IsShowIconUpdate");
                    return c;
                }).ToList();
            }
            else
            {
                _dsNguoiGarsaTec.Select(c => {
                    c.IsShowIconUpdate = false;
                    c.RaisePropertyChange("IsShowIconUpdate");
                    return c;
                }).ToList();
            }

            // The collection instance itself is unchanged; the list binding is raised again, and
            // the label binding is raised so it shows the new action.
            RaisePropertyChanged("DSNguoiGarsaTec");
            RaisePropertyChanged("TextSelectUpdate");
        }

        public DelegateCommand TapThemNguoiDatVeCommand { get; }
        private async void OnTapThemNguoiDatVeCommandExecuted()
        {
            // The buyer object itself is passed with "isupdate" false, so the add branch of
            // OnNavigatedTo reads whatever the detail page leaves in it.
            var nextparams = new NavigationParameters
            {
                { "nguoidatve", _nguoiDatVe },
                { "isupdate", false },
                { "dsnguoiditau", _dsNguoiDiTau },
                {"frompage", "danhsachnguoimua"}
            };

            await _navigationService.NavigateAsync("ThongTinNguoiMuaChiTiet", nextparams);
        }

        public DelegateCommand<object> TapUpdateNguoiDatVeCommand { get; }
        private async void OnTapUpdateNguoiDatVeCommandExecuted(object obj)
        {
            // The tapped list entry itself is passed for editing and kept in _nguoiDatVeSua.
            BookingPerson item = obj as BookingPerson;
            _nguoiDatVeSua = item;

            // The tapped entry is passed for editing; on return the entry is found by its Key in
            // the update branch.
            var nextparams = new NavigationParameters
            {
                { "nguoidatve", item },
                { "isupdate", true },
                { "dsnguoiditau", _dsNguoiDiTau },
                {"frompage", "danhsachnguoimua"}
            };

            await _navigationService.NavigateAsync("ThongTinNguoiMuaChiTiet", nextparams);
        }

        public DelegateCommand<object> TapDeleteNguoiDatVeCommand { get; }
        private async void OnTapDeleteNguoiDatVeCommandExecuted(object obj)
        {
            BookingPerson item = obj as BookingPerson;

            if (item != null)
            {
                // "No" is the cancel button and "Yes" the destructive one; the returned text is
                // compared with the translated "Yes", so cancelling or dismissing the sheet leaves
                // everything unchanged.
                var answer = await _pageDialogService.DisplayActionSheetAsync(TranslateExtension.GetStringTransplated("Are_you_sure_you_want_to_delete_this_passenger_information"), TranslateExtension.GetStringTransplated("No"), TranslateExtension.GetStringTransplated("Yes"));
                if (answer == TranslateExtension.GetStringTransplated("Yes"))
                {
                    // The server copy is deleted only for a signed-in user and an entry that has a
                    // server Id.
                    if (!String.IsNullOrEmpty(Settings.Current.UserName) && item.Id > 0)
                    {
                        await _checkOutService.DeleteThongTinNguoiDatVeByIDAsync(new ThongTinNguoiDatVeItem()
                        {
                            Id = item.Id
                        });
                    }

                    // The entry is removed from the cache and from the visible list separately,
                    // each matched by Key.
                    _dataService.DeleteNguoiDatVeCacheByKey(item.Key);

                    var customer = DSNguoiGarsaTec?.Where(x => x.Key == item.Key).FirstOrDefault();
                    if (customer != null)
                    {
                        DSNguoiGarsaTec.Remove(customer);
                    }

                    // After any delete the buyer is replaced, whether or not the deleted entry was
                    // the buyer. It takes the first remaining cached entry of the current user:
                    // deleting B from A, B, C leaves the buyer as A.
                    var listItems = _dataService.getListNguoiDatVeCache().Where(x=>x.UserName==Settings.Current.UserName);

                    if (listItems !=null && listItems.Count() > 0)
                    {
                        var firstItem = listItems.FirstOrDefault();
                        // Unlike picking an entry, this copies the Id, UserName and TaiKhoanID as
                        // well.
                        _nguoiDatVe.Id = firstItem.Id;
                        _nguoiDatVe.Key = firstItem.Key;
                        _nguoiDatVe.UserName = firstItem.UserName;
                        _nguoiDatVe.HoTen = firstItem.HoTen;
                        _nguoiDatVe.SoGiayTo = firstItem.SoGiayTo;
                        _nguoiDatVe.Mobile = firstItem.Mobile;
                        _nguoiDatVe.Email = firstItem.Email;
                        _nguoiDatVe.TaiKhoanID = firstItem.TaiKhoanID;
                        _nguoiDatVe.RaiseObjChange();
                    }
                    else
                    {
                        // With no entries left, the buyer is reset to blank fields under a new
                        // Key and no server Id, keeping the signed-in user and account so a later
                        // add is tied to them.
                        _nguoiDatVe.Id = 0;
                        _nguoiDatVe.Key = Guid.NewGuid().ToString();
                        _nguoiDatVe.UserName = Settings.Current.UserName;
                        _nguoiDatVe.TaiKhoanID = Settings.Current.TaiKhoanID;
                        _nguoiDatVe.HoTen = null;
                        _nguoiDatVe.SoGiayTo = null;
                        _nguoiDatVe.Mobile = null;
                        _nguoiDatVe.Email = null;
                        _nguoiDatVe.RaiseObjChange();
                    }



                }

            }


        }



        #endregion Commands
    }
}
