using Newtonsoft.Json;
using Xamarin.Forms;

namespace GarsaTec.Common.Models
{
    /// <summary>
    /// A passenger of the booking being made, with the outbound and return tickets assigned to
    /// them; also what is kept as a saved passenger. Id is the server's id, 0 for a local one.
    /// </summary>
    public class ThongTinHanhKhach : BaseModel
    {
        public long Id { get; set; }
        public string HoTen { get; set; }
        public string SoGiayTo { get; set; }
        public PThuc DoiTuong { get; set; }
        public HanhKhach VeChieuDi { get; set; }
        public HanhKhach VeChieuVe { get; set; }
        public string UserName { get; set; }
        public bool IsActive { get; set; }
        [JsonIgnore]
        public Color BackGroundColor => IsActive ? Color.FromHex("#C2E8FF") : Color.White;
        [JsonIgnore]
        public string Icon => DoiTuong?.Icon;
    }
}
