namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// Status 1 when the seat was released.
    /// </summary>
    public class NhaVeOutput
    {
        public int Status { get; set; }
    }
}
