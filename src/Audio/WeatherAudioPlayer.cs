/*
 * Drives rain and wind ambience from weather events through one of two paths. When
 * FmodHelper.UnityAudioDisabled is true, two FMOD events receive an intensity parameter that is
 * normalized against fixed maxima and lerped over the config's change time. Otherwise two Unity
 * AudioSources play clips loaded through Addressables and fade their volume, using a separate
 * hard-rain clip at storm precipitation. Construct mutes the atmosphere VCA, subscribes to weather
 * changes and game start, and creates the events. The injected VCA controller must already be
 * present at that point.
 */
using System.Collections;
using Controllers.Time;
using Controllers.Weather;
using FMOD.Studio;
using Settings;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Zenject;
using ZenjectExtensions;
using ZenjectExtensions.Installers;
using STOP_MODE = FMOD.Studio.STOP_MODE;

namespace Audio
{
    public class WeatherAudioPlayer : MonoBehaviour
    {
        [SerializeField] private AudioSource windAudioSource;
        [SerializeField] private AudioSource rainAudioSource;
        [SerializeField] private AssetReference windClipReference;
        [SerializeField] private AssetReference softRainClipReference;
        [SerializeField] private AssetReference hardRainClipReference;

        [Inject] private VCAController _vcaController;
        private WeatherController _weatherController;
        private WeatherConfig _weatherConfig;
        
        /// <summary>
        /// Precipitation that maps to FMOD intensity 1, so 6 gives 0.5. Larger values are not
        /// clamped here.
        /// </summary>
        private const float _maxRain = 12f;
        /// <summary>
        /// Wind strength that maps to intensity 1, so 10 gives 0.5.
        /// </summary>
        private const float _maxWind = 20f;
        
        /// <summary>
        /// Last normalized intensity sent as a target to each FMOD event. It is the start of the
        /// next lerp, and a value of 0 skips a redundant fade-out.
        /// </summary>
        private float _previousRainIntensity;
        private float _previousWindIntensity;
        
        private AudioClip _softRainClip;
        private AudioClip _hardRainClip;
        
        /// <summary>
        /// Handles of the running fade or lerp for each channel, kept so a newer change can stop
        /// the older one first.
        /// </summary>
        private IEnumerator _currentRainCor;
        private IEnumerator _currentWindCor;

        /// <summary>
        /// Result slot for LoadAudioClip. Callers copy it right after the load coroutine finishes.
        /// </summary>
        private AudioClip _loadedAudioClip;
        /// <summary>
        /// Wind must be strictly above this strength to count as windy.
        /// </summary>
        private const float MinWind = 1.0f;
        
        private EventInstance _rainEvent;
        private const string RainParam = "IntensityParameter";
        private EventInstance _windEvent;
        private const string WindParam = "IntensityParameter";

        public void Construct(WeatherController weatherController, WeatherConfig weatherconfig)
        {
            _weatherConfig = weatherconfig;
            _weatherController = weatherController;
            
            // The atmosphere stays silent until game start, when UnmuteWeatherAudio restores the
            // configured ambient volume.
            MuteWeatherAudio();
            
            _weatherController.OnWeatherChanged += HandleWeatherChange;

            _weatherController.OnWeatherChangedImmediately += ChangeWeatherAudioImmediately;
            
            GameInitializer.OnGameStart += UnmuteWeatherAudio;

            _rainEvent = FmodHelper.CreateEventInstance("Ambiences/AMB_RainAmbience");
            _windEvent = FmodHelper.CreateEventInstance("Ambiences/AMB_WindAmbience");
        }

        private void MuteWeatherAudio()
        {
            _vcaController.SetVcaVolume01ByPath(0f, "vca:/Atmosphere");
        }

        private void UnmuteWeatherAudio()
        {
            _vcaController.SetVcaVolume01ByPath(GameSettings.Instance.BaseAmbientVolume, "vca:/Atmosphere");
        }
        
        public void Pause()
        {
            // Only the Unity AudioSources are paused here; the FMOD events are left alone.
            windAudioSource.Pause();
            rainAudioSource.Pause();
        }

        public void Unpause()
        {
            windAudioSource.UnPause();
            rainAudioSource.UnPause();
        }

        private void OnDestroy()
        {
            _weatherController.OnWeatherChanged -= HandleWeatherChange;
       
            _weatherController.OnWeatherChangedImmediately -= ChangeWeatherAudioImmediately;
            // The static game-start event outlives this component, so it is unsubscribed here
            // along with the controller events.
            GameInitializer.OnGameStart -= UnmuteWeatherAudio;
            
            FmodHelper.StopAndRelease(_rainEvent, STOP_MODE.IMMEDIATE);
            FmodHelper.StopAndRelease(_windEvent, STOP_MODE.IMMEDIATE);
        }

        private void ChangeWeatherAudioImmediately(WeatherState newWeatherState)
        {
            // On the FMOD path, parameters are set directly with no lerp. The previous-intensity
            // fields are updated so that later lerps start from the new value.
            if (FmodHelper.UnityAudioDisabled)
            {
                if (newWeatherState.IsRaining())
                {
                    _rainEvent.setParameterByName(RainParam, newWeatherState.precipitation / _maxRain);
                    _previousRainIntensity = newWeatherState.precipitation / _maxRain;
                    _rainEvent.start();
                }
                else
                {
                    _previousRainIntensity = 0;
                    _rainEvent.stop(STOP_MODE.IMMEDIATE);
                }

                if (newWeatherState.WindStrength > MinWind)
                {
                    _windEvent.setParameterByName(WindParam, newWeatherState.WindStrength / _maxWind);
                    _previousWindIntensity = newWeatherState.WindStrength / _maxWind;
                    _windEvent.start();
                }
                else
                {
                    _previousWindIntensity = 0;
                    _windEvent.stop(STOP_MODE.IMMEDIATE);
                }
                
                return;
            }
            
            // Running fades are stopped first so none of them overrides the volumes set below.
            if (_currentRainCor != null)
            {
                StopCoroutine(_currentRainCor);
            }
            if (_currentWindCor != null)
            {
                StopCoroutine(_currentWindCor);
            }

            if (newWeatherState.IsRaining())
            {
                // Precipitation at or above rainThreshold4Lightning selects the hard-rain clip.
                StartCoroutine(SetNewRainClip(newWeatherState.precipitation >= _weatherConfig.rainThreshold4Lightning, 
                    true));
                // The volume goes to full at once, even while SetNewRainClip may still be loading
                // the clip.
                rainAudioSource.volume = 1.0f;
            }
            else
            {
                rainAudioSource.volume = 0.0f;
            }

            if (newWeatherState.WindStrength > MinWind)
            {
                StartCoroutine(SetWindClip(true));
            }
            else
            {
                windAudioSource.volume = 0.0f;
            }
        }
        
        private void HandleWeatherChange(WeatherState weatherState)
        {
            // The gradual counterpart of ChangeWeatherAudioImmediately, used for ordinary weather
            // changes.
            ChangeRainSound(weatherState.IsRaining(), 
                weatherState.precipitation >= _weatherConfig.rainThreshold4Lightning,
                weatherState.precipitation);
            
            ChangeWindSound( weatherState.WindStrength > MinWind,
                weatherState.WindStrength);
        }

        private void ChangeRainSound(bool isRaining, bool isStorm,
            float rainIntensity)
        {
            if (FmodHelper.UnityAudioDisabled)
            {
                if (isRaining)
                {
                    if (_currentRainCor != null)
                    {
                        StopCoroutine(_currentRainCor);
                    }
                    _currentRainCor = LerpWeatherAudioParamCor(_rainEvent, RainParam, 
                        _previousRainIntensity,
                        rainIntensity / _maxRain);
                    StartCoroutine(_currentRainCor);
                    // The previous value is set to the target straight away. A change arriving
                    // mid-lerp therefore starts its own lerp from this target, not from the value
                    // currently applied.
                    _previousRainIntensity = rainIntensity / _maxRain;
                    _rainEvent.start();
                }
                else if (_previousRainIntensity > 0)
                {
                    // Reached only when rain has just stopped after a nonzero intensity. The lerp
                    // down to 0 also stops the event once it finishes.
                    if (_currentRainCor != null)
                    {
                        StopCoroutine(_currentRainCor);
                    }
                    _currentRainCor = LerpWeatherAudioParamCor(_rainEvent, RainParam, 
                        _previousRainIntensity,
                        0);
                    StartCoroutine(_currentRainCor);
                    _previousRainIntensity = 0;
                }
                return;
            }
            
            // These guards skip work when the source already plays the right clip at full volume,
            // or is already silent with no rain.
            if (isRaining && isStorm && rainAudioSource.volume >= 1.0f 
                          && rainAudioSource.clip == _hardRainClip)
            {
                return;
            }

            if (isRaining && !isStorm && rainAudioSource.volume >= 1.0f 
                          && rainAudioSource.clip == _softRainClip)
            {
                return;
            }

            if (!isRaining && rainAudioSource.volume == 0.0f)
            {
                return;
            }
            
            if (isRaining)
            {
                // SetNewRainClip restarts the chosen clip and fades it in from 0.
                StartCoroutine(SetNewRainClip(isStorm, false));
            }
            else
            {
                if (_currentRainCor != null)
                {
                    StopCoroutine(_currentRainCor);
                }
                // FadeOutCor starts from volume 1 whatever the current volume is.
                _currentRainCor = FadeOutCor(rainAudioSource);
                StartCoroutine(_currentRainCor);
            }
        }
        
        private void ChangeWindSound(bool isWindy, float windIntensity)
        {
            if (FmodHelper.UnityAudioDisabled)
            {
                if (isWindy)
                {
                    if (_currentWindCor != null)
                    {
                        StopCoroutine(_currentWindCor);
                    }
                    _currentWindCor = LerpWeatherAudioParamCor(_windEvent, WindParam, 
                        _previousWindIntensity,
                        windIntensity / _maxWind);
                    StartCoroutine(_currentWindCor);
                    _previousWindIntensity = windIntensity / _maxWind;
                    _windEvent.start();
                }
                else if (_previousWindIntensity > 0)
                {
                    if (_currentWindCor != null)
                    {
                        StopCoroutine(_currentWindCor);
                    }
                    _currentWindCor = LerpWeatherAudioParamCor(_windEvent, WindParam, 
                        _previousWindIntensity,
                        0);
                    StartCoroutine(_currentWindCor);
                    _previousWindIntensity = 0;
                }
                return;
            }
            
            // Once the wind source is at full volume, wind strength no longer matters on this
            // path; only windy versus calm does.
            if (isWindy && windAudioSource.volume >= 1.0f)
            {
                return;
            }

            if (!isWindy && windAudioSource.volume == 0.0f)
            {
                return;
            }

            if (isWindy)
            {
                // SetWindClip loads and starts the clip only the first time, then fades the volume
                // in.
                StartCoroutine(SetWindClip(false));
            }
            else
            {
                if (_currentWindCor != null)
                {
                    StopCoroutine(_currentWindCor);
                }
                _currentWindCor = FadeOutCor(windAudioSource);
                StartCoroutine(_currentWindCor);
            }
        }

        private IEnumerator LoadAudioClip(AssetReference audioClipReference)
        {
            // Polls the Addressables handle once per frame until the load completes.
            var asyncLoad = Addressables.LoadAssetAsync<AudioClip>(audioClipReference);

            while (!asyncLoad.IsDone)
            {
                yield return null;
            }

            _loadedAudioClip = (asyncLoad.Result);
        }

        private IEnumerator FadeInCor(AudioSource audioSource)
        {
            yield return FadeCoroutine(audioSource, 0.0f, 1.0f);
        }
        
        private IEnumerator FadeOutCor(AudioSource audioSource)
        {
            yield return FadeCoroutine(audioSource, 1.0f, 0.0f);
        }

        private IEnumerator FadeCoroutine(AudioSource audioSource, float startVolume, float targetVolume)
        {
            float time = 0.0f;
            // Time advances by TimeController.GameplayDeltaTime, so fades follow gameplay time.
            // With a change time of 2, a fade-in reaches volume 0.5 after 1 unit. A change time of
            // 0 or less skips the loop.
            while (time < _weatherConfig.precipitationChangeTimeInGTS)
            {
                audioSource.volume = Mathf.Lerp(startVolume, targetVolume, time / _weatherConfig.precipitationChangeTimeInGTS);
                time += TimeController.GameplayDeltaTime;
                yield return null;
            }

            // Sets the exact target, because the last lerp step stops short of it.
            audioSource.volume = targetVolume;
        }

        private IEnumerator SetNewRainClip(bool isStorm, bool immediately)
        {
            if (isStorm)
            {
                // Each rain clip is loaded on first use and cached in its field.
                if (_hardRainClip == null)
                {
                    yield return StartCoroutine(LoadAudioClip(hardRainClipReference));
                    _hardRainClip = _loadedAudioClip;
                }
                
                rainAudioSource.clip = _hardRainClip;
            }
            else
            {
                if (_softRainClip == null)
                {
                    yield return StartCoroutine(LoadAudioClip(softRainClipReference));
                    _softRainClip = _loadedAudioClip;
                }

                rainAudioSource.clip = _softRainClip;
            }

            // AudioSource.Play restarts the source from the beginning of the newly assigned clip.
            rainAudioSource.Play();

            // Immediate mode sets full volume without a fade; ChangeWeatherAudioImmediately uses
            // it.
            if (immediately)
            {
                rainAudioSource.volume = 1.0f;
            }
            else
            {
                if (_currentRainCor != null)
                {
                    StopCoroutine(_currentRainCor);
                }
                _currentRainCor = FadeInCor(rainAudioSource);
                StartCoroutine(_currentRainCor);
            }
        }
        
        private IEnumerator SetWindClip(bool immediately)
        {
            // The wind clip is loaded and started only when the source has none, so later calls
            // change only the volume.
            if (windAudioSource.clip == null)
            {
                yield return StartCoroutine(LoadAudioClip(windClipReference));
                windAudioSource.clip = _loadedAudioClip;
                windAudioSource.Play();
            }

            if (immediately)
            {
                windAudioSource.volume = 1.0f;
            }
            else
            {
                if (_currentWindCor != null)
                {
                    StopCoroutine(_currentWindCor);
                }
                _currentWindCor = FadeInCor(windAudioSource);
                StartCoroutine(_currentWindCor);
            }
        }
        
        /// <summary>
        /// FMOD counterpart of FadeCoroutine. It lerps a named event parameter over the same change
        /// time and gameplay delta.
        /// </summary>
        private IEnumerator LerpWeatherAudioParamCor(EventInstance eventToLerp, string paramName, float startValue, 
            float targetValue)
        {
            float time = 0.0f;
            while (time < _weatherConfig.precipitationChangeTimeInGTS)
            {
                float value = Mathf.Lerp(startValue, targetValue, time / _weatherConfig.precipitationChangeTimeInGTS);
                eventToLerp.setParameterByName(paramName, value);
                time += TimeController.GameplayDeltaTime;
                yield return null;
            }

            eventToLerp.setParameterByName(paramName, targetValue);
            // Reaching exactly 0 stops the event. ChangeRainSound and ChangeWindSound rely on this
            // when rain or wind ends.
            if (targetValue == 0.0f)
            {
                eventToLerp.stop(STOP_MODE.IMMEDIATE);
            }
        }
    }
}
