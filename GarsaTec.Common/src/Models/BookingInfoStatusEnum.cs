namespace GarsaTec.Common.Models
{
    /// <summary>
    /// State of one ticket of a booking; 14 is a returned (cancelled) ticket.
    /// </summary>
    public enum BookingInfoStatusEnum
    {
        Cancel = 14
    }
}
