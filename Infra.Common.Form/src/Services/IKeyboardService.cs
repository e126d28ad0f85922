using System;

namespace Infra.Common.Services
{
    /// <summary>
    /// Platform service for the soft keyboard.
    /// </summary>
    public interface IKeyboardService
    {
        event EventHandler KeyboardIsShown;
        event EventHandler KeyboardIsHidden;

        /// <summary>
        /// Closes the soft keyboard if it is open.
        /// </summary>
        void HideKeyboard();
    }
}
