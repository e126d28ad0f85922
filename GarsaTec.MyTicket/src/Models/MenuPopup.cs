namespace GarsaTec.MyTicket.Models
{
    /// <summary>
    /// One action of a booking's menu: Key picks the action, Description is an optional note
    /// shown under the name.
    /// </summary>
    public class MenuPopup
    {
        public int Key { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        public bool IsShow => !string.IsNullOrEmpty(Description);
    }
}
