/*
 * Localizes the city search field's placeholder. Start subscribes to the static language-change
 * event and applies the text at once if the current language is already loaded. OnDestroy
 * unsubscribes, so the static event stops referring to a destroyed component. The static
 * InputFiledFirstClick flag is cleared in Start and set by FocusOnInputField.
 */
using System.Collections;
using DecisionPopup;
using Language;
using TMPro;
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Menu.CityFinder
{
	public class CityFinderController : MonoBehaviour
	{
		[SerializeField] private TextMeshProUGUI placeholderLabel;
		[SerializeField] private EventTriggerComponent finderTrigger;
		[SerializeField] private TMP_InputField inputField;

		[Inject]
		private DecisionPopupController _decisionPopupController;

		private const string ChooseCityTranslationKey = "StaticTranslate.ChooseYourCity";
		private const string PreviewLocationTranslationKey = "StaticTranslate.PreviewLocation";
		private const string ProloguePopupNotAvailableButCanBrowserLabelTranslationKey = "Code.cityFinder.prologuePopupNotAvailableButCanBrowserLabel";

		/// <summary>
		/// Static, so one value is shared by all instances and outlives the component.
		/// </summary>
		public static bool InputFiledFirstClick;

		private void Start()
		{
			LEManager.OnLanguageChanged += OnLanguageChanged;
			if (LEManager.Instance.CurrentLaungageLoad)
			{
				OnLanguageChanged();
			}

			inputField.onSelect.AddListener(OnClick);
			InputFiledFirstClick = false;
		}

		private void OnDestroy()
		{
			LEManager.OnLanguageChanged -= OnLanguageChanged;
			inputField.onSelect.RemoveListener(OnClick);
		}

		private void OnLanguageChanged()
		{
			placeholderLabel.text = LEManager.Get(ChooseCityTranslationKey);
		}
		
		private void OnClick(string data)
		{
		}

		private IEnumerator DeselectDelayed()
		{
			// Waits one frame, then clears the EventSystem's selection.
			yield return null;
			EventSystem.current.SetSelectedGameObject(null);
		}

		private void FocusOnInputField()
		{
			InputFiledFirstClick = true;
			inputField.Select();
		}
	}
}
