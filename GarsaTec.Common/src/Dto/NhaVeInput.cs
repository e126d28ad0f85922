/*
 * Release request for one held seat, sent alone or as one entry of NhaVeListInput.ListVe.
 */
namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// Release of one held seat.
    /// </summary>
    public class NhaVeInput
    {
        public long TicketId { get; set; }
        /// <summary>
        /// The session code from TimKiemTauOutput.
        /// </summary>
        public string BookingCode { get; set; }
        public int DMTauId { get; set; }
        public int DMTauVLId { get; set; }
        public int DMToaVLId { get; set; }
        public int DMChoVLId { get; set; }
    }
}
