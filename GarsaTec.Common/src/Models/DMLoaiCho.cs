namespace GarsaTec.Common.Models
{
    /// <summary>
    /// A fare of one seat type on a train, in thousands of dong.
    /// </summary>
    public class DMLoaiCho
    {
        public string LoaiCho { get; set; }
        public int GiaVe { get; set; }
    }
}
