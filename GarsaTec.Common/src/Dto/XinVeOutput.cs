namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// Status: 1 granted for Duration seconds, 2 sold, 3 held by someone else, 8 closed because
    /// the train leaves soon, 9 not on sale yet.
    /// </summary>
    public class XinVeOutput
    {
        public int Status { get; set; }
        public int Duration { get; set; }
    }
}
