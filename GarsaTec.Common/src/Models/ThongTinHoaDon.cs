/*
 * Holds one saved company's invoice details for a user; its background colour follows IsActive
 * and, like every [JsonIgnore] member, is left out of the serialized JSON.
 */
using Newtonsoft.Json;
using System;
using Xamarin.Forms;

namespace GarsaTec.Common.Models
{
    /// <summary>
    /// Saved company details for an invoice.
    /// </summary>
    public class ThongTinHoaDon : BaseModel
    {
        public long Id { get; set; }
        public string CongTy { get; set; }
        public string MST { get; set; }
        public string DiaChi { get; set; }
        public string UserName { get; set; }
        public DateTime CreatedDate { get; set; }
        public bool IsActive { get; set; }
        public bool IsSelected { get; set; }
        [JsonIgnore]
        public Color BackGroundColor => IsActive ? Color.FromHex("#C2E8FF") : Color.White;
    }
}
