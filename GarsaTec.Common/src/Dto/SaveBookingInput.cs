using GarsaTec.Common.Models;
using System.Collections.Generic;

namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// The booking to save: buyer, tickets and payment gateway. Locale is "vn" or "en";
    /// CardScheme is "AtmCard", "CreditCard" or empty.
    /// </summary>
    public class SaveBookingInput
    {
        public BookingPerson BookingPerson { get; set; }
        public List<HanhKhachDto> HanhKhachs { get; set; }
        public string CongTT { get; set; }
        public string CardScheme { get; set; }
        public string Locale { get; set; }
        public string AppVersion { get; set; }
        public string DataVersion { get; set; }
    }
}
