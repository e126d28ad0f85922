/*
 * Carries the outcome of a file download to event handlers: whether the file was saved, plus its
 * path and name.
 */
using System;

namespace Infra.Common.Form.Services
{
    public class FileDownloadEventArgs : EventArgs
    {
        public bool FileSaved = false;
        public string FilePath = "";
        public string FileName = "";

        public FileDownloadEventArgs(bool fileSaved, string path, string filename)
        {
            this.FileSaved = fileSaved;
            this.FilePath = path;
            this.FileName = filename;
        }
    }
}
