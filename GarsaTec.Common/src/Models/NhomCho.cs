namespace GarsaTec.Common.Models
{
    /// <summary>
    /// A seat group such as hard seat (NGC) or 4-berth (NAM); KhoangGiaText is its price range.
    /// </summary>
    public class NhomCho : BaseModel
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public string KhoangGiaText { get; set; }
    }
}
