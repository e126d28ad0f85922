namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// A promotion applied to a ticket, as the booking sends it.
    /// </summary>
    public class HanhKhachKhuyenMai
    {
        public int MasterID { get; set; }
        public int DetailID { get; set; }
        public decimal GiaTriDC { get; set; }
        public int LoaiDC { get; set; }
        public decimal SoTienGiam { get; set; }
    }
}
