using System.Collections.Generic;

namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// What is saved to a user's account: bookings, routes, passengers, buyers and invoice
    /// details.
    /// </summary>
    public class DataSyncbyUserIDOutput
    {
        public List<BookingCodeItem> ListBooking { get; set; }
        public List<CungChangItem> ListCungChang { get; set; }
        public List<ThongTinNguoiDiTauItem> ListThongTinNguoiDiTau { get; set; }
        public List<ThongTinNguoiDatVeItem> ListThongTinNguoiDatVe { get; set; }
        public List<ThongTinHoaDonItem> ListThongTinHoaDon { get; set; }
    }
}
