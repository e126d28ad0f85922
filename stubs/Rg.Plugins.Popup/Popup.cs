// Stand-in for the Rg.Plugins.Popup package: the start-up hook the Android head calls.
namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>
        /// Takes the activity and its saved state as plain objects, so a head without Android types can call it.
        /// Nothing to prepare here: popups live in PopupNavigation.Instance.PopupStack.
        /// </summary>
        public static void Init(object context, object bundle)
        {
        }
    }
}
