/*
 * A menu panel whose exit button, wired in Awake after the base setup, calls LauncherManager.Show
 * with true and null.
 */
using BrinoNia.Launcher.Runtime;
using UI.EscMenu;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ExitInfoWindow : MenuPanel
    {
        [SerializeField] private Button exitGameButton;
        
        protected override void Awake()
        {
            base.Awake();
            exitGameButton.onClick.AddListener(ShowLauncher);
        }

        private void ShowLauncher()
        {
            LauncherManager.Show(true, null);
        }
    }
}
