/*
 * The base for menus. It exposes show and hide events for the menu itself and for its child
 * panels. Subclasses raise them through the protected On* methods, and MenuPanelsHandler
 * subscribes to them.
 */
using System;
using UnityEngine;

namespace UI.EscMenu
{
    public class BaseMenu : MonoBehaviour
    {
        public event System.Action Shown;
        public event System.Action Hidden;
        public event System.Action<MenuPanel> MenuPanelShown;
        public event System.Action<MenuPanel> MenuPanelHidden;

        protected void OnPanelShow(MenuPanel menuPanel)
        {
            MenuPanelShown?.Invoke(menuPanel);
        }
        protected void OnPanelHide(MenuPanel menuPanel)
        {
            MenuPanelHidden?.Invoke(menuPanel);
        }

        protected void OnShow()
        {
            Shown?.Invoke();
        }
        protected void OnHide()
        {
            Hidden?.Invoke();
        }
    }
}
