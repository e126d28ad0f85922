/*
 * Drives the running app through its UI as a user would, for searching trains and holding seats,
 * and checks the results against the same server through direct HTTP calls. Each read or change of
 * UI state goes through the host's InvokeAsync by way of On and Do. Waits for pages and alerts
 * compare against counts taken before the action (Host.PagesShown, Host.Lines), so earlier pages
 * or alerts are not mistaken for new ones. The server helpers post JSON and also act as a second
 * buyer, whose holds, releases and sales the open seat map must reflect. The tests share the "app"
 * collection fixture, and most end with Leave or SignOut so the next test starts from the tabs.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using GarsaTec.Authentication.ViewModels;
using GarsaTec.Authentication.Views;
using GarsaTec.Common.Helpers;
using GarsaTec.Common.Models;
using GarsaTec.Host;
using GarsaTec.MyTicket.ViewModels;
using GarsaTec.MyTicket.Views;
using GarsaTec.TimVe.Cells.SoDoToa;
using GarsaTec.TimVe.Controls.SoDoToa;
using GarsaTec.TimVe.ViewModels;
using GarsaTec.TimVe.Views;
using GarsaTec.ViewModels;
using GarsaTec.Views;
using Infra.Common.Config;
using Infra.Common.Form.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;
using RadioButton = Plugin.InputKit.Shared.Controls.RadioButton;

namespace GarsaTec.Tests
{
    /// <summary>
    /// Finding trains and holding seats, from the Home tab: stations, dates, the train list, the
    /// train's coaches and seat map, holds and their live state.
    /// </summary>
    [Collection("app")]
    public class TimVeTests
    {
        /// <summary>
        /// Shared by NewAccount and SignIn: every account the tests create uses this password.
        /// </summary>
        private const string Password = "Secret1";
        /// <summary>
        /// One static client serves all server calls; Post builds a new request each time, so no
        /// headers are set on the client itself.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();
        private readonly AppFixture app;

        public TimVeTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public async Task PicksStationsFromTheCatalogAsTypedAndFromTheRecentRoutesOfTheUser()
        {
            var home = await Home();
            // Tap matches the recognizer whose CommandParameter equals the string "true"; a bool
            // true would not match.
            var list = await Opens<DanhSachGa>(() => Tap(home, Vm<HomePageViewModel>(home).ChonGaCommand, "true"));
            var ga = Vm<DanhSachGaPageViewModel>(list);
            // The whole catalog, in exactly this order, before any text is typed.
            Assert.Equal(new[] { "HNO", "SGO", "DNA", "NTR", "HUE", "VIN", "LCA" }, await On(() => ga.DanhSachGa.Select(x => x.MaGa).ToArray()));
            // Typing SAI into txtGaDi narrows the list to the single station SGO.
            await Do(() => list.FindByName<Entry>("txtGaDi").Text = "SAI");
            Assert.Equal(new[] { "SGO" }, await On(() => ga.DanhSachGa.Select(x => x.MaGa).ToArray()));
            await Do(() => TapRow(list, ga.DanhSachGa[0]));
            // IsGaDi false after the tap means the list now waits for the second station; tapping
            // HNO fills it so the list can close, whatever earlier tests left chosen.
            if (await On(() => !ga.IsGaDi))
            {
                await Do(() => TapRow(list, ga.DanhSachGa.First(x => x.MaGa == "HNO")));
            }
            await Closed();
            Assert.Equal("Sài Gòn", await On(() => home.FindByName<Label>("GaDi").Text));

            // A signed-in user starts from the newest of the routes kept for the account and finds
            // them in the station list; a tap on one brings back both its stations.
            home = await SignIn(await NewAccount("DNA", "HUE"));
            // The home view model takes the account's saved route once sign-in's start-up loads
            // it.
            await app.WaitUntil(() => Vm<HomePageViewModel>(home).GaDi.MaGa == "DNA" && Vm<HomePageViewModel>(home).GaDen.MaGa == "HUE");
            // Swapping first turns the stations into HUE then DNA, so the route row tapped next
            // has to set both back in the saved order.
            await Do(() => Tap(home, Vm<HomePageViewModel>(home).DoiGaCommand));
            list = await Opens<DanhSachGa>(() => Tap(home, Vm<HomePageViewModel>(home).ChonGaCommand, "false"));
            ga = Vm<DanhSachGaPageViewModel>(list);
            // NewAccount saved exactly one route, so the recent-route list is shown and holds a
            // single row.
            Assert.True(await On(() => ga.IsShowCungChang));
            await Do(() => TapRow(list, ga.DanhSachCungChang.Single()));
            await Closed();
            Assert.Equal(new[] { "Đà Nẵng", "Huế" }, await On(() => new[] { home.FindByName<Label>("GaDi").Text, home.FindByName<Label>("GaDen").Text }));
            // Signing out leaves later tests with an anonymous app.
            await SignOut();
        }

        [Fact]
        public async Task SwapsTheStationsChoosesTheTripAndPicksTheDates()
        {
            var home = await Home();
            var vm = Vm<HomePageViewModel>(home);
            await Stations(home, "HNO", "SGO");
            await Do(() => Tap(home, vm.DoiGaCommand));
            Assert.Equal(new[] { "SGO", "HNO" }, await On(() => new[] { vm.GaDi.MaGa, vm.GaDen.MaGa }));

            await Trip(home, false);
            Assert.False(await On(() => vm.IsKhuHoi));
            // On a one-way trip, lblNgayVe is dimmed to half opacity and disabled.
            Assert.Equal((0.5, false), await On(() => (home.FindByName<Label>("lblNgayVe").Opacity, home.FindByName<Label>("lblNgayVe").IsEnabled)));
            await Trip(home, true);
            Assert.Equal((true, false), await On(() => (vm.IsKhuHoi, home.FindByName<RadioButton>("rdbMotChieu").IsChecked)));

            // The date page starts at today for the departure and at the departure for the return.
            var page = await Opens<ThongTinNgay>(() => Tap(home, vm.ChonNgayDiCommand));
            Assert.Equal(DateTime.Today, await On(() => Find<DatePicker>(page).MinimumDate));
            await PickDate(page, DateTime.Today.AddDays(3));
            page = await Opens<ThongTinNgay>(() => Tap(home, vm.ChonNgayVeCommand));
            Assert.Equal(DateTime.Today.AddDays(3), await On(() => Find<DatePicker>(page).MinimumDate));
            await PickDate(page, DateTime.Today.AddDays(5));
            // Day formats the expected label text, for example today plus three days as
            // dd/MM/yyyy.
            Assert.Equal(new[] { Day(3), Day(5) }, await On(() => new[] { home.FindByName<Label>("lblNgayDi").Text, home.FindByName<Label>("lblNgayVe").Text }));

            // On a round trip a departure after the return moves the return along.
            await PickDate(await Opens<ThongTinNgay>(() => Tap(home, vm.ChonNgayDiCommand)), DateTime.Today.AddDays(8));
            // A departure 8 days out passes the return at day 5, so both now read day 8.
            Assert.Equal(new[] { Day(8), Day(8) }, await On(() => new[] { vm.NgayDiText, vm.NgayVeText }));
        }

        [Fact]
        public async Task SearchChecksTheStationsAndDatesFirst()
        {
            // A new account has no routes, so Home starts with neither stations nor dates.
            var home = await SignIn(await NewAccount());
            var vm = Vm<HomePageViewModel>(home);
            // GaDi is read once, and the test then waits for sign-in's start-up to replace it, so
            // the search below sees the account's empty state.
            var first = await On(() => vm.GaDi);
            await app.WaitUntil(() => vm.GaDi != first);

            // Alerts are matched only in host lines logged after this count, so an older alert
            // with the same text cannot satisfy the wait.
            var lines = Host.Lines.Count;
            // Without stations, search shows an alert and opens the station list itself, set on
            // the first station (IsGaDi).
            var list = await Opens<DanhSachGa>(() => Click(home, vm.TimKiemTauCommand));
            await Alert("You_need_to_select_the_departure_and_arrival_terminals_of_the_journey_please_choose_gas_station", lines);
            Assert.True(await On(() => Vm<DanhSachGaPageViewModel>(list).IsGaDi));
            await Do(() => TapRow(list, Vm<DanhSachGaPageViewModel>(list).DanhSachGa.First(x => x.MaGa == "HNO")));
            await Do(() => TapRow(list, Vm<DanhSachGaPageViewModel>(list).DanhSachGa.First(x => x.MaGa == "SGO")));
            await Closed();

            // Searching taps search, waits for the given alert and asserts that no page opened.
            await Searching(home, "You_need_to_select_the_travel_date_of_the_itinerary");
            await PickDate(await Opens<ThongTinNgay>(() => Tap(home, vm.ChonNgayDiCommand)), DateTime.Today.AddDays(3));
            await Searching(home, "You_need_to_select_the_return_date_of_the_itinerary");
            await PickDate(await Opens<ThongTinNgay>(() => Tap(home, vm.ChonNgayVeCommand)), DateTime.Today.AddDays(4));
            // One way, the departure can move past the return; back on a round trip the search refuses the pair.
            await Trip(home, false);
            // A day-6 departure is now later than the day-4 return; once round trip is checked
            // again, search rejects the pair.
            await PickDate(await Opens<ThongTinNgay>(() => Tap(home, vm.ChonNgayDiCommand)), DateTime.Today.AddDays(6));
            await Trip(home, true);
            await Searching(home, "You_need_to_select_a_return_date_that_is_greater_than_the_departure_date_of_the_itinerary");

            // The "false" parameter opens the list for the second station; HNO there matches the
            // departure picked above, so both stations are the same.
            list = await Opens<DanhSachGa>(() => Tap(home, vm.ChonGaCommand, "false"));
            await Do(() => TapRow(list, Vm<DanhSachGaPageViewModel>(list).DanhSachGa.First(x => x.MaGa == "HNO")));
            await Closed();
            lines = Host.Lines.Count;
            // This alert also opens the station list, which Leave then closes.
            await Opens<DanhSachGa>(() => Click(home, vm.TimKiemTauCommand));
            await Alert("The_two_stations_cannot_overlap,_please_choose_again", lines);
            await Leave();
            await SignOut();
        }

        [Fact]
        public async Task SearchesTheTrainsOfTheDayAndSortsThem()
        {
            var page = await Search("HNO", "DNA", 2);
            var vm = Vm<DanhSachTauPageViewModel>(page);
            // The same search made straight against the server gives the expected trains.
            var trains = await ServerTrains("HNO", "DNA", 2);
            // Before any sort, the list is in order of departure time.
            Assert.Equal(trains.OrderBy(t => (DateTime)t["NgayDi"]).Select(t => (string)t["MacTau"]), await Shown(vm));
            // The text of every label on the first rendered train card.
            var card = await On(() => ((ViewCell)Find<ListView>(page).TemplatedItems[0]).View.Descendants().OfType<Label>().Select(l => l.Text).ToList());
            Assert.Contains(vm.DanhSachTau[0].MacTau, card);
            Assert.Contains(T("Available_seats") + ": " + vm.DanhSachTau[0].TongChoCon, card);

            // Each sort orders by its key; a second tap reverses it.
            string[] By(Func<JObject, double> key) => trains.Cast<JObject>().OrderBy(key).Select(t => (string)t["MacTau"]).ToArray();
            // The first tap on SapXepChoConCommand sorts by TongChoCon descending, and the second
            // tap sorts ascending.
            await Do(() => Tap(page, vm.SapXepChoConCommand));
            Assert.Equal(By(t => -(int)t["TongChoCon"]), await Shown(vm));
            await Do(() => Tap(page, vm.SapXepChoConCommand));
            Assert.Equal(By(t => (int)t["TongChoCon"]), await Shown(vm));
            await Do(() => Tap(page, vm.SapXepThoiGianCommand));
            // Travel time is NgayDen minus NgayDi, in minutes.
            Assert.Equal(By(t => ((DateTime)t["NgayDen"] - (DateTime)t["NgayDi"]).TotalMinutes), await Shown(vm));
            await Do(() => Tap(page, vm.SapXepGioDenCommand));
            Assert.Equal(By(t => ((DateTime)t["NgayDen"]).Ticks), await Shown(vm));
            await Do(() => Tap(page, vm.SapXepGioDenCommand));
            Assert.Equal(By(t => -((DateTime)t["NgayDen"]).Ticks), await Shown(vm));
            await Do(() => Tap(page, vm.SapXepGioDiCommand));
            Assert.Equal(By(t => ((DateTime)t["NgayDi"]).Ticks), await Shown(vm));

            // The next day is searched again.
            await Do(() => Tap(page, vm.ThayDoiNgayDiCommand, "tang"));
            await app.WaitUntil(() => !vm.IsLoading);
            Assert.Equal(DateTime.Today.AddDays(3), await On(() => vm.CurrentDate.Date));
            // Every reloaded train departs on the new day.
            Assert.All(await On(() => vm.DanhSachTau.ToList()), t => Assert.Equal(DateTime.Today.AddDays(3), t.NgayDi.Date));
            await Leave();

            page = await Search("HNO", "LCA", 2);
            // The HNO to LCA search for day 2 yields no trains: the page hides the list and
            // DanhSachTau stays null.
            Assert.True(await On(() => Vm<DanhSachTauPageViewModel>(page).IsNotShowDanhSach && Vm<DanhSachTauPageViewModel>(page).DanhSachTau == null));
            await Leave();
        }

        [Fact]
        public async Task DayChangesStayWithinTheTripDatesAndARoundTripGoesOnToTheReturnLeg()
        {
            // One way: the day before today cannot be searched.
            var page = await Search("HNO", "DNA", 1);
            var vm = Vm<DanhSachTauPageViewModel>(page);
            // From day 1, "giam" steps back to today and then disables itself, so a further tap
            // leaves the date unchanged.
            await Do(() => Tap(page, vm.ThayDoiNgayDiCommand, "giam"));
            await app.WaitUntil(() => !vm.IsLoading && vm.CurrentDate.Date == DateTime.Today);
            Assert.False(await On(() => vm.IsEnabledGiam));
            await Do(() => Tap(page, vm.ThayDoiNgayDiCommand, "giam"));
            Assert.Equal(DateTime.Today, await On(() => vm.CurrentDate.Date));
            await Leave();

            // Round trip: the outbound day stops at the return date, the return day at the outbound date.
            page = await Search("HNO", "DNA", 1, 2);
            vm = Vm<DanhSachTauPageViewModel>(page);
            // The round trip runs from day 1 with a return on day 2, so one step forward reaches
            // the return day and disables the forward step.
            await Do(() => Tap(page, vm.ThayDoiNgayDiCommand, "tang"));
            await app.WaitUntil(() => !vm.IsLoading && vm.CurrentDate.Date == DateTime.Today.AddDays(2));
            Assert.False(await On(() => vm.IsEnabledTang));
            await Do(() => Tap(page, vm.ThayDoiNgayDiCommand, "tang"));
            Assert.Equal(DateTime.Today.AddDays(2), await On(() => vm.CurrentDate.Date));

            // Choosing an enabled outbound train switches the same page to the return leg, which
            // is titled with the stations reversed.
            var outbound = await On(() => vm.DanhSachTau.First(t => t.IsEnabled));
            await Do(() => TapRow(page, outbound));
            await app.WaitUntil(() => !vm.IsLoading && !vm.IsChieuDi);
            Assert.Equal(T("Select_train_return") + " (Đà Nẵng - Hà Nội)", await On(() => vm.TieuDeText));
            var back = await ServerTrains("DNA", "HNO", 2);
            // Both sides are sorted first, so only which trains are shown is compared, not their
            // order.
            Assert.Equal(back.Select(x => (string)x["MacTau"]).OrderBy(x => x), (await Shown(vm)).OrderBy(x => x));
            // The return day equals the outbound day 2, so the return leg cannot step back.
            Assert.False(await On(() => vm.IsEnabledGiam));
            await Do(() => Tap(page, vm.ThayDoiNgayDiCommand, "giam"));
            Assert.Equal(DateTime.Today.AddDays(2), await On(() => vm.CurrentDate.Date));
            // Back shows the outbound list again without leaving the page.
            await Host.PressBackAsync();
            await app.WaitUntil(() => vm.IsChieuDi && vm.CurrentDate.Date == DateTime.Today.AddDays(2));
            await Leave();
        }

        [Fact]
        public async Task OpensATrainWithItsFaresCoachesAndTheSeatMapOfTheChosenCoach()
        {
            var (page, vm) = await OpenTrain("HNO", "SGO", 3);
            // The fare table of the opened train, fetched straight from the server.
            var fares = (JArray)(await Post("api/GarsaTec/GetBangGiaVeByTauId", new { DMTauId = vm.Tau.Id }))["Data"]["BangGiaVes"];
            // The expected price for a LoaiCho is the server's GiaVe plus one, which is the value
            // the page's text must show.
            int Fare(string loaiCho) => (int)fares.First(f => (string)f["LoaiCho"] == loaiCho)["GiaVe"] + 1;
            // Two berth types give a price range, lowest first; for instance 451 and 401 become
            // "401k - 451k".
            var berths = new[] { Fare("AnLT1"), Fare("AnLT2") }.OrderBy(x => x).ToArray();
            // The four group texts arrive after the page opens, so the test waits until none is
            // null before reading them.
            await app.WaitUntil(() => new[] { vm.NgoiCung, vm.NgoiMem, vm.NamKhoang4, vm.NamKhoang6 }.All(x => x.KhoangGiaText != null));
            // NamKhoang6 reads empty because this train has no coach in that group, as the filter
            // further on confirms.
            Assert.Equal(new[] { Fare("NCL") + "k", Fare("NML") + "k", berths[0] + "k - " + berths[1] + "k", "" },
                await On(() => new[] { vm.NgoiCung.KhoangGiaText, vm.NgoiMem.KhoangGiaText, vm.NamKhoang4.KhoangGiaText, vm.NamKhoang6.KhoangGiaText }));
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, await On(() => vm.DanhSachToaXe.Select(x => x.ToaNo).ToArray()));
            // Map returns the coach number, the cell type and the seat count: coach 1 is drawn as
            // sodotoa_ngoimem56 with 56 seats.
            Assert.Equal((1, typeof(sodotoa_ngoimem56), 56), await Map(page));

            // A seat group keeps only its coaches and shows the first of them.
            await Do(() => Click(page, vm.ChonNgoiCungCommand));
            await Showing(vm, 3);
            Assert.Equal(new[] { 3 }, await On(() => vm.DanhSachToaXe.Select(x => x.ToaNo).ToArray()));
            Assert.Equal((3, typeof(sodotoa_ngoicungC70), 70), await Map(page));
            await Do(() => Click(page, vm.ChonNamKhoang4Command));
            await Showing(vm, 4);
            Assert.Equal(new[] { 4, 5 }, await On(() => vm.DanhSachToaXe.Select(x => x.ToaNo).ToArray()));
            // The coach a seat group shows hears other buyers' holds.
            var free = await FreeSeat(vm);
            await XinVe(await OtherBuyer(vm.Tau), vm.Tau, free);
            await app.WaitUntil(() => free.Status.Status == 2);
            // Within the filtered pair of coaches, DanhSachToaXe[1] is coach 5.
            await Do(() => Tap(page, vm.ItemSelectedToaXeCommand, vm.DanhSachToaXe[1]));
            await Showing(vm, 5);
            Assert.Equal((5, typeof(sodotoa_namkhoang4_An20), 20), await Map(page));
            await Do(() => Click(page, vm.ChonNamKhoang6Command));
            // No coach belongs to the NamKhoang6 group, so the page shows its empty notice.
            await app.WaitUntil(() => vm.IsShowKhongCoToaXe);
            // SelectAllNhomChoCommand drops the filter and all five coaches come back.
            await Do(() => Click(page, vm.SelectAllNhomChoCommand));
            await app.WaitUntil(() => vm.DanhSachToaXe.Count == 5);
            await Leave();
        }

        [Fact]
        public async Task TapsOnTheSeatMapAndOnTheCardsHoldAndReleaseSeats()
        {
            var (page, vm) = await OpenTrain("HNO", "SGO", 3);
            var seat = await FreeSeat(vm);
            await Hold(page, vm, seat);
            // The server reports the seat as held (2).
            Assert.Equal(2, await ServerStatus(vm.Tau, seat));
            // With the non-digits stripped, TongTienText must equal (GiaVe + BaoHiem) × 1000; for
            // instance 450 + 1 gives 451000.
            Assert.Equal(((seat.GiaVe + seat.BaoHiem) * 1000).ToString(), Regex.Replace(await On(() => vm.TongTienText), @"\D", ""));
            // The countdown in XacNhanText reads from 00:00 to 00:29, which fits within the
            // server's 30-second hold.
            Assert.Matches(Regex.Escape(T("Continue")) + @" \(00:[0-2]\d\)", await On(() => vm.XacNhanText));
            // dsVeXin shows a single card, bound to the held seat.
            Assert.Equal(seat.ChoSoText, await On(() => ((DMLoaiChoVatLy)page.FindByName<StackLayout>("dsVeXin").Children.Single().BindingContext).ChoSoText));

            // Tapping a held seat again releases it, both on the page and on the server.
            await TapSeat(page, seat);
            await app.WaitUntil(() => seat.Status.Status == 3 && vm.DanhSachVeXin.Count == 0);
            Assert.Equal(3, await ServerStatus(vm.Tau, seat));

            await Hold(page, vm, seat);
            // The card's NhaVeCommand, given the seat as its parameter, releases the seat as well.
            await Do(() => Tap(page, vm.NhaVeCommand, seat));
            await app.WaitUntil(() => seat.Status.Status == 3 && vm.DanhSachVeXin.Count == 0);
            Assert.Equal(3, await ServerStatus(vm.Tau, seat));
            await Leave();
        }

        [Fact]
        public async Task BackWithHeldSeatsReleasesThemAllAfterAConfirm()
        {
            var (page, vm) = await OpenTrain("HNO", "SGO", 3);
            // Two free seats of the first coach, held one after the other.
            var seats = await On(() => vm.ToaXeHienTai.Chos.Where(x => x.Status.Status == 3).Take(2).ToList());
            foreach (var seat in seats)
            {
                await Hold(page, vm, seat);
            }

            // "No" keeps the page and the holds.
            var lines = Host.Lines.Count;
            await Host.PressBackAsync();
            await Alert("Your_tickets_will_be_dropped_on_return_Do_you_want_to_go_back", lines);
            Assert.Same(page, await On(() => Host.CurrentPage));
            Assert.Equal(2, await ServerStatus(vm.Tau, seats[1]));
            // The map still hears other buyers.
            await app.WaitUntil(() => vm.IsConnected);
            await Task.Delay(500);
            var free = await FreeSeat(vm);
            await XinVe(await OtherBuyer(vm.Tau), vm.Tau, free);
            await app.WaitUntil(() => free.Status.Status == 2);

            // The queued Yes answers the next confirmation, so this back press releases both holds
            // and returns to DanhSachTau.
            Host.Answers.Enqueue(T("Yes"));
            await Host.PressBackAsync();
            await app.WaitUntil(() => Host.CurrentPage is DanhSachTau);
            Assert.Equal(new[] { 3, 3 }, new[] { await ServerStatus(vm.Tau, seats[0]), await ServerStatus(vm.Tau, seats[1]) });
            // Settings.DanhSachVeXinChieuDi, which holds the outbound holds, is emptied as well.
            Assert.Empty(Settings.DanhSachVeXinChieuDi);
            await Leave();
        }

        [Fact]
        public async Task HoldsAtMostFourSeatsInEachDirection()
        {
            // Round trip with day 3 out and day 5 back: the first row tap picks the outbound
            // train, and the second tap opens the detail page on the outbound leg.
            var list = await Search("HNO", "SGO", 3, 5);
            var listVm = Vm<DanhSachTauPageViewModel>(list);
            await Do(() => TapRow(list, listVm.DanhSachTau.First(t => t.IsEnabled)));
            await app.WaitUntil(() => !listVm.IsLoading && !listVm.IsChieuDi);
            var page = await Opens<ChiTietTau>(() => TapRow(list, listVm.DanhSachTau.First(t => t.IsEnabled)));
            var vm = Vm<ChiTietTauPageViewModel>(page);
            await app.WaitUntil(() => vm.ToaXeHienTai.Chos != null);

            // Five free seats: four to reach the limit and one to test it.
            var seats = await On(() => vm.ToaXeHienTai.Chos.Where(x => x.Status.Status == 3).Take(5).ToList());
            foreach (var seat in seats.Take(4))
            {
                await Hold(page, vm, seat);
            }
            var lines = Host.Lines.Count;
            // The fifth tap is refused with an alert; the seat stays free (3) and the outbound
            // list keeps four holds.
            await TapSeat(page, seats[4]);
            await Alert("You_have_selected_up_to_4_tickets_for_this_train", lines);
            Assert.Equal((short)3, seats[4].Status.Status);
            Assert.Equal(4, Settings.DanhSachVeXinChieuDi.Count);

            // The return train has its own four.
            await Do(() => Click(page, vm.OkCommand));
            await app.WaitUntil(() => !vm.IsChieuDi && vm.Tau == Settings.TauVe && vm.DanhSachVeXin.Count == 0 && vm.DataSource.Contains(vm.ToaXeHienTai));
            await Hold(page, vm, await FreeSeat(vm));
            Assert.Equal((4, 1), (Settings.DanhSachVeXinChieuDi.Count, Settings.DanhSachVeXinChieuVe.Count));
            await Leave();
        }

        [Fact]
        public async Task HeldSeatsExpireWhenTheirCountdownEnds()
        {
            var (page, vm) = await OpenTrain("HNO", "SGO", 4);
            var seat = await FreeSeat(vm);
            await Hold(page, vm, seat);
            // Settings.Duration counts down: 2.5 s later it must have dropped by 1 to 4, for
            // example from 29 to between 25 and 28, which allows for timer and scheduling jitter.
            var left = await On(() => Settings.Duration);
            await Task.Delay(2500);
            Assert.InRange(await On(() => Settings.Duration), left - 4, left - 1);

            // The server holds for 30 s (see AppFixture).
            await app.WaitUntil(() => seat.Status.Status == 3 && vm.DanhSachVeXin.Count == 0, 45);
            // With no holds left, the button text loses its countdown.
            Assert.Equal(T("Continue"), await On(() => vm.XacNhanText));
            Assert.Equal(3, await ServerStatus(vm.Tau, seat));
            await Leave();
        }

        [Fact]
        public async Task HoldsTheServerRefusesShowWhy()
        {
            // Seats change on the server while the page shows another coach, so the first coach
            // still shows them free.
            var (page, vm) = await OpenTrain("SGO", "HNO", 3);
            var coach = await On(() => vm.ToaXeHienTai);
            var seats = await On(() => coach.Chos.Where(x => x.Status.Status == 3).Take(2).ToList());
            await Do(() => Tap(page, vm.ItemSelectedToaXeCommand, vm.DanhSachToaXe.First(x => x != coach)));
            await app.WaitUntil(() => vm.ToaXeHienTai != coach && vm.ToaXeHienTai.Chos != null);
            var other = await OtherBuyer(vm.Tau);
            // An accepted hold returns Status 1 in XinVe's Data.
            Assert.Equal(1, (int)(await XinVe(other, vm.Tau, seats[0]))["Status"]);
            // seats[0] is bought, while seats[1] is only held, under a new booking code.
            await Buy(other, vm.Tau, seats[0]);
            other = await OtherBuyer(vm.Tau);
            Assert.Equal(1, (int)(await XinVe(other, vm.Tau, seats[1]))["Status"]);
            // Back on the first coach, the page still shows both seats as free.
            await Do(() => Tap(page, vm.ItemSelectedToaXeCommand, coach));
            await app.WaitUntil(() => vm.ToaXeHienTai == coach && vm.DataSource.Contains(coach));

            var lines = Host.Lines.Count;
            // Both alerts are checked from the same line count; their keys differ, so each wait
            // finds its own alert.
            await TapSeat(page, seats[0]);
            await Alert("Tickets_have_been_sold", lines);
            await app.WaitUntil(() => seats[0].Status.Status == 1);
            // The held seat is refused as well, and the map then shows it as held (2).
            await TapSeat(page, seats[1]);
            await Alert("Ticket_are_transacting", lines);
            await app.WaitUntil(() => seats[1].Status.Status == 2);
            // Neither refused tap adds anything to DanhSachVeXin.
            Assert.Empty(await On(() => vm.DanhSachVeXin));
            await Leave();

            // Tickets more than 60 days ahead are not on sale yet.
            (page, vm) = await OpenTrain("HNO", "SGO", 61);
            // Day 61 lies past the 60-day window, so the hold is refused and the seat stays free
            // (3).
            seats[0] = await FreeSeat(vm);
            lines = Host.Lines.Count;
            await TapSeat(page, seats[0]);
            await Alert("Ticket_unopened", lines);
            Assert.Equal((short)3, seats[0].Status.Status);
            await Leave();
        }

        [Fact]
        public async Task HoldsReleasesAndSalesOfOtherBuyersReachTheOpenSeatMap()
        {
            // No tap on the map here: every change comes from the other buyer through the server.
            var (page, vm) = await OpenTrain("DNA", "SGO", 3);
            var seats = await On(() => vm.ToaXeHienTai.Chos.Where(x => x.Status.Status == 3).Take(2).ToList());
            var other = await OtherBuyer(vm.Tau);
            await XinVe(other, vm.Tau, seats[0]);
            // A seat held by someone else also carries a positive Duration.
            await app.WaitUntil(() => seats[0].Status.Status == 2 && seats[0].Status.Duration > 0);
            // NhaVe releases the other buyer's hold, and the seat turns free on the open map.
            await Post("api/GarsaTec/NhaVe", new { BookingCode = other, seats[0].TicketId, DMToaVLId = seats[0].DMToaXeVatLyId, DMChoVLId = seats[0].Id });
            await app.WaitUntil(() => seats[0].Status.Status == 3);
            await XinVe(other, vm.Tau, seats[1]);
            // Held and then bought, the seat turns sold (1).
            await Buy(other, vm.Tau, seats[1]);
            await app.WaitUntil(() => seats[1].Status.Status == 1);
            await Leave();
        }

        [Fact]
        public async Task OpensTheHelpPage()
        {
            var home = await Home();
            var page = await Opens<WebViewHoaDon>(() => Tap(home, Vm<HomePageViewModel>(home).ChonHuongDanHoTroCommand));
            // The help page must load Configuration.Website with this fragment and show the
            // translated Helper title.
            Assert.Equal((Configuration.Website + "#/huongdan", T("Helper")),
                await On(() => (((UrlWebViewSource)Find<WebView>(page).Source).Url, Vm<WebViewHoaDonViewModel>(page).TieuDe)));
            await Leave();
        }

        // ---------------------------------------------------------------- the app, as a user drives it

        private AppHost Host => app.Host;

        /// <summary>
        /// Translates a key the way the app does, so assertions compare against the text the user
        /// sees.
        /// </summary>
        private static string T(string key) => TranslateExtension.GetStringTransplated(key);

        /// <summary>
        /// Dates as the home labels show them; for example, Day(3) is three days from today in
        /// dd/MM/yyyy.
        /// </summary>
        private static string Day(int days) => DateTime.Today.AddDays(days).ToString("dd/MM/yyyy");

        /// <summary>
        /// Casts the page's BindingContext; an InvalidCastException means the page holds a
        /// different view model.
        /// </summary>
        private static TVm Vm<TVm>(Page page) => (TVm)page.BindingContext;

        /// <summary>
        /// On reads UI state through the host's InvokeAsync, and Do runs a change through it.
        /// </summary>
        private Task<T> On<T>(Func<T> func) => Host.InvokeAsync(func);

        private Task Do(Action action) => Host.InvokeAsync(action);

        /// <summary>
        /// First throws when nothing matches, so a missing view fails the test at once; with no
        /// filter, the first descendant of the type is returned.
        /// </summary>
        private static T Find<T>(Element root, Func<T, bool> match = null) where T : Element
            => root.Descendants().OfType<T>().First(match ?? (x => true));

        /// <summary>Taps the view whose tap gesture runs the command (with the parameter).</summary>
        private static void Tap(Element root, ICommand command, object parameter = null)
        {
            // A null parameter matches any recognizer with the command; otherwise Equals compares
            // value and type, so "true" matches a string parameter but not a bool.
            bool Runs(TapGestureRecognizer t) => t.Command == command && (parameter == null || Equals(t.CommandParameter, parameter));
            var view = Find<View>(root, v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any(Runs));
            // SendTapped runs the recognizer's command as a real tap would.
            view.GestureRecognizers.OfType<TapGestureRecognizer>().First(Runs).SendTapped(view);
        }

        /// <summary>
        /// Finds the first Button bound to the command and clicks it through IButtonController;
        /// First throws when no button is bound to it.
        /// </summary>
        private static void Click(Element root, ICommand command) => ((IButtonController)Find<Button>(root, b => b.Command == command)).SendClicked();

        /// <summary>Taps the row of a list that shows the item.</summary>
        private static void TapRow(Element root, object item)
        {
            // The list is found by its items, so neither its name nor its place on the page
            // matters; lists with no ItemsSource are skipped.
            var list = Find<ListView>(root, l => l.ItemsSource?.Cast<object>().Contains(item) == true);
            // The row index is the item's position in ItemsSource, and no cell is passed.
            list.NotifyRowTapped(list.ItemsSource.Cast<object>().ToList().IndexOf(item), null);
        }

        /// <summary>Taps a seat on the seat map: the seat view of the coach cell the map's selector chose.</summary>
        private Task TapSeat(ChiTietTau page, DMLoaiChoVatLy seat) => Do(() =>
        {
            // The seat map is the ListView whose ItemTemplate is SoDoToaTemplateSelector, and its
            // first templated cell is the coach on display.
            var cell = (ViewCell)Find<ListView>(page, l => l.ItemTemplate is SoDoToaTemplateSelector).TemplatedItems[0];
            // Single throws unless exactly one sodotoa_itemGP is bound to the seat, so a seat from
            // another coach fails here.
            var view = (View)cell.View.Descendants().OfType<sodotoa_itemGP>().Single(x => x.BindingContext == seat).Content;
            view.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(view);
        });

        /// <summary>The seat map's coach number, cell type and number of seats shown.</summary>
        private Task<(int, Type, int)> Map(ChiTietTau page) => On(() =>
        {
            var cell = (ViewCell)Find<ListView>(page, l => l.ItemTemplate is SoDoToaTemplateSelector).TemplatedItems[0];
            // The cell's type shows which template the selector picked for the coach.
            return (((DMToaXeVatLy)cell.BindingContext).ToaNo, cell.GetType(), cell.View.Descendants().OfType<sodotoa_itemGP>().Count());
        });

        private async Task<TPage> Opens<TPage>(Action action) where TPage : Page
        {
            // Pages shown before the action are skipped, so an older page of the same type cannot
            // satisfy the wait.
            var from = Host.PagesShown.Count;
            await Do(action);
            return await Host.WaitForPageAsync<TPage>(from: from);
        }

        private Task<int> Modals() => On(() => Application.Current.MainPage.Navigation.ModalStack.Count);

        private Task Closed() => app.WaitUntil(() => Application.Current.MainPage.Navigation.ModalStack.Count == 0);

        /// <summary>
        /// Only lines from the index "from" onward are searched; the default of 0 takes the whole
        /// log, so callers pass the Host.Lines.Count taken before their action.
        /// </summary>
        private Task Alert(string key, int from = 0) => Host.WaitForLineAsync(l => l.StartsWith("ALERT:") && l.Contains(T(key)), from: from);

        /// <summary>Closes every page over the tabs with the back button, dropping held seats.</summary>
        private async Task Leave()
        {
            // The loop stops after at most 8 back presses, so a page that never closes fails the
            // assert below instead of hanging the test.
            for (var i = 0; i < 8 && await Modals() > 0; i++)
            {
                var n = await Modals();
                // An outbound detail page with holds in either direction asks for confirmation;
                // Yes is queued so the holds are dropped and the page closes.
                if (await On(() => Host.CurrentPage is ChiTietTau p && Vm<ChiTietTauPageViewModel>(p).IsChieuDi
                    && Settings.DanhSachVeXinChieuDi.Count + Settings.DanhSachVeXinChieuVe.Count > 0))
                {
                    Host.Answers.Enqueue(T("Yes"));
                }
                await Host.PressBackAsync();
                try
                {
                    // The wait is bounded at 3, and a timeout is expected when back stays on the
                    // same page.
                    await app.WaitUntil(() => Application.Current.MainPage.Navigation.ModalStack.Count < n, 3);
                }
                catch (TimeoutException)
                {
                    // A return leg goes back to its outbound leg on the same page.
                }
            }
            Assert.Equal(0, await Modals());
        }

        private async Task<HomePage> Home()
        {
            // Start-up must finish before the tabs are touched.
            await Settings.FinishInitAppTask.Task;
            return await On(() =>
            {
                var tabs = (MainTabPage)Application.Current.MainPage;
                // Selecting the first tab puts HomePage on display before it is returned.
                tabs.CurrentPage = tabs.Children[0];
                return (HomePage)tabs.Children[0];
            });
        }

        /// <summary>Chooses both stations through the station list.</summary>
        private async Task Stations(HomePage home, string from, string to)
        {
            var vm = Vm<HomePageViewModel>(home);
            var list = await Opens<DanhSachGa>(() => Tap(home, vm.ChonGaCommand, "true"));
            await Do(() => TapRow(list, Vm<DanhSachGaPageViewModel>(list).DanhSachGa.First(x => x.MaGa == from)));
            // With an arrival chosen already the list closes; else it asks for the arrival next.
            if (await On(() => Vm<DanhSachGaPageViewModel>(list).IsGaDi))
            {
                await Closed();
                list = await Opens<DanhSachGa>(() => Tap(home, vm.ChonGaCommand, "false"));
            }
            await Do(() => TapRow(list, Vm<DanhSachGaPageViewModel>(list).DanhSachGa.First(x => x.MaGa == to)));
            await Closed();
        }

        /// <summary>
        /// Checking one radio button sets the trip type as a user would, and the pair's other
        /// button unchecks itself.
        /// </summary>
        private Task Trip(HomePage home, bool roundTrip) => Do(() => home.FindByName<RadioButton>(roundTrip ? "rdbKhuHoi" : "rdbMotChieu").IsChecked = true);

        private async Task PickDate(ThongTinNgay page, DateTime date)
        {
            await Do(() =>
            {
                // The date is set on the picker first and then confirmed with ChonNgayCommand,
                // both in one UI call.
                Find<DatePicker>(page).Date = date;
                Click(page, Vm<ThongTinNgayPageViewModel>(page).ChonNgayCommand);
            });
            await Closed();
        }

        private async Task Searching(HomePage home, string alert)
        {
            var lines = Host.Lines.Count;
            await Do(() => Click(home, Vm<HomePageViewModel>(home).TimKiemTauCommand));
            await Alert(alert, lines);
            // No modal page means the rejected search opened nothing.
            Assert.Equal(0, await Modals());
        }

        /// <summary>Searches from Home: one way, or a round trip with a return day.</summary>
        private async Task<DanhSachTau> Search(string from, string to, int inDays, int? backInDays = null)
        {
            var home = await Home();
            var vm = Vm<HomePageViewModel>(home);
            await Stations(home, from, to);
            // Giving a return day makes the search a round trip.
            await Trip(home, backInDays != null);
            await PickDate(await Opens<ThongTinNgay>(() => Tap(home, vm.ChonNgayDiCommand)), DateTime.Today.AddDays(inDays));
            if (backInDays != null)
            {
                await PickDate(await Opens<ThongTinNgay>(() => Tap(home, vm.ChonNgayVeCommand)), DateTime.Today.AddDays(backInDays.Value));
            }
            var page = await Opens<DanhSachTau>(() => Click(home, vm.TimKiemTauCommand));
            await app.WaitUntil(() => !Vm<DanhSachTauPageViewModel>(page).IsLoading);
            return page;
        }

        /// <summary>Searches one way and opens the first train, with the seats of its first coach.</summary>
        private async Task<(ChiTietTau, ChiTietTauPageViewModel)> OpenTrain(string from, string to, int inDays)
        {
            var list = await Search(from, to, inDays);
            // DanhSachTau[0] is the earliest departure, because the list starts out sorted by
            // departure time.
            var page = await Opens<ChiTietTau>(() => TapRow(list, Vm<DanhSachTauPageViewModel>(list).DanhSachTau[0]));
            var vm = Vm<ChiTietTauPageViewModel>(page);
            // The page is ready once IsShow is set, the current coach has its seats and that coach
            // is in DataSource, the map's source.
            await app.WaitUntil(() => vm.IsShow && vm.ToaXeHienTai.Chos != null && vm.DataSource.Contains(vm.ToaXeHienTai));
            return (page, vm);
        }

        private Task Showing(ChiTietTauPageViewModel vm, int toaNo)
            => app.WaitUntil(() => vm.ToaXeHienTai.ToaNo == toaNo && vm.ToaXeHienTai.Chos != null && vm.DataSource.Contains(vm.ToaXeHienTai));

        private Task<string[]> Shown(DanhSachTauPageViewModel vm) => On(() => vm.DanhSachTau.Select(t => t.MacTau).ToArray());

        /// <summary>
        /// The first free seat (Status 3) of the coach on display; First throws when that coach has
        /// no free seat.
        /// </summary>
        private Task<DMLoaiChoVatLy> FreeSeat(ChiTietTauPageViewModel vm) => On(() => vm.ToaXeHienTai.Chos.First(x => x.Status.Status == 3));

        private async Task Hold(ChiTietTau page, ChiTietTauPageViewModel vm, DMLoaiChoVatLy seat)
        {
            await TapSeat(page, seat);
            // A seat held by this app reads 0 on the page and is listed in DanhSachVeXin, while
            // the server reports it as 2.
            await app.WaitUntil(() => seat.Status.Status == 0 && vm.DanhSachVeXin.Contains(seat));
        }

        private async Task<HomePage> SignIn(string email)
        {
            // The station list is read once before: signing in as another user empties the cache
            // it would be read from afterwards (a fault of the sign-in's start-up, left to it).
            var home = await Home();
            await Opens<DanhSachGa>(() => Tap(home, Vm<HomePageViewModel>(home).ChonGaCommand, "true"));
            await Host.PressBackAsync();
            await Closed();
            var tabs = await On(() => (MainTabPage)Application.Current.MainPage);
            var menu = Vm<MenuPageViewModel>(await On(() => tabs.Children[2]));
            // The Login item on the menu tab opens the login page.
            var login = await Opens<Login>(() => menu.NavigateCommand.Execute(menu.MenuItems.First(m => m.Name == "Login")));
            await Do(() =>
            {
                var vm = Vm<LoginViewModel>(login);
                vm.UserName = email;
                vm.Password = Password;
                vm.LoginCommand.Execute();
            });
            // Sign-in replaces MainPage, and the limit of 30 covers the server round trip; Home
            // then returns the first page of the new tabs.
            await app.WaitUntil(() => Application.Current.MainPage != tabs, 30);
            return await Home();
        }

        private async Task SignOut()
        {
            var menu = Vm<MenuPageViewModel>(await On(() => ((MainTabPage)Application.Current.MainPage).Children[2]));
            await Do(() => menu.NavigateCommand.Execute(menu.MenuItems.First(m => m.Name == "Logout")));
            // Sign-out is complete once Settings.Current.UserName is cleared.
            await app.WaitUntil(() => Settings.Current.UserName == null);
        }

        // ---------------------------------------------------------------- the server, called by the test

        private async Task<JObject> Post(string path, object body, string token = null)
        {
            // The body is sent as UTF-8 JSON to app.ServerUrl with the path appended.
            var request = new HttpRequestMessage(HttpMethod.Post, app.ServerUrl + path)
            {
                Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"),
            };
            if (token != null)
            {
                // TryAddWithoutValidation adds the bearer header exactly as given.
                request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + token);
            }
            using var response = await Http.SendAsync(request);
            // The response is parsed as a JSON object whatever its HTTP status, and a body that is
            // not an object throws.
            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }

        /// <summary>A confirmed account (the code comes from the server's console), with one recent route if given.</summary>
        private async Task<string> NewAccount(params string[] route)
        {
            // Ten hex digits of a new GUID make each address unique.
            var email = "timve" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@example.com";
            await Post("api/Account/Register", new { Email = email, Password, ConfirmPassword = Password });
            // The OTP is read from the server's console output: it is the last word of the newest
            // line for this address.
            await app.WaitUntil(() => app.ServerLines.Any(l => l.StartsWith("OTP register " + email)));
            var otp = app.ServerLines.Last(l => l.StartsWith("OTP register " + email)).Split(' ').Last();
            await Post("api/Account/ConfirmEmailUseOTP", new { Email = email, OTP = otp });
            if (route.Length > 0)
            {
                // A password-grant token lets the route be added as the account; route must hold
                // two codes, departure then arrival.
                var token = (string)(await Post("token", new { grant_type = "password", username = email, password = Password }))["access_token"];
                await Post("api/TaiKhoan/AddCungChangByTaiKhoanID", new { MaGaDi = route[0], MaGaDen = route[1] }, token);
            }
            return email;
        }

        /// <summary>
        /// NgayDi is sent as today plus inDays, the same date the app's search used.
        /// </summary>
        private async Task<JArray> ServerTrains(string from, string to, int inDays)
            => (JArray)(await Post("api/GarsaTec/GetDSTau", new { MaGaDi = from, MaGaDen = to, NgayDi = DateTime.Today.AddDays(inDays) }))["Data"]["ListTau"];

        /// <summary>The seat's state as another buyer sees it: 1 sold, 2 held, 3 free.</summary>
        private async Task<int> ServerStatus(DMTau tau, DMLoaiChoVatLy seat)
        {
            var data = (await Post("api/GarsaTec/TimKiemChoByToaXe", new { DMTauId = tau.Id, DMToaVLId = seat.DMToaXeVatLyId }))["Data"];
            // First throws when the seat is missing from the coach's ChoChinhs.
            return (int)data["ChoChinhs"].First(x => (int)x["Id"] == seat.Id)["Status"]["Status"];
        }

        /// <summary>The booking code of another buyer's search for the same train.</summary>
        private async Task<string> OtherBuyer(DMTau tau)
            => (string)(await Post("api/GarsaTec/GetDSTau", new { tau.MaGaDi, tau.MaGaDen, NgayDi = tau.NgayDi.Date }))["Data"]["BookingCode"];

        /// <summary>
        /// ChieuDi is sent as 0, and callers read Status from the returned Data, which is 1 when
        /// the hold is accepted.
        /// </summary>
        private async Task<JObject> XinVe(string bookingCode, DMTau tau, DMLoaiChoVatLy seat)
            => (JObject)(await Post("api/GarsaTec/XinVe", new { BookingCode = bookingCode, DMTauId = tau.Id, seat.TicketId, DMToaVLId = seat.DMToaXeVatLyId, DMChoVLId = seat.Id, ChieuDi = 0 }))["Data"];

        /// <summary>Another buyer books the seat held under the booking code (an adult ticket, paid later by card).</summary>
        private async Task Buy(string bookingCode, DMTau tau, DMLoaiChoVatLy seat)
        {
            var result = await Post("api/GarsaTec/SaveBookings", new
            {
                BookingPerson = new { BookingCode = bookingCode, HoTen = "Trần Văn Bình", Email = "binh@example.com", Mobile = "0987654321" },
                CongTT = "SML",
                HanhKhachs = new[] { new { seat.TicketId, HoTen = "Trần Văn Bình", MaPT = 1, seat.GiaVe, TienThu = seat.GiaVe + seat.BaoHiem, GiamGiaTG = 0, GiamGiaPT = 0 } },
            });
            // StatusCode must be 0, so a refused booking fails the test at this point.
            Assert.Equal(0, (int)result["StatusCode"]);
        }
    }
}
