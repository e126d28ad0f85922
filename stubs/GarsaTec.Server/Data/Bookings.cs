// Stand-in for the app's servers: promotions, bookings with their totals, payment state, ticket
// look-ups and online ticket returns (fee by hours before departure, one-time code on the console).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace GarsaTec.Server.Data
{
    public partial class Store
    {
        readonly Dictionary<string, Booking> _bookings = new Dictionary<string, Booking>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, ReturnRequest> _returns = new Dictionary<string, ReturnRequest>();
        readonly byte[] _signKey = RandomNumberGenerator.GetBytes(32);
        long _nextPayment = 7000000;
        int _nextReturnNo = 500;

        public static string Str(JObject o, string name) => o?.GetValue(name, StringComparison.OrdinalIgnoreCase)?.Type is JTokenType.Null or null ? null : o.GetValue(name, StringComparison.OrdinalIgnoreCase).ToString();
        public static long Num(JObject o, string name) { var s = Str(o, name); return long.TryParse(s, out var n) ? n : (double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d) ? (long)d : 0); }
        public static bool Flag(JObject o, string name) => bool.TryParse(Str(o, name), out var b) && b;
        public static JArray Arr(JObject o, string name) => o?.GetValue(name, StringComparison.OrdinalIgnoreCase) as JArray ?? new JArray();
        public static JObject Obj(JObject o, string name) => o?.GetValue(name, StringComparison.OrdinalIgnoreCase) as JObject;

        // ---------------------------------------------------------------- money

        public int DiscountByPassenger(int giaVe, int maPT)
        {
            var pt = PassengerType(maPT);
            return pt == null ? 0 : (int)Math.Round(giaVe * (1.0 - pt.TyLe / 100.0) - 0.0001);
        }

        /// <summary>The promotions that apply to one ticket; pairedTicket tells whether the ticket is one leg of a round trip in the same request.</summary>
        IEnumerable<Promotion> PromotionsFor(Offer o, Seat s, int maPT, bool paired)
            => Data.Promotions.Where(p =>
                (!p.RoundTrip || paired)
                && (p.MinDaysAhead <= 0 || (o.Depart.Date - Now.Date).TotalDays >= p.MinDaysAhead)
                && (p.MacTau == null || p.MacTau.Contains(o.Run.Train.MacTau))
                && (p.LoaiCho == null || p.LoaiCho.Contains(s.Type.MaLoaiCho))
                && (p.MaPT == null || p.MaPT.Contains(maPT)));

        static int PromotionAmount(Promotion p, int basePrice)
            => Math.Min(basePrice, p.LoaiDC == 1 ? (int)Math.Round(basePrice * p.GiaTriDC / 100.0 - 0.0001) : (int)p.GiaTriDC);

        string Sign(long ticketId, int maPT, int giaVe, int pt, int tg, int bh, int tien, string details)
        {
            using var h = new HMACSHA256(_signKey);
            return Convert.ToHexString(h.ComputeHash(Encoding.UTF8.GetBytes($"{ticketId}|{maPT}|{giaVe}|{pt}|{tg}|{bh}|{tien}|{details}"))).Substring(0, 32);
        }

        /// <summary>GetKhuyenMaiOnly: for each request line (TicketID), one entry per applicable promotion.</summary>
        public object Promotions(JObject input)
        {
            var lines = Arr(input, "ListInputKhuyenMaiVeDetail").OfType<JObject>().ToList();
            var ids = new HashSet<long>(lines.Select(l => Num(l, "TicketID")));
            var result = new List<object>();
            foreach (var line in lines)
            {
                long tid = Num(line, "TicketID");
                var seat = SeatByTicket(tid);
                if (seat == null) continue;
                var offer = seat.HoldOffer ?? seat.SoldTo?.Offer ?? OfferById((int)Num(line, "DMTauId"));
                if (offer == null) continue;
                int maPT = (int)Num(line, "MaPT"); if (PassengerType(maPT) == null) maPT = 1;
                long refId = Num(line, "RefTicketID");
                int giaVe = Fare(offer, seat.Type), pt = DiscountByPassenger(giaVe, maPT), bh = BaoHiem;
                foreach (var p in PromotionsFor(offer, seat, maPT, refId != 0 && ids.Contains(refId)))
                {
                    int tg = PromotionAmount(p, giaVe - pt), tien = giaVe - pt - tg + bh;
                    result.Add(new
                    {
                        Id = "", TicketID = tid, p.TenKhuyenMai, IsSelected = false,
                        CalcKhuyenMai = new { GiamGiaTG = tg, GiamGiaPT = pt, BaoHiem = bh, TienThu = tien, Signature = Sign(tid, maPT, giaVe, pt, tg, bh, tien, p.DetailID.ToString()) },
                        ListKhuyenMaiIDApDung = new[] { new { p.MasterID, p.DetailID, p.GiaTriDC, p.LoaiDC, SoTienGiam = tg } }
                    });
                }
            }
            return new { CalcListKhuyenMai = result };
        }

        // ---------------------------------------------------------------- bookings

        static object Fail(string msg) => new { Status = 0, ErrorMsg = msg };

        public bool IsGateway(string congTT) => S.ListCongTT.Any(g => g.MaCongTT == congTT && g.MaCongTT != "Partner");
        static bool IsPayLater(string congTT) => string.Equals(congTT, "PayLater", StringComparison.OrdinalIgnoreCase);

        /// <summary>SaveBookings: the held seats of BookingPerson.BookingCode become a booking; totals are recomputed.</summary>
        public object SaveBooking(JObject input, Account caller, string baseUrl)
        {
            var person = Obj(input, "BookingPerson");
            var me = SessionByCode(Str(person, "BookingCode"));
            if (me == null) return Fail("Mã đặt chỗ không hợp lệ");
            if (me.Booking != null) return Fail("Mã đặt chỗ này đã được lưu");
            if (string.IsNullOrWhiteSpace(Str(person, "HoTen"))) return Fail("Thiếu họ tên người mua vé");
            if (string.IsNullOrWhiteSpace(Str(person, "Email")) && string.IsNullOrWhiteSpace(Str(person, "Mobile"))) return Fail("Thiếu email hoặc số điện thoại người mua vé");
            string congTT = Str(input, "CongTT");
            if (!IsGateway(congTT)) return Fail("Phương thức thanh toán không hợp lệ");
            var lines = Arr(input, "HanhKhachs").OfType<JObject>().ToList();
            if (lines.Count == 0) return Fail("Chưa có vé nào");
            var ids = new HashSet<long>(lines.Select(l => Num(l, "TicketId")));
            if (ids.Count != lines.Count) return Fail("Một vé xuất hiện hai lần");
            var booking = new Booking { Code = me.Code, Person = person, CongTT = congTT, CardScheme = Str(input, "CardScheme"), Locale = Str(input, "Locale"), Created = Now };
            foreach (var l in lines)
            {
                long tid = Num(l, "TicketId");
                var seat = SeatByTicket(tid);
                if (seat == null || seat.SoldTo != null || seat.HeldBy != me || seat.HoldUntil <= Now) return Fail($"Vé {tid} không còn được giữ, hãy chọn lại chỗ");
                string hoTen = Str(l, "HoTen")?.Trim();
                if (string.IsNullOrEmpty(hoTen)) return Fail($"Thiếu họ tên hành khách của vé {tid}");
                int maPT = (int)Num(l, "MaPT");
                if (PassengerType(maPT) == null) return Fail($"Đối tượng hành khách của vé {tid} không hợp lệ");
                var offer = seat.HoldOffer;
                int giaVe = Fare(offer, seat.Type), pt = DiscountByPassenger(giaVe, maPT), bh = BaoHiem, tg = 0;
                if (Num(l, "GiaVe") != giaVe) return Fail($"Giá vé {tid} đã thay đổi, hãy chọn lại chỗ");
                long refId = Num(l, "RefTicketID");
                var applicable = PromotionsFor(offer, seat, maPT, refId != 0 && ids.Contains(refId)).ToList();
                var km = Arr(l, "ListKhuyenMai").OfType<JObject>().ToList();
                foreach (var k in km)
                {
                    var p = applicable.FirstOrDefault(x => x.DetailID == Num(k, "DetailID") && x.MasterID == Num(k, "MasterID"));
                    if (p == null) return Fail($"Khuyến mại không áp dụng cho vé {tid}");
                    tg += PromotionAmount(p, giaVe - pt - tg);
                }
                int tien = giaVe - pt - tg + bh;
                if (Num(l, "TienThu") != tien || Num(l, "GiamGiaTG") != tg || Num(l, "GiamGiaPT") != pt)
                    return Fail($"Số tiền vé {tid} không đúng");
                var sig = Str(l, "Signature");
                if (!string.IsNullOrEmpty(sig) && sig != Sign(tid, maPT, giaVe, pt, tg, bh, tien, string.Join(",", km.Select(k => Num(k, "DetailID")))))
                    return Fail($"Chữ ký khuyến mại của vé {tid} không đúng");
                booking.Tickets.Add(new Ticket
                {
                    TicketId = tid, Seat = seat, Offer = offer, Booking = booking, HoTen = hoTen, SoGiayTo = Str(l, "SoGiayTo")?.Trim(), MaPT = maPT,
                    GiaVe = giaVe, GiamGiaPT = pt, GiamGiaTG = tg, BaoHiem = bh, TienThu = tien, IsVeChieuVe = seat.HoldIsReturn,
                    RefTicketID = refId, PdfKey = NewCode(16, "abcdefghijkmnpqrstuvwxyz23456789"), KhuyenMai = new JArray(km)
                });
            }
            var firstDeparture = booking.Tickets.Min(t => t.Offer.Depart);
            if (IsPayLater(congTT) && firstDeparture <= Now.AddHours(S.BOOK_TS)) return Fail($"Chỉ được trả sau khi tàu chạy sau hơn {S.BOOK_TS} giờ nữa");
            booking.Deadline = IsPayLater(congTT) ? Now.AddHours(S.LOCK_TS) : Now.AddMinutes(S.PaymentMinutes);
            if (booking.Deadline > firstDeparture) booking.Deadline = firstDeparture;
            booking.PaymentId = ++_nextPayment;
            foreach (var t in booking.Tickets)
            {
                t.Seat.SoldTo = t; t.Seat.HeldBy = null; t.Seat.HoldOffer = null;
                PushSeat(t.Seat, 1, 0);
            }
            me.Booking = booking;
            _bookings[booking.Code] = booking;
            var acc = caller ?? AccountByName(Str(person, "UserName"));
            if (acc != null) LinkBooking(acc, booking);
            return new { Status = 1, ErrorMsg = "", RedirectUrl = PaymentUrl(booking, baseUrl), booking.PaymentId };
        }

        string PaymentUrl(Booking b, string baseUrl) => IsPayLater(b.CongTT) ? ""
            : $"{baseUrl}payment/gateway?bookingCode={b.Code}&paymentId={b.PaymentId}&congTT={b.CongTT}&cardScheme={b.CardScheme}&locale={b.Locale}";

        public Booking BookingByCode(string code) { if (string.IsNullOrEmpty(code)) return null; _bookings.TryGetValue(code, out var b); return b; }

        /// <summary>Finds a booking by code when the e-mail or the mobile given matches the buyer's.</summary>
        public Booking FindBooking(string code, string email, string mobile)
        {
            var b = BookingByCode(code?.Trim());
            if (b == null) return null;
            bool Same(string a, string c) => !string.IsNullOrWhiteSpace(a) && string.Equals(a.Trim(), c?.Trim(), StringComparison.OrdinalIgnoreCase);
            return Same(email, Str(b.Person, "Email")) || Same(mobile, Str(b.Person, "Mobile")) ? b : null;
        }

        void ExpireBookings(DateTime now)
        {
            foreach (var b in _bookings.Values.Where(b => !b.Paid && !b.Expired && b.Deadline <= now))
            {
                b.Expired = true;
                foreach (var t in b.Tickets.Where(t => t.Status == 1))
                {
                    t.Status = 3;
                    if (t.Seat.SoldTo == t) { t.Seat.SoldTo = null; PushSeat(t.Seat, 3, 0); }
                }
            }
        }

        public object UpdatePaymentMethod(JObject input, string baseUrl)
        {
            var b = BookingByCode(Str(input, "BookingCode"));
            if (b == null) return Fail("Không tìm thấy mã đặt chỗ");
            if (b.Paid) return Fail("Đặt chỗ đã được thanh toán");
            if (b.Expired || b.Deadline <= Now) return Fail("Đặt chỗ đã hết hạn thanh toán");
            string congTT = Str(input, "CongTT");
            if (!IsGateway(congTT)) return Fail("Phương thức thanh toán không hợp lệ");
            var firstDeparture = b.Tickets.Min(t => t.Offer.Depart);
            if (IsPayLater(congTT))
            {
                if (firstDeparture <= Now.AddHours(S.BOOK_TS)) return Fail($"Chỉ được trả sau khi tàu chạy sau hơn {S.BOOK_TS} giờ nữa");
                if (!IsPayLater(b.CongTT)) b.Deadline = new[] { Now.AddHours(S.LOCK_TS), firstDeparture }.Min();
            }
            b.CongTT = congTT; b.CardScheme = Str(input, "CardScheme"); b.Locale = Str(input, "Locale");
            b.PaymentId = ++_nextPayment;
            return new { Status = 1, ErrorMsg = "", b.PaymentId, RedirectUrl = PaymentUrl(b, baseUrl) };
        }

        /// <summary>The state of the booking's payment; given a payment id, paid only when that payment is the booking's.</summary>
        public object Status(Booking b, long? paymentId = null) => new
        {
            BookingCode = b.Code, b.PaymentId, PaymentStatus = b.Paid && (paymentId ?? b.PaymentId) == b.PaymentId ? 1 : 0, b.CongTT,
            ThoiHanThanhToan = b.Deadline, NgayThanhToan = b.PaidAt, HetHan = b.Expired
        };

        /// <summary>Marks a booking paid (the test's stand-in for the payment gateway's notice); tickets become issued (5).</summary>
        public bool MarkPaid(string code)
        {
            ExpireBookings(Now);
            var b = BookingByCode(code);
            if (b == null || b.Expired) return false;
            if (!b.Paid)
            {
                b.Paid = true; b.PaidAt = Now;
                foreach (var t in b.Tickets.Where(t => t.Status == 1)) t.Status = 5;
            }
            return true;
        }

        public object PersonJson(Booking b) => new
        {
            BookingCode = b.Code, HoTen = Str(b.Person, "HoTen"), SoGiayTo = Str(b.Person, "SoGiayTo"), Email = Str(b.Person, "Email"), Mobile = Str(b.Person, "Mobile"),
            CongTy = Str(b.Person, "CongTy"), MST = Str(b.Person, "MST"), DiaChi = Str(b.Person, "DiaChi"), NguoiMua = Str(b.Person, "NguoiMua")
        };

        public string PdfUrl(Ticket t, string baseUrl) => t.Status == 5 || t.Status == 14 ? $"{baseUrl}ve/{t.Booking.Code}/{t.TicketId}.pdf?key={t.PdfKey}" : "";

        object TicketJson(Ticket t, string baseUrl)
        {
            var o = t.Offer; var pt = PassengerType(t.MaPT);
            return new
            {
                t.TicketId, BookingCode = t.Booking.Code, t.Booking.PaymentId, PDFUrl = PdfUrl(t, baseUrl), t.Status, o.Run.Train.MaCT,
                o.Run.Train.MacTau, NgayXP = o.Run.Origin, NgayDi = o.Depart, NgayDen = o.Arrive, NgayBan = t.Booking.Created,
                NgayThanhToan = t.Booking.Paid ? t.Booking.PaidAt : t.Booking.Deadline,
                GioDi = o.Depart.ToString("HH:mm"), GioDen = o.Arrive.ToString("HH:mm"),
                MaGaDi = o.GaDi.MaGa, MaGaDen = o.GaDen.MaGa, TenGaDi = o.GaDi.TenGa, TenGaDen = o.GaDen.TenGa,
                t.HoTen, GiayTo = t.SoGiayTo, t.MaPT, DoiTuongText = pt?.TenPTOnline,
                ToaSo = t.Seat.Coach.ToaNo, t.Seat.ChoSo, t.Seat.Coach.Type.ToaXe, LoaiCho = t.Seat.Type.MaLoaiCho, TenLoaiChoText = t.Seat.Type.DienGiai,
                t.GiaVe, t.GiamGiaPT, t.GiamGiaTG, t.BaoHiem, t.TienThu, t.IsVeChieuVe
            };
        }

        /// <summary>GetBookingInfos: the buyer and every ticket (outbound leg first, returned ones included).</summary>
        public object BookingInfos(Booking b, string baseUrl) => new
        {
            BookingPerson = PersonJson(b),
            BookingInfos = b.Tickets.OrderBy(t => t.IsVeChieuVe).ThenBy(t => t.Offer.Depart).Select(t => TicketJson(t, baseUrl)).ToList()
        };

        public Ticket TicketById(string bookingCode, long ticketId) => BookingByCode(bookingCode)?.Tickets.FirstOrDefault(t => t.TicketId == ticketId);

        /// <summary>CheckAdultTicket: an issued, non-child ticket on the same train run as every child. Status 0 = OK.</summary>
        public object CheckAdult(JObject input)
        {
            string Check(JArray children, long adultId, string leg)
            {
                if (children.Count == 0) return null;
                var adult = _bookings.Values.SelectMany(b => b.Tickets).FirstOrDefault(t => t.TicketId == adultId && t.Status == 5);
                if (adult == null) return $"Mã vé người lớn {leg}không tồn tại hoặc chưa thanh toán";
                if (adult.MaPT == 2 || adult.MaPT == 7) return $"Vé {adultId} không phải vé người lớn";
                foreach (var c in children.OfType<JObject>())
                {
                    long run = Num(c, "DMTauVLId");
                    if (run == 0) run = OfferById((int)Num(c, "DMTauId"))?.Run.Id ?? 0;
                    if (run != adult.Seat.Coach.Run.Id) return $"Vé người lớn {adultId} không cùng chuyến tàu với trẻ em";
                }
                return null;
            }
            var err = Check(Arr(input, "Children"), Num(input, "AdultTicketID"), "")
                      ?? Check(Arr(input, "ReturnChildren"), Num(input, "ReturnAdultTicketID"), "chiều về ");
            return err == null ? new { Status = 0, ErrMsg = "" } : new { Status = 1, ErrMsg = err };
        }

        // ---------------------------------------------------------------- returns

        /// <summary>Fee for returning a ticket now; null when it can no longer be returned online.</summary>
        (int fee, string maLP, string message)? ReturnFee(Ticket t)
        {
            double hours = (t.Offer.Depart - Now).TotalHours;
            var rule = Data.ReturnFees.OrderByDescending(r => r.MinHours).FirstOrDefault(r => hours >= r.MinHours);
            if (rule == null) return null;
            int fee = Math.Min(t.TienThu, Math.Max(rule.MinFee, (int)Math.Round(t.TienThu * rule.Percent / 100.0)));
            return (fee, rule.MaLP, $"Trả trước giờ tàu chạy từ {rule.MinHours} giờ: lệ phí {rule.Percent}%");
        }

        string NotReturnable(Ticket t)
            => t.Status == 14 ? "Vé đã được trả"
             : t.Status != 5 ? "Vé chưa thanh toán"
             : ReturnFee(t) == null ? "Đã quá thời hạn trả vé trực tuyến" : null;

        public object VeTraOnline(Booking b)
        {
            var list = b.Tickets.OrderBy(t => t.IsVeChieuVe).ThenBy(t => t.Offer.Depart).Select(t =>
            {
                var why = NotReturnable(t); var f = why == null ? ReturnFee(t) : null; var o = t.Offer;
                return new
                {
                    TicketID = t.TicketId, BookingCode = b.Code, o.Run.Train.MacTau, TenGaDi = o.GaDi.TenGa, TenGaDen = o.GaDen.TenGa,
                    GioDi = o.Depart.ToString("HH:mm"), GioDen = o.Arrive.ToString("HH:mm"), NgayDi = o.Depart, NgayDen = o.Arrive, NgayXP = o.Run.Origin, NgayBan = b.Created,
                    TenKH = t.HoTen, CMND = t.SoGiayTo, t.MaPT, DoiTuongText = PassengerType(t.MaPT)?.TenPTOnline,
                    ToaSo = t.Seat.Coach.ToaNo, t.Seat.ChoSo, LoaiCho = t.Seat.Type.MaLoaiCho, TenLoaiChoText = t.Seat.Type.DienGiai,
                    t.GiaVe, t.TienThu, t.Status, IsShowCheckTraVe = why == null,
                    LePhi = f?.fee ?? 0, MaLP = f?.maLP, TienTra = f == null ? 0 : t.TienThu - f.Value.fee,
                    Message = why ?? f?.message, MaCV = ""
                };
            }).ToList();
            bool ok = b.Paid && list.Any(v => v.IsShowCheckTraVe) && !string.IsNullOrWhiteSpace(Str(b.Person, "Email"));
            return new
            {
                VeTraOnline = new { Status = ok ? 1 : 0, Message = ok ? "" : !b.Paid ? "Đặt chỗ chưa thanh toán" : list.Any(v => v.IsShowCheckTraVe) ? "Đặt chỗ không có email để nhận mã xác nhận" : "Không còn vé nào trả được trực tuyến" },
                OTPType = 1,
                BookingPerson = PersonJson(b),
                VeBan = list
            };
        }

        /// <summary>NewRequestTraVe: checks the chosen tickets, recomputes fees, sends a one-time code to the buyer's e-mail.</summary>
        public object NewReturnRequest(JObject input)
        {
            object No(string m) => new { Status = 0, Message = m };
            var b = FindBooking(Str(input, "BookingCode"), Str(input, "Email"), Str(input, "Mobile"));
            if (b == null) return No("Không tìm thấy đặt chỗ");
            string email = Str(b.Person, "Email");
            if (string.IsNullOrWhiteSpace(email)) return No("Đặt chỗ không có email để nhận mã xác nhận");
            var chosen = Arr(input, "ListTicketChonTra").OfType<JObject>().Select(x => Num(x, "TicketID")).Distinct().ToList();
            if (chosen.Count == 0) return No("Chưa chọn vé cần trả");
            var lines = new List<ReturnLine>();
            foreach (var id in chosen)
            {
                var t = b.Tickets.FirstOrDefault(x => x.TicketId == id);
                if (t == null) return No($"Vé {id} không thuộc đặt chỗ này");
                var why = NotReturnable(t);
                if (why != null) return No($"Vé {id}: {why}");
                var f = ReturnFee(t).Value;
                lines.Add(new ReturnLine { Ticket = t, LePhi = f.fee, MaLP = f.maLP, TienTra = t.TienThu - f.fee });
            }
            foreach (var old in _returns.Values.Where(r => r.Booking == b && !r.Used)) old.Used = true;
            var req = new ReturnRequest { Guid = Guid.NewGuid().ToString("N"), Code = NewOtp(), Booking = b, Lines = lines, Expires = Now.AddSeconds(S.ReturnRequestSeconds) };
            _returns[req.Guid] = req;
            Console.WriteLine($"OTP return {b.Code} {email} {req.Code}");
            return new { Status = 1, Message = "", TimeOut = req.Expires, RequestGuid = req.Guid, CountDownResend = S.OtpResendSeconds };
        }

        /// <summary>ConfirmRequestTraVe: the code must match the request (not expired, single use, 5 tries); the tickets become returned (14) and their seats free.</summary>
        public object ConfirmReturn(JObject input)
        {
            object No(string m) => new { Status = 0, Message = m };
            var b = FindBooking(Str(input, "BookingCode"), Str(input, "Email"), Str(input, "Mobile"));
            if (b == null) return No("Không tìm thấy đặt chỗ");
            if (!_returns.TryGetValue(Str(input, "RequestGuid") ?? "", out var req) || req.Booking != b || req.Used) return No("Yêu cầu trả vé không tồn tại hoặc đã dùng");
            if (req.Expires <= Now) { req.Used = true; return No("Mã xác nhận đã hết hạn"); }
            if (req.Code != Str(input, "VerifyCode")?.Trim())
            {
                if (++req.Attempts >= 5) req.Used = true;
                return No("Mã xác nhận không đúng");
            }
            foreach (var l in req.Lines)
                if (NotReturnable(l.Ticket) is string why) { req.Used = true; return No($"Vé {l.Ticket.TicketId}: {why}"); }
            req.Used = true;
            foreach (var l in req.Lines)
            {
                var t = l.Ticket;
                t.Status = 14; t.LePhi = l.LePhi; t.TienTra = l.TienTra; t.MaLP = l.MaLP;
                if (t.Seat.SoldTo == t) { t.Seat.SoldTo = null; PushSeat(t.Seat, 3, 0); }
            }
            return new
            {
                Status = 1, Message = "", MaBBTraVe = ++_nextReturnNo, NguoiTra = Str(b.Person, "HoTen"), NgayTra = Now,
                TongLePhi = req.Lines.Sum(l => l.LePhi), TongTienTra = req.Lines.Sum(l => l.TienTra)
            };
        }
    }
}
