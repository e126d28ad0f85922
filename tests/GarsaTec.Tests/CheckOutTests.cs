using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows.Input;
using GarsaTec.Authentication.ViewModels;
using GarsaTec.CheckOut.Controls.Popups;
using GarsaTec.CheckOut.ViewModels;
using GarsaTec.Common.Dto;
using GarsaTec.Common.Helpers;
using GarsaTec.Common.Models;
using GarsaTec.MyTicket.ViewModels;
using GarsaTec.TimVe.ViewModels;
using GarsaTec.ViewModels;
using GarsaTec.Views;
using Infra.Common.Form.Helpers;
using MonkeyCache.FileStore;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace GarsaTec.Tests
{
    /// <summary>
    /// Checkout, reached as a user does: stations and a date on the Home tab, a train, free seats
    /// tapped on its seat map, Continue. Then passengers, promotions, buyer, invoice, payment
    /// method, the booking and the gateway.
    /// </summary>
    [Collection("app")]
    public class CheckOutTests
    {
        private const string DemoUser = "demo@garsatec.vn";
        private const string DemoPassword = "Demo@123";
        /// <summary>
        /// The tests share one app host through the "app" collection, so they run one at a time.
        /// Each test starts from HomeAsync, and the held seats are dropped by LeaveAsync.
        /// </summary>
        private readonly AppFixture app;

        public CheckOutTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public async Task ListsOneRowPerHeldSeatAndRestoresEntriesWithTheCountdown()
        {
            var train = await TrainWithHeldSeatsAsync(2);
            // Rows follow the order of the held outbound tickets.
            var held = await Get(() => Settings.DanhSachVeXinChieuDi.Select(x => x.TicketId).ToList());
            var page = await PassengersAsync(train);
            Assert.Equal(held, await Get(() => page.DanhSachHK.Select(x => x.VeChieuDi.TicketId).ToList()));
            Assert.All(page.DanhSachHK, x => Assert.Null(x.VeChieuVe));
            // The hold countdown of the train page goes on here.
            var countdown = await Get(() => page.XacNhanText);
            // The countdown shows minutes from 00 to 10.
            Assert.Matches(T("Continue") + @" \((0\d|10):\d\d\)", countdown);
            // A change of text shows that the countdown is running on this page.
            await app.WaitUntil(() => page.XacNhanText != countdown);

            var other = await Get(() => page.DanhSachHK[1].HoTen);
            await PassengerAsync(page, 0, "Trần Văn An", "012345678");
            await Run(() => page.GoBackCommand.Execute());
            // Continue again rebuilds the page, and the typed entries come back by ticket.
            page = await PassengersAsync(train);
            Assert.Equal("Trần Văn An", page.DanhSachHK[0].HoTen);
            Assert.Equal("012345678", page.DanhSachHK[0].SoGiayTo);
            Assert.Equal(other, page.DanhSachHK[1].HoTen);
            await LeaveAsync();
        }

        [Fact]
        public async Task ARoundTripPassengerIsRestoredByTheReturnSeatWhenTheOutboundSeatChanged()
        {
            var train = await TrainWithHeldSeatsAsync(1, 5, 1);
            var page = await PassengersAsync(train);
            var row = await Get(() => page.DanhSachHK.Single());
            await PassengerAsync(page, 0, "Phan Văn Về", "031999888");
            app.Host.Answers.Enqueue(T("Yes"));
            await Run(() => page.NhaVeCommand.Execute(row.VeChieuDi));
            // Dropping the outbound seat of a round-trip row keeps the row, now without an
            // outbound ticket.
            await app.WaitUntil(() => row.VeChieuDi == null && Settings.DanhSachVeXinChieuDi.Count == 0);
            await Run(() => page.GoBackCommand.Execute());
            await OnTopAsync(train);

            // Another outbound seat, then on with the same return seat.
            var leg = await Get(() => train.TieuDeText);
            await Run(() => train.GoBackCommand.Execute());
            await app.WaitUntil(() => train.TieuDeText != leg);
            await TapFreeSeatsAsync(train, () => Settings.DanhSachVeXinChieuDi, 1);
            await Run(() => train.OkCommand.Execute());
            // The train page is back on the return leg when the title matches the one seen before,
            // loading has ended and the return list is in use.
            await app.WaitUntil(() => train.TieuDeText == leg && !train.IsLoading && train.DanhSachVeXin == Settings.DanhSachVeXinChieuVe);
            page = await PassengersAsync(train);
            row = await Get(() => page.DanhSachHK.Single());
            Assert.NotNull(row.VeChieuDi);
            // The row is matched by its return ticket, since the outbound ticket is new.
            Assert.Equal(Settings.DanhSachVeXinChieuVe.Single().TicketId, row.VeChieuVe.TicketId);
            Assert.Equal("Phan Văn Về", row.HoTen);
            Assert.Equal("031999888", row.SoGiayTo);
            await LeaveAsync();
        }

        [Fact]
        public async Task PassengerDetailsTakeNameIdAndTypeWithItsBirthDateChecks()
        {
            var page = await PassengersAsync(await TrainWithHeldSeatsAsync(1));
            var row = await Get(() => page.DanhSachHK[0]);
            var detail = await OpenAsync<ThongTinHanhKhachChiTietViewModel>(() => page.ChonHanhKhachCommand.Execute(row));
            var lines = app.Host.Lines.Count;
            await Run(() => { detail.HoTen = "Bình"; detail.SoGiayTo = "012345678"; detail.OkCommand.Execute(); });
            await AlertAsync(T("Full_name_must_contain_2_words_or_more_Check_the_information"), lines);

            // The elderly are 60 or more on the day of departure, children under 10 (under 6 with a warning).
            var departure = await Get(() => page.TauDi.NgayDi.Date);
            lines = app.Host.Lines.Count;
            // Born 60 years before departure less one day, the passenger is 59, so the elderly
            // type is refused and the adult type is kept. Born exactly 60 years before, the type
            // 13 is taken.
            Assert.Equal(1, await TypeAsync(detail, 13, departure.AddYears(-60).AddDays(1)));
            await AlertAsync(T("Confirm_select_object1"), lines);
            Assert.Equal(13, await TypeAsync(detail, 13, departure.AddYears(-60)));
            // Born 10 years and one day before departure, the passenger is 10, which is too old
            // for the child type.
            Assert.Equal(1, await TypeAsync(detail, 2, departure.AddYears(-10).AddDays(-1)));
            lines = app.Host.Lines.Count;
            // At 5 the child type is still taken, with the warning for children under 6. The birth
            // date then stands in the ID field, which is locked.
            Assert.Equal(2, await TypeAsync(detail, 2, departure.AddYears(-5)));
            await AlertAsync(T("Confirm_select_object"), lines);
            Assert.Equal(departure.AddYears(-5).ToShortDateString(), await Get(() => detail.SoGiayTo));
            Assert.False(await Get(() => detail.IsEnabledSoGiayTo));
            Assert.Equal(T("Date_of_birth"), await Get(() => detail.SoGiayToTitle));

            // The help on a type.
            var types = await PopupAsync<DoiTuongPopup>(() => detail.TapDoiTuongCommand.Execute(null));
            // The help button is the only ImageButton on a type row.
            var help = await PopupAsync<ChiTietDoiTuongPopup>(() => ((IButtonController)TypeRow(types, 2).Descendants().OfType<ImageButton>().Single()).SendClicked());
            Assert.Equal(string.Join("\n", new[] { "Warning_select object3", "Warning_select object4", "Warning_select object5", "Warning_select object6" }.Select(T)),
                await Get(() => help.FindByName<Label>("lblMoTa").Text));
            await Run(() => PopupNavigation.Instance.PopAllAsync());

            // OK writes the row, and the child's price comes back from the promotions server.
            await Run(() => { detail.HoTen = " Lê Thị Bình "; detail.OkCommand.Execute(); });
            await OnTopAsync(page);
            Assert.Equal("Lê Thị Bình", row.HoTen);
            Assert.Equal(2, row.DoiTuong.MaPT);
            var ve = row.VeChieuDi;
            // The child's 25 % comes back asynchronously. For example, a GiaVe of 400 gives 100
            // off, and TienThu is 300 plus insurance.
            await app.WaitUntil(() => ve.GiamGiaPT == Percent(ve.GiaVe, 25));
            Assert.Equal(ve.GiaVe - ve.GiamGiaPT + ve.BaoHiem, ve.TienThu);

            // Dropped, so that the child does not come back when the seat is held again.
            app.Host.Answers.Enqueue(T("Yes"));
            await Run(() => page.NhaVeCommand.Execute(ve));
            await app.WaitUntil(() => app.Host.CurrentPage.BindingContext is ChiTietTauPageViewModel);
            await LeaveAsync();
        }

        [Fact]
        public async Task AppliesTheBestPromotionPerTicketAndTheOneChosenInThePopup()
        {
            // Twenty days ahead on a round trip: 10 % off for the round trip and 5 % for booking early.
            var page = await PassengersAsync(await TrainWithHeldSeatsAsync(1, 20, 1));
            var row = await Get(() => page.DanhSachHK.Single());
            // On a round trip each ticket refers to the other, one to one.
            Assert.Equal(row.VeChieuDi.TicketId, row.VeChieuVe.RefTicketID);
            Assert.Equal(row.VeChieuVe.TicketId, row.VeChieuDi.RefTicketID);
            foreach (var ve in new[] { row.VeChieuDi, row.VeChieuVe })
            {
                Assert.Equal(new[] { "Không sử dụng", "Giảm 10% vé khứ hồi", "Đặt trước 15 ngày giảm 5%" }, ve.ListKhuyenMaiApDung.Select(x => x.TenKhuyenMai));
                Assert.Equal("Giảm 10% vé khứ hồi", ve.KhuyenMaiApDung.TenKhuyenMai);
                // For example, a GiaVe of 400 with the round-trip 10 % gives 40 off, so TienThu is
                // 360 plus insurance.
                Assert.Equal(ve.GiaVe - Percent(ve.GiaVe, 10) + ve.BaoHiem, ve.TienThu);
            }
            Assert.Equal(Money(row.VeChieuDi.TienThu + row.VeChieuVe.TienThu), await Get(() => page.TongTienText));

            var di = row.VeChieuDi;
            await PickPromotionAsync(page, di, "Đặt trước 15 ngày giảm 5%");
            Assert.Equal(di.GiaVe - Percent(di.GiaVe, 5) + di.BaoHiem, di.TienThu);
            Assert.Equal(Money(di.TienThu + row.VeChieuVe.TienThu), await Get(() => page.TongTienText));
            await PickPromotionAsync(page, di, "Không sử dụng");
            Assert.Equal(di.GiaVe + di.BaoHiem, di.TienThu);
            // "Không sử dụng" leaves the ticket with no promotions at all.
            Assert.Empty(di.ListKhuyenMai);
            Assert.Equal(Money(di.TienThu + row.VeChieuVe.TienThu), await Get(() => page.TongTienText));
            await LeaveAsync();
        }

        [Fact]
        public async Task DroppingATicketReleasesItsSeatOnTheTrainPage()
        {
            var train = await TrainWithHeldSeatsAsync(2);
            var page = await PassengersAsync(train);
            var first = await Get(() => page.DanhSachHK[0].VeChieuDi);
            var second = await Get(() => page.DanhSachHK[1].VeChieuDi);
            var seat = await Get(() => train.ToaXeHienTai.Chos.Single(x => x.TicketId == first.TicketId));

            app.Host.Answers.Enqueue(T("Yes"));
            await Run(() => page.NhaVeCommand.Execute(first));
            // The released seat goes back to status 3, the status free seats are picked by.
            await app.WaitUntil(() => page.DanhSachHK.Count == 1 && Settings.DanhSachVeXinChieuDi.Count == 1 && seat.Status.Status == 3);
            Assert.Equal(second.TicketId, Settings.DanhSachVeXinChieuDi[0].TicketId);
            Assert.Equal(Money(second.TienThu), await Get(() => page.TongTienText));

            // Dropping the last ticket leaves the page for the train page.
            app.Host.Answers.Enqueue(T("Yes"));
            await Run(() => page.NhaVeCommand.Execute(second));
            await OnTopAsync(train);
            await app.WaitUntil(() => Settings.DanhSachVeXinChieuDi.Count == 0);
            await LeaveAsync();
        }

        [Fact]
        public async Task ConfirmChecksEachEntryInTurnAndTheHoldTime()
        {
            var page = await PassengersAsync(await TrainWithHeldSeatsAsync(1));
            var buyer = await Get(() => page.NguoiDatVe);
            var row = await Get(() => page.DanhSachHK[0]);
            await ConfirmShowsAsync(page, "You_need_to_fill_in_the_full_name_of_the_buyer_with_the_same_ID_card", () => buyer.HoTen = " ");
            await ConfirmShowsAsync(page, "Full_name_must_contain_2_words_or_more_Check_the_information", () => buyer.HoTen = "An");
            await ConfirmShowsAsync(page, "Please_enter_buyer_information", () => { buyer.HoTen = "Ngô Văn An"; buyer.SoGiayTo = null; });
            await ConfirmShowsAsync(page, "Please_enter_the_information_of_the_buyer_phone_number", () => { buyer.SoGiayTo = "001"; buyer.Mobile = ""; });
            await ConfirmShowsAsync(page, "Full_name_cannot_be_left_blank", () => { buyer.Mobile = "0912345678"; row.HoTen = null; });
            await ConfirmShowsAsync(page, "Full_name_must_contain_2_words_or_more_Check_the_information", () => row.HoTen = "An");
            await ConfirmShowsAsync(page, "ID_card_cannot_be_left_blank", () => { row.HoTen = "Ngô Văn An"; row.SoGiayTo = " "; });
            await ConfirmShowsAsync(page, "Please_choose_your_payment_method", () => row.SoGiayTo = "001");
            await PaymentMethodAsync(page, "VNP");
            // The agreement is switched off if it is on, so that the rules message is the one that
            // comes next.
            if (await Get(() => page.IsCheckedXacThuc))
                await Run(() => page.ChonXacThucThongTinCommand.Execute());
            await ConfirmShowsAsync(page, "You_have_not_agreed_to_the_online_ticket_purchase_rules", () => { });

            // Once the hold has run out the page says so, and Confirm goes back to the train page.
            await app.WaitUntil(() => page.XacNhanText == T("Out_of_holding_time"), 40);
            await ConfirmShowsAsync(page, "Booking_time_has_expired_please_re_select_your_ticket", () => { });
            await app.WaitUntil(() => app.Host.CurrentPage.BindingContext is ChiTietTauPageViewModel);
            await LeaveAsync();
        }

        [Fact]
        public async Task SavesTheBookingGoesToMyTicketsSendsTheUsersDataToTheAccountServerAndOpensThePayment()
        {
            await SignInAsync();
            var name = NewName();
            var mst = NewTaxCode();
            var (page, gateway) = await BookSavingTheUsersDataAsync(name, mst);

            // Twenty days ahead the early-booking promotion rides along, and the server takes its price.
            Assert.Equal("Đặt trước 15 ngày giảm 5%", page.DanhSachHK[0].VeChieuDi.KhuyenMaiApDung.TenKhuyenMai);
            var code = await Get(() => page.NguoiDatVe.BookingCode);
            Assert.Contains("bookingCode=" + code, Url(gateway));
            Assert.Contains("congTT=VNP", Url(gateway));
            var tickets = await MyTicketsAsync();
            await app.WaitUntil(() => Booking(tickets, code) != null);
            var data = await AccountDataAsync();
            // A passenger saved with PThuc 1, the adult type the passenger was entered with.
            Assert.Contains(data["ListThongTinNguoiDiTau"], x => (string)x["HoTen"] == name && (int)x["PThuc"] == 1);
            Assert.Contains(data["ListThongTinHoaDon"], x => (string)x["MST"] == mst && (string)x["CongTy"] == "Công ty " + name);
            Assert.Contains(data["ListThongTinNguoiDatVe"], x => (string)x["HoTen"] == name && (string)x["Mobile"] == "0912345678");
            // HNO and VIN are the station codes TrainWithHeldSeatsAsync always books between.
            Assert.Contains(data["ListCungChang"], x => (string)x["MaGaDi"] == "HNO" && (string)x["MaGaDen"] == "VIN");
            Assert.Contains(data["ListBooking"], x => (string)x["BookingCode"] == code);
            await SignOutAsync();
        }

        [Fact]
        public async Task PicksAndDeletesTheSignedInUsersSavedPassengers()
        {
            await SignInAsync();
            var name = NewName();
            await BookSavingTheUsersDataAsync(name, NewTaxCode());
            var page = await PassengersAsync(await TrainWithHeldSeatsAsync(1));
            var detail = await OpenAsync<ThongTinHanhKhachChiTietViewModel>(() => page.ChonHanhKhachCommand.Execute(page.DanhSachHK[0]));
            var saved = await Get(() => detail.DanhSachHK.Single(x => x.HoTen == name));
            await Run(() => detail.ItemSelectedCommand.Execute(saved));
            Assert.Equal(name, await Get(() => detail.HoTen));
            Assert.Equal(saved.SoGiayTo, await Get(() => detail.SoGiayTo));

            await Run(() => detail.TapChonXoaHKCommand.Execute());
            Assert.True(await Get(() => detail.IsChonXoa));
            app.Host.Answers.Enqueue(T("Yes"));
            await Run(() => detail.TapXoaHanhKhachCommand.Execute(saved));
            await app.WaitUntil(() => !detail.DanhSachHK.Contains(saved));
            Assert.DoesNotContain((await AccountDataAsync())["ListThongTinNguoiDiTau"], x => (string)x["HoTen"] == name);
            await LeaveAsync();
            await SignOutAsync();
        }

        [Fact]
        public async Task ChildrenAloneNeedTheCodeOfAPaidAdultTicketOnTheSameTrain()
        {
            // A paid adult ticket on the train.
            var page = await PassengersAsync(await TrainWithHeldSeatsAsync(1));
            var adult = await Get(() => page.DanhSachHK[0].VeChieuDi.TicketId);
            await ReadyAndSaveAsync(page, "VNP");
            await Run(() => PopupNavigation.Instance.PopAllAsync());
            await MyTicketsAsync();
            await MarkPaidAsync(await Get(() => page.NguoiDatVe.BookingCode));

            page = await PassengersAsync(await TrainWithHeldSeatsAsync(1));
            var code = await ChildAloneAsync(page, await Get(() => page.DanhSachHK[0]));
            var lines = app.Host.Lines.Count;
            await Run(() => ((IButtonController)code.FindByName<Button>("btnOk")).SendClicked());
            await AlertAsync(T("You_need_to_enter_an_adult_ticket_code"), lines);
            // A leading "1" turns the paid adult code into one that does not exist.
            await Run(() => { code.FindByName<Entry>("txtMaVeNguoiLon").Text = "1" + adult; ((IButtonController)code.FindByName<Button>("btnOk")).SendClicked(); });
            await AlertAsync("Mã vé người lớn không tồn tại hoặc chưa thanh toán", lines);
            // After the error the popup closes and loading ends, and only then can Confirm be
            // tapped again.
            await app.WaitUntil(() => PopupNavigation.Instance.PopupStack.Count == 0 && !page.IsLoading);

            code = await PopupAsync<NhapMaVeNguoiLon>(() => page.OkCommand.Execute());
            var from = app.Host.PagesShown.Count;
            await Run(() => { code.FindByName<Entry>("txtMaVeNguoiLon").Text = adult.ToString(); ((IButtonController)code.FindByName<Button>("btnOk")).SendClicked(); });
            await app.Host.WaitForPageAsync<CongThanhToanPopup>(from: from);
            await Run(() => PopupNavigation.Instance.PopAllAsync());
            await MyTicketsAsync();
        }

        [Fact]
        public async Task AChildAloneWithoutAReturnSeatNeedsOnlyTheOutboundAdultCode()
        {
            var page = await PassengersAsync(await TrainWithHeldSeatsAsync(1, 5, 1));
            var row = await Get(() => page.DanhSachHK.Single());
            app.Host.Answers.Enqueue(T("Yes"));
            await Run(() => page.NhaVeCommand.Execute(row.VeChieuVe));
            await app.WaitUntil(() => row.VeChieuVe == null && Settings.DanhSachVeXinChieuVe.Count == 0);
            var code = await ChildAloneAsync(page, row);
            // Without a return seat the return adult code is hidden.
            Assert.False(await Get(() => code.FindByName<StackLayout>("StackChieuVe").IsVisible));
            var lines = app.Host.Lines.Count;
            await Run(() => { code.FindByName<Entry>("txtMaVeNguoiLon").Text = "1"; ((IButtonController)code.FindByName<Button>("btnOk")).SendClicked(); });
            await AlertAsync("Mã vé người lớn không tồn tại hoặc chưa thanh toán", lines);
            await app.WaitUntil(() => PopupNavigation.Instance.PopupStack.Count == 0 && !page.IsLoading);

            // Dropped, so that the child does not come back when the seat is held again.
            app.Host.Answers.Enqueue(T("Yes"));
            await Run(() => page.NhaVeCommand.Execute(row.VeChieuDi));
            await app.WaitUntil(() => app.Host.CurrentPage.BindingContext is ChiTietTauPageViewModel);
            await LeaveAsync();
        }

        [Fact]
        public async Task PaysAtTheGatewayAndTheResultLeadsToMyTickets()
        {
            var page = await PassengersAsync(await TrainWithHeldSeatsAsync(1));
            var gateway = await ReadyAndSaveAsync(page, "SML");
            var code = await Get(() => page.NguoiDatVe.BookingCode);
            Assert.Contains("cardScheme=AtmCard", Url(gateway));

            await MarkPaidAsync(code);
            var result = await GatewayGoesOnAsync(gateway);
            Assert.Equal(T("Successful_transaction"), await Get(() => result.FindByName<Label>("lblKetQuaTT").Text));
            Assert.Equal(code, await Get(() => result.FindByName<Label>("lblBookingCode").Text));
            await Run(() => ((IButtonController)result.FindByName<Button>("btnOk")).SendClicked());
            var tickets = await MyTicketsAsync();
            await app.WaitUntil(() => Booking(tickets, code)?.Status == (short)BookingStatus.Paid);
        }

        [Fact]
        public async Task AnUnpaidGatewayShowsTheFailure()
        {
            var page = await PassengersAsync(await TrainWithHeldSeatsAsync(1));
            var gateway = await ReadyAndSaveAsync(page, "VNP");
            var result = await GatewayGoesOnAsync(gateway);
            Assert.Equal(T("Transaction_failed"), await Get(() => result.FindByName<Label>("lblKetQuaTT").Text));
            Assert.False(await Get(() => result.FindByName<Button>("btnThanhToanLai").IsVisible));
            await Run(() => ((IButtonController)result.FindByName<Button>("btnOk")).SendClicked());
            await MyTicketsAsync();
        }

        [Fact]
        public async Task ManagesTheSignedInUsersBuyersWithTheirChecks()
        {
            await SignInAsync();
            var first = NewName();
            await BookSavingTheUsersDataAsync(first, NewTaxCode());
            var page = await PassengersAsync(await TrainWithHeldSeatsAsync(1));
            var passenger = NewName();
            await PassengerAsync(page, 0, passenger, "036123456");

            // Pick a saved buyer.
            var list = await OpenAsync<DanhSachThongTinNguoiMuaViewModel>(() => page.ChonNhapThongTinNguoiMuaCommand.Execute());
            await Run(() => list.TapLichSuNguoiDatVeCommand.Execute(list.DSNguoiGarsaTec.First(x => x.HoTen == first)));
            await OnTopAsync(page);
            Assert.Equal(first, await Get(() => page.NguoiDatVe.HoTen));

            // Add one, copied from a passenger, through the checks.
            list = await OpenAsync<DanhSachThongTinNguoiMuaViewModel>(() => page.ChonNhapThongTinNguoiMuaCommand.Execute());
            var form = await OpenAsync<ThongTinNguoiMuaChiTietViewModel>(() => list.TapThemNguoiDatVeCommand.Execute());
            await Run(() => form.TapNguoiDiTauCommand.Execute(form.DSNguoiDiTau.Single()));
            Assert.Equal(passenger, await Get(() => form.HoTen));
            await FormShowsAsync(form, "Valid_length_fullname", () => form.HoTen = "Al");
            await FormShowsAsync(form, "Please_enter_the_information_of_the_buyer_phone_number", () => form.HoTen = passenger);
            await FormShowsAsync(form, "Phone_number_is_not_correct_format", () => form.SoDienThoai = "09a2");
            await FormShowsAsync(form, "Email_is_not_correct_format", () => { form.SoDienThoai = "0911222333"; form.Email = "an@"; });
            await Run(() => { form.Email = "an@garsatec.vn"; form.OkCommand.Execute(); });
            await OnTopAsync(page);
            Assert.Equal(passenger, await Get(() => page.NguoiDatVe.HoTen));
            Assert.Equal("036123456", await Get(() => page.NguoiDatVe.SoGiayTo));
            await app.WaitUntil(() => page.NguoiDatVe.Id > 0);
            Assert.Contains((await AccountDataAsync())["ListThongTinNguoiDatVe"], x => (string)x["HoTen"] == passenger && (string)x["Mobile"] == "0911222333");

            // Edit the first one: it becomes the buyer, and the one added stays an entry of its own.
            list = await OpenAsync<DanhSachThongTinNguoiMuaViewModel>(() => page.ChonNhapThongTinNguoiMuaCommand.Execute());
            await Run(() => list.TapChonUpdateNguoiDatVeCommand.Execute());
            Assert.True(await Get(() => list.DSNguoiGarsaTec.All(x => x.IsShowIconUpdate)));
            form = await OpenAsync<ThongTinNguoiMuaChiTietViewModel>(() => list.TapUpdateNguoiDatVeCommand.Execute(list.DSNguoiGarsaTec.First(x => x.HoTen == first)));
            Assert.Equal("0912345678", await Get(() => form.SoDienThoai));
            await Run(() => { form.SoDienThoai = "0911444555"; form.OkCommand.Execute(); });
            await OnTopAsync(page);
            Assert.Equal(first, await Get(() => page.NguoiDatVe.HoTen));
            Assert.Equal("0911444555", await Get(() => page.NguoiDatVe.Mobile));
            Assert.Contains((await AccountDataAsync())["ListThongTinNguoiDatVe"], x => (string)x["HoTen"] == first && (string)x["Mobile"] == "0911444555");

            // Delete the one added: only it goes, here and on the server.
            var id = (long)(await AccountDataAsync())["ListThongTinNguoiDatVe"].First(x => (string)x["HoTen"] == passenger)["Id"];
            list = await OpenAsync<DanhSachThongTinNguoiMuaViewModel>(() => page.ChonNhapThongTinNguoiMuaCommand.Execute());
            Assert.Single(await Get(() => list.DSNguoiGarsaTec.Where(x => x.HoTen == first).ToList()));
            // Dismissing the question keeps it.
            var lines = app.Host.Lines.Count;
            await Run(() => list.TapDeleteNguoiDatVeCommand.Execute(list.DSNguoiGarsaTec.Single(x => x.Id == id)));
            // The delete question shows as a "SHEET:" line. No answer is queued, so it is
            // dismissed.
            await app.Host.WaitForLineAsync(x => x.StartsWith("SHEET:"), from: lines);
            // The second gives a delete that ignored the dismissal time to show.
            await Task.Delay(1000);
            Assert.Contains(await Get(() => list.DSNguoiGarsaTec.ToList()), x => x.Id == id);
            app.Host.Answers.Enqueue(T("Yes"));
            await Run(() => list.TapDeleteNguoiDatVeCommand.Execute(list.DSNguoiGarsaTec.Single(x => x.Id == id)));
            await app.WaitUntil(() => list.DSNguoiGarsaTec.All(x => x.Id != id));
            Assert.Single(await Get(() => list.DSNguoiGarsaTec.Where(x => x.HoTen == first).ToList()));
            // The page's buyer must not be left pointing at the deleted entry.
            Assert.NotEqual(id, await Get(() => page.NguoiDatVe.Id));
            Assert.DoesNotContain((await AccountDataAsync())["ListThongTinNguoiDatVe"], x => (long)x["Id"] == id);
            Assert.Contains((await AccountDataAsync())["ListThongTinNguoiDatVe"], x => (string)x["HoTen"] == first);

            // One added after the delete joins the others, and is saved on the device.
            var third = NewName();
            form = await OpenAsync<ThongTinNguoiMuaChiTietViewModel>(() => list.TapThemNguoiDatVeCommand.Execute());
            await Run(() => { form.HoTen = third; form.SoGiayTo = "036777888"; form.SoDienThoai = "0911777888"; form.OkCommand.Execute(); });
            await OnTopAsync(page);
            list = await OpenAsync<DanhSachThongTinNguoiMuaViewModel>(() => page.ChonNhapThongTinNguoiMuaCommand.Execute());
            Assert.Contains(await Get(() => list.DSNguoiGarsaTec.ToList()), x => x.HoTen == first);
            // The device copy of the buyers is kept in the MonkeyCache barrel under this key, and
            // is written asynchronously.
            await app.WaitUntil(() => Barrel.Current.Get<List<BookingPerson>>("DsNguoiDatVeCache")?.Any(x => x.HoTen == third) == true);
            await LeaveAsync();
            await SignOutAsync();
        }

        [Fact]
        public async Task ASecondBookingUpdatesTheSavedPassengerInvoiceAndPickedBuyer()
        {
            await SignInAsync();
            var name = NewName();
            var mst = NewTaxCode();
            await BookSavingTheUsersDataAsync(name, mst);
            var passengerId = (long)(await AccountDataAsync())["ListThongTinNguoiDiTau"].First(x => (string)x["HoTen"] == name)["Id"];

            // The same passenger ID under a new name, a buyer added and then the first one picked,
            // and the same tax code for another company with the buyer's name on the invoice.
            var page = await PassengersAsync(await TrainWithHeldSeatsAsync(1, 20));
            var renamed = NewName();
            // The same ID as the first booking's passenger, so the server keeps that passenger's
            // Id and takes the new name.
            await PassengerAsync(page, 0, renamed, "0" + mst);
            var other = NewName();
            await BuyerAsync(page, other, "037123456", "0911666777", "");
            var list = await OpenAsync<DanhSachThongTinNguoiMuaViewModel>(() => page.ChonNhapThongTinNguoiMuaCommand.Execute());
            await Run(() => list.TapLichSuNguoiDatVeCommand.Execute(list.DSNguoiGarsaTec.First(x => x.HoTen == name)));
            await OnTopAsync(page);
            var invoice = await OpenAsync<ThongTinHoaDonChiTietViewModel>(() => page.IsCheckedHoaDon = true);
            await Run(() => { invoice.NguoiMua = renamed; invoice.CongTy = "Công ty " + renamed; invoice.MaSoThue = mst; invoice.DiaChi = "3 Hàng Bài, Hà Nội"; invoice.OkCommand.Execute(); });
            await OnTopAsync(page);
            invoice = await OpenAsync<ThongTinHoaDonChiTietViewModel>(() => page.ChonNhapThongTinHoaDonCommand.Execute());
            // The buyer entry on the invoice page keeps the name typed before.
            Assert.Equal(renamed, await Get(() => app.Host.CurrentPage.Descendants().OfType<Entry>().Single(x => x.Placeholder == T("Enter_buyer")).Text));
            await Run(() => invoice.OkCommand.Execute());
            await OnTopAsync(page);
            await PaymentMethodAsync(page, "VNP");
            await SaveAsync(page);
            await Run(() => PopupNavigation.Instance.PopAllAsync());
            await MyTicketsAsync();

            var data = await AccountDataAsync();
            Assert.Contains(data["ListThongTinNguoiDiTau"], x => (long)x["Id"] == passengerId && (string)x["HoTen"] == renamed);
            Assert.Contains(data["ListThongTinHoaDon"], x => (string)x["MST"] == mst && (string)x["CongTy"] == "Công ty " + renamed);
            // The list shows the saved buyers themselves: the picked one was updated, not the one added.
            Assert.Single(await Get(() => list.DSNguoiGarsaTec.Where(x => x.HoTen == name).ToList()));
            Assert.Contains(await Get(() => list.DSNguoiGarsaTec.ToList()), x => x.HoTen == other);
            await SignOutAsync();
        }

        [Fact]
        public async Task TakesACompanyInvoiceTypedOrSavedAndTheSwitchFollows()
        {
            await SignInAsync();
            var name = NewName();
            var mst = NewTaxCode();
            await BookSavingTheUsersDataAsync(name, mst);
            var page = await PassengersAsync(await TrainWithHeldSeatsAsync(1));

            var invoice = await OpenAsync<ThongTinHoaDonChiTietViewModel>(() => page.IsCheckedHoaDon = true);
            var saved = await Get(() => invoice.DanhSachHD.Single(x => x.MST == mst));
            await Run(() => invoice.ItemSelectedCommand.Execute(saved));
            Assert.Equal("Công ty " + name, await Get(() => invoice.CongTy));
            Assert.Equal(mst, await Get(() => invoice.MaSoThue));
            var lines = app.Host.Lines.Count;
            await Run(() => { invoice.MaSoThue = "01234"; invoice.OkCommand.Execute(); });
            // A 5-digit tax code is refused.
            await AlertAsync(T("The_tax_code_entered_is_incorrect_format"), lines);
            await Run(() => { invoice.CongTy = ""; invoice.MaSoThue = mst + "-001"; invoice.OkCommand.Execute(); });
            // The tax code with "-001" passes the format check, so the blank company is what is
            // reported.
            await AlertAsync(T("Company_name_and_address_cannot_be_left_blank"), lines);

            // Delete the saved one, and leave without an invoice: the switch goes off.
            await Run(() => invoice.TapChonXoaHoaDonCommand.Execute());
            app.Host.Answers.Enqueue(T("Yes"));
            await Run(() => invoice.TapXoaHoaDonCommand.Execute(saved));
            await app.WaitUntil(() => !invoice.DanhSachHD.Contains(saved));
            Assert.DoesNotContain((await AccountDataAsync())["ListThongTinHoaDon"], x => (string)x["MST"] == mst);
            await Run(() => invoice.GoBackCommand.Execute());
            await OnTopAsync(page);
            Assert.False(await Get(() => page.IsCheckedHoaDon));

            await InvoiceAsync(page, "Công ty Đường sắt", mst + "-001", "2 Lê Duẩn, Hà Nội");
            Assert.Equal(mst + "-001", await Get(() => page.NguoiDatVe.MST));
            await LeaveAsync();
            await SignOutAsync();
        }

        [Fact]
        public async Task PayLaterOnlyWhenDepartureIsFarEnough()
        {
            // A train leaving within BOOK_TS (24) hours.
            var soon = DateTime.Now.Hour < 20;
            var page = await PassengersAsync(await TrainWithHeldSeatsAsync(1, soon ? 0 : 1, lastTrain: soon));
            var methods = await OpenAsync<PhuongThucThanhToanPageViewModel>(() => page.ChonPhuongThucThanhToanCommand.Execute());
            Assert.Equal(new[] { "SML", "VNP" }, await Get(() => methods.DSPhuongThucThanhToanTrucTuyen.Select(x => x.MaPTTT).ToArray()));
            Assert.False(await Get(() => methods.IsEnabledPayLater));
            var lines = app.Host.Lines.Count;
            await Run(() => methods.TapThanhToanTraSauCommand.Execute(methods.PhuongThucTTTraSau));
            // The limit in hours is appended to the translated message after a space.
            await AlertAsync(T("You_are_only_allowed_to_choose_to_pay_after_departure_time") + " 24", lines);
            await Run(() => methods.GoBackCommand.Execute());
            await OnTopAsync(page);
            await LeaveAsync();

            // Three days ahead: pay later, saved without the gateway.
            page = await PassengersAsync(await TrainWithHeldSeatsAsync(1));
            methods = await OpenAsync<PhuongThucThanhToanPageViewModel>(() => page.ChonPhuongThucThanhToanCommand.Execute());
            Assert.True(await Get(() => methods.IsEnabledPayLater));
            await Run(() => { methods.TapThanhToanTraSauCommand.Execute(methods.PhuongThucTTTraSau); methods.OkCommand.Execute(); });
            await OnTopAsync(page);
            Assert.Equal("PayLater", await Get(() => page.PhuongThucThanhToan.MaPTTT));
            var name = NewName();
            await PassengerAsync(page, 0, name, "079123456");
            await BuyerAsync(page, name, "079123456", "0987654321", "");
            if (!await Get(() => page.IsCheckedXacThuc))
                await Run(() => page.ChonXacThucThongTinCommand.Execute());
            var from = app.Host.PagesShown.Count;
            await Run(() => page.OkCommand.Execute());
            var tickets = await MyTicketsAsync();
            var code = await Get(() => page.NguoiDatVe.BookingCode);
            BookingInfo booking = null;
            // Saved without payment, it shows on the tab of unpaid bookings.
            await app.WaitUntil(() => (booking = tickets.DanhSachBookingChuaTT.FirstOrDefault(x => x.BookingPerson.BookingCode == code)) != null);
            // Pay later does not open the gateway.
            Assert.Empty(app.Host.PagesShown.Skip(from).OfType<CongThanhToanPopup>());
            Assert.True(await Get(() => booking.IsShowThanhToan));

            // From My Tickets the unpaid booking changes to a card gateway.
            methods = await OpenAsync<PhuongThucThanhToanPageViewModel>(() => tickets.ChonThanhToanCommand.Execute(booking));
            Assert.Equal("PayLater", await Get(() => methods.PhuongThucTTHienTai.MaPTTT));
            from = app.Host.PagesShown.Count;
            await Run(() =>
            {
                methods.ItemSelectedCommand.Execute(methods.DSPhuongThucThanhToanTrucTuyen.Single(x => x.MaPTTT == "SML"));
                // The international card switch turns the cardScheme from AtmCard to CreditCard.
                methods.TapTheQuocTeCommand.Execute();
                methods.OkCommand.Execute();
            });
            var gateway = await app.Host.WaitForPageAsync<CongThanhToanPopup>(from: from);
            Assert.Contains("congTT=SML&cardScheme=CreditCard", Url(gateway));
            await Run(() => PopupNavigation.Instance.PopAllAsync());
            await Run(() => methods.GoBackCommand.Execute());
            await MyTicketsAsync();

            // Once paid, the server turns a change of method down.
            await MarkPaidAsync(code);
            methods = await OpenAsync<PhuongThucThanhToanPageViewModel>(() => tickets.ChonThanhToanCommand.Execute(booking));
            lines = app.Host.Lines.Count;
            await Run(() => { methods.ItemSelectedCommand.Execute(methods.DSPhuongThucThanhToanTrucTuyen.Single(x => x.MaPTTT == "VNP")); methods.OkCommand.Execute(); });
            // The server's own message follows the translated prefix after " | ".
            await AlertAsync(T("Error_message") + " | Đặt chỗ đã được thanh toán", lines);
            await Run(() => methods.GoBackCommand.Execute());
            await MyTicketsAsync();
        }

        // ------------------------------------------------------------------ helpers

        private static string T(string key) => TranslateExtension.GetStringTransplated(key);

        /// <summary>
        /// Math.Round rounds halves to even by default, so the 0.0001 taken off first makes every
        /// exact half round down. For example, a price of 55 at 10 % gives 5.5, which becomes 5;
        /// without the offset it would become 6. A price of 45 gives 4.5, which becomes 4 either
        /// way.
        /// </summary>
        private static int Percent(int price, int percent) => (int)Math.Round(price * percent / 100.0 - 0.0001);

        /// <summary>
        /// Prices are held in thousands: 123 becomes 123000, shown as "123,000 đ" under a culture
        /// that groups with commas. A total of 0 formats as just " đ".
        /// </summary>
        private static string Money(int thousands) => (thousands * 1000).ToString("#,###,###") + " đ";

        private Task AlertAsync(string text, int from)
            => app.Host.WaitForLineAsync(x => x.StartsWith("ALERT:") && x.Contains(text), from: from);

        /// <summary>Runs <paramref name="action"/> and returns the popup of type <typeparamref name="TPopup"/> it opens.</summary>
        private async Task<TPopup> PopupAsync<TPopup>(Action action) where TPopup : Page
        {
            var from = app.Host.PagesShown.Count;
            await Run(action);
            return await app.Host.WaitForPageAsync<TPopup>(from: from);
        }

        private static View TypeRow(DoiTuongPopup popup, int maPT)
            => popup.FindByName<StackLayout>("listDoiTuong").Children.Single(x => ((PThuc)x.BindingContext).MaPT == maPT);

        /// <summary>Taps a passenger type in its popup and picks the birth date; returns the type the details page then has.</summary>
        private async Task<int> TypeAsync(ThongTinHanhKhachChiTietViewModel detail, int maPT, DateTime? birth)
        {
            // The type is read after the popup has left the popup stack, since the page may refuse
            // the type and keep the earlier one.
            var popup = await PopupAsync<DoiTuongPopup>(() => detail.TapDoiTuongCommand.Execute(null));
            await Run(() =>
            {
                var row = TypeRow(popup, maPT);
                ((TapGestureRecognizer)row.GestureRecognizers[0]).SendTapped(row);
                if (birth != null)
                    popup.FindByName<DatePicker>("dpNgaySinh").Date = birth.Value;
            });
            await app.WaitUntil(() => !PopupNavigation.Instance.PopupStack.Contains(popup));
            return await Get(() => detail.DoiTuong.MaPT);
        }

        private async Task PickPromotionAsync(ThongTinHanhKhachViewModel page, HanhKhach ve, string name)
        {
            var popup = await PopupAsync<KhuyenMaiPopup>(() => page.TapChonKhuyenMaiCommand.Execute(ve));
            await Run(() =>
            {
                var row = popup.FindByName<StackLayout>("listKhuyenMai").Children.Single(x => ((CalcListKhuyenMai)x.BindingContext).TenKhuyenMai == name);
                ((TapGestureRecognizer)row.GestureRecognizers[0]).SendTapped(row);
            });
            // Both the popup closing and the promotion being applied are waited for, since the
            // price is written afterwards.
            await app.WaitUntil(() => PopupNavigation.Instance.PopupStack.Count == 0 && ve.KhuyenMaiApDung.TenKhuyenMai == name);
        }

        /// <summary>Changes the entries, taps Confirm and waits for the message <paramref name="key"/>.</summary>
        private async Task ConfirmShowsAsync(ThongTinHanhKhachViewModel page, string key, Action change)
        {
            var lines = app.Host.Lines.Count;
            await Run(() => { change(); page.OkCommand.Execute(); });
            await AlertAsync(T(key), lines);
            await app.WaitUntil(() => !page.IsLoading);
        }

        /// <summary>
        /// The result is "01" followed by 8 random digits, 10 digits in all; Next excludes its
        /// upper bound. "0" + this code is used as a passenger ID, and this code + "-001" as a
        /// branch tax code.
        /// </summary>
        private static string NewTaxCode() => "01" + Random.Shared.Next(10000000, 99999999);

        private async Task MarkPaidAsync(string bookingCode)
        {
            using var http = new HttpClient();
            (await http.PostAsync(app.ServerUrl + "test/markPaid?bookingCode=" + bookingCode, null)).EnsureSuccessStatusCode();
        }

        /// <summary>
        /// A booking twenty days ahead by the signed-in user, with passenger and buyer <paramref name="name"/>
        /// and a company invoice under the tax code <paramref name="mst"/>; the gateway is closed again.
        /// </summary>
        private async Task<(ThongTinHanhKhachViewModel, CongThanhToanPopup)> BookSavingTheUsersDataAsync(string name, string mst)
        {
            var page = await PassengersAsync(await TrainWithHeldSeatsAsync(1, 20));
            await PassengerAsync(page, 0, name, "0" + mst);
            await BuyerAsync(page, name, "0" + mst, "0912345678", "mua@garsatec.vn");
            await InvoiceAsync(page, "Công ty " + name, mst, "1 Tràng Tiền, Hà Nội");
            await PaymentMethodAsync(page, "VNP");
            var gateway = await SaveAsync(page);
            await Run(() => PopupNavigation.Instance.PopAllAsync());
            await MyTicketsAsync();
            return (page, gateway);
        }

        /// <summary>Changes the buyer form, taps OK and waits for the message <paramref name="key"/>.</summary>
        private async Task FormShowsAsync(ThongTinNguoiMuaChiTietViewModel form, string key, Action change)
        {
            var lines = app.Host.Lines.Count;
            await Run(() => { change(); form.OkCommand.Execute(); });
            await AlertAsync(T(key), lines);
        }

        /// <summary>
        /// Only letters of a hex GUID are kept, so the six are drawn from A–F. "Khách" makes two
        /// words, which passes the full-name check. A fresh name per call lets server lists be
        /// matched to this test.
        /// </summary>
        private static string NewName() => "Khách " + new string(Guid.NewGuid().ToString("N").Where(char.IsLetter).Take(6).ToArray()).ToUpperInvariant();

        /// <summary>
        /// The cast throws if the WebView source is not a URL source, and ?. gives null when there
        /// is no source.
        /// </summary>
        private static string Url(CongThanhToanPopup gateway) => ((UrlWebViewSource)gateway.FindByName<WebView>("webviewPage").Source)?.Url;

        /// <summary>Returns once the page on top (popup or page) has <paramref name="vm"/> as its binding context.</summary>
        private Task OnTopAsync(object vm) => app.WaitUntil(() => app.Host.CurrentPage?.BindingContext == vm);

        /// <summary>
        /// An adult's name and ID on one passenger row, through the passenger details page (a row
        /// may come back with the type entered when its seat was held before).
        /// </summary>
        private async Task PassengerAsync(ThongTinHanhKhachViewModel page, int row, string name, string id)
        {
            var detail = await OpenAsync<ThongTinHanhKhachChiTietViewModel>(() => page.ChonHanhKhachCommand.Execute(page.DanhSachHK[row]));
            // A row may come back with another type from an earlier hold, so it is set back to
            // adult first.
            if (await Get(() => detail.DoiTuong.MaPT) != 1)
                Assert.Equal(1, await TypeAsync(detail, 1, null));
            await Run(() => { detail.HoTen = name; detail.SoGiayTo = id; detail.OkCommand.Execute(); });
            await OnTopAsync(page);
        }

        /// <summary>The buyer through the buyer pages: the form, or the list's "add" when this user has saved buyers.</summary>
        private async Task BuyerAsync(ThongTinHanhKhachViewModel page, string name, string id, string phone, string email)
        {
            var from = app.Host.PagesShown.Count;
            await Run(() => page.ChonNhapThongTinNguoiMuaCommand.Execute());
            object opened = null;
            // The first page shown after the tap is either the form or, when the user has saved
            // buyers, the list.
            await app.WaitUntil(() => (opened = app.Host.PagesShown.Skip(from).FirstOrDefault()?.BindingContext) != null);
            var form = opened as ThongTinNguoiMuaChiTietViewModel
                       ?? await OpenAsync<ThongTinNguoiMuaChiTietViewModel>(() => ((DanhSachThongTinNguoiMuaViewModel)opened).TapThemNguoiDatVeCommand.Execute());
            await Run(() => { form.HoTen = name; form.SoGiayTo = id; form.SoDienThoai = phone; form.Email = email; form.OkCommand.Execute(); });
            await OnTopAsync(page);
        }

        /// <summary>The invoice switch on, then company, tax code and address on the invoice page.</summary>
        private async Task InvoiceAsync(ThongTinHanhKhachViewModel page, string company, string mst, string address)
        {
            var invoice = await OpenAsync<ThongTinHoaDonChiTietViewModel>(() => page.IsCheckedHoaDon = true);
            await Run(() => { invoice.CongTy = company; invoice.MaSoThue = mst; invoice.DiaChi = address; invoice.OkCommand.Execute(); });
            await OnTopAsync(page);
            Assert.True(await Get(() => page.IsCheckedHoaDon));
        }

        private async Task<PhuongThucThanhToanPageViewModel> PaymentMethodAsync(ThongTinHanhKhachViewModel page, string code)
        {
            var methods = await OpenAsync<PhuongThucThanhToanPageViewModel>(() => page.ChonPhuongThucThanhToanCommand.Execute());
            await Run(() => { methods.ItemSelectedCommand.Execute(methods.DSPhuongThucThanhToanTrucTuyen.Single(x => x.MaPTTT == code)); methods.OkCommand.Execute(); });
            await OnTopAsync(page);
            Assert.Equal(code, await Get(() => page.PhuongThucThanhToan.MaPTTT));
            return methods;
        }

        /// <summary>
        /// A child of eight alone on <paramref name="row"/>, a buyer and the method VNP; returns the
        /// adult ticket code popup that Confirm then opens.
        /// </summary>
        private async Task<NhapMaVeNguoiLon> ChildAloneAsync(ThongTinHanhKhachViewModel page, ThongTinHanhKhach row)
        {
            var detail = await OpenAsync<ThongTinHanhKhachChiTietViewModel>(() => page.ChonHanhKhachCommand.Execute(row));
            Assert.Equal(2, await TypeAsync(detail, 2, (await Get(() => page.TauDi.NgayDi)).AddYears(-8)));
            await Run(() => { detail.HoTen = NewName(); detail.OkCommand.Execute(); });
            await OnTopAsync(page);
            await BuyerAsync(page, NewName(), "079123456", "0987654321", "");
            await PaymentMethodAsync(page, "VNP");
            if (!await Get(() => page.IsCheckedXacThuc))
                await Run(() => page.ChonXacThucThongTinCommand.Execute());
            return await PopupAsync<NhapMaVeNguoiLon>(() => page.OkCommand.Execute());
        }

        /// <summary>Agrees to the rules and confirms; returns the gateway popup the saved booking opens.</summary>
        private async Task<CongThanhToanPopup> SaveAsync(ThongTinHanhKhachViewModel page)
        {
            if (!await Get(() => page.IsCheckedXacThuc))
                await Run(() => page.ChonXacThucThongTinCommand.Execute());
            var from = app.Host.PagesShown.Count;
            await Run(() => page.OkCommand.Execute());
            // Only pages shown after Confirm are looked at, so an earlier gateway popup is not
            // picked up.
            await app.WaitUntil(() => app.Host.PagesShown.Skip(from).OfType<CongThanhToanPopup>().Any());
            return app.Host.PagesShown.Skip(from).OfType<CongThanhToanPopup>().First();
        }

        /// <summary>One adult with a buyer, the method <paramref name="code"/>, saved.</summary>
        private async Task<CongThanhToanPopup> ReadyAndSaveAsync(ThongTinHanhKhachViewModel page, string code)
        {
            var name = NewName();
            await PassengerAsync(page, 0, name, "079123456");
            await BuyerAsync(page, name, "079123456", "0987654321", "");
            await PaymentMethodAsync(page, code);
            return await SaveAsync(page);
        }

        /// <summary>
        /// The gateway page follows its redirect. In a headless host the WebView loads nothing, so the
        /// address the gateway redirects to is read from the server and raised as the platform would.
        /// </summary>
        private async Task<KetQuaThanhToan> GatewayGoesOnAsync(CongThanhToanPopup gateway)
        {
            string next;
            // Redirects are not followed, so the gateway's Location header can be read. A response
            // that is not a redirect leaves Location null, and ToString then throws.
            using (var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
                next = (await http.GetAsync(await Get(() => Url(gateway)))).Headers.Location.ToString();
            var from = app.Host.PagesShown.Count;
            // The navigation event is raised as the platform's WebView would raise it, and this is
            // what the gateway page acts on.
            await Run(() => ((IWebViewController)gateway.FindByName<WebView>("webviewPage")).SendNavigating(
                new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = next }, next)));
            // The result page may take longer to come up than other pages, so the wait is longer.
            await app.WaitUntil(() => app.Host.PagesShown.Skip(from).OfType<KetQuaThanhToan>().Any(), 30);
            return app.Host.PagesShown.Skip(from).OfType<KetQuaThanhToan>().First();
        }

        /// <summary>The booking <paramref name="code"/> on whichever list of My Tickets shows it.</summary>
        private static BookingInfo Booking(MyTicketPageViewModel tickets, string code)
            => tickets.DanhSachBooking.Concat(tickets.DanhSachBookingChuaTT).Concat(tickets.DanhSachBookingChuaDi).FirstOrDefault(x => x.BookingPerson.BookingCode == code);

        /// <summary>The My Tickets tab, once it has taken in the booking the checkout last asked for.</summary>
        private async Task<MyTicketPageViewModel> MyTicketsAsync()
        {
            // Tab 1 is My Tickets. IsAddBookingToForm is off once the booking the checkout asked
            // for has been taken in.
            await app.WaitUntil(() => Application.Current.MainPage is MainTabPage tabs && tabs.CurrentPage == tabs.Children[1]
                                      && tabs.Navigation.ModalStack.Count == 0 && PopupNavigation.Instance.PopupStack.Count == 0
                                      && !Settings.IsAddBookingToForm);
            return await Get(() => (MyTicketPageViewModel)((MainTabPage)Application.Current.MainPage).Children[1].BindingContext);
        }

        private async Task SignInAsync()
        {
            var tabs = await Get(() => (MainTabPage)Application.Current.MainPage);
            var menu = await Get(() => (MenuPageViewModel)tabs.Children[2].BindingContext);
            var login = await OpenAsync<LoginViewModel>(() => menu.NavigateCommand.Execute(menu.MenuItems.Single(x => x.Name == "Login")));
            await Run(() => { login.UserName = DemoUser; login.Password = DemoPassword; login.LoginCommand.Execute(); });
            // Signing in replaces MainPage with a new tab page, so the old reference differing is
            // the signal.
            await app.WaitUntil(() => Application.Current.MainPage != tabs && Application.Current.MainPage is MainTabPage);
            await HomeAsync();
        }

        private async Task SignOutAsync()
        {
            var menu = await Get(() => (MenuPageViewModel)((MainTabPage)Application.Current.MainPage).Children[2].BindingContext);
            await Run(() => menu.NavigateCommand.Execute(menu.MenuItems.Single(x => x.Name == "Logout")));
            await app.WaitUntil(() => string.IsNullOrEmpty(Settings.Current.UserName));
            await HomeAsync();
        }

        /// <summary>What the account server keeps for the signed-in demo user.</summary>
        private async Task<JObject> AccountDataAsync()
        {
            using var http = new HttpClient();
            // A fresh password-grant token is fetched on every call, so server data is read
            // independently of the app's session.
            var token = JObject.Parse(await (await http.PostAsync(app.ServerUrl + "token", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["grant_type"] = "password", ["username"] = DemoUser, ["password"] = DemoPassword,
            }))).Content.ReadAsStringAsync());
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string)token["access_token"]);
            return (JObject)JObject.Parse(await (await http.PostAsync(app.ServerUrl + "api/TaiKhoan/GetDataSyncByTaiKhoanID", null)).Content.ReadAsStringAsync())["Data"];
        }

        /// <summary>
        /// Every access to pages and view models in these tests goes through the host's
        /// InvokeAsync, as here and in Get.
        /// </summary>
        private Task Run(Action action) => app.Host.InvokeAsync(action);

        private Task<T> Get<T>(Func<T> func) => app.Host.InvokeAsync(func);

        /// <summary>Runs <paramref name="action"/> and returns the view model of the page (or popup) it brings on screen.</summary>
        private async Task<TViewModel> OpenAsync<TViewModel>(Action action) where TViewModel : class
        {
            // The count is taken before the action, so only pages the action brings up are
            // searched.
            var from = app.Host.PagesShown.Count;
            await Run(action);
            TViewModel vm = null;
            // The match is kept from the poll that found it.
            await app.WaitUntil(() => (vm = app.Host.PagesShown.Skip(from).Select(x => x.BindingContext).OfType<TViewModel>().FirstOrDefault()) != null);
            return vm;
        }

        private async Task<HomePageViewModel> HomeAsync()
        {
            // App start-up must have finished, with a result of true.
            Assert.True(await Settings.FinishInitAppTask.Task);
            await app.WaitUntil(() => Application.Current.MainPage is MainTabPage tabs && tabs.Navigation.ModalStack.Count == 0
                                      && PopupNavigation.Instance.PopupStack.Count == 0);
            return await Get(() =>
            {
                var tabs = (MainTabPage)Application.Current.MainPage;
                // Home is tab 0, and it is selected whichever tab was showing.
                tabs.CurrentPage = tabs.Children[0];
                return (HomePageViewModel)tabs.Children[0].BindingContext;
            });
        }

        /// <summary>
        /// From the Home tab: Hà Nội → Vinh on the day <paramref name="days"/> ahead (and back a day
        /// later when <paramref name="returnSeats"/> is given), search, open the first train of
        /// each leg (or the last, <paramref name="lastTrain"/>) and tap free seats on its seat map. Returns the train page with the seats held.
        /// </summary>
        private async Task<ChiTietTauPageViewModel> TrainWithHeldSeatsAsync(int seats, int days = 3, int? returnSeats = null, bool lastTrain = false)
        {
            var home = await HomeAsync();
            // ChonKhuHoiCommand is run only when the round-trip state differs from the one wanted,
            // since running it again would undo it.
            if (await Get(() => home.IsKhuHoi) != (returnSeats != null))
                await Run(() => home.ChonKhuHoiCommand.Execute());
            var stations = await OpenAsync<DanhSachGaPageViewModel>(() => home.ChonGaCommand.Execute(true));
            await app.WaitUntil(() => stations.DanhSachGa.Any(x => x.MaGa == "HNO"));
            await Run(() => stations.ItemSelectedGaCommand.Execute(stations.DanhSachGa.First(x => x.MaGa == "HNO")));
            // After HNO is picked, either the departure station is set at once, or the list stays
            // on top with no arrival station yet. In the second case the same list takes VIN next.
            await app.WaitUntil(() => home.GaDi.MaGa == "HNO" || (Application.Current.MainPage.Navigation.ModalStack.LastOrDefault()?.BindingContext == stations && home.GaDen.Id == 0));
            if (await Get(() => home.GaDi.MaGa != "HNO"))
                await Run(() => stations.ItemSelectedGaCommand.Execute(stations.DanhSachGa.First(x => x.MaGa == "VIN")));
            else if (await Get(() => home.GaDen.MaGa != "VIN"))
            {
                stations = await OpenAsync<DanhSachGaPageViewModel>(() => home.ChonGaCommand.Execute(false));
                await app.WaitUntil(() => stations.DanhSachGa.Any(x => x.MaGa == "VIN"));
                await Run(() => stations.ItemSelectedGaCommand.Execute(stations.DanhSachGa.First(x => x.MaGa == "VIN")));
            }
            await app.WaitUntil(() => home.GaDi.MaGa == "HNO" && home.GaDen.MaGa == "VIN");
            await PickDateAsync(() => home.ChonNgayDiCommand.Execute(), DateTime.Today.AddDays(days));
            await app.WaitUntil(() => home.NgayDi?.Date == DateTime.Today.AddDays(days));
            if (returnSeats != null)
            {
                await PickDateAsync(() => home.ChonNgayVeCommand.Execute(), DateTime.Today.AddDays(days + 1));
                await app.WaitUntil(() => home.NgayVe?.Date == DateTime.Today.AddDays(days + 1));
            }

            var trains = await OpenAsync<DanhSachTauPageViewModel>(() => home.TimKiemTauCommand.Execute());
            if (returnSeats != null)
            {
                // On a round trip the list shows the outbound trains first. Picking one turns
                // IsChieuDi off, and the same list then loads the return trains.
                await app.WaitUntil(() => !trains.IsLoading && trains.DanhSachTau?.Any(x => x.IsEnabled) == true);
                await Run(() => trains.ItemSelectedCommand.Execute(trains.DanhSachTau.First(x => x.IsEnabled)));
                await app.WaitUntil(() => !trains.IsChieuDi);
            }
            await app.WaitUntil(() => !trains.IsLoading && trains.DanhSachTau?.Any(x => x.IsEnabled) == true);
            var train = await OpenAsync<ChiTietTauPageViewModel>(() => trains.ItemSelectedCommand.Execute(
                lastTrain ? trains.DanhSachTau.Last(x => x.IsEnabled) : trains.DanhSachTau.First(x => x.IsEnabled)));
            await TapFreeSeatsAsync(train, () => Settings.DanhSachVeXinChieuDi, seats);
            if (returnSeats != null)
            {
                // The coach reference changes once Continue has moved the train page to the return
                // leg. That change is what is waited for before the return seats are tapped.
                var coach = await Get(() => train.ToaXeHienTai);
                await Run(() => train.OkCommand.Execute());
                await app.WaitUntil(() => train.ToaXeHienTai != coach);
                await TapFreeSeatsAsync(train, () => Settings.DanhSachVeXinChieuVe, returnSeats.Value);
            }
            return train;
        }

        private async Task PickDateAsync(Action open, DateTime day)
        {
            var date = await OpenAsync<ThongTinNgayPageViewModel>(open);
            await Run(() => { date.NgayChon = day; date.ChonNgayCommand.Execute(); });
        }

        private async Task TapFreeSeatsAsync(ChiTietTauPageViewModel train, Func<ICollection<DMLoaiChoVatLy>> held, int count)
        {
            // DanhSachVeXin is compared by reference with the held list. Seats are tapped only
            // once the train page is on the leg whose list is being filled, and its coach has
            // loaded.
            await app.WaitUntil(() => !train.IsLoading && train.ToaXeHienTai?.Chos != null && train.DanhSachVeXin == held());
            // Only seats with status 3 and a price above zero are taken, at most count of them. If
            // fewer are found, the wait below for held().Count == count never succeeds.
            var free = await Get(() => train.ToaXeHienTai.Chos.Where(x => x.Status?.Status == 3 && x.GiaVe > 0).Take(count).ToList());
            foreach (var seat in free)
                await Run(() => train.ChonChoCommand.Execute(seat));
            // Tapping only sends the request. The count of held tickets is what shows that the
            // seats were actually held.
            await app.WaitUntil(() => held().Count == count);
        }

        /// <summary>Continue on the train page: the passenger page, once its promotions have come in.</summary>
        private async Task<ThongTinHanhKhachViewModel> PassengersAsync(ChiTietTauPageViewModel train)
        {
            var page = await OpenAsync<ThongTinHanhKhachViewModel>(() => train.OkCommand.Execute());
            // A row may have no outbound ticket after that seat is dropped, so the return ticket
            // stands in for it. A non-null ListKhuyenMai shows that the promotions have arrived.
            await app.WaitUntil(() => page.DanhSachHK.Count > 0 && page.DanhSachHK.All(x => (x.VeChieuDi ?? x.VeChieuVe).ListKhuyenMai != null));
            return page;
        }

        /// <summary>Back to the main tabs, dropping the held seats (answering the train page's question).</summary>
        private async Task LeaveAsync()
        {
            // Depth counts modal pages and popups together. The loop ends when both stacks are
            // empty, or after 12 rounds so that a page that never leaves cannot hang the test.
            int Depth() => Application.Current.MainPage.Navigation.ModalStack.Count + PopupNavigation.Instance.PopupStack.Count;
            for (int i = 0, depth = await Get(Depth); depth > 0 && i < 12; i++, depth = await Get(Depth))
            {
                // The back arrow of the page (its GoBackCommand), else the device's back button.
                var back = await Get(() => app.Host.CurrentPage?.BindingContext?.GetType().GetProperty("GoBackCommand")?.GetValue(app.Host.CurrentPage.BindingContext) as ICommand);
                // A Yes is queued before every back step, because a page may ask before it lets go
                // of held seats.
                app.Host.Answers.Enqueue(T("Yes"));
                await (back != null ? Run(() => back.Execute(null)) : app.Host.PressBackAsync());
                try
                {
                    // A round trip's train page goes back to its outbound leg first.
                    await app.WaitUntil(() => Depth() < depth, 3);
                }
                catch (TimeoutException)
                {
                }
                // Answers not used by this round are dropped, so a stray Yes cannot answer some
                // later question.
                while (app.Host.Answers.TryDequeue(out _))
                {
                }
            }
            await HomeAsync();
        }
    }
}
