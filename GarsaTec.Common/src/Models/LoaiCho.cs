namespace GarsaTec.Common.Models
{
    /// <summary>
    /// A seat type from the catalogue; DienGiai is its display name.
    /// </summary>
    public class LoaiCho
    {
        public string MaLoaiCho { get; set; }
        public string DienGiai { get; set; }
    }
}
