/*
 * Ties login, logout, startup, developer-mode switching and app-update prompts to the local caches
 * and the server. The constructor subscribes handlers to Prism events and MessagingCenter
 * messages, so the rest of the class runs in response to them. ReInitApp fetches server settings
 * and refreshes the catalogs only when the data version changed, then either syncs the signed-in
 * user's data through GetDataByUserIDAsync or refreshes a guest's stored bookings. InitAfterLogin
 * and ReInitApp both complete the shared Settings.FinishInitAppTask, and all handlers read and
 * write the static Settings.Current.
 */
using System;

using System.Collections.Generic;
using System.Threading.Tasks;
using Infra.Common.Events;
using Infra.Common.Form.Helpers;
using Infra.Common.Form.Models;
using Infra.Common.Models;
using Infra.Common.Services;
using Modules.Authentication.Adapter;
using Xamarin.Forms;
using Prism.Events;
using Prism.Services;
using GarsaTec.Common.Dto;
using GarsaTec.Common.Events;
using GarsaTec.Common.Helpers;
using GarsaTec.Common.Models;
using GarsaTec.Common.Services;
using GarsaTec.CheckOut.Services;
using GarsaTec.MyTicket.Services;
using GarsaTec.TimVe.Services;
using Infra.MessageQueue;
using System.Collections.ObjectModel;
using System.Linq;
using Plugin.DeviceInfo;

namespace GarsaTec.Initialization.Services
{
    /// <summary>
    /// Singleton-style service whose only entry points besides ReInitApp and GetAllDanhMucAsync are
    /// the event and message subscriptions made in the constructor.
    /// </summary>
    public class InitAppService : IInitAppService
    {
        private IPageDialogService _pageDialogService;

        /// <summary>
        /// Kept after construction because the handlers publish events (RefreshDataEvent,
        /// LoginErrorEvent, MessageEvent) through the same aggregator they were subscribed on.
        /// </summary>
        private IEventAggregator _eventAggregator;
        private IDataService _dataService;
        private ICommonDataService _commonDataService;
        private ICheckOutDataService _checkOutDataService;
        private IMyTicketDataService _myTicketDataService;
        private IMyTicketService _myTicketService;
        private ITimVeDataService _timVeDataService;

        /// <summary>
        /// Besides storing the services, the constructor registers every handler this class reacts
        /// to, so the instance must exist before any of those events or messages are sent or they
        /// go unhandled.
        /// </summary>
        public InitAppService(IEventAggregator eventAggregator, IPageDialogService pageDialogService, IDataService dataService
            , ICommonDataService commonDataService, ICheckOutDataService checkOutDataService, IMyTicketDataService myTicketDataService, IMyTicketService myTicketService, ITimVeDataService timVeDataService)
        {
            _pageDialogService = pageDialogService;
            _dataService = dataService;
            _commonDataService = commonDataService;
            _myTicketService = myTicketService;
            _checkOutDataService = checkOutDataService;
            _myTicketDataService = myTicketDataService;
            _timVeDataService = timVeDataService;
            
            _eventAggregator = eventAggregator;
            // No ThreadOption is given, so Prism runs InitAfterLogin on the thread that publishes
            // Start_InitApp; the other three handlers are marshalled to the UI thread.
            _eventAggregator.GetEvent<Start_InitApp>().Subscribe(InitAfterLogin);
            _eventAggregator.GetEvent<DoLogout>().Subscribe(CleanResourceForLogout, ThreadOption.UIThread);
            _eventAggregator.GetEvent<SwitchModeDevEvent>().Subscribe(CleanCache, ThreadOption.UIThread);
            _eventAggregator.GetEvent<UpdateAppVersion>().Subscribe(OnUpdateVersion, ThreadOption.UIThread);

            // The common cache is loaded at construction. CleanCache calls the same method with
            // true when developer mode is switched.
            _commonDataService.InitCacheData(false);

            // A new push token of this device: kept, and registered for the signed-in user.
            MessagingCenter.Subscribe<object, string>(this, "RegisterFirebaseTocken", (sender, token) =>
            {
                _dataService.SaveFirebaseToken(token);
                InitPushNotificationForUser();
            });
            // The handler awaits the user sync inside an async lambda, so the message sender does
            // not wait for it to finish.
            MessagingCenter.Subscribe<object>(this, "DataSyncLogin", async (sender) =>
            {
                await GetDataByUserIDAsync();
            });
        }
        /// <summary>
        /// Registers the device's push token for the signed-in user (the staff API needs the user's
        /// token). Nothing is sent for a guest or before a token has arrived.
        /// </summary>
        private async void InitPushNotificationForUser()
        {
            var profile = Settings.Current.UserProfile;
            var token = _dataService.GetFirebaseToken();
            if (profile == null || string.IsNullOrEmpty(token))
                return;
            // DeviceID comes from Settings.Current; ReInitApp sets it from CrossDeviceInfo, so a
            // token that arrives before ReInitApp runs is sent with whatever DeviceID Settings
            // already held.
            await DatabaseApiAdapter.DangKyThietBiFireBase(new ThietBiFireBaseModel { ThietBiID = Settings.Current.DeviceID, FireBaseToken = token }, Settings.Current.AccessToken);
        }

        /// <summary>
        /// Fetches the signed-in user's staff profile into Settings.Current.UserProfile and saves it;
        /// then the device's push token is registered for the user.
        /// </summary>
        private async void InitUserProfile()
        {
            // The staff record is looked up by the signed-in user name with the current access
            // token.
            var response = await DatabaseApiAdapter.GetNhanVienByUserNameAsync(Settings.Current.UserName, Settings.Current.AccessToken);
            // A StatusCode of 0 with data counts as success; on any other result the profile
            // already in Settings is left as it is.
            if (response.StatusCode == 0 && response.Data != null)
            {
                Settings.Current.UserProfile = response.Data;
                _dataService.SaveSettings();
            }
            // Runs whether or not the fetch succeeded, so a profile kept from an earlier session
            // still gets the push token registered.
            InitPushNotificationForUser();
        }

        /* Handle after user login success
         */
        private void InitAfterLogin()
        {
            try
            {
                // The stored settings are read before anything is saved, so their UserName is the
                // previous session's user.
                var userNameSetting = _dataService.GetSettings();
               var firebasetocken = _dataService.GetFirebaseToken();

                // The data is cleared when another user than the stored one signs in.
                if (Settings.Current.UserName != userNameSetting?.UserName)
                    _dataService.ClearAll();

                userNameSetting = null;

                // Saved after the optional ClearAll, so the new user's settings are written into
                // the emptied store.
                _dataService.SaveSettings();
                // InitUserProfile is async void and not awaited, so FinishInitAppTask below is
                // completed before the profile request returns.
                InitUserProfile();

                // ReInitApp completes the task too; whichever comes second leaves it as it is.
                GarsaTec.Common.Helpers.Settings.FinishInitAppTask.TrySetResult(true);
            }
            catch (Exception)
            {
                _eventAggregator.GetEvent<LoginErrorEvent>().Publish("Có lỗi khi khởi động ứng dụng");
                // Completes the task with false so code awaiting initialization sees a failure; if
                // the task already has a result this call has no effect.
                GarsaTec.Common.Helpers.Settings.FinishInitAppTask.TrySetResult(false);
            }
        }

        /// <summary>
        /// Forwards a chat message record unchanged to MessageEvent subscribers.
        /// </summary>
        private void HandleChatMessageAction(object sender, MessageRecord message)
        {
            _eventAggregator.GetEvent<MessageEvent>().Publish(message);
        }

        /// <summary>
        /// Logout removes every cached entry tagged with a user name from five caches and keeps the
        /// guest entries, whose UserName is empty.
        /// </summary>
        private void CleanResourceForLogout(bool kill_app)
        {
            try
            {
                // Clean List cugnf chang cache
                var temp_cungchangcache = _commonDataService.getListCungChangCache().Where(a => !string.IsNullOrEmpty(a.UserName)).ToList();
                if (temp_cungchangcache != null && temp_cungchangcache.Count > 0)
                {
                    foreach (var item in temp_cungchangcache)
                    {
                        // Each removal goes back through the getter, which the service uses for
                        // its own live list; the snapshot above only selects the items.
                        _commonDataService.getListCungChangCache().Remove(item);
                    }
                }

                //Clean ListHanhkhachCache
                var temp_hanhkhachCache = _checkOutDataService.getListHanhKhachCache().Where(a => !string.IsNullOrEmpty(a.UserName)).ToList();
                if (temp_hanhkhachCache != null && temp_hanhkhachCache.Count > 0)
                {
                    foreach (var item in temp_hanhkhachCache)
                    {
                        _checkOutDataService.getListHanhKhachCache().Remove(item);
                    }
                }


                //Clean ListNguoiDatVeCache
                var temp_NguoiDatVeCache = _checkOutDataService.getListNguoiDatVeCache().Where(a => !string.IsNullOrEmpty(a.UserName)).ToList();
                if (temp_NguoiDatVeCache != null && temp_NguoiDatVeCache.Count > 0)
                {
                    foreach (var item in temp_NguoiDatVeCache)
                    {
                        _checkOutDataService.getListNguoiDatVeCache().Remove(item);
                    }
                }

                //Clean ListHoaDonCache
                var temp_hoadonCache = _checkOutDataService.getListHoaDonCache().Where(a => !string.IsNullOrEmpty(a.UserName)).ToList();
                if (temp_hoadonCache != null && temp_hoadonCache.Count > 0)
                {
                    foreach (var item in temp_hoadonCache)
                    {
                        _checkOutDataService.getListHoaDonCache().Remove(item);
                    }
                }

                //Clean ListBookings
                var temp_bookings = _myTicketDataService.getDSBookingInfo().Where(a => !string.IsNullOrEmpty(a.UserName)).ToList();
                if (temp_bookings != null && temp_bookings.Count > 0)
                {
                    foreach (var item in temp_bookings)
                    {
                        _myTicketDataService.getDSBookingInfo().Remove(item);
                    }
                    // Only the booking list is written back after removal here; the other four
                    // caches are changed in memory through their getters.
                    _myTicketDataService.SaveListBookings();
                }

                // Published after all removals, so subscribers reload from the reduced caches. If
                // any step above throws, the empty catch skips this publish.
                _eventAggregator.GetEvent<RefreshDataEvent>().Publish();
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Startup path. It resets per-session state, refreshes server settings and catalogs when
        /// needed, syncs user or guest bookings, and then completes FinishInitAppTask.
        /// </summary>
        public async void ReInitApp()
        {
            GarsaTec.Common.Helpers.Settings.Current.DeviceID = CrossDeviceInfo.Current.Id;
            // The outbound and return seat selections and the add-to-form flag are reset on every
            // start, so no earlier selection carries over.
            Settings.IsAddBookingToForm = false;
            Settings.DanhSachVeXinChieuDi = new ObservableCollection<DMLoaiChoVatLy>();
            Settings.DanhSachVeXinChieuVe = new ObservableCollection<DMLoaiChoVatLy>();
            
            // Subscribers are told the bookings are ready before any network call is made.
            _eventAggregator.GetEvent<FinishGetBookingCacheEvent>().Publish(new BackGrndMsg("Finish_GetBookingCache", "lấy các booking từ cache", null));

            // Sends the cached DataVersion so the response can be compared with it. The app
            // version and platform fields are sent empty.
            var response = await DatabaseApiAdapter.GetSetingDataAsync(new SettingInput
                                                                       {
                                                                           ClientTime = DateTime.Now,
                                                                           CurrentAppVersion = "",
                                                                           CurrentDataVersion = _commonDataService.GetSettings().DataVersion,
                                                                           Platform = ""
                                                                       }, GarsaTec.Common.Helpers.Settings.Current.AccessToken);

            if (response.StatusCode == 0)
            {
                if (response?.Data != null)
                {
                    // Settings, payment gateways and catalogs are refreshed only when the versions
                    // differ. For example, cached "5" and server "5" skip everything down to the
                    // user and booking sync, while "5" against "6" saves the new settings and
                    // downloads the catalogs.
                    if (_commonDataService.GetSettings().DataVersion != response.Data.DataVersion)
                    {
                        _commonDataService.SaveSettings(response.Data);
                        if (response.Data.ListCongTT != null)
                        {
                            // The gateway list is built and handed to the cache on the main thread
                            // through Device.InvokeOnMainThreadAsync, and the method waits for
                            // that before loading catalogs.
                            await Device.InvokeOnMainThreadAsync(() =>
                            {
                                var saveData = new ObservableCollection<PThucThanhToan>();
                                foreach (var congTT in response.Data.ListCongTT)
                                {
                                    //Ấn để sau luồng partner mua vé hiện tại không cần tới.
                                    if (congTT.MaCongTT == "Partner")
                                    {
                                        continue;
                                    }
                                    saveData.Add(MappingCongThanhToan(congTT));
                                }
                                _commonDataService.SaveListPTTTCache(saveData);
                            });
                        }
                        await GetAllDanhMucAsync();
                    }
                }
            }

            // A signed-in user gets the server's account data merged into the caches; a guest
            // instead refreshes the bookings stored on the device.
            if (!string.IsNullOrEmpty(GarsaTec.Common.Helpers.Settings.Current.UserName))
                await GetDataByUserIDAsync();

            else
            {
                foreach (var booking in _myTicketDataService.getDSBookingInfo())
                {
                    // && binds tighter than ||, so this reads as (BookingPerson set, BookingCode
                    // non-empty and Status != 1) OR (BookingPerson set, Status == 1 and not all
                    // downloaded); the call below reads BookingPerson either way.
                    if (booking.BookingPerson != null && !string.IsNullOrEmpty(booking.BookingPerson.BookingCode) && booking.Status != 1 || (booking.BookingPerson != null && booking.Status == 1 && !booking.IsDownLoadedAll))
                    {
                        // Looks each qualifying booking up again by its code, mobile and email,
                        // one request at a time.
                        await _myTicketService.GetBookingInfosAsync(new BookingInfoInput { bookingCode = booking.BookingPerson.BookingCode, mobile = booking.BookingPerson.Mobile, email = booking.BookingPerson.Email });
                    }
                }
            }

            // Reached only after every await above has finished. For a signed-in user this
            // includes the 3-second wait in GetDataByUserIDAsync, and an exception thrown earlier
            // leaves the task for this method uncompleted.
            GarsaTec.Common.Helpers.Settings.FinishInitAppTask.TrySetResult(true);
        }

        /// <summary>
        /// Returns true whenever the server answers with StatusCode 0, even with no data, and false
        /// otherwise. Each list that is null in the response leaves its cached counterpart as it
        /// was.
        /// </summary>
        public async Task<bool> GetAllDanhMucAsync()
        {
            var response = await DatabaseApiAdapter.GetAllDanhMucAsync(GarsaTec.Common.Helpers.Settings.Current.AccessToken);

            if (response.StatusCode == 0)
            {
                if (response != null && response.Data != null)
                {
                    if (response.Data.ListGaBacNam != null)
                    {
                        // The Select is used only for its side effect, and ToList forces it to run
                        // over every station; the resulting list is discarded and only IsShow =
                        // true on each DMGa remains.
                        response.Data.ListGaBacNam.Select(c => { c.IsShow = true; return c; }).ToList();

                        // Each catalog is wrapped in a new ObservableCollection and saved on the
                        // main thread, one list at a time.
                        await Device.InvokeOnMainThreadAsync(() =>
                        {
                            _commonDataService.SaveListGaBacNamCache(new ObservableCollection<DMGa>(response.Data.ListGaBacNam));
                        });
                    }

                    if (response.Data.ListLoaiCho != null)
                    {
                        await Device.InvokeOnMainThreadAsync(() =>
                        {
                            _commonDataService.SaveListLoaiChoCache(new ObservableCollection<LoaiCho>(response.Data.ListLoaiCho));
                        });
                    }

                    if (response.Data.ListNhomCho != null)
                    {
                        await Device.InvokeOnMainThreadAsync(() =>
                        {
                            _commonDataService.SaveListNhomChoCache(new ObservableCollection<NhomCho>(response.Data.ListNhomCho));
                        });
                    }

                    if (response.Data.ListDoiTuongKH != null)
                    {
                        await Device.InvokeOnMainThreadAsync(() =>
                        {
                            foreach (var m in response.Data.ListDoiTuongKH)
                            {
                                // Entries whose MaPT is 6 or 7 get a suffix appended to
                                // TenPTOnline in place on the response objects, before they are
                                // cached.
                                if (m.MaPT == 6 || m.MaPT == 7)
                                {
                                    m.TenPTOnline += " nước ngoài";
                                }
                            }
                            _commonDataService.SaveListPhuongThucCache(new ObservableCollection<PThuc>(response.Data.ListDoiTuongKH));
                        });
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Developer-mode switch. It resets all four caches, then downloads settings, payment
        /// gateways and catalogs again without the version check that ReInitApp applies.
        /// </summary>
        private async void CleanCache()
        {
            // The reset comes first, so CurrentDataVersion in the request below is read from the
            // cache after InitCacheData(true).
            _commonDataService.InitCacheData(true);
            _timVeDataService.InitCacheData(true);
            _checkOutDataService.InitCacheData(true);
            _myTicketDataService.InitCacheData(true);

            //Setting
            var response = await DatabaseApiAdapter.GetSetingDataAsync(new SettingInput
            {
                ClientTime = DateTime.Now,
                CurrentAppVersion = "",
                CurrentDataVersion = _commonDataService.GetSettings().DataVersion,
                Platform = ""
            }, GarsaTec.Common.Helpers.Settings.Current.AccessToken);

            if (response.StatusCode == 0)
            {
                if (response?.Data != null)
                {
                    _commonDataService.SaveSettings(response.Data);
                    if (response.Data.ListCongTT != null)
                    {
                        await Device.InvokeOnMainThreadAsync(() =>
                        {
                            var saveData = new ObservableCollection<PThucThanhToan>();
                            // Unlike ReInitApp, no gateway is skipped here, so a "Partner" entry
                            // is also mapped and saved.
                            foreach (var congTT in response.Data.ListCongTT)
                            {
                                saveData.Add(MappingCongThanhToan(congTT));
                            }
                            _commonDataService.SaveListPTTTCache(saveData);
                        });
                    }

                    // Catalogs are reloaded whenever settings data came back, regardless of
                    // DataVersion.
                    await GetAllDanhMucAsync();
                }

            }
        }

        /// <summary>
        /// Builds a display entry for a payment gateway. Code and minimum advance purchase are
        /// always copied; title, description, icon and the card-type flag come from the switch.
        /// </summary>
        private PThucThanhToan MappingCongThanhToan(CongThanhToan congTT)
        {
            PThucThanhToan pttt = new PThucThanhToan();
            pttt.MaPTTT = congTT.MaCongTT;
            pttt.MuaTruocToiThieu = congTT.MuaTruocToiThieu;
            // An unlisted code, such as "Partner" when reached from CleanCache, matches no case
            // and returns with only MaPTTT and MuaTruocToiThieu set and the other fields at their
            // defaults.
            switch (congTT.MaCongTT)
            {
                case "NL":       // Ngân Lượng
                    {
                        pttt.TieuDe = TranslateExtension.GetStringTransplated("NganLuong_title");
                        // The gateway's description is two translated strings joined by a newline.
                        pttt.MoTa = TranslateExtension.GetStringTransplated("NganLuong_description") + "\n" + TranslateExtension.GetStringTransplated("NganLuong_description1");
                        pttt.Icon = "logo_dvtt_NL2";
                        pttt.IsShowTheNoiDia_QuocTe = false;
                    }
                    break;
                case "SML":   // Napas
                    {
                        pttt.TieuDe = TranslateExtension.GetStringTransplated("Napas_title");
                        pttt.MoTa = TranslateExtension.GetStringTransplated("Napas_description");
                        pttt.Icon = "logo_dvtt_SML";
                        // The gateway with code SML is the only one with IsShowTheNoiDia_QuocTe
                        // set to true.
                        pttt.IsShowTheNoiDia_QuocTe = true;
                    }
                    break;
                case "VNP":  // VNPAY
                    {
                        pttt.TieuDe = TranslateExtension.GetStringTransplated("VNPay_title");
                        pttt.MoTa = TranslateExtension.GetStringTransplated("VNPay_description");
                        pttt.Icon = "logo_dvtt_VNP";
                        pttt.IsShowTheNoiDia_QuocTe = false;
                    }
                    break;
                case "PAYOO":        // Payoo
                    {
                        pttt.TieuDe = TranslateExtension.GetStringTransplated("Payoo_title");
                        pttt.MoTa = TranslateExtension.GetStringTransplated("Payoo_description");
                        pttt.Icon = "logo_dvtt_PAYOO";
                        pttt.IsShowTheNoiDia_QuocTe = false;
                    }
                    break;
                case "PayLater": //PayLater
                    {
                        pttt.TieuDe = TranslateExtension.GetStringTransplated("Paylater_title");
                        pttt.MoTa = TranslateExtension.GetStringTransplated("Paylater_description");
                        pttt.Icon = "logo_paylater";
                        pttt.IsShowTheNoiDia_QuocTe = false;
                    }
                    break;
            }
            return pttt;
        }

        /// <summary>
        /// Merges the signed-in user's server-side data into the local caches. A record is added
        /// only if no cached entry with the same key fields and the current UserName exists, so
        /// running the sync twice adds nothing the second time.
        /// </summary>
        public async Task GetDataByUserIDAsync()
        {
            // This call uses AccessToken1, not the AccessToken passed to the other API calls in
            // this class.
            var response = await DatabaseApiAdapter.GetDataByUserIDAsync(GarsaTec.Common.Helpers.Settings.Current.UserName, GarsaTec.Common.Helpers.Settings.Current.AccessToken1);

            if (response.StatusCode == 0)
            {
                if (response != null && response.Data != null)
                {
                    if (response.Data.ListBooking != null && response.Data.ListBooking.Count() > 0)
                    {
                        // Bookings are handled newest first by DateCreated. Only codes not yet
                        // present in the local booking list are fetched, one awaited request each.
                        foreach (var item in response.Data.ListBooking.OrderByDescending(x => x.DateCreated))
                        {
                            if (_myTicketDataService.getDSBookingInfo().Where(x => x.BookingPerson?.BookingCode == item.BookingCode).FirstOrDefault() == null)
                            {
                                await _myTicketService.GetBookingInfosAsync(new BookingInfoInput { bookingCode = item.BookingCode, email = item.Email, mobile = item.Mobile });
                            }
                        }
                    }

                    if (response.Data.ListCungChang != null && response.Data.ListCungChang.Count() > 0)
                    {
                        CungChangCache item_add = null;
                        foreach (var item in response.Data.ListCungChang)
                        {
                            // Routes are matched by departure and arrival station codes and the
                            // user name; the ?. guards cached routes with no station set.
                            if (_commonDataService.getListCungChangCache().Where(x => x.GaDi?.MaGa == item.MaGaDi && x.GaDen?.MaGa == item.MaGaDen && x.UserName == GarsaTec.Common.Helpers.Settings.Current.UserName).FirstOrDefault() == null)
                            {
                                item_add = new CungChangCache
                                {
                                    Id = item.Id,
                                    GaDi = _commonDataService.getListGaBacNam().Where(x => x.MaGa == item.MaGaDi).FirstOrDefault(),
                                    GaDen = _commonDataService.getListGaBacNam().Where(x => x.MaGa == item.MaGaDen).FirstOrDefault(),
                                    NgayTimKiem = item.CreatedDate,
                                    UserName = GarsaTec.Common.Helpers.Settings.Current.UserName
                                };
                                _commonDataService.getListCungChangCache().Add(item_add);
                            }
                        }
                    }

                    if (response.Data.ListThongTinNguoiDiTau != null && response.Data.ListThongTinNguoiDiTau.Count() > 0)
                    {
                        ThongTinHanhKhach item_add = null;
                        foreach (var item in response.Data.ListThongTinNguoiDiTau)
                        {
                            // Passengers are matched by full name, document number, passenger type
                            // code and user name.
                            if (_checkOutDataService.getListHanhKhachCache().Where(x => x.HoTen == item.HoTen && x.SoGiayTo == item.SoGiayTo && x.DoiTuong.MaPT == item.PThuc && x.UserName == GarsaTec.Common.Helpers.Settings.Current.UserName).FirstOrDefault() == null)
                            {
                                item_add = new ThongTinHanhKhach
                                {
                                    Id = item.Id,
                                    DoiTuong = _commonDataService.getListDoiTuongKH().Where(x => x.MaPT == item.PThuc).FirstOrDefault() ?? new PThuc(),
                                    SoGiayTo = item.SoGiayTo,
                                    HoTen = item.HoTen,
                                    UserName = GarsaTec.Common.Helpers.Settings.Current.UserName
                                };
                                _checkOutDataService.getListHanhKhachCache().Add(item_add);
                            }
                        }
                    }

                    if (response.Data.ListThongTinNguoiDatVe != null && response.Data.ListThongTinNguoiDatVe.Count() > 0)
                    {
                        BookingPerson item_add = null;
                        foreach (var item in response.Data.ListThongTinNguoiDatVe)
                        {
                            // Bookers are matched by name, document number, email, mobile and user
                            // name. A new entry also gets the account's TaiKhoanID and a fresh
                            // Guid as Key.
                            if (_checkOutDataService.getListNguoiDatVeCache().Where(x => x.HoTen == item.HoTen && x.SoGiayTo == item.SoGiayTo && x.Email == item.Email && x.Mobile == item.Mobile && x.UserName == GarsaTec.Common.Helpers.Settings.Current.UserName).FirstOrDefault() == null)
                            {
                                item_add = new BookingPerson
                                {
                                    Id = item.Id,
                                    SoGiayTo = item.SoGiayTo,
                                    HoTen = item.HoTen,
                                    Email = item.Email,
                                    Mobile = item.Mobile,
                                    UserName = GarsaTec.Common.Helpers.Settings.Current.UserName,
                                    TaiKhoanID = GarsaTec.Common.Helpers.Settings.Current.TaiKhoanID,
                                    Key = Guid.NewGuid().ToString()
                                };
                                _checkOutDataService.getListNguoiDatVeCache().Add(item_add);
                            }
                        }
                    }

                    if (response.Data.ListThongTinHoaDon != null && response.Data.ListThongTinHoaDon.Count() > 0)
                    {
                        ThongTinHoaDon item_add = null;
                        foreach (var item in response.Data.ListThongTinHoaDon)
                        {
                            // Invoice details are matched by company, tax code, address and user
                            // name.
                            if (_checkOutDataService.getListHoaDonCache().Where(x => x.CongTy == item.CongTy && x.MST == item.MST && x.DiaChi == item.DiaChi && x.UserName == Settings.Current.UserName).FirstOrDefault() == null)
                            {
                                item_add = new ThongTinHoaDon
                                {
                                    Id = item.Id,
                                    CongTy = item.CongTy,
                                    MST = item.MST,
                                    DiaChi = item.DiaChi,
                                    UserName = GarsaTec.Common.Helpers.Settings.Current.UserName
                                };
                                _checkOutDataService.getListHoaDonCache().Add(item_add);
                            }
                        }
                    }

                    //Save Setting 
                    _dataService.SaveSettings();
                    // RefreshDataEvent is published 3 seconds after the save. The returned task
                    // does not complete until then, so awaiting callers such as ReInitApp and the
                    // DataSyncLogin handler wait as well.
                    await Task.Delay(3000);
                    _eventAggregator.GetEvent<RefreshDataEvent>().Publish();
                }
            }
        }

        /// <summary>
        /// With RequireUpdate the user gets a one-button alert and the process is then killed in
        /// every case, after opening the store when a URL is set. Otherwise the same happens only
        /// if the user presses the accept button of a two-button alert.
        /// </summary>
        private async void OnUpdateVersion(bool RequireUpdate)
        {
            if (RequireUpdate)
            {
                await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Message_new_version1"), TranslateExtension.GetStringTransplated("Message_new_version4") + Infra.Common.Helpers.Settings.CurrentVersion + " " + TranslateExtension.GetStringTransplated("Message_new_version7") + " " + Infra.Common.Helpers.Settings.AppStoreVersion + " " + TranslateExtension.GetStringTransplated("Message_new_version8"), TranslateExtension.GetStringTransplated("Message_new_version2"));
                if (!string.IsNullOrEmpty(Infra.Common.Helpers.Settings.UpdateVersionURL))
                {
                    DependencyService.Get<IAssemblyInfoService>().OpenAppStore(Infra.Common.Helpers.Settings.UpdateVersionURL);
                }
                // Ends the app right after the alert closes, whether or not a store URL was
                // available to open.
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
            else
            {
                // Prism's DisplayAlertAsync with accept and cancel buttons returns true only for
                // accept, so pressing cancel leaves the app running.
                if (await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Message_new_version1"), TranslateExtension.GetStringTransplated("Message_new_version5") + " " + Infra.Common.Helpers.Settings.AppStoreVersion + " (" + TranslateExtension.GetStringTransplated("Message_new_version4") + ": " + Infra.Common.Helpers.Settings.CurrentVersion + ") " + TranslateExtension.GetStringTransplated("Message_new_version6"), TranslateExtension.GetStringTransplated("Message_new_version2"), TranslateExtension.GetStringTransplated("Message_new_version3")))
                {
                    if (!string.IsNullOrEmpty(Infra.Common.Helpers.Settings.UpdateVersionURL))
                    {
                        DependencyService.Get<IAssemblyInfoService>().OpenAppStore(Infra.Common.Helpers.Settings.UpdateVersionURL);
                    }
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }

            }
        }

        static String Currenttoken = "";
    }
}
