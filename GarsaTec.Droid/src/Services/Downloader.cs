using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Infra.Common.Droid.Services;
using Infra.Common.Form.Helpers;
using Infra.Common.Form.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Dependency(typeof(Downloader))]
namespace Infra.Common.Droid.Services
{
    /// <summary>
    /// Downloads ticket PDFs into the app's private data folder (Tickets/&lt;name&gt;.pdf), where
    /// PreviewDocumentsService opens them. Each download reports on the main thread: progress while
    /// the file arrives, then OnFileDownloaded once, with the saved path or, on failure, the text to
    /// show.
    /// </summary>
    public class Downloader : IDownloader
    {
        private static readonly HttpClient Client = new HttpClient();

        public event EventHandler<FileDownloadEventArgs> OnFileDownloaded;

        public event EventHandler<FileDownloadProgressEventArgs> OnFileDownloadedProgress;

        /// <summary>
        /// The folder the tickets are saved in.
        /// </summary>
        internal static string TicketFolder => Path.Combine(HeadlessPlatform.AppDataDirectory, "Tickets");

        internal static string FilePathOf(string fileName) => Path.Combine(TicketFolder, fileName + ".pdf");

        public void DownloadFileToAlbum(string url, string fileName)
        {
            Task.Run(async () =>
            {
                var path = FilePathOf(fileName);
                try
                {
                    using (var response = await Client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                    {
                        response.EnsureSuccessStatusCode();
                        long total = response.Content.Headers.ContentLength ?? -1;
                        Directory.CreateDirectory(TicketFolder);
                        // Written beside the target first, so a failed download never leaves a
                        // half file that CheckExistsFilePDF would count as saved.
                        var partPath = path + ".part";
                        using (var input = await response.Content.ReadAsStreamAsync())
                        using (var output = File.Create(partPath))
                        {
                            var buffer = new byte[81920];
                            long received = 0;
                            int read;
                            while ((read = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
                            {
                                await output.WriteAsync(buffer, 0, read);
                                received += read;
                                int percentage = total > 0 ? (int)(received * 100 / total) : 0;
                                Raise(() => OnFileDownloadedProgress?.Invoke(this, new FileDownloadProgressEventArgs(fileName, percentage, received, total)));
                            }
                        }
                        File.Copy(partPath, path, true);
                        File.Delete(partPath);
                    }
                    Raise(() => OnFileDownloaded?.Invoke(this, new FileDownloadEventArgs(true, path, fileName)));
                }
                catch (Exception)
                {
                    var message = TranslateExtension.GetStringTransplated("File_download_failed_Reload_tickets");
                    Raise(() => OnFileDownloaded?.Invoke(this, new FileDownloadEventArgs(false, message, fileName)));
                }
            });
        }

        public bool CheckExistsFilePDF(string fileName)
        {
            return File.Exists(FilePathOf(fileName));
        }

        private static void Raise(Action raise)
        {
            Device.BeginInvokeOnMainThread(raise);
        }
    }
}
