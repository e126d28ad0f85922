using System;

namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// A booking saved to the user's account, with the buyer's mobile and e-mail needed to look
    /// it up.
    /// </summary>
    public class BookingCodeItem
    {
        public string BookingCode { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public DateTime DateCreated { get; set; }
    }
}
