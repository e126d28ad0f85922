namespace GarsaTec.Common.Models
{
    /// <summary>
    /// A station. An Id of 0 marks the placeholder shown before a station is chosen.
    /// </summary>
    public class DMGa : BaseModel
    {
        public int Id { get; set; }
        public string MaGa { get; set; }
        public string TenGa { get; set; }
        /// <summary>
        /// Extra search words, such as the name without accents.
        /// </summary>
        public string SKeys { get; set; }
        public bool IsShow { get; set; }
    }
}
