using System;
using UnityEngine;

namespace BrinoNia.Launcher.Runtime
{
    /// <summary>
    /// Opens the "more games" launcher. Without a launcher window to show, closing is immediate:
    /// the game quits when asked to on close, otherwise onClosed runs.
    /// </summary>
    public static class LauncherManager
    {
        /// <summary>
        /// Raised with quitOnClose and onClosed for a launcher window to show itself.
        /// </summary>
        public static event Action<bool, Action> OnShow;

        public static void Show(bool quitOnClose, Action onClosed = null)
        {
            if (OnShow != null)
            {
                OnShow(quitOnClose, onClosed);
                return;
            }

            if (quitOnClose)
            {
                Application.Quit();
            }

            onClosed?.Invoke();
        }
    }
}
