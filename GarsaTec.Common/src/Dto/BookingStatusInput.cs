/*
 * Payment status query for one booking, by its code and payment id.
 */
namespace GarsaTec.Common.Dto
{
    public class BookingStatusInput
    {
        public string BookingCode { get; set; }
        public long PaymentId { get; set; }
    }
}
