/*
 * Runs a two-step flow over the tickets checked in a BookingInfoTraVe. OnNavigatedTo builds
 * inputRequestTraVe from those tickets. ChonTraVeCommand first sends that input through
 * TaoYeuCauTraVeAsync. When the FinishTaoYeuCauTraVeEvent handler sees Status 1, the page moves to
 * its second step, where the same command sends the typed MaXacNhan and the stored request guid
 * through ConfirmRequestTraVeAsync. Results arrive only through the two event aggregator
 * subscriptions, which run on the UI thread, clear the click locks and show dialogs. The shared
 * _task field holds back three of the commands while an earlier call runs, and a one-second timer
 * counts down CountDownResend for resending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Infra.Common.Events;
using Infra.Common.Form.Helpers;
using Infra.Common.ViewModels;
using GarsaTec.Common.Dto;
using GarsaTec.Common.Events;
using GarsaTec.Common.Models;
using GarsaTec.MyTicket.Controls.Popups;
using GarsaTec.MyTicket.Services;
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace GarsaTec.MyTicket.ViewModels
{
    public class DanhSachVeChonTraPageViewModel : ChildBaseViewModel
    {
        IMyTicketService _myTicketServices;

        string _maXacNhan;
        int _countDownResend;
        bool _isSendedRequestTraVe;
        bool _isCheckedEmail;
        
        BookingInfoTraVe _bookingTraVe;

        /// <summary>
        /// Holds the last task a command started, either a navigation or a service call. Commands
        /// act only when it is null or completed, so a second call cannot start while one is still
        /// running. Its result is never read, because outcomes come through the event subscribers.
        /// </summary>
        Task _task { get; set; }

        /// <summary>
        /// Set as soon as ChonTraVeCommand starts its dialog flow. It is cleared on a "No" answer,
        /// on an empty code, or when either finish event arrives, so taps made while a dialog or
        /// request is pending are ignored.
        /// </summary>
        bool _isClickedXacNhan { get; set; }

        /// <summary>
        /// Set when GuiMaXacNhanCommand sends a request and cleared only by the
        /// FinishTaoYeuCauTraVeEvent handler, so at most one resend is pending at a time.
        /// </summary>
        bool _isSendMaXacNhan { get; set; }

        /// <summary>
        /// A new timer is created on each successful request, and any existing timer is disposed in
        /// Destroy.
        /// </summary>
        Timer _timer          { get; set; }
        DateTime _timeOut     { get; set; }
        /// <summary>
        /// Filled from a successful request result and sent back with the code in
        /// ConfirmRequestTraVeInput, which ties the confirmation to that request.
        /// </summary>
        string _requestGuid   { get; set; }

        int OTPType           { get; set; }

        /// <summary>
        /// Built once in OnNavigatedTo on a new navigation and reused unchanged for the first
        /// request and for every resend.
        /// </summary>
        YeuCauTraVeInput inputRequestTraVe { get; set; }
        public string MaXacNhan
        {
            get => _maXacNhan;
            set => SetProperty(ref _maXacNhan, value, () =>
            {
                RaisePropertyChanged(nameof(MaXacNhan));
            }, nameof(MaXacNhan));
        }

        public int CountDownResend
        {
            get => _countDownResend;
            set => SetProperty(ref _countDownResend, value, () =>
            {
                RaisePropertyChanged(nameof(CountDownResend));
            }, nameof(CountDownResend));
        }


        public bool IsSendedRequestTraVe
        {
            get => _isSendedRequestTraVe;
            set => SetProperty(ref _isSendedRequestTraVe, value, () =>
            {
                RaisePropertyChanged(nameof(IsSendedRequestTraVe));
            }, nameof(IsSendedRequestTraVe));
        }

        public bool IsCheckedEmail
        {
            get => _isCheckedEmail;
            set => SetProperty(ref _isCheckedEmail, value, () =>
            {
                RaisePropertyChanged(nameof(IsCheckedEmail));
            }, nameof(IsCheckedEmail));
        }

        public BookingInfoTraVe BookingTraVe
        {
            get => _bookingTraVe;
            set => SetProperty(ref _bookingTraVe, value, () =>
            {
                RaisePropertyChanged(nameof(BookingTraVe));
            }, nameof(BookingTraVe));
        }

        public string TimeOutText
        {
            // Example: a timeout of 14:05 on 3 March 2024 shows as "14:05 03/03/2024". The
            // server sends it in UTC, like its other times, so it is shown in local time.
            get => _timeOut.ToLocalTime().ToString("HH:mm dd/MM/yyyy");
        }

        /// <summary>
        /// Example: with 30 seconds left the text is the "Return_code" string followed by " (30s)".
        /// At zero or below only the string is shown. The text is refreshed on each timer tick.
        /// </summary>
        public string GuiLaiMaText
        {
            get
            {
                if(_countDownResend <= 0)
                    return TranslateExtension.GetStringTransplated("Return_code");
                return TranslateExtension.GetStringTransplated("Return_code") + " (" + _countDownResend.ToString() + "s)";
            }
        }

        /// <summary>
        /// Switches from the "Continue" text to the "Ticket_cancellation" text once a request has
        /// succeeded; it is raised everywhere _isSendedRequestTraVe changes.
        /// </summary>
        public string TraVeText
        {
            get
            {
                 return _isSendedRequestTraVe? TranslateExtension.GetStringTransplated("Ticket_cancellation") : 
                                               TranslateExtension.GetStringTransplated("Continue"); 
                     
            }
        }

        /// <summary>
        /// Uses the same flag as TraVeText: "Orange" after a successful request, "#2FA4E7" before
        /// one.
        /// </summary>
        public string BackGroundTraVe
        {
            get
            {
                return _isSendedRequestTraVe? "Orange" : "#2FA4E7"; 
                     
            }
        }

        /// <summary>
        /// True once the countdown has reached zero or less; for example it is false with 5 seconds
        /// left. timer_Tick raises it on every tick, including the final tick that stops the timer.
        /// </summary>
        public bool IsDisabledGuiMa
        {
            get
            {
                if(_countDownResend <= 0)
                    return true;
                return false;
            }
        }
        
        /// <summary>
        /// The inverse of _isSendedRequestTraVe, so it must be raised together with
        /// IsSendedRequestTraVe.
        /// </summary>
        public bool IsNoneRequestTraVe
        {
            get => !_isSendedRequestTraVe;
        }

        public string TieuDeText
        {
            get=> TranslateExtension.GetStringTransplated("List_ticket_to_return");
        }

        public string MaDatChoText
        {
            get => TranslateExtension.GetStringTransplated("Booking_code").ToUpper();
        }
    #region Command
        public DelegateCommand GoBackCommand { get; }

        /// <summary>
        /// On the second step, going back does not leave the page. It only clears
        /// _isSendedRequestTraVe and refreshes the four bound values that depend on it, returning
        /// the view to the first step. Only from the first step does it navigate back.
        /// </summary>
        void OnBackCommandExecuted()
        {   
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                if(_isSendedRequestTraVe)
                {
                    _isSendedRequestTraVe = !_isSendedRequestTraVe;
                    RaisePropertyChanged(nameof(IsSendedRequestTraVe));
                    RaisePropertyChanged(nameof(IsNoneRequestTraVe));
                    RaisePropertyChanged(nameof(TraVeText));
                    RaisePropertyChanged(nameof(BackGroundTraVe));
                  
                    return;
                }
                _task = _navigationService.GoBackAsync();   
            }
        }


        public DelegateCommand ChonTraVeCommand { get; }

        /// <summary>
        /// Which step runs depends on _isSendedRequestTraVe: false creates the request, true
        /// confirms it with the code. The method is async void, so the lock fields, not the caller,
        /// keep taps from overlapping.
        /// </summary>
        async void OnChonTraVeCommandExecuted()
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                if(!_isClickedXacNhan)
                {
                    // Set before the first await, so a tap made while the confirmation dialog is
                    // open does nothing.
                    _isClickedXacNhan = true;
                    if (_isSendedRequestTraVe)
                    {   
                        // A code that is empty or only whitespace is refused with an alert, and
                        // the lock is released so the user can type one and try again.
                        if(!string.IsNullOrWhiteSpace(_maXacNhan))
                        {
                            var check = await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"),TranslateExtension.GetStringTransplated("Confirm_return_ticket"),TranslateExtension.GetStringTransplated("Yes"),TranslateExtension.GetStringTransplated("No"));
                            if(check)
                            {
                                // The code is trimmed before sending. _isClickedXacNhan stays set
                                // until onFinishConfirmRequestTraVeEvent clears it.
                                _task = _myTicketServices.ConfirmRequestTraVeAsync(new ConfirmRequestTraVeInput() 
                                                                        { 
                                                                            BookingCode    = _bookingTraVe.BookingPerson.BookingCode, 
                                                                            Mobile         = _bookingTraVe.BookingPerson.Mobile, 
                                                                            Email          = _bookingTraVe.BookingPerson.Email,
                                                                            RequestGuid    = _requestGuid,
                                                                            VerifyCode     = _maXacNhan.Trim()
                                                                        });
                            } 
                            else
                            {
                                _isClickedXacNhan = false;
                            }
                        }
                        else
                        {
                            await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"), TranslateExtension.GetStringTransplated("Confirm_return_ticket1"), TranslateExtension.GetStringTransplated("Close"));
                            _isClickedXacNhan = false;
                        }
                    }
                    else 
                    {
                        // First step: after a "Yes", the input built in OnNavigatedTo is sent. A
                        // successful reply moves the page to the second step in
                        // onFinishTaoYeuCauTraVeEvent.
                        var check = await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"),TranslateExtension.GetStringTransplated("Confirm_request_return_ticket"),TranslateExtension.GetStringTransplated("Yes"),TranslateExtension.GetStringTransplated("No"));
                        if(check)
                        {
                            _task = _myTicketServices.TaoYeuCauTraVeAsync(inputRequestTraVe);
                        }
                        else
                        {
                            _isClickedXacNhan = false;
                        }
                    }
                }
            }
        }


        public DelegateCommand GuiMaXacNhanCommand { get; }

        /// <summary>
        /// Resends the same request input to get a new code. It does nothing before OnNavigatedTo
        /// has built the input, or while an earlier resend is still unanswered.
        /// </summary>
        void OnGuiMaXacNhanCommandExecuted()
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                if(inputRequestTraVe != null  && !_isSendMaXacNhan)
                {
                    _task = _myTicketServices.TaoYeuCauTraVeAsync(inputRequestTraVe);
                    _isSendMaXacNhan = true;
                }
            }

        }


        public DelegateCommand CheckEmailCommand { get; }

        void OnCheckEmailCommandExecuted()
        {
            
        }
    #endregion

        
#region Subscribers

        async void onFinishTaoYeuCauTraVeEvent(BackGrndMsg msg)
        {
            // The buttons are unlocked before anything else, so a failed request or resend can be
            // retried.
            _isClickedXacNhan = false;
            _isSendMaXacNhan = false;
            if(msg.Code != "ERROR")
            {
                // msg.Data must be a YeuCauTraVeOutput; a value of any other type makes this cast
                // throw InvalidCastException. A null Data leaves the page unchanged.
                YeuCauTraVeOutput req = (YeuCauTraVeOutput)msg.Data;
                if(req != null)
                {
                    if(req.Status == 1)
                    {
                        _timeOut         = req.TimeOut;
                        _requestGuid     = req.RequestGuid;
                        _countDownResend = req.CountDownResend;
                        _isSendedRequestTraVe = true;
                        // A new one-second timer is created for each successful request. It drives
                        // the resend countdown from req.CountDownResend; the previous one is
                        // stopped and disposed, so only one timer counts down.
                        _timer?.Stop();
                        _timer?.Dispose();
                        _timer = new Timer();
                        _timer.Elapsed +=
                            (s, e) => Device.BeginInvokeOnMainThread(() => timer_Tick(s, e));
                        _timer.Interval = 1000d;
                        _timer.Enabled = true;
                        _timer.Start();
                        RaisePropertyChanged(nameof(TimeOutText));
                        RaisePropertyChanged(nameof(IsSendedRequestTraVe));
                        RaisePropertyChanged(nameof(IsNoneRequestTraVe));
                        RaisePropertyChanged(nameof(TraVeText));
                        RaisePropertyChanged(nameof(BackGroundTraVe));
                    }
                    else
                    {
                        // Any status other than 1 keeps the page on its current step and shows the
                        // message from the server result.
                        await _pageDialogService.DisplayAlertAsync(Infra.Common.Form.Helpers.TranslateExtension.GetStringTransplated("Error_message"), req.Message, Infra.Common.Form.Helpers.TranslateExtension.GetStringTransplated("Close"));
                    }
                }
            }
            else if(!string.IsNullOrEmpty(msg.Message))
            {
                // An ERROR reply with an empty message changes nothing on screen apart from the
                // unlocked buttons.
                await _pageDialogService.DisplayAlertAsync(Infra.Common.Form.Helpers.TranslateExtension.GetStringTransplated("Error_message"), msg.Message, Infra.Common.Form.Helpers.TranslateExtension.GetStringTransplated("Close"));
            }
        }

        [Obsolete]
        async void onFinishConfirmRequestTraVeEvent(BackGrndMsg msg)
        {
            // Released first, so a failed confirmation can be retried with another code.
            _isClickedXacNhan = false;
            if(msg.Code  != "ERROR")
            {
                // As in the request handler, msg.Data must be a ConfirmRequestTraVeOutput or null.
                ConfirmRequestTraVeOutput res =  (ConfirmRequestTraVeOutput)msg.Data;
                if(res != null)
                {
                    if(res.Status == 1)
                    {
                        // On success the steps run in this order: a notice, the popup built from
                        // the result fields, a fresh booking info request, and then navigation
                        // back with "isback" set to true. Each step is awaited before the next
                        // starts.
                        await _pageDialogService.DisplayAlertAsync(Infra.Common.Form.Helpers.TranslateExtension.GetStringTransplated("Notification"), Infra.Common.Form.Helpers.TranslateExtension.GetStringTransplated("Confirm_return_ticket2"), Infra.Common.Form.Helpers.TranslateExtension.GetStringTransplated("Close"));
                        await Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(new ChungTuTraVePopup(_bookingTraVe, res.MaBBTraVe, res.NguoiTra, res.NgayTra), true);
                        await _myTicketServices.GetBookingInfosAsync(new BookingInfoInput(){bookingCode = _bookingTraVe.BookingPerson.BookingCode, mobile = _bookingTraVe.BookingPerson.Mobile, email = _bookingTraVe.BookingPerson.Email});
                        NavigationParameters  navigationParams  = new NavigationParameters();
                        navigationParams.Add("isback", true);
                        await _navigationService.GoBackAsync(navigationParams);
                    }
                    else
                    {
                        await _pageDialogService.DisplayAlertAsync(Infra.Common.Form.Helpers.TranslateExtension.GetStringTransplated("Error_message"), res.Message, Infra.Common.Form.Helpers.TranslateExtension.GetStringTransplated("Close"));
                    }
                }
            }
            else if(!string.IsNullOrEmpty(msg.Message))
            {
                await _pageDialogService.DisplayAlertAsync(Infra.Common.Form.Helpers.TranslateExtension.GetStringTransplated("Error_message"), msg.Message, Infra.Common.Form.Helpers.TranslateExtension.GetStringTransplated("Close"));
            }
        }

#endregion
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a pool thread, so each tick is posted to the UI
        /// thread. The field is decremented directly, so only GuiLaiMaText and IsDisabledGuiMa are
        /// raised.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            // Trace with a countdown of 3: ticks one to three bring it to 2, 1 and 0. The fourth
            // tick takes the else branch and stops the timer, so the timer keeps running for one
            // tick after the count reaches zero.
            if(_countDownResend > 0)
            {
                _countDownResend--;
                RaisePropertyChanged(nameof(GuiLaiMaText));
                RaisePropertyChanged(nameof(IsDisabledGuiMa));
            }
            else
            {
                RaisePropertyChanged(nameof(IsDisabledGuiMa));
                _timer.Stop();
            }
        }


        
        [Obsolete]
        public override void Destroy()
        {
            // Both subscriptions from the constructor are removed here, so the handlers stop
            // receiving events once the page is destroyed, and the countdown timer ends with it.
            _eventAggregator.GetEvent<FinishTaoYeuCauTraVeEvent>().Unsubscribe(onFinishTaoYeuCauTraVeEvent);
            _eventAggregator.GetEvent<FinishConfirmRequestTraVeEvent>().Unsubscribe(onFinishConfirmRequestTraVeEvent);
            _timer?.Stop();
            _timer?.Dispose();
        }
        [Obsolete]
        public DanhSachVeChonTraPageViewModel(INavigationService navigationService, IMyTicketService myTicketServices, IEventAggregator eventAggregator, IPageDialogService pageDialogService) : base(navigationService, eventAggregator, pageDialogService)
        {

            _eventAggregator = eventAggregator;
            _myTicketServices = myTicketServices;
            _pageDialogService = pageDialogService;
            _bookingTraVe = new BookingInfoTraVe();
            _isSendedRequestTraVe = false;
            _isCheckedEmail       = true;
            _isSendMaXacNhan      = false;
            _isClickedXacNhan     = false;
            _countDownResend      = 0;
            GoBackCommand         = new DelegateCommand(OnBackCommandExecuted);
            ChonTraVeCommand      = new DelegateCommand(OnChonTraVeCommandExecuted);
            GuiMaXacNhanCommand   = new DelegateCommand(OnGuiMaXacNhanCommandExecuted);
            CheckEmailCommand     = new DelegateCommand(OnCheckEmailCommandExecuted);

            // ThreadOption.UIThread delivers both handlers on the UI thread, where they can show
            // dialogs and raise property changes. Destroy removes both subscriptions.
            _eventAggregator.GetEvent<FinishTaoYeuCauTraVeEvent>().Subscribe(onFinishTaoYeuCauTraVeEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FinishConfirmRequestTraVeEvent>().Subscribe(onFinishConfirmRequestTraVeEvent, ThreadOption.UIThread);      
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Only a new navigation reads the parameters. Coming back to this page keeps the
            // existing input and step state.
            if(parameters.GetNavigationMode() == NavigationMode.New)
            {
                // A "bookingtrave" parameter with a BookingPerson is required, because its fields
                // are used below without a null check.
                _bookingTraVe = parameters.GetValue<BookingInfoTraVe>("bookingtrave");
                inputRequestTraVe = new YeuCauTraVeInput() 
                                { 
                                    BookingCode = _bookingTraVe.BookingPerson.BookingCode, 
                                    Mobile      = _bookingTraVe.BookingPerson.Mobile, 
                                    Email       = _bookingTraVe.BookingPerson.Email,
                                    ListTicketChonTra = new List<ListTicketChonTra>()
                                    };
                        
                // Checked tickets from VeChieuDi are added before those from VeChieuVe. For
                // example, two checked in the first list and one in the second give a
                // ListTicketChonTra of three entries in that order. A null list or null DanhSachVe
                // adds nothing.
                if(_bookingTraVe.VeChieuDi != null && _bookingTraVe.VeChieuDi.DanhSachVe != null)
                {
                    if(_bookingTraVe.VeChieuDi.DanhSachVe.Where(x => x.IsCheckedTraVe).Count() > 0)
                    {
                        foreach(var item in _bookingTraVe.VeChieuDi.DanhSachVe)
                        {
                            if(item.IsCheckedTraVe)
                            {
                                // The ticket id, fee, fee code and refund amount are copied as
                                // they are.
                                inputRequestTraVe.ListTicketChonTra.Add(new ListTicketChonTra() 
                                { 
                                    TicketID = item.TicketID,
                                    LePhi = item.LePhi,
                                    MaLP  = item.MaLP,
                                    TienTra = item.TienTra
                                });
                            }
                        }
                    }
                       
                }

                // Same copy for the second list, appended after the first.
                if(_bookingTraVe.VeChieuVe != null && _bookingTraVe.VeChieuVe.DanhSachVe != null)
                {
                    if(_bookingTraVe.VeChieuVe.DanhSachVe.Where(x => x.IsCheckedTraVe).Count() > 0)
                    {
                        foreach(var item in _bookingTraVe.VeChieuVe.DanhSachVe)
                        {
                            if(item.IsCheckedTraVe)
                            {
                                inputRequestTraVe.ListTicketChonTra.Add(new ListTicketChonTra() 
                                { 
                                    TicketID = item.TicketID,
                                    LePhi = item.LePhi,
                                    MaLP  = item.MaLP,
                                    TienTra = item.TienTra
                                });
                            }
                        }
                    }

                }

                // _bookingTraVe was assigned directly instead of through its setter, so these
                // notifications are what make the view show the new booking.
                RaisePropertyChanged(nameof(BookingTraVe));
                RaisePropertyChanged(nameof(IsSendedRequestTraVe));
                RaisePropertyChanged(nameof(IsNoneRequestTraVe));
                RaisePropertyChanged(nameof(IsCheckedEmail));
            }
         }
    }
}
