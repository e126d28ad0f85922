using Xamarin.Forms;

namespace Infra.Common.Form.Controls
{
    /// <summary>
    /// Editor drawn with a rounded border by the platform renderer.
    /// </summary>
    public class RoundBorderEditor : Editor
    {
        public static readonly BindableProperty KeepKeyboardShowProperty =
            BindableProperty.Create(nameof(KeepKeyboardShow), typeof(bool), typeof(RoundBorderEditor), false);

        public RoundBorderEditor()
        {
            FocusControl.Track(this);
        }

        /// <summary>
        /// While this editor has the focus, touches elsewhere leave the keyboard open.
        /// </summary>
        public bool KeepKeyboardShow
        {
            get { return (bool) GetValue(KeepKeyboardShowProperty); }
            set { SetValue(KeepKeyboardShowProperty, value); }
        }
    }
}
