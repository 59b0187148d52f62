/*
 * Drives a progress fill image for the weather forecast and a hover tooltip that reports the
 * working scientists and the time left. Awake wires pointer enter and exit to show and hide the
 * tooltip. ShowTooltip fetches the tooltip from the tooltip manager and keeps it in a field, which
 * ChangeProgress then uses to refresh the time while the tooltip stays visible. The time estimate
 * depends on the efficiency set through SetForecastEfficiency and on weather and mood data from
 * the injected controllers, so both must be in place before the first hover.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UI.Tooltips;
using UITools;
using Gameplay.Mood;
using Controllers.Weather;
using Controllers.Time;
using Language;

namespace UI.InfoPanels
{
    public class ForecastCycle : MonoBehaviour
    {
        [SerializeField]
        private Image progressImage;
        [SerializeField]
        private Image backgroundImage;
        [SerializeField]
        private EventTriggerComponent eventTriggerComponent;
        private const string hireWorkersTranslationKey = "Code.production.hireWorkers";
        private const string forecastFullTranslationKey = "Code.ForecastPanel.CannotForecast";

        private ForecastTooltip _forecastTooltip;
        private WeatherController _weatherController;
        private MoodController _moodController;
        private float _forecastEfficiency;

        [Zenject.Inject]
        private void Construct(MoodController moodController, WeatherController weatherController)
        {
            _moodController = moodController;
            _weatherController = weatherController;
        }

        /// <summary>
        /// Stored for GetTimeLabel, which divides the remaining forecast points by this value.
        /// </summary>
        public void SetForecastEfficiency(float forecastEfficiency)
        {
            _forecastEfficiency = forecastEfficiency;
        }

        public void ChangeProgress(float currentProgress)
        {
            progressImage.fillAmount = currentProgress;
            // The time label is refreshed only while the tooltip is visible, the forecast is not
            // full and there are scientists, since GetTimeLabel divides by their number.
            if (_forecastTooltip != null && _forecastTooltip.gameObject.activeSelf)
            {
                if (!_weatherController.IsForecastFull && _weatherController.ScientistsNumber != 0)
                {
                    _forecastTooltip.UpdateProductionTime(GetTimeLabel());
                }
            }
        }

        private void Awake()
        {
            eventTriggerComponent.OnPointerEnterAction += ShowTooltip;
            eventTriggerComponent.OnPointerExitAction += HideTooltip;
        }

        private void ShowTooltip(PointerEventData eventData)
        {
            _forecastTooltip = TooltipManager.Instance.GetTooltipByType<ForecastTooltip>();

            string timeLabel;
            // The checks go in this order so the hire prompt wins when there are no scientists,
            // even if the forecast is full, and GetTimeLabel is never reached with zero
            // scientists.
            if (_weatherController.ScientistsNumber == 0)
            {
                timeLabel = hireWorkersTranslationKey.Get();
            }
            else if(_weatherController.IsForecastFull)
            {
                timeLabel = forecastFullTranslationKey.Get();
            }
            else
            {
                timeLabel = GetTimeLabel();
            }

            _forecastTooltip.UpdateProductionText(_weatherController.ScientistsNumber,
                                        _moodController.GetCurrentWorkersEfficiencyModifier(), 1);

            _forecastTooltip.UpdateProductionTime(timeLabel);

            _forecastTooltip.Show();
        }

        private string GetTimeLabel()
        {
            // Dividing the remaining points by the per-scientist rate gives seconds, and dividing
            // those by the length of one game hour gives game hours. For example, 60 points left
            // with efficiency 0.5, mood modifier 1 and 2 scientists gives 60 seconds. With a
            // 480-second day an hour lasts 20 seconds, so gameHours is 3.
            float gameHours = (_weatherController.CurrentForecastCost - _weatherController.ForecastPoints)
                           / _forecastEfficiency / _moodController.GetCurrentWorkersEfficiencyModifier()
                           / _weatherController.ScientistsNumber;

            gameHours /= TimeController.DayLengthInSeconds / 24f;

            // The fractional hour becomes whole minutes, so 2.75 hours yields 45 and the label
            // reads "2h 45m". A zero remainder drops the minutes part.
            int minutes = Mathf.FloorToInt(60f * (gameHours - Mathf.FloorToInt(gameHours)));

            string timeLabel = NumbersContainer.GetFloatAsString(Mathf.FloorToInt(gameHours)) + "h";
            if (minutes != 0)
            {
                timeLabel += " " + NumbersContainer.GetNumberAsString(minutes) + "m";
            }
            return timeLabel;
        }

        private void HideTooltip(PointerEventData eventData)
        {            
            HideTooltip();
        }

        private void HideTooltip()
        {
            if (_forecastTooltip != null)
            {
                _forecastTooltip.Hide();
            }
        }
    }
}
