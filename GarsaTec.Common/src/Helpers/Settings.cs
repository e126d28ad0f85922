using GarsaTec.Common.Models;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Timers;

namespace GarsaTec.Common.Helpers
{
    /// <summary>
    /// State shared by the modules for the running app: the signed-in user (Current), the search
    /// and booking in progress, and the app-wide timers that App stops on sleep and restarts on
    /// resume.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Starts as a new guest; the sign-in restores it from the local cache, and every module
        /// reads this one object.
        /// </summary>
        public static SettingInfo Current { get; set; } = new SettingInfo();

        /// <summary>
        /// Completed by the initialization module when start-up after sign-in is done; whoever
        /// awaits it again makes a new one.
        /// </summary>
        public static TaskCompletionSource<bool> FinishInitAppTask { get; set; } = new TaskCompletionSource<bool>();

        /// <summary>
        /// The session code from the train search, sent with every hold, release and booking.
        /// </summary>
        public static string BookingCode { get; set; }
        public static bool IsKhuHoi { get; set; } = true;
        public static DateTime NgayDi { get; set; } = DateTime.Now;
        /// <summary>
        /// Null for a one-way trip.
        /// </summary>
        public static DateTime? NgayVe { get; set; }
        public static DMGa GaDi { get; set; }
        public static DMGa GaDen { get; set; }
        public static DMTau TauDi { get; set; }
        public static DMTau TauVe { get; set; }

        /// <summary>
        /// The seats this user holds on the outbound and on the return train.
        /// </summary>
        public static ObservableCollection<DMLoaiChoVatLy> DanhSachVeXinChieuDi { get; set; } = new ObservableCollection<DMLoaiChoVatLy>();
        public static ObservableCollection<DMLoaiChoVatLy> DanhSachVeXinChieuVe { get; set; } = new ObservableCollection<DMLoaiChoVatLy>();
        /// <summary>
        /// The passengers typed in for the booking in progress, so they come back when the page
        /// opens again; null when there are none.
        /// </summary>
        public static ObservableCollection<ThongTinHanhKhach> DanhSachHK { get; set; }
        /// <summary>
        /// Seconds left on the hold that runs out first.
        /// </summary>
        public static int Duration { get; set; }
        /// <summary>
        /// Whether a booking that arrives from the server goes to the top of My tickets.
        /// </summary>
        public static bool IsAddBookingToForm { get; set; }

        /// <summary>
        /// The seat-hold countdown, the My tickets refresh and the password-code countdown. Each
        /// stays null until its page makes it.
        /// </summary>
        public static Timer TimerDuration { get; set; }
        public static Timer TimerUpdateGUIBooking { get; set; }
        public static Timer TimerFogotPassword { get; set; }
    }
}
