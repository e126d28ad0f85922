/*
 * Exercises the My tickets screen end to end against a running app and a test server. Bookings are
 * created and paid over the server's HTTP API (SaveBookingAsync, MarkPaidAsync), then pulled into
 * the app through its own services (LookUpAsync). Each test drives view-model commands on the UI
 * thread through the Ui helpers and checks the outcome by waiting on the fixture's host: logged
 * lines, shown pages, the popup and modal stacks. Every test shares one app, one Settings and one
 * booking list, so tests reset what they touch (CloseAllAsync, TapAllCommand, restored
 * configuration). Dialog answers must be queued, and the host's line count or page count recorded,
 * before the action that produces them.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using GarsaTec.Authentication.ViewModels;
using GarsaTec.CheckOut.Controls.Popups;
using GarsaTec.CheckOut.Services;
using GarsaTec.CheckOut.ViewModels;
using GarsaTec.CheckOut.Views;
using GarsaTec.Common.Dto;
using GarsaTec.Common.Events;
using GarsaTec.Common.Helpers;
using GarsaTec.Common.Models;
using GarsaTec.MyTicket.Controls.Popups;
using GarsaTec.MyTicket.Services;
using GarsaTec.MyTicket.ViewModels;
using GarsaTec.MyTicket.Views;
using GarsaTec.ViewModels;
using GarsaTec.Views;
using Infra.Common.Config;
using Infra.Common.Events;
using Infra.Common.Form.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism;
using Prism.Events;
using Prism.Ioc;
using Prism.Services;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace GarsaTec.Tests
{
    /// <summary>
    /// Tests in one xUnit collection run one after another and get the same AppFixture instance,
    /// which matters here because they all drive the same running app and its shared state.
    /// </summary>
    [Collection("app")]
    public class MyTicketTests
    {
        /// <summary>
        /// The same address is given as buyer e-mail in SaveBookingAsync and as lookup e-mail in
        /// LookUpAsync and in the payment popup's input.
        /// </summary>
        private const string Email = "khach@example.com";
        /// <summary>
        /// The user name SignInAsync logs in with, and the UserName written on bookings that must
        /// belong to that account.
        /// </summary>
        private const string DemoUser = "demo@garsatec.vn";
        /// <summary>
        /// Redirects are not followed, so the payment gateway's redirect response keeps its
        /// Location header for the payment test to read.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        private readonly AppFixture app;

        public MyTicketTests(AppFixture app)
        {
            this.app = app;
        }

        /// <summary>
        /// The list is emptied first, so positions and counts below depend only on the five
        /// bookings this test creates.
        /// </summary>
        [Fact]
        public async Task ListsShowEachTabNewestFirstAndPageAtTheEnd()
        {
            var vm = await OpenMyTicketsAsync();
            await ClearAsync(vm);
            Assert.True(await Ui(() => vm.IsNotShowDanhSach));
            Assert.Equal(T("Message_no_booking"), await Ui(() => vm.ThongBaoText));

            // Five bookings, the second paid and with a return leg, looked up as checkout does.
            var codes = new string[5];
            // Only the second booking (index 1) is round trip and paid; each is looked up right
            // after saving, so the lookup order is the creation order.
            for (int i = 0; i < 5; i++)
            {
                codes[i] = await SaveBookingAsync(roundTrip: i == 1);
                if (i == 1)
                    await MarkPaidAsync(codes[i]);
                await LookUpAsync(codes[i]);
            }
            // The list is newest first: with codes c0..c4 it reads c4, c3, c2, c1, c0.
            Assert.Equal(Enumerable.Reverse(codes), await Ui(() => Codes(vm.DanhSachBooking)));
            Assert.Null(await Ui(() => vm.ThongBaoText));
            // Index 3 of the reversed list is codes[1], the paid round-trip booking.
            var paid = await Ui(() => vm.DanhSachBooking[3]);
            Assert.True(paid.Status == 1 && paid.MaPTTT == "VNP" && paid.IsShowTaiVe && !paid.IsShowThanhToan);
            Assert.Equal(new[] { "Hà Nội", "Vinh", "Vinh", "Hà Nội" }, new[] { paid.VeChieuDi.TenGaDi, paid.VeChieuDi.TenGaDen, paid.VeChieuVe.TenGaDi, paid.VeChieuVe.TenGaDen });
            // Index 0 is codes[4], which is unpaid, so it offers payment and no download.
            Assert.True(vm.DanhSachBooking[0].IsShowThanhToan && !vm.DanhSachBooking[0].IsShowTaiVe);

            // As after start-up: each tab starts with its three newest; the end of a list brings the next ones.
            var shown = await Ui(() => vm.DanhSachBooking);
            // Publishing the refresh event reloads the lists; the list property is then a new
            // collection, which is why the wait below compares references.
            await Ui(async () => (await ResolveAsync<IEventAggregator>()).GetEvent<RefreshDataEvent>().Publish());
            await app.WaitUntil(() => vm.DanhSachBooking != shown);
            // After the reload the All tab holds only the three newest bookings.
            Assert.Equal(new[] { codes[4], codes[3], codes[2] }, await Ui(() => Codes(vm.DanhSachBooking)));
            await Ui(() => vm.TapVeChuaThanhToanCommand.Execute());
            // codes[4], codes[3] and codes[2] are all unpaid, so the unpaid tab starts with the
            // same three.
            Assert.Equal(new[] { codes[4], codes[3], codes[2] }, await Ui(() => Codes(vm.DanhSachBookingChuaTT)));
            // Load-more is given an item of the list; after it is given the last shown item,
            // IsBusy is true until the next page has arrived.
            await Ui(() => vm.LoadMoreCommand.Execute(vm.DanhSachBookingChuaTT[1]));
            await Ui(() => vm.LoadMoreCommand.Execute(vm.DanhSachBookingChuaTT[2]));
            Assert.True(await Ui(() => vm.IsBusy));
            await app.WaitUntil(() => !vm.IsBusy);
            // The page adds only codes[0]; codes[1] is paid and so never enters the unpaid tab.
            Assert.Equal(new[] { codes[4], codes[3], codes[2], codes[0] }, await Ui(() => Codes(vm.DanhSachBookingChuaTT)));
            await Ui(() => vm.TapVeChuaDiCommand.Execute());
            // The travel tab holds only the paid booking.
            Assert.Equal(new[] { codes[1] }, await Ui(() => Codes(vm.DanhSachBookingChuaDi)));

            // Once an unpaid booking's deadline has passed, the timer turns it to "payment expired".
            var unpaid = await Ui(() => vm.DanhSachBookingChuaTT[0]);
            // The handler is attached before the deadline is moved, so a notification raised at
            // once is not missed.
            var expired = new TaskCompletionSource<bool>();
            unpaid.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(BookingInfo.IsShowHetHanThanhToan)) expired.TrySetResult(true); };
            await Ui(() => unpaid.ThoiHanGiuVe = DateTime.Now.AddSeconds(-1));
            // Assert.Same passes only if the expiry notification came before the 15-second delay
            // finished.
            Assert.Same(expired.Task, await Task.WhenAny(expired.Task, Task.Delay(15000)));
            Assert.True(unpaid.IsShowHetHanThanhToan && !unpaid.IsShowThanhToan);
            // Back to the All tab so the shared view model starts the next test in its usual
            // state.
            await Ui(() => vm.TapAllCommand.Execute());
        }

        /// <summary>
        /// Two seats give two tickets, so downloading one can be told apart from downloading all.
        /// </summary>
        [Fact]
        public async Task TicketsDownloadAllOpenOneAndReportAMissingFile()
        {
            var vm = await OpenMyTicketsAsync();
            var code = await SaveBookingAsync(seats: 2);
            await MarkPaidAsync(code);
            var booking = await LookUpAsync(code);
            var tickets = booking.VeChieuDi.DanhSachVe;

            // One ticket: downloaded first, then opened.
            int from = app.Host.Lines.Count;
            await Ui(() => vm.TapVeDienTuCommand.Execute(tickets[0]));
            // A single ticket is first saved to its file and then opened; the host logs the open
            // with the file's URI.
            await app.Host.WaitForLineAsync(l => l == "OPEN: " + new Uri(TicketFile(tickets[0])), from: from);
            Assert.True(tickets[0].IsDownloadedPDF && !tickets[1].IsDownloadedPDF);
            Assert.Equal(T("Downloaded_ticket"), tickets[0].TaiVeText);

            // All of them, with the alert that reports it.
            from = app.Host.Lines.Count;
            // Downloading the whole booking ends with one alert naming its code.
            await Ui(() => vm.ChonTaiVeCommand.Execute(booking));
            await app.Host.WaitForLineAsync(l => l.StartsWith("ALERT: " + T("Notification") + " | " + T("The_tickets_in_the_booking_code") + " " + code), from: from);
            Assert.All(tickets, t => Assert.True(t.IsDownloadedPDF && !t.IsShowProgressBar && File.Exists(TicketFile(t))));
            Assert.False(booking.IsShowTaiVe);
            // A PDF file begins with the "%PDF" header, so this checks that a real document was
            // written.
            Assert.StartsWith("%PDF", File.ReadAllText(TicketFile(tickets[1])));

            // A downloaded ticket whose file is gone cannot open.
            File.Delete(TicketFile(tickets[1]));
            from = app.Host.Lines.Count;
            await Ui(() => vm.TapVeDienTuCommand.Execute(tickets[1]));
            await app.Host.WaitForLineAsync(l => l.StartsWith("ALERT: " + T("Error_message") + " | " + T("The_ticket_does_not_exist_or_has_been_deleted")), from: from);
        }

        /// <summary>
        /// Two downloads started in the same UI call must each report once, not once per booking
        /// for each of them.
        /// </summary>
        [Fact]
        public async Task TwoBookingsDownloadedAtOnceReportOnceEach()
        {
            var vm = await OpenMyTicketsAsync();
            var bookings = new BookingInfo[2];
            for (int i = 0; i < 2; i++)
            {
                var code = await SaveBookingAsync();
                await MarkPaidAsync(code);
                bookings[i] = await LookUpAsync(code);
            }
            int from = app.Host.Lines.Count;
            await Ui(() => Array.ForEach(bookings, b => vm.ChonTaiVeCommand.Execute(b)));
            await app.WaitUntil(() => bookings.All(b => b.IsDownLoadedAll));
            // Extra time after both finish gives a duplicated alert the chance to appear before
            // the lines are counted.
            await Task.Delay(2500);
            // The space after the code keeps one code from matching a longer code that begins with
            // it.
            foreach (var b in bookings)
                Assert.Single(app.Host.Lines.Skip(from), l => l.Contains(T("The_tickets_in_the_booking_code") + " " + b.BookingPerson.BookingCode + " "));
        }

        /// <summary>
        /// The booking is saved with VNPAY as its gateway, so that method should be the single
        /// active one offered.
        /// </summary>
        [Fact]
        public async Task PayOpensThePaymentMethodsAndTheResultMovesToTheTravelTab()
        {
            var vm = await OpenMyTicketsAsync();
            var code = await SaveBookingAsync();
            var booking = await LookUpAsync(code);
            int pages = app.Host.PagesShown.Count;
            await Ui(() => vm.ChonThanhToanCommand.Execute(booking));
            var page = await app.Host.WaitForPageAsync<PhuongThucThanhToan>(from: pages);
            var methods = (PhuongThucThanhToanPageViewModel)await Ui(() => page.BindingContext);
            // The online methods load after the page is shown, so the test waits for a non-empty
            // list before reading it.
            await app.WaitUntil(() => methods.DSPhuongThucThanhToanTrucTuyen?.Count > 0);
            Assert.Equal("VNP", await Ui(() => methods.DSPhuongThucThanhToanTrucTuyen.Single(m => m.IsActive).MaPTTT));

            // The gateway answers for the booking once the payment is made; its result page reaches the app.
            await MarkPaidAsync(code);
            var gateway = await Http.GetAsync(app.ServerUrl + $"payment/gateway?bookingCode={code}&paymentId={booking.PaymentId}");
            var checkOut = await ResolveAsync<ICheckOutService>();
            var dialogs = await ResolveAsync<IPageDialogService>();
            // The popup is built directly with the gateway's redirect target, the same input a
            // lookup uses, and services resolved from the app.
            var popup = await Ui(() => new CongThanhToanPopup("vecuatoi", code, gateway.Headers.Location.ToString(), new BookingInfoInput { bookingCode = code, email = Email }, booking.PaymentId, booking.TongTienText, dialogs, checkOut));
            await Ui(() => PopupNavigation.PushAsync(popup));
            // Raising Navigating on the popup's web view with the result URL stands in for the
            // browser reaching the gateway's result page.
            await Ui(() => popup.FindByName<WebView>("webviewPage").SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, gateway.Headers.Location.ToString())));
            // A successful result switches My tickets to the travel tab, puts the booking first
            // there with Status 1 and shows the result popup.
            await app.WaitUntil(() => vm.BookingCodeChuaDi.IsActive && !vm.BookingCodeAll.IsActive);
            await app.WaitUntil(() => vm.DanhSachBookingChuaDi.FirstOrDefault() == booking && booking.Status == 1, 30);
            await app.WaitUntil(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is KetQuaThanhToan);
            // Closing the popups and going back to All keeps the next test from starting inside
            // this one's result screens.
            await CloseAllAsync();
            await Ui(() => vm.TapAllCommand.Execute());
        }

        /// <summary>
        /// No view model is opened; the service is called directly and its outcome is read from the
        /// event it publishes.
        /// </summary>
        [Fact]
        public async Task APaymentMethodUpdateThatCannotReachTheServerReportsItsError()
        {
            var code = await SaveBookingAsync();
            var service = await ResolveAsync<IMyTicketService>();
            var update = (await ResolveAsync<IEventAggregator>()).GetEvent<FinishUpdatePaymentMethodEvent>();
            BackGrndMsg reported = null;
            // The subscription captures the published message so it can be checked after the call
            // returns.
            var token = update.Subscribe(m => reported = m);
            // Both endpoints are saved so the finally block can restore them whatever happens.
            var (pro, dev) = (Configuration.Pro_GarsaTec_api, Configuration.Dev_GarsaTec_api);
            try
            {
                // Both configuration endpoints point at a loopback address, so the update cannot
                // reach the test server whichever endpoint is in use.
                Configuration.Pro_GarsaTec_api = Configuration.Dev_GarsaTec_api = "http://127.0.0.1:9/";
                await service.UpdatePaymentMethodAsync(new UpdateBookingInput { BookingCode = code, CongTT = "VNP" });
                // The null-conditional reads make the assertion fail cleanly rather than throw
                // when nothing was published.
                Assert.Equal(("ERROR", T("Update_error_payment_method")), (reported?.Code, reported?.Message));
            }
            finally
            {
                (Configuration.Pro_GarsaTec_api, Configuration.Dev_GarsaTec_api) = (pro, dev);
                // Unsubscribing stops this test's handler from seeing later tests' updates.
                update.Unsubscribe(token);
            }
        }

        /// <summary>
        /// A guest booking, saved without a user name, is the first one deleted.
        /// </summary>
        [Fact]
        public async Task DeleteAsksFirstAndGoesToTheAccountServerForAnAccountsBooking()
        {
            var vm = await OpenMyTicketsAsync();
            var guest = await LookUpAsync(await SaveBookingAsync());
            int from = app.Host.Lines.Count;
            // The queued answer is given to the confirmation dialog, so "No" must leave the
            // booking in the list.
            app.Host.Answers.Enqueue(T("No"));
            await Ui(() => vm.ChonXoaBookingCommand.Execute(guest));
            // The host writes the dialog with the chosen answer after "-> ", which shows the
            // question was asked and answered "No".
            await app.Host.WaitForLineAsync(l => l.Contains(T("Confirm_remove_booking")) && l.EndsWith("-> " + T("No")), from: from);
            Assert.Contains(guest, await Ui(() => vm.DanhSachBooking.ToList()));

            // The account's bookings are found at sign-in and deleted on the account server first; one
            // already removed there (from another device) is refused and stays.
            var codes = new[] { await SaveBookingAsync(userName: DemoUser), await SaveBookingAsync(userName: DemoUser) };
            // The timer instance is taken before sign-in so the check afterwards is on that same
            // instance.
            var timer = await Ui(() => Settings.TimerUpdateGUIBooking);
            vm = await SignInAsync();
            // Signing in leaves the booking-update timer that was running before it stopped.
            Assert.False(timer.Enabled);
            var data = await ResolveAsync<IMyTicketDataService>();
            var token = await Ui(() => Settings.Current.AccessToken1);
            // Each account booking is found by its code in the list shown after sign-in.
            var own = await Ui(() => codes.Select(c => vm.DanhSachBooking.Single(b => b.BookingPerson.BookingCode == c)).ToArray());
            Assert.All(own, b => Assert.Equal(DemoUser, b.UserName));
            // Removing codes[0] on the account server first, as another device would, makes the
            // app's own delete of it fail.
            await ApiAsync("api/TaiKhoan/DeleteBookingCodeByTaiKhoanID", new { BookingCode = codes[0] }, token);
            from = app.Host.Lines.Count;
            app.Host.Answers.Enqueue(T("Yes"));
            await Ui(() => vm.ChonXoaBookingCommand.Execute(own[0]));
            // The delete of the already removed booking reports an error, and the booking stays in
            // the list.
            await app.Host.WaitForLineAsync(l => l.Contains(T("Error_message_remove_booking")), from: from);
            app.Host.Answers.Enqueue(T("Yes"));
            await Ui(() => vm.ChonXoaBookingCommand.Execute(own[1]));
            // The second booking is deleted on the account server and leaves the app's list.
            await app.WaitUntil(() => !data.getDSBookingInfo().Contains(own[1]));
            Assert.Contains(own[0], await Ui(() => vm.DanhSachBooking.ToList()));
            var synced = await ApiAsync("api/TaiKhoan/GetDataSyncByTaiKhoanID", new { }, token);
            // The account's synced data no longer lists the deleted code.
            Assert.DoesNotContain(codes[1], synced["ListBooking"].Select(b => (string)b["BookingCode"]));
            // After sign-out the guest booking from the start of the test can still be deleted
            // with "Yes".
            await SignOutAsync(vm);

            app.Host.Answers.Enqueue(T("Yes"));
            await Ui(() => vm.ChonXoaBookingCommand.Execute(guest));
            await app.WaitUntil(() => !data.getDSBookingInfo().Contains(guest));
        }

        [Fact]
        public async Task BookingMenuCopiesGetsTheInvoiceAndReloadsTickets()
        {
            var vm = await OpenMyTicketsAsync();
            var unpaid = await LookUpAsync(await SaveBookingAsync());
            var menu = await OpenMenuAsync(vm, unpaid);
            // An unpaid booking's menu offers only the copy row (key 1).
            Assert.Equal(new[] { 1 }, await Ui(() => menu.DanhSachMenu.Select(m => m.Key).ToArray()));
            int from = app.Host.Lines.Count;
            await ChooseAsync(menu, 1);
            await app.Host.WaitForLineAsync(l => l == "TOAST: " + T("Booking_has_been_copied"), from: from);
            // The Android clipboard is read directly to see the copied code.
            var clipboard = (Android.Content.ClipboardManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.ClipboardService);
            Assert.Equal(unpaid.BookingPerson.BookingCode, clipboard.PrimaryClip.GetItemAt(0).Text);
            // Choosing a row closes the menu and leaves no popup open.
            Assert.Empty(await Ui(() => PopupNavigation.Instance.PopupStack));

            var code = await SaveBookingAsync();
            await MarkPaidAsync(code);
            var paid = await LookUpAsync(code);
            menu = await OpenMenuAsync(vm, paid);
            // A paid booking's menu has four rows: 1 copies, 2 downloads tickets, 3 opens the
            // invoice and 4 opens the return page.
            Assert.Equal(new[] { 1, 2, 3, 4 }, await Ui(() => menu.DanhSachMenu.Select(m => m.Key).ToArray()));
            int pages = app.Host.PagesShown.Count;
            await ChooseAsync(menu, 3);
            // The invoice page is a web view showing the configured invoice address.
            var invoice = (WebViewHoaDonViewModel)await Ui(async () => (await app.Host.WaitForPageAsync<WebViewHoaDon>(from: pages)).BindingContext);
            Assert.Equal(Configuration.HoaDonHN_url, invoice.Url);
            Assert.Equal(T("Invoice_information"), invoice.TieuDe);
            await Ui(() => invoice.GoBackCommand.Execute());
            // Going back from the invoice returns to My tickets before the next menu is opened.
            await app.WaitUntil(() => app.Host.CurrentPage is MyTicketPage);

            from = app.Host.Lines.Count;
            // Row 2 downloads every ticket of the booking, as the download button does.
            await ChooseAsync(await OpenMenuAsync(vm, paid), 2);
            await app.Host.WaitForLineAsync(l => l.StartsWith("ALERT: " + T("Notification") + " | " + T("The_tickets_in_the_booking_code") + " " + code), from: from);
            Assert.True(paid.VeChieuDi.DanhSachVe.All(t => t.IsDownloadedPDF && File.Exists(TicketFile(t))));
        }

        [Fact]
        public async Task LanguageChangeRelabelsTheTab()
        {
            var vm = await OpenMyTicketsAsync();
            // The tabs are taken before the change so the title of the same tab can be checked
            // afterwards.
            var tabs = await Ui(() => (MainTabPage)Application.Current.MainPage);
            var before = await Ui(() => vm.BookingCodeAll.Text);
            // The test relies on a second language change restoring the first language, which the
            // final assertion checks.
            await ChangeLanguageAsync();
            try
            {
                Assert.NotEqual(before, await Ui(() => vm.BookingCodeAll.Text));
                Assert.Equal(T("All_tickets"), await Ui(() => vm.BookingCodeAll.Text));
                Assert.Equal(T("Unpaid_tickets"), await Ui(() => vm.BookingCodeChuaTT.Text));
                Assert.Equal(T("Ticket_purchase_list"), await Ui(() => vm.TitleBannerTranslate));
                // The tab title changes some time after the labels, so it is waited for rather
                // than read at once.
                await app.WaitUntil(() => tabs.Children[1].Title == T("My_ticket"));
            }
            finally
            {
                // The restore sits in finally so a failed assertion does not leave the shared app
                // in the other language.
                await ChangeLanguageAsync();
            }
            Assert.Equal(before, await Ui(() => vm.BookingCodeAll.Text));
        }

        [Fact]
        public async Task ReturnInfoListsTheReturnableTicketsWithFeeAndRefund()
        {
            // A paid two-seat booking, with its return page already loaded.
            var (info, booking) = await OpenReturnInfoAsync(seats: 2);
            var tickets = await Ui(() => info.BookingTraVe.VeChieuDi.DanhSachVe.ToList());
            Assert.True(await Ui(() => info.IsEnabledTraVe && info.IsShow));
            Assert.Equal((short)BookingStatus.Paid, await Ui(() => info.BookingTraVe.Status));
            // The return page lists the same tickets as the booking, in the same order.
            Assert.Equal(booking.VeChieuDi.DanhSachVe.Select(t => t.TicketId), tickets.Select(t => t.TicketID));
            foreach (var t in tickets)
            {
                // More than 48 hours before departure the fee is 10 % of the ticket (at least 10).
                Assert.True(t.IsShowCheckTraVe && !t.IsCheckedTraVe);
                // Worked example: a ticket with TienThu 250000 gives a fee of 25000 and a refund
                // of 225000; one with TienThu 50 gives 5, raised to the minimum of 10, and a
                // refund of 40.
                Assert.Equal(Math.Max(10, Math.Round(t.TienThu / 10)), t.LePhi);
                Assert.Equal(t.TienThu - t.LePhi, t.TienTra);
                Assert.Contains("10%", t.Message);
            }

            int from = app.Host.Lines.Count;
            // Confirming before any ticket is ticked shows the warning dialog.
            await Ui(() => info.ChonTraVeCommand.Execute());
            await app.Host.WaitForLineAsync(l => l.Contains(T("Message_warning_return_ticket")), from: from);
            // Selecting a row ticks only that ticket.
            await Ui(() => info.ItemSelectedCommand.Execute(tickets[1]));
            Assert.True(tickets[1].IsCheckedTraVe && !tickets[0].IsCheckedTraVe);
            // The return page is modal and must be closed before the next test.
            await CloseAllAsync();
        }

        [Fact]
        public async Task ReturnRequestSendsACodeAndShowsItsExpiryAndResendCountdown()
        {
            var (info, booking) = await OpenReturnInfoAsync(seats: 2);
            // Ticket 0 is ticked and the request confirmed, which sends the confirmation code.
            var list = await RequestReturnAsync(info, 0);
            var page = (DanhSachVeChonTraPage)await Ui(() => app.Host.CurrentPage);
            // The chosen-list page keeps the tick state: only the first ticket is marked.
            Assert.Equal(new[] { true, false }, await Ui(() => page.ItemsSource.Select(t => t.IsCheckedTraVe).ToArray()));
            Assert.True(await Ui(() => list.IsSendedRequestTraVe && !list.IsNoneRequestTraVe && !list.IsDisabledGuiMa));
            Assert.Equal(T("Ticket_cancellation"), await Ui(() => list.TraVeText));
            var expiry = DateTime.ParseExact(await Ui(() => list.TimeOutText), "HH:mm dd/MM/yyyy", null);
            // The expiry is shown as "HH:mm dd/MM/yyyy" and must lie between 8 and 11 minutes
            // ahead.
            Assert.InRange(expiry, DateTime.Now.AddMinutes(8), DateTime.Now.AddMinutes(11));
            // The resend countdown runs down from 60, and its text ends in seconds, as in "(59s)".
            await app.WaitUntil(() => list.CountDownResend < 60 && list.GuiLaiMaText.EndsWith("s)"));

            // Back first leaves the code stage, then the page.
            await Ui(() => list.GoBackCommand.Execute());
            Assert.True(await Ui(() => list.IsNoneRequestTraVe && app.Host.CurrentPage == page));
            await CloseAllAsync();

            // The countdown ends with its page.
            var left = await Ui(() => list.CountDownResend);
            await Task.Delay(2500);
            Assert.Equal(left, await Ui(() => list.CountDownResend));
        }

        [Fact]
        public async Task ReturnConfirmsWithTheCodeShowsTheReceiptAndMarksTheTicketReturned()
        {
            var (info, booking) = await OpenReturnInfoAsync(seats: 2);
            var list = await RequestReturnAsync(info, 1);
            // The test server logs each code it sends as "OTP return <code> <otp>", so the last
            // word of the latest such line is the code.
            var otp = app.ServerLines.Last(l => l.StartsWith("OTP return " + booking.BookingPerson.BookingCode + " ")).Split(' ').Last();

            int from = app.Host.Lines.Count;
            // Confirming before a code is typed shows the prompt asking for it.
            await Ui(() => list.ChonTraVeCommand.Execute());
            await app.Host.WaitForLineAsync(l => l.Contains(T("Confirm_return_ticket1")), from: from);
            // A code that differs from the real one on purpose: if the real code is 000000 the
            // test types 111111.
            await Ui(() => list.MaXacNhan = otp == "000000" ? "111111" : "000000");
            app.Host.Answers.Enqueue(T("Yes"));
            await Ui(() => list.ChonTraVeCommand.Execute());
            // A wrong code gives an error alert carrying the server's message.
            await app.Host.WaitForLineAsync(l => l.StartsWith("ALERT: " + T("Error_message") + " | Mã xác nhận không đúng"), from: from);

            // The real code, wrapped in spaces, must still be accepted.
            await Ui(() => list.MaXacNhan = " " + otp + " ");
            app.Host.Answers.Enqueue(T("Yes"));
            await Ui(() => list.ChonTraVeCommand.Execute());
            // Success shows the return receipt popup.
            await app.WaitUntil(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is ChungTuTraVePopup);
            var receipt = (ChungTuTraVePopup)await Ui(() => PopupNavigation.Instance.PopupStack.Last());
            var returned = await Ui(() => info.BookingTraVe.VeChieuDi.DanhSachVe[1]);
            // The receipt's fields are private, named members of the popup and are read by
            // reflection.
            Assert.Equal("Người Mua", await Ui(() => Field<Span>(receipt, "lblNguoiTra").Text));
            Assert.True(int.Parse(await Ui(() => Field<Span>(receipt, "lblMaBBTraVe").Text)) > 0);
            Assert.Equal(returned.LePhiText, await Ui(() => Field<Label>(receipt, "lblTongLePhi").Text));
            Assert.Equal(returned.TienTraText, await Ui(() => Field<Label>(receipt, "lblTongTienTra").Text));
            // The receipt lists only the returned ticket.
            Assert.Equal(new[] { returned }, await Ui(() => ((System.Collections.IEnumerable)Field<ListView>(receipt, "lvVeTra").ItemsSource).Cast<VeBan>().ToArray()));

            // The return pages close, and My tickets shows the ticket returned.
            await app.WaitUntil(() => !(app.Host.CurrentPage is DanhSachVeChonTraPage) && !(Application.Current.MainPage.Navigation.ModalStack.LastOrDefault() is ThongTinTraVePage));
            // In My tickets only the returned ticket shows the return message, and the other
            // ticket does not.
            await app.WaitUntil(() => booking.VeChieuDi.DanhSachVe.Single(t => t.TicketId == returned.TicketID).IsShowMesageTraVe
                && !booking.VeChieuDi.DanhSachVe.Single(t => t.TicketId != returned.TicketID).IsShowMesageTraVe);
            await CloseAllAsync();
        }

        // ------------------------------------------------------------------ helpers

        private static string T(string key) => TranslateExtension.GetStringTransplated(key);

        /// <summary>
        /// Runs a function on the app's UI thread and returns its result to the test.
        /// </summary>
        private Task<TResult> Ui<TResult>(Func<TResult> func) => app.Host.InvokeAsync(func);

        /// <summary>
        /// The overload for async work whose awaited result is returned.
        /// </summary>
        private Task<TResult> Ui<TResult>(Func<Task<TResult>> func) => app.Host.InvokeAsync(func);

        /// <summary>
        /// The overload for actions with no result.
        /// </summary>
        private Task Ui(Action action) => app.Host.InvokeAsync(action);

        /// <summary>
        /// The booking codes of a list in list order, for comparing lists by code.
        /// </summary>
        private static string[] Codes(System.Collections.Generic.IEnumerable<BookingInfo> list) => list.Select(b => b.BookingPerson.BookingCode).ToArray();

        /// <summary>
        /// Reads a non-public instance field by name; a missing field makes GetField return null
        /// and the read throws.
        /// </summary>
        private static TField Field<TField>(object owner, string name) => (TField)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

        /// <summary>
        /// The path where a downloaded ticket is expected: a Tickets folder in app data, named by
        /// ticket id with a .pdf extension.
        /// </summary>
        private static string TicketFile(BookingInfoItem ticket) => Path.Combine(HeadlessPlatform.AppDataDirectory, "Tickets", ticket.TicketId + ".pdf");

        /// <summary>The Data of the server's answer to an API call.</summary>
        private async Task<JToken> ApiAsync(string path, object input, string token = null)
        {
            // Every API call is a JSON POST to the test server.
            var request = new HttpRequestMessage(HttpMethod.Post, app.ServerUrl + path)
            {
                Content = new StringContent(JsonConvert.SerializeObject(input), Encoding.UTF8, "application/json"),
            };
            // The token is added without header validation, so a bare token with no scheme is
            // accepted.
            if (token != null)
                request.Headers.TryAddWithoutValidation("Authorization", token);
            // Returns the "Data" part of the answer; a body that is not JSON makes the parse
            // throw.
            return JObject.Parse(await (await Http.SendAsync(request)).Content.ReadAsStringAsync())["Data"];
        }

        /// <summary>
        /// A test-only endpoint; its answer is not checked, the call only has to finish.
        /// </summary>
        private Task MarkPaidAsync(string code) => Http.PostAsync(app.ServerUrl + "test/markPaid?bookingCode=" + code, null);

        /// <summary>
        /// Saves a booking on the server as checkout does: free seats held on a Hanoi–Vinh train five days
        /// ahead (and as many back a day later), then SaveBookings with the buyer, paid by VNPAY. Returns its code.
        /// </summary>
        private async Task<string> SaveBookingAsync(int seats = 1, bool roundTrip = false, string userName = null)
        {
            // Null on the first search; the code the server returns is then sent with the
            // return-leg search so both legs share one booking.
            string code = null;
            var passengers = new JArray();
            // A round trip adds a second search for the return leg, one day after the outbound
            // one.
            foreach (var (from, to, day) in roundTrip ? new[] { ("HNO", "VIN", 5), ("VIN", "HNO", 6) } : new[] { ("HNO", "VIN", 5) })
            {
                var found = await ApiAsync("api/GarsaTec/GetDSTau", new { MaGaDi = from, MaGaDen = to, NgayDi = DateTime.Today.AddDays(day), BookingCode = code });
                code = (string)found["BookingCode"];
                // The first train listed is always used.
                var train = found["ListTau"].First();
                // The target grows by seats on each leg: with seats 2 and a round trip, 2
                // passengers for the outbound leg and 4 in all.
                int wanted = passengers.Count + seats;
                // Coaches are searched only until enough seats are held.
                foreach (var coach in train["ToaXes"].TakeWhile(c => passengers.Count < wanted))
                {
                    var map = await ApiAsync("api/GarsaTec/TimKiemChoByToaXe", new { DMTauId = train["Id"], DMToaVLId = coach["Id"], BookingCode = code });
                    // Only seats whose status is 3 are asked for.
                    foreach (var seat in map["ChoChinhs"].Where(s => (int)s["Status"]["Status"] == 3).TakeWhile(s => passengers.Count < wanted))
                    {
                        // ChieuDi is 0 for the leg leaving HNO and 1 for the return leg.
                        var hold = await ApiAsync("api/GarsaTec/XinVe", new { BookingCode = code, DMTauId = train["Id"], TicketId = seat["TicketId"], DMToaVLId = coach["Id"], DMChoVLId = seat["Id"], ChieuDi = from == "HNO" ? 0 : 1 });
                        // A seat becomes a passenger only when its hold succeeds; the amount
                        // charged is the fare plus insurance.
                        if ((int)hold["Status"] == 1)
                            passengers.Add(JObject.FromObject(new { TicketId = seat["TicketId"], HoTen = "Khách " + passengers.Count, SoGiayTo = "01234567" + passengers.Count, MaPT = 1, GiaVe = seat["GiaVe"], GiamGiaPT = 0, GiamGiaTG = 0, TienThu = (int)seat["GiaVe"] + (int)seat["BaoHiem"] }));
                    }
                }
            }
            var saved = await ApiAsync("api/GarsaTec/SaveBookings", new
            {
                BookingPerson = new { BookingCode = code, HoTen = "Người Mua", Email, Mobile = "0900000001", UserName = userName },
                CongTT = "VNP",
                HanhKhachs = passengers,
            });
            // Fewer free seats than wanted would not fail earlier; the booking is saved with the
            // passengers held and must be accepted.
            Assert.Equal(1, (int)saved["Status"]);
            return code;
        }

        private Task<TService> ResolveAsync<TService>() => Ui(() =>
        {
            // Prism keeps its container in a non-public property of the application, so it is read
            // by reflection on the UI thread.
            var container = (IContainerProvider)typeof(PrismApplicationBase).GetProperty("Container", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Application.Current);
            return (TService)container.Resolve(typeof(TService));
        });

        /// <summary>Shows the My tickets tab (All) and returns its view model.</summary>
        private Task<MyTicketPageViewModel> OpenMyTicketsAsync() => Ui(() =>
        {
            var tabs = (MainTabPage)Application.Current.MainPage;
            // My tickets is the second tab.
            tabs.CurrentPage = tabs.Children[1];
            var vm = (MyTicketPageViewModel)tabs.CurrentPage.BindingContext;
            // Switching to All gives each test the same starting tab.
            vm.TapAllCommand.Execute();
            return vm;
        });

        /// <summary>
        /// Looks a booking up as the app does once checkout saved it (GetBookingInfos through its service, to be
        /// added to the list shown) and returns it once My tickets has it.
        /// </summary>
        private async Task<BookingInfo> LookUpAsync(string code)
        {
            var service = await ResolveAsync<IMyTicketService>();
            var data = await ResolveAsync<IMyTicketDataService>();
            // The flag is set before the lookup so the result is added to the list shown; the app
            // clears it once the addition is done.
            await Ui(() => Settings.IsAddBookingToForm = true);
            await service.GetBookingInfosAsync(new BookingInfoInput { bookingCode = code, email = Email });
            BookingInfo booking = null;
            // The condition also stores the booking, so the loop ends with it found and the flag
            // cleared.
            await app.WaitUntil(() => (booking = data.getDSBookingInfo().FirstOrDefault(x => x.BookingPerson.BookingCode == code)) != null && !Settings.IsAddBookingToForm);
            return booking;
        }

        /// <summary>Deletes every booking My tickets holds, through its delete button.</summary>
        private async Task ClearAsync(MyTicketPageViewModel vm)
        {
            var data = await ResolveAsync<IMyTicketDataService>();
            // A copy of the list is taken so deletions do not change the collection being walked.
            foreach (var booking in await Ui(() => data.getDSBookingInfo().ToList()))
            {
                // Each delete asks for confirmation, so one "Yes" is queued for every booking.
                app.Host.Answers.Enqueue(T("Yes"));
                await Ui(() => vm.ChonXoaBookingCommand.Execute(booking));
                await app.WaitUntil(() => !data.getDSBookingInfo().Contains(booking));
            }
        }

        private async Task<MenuBookingPopup> OpenMenuAsync(MyTicketPageViewModel vm, BookingInfo booking)
        {
            await Ui(() => vm.TapMenuBookingCommand.Execute(booking));
            await app.WaitUntil(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is MenuBookingPopup);
            return (MenuBookingPopup)await Ui(() => PopupNavigation.Instance.PopupStack.Last());
        }

        /// <summary>Taps the menu row with the key; the menu closes.</summary>
        private async Task ChooseAsync(MenuBookingPopup menu, int key)
        {
            // Setting the list's selected item stands in for tapping the row.
            await Ui(() => menu.FindByName<ListView>("lvDanhSach").SelectedItem = menu.DanhSachMenu.Single(m => m.Key == key));
            // Done only once the menu has left the popup stack.
            await app.WaitUntil(() => !PopupNavigation.Instance.PopupStack.Contains(menu));
        }

        /// <summary>A paid booking with an e-mail, and its return page opened from the booking menu.</summary>
        private async Task<(ThongTinTraVePageViewModel, BookingInfo)> OpenReturnInfoAsync(int seats)
        {
            var vm = await OpenMyTicketsAsync();
            var code = await SaveBookingAsync(seats);
            await MarkPaidAsync(code);
            var booking = await LookUpAsync(code);
            int pages = app.Host.PagesShown.Count;
            // Row 4 of the booking menu opens the return page.
            await ChooseAsync(await OpenMenuAsync(vm, booking), 4);
            var info = (ThongTinTraVePageViewModel)await Ui(async () => (await app.Host.WaitForPageAsync<ThongTinTraVePage>(from: pages)).BindingContext);
            // The return page loads its data after opening, so the wait ends only when it is shown
            // with outbound tickets.
            await app.WaitUntil(() => info.IsShow && info.BookingTraVe.VeChieuDi != null);
            return (info, booking);
        }

        /// <summary>Ticks one ticket, goes on to the chosen list and confirms the request.</summary>
        private async Task<DanhSachVeChonTraPageViewModel> RequestReturnAsync(ThongTinTraVePageViewModel info, int ticket)
        {
            // The ticket must be ticked before confirming; with none ticked only the warning
            // appears.
            await Ui(() => info.ItemSelectedCommand.Execute(info.BookingTraVe.VeChieuDi.DanhSachVe[ticket]));
            int pages = app.Host.PagesShown.Count;
            await Ui(() => info.ChonTraVeCommand.Execute());
            var list = (DanhSachVeChonTraPageViewModel)await Ui(async () => (await app.Host.WaitForPageAsync<DanhSachVeChonTraPage>(from: pages)).BindingContext);
            // The request asks for confirmation, answered "Yes".
            app.Host.Answers.Enqueue(T("Yes"));
            await Ui(() => list.ChonTraVeCommand.Execute());
            await app.WaitUntil(() => list.IsSendedRequestTraVe);
            return list;
        }

        private async Task ChangeLanguageAsync()
        {
            // The menu is the third tab.
            var menu = await Ui(() => (MenuPageViewModel)((MainTabPage)Application.Current.MainPage).Children[2].BindingContext);
            await Ui(() => menu.NavigateCommand.Execute(menu.MenuItems.Single(m => m.Name == "Language")));
        }

        /// <summary>Signs in with the server's demo account through the login page; returns the new My tickets.</summary>
        private async Task<MyTicketPageViewModel> SignInAsync()
        {
            var tabs = await Ui(() => (MainTabPage)Application.Current.MainPage);
            var menu = await Ui(() => (MenuPageViewModel)tabs.Children[2].BindingContext);
            // Signing in empties the app's cache (the stored gateways too), so the gateways it read at
            // start-up are taken into memory first, as a payment before the sign-in would.
            var common = await ResolveAsync<GarsaTec.Common.Services.ICommonDataService>();
            await Ui(() => common.getDSPhuongThucTT());
            int pages = app.Host.PagesShown.Count;
            await Ui(() => menu.NavigateCommand.Execute(menu.MenuItems.Single(m => m.Name == "Login")));
            var login = (LoginViewModel)await Ui(async () => (await app.Host.WaitForPageAsync<GarsaTec.Authentication.Views.Login>(from: pages)).BindingContext);
            await Ui(() =>
            {
                login.UserName = DemoUser;
                login.Password = "Demo@123";
                login.LoginCommand.Execute();
            });
            // Sign-in replaces the main page with a new tab page; the wait ends when that page has
            // no modal pages left.
            await app.WaitUntil(() => Application.Current.MainPage is MainTabPage now && now != tabs && now.Navigation.ModalStack.Count == 0, 30);
            // The lists are refreshed once the account's data has been synced.
            var vm = await OpenMyTicketsAsync();
            // The list shown before the sync is recorded so the wait can see it replaced.
            var shown = await Ui(() => vm.DanhSachBooking);
            await app.WaitUntil(() => vm.DanhSachBooking != shown, 30);
            return vm;
        }

        private async Task SignOutAsync(MyTicketPageViewModel vm)
        {
            var menu = await Ui(() => (MenuPageViewModel)((MainTabPage)Application.Current.MainPage).Children[2].BindingContext);
            var shown = await Ui(() => vm.DanhSachBooking);
            await Ui(() => menu.NavigateCommand.Execute(menu.MenuItems.Single(m => m.Name == "Logout")));
            // Done when the stored user name is empty and the list has been replaced.
            await app.WaitUntil(() => string.IsNullOrEmpty(Settings.Current.UserName) && vm.DanhSachBooking != shown);
        }

        /// <summary>Closes every popup and modal page, back to the main tabs.</summary>
        private async Task CloseAllAsync()
        {
            await Ui(async () =>
            {
                // Popups are removed without animation, all within one UI call.
                while (PopupNavigation.Instance.PopupStack.Count > 0)
                    await PopupNavigation.Instance.PopAsync(false);
            });
            // Modal pages are closed one back press at a time.
            while (await Ui(() => Application.Current.MainPage.Navigation.ModalStack.Count) > 0)
            {
                int count = await Ui(() => Application.Current.MainPage.Navigation.ModalStack.Count);
                await app.Host.PressBackAsync();
                // Each press is waited on until the stack shrinks, so the next press does not land
                // before the last one takes effect.
                await app.WaitUntil(() => Application.Current.MainPage.Navigation.ModalStack.Count < count);
            }
        }
    }
}
