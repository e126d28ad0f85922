using Xamarin.Forms;

namespace Infra.Common.Form.Controls
{
    /// <summary>
    /// The control that has the input focus, so the platform can tell whether a touch should leave
    /// the keyboard open. RoundBorderEntry and RoundBorderEditor set it when they gain focus and
    /// clear it when they lose it.
    /// </summary>
    public static class FocusControl
    {
        public static object FocusedObject { get; set; }

        internal static void Track(VisualElement element)
        {
            element.Focused += (s, e) => FocusedObject = s;
            element.Unfocused += (s, e) =>
            {
                if (ReferenceEquals(FocusedObject, s))
                {
                    FocusedObject = null;
                }
            };
        }
    }
}
