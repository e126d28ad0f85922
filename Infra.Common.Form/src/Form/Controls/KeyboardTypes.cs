namespace Infra.Common.Form.Controls
{
    /// <summary>
    /// Soft keyboard a RoundBorderEntry asks for. Numeric and Number both give the digit keyboard.
    /// </summary>
    public enum KeyboardTypes
    {
        Text,
        Email,
        Numeric,
        Number
    }
}
