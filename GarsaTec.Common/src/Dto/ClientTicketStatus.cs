namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// A seat change pushed by the ticket hub to the coach's group: Status 1 sold, 2 held (for
    /// Duration more seconds), 3 free.
    /// </summary>
    public class ClientTicketStatus
    {
        public int DMTauVLId { get; set; }
        public int DMToaVLId { get; set; }
        public int DMChoVLId { get; set; }
        public long TicketId { get; set; }
        public int Status { get; set; }
        public int Duration { get; set; }
    }
}
