/*
 * The base for menu child windows. A window starts hidden, and ShowPanel stores a close callback
 * and shows it. CloseWindow, which the optional back button also triggers, invokes that callback
 * and then hides the window. Every visibility change raises ActiveStateChanged.
 */
using System;
using Core.Configs;
using UnityEngine;
using UnityEngine.UI;

namespace UI.EscMenu
{
	public abstract class MenuPanel : MonoBehaviour
	{
		[SerializeField] private Button backButton;
		public event Action<bool> ActiveStateChanged;

		protected Action _onCloseCallback;
		
		protected virtual void Awake()
		{
			SetActiveState(false);
		}

		protected virtual void Start()
		{
			if (backButton != null)
			{
				backButton.onClick.AddListener(CloseWindow);
			}
		}

		protected virtual void SetActiveState(bool active)
		{
			gameObject.SetActive(active);
			ActiveStateChanged?.Invoke(active);
		}

		public virtual void ShowPanel(Action onCloseCallback)
		{
			_onCloseCallback = onCloseCallback;
			SetActiveState(true);
		}

		/// <summary>
		/// Drops the callback without calling it, so only CloseWindow notifies the owner.
		/// </summary>
		public virtual void HidePanel()
		{
			SetActiveState(false);
			if (_onCloseCallback != null)
			{
				_onCloseCallback = null;
			}
		}

		public virtual void CloseWindow()
		{
			_onCloseCallback?.Invoke();
			HidePanel();
		}
	}
}
