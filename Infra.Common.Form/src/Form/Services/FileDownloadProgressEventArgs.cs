/*
 * Event data for download progress: the constructor copies its four arguments into public fields,
 * filename into FileName. ProgressPercentage is stored as passed in, not computed from the byte
 * counts.
 */
using System;

namespace Infra.Common.Form.Services
{
    public class FileDownloadProgressEventArgs:EventArgs
    {
        public string FileName;
        public int ProgressPercentage;
        public long BytesReceived;
        public long TotalBytesToReceive;

        public FileDownloadProgressEventArgs(string filename, int progressPercentage, long bytesReceived, long totalBytesToReceive)
        {
            FileName = filename;
            ProgressPercentage = progressPercentage;
            BytesReceived = bytesReceived;
            TotalBytesToReceive = totalBytesToReceive;
        }
    }
}
