/*
 * Drives a three-tab ticket list page (all bookings, BookingStatus.Unpaid and BookingStatus.Paid)
 * from one master list taken from IMyTicketDataService. Each tab shows a small page that grows two
 * items at a time as the user scrolls. The visible lists start empty and are rebuilt by
 * RefreshDanhSach when FinishGetBookingCacheEvent or RefreshDataEvent arrives.
 * FinishGetBookingsEvent merges a fetched booking into the master list and, when
 * Settings.IsAddBookingToForm is set, puts it at the top of the visible lists. Popups talk back
 * through MessagingCenter to switch tabs, open details or invoices, or start downloads, while PDF
 * events update download flags before the list is saved. A ten-second timer re-raises expiry
 * properties, and Destroy must run to release every subscription and stop that timer.
 */
using MonkeyCache.FileStore;
using GarsaTec.Common.Dto;
using GarsaTec.Common.Events;
using Plugin.Toast;
using GarsaTec.Common.Helpers;
using GarsaTec.Common.Models;
using GarsaTec.Common.Services;
using GarsaTec.CheckOut.ViewModels;
using GarsaTec.MyTicket.Controls.Popups;
using GarsaTec.MyTicket.Services;
using Newtonsoft.Json;
using Infra.Common.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using GarsaTec.MyTicket.Controls.Messages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Xamarin.Forms;
using Infra.Common.Form.Helpers;
using Infra.Common.Config;
using Infra.Common.Events;
using GarsaTec.CheckOut.Controls.Popups;
using GarsaTec.Common.Dto.Payment;

namespace GarsaTec.MyTicket.ViewModels
{
    /// <summary>
    /// The _navigationService, _eventAggregator and _pageDialogService fields and the IsBusy
    /// property used here are not declared in this class, so they come from ChildBaseViewModel or
    /// its bases. The constructor assigns two of them again, with the same instances it passes to
    /// the base constructor.
    /// </summary>
    public class MyTicketPageViewModel : ChildBaseViewModel
    {
        #region variable private
        /// <summary>
        /// Source of the master booking list and of SaveListBookings, which this class calls after
        /// deletes, PDF download results and expiry ticks. SaveListBookings takes no argument, so
        /// what it writes is decided inside the service.
        /// </summary>
        private IMyTicketDataService _dataService;
        /// <summary>
        /// Status lookup and server-side delete are awaited through this service, but the PDF
        /// download and open calls are not. Ticket download flags are set to true in this class
        /// only by the FinishDownLoadPDFAll handler.
        /// </summary>
        private IMyTicketService _myTicketServices;
        /// <summary>
        /// Supplies the payment method list matched in OnChonThanhToanCommandExecuted and the
        /// settings whose GiaBaoHiem is copied onto fetched tickets.
        /// </summary>
        private ICommonDataService _commonDataServices;

        /// <summary>
        /// Tab descriptors. Every tab switch in this class sets exactly one IsActive to true and
        /// the other two to false. IsNotShowDanhSach, ThongBaoText and OnLoadMoreCommandExecuted
        /// test the flags in different orders, so more than one active flag would make those
        /// readers disagree.
        /// </summary>
        private ItemBookingType _bookingCodeAll;
        private ItemBookingType _bookingCodeChuaTT;
        private ItemBookingType _bookingCodeChuaDi;
        /// <summary>
        /// Master list of stored bookings. The three visible lists hold references to objects from
        /// this list, so a flag changed on a visible item is the same flag the master list holds.
        /// Lookups by booking code go to this list rather than to the visible ones.
        /// </summary>
        private ObservableCollection<BookingInfo> _danhSachBookingBak;
        /// <summary>
        /// Visible page of the all-bookings tab, newest NgayBan first. It starts empty, is replaced
        /// by RefreshDanhSach and grows through the tab tap and load-more paths. Its Count is the
        /// number the page arithmetic divides by two.
        /// </summary>
        private ObservableCollection<BookingInfo> _danhSachBooking;
        /// <summary>
        /// Visible page of BookingStatus.Unpaid bookings. Besides paging, onFinishGetBookingsEvent
        /// may insert here at index 0 and removes a booking from here when it arrives as paid.
        /// </summary>
        private ObservableCollection<BookingInfo> _danhSachBookingChuaTT;
        /// <summary>
        /// Visible page of BookingStatus.Paid bookings, filled by the same paging rules and by
        /// index-0 inserts from onFinishGetBookingsEvent.
        /// </summary>
        private ObservableCollection<BookingInfo> _danhSachBookingChuaDi;
        /// <summary>
        /// This instance's own timer, held apart from Settings.TimerUpdateGUIBooking so that
        /// Destroy can stop it even after a newer page has replaced the shared slot.
        /// </summary>
        private System.Timers.Timer _timer;
        #endregion

        #region variable public
        #endregion

        #region DelegateCommand

        #endregion

        /// <summary>
        /// The visible lists start empty even when the master list has data. Because the All tab
        /// starts active, tapping it does nothing, so the first rows appear only when
        /// RefreshDanhSach runs, when a fetched booking is inserted, or when a different tab is
        /// tapped and fills its own first page.
        /// </summary>
        public MyTicketPageViewModel(
            INavigationService navigationService,
            IMyTicketDataService dataService,
            IMyTicketService myTicketServices,
            ICommonDataService commonDataServices,
            IEventAggregator eventAggregator,
            IPageDialogService pageDialogService)
            : base(navigationService, eventAggregator, pageDialogService)
        {
            _eventAggregator = eventAggregator;
            _myTicketServices = myTicketServices;
            _dataService = dataService;
            _commonDataServices = commonDataServices;
            _pageDialogService = pageDialogService;

            // The field is never reassigned after this, so every lookup, add and remove in the
            // class works on the object returned here.
            _danhSachBookingBak = _dataService.getDSBookingInfo();
            _danhSachBooking = new ObservableCollection<BookingInfo>();
            _danhSachBookingChuaTT = new ObservableCollection<BookingInfo>();
            _danhSachBookingChuaDi = new ObservableCollection<BookingInfo>();

            // All starts active, which matches the first check in IsNotShowDanhSach and makes the
            // all-bookings list the one shown first.
            _bookingCodeAll = new ItemBookingType
            {
                IsActive = true,
                Text = TranslateExtension.GetStringTransplated("All_tickets")
            };
            _bookingCodeChuaTT = new ItemBookingType
            {
                IsActive = false,
                Text = TranslateExtension.GetStringTransplated("Unpaid_tickets")
            };
            _bookingCodeChuaDi = new ItemBookingType
            {
                IsActive = false,
                Text = TranslateExtension.GetStringTransplated("Tickets_have_not_gone_yet")
            };

            // Timer is kept in a static Settings slot (the app pauses and resumes it there) and a
            // new one replaces the reference on every construction; each instance keeps its own
            // and stops it in Destroy. Ticks are posted to the UI thread.
            Settings.TimerUpdateGUIBooking = _timer = new System.Timers.Timer();
            // The lambda captures this view model, so the timer keeps it reachable and keeps
            // calling timer_Tick until Destroy stops and disposes the timer.
            Settings.TimerUpdateGUIBooking.Elapsed += (s, e) => Device.BeginInvokeOnMainThread(() => timer_Tick(s, e));
            // 10000 ms means expired unpaid bookings are re-rendered at most about ten seconds
            // after their hold deadline passes.
            Settings.TimerUpdateGUIBooking.Interval = 10000;
            // Setting Enabled to true already starts a System.Timers.Timer, and Start has the same
            // effect, so the next line leaves the timer as it is.
            Settings.TimerUpdateGUIBooking.Enabled = true;
            Settings.TimerUpdateGUIBooking.Start();

            // Commands are created before the subscriptions below, and their properties have only
            // getters, so bindings read the same command objects for the page's lifetime.
            GoBackCommand = new DelegateCommand(OnBackCommandExecuted);
            TapAllCommand = new DelegateCommand(OnTapAllCommandExecuted);
            TapVeChuaThanhToanCommand = new DelegateCommand(OnTapVeChuaThanhToanExecuted);
            TapVeChuaDiCommand = new DelegateCommand(OnTapVeChuaDiCommandExecuted);
            // The generic commands receive the bound item as object, and their handlers cast it to
            // BookingInfo, or to BookingInfoItem for TapVeDienTuCommand.
            ChonTaiVeCommand = new DelegateCommand<object>(OnChonTaiVeCommandExecuted);
            TapMenuBookingCommand = new DelegateCommand<object>(OnTapMenuBookingCommandExecuted);
            ChonThanhToanCommand = new DelegateCommand<object>(OnChonThanhToanCommandExecuted);
            ChonXoaBookingCommand = new DelegateCommand<object>(OnChonXoaBookingCommandExecuted);
            TapVeDienTuCommand = new DelegateCommand<object>(OnTapVeDienTuCommandExecuted);
            LoadMoreCommand = new DelegateCommand<object>(OnLoadMoreCommandExecuted);

            // Every handler runs on the UI thread, because it shows dialogs and changes the
            // collections the lists are bound to.
            _eventAggregator.GetEvent<FinishGetBookingsEvent>().Subscribe(onFinishGetBookingsEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FinishGetBookingCacheEvent>().Subscribe(onFinishGetBookingCacheEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FinishDownLoadPDFEvent>().Subscribe(onFinishDownLoadPDFEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FinishDownLoadPDFAllEvent>().Subscribe(onFinishDownLoadPDFAllEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FinishOpenPDFEvent>().Subscribe(onFinishOpenPDFEvent, ThreadOption.UIThread);
            // RefreshDataEvent carries no payload and goes straight to RefreshDanhSach, which
            // rebuilds all three visible lists from the master list.
            _eventAggregator.GetEvent<RefreshDataEvent>().Subscribe(RefreshDanhSach, ThreadOption.UIThread);
            //lua chon hanh dong tren view menu booking
            MessagingCenter.Subscribe<MenuBookingPopup, BookingInfo>(this, "thongtintrave", async (sender, booking) =>
            {
                // Clearing the flag before leaving means a booking fetched while the details page
                // is open is merged into the master list but not inserted at the top of the
                // visible lists, unless something sets the flag again.
                Settings.IsAddBookingToForm = false;
                var para = new NavigationParameters
                {
                    { "booking", booking }
                };
                await _navigationService.NavigateAsync("ThongTinTraVe", para);
            });
            MessagingCenter.Subscribe<CongThanhToanPopup, string>(this, "vecuatoi_thanhtoanthanhcong", (sender, bookingCode) =>
            {
                //chuyen qua tab da thanh toan
                var booking = _danhSachBookingBak.Where(x => x.BookingPerson.BookingCode == bookingCode).FirstOrDefault();
                if (booking != null)
                {
                    _bookingCodeAll.IsActive = false;
                    _bookingCodeChuaDi.IsActive = true;
                    _bookingCodeChuaTT.IsActive = false;
                    _bookingCodeAll.RaiseObjChange();
                    _bookingCodeChuaDi.RaiseObjChange();
                    _bookingCodeChuaTT.RaiseObjChange();
                    RaisePropertyChanged(nameof(IsNotShowDanhSach));
                    RaisePropertyChanged(nameof(ThongBaoText));
                }
            });

            //vecuatoi_thanhtoanloi
            MessagingCenter.Subscribe<CongThanhToanPopup, string>(this, "vecuatoi_thanhtoanloi", (sender, bookingCode) =>
            {
                //chuyen qua tab chua thanh toan
                var booking = _danhSachBookingBak.Where(x => x.BookingPerson.BookingCode == bookingCode).FirstOrDefault();
                // A code missing from the master list leaves all three tab flags unchanged.
                // Otherwise the BookingStatus.Unpaid tab becomes active without its list being
                // refilled.
                if (booking != null)
                {
                    _bookingCodeAll.IsActive = false;
                    _bookingCodeChuaDi.IsActive = false;
                    _bookingCodeChuaTT.IsActive = true;
                    _bookingCodeAll.RaiseObjChange();
                    _bookingCodeChuaDi.RaiseObjChange();
                    _bookingCodeChuaTT.RaiseObjChange();
                    RaisePropertyChanged(nameof(IsNotShowDanhSach));
                    RaisePropertyChanged(nameof(ThongBaoText));
                }
            });

            // Makes the same switch to the BookingStatus.Paid tab as the
            // vecuatoi_thanhtoanthanhcong handler, under a different message name from the same
            // sender type.
            MessagingCenter.Subscribe<CongThanhToanPopup, string>(this, "hanhkhach_thanhtoanthanhcong", (sender, bookingCode) =>
            {
                //chuyen qua tab da thanh toan
                var booking = _danhSachBookingBak.Where(x => x.BookingPerson.BookingCode == bookingCode).FirstOrDefault();
                if (booking != null)
                {
                    _bookingCodeAll.IsActive = false;
                    _bookingCodeChuaDi.IsActive = true;
                    _bookingCodeChuaTT.IsActive = false;
                    _bookingCodeAll.RaiseObjChange();
                    _bookingCodeChuaDi.RaiseObjChange();
                    _bookingCodeChuaTT.RaiseObjChange();
                    RaisePropertyChanged(nameof(IsNotShowDanhSach));
                    RaisePropertyChanged(nameof(ThongBaoText));
                }
            });

            //hanhkhach_thanhtoanloi
            MessagingCenter.Subscribe<CongThanhToanPopup, string>(this, "hanhkhach_thanhtoanloi", (sender, bookingCode) =>
            {
                // Unlike the two lookups above, this switches to the unpaid tab without checking
                // the booking code against the local list.
                _bookingCodeAll.IsActive = false;
                _bookingCodeChuaDi.IsActive = false;
                _bookingCodeChuaTT.IsActive = true;
                _bookingCodeAll.RaiseObjChange();
                _bookingCodeChuaDi.RaiseObjChange();
                _bookingCodeChuaTT.RaiseObjChange();
                RaisePropertyChanged(nameof(IsNotShowDanhSach));
                RaisePropertyChanged(nameof(ThongBaoText));
            });

            //hanhkhach_thanhtoanloi
            MessagingCenter.Subscribe<ThongTinHanhKhachViewModel, string>(this, "hanhkhach_thanhtoanloi", (sender, bookingCode) =>
            {
                // MessagingCenter keys a subscription by sender type and message name, so this one
                // and the CongThanhToanPopup one with the same name are separate registrations,
                // and Destroy removes both.
                _bookingCodeAll.IsActive = false;
                _bookingCodeChuaDi.IsActive = false;
                _bookingCodeChuaTT.IsActive = true;
                _bookingCodeAll.RaiseObjChange();
                _bookingCodeChuaDi.RaiseObjChange();
                _bookingCodeChuaTT.RaiseObjChange();
                RaisePropertyChanged(nameof(IsNotShowDanhSach));
                RaisePropertyChanged(nameof(ThongBaoText));
            });

            //Yeu Cau Dowload Pdf
            MessagingCenter.Subscribe<MenuBookingPopup, BookingInfo>(this, "booking_download", (sender, booking) =>
            {
                // A null payload is ignored. Otherwise the booking goes to the same handler as
                // ChonTaiVeCommand, which starts the whole-booking download.
                if (booking != null)
                {
                    // The returned task is not awaited, so the download starts at once rather than
                    // three seconds later.
                    Task.Delay(3000);
                    OnChonTaiVeCommandExecuted(booking);
                }
            });

            MessagingCenter.Subscribe<MenuBookingPopup, BookingInfo>(this, "layhoadon", async (sender, booking) =>
            {
                // Only the first outbound ticket's company code picks the invoice site: "KHN"
                // gives the Hanoi URL, any other non-empty code gives the Saigon one.
                if (booking.VeChieuDi != null && booking.VeChieuDi.DanhSachVe != null)
                {
                    var item = booking.VeChieuDi.DanhSachVe[0];
                    if (item != null && !string.IsNullOrEmpty(item.MaCT))
                    {
                        string url = item.MaCT == "KHN" ? Configuration.HoaDonHN_url : Configuration.HoaDonSG_url;
                        var para = new NavigationParameters
                        {
                            { "url", url  },
                            { "tieude", TranslateExtension.GetStringTransplated("Invoice_information") }
                        };
                        await _navigationService.NavigateAsync("ThongTinHoaDon", para);
                    }
                    else
                    {
                        // Reached when the first outbound ticket is null or has no MaCT. If
                        // VeChieuDi or its ticket list is null, neither this alert nor navigation
                        // happens and the message has no effect.
                        await _pageDialogService.DisplayAlertAsync(
                        TranslateExtension.GetStringTransplated("Notification"),
                        TranslateExtension.GetStringTransplated("No_company_code"),
                        TranslateExtension.GetStringTransplated("Close"));
                    }
                }
            });

            // On a language change every label that reads a translation at get time has to be
            // re-raised, because none of them stores the translated text.
            MessagingCenter.Subscribe<CommonDataService, string>(this, "language", (sender, key) =>
            {
                // Tab titles are stored strings, unlike the page labels below, so they are
                // translated again and assigned before being re-raised by name.
                _bookingCodeAll.Text = TranslateExtension.GetStringTransplated("All_tickets");
                _bookingCodeChuaDi.Text = TranslateExtension.GetStringTransplated("Tickets_have_not_gone_yet");
                _bookingCodeChuaTT.Text = TranslateExtension.GetStringTransplated("Unpaid_tickets");

                _bookingCodeAll.RaisePropertyChange(nameof(ItemBookingType.Text));
                _bookingCodeChuaDi.RaisePropertyChange(nameof(ItemBookingType.Text));
                _bookingCodeChuaTT.RaisePropertyChange(nameof(ItemBookingType.Text));

                // Walks the full backing list, not just the visible pages, so items paged in later
                // also show the new language.
                foreach (BookingInfo booking in _danhSachBookingBak)
                {
                    UpdateGUI(booking);
                }

                RaisePropertyChanged(nameof(TitleBannerTranslate));
                RaisePropertyChanged(nameof(ThongBaoText));

                RaisePropertyChanged(nameof(MaDatChoText));
                RaisePropertyChanged(nameof(MaThanhToanText));
                RaisePropertyChanged(nameof(TrangThaiText));
                RaisePropertyChanged(nameof(ToaXeText));
                RaisePropertyChanged(nameof(ChoSoText));
                RaisePropertyChanged(nameof(VeDaTraLaiText));
                RaisePropertyChanged(nameof(ThanhToanTruocThoiHanText));
                RaisePropertyChanged(nameof(HetThoiHanThanhToanText));
                RaisePropertyChanged(nameof(XoaMaDatChoText));
                RaisePropertyChanged(nameof(ThanhToanText));
                RaisePropertyChanged(nameof(TaiTatCaVeText));
            });
        }

        /// <summary>
        /// The Prism event and MessagingCenter subscriptions are released here, so a main page
        /// built again (after a sign-in) does not act twice on one message; this instance's timer
        /// is stopped, and taken from the Settings slot unless a newer page holds it there.
        /// </summary>
        public override void Destroy()
        {
            // Prism removes a subscription by matching the handler delegate, so each Unsubscribe
            // passes the same method group that the constructor subscribed.
            _eventAggregator.GetEvent<FinishGetBookingsEvent>().Unsubscribe(onFinishGetBookingsEvent);
            _eventAggregator.GetEvent<FinishGetBookingCacheEvent>().Unsubscribe(onFinishGetBookingCacheEvent);
            _eventAggregator.GetEvent<FinishDownLoadPDFEvent>().Unsubscribe(onFinishDownLoadPDFEvent);
            _eventAggregator.GetEvent<FinishDownLoadPDFAllEvent>().Unsubscribe(onFinishDownLoadPDFAllEvent);
            _eventAggregator.GetEvent<FinishOpenPDFEvent>().Unsubscribe(onFinishOpenPDFEvent);
            _eventAggregator.GetEvent<RefreshDataEvent>().Unsubscribe(RefreshDanhSach);
            // A MessagingCenter removal must repeat the sender type and message name used when
            // subscribing. Each call here mirrors one subscription in the constructor.
            MessagingCenter.Unsubscribe<MenuBookingPopup, BookingInfo>(this, "thongtintrave");
            MessagingCenter.Unsubscribe<CongThanhToanPopup, string>(this, "vecuatoi_thanhtoanthanhcong");
            MessagingCenter.Unsubscribe<CongThanhToanPopup, string>(this, "vecuatoi_thanhtoanloi");
            MessagingCenter.Unsubscribe<CongThanhToanPopup, string>(this, "hanhkhach_thanhtoanthanhcong");
            MessagingCenter.Unsubscribe<CongThanhToanPopup, string>(this, "hanhkhach_thanhtoanloi");
            MessagingCenter.Unsubscribe<ThongTinHanhKhachViewModel, string>(this, "hanhkhach_thanhtoanloi");
            MessagingCenter.Unsubscribe<MenuBookingPopup, BookingInfo>(this, "booking_download");
            MessagingCenter.Unsubscribe<MenuBookingPopup, BookingInfo>(this, "layhoadon");
            MessagingCenter.Unsubscribe<CommonDataService, string>(this, "language");
            if (Settings.TimerUpdateGUIBooking == _timer)
            {
                Settings.TimerUpdateGUIBooking = null;
            }
            _timer.Stop();
            // The disposed timer is not reused. A new page instance creates its own timer in its
            // constructor.
            _timer.Dispose();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            var mode = parameters.GetNavigationMode();
        }

        private Task task
        {
            get; set;
        }

        #region Command properties

        /// <summary>
        /// Tab descriptor exposed to the view. The handlers change IsActive on the object held in
        /// the field, so a replacement assigned through this setter becomes the object those
        /// handlers change afterwards.
        /// </summary>
        public ItemBookingType BookingCodeAll
        {
            get { return _bookingCodeAll; }
            set
            {
                SetProperty(ref _bookingCodeAll, value, () =>
                {
                    RaisePropertyChanged(nameof(BookingCodeAll));
                });
            }
        }

        public ItemBookingType BookingCodeChuaTT
        {
            get { return _bookingCodeChuaTT; }
            set
            {
                SetProperty(ref _bookingCodeChuaTT, value, () =>
                {
                    RaisePropertyChanged(nameof(BookingCodeChuaTT));
                });
            }
        }

        public ItemBookingType BookingCodeChuaDi
        {
            get { return _bookingCodeChuaDi; }
            set
            {
                SetProperty(ref _bookingCodeChuaDi, value, () =>
                {
                    RaisePropertyChanged(nameof(BookingCodeChuaDi));
                });
            }
        }

        /// <summary>
        /// True when the active tab's visible page is empty or null. The ThongBaoText message and
        /// the list visibility both depend on it, so it must be re-raised after any change to those
        /// lists or to the tab flags.
        /// </summary>
        public bool IsNotShowDanhSach
        {
            // The branches are checked in the order All, then the BookingStatus.Paid tab, then the
            // Unpaid tab, and each branch also needs its IsActive flag. Example: with Unpaid
            // active and 2 visible items, the first two branches fail on their flags and the third
            // returns false. With 0 items it falls through to true.
            get
            {
                if (_bookingCodeAll.IsActive && _danhSachBooking != null && _danhSachBooking.Count > 0)
                {
                    return false;
                }
                else if (_bookingCodeChuaDi.IsActive && _danhSachBookingChuaDi != null && _danhSachBookingChuaDi.Count > 0)
                {
                    return false;
                }
                else if (_bookingCodeChuaTT.IsActive && _danhSachBookingChuaTT != null && _danhSachBookingChuaTT.Count > 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Chooses the empty-list message for whichever tab is active, and returns null whenever a
        /// list is showing.
        /// </summary>
        public string ThongBaoText
        {
            // Example: with the Paid tab active and its list empty, IsNotShowDanhSach is true, the
            // Unpaid branch fails on its flag, and the second branch returns the
            // Message_ticket_have_not_yet_ticket text. Each branch reads IsNotShowDanhSach again,
            // so the getter can evaluate it up to three times.
            get
            {
                if (IsNotShowDanhSach && _bookingCodeChuaTT.IsActive)
                {
                    return TranslateExtension.GetStringTransplated("Message_unpaid_ticket");
                }
                else if (IsNotShowDanhSach && _bookingCodeChuaDi.IsActive)
                {
                    return TranslateExtension.GetStringTransplated("Message_ticket_have_not_yet_ticket");
                }
                else if (IsNotShowDanhSach && _bookingCodeAll.IsActive)
                {
                    return TranslateExtension.GetStringTransplated("Message_no_booking");
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Like the other label getters below, this returns a new lookup on each read and has no
        /// backing field.
        /// </summary>
        public string TitleBannerTranslate
        {
            get
            {
                return TranslateExtension.GetStringTransplated("Ticket_purchase_list");
            }
        }

        public string MaDatChoText
        {
            get
            {
                return TranslateExtension.GetStringTransplated("Booking_code");
            }
        }

        public string MaThanhToanText
        {
            get
            {
                return TranslateExtension.GetStringTransplated("Payment_code");
            }
        }

        public string TrangThaiText
        {
            get
            {
                return TranslateExtension.GetStringTransplated("Payment_status");
            }
        }

        public string ToaXeText
        {
            get
            {
                return TranslateExtension.GetStringTransplated("Coach");
            }
        }

        public string ChoSoText
        {
            get
            {
                return TranslateExtension.GetStringTransplated("Seat");
            }
        }

        public string VeDaTraLaiText
        {
            get
            {
                return TranslateExtension.GetStringTransplated("Tickets_have_been_returned");
            }
        }

        public string ThanhToanTruocThoiHanText
        {
            get
            {
                return TranslateExtension.GetStringTransplated("Please_pay_before_the_deadline");
            }
        }

        public string HetThoiHanThanhToanText
        {
            get
            {
                return TranslateExtension.GetStringTransplated("Payment_has_expired");
            }
        }

        public string XoaMaDatChoText
        {
            get
            {
                return TranslateExtension.GetStringTransplated("Delete_booking");
            }
        }

        public string ThanhToanText
        {
            get
            {
                return TranslateExtension.GetStringTransplated("Payment");
            }
        }

        public string TaiTatCaVeText
        {
            get
            {
                return TranslateExtension.GetStringTransplated("Download_entire_ticket");
            }
        }

        /// <summary>
        /// RefreshDanhSach replaces the backing field directly and raises this name itself, so the
        /// setter runs only when something assigns a whole new list through the property.
        /// </summary>
        public ObservableCollection<BookingInfo> DanhSachBooking
        {
            get
            {
                return _danhSachBooking;
            }
            set
            {
                SetProperty(ref _danhSachBooking, value, () =>
                {
                    RaisePropertyChanged(nameof(DanhSachBooking));
                });
            }
        }

        public ObservableCollection<BookingInfo> DanhSachBookingChuaTT
        {
            get
            {
                return _danhSachBookingChuaTT;
            }
            set
            {
                SetProperty(ref _danhSachBookingChuaTT, value, () =>
                {
                    RaisePropertyChanged(nameof(DanhSachBookingChuaTT));
                });
            }
        }

        public ObservableCollection<BookingInfo> DanhSachBookingChuaDi
        {
            get
            {
                return _danhSachBookingChuaDi;
            }
            set
            {
                SetProperty(ref _danhSachBookingChuaDi, value, () =>
                {
                    RaisePropertyChanged(nameof(DanhSachBookingChuaDi));
                });
            }
        }

        public DelegateCommand GoBackCommand
        {
            get;
        }

        /// <summary>
        /// The command does not wait for this async void method, which returns to it at the first
        /// await.
        /// </summary>
        async private void OnBackCommandExecuted()
        {
            await _navigationService.GoBackAsync();
        }

        public DelegateCommand<object> TapMenuBookingCommand
        {
            get;
        }

        [Obsolete]
        private void OnTapMenuBookingCommandExecuted(object obj)
        {
            // PushAsync is not awaited, so the command returns while the popup opens. The
            // constructor listens for MenuBookingPopup messages named thongtintrave,
            // booking_download and layhoadon.
            PopupNavigation.PushAsync(new MenuBookingPopup((BookingInfo)obj, _myTicketServices, _navigationService));
        }

        public DelegateCommand<object> ChonThanhToanCommand
        {
            get;
        }
        /// <summary>
        /// Pre-selects the payment method saved on the booking by a case-insensitive MaPTTT match.
        /// An empty or unmatched code passes an empty PThucThanhToan instead.
        /// </summary>
        async private void OnChonThanhToanCommandExecuted(object item)
        {
            // The command parameter must be the bound BookingInfo, because the explicit cast
            // throws for any other type.
            BookingInfo booking = (BookingInfo)item;
            var phuongThucThanhToan = new PThucThanhToan { };
            if (!string.IsNullOrEmpty(booking.MaPTTT))
            {
                // Both codes are upper-cased before they are compared, so a saved "abc" matches a
                // listed "ABC". If the list holds duplicates, the first match wins.
                var pThucThanhToan = _commonDataServices.getDSPhuongThucTT().Where(x => x.MaPTTT.ToUpper() == booking.MaPTTT.ToUpper()).FirstOrDefault();
                if (pThucThanhToan != null)
                {
                    phuongThucThanhToan = pThucThanhToan;
                }
            }
            var para = new NavigationParameters
                  {
                      { "frompage", "vecuatoi" },
                      { "phuongthucthanhtoan", phuongThucThanhToan },
                      { "bookinginfo", booking }
                  };
            // The target page receives the booking itself plus the resolved payment method. That
            // method is the empty PThucThanhToan object when no match was found, and never null.
            await _navigationService.NavigateAsync("PhuongThucThanhToan", para);
        }

        public DelegateCommand<object> ChonXoaBookingCommand
        {
            get;
        }
        async private void OnChonXoaBookingCommandExecuted(object item)
        {
            // Nothing is removed unless the user confirms. The casts and lookups below run only
            // after that answer.
            if (await _pageDialogService.DisplayAlertAsync(
                TranslateExtension.GetStringTransplated("Notification"),
                TranslateExtension.GetStringTransplated("Confirm_remove_booking"),
                TranslateExtension.GetStringTransplated("Yes"),
                TranslateExtension.GetStringTransplated("No"))
                )
            {
                BookingInfo booking = (BookingInfo)item;
                // The booking is found again by code in the master list, so an item whose code is
                // no longer stored is ignored, with no dialog and no save.
                BookingInfo bookingInfo = _danhSachBookingBak.Where(x => x.BookingPerson.BookingCode == booking.BookingPerson.BookingCode).FirstOrDefault();
                if (bookingInfo != null)
                {
                    // A booking tied to a signed-in account is deleted on the server first; local
                    // data is left alone if the server says no. Anonymous bookings are removed
                    // locally only.
                    if (!string.IsNullOrEmpty(Settings.Current.UserName) && !string.IsNullOrEmpty(bookingInfo.UserName))
                    {
                        // The server call needs both the current user and the booking's stored
                        // owner to be non-empty. The owner is set when onFinishGetBookingsEvent
                        // first adds the booking.
                        bool result = await _myTicketServices.DeleteBookingByTaiKhoanIDAsync(new BookingCodeItem()
                        {
                            BookingCode = bookingInfo.BookingPerson.BookingCode
                        });

                        if (result)
                        {
                            _danhSachBookingBak.Remove(bookingInfo);
                        }
                        else
                        {
                            await _pageDialogService.DisplayAlertAsync(
                            TranslateExtension.GetStringTransplated("Error_message"),
                            TranslateExtension.GetStringTransplated("Error_message_remove_booking"),
                            TranslateExtension.GetStringTransplated("Close"));
                            return;
                        }
                    }
                    else
                    {
                        _danhSachBookingBak.Remove(bookingInfo);
                    }

                    // Saved before the view lists are updated, so the stored list already lacks
                    // the booking even if a later step throws.
                    _dataService.SaveListBookings();
                    // Remove on a list that does not hold this object just returns false, so all
                    // three lists are tried whichever tab showed the booking. The removal matches
                    // by reference, and the visible lists hold the same object found in the master
                    // list.
                    DanhSachBookingChuaTT.Remove(bookingInfo);
                    DanhSachBookingChuaDi.Remove(bookingInfo);
                    DanhSachBooking.Remove(bookingInfo);
                    RaisePropertyChanged(nameof(ThongBaoText));
                    RaisePropertyChanged(nameof(IsNotShowDanhSach));
                }
            }
        }

        public DelegateCommand<object> ChonTaiVeCommand
        {
            get;
        }

        private void OnChonTaiVeCommandExecuted(object item)
        {
            // An explicit cast of null yields null, so the check below catches a missing
            // parameter, while a non-BookingInfo parameter throws at the cast.
            BookingInfo booking = (BookingInfo)item;
            if (booking != null)
            {
                // The download is not awaited here. onFinishDownLoadPDFAllEvent is the handler
                // that marks every ticket of a booking as downloaded and saves.
                _myTicketServices.DownloadPDFFileAll(booking);
            }
        }

        public DelegateCommand TapAllCommand
        {
            get;
        }
        private void OnTapAllCommandExecuted()
        {
            // Tapping the tab that is already active does nothing at all: it neither pages more
            // items nor re-raises anything.
            if (!_bookingCodeAll.IsActive)
            {
                _bookingCodeAll.IsActive = true;
                _bookingCodeChuaDi.IsActive = false;
                _bookingCodeChuaTT.IsActive = false;
                _bookingCodeAll.RaiseObjChange();
                _bookingCodeChuaDi.RaiseObjChange();
                _bookingCodeChuaTT.RaiseObjChange();

                // Pages are two items. For a list holding 0, 1 or 2 entries, page = Count / 2
                // gives 0, 0 or 1, so Skip is 0, 0 or 2. A list of 1 takes the first two again,
                // and the duplicate check keeps the item it already has from being added twice.
                if (_danhSachBooking != null && _danhSachBooking.Count <= 2)
                {
                    int page = _danhSachBooking.Count / 2;

                    // Ordering by NgayBan descending shows the newest sale first. The same order
                    // must be used everywhere so page offsets line up.
                    var pageBookings = _danhSachBookingBak.OrderByDescending(x => x.NgayBan).Skip(page * 2).Take(2).ToList();
                    // Duplicates are detected by booking code rather than by reference, so an
                    // entry inserted earlier by onFinishGetBookingsEvent is also recognised.
                    foreach (var booking in pageBookings)
                    {
                        if (_danhSachBooking.Where(x => x.BookingPerson.BookingCode == booking.BookingPerson.BookingCode).FirstOrDefault() == null)
                        {
                            _danhSachBooking.Add(booking);
                        }
                    }
                }
                RaisePropertyChanged(nameof(IsNotShowDanhSach));
                RaisePropertyChanged(nameof(ThongBaoText));
                RaisePropertyChanged(nameof(DanhSachBooking));
            }
        }

        public DelegateCommand TapVeChuaThanhToanCommand
        {
            get;
        }
        private void OnTapVeChuaThanhToanExecuted()
        {
            // Uses the same guard and page rule as the All tab, but counts and skips only within
            // BookingStatus.Unpaid bookings. A visible list longer than two is shown as it is,
            // with nothing added.
            if (!_bookingCodeChuaTT.IsActive)
            {
                _bookingCodeAll.IsActive = false;
                _bookingCodeChuaDi.IsActive = false;
                _bookingCodeChuaTT.IsActive = true;
                _bookingCodeAll.RaiseObjChange();
                _bookingCodeChuaDi.RaiseObjChange();
                _bookingCodeChuaTT.RaiseObjChange();

                if (_danhSachBookingChuaTT != null && _danhSachBookingChuaTT.Count <= 2)
                {
                    int page = _danhSachBookingChuaTT.Count / 2;

                    // Status 0 is this tab's filter for unpaid bookings; the same filter is used
                    // in RefreshDanhSach and load-more.
                    var pageBookings = _danhSachBookingBak.OrderByDescending(x => x.NgayBan).Where(x => x.Status == (short)BookingStatus.Unpaid).Skip(page * 2).Take(2).ToList();
                    foreach (var booking in pageBookings)
                    {
                        if (_danhSachBookingChuaTT.Where(x => x.BookingPerson.BookingCode == booking.BookingPerson.BookingCode).FirstOrDefault() == null)
                        {
                            _danhSachBookingChuaTT.Add(booking);
                        }
                    }
                }
                RaisePropertyChanged(nameof(IsNotShowDanhSach));
                RaisePropertyChanged(nameof(ThongBaoText));
                RaisePropertyChanged(nameof(DanhSachBookingChuaTT));
            }
        }

        public DelegateCommand TapVeChuaDiCommand
        {
            get;
        }
        private void OnTapVeChuaDiCommandExecuted()
        {
            // Works like the other tabs, using the BookingStatus.Paid filter. Example: a visible
            // count of 2 gives page 1, so Skip(2) over the paid bookings adds the third and fourth
            // newest, where they exist.
            if (!_bookingCodeChuaDi.IsActive)
            {
                _bookingCodeAll.IsActive = false;
                _bookingCodeChuaDi.IsActive = true;
                _bookingCodeChuaTT.IsActive = false;
                _bookingCodeAll.RaiseObjChange();
                _bookingCodeChuaDi.RaiseObjChange();
                _bookingCodeChuaTT.RaiseObjChange();

                if (_danhSachBookingChuaDi != null && _danhSachBookingChuaDi.Count <= 2)
                {
                    int page = _danhSachBookingChuaDi.Count / 2;

                    // Status 1 is this tab's filter; the same value decides tab moves in the
                    // booking handler and is skipped by the deadline timer.
                    var pageBookings = _danhSachBookingBak.OrderByDescending(x => x.NgayBan).Where(x => x.Status == (short)BookingStatus.Paid).Skip(page * 2).Take(2).ToList();
                    foreach (var booking in pageBookings)
                    {
                        if (_danhSachBookingChuaDi.Where(x => x.BookingPerson.BookingCode == booking.BookingPerson.BookingCode).FirstOrDefault() == null)
                        {
                            _danhSachBookingChuaDi.Add(booking);
                        }
                    }
                }
                RaisePropertyChanged(nameof(IsNotShowDanhSach));
                RaisePropertyChanged(nameof(ThongBaoText));
                RaisePropertyChanged(nameof(DanhSachBookingChuaDi));
            }
        }
        public DelegateCommand<object> TapVeDienTuCommand
        {
            get;
        }
        private void OnTapVeDienTuCommandExecuted(object obj)
        {
            // The as cast returns null for any other parameter type, and the check below then
            // turns the tap into a no-op.
            var ve = obj as BookingInfoItem;
            // While the task property is unfinished, taps are ignored. This method never assigns
            // it, so the gate only works if something else sets it.
            if ((task == null) || (task != null && task.IsCompleted))
            {
                // Status 14 tickets and tickets with no PDF URL cannot be opened or downloaded.
                if (ve != null && ve.Status != (int)BookingInfoStatusEnum.Cancel && !string.IsNullOrEmpty(ve.PDFUrl))
                {
                    // An already-downloaded ticket is opened directly. onFinishOpenPDFEvent reacts
                    // only to failures, so a successful open changes nothing in this class.
                    if (ve.IsDownloadedPDF)
                    {
                        _myTicketServices.OpenPDFFile(ve);
                    }
                    else
                    {
                        // The progress flags are set and raised before the download starts so the
                        // spinner shows at once. FinishDownLoadPDFEvent does not clear them.
                        ve.IsShowProgressBar = true;
                        ve.IsDownloadedPDF = false;
                        ve.RaisePropertyChange(nameof(ve.IsDownloadedPDF));
                        ve.RaisePropertyChange(nameof(ve.IsNotDownloadedPDF));
                        ve.RaisePropertyChange(nameof(ve.IsShowProgressBar));
                        // The owning booking is looked up by the ticket's BookingCode. It is
                        // passed on as found, and is null if that code is no longer stored.
                        var bookingInfo = _danhSachBookingBak.Where(x => x.BookingPerson.BookingCode == ve.BookingCode).FirstOrDefault();
                        _myTicketServices.DownloadPDFFile(ve, false, bookingInfo);
                    }
                }
            }
        }
        public DelegateCommand<object> LoadMoreCommand
        {
            get;
        }
        private async void OnLoadMoreCommandExecuted(object item)
        {
            // The view passes the item being displayed. Any parameter that is not a BookingInfo is
            // ignored through the as cast.
            var booking = item as BookingInfo;
            if (booking != null)
            {
                List<BookingInfo> bookings;
                int page;
                // Only the last visible item of the active tab triggers a load, which fires once
                // the user scrolls to the end.
                if (_bookingCodeChuaTT.IsActive && _danhSachBookingChuaTT.Count - 1 == _danhSachBookingChuaTT.IndexOf(booking))
                {
                    // Count / 2 counts whole pages of two. With Count = 3 (after RefreshDanhSach's
                    // Take(3)) page = 1 and Skip(2) returns the third item again, which the
                    // duplicate check removes. For example, 5 backing items give Skip(2) = items 3
                    // and 4; item 3 is dropped and only item 4 is added.
                    page = _danhSachBookingChuaTT.Count / 2;
                    bookings = _danhSachBookingBak.OrderByDescending(x => x.NgayBan).Where(x => x.Status == (short)BookingStatus.Unpaid).Skip(page * 2).Take(2).ToList();
                    // ToList never returns null, so only the count matters here. An empty page
                    // skips the busy indicator and the delay entirely.
                    if (bookings != null && bookings.Count > 0)
                    {
                        IsBusy = true;
                        // The one-second pause keeps the busy indicator visible before items
                        // arrive.
                        await Task.Delay(1000);
                        // A second trigger during the delay computes the same page from the
                        // unchanged Count. When both resume, the duplicate check stops the later
                        // one from adding the same bookings again.
                        foreach (var nextBooking in bookings)
                        {
                            if (_danhSachBookingChuaTT.Where(x => x.BookingPerson.BookingCode == nextBooking.BookingPerson.BookingCode).FirstOrDefault() == null)
                            {
                                DanhSachBookingChuaTT.Add(nextBooking);
                            }
                        }
                        IsBusy = false;
                    }
                }
                else if (_bookingCodeChuaDi.IsActive && _danhSachBookingChuaDi.Count - 1 == _danhSachBookingChuaDi.IndexOf(booking))
                {
                    page = _danhSachBookingChuaDi.Count / 2;
                    bookings = _danhSachBookingBak.OrderByDescending(x => x.NgayBan).Where(x => x.Status == (short)BookingStatus.Paid).Skip(page * 2).Take(2).ToList();
                    if (bookings != null && bookings.Count > 0)
                    {
                        IsBusy = true;
                        await Task.Delay(1000);
                        foreach (var nextBooking in bookings)
                        {
                            if (_danhSachBookingChuaDi.Where(x => x.BookingPerson.BookingCode == nextBooking.BookingPerson.BookingCode).FirstOrDefault() == null)
                            {
                                DanhSachBookingChuaDi.Add(nextBooking);
                            }
                        }
                        IsBusy = false;
                    }
                }
                else if (_bookingCodeAll.IsActive && _danhSachBooking.Count - 1 == _danhSachBooking.IndexOf(booking))
                {
                    // Example with seven stored bookings and three visible: page 1 adds item 4
                    // (item 3 is a duplicate), page 2 adds items 5 and 6, and page 3 adds item 7.
                    // With seven visible, page 3 returns item 7 again, so the indicator shows for
                    // a second and nothing is added.
                    page = _danhSachBooking.Count / 2;
                    bookings = _danhSachBookingBak.OrderByDescending(x => x.NgayBan).Skip(page * 2).Take(2).ToList();
                    if (bookings != null && bookings.Count > 0)
                    {
                        IsBusy = true;
                        await Task.Delay(1000);
                        foreach (var nextBooking in bookings)
                        {
                            if (_danhSachBooking.Where(x => x.BookingPerson.BookingCode == nextBooking.BookingPerson.BookingCode).FirstOrDefault() == null)
                            {
                                DanhSachBooking.Add(nextBooking);
                            }
                        }
                        IsBusy = false;
                    }
                }
            }
        }

        #endregion
        #region Handler Method Message From Background
        /// <summary>
        /// Builds one BookingInfo from the payload. Tickets are converted to local time and grouped
        /// into legs, and a status comes from a second call. The booking is then merged into the
        /// stored booking with the same code or added as new, and may be shown at the top of the
        /// visible lists.
        /// </summary>
        private async void onFinishGetBookingsEvent(BackGrndMsg msg)
        {
            // Any Code other than the literal "ERROR" is treated as success, null included.
            if (msg.Code != "ERROR")
            {
                // The explicit cast throws InvalidCastException if Data holds another type. This
                // line is outside the try, so the flag reset in the catch does not run for that
                // case.
                var data = (BookingInfoOutput)msg.Data;
                if (data != null)
                {
                    try
                    {
                        // A payload without BookingInfos skips the whole merge but still clears
                        // IsAddBookingToForm below.
                        if (data.BookingInfos != null)
                        {
                            foreach (BookingInfoItem item in data.BookingInfos)
                            {
                                // GiaBaoHiem from settings is divided by 1000 with the division
                                // type of that setting, so an integer value loses its remainder.
                                item.GiaBaoHiem = _commonDataServices.GetSettings().GiaBaoHiem / 1000;
                                // ToLocalTime treats a DateTime of Unspecified kind as UTC and
                                // leaves a Local one unchanged, so the shift depends on the kind
                                // the values arrive with.
                                item.NgayDi = item.NgayDi.ToLocalTime();
                                item.NgayDen = item.NgayDen.ToLocalTime();
                                item.NgayXP = item.NgayXP.ToLocalTime();
                                item.NgayBan = item.NgayBan.ToLocalTime();
                                // A missing payment date becomes 1900-01-01, so the booking's hold
                                // deadline is already in the past and the timer treats it as
                                // expired unless it is paid.
                                item.NgayThanhToan = item.NgayThanhToan.HasValue ? item.NgayThanhToan.Value.ToLocalTime() : new DateTime(1900, 1, 1);
                                // Fetched tickets start as not downloaded, whatever flags any
                                // stored copy had.
                                item.IsDownloadedPDF = false;
                            }

                            // Tickets are grouped by departure date and train number. The first
                            // group becomes the outbound leg and the second the return leg; any
                            // third group is dropped.
                            var legs = data.BookingInfos.GroupBy(c => new
                            {
                                c.NgayDi, //ngay di
                                c.MacTau //so tau
                            })
                                .Select(gcs => new BookingInfoDetail()
                                {
                                    MacTau = gcs.Key.MacTau,
                                    NgayDi = gcs.Key.NgayDi,
                                    DanhSachVe = new ObservableCollection<BookingInfoItem>(gcs.ToList())
                                });

                            // NgayBan starts as now but is overwritten from the groups' first
                            // tickets in the loop below. It keeps DateTime.Now only when
                            // BookingInfos is empty, in which case the code also stays as
                            // data.BookingPerson had it.
                            BookingInfo booking = new BookingInfo
                            {
                                NgayBan = DateTime.Now,
                                IsDownLoadedAll = false,
                                BookingPerson = data.BookingPerson,
                            };
                            // legs is a deferred GroupBy query and this loop runs it once. Groups
                            // come in the order their keys first appear in BookingInfos, so the
                            // server's ticket order decides which train becomes VeChieuDi.
                            foreach (var leg in legs)
                            {
                                if (leg.DanhSachVe != null)
                                {
                                    // Every group holds at least one ticket, so First always finds
                                    // one. The leg's station names and times are taken from that
                                    // ticket.
                                    var firstTicket = leg.DanhSachVe.First();
                                    leg.TenGaDi = firstTicket.TenGaDi;
                                    leg.TenGaDen = firstTicket.TenGaDen;
                                    leg.GioDi = firstTicket.GioDi;
                                    leg.GioDen = firstTicket.GioDen;
                                    leg.NgayDen = firstTicket.NgayDen;

                                    // Booking-level fields are overwritten from each group's first
                                    // ticket, so the last group's values win.
                                    booking.PaymentId = firstTicket.PaymentId;
                                    // The booking code written here is the one used by the status
                                    // call, the master-list match and the visible-list inserts
                                    // below.
                                    booking.BookingPerson.BookingCode = firstTicket.BookingCode;
                                    booking.NgayBan = firstTicket.NgayBan;
                                    booking.ThoiHanGiuVe = firstTicket.NgayThanhToan;
                                }

                                if (booking.VeChieuDi == null)
                                {
                                    leg.IsChieuDi = true;
                                    booking.VeChieuDi = leg;
                                }
                                else if (booking.VeChieuVe == null)
                                {
                                    leg.IsChieuDi = false;
                                    booking.VeChieuVe = leg;
                                }
                            }

                            // Payment status comes from a separate call. If it returns null,
                            // Status keeps its default.
                            var result = await _myTicketServices.GetBookingStatusAsync(new BookingStatusInput
                            {
                                BookingCode = booking.BookingPerson.BookingCode,
                                PaymentId = booking.PaymentId
                            });
                            if (result != null)
                            {
                                // The status cast to short is what the tab filters compare against
                                // BookingStatus values. MaPTTT is later used to pre-select the
                                // payment method.
                                booking.Status = (short)result.PaymentStatus;
                                booking.MaPTTT = result.CongTT;
                            }

                            // An existing booking keeps its owner and downloaded-all flag and is
                            // refreshed in place, so views already holding that object update
                            // without being re-inserted.
                            var bookingBak = _danhSachBookingBak.Where(x => x.BookingPerson.BookingCode == booking.BookingPerson.BookingCode).FirstOrDefault();
                            if (bookingBak != null)
                            {
                                booking.UserName = bookingBak.UserName;
                                booking.IsDownLoadedAll = bookingBak.IsDownLoadedAll;
                                bookingBak.ReloadData(booking);
                                UpdateGUI(bookingBak);
                            }
                            else
                            {
                                // A new booking is owned by whoever is signed in now; that value
                                // later decides whether delete calls the server.
                                booking.UserName = Settings.Current.UserName;
                                // The new booking is appended to the end of the master list. Its
                                // position in the tabs comes from the NgayBan sort, not from list
                                // order.
                                _danhSachBookingBak.Add(booking);
                            }

                            // The new booking goes to the top of the visible lists only when the
                            // caller asked for it, and only into the tab whose Status matches. On
                            // the not-travelled tab it is also removed from the unpaid list, since
                            // paying moved it across.
                            if (Settings.IsAddBookingToForm)
                            {
                                // This finds bookingBak for a known code, or the booking just
                                // added, so the visible lists receive the object held in the
                                // master list.
                                var storedBooking = _danhSachBookingBak.Where(x => x.BookingPerson.BookingCode == booking.BookingPerson.BookingCode).FirstOrDefault();
                                if (storedBooking != null)
                                {
                                    // Example: with the All tab active, a fetched unpaid booking
                                    // matches neither branch and goes only into DanhSachBooking.
                                    // The unpaid visible list picks it up at the next
                                    // RefreshDanhSach.
                                    if (_bookingCodeChuaTT.IsActive && storedBooking.Status == (short)BookingStatus.Unpaid)
                                    {
                                        if (DanhSachBookingChuaTT.Where(x => x.BookingPerson.BookingCode == storedBooking.BookingPerson.BookingCode).FirstOrDefault() == null)
                                        {
                                            DanhSachBookingChuaTT.Insert(0, storedBooking);
                                        }
                                    }
                                    else if (_bookingCodeChuaDi.IsActive && storedBooking.Status == (short)BookingStatus.Paid)
                                    {
                                        if (DanhSachBookingChuaDi.Where(x => x.BookingPerson.BookingCode == storedBooking.BookingPerson.BookingCode).FirstOrDefault() == null)
                                        {
                                            DanhSachBookingChuaDi.Insert(0, storedBooking);
                                        }

                                        var unpaidBooking = DanhSachBookingChuaTT.Where(x => x.BookingPerson.BookingCode == storedBooking.BookingPerson.BookingCode).FirstOrDefault();
                                        if (unpaidBooking != null)
                                        {
                                            DanhSachBookingChuaTT.Remove(unpaidBooking);
                                        }
                                    }

                                    // The all-bookings list gets the insert whichever tab is
                                    // active, as long as the code is not already there.
                                    if (DanhSachBooking.Where(x => x.BookingPerson.BookingCode == storedBooking.BookingPerson.BookingCode).FirstOrDefault() == null)
                                    {
                                        DanhSachBooking.Insert(0, storedBooking);
                                    }
                                }
                            }

                            // TauDi and TauVe are cleared only when a BookingCode was set, while
                            // BookingCode itself ends null in both cases.
                            if (!string.IsNullOrEmpty(Settings.BookingCode))
                            {
                                Settings.BookingCode = null;
                                Settings.TauDi = null;
                                Settings.TauVe = null;
                            }

                            booking = null;
                            Settings.BookingCode = null;
                            // These are raised after the inserts, so the empty-list message hides
                            // as soon as a booking lands in the active tab.
                            RaisePropertyChanged(nameof(IsNotShowDanhSach));
                            RaisePropertyChanged(nameof(ThongBaoText));
                        }
                        // The flag is cleared on success and on exception. On the error branch it
                        // is cleared only when a message is shown.
                        Settings.IsAddBookingToForm = false;
                    }
                    catch (System.Exception)
                    {
                        Settings.IsAddBookingToForm = false;
                        return;
                    }
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(msg.Message))
                {
                    await _pageDialogService.DisplayAlertAsync(
                            TranslateExtension.GetStringTransplated("Error_message"),
                            msg.Message,
                            TranslateExtension.GetStringTransplated("Close"));

                    Settings.IsAddBookingToForm = false;
                }
            }
        }

        /// <summary>
        /// Only the success code matters. An ERROR from the cache load shows nothing and leaves the
        /// visible lists as they are.
        /// </summary>
        private void onFinishGetBookingCacheEvent(BackGrndMsg msg)
        {
            if (msg.Code != "ERROR")
            {
                RefreshDanhSach();
            }
        }

        /// <summary>
        /// Handles the result of a single-ticket download. It recomputes only the booking-level
        /// flag and does not touch the ticket's own flags.
        /// </summary>
        private async void onFinishDownLoadPDFEvent(BackGrndMsg msg)
        {
            if (msg.Code != "ERROR")
            {
                // Data carries the booking code as a string; the cast fails on any other type.
                var bookingCode = (string)msg.Data;
                // Matching is by booking code in the master list, and a code no longer stored is
                // ignored without a save.
                var booking = _danhSachBookingBak.Where(x => x.BookingPerson.BookingCode == bookingCode).FirstOrDefault();
                if (booking != null)
                {
                    // Downloaded-all becomes true only when no ticket on either leg still has
                    // IsDownloadedPDF false. An empty or null leg counts as done.
                    bool checkDownloadedAll = true;
                    if (booking.VeChieuDi != null && booking.VeChieuDi.DanhSachVe != null)
                    {
                        // Example: an outbound leg with two tickets, one of them still with
                        // IsDownloadedPDF false, leaves checkDownloadedAll false whatever the
                        // return leg holds.
                        var ve = booking.VeChieuDi.DanhSachVe.Where(x => x.IsDownloadedPDF == false).FirstOrDefault();
                        if (ve != null)
                        {
                            checkDownloadedAll = false;
                        }
                    }
                    if (booking.VeChieuVe != null && booking.VeChieuVe.DanhSachVe != null)
                    {
                        var ve = booking.VeChieuVe.DanhSachVe.Where(x => x.IsDownloadedPDF == false).FirstOrDefault();
                        if (ve != null)
                        {
                            checkDownloadedAll = false;
                        }
                    }
                    if (checkDownloadedAll)
                    {
                        booking.IsDownLoadedAll = true;
                        // Only IsShowTaiVe is re-raised, and this handler never sets
                        // IsDownLoadedAll back to false, so a booking once marked stays marked.
                        booking.RaisePropertyChange(nameof(booking.IsShowTaiVe));
                    }
                    // Saved whether or not every ticket is done, so any per-ticket flags already
                    // changed are stored too.
                    _dataService.SaveListBookings();
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(msg.Message))
                {
                    await _pageDialogService.DisplayAlertAsync(
                            TranslateExtension.GetStringTransplated("Error_message"),
                            msg.Message,
                            TranslateExtension.GetStringTransplated("Close"));
                }
            }
        }

        /// <summary>
        /// Unlike onFinishDownLoadPDFEvent, a success here also shows msg.Message in a Notification
        /// dialog.
        /// </summary>
        private async void onFinishDownLoadPDFAllEvent(BackGrndMsg msg)
        {
            if (msg.Code != "ERROR")
            {
                var bookingCode = (string)msg.Data;
                var booking = _danhSachBookingBak.Where(x => x.BookingPerson.BookingCode == bookingCode).FirstOrDefault();
                if (booking != null)
                {
                    if (booking.VeChieuDi != null && booking.VeChieuDi.DanhSachVe != null)
                    {
                        foreach (var item in booking.VeChieuDi.DanhSachVe)
                        {
                            // Every ticket on both legs is marked downloaded and its spinner is
                            // hidden, without checking the tickets one by one.
                            item.IsDownloadedPDF = true;
                            item.IsShowProgressBar = false;
                            item.RaiseObjChange();
                        }
                    }
                    if (booking.VeChieuVe != null && booking.VeChieuVe.DanhSachVe != null)
                    {
                        foreach (var item in booking.VeChieuVe.DanhSachVe)
                        {
                            item.IsDownloadedPDF = true;
                            item.IsShowProgressBar = false;
                            item.RaiseObjChange();
                        }
                    }
                    // Unlike the single-ticket handler, this sets IsDownLoadedAll unconditionally
                    // once the booking is found.
                    booking.IsDownLoadedAll = true;
                    booking.RaisePropertyChange(nameof(booking.IsShowTaiVe));
                    _dataService.SaveListBookings();
                }

                // Shown whether or not the booking was found locally.
                await _pageDialogService.DisplayAlertAsync(
                        TranslateExtension.GetStringTransplated("Notification"),
                        msg.Message,
                        TranslateExtension.GetStringTransplated("Close"));
            }
            else
            {
                if (!string.IsNullOrEmpty(msg.Message))
                {
                    await _pageDialogService.DisplayAlertAsync(
                            TranslateExtension.GetStringTransplated("Error_message"),
                            msg.Message,
                            TranslateExtension.GetStringTransplated("Close"));
                }
            }
        }

        /// <summary>
        /// Success is ignored. Only an ERROR code shows its message, even when that message is
        /// empty.
        /// </summary>
        private async void onFinishOpenPDFEvent(BackGrndMsg msg)
        {
            if (msg.Code == "ERROR")
            {
                await _pageDialogService.DisplayAlertAsync(
                        TranslateExtension.GetStringTransplated("Error_message"),
                        msg.Message,
                        TranslateExtension.GetStringTransplated("Close"));
            }
        }

        /// <summary>
        /// New collections are created and property change is raised for each, not filled in place.
        /// The one-second delay runs first so the data can settle before being read.
        /// </summary>
        private async void RefreshDanhSach()
        {
            await Task.Delay(1000);
            // Three items are taken while paging works in steps of two, so the first load-more
            // recomputes page 1 and skips item 3 as a duplicate.
            _danhSachBookingChuaTT = new ObservableCollection<BookingInfo>(_danhSachBookingBak.OrderByDescending(x => x.NgayBan).Where(x => x.Status == (short)BookingStatus.Unpaid).Take(3));
            _danhSachBookingChuaDi = new ObservableCollection<BookingInfo>(_danhSachBookingBak.OrderByDescending(x => x.NgayBan).Where(x => x.Status == (short)BookingStatus.Paid).Take(3));
            _danhSachBooking = new ObservableCollection<BookingInfo>(_danhSachBookingBak.OrderByDescending(x => x.NgayBan).Take(3));

            // The fields are replaced without going through the setters, so these raises are what
            // make the views bind to the new collections. A load-more that resumes after a refresh
            // adds to the new collection, because it reads the field and property again after its
            // delay, but its page was computed from the old count.
            RaisePropertyChanged(nameof(IsNotShowDanhSach));
            RaisePropertyChanged(nameof(ThongBaoText));
            RaisePropertyChanged(nameof(DanhSachBooking));
            RaisePropertyChanged(nameof(DanhSachBookingChuaDi));
            RaisePropertyChanged(nameof(DanhSachBookingChuaTT));
        }

        /// <summary>
        /// Re-raises every level: booking, each leg, and each ticket, because label text is read
        /// from translations at get time.
        /// </summary>
        private void UpdateGUI(BookingInfo bookingInfo)
        {
            // A null booking is ignored, and null legs or ticket lists are skipped. A booking
            // without VeChieuVe re-raises only itself and its outbound leg.
            if (bookingInfo != null)
            {
                bookingInfo.RaiseObjChange();
                if (bookingInfo.VeChieuDi != null)
                {
                    bookingInfo.VeChieuDi.RaiseObjChange();
                    if (bookingInfo.VeChieuDi.DanhSachVe != null)
                    {
                        foreach (var ve in bookingInfo.VeChieuDi.DanhSachVe)
                        {
                            ve.RaiseObjChange();
                        }
                    }
                }
                if (bookingInfo.VeChieuVe != null)
                {
                    bookingInfo.VeChieuVe.RaiseObjChange();
                    if (bookingInfo.VeChieuVe.DanhSachVe != null)
                    {
                        foreach (var ve in bookingInfo.VeChieuVe.DanhSachVe)
                        {
                            ve.RaiseObjChange();
                        }
                    }
                }
            }
        }
        #endregion
        #region Handler Clock Timer Method
        /// <summary>
        /// Because the tick is marshalled to the UI thread, the master list is enumerated on the
        /// same thread the event handlers and commands change it on.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            // Only non-Status-1 bookings past their hold deadline are selected. Where never
            // returns null, so the check below always passes.
            var bookings = _danhSachBookingBak.Where(x => x.Status != (short)BookingStatus.Paid && DateTime.Now > x.ThoiHanGiuVe);
            if (bookings != null)
            {
                foreach (var booking in bookings)
                {
                    // Example: a BookingStatus.Unpaid booking held until 10:00:00 is picked at the
                    // first tick after that time and again on every later tick, since nothing here
                    // changes its status or deadline.
                    if (DateTime.Now >= booking.ThoiHanGiuVe)
                    {
                        // Only the two expiry-related properties are raised. Status is not
                        // changed, so the booking stays in whatever tab its Status puts it.
                        booking.RaisePropertyChange(nameof(booking.IsShowHetHanThanhToan));
                        booking.RaisePropertyChange(nameof(booking.IsShowThanhToan));
                        // Saves once per expired booking on every tick, even if it was already
                        // expired at the last tick.
                        _dataService.SaveListBookings();
                    }
                }
            }
        }
        #endregion
    }
}
