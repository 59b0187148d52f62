/*
 * Shows a structure's forecast work in an info panel: the progress of the current forecast and
 * which day and half-day the next forecast covers, or a header warning when no more forecasts can
 * be made. ShowModuleWithStructure attaches to the structure's ForecastWork events, and
 * OnPanelClose removes those handlers and the warning, so the two calls must come in pairs. Awake
 * caches the translated strings that UpdateCurrentForecast puts together.
 */
using System;
using Controllers.Time;
using Core;
using Gameplay.Weather;
using TMPro;
using UnityEngine;

namespace UI.InfoPanels.NestedUIElements
{
    public class ForecastPanel : ModulePanelWithStructure
    {
        [SerializeField] private ForecastCycle forecastCycle = default;
        [SerializeField] private TextMeshProUGUI panelLabel = default;
        [SerializeField] private TextMeshProUGUI currentForecastLabel = default;
        [SerializeField] private InfoPanelHeader infoPanelHeader = default;

        private const string panelLabelKey = "Code.WeatherPanel.CurrentForecast";
        private const string dayTranslationKey = "StaticTranslate.Day";
        private const string nightTimeTranslationKey = "Code.InfoPanel.night";
        private const string dayTimeTranslationKey = "Code.InfoPanel.day";
        private const string forecastFullTranslationKey = "Code.ForecastPanel.CannotForecast";

        private ForecastWork _forecastWork;

        private string _dayText;
        private string _nightTimeText;
        private string _dayTimeText;
        private string _forecastFullText;

        /// <summary>
        /// Reads each translation once, so UpdateCurrentForecast only has to concatenate cached
        /// strings.
        /// </summary>
        public void Awake() 
        {
            panelLabel.text = Language.LEManager.Get(panelLabelKey) + ":";
            _dayText = Language.LEManager.Get(dayTranslationKey);
            _nightTimeText = Language.LEManager.Get(nightTimeTranslationKey);
            _dayTimeText = Language.LEManager.Get(dayTimeTranslationKey);
            _forecastFullText = Language.LEManager.Get(forecastFullTranslationKey);
        }

        public override void ShowModuleWithStructure(Gameplay.Rebuilding.Structure structure)
        {
            _forecastWork = structure.ForecastWork;
            // These handlers stay attached until OnPanelClose, which only detaches from the work
            // held in _forecastWork, so it must run before another structure replaces that field.
            _forecastWork.OnProgressUpdated += UpdateProgress;
            _forecastWork.OnForecastChanged += UpdateCurrentForecast;
            forecastCycle.SetForecastEfficiency(structure.Draft.MeteorologistEfficiencyPerGTS);
            UpdateCurrentForecast();
        }

        public override void OnPanelClose()
        {
            infoPanelHeader.RemoveWarning(forecastFullTranslationKey);
            // Needs a prior ShowModuleWithStructure, because _forecastWork is null until then.
            _forecastWork.OnProgressUpdated -= UpdateProgress;
            _forecastWork.OnForecastChanged -= UpdateCurrentForecast;
        }

        private void UpdateProgress(float progress)
        {
            forecastCycle.ChangeProgress(progress);
        }

        private void UpdateCurrentForecast()
        {
            // When full, the label is emptied and the progress is left as it was; the translation
            // key doubles as the warning key, so RemoveWarning can find the same entry later.
            if (_forecastWork.IsForecastFull)
            {
                currentForecastLabel.text = "";
                infoPanelHeader.AddWarning(forecastFullTranslationKey, _forecastFullText);
                return;
            }
            
            infoPanelHeader.RemoveWarning(forecastFullTranslationKey);
            forecastCycle.ChangeProgress(_forecastWork.Progress);
            // Each forecast step covers half a day. Example: DevelopedForecast 0 gives Day + 0 and
            // (0 + 1) % 2 = 1, so tonight; 1 gives Day + 1 with remainder 0, so daytime; 2 gives
            // Day + 1 with remainder 1, so that night.
            int day = TimeController.Day + (_forecastWork.DevelopedForecast + 1)/2;

            // An odd DevelopedForecast + 1 picks the night text, an even one the daytime text.
            if ((_forecastWork.DevelopedForecast +1) % 2 > 0.001f)
            {
                currentForecastLabel.text = _dayText + " " + NumbersContainer.GetNumberAsString(day) + ", " +
                                            _nightTimeText;
            }
            else
            {
                currentForecastLabel.text = _dayText + " " + NumbersContainer.GetNumberAsString(day) + ", " +
                                            _dayTimeText;
            }
        }
    }
}
