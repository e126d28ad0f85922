using System;

namespace Infra.Common.Form.Services
{
    /// <summary>
    /// Platform service that downloads a ticket PDF into the device's storage.
    /// </summary>
    public interface IDownloader
    {
        /// <summary>
        /// Raised once per download. On failure FileSaved is false and FilePath holds the error
        /// text.
        /// </summary>
        event EventHandler<FileDownloadEventArgs> OnFileDownloaded;

        event EventHandler<FileDownloadProgressEventArgs> OnFileDownloadedProgress;

        /// <summary>
        /// Downloads url and saves it as the PDF named fileName.
        /// </summary>
        void DownloadFileToAlbum(string url, string fileName);

        /// <summary>
        /// Whether the PDF named fileName has already been saved.
        /// </summary>
        bool CheckExistsFilePDF(string fileName);
    }
}
