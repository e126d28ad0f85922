namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// Seat search in one coach of a train, for the seat types the coach has.
    /// </summary>
    public class TimKiemChoByToaXeInput
    {
        public int DMTauId { get; set; }
        public int DMToaVLId { get; set; }
        public string[] LoaiCho { get; set; }
        public string BookingCode { get; set; }
    }
}
