/*
 * Backs the page for returning tickets. On first navigation it reads the "booking" parameter and
 * asks the ticket service for its return-ticket data. The result arrives through
 * FinishGetBookingTraVeEvent. The handler converts the ticket times to local time and groups the
 * tickets by departure date and train code into at most two legs. It then fetches the payment
 * status, copies the arrival details from the original booking, and refreshes the bindings. The
 * user toggles tickets with ItemSelectedCommand. ChonTraVeCommand moves on to "DanhSachVeChonTra"
 * only when at least one ticket is checked; otherwise it shows an alert.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Infra.Common.Events;
using Infra.Common.Form.Helpers;
using Infra.Common.ViewModels;
using GarsaTec.Common.Dto;
using GarsaTec.Common.Events;
using GarsaTec.Common.Models;
using GarsaTec.Common.Helpers;
using GarsaTec.Common.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System.Collections.ObjectModel;
using GarsaTec.Common.Helpers.Converter;
using System.Collections.Generic;
using Infra.Common.Form.Services;

namespace GarsaTec.MyTicket.ViewModels
{
	public class ThongTinTraVePageViewModel : ChildBaseViewModel
	{
        private MyTicket.Services.IMyTicketDataService _dataService;
        private MyTicket.Services.IMyTicketService _myTicketServices;
        private ICommonDataService _commonDataServices;
        private VeTraOnline _veTraOnline;
        private BookingInfoTraVe _bookingTraVe;
        /// <summary>
        /// This is the booking passed in on first navigation. It supplies the booking code, mobile,
        /// email, payment id and the arrival details used when building the result.
        /// </summary>
        private BookingInfo _booking { get; set; }
        private int OTPType { get; set; }
        /// <summary>
        /// This holds the last navigation started by ChonTraVeCommand, so repeated taps are ignored
        /// while that navigation is still running.
        /// </summary>
        private Task task { get; set; }
        public ThongTinTraVePageViewModel(INavigationService navigationService, 
                                            MyTicket.Services.IMyTicketDataService dataService,
                                            MyTicket.Services.IMyTicketService myTicketServices,
                                            ICommonDataService commonDataServices,
                                            IEventAggregator eventAggregator,
                                            IPageDialogService pageDialogService) : base(navigationService, eventAggregator, pageDialogService)
		{
            this._eventAggregator = eventAggregator;
            this._myTicketServices = myTicketServices;
            this._dataService = dataService;
            this._commonDataServices = commonDataServices;
            this._pageDialogService = pageDialogService;

            _bookingTraVe = new BookingInfoTraVe();
            _veTraOnline = new VeTraOnline();

            GoBackCommand = new DelegateCommand(OnBackCommandExecuted);
            ChonTraVeCommand = new DelegateCommand(OnChonTraVeCommandExecuted);
            ItemSelectedCommand= new DelegateCommand<Object>(OnItemSelectedCommandExecuted);

            // Results arrive through this event, not from the service call's return value;
            // UIThread runs the handler on the UI thread, since it updates the page and shows
            // dialogs.
            _eventAggregator.GetEvent<FinishGetBookingTraVeEvent>().Subscribe(onFinishGetThongTinTraVeOnlineEvent, ThreadOption.UIThread);
            // The field is set directly, without notification, so the page starts in its loading
            // state. It stays there until a successful event sets IsLoading to false.
            _isLoading = true;
        }

        public override void Destroy()
        {
            // Unsubscribing stops the event aggregator from calling this view model after the page
            // is destroyed.
            _eventAggregator.GetEvent<FinishGetBookingTraVeEvent>().Unsubscribe(onFinishGetThongTinTraVeOnlineEvent);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Data is fetched only on a new navigation. Coming back to this page does not fetch it
            // again.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                _booking = parameters.GetValue<BookingInfo>("booking");
                if (_booking != null)
                {
                   // The returned task is not awaited, because the response comes through the
                   // event. _booking.BookingPerson must be non-null here.
                   _myTicketServices.GetBookingInfoTraVeAsync(new BookingInfoInput { bookingCode = _booking.BookingPerson.BookingCode, mobile = _booking.BookingPerson.Mobile, email = _booking.BookingPerson.Email });
                }
            }
            else
            {
                // When a page returns here with "isback" set to true, this page goes back as well,
                // so the user ends up two pages back.
                if( parameters.GetValue<bool>("isback"))
                {
                     _navigationService.GoBackAsync();
                }                
            }
        }

        public VeTraOnline VeTraOnline
        {
            get { return _veTraOnline; }
            set { SetProperty(ref _veTraOnline, value, () => RaisePropertyChanged(nameof(VeTraOnline))); }
        }

        public BookingInfoTraVe BookingTraVe
        {
            get { return _bookingTraVe; }
            set { SetProperty(ref _bookingTraVe, value, () => RaisePropertyChanged(nameof(BookingTraVe))); }
        }

        public bool IsEnabledTraVe
        {
            get
            {
                // Only a status of 1 enables the return button. Until the event arrives,
                // _veTraOnline is the empty instance made in the constructor.
                if (_veTraOnline.Status != 1)
                    return false;
                return true;
            }
        }
        public double OpacityTraVe
        {
            get
            {
                // Any status other than 1 dims the button to 0.7.
                if (_veTraOnline.Status != 1)
                    return .7;
                return 1;
            }
        }

        bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                SetProperty(ref _isLoading, value, () => RaisePropertyChanged(nameof(IsLoading)));
                // IsShow is derived from _isLoading, so it has to be notified along with it.
                RaisePropertyChanged(nameof(IsShow));
            }
        }
        public bool IsShow => !_isLoading;

        #region Commands
        public DelegateCommand GoBackCommand { get; }
        private async void OnBackCommandExecuted()
        {
            await _navigationService.GoBackAsync();
        }

        public DelegateCommand ChonTraVeCommand { get; }
        private async void OnChonTraVeCommandExecuted()
        {
            if (task == null || (task != null && task.IsCompleted))
            {
                // Checked tickets are counted over both legs. For example, 2 checked outbound
                // tickets and 1 checked return ticket give 3, which leads to navigation; 0 shows
                // the warning instead.
                if (_bookingTraVe.VeChieuDi != null || _bookingTraVe.VeChieuVe != null)
                {
                    int nSlVe = 0;
                    if (_bookingTraVe.VeChieuDi != null && _bookingTraVe.VeChieuDi.DanhSachVe != null)
                    {
                        nSlVe = _bookingTraVe.VeChieuDi.DanhSachVe.Where(x => x.IsCheckedTraVe).Count();
                    }
                    if (_bookingTraVe.VeChieuVe != null && _bookingTraVe.VeChieuVe.DanhSachVe != null)
                    {
                        nSlVe += _bookingTraVe.VeChieuVe.DanhSachVe.Where(x => x.IsCheckedTraVe).Count();
                    }

                    if (nSlVe > 0)
                    {
                        var parametersGo = new NavigationParameters();
                        parametersGo.Add("bookingtrave", _bookingTraVe);                        
                        task = _navigationService.NavigateAsync("DanhSachVeChonTra", parametersGo);
                    }
                    else
                    {
                        //Thông báo xử lý ở đây
                        await _pageDialogService.DisplayAlertAsync(
                            TranslateExtension.GetStringTransplated("Notification"),
                            TranslateExtension.GetStringTransplated("Message_warning_return_ticket"),
                            TranslateExtension.GetStringTransplated("Close"));

                    }
                }
            }
        }

        public DelegateCommand<Object> ItemSelectedCommand { get; }
        private void OnItemSelectedCommandExecuted(object obj)
        {
            // Anything that is not a VeBan is ignored, as is any ticket whose IsShowCheckTraVe is
            // false.
            VeBan objVe = obj as VeBan;
            if(objVe!=null)
            {
                if (objVe.IsShowCheckTraVe)
                {
                    objVe.IsCheckedTraVe = !objVe.IsCheckedTraVe;
                    // The change is raised here on the ticket itself so that the list row bound to
                    // it updates.
                    objVe.RaisePropertyChange(nameof(objVe.IsCheckedTraVe));
                }
            }            
        }
        #endregion

        #region Event             
        private async void onFinishGetThongTinTraVeOnlineEvent(BackGrndMsg msg)
        {
            // Any code other than "ERROR" is treated as success. The cast throws
            // InvalidCastException if Data is not a BookingInfoTraVeOutput.
            if (msg.Code != "ERROR")
            {
                BookingInfoTraVeOutput dataOutput = (BookingInfoTraVeOutput)msg.Data;
                if (dataOutput != null)
                {
                    if (dataOutput.VeTraOnline != null)
                    {
                        // When the output has no VeTraOnline, the previous value is kept.
                        _veTraOnline = dataOutput.VeTraOnline;
                    }
                    this.OTPType = dataOutput.OTPType;
                    if (dataOutput.VeBan != null)
                    {
                        foreach (VeBan objVeBan in dataOutput.VeBan)
                        {
                            // Times are converted before grouping, so the groups use local dates
                            // and times.
                            objVeBan.NgayDi = objVeBan.NgayDi.ToLocalTime();
                            objVeBan.NgayXP = objVeBan.NgayXP.ToLocalTime();
                            objVeBan.NgayBan = objVeBan.NgayBan.ToLocalTime();
                            // All checks are cleared, so no ticket starts out selected.
                            objVeBan.IsCheckedTraVe = false;
                        }

                        // Nhóm danh sách vé theo ngày đi và mã tàu
                        IEnumerable<BookingInfoDetailTraVe> detailGroups = from c in dataOutput.VeBan
                                                                           group c by new { c.NgayDi, c.MacTau }
                                     into gcs
                                                                           select new BookingInfoDetailTraVe()
                                                                           {
                                                                               MacTau = gcs.Key.MacTau,
                                                                               NgayDi = gcs.Key.NgayDi,
                                                                               DanhSachVe = new ObservableCollection<VeBan>((from v in gcs select v).ToList()),
                                                                           };

                        // The grouping query is deferred and runs in the loop below. Groups come
                        // out in the order their first ticket appears in dataOutput.VeBan. For
                        // example, SE1 tickets listed before SE2 tickets on one date make SE1 the
                        // outbound leg.
                        _bookingTraVe = new BookingInfoTraVe();
                        _bookingTraVe.BookingPerson = dataOutput.BookingPerson;
                        foreach (BookingInfoDetailTraVe objBookingDetail in detailGroups)
                        {
                            if (objBookingDetail.DanhSachVe != null)
                            {
                                // Every group holds at least one ticket, so First() always has a
                                // value. The leg's station names and departure time are taken from
                                // that ticket.
                                VeBan objVe = objBookingDetail.DanhSachVe.First();
                                objBookingDetail.TenGaDi = objVe.TenGaDi;
                                objBookingDetail.TenGaDen = objVe.TenGaDen;
                                objBookingDetail.GioDi = objVe.GioDi;

                                // dataOutput.BookingPerson must be non-null here. Each group
                                // writes its own booking code, so the last group's code is the one
                                // kept.
                                _bookingTraVe.BookingPerson.BookingCode = objVe.BookingCode;
                            }

                            // The first group becomes the outbound leg and the second the return
                            // leg. A third or later group is attached to neither.
                            if (_bookingTraVe.VeChieuDi == null)
                            {
                                objBookingDetail.IsChieuDi = true;
                                _bookingTraVe.VeChieuDi = objBookingDetail;
                            }
                            else if (_bookingTraVe.VeChieuVe == null)
                            {
                                objBookingDetail.IsChieuDi = false;
                                _bookingTraVe.VeChieuVe = objBookingDetail;
                            }
                        }

                        // Call service status, with the payment of the booking this page was
                        // opened for.
                        if (_booking != null)
                        {
                            _bookingTraVe.PaymentId = _booking.PaymentId;
                        }
                        // This is awaited after the legs are built. If there is no output, Status
                        // keeps its default.
                        var statusOutput = await _myTicketServices.GetBookingStatusAsync(new BookingStatusInput { BookingCode = _bookingTraVe.BookingPerson.BookingCode, PaymentId = _bookingTraVe.PaymentId });
                        if (statusOutput != null)
                        {
                            _bookingTraVe.Status = (short)statusOutput.PaymentStatus;
                        }

                        // Copy ngày đến, giờ đến, thời gian đi tàu và tên ga từ _booking
                        if (_booking != null)
                        {
                            _bookingTraVe.LockBD = _booking.NgayBan;

                            // Each leg is copied only when both the original booking and the new
                            // result have it.
                            if (_booking.VeChieuDi != null && _bookingTraVe.VeChieuDi != null)
                            {
                                _bookingTraVe.VeChieuDi.NgayDen = _booking.VeChieuDi.NgayDen;
                                _bookingTraVe.VeChieuDi.GioDen = _booking.VeChieuDi.GioDen;
                                _bookingTraVe.VeChieuDi.ThoiGianDiTau = _booking.VeChieuDi.ThoiGianDiTau;
                                _bookingTraVe.VeChieuDi.TenGaDi = _booking.VeChieuDi.TenGaDi;
                                _bookingTraVe.VeChieuDi.TenGaDen = _booking.VeChieuDi.TenGaDen;
                            }
                            if (_booking.VeChieuVe != null && _bookingTraVe.VeChieuVe != null)
                            {
                                _bookingTraVe.VeChieuVe.NgayDen = _booking.VeChieuVe.NgayDen;
                                _bookingTraVe.VeChieuVe.GioDen = _booking.VeChieuVe.GioDen;
                                _bookingTraVe.VeChieuVe.ThoiGianDiTau = _booking.VeChieuVe.ThoiGianDiTau;
                                _bookingTraVe.VeChieuVe.TenGaDi = _booking.VeChieuVe.TenGaDi;
                                _bookingTraVe.VeChieuVe.TenGaDen = _booking.VeChieuVe.TenGaDen;
                            }
                        }
                    }
                    // These fields were assigned directly, bypassing the property setters, so
                    // every bound property is raised here. An output of null leaves the page
                    // loading.
                    IsLoading = false;
                    RaisePropertyChanged(nameof(VeTraOnline));
                    RaisePropertyChanged(nameof(BookingTraVe));                    
                    RaisePropertyChanged(nameof(IsEnabledTraVe));
                    RaisePropertyChanged(nameof(OpacityTraVe));
                }
            }
            else
            {
                // An error that comes with no message shows nothing, and the page stays in its
                // loading state.
                if (!string.IsNullOrEmpty(msg.Message))
                {
                    await _pageDialogService.DisplayAlertAsync(
                            TranslateExtension.GetStringTransplated("Error_message"),
                            msg.Message,
                            TranslateExtension.GetStringTransplated("Close"));
                }
            }
        }
        #endregion
    }
}
