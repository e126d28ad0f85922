namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// Request to hold one seat. ChieuDi is 0 for the outbound leg and 1 for the return leg; Ngay
    /// is the train's day number (DMTau.Ngay).
    /// </summary>
    public class XinVeInput
    {
        public short Ngay { get; set; }
        public long TicketId { get; set; }
        public string BookingCode { get; set; }
        public short ChieuDi { get; set; }
        public int DMTauId { get; set; }
        public int DMTauVLId { get; set; }
        public int DMToaVLId { get; set; }
        public int DMChoVLId { get; set; }
    }
}
