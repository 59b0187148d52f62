/*
 * Drives one month cell of the weather panel, which has a day half and a night half. Each half has
 * an icon, a temperature with a C or F unit, a warning marker with a tooltip, an icon tooltip and
 * a forecast-in-progress marker. Callers fill the cell through the setters. Each Set method
 * reactivates the objects that the matching Disable method hid, so one cell can switch between
 * showing and hiding a half. Awake must run before the setters because it caches the normal text
 * colour, parses the highlight green, initialises the tooltip triggers and sets the localised
 * labels.
 */
using UI.Tooltips;
using UnityEngine;
using UnityEngine.UI;

public class WeatherMonth : MonoBehaviour
{
	[SerializeField]
	private TMPro.TextMeshProUGUI _monthName;

	[SerializeField]
	private Image _dayImage;

	[SerializeField]
	private Image _nightImage;

	[SerializeField]
	private TMPro.TextMeshProUGUI _dayTemperatureText;

	[SerializeField]
	private TMPro.TextMeshProUGUI _dayTemperatureUnitText;

	[SerializeField]
	private TMPro.TextMeshProUGUI _dayTemperatureDegreeText;

	[SerializeField]
	private TMPro.TextMeshProUGUI _nightTemperatureText;

	[SerializeField]
	private TMPro.TextMeshProUGUI _nightTemperatureUnitText;

	[SerializeField]
	private TMPro.TextMeshProUGUI _nightTemperatureDegreeText;

	[SerializeField]
	private TooltipTriggerUI _dayExclamationMark;

	[SerializeField]
	private TooltipTriggerUI _nightExclamationMark;

	[SerializeField]
	private TooltipTriggerUI _dayIconTooltipTrigger;

	[SerializeField]
	private TooltipTriggerUI _nightIconTooltipTrigger;

	[SerializeField]
	private Image _nightExclamationImage;

	[SerializeField]
	private GameObject _slash;

	[SerializeField]
	private TooltipTriggerUI _dayDevelopment;

	[SerializeField]
	private TooltipTriggerUI _nightDevelopment;

	[SerializeField]
	private TMPro.TextMeshProUGUI _dayForecastingText;

	[SerializeField]
	private TMPro.TextMeshProUGUI _nightForecastingText;

	private const string forecastBeingDevelopedTranslationKey = "Code.WeatherPanel.CurrentForecast";

	private const string forecastingTranslationKey = "Code.WeatherPanel.ForecastingLabel";

	private Color _initialColor;

	private Color _greenColor;

	private void Awake()
	{
		// The day temperature text's starting colour becomes the unhighlighted colour for all six
		// temperature texts in SetTemperatureHighlight.
		_initialColor = _dayTemperatureText.color;
		// The parsed green is shared by the temperature highlight and the super-moon warning tint.
		ColorUtility.TryParseHtmlString("#4AFC9E", out _greenColor);
		// Only these four triggers get Init. The two development markers only receive their id.
		_dayExclamationMark.Init();
		_nightExclamationMark.Init();
		_dayIconTooltipTrigger.Init();
		_nightIconTooltipTrigger.Init();
		// Both development markers show the same localised tooltip, and their texts are set once
		// here and not changed by the setters.
		_dayDevelopment.SetId(Language.LEManager.Get("Code.WeatherPanel.CurrentForecast"));
		_nightDevelopment.SetId(Language.LEManager.Get("Code.WeatherPanel.CurrentForecast"));
		_dayForecastingText.text = Language.LEManager.Get("Code.WeatherPanel.ForecastingLabel");
		_nightForecastingText.text = Language.LEManager.Get("Code.WeatherPanel.ForecastingLabel");
	}

	public void SetMonth(string monthName)
	{
		_monthName.text = monthName;
	}

	public void SetDayImage(Sprite dayImage, bool highlight = false)
	{
		// Showing the day icon also shows the slash separator between the day and night halves.
		_dayImage.gameObject.SetActive(true);
		_dayImage.sprite = dayImage;
		_slash.SetActive(true);
	}

	public void SetNightImage(Sprite nightImage, bool isSuperMoon, bool highlight = false)
	{
		_nightImage.gameObject.SetActive(true);
		// The night unit text is reactivated here, while the day unit text is reactivated in
		// SetDayTemperature.
		_nightTemperatureUnitText.gameObject.SetActive(true);
		_nightImage.sprite = nightImage;
		// For example, isSuperMoon true tints the night warning image green, and false tints it
		// yellow.
		_nightExclamationImage.color = (isSuperMoon ? _greenColor : Color.yellow);
		_slash.SetActive(true);
	}

	public void SetDayTemperature(string dayTemperature)
	{
		_dayTemperatureText.gameObject.SetActive(true);
		_dayTemperatureUnitText.gameObject.SetActive(true);
		_dayTemperatureText.text = dayTemperature;
		// The unit letter follows the global setting at call time, so changing the setting only
		// takes effect when the temperature is set again.
		if (Settings.GameSettings.Instance.Temperature == Settings.TemperatureUnits.Celsius)
		{
			_dayTemperatureUnitText.text = "C";
		}
		else
		{
			_dayTemperatureUnitText.text = "F";
		}
	}

	public void SetNightTemperature(string nightTemperature)
	{
		_nightTemperatureText.gameObject.SetActive(true);
		_nightTemperatureText.text = nightTemperature;
		// The night value is the only thing reactivated here. Its unit text comes back through
		// SetNightImage.
		if (Settings.GameSettings.Instance.Temperature == Settings.TemperatureUnits.Celsius)
		{
			_nightTemperatureUnitText.text = "C";
		}
		else
		{
			_nightTemperatureUnitText.text = "F";
		}
	}

	/// <summary>
	/// DisableDay also hides the slash, which stays hidden until either image setter shows it
	/// again.
	/// </summary>
	public void DisableDay()
	{
		_dayTemperatureText.gameObject.SetActive(value: false);
		_dayTemperatureUnitText.gameObject.SetActive(value: false);
		_dayImage.gameObject.SetActive(value: false);
		_dayExclamationMark.gameObject.SetActive(value: false);
		_slash.SetActive(value: false);
	}

	/// <summary>
	/// Neither disable method touches the degree symbols or the development markers.
	/// </summary>
	public void DisableNight()
	{
		_nightTemperatureText.gameObject.SetActive(value: false);
		_nightTemperatureUnitText.gameObject.SetActive(value: false);
		_nightImage.gameObject.SetActive(value: false);
		_nightExclamationMark.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// isNight true makes the three night texts green and returns the day texts to the cached
	/// colour, and false does the reverse.
	/// </summary>
	public void SetTemperatureHighlight(bool isNight)
	{
		_dayTemperatureText.color = (isNight ? _initialColor : _greenColor);
		_nightTemperatureText.color = (isNight ? _greenColor : _initialColor);
		_dayTemperatureUnitText.color = (isNight ? _initialColor : _greenColor);
		_nightTemperatureUnitText.color = (isNight ? _greenColor : _initialColor);
		_dayTemperatureDegreeText.color = (isNight ? _initialColor : _greenColor);
		_nightTemperatureDegreeText.color = (isNight ? _greenColor : _initialColor);
	}

	/// <summary>
	/// The tooltip id changes only when the marker is shown, so a hidden marker keeps its previous
	/// text.
	/// </summary>
	public void SetDayExclamationMarks(bool isVisible, string tooltipText)
	{
		_dayExclamationMark.gameObject.SetActive(isVisible);
		if (isVisible)
		{
			_dayExclamationMark.SetId(tooltipText);
		}
	}

	public void SetNightExclamationMarks(bool isVisible, string tooltipText)
	{
		_nightExclamationMark.gameObject.SetActive(isVisible);
		if (isVisible)
		{
			_nightExclamationMark.SetId(tooltipText);
		}
	}

	/// <summary>
	/// forDay chooses between the day and night icon tooltips.
	/// </summary>
	public void SetTooltipText(string tooltipText, bool forDay)
	{
		if (forDay)
		{
			_dayIconTooltipTrigger.SetId(tooltipText);
		}
		else
		{
			_nightIconTooltipTrigger.SetId(tooltipText);
		}
	}

	public void SetDayDevelopmentActive(bool active)
	{
		_dayDevelopment.gameObject.SetActive(active);
	}

	public void SetNightDevelopmentActive(bool active)
	{
		_nightDevelopment.gameObject.SetActive(active);
	}
}
