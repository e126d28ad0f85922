using Newtonsoft.Json;
using System.Collections.Generic;
using Xamarin.Forms;

namespace GarsaTec.Common.Models
{
    /// <summary>
    /// A coach of a train. Chos and ChoPhus stay null until the coach's seats are loaded.
    /// </summary>
    public class DMToaXeVatLy : BaseModel
    {
        public int Id { get; set; }
        public int DMTauVatLyId { get; set; }
        public int ToaNo { get; set; }
        /// <summary>
        /// 1 when the coach has seats that can be booked.
        /// </summary>
        public int ToaXeStatus { get; set; }
        /// <summary>
        /// The coach type code, such as "An28L".
        /// </summary>
        public string ToaXe { get; set; }
        public string MoTa { get; set; }
        /// <summary>
        /// The seat group codes the coach belongs to, such as "NGM,NAM".
        /// </summary>
        public string NhomChoWeb { get; set; }
        public List<string> ListLoaiCho { get; set; }
        public List<DMLoaiChoVatLy> Chos { get; set; }
        public List<DMLoaiChoVatLy> ChoPhus { get; set; }
        public bool IsActive { get; set; }
        [JsonIgnore]
        public bool IsNotActive => !IsActive;
        [JsonIgnore]
        public Color SelectedColor => IsActive ? Color.FromHex("#2FA4E7") : Color.FromHex("#CCD0D4");
    }
}
