/*
 * Keeps a sibling BaseMenu's panels and buttons consistent. It remembers the current panel and the
 * last clicked MenuButton, hides the previous panel when a different one is shown, and re-enables
 * the previous button when another is clicked or a panel closes. It also un-highlights enabled
 * buttons when the menu hides.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI.EscMenu
{
	[RequireComponent(typeof(BaseMenu))]
	public class MenuPanelsHandler : MonoBehaviour
	{
		private List<MenuButton> _menuButtons;
		private MenuPanel _currentMenuPanel;
		private MenuButton _currentClickedMenuButton;
		private BaseMenu _menu;
		
		public void Awake()
		{
			_menu = GetComponent<BaseMenu>();
			_menu.Hidden += OnMenuHidden;
			_menu.MenuPanelShown += OnPanelShow;
			_menu.MenuPanelHidden += OnPanelHide;
			
			// The true argument includes inactive children. Buttons created after Awake are not
			// tracked.
			_menuButtons = new List<MenuButton>(GetComponentsInChildren<MenuButton>(true));
			for (int i = 0; i < _menuButtons.Count; i++)
			{
				_menuButtons[i].ButtonClicked += OnMenuButtonClicked;
			}
		}

		private void OnMenuHidden()
		{
			for (int i = 0; i < _menuButtons.Count; i++)
			{
				if (_menuButtons[i].Enabled)
					_menuButtons[i].ForceUnhighlight();
			}
		}

		private void OnPanelShow(MenuPanel panel)
		{
			// Showing the panel that is already current keeps it open.
			if (_currentMenuPanel != null && _currentMenuPanel != panel)
			{
				_currentMenuPanel.HidePanel();
				_currentMenuPanel = null;
			}
			
			_currentMenuPanel = panel;
		}

		private void OnPanelHide(MenuPanel panel)
		{
			// A null panel, as MenuCanvas sends on child close, skips hiding and leaves
			// _currentMenuPanel unchanged, but still restores the clicked button.
			if (panel != null)
			{
				panel.HidePanel();
				_currentMenuPanel = null;
			}

			UpdateMenuButtonsState();
		}

		private void OnMenuButtonClicked(MenuButton menuButton)
		{
			// Clicking the same button again keeps it as the current one without re-enabling it.
			if (_currentClickedMenuButton != null && _currentClickedMenuButton != menuButton)
				_currentClickedMenuButton.Enabled = true;

			_currentClickedMenuButton = menuButton;
		}

		public void UpdateMenuButtonsState()
		{
			if (_currentClickedMenuButton != null)
				_currentClickedMenuButton.Enabled = true;
		}
		
		private void OnDestroy()
		{
			for (int i = 0; i < _menuButtons.Count; i++)
			{
				_menuButtons[i].ButtonClicked -= OnMenuButtonClicked;
			}

			if (_menu != null)
			{
				_menu.Hidden -= OnMenuHidden;
				_menu.MenuPanelHidden -= OnPanelHide;
				_menu.MenuPanelShown -= OnPanelShow;
			}
		}
	}
}
