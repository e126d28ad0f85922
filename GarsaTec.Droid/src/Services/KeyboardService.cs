using System;
using Infra.Common.Droid.Services;
using Infra.Common.Form.Controls;
using Infra.Common.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(KeyboardService))]
namespace Infra.Common.Droid.Services
{
    /// <summary>
    /// The soft keyboard. This device has no screen and so no soft keyboard: it never opens, and the
    /// shown/hidden events are not raised.
    /// </summary>
    public class KeyboardService : IKeyboardService
    {
#pragma warning disable CS0067
        public event EventHandler KeyboardIsShown;
        public event EventHandler KeyboardIsHidden;
#pragma warning restore CS0067

        public void HideKeyboard()
        {
            (FocusControl.FocusedObject as VisualElement)?.Unfocus();
        }
    }
}
