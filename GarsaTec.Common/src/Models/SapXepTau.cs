namespace GarsaTec.Common.Models
{
    /// <summary>
    /// One sort header of the train list. The arrow shows only on the active header.
    /// </summary>
    public class SapXepTau : BaseModel
    {
        public string Key { get; set; }
        public bool IsActive { get; set; }
        public bool IsDesc { get; set; }
        public string Icon => IsDesc ? "ic_arrow_down.png" : "ic_arrow_up.png";
        public double Opacity => IsActive ? 1 : 0.5;
    }
}
