namespace GarsaTec.Common.Models
{
    /// <summary>
    /// State of one seat: 0 held by this user, 1 sold or not for sale, 2 held by someone else,
    /// 3 free, 6 unknown.
    /// </summary>
    public class ChoStatus
    {
        public short Status { get; set; }
        public long TicketId { get; set; }
        /// <summary>
        /// Seconds the current hold lasts.
        /// </summary>
        public int Duration { get; set; }
    }
}
