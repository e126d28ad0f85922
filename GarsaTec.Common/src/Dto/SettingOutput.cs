using System.Collections.Generic;

namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// The booking system's settings. DataVersion changes whenever the catalogues change.
    /// BOOK_TS is the hours before departure from which pay-later is no longer offered, LOCK_TS
    /// how many hours a pay-later booking is held; GiaBaoHiem is the insurance per ticket in
    /// dong.
    /// </summary>
    public class SettingOutput
    {
        public string DataVersion { get; set; }
        public int BOOK_TS { get; set; }
        public int LOCK_TS { get; set; }
        public decimal GiaBaoHiem { get; set; }
        public List<CongThanhToan> ListCongTT { get; set; }
        /// <summary>
        /// The app's version in the store, and the oldest version still served.
        /// </summary>
        public string AppStoreVersion { get; set; }
        public string MinAppVersion { get; set; }
    }
}
