/*
 * A back button that re-activates the injected menu canvas. Its click listener is registered only
 * once Zenject calls Init.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;


namespace UI.EscMenu
{
	public class BackPanelCanvas : MonoBehaviour
	{
		[SerializeField] private Button backBtn;
		
		private MenuCanvas _menuCanvas;
		
		[Inject]
		public void Init(MenuCanvas menuCanvas)
		{
			_menuCanvas = menuCanvas;
			backBtn.onClick.AddListener(BackToMenu);
		}
		
		private void BackToMenu()
		{
			_menuCanvas.gameObject.SetActive(true);
		}
	}
}
