using GarsaTec.Common.Models;
using System.Collections.Generic;

namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// The catalogues: stations, seat types, seat groups and passenger types.
    /// </summary>
    public class DanhMucOutput
    {
        public List<DMGa> ListGaBacNam { get; set; }
        public List<LoaiCho> ListLoaiCho { get; set; }
        public List<NhomCho> ListNhomCho { get; set; }
        public List<PThuc> ListDoiTuongKH { get; set; }
    }
}
