namespace GarsaTec.Common.Models
{
    /// <summary>
    /// Whether the booking's tickets may be returned in the app: Status 1 allows it.
    /// </summary>
    public class VeTraOnline
    {
        public int Status { get; set; }
    }
}
