using System.Collections.Generic;

namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// Promotion lookup for the tickets of a booking.
    /// </summary>
    public class InputKhuyenMaiOnly
    {
        public List<ListInputKhuyenMaiVeDetail> ListInputKhuyenMaiVeDetail { get; set; }
        public InputKhuyenMaiInfo InputKhuyenMaiInfo { get; set; }
        public InputKhuyenMaiUserInfo InputKhuyenMaiUserInfo { get; set; }
    }
}
