using Newtonsoft.Json;
using Xamarin.Forms;

namespace GarsaTec.Common.Models
{
    /// <summary>
    /// A payment method built from a payment gateway, such as "SML" (Napas cards) or "PayLater".
    /// </summary>
    public class PThucThanhToan : BaseModel
    {
        public string MaPTTT { get; set; }
        /// <summary>
        /// The gateway's minimum time bought ahead of departure, in hours.
        /// </summary>
        public int MuaTruocToiThieu { get; set; }
        public string TieuDe { get; set; }
        public string MoTa { get; set; }
        public string Icon { get; set; }
        public bool IsActive { get; set; }
        public bool IsCheckedTheNoiDia { get; set; }
        public bool IsCheckedTheQuocTe { get; set; }

        /// <summary>
        /// The cache keeps the gateway's own flag, not the shown value.
        /// </summary>
        [JsonProperty("IsShowTheNoiDia_QuocTe")]
        private bool _isShowTheNoiDia_QuocTe;
        /// <summary>
        /// Whether the gateway offers a choice of domestic or international card; the choice
        /// shows only while the method is the active one.
        /// </summary>
        [JsonIgnore]
        public bool IsShowTheNoiDia_QuocTe
        {
            get => _isShowTheNoiDia_QuocTe && IsActive;
            set => _isShowTheNoiDia_QuocTe = value;
        }

        [JsonIgnore]
        public Color BackGroundColor => IsActive ? Color.FromHex("#C2E8FF") : Color.White;
    }
}
