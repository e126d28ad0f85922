/*
 * End-to-end tests that drive the app through the shared fixture's host, running UI work on its
 * thread with InvokeAsync and reading the lines and pages it records, while checking the server
 * directly over HTTP with a bearer token. Tests that sign in use the Personal-tab menu helpers and
 * sign out at the end, so the shared app is back to signed out for the next test. Two tests start
 * a separate host process and read its standard output, because they need a fresh start or a quit.
 * The "app" collection makes xUnit run these tests one after another on the same fixture.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Runtime;
using Firebase.Messaging;
using GarsaTec.Authentication.ViewModels;
using GarsaTec.Authentication.Views;
using GarsaTec.CheckOut.Services;
using GarsaTec.Common.Models;
using GarsaTec.Common.Services;
using GarsaTec.Initialization.ViewModels;
using GarsaTec.Initialization.Views;
using GarsaTec.MyTicket.Services;
using GarsaTec.TimVe.ViewModels;
using GarsaTec.TimVe.Views;
using GarsaTec.ViewModels;
using GarsaTec.Views;
using infra.firebasenotification.droid;
using Infra.Common.Controls;
using Infra.Common.Form.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xunit;
using Application = Xamarin.Forms.Application;
using Settings = GarsaTec.Common.Helpers.Settings;

namespace GarsaTec.Tests
{
    /// <summary>
    /// Start-up and the account's device side: the user data sync, the account detail with its photo,
    /// the update check, push notifications, the back button and the language switch.
    /// </summary>
    [Collection("app")]
    public class InitAppTests
    {
        /// <summary>
        /// The one account used both for signing in through the app and for the test's own server
        /// calls.
        /// </summary>
        private const string User = "demo@garsatec.vn";
        private const string Password = "Demo@123";
        /// <summary>
        /// Shared by every test for the direct server calls and for downloading uploaded photos.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();
        /// <summary>
        /// The shared running host and its server, injected by xUnit for the "app" collection.
        /// </summary>
        private readonly AppFixture app;

        public InitAppTests(AppFixture app)
        {
            this.app = app;
        }

        /// <summary>
        /// Data saved on the server before sign-in must reach the home page and the checkout and
        /// booking caches, tagged with the account's user name, and sign-out must remove all of it.
        /// </summary>
        [Fact]
        public async Task SignInMergesTheAccountDataAndSignOutClearsIt()
        {
            // What the account saved on the server from another device: a route, a passenger, a
            // buyer, an invoice and a booking.
            var token = await ServerTokenAsync();
            // This route is what the home page is expected to show as departure and arrival after
            // the sync.
            await CallAsync("api/TaiKhoan/AddCungChangByTaiKhoanID", new { MaGaDi = "HNO", MaGaDen = "HUE" }, token);
            // The response's Data.Id is kept so the record can be deleted at the end.
            var passenger = await CallAsync("api/TaiKhoan/UpdateThongTinNguoiDiTauByTaiKhoanID", new { Id = 0, HoTen = "Trần Thị Đồng Bộ", SoGiayTo = "036190001234", PThuc = 1 }, token);
            var buyer = await CallAsync("api/TaiKhoan/UpdateThongTinNguoiDatVeByTaiKhoanID", new { Id = 0, HoTen = "Lê Văn Mua", SoGiayTo = "001088004321", Email = "mua@example.vn", Mobile = "0987654321" }, token);
            var invoice = await CallAsync("api/TaiKhoan/AddThongTinHoaDonByTaiKhoanID", new { CongTy = "Công ty Đồng Bộ", MST = "0101234567", DiaChi = "1 Tràng Tiền, Hà Nội" }, token);
            // Books through the server API so a booking exists that only the sync can bring to the
            // device.
            var bookingCode = await BookOneSeatAsync(token);
            // Cached for the account by an earlier sync: a route whose stations the station list lacked.
            await app.Host.InvokeAsync(() => Resolve<ICommonDataService>().getListCungChangCache().Add(new CungChangCache { UserName = User }));

            // Sign-in is what starts the merge of server data into the device caches.
            await SignInAsync();
            // The home view model is read once, and the waits below keep reading its properties as
            // the sync fills them.
            var home = await app.Host.InvokeAsync(() => (HomePageViewModel)Tabs().Children[0].BindingContext);
            await app.WaitUntil(() => home.GaDi?.MaGa == "HNO" && home.GaDen?.MaGa == "HUE");
            var checkOut = Resolve<ICheckOutDataService>();
            var bookings = Resolve<IMyTicketDataService>();
            // The booking has to show up in the booking list under the signed-in user name.
            await app.WaitUntil(() => bookings.getDSBookingInfo().Any(b => b.BookingPerson?.BookingCode == bookingCode && b.UserName == User));
            // The caches are read on the app's thread, as the rest of the app uses them.
            Assert.True(await app.Host.InvokeAsync(() =>
                checkOut.getListHanhKhachCache().Any(x => x.HoTen == "Trần Thị Đồng Bộ" && x.DoiTuong.MaPT == 1 && x.UserName == User)
                && checkOut.getListNguoiDatVeCache().Any(x => x.Mobile == "0987654321" && x.UserName == User)
                && checkOut.getListHoaDonCache().Any(x => x.MST == "0101234567" && x.UserName == User)));

            // After this, every entry tagged with the account must be gone, including the route
            // cache entry added directly before sign-in, and the home departure station must be
            // reset to Id 0.
            await SignOutAsync();
            await app.WaitUntil(() => home.GaDi.Id == 0
                && !Resolve<ICommonDataService>().getListCungChangCache().Any(x => x.UserName == User)
                && !checkOut.getListHanhKhachCache().Any(x => x.UserName == User)
                && !checkOut.getListNguoiDatVeCache().Any(x => x.UserName == User)
                && !checkOut.getListHoaDonCache().Any(x => x.UserName == User)
                && !bookings.getDSBookingInfo().Any(b => b.UserName == User));

            // The account as it was for the other tests (the server keeps no way to drop a route).
            await CallAsync("api/TaiKhoan/DeleteThongTinNguoiDiTauByTaiKhoanID", new { Id = (long)passenger["Data"]["Id"] }, token);
            // Each delete uses the Id the server returned when the record was added.
            await CallAsync("api/TaiKhoan/DeleteThongTinNguoiDatVeByTaiKhoanID", new { Id = (long)buyer["Data"]["Id"] }, token);
            await CallAsync("api/TaiKhoan/DeleteThongTinHoaDonByTaiKhoanID", new { Id = (long)invoice["Data"]["Id"] }, token);
            // The booking is removed by its code, not by an Id.
            await CallAsync("api/TaiKhoan/DeleteBookingCodeByTaiKhoanID", new { BookingCode = bookingCode }, token);
        }

        /// <summary>
        /// Profile edits must reach the server on save, and a photo picked from the gallery must be
        /// uploaded and saved with the profile.
        /// </summary>
        [Fact]
        public async Task AccountDetailSavesTheEditedProfileAndUploadsTheGalleryPhoto()
        {
            await SignInAsync();
            var vm = await OpenAccountDetailAsync();
            // Kept so the account's real phone number can be saved back at the end.
            var phone = await app.Host.InvokeAsync(() => vm.UserProfile.DienThoai);
            await app.Host.InvokeAsync(() =>
            {
                vm.UserProfile.DienThoai = "0901234567";
                vm.UserProfile.DiaChi = "12 Lê Lợi, Huế";
                vm.UserProfile.SoGiayPhepLX = "790123456789";
                vm.UserProfile.NgayHetHanGPLX = new DateTime(2031, 5, 1);
            });
            // Answers the confirmation and waits for the success message.
            await SaveProfileAsync(vm);
            var profile = await ServerProfileAsync();
            Assert.Equal("0901234567", (string)profile["DienThoai"]);
            Assert.Equal("12 Lê Lợi, Huế", (string)profile["DiaChi"]);
            Assert.Equal("790123456789", (string)profile["SoGiayPhepLX"]);
            // Only the date part is compared, so any time of day in the server's value does not
            // matter.
            Assert.Equal(new DateTime(2031, 5, 1), ((DateTime)profile["NgayHetHanGPLX"]).Date);

            // The gallery hands back the picture the user picks; it is uploaded and shown.
            var picture = PictureFile(0x47);
            // The headless media picker returns this file when the gallery is chosen.
            HeadlessMedia.GalleryPicture = picture;
            // The next prompt, the photo source sheet, takes this queued answer, which is the
            // gallery entry.
            app.Host.Answers.Enqueue("Thư viện");
            await app.Host.InvokeAsync(() => vm.PickPhotoCommand.Execute());
            // The avatar changes to a server file address only after the upload has finished.
            await app.WaitUntil(() => vm.Avartar.StartsWith(app.ServerUrl + "files/"));
            // The downloaded bytes must match the file picked, which proves that file was
            // uploaded.
            Assert.Equal(File.ReadAllBytes(picture), await Http.GetByteArrayAsync(await app.Host.InvokeAsync(() => vm.Avartar)));

            // The account's own phone number back, with the photo.
            await app.Host.InvokeAsync(() => vm.UserProfile.DienThoai = phone);
            // This second save also carries the new avatar address.
            await SaveProfileAsync(vm);
            // The server's avatar field must hold the same address the page shows.
            Assert.Equal(await app.Host.InvokeAsync(() => vm.Avartar), (string)(await ServerProfileAsync())["Avarta"]);

            await CloseAccountDetailAsync(vm);
            await SignOutAsync();
        }

        /// <summary>
        /// A malformed phone number blocks the save, an empty one does not, and only the photo
        /// source chosen on the sheet is used.
        /// </summary>
        [Fact]
        public async Task AccountDetailChecksThePhoneAndTakesOnlyTheChosenPhotoSource()
        {
            await SignInAsync();
            var vm = await OpenAccountDetailAsync();
            // The server's stored number, used to prove the rejected save sent nothing.
            var saved = (string)(await ServerProfileAsync())["DienThoai"];

            // A wrong phone number is refused before anything is sent; a missing one is no error.
            await app.Host.InvokeAsync(() => vm.UserProfile.DienThoai = "12ab");
            // Lines written before this count are skipped, so an earlier message cannot satisfy
            // the wait.
            var from = app.Host.Lines.Count;
            await app.Host.InvokeAsync(() => vm.SaveCommand.Execute());
            // No answer is queued, because the format check rejects the number before any
            // confirmation.
            await app.Host.WaitForLineAsync(l => l.Contains("Bạn nhập số điện thoại chưa đúng định dạng!"), from: from);
            // The server still has the old number, so nothing was sent.
            Assert.Equal(saved, (string)(await ServerProfileAsync())["DienThoai"]);
            await app.Host.InvokeAsync(() => vm.UserProfile.DienThoai = null);
            from = app.Host.Lines.Count;
            await app.Host.InvokeAsync(() => vm.SaveCommand.Execute());
            // With no answer queued, the confirmation line ends with the button the host chose,
            // here the exit button, so this save also stops before sending.
            await app.Host.WaitForLineAsync(l => l.Contains("Bạn có chắc chắn muốn cập nhật thông tin không?") && l.EndsWith("-> Thoát"), from: from);
            // Only the view model is changed back; neither save above reached the server.
            await app.Host.InvokeAsync(() => vm.UserProfile.DienThoai = saved);

            // Leaving the sheet with "Thoát" opens no gallery; "Camera" uploads what the camera takes.
            HeadlessMedia.GalleryPicture = PictureFile(0x11);
            // The two files differ only in their marker byte, so the downloaded bytes show which
            // source was uploaded.
            var camera = HeadlessMedia.CameraPicture = PictureFile(0x22);
            // Kept so the wait below only passes on a new upload.
            var before = await app.Host.InvokeAsync(() => vm.Avartar);
            // Leaving the sheet must not fall back to the gallery picture set above.
            app.Host.Answers.Enqueue("Thoát");
            from = app.Host.Lines.Count;
            await app.Host.InvokeAsync(() => vm.PickPhotoCommand.Execute());
            // Waits until the sheet line shows the exit choice, before the next answer is queued.
            await app.Host.WaitForLineAsync(l => l.StartsWith("SHEET:") && l.EndsWith("-> Thoát"), from: from);
            app.Host.Answers.Enqueue("Camera");
            await app.Host.InvokeAsync(() => vm.PickPhotoCommand.Execute());
            // Passes only when the avatar is a new server file address.
            await app.WaitUntil(() => vm.Avartar != before && vm.Avartar.StartsWith(app.ServerUrl + "files/"));
            // The upload matches the camera file, not the gallery file.
            Assert.Equal(File.ReadAllBytes(camera), await Http.GetByteArrayAsync(await app.Host.InvokeAsync(() => vm.Avartar)));
            // The gallery picture set above is still in place after both choices.
            Assert.NotNull(HeadlessMedia.GalleryPicture);
            // Clears the static picture so a later test does not receive it.
            HeadlessMedia.GalleryPicture = null;

            await CloseAccountDetailAsync(vm);
            await SignOutAsync();
        }

        /// <summary>
        /// Setting ImgURL must give the image a URI source with that same address.
        /// </summary>
        [Fact]
        public async Task AZoomImageShowsThePictureAtTheAddressItIsGiven()
        {
            var address = app.ServerUrl + "files/photo.jpg";
            // The control is built on the app's thread, like any other view.
            var image = await app.Host.InvokeAsync(() => new ZoomImage { ImgURL = address });
            Assert.Equal(new Uri(address), Assert.IsType<Xamarin.Forms.UriImageSource>(image.Source).Uri);
        }

        [Fact]
        public async Task AccountDetailLeftWithoutSavingLeavesTheSavedProfile()
        {
            await SignInAsync();
            var vm = await OpenAccountDetailAsync();
            // The stored address, which must survive both edits below.
            var address = await app.Host.InvokeAsync(() => vm.UserProfile.DiaChi);
            await app.Host.InvokeAsync(() => vm.UserProfile.DiaChi = "9 Trần Phú, Nha Trang");
            // Closes through the cancel command without saving.
            await CloseAccountDetailAsync(vm);
            // The edit on the view model does not reach the stored profile without a save.
            Assert.Equal(address, Settings.Current.UserProfile.DiaChi);

            // Saved, then edited again and left: the saved profile stays.
            vm = await OpenAccountDetailAsync();
            // Saves the unchanged profile, with the original address.
            await SaveProfileAsync(vm);
            // This edit comes after the save and is then left unsaved.
            await app.Host.InvokeAsync(() => vm.UserProfile.DiaChi = "9 Trần Phú, Nha Trang");
            await CloseAccountDetailAsync(vm);
            Assert.Equal(address, Settings.Current.UserProfile.DiaChi);
            await SignOutAsync();
        }

        /// <summary>
        /// Runs its own server and a new host process so the app start can be seen from its first
        /// screen.
        /// </summary>
        [Fact]
        public async Task TheStartOffersANewerStoreVersionAndLaterGoesOnIntoTheApp()
        {
            // The installed version (1.0) is older than the store's (1.1) but still served, so the
            // update is offered, not required; nobody answers, so "Later" is chosen.
            var server = AppFixture.StartServer("--AppStoreVersion=1.1", _ => { }, out var url);
            try
            {
                // A fresh host process, with empty device data, pointed at the new server.
                using var process = StartHost(url, out var lines);
                var alert = await WaitForAsync(process, lines, l => l.StartsWith("ALERT: " + T("Message_new_version1")));
                // The message names the store version first and the installed version second.
                Assert.Contains(T("Message_new_version5") + " 1.1 (" + T("Message_new_version4") + ": 1.0)", alert);
                // The text after "-> " is the button taken; with no answer it is the "later"
                // choice.
                Assert.EndsWith("-> " + T("Message_new_version3"), alert);
                // Asks the host to quit so the process ends.
                process.StandardInput.WriteLine("quit");
                await WaitForAsync(process, lines, l => l == "The app has quit.");
                // Proves the app went on to the home page after the alert.
                Assert.Contains("PAGE: HomePage", lines);
            }
            finally
            {
                // Runs even when an assertion fails, so the extra server never outlives the test.
                server.Kill();
                server.Dispose();
            }
        }

        /// <summary>
        /// A saved profile must survive an app restart, and a later save of other fields must keep
        /// it.
        /// </summary>
        [Fact]
        public async Task ASavedProfileIsShownAgainAfterARestartAndALaterSaveKeepsIt()
        {
            await SignInAsync();
            var vm = await OpenAccountDetailAsync();
            await app.Host.InvokeAsync(() => { vm.UserProfile.SoGiayPhepLX = "790555666777"; vm.UserProfile.DiaChi = "3 Hùng Vương, Huế"; });
            await SaveProfileAsync(vm);
            await CloseAccountDetailAsync(vm);

            // Restarts the shared host; OpenAccountDetailAsync then asserts the account is still
            // signed in.
            app.Restart();
            vm = await OpenAccountDetailAsync();
            // The driving licence number saved before the restart is shown again.
            Assert.Equal("790555666777", await app.Host.InvokeAsync(() => vm.UserProfile.SoGiayPhepLX));
            await app.Host.InvokeAsync(() => vm.UserProfile.DiaChi = "5 Lê Lợi, Huế");
            await SaveProfileAsync(vm);
            // Saving only a new address keeps the licence number on the server.
            Assert.Equal("790555666777", (string)(await ServerProfileAsync())["SoGiayPhepLX"]);
            await CloseAccountDetailAsync(vm);
            await SignOutAsync();
        }

        /// <summary>
        /// A new push token is sent to the server with the device ID, and tapping the shown
        /// notification opens the page named by notify_type.
        /// </summary>
        [Fact]
        public async Task PushTokenIsRegisteredAndATappedNotificationOpensWhatItNames()
        {
            await SignInAsync();
            // The service is created directly, so its callbacks run as the push system would call
            // them.
            var messaging = new MyFirebaseMessagingService();
            messaging.OnNewToken("push-token-1");
            // The server logs the user, the device ID and the token on one line.
            await app.WaitUntil(() => app.ServerLines.Contains("PUSHTOKEN " + User + " " + Settings.Current.DeviceID + " push-token-1"));

            var from = app.Host.Lines.Count;
            var pages = app.Host.PagesShown.Count;
            // notify_type names the page to open and notify_item_id an item; the last two
            // arguments are the title and the body.
            messaging.OnMessageReceived(new RemoteMessage(new Dictionary<string, string> { ["notify_type"] = "AccountDetail", ["notify_item_id"] = "42" }, "GarsaTec", "Hồ sơ của bạn đã được cập nhật"));
            // The host logs the body of the notification it shows.
            await app.Host.WaitForLineAsync(l => l == "NOTIFY: Hồ sơ của bạn đã được cập nhật", from: from);
            var manager = (NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService);
            // Sending the content intent of the only active notification acts as the tap.
            manager.GetActiveNotifications().Single().Notification.ContentIntent.Send();
            // Only pages shown after this test's count are searched.
            var detail = await app.Host.WaitForPageAsync<AccountDetail>(from: pages);

            await CloseAccountDetailAsync((AccountDetailViewModel)detail.BindingContext);
            await SignOutAsync();
        }

        /// <summary>
        /// The first back press must close the popup and leave the modal page, the second must
        /// close the modal, and neither may show the quit warning toast.
        /// </summary>
        [Fact]
        public async Task BackClosesAnOpenPopupFirstThenTheModalPage()
        {
            var tabs = await app.Host.InvokeAsync(Tabs);
            var pages = app.Host.PagesShown.Count;
            // Opens the station list as a modal page over the tabs.
            await app.Host.InvokeAsync(() => ((HomePageViewModel)tabs.Children[0].BindingContext).ChonGaCommand.Execute(true));
            await app.Host.WaitForPageAsync<DanhSachGa>(from: pages);
            // A blank popup over the modal page, to be closed by the first back press.
            await app.Host.InvokeAsync(() => PopupNavigation.Instance.PushAsync(new PopupPage()));
            var from = app.Host.Lines.Count;

            await app.Host.PressBackAsync();
            await app.WaitUntil(() => PopupNavigation.Instance.PopupStack.Count == 0);
            // Only the popup closed; the station list is still the single modal page.
            Assert.Single(await app.Host.InvokeAsync(() => tabs.Navigation.ModalStack));
            await app.Host.PressBackAsync();
            await app.WaitUntil(() => tabs.Navigation.ModalStack.Count == 0);
            // The quit warning toast belongs to back on the tabs, so it must not appear here.
            Assert.DoesNotContain(app.Host.Lines.Skip(from), l => l.StartsWith("TOAST:"));
        }

        /// <summary>
        /// On the tabs, the first back press shows a warning toast and the second ends the app with
        /// exit code 0.
        /// </summary>
        [Fact]
        public async Task BackOnTheTabsWarnsFirstAndQuitsOnTheSecondPress()
        {
            // A second app of its own, since quitting ends it.
            using var process = StartHost(app.ServerUrl, out var lines);
            // Back is sent only once the home page is on screen.
            await WaitForAsync(process, lines, l => l == "PAGE: HomePage");
            process.StandardInput.WriteLine("back");
            await WaitForAsync(process, lines, l => l.StartsWith("TOAST: "));
            process.StandardInput.WriteLine("back");
            await WaitForAsync(process, lines, l => l == "The app has quit.");
            // Allows 30 seconds for the process to exit after it reports that it quit.
            Assert.True(process.WaitForExit(30000));
            Assert.Equal(0, process.ExitCode);
        }

        /// <summary>
        /// The language item switches between Vietnamese and English, and every tab title and the
        /// item's own label change with it.
        /// </summary>
        [Fact]
        public async Task LanguageFromThePersonalTabRelabelsTheApp()
        {
            var tabs = await app.Host.InvokeAsync(Tabs);
            // The menu lives on the third tab.
            var menu = (MenuPageViewModel)tabs.Children[2].BindingContext;
            // Any culture other than vi-VN counts as English here.
            var english = await app.Host.InvokeAsync(() => Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo.Name != "vi-VN");
            // The labels expected after one switch: the three tab titles, then the language item's
            // label, which names the other language.
            var expected = english ? new[] { "Mua vé", "Vé của tôi", "Cá nhân", "Ngôn ngữ: Tiếng Việt" } : new[] { "Buy tickets", "My tickets", "Personal", "Language: English" };
            // Kept to check that the second switch brings the app back.
            var original = await app.Host.InvokeAsync(() => tabs.Children.Select(c => c.Title).ToArray());

            await app.Host.InvokeAsync(() => menu.NavigateCommand.Execute(menu.MenuItems.First(i => i.Name == "Language")));
            await app.WaitUntil(() => tabs.Children.Select(c => c.Title).SequenceEqual(expected.Take(3))
                && menu.MenuItems.First(i => i.Name == "Language").TitleTranslated == expected[3]);

            // Switching again leaves the shared app in the language it started in.
            await app.Host.InvokeAsync(() => menu.NavigateCommand.Execute(menu.MenuItems.First(i => i.Name == "Language")));
            await app.WaitUntil(() => tabs.Children.Select(c => c.Title).SequenceEqual(original));
        }

        // ---------------------------------------------------------------- helpers

        private static MainTabPage Tabs() => (MainTabPage)Application.Current.MainPage;

        /// <summary>
        /// Looks up a resource text in the app's current language, so the checks hold in either
        /// language.
        /// </summary>
        private static string T(string key) => TranslateExtension.GetStringTransplated(key);

        /// <summary>
        /// Gets a service from the running app's Prism container.
        /// </summary>
        private static TService Resolve<TService>()
        {
            // The Container property is not public, so it is read through reflection from the
            // current Application.
            var container = (Prism.Ioc.IContainerProvider)typeof(Prism.PrismApplicationBase)
                .GetProperty("Container", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Application.Current);
            return (TService)container.Resolve(typeof(TService));
        }

        /// <summary>
        /// Runs the named menu item's command from the Personal tab on the app's thread.
        /// </summary>
        private Task OpenFromMenuAsync(string name) => app.Host.InvokeAsync(() =>
        {
            var menu = (MenuPageViewModel)Tabs().Children[2].BindingContext;
            menu.NavigateCommand.Execute(menu.MenuItems.First(i => i.Name == name));
        });

        /// <summary>Signs in on the Login page with the server's seed account; back on new main tabs.</summary>
        private async Task SignInAsync()
        {
            // Taken before the menu opens, so the wait below finds the Login page this call shows.
            var pages = app.Host.PagesShown.Count;
            await OpenFromMenuAsync("Login");
            var login = await app.Host.WaitForPageAsync<Login>(from: pages);
            // Sign-in replaces the main page, and waiting for a different tab page tells when that
            // has happened.
            var tabsBefore = await app.Host.InvokeAsync(Tabs);
            await app.Host.InvokeAsync(() =>
            {
                var vm = (LoginViewModel)login.BindingContext;
                vm.UserName = User;
                vm.Password = Password;
                vm.LoginCommand.Execute();
            });
            await app.WaitUntil(() => Application.Current.MainPage is MainTabPage tabs && tabs != tabsBefore && tabs.Navigation.ModalStack.Count == 0);
            // The staff profile arrives after the sign-in.
            await app.WaitUntil(() => Settings.Current.UserProfile?.FileAPIKey != null);
        }

        /// <summary>
        /// Sign-out is done when the stored user name is empty.
        /// </summary>
        private async Task SignOutAsync()
        {
            await OpenFromMenuAsync("Logout");
            await app.WaitUntil(() => string.IsNullOrEmpty(Settings.Current.UserName));
        }

        /// <summary>The host in a process of its own against <paramref name="serverUrl"/>, as a user starts it, on fresh device data.</summary>
        private static Process StartHost(string serverUrl, out List<string> lines)
        {
            // The host's path is relative to the test's output folder, with the build
            // configuration taken from its parent folder. For example, from
            // tests/GarsaTec.Tests/bin/Debug/net10.0, five levels up reach the repository root,
            // giving stubs/GarsaTec.Host/bin/Debug/net10.0/GarsaTec.Host.dll.
            var host = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/GarsaTec.Host/bin",
                new DirectoryInfo(AppContext.BaseDirectory).Parent.Name, "net10.0/GarsaTec.Host.dll"));
            // The path is quoted so spaces in it survive, and both standard streams are redirected
            // for commands and screen lines.
            var start = new ProcessStartInfo("dotnet", "\"" + host + "\"") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            start.Environment["GARSATEC_SERVER"] = serverUrl;
            // A new temporary cache folder each time, so the host starts with no saved data.
            start.Environment["MONKEYCACHE_DIR"] = Path.Combine(Path.GetTempPath(), "garsatec-host-" + Guid.NewGuid().ToString("N"));
            // Starts empty; WaitForAsync fills it.
            lines = new List<string>();
            return Process.Start(start);
        }

        /// <summary>Reads the host's screen lines into <paramref name="lines"/> up to the first that matches.</summary>
        private static async Task<string> WaitForAsync(Process process, List<string> lines, Func<string, bool> match)
        {
            string line;
            // Each line must come within 60 seconds, or WaitAsync throws a TimeoutException; null
            // means the host closed its output.
            while ((line = await process.StandardOutput.ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(60))) != null)
            {
                // Every line read is kept, the matching one included, so later checks on the list
                // see all output read so far.
                lines.Add(line);
                if (match(line))
                    return line;
            }
            // The output ended with no match; the message carries everything read.
            throw new Exception("The host ended. Lines:\n" + string.Join("\n", lines));
        }

        private async Task SaveProfileAsync(AccountDetailViewModel vm)
        {
            var from = app.Host.Lines.Count;
            // The translated agree answer is queued before the save asks for confirmation.
            app.Host.Answers.Enqueue(T("Agree"));
            await app.Host.InvokeAsync(() => vm.SaveCommand.Execute());
            // Only lines written after this call's start count.
            await app.Host.WaitForLineAsync(l => l.Contains("Cập nhật thông tin tài khoản thành công."), from: from);
        }

        private async Task<AccountDetailViewModel> OpenAccountDetailAsync()
        {
            var pages = app.Host.PagesShown.Count;
            await OpenFromMenuAsync("AccountDetail");
            var page = await app.Host.WaitForPageAsync<AccountDetail>(from: pages);
            var vm = (AccountDetailViewModel)page.BindingContext;
            // The opened profile must belong to the signed-in account.
            Assert.Equal(User, await app.Host.InvokeAsync(() => vm.UserProfile.UserName));
            return vm;
        }

        private async Task CloseAccountDetailAsync(AccountDetailViewModel vm)
        {
            // Leaves the page without saving.
            await app.Host.InvokeAsync(() => vm.CancelCommand.Execute());
            // The account page is closed once no modal page remains.
            await app.WaitUntil(() => Tabs().Navigation.ModalStack.Count == 0);
        }

        /// <summary>A small picture file (a JPEG header and a marker byte).</summary>
        private static string PictureFile(byte marker)
        {
            // A unique temporary path, so tests never share a picture file.
            var path = Path.Combine(Path.GetTempPath(), "garsatec-photo-" + Guid.NewGuid().ToString("N") + ".jpg");
            // FF D8 and FF D9 are the JPEG start and end markers; the marker byte is written twice
            // and tells one picture file from another.
            File.WriteAllBytes(path, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, marker, marker, 0xFF, 0xD9 });
            return path;
        }

        // ---------------------------------------------------------------- the test's own server calls

        private async Task<JObject> CallAsync(string path, object body, string token = null)
        {
            // Every call is a POST with the body serialized to JSON.
            var request = new HttpRequestMessage(HttpMethod.Post, app.ServerUrl + path)
            {
                Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")
            };
            // Only authorized calls carry a bearer token.
            if (token != null)
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            // The body is parsed as JSON whatever the status code, so a server error shows up in
            // the parsed result.
            using (var response = await Http.SendAsync(request))
                return JObject.Parse(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Gets a token with the password grant and returns its access_token.
        /// </summary>
        private async Task<string> ServerTokenAsync()
            => (string)(await CallAsync("token", new { grant_type = "password", username = User, password = Password }))["access_token"];

        /// <summary>
        /// Asks for a fresh token on each call; the profile fields are read from the top level of
        /// the response.
        /// </summary>
        private async Task<JObject> ServerProfileAsync()
            => await CallAsync("api/NhanVien/GetNhanVienByUserName", new { UserName = User }, await ServerTokenAsync());

        /// <summary>Books one adult seat for the account (unpaid) and returns the booking code.</summary>
        private async Task<string> BookOneSeatAsync(string token)
        {
            // Searches trains a week from today without a token, which also yields a booking code.
            var search = await CallAsync("api/GarsaTec/GetDSTau", new { MaGaDi = "HNO", MaGaDen = "VIN", NgayDi = DateTime.Today.AddDays(7) });
            var code = (string)search["Data"]["BookingCode"];
            // Uses the first train and its first coach.
            var train = search["Data"]["ListTau"][0];
            var coach = train["ToaXes"][0];
            // An empty LoaiCho list passes no seat type filter.
            var seats = await CallAsync("api/GarsaTec/TimKiemChoByToaXe", new { DMTauId = (int)train["Id"], DMToaVLId = (int)coach["Id"], LoaiCho = new string[0], BookingCode = code });
            // Takes the first seat whose nested status is 3; First throws if there is none.
            var seat = seats["Data"]["ChoChinhs"].First(s => (int)s["Status"]["Status"] == 3);
            // Requests the ticket for this seat under the booking code, for the outbound
            // direction.
            await CallAsync("api/GarsaTec/XinVe", new { BookingCode = code, DMTauId = (int)train["Id"], TicketId = (long)seat["TicketId"], DMToaVLId = (int)coach["Id"], DMChoVLId = (int)seat["Id"], ChieuDi = 1 });
            // Saves the booking with the token. The amount charged is the fare plus insurance, so
            // a 500000 fare with 1000 insurance gives 501000.
            var saved = await CallAsync("api/GarsaTec/SaveBookings", new
            {
                BookingPerson = new { BookingCode = code, HoTen = "Nguyễn Văn Demo", Email = User, Mobile = "0912345678" },
                CongTT = "VNP",
                HanhKhachs = new[] { new { TicketId = (long)seat["TicketId"], HoTen = "Nguyễn Văn Demo", MaPT = 1, GiaVe = (int)seat["GiaVe"], GiamGiaPT = 0, GiamGiaTG = 0, TienThu = (int)seat["GiaVe"] + (int)seat["BaoHiem"] } }
            }, token);
            // The booking must come back with status 1 before its code is used.
            Assert.Equal(1, (int)saved["Data"]["Status"]);
            return code;
        }
    }
}
