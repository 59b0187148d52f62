/*
 * Top-bar canvas that shows the temperature in the unit chosen in settings, the mission count,
 * technology research progress and scientific materials. It also owns the laws, technology,
 * weather and objectives toggle buttons. Laws, technology and weather clicks are forwarded as
 * OnResearchClicked or OnWeatherClicked, while the objectives button slides the objective list in
 * and out through the injected ObjectiveCanvas. The last temperature is cached so that a settings
 * change can redraw it in the new unit.
 */
using System;
using Controllers.Weather;
using Gameplay.Research;
using Gameplay.Units.Cursors;
using Settings;
using TMPro;
using UI.Tooltips;
using UITools;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Debug = UnityEngine.Debug;


public class ResearchLawsCanvas : HiddenUIObject
{
    #region SERIALIZED FIELDS

   [Header("Daily Report")]
   [SerializeField]
   private TextMeshProUGUI temperatureDisplay;
   
   [SerializeField]
   private TextMeshProUGUI temperatureUnitDisplay;

   [SerializeField]
   private InteractableButton objectivesBtn;

   [SerializeField]
   private TextMeshProUGUI objectivesCounter;

   [Header("Research")]
   [SerializeField]
   private InteractableButton technologyBtn;

   [SerializeField]
   private Image technologyResearchProgressBar;

   [SerializeField]
   private TextMeshProUGUI scientificMaterialsCounter;

   [Header("Settings Buttons")]
   [SerializeField]
   private InteractableButton lawsBtn;

   [SerializeField]
   private InteractableButton weatherBtn;

   [SerializeField]
   private Image weatherExclamationMark;
   
   [SerializeField]
   private TooltipTriggerUI weatherBtnTooltip;

   #endregion

    [Inject]
    private WeatherController _weatherController;
    
    private ObjectiveCanvas _objectiveCanvas;

    /// <summary>
    /// True while the objective list is shown. Start sets it to true, and every objectives toggle
    /// flips it.
    /// </summary>
    private bool _objectivesVisible;
    
    /// <summary>
    /// Last temperature received, treated as Celsius, kept so that UpdateTemperatureDisplay can
    /// redraw the label after a unit change.
    /// </summary>
    private float _lastTemperature;

   public event Action<ResearchGroup> OnResearchClicked;
   public event Action OnWeatherClicked;

   public InteractableButton TechnologyButton => technologyBtn;
   public InteractableButton LawsButton => lawsBtn;

   /// <summary>
   /// Receives the objective canvas and subscribes to its mission count, so the counter follows
   /// every spawn and removal.
   /// </summary>
   [Inject]
   public virtual void Inject(ObjectiveCanvas objectiveCanvas)
   {
      _objectiveCanvas = objectiveCanvas;
      _objectiveCanvas.OnMissionsUpdated += UpdateMissionsCounter;
   }

   private void Start()
   {
      _weatherController.OnTemperatureChange += ChangeTemperatureDisplay;

      lawsBtn.OnSelect += ChangeLawsVisibility;
      technologyBtn.OnSelect += ChangeTechnologyVisibility;

      weatherBtn.OnSelect += ShowWeatherPanel;
      weatherBtn.OnUnselect += HideWeatherPanel;

      // Selecting before the handlers are attached means any OnSelect raised here reaches no
      // toggle handler. The flag below records the list as visible to match.
      objectivesBtn.Select();
      objectivesBtn.OnSelect += ChangeObjectivesVisibility;
      // Select and unselect both go to the same toggle, so each click alternates between hiding
      // and showing whichever event fired.
      objectivesBtn.OnUnselect += ChangeObjectivesVisibility;
      _objectivesVisible = true;

        weatherBtnTooltip.Init();
        
        // Redraws the cached temperature when settings change, so switching units updates the
        // label without waiting for a new reading.
        SettingsApplier.OnSettingsChanged += UpdateTemperatureDisplay;
    }

    public void UpdateScientificMaterialsCounter(float amount)
   {
      scientificMaterialsCounter.text = NumbersContainer.GetTruncateFloatAsString(amount);
   }

    /// <summary>
    /// Only the technology group has a bar. A value of 1 or more resets the fill to 0, so 1.0 shows
    /// an empty bar while 0.6 fills 60 percent.
    /// </summary>
    public void UpdateResearchProgressBar(ResearchGroup group, float amount)
   {
      if (group == ResearchGroup.technology)
      {
         technologyResearchProgressBar.fillAmount = amount;

         if (amount >= 1)
         {
            technologyResearchProgressBar.fillAmount = 0;
         }
      }
   }

   /// <summary>
   /// Selects or unselects the laws or technology button to mirror outside state. Any other group
   /// is ignored.
   /// </summary>
   public void SetResearchButtonState(ResearchGroup group, bool active)
   {
      if (group == ResearchGroup.law)
      {
         if (active)
         {
            lawsBtn.Select();
         }
         else
         {
            lawsBtn.UnSelect();
         }
      }
      else if (group == ResearchGroup.technology)
      {
         if (active)
         {
            technologyBtn.Select();
         }
         else
         {
            technologyBtn.UnSelect();
         }
      }
   }

   public void SetWeatherButtonAsUnselected()
   {
      weatherBtn.UnSelect();
   }

   public override void BlockInteraction()
   {
      base.BlockInteraction();
   }

   public override void UnblockInteraction()
   {
      base.UnblockInteraction();
   }

   /// <summary>
   /// Applies the icon, colour and tooltip id to the weather button. The exclamation mark is shown
   /// in the same colour only when requested, and hidden otherwise.
   /// </summary>
   public void SetWeatherButtonIcon(Sprite newIcon, Color newColor, string tooltipText, bool showExclamation)
    {
        weatherBtn.SetButtonIcon(newIcon, newColor);
        weatherBtnTooltip.SetId(tooltipText);
        
        if (showExclamation)
        {
            weatherExclamationMark.gameObject.SetActive(true);
            weatherExclamationMark.color = newColor;
        }
        else weatherExclamationMark.gameObject.SetActive(false);
    }

   /// <summary>
   /// Announces the laws click, then switches to the default cursor unless a squad cursor is
   /// active, which is left in place.
   /// </summary>
   private void ChangeLawsVisibility()
   {
      OnResearchClicked?.Invoke(ResearchGroup.law);

      if (GameInput.CursorsManager.CurrentCursor is SquadCursor)
      {
         return;
      }
        
      GameInput.CursorsManager.SelectDefaultCursor();
   }

   private void ChangeTechnologyVisibility()
   {
      OnResearchClicked?.Invoke(ResearchGroup.technology);

      if (GameInput.CursorsManager.CurrentCursor is SquadCursor)
      {
         return;
      }
        
      GameInput.CursorsManager.SelectDefaultCursor();
   }

   private void ShowWeatherPanel()
   {
      OnWeatherClicked?.Invoke();

      if (GameInput.CursorsManager.CurrentCursor is SquadCursor)
      {
         return;
      }
        
      GameInput.CursorsManager.SelectDefaultCursor();
   }

   /// <summary>
   /// Unselecting raises the same OnWeatherClicked event as selecting, so listeners can't tell show
   /// from hide by the event alone. The cursor is left unchanged here.
   /// </summary>
   private void HideWeatherPanel()
   {
      OnWeatherClicked?.Invoke();
   }
   
    private void UpdateTemperatureDisplay() => ChangeTemperatureDisplay(_lastTemperature);

    /// <summary>
    /// Caches the value first, then writes °C with the raw value when settings use Celsius, or °F
    /// with the value converted by MetricLabels. For example, 20 is shown as 20 with °C.
    /// </summary>
    private void ChangeTemperatureDisplay(float newTemperature)
    {
        _lastTemperature = newTemperature;

        if (GameSettings.Instance.Temperature == TemperatureUnits.Celsius)
        {
            temperatureUnitDisplay.text = "°C";
            temperatureDisplay.text = NumbersContainer.GetTruncateFloatAsString(newTemperature);
            return;
        }

        temperatureUnitDisplay.text = "°F";
        temperatureDisplay.text = NumbersContainer.GetTruncateFloatAsString(MetricLabels.CelsiusToFahrenheit(newTemperature));
    }

   /// <summary>
   /// Hides the list when it is visible and shows it otherwise, then flips the flag. The tween
   /// starts from wherever the list currently is.
   /// </summary>
   private void ChangeObjectivesVisibility()
   {
      if (_objectivesVisible)
      {
         _objectiveCanvas.HideObjectives();
      }
      else
      {
         _objectiveCanvas.ShowObjectives();
      }

      _objectivesVisible = !_objectivesVisible;
   }

   /// <summary>
   /// Writes the new count and, if the list is hidden, shows it, so any mission spawn or removal
   /// brings the list back into view.
   /// </summary>
   private void UpdateMissionsCounter(int missionCount)
   {
      objectivesCounter.text = NumbersContainer.GetNumberAsString(missionCount);

      if (!_objectivesVisible)
      {
         ChangeObjectivesVisibility();
      }
   }

   /// <summary>
   /// Detaches the handlers on the weather controller, the objective canvas, the static settings
   /// event, and the laws, technology and weather buttons.
   /// </summary>
   private void OnDestroy()
   {
      _weatherController.OnTemperatureChange -= ChangeTemperatureDisplay;
      _objectiveCanvas.OnMissionsUpdated -= UpdateMissionsCounter;
      
      SettingsApplier.OnSettingsChanged -= UpdateTemperatureDisplay;
      
      lawsBtn.OnSelect -= ChangeLawsVisibility;
      technologyBtn.OnSelect -= ChangeTechnologyVisibility;

      weatherBtn.OnSelect -= ShowWeatherPanel;
      weatherBtn.OnUnselect -= HideWeatherPanel;
   }
}
