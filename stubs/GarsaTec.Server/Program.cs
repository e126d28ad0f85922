// Stand-in for the app's servers (booking API, promotions, account and token servers, account data,
// staff/system API, payment gateway page and the TicketHub SignalR 2 hub): one in-memory ASP.NET Core
// program on 127.0.0.1 that serves every path the app's adapters call, from the data file data.json.
// Address: --urls, else GARSATEC_URLS, else http://127.0.0.1:5080. One-time codes are written to the
// console as "OTP <purpose> <target> <code>", a device's push token as "PUSHTOKEN <user> <device> <token>".
// Only POST /test/markPaid?bookingCode= marks a booking paid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using GarsaTec.Server.Data;
using GarsaTec.Server.Hub;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
var urls = builder.Configuration["urls"] ?? Environment.GetEnvironmentVariable("GARSATEC_URLS") ?? "http://127.0.0.1:5080";
builder.WebHost.UseUrls(urls);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var dataPath = builder.Configuration["data"] ?? Environment.GetEnvironmentVariable("GARSATEC_DATA") ?? Path.Combine(AppContext.BaseDirectory, "data.json");
var store = new Store(dataPath, builder.Configuration);
var app = builder.Build();
app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine("GarsaTec.Server listening on " + string.Join(", ", app.Urls)));

var jsonSettings = new JsonSerializerSettings { DateTimeZoneHandling = DateTimeZoneHandling.Local };
IResult Json(object o, int status = 200) => Results.Text(JsonConvert.SerializeObject(o, jsonSettings), "application/json; charset=utf-8", Encoding.UTF8, status);
IResult Ok1(object data) => Json(new { StatusCode = 0, Message = "OK", Data = data });
IResult Fail1(string message) => Json(new { StatusCode = 1, Message = message, Data = (object)null });
IResult Denied() => Json(new { Message = "Authorization has been denied for this request." }, 401);
string BaseUrl(HttpContext c) => $"{c.Request.Scheme}://{c.Request.Host}/";

// The caller of a call that needs a token: a valid access token, and the UserName header (when sent) naming its account.
Account Caller(HttpContext c)
{
    var a = store.ByAccessToken(c.Request.Headers.Authorization.ToString());
    var user = c.Request.Headers["UserName"].ToString();
    return a != null && (string.IsNullOrEmpty(user) || string.Equals(user, a.UserName, StringComparison.OrdinalIgnoreCase)) ? a : null;
}

// The input of a call: query string, then a form or JSON body on top (property names are matched ignoring case).
async Task<JObject> Input(HttpRequest r)
{
    var o = new JObject();
    foreach (var q in r.Query) o[q.Key] = q.Value.ToString();
    if (r.HasFormContentType)
    {
        var f = await r.ReadFormAsync();
        foreach (var kv in f) o[kv.Key] = kv.Value.ToString();
    }
    else
    {
        var body = await new StreamReader(r.Body, Encoding.UTF8).ReadToEndAsync();
        if (!string.IsNullOrWhiteSpace(body))
        {
            try { if (JToken.Parse(body) is JObject j) o.Merge(j); } catch (JsonException) { }
        }
    }
    return o;
}

DateTime? DateOf(JObject o, string name)
{
    var t = o.GetValue(name, StringComparison.OrdinalIgnoreCase);
    if (t == null || t.Type == JTokenType.Null) return null;
    if (t.Type == JTokenType.Date) return Store.Local((DateTime)t);
    var s = t.ToString();
    foreach (var c in new[] { System.Globalization.CultureInfo.InvariantCulture, new System.Globalization.CultureInfo("vi-VN") })
        if (DateTime.TryParse(s, c, System.Globalization.DateTimeStyles.AssumeLocal, out var d)) return Store.Local(d);
    return null;
}

// Every API path answers GET and POST alike; the handler runs under the store's lock.
void Api(string path, Func<JObject, HttpContext, IResult> handler)
    => app.MapMethods("/" + path, new[] { "GET", "POST" }, async (HttpContext c) =>
    {
        var input = await Input(c.Request);
        lock (store.Gate) return handler(input, c);
    });
// The same for calls that need a valid access token (401 otherwise).
void Authed(string path, Func<Account, JObject, HttpContext, IResult> handler)
    => Api(path, (i, c) => Caller(c) is Account a ? handler(a, i, c) : Denied());

// ============================================================== system: settings and catalogs (envelope)

Api("api/HeThong/GetSetting", (i, c) => Ok1(store.Setting()));
Api("api/HeThong/GetDanhMuc", (i, c) => Ok1(store.DanhMuc()));

// ============================================================== tokens (raw TokenInfo or {error, error_description})

IResult Grant(JObject i)
{
    var grant = Store.Str(i, "grant_type") ?? "password";
    var (status, body) = grant == "refresh_token" ? store.RefreshGrant(Store.Str(i, "refresh_token"))
        : grant == "password" ? store.PasswordGrant(Store.Str(i, "username") ?? Store.Str(i, "Email"), Store.Str(i, "password"))
        : (400, Store.Err("unsupported_grant_type", "grant_type không được hỗ trợ"));
    return Json(body, status);
}
Api("protocol/openid-connect/token", (i, c) => Grant(i));
Api("token", (i, c) => Grant(i));
Api("protocol/openid-connect/logout", (i, c) => { store.Logout(Store.Str(i, "refresh_token"), c.Request.Headers.Authorization.ToString()); return Json(new { }); });

// ============================================================== accounts (raw result, 4xx ResponeError / ModelStateError)

Api("api/Account/Register", (i, c) => { var (s, b) = store.Register(i); return Json(b, s); });
Api("api/Account/ConfirmEmailUseOTP", (i, c) => Json(store.ConfirmEmail(i)));
Api("api/Account/ForgotPasswordUseOTP", (i, c) => Json(store.ForgotPassword(i)));
Api("api/Account/ResetPasswordUseOTP", (i, c) => Json(store.ResetPassword(i)));
Authed("api/Account/ChangePassword4Mobile", (a, i, c) => { var (s, b) = store.ChangePassword(a, i); return Json(b, s); });
Api("api/Account/ObtainLocalAccessToken", (i, c) => { var (s, b) = store.ObtainLocalToken(i); return Json(b, s); });
Api("api/Account/RegisterExternal", (i, c) => { var (s, b) = store.RegisterExternal(i); return Json(b, s); });

// ============================================================== the account's saved data (envelope, token + UserName)

Authed("api/TaiKhoan/GetDataSyncByTaiKhoanID", (a, i, c) => Ok1(store.DataSync(a)));
Authed("api/TaiKhoan/AddCungChangByTaiKhoanID", (a, i, c) => Ok1(store.AddRoute(a, i)));
Authed("api/TaiKhoan/UpdateThongTinNguoiDiTauByTaiKhoanID", (a, i, c) => Ok1(store.Upsert(a.Passengers, i, Store.PassengerFields)));
Authed("api/TaiKhoan/DeleteThongTinNguoiDiTauByTaiKhoanID", (a, i, c) => Ok1(store.Delete(a.Passengers, i)));
Authed("api/TaiKhoan/UpdateThongTinNguoiDatVeByTaiKhoanID", (a, i, c) => Ok1(store.Upsert(a.Buyers, i, Store.BuyerFields)));
Authed("api/TaiKhoan/DeleteThongTinNguoiDatVeByTaiKhoanID", (a, i, c) => Ok1(store.Delete(a.Buyers, i)));
Authed("api/TaiKhoan/UpdateThongTinHoaDonByTaiKhoanID", (a, i, c) => Ok1(store.Upsert(a.Invoices, i, Store.InvoiceFields)));
Authed("api/TaiKhoan/AddThongTinHoaDonByTaiKhoanID", (a, i, c) => Ok1(store.Upsert(a.Invoices, i, Store.InvoiceFields, alwaysInsert: true)));
Authed("api/TaiKhoan/DeleteThongTinHoaDonByTaiKhoanID", (a, i, c) => Ok1(store.Delete(a.Invoices, i)));
Authed("api/TaiKhoan/DeleteBookingCodeByTaiKhoanID", (a, i, c) => Ok1(store.DeleteBookingCode(a, i)));

// ============================================================== staff profile and devices (raw result, token)

Authed("api/NhanVien/GetNhanVienByUserName", (a, i, c) =>
    string.IsNullOrEmpty(Store.Str(i, "UserName")) || string.Equals(Store.Str(i, "UserName"), a.UserName, StringComparison.OrdinalIgnoreCase)
        ? Json(a.Profile) : Json(new { Message = "Không được xem hồ sơ của tài khoản khác" }, 403));
Authed("api/NhanVien/CapNhatThongTinNhanVien", (a, i, c) => Json(store.UpdateProfile(a, i)));
Authed("api/NhanVien/DangKyThietBiDangNhap", (a, i, c) => Json(store.RegisterDevice(a, i, "login")));
Authed("api/NhanVien/DangKyThietBiFireBase", (a, i, c) => Json(store.RegisterDevice(a, i, "firebase")));
Authed("api/NhanVien/XoaDangKyThietBiDangNhap", (a, i, c) => Json(store.RemoveDevice(a, i)));

// Photo upload: multipart (any file field) or the raw image as the body; maCT and fileApiKey as fields,
// query or headers. Answers the envelope with Data = the photo's URL.
app.MapPost("/api/File/UploadImage", async (HttpContext c) =>
{
    byte[] data; string type; string key, maCT;
    if (c.Request.HasFormContentType)
    {
        var f = await c.Request.ReadFormAsync();
        var file = f.Files.FirstOrDefault();
        if (file == null) return Fail1("Không có ảnh");
        using var ms = new MemoryStream(); await file.CopyToAsync(ms); data = ms.ToArray(); type = file.ContentType;
        key = f["fileApiKey"].FirstOrDefault(); maCT = f["maCT"].FirstOrDefault();
    }
    else
    {
        using var ms = new MemoryStream(); await c.Request.Body.CopyToAsync(ms); data = ms.ToArray(); type = c.Request.ContentType;
        key = null; maCT = null;
    }
    key ??= c.Request.Query["fileApiKey"].FirstOrDefault() ?? c.Request.Headers["FileAPIKey"].FirstOrDefault();
    maCT ??= c.Request.Query["maCT"].FirstOrDefault() ?? c.Request.Headers["MaCT"].FirstOrDefault();
    lock (store.Gate)
    {
        var a = store.ByFileKey(key);
        if (a == null || (!string.IsNullOrEmpty(maCT) && maCT != (string)a.Profile["MaCT"])) return Denied();
        if (data.Length == 0 || data.Length > 5 * 1024 * 1024) return Fail1("Ảnh rỗng hoặc quá 5 MB");
        return Ok1(BaseUrl(c) + "files/" + store.SaveFile(data, type));
    }
});
app.MapGet("/files/{name}", (string name) => { lock (store.Gate) return store.GetFile(name) is { } f ? Results.Bytes(f.data, f.type) : Results.NotFound(); });

// ============================================================== trains, coaches, seats, holds (envelope)

Api("api/GarsaTec/GetDSTau", (i, c) =>
{
    var date = DateOf(i, "NgayDi");
    if (date == null) return Fail1("Thiếu ngày đi");
    var (offers, error) = store.Search(Store.Str(i, "MaGaDi"), Store.Str(i, "MaGaDen"), date.Value);
    if (error != null) return Fail1(error);
    var session = store.SessionFor(Store.Str(i, "BookingCode"));
    return Ok1(new { BookingCode = session.Code, ListTau = offers.Select(store.TrainJson).ToList() });
});
Api("api/GarsaTec/GetBangGiaVeByTauId", (i, c) => store.OfferById((int)Store.Num(i, "DMTauId")) is Offer o ? Ok1(store.FareTable(o)) : Fail1("Không tìm thấy tàu"));
Api("api/GarsaTec/TimKiemChoByToaXe", (i, c) =>
{
    var loaiCho = Store.Arr(i, "LoaiCho").Select(x => x.ToString()).ToArray();
    var (data, error) = store.Seats((int)Store.Num(i, "DMTauId"), (int)Store.Num(i, "DMToaVLId"), loaiCho, Store.Str(i, "BookingCode"));
    return error == null ? Ok1(data) : Fail1(error);
});
Api("api/GarsaTec/XinVe", (i, c) =>
{
    var (status, duration, message) = store.Hold(Store.Str(i, "BookingCode"), (int)Store.Num(i, "DMTauId"), Store.Num(i, "TicketId"),
        (int)Store.Num(i, "DMToaVLId"), (int)Store.Num(i, "DMChoVLId"), Store.Num(i, "ChieuDi") == 1);
    return Ok1(new { Status = status, Duration = duration, Message = message });
});
Api("api/GarsaTec/NhaVe", (i, c) => Ok1(new { Status = store.Release(Store.Str(i, "BookingCode"), Store.Num(i, "TicketId"), (int)Store.Num(i, "DMToaVLId"), (int)Store.Num(i, "DMChoVLId")) }));
Api("api/GarsaTec/NhaVeList", (i, c) => Ok1(new
{
    Result = Store.Arr(i, "ListVe").OfType<JObject>().Select(v => new
    {
        TicketId = Store.Num(v, "TicketId"),
        Status = store.Release(Store.Str(v, "BookingCode"), Store.Num(v, "TicketId"), (int)Store.Num(v, "DMToaVLId"), (int)Store.Num(v, "DMChoVLId"))
    }).ToList()
}));

// ============================================================== checkout: promotions, bookings, payment state (envelope)

Api("giave/KhuyenMai/GetKhuyenMaiOnly", (i, c) => Ok1(store.Promotions(i)));
Api("api/GarsaTec/SaveBookings", (i, c) => Ok1(store.SaveBooking(i, Caller(c), BaseUrl(c))));
Api("api/GarsaTec/UpdatePaymentMethod", (i, c) => Ok1(store.UpdatePaymentMethod(i, BaseUrl(c))));
Api("api/GarsaTec/GetBookingStatus", (i, c) => store.BookingByCode(Store.Str(i, "BookingCode")) is Booking b ? Ok1(store.Status(b, Store.Num(i, "PaymentId"))) : Fail1("Không tìm thấy mã đặt chỗ"));
Api("api/GarsaTec/CheckAdultTicket", (i, c) => Ok1(store.CheckAdult(i)));
Api("api/GarsaTec/GetBookingInfos", (i, c) =>
    store.FindBooking(Store.Str(i, "bookingCode"), Store.Str(i, "email"), Store.Str(i, "mobile")) is Booking b ? Ok1(store.BookingInfos(b, BaseUrl(c))) : Fail1("Không tìm thấy đặt chỗ"));

// The gateway page: the stand-in answers unpaid, so it goes to the failure address unless the booking was marked paid.
app.MapGet("/payment/gateway", (HttpContext c) =>
{
    string code = c.Request.Query["bookingCode"];
    bool paid;
    lock (store.Gate) paid = store.BookingByCode(code) is Booking b && b.Paid && b.PaymentId.ToString() == c.Request.Query["paymentId"];
    return Results.Redirect(BaseUrl(c) + (paid ? "thanhtoan/thongtingiaodich" : "loigiaodich") + c.Request.QueryString);
});
app.MapGet("/thanhtoan/thongtingiaodich", () => Results.Content("<html><body><h1>Giao dịch thành công</h1></body></html>", "text/html; charset=utf-8"));
app.MapGet("/loigiaodich", () => Results.Content("<html><body><h1>Giao dịch không thành công</h1></body></html>", "text/html; charset=utf-8"));
// Test-only: a test's own call stands in for the gateway's "paid" notice.
app.MapPost("/test/markPaid", (HttpContext c) =>
{
    string code = c.Request.Query["bookingCode"];
    lock (store.Gate)
        return store.MarkPaid(code) ? Ok1(store.Status(store.BookingByCode(code))) : Fail1("Không tìm thấy đặt chỗ còn hạn thanh toán");
});

// ============================================================== my tickets: PDFs and online returns

app.MapGet("/ve/{code}/{file}", (string code, string file, HttpContext c) =>
{
    lock (store.Gate)
    {
        var t = long.TryParse(Path.GetFileNameWithoutExtension(file), out var id) ? store.TicketById(code, id) : null;
        if (t == null || !t.Booking.Paid || t.PdfKey != c.Request.Query["key"]) return Results.NotFound();
        return Results.File(Pdf.Ticket(t, store.PassengerType(t.MaPT)?.TenPT), "application/pdf", $"{t.TicketId}.pdf");
    }
});
Api("api/TraVeOnline/GetVeTraOnline", (i, c) =>
    store.FindBooking(Store.Str(i, "bookingCode"), Store.Str(i, "email"), Store.Str(i, "mobile")) is Booking b ? Ok1(store.VeTraOnline(b)) : Fail1("Không tìm thấy đặt chỗ"));
Api("api/TraVeOnline/NewRequestTraVe", (i, c) => Ok1(store.NewReturnRequest(i)));
Api("api/TraVeOnline/ConfirmRequestTraVe", (i, c) => Ok1(store.ConfirmReturn(i)));

// ============================================================== the TicketHub SignalR 2 hub

var hub = new TicketHub(store);
hub.Map(app, "/signalr");
hub.Map(app, "/wss/signalr");

app.Run();
