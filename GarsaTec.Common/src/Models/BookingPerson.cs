using Newtonsoft.Json;
using Xamarin.Forms;

namespace GarsaTec.Common.Models
{
    /// <summary>
    /// The buyer of a booking; also a saved buyer. Key is the local id, Id the server's.
    /// </summary>
    public class BookingPerson : BaseModel
    {
        public long Id { get; set; }
        public string Key { get; set; }
        public string BookingCode { get; set; }
        public string HoTen { get; set; }
        public string SoGiayTo { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public string NguoiMua { get; set; }
        public string CongTy { get; set; }
        public string MST { get; set; }
        public string DiaChi { get; set; }
        public string UserName { get; set; }
        public long TaiKhoanID { get; set; }
        public bool IsActive { get; set; }
        [JsonIgnore]
        public bool IsShowIconUpdate { get; set; }
        [JsonIgnore]
        public Color BackGroundColor => IsActive ? Color.FromHex("#C2E8FF") : Color.White;
    }
}
