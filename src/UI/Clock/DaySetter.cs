/*
 * Shows the current day number, a calendar sprite and the localized month name. The label is
 * redrawn when the time controller reports a new day or when the language changes. Both handlers
 * use the controller stored by Init, and OnDestroy unsubscribes from both events.
 */
using Controllers.Time;
using Language;
using TMPro;
using UnityEngine;

namespace UI.Clock
{
    public class DaySetter : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI dayNumberLabel;
        [SerializeField] private string monthTranslationKey;

        private TimeController _timeController;
        
        public void Init(TimeController timeController)
        {
            _timeController = timeController;
            _timeController.OnDayChanged += SetDayAndMonth;
            LEManager.OnLanguageChanged += SetMonthNameOnLanguagechanged;
        }

        private void SetDayAndMonth(int day)
        {
            // The translation key is the configured prefix followed by the name of the month
            // number cast to EMonth.
            dayNumberLabel.text = $"{day} <sprite name=calendar> {LEManager.Get($"{monthTranslationKey}{(EMonth)_timeController.Month}")}";
        }
        
        private void SetMonthNameOnLanguagechanged()
        {
            SetDayAndMonth(TimeController.Day);
        }

        private void OnDestroy()
        {
            _timeController.OnDayChanged -= SetDayAndMonth;
            LEManager.OnLanguageChanged -= SetMonthNameOnLanguagechanged;
        }
    }
}
