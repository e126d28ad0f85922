namespace Infra.Common.Form.Services
{
    /// <summary>
    /// Platform service that opens a saved PDF in a viewer.
    /// </summary>
    public interface IPreviewDocumentsService
    {
        void OpenFilePDF(string fileName);
    }
}
