/*
 * Shows a payment gateway page in a popup web view and watches its navigations for two URL
 * markers. When either marker appears, it cancels that navigation, clears the web view, sets
 * Settings.IsAddBookingToForm, sends a MessagingCenter message with the booking code, refreshes
 * booking info through ICheckOutService and pushes a KetQuaThanhToan result popup. _frompage
 * chooses the message names and the second KetQuaThanhToan argument. _isSentMessage makes the
 * navigation handling run at most once per popup. The confirm-to-go-back button takes the failure
 * route.
 */
using System; using System.Threading.Tasks; using Infra.Common.Form.Helpers; using GarsaTec.Common.Dto; using GarsaTec.Common.Helpers; using GarsaTec.CheckOut.Services; using Prism.Services; using Rg.Plugins.Popup.Pages; using Xamarin.Forms; using Xamarin.Forms.Xaml;

namespace GarsaTec.CheckOut.Controls.Popups {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CongThanhToanPopup : PopupPage {
        /// <summary>
        /// Set true once a marker URL has been handled, after which WebView_Navigating only shows
        /// the indicator and does nothing else.
        /// </summary>
        bool _isSentMessage { get; set; }
        string _bookingCode { get; set; }
        long _paymentid { get; set; }
        string _tongTienText { get; set; }
        /// <summary>
        /// Compared with "hanhkhach"; any other value, null included, takes the else branches.
        /// </summary>
        string _frompage { get; set; }
        GarsaTec.Common.Dto.BookingInfoInput _bookingInfoInput { get; set; }
        IPageDialogService _pageDialogService { get; set; }
        ICheckOutService _checkOutServices { get; set; }

        public CongThanhToanPopup(string frompage, string bookingCode, string urlCongThanhToan, BookingInfoInput bookingInfoInput, long paymentid, string tongTienText, IPageDialogService pageDialogService, ICheckOutService checkOutServices) {
            InitializeComponent();
            _bookingCode = bookingCode;
            _paymentid = paymentid;
            _frompage = frompage;
            _bookingInfoInput = bookingInfoInput;
            _pageDialogService = pageDialogService;
            _checkOutServices = checkOutServices;
            // Every URL the gateway page later navigates to passes through WebView_Navigating.
            webviewPage.Source = urlCongThanhToan;
            _isSentMessage = false;
            _tongTienText = tongTienText;
        }

        async void imgback_Clicked(object sender, EventArgs e) {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }

        protected override async void OnAppearing() {
            base.OnAppearing();
            // A fixed animation to 0.9 over 1000 ms, not real load progress; OnNavigated hides the
            // indicator.
            await activity_indicator.ProgressTo(0.9, 1000, Easing.SpringIn);
        }

        [Obsolete]
        async void WebView_Navigating(object sender, WebNavigatingEventArgs e) {
            activity_indicator.IsVisible = true;
            if (!_isSentMessage) {
                var webView = (Xamarin.Forms.WebView)sender;
                if (!String.IsNullOrEmpty(e.Url)) {
                    // Contains is an ordinal, case-sensitive match, so the marker counts anywhere
                    // in the URL, path or query.
                    if (e.Url.Contains("thanhtoan/thongtingiaodich")) {
                        // Stops the web view from loading the result URL itself.
                        e.Cancel = true;
                        _isSentMessage = true;
                        // default(WebViewSource) is null, which clears the gateway page.
                        webView.Source = default(Xamarin.Forms.WebViewSource);
                        Settings.IsAddBookingToForm = true;
                        if (_frompage=="hanhkhach"){
                            Xamarin.Forms.MessagingCenter.Send<CongThanhToanPopup, string>(this, "hanhkhach_thanhtoanthanhcong", _bookingCode);
                            // On this route the 3000 ms wait and the booking refresh both finish
                            // before the result popup appears.
                            await Task.Delay(3000);
                            await _checkOutServices.GetBookingInfosAsync(_bookingInfoInput);
                            // First argument true marks this result; the second is false here and
                            // true in the else branch.
                            await Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(new KetQuaThanhToan(true,false, _bookingCode,_paymentid,_tongTienText,_pageDialogService));
                        }
                        else{
                            Xamarin.Forms.MessagingCenter.Send<CongThanhToanPopup, string>(this, "vecuatoi_thanhtoanthanhcong", _bookingCode);
                            await Task.Delay(3000);
                            await _checkOutServices.GetBookingInfosAsync(_bookingInfoInput);
                            await Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(new KetQuaThanhToan(true,true, _bookingCode,_paymentid,_tongTienText,_pageDialogService));
                        }
                    }
                    else if (e.Url.Contains("/loigiaodich")) {
                        e.Cancel = true;
                        _isSentMessage = true;
                        webView.Source = default(Xamarin.Forms.WebViewSource);
                        Settings.IsAddBookingToForm = true;
                        if (_frompage=="hanhkhach"){
                            Xamarin.Forms.MessagingCenter.Send<CongThanhToanPopup, string>(this, "hanhkhach_thanhtoanloi", _bookingCode);
                            // Unlike the branch above, the result popup is pushed first, then a
                            // 1000 ms wait and the refresh follow.
                            await Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(new KetQuaThanhToan(false,false, _bookingCode,_paymentid,_tongTienText,_pageDialogService));
                            await Task.Delay(1000);
                            await _checkOutServices.GetBookingInfosAsync(_bookingInfoInput);
                        }
                        else{
                            Xamarin.Forms.MessagingCenter.Send<CongThanhToanPopup, string>(this, "vecuatoi_thanhtoanloi", _bookingCode);
                            await Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(new KetQuaThanhToan(false,true, _bookingCode,_paymentid,_tongTienText,_pageDialogService));
                            await Task.Delay(1000);
                            await _checkOutServices.GetBookingInfosAsync(_bookingInfoInput);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counterpart of WebView_Navigating, which makes the indicator visible.
        /// </summary>
        public void OnNavigated(object sender, WebNavigatedEventArgs e) {
            activity_indicator.IsVisible = false;
        }

        async void Button_Clicked(object sender, EventArgs e) {
            // Proceeds only when the chosen button text equals translated "Yes"; "No" or
            // dismissing the sheet does nothing.
            if (await _pageDialogService.DisplayActionSheetAsync("Are_you_sure_you_want_to_go_back".GetStringTransplated(), "No".GetStringTransplated(), "Yes".GetStringTransplated()) == "Yes".GetStringTransplated()) {
                if (_frompage=="hanhkhach"){
                    Xamarin.Forms.MessagingCenter.Send<CongThanhToanPopup, string>(this, "hanhkhach_thanhtoanloi", _bookingCode);
                    Settings.IsAddBookingToForm = true;
                    // Here the refresh and a 1000 ms wait come before the result popup is pushed.
                    await _checkOutServices.GetBookingInfosAsync(_bookingInfoInput);
                    await Task.Delay(1000);
                    await Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(new KetQuaThanhToan(false,false, _bookingCode,_paymentid,_tongTienText,_pageDialogService));
                }
                else{
                    // This branch sends the message and pushes the popup without setting
                    // IsAddBookingToForm, refreshing or waiting, and neither branch sets
                    // _isSentMessage.
                    Xamarin.Forms.MessagingCenter.Send<CongThanhToanPopup, string>(this, "vecuatoi_thanhtoanloi", _bookingCode);
                    await Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(new KetQuaThanhToan(false,true, _bookingCode,_paymentid,_tongTienText,_pageDialogService));
                }
                
            }
        }
    }
}
