namespace Infra.Common.Services
{
    /// <summary>
    /// Platform service that puts text on the clipboard.
    /// </summary>
    public interface IClipboardService
    {
        void CopyToClipboard(string text);
    }
}
