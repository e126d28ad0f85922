// Stand-in for the Rg.Plugins.Popup package: the start-up hook and the back-button hand-off the Android head calls.
using System;
using System.Linq;
using Rg.Plugins.Popup.Services;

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

        /// <summary>
        /// The back button goes to the popup on top, which closes unless its OnBackButtonPressed keeps it (true).
        /// Returns whether a popup was open; with none, backPressedHandler (the activity's own back) runs.
        /// </summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var top = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (top == null)
            {
                backPressedHandler?.Invoke();
                return false;
            }
            if (!top.SendBackButtonPressed())
                PopupNavigation.Instance.PopAsync();
            return true;
        }
    }
}
