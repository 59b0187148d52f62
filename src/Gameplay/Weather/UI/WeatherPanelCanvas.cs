/*
 * Opens and closes the weather panel when the research laws canvas reports a weather button click,
 * and keeps that button's icon, colour and tooltip in step with the weather. Opening rebuilds the
 * panel, blurs the background, fades the panel in and pauses gameplay; closing reverses this and
 * unsubscribes the panel. Construct wires events from injected controllers, Start hides the panel,
 * and OnDestroy removes every subscription.
 */
using Controllers.Pausing;
using Controllers.Time;
using Controllers.Weather;
using DG.Tweening;
using Language;
using TransmissionSystem.UI;
using UI;
using UITools;
using UnityEngine;
using Zenject;

namespace Gameplay.Weather.UI
{
    public class WeatherPanelCanvas : HiddenUIObject
    {
        [SerializeField] private WeatherPanel _weatherPanel;
        [SerializeField] private Blur _blur;
        [SerializeField] private CanvasGroup canvasGroup;

        private const string
            weatherButtonDescriptionTranslationKey = "Simple_Tooltip_Desc_Weather_Btn";

        private WeatherController _weatherController;
        private ResearchLawsCanvas _researchLawsCanvas;
        private PauseController _pauseController;
        /// <summary>
        /// Mirrors the panel object's active state and is flipped on each click.
        /// </summary>
        private bool _isPanelVisible;
        private Color _greenColor;
        private string _weatherButtonDescription;

        [Inject] private TransmissionCanvas _transmissionCanvas;


        [Inject]
        private void Construct(ResearchLawsCanvas researchLawsCanvas, WeatherController weatherController,
            PauseController pauseController)
        {
            _researchLawsCanvas = researchLawsCanvas;
            _researchLawsCanvas.OnWeatherClicked += ChangePanelVisibility;
            _weatherController = weatherController;
            _weatherController.OnWeatherChanged += UpdateWeatherButton;
            _weatherController.OnWeatherChangedImmediately += UpdateWeatherButton;
            _pauseController = pauseController;
        }

        private void Start()
        {
            _weatherPanel.gameObject.SetActive(false);
            _isPanelVisible = false;
            _weatherPanel.OnPanelClose += PanelClosed;
            ColorUtility.TryParseHtmlString("#4AFC9E", out _greenColor);
            _weatherButtonDescription = LEManager.Get(weatherButtonDescriptionTranslationKey);
        }

        /// <summary>
        /// Does nothing while hidden; when visible it asks the canvas to unselect the weather
        /// button.
        /// </summary>
        public void ClosePanel()
        {
            if (_isPanelVisible)
            {
                _researchLawsCanvas.SetWeatherButtonAsUnselected();
            }
        }

        private void ChangePanelVisibility()
        {
            // Active state is set from the old flag before the flag flips, so both stay in step.
            _weatherPanel.gameObject.SetActive(!_isPanelVisible);
            _isPanelVisible = !_isPanelVisible;
            if (_isPanelVisible)
            {
                _weatherPanel.ShowPanel();
                _blur.MakeBlur();
                // Alpha is reset to 0 first so each opening fades in from fully transparent over
                // 0.25 seconds.
                canvasGroup.alpha = 0f;
                canvasGroup.DOFade(1f, 0.25f);
                _pauseController.PauseGameplay();
                _transmissionCanvas.HidePanelIfActive();
            }
            else
            {
                _weatherPanel.ClosePanel();
                _blur.Hide();
                _pauseController.UnpauseGameplay();
            }
        }

        /// <summary>
        /// Green marks a super moon at night; yellow marks any other warning, which by
        /// GetExclamationTooltipText can only be a daytime mega storm; otherwise the icon stays
        /// white.
        /// </summary>
        private void UpdateWeatherButton(WeatherState newWeather)
        {
            var isNight = TimeController.IsNight();
            var icon = _weatherPanel.GetWeatherIcon(newWeather, isNight);
            var exclamationText = _weatherPanel.GetExclamationTooltipText(newWeather, isNight);
            var color = Color.white;
            if (isNight && newWeather.IsSuperMoon())
            {
                color = _greenColor;
            }
            else if (exclamationText != "")
            {
                color = Color.yellow;
            }

            // The base description is cached in Start; a warning is appended after a blank line,
            // and the final flag tells the button whether a warning exists.
            string weatherButtonDescription = _weatherButtonDescription;
            if (exclamationText != "")
            {
                weatherButtonDescription += "\n\n" + exclamationText;
            }

            _researchLawsCanvas.SetWeatherButtonIcon(icon, color, weatherButtonDescription, exclamationText != "");
        }

        /// <summary>
        /// Handles the panel's own close click by unselecting the weather button on the research
        /// laws canvas.
        /// </summary>
        private void PanelClosed()
        {
            _researchLawsCanvas.SetWeatherButtonAsUnselected();
        }

        private void OnDestroy()
        {
            _researchLawsCanvas.OnWeatherClicked -= ChangePanelVisibility;
            _weatherPanel.OnPanelClose -= PanelClosed;
            _weatherController.OnWeatherChanged -= UpdateWeatherButton;
            _weatherController.OnWeatherChangedImmediately -= UpdateWeatherButton;
        }
    }
}
