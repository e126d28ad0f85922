namespace Infra.Common.Form.Controls
{
    /// <summary>
    /// What the return key of a RoundBorderEntry does: move to the next field, or finish and close
    /// the keyboard.
    /// </summary>
    public enum KeyboardActions
    {
        Next,
        Done
    }
}
