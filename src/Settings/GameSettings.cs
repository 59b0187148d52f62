/*
 * Holds player settings as a lazily created singleton backed by Unity PlayerPrefs. The first
 * Instance access builds the object and runs Load. Load seeds locale-based unit and time defaults,
 * then overwrites each field from its PlayerPrefs key. Callers edit the public fields, and Save
 * writes them back and flushes. SettingsApplier registers itself through AddApplier and reads
 * these same fields to push them into the engine.
 */
using System;
using UnityEngine;
using Utilities.Extensions;

namespace Settings
{
    [Serializable]
    public class GameSettings
    {
        /// <summary>
        /// Created on first access to Instance; the private constructor blocks any other
        /// construction.
        /// </summary>
        private static GameSettings _instance;
        
        public static GameSettings Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }
                
                _instance = new GameSettings();
                _instance.Load();
                return _instance;
            }
        }

        /// <summary>
        /// Raised only through InvokeOnKeybindingsChanged; this class holds no keybinding data
        /// itself.
        /// </summary>
        public event Action OnKeybindingsChanged;
        
        private SettingsApplier _applier;

        public const DisplayMode DefaultDisplayMode = DisplayMode.Borderless;
        public const bool DefaultVerticalSync = true;
        public const AntiAliasing DefaultAntiAliasing = AntiAliasing.Eight;
        public const SettingLevel DefaultShadowLevel = SettingLevel.High;
        public const MeasurementUnits DefaultUnits = MeasurementUnits.Metric;
        public const TemperatureUnits DefaultTemperature = TemperatureUnits.Celsius;
        public const TimeFormat DefaultFormatOfTime = TimeFormat.H24;
        public const float DefaultAudioVolume = 0.5f;
        public const bool DefaultAnalyticsConsent = true;
        public const bool DefaultLimitAutoSaves = false;

        /// <summary>
        /// Load clears this when the DisplayMode key exists, so it stays true only until a Save
        /// writes that key.
        /// </summary>
        public bool IsStartedForTheFirstTime = true;

        public DisplayMode DisplayMode = DefaultDisplayMode;
        public bool VerticalSync = DefaultVerticalSync;
        public AntiAliasing AntiAliasing = DefaultAntiAliasing;

        /// <summary>
        /// Load fills this from the Resolution key, defaulting to the main display's native size
        /// and the current refresh rate.
        /// </summary>
        public Resolution Resolution;
        public int TargetedFrameRate;

        /// <summary>
        /// Used only as the fallback for GraphicLevel when its key is missing.
        /// </summary>
        public GraphicsLevel DefaultGraphicLevel = GraphicsLevel.Ultra;
        public SettingLevel ShadowLevel = DefaultShadowLevel;
        public SettingLevel GrassLevel = SettingLevel.High;
        /// <summary>
        /// Multiplies every grass density TerrainSettings picks, so 0.5 turns the High density of
        /// 0.40 into 0.20.
        /// </summary>
        public float GrassDensityModifier = 1f;

        public GraphicsLevel GraphicLevel;
        public int GraphicsQuality;
        
        public bool RoofElements = true;
        public bool DecorationObjects = true;
        public bool CloudsShadows;
        public bool AmbientOcclusion = true;

        public MeasurementUnits Units;
        public TemperatureUnits Temperature;
        public TimeFormat FormatOfTime;
        public float BuildingsSimplification;

        public float MasterVolume = DefaultAudioVolume;
        public float BaseAmbientVolume = DefaultAudioVolume;
        public float SfxVolume = DefaultAudioVolume;
        public float RadioVoiceVolume = DefaultAudioVolume;
        public float MusicVolume = DefaultAudioVolume;
        
        public bool AnalyticsConsent;
        
        public bool LimitAutoSaves;

        private GameSettings()
        {

        }

        public void InvokeOnKeybindingsChanged()
        {
            OnKeybindingsChanged?.Invoke();
        }
        
        /// <summary>
        /// Called by SettingsApplier during its injection. A later applier replaces an earlier one.
        /// </summary>
        public void AddApplier(SettingsApplier applier)
        {
            _applier = applier;
        }
        
        /// <summary>
        /// Can be called again later to re-read every key. For several fields a missing key falls
        /// back to the field's current value, not to the constant default.
        /// </summary>
        public void Load()
        {
            // Locale values are set before prefs are read, so they act only as fallbacks. An en-US
            // system with no saved Units key gets Imperial and Fahrenheit, but a saved key wins.
            if (System.Globalization.CultureInfo.InstalledUICulture.Name.Equals("en-US"))
            {
                Units = MeasurementUnits.Imperial;
                Temperature = TemperatureUnits.Fahrenheit;
            }

            // The .NET tt designator in the short time pattern means the system shows AM/PM, so a
            // 12-hour clock is chosen.
            if (System.Globalization.CultureInfo.InstalledUICulture.DateTimeFormat.ShortTimePattern.Contains("tt"))
            {
                FormatOfTime = TimeFormat.H12;
            }
            
            if (PlayerPrefs.HasKey("DisplayMode"))
            {
                IsStartedForTheFirstTime = false;
            }
            Enum.TryParse(PlayerPrefs.GetString("DisplayMode", DefaultDisplayMode.ToString()), out DisplayMode);
            // The value is stored in the ToString form "W x H @ R" and parsed back by the explicit
            // string cast. Malformed text falls back to 1920 x 1080 @ 60.
            Resolution = (Resolution) PlayerPrefs.GetString("Resolution", new Resolution(Display.main.systemWidth, Display.main.systemHeight, Screen.currentResolution.refreshRate).ToString());
            VerticalSync = PlayerPrefs.GetInt("VerticalSync", DefaultVerticalSync ? 1 : 0) != 0;
            TargetedFrameRate = FpsHandler.GetTargetFrameRateFromPrefs;
            Enum.TryParse(PlayerPrefs.GetString("AntiAliasing", DefaultAntiAliasing.ToString()), out AntiAliasing);
            GraphicLevel = (GraphicsLevel)PlayerPrefs.GetInt("GraphicLevel", (int) DefaultGraphicLevel);
            // Index 5 is the fallback when nothing was saved. SettingsApplier uses this value to
            // index QualitySettings.names.
            GraphicsQuality = PlayerPrefs.GetInt("GraphicsQuality", 5);
            // Goes through SetShadowLevel, the same setter SettingsApplier uses to reset an
            // unknown level to High.
            SetShadowLevel((SettingLevel) PlayerPrefs.GetInt("ShadowLevel", (int)DefaultShadowLevel));
            GrassLevel = (SettingLevel) PlayerPrefs.GetInt("GrassLevel", (int) GrassLevel);
            Units = (MeasurementUnits) PlayerPrefs.GetInt("Units", (int) Units);
            Temperature = (TemperatureUnits) PlayerPrefs.GetInt("Temperature", (int) Temperature);
            FormatOfTime = (TimeFormat) PlayerPrefs.GetInt("FormatOfTime", (int)FormatOfTime);
            RoofElements = PlayerPrefs.GetInt("RoofElements", RoofElements ? 1 : 0) != 0;
            DecorationObjects = PlayerPrefs.GetInt("DecorationObjects", DecorationObjects ? 1 : 0) != 0;
            // The fallback is the literal 1, not the field's value, so cloud shadows start on when
            // nothing is saved.
            CloudsShadows = PlayerPrefs.GetInt("CloudsShadows", 1) != 0;
            AmbientOcclusion = PlayerPrefs.GetInt("AmbientOcclusion", AmbientOcclusion ? 1 : 0) != 0;
            MasterVolume = PlayerPrefs.GetFloat("MasterVolume", MasterVolume);
            BaseAmbientVolume = PlayerPrefs.GetFloat("BaseAmbientVolume", BaseAmbientVolume);
            SfxVolume = PlayerPrefs.GetFloat("SfxVolume", SfxVolume);
            RadioVoiceVolume = PlayerPrefs.GetFloat("RadioVoiceVolume", RadioVoiceVolume);
            MusicVolume = PlayerPrefs.GetFloat("MusicVolume", MusicVolume);
            BuildingsSimplification = PlayerPrefs.GetFloat("BuildingsSimplification", BuildingsSimplification);
            // Consent is read from its own consent_OptIn key with DefaultAnalyticsConsent as
            // fallback. Save hands consent to AnalyticsHandler instead of writing this key.
            AnalyticsConsent = PlayerPrefsExtension.GetBoolAndCheckIfExists("consent_OptIn", DefaultAnalyticsConsent);
            LimitAutoSaves = PlayerPrefsExtension.GetBool("LimitAutoSaves");
        }

        // elmenti a jelenlegi beállításokat
        public void Save()
        {
            // Each setting is written under the same key Load reads. Writing DisplayMode is what
            // makes later Loads clear IsStartedForTheFirstTime.
            PlayerPrefs.SetString("DisplayMode", DisplayMode.ToString());
            PlayerPrefs.SetString("Resolution", Resolution.ToString());
            PlayerPrefs.SetInt("VerticalSync", VerticalSync ? 1 : 0);
            PlayerPrefs.SetString("AntiAliasing", AntiAliasing.ToString());
            PlayerPrefs.SetInt("GraphicLevel", (int)GraphicLevel);
            PlayerPrefs.SetInt("GraphicsQuality", GraphicsQuality);
            PlayerPrefs.SetInt("ShadowLevel", (int) ShadowLevel);
            PlayerPrefs.SetInt("GrassLevel", (int) GrassLevel);
            PlayerPrefs.SetInt("Units", (int) Units);
            PlayerPrefs.SetInt("Temperature", (int) Temperature);
            PlayerPrefs.SetInt("FormatOfTime", (int) FormatOfTime);
            PlayerPrefs.SetInt("RoofElements", RoofElements ? 1 : 0);
            PlayerPrefs.SetInt("DecorationObjects", DecorationObjects ? 1 : 0);
            PlayerPrefs.SetInt("CloudsShadows", CloudsShadows ? 1 : 0);
            PlayerPrefs.SetInt("AmbientOcclusion", AmbientOcclusion ? 1 : 0);
            PlayerPrefs.SetFloat("MasterVolume", MasterVolume);
            PlayerPrefs.SetFloat("BaseAmbientVolume", BaseAmbientVolume);
            PlayerPrefs.SetFloat("SfxVolume", SfxVolume);
            PlayerPrefs.SetFloat("RadioVoiceVolume", RadioVoiceVolume);
            PlayerPrefs.SetFloat("MusicVolume", MusicVolume);
            PlayerPrefs.SetFloat("BuildingsSimplification", BuildingsSimplification);
            // Consent and the auto-save limit go through helpers, and the frame rate through
            // FpsHandler, before PlayerPrefs.Save flushes pending keys to disk.
            SaveAnalyticsConsent();
            UpdateLimitAutoSavePrefs();
            
            FpsHandler.SaveTargetFrameRateInPrefs(TargetedFrameRate);

            PlayerPrefs.Save();
        }

        /// <summary>
        /// Public so the auto-save limit can be stored without a full Save; this method does not
        /// call PlayerPrefs.Save itself.
        /// </summary>
        public void UpdateLimitAutoSavePrefs()
        {
            PlayerPrefsExtension.SetBool("LimitAutoSaves", LimitAutoSaves);
        }

        private void SaveAnalyticsConsent()
        {
            if (AnalyticsConsent)
            {
                AnalyticsHandler.Instance.AcceptOptIn();
            }
            else{
                AnalyticsHandler.Instance.DeclineOptIn();
            }
        }

        public void SetShadowLevel(SettingLevel shadowLevel)
        {
            ShadowLevel = shadowLevel;
        }
    }
}
