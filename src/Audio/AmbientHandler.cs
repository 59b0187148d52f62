/*
 * Drives the ambient soundscape from time of day and camera zoom, along one of two routes chosen
 * by FmodHelper.UnityAudioDisabled: FMOD event parameters, or fades of exposed Unity AudioMixer
 * volumes. Injection reads each mixer volume's authored default and then silences the base layer.
 * Start subscribes to time, zoom and game-start events, creates the two FMOD event instances and
 * applies the current zoom and time of day once. Game start then plays the base layer, and later
 * time and zoom changes fade the day, night, close and distant layers toward their defaults or
 * toward the -80 dB floor.
 */
using System;
using Controllers.Time;
using DG.Tweening;
using FMOD.Studio;
using UnityEngine;
using UnityEngine.Audio;
using ZenjectExtensions.Installers;
using Zenject;
using Cameras;
using static Audio.AudioMixerExtension;

namespace Audio
{
    public class AmbientHandler : MonoBehaviour
    {
        /// <summary>
        /// Source of the active time of day, read at start and on every zoom change.
        /// </summary>
        private TimeController _timeController;

        /// <summary>
        /// Camera zoom settings, fetched in Start; HandleDistanceAmbient maps a raw zoom to a zoom
        /// level through them.
        /// </summary>
        private GameCameraParameters _cameraConfig;

        [SerializeField]
        private AudioMixer audioMixer;

        [SerializeField]
        private AudioSource baseAmbientAudioSource;

        [SerializeField]
        private float crossFadeDurationRts = 3;

        /// <summary>
        /// Authored mixer volumes in decibels, captured by Init before any silencing so that fades
        /// can return each layer to its original level.
        /// </summary>
        private float _baseAmbientVolumeDefault;
        private float _dayAmbientVolumeDefault;
        private float _nightAmbientVolumeDefault;
        private float _closeAmbientVolumeDefault;
        private float _distantAmbientVolumeDefault;

        /// <summary>
        /// Handles of the running close and distant fades, kept so a new fade can stop the old one
        /// on the same parameter instead of both writing it each frame.
        /// </summary>
        private Coroutine _closeAmbientCoroutine;
        private Coroutine _distantAmbientCoroutine;

        private const string BaseAmbientVolParam = "BaseAmbientVolume";
        private const string DayAmbientVolParam = "DayAmbientVolume";
        private const string NightAmbientVolParam = "NightAmbientVolume";
        private const string CloseAmbientVolParam = "CloseAmbientVolume";
        private const string DistantAmbientVolParam = "DistantAmbientVolume";

        /// <summary>
        /// FMOD event whose switch parameter selects day (0) or night (1) ambience.
        /// </summary>
        private EventInstance _ambientDayNightEvent;
        private const string DayNightAmbientSwitchParam = "SwitchParameter";

        /// <summary>
        /// FMOD event whose global distance parameter follows the zoom level.
        /// </summary>
        private EventInstance _generalAmbientEvent;
        private const string GeneralDistanceParam = "GeneralDistanceParameter";

        [Inject]
        public void Inject(TimeController timeController)
        {
            // Init must run before the next line: once the base volume is forced to the floor,
            // reading it would store -80 as the default.
            _timeController = timeController;
            Init();
            
            // MinMixerValue (-80) is clamped to 0.0001, and 20 × log10(0.0001) gives -80 dB, so
            // the base layer starts silent until PlayBaseAmbient fades it in.
            audioMixer.SetVolumeValue01(BaseAmbientVolParam, MinMixerValue);
        }

        public void Start()
        {
            TimeController.OnTimeOfDayChanged += FadeTimeOfDayAmbient;
            // The camera and time controller must already exist by Start; all three handlers are
            // unsubscribed in OnDestroy.
            GameCamera.Active.OnZoomChange += HandleDistanceAmbient;
            GameInitializer.OnGameStart += PlayBaseAmbient;
            
            // The zoom config and events must exist before InitDistanceAmbient, which reads the
            // config and may set the FMOD parameter.
            _cameraConfig = JutsuGamesConfig.Runtime.Configs.GetConfig<GameCameraParameters>();
            _ambientDayNightEvent = FmodHelper.CreateEventInstance("Ambiences/AMB_DayNightAmbience");
            _generalAmbientEvent = FmodHelper.CreateEventInstance("Ambiences/AMB_GeneralAmbient");
            
            InitDistanceAmbient();
            HandleTimeOfDayAmbient();
        }

        /// <summary>
        /// Game-start handler that starts the base ambience on whichever audio route is active.
        /// </summary>
        private void PlayBaseAmbient()
        {
            if (FmodHelper.UnityAudioDisabled)
            {
                _ambientDayNightEvent.start();
                // The distance parameter is reset to 0 as the event starts; the next zoom change
                // sets it from the zoom level again.
                FmodHelper.SetGlobalIntParam(GeneralDistanceParam, 0);
                _generalAmbientEvent.start();
            }
            else
            {
                baseAmbientAudioSource.Play();
                // Fades the base layer from the floor to its authored default over one second.
                Enable();
            }
        }

        /// <summary>
        /// Silences the close and distant layers at once, then lets the current zoom decide which
        /// of them fades back in.
        /// </summary>
        private void InitDistanceAmbient()
        {
            audioMixer.SetVolumeValue01(CloseAmbientVolParam, MinMixerValue);
            audioMixer.SetVolumeValue01(DistantAmbientVolParam, MinMixerValue);
            HandleDistanceAmbient(GameCamera.Active.Zoom);
        }

        private void OnDestroy()
        {
            TimeController.OnTimeOfDayChanged -= FadeTimeOfDayAmbient;
            GameInitializer.OnGameStart -= PlayBaseAmbient;
            if (GameCamera.Active != null)
                GameCamera.Active.OnZoomChange -= HandleDistanceAmbient;
            FmodHelper.StopAndRelease(_ambientDayNightEvent, STOP_MODE.IMMEDIATE);
            FmodHelper.StopAndRelease(_generalAmbientEvent, STOP_MODE.IMMEDIATE);
        }

        private void Init()
        {
            audioMixer.GetFloat(BaseAmbientVolParam, out _baseAmbientVolumeDefault);
            audioMixer.GetFloat(DayAmbientVolParam, out _dayAmbientVolumeDefault);
            audioMixer.GetFloat(NightAmbientVolParam, out _nightAmbientVolumeDefault);
            audioMixer.GetFloat(CloseAmbientVolParam, out _closeAmbientVolumeDefault);
            audioMixer.GetFloat(DistantAmbientVolParam, out _distantAmbientVolumeDefault);
        }

        /// <summary>
        /// Both fade the base layer over one second, to its authored default or to -80 dB.
        /// </summary>
        public void Enable() => StartCoroutine(audioMixer.StartFade(BaseAmbientVolParam, 1, _baseAmbientVolumeDefault));

        public void Disable() => StartCoroutine(audioMixer.StartFade(BaseAmbientVolParam, 1, MinMixerValue));

        /// <summary>
        /// Applied once at start without fading: on the mixer route only the inactive layer is
        /// silenced, and any type other than Day or Night throws.
        /// </summary>
        private void HandleTimeOfDayAmbient()
        {
            if (FmodHelper.UnityAudioDisabled)
                SwitchDayNightAmbient(_timeController.ActiveTimeOfDay.TimeOfDayType);
            else
            {
                switch (_timeController.ActiveTimeOfDay.TimeOfDayType)
                {
                    case TimeOfDayType.Day:
                        audioMixer.SetVolumeValue01(NightAmbientVolParam, MinMixerValue);
                        break;
                    case TimeOfDayType.Night:
                        audioMixer.SetVolumeValue01(DayAmbientVolParam, MinMixerValue);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
        
        /// <summary>
        /// Time-of-day change handler: switches the FMOD parameter or cross-fades the mixer layers.
        /// </summary>
        private void FadeTimeOfDayAmbient(TimesOfDayContainer.TimeOfDay timeOfDay)
        {
            if (FmodHelper.UnityAudioDisabled)
                SwitchDayNightAmbient(timeOfDay.TimeOfDayType);
            else
                CrossFadeTimeAmbient(timeOfDay.TimeOfDayType);
        }

        private void SwitchDayNightAmbient(TimeOfDayType timeOfDayType)
        {
            switch (timeOfDayType) {
                case TimeOfDayType.Day:
                    _ambientDayNightEvent.setParameterByName(DayNightAmbientSwitchParam, 0);
                    break;
                case TimeOfDayType.Night:
                    _ambientDayNightEvent.setParameterByName(DayNightAmbientSwitchParam, 1);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Example: on a switch to Night, the day layer fades to -80 dB and the night layer to its
        /// default over crossFadeDurationRts (3 s unless set in the inspector), both starting from
        /// whatever level they hold now.
        /// </summary>
        private void CrossFadeTimeAmbient(TimeOfDayType timeOfDayType)
        {
            var targetDay   = timeOfDayType == TimeOfDayType.Day   ? _dayAmbientVolumeDefault   : MinMixerValue;
            var targetNight = timeOfDayType == TimeOfDayType.Night ? _nightAmbientVolumeDefault : MinMixerValue;
            StartCoroutine(audioMixer.StartFade(DayAmbientVolParam, crossFadeDurationRts, targetDay));
            StartCoroutine(audioMixer.StartFade(NightAmbientVolParam, crossFadeDurationRts, targetNight));
        }
        
        /// <summary>
        /// Maps a raw zoom to a zoom level index through the camera config, then adjusts the layers
        /// for that level.
        /// </summary>
        private void HandleDistanceAmbient(float zoom)
        {
            var zoomData = _cameraConfig.GetZoom(zoom);
            var zoomIndex = zoomData.index;
            
            // The index is inverted for FMOD: index 0 sets distance 3 and index 3 sets 0.
            if (FmodHelper.UnityAudioDisabled)
                FmodHelper.SetGlobalIntParam(GeneralDistanceParam, 3 - zoomIndex);
            else if (zoomIndex == 0)
            {
                // Most zoomed-out level in index terms: the distant layer rises and both day and
                // night fade out.
                ChangeDistantAmbientVolume(_distantAmbientVolumeDefault);
                StartCoroutine(audioMixer.StartFade(DayAmbientVolParam, crossFadeDurationRts, MinMixerValue));
                StartCoroutine(audioMixer.StartFade(NightAmbientVolParam, crossFadeDurationRts, MinMixerValue));
            }
            else
            {
                // Index 3 raises the close layer and leaves the distant one as it is; any other
                // index fades both close and distant out.
                if (zoomIndex == 3)
                {
                    ChangeCloseAmbientVolume(_closeAmbientVolumeDefault);
                }
                else
                {
                    ChangeCloseAmbientVolume(MinMixerValue);
                    ChangeDistantAmbientVolume(MinMixerValue);
                }
                
                // Every nonzero index restores day or night to match the current time.
                CrossFadeTimeAmbient(_timeController.ActiveTimeOfDay.TimeOfDayType);
            }
        }

        /// <summary>
        /// Stops the running close fade before starting a one-second fade to value;
        /// ChangeDistantAmbientVolume does the same for the distant layer.
        /// </summary>
        private void ChangeCloseAmbientVolume(float value)
        {
            if (_closeAmbientCoroutine != null)
            {
                StopCoroutine(_closeAmbientCoroutine);
            }
            _closeAmbientCoroutine = StartCoroutine(audioMixer.StartFade(CloseAmbientVolParam, 1, value));
        }

        private void ChangeDistantAmbientVolume(float value)
        {
            if (_distantAmbientCoroutine != null)
            {
                StopCoroutine(_distantAmbientCoroutine);
            }
            _distantAmbientCoroutine = StartCoroutine(audioMixer.StartFade(DistantAmbientVolParam, 1, value));
        }
    }
}
