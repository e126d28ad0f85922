using System.Collections.Generic;

namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// Request to return the chosen tickets of a booking; the server answers by sending a code.
    /// </summary>
    public class YeuCauTraVeInput
    {
        public string BookingCode { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public List<ListTicketChonTra> ListTicketChonTra { get; set; }
    }
}
