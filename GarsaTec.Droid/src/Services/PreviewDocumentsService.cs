using System;
using Infra.Common.Droid.Services;
using Infra.Common.Form.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(PreviewDocumentsService))]
namespace Infra.Common.Droid.Services
{
    /// <summary>
    /// Opens a ticket PDF that Downloader saved, in the device's viewer for its address.
    /// </summary>
    public class PreviewDocumentsService : IPreviewDocumentsService
    {
        public void OpenFilePDF(string fileName)
        {
            Device.OpenUri(new Uri(Downloader.FilePathOf(fileName)));
        }
    }
}
