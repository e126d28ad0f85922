// Stand-in for the app's servers: the in-memory store built from data.json (stations, trains per day,
// coaches, seats and fares) with the seat-hold rules. Everything runs under one lock.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GarsaTec.Server.Data
{
    public partial class Store
    {
        public readonly object Gate = new object();
        public readonly DataFile Data;
        public ServerSettings S => Data.Settings;
        /// <summary>Set by the hub: pushes a seat change to a group ("&lt;DMTauVLId&gt;&lt;DMToaVLId&gt;").</summary>
        public Action<string, object> Push = (group, payload) => { };

        readonly Dictionary<(int, DateTime), Run> _runs = new Dictionary<(int, DateTime), Run>();
        readonly Dictionary<int, Run> _runById = new Dictionary<int, Run>();
        readonly Dictionary<(int, int, int), Offer> _offers = new Dictionary<(int, int, int), Offer>();
        readonly Dictionary<int, Offer> _offerById = new Dictionary<int, Offer>();
        readonly Dictionary<int, Coach> _coachById = new Dictionary<int, Coach>();
        readonly Dictionary<long, Seat> _seatByTicket = new Dictionary<long, Seat>();
        readonly Dictionary<string, Session> _sessions = new Dictionary<string, Session>(StringComparer.OrdinalIgnoreCase);
        int _nextRun = 1000, _nextOffer = 5000, _nextCoach = 20000, _nextSeat = 100000;
        long _nextTicket = 10000000;
        Timer _sweeper;

        public Store(string dataPath, IConfiguration cfg)
        {
            Data = JsonConvert.DeserializeObject<DataFile>(File.ReadAllText(dataPath));
            // Numbers and texts of the Settings section can be overridden by the command line or GARSATEC_<Name>.
            foreach (var f in typeof(ServerSettings).GetFields().Where(f => f.FieldType == typeof(int) || f.FieldType == typeof(string)))
            {
                var v = cfg[f.Name] ?? Environment.GetEnvironmentVariable("GARSATEC_" + f.Name);
                if (f.FieldType == typeof(string) && v != null) f.SetValue(Data.Settings, v);
                else if (int.TryParse(v, out var n)) f.SetValue(Data.Settings, n);
            }
            foreach (var a in Data.Accounts) SeedAccount(a);
            _sweeper = new Timer(_ => Sweep(), null, 1000, 1000);
        }

        public static DateTime Now => DateTime.Now;
        public static DateTime Local(DateTime d) => d.Kind == DateTimeKind.Utc ? d.ToLocalTime() : d;
        public static string NewCode(int len, string alphabet = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789")
            => new string(Enumerable.Range(0, len).Select(_ => alphabet[RandomNumberGenerator.GetInt32(alphabet.Length)]).ToArray());
        public static string NewOtp() => RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");

        public Station StationByCode(string code) => Data.Stations.FirstOrDefault(s => string.Equals(s.MaGa, code, StringComparison.OrdinalIgnoreCase));
        public SeatType SeatTypeByCode(string code) => Data.SeatTypes.FirstOrDefault(s => s.MaLoaiCho == code);
        public PassengerType PassengerType(int maPT) => Data.PassengerTypes.FirstOrDefault(p => p.MaPT == maPT);
        public int BaoHiem => S.GiaBaoHiem / 1000;

        // ---------------------------------------------------------------- catalogs

        public object Setting() => new
        {
            S.DataVersion,
            ListCongTT = S.ListCongTT.Select(g => new { g.MaCongTT, g.TenCongTT, g.MuaTruocToiThieu }),
            S.BOOK_TS,
            S.LOCK_TS,
            S.GiaBaoHiem,
            S.AppStoreVersion,
            S.MinAppVersion,
            ServerTime = Now
        };

        public object DanhMuc() => new
        {
            ListGaBacNam = Data.Stations.Select(s => new { s.Id, s.MaGa, s.TenGa, s.SKeys }),
            ListLoaiCho = Data.SeatTypes.Select(t => new { t.Id, t.MaLoaiCho, t.DienGiai }),
            ListNhomCho = Data.SeatGroups.Select(g => new { g.Code, g.Name }),
            ListDoiTuongKH = Data.PassengerTypes.Select(p => new { p.MaPT, p.TenPT, p.TenPTOnline, p.TyLe, MoTaDoiTuong = p.MoTa })
        };

        // ---------------------------------------------------------------- trains per day

        Run GetRun(int trainIndex, DateTime originDate)
        {
            if (_runs.TryGetValue((trainIndex, originDate), out var run)) return run;
            var train = Data.Trains[trainIndex];
            run = new Run { Id = ++_nextRun, Train = train, Origin = originDate.Date + TimeSpan.Parse(train.Depart, CultureInfo.InvariantCulture) };
            short toaNo = 0;
            foreach (var code in train.Coaches)
            {
                var type = Data.CoachTypes.First(c => c.ToaXe == code);
                var coach = new Coach { Id = ++_nextCoach, ToaNo = ++toaNo, Type = type, Run = run };
                for (short n = 1; n <= type.Seats; n++)
                {
                    var seat = new Seat { Id = ++_nextSeat, ChoSo = n, Coach = coach, TicketId = ++_nextTicket, Type = SeatTypeByCode(type.LoaiCho[(n - 1) % type.LoaiCho.Count]) };
                    coach.Seats.Add(seat);
                    _seatByTicket[seat.TicketId] = seat;
                }
                run.Coaches.Add(coach);
                _coachById[coach.Id] = coach;
            }
            _runs[(trainIndex, originDate)] = run;
            _runById[run.Id] = run;
            return run;
        }

        Offer GetOffer(Run run, int from, int to)
        {
            if (_offers.TryGetValue((run.Id, from, to), out var o)) return o;
            o = new Offer
            {
                Id = ++_nextOffer, Run = run, From = from, To = to,
                GaDi = StationByCode(run.Train.Stops[from].MaGa), GaDen = StationByCode(run.Train.Stops[to].MaGa),
                Depart = run.Origin.AddMinutes(run.Train.Stops[from].Min), Arrive = run.Origin.AddMinutes(run.Train.Stops[to].Min)
            };
            _offers[(run.Id, from, to)] = o;
            _offerById[o.Id] = o;
            return o;
        }

        public Offer OfferById(int id) { _offerById.TryGetValue(id, out var o); return o; }
        public Session SessionByCode(string code) { if (string.IsNullOrEmpty(code)) return null; _sessions.TryGetValue(code, out var s); return s; }

        public int Fare(Offer o, SeatType t) => (int)Math.Round(o.Km * t.GiaKm * o.Run.Train.Factor);

        /// <summary>Seat state as the client reads it: 0 held by this booking code, 1 sold, 2 held by someone else, 3 free.</summary>
        public int SeatStatus(Seat s, Session me, out int duration)
        {
            duration = 0;
            if (s.SoldTo != null) return 1;
            if (s.HeldBy != null && s.HoldUntil > Now)
            {
                duration = (int)Math.Ceiling((s.HoldUntil - Now).TotalSeconds);
                return s.HeldBy == me ? 0 : 2;
            }
            return 3;
        }
        bool IsFree(Seat s) => SeatStatus(s, null, out _) == 3;

        /// <summary>Trains leaving MaGaDi on the given local date for MaGaDen, not yet departed.</summary>
        public (List<Offer> offers, string error) Search(string maGaDi, string maGaDen, DateTime date)
        {
            var a = StationByCode(maGaDi); var b = StationByCode(maGaDen);
            if (a == null || b == null) return (null, "Ga đi hoặc ga đến không tồn tại");
            if (a == b) return (null, "Ga đi và ga đến phải khác nhau");
            var list = new List<Offer>();
            for (int ti = 0; ti < Data.Trains.Count; ti++)
            {
                var t = Data.Trains[ti];
                int ia = t.Stops.FindIndex(s => s.MaGa == a.MaGa), ib = t.Stops.FindIndex(s => s.MaGa == b.MaGa);
                if (ia < 0 || ib <= ia) continue;
                var dep = TimeSpan.Parse(t.Depart, CultureInfo.InvariantCulture);
                for (int d = -3; d <= 0; d++)
                {
                    var origin = date.Date.AddDays(d);
                    var leave = origin + dep + TimeSpan.FromMinutes(t.Stops[ia].Min);
                    if (leave.Date != date.Date || leave <= Now) continue;
                    list.Add(GetOffer(GetRun(ti, origin), ia, ib));
                }
            }
            return (list.OrderBy(o => o.Depart).ToList(), null);
        }

        /// <summary>Reuses a live (not yet booked) booking code, else hands out a new one.</summary>
        public Session SessionFor(string code)
        {
            var s = SessionByCode(code);
            if (s != null && s.Booking == null) return s;
            string c;
            do c = NewCode(6); while (_sessions.ContainsKey(c));
            s = new Session { Code = c, Created = Now };
            _sessions[c] = s;
            return s;
        }

        public object TrainJson(Offer o) => new
        {
            o.Id,
            DMTauVatLyId = o.Run.Id,
            o.Run.Train.MacTau,
            Ngay = (o.Depart.Date - o.Run.Origin.Date).Days,
            MaGaDi = o.GaDi.MaGa, MaGaDen = o.GaDen.MaGa, TenGaDi = o.GaDi.TenGa, TenGaDen = o.GaDen.TenGa,
            GaDiKM = o.GaDi.Km, GaDenKM = o.GaDen.Km,
            GioDi = o.Depart.TimeOfDay, GioDen = o.Arrive.TimeOfDay,
            NgayXP = o.Run.Origin, NgayDi = o.Depart, NgayDen = o.Arrive,
            ThoiGianDiTau = $"{(int)(o.Arrive - o.Depart).TotalHours}h{(o.Arrive - o.Depart).Minutes:00}'",
            TongChoCon = o.Run.Coaches.Sum(c => c.Seats.Count(IsFree)),
            ToaXes = o.Run.Coaches.Select(c => new
            {
                c.Id, DMTauVatLyId = o.Run.Id, c.ToaNo, c.Type.ToaXe, c.Type.MoTa, c.Type.NhomChoWeb,
                ListLoaiCho = c.Type.LoaiCho,
                ToaXeStatus = c.Seats.Any(IsFree) ? 1 : 0
            })
        };

        public object FareTable(Offer o) => new
        {
            BangGiaVes = o.Run.Coaches.SelectMany(c => c.Type.LoaiCho).Distinct()
                .Select(code => SeatTypeByCode(code)).Select(t => new { LoaiCho = t.MaLoaiCho, t.DienGiai, GiaVe = Fare(o, t) })
        };

        public object SeatJson(Offer o, Seat s, Session me)
        {
            int st = SeatStatus(s, me, out var dur);
            return new
            {
                s.Id, DMToaXeVatLyId = s.Coach.Id, s.TicketId, s.ChoSo, ChoSoText = s.ChoSo.ToString(),
                LoaiCho = s.Type.MaLoaiCho, DMLoaiChoId = s.Type.Id, GiaVe = Fare(o, s.Type), BaoHiem,
                ToaSo = s.Coach.ToaNo, s.Coach.Type.ToaXe,
                Status = new { Status = st, s.TicketId, Duration = dur }
            };
        }

        public (object data, string error) Seats(int dmTauId, int dmToaVLId, string[] loaiCho, string bookingCode)
        {
            var o = OfferById(dmTauId);
            if (o == null) return (null, "Không tìm thấy tàu");
            var c = o.Run.Coaches.FirstOrDefault(x => x.Id == dmToaVLId);
            if (c == null) return (null, "Không tìm thấy toa");
            var me = SessionByCode(bookingCode);
            var seats = c.Seats.Where(s => loaiCho == null || loaiCho.Length == 0 || loaiCho.Contains(s.Type.MaLoaiCho));
            return (new
            {
                ChoChinhs = seats.Select(s => SeatJson(o, s, me)).ToList(),
                ChoPhus = new object[0],
                ChoChinhStatus = c.Seats.Any(IsFree) ? 1 : 0
            }, null);
        }

        // ---------------------------------------------------------------- holds

        void PushSeat(Seat s, int status, int duration)
            => Push($"{s.Coach.Run.Id}{s.Coach.Id}", new { DMTauVLId = s.Coach.Run.Id, DMToaVLId = s.Coach.Id, DMChoVLId = s.Id, s.TicketId, Status = status, Duration = duration });

        Seat FindSeat(long ticketId, int dmToaVLId, int dmChoVLId)
        {
            if (!_seatByTicket.TryGetValue(ticketId, out var s)) return null;
            if (dmToaVLId != 0 && s.Coach.Id != dmToaVLId) return null;
            if (dmChoVLId != 0 && s.Id != dmChoVLId) return null;
            return s;
        }
        public Seat SeatByTicket(long ticketId) { _seatByTicket.TryGetValue(ticketId, out var s); return s; }

        /// <summary>XinVe: 1 granted (Duration = seconds held), 2 sold, 3 held by another booking code,
        /// 8 too close to departure, 9 not on sale yet, 0 refused (unknown seat/code, too many holds).</summary>
        public (int status, int duration, string message) Hold(string bookingCode, int dmTauId, long ticketId, int dmToaVLId, int dmChoVLId, bool isReturn)
        {
            var me = SessionByCode(bookingCode);
            if (me == null || me.Booking != null) return (0, 0, "Mã đặt chỗ không hợp lệ, hãy tìm tàu lại");
            var o = OfferById(dmTauId);
            var s = FindSeat(ticketId, dmToaVLId, dmChoVLId);
            if (o == null || s == null || s.Coach.Run != o.Run) return (0, 0, "Không tìm thấy chỗ");
            int st = SeatStatus(s, me, out var left);
            if (st == 1) return (2, 0, "Vé đã được bán");
            if (st == 2) return (3, left, "Vé đang được giao dịch");
            if (st == 0) return (1, left, null);
            if (o.Depart.Date > Now.Date.AddDays(S.SaleOpenDays)) return (9, 0, "Vé chưa mở bán");
            if (o.Depart <= Now.AddMinutes(S.BlockMinutesBeforeDeparture)) return (8, 0, "Đã gần giờ tàu chạy");
            if (HeldBy(me).Count() >= S.MaxHoldsPerBooking) return (0, 0, $"Chỉ được giữ tối đa {S.MaxHoldsPerBooking} chỗ");
            s.HeldBy = me; s.HoldUntil = Now.AddSeconds(S.HoldSeconds); s.HoldOffer = o; s.HoldIsReturn = isReturn;
            PushSeat(s, 2, S.HoldSeconds);
            return (1, S.HoldSeconds, null);
        }

        public IEnumerable<Seat> HeldBy(Session me) => _seatByTicket.Values.Where(s => s.HeldBy == me && s.SoldTo == null && s.HoldUntil > Now);

        /// <summary>NhaVe: 1 released, 0 the seat is not held by this booking code.</summary>
        public int Release(string bookingCode, long ticketId, int dmToaVLId, int dmChoVLId)
        {
            var me = SessionByCode(bookingCode);
            var s = FindSeat(ticketId, dmToaVLId, dmChoVLId);
            if (me == null || s == null || s.SoldTo != null || s.HeldBy != me || s.HoldUntil <= Now) return 0;
            s.HeldBy = null; s.HoldOffer = null;
            PushSeat(s, 3, 0);
            return 1;
        }

        void Sweep()
        {
            lock (Gate)
            {
                var now = Now;
                foreach (var s in _seatByTicket.Values.Where(s => s.HeldBy != null && s.SoldTo == null && s.HoldUntil <= now).ToList())
                {
                    s.HeldBy = null; s.HoldOffer = null;
                    PushSeat(s, 3, 0);
                }
                ExpireBookings(now);
            }
        }
    }
}
