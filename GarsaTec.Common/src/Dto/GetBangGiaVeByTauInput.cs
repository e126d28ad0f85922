/*
 * Asks for one train's BangGiaVes and sends the session's booking code.
 */
namespace GarsaTec.Common.Dto
{
    public class GetBangGiaVeByTauInput
    {
        public string BookingCode { get; set; }
        public int DMTauId { get; set; }
    }
}
