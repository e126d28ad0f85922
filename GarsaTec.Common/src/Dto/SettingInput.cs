/*
 * Settings request: the client's time, the current app and data versions, and the platform.
 */
using System;

namespace GarsaTec.Common.Dto
{
    public class SettingInput
    {
        public DateTime ClientTime { get; set; }
        public string CurrentAppVersion { get; set; }
        public string CurrentDataVersion { get; set; }
        public string Platform { get; set; }
    }
}
