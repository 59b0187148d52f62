/*
 * Hides a search tip. A click on the input field, the tip or the search button hides it for the
 * rest of the session through a static flag. The cancel trigger also writes a PlayerPrefs key that
 * keeps it hidden in later sessions. Awake checks both and hides the tip at once if either is set.
 */
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Menu.CityFinder
{
	public class CityFinderTip : MonoBehaviour
	{
		[SerializeField] private EventTriggerComponent inputFieldTrigger;
		[SerializeField] private EventTriggerComponent tipTrigger;
		[SerializeField] private EventTriggerComponent tipCancelTrigger;
		[SerializeField] private EventTriggerComponent searchBtnTrigger;

		public const string BlockKey = "CityFinderTipBlock";
		
		private static bool _wasOpened;

		private void Awake()
		{
			inputFieldTrigger.OnPointerClickAction += OnClickToDisable;
			tipTrigger.OnPointerClickAction += OnClickToDisable;
			tipCancelTrigger.OnPointerClickAction += OnClickToDisablePermanently;
			searchBtnTrigger.OnPointerClickAction += OnClickToDisable;

			// Only the presence of the key is checked; the stored value 1 is never read.
			if (_wasOpened || PlayerPrefs.HasKey(BlockKey))
			{
				Disable(false);
			}
		}

		private void OnDestroy()
		{
			inputFieldTrigger.OnPointerClickAction -= OnClickToDisable;
			tipTrigger.OnPointerClickAction -= OnClickToDisable;
			tipCancelTrigger.OnPointerClickAction -= OnClickToDisablePermanently;
			searchBtnTrigger.OnPointerClickAction -= OnClickToDisable;
		}

		private void OnClickToDisable(PointerEventData data)
		{
			Disable(false);
		}

		private void OnClickToDisablePermanently(PointerEventData data)
		{
			Disable(true);
		}

		private void Disable(bool permanently)
		{
			_wasOpened = true;
			if (permanently)
			{
				PlayerPrefs.SetInt(BlockKey, 1);
			}
			gameObject.SetActive(false);
		}
	}
}
