using Android.Content;
using Infra.Common.Droid.Services;
using Infra.Common.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(ClipboardService))]
namespace Infra.Common.Droid.Services
{
    /// <summary>
    /// Puts text on the device clipboard as a plain-text clip.
    /// </summary>
    public class ClipboardService : IClipboardService
    {
        public void CopyToClipboard(string text)
        {
            var clipboard = (ClipboardManager)Android.App.Application.Context.GetSystemService(Context.ClipboardService);
            clipboard.PrimaryClip = ClipData.NewPlainText(text, text);
        }
    }
}
