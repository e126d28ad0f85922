using Infra.Common.Form.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GarsaTec.Common.Models
{
    /// <summary>
    /// A train run between the searched stations on one day, with its coaches.
    /// </summary>
    public class DMTau : BaseModel
    {
        public int Id { get; set; }
        public int DMTauVatLyId { get; set; }
        public string MacTau { get; set; }
        /// <summary>
        /// The day of the run counted from the train's start, 0 for the first day.
        /// </summary>
        public int Ngay { get; set; }
        public string MaGaDi { get; set; }
        public string MaGaDen { get; set; }
        public string TenGaDi { get; set; }
        public string TenGaDen { get; set; }
        public int GaDiKM { get; set; }
        public int GaDenKM { get; set; }
        public TimeSpan GioDi { get; set; }
        public TimeSpan GioDen { get; set; }
        /// <summary>
        /// When the train leaves its first station.
        /// </summary>
        public DateTime NgayXP { get; set; }
        public DateTime NgayDi { get; set; }
        public DateTime NgayDen { get; set; }
        public int TongChoCon { get; set; }
        public List<DMToaXeVatLy> ToaXes { get; set; }
        public bool IsEnabled { get; set; }
        /// <summary>
        /// The travel time as the server words it, such as "5h30'".
        /// </summary>
        public string ThoiGianDiTau { get; set; }
        [JsonIgnore]
        public string Icon => "ic_train";
        [JsonIgnore]
        public string TongChoConText => TranslateExtension.GetStringTransplated("Available_seats") + ": " + TongChoCon;
    }
}
