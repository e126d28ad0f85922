// Stand-in for the app's servers: the shapes of the data file (data.json) and of the in-memory state.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GarsaTec.Server.Data
{
    public class Gateway { public string MaCongTT; public string TenCongTT; public int MuaTruocToiThieu; }

    public class ServerSettings
    {
        public string DataVersion = "1";
        /// <summary>The app's version in the store and the oldest version still served (older ones must update).</summary>
        public string AppStoreVersion, MinAppVersion;
        public int HoldSeconds = 600, MaxHoldsPerBooking = 8, BlockMinutesBeforeDeparture = 60, SaleOpenDays = 60, PaymentMinutes = 20;
        public int BOOK_TS = 24, LOCK_TS = 12, GiaBaoHiem = 1000;
        public int AccessTokenSeconds = 3600, RefreshTokenSeconds = 2592000, OtpSeconds = 300, OtpResendSeconds = 60, ReturnRequestSeconds = 600;
        public List<Gateway> ListCongTT = new List<Gateway>();
    }

    public class Station { public int Id; public string MaGa, TenGa, SKeys; public int Km; }
    public class SeatType { public int Id; public string MaLoaiCho, DienGiai; public double GiaKm; }
    public class SeatGroup { public string Code, Name; }
    public class PassengerType { public int MaPT; public string TenPT, TenPTOnline, MoTa; public int TyLe; }
    public class CoachType { public string ToaXe, MoTa, NhomChoWeb; public int Seats; public List<string> LoaiCho = new List<string>(); }
    public class Stop { public string MaGa; public int Min; }
    public class Train { public string MacTau, Depart, MaCT; public double Factor = 1; public List<string> Coaches = new List<string>(); public List<Stop> Stops = new List<Stop>(); }
    public class Promotion
    {
        public int MasterID, DetailID, LoaiDC, MinDaysAhead; public string TenKhuyenMai; public bool RoundTrip; public double GiaTriDC;
        public List<string> MacTau, LoaiCho; public List<int> MaPT;
    }
    public class ReturnFee { public string MaLP; public int MinHours, MinFee; public double Percent; }
    public class SeedAccount { public string Email, Password, DisplayName, Phone; }

    public class DataFile
    {
        public ServerSettings Settings = new ServerSettings();
        public List<Station> Stations = new List<Station>();
        public List<SeatType> SeatTypes = new List<SeatType>();
        public List<SeatGroup> SeatGroups = new List<SeatGroup>();
        public List<PassengerType> PassengerTypes = new List<PassengerType>();
        public List<CoachType> CoachTypes = new List<CoachType>();
        public List<Train> Trains = new List<Train>();
        public List<Promotion> Promotions = new List<Promotion>();
        public List<ReturnFee> ReturnFees = new List<ReturnFee>();
        public List<SeedAccount> Accounts = new List<SeedAccount>();
    }

    /// <summary>One day's run of a train (the physical train, DMTauVatLy).</summary>
    public class Run { public int Id; public Train Train; public DateTime Origin; public List<Coach> Coaches = new List<Coach>(); }
    public class Coach { public int Id; public int ToaNo; public CoachType Type; public Run Run; public List<Seat> Seats = new List<Seat>(); }
    public class Seat
    {
        public int Id; public short ChoSo; public SeatType Type; public Coach Coach; public long TicketId;
        public Session HeldBy; public DateTime HoldUntil; public Offer HoldOffer; public bool HoldIsReturn;
        public Ticket SoldTo;
    }
    /// <summary>A run between two of its stops (the train the search lists, DMTau).</summary>
    public class Offer
    {
        public int Id; public Run Run; public int From, To; public Station GaDi, GaDen; public DateTime Depart, Arrive;
        public int Km => Math.Abs(GaDen.Km - GaDi.Km);
    }
    /// <summary>The booking code handed out by the train search; it holds seats, then becomes the booking.</summary>
    public class Session { public string Code; public DateTime Created; public Booking Booking; }

    public class Booking
    {
        public string Code; public long PaymentId; public string CongTT, CardScheme, Locale;
        public JObject Person; public List<Ticket> Tickets = new List<Ticket>();
        public DateTime Created, Deadline; public DateTime? PaidAt; public bool Paid, Expired; public Account Account;
    }

    public class Ticket
    {
        public long TicketId; public Seat Seat; public Offer Offer; public Booking Booking;
        public string HoTen, SoGiayTo; public int MaPT; public int GiaVe, GiamGiaPT, GiamGiaTG, BaoHiem, TienThu;
        public bool IsVeChieuVe; public long RefTicketID; public string PdfKey; public JArray KhuyenMai = new JArray();
        /// <summary>1 booked and waiting for payment, 5 paid and issued, 3 cancelled (payment deadline passed), 14 returned.</summary>
        public int Status = 1;
        public int LePhi, TienTra; public string MaLP;
    }

    public class ReturnLine { public Ticket Ticket; public int LePhi, TienTra; public string MaLP; }
    public class ReturnRequest { public string Guid, Code; public Booking Booking; public List<ReturnLine> Lines; public DateTime Expires; public bool Used; public int Attempts; }

    public class Account
    {
        public int Id; public string UserName, Email, DisplayName, Phone, PasswordHash; public bool Confirmed;
        public string ExternalProvider, ExternalId; public DateTime Created;
        public JObject Profile;
        public List<JObject> Bookings = new List<JObject>(), Routes = new List<JObject>(), Passengers = new List<JObject>(), Buyers = new List<JObject>(), Invoices = new List<JObject>();
        public List<JObject> Devices = new List<JObject>();
    }
    public class Token { public string Value; public Account Account; public DateTime Expires; public bool Refresh; public string Pair; }
    public class Otp { public string Purpose, Target, Code; public DateTime Expires; public bool Used; public int Attempts; }
}
