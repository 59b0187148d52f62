/*
 * Pushes GameSettings values into the running engine: screen mode, anti-aliasing, quality level,
 * shadows, terrain grass, audio volumes, vsync and frame rate. Zenject calls Construct, which
 * registers the applier with the settings singleton and runs a full Apply at once. Each Apply
 * method can also be called alone after settings change. Volumes go to FMOD VCAs or to a Unity
 * AudioMixer depending on FmodHelper.UnityAudioDisabled, and most changes send an analytics event.
 */
using System;
using System.Collections.Generic;
using Audio;
using Zenject;
using UnityEngine;
using Object = System.Object;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

namespace Settings
{
    public class SettingsApplier
    {
        public static event Action OnSettingsChanged;
        public const string VcaMasterPath = "vca:/Master";
        public const string VcaAtmospherePath = "vca:/Atmosphere";
        public const string VcaMusicPath = "vca:/Music";
        private readonly string vcaSfxPath = "vca:/SFX";
        private readonly string vcaVoicePath = "vca:/Voice";
        
        private GameSettings _settings;
        
        private VCAController _vcaController;
        private AudioMixer _audioMixer;
        
        /// <summary>
        /// Shared by several Apply methods. Each clears it before adding its own keys, so one
        /// event's parameters never carry into the next.
        /// </summary>
        private Dictionary<string, Object> analyticsParams = new Dictionary<string, Object>();
        
        [Inject]
        private void Construct(VCAController vcaController, AudioMixer audioMixer)
        {
            // The VCA controller is initialised before Apply because the volume steps may write
            // VCA volumes straight away.
            _settings = GameSettings.Instance;
            _settings.AddApplier(this);
            _vcaController = vcaController;
            _vcaController.Init();
            _audioMixer = audioMixer;
                
            // Frame rate is applied only outside the SplashScreen scene; every other scene counts
            // as a runtime load.
            bool isRuntimeLoad = SceneManager.GetActiveScene().name != "SplashScreen";
            
            Apply(isRuntimeLoad);
        }
        
        /// <summary>
        /// Passing false skips only the frame rate step. OnSettingsChanged fires after every other
        /// step has run.
        /// </summary>
        public void Apply(bool applyFrameRate = true)
        {
            ApplyResolution();
            ApplyAntiAliasing();
            ApplyQualitySettings();
            ApplyShadowLevel();
            ApplyTerrainSettings();
            ApplyMasterVolume();
            ApplyAtmosphereVolume();
            ApplySfxVolume();
            ApplyVoiceVolume();
            ApplyMusicVolume();
            ApplyVSync();
            if (applyFrameRate)
            {
                ApplyFrameRate();
            }

            OnSettingsChanged?.Invoke();
        }

        /// <summary>
        /// Covers every active terrain, adding a TerrainSettings component where one is missing,
        /// then applying the current grass level.
        /// </summary>
        public void ApplyTerrainSettings()
        {
            Terrain[] terrains = Terrain.activeTerrains;
            foreach (var t in terrains)
            {
                TerrainSettings terrainSettings = t.GetComponent<TerrainSettings>();
                if (terrainSettings == null)
                {
                    terrainSettings = t.gameObject.AddComponent<TerrainSettings>();
                }
                terrainSettings.Apply();
            }
        }

        public void ApplyFrameRate()
        {
            FpsHandler.SetTargetFrameRate(_settings.TargetedFrameRate, false);
        }

        public void ApplyVSync()
        {
           FpsHandler.HandleVSyncCount(_settings.VerticalSync);
        }

        public void ApplyQualitySettings()
        {
            // Only a changed level is set and reported, so repeated Apply calls send no quality
            // event. GraphicsQuality must be a valid index into QualitySettings.names, or the name
            // lookup throws.
            if (QualitySettings.GetQualityLevel() != _settings.GraphicsQuality) {
                QualitySettings.SetQualityLevel(_settings.GraphicsQuality);
                
                analyticsParams.Clear();
                analyticsParams.Add("settingsGraphicsQuality", QualitySettings.names[_settings.GraphicsQuality]);
                analyticsParams.Add("settingsQualityLevelValue", _settings.GraphicsQuality);
                AnalyticsHandler.Instance.Send("VISUAL_QUALITY_SETTING", analyticsParams, false);
            }
        }

        public void ApplyMasterVolume()
        {
            // With Unity audio disabled, the value goes to the FMOD VCA at the matching path and
            // the mixer is skipped. Otherwise the mixer parameter of the same name is set; the
            // other volume methods follow this pattern.
            if (FmodHelper.UnityAudioDisabled) {
                _vcaController.SetVcaVolume01ByPath(_settings.MasterVolume, VcaMasterPath);
                return;
            }
            
            SetAudioMixerParam(_audioMixer, "MasterVolume", _settings.MasterVolume);
        }

        public void ApplyAtmosphereVolume()
        {
            if (FmodHelper.UnityAudioDisabled) {
                _vcaController.SetVcaVolume01ByPath(_settings.BaseAmbientVolume, VcaAtmospherePath);
                return;
            }
            
            SetAudioMixerParam(_audioMixer, "BaseAmbientVolume", _settings.BaseAmbientVolume);
        }

        public void ApplySfxVolume()
        {
            if (FmodHelper.UnityAudioDisabled) {
                _vcaController.SetVcaVolume01ByPath(_settings.SfxVolume, vcaSfxPath);
                return;
            }
            
            SetAudioMixerParam(_audioMixer, "SfxVolume", _settings.SfxVolume);
        }

        public void ApplyVoiceVolume()
        {
            if (FmodHelper.UnityAudioDisabled) {
                _vcaController.SetVcaVolume01ByPath(_settings.RadioVoiceVolume,vcaVoicePath);
                return;
            }
            
            SetAudioMixerParam(_audioMixer, "RadioVoiceVolume", _settings.RadioVoiceVolume);
        }

        public void ApplyMusicVolume()
        {
            if (FmodHelper.UnityAudioDisabled) {
                _vcaController.SetVcaVolume01ByPath(_settings.MusicVolume, VcaMusicPath);
                return;
            }
            
            SetAudioMixerParam(_audioMixer, "MusicVolume", _settings.MusicVolume);
        }
        
        /// <summary>
        /// An unknown DisplayMode throws before any screen change.
        /// </summary>
        public void ApplyResolution()
        {
            FullScreenMode fullScreenMode;
                
            switch (_settings.DisplayMode)
            {
                case DisplayMode.Windowed:
                    fullScreenMode = FullScreenMode.Windowed;
                    break;
                case DisplayMode.FullScreen:
                    fullScreenMode = FullScreenMode.ExclusiveFullScreen;
                    break;
                case DisplayMode.Borderless:
                    fullScreenMode = FullScreenMode.FullScreenWindow;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The event fires only when width, height or refresh rate differ from the current
            // screen resolution, yet SetResolution runs every time.
            if (!((Resolution)Screen.currentResolution).Equals(_settings.Resolution)) {
                analyticsParams.Clear();
                analyticsParams.Add("screenWidth", _settings.Resolution.Width);
                analyticsParams.Add("screenHeight", _settings.Resolution.Height);
                AnalyticsHandler.Instance.Send("VISUAL_RESOLUTION_SETTING", analyticsParams, false);
            }
            
            Screen.SetResolution(_settings.Resolution.Width,_settings.Resolution.Height,fullScreenMode,_settings.Resolution.RefreshRate);
        }
        
        public void ApplyAntiAliasing()
        {
            // Maps the setting to MSAA sample counts 0, 2, 4 or 8; any other value throws.
            switch (_settings.AntiAliasing)
            {
                case AntiAliasing.Off:
                    QualitySettings.antiAliasing = 0;
                    break;
                case AntiAliasing.Two:
                    QualitySettings.antiAliasing = 2;
                    break;
                case AntiAliasing.Four:
                    QualitySettings.antiAliasing = 4;
                    break;
                case AntiAliasing.Eight:
                    QualitySettings.antiAliasing = 8;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void ApplyShadowLevel()
        {
            bool hasShadowLevelUpdated;
            switch (_settings.ShadowLevel)
            {
                case SettingLevel.High:
                    hasShadowLevelUpdated = SetShadowSettings(ShadowQuality.All, ShadowResolution.High);
                    break;
                case SettingLevel.Medium:
                    hasShadowLevelUpdated = SetShadowSettings(ShadowQuality.All, ShadowResolution.Medium);
                    break;
                case SettingLevel.Low:
                    hasShadowLevelUpdated = SetShadowSettings(ShadowQuality.All, ShadowResolution.Low);
                    break;
                case SettingLevel.Off:
                    // Off disables shadows and pins the shadow resolution to Low.
                    hasShadowLevelUpdated = SetShadowSettings(ShadowQuality.Disable, ShadowResolution.Low);
                    break;
                // An unknown stored level is reset to High in GameSettings and applied again. The
                // recursion stops after one step because High is handled above.
                default:
                    _settings.SetShadowLevel(SettingLevel.High);
                    ApplyShadowLevel();
                    return;
            }
            
            // Reports only when SetShadowSettings actually changed something.
            if (hasShadowLevelUpdated) {
                analyticsParams.Clear();
                analyticsParams.Add("settingsGraphicsShadows", QualitySettings.shadows);
                analyticsParams.Add("settingsQualityShadowsLevelValue", (int)_settings.ShadowLevel);
                AnalyticsHandler.Instance.Send("VISUAL_SHADOW_SETTING", analyticsParams, false);
            }
        }

        /// <summary>
        /// Returns true when the shadow type, the resolution or both changed. Going from All at
        /// High to All at Medium changes only the resolution and still returns true.
        /// </summary>
        public bool SetShadowSettings(ShadowQuality quality, ShadowResolution resolution)
        {
            bool hasShadowLevelUpdated = false;
            
            if (QualitySettings.shadows != quality)
            {
                QualitySettings.shadows = quality;
                hasShadowLevelUpdated = true;
            }

            if (QualitySettings.shadowResolution != resolution)
            {
                QualitySettings.shadowResolution = resolution;
                hasShadowLevelUpdated = true;
            }

            return hasShadowLevelUpdated;
        }
        
        /// <summary>
        /// Unlike the quality and shadow events, AUDIO_SETTING is sent on every call, even when the
        /// volume is unchanged.
        /// </summary>
        private void SetAudioMixerParam(AudioMixer audioMixer, string mixerName, float value)
        {
            audioMixer.SetVolumeValue01(mixerName, value);
            AnalyticsHandler.Instance.Send("AUDIO_SETTING", mixerName, value);
        }
    }
}
