using Infra.Common.Form.Helpers;
using Newtonsoft.Json;

namespace GarsaTec.Common.Models
{
    /// <summary>
    /// A passenger type, such as adult (MaPT 1) or child (MaPT 2). TyLe is the percent of the
    /// fare the passenger pays.
    /// </summary>
    public class PThuc : BaseModel
    {
        public int MaPT { get; set; }
        public string TenPTOnline { get; set; }
        public decimal TyLe { get; set; }
        /// <summary>
        /// The help text shown for the type in the type picker.
        /// </summary>
        public string MoTaDoiTuong { get; set; }
        public bool IsSelected { get; set; }
        [JsonIgnore]
        public string TenPTTranslate => TranslateExtension.GetStringTransplated(TenPTOnline);
        /// <summary>
        /// The selected type shows the highlighted picture of its MaPT.
        /// </summary>
        [JsonIgnore]
        public string Icon => "ic_doituong_" + MaPT + (IsSelected ? "_active" : "") + ".png";
    }
}
