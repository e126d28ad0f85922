// Stand-in for the app's account servers: accounts with hashed passwords, access/refresh tokens,
// one-time codes (written to the console in place of e-mail), external sign-in, the account's saved
// data, the staff profile with its devices, and uploaded photos.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace GarsaTec.Server.Data
{
    public partial class Store
    {
        readonly Dictionary<string, Account> _accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Token> _tokens = new Dictionary<string, Token>();
        readonly List<Otp> _otps = new List<Otp>();
        readonly Dictionary<string, (byte[] data, string type)> _files = new Dictionary<string, (byte[], string)>();
        int _nextAccount = 100; long _nextRecord = 1000;

        static string Hash(string pwd)
        {
            var salt = RandomNumberGenerator.GetBytes(16);
            return Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(Rfc2898DeriveBytes.Pbkdf2(pwd, salt, 10000, HashAlgorithmName.SHA256, 32));
        }
        static bool Verify(string pwd, string stored)
        {
            if (string.IsNullOrEmpty(pwd) || string.IsNullOrEmpty(stored)) return false;
            var p = stored.Split(':');
            var h = Rfc2898DeriveBytes.Pbkdf2(pwd, Convert.FromBase64String(p[0]), 10000, HashAlgorithmName.SHA256, 32);
            return CryptographicOperations.FixedTimeEquals(h, Convert.FromBase64String(p[1]));
        }
        static string First(JObject o, params string[] names) => names.Select(n => Str(o, n)).FirstOrDefault(v => !string.IsNullOrWhiteSpace(v))?.Trim();
        static bool IsEmail(string s) => !string.IsNullOrEmpty(s) && System.Text.RegularExpressions.Regex.IsMatch(s, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        void SeedAccount(SeedAccount a) => CreateAccount(a.Email, a.Password, a.DisplayName, a.Phone).Confirmed = true;

        Account CreateAccount(string email, string password, string name, string phone)
        {
            var a = new Account
            {
                Id = ++_nextAccount, UserName = email.ToLowerInvariant(), Email = email, DisplayName = name ?? email, Phone = phone,
                PasswordHash = password == null ? null : Hash(password), Created = Now
            };
            a.Profile = JObject.FromObject(new
            {
                NhanVienID = a.Id, TenNV = a.DisplayName, MaCT = "GST", TenCT = "GarsaTec", LoaiNV = 1, a.UserName, UserID = a.Id.ToString(),
                a.Email, DiaChi = (string)null, DienThoai = phone, Avarta = (string)null, TrangThai = 1, CreatedDate = a.Created,
                FileAPIKey = NewCode(24, "abcdefghijkmnpqrstuvwxyz23456789")
            });
            _accounts[a.UserName] = a;
            return a;
        }

        public Account AccountByName(string userName) { if (string.IsNullOrWhiteSpace(userName)) return null; _accounts.TryGetValue(userName.Trim(), out var a); return a; }

        // ---------------------------------------------------------------- tokens

        /// <summary>A new access/refresh pair; the body the token endpoints answer (TokenInfo).</summary>
        public object IssueTokens(Account a)
        {
            var access = new Token { Value = NewCode(40, "abcdefghijklmnopqrstuvwxyz0123456789"), Account = a, Expires = Now.AddSeconds(S.AccessTokenSeconds) };
            var refresh = new Token { Value = NewCode(48, "abcdefghijklmnopqrstuvwxyz0123456789"), Account = a, Expires = Now.AddSeconds(S.RefreshTokenSeconds), Refresh = true, Pair = access.Value };
            _tokens[access.Value] = access; _tokens[refresh.Value] = refresh;
            return new
            {
                access_token = access.Value, token_type = "bearer", expires_in = S.AccessTokenSeconds,
                refresh_token = refresh.Value, refresh_expires_in = S.RefreshTokenSeconds,
                userName = a.UserName, userId = a.Id, userClientId = "", displayName = a.DisplayName, email = a.Email, phone = a.Phone
            };
        }

        /// <summary>The account of a valid, unexpired access token ("Bearer " prefix optional).</summary>
        public Account ByAccessToken(string authorization)
        {
            if (string.IsNullOrWhiteSpace(authorization)) return null;
            var v = authorization.Trim();
            if (v.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) v = v.Substring(7).Trim();
            return _tokens.TryGetValue(v, out var t) && !t.Refresh && t.Expires > Now ? t.Account : null;
        }

        public static object Err(string error, string description) => new { error, error_description = description, Message = description };

        /// <summary>Password grant: (200, TokenInfo) or (401/400, error).</summary>
        public (int status, object body) PasswordGrant(string userName, string password)
        {
            var a = AccountByName(userName);
            if (a == null || !Verify(password, a.PasswordHash)) return (401, Err("invalid_grant", "Tên đăng nhập hoặc mật khẩu không đúng"));
            if (!a.Confirmed) return (400, Err("invalid_grant", "Tài khoản chưa xác thực email"));
            return (200, IssueTokens(a));
        }

        public (int status, object body) RefreshGrant(string refreshToken)
        {
            if (refreshToken == null || !_tokens.TryGetValue(refreshToken, out var t) || !t.Refresh || t.Expires <= Now)
                return (400, Err("invalid_grant", "Refresh token không còn hiệu lực"));
            _tokens.Remove(t.Value);
            return (200, IssueTokens(t.Account));
        }

        public void Logout(string refreshToken, string authorization)
        {
            if (refreshToken != null && _tokens.TryGetValue(refreshToken, out var t) && t.Refresh) { _tokens.Remove(t.Value); if (t.Pair != null) _tokens.Remove(t.Pair); }
            var a = ByAccessToken(authorization);
            if (a != null) foreach (var k in _tokens.Where(x => x.Value.Account == a).Select(x => x.Key).ToList()) _tokens.Remove(k);
        }

        // ---------------------------------------------------------------- one-time codes

        Otp NewOtpFor(string purpose, string target)
        {
            foreach (var o in _otps.Where(o => o.Purpose == purpose && o.Target == target)) o.Used = true;
            var otp = new Otp { Purpose = purpose, Target = target, Code = NewOtp(), Expires = Now.AddSeconds(S.OtpSeconds) };
            _otps.Add(otp);
            Console.WriteLine($"OTP {purpose} {target} {otp.Code}");
            return otp;
        }

        /// <summary>null when the code is right (and it is then used up), else the reason.</summary>
        string UseOtp(string purpose, string target, string code)
        {
            var otp = _otps.LastOrDefault(o => o.Purpose == purpose && o.Target == target && !o.Used);
            if (otp == null) return "Mã xác nhận không tồn tại, hãy lấy mã mới";
            if (otp.Expires <= Now) { otp.Used = true; return "Mã xác nhận đã hết hạn"; }
            if (otp.Code != code?.Trim()) { if (++otp.Attempts >= 5) otp.Used = true; return "Mã xác nhận không đúng"; }
            otp.Used = true;
            return null;
        }
        int OtpMinutes => Math.Max(1, S.OtpSeconds / 60);

        public static object ModelState(params string[] errors) => new { Message = "The request is invalid.", ModelState = new Dictionary<string, string[]> { [""] = errors } };

        /// <summary>Register: creates an unconfirmed account (or renews a pending one) and sends a 6-digit code.</summary>
        public (int status, object body) Register(JObject input)
        {
            string email = First(input, "Email", "UserName"), pwd = Str(input, "Password"), confirm = Str(input, "ConfirmPassword");
            var errors = new List<string>();
            if (!IsEmail(email)) errors.Add("Email không hợp lệ");
            if (string.IsNullOrEmpty(pwd) || pwd.Length < 6) errors.Add("Mật khẩu phải có ít nhất 6 ký tự");
            else if (confirm != null && confirm != pwd) errors.Add("Mật khẩu xác nhận không khớp");
            var a = IsEmail(email) ? AccountByName(email) : null;
            if (a != null && a.Confirmed) errors.Add("Email đã được đăng ký");
            if (errors.Count > 0) return (400, ModelState(errors.ToArray()));
            string name = First(input, "DisplayName", "HoTen", "FullName", "Name"), phone = First(input, "PhoneNumber", "Phone", "Mobile");
            if (a == null) a = CreateAccount(email, pwd, name, phone);
            else { a.PasswordHash = Hash(pwd); if (name != null) a.DisplayName = name; if (phone != null) a.Phone = phone; }
            NewOtpFor("register", a.UserName);
            return (200, new { userName = a.UserName, userId = a.Id, email = a.Email, displayName = a.DisplayName, phone = a.Phone, OTP_Time = OtpMinutes });
        }

        public object ConfirmEmail(JObject input)
        {
            var a = AccountByName(First(input, "Email", "UserName"));
            if (a == null) return new { Success = false, Msg = "Email chưa đăng ký" };
            if (a.Confirmed) return new { Success = false, Msg = "Email đã được xác thực" };
            var pwd = Str(input, "Password");
            if (!string.IsNullOrEmpty(pwd) && !Verify(pwd, a.PasswordHash)) return new { Success = false, Msg = "Mật khẩu không đúng" };
            var why = UseOtp("register", a.UserName, First(input, "OTP", "Code", "OTPCode", "VerifyCode"));
            if (why != null) return new { Success = false, Msg = why };
            a.Confirmed = true;
            return new { Success = true, Msg = "" };
        }

        public object ForgotPassword(JObject input)
        {
            var a = AccountByName(First(input, "Email", "UserName"));
            if (a == null) return new { Success = false, Msg = "Email chưa đăng ký", OTP_Time = 0 };
            if (!a.Confirmed) return new { Success = false, Msg = "Email chưa được xác thực", OTP_Time = 0 };
            NewOtpFor("reset", a.UserName);
            return new { Success = true, Msg = "", OTP_Time = OtpMinutes };
        }

        public object ResetPassword(JObject input)
        {
            var a = AccountByName(First(input, "Email", "UserName"));
            string pwd = First(input, "Password", "NewPassword"), confirm = Str(input, "ConfirmPassword");
            if (a == null) return new { Success = false, Msg = "Email chưa đăng ký" };
            if (string.IsNullOrEmpty(pwd) || pwd.Length < 6) return new { Success = false, Msg = "Mật khẩu phải có ít nhất 6 ký tự" };
            if (confirm != null && confirm != pwd) return new { Success = false, Msg = "Mật khẩu xác nhận không khớp" };
            var why = UseOtp("reset", a.UserName, First(input, "Code", "OTP", "OTPCode", "VerifyCode"));
            if (why != null) return new { Success = false, Msg = why };
            a.PasswordHash = Hash(pwd);
            foreach (var k in _tokens.Where(x => x.Value.Account == a).Select(x => x.Key).ToList()) _tokens.Remove(k);
            return new { Success = true, Msg = "" };
        }

        public (int status, object body) ChangePassword(Account a, JObject input)
        {
            string old = First(input, "OldPassword", "Password"), pwd = Str(input, "NewPassword"), confirm = Str(input, "ConfirmPassword");
            if (!Verify(old, a.PasswordHash)) return (400, Err("invalid_request", "Mật khẩu cũ không đúng"));
            if (string.IsNullOrEmpty(pwd) || pwd.Length < 6) return (400, Err("invalid_request", "Mật khẩu phải có ít nhất 6 ký tự"));
            if (confirm != null && confirm != pwd) return (400, Err("invalid_request", "Mật khẩu xác nhận không khớp"));
            a.PasswordHash = Hash(pwd);
            return (200, new { Success = true, Msg = "" });
        }

        // ---------------------------------------------------------------- external sign-in ("provider:id:email" is trusted as is)

        static (string provider, string id, string email)? External(string token)
        {
            var p = (token ?? "").Split(':');
            return p.Length >= 3 && p.All(x => x.Length > 0) ? (p[0], p[1], string.Join(":", p.Skip(2))) : null;
        }

        public (int status, object body) ObtainLocalToken(JObject input)
        {
            var ext = External(First(input, "externalAccessToken", "ExternalAccessToken", "access_token"));
            string provider = First(input, "provider", "Provider");
            if (ext == null || (provider != null && !string.Equals(provider, ext.Value.provider, StringComparison.OrdinalIgnoreCase)))
                return (400, Err("invalid_request", "Mã đăng nhập ngoài không hợp lệ"));
            var a = _accounts.Values.FirstOrDefault(x => string.Equals(x.ExternalProvider, ext.Value.provider, StringComparison.OrdinalIgnoreCase) && x.ExternalId == ext.Value.id);
            if (a == null) return (400, Err("invalid_request", "External user is not registered"));
            return (200, IssueTokens(a));
        }

        public (int status, object body) RegisterExternal(JObject input)
        {
            var ext = External(First(input, "ExternalAccessToken", "externalAccessToken"));
            string provider = First(input, "Provider", "provider");
            if (ext == null || (provider != null && !string.Equals(provider, ext.Value.provider, StringComparison.OrdinalIgnoreCase)))
                return (400, ModelState("Mã đăng nhập ngoài không hợp lệ"));
            if (_accounts.Values.Any(x => string.Equals(x.ExternalProvider, ext.Value.provider, StringComparison.OrdinalIgnoreCase) && x.ExternalId == ext.Value.id))
                return (400, ModelState("Tài khoản ngoài này đã được đăng ký"));
            string email = First(input, "Email", "UserName") ?? ext.Value.email;
            if (!IsEmail(email)) return (400, ModelState("Email không hợp lệ"));
            var a = AccountByName(email);
            if (a != null && a.ExternalProvider != null) return (400, ModelState("Email đã được đăng ký"));
            a ??= CreateAccount(email, null, First(input, "DisplayName", "HoTen", "Name"), First(input, "PhoneNumber", "Phone", "Mobile"));
            a.ExternalProvider = ext.Value.provider; a.ExternalId = ext.Value.id; a.Confirmed = true;
            return (200, IssueTokens(a));
        }

        // ---------------------------------------------------------------- the account's saved data

        void LinkBooking(Account a, Booking b)
        {
            b.Account = a;
            if (a.Bookings.Any(x => Str(x, "BookingCode") == b.Code)) return;
            a.Bookings.Add(JObject.FromObject(new { BookingCode = b.Code, Email = Str(b.Person, "Email"), Mobile = Str(b.Person, "Mobile"), DateCreated = b.Created }));
        }

        public object DataSync(Account a) => new
        {
            ListBooking = a.Bookings,
            ListCungChang = a.Routes,
            ListThongTinNguoiDiTau = a.Passengers,
            ListThongTinNguoiDatVe = a.Buyers,
            ListThongTinHoaDon = a.Invoices
        };

        public static readonly string[] PassengerFields = { "HoTen", "SoGiayTo", "PThuc" }, BuyerFields = { "HoTen", "SoGiayTo", "Email", "Mobile" }, InvoiceFields = { "CongTy", "MST", "DiaChi" };

        /// <summary>Id 0 inserts, Id &gt; 0 updates that record; the answer is UpdateDataByUserOutput.</summary>
        public object Upsert(List<JObject> list, JObject input, string[] fields, bool alwaysInsert = false)
        {
            long id = Num(input, "Id");
            JObject rec;
            if (id > 0 && !alwaysInsert)
            {
                rec = list.FirstOrDefault(x => (long)x["Id"] == id);
                if (rec == null) return new { Id = id, Successed = false };
            }
            else list.Add(rec = new JObject { ["Id"] = ++_nextRecord, ["CreatedDate"] = Now });
            foreach (var f in fields) rec[f] = input.GetValue(f, StringComparison.OrdinalIgnoreCase)?.DeepClone() ?? JValue.CreateNull();
            return new { Id = (long)rec["Id"], Successed = true };
        }

        public object Delete(List<JObject> list, JObject input)
        {
            long id = Num(input, "Id");
            int n = list.RemoveAll(x => (long)x["Id"] == id);
            return new { Id = id, Successed = n > 0 };
        }

        public object AddRoute(Account a, JObject input)
        {
            var from = StationByCode(Str(input, "MaGaDi")); var to = StationByCode(Str(input, "MaGaDen"));
            if (from == null || to == null || from == to) return new { Id = 0L, Successed = false };
            var rec = a.Routes.FirstOrDefault(x => (string)x["MaGaDi"] == from.MaGa && (string)x["MaGaDen"] == to.MaGa);
            if (rec == null) a.Routes.Add(rec = new JObject { ["Id"] = ++_nextRecord, ["MaGaDi"] = from.MaGa, ["MaGaDen"] = to.MaGa });
            rec["CreatedDate"] = Now;
            return new { Id = (long)rec["Id"], Successed = true };
        }

        public object DeleteBookingCode(Account a, JObject input)
        {
            var code = Str(input, "BookingCode");
            int n = a.Bookings.RemoveAll(x => string.Equals((string)x["BookingCode"], code, StringComparison.OrdinalIgnoreCase));
            return new { Id = 0L, Successed = n > 0 };
        }

        // ---------------------------------------------------------------- staff profile, devices, photos

        static readonly string[] ProfileFields = { "TenNV", "DiaChi", "DienThoai", "NgaySinh", "GioiTinh", "CMT", "NgayCapCMT", "SDTNguoiThan", "BiDanh", "Avarta", "LoaiGPLX", "NgayHetHanGPLX", "SoGiayPhepLX" };

        public int UpdateProfile(Account a, JObject input)
        {
            foreach (var f in ProfileFields)
            {
                var v = input.GetValue(f, StringComparison.OrdinalIgnoreCase);
                if (v != null) a.Profile[f] = v.DeepClone();
            }
            a.Profile["ModifiedDate"] = Now; a.Profile["ModifiedBy"] = a.Id;
            a.DisplayName = (string)a.Profile["TenNV"] ?? a.DisplayName;
            a.Phone = (string)a.Profile["DienThoai"];
            return 1;
        }

        public int RegisterDevice(Account a, JObject input, string kind)
        {
            var id = Str(input, "ThietBiID");
            if (string.IsNullOrWhiteSpace(id)) return 0;
            var rec = a.Devices.FirstOrDefault(x => (string)x["ThietBiID"] == id);
            if (rec == null) a.Devices.Add(rec = new JObject { ["Id"] = ++_nextRecord, ["ThietBiID"] = id });
            // A push token is what the push service delivers the account's messages to: written to the console.
            if (kind == "firebase") { rec["FireBaseToken"] = Str(input, "FireBaseToken"); Console.WriteLine($"PUSHTOKEN {a.UserName} {id} {rec["FireBaseToken"]}"); }
            else { rec["LoaiThietBi"] = Num(input, "LoaiThietBi"); rec["DangNhap"] = Now; a.Profile["ThietBiID"] = id; }
            return (int)(long)rec["Id"];
        }

        public int RemoveDevice(Account a, JObject input) => a.Devices.RemoveAll(x => (string)x["ThietBiID"] == Str(input, "ThietBiID"));

        public Account ByFileKey(string key) => string.IsNullOrEmpty(key) ? null : _accounts.Values.FirstOrDefault(a => (string)a.Profile["FileAPIKey"] == key);

        public string SaveFile(byte[] data, string contentType)
        {
            string ext = contentType switch { "image/png" => ".png", "image/gif" => ".gif", "image/webp" => ".webp", _ => ".jpg" };
            string name = NewCode(20, "abcdefghijkmnpqrstuvwxyz23456789") + ext;
            _files[name] = (data, contentType ?? "image/jpeg");
            return name;
        }

        public (byte[] data, string type)? GetFile(string name) => _files.TryGetValue(name, out var f) ? f : null;
    }
}
