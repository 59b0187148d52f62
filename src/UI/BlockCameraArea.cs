/*
 * Pauses the active game camera while the pointer is over this UI element, and resumes it on exit
 * or when the component is disabled mid-hover.
 */
using Cameras;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
	public class BlockCameraArea : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		private bool _isBlock;

		public void OnPointerEnter(PointerEventData eventData)
		{
			GameCamera.Active.PauseGameCamera();
			_isBlock = true;
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			GameCamera.Active.UnpauseGameCamera();
			_isBlock = false;
		}

		private void OnDisable()
		{
			if (_isBlock)
			{
				GameCamera.Active.UnpauseGameCamera();
				_isBlock = false;
			}
		}
	}
}
