namespace GarsaTec.Common.Models
{
    /// <summary>
    /// Payment state of a booking.
    /// </summary>
    public enum BookingStatus
    {
        Unpaid = 0,
        Paid = 1
    }
}
