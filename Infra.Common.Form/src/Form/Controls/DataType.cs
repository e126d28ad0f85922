namespace Infra.Common.Form.Controls
{
    /// <summary>
    /// Kind of value a RoundBorderEntry holds; None and Text both mean free text.
    /// </summary>
    public enum DataType
    {
        None,
        Text
    }
}
