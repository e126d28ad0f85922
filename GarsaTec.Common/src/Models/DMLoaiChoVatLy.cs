using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace GarsaTec.Common.Models
{
    /// <summary>
    /// One seat of a coach, as the seat search returns it and as it is held. Prices are in
    /// thousands of dong.
    /// </summary>
    public class DMLoaiChoVatLy : BaseModel
    {
        public int Id { get; set; }
        public int DMToaXeVatLyId { get; set; }
        public int DMLoaiChoId { get; set; }
        public long TicketId { get; set; }
        public string ToaSo { get; set; }
        public string ToaXe { get; set; }
        public short ChoSo { get; set; }
        public string ChoSoText { get; set; }
        public string LoaiCho { get; set; }
        public int GiaVe { get; set; }
        public int BaoHiem { get; set; }
        public bool IsGhePhu { get; set; }
        public bool IsChieuDi { get; set; }
        public ChoStatus Status { get; set; }
        /// <summary>
        /// When this user's hold on the seat runs out.
        /// </summary>
        public DateTime ThoiHanGiuVe { get; set; }
        /// <summary>
        /// The hold or release call in flight for this seat, so a second tap waits for it.
        /// </summary>
        [JsonIgnore]
        public Task Task { get; set; }
        /// <summary>
        /// The held-ticket card shows its text only for a real seat.
        /// </summary>
        public bool IsShowContent => Id > 0;
    }
}
