/*
 * Shows the game's settings in a panel of sliders, dropdowns and toggles, lets the player edit
 * them, and writes them back to the shared GameSettings instance on Apply. Awake translates the
 * labels, picks a graphics preset on the first launch and subscribes to the key-binding mapper.
 * Start fills the controls from the saved settings before it attaches their listeners, so that
 * filling them raises no change events. Each handler sends an analytics event and enables Apply.
 * Volume sliders take effect at once, and CloseWindow rolls them back unless Apply stored them.
 * The graphics-level dropdown is kept in step with the individual graphics controls, and index 6
 * is a "Custom" entry that is added and removed as needed.
 */
using System.Collections.Generic;
using Analytics;
using Language;
using Rewired.UI.ControlMapper;
using Settings;
using UI.EscMenu;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities.Extensions;
using ZenjectExtensions.Installers;
using Zenject;
using Screen = UnityEngine.Screen;
using TMPro;

namespace UI.EscapeWindow
{
    /// <summary>
    /// Builds on MenuPanel's lifecycle: it overrides Awake, Start, ShowPanel, CloseWindow and
    /// HidePanel, calls the base versions, and stores the close callback in the base's
    /// _onCloseCallback.
    /// </summary>
    public class SettingsWindow : MenuPanel
    {
        #region INSPECTOR FIELDS

        [SerializeField] private AudioMixer audioMixer;
        [SerializeField] private Button applyButton;
        [SerializeField] private Button resetButton;

        /// <summary>
        /// Both groups are hidden while the key-binding screen is open and shown again when it
        /// closes, through MakeInvisible and MakeVisible.
        /// </summary>
        [SerializeField] private GameObject basicSettings;
        [SerializeField] private GameObject advancedSettings;

        [Header("Labels:")]

        [SerializeField] private TextMeshProUGUI soundLabel;
        [SerializeField] private TextMeshProUGUI masterVolumeLabel;
        [SerializeField] private TextMeshProUGUI ambientVolumeLabel;
        [SerializeField] private TextMeshProUGUI soundEffectsVolumeLabel;
        [SerializeField] private TextMeshProUGUI voiceOverLabel;
        [SerializeField] private TextMeshProUGUI musicVolumeLabel;
        [SerializeField] private TextMeshProUGUI graphicsLabel;
        [SerializeField] private TextMeshProUGUI resolutionLabel;
        [SerializeField] private TextMeshProUGUI qualityLevelLabel;
        [SerializeField] private TextMeshProUGUI qualityLabel;
        [SerializeField] private TextMeshProUGUI shadowsLabel;
        [SerializeField] private TextMeshProUGUI gameplayLabel;
        [SerializeField] private TextMeshProUGUI languageLabel;
        [SerializeField] private TextMeshProUGUI applyButtonLabel;
        [SerializeField] private TextMeshProUGUI resetButtonLabel;
        [SerializeField] private TextMeshProUGUI backButtonLabel;
        [SerializeField] private TextMeshProUGUI keyBindingsButtonLabel;
        [SerializeField] private TextMeshProUGUI displayLabel;
        [SerializeField] private TextMeshProUGUI displayModeLabel;
        [SerializeField] private TextMeshProUGUI antialiasingLabel;
        [SerializeField] private TextMeshProUGUI vsynchLabel;
        [SerializeField] private TextMeshProUGUI targetFramerateLabel;
        [SerializeField] private TextMeshProUGUI gameElementsLabel;
        [SerializeField] private TextMeshProUGUI grassLevelLabel;
        [SerializeField] private TextMeshProUGUI unitsLabel;
        [SerializeField] private TextMeshProUGUI temperatureLabel;
        [SerializeField] private TextMeshProUGUI timeFormatLabel;
        [SerializeField] private TextMeshProUGUI roofDecorationsLabel;
        [SerializeField] private TextMeshProUGUI groundDecorationsLabel;
        [SerializeField] private TextMeshProUGUI cloudShadowsLabel;
        [SerializeField] private TextMeshProUGUI ambientOcclusionLabel;
        [SerializeField] private TextMeshProUGUI otherSettingsLabel;
        [SerializeField] private TextMeshProUGUI analyticsConsentLabel;
        [SerializeField] private TextMeshProUGUI limitAutoSavesLabel;

        
        [Header("Controllers:")]
        
        [SerializeField] private Slider masterVolumeSlider;
        [SerializeField] private Slider ambientVolumeSlider;
        [SerializeField] private Slider soundEffectsVolumeSlider;
        [SerializeField] private Slider voiceOverVolumeSlider;
        [SerializeField] private Slider musicVolumeSlider;

        [SerializeField] private TMP_Dropdown resolutionDropdown;
        [SerializeField] private TMP_Dropdown qualityLevelDropdown;
        [SerializeField] private TMP_Dropdown qualityDropdown;
        [SerializeField] private TMP_Dropdown shadowsDropdown;
        
        /// <summary>
        /// Active only when no game scene is running, so the language can be changed from the menus
        /// but not during play.
        /// </summary>
        [SerializeField] private GameObject languageController;

        [SerializeField] private RectTransform myRectTransform;
        
        [SerializeField] private TMP_Dropdown displayModeDropdown;
        [SerializeField] private TMP_Dropdown antialiasingDropdown;
        [SerializeField] private TMP_Dropdown targetFramerateDropdown;
        [SerializeField] private TMP_Dropdown grassLevelDropdown;
        [SerializeField] private TMP_Dropdown unitsDropdown;
        [SerializeField] private TMP_Dropdown temperatureDropdown;
        [SerializeField] private TMP_Dropdown timeFormatDropdown;
        
        [SerializeField] private Toggle vSyncToggle;
        
        [SerializeField] private Toggle roofDecorationsToggle;
        [SerializeField] private Toggle groundDecorationsToggle;
        [SerializeField] private Toggle cloudsShadowsToggle;
        [SerializeField] private Toggle ambientOcclusionToggle;

        [Header("Other Settings:")]

        [SerializeField] private AutoQualityLvlSetter autoQualityLvlSetter;
        /// <summary>
        /// Preset table looked up by GraphicsLevel. Contains and GetLevel tell whether a set of
        /// control values equals one of the presets.
        /// </summary>
        [SerializeField] private GraphicsSetting graphicsSettings;
        [SerializeField] private Toggle analyticsConsentToggle;
        /// <summary>
        /// The key-binding screen. Its open and close events toggle this panel's content, and
        /// HidePanel closes it first if it is open.
        /// </summary>
        [SerializeField] private ControlMapper _mapper;
        [SerializeField] private Toggle limitAutoSavesToggle;
        #endregion

        #region PUBLIC FIELDS

        /// <summary>
        /// Set to true only when TryAutoSetQualityLvl applied a detected preset. Other code can
        /// read it but only this class can write it.
        /// </summary>
        public static bool AutoSetQuality { get; private set;}
        
        #endregion

        #region PRIVATE FIELDS

        /// <summary>
        /// Kept in step with resolutionDropdown's options: entry i here is the resolution shown at
        /// option i. Both are filled together by PrepareResolutionsList and SetResolutionDropdown,
        /// and ApplyChanges reads this list by the dropdown index.
        /// </summary>
        private readonly List<Settings.Resolution> _availableResolutions = new List<Settings.Resolution>();
        /// <summary>
        /// Localisation keys passed to LEManager.Get whenever the labels and dropdown options are
        /// rebuilt.
        /// </summary>
        private readonly string otherTranslationKey = "Code.buildingMenu.MainSectionButtons_Other_name";
        private readonly string soundTranslationKey = "Code.settings.sound";
        private readonly string masterVolumeTranslationKey = "Code.settings.masterVolume";
        private readonly string ambientVolumeTranslationKey = "Code.settings.ambientVolume";
        private readonly string soundEffectsVolumeTranslationKey = "Code.settings.soundEffectsVolume";
        private readonly string voiceOverTranslationKey = "Code.settings.voiceOverVolume";
        private readonly string musicVolumeTranslationKey = "Code.settings.musicVolume";
        private readonly string graphicsLabelTranslationKey = "Code.settings.graphics";
        private readonly string resolutionTranlationKey = "Code.settings.resolution";
        private readonly string graphicsLevelTranslationKey = "Code.settings.graphicsLevel";
        private readonly string qualityTranslationKey = "Code.settings.quality";
        private readonly string shadowsTranslationKey = "Code.settings.shadows";
        private readonly string gameplayTranslationKey = "Code.settings.gameplay";
        private readonly string languageTranslationKey = "Code.settings.language";
        private readonly string applyButtonTranslationKey = "Code.settings.button.apply";
        private readonly string backButtonTranslationKey = "Code.settings.button.back";
        private readonly string resetButtonTranslationKey = "Code.settings.button.reset";
        private readonly string keyBindingsTranslationKey = "Code.settings.button.openKeyBindings";

        private readonly string displayTranslationKey = "Code.settings.display";
        private readonly string displayModeTranslationKey = "Code.settings.displayMode";
        private readonly string antialiasingTranslationKey = "Code.settings.antialiasing";
        private readonly string vsynchTranslationKey = "Code.settings.vsynch";
        private readonly string targetFramerateTranslationKey = "Code.settings.targetFrameRate";
        private readonly string gameElementsTranslationKey = "Code.settings.gameElements";
        private readonly string grassLevelTranslationKey = "Code.settings.grassLevel";
    
        private readonly string unitsLabelTranslationKey = "Code.settings.units";
        private readonly string unitsMetricTranslationKey = "Code.settings.unitsMetric";
        private readonly string unitsImperialTranslationKey = "Code.settings.unitsImperial";
    
        private readonly string temperatureLabelTranslationKey = "Code.settings.temperature";
        private readonly string temperatureCelsiusTranslationKey = "Code.settings.temperatureCelsius";
        private readonly string temperatureFahreheitTranslationKey = "Code.settings.temperatureFahreheit";
    
        private readonly string timeFormatLabelTranslationKey = "Code.settings.timeFormat";
        private readonly string timeFormat24HTranslationKey = "Code.settings.timeFormat24H";
        private readonly string timeFormat12HTranslationKey = "Code.settings.timeFormat12H";
    
        private readonly string roofDecorationsTranslationKey = "Code.settings.roofDecorations";
        private readonly string groundDecorationsTranslationKey = "Code.settings.groundDecorations";
        private readonly string cloudsShadowsTranslationKey = "Code.settings.cloudsShadows";
        private readonly string ambientOcclusionTranslationKey = "Code.settings.ambientOcclusion";

        private readonly string displayModeWindowedTranslationKey = "Code.settings.displayMode.windowed";
        private readonly string displayModeFullscreenTranslationKey = "Code.settings.displayMode.fullscreen";
        private readonly string displayModeBorderlessTranslationKey = "Code.settings.displayMode.borderless";
        
        private readonly string antialiasingOffTranslationKey = "Code.settings.antialiasing.off";
        private readonly string antialiasingTwoTranslationKey = "Code.settings.antialiasing.two";
        private readonly string antialiasingFourTranslationKey = "Code.settings.antialiasing.four";
        private readonly string antialiasingEightTranslationKey = "Code.settings.antialiasing.eight";
        
        /// <summary>
        /// These four level names label both the grass and the shadows dropdowns, so option index 0
        /// to 3 maps to the same SettingLevel value for each.
        /// </summary>
        private readonly string levelOffTranslationKey = "Code.settings.levelOff";
        private readonly string levelLowTranslationKey = "Code.settings.levelLow";
        private readonly string levelMediumTranslationKey = "Code.settings.levelMedium";
        private readonly string levelHighTranslationKey = "Code.settings.levelHigh";
        
        /// <summary>
        /// Used twice: the quality dropdown matches them to QualitySettings.names, and the
        /// graphics-level dropdown lists them in fixed order from very low to ultra, with custom
        /// appended as index 6.
        /// </summary>
        private readonly string qualityUltraTranslationKey = "Code.settings.quality.ultra";
        private readonly string qualityVeryHighTranslationKey = "Code.settings.quality.veryHigh";
        private readonly string qualityHighTranslationKey = "Code.settings.quality.high";
        private readonly string qualityMediumTranslationKey = "Code.settings.quality.medium";
        private readonly string qualityLowTranslationKey = "Code.settings.quality.low";
        private readonly string qualityVeryLowTranslationKey = "Code.settings.quality.veryLow";
        private readonly string qualityCustomTranslationKey = "Code.settings.quality.custom";
        private readonly string otherAnalyticsConsentKey = "Code.settings.other.analyticsConsent";
        private readonly string limitAutoSavesKey = "Code.settings.other.limitAutoSaves";

        /// <summary>
        /// The shared GameSettings singleton, read to fill the controls and written to by
        /// ApplyChanges, the volume handlers and TryAutoSetQualityLvl.
        /// </summary>
        private GameSettings _settings;
        /// <summary>
        /// The last control combination that matched no preset. OnQualityLevelChanged restores it
        /// when the player picks the Custom entry at index 6.
        /// </summary>
        private Settings.GraphicsLevelData _customGraphics;

        /// <summary>
        /// Filled by Zenject. It pushes values from _settings to the running game, either one
        /// volume at a time or everything through Apply.
        /// </summary>
        [Inject] private SettingsApplier _applier;
        
        private UIAnalyticsSender _uIAnalyticsSender;
        /// <summary>
        /// Last applied volume values. CloseWindow compares the live settings to them and reverts
        /// any slider change that was never applied.
        /// </summary>
        private float _previousMasterVolume;
        private float _previousAtmosphereVolume;
        private float _previousSFXVolume;
        private float _previousVoiceVolume;
        private float _previousMusicVolume;
        /// <summary>
        /// PlayerPrefs key deleted by ResetChanges.
        /// </summary>
        private const string BlockLocationPermissionKey = "BlockLocationPermission";
        
        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Runs before Start. Settings are read here so that a first-launch auto preset is already
        /// saved when Start copies settings into the controls.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            _settings = GameSettings.Instance;
            // Read before TryAutoSetQualityLvl saves, so the first-launch check uses the flag as
            // it was at startup.
            var firstTime = _settings.IsStartedForTheFirstTime;
            _customGraphics = new Settings.GraphicsLevelData();

            // Labels are translated now only if the language has finished loading. Otherwise the
            // OnLanguageChanged subscription below does it once loading ends.
            if (LEManager.Instance._currentLaungage.Load)
            {
                SetTranslateText();
            }

            // Removed in OnDestroy. Each language change rebuilds every label and dropdown option
            // list.
            LEManager.OnLanguageChanged += SetTranslateText;

            if (firstTime)
            {
                TryAutoSetQualityLvl();
            }

            // Forwarded to GameSettings through KeybindingsChanged, so listeners there learn of
            // new bindings.
            _mapper.KeybindingsChangedEvent += KeybindingsChanged;
            _uIAnalyticsSender = UIAnalyticsSender.Instance;
            // While the mapper screen is open, the settings groups are hidden so the two screens
            // do not overlap.
            _mapper.onScreenOpened += MakeInvisible;
            _mapper.onScreenClosed += MakeVisible;
        }

        /// <summary>
        /// Listeners are attached only after each Initialize call has set its control's starting
        /// value. The setters use SetValueWithoutNotify or run before AddListener, so no handler
        /// fires and Apply stays off during setup.
        /// </summary>
        protected override void Start()
        {
            applyButton.onClick.AddListener(ApplyChanges);
            resetButton.onClick.AddListener(ResetChanges);

            base.Start();

            // The resolution list is built inside InitializeVisualSettings. ShowPanel depends on
            // it because it looks resolutions up in _availableResolutions.
            InitializeVisualSettings();
            InitializeAdvancedSettings();
            InitializeAudioSettings();
            InitializeOtherSettings(); 
        }

        private void OnDestroy()
        {
            LEManager.OnLanguageChanged -= SetTranslateText;
            _mapper.KeybindingsChangedEvent -= KeybindingsChanged;
            _mapper.onScreenOpened -= MakeInvisible;
            _mapper.onScreenClosed -= MakeVisible;
        }

        /// <summary>
        /// Refreshes every control from _settings each time the panel opens, so edits left
        /// unapplied last time are not shown again.
        /// </summary>
        public override void ShowPanel(System.Action onCloseCallback)
        {
            // Index 6 exists only when seven options are present. If the saved level is Custom and
            // the option was removed earlier, it is appended again before the level index is set.
            if (_settings.GraphicLevel == GraphicsLevel.Custom && qualityLevelDropdown.options.Count < 7)
            {
                List<string> options = new List<string>();
                options.Add(LEManager.Get(qualityCustomTranslationKey));
                qualityLevelDropdown.AddOptions(options);
            }
            
            // Setting Slider.value raises onValueChanged when the value differs, and that both
            // applies the volume and enables Apply.
            ShowAudioSettings();
            // The resolution shown comes from the screen's current resolution, not the saved
            // setting. If it is not in the filtered list, it is appended to it.
            SetResolutionDropdown(UnityEngine.Screen.currentResolution);
            SetShadowsDropdown((int)_settings.ShadowLevel);
            SetGraphicsLevelDropdown((int)_settings.GraphicLevel);
            SetQualityDropdown(_settings.GraphicsQuality);

            SetDisplayModeDropdown(DisplayModeExtensions.GetIndex(_settings.DisplayMode));
            SetAntialiasingDropdown(AntiAliasingExtensions.GetIndex(_settings.AntiAliasing));
            // The target frame rate is chosen by matching the saved number's text against the
            // option labels, for example 60 selects the option whose text is "60".
            SetTargetFramerateDropdown(targetFramerateDropdown.options.FindIndex(option => option.text.Equals(_settings.TargetedFrameRate.ToString())));
            SetGrassLevelDropdown((int) _settings.GrassLevel);
            SetUnitsDropdown((int)_settings.Units);
            SetTemperatureDropdown((int)_settings.Temperature);
            SetTimeFormatDropdown((int)_settings.FormatOfTime);
            // This setter uses isOn, which notifies. If the value changes, ReactToVSynchChange
            // runs and enables Apply.
            SetVSyncToggle(_settings.VerticalSync);
            SetRoofDecorations(_settings.RoofElements);
            SetGroundDecorations(_settings.DecorationObjects);
            SetCloudsShadowsToggle(_settings.CloudsShadows);
            SetAnalyticsConsent(_settings.AnalyticsConsent);
            SetLimitAutoSaves(_settings.LimitAutoSaves);
            
            _onCloseCallback = onCloseCallback;

            var isNotInGame = !ScenesManager.IsGameSceneActive;
            languageController.SetActive(isNotInGame);

            // Set last because the slider and vsync updates above can enable Apply through their
            // handlers. The freshly opened panel should start with nothing pending.
            applyButton.interactable = false;
            SetActiveState(true);
        }

        /// <summary>
        /// Called by the mapper's KeybindingsChangedEvent, subscribed in Awake.
        /// </summary>
        public void KeybindingsChanged()
        {
            _settings.InvokeOnKeybindingsChanged();
        }

        /// <summary>
        /// Rolls back any volume the sliders changed live but that was never confirmed by
        /// ApplyChanges. For example, master volume moved from 0.8 to 0.3 and then the window
        /// closed: _settings.MasterVolume returns to 0.8 and is reapplied.
        /// </summary>
        public override void CloseWindow()
        {
            base.CloseWindow();

            // Exact float comparison. Any slider move that changed the stored value triggers the
            // revert.
            if (_settings.MasterVolume != _previousMasterVolume)
            {
                _settings.MasterVolume = _previousMasterVolume;
                _applier.ApplyMasterVolume();
            }

            if (_settings.BaseAmbientVolume != _previousAtmosphereVolume)
            {
                _settings.BaseAmbientVolume = _previousAtmosphereVolume;
                _applier.ApplyAtmosphereVolume();
            }

            if (_settings.SfxVolume != _previousSFXVolume)
            {
                _settings.SfxVolume = _previousSFXVolume;
                _applier.ApplySfxVolume();
            }

            if (_settings.RadioVoiceVolume != _previousVoiceVolume)
            {
                _settings.RadioVoiceVolume = _previousVoiceVolume;
                _applier.ApplyVoiceVolume();
            }

            if (_settings.MusicVolume != _previousMusicVolume)
            {
                _settings.MusicVolume = _previousMusicVolume;
                _applier.ApplyMusicVolume();
            }

            // Moves the sliders back to the restored values. Their handlers then write the same
            // values again.
            ShowAudioSettings();

            // Writes pending PlayerPrefs changes to disk, including keys set or deleted by
            // ResetChanges.
            PlayerPrefs.Save();
        }

        /// <summary>
        /// When the key-binding screen is open, the first back action only closes that screen and
        /// this panel stays visible.
        /// </summary>
        public override void HidePanel()
        {
            if (_mapper.isOpen)
            {
                _mapper.Close(false);
                return;
            }
            base.HidePanel();
        }

        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// Subscribed to the mapper's screen-opened event.
        /// </summary>
        private void MakeInvisible()
        {
            basicSettings.SetActive(false);
            advancedSettings.SetActive(false);
        }
        
        private void MakeVisible()
        {
            basicSettings.SetActive(true);
            advancedSettings.SetActive(true);
        }
        
        /// <summary>
        /// Rebuilds all label texts and translated dropdown options for the current language. Each
        /// dropdown's selected index is read before ClearOptions and restored afterwards without
        /// notification, so a language change neither changes a selection nor enables Apply.
        /// </summary>
        private void SetTranslateText()
        {
            soundLabel.text = LEManager.Get(soundTranslationKey);
            masterVolumeLabel.text = LEManager.Get(masterVolumeTranslationKey);
            ambientVolumeLabel.text = LEManager.Get(ambientVolumeTranslationKey);
            soundEffectsVolumeLabel.text = LEManager.Get(soundEffectsVolumeTranslationKey);
            voiceOverLabel.text = LEManager.Get(voiceOverTranslationKey);
            musicVolumeLabel.text = LEManager.Get(musicVolumeTranslationKey);
            graphicsLabel.text = LEManager.Get(graphicsLabelTranslationKey);
            resolutionLabel.text = LEManager.Get(resolutionTranlationKey);
            qualityLevelLabel.text = LEManager.Get(graphicsLevelTranslationKey);
            qualityLabel.text = LEManager.Get(qualityTranslationKey);
            shadowsLabel.text = LEManager.Get(shadowsTranslationKey);
            gameplayLabel.text = LEManager.Get(gameplayTranslationKey);
            languageLabel.text = LEManager.Get(languageTranslationKey);
            applyButtonLabel.text = LEManager.Get(applyButtonTranslationKey);
            backButtonLabel.text = LEManager.Get(backButtonTranslationKey);
            resetButtonLabel.text = LEManager.Get(resetButtonTranslationKey);
            keyBindingsButtonLabel.text = LEManager.Get(keyBindingsTranslationKey);
            
            displayLabel.text = LEManager.Get(displayTranslationKey);
            displayModeLabel.text = LEManager.Get(displayModeTranslationKey);
            antialiasingLabel.text = LEManager.Get(antialiasingTranslationKey);
            vsynchLabel.text = LEManager.Get(vsynchTranslationKey);
            targetFramerateLabel.text = LEManager.Get(targetFramerateTranslationKey);
            gameElementsLabel.text = LEManager.Get(gameElementsTranslationKey);
            grassLevelLabel.text = LEManager.Get(grassLevelTranslationKey);
            unitsLabel.text = LEManager.Get(unitsLabelTranslationKey);
            temperatureLabel.text = LEManager.Get(temperatureLabelTranslationKey);
            timeFormatLabel.text = LEManager.Get(timeFormatLabelTranslationKey);
            roofDecorationsLabel.text = LEManager.Get(roofDecorationsTranslationKey);
            groundDecorationsLabel.text = LEManager.Get(groundDecorationsTranslationKey);
            cloudShadowsLabel.text = LEManager.Get(cloudsShadowsTranslationKey);
            ambientOcclusionLabel.text = LEManager.Get(ambientOcclusionTranslationKey);
            
            //Set dropdowns' values after translation
            
            int value;
            
            //Display mode
            List<string> options = new List<string>();
            // Option order must match the indices that DisplayModeExtensions.GetIndex returns and
            // that ApplyChanges casts to DisplayMode.
            options.Add(LEManager.Get(displayModeWindowedTranslationKey));
            options.Add(LEManager.Get(displayModeFullscreenTranslationKey));
            options.Add(LEManager.Get(displayModeBorderlessTranslationKey));
            
            value = displayModeDropdown.value;
            displayModeDropdown.ClearOptions();
            displayModeDropdown.AddOptions(options);
            SetDisplayModeDropdown(value);
            
            //Antialiasing
            options.Clear();
            // Order matches AntiAliasingExtensions.GetIndex and the AntiAliasing cast in
            // ApplyChanges.
            options.Add(LEManager.Get(antialiasingOffTranslationKey));
            options.Add(LEManager.Get(antialiasingTwoTranslationKey));
            options.Add(LEManager.Get(antialiasingFourTranslationKey));
            options.Add(LEManager.Get(antialiasingEightTranslationKey));
            
            value = antialiasingDropdown.value;
            antialiasingDropdown.ClearOptions();
            antialiasingDropdown.AddOptions(options);
            SetAntialiasingDropdown(value);
            
            //Grass
            options.Clear();
            // Index order off, low, medium, high is the order cast to SettingLevel in
            // ApplyChanges.
            options.Add(LEManager.Get(levelOffTranslationKey));
            options.Add(LEManager.Get(levelLowTranslationKey));
            options.Add(LEManager.Get(levelMediumTranslationKey));
            options.Add(LEManager.Get(levelHighTranslationKey));
            
            value = grassLevelDropdown.value;
            grassLevelDropdown.ClearOptions();
            grassLevelDropdown.AddOptions(options);
            SetGrassLevelDropdown(value);           
            
            //Shadows
            value = shadowsDropdown.value;
            // The list is not cleared before this, so shadows get the same four level labels as
            // grass.
            shadowsDropdown.ClearOptions();
            shadowsDropdown.AddOptions(options);
            SetShadowsDropdown(value);
            
            //Units
            options.Clear();
            // Index 0 is metric and 1 imperial. ResetChanges selects 0 for units, temperature and
            // time format.
            options.Add(LEManager.Get(unitsMetricTranslationKey));
            options.Add(LEManager.Get(unitsImperialTranslationKey));
            
            value = unitsDropdown.value;
            unitsDropdown.ClearOptions();
            unitsDropdown.AddOptions(options);
            SetUnitsDropdown(value);           
            
            //Temperature
            options.Clear();
            options.Add(LEManager.Get(temperatureCelsiusTranslationKey));
            options.Add(LEManager.Get(temperatureFahreheitTranslationKey));
            
            value = temperatureDropdown.value;
            temperatureDropdown.ClearOptions();
            temperatureDropdown.AddOptions(options);
            SetTemperatureDropdown(value);    
            
            //Time format
            options.Clear();
            options.Add(LEManager.Get(timeFormat24HTranslationKey));
            options.Add(LEManager.Get(timeFormat12HTranslationKey));
            
            value = timeFormatDropdown.value;
            timeFormatDropdown.ClearOptions();
            timeFormatDropdown.AddOptions(options);
            SetTimeFormatDropdown(value);
            
            // Emptied before the quality names are collected, so none of the time format entries
            // carry over.
            options.Clear();
            
            //Quality
            foreach (var qualityName in QualitySettings.names)
            {
                // Only the six known quality names get an option and any other name is skipped.
                // Dropdown indices match QualitySettings indices, which QualityValueChanged and
                // ApplyChanges rely on, only while every name is one of these.
                switch (qualityName)
                {
                    case "Ultra":
                        options.Add(LEManager.Get(qualityUltraTranslationKey));
                        break;
                    case "Very High":
                        options.Add(LEManager.Get(qualityVeryHighTranslationKey));
                        break;
                    case "High":
                        options.Add(LEManager.Get(qualityHighTranslationKey));
                        break;
                    case "Medium":
                        options.Add(LEManager.Get(qualityMediumTranslationKey));
                        break;
                    case "Low":
                        options.Add(LEManager.Get(qualityLowTranslationKey));
                        break;
                    case "Very Low":
                        options.Add(LEManager.Get(qualityVeryLowTranslationKey));
                        break;
                    default:
                        break;
                }
            }

            // The current index is kept across the rebuild, as for the other dropdowns.
            value = qualityDropdown.value;
            qualityDropdown.ClearOptions();
            qualityDropdown.AddOptions(options);
            SetQualityDropdown(value);
            
            //Graphics
            options.Clear();
            // Fixed order from very low at 0 to ultra at 5. ApplyChanges casts the index to
            // GraphicsLevel, and graphicsSettings is looked up with that cast.
            options.Add(LEManager.Get(qualityVeryLowTranslationKey));
            options.Add(LEManager.Get(qualityLowTranslationKey));
            options.Add(LEManager.Get(qualityMediumTranslationKey));
            options.Add(LEManager.Get(qualityHighTranslationKey));
            options.Add(LEManager.Get(qualityVeryHighTranslationKey));
            options.Add(LEManager.Get(qualityUltraTranslationKey));

            value = qualityLevelDropdown.value;
            // Read before ClearOptions: if Custom was selected, the rebuilt list gets a seventh
            // entry so index 6 stays valid.
            if (value == 6)
                options.Add(LEManager.Get(qualityCustomTranslationKey));
            qualityLevelDropdown.ClearOptions();
            qualityLevelDropdown.AddOptions(options);
            
            otherSettingsLabel.text = LEManager.Get(otherTranslationKey);
            analyticsConsentLabel.text = LEManager.Get(otherAnalyticsConsentKey);
            limitAutoSavesLabel.text = LEManager.Get(limitAutoSavesKey);
            // The level is re-selected after the label texts are set, using the index saved before
            // ClearOptions. A previously selected Custom (index 6) keeps its option in this
            // rebuild.
            SetGraphicsLevelDropdown(value);
        }

        /// <summary>
        /// Fills the resolution list and the graphics controls from the saved settings, then
        /// attaches their listeners.
        /// </summary>
        private void InitializeVisualSettings()
        {
            InitializeResolutionSettings();

            SetGraphicsLevelDropdown((int)_settings.GraphicLevel);
            SetQualityDropdown(_settings.GraphicsQuality);
            SetShadowsDropdown((int)_settings.ShadowLevel);
            SetGrassLevelDropdown((int)_settings.GrassLevel);
            SetRoofDecorations(_settings.RoofElements);
            SetGroundDecorations(_settings.DecorationObjects);
            SetCloudsShadowsToggle(_settings.CloudsShadows);
            SetAmbientOcclusionToggle(_settings.AmbientOcclusion);
            
            // A preset choice here pushes values into the individual controls. A change to one of
            // those controls calls back through OnGraphicsSettingChanged to pick the matching
            // preset or Custom.
            qualityLevelDropdown.onValueChanged.AddListener(OnQualityLevelChanged);
            qualityDropdown.onValueChanged.AddListener(QualityValueChanged);
            shadowsDropdown.onValueChanged.AddListener(ShadowsValueChanged);
            grassLevelDropdown.onValueChanged.AddListener(GrassLevelValueChanged);
            roofDecorationsToggle.onValueChanged.AddListener(RoofSettingChanged);
            groundDecorationsToggle.onValueChanged.AddListener(GroundSettingChanged);
            cloudsShadowsToggle.onValueChanged.AddListener(CloudsShadowSettingChanged);
            ambientOcclusionToggle.onValueChanged.AddListener(AmbientOcclusionSettingChanged);
            
            
            // When the saved level is Custom, the combination just loaded into the controls
            // becomes the one restored if Custom is picked again.
            if (_settings.GraphicLevel == GraphicsLevel.Custom)
            {
               _customGraphics = new Settings.GraphicsLevelData(qualityDropdown.value, (SettingLevel)shadowsDropdown.value, (SettingLevel)grassLevelDropdown.value, roofDecorationsToggle.isOn, groundDecorationsToggle.isOn, cloudsShadowsToggle.isOn, ambientOcclusionToggle.isOn, _settings.BuildingsSimplification);
            }
        }
        
        /// <summary>
        /// levelIndex equals qualityLevelDropdown.value here. Index 6 restores the stored custom
        /// combination, and any other index loads that preset and removes the Custom entry.
        /// </summary>
        private void OnQualityLevelChanged(int levelIndex)
        {
            _uIAnalyticsSender.SendSettingsChanged(nameof(qualityLevelDropdown), $"{(Settings.GraphicsLevel)qualityLevelDropdown.value}", "");
            
            if (levelIndex == 6)
            {
                // _customGraphics holds default-constructed data if no custom combination was ever
                // loaded or made.
                SetGraphicsSettings(_customGraphics);
            }
            else
            {
                // The dropdown index is cast directly to GraphicsLevel, following the fixed order
                // set in SetTranslateText.
                Settings.GraphicsLevelData levelData = graphicsSettings[(Settings.GraphicsLevel)qualityLevelDropdown.value];
                SetGraphicsSettings(levelData);
                var customOptionText = LEManager.Get(qualityCustomTranslationKey);
                // Searches from the end by translated text and stops at the first match, so at
                // most one Custom entry is removed. The selection is a preset at this point, so
                // removing index 6 does not change it.
                for (int i = qualityLevelDropdown.options.Count - 1; i >= 0; i--)
                {
                    if (qualityLevelDropdown.options[i].text == customOptionText)
                    {
                        qualityLevelDropdown.options.RemoveAt(i);
                        break;
                    }
                }
            }
            
            SetApplyBtnInteractState();
        }
        
        /// <summary>
        /// Sets each graphics control from a preset without raising change events, so no analytics
        /// are sent and no Custom detection runs. BuildingsSimplification has no control and is
        /// written to GameSettings immediately, without waiting for Apply.
        /// </summary>
        private void SetGraphicsSettings(Settings.GraphicsLevelData levelData)
        {
            SetQualityDropdown(levelData.quality);
            SetShadowsDropdown((int)levelData.shadows);
            SetGrassLevelDropdown((int)levelData.grass);
            SetRoofDecorations(levelData.roofDecorations);
            SetGroundDecorations(levelData.groundDecorations);
            SetCloudsShadowsToggle(levelData.cloudShadows);
            SetAmbientOcclusionToggle(levelData.ambientOcclusion);
            GameSettings.Instance.BuildingsSimplification = levelData.buildingSimplification;
        }
        
        /// <summary>
        /// Sets the display, frame rate, unit and vsync controls from the saved settings, then
        /// attaches their listeners. SetVSyncToggle runs before ReactToVSynchChange is attached, so
        /// its notifying setter causes no handler call here.
        /// </summary>
        private void InitializeAdvancedSettings()
        {
            SetDisplayModeDropdown(DisplayModeExtensions.GetIndex(_settings.DisplayMode));
            SetAntialiasingDropdown(AntiAliasingExtensions.GetIndex(_settings.AntiAliasing));
            SetTargetFramerateDropdown(targetFramerateDropdown.options.FindIndex(option => option.text.Equals(_settings.TargetedFrameRate.ToString())));
            SetUnitsDropdown((int)_settings.Units);
            SetTemperatureDropdown((int)_settings.Temperature);
            SetTimeFormatDropdown((int)_settings.FormatOfTime);
            SetVSyncToggle(_settings.VerticalSync);
            
            displayModeDropdown.onValueChanged.AddListener(DisplayModeValueChanged);
            antialiasingDropdown.onValueChanged.AddListener(AntiAliasingValueChanged);
            targetFramerateDropdown.onValueChanged.AddListener(TargetFramerateValueChanged);
            unitsDropdown.onValueChanged.AddListener(UnitsValueChanged);
            temperatureDropdown.onValueChanged.AddListener(TemperatureUnitValueChanged);
            timeFormatDropdown.onValueChanged.AddListener(TimeFormatValueChanged);
            vSyncToggle.onValueChanged.AddListener(ReactToVSynchChange);
        }

        /// <summary>
        /// These toggles get their values only in ShowPanel, through the non-notifying setters.
        /// </summary>
        private void InitializeOtherSettings()
        {
            analyticsConsentToggle.onValueChanged.AddListener(OnConsentSettingChanged);
            limitAutoSavesToggle.onValueChanged.AddListener(OnLimitAutoSavesChanged);
        }

        private void OnLimitAutoSavesChanged(bool arg0)
        {
            _uIAnalyticsSender.SendSettingsChanged(nameof(limitAutoSavesToggle), arg0.ToString(), "");
            SetApplyBtnInteractState();
        }

        /// <summary>
        /// Slider values are set before their listeners are attached, so startup does not reapply
        /// the volumes or enable Apply.
        /// </summary>
        private void InitializeAudioSettings()
        {
            masterVolumeSlider.value = _settings.MasterVolume;
            masterVolumeSlider.onValueChanged.AddListener(ApplyMasterVolume);

            ambientVolumeSlider.value = _settings.BaseAmbientVolume;
            ambientVolumeSlider.onValueChanged.AddListener(ApplyAtmosphereVolume);

            soundEffectsVolumeSlider.value = _settings.SfxVolume;
            soundEffectsVolumeSlider.onValueChanged.AddListener(ApplySfxVolume);

            voiceOverVolumeSlider.value = _settings.RadioVoiceVolume;
            voiceOverVolumeSlider.onValueChanged.AddListener(ApplyVoiceVolume);

            musicVolumeSlider.value = _settings.MusicVolume;
            musicVolumeSlider.onValueChanged.AddListener(ApplyMusicVolume);

            // Baseline for CloseWindow's rollback. It moves only when ApplyChanges runs.
            _previousMasterVolume = _settings.MasterVolume;
            _previousAtmosphereVolume = _settings.BaseAmbientVolume;
            _previousSFXVolume = _settings.SfxVolume;
            _previousVoiceVolume = _settings.RadioVoiceVolume;
            _previousMusicVolume = _settings.MusicVolume;
        }

        /// <summary>
        /// The saved resolution is selected after the list is built. If it was filtered out or is
        /// not listed, SetResolutionDropdown appends it.
        /// </summary>
        private void InitializeResolutionSettings()
        {
            PrepareResolutionsList();
            SetResolutionDropdown(_settings.Resolution);
            resolutionDropdown.onValueChanged.AddListener(ResolutionValueChanged);
            // SetValueWithoutNotify may leave the caption stale, so the shown text is refreshed
            // explicitly.
            resolutionDropdown.RefreshShownValue();
        }

        /// <summary>
        /// Lists every screen resolution of at least 1280 by 720. For example, 1024x768 is dropped
        /// because its width is under 1280, even though 768 passes the height check. List and
        /// options are appended in the same order, so indices line up as long as the dropdown held
        /// no options before.
        /// </summary>
        private void PrepareResolutionsList()
        {
            List<string> resolutionNames = new List<string>();

            for (int i = 0; i < Screen.resolutions.Length; i++)
            {
                // Explicit conversion from Unity's resolution type to the game's own
                // Settings.Resolution.
                Settings.Resolution resolution = (Settings.Resolution) Screen.resolutions[i];
                if (resolution.Height >= 720 && resolution.Width >= 1280)
                {
                    _availableResolutions.Add(resolution);
                    resolutionNames.Add(resolution.ToString());
                }
            }

            resolutionDropdown.AddOptions(resolutionNames);
        }

        /// <summary>
        /// Choosing the saved resolution turns Apply off. Any other choice turns it on.
        /// </summary>
        private void ResolutionValueChanged(int i)
        {
            _uIAnalyticsSender.SendSettingsChanged(nameof(resolutionDropdown), 
                $"{_availableResolutions[resolutionDropdown.value]}", "");
            
            if (_settings.Resolution.Equals(_availableResolutions[resolutionDropdown.value]))
            {
                applyButton.interactable = false;
            }
            else
            {
                SetApplyBtnInteractState();
            }
        }
        
        /// <summary>
        /// The dropdown index is cast to the enum only for the analytics value. The same cast is
        /// stored in ApplyChanges.
        /// </summary>
        private void TimeFormatValueChanged(int i)
        {
            _uIAnalyticsSender.SendSettingsChanged(nameof(timeFormatDropdown), 
                $"{(TimeFormat)timeFormatDropdown.value}", "");
            
            SetApplyBtnInteractState();
        }
        
        private void UnitsValueChanged(int i)
        {
            _uIAnalyticsSender.SendSettingsChanged(nameof(unitsDropdown), 
                $"{(MeasurementUnits)unitsDropdown.value}", "");
            
            SetApplyBtnInteractState();
        }
        
        private void TemperatureUnitValueChanged(int i)
        {
            _uIAnalyticsSender.SendSettingsChanged(nameof(temperatureDropdown), 
                $"{(TemperatureUnits)temperatureDropdown.value}", "");
            
            SetApplyBtnInteractState();
        }
        
        /// <summary>
        /// The option text is sent as is. ApplyChanges parses the same text as an integer.
        /// </summary>
        private void TargetFramerateValueChanged(int i)
        {
            _uIAnalyticsSender.SendSettingsChanged(nameof(targetFramerateDropdown), 
                $"{targetFramerateDropdown.options[targetFramerateDropdown.value].text}", "");
            
            SetApplyBtnInteractState();
        }
        
        private void AntiAliasingValueChanged(int i)
        {
            _uIAnalyticsSender.SendSettingsChanged(nameof(antialiasingDropdown), 
                $"{(AntiAliasing)antialiasingDropdown.value}", "");
            
            SetApplyBtnInteractState();
        }
        
        private void DisplayModeValueChanged(int i)
        {
            _uIAnalyticsSender.SendSettingsChanged(nameof(displayModeDropdown), 
                $"{(DisplayMode)displayModeDropdown.value}", "");
            
            SetApplyBtnInteractState();
        }

        /// <summary>
        /// Uses the quality name at the same index, which depends on the option order built in
        /// SetTranslateText.
        /// </summary>
        private void QualityValueChanged(int i)
        {
            _uIAnalyticsSender.SendSettingsChanged(nameof(qualityDropdown), 
                $"{QualitySettings.names[qualityDropdown.value]}", "");

            OnGraphicsSettingChanged();
        }

        private void ShadowsValueChanged(int i)
        {
            _uIAnalyticsSender.SendSettingsChanged(nameof(shadowsDropdown), 
                $"{(SettingLevel)shadowsDropdown.value}", "");

            OnGraphicsSettingChanged();
        }

        private void GrassLevelValueChanged(int i)
        {
            _uIAnalyticsSender.SendSettingsChanged(nameof(grassLevelDropdown), 
                $"{(SettingLevel)grassLevelDropdown.value}", "");

            OnGraphicsSettingChanged();
        }

        /// <summary>
        /// The graphics toggle and dropdown handlers all send their analytics event and then run
        /// OnGraphicsSettingChanged, so the graphics-level dropdown follows every single change.
        /// </summary>
        private void RoofSettingChanged(bool b)
        {
            _uIAnalyticsSender.SendSettingsChanged(nameof(roofDecorationsToggle), $"{roofDecorationsToggle.isOn}", "");
            
            OnGraphicsSettingChanged();
        }
        
        private void GroundSettingChanged(bool b)
        {
            _uIAnalyticsSender.SendSettingsChanged(nameof(groundDecorationsToggle), $"{groundDecorationsToggle.isOn}", "");
            
            OnGraphicsSettingChanged(); 
        }
        
        private void CloudsShadowSettingChanged(bool b)
        {
            _uIAnalyticsSender.SendSettingsChanged(nameof(cloudsShadowsToggle), $"{cloudsShadowsToggle.isOn}", "");
            
            OnGraphicsSettingChanged();
        }

        private void AmbientOcclusionSettingChanged(bool b)
        {
            _uIAnalyticsSender.SendSettingsChanged(nameof(ambientOcclusionToggle), $"{ambientOcclusionToggle.isOn}", "");
            
            OnGraphicsSettingChanged();
        }

        /// <summary>
        /// Builds a GraphicsLevelData from the current controls, with the building simplification
        /// carried from settings, and compares it to the presets. For example, the High preset with
        /// roof decorations turned off matches no preset, so the level dropdown moves to Custom at
        /// index 6 and this combination is remembered.
        /// </summary>
        private void OnGraphicsSettingChanged()
        {
            var newSettings = new Settings.GraphicsLevelData(qualityDropdown.value, 
                (SettingLevel)shadowsDropdown.value, 
                (SettingLevel)grassLevelDropdown.value, 
                roofDecorationsToggle.isOn, 
                groundDecorationsToggle.isOn, 
                cloudsShadowsToggle.isOn, 
                ambientOcclusionToggle.isOn, 
                _settings.BuildingsSimplification);
            
            // On a match, the level dropdown switches silently to that preset. Any Custom entry
            // stays in the list until a preset is picked from the dropdown itself.
            if (graphicsSettings.Contains(newSettings))
            {
                GraphicsLevel level = graphicsSettings.GetLevel(newSettings);
                SetGraphicsLevelDropdown((int)level);
            }
            else
            {
                // A "Custom" option is added when the combination leaves the presets and the list
                // does not hold one yet. OnQualityLevelChanged removes it on a preset pick.
                List<string> options = new List<string>();
                options.Add(LEManager.Get(qualityCustomTranslationKey));
                // Seven options means the Custom entry is already present, so a second one is
                // never added.
                if (qualityLevelDropdown.options.Count < 7)
                {
                    qualityLevelDropdown.AddOptions(options);
                }
                SetGraphicsLevelDropdown(6);
                // Stored after the selection so that picking Custom later restores exactly this
                // combination.
                _customGraphics = newSettings;
            }

            SetApplyBtnInteractState();
        }

        private void OnConsentSettingChanged(bool changeValue)
        {
            _uIAnalyticsSender.SendSettingsChanged(nameof(analyticsConsentToggle), changeValue.ToString(), "");
            SetApplyBtnInteractState();
        }

        private void ActivateApplyButton(bool b)
        {
            SetApplyBtnInteractState();
        }
        
        /// <summary>
        /// The target frame rate controls are shown only while vsync is off.
        /// </summary>
        private void ReactToVSynchChange(bool isVSynchOn)
        {
            _uIAnalyticsSender.SendSettingsChanged(nameof(vSyncToggle), $"{vSyncToggle.isOn}", "");
            
            targetFramerateDropdown.gameObject.SetActive(!isVSynchOn);
            targetFramerateLabel.gameObject.SetActive(!isVSynchOn);
            ActivateApplyButton(isVSynchOn);   
        }

        /// <summary>
        /// Only turns Apply on. ApplyChanges, ShowPanel and ResolutionValueChanged turn it off.
        /// </summary>
        private void SetApplyBtnInteractState()
        {
            applyButton.interactable = true;
        }
        
        /// <summary>
        /// Overload for Unity's resolution type, used by ShowPanel with the screen's current
        /// resolution.
        /// </summary>
        private void SetResolutionDropdown(UnityEngine.Resolution resolution)
        {
            SetResolutionDropdown((Settings.Resolution) resolution);
        }

        /// <summary>
        /// Selects the resolution's entry. If it is not listed, the resolution is appended to both
        /// _availableResolutions and the options so their indices stay paired, and the new last
        /// index is used.
        /// </summary>
        private void SetResolutionDropdown(Settings.Resolution resolution)
        {
            int index = _availableResolutions.IndexOf(resolution);
            if (index < 0)
            {
                _availableResolutions.Add(resolution);
                resolutionDropdown.AddOptions(new List<string> { resolution.ToString() });
                index = _availableResolutions.Count - 1;
            }
            // No notification, so selecting the resolution sends no analytics and does not change
            // the Apply state.
            resolutionDropdown.SetValueWithoutNotify(index);
        }

        /// <summary>
        /// Silent setter. Callers pass a GraphicsLevel cast to int, or 6 for Custom.
        /// </summary>
        private void SetGraphicsLevelDropdown(int graphicsLevel)
        {
            qualityLevelDropdown.SetValueWithoutNotify(graphicsLevel);
        }

        private void SetQualityDropdown(int qualityLevel)
        {
            qualityDropdown.SetValueWithoutNotify(qualityLevel);
        }

        private void SetShadowsDropdown(int shadowsIndex)
        {
            shadowsDropdown.SetValueWithoutNotify(shadowsIndex);
        }
        
        private void SetDisplayModeDropdown(int modeIndex)
        {
            displayModeDropdown.SetValueWithoutNotify(modeIndex);
        }
        
        private void SetAntialiasingDropdown(int antialiasingIndex)
        {
            antialiasingDropdown.SetValueWithoutNotify(antialiasingIndex);
        }
        
        /// <summary>
        /// FindIndex returns -1 when no option text matches the frame rate, and that value is
        /// passed on unchanged.
        /// </summary>
        private void SetTargetFramerateDropdown(int framerateIndex)
        {
            targetFramerateDropdown.SetValueWithoutNotify(framerateIndex);
        }

        private void SetGrassLevelDropdown(int grassIndex)
        {
            grassLevelDropdown.SetValueWithoutNotify(grassIndex);
        }

        private void SetUnitsDropdown(int unitsIndex)
        {
            unitsDropdown.SetValueWithoutNotify(unitsIndex);
        }
        
        private void SetTemperatureDropdown(int temperatureIndex)
        {
            temperatureDropdown.SetValueWithoutNotify(temperatureIndex);
        }
        
        private void SetTimeFormatDropdown(int timeFormatIndex)
        {
            timeFormatDropdown.SetValueWithoutNotify(timeFormatIndex);
        }

        /// <summary>
        /// Unlike the other setters, this one uses isOn, which raises onValueChanged when the value
        /// changes. Once listeners are attached, calling it runs ReactToVSynchChange and enables
        /// Apply.
        /// </summary>
        private void SetVSyncToggle(bool toggleValue)
        {
            vSyncToggle.isOn = toggleValue;
            targetFramerateDropdown.gameObject.SetActive(!toggleValue);
            targetFramerateLabel.gameObject.SetActive(!toggleValue);
        }
        
        private void SetRoofDecorations(bool toggleValue)
        {
            roofDecorationsToggle.SetIsOnWithoutNotify(toggleValue);
        }
        
        private void SetGroundDecorations(bool toggleValue)
        {
            groundDecorationsToggle.SetIsOnWithoutNotify(toggleValue);
        }
        
        private void SetCloudsShadowsToggle(bool toggleValue)
        {
            cloudsShadowsToggle.SetIsOnWithoutNotify(toggleValue);
        }
        
        private void SetAmbientOcclusionToggle(bool toggleValue)
        {
            ambientOcclusionToggle.SetIsOnWithoutNotify(toggleValue);
        }

        /// <summary>
        /// Assigning Slider.value notifies when the value changes, so each differing slider
        /// reapplies its volume and enables Apply.
        /// </summary>
        private void ShowAudioSettings()
        {
            masterVolumeSlider.value = _settings.MasterVolume;
            ambientVolumeSlider.value = _settings.BaseAmbientVolume;
            soundEffectsVolumeSlider.value = _settings.SfxVolume;
            voiceOverVolumeSlider.value = _settings.RadioVoiceVolume;
            musicVolumeSlider.value = _settings.MusicVolume;
        }

        private void SetAnalyticsConsent(bool toggleValue)
        {
            analyticsConsentToggle.SetIsOnWithoutNotify(toggleValue);
        }

        private void SetLimitAutoSaves(bool toggleValue)
        {
            limitAutoSavesToggle.SetIsOnWithoutNotify(toggleValue);
        }

        /// <summary>
        /// Copies every control into _settings, pushes them to the game through the applier, saves,
        /// and turns Apply off.
        /// </summary>
        private void ApplyChanges()
        {
            // Captured first: once applied, the current volumes are the baseline CloseWindow
            // reverts to.
            _previousMasterVolume = _settings.MasterVolume;
            _previousAtmosphereVolume = _settings.BaseAmbientVolume;
            _previousSFXVolume = _settings.SfxVolume;
            _previousVoiceVolume = _settings.RadioVoiceVolume;
            _previousMusicVolume = _settings.MusicVolume;
            
            // The index becomes the level directly, so index 6 saves Custom.
            _settings.GraphicLevel = (GraphicsLevel)qualityLevelDropdown.value;
            _settings.GraphicsQuality = qualityDropdown.value;
            // A resolution missing from the filtered list was appended when it was selected, so
            // the dropdown index points into the list.
            _settings.Resolution = _availableResolutions[resolutionDropdown.value];
            _settings.SetShadowLevel((SettingLevel)shadowsDropdown.value);
            _settings.DisplayMode = (DisplayMode)displayModeDropdown.value;
            _settings.VerticalSync = vSyncToggle.isOn;
            _settings.AntiAliasing = (AntiAliasing)antialiasingDropdown.value;
            _settings.GrassLevel = (SettingLevel)grassLevelDropdown.value;
            _settings.Units = (MeasurementUnits)unitsDropdown.value;
            _settings.Temperature = (TemperatureUnits)temperatureDropdown.value;
            _settings.FormatOfTime = (TimeFormat)timeFormatDropdown.value;
            _settings.RoofElements = roofDecorationsToggle.isOn;
            _settings.DecorationObjects = groundDecorationsToggle.isOn;
            _settings.CloudsShadows = cloudsShadowsToggle.isOn;
            _settings.AmbientOcclusion = ambientOcclusionToggle.isOn;
            // Throws a FormatException if the selected option's text is not an integer.
            _settings.TargetedFrameRate = int.Parse(targetFramerateDropdown.options[targetFramerateDropdown.value].text);
            _settings.AnalyticsConsent = analyticsConsentToggle.isOn;
            _settings.LimitAutoSaves = limitAutoSavesToggle.isOn;
            
            // Applied before saving, so the running game reflects the new values as they are
            // written.
            _applier.Apply(true);
            _settings.Save();
            applyButton.interactable = false;
        }

        /// <summary>
        /// Moves the controls to default values without saving them; the player still has to press
        /// Apply. The PlayerPrefs keys below and the deleted key change at once, and the volume
        /// sliders apply live through their handlers.
        /// </summary>
        private void ResetChanges()
        {
            // The default level is the one TryAutoSetQualityLvl detected, if it found one.
            var levelData = graphicsSettings[_settings.DefaultGraphicLevel];
            SetGraphicsSettings(levelData);
            SetGraphicsLevelDropdown((int)_settings.DefaultGraphicLevel);
            
            // Written to PlayerPrefs immediately and not tied to Apply. CloseWindow's
            // PlayerPrefs.Save flushes them.
            PlayerPrefsExtension.SetBool("prefs_follow_publisher_prologue", false);
            PlayerPrefsExtension.SetBool("consent_OptIn", true);

            // These assignments notify: each volume is written to settings and applied at once,
            // and stays in effect only if Apply follows before the window closes.
            masterVolumeSlider.value = 0.5f;
            ambientVolumeSlider.value = 0.5f;
            soundEffectsVolumeSlider.value = 0.5f;
            voiceOverVolumeSlider.value = 0.5f;
            musicVolumeSlider.value = 0.5f;

            // Borderless is converted to its dropdown index through the same mapping ShowPanel
            // uses.
            SetDisplayModeDropdown(DisplayModeExtensions.GetIndex(DisplayMode.Borderless));
            
            // The default resolution is the display's native size at the current refresh rate. If
            // it is below 1280x720 or not listed, it is appended to the list.
            SetResolutionDropdown(new Settings.Resolution(Display.main.systemWidth, Display.main.systemHeight,
                Screen.currentResolution.refreshRate));
            
            // Turns vsync on through the notifying setter, which hides the frame rate controls.
            SetVSyncToggle(true);
            // Selects the option whose text equals the frame rate that FpsHandler reads from
            // prefs.
            SetTargetFramerateDropdown(targetFramerateDropdown.options.FindIndex(option => option.text.Equals(FpsHandler.GetTargetFrameRateFromPrefs.ToString())));
            SetAntialiasingDropdown(AntiAliasingExtensions.GetIndex(AntiAliasing.Eight));
            SetUnitsDropdown(0);
            SetTemperatureDropdown(0);
            SetTimeFormatDropdown(0);
            // Apply is enabled after all silent setters, since they do not enable it themselves.
            SetApplyBtnInteractState();
            SetAnalyticsConsent(true);
            SetLimitAutoSaves(false);
            // Removed at once rather than on Apply.
            PlayerPrefs.DeleteKey(BlockLocationPermissionKey);
        }

        /// <summary>
        /// Writes the slider value to settings and applies it live. CloseWindow undoes it unless
        /// ApplyChanges records it first. The other four volume handlers follow the same pattern.
        /// </summary>
        private void ApplyMasterVolume(float f)
        {
            _settings.MasterVolume = masterVolumeSlider.value;
            _applier.ApplyMasterVolume();
            SetApplyBtnInteractState();
        }

        private void ApplyAtmosphereVolume(float f)
        {
            _settings.BaseAmbientVolume = ambientVolumeSlider.value;
            _applier.ApplyAtmosphereVolume();
            SetApplyBtnInteractState();
        }

        private void ApplySfxVolume(float f)
        {
            _settings.SfxVolume = soundEffectsVolumeSlider.value;
            _applier.ApplySfxVolume();
            SetApplyBtnInteractState();
        }

        private void ApplyVoiceVolume(float f)
        {
            _settings.RadioVoiceVolume = voiceOverVolumeSlider.value;
            _applier.ApplyVoiceVolume();
            SetApplyBtnInteractState();
        }

        private void ApplyMusicVolume(float f)
        {
            _settings.MusicVolume = musicVolumeSlider.value;
            _applier.ApplyMusicVolume();
            SetApplyBtnInteractState();
        }

        /// <summary>
        /// Runs only on the first launch, from Awake, before the controls exist in their filled
        /// state. If the setter returns a level, that preset is written to settings, applied and
        /// saved, so Start later shows it.
        /// </summary>
        private void TryAutoSetQualityLvl()
        {
            // Frame rate is applied first, separately from the Apply(true) call below.
            _applier.ApplyFrameRate();

            Dictionary<string, object> dic = new Dictionary<string, object>();
            // A return of -1 or lower means no preset was chosen, and the settings are left as
            // they are.
            var levelGrade = autoQualityLvlSetter.Run();
            if (levelGrade > -1)
            {
                // Stored as DefaultGraphicLevel too, which ResetChanges later uses as the reset
                // target.
                _settings.DefaultGraphicLevel = (Settings.GraphicsLevel) levelGrade;
                var levelData = graphicsSettings[_settings.DefaultGraphicLevel];
                _settings.GraphicLevel = _settings.DefaultGraphicLevel;
                _settings.GraphicsQuality = levelData.quality;
                _settings.SetShadowLevel(levelData.shadows);
                _settings.GrassLevel = levelData.grass;
                _settings.RoofElements = levelData.roofDecorations;
                _settings.DecorationObjects = levelData.groundDecorations;
                _settings.CloudsShadows = levelData.cloudShadows;
                _settings.AmbientOcclusion = levelData.ambientOcclusion;
                _settings.BuildingsSimplification = levelData.buildingSimplification; 
                _applier.Apply(true);
                _settings.Save();
            
                AutoSetQuality = true;
                // The level index is also used to look up a name in QualitySettings.names.
                dic.Add("settingsGraphicsQuality", QualitySettings.names[levelGrade]);
                dic.Add("settingsQualityLevelValue", levelGrade);
                
                AnalyticsHandler.Instance.Send("AUTO_SET_QUALITY_LVL", dic, false);
                dic.Clear();
            }
            // Sent with an empty dictionary: either nothing was added, or the filled one was
            // cleared after its own send above.
            AnalyticsHandler.Instance.Send("AUTO_SET_QUALITY_LVL", dic, false);
        }

        #endregion
    }
}
