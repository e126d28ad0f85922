// Stand-in for the Plugin.Toast package: a short non-modal message; headless, it goes to whoever listens (else the console).
using System;
using System.Threading;

namespace Plugin.Toast
{
    public interface IToastPopUp
    {
        void ShowToastMessage(string message);
    }

    public static class CrossToastPopUp
    {
        static readonly Lazy<IToastPopUp> s_current = new Lazy<IToastPopUp>(() => new ToastPopUp(), LazyThreadSafetyMode.PublicationOnly);

        public static IToastPopUp Current => s_current.Value;

        /// <summary>Raised with the text of each toast shown.</summary>
        public static event Action<string> ToastShown;

        /// <summary>The text of the latest toast, or null if none has been shown.</summary>
        public static string LastMessage { get; private set; }

        class ToastPopUp : IToastPopUp
        {
            public void ShowToastMessage(string message)
            {
                LastMessage = message;
                var shown = ToastShown;
                if (shown != null)
                    shown(message);
                else
                    Console.WriteLine("TOAST: " + message);
            }
        }
    }
}
