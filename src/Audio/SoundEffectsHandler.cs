/*
 * Acts as a scene-level sound hub: it loads clips from Addressables on demand, hands them out,
 * plays morning and evening alerts and fades the SFX mixer volume. Weapon and vehicle engine clips
 * load only when LoadWeaponSound or LoadVehicleEngineSound is called, and their getters return
 * null until loading finishes. Vehicle door and startup clips load once from Awake. Thunder clips
 * load when a caller runs LoadThunderClips as a coroutine. GroupAudioChatter instances that fetch
 * an engine clip are registered so that Pause and Unpause reach them.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using AddressableExtensions;
using Controllers.Time;
using Gameplay.GameResources;
using Gameplay.Units.Player.Workers;
using Gameplay.Vehicles;
using JetBrains.Annotations;
using MapOperator.Runtime.Utils.Extensions;
using UI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.ResourceManagement.AsyncOperations;
using Zenject;
using static ZenjectExtensions.Installers.GameInitializer;

namespace Audio
{
    public class SoundEffectsHandler : MonoBehaviour
    {
        [SerializeField] AudioMixer audioMixer;
        [SerializeField] AudioMixerGroup sfxAudioMixerGroup;
        [SerializeField] AudioMixerGroup sunsetAndSunriseGroup;
        [SerializeField] List<WeaponSfx> weaponSfxHandler;
        [SerializeField] VoicesSfxHandler voicesSfxHandler;
        [SerializeField] List<AudioClipWaitInstruction> eveningAudioClips;
        [SerializeField] List<AudioClipWaitInstruction> morningAudioClips;
        
        [SerializeField] VehicleSfx vehicleSfx;
        [SerializeField] List<VehicleEngineSfx> vehicleEnginesSfxHandler;

        [SerializeField] List<AssetReference> closeThunderSfxClips;
        [SerializeField] List<AssetReference> distantThunderSfxClips;

        AudioClip _vehicleDoorOpen;
        AudioClip _vehicleDoorClose;
        AudioClip _vehicleEngineStartup;
        
        /// <summary>
        /// Each weapon id maps to a list that exists before its clips arrive; each load appends to
        /// it as it completes.
        /// </summary>
        readonly Dictionary<ResourceID, List<AudioClip>> _loadedWeaponClips =
            new Dictionary<ResourceID, List<AudioClip>>();
        /// <summary>
        /// An entry is written only when an engine load completes.
        /// </summary>
        readonly Dictionary<VehicleType, AudioClip> _loadedVehicleEngines =
            new Dictionary<VehicleType, AudioClip>();

        /// <summary>
        /// Holds the vehicle chatters registered by GetVehicleEngineClip; Pause and Unpause act
        /// only on these.
        /// </summary>
        List<GroupAudioChatter> _audioChatters = new List<GroupAudioChatter>();
        
        /// <summary>
        /// The SfxVolume mixer value read in Awake; Enable fades back to it.
        /// </summary>
        float _sfxVolumeDefault;
        float _previousSfxVolume;
        
        List<AudioClip> _loadedCloseThunderClips = new List<AudioClip>();
        List<AudioClip> _loadedDistantThunderClips = new List<AudioClip>();

        const string SfxVolumeParam = "SfxVolume";

        /// <summary>
        /// Set after both thunder lists finish loading and cleared by UnloadThunderClips, which
        /// does nothing while the flag is false.
        /// </summary>
        public bool ThunderClipsLoaded { get; private set; }

        [Inject] AudioManager _audioManager;
        [Inject] WorkersController _workersController;
        public VoicesSfxHandler VoicesSfxHandler => voicesSfxHandler;

        public AudioClip VehicleDoorOpen => _vehicleDoorOpen;
        public AudioClip VehicleDoorClose => _vehicleDoorClose;
        public AudioClip VehicleEngineStartup => _vehicleEngineStartup;

        void Awake()
        {
            voicesSfxHandler.Init(this);
            // Reads the mixer default before any fade can change it; the subscription below relies
            // on _workersController already being injected when Awake runs.
            audioMixer.GetFloat(SfxVolumeParam, out _sfxVolumeDefault);
            TimeController.OnTimeOfDayChanged += OnTimeOfDayChanged;
            _workersController.OnShiftEnd += OnShiftEnd;
            StartCoroutine(LoadVehicleClips());
        }

        void OnDestroy()
        {
            TimeController.OnTimeOfDayChanged -= OnTimeOfDayChanged;
            _workersController.OnShiftEnd -= OnShiftEnd;
            UnloadThunderClips();
        }

        public void Enable()
        {
            StartCoroutine(audioMixer.StartFade(SfxVolumeParam, 1f, _sfxVolumeDefault));
        }

        public void Disable()
        {
            // -80 dB is the Unity mixer's lowest attenuation, so this fades SFX to silence.
            StartCoroutine(audioMixer.StartFade(SfxVolumeParam, 1f, -80f));
        }

        public void Pause()
        {
            for (int i = 0; i < _audioChatters.Count; i++)
            {
                _audioChatters[i].PauseSound();
            }
        }

        public void Unpause()
        {
            for (int i = 0; i < _audioChatters.Count; i++)
            {
                _audioChatters[i].UnpauseSound();
            }
        }

        void OnTimeOfDayChanged(TimesOfDayContainer.TimeOfDay obj)
        {
            // Alerts are suppressed until GameInitializer reports that the game has started.
            if (!IsGameStarted)
            {
                return;
            }
                
            // Only the switch to Day plays anything. In Unity mode the morning alert is a random
            // clip routed to the sunset-and-sunrise mixer group at 0.3.
            if (obj.TimeOfDayType == TimeOfDayType.Day)
            {
                if (FmodHelper.UnityAudioDisabled)
                {
                    FmodHelper.PlayOneShot("event:/UI/UI_MorningAlert", default);
                    return;
                }
                
                _audioManager.PlayAudioInBackground(morningAudioClips.GetRandom(), sunsetAndSunriseGroup, 0.3f);
            }
        }

        /// <summary>
        /// The evening alert is triggered by the workers' shift ending, not by a time-of-day
        /// change.
        /// </summary>
        void OnShiftEnd()
        {
            if (!IsGameStarted)
            {
                return;
            }
            
            if (FmodHelper.UnityAudioDisabled)
            {
                FmodHelper.PlayOneShot("event:/UI/UI_EveningAlert", default);
                return;
            }
            
            _audioManager.PlayAudioInBackground(eveningAudioClips.GetRandom(), sunsetAndSunriseGroup, 0.3f);
        }

        public void LoadWeaponSound(ResourceID weaponId)
        {
            foreach (WeaponSfx weaponSfx in weaponSfxHandler)
            {
                // The key check stops a second call from reloading. Because the list is added
                // before its loads start, GetRandomWeaponClip sees an empty list and returns null
                // until the first clip arrives.
                if (weaponSfx.WeaponId == weaponId && !_loadedWeaponClips.ContainsKey(weaponId))
                {
                    _loadedWeaponClips.Add(weaponId, new List<AudioClip>());
                    for (var i = 0; i < weaponSfx.WeaponClipCount; i++)
                    {
                        // Each clip loads in its own coroutine, so clips join the list in whatever
                        // order their loads finish.
                        StartCoroutine(LoadWeaponClip(weaponId, weaponSfx.GetWeaponClipByIdx(i)));
                    }
                }
            }
        }
        
        IEnumerator LoadWeaponClip(ResourceID weaponId, AssetReference weaponClipReference)
        {
            var asyncLoad = Addressables.LoadAssetAsync<AudioClip>(weaponClipReference);
            while (!asyncLoad.IsDone)
            {
                yield return null;
            }
            _loadedWeaponClips[weaponId].Add(asyncLoad.Result);
        }

        public IEnumerator LoadThunderClips()
        {
            for (int i = 0; i < closeThunderSfxClips.Count; i++)
            {
                // Yielding the nested enumerator runs each load to completion before the next
                // starts, so thunder clips load one at a time, close ones first.
                yield return LoadThunderClip(closeThunderSfxClips[i], true);
            }
            
            for (int i = 0; i < distantThunderSfxClips.Count; i++)
            {
                yield return LoadThunderClip(distantThunderSfxClips[i], false);
            }

            // Reached only after every load has finished, so the flag means both lists are
            // complete.
            ThunderClipsLoaded = true;
        }
        
        void UnloadThunderClips()
        {
            if (!ThunderClipsLoaded)
            {
                return;
            }
            
            for (int i = _loadedCloseThunderClips.Count - 1; i >= 0; i--)
            {
                // Each clip is released by the asset object that was loaded for it.
                Addressables.Release(_loadedCloseThunderClips[i]);
            }
            
            for (int i = _loadedDistantThunderClips.Count - 1; i >= 0; i--)
            {
                Addressables.Release(_loadedDistantThunderClips[i]);
            }

            ThunderClipsLoaded = false;
        }
        
        IEnumerator LoadThunderClip(AssetReference thunderClipReference, bool isClose)
        {
            var asyncLoad = Addressables.LoadAssetAsync<AudioClip>(thunderClipReference);
            while (!asyncLoad.IsDone)
            {
                yield return null;
            }

            if (isClose)
            {
                _loadedCloseThunderClips.Add(asyncLoad.Result);
            }
            else
            {
                _loadedDistantThunderClips.Add(asyncLoad.Result);
            }
        }
        
        
        [CanBeNull]
        public AudioClip GetRandomWeaponClip(ResourceID weaponResourceID)
        {
            if (!_loadedWeaponClips.ContainsKey(weaponResourceID))
            {
                return null;
            }
            var clips = _loadedWeaponClips[weaponResourceID];
            // Returns null both for a weapon that was never requested and for one whose clips are
            // still loading.
            return clips.IsNullOrEmpty() ? null : clips.GetRandom();
        }
        
        public AudioClip GetRandomThunderClip(bool isClose)
        {
            return isClose ? _loadedCloseThunderClips.GetRandom() : _loadedDistantThunderClips.GetRandom();
        }

        public void LoadVehicleEngineSound(VehicleType vehicleType)
        {
            for (var i = 0; i < vehicleEnginesSfxHandler.Count; i++)
            {
                // The entry is written only when a load finishes, so this guard skips only
                // finished loads. A repeated load that finishes later overwrites the entry through
                // the indexer rather than throwing.
                if (vehicleEnginesSfxHandler[i].TypeOfVehicle == vehicleType && !_loadedVehicleEngines.ContainsKey(vehicleType))
                {
                    StartCoroutine(LoadEngineClip(vehicleEnginesSfxHandler[i].TypeOfVehicle,
                        vehicleEnginesSfxHandler[i].EngineClip));
                }
            }
        }
        
        IEnumerator LoadEngineClip(VehicleType vehicleType, AssetReference engineClipReference)
        {
            var asyncLoad = Addressables.LoadAssetAsync<AudioClip>(engineClipReference);
            while (!asyncLoad.IsDone)
            {
                yield return null;
            }

            _loadedVehicleEngines[vehicleType] = asyncLoad.Result;
        }
        
        
        public AudioClip GetVehicleEngineClip(VehicleType vehicleType, GroupAudioChatter vehicleAudioChatter)
        {
            if (!_loadedVehicleEngines.ContainsKey(vehicleType))
            {
                Debug.LogWarning($"Vehicle {vehicleType} don't have any sounds");
                return null;
            }

            // Fetching an engine clip registers the chatter once, so that Pause and Unpause reach
            // it.
            if (!_audioChatters.Contains(vehicleAudioChatter))
            {
                _audioChatters.Add(vehicleAudioChatter);
            }
            
            return _loadedVehicleEngines[vehicleType];
        }

        public void PlaySfxAudio(AudioClip audioClip)
        {
            // Plays at volume 1 through the SFX mixer group.
            _audioManager.PlayAudioInBackground(new AudioClipWaitInstruction(audioClip), sfxAudioMixerGroup, 1);
        }

        public void PlaySfxAudioByName(string audioFileName)
        {
            if (FmodHelper.UnityAudioDisabled)
            {
                // FMOD mode maps the name to an event under UI/ and loads no clip.
                FmodHelper.PlayOneShot(FmodHelper.GetEventPath($"UI/{audioFileName}"), default);
                return;
            }
            
            StartCoroutine(LoadAudioClipCoroutine(audioFileName));
        }

        IEnumerator LoadAudioClipCoroutine(string fileName)
        {
            AudioClip audioClip = null;
            // An addressable with this key takes priority; otherwise a .wav of that name is read
            // from StreamingAssets/Audio.
            if (AddressableExtension.AddressableExists<AudioClip>(fileName))
            {
                var asyncLoad = Addressables.LoadAssetAsync<AudioClip>(fileName);
                while (!asyncLoad.IsDone)
                {
                    yield return null;
                }

                audioClip = asyncLoad.Result;
                // The handle is released once the clip has had time to play.
                if (audioClip != null)
                {
                    PlaySfxAudio(audioClip);
                    // Realtime waiting ignores Time.timeScale, so changes in game speed neither
                    // shorten nor stretch this delay.
                    yield return new WaitForSecondsRealtime(audioClip.length);
                }
                if (asyncLoad.IsValid())
                {
                    Addressables.Release(asyncLoad);
                }
                // Ends here so the shared call below does not play the addressable clip a second
                // time.
                yield break;
            }
            else
            {
                var path = Path.Combine(Application.streamingAssetsPath, "Audio", fileName + ".wav");
                if (!File.Exists(path))
                {
                    Debug.LogError($"File {path} do not exists!");
                    yield break;
                }
                
                using (UnityWebRequest request = UnityWebRequestMultimedia.GetAudioClip(path, AudioType.UNKNOWN))
                {
                    yield return request.SendWebRequest();
                    // Only a connection error is logged; every other result goes on to extract a
                    // clip.
                    if (request.result == UnityWebRequest.Result.ConnectionError)
                    {
                        Debug.Log(request.error);
                    }
                    else
                    {
                        audioClip = DownloadHandlerAudioClip.GetContent(request);
                    }
                }
            }

            if (audioClip != null)
            {
                // Reached only from the StreamingAssets branch.
                PlaySfxAudio(audioClip);
            }
        }
        
        IEnumerator LoadVehicleClips()
        {
            // Loads door close, door open and engine startup in sequence; each property stays null
            // until its own load completes.
            var asyncLoad = Addressables.LoadAssetAsync<AudioClip>(vehicleSfx.doorClose);
            while (!asyncLoad.IsDone)
            {
                yield return null;
            }
            _vehicleDoorClose = asyncLoad.Result;

            asyncLoad = Addressables.LoadAssetAsync<AudioClip>(vehicleSfx.doorOpen);
            while (!asyncLoad.IsDone)
            {
                yield return null;
            }
            _vehicleDoorOpen = asyncLoad.Result;

            asyncLoad = Addressables.LoadAssetAsync<AudioClip>(vehicleSfx.engineStartup);
            while (!asyncLoad.IsDone)
            {
                yield return null;
            }
            _vehicleEngineStartup = asyncLoad.Result;
        }

        public void PlayObjectiveComplete()
        {
            // Has an effect only in FMOD mode; in Unity audio mode nothing plays.
            if (FmodHelper.UnityAudioDisabled)
            {
                FmodHelper.PlayOneShot("event:/UI/UI_ObjectiveComplete", default);
            }
        }
        
        /// <summary>
        /// Serializable so the three references can be assigned in the inspector.
        /// </summary>
        [System.Serializable]
        struct VehicleSfx
        {
            public AssetReference doorOpen;
            public AssetReference doorClose;
            public AssetReference engineStartup;
        }
    }
}
