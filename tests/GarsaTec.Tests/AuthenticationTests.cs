using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using GarsaTec.Authentication.ViewModels;
using GarsaTec.Authentication.Views;
using GarsaTec.Common.Helpers;
using GarsaTec.Common.Services;
using GarsaTec.TimVe.ViewModels;
using GarsaTec.TimVe.Views;
using GarsaTec.ViewModels;
using GarsaTec.Views;
using Infra.Common.Form.Helpers;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace GarsaTec.Tests
{
    /// <summary>
    /// The account jobs of the personal tab: sign in (and a renewed session), register, forgotten
    /// and changed passwords, the profile, Google/Facebook sign-in and sign out.
    /// </summary>
    [Collection("app")]
    public class AuthenticationTests
    {
        private const string DemoUser = "demo@garsatec.vn";
        private const string DemoPassword = "Demo@123";
        private readonly AppFixture app;

        /// <summary>
        /// Every test class in the "app" collection shares one running app, and xUnit runs the
        /// collection one test at a time. Tests that sign in sign out at the end, so the next test
        /// starts from the signed-out menu.
        /// </summary>
        public AuthenticationTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public async Task SignsInWithTheChecksTheServersErrorAndTheSavedPassword()
        {
            var login = await OpenAsync<Login, LoginViewModel>("Login");
            // Both fields are empty, so the required-field messages are set without any call to
            // the server.
            await app.Host.InvokeAsync(() => { login.UserName = ""; login.Password = ""; login.LoginCommand.Execute(); });
            Assert.Equal(T("Not_enter_login_account"), login.TaiKhoanMsg);
            Assert.Equal(T("Not_enter_login_password"), login.MatKhauMsg);

            await app.Host.InvokeAsync(() => { login.UserName = DemoUser; login.Password = "Wrong@123"; login.LoginCommand.Execute(); });
            await app.WaitUntil(() => login.IsShowMessage);
            Assert.Equal("Tên đăng nhập hoặc mật khẩu không đúng", login.Message);
            // A refused sign-in stores no token.
            Assert.Null(Settings.Current.AccessToken);

            // LuuTK has to be set before signing in, because the saved user name and password are
            // checked right after.
            await app.Host.InvokeAsync(() => login.LuuTK = true);
            await SignInAsync(DemoUser, DemoPassword, login);
            Assert.Equal(DemoUser, Settings.Current.UserName);
            Assert.Equal(DemoPassword, Settings.Current.MatKhau);
            var menu = await MenuAsync();
            Assert.Contains(menu.MenuItems, x => x.Name == "Logout");
            await SignOutAsync();
        }

        [Fact]
        public async Task AnExpiredTokenAsksToSignInAgainAndTheCallGoesThrough()
        {
            await SignInAsync(DemoUser, DemoPassword);
            // The server knows this token no more, as after its lifetime (AccessTokenSeconds).
            await app.Host.InvokeAsync(() => Settings.Current.AccessToken = "Bearer expired");
            var change = await OpenAsync<ChangePassword, ChangePasswordViewModel>("ChangePassword");
            // Pages and screen lines are counted before the change so that the waits below only
            // match what comes after it.
            var from = app.Host.PagesShown.Count;
            var lines = app.Host.Lines.Count;
            await app.Host.InvokeAsync(() => { change.Password = DemoPassword; change.NewPassword = DemoPassword; change.ConfirmPassword = DemoPassword; change.OkCommand.Execute(); });

            var page = await app.Host.WaitForPageAsync<Login>(from: from);
            await AlertAsync(T("The_login_session_has_expired_Please_log_in_again"), lines);
            var login = await app.Host.InvokeAsync(() => (LoginViewModel)page.BindingContext);
            // The user name is filled in again from the saved settings.
            Assert.Equal(DemoUser, login.UserName);
            // OK is not pressed again: the change waiting since the refusal goes through once the
            // new session starts, which the success alert shows.
            await app.Host.InvokeAsync(() => { login.Password = DemoPassword; login.LoginCommand.Execute(); });
            await AlertAsync(T("Password_changed_successfully"), lines);
            await MenuAsync();
            Assert.NotEqual("Bearer expired", Settings.Current.AccessToken);
            await SignOutAsync();
        }

        [Fact]
        public async Task RegistersAndConfirmsTheEmailWithAResentCode()
        {
            var email = NewEmail();
            var register = await OpenAsync<Register, RegisterViewModel>("Register");
            await app.Host.InvokeAsync(() => { register.Email = ""; register.Password = "abc"; register.ConfirmPassword = "abd"; register.RegisterCommand.Execute(); });
            Assert.Equal(T("Valid_length_email"), register.EmailMsg);
            Assert.Equal(T("Valid_length_password"), register.PasswordMsg);
            Assert.Equal(T("Register_password_message"), register.ConfirmPasswordMsg);

            // Server lines are counted first so that OtpAsync only reads codes printed for this
            // registration.
            var from = app.ServerLines.Count;
            var confirm = await SubmitRegistrationAsync(register, email, "Abc12345");
            var first = await OtpAsync("register", email, from);
            Assert.Equal(email, confirm.Email);
            Assert.False(confirm.IsDisabledGuiMa);

            from = app.ServerLines.Count;
            await app.Host.InvokeAsync(() => confirm.GuiMaXacNhanCommand.Execute());
            var second = await OtpAsync("register", email, from);
            var lines = app.Host.Lines.Count;
            // The first code is refused after a resend; only the newest code is valid.
            await app.Host.InvokeAsync(() => { confirm.OtpCode = first; confirm.XacNhanCommand.Execute(); });
            await AlertAsync("Mã xác nhận không đúng", lines);

            await app.Host.InvokeAsync(() => { confirm.OtpCode = second; confirm.XacNhanCommand.Execute(); });
            await AlertAsync(T("Register_success"), lines);
            await MenuAsync();
        }

        [Fact]
        public async Task ResetsAForgottenPasswordWithTheCodeSent()
        {
            var email = await RegisterAsync("Abc12345");
            var forgot = await OpenAsync<ForgotPassword, ForgotPasswordViewModel>("ForgotPassword");
            // An unregistered address leaves the form on the e-mail step (IsConfirmEmail stays
            // true).
            await app.Host.InvokeAsync(() => { forgot.Email = "nobody@garsatec.vn"; forgot.XacNhanCommand.Execute(); });
            await app.WaitUntil(() => forgot.ThongBaoText == "Email chưa đăng ký");
            Assert.True(forgot.IsConfirmEmail);

            var from = app.ServerLines.Count;
            await app.Host.InvokeAsync(() => { forgot.Email = email; forgot.XacNhanCommand.Execute(); });
            await app.WaitUntil(() => forgot.IsResetPassword);
            await OtpAsync("reset", email, from);
            Assert.Contains("(", forgot.GuiLaiMaText);
            // "Resend code" asks for a new code; only that one is valid now.
            from = app.ServerLines.Count;
            await app.Host.InvokeAsync(() => forgot.GuiMaXacNhanCommand.Execute());
            var code = await OtpAsync("reset", email, from);

            // OtpCode has not been set yet, so the missing code is reported together with the
            // mismatched confirmation.
            await app.Host.InvokeAsync(() => { forgot.NewPassword = "Xyz98765"; forgot.ConfirmPassword = "Xyz98764"; forgot.XacNhanCommand.Execute(); });
            Assert.Equal(T("Register_password_message"), forgot.ConfirmPasswordMsg);
            Assert.Equal(T("OTP_message"), forgot.OtpMsg);

            var lines = app.Host.Lines.Count;
            await app.Host.InvokeAsync(() => { forgot.ConfirmPassword = "Xyz98765"; forgot.OtpCode = code; forgot.XacNhanCommand.Execute(); });
            await AlertAsync(T("Password_changed_successfully"), lines);
            await SignInAsync(email, "Xyz98765");
            await SignOutAsync();
        }

        [Fact]
        public async Task ChangesThePasswordAndSignsInWithTheNewOne()
        {
            var email = await RegisterAsync("Abc12345");
            var login = await OpenAsync<Login, LoginViewModel>("Login");
            await app.Host.InvokeAsync(() => login.LuuTK = true);
            await SignInAsync(email, "Abc12345", login);
            // Every access token seen is collected so that the restart can be shown to bring a new
            // one.
            var tokens = new List<string> { Settings.Current.AccessToken };
            var change = await OpenAsync<ChangePassword, ChangePasswordViewModel>("ChangePassword");
            var lines = app.Host.Lines.Count;
            // The new password fails Valid_password and the confirmation differs. The alert comes
            // first; the field messages are checked once loading ends.
            await app.Host.InvokeAsync(() => { change.Password = "Abc12345"; change.NewPassword = "abcdefgh"; change.ConfirmPassword = "Xyz98764"; change.OkCommand.Execute(); });
            await AlertAsync(T("Password_confirmation_is_not_correct_Review"), lines);
            // Each submit waits until the previous one has finished loading.
            await app.WaitUntil(() => !change.IsLoading);
            Assert.Equal(T("Valid_password"), change.NewPasswordMsg);
            Assert.Equal(T("Register_password_message"), change.ConfirmPasswordMsg);

            await app.Host.InvokeAsync(() => { change.Password = "Wrong123"; change.NewPassword = "Xyz98765"; change.ConfirmPassword = "Xyz98765"; change.OkCommand.Execute(); });
            await AlertAsync("Mật khẩu cũ không đúng", lines);

            await app.WaitUntil(() => !change.IsLoading);
            // Only Password changes; NewPassword and ConfirmPassword still hold the matching
            // values from the try before.
            await app.Host.InvokeAsync(() => { change.Password = "Abc12345"; change.OkCommand.Execute(); });
            await AlertAsync(T("Password_changed_successfully"), lines);
            await MenuAsync();
            Assert.Equal(email, Settings.Current.UserName);
            tokens.Add(Settings.Current.AccessToken);

            // The next start signs in again with the password kept: the new one.
            app.Restart();
            await MenuAsync();
            Assert.Equal(email, Settings.Current.UserName);
            Assert.DoesNotContain(Settings.Current.AccessToken, tokens);
            await SignOutAsync();
        }

        [Fact]
        public async Task ShowsTheProfileOfTheSignedInUser()
        {
            await SignInAsync(DemoUser, DemoPassword);
            var profile = await OpenAsync<ProfilePage, ProfilePageViewModel>("ProfilePage");
            Assert.Equal("Nguyễn Văn Demo", profile.HoTen);
            Assert.Equal("0912345678", profile.Mobile);
            Assert.Equal(DemoUser, profile.Email);
            await app.Host.InvokeAsync(() => profile.BackCommand.Execute());
            await SignOutAsync();
        }

        [Fact]
        public async Task SignsInWithGoogleRegisteringTheAccountTheFirstTime()
        {
            // The station list that a first opening reads from the device, saved there by the start.
            Func<List<string>> stations = () => new CommonDataService().getListGaBacNam().Select(x => x.TenGa).ToList();
            // The station list has to be on the device before the sign-in, so the check after it
            // shows that starting a session left the list in place.
            await app.WaitUntil(() => stations().Contains("Huế"));
            var email = NewEmail();
            var oauth = await OpenAsync<OAuthLoginPage, OAuthLoginPageViewModel>("OAuthLoginPage");
            // An empty e-mail fails the format check before any sign-in is tried.
            await app.Host.InvokeAsync(() => { oauth.Email = ""; oauth.GoogleLoginCommand.Execute(); });
            Assert.Equal(T("Email_is_not_correct_format"), oauth.Message);
            await SignInExternallyAsync(oauth, email, x => x.GoogleLoginCommand);
            Assert.Equal(email, Settings.Current.UserName);
            // Once the session has started (the staff profile is in), the app's data is still there.
            await app.WaitUntil(() => Settings.Current.UserProfile?.FileAPIKey != null);
            Assert.Contains("Huế", await app.Host.InvokeAsync(stations));
            await SignOutAsync();

            // Known now: the same account signs in again; Facebook may not take its e-mail.
            oauth = await OpenAsync<OAuthLoginPage, OAuthLoginPageViewModel>("OAuthLoginPage");
            await SignInExternallyAsync(oauth, email, x => x.GoogleLoginCommand);
            await SignOutAsync();
            oauth = await OpenAsync<OAuthLoginPage, OAuthLoginPageViewModel>("OAuthLoginPage");
            await app.Host.InvokeAsync(() => { oauth.Email = email; oauth.FacebookLoginCommand.Execute(); });
            await app.WaitUntil(() => oauth.IsShowMessage);
            Assert.Equal("Email đã được đăng ký", oauth.Message);
            await app.Host.InvokeAsync(() => oauth.BackCommand.Execute());
            await MenuAsync();
        }

        [Fact]
        public async Task SignsOutClearingTheUsersDataAndTokens()
        {
            var email = await RegisterAsync("Abc12345");
            // The route is saved straight on the server, so the app can only have it from the
            // server after signing in. The check after sign-out then shows that it was cleared
            // from the device.
            await SaveRouteOnServerAsync(email, "Abc12345", "HNO", "SGO");
            await SignInAsync(email, "Abc12345");
            var routes = await RecentRoutesAsync(1);
            Assert.Contains("HNO-SGO", routes);

            await SignOutAsync();
            Assert.Null(Settings.Current.AccessToken);
            Assert.Null(Settings.Current.AccessToken1);
            Assert.Null(Settings.Current.UserProfile);
            Assert.Contains((await MenuAsync()).MenuItems, x => x.Name == "Login");
            // With a count of 0 this is the first list the picker shows after sign-out.
            Assert.DoesNotContain("HNO-SGO", await RecentRoutesAsync(0));
        }

        /// <summary>
        /// The texts are compared in the app's current language, not as fixed strings.
        /// </summary>
        private static string T(string key) => TranslateExtension.GetStringTransplated(key);

        /// <summary>
        /// The first 12 of the Guid's 32 hex digits give a new account on every call, so
        /// registration never meets one made before.
        /// </summary>
        private static string NewEmail() => "t" + Guid.NewGuid().ToString("N").Substring(0, 12) + "@garsatec.vn";

        private async Task<MenuPageViewModel> MenuAsync()
        {
            // The main page is ready once it is the tab page and no modal page is open; the third
            // tab's view model holds the personal menu.
            await app.WaitUntil(() => Application.Current.MainPage is MainTabPage tabs && tabs.Navigation.ModalStack.Count == 0);
            return await app.Host.InvokeAsync(() => (MenuPageViewModel)((MainTabPage)Application.Current.MainPage).Children[2].BindingContext);
        }

        /// <summary>Taps the item of the personal menu named <paramref name="name"/> and returns the view model of the page it opens.</summary>
        private async Task<TViewModel> OpenAsync<TPage, TViewModel>(string name) where TPage : Page
        {
            var menu = await MenuAsync();
            // Pages are counted before the tap so that an earlier page of the same type is not
            // taken for the new one.
            var from = app.Host.PagesShown.Count;
            await app.Host.InvokeAsync(() => menu.NavigateCommand.Execute(menu.MenuItems.Single(x => x.Name == name)));
            var page = await app.Host.WaitForPageAsync<TPage>(from: from);
            return await app.Host.InvokeAsync(() => (TViewModel)page.BindingContext);
        }

        private async Task SignInAsync(string user, string password, LoginViewModel login = null)
        {
            login ??= await OpenAsync<Login, LoginViewModel>("Login");
            var tabs = await app.Host.InvokeAsync(() => Application.Current.MainPage);
            await app.Host.InvokeAsync(() => { login.UserName = user; login.Password = password; login.LoginCommand.Execute(); });
            // The new session opens a new main page.
            await app.WaitUntil(() => Application.Current.MainPage != tabs);
            await MenuAsync();
        }

        private async Task SignInExternallyAsync(OAuthLoginPageViewModel oauth, string email, Func<OAuthLoginPageViewModel, Prism.Commands.DelegateCommand> provider)
        {
            var tabs = await app.Host.InvokeAsync(() => Application.Current.MainPage);
            await app.Host.InvokeAsync(() => { oauth.Email = email; provider(oauth).Execute(); });
            await app.WaitUntil(() => Application.Current.MainPage != tabs);
            await MenuAsync();
        }

        private async Task SignOutAsync()
        {
            var menu = await MenuAsync();
            await app.Host.InvokeAsync(() => menu.NavigateCommand.Execute(menu.MenuItems.Single(x => x.Name == "Logout")));
            // Sign-out is complete once the saved user name is empty.
            await app.WaitUntil(() => string.IsNullOrEmpty(Settings.Current.UserName));
        }

        private async Task<ConfirmRegisterMemberViewModel> SubmitRegistrationAsync(RegisterViewModel register, string email, string password)
        {
            var from = app.Host.PagesShown.Count;
            await app.Host.InvokeAsync(() => { register.Email = email; register.Password = password; register.ConfirmPassword = password; register.RegisterCommand.Execute(); });
            var page = await app.Host.WaitForPageAsync<ConfirmRegisterMember>(from: from);
            return await app.Host.InvokeAsync(() => (ConfirmRegisterMemberViewModel)page.BindingContext);
        }

        /// <summary>A new confirmed account, registered through the app.</summary>
        private async Task<string> RegisterAsync(string password)
        {
            var email = NewEmail();
            var register = await OpenAsync<Register, RegisterViewModel>("Register");
            var from = app.ServerLines.Count;
            var confirm = await SubmitRegistrationAsync(register, email, password);
            var code = await OtpAsync("register", email, from);
            await app.Host.InvokeAsync(() => { confirm.OtpCode = code; confirm.XacNhanCommand.Execute(); });
            await MenuAsync();
            return email;
        }

        /// <summary>The one-time code the server printed for <paramref name="user"/> after line <paramref name="from"/>.</summary>
        private async Task<string> OtpAsync(string purpose, string user, int from)
        {
            string code = null;
            // Server lines look like "OTP <purpose> <user> <code>": exactly four words split on
            // spaces. LastOrDefault takes the newest, so a resent code replaces the one before it.
            await app.WaitUntil(() => (code = app.ServerLines.Skip(from).Select(x => x.Split(' '))
                .LastOrDefault(x => x.Length == 4 && x[0] == "OTP" && x[1] == purpose && x[2] == user)?[3]) != null);
            return code;
        }

        /// <summary>
        /// Any "ALERT:" line after from that contains the text counts, so text may be part of a
        /// longer alert.
        /// </summary>
        private Task AlertAsync(string text, int from)
            => app.Host.WaitForLineAsync(x => x.StartsWith("ALERT:") && x.Contains(text), from: from);

        /// <summary>The recent routes the station picker shows, once it shows <paramref name="count"/>.</summary>
        private async Task<List<string>> RecentRoutesAsync(int count)
        {
            var tabs = await app.Host.InvokeAsync(() => (MainTabPage)Application.Current.MainPage);
            var home = await app.Host.InvokeAsync(() => (HomePageViewModel)tabs.Children[0].BindingContext);
            var from = app.Host.PagesShown.Count;
            List<string> routes = null;
            // The routes come from the server after sign-in, so the picker is opened up to 50
            // times, 200 ms apart. If count is never reached, the last list read is still
            // returned.
            for (var i = 0; i < 50; i++)
            {
                await app.Host.InvokeAsync(() => home.ChonGaCommand.Execute(true));
                var page = await app.Host.WaitForPageAsync<DanhSachGa>(from: from);
                // Each route reads as "<MaGa of GaDi>-<MaGa of GaDen>"; a missing station leaves
                // that side empty.
                routes = await app.Host.InvokeAsync(() => ((DanhSachGaPageViewModel)page.BindingContext).DanhSachCungChang
                    .Select(x => x.GaDi?.MaGa + "-" + x.GaDen?.MaGa).ToList());
                // Back closes the picker and MenuAsync waits until no modal page is left. The
                // recount makes the next wait find the newly opened picker.
                await app.Host.PressBackAsync();
                await MenuAsync();
                from = app.Host.PagesShown.Count;
                if (routes.Count >= count)
                    break;
                await Task.Delay(200);
            }
            return routes;
        }

        /// <summary>Saves a searched route for the account on the server, as another device of the user would.</summary>
        private async Task SaveRouteOnServerAsync(string user, string password, string from, string to)
        {
            using var http = new HttpClient();
            // A password grant at the token endpoint gives the bearer token that the API call
            // needs.
            var token = JObject.Parse(await (await http.PostAsync(app.ServerUrl + "token", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["grant_type"] = "password", ["username"] = user, ["password"] = password,
            }))).Content.ReadAsStringAsync());
            var request = new HttpRequestMessage(HttpMethod.Post, app.ServerUrl + "api/TaiKhoan/AddCungChangByTaiKhoanID")
            {
                Content = new StringContent(new JObject { ["MaGaDi"] = from, ["MaGaDen"] = to }.ToString(), Encoding.UTF8, "application/json"),
            };
            // EnsureSuccessStatusCode throws on a non-success status, so a refused save fails the
            // test here rather than at the route checks.
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", (string)token["access_token"]);
            (await http.SendAsync(request)).EnsureSuccessStatusCode();
        }
    }
}
