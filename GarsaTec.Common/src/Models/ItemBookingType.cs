using Xamarin.Forms;

namespace GarsaTec.Common.Models
{
    /// <summary>
    /// One tab header of My tickets; the bar under the active tab is coloured.
    /// </summary>
    public class ItemBookingType : BaseModel
    {
        public string Text { get; set; }
        public bool IsActive { get; set; }
        public Color Background => IsActive ? Color.FromHex("#2FA4E7") : Color.Transparent;
    }
}
