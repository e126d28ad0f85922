namespace Infra.Common.Form.Models
{
    /// <summary>
    /// The nested data object of a Picture; it carries no fields of its own.
    /// </summary>
    public class Data
    {
    }
}
