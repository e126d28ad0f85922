/*
 * An applied promotion as a lookup returns it: the same fields as HanhKhachKhuyenMai, but GiaTriDC
 * is a double.
 */
namespace GarsaTec.Common.Dto
{
    public class ListKhuyenMaiIDApDung
    {
        public int MasterID { get; set; }
        public int DetailID { get; set; }
        public double GiaTriDC { get; set; }
        public int LoaiDC { get; set; }
        public decimal SoTienGiam { get; set; }
    }
}
