namespace Infra.Common.Form.Models
{
    /// <summary>
    /// What a search result opens: a chat message, an expense or a plan.
    /// </summary>
    public enum SearchResultTypes
    {
        Chat,
        ChiPhi,
        KeHoach
    }
}
