/*
 * Serves dialogue and radio audio on the Unity route and owns the work and weather sound players.
 * Transmission clips are loaded by Addressables label into a dictionary keyed by transmission id;
 * lookups combine the active dialogue id with a line id, fall back to randomly chosen generic
 * variants and then to speaker mumble. Injection registers either this object or an FMOD-based
 * handler with the DialogueManager, depending on FmodHelper.UnityAudioDisabled, and constructs
 * every player; Start begins loading the generic label and creates a pool for one-off background
 * sounds. One radio source carries both dialogue lines and priority-ranked radio messages, with a
 * second source for call background.
 */
using System.Collections;
using System.Collections.Generic;
using AddressableExtensions;
using Controllers.Weather;
using DialogueSystem.Runtime.Core;
using DialogueSystem.Runtime.Data;
using FMOD.Studio;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Audio;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using Zenject;
using Random = UnityEngine.Random;

namespace Audio
{
    public class AudioManager : MonoBehaviourSingleton<AudioManager>, IDialogueAudioHandler
    {
        /// <summary>
        /// Clip lists per loaded label, keyed by the id passed to Load; the generic label is stored
        /// here too.
        /// </summary>
        private readonly Dictionary<string, IList<AudioClip>> _loadedTransmissions = new Dictionary<string, IList<AudioClip>>();

        /// <summary>
        /// Radio voice source shared by dialogue lines and radio messages; its pitch is the speed
        /// set by SetSpeed.
        /// </summary>
        [SerializeField]
        private AudioSource rvoice;
        [SerializeField]
        private WeatherAudioPlayer weatherAudioPlayer;
        [SerializeField]
        private AudioSource callBackgroundAudioSource;
        [SerializeField]
        private AreaWorkAudio.WoodAreaWorkPlayer woodAreaWorkPlayer;
        [SerializeField]
        private AreaWorkAudio.AreaWorkPlayer metalAreaWorkPlayer;
        [SerializeField]
        private AreaWorkAudio.AreaWorkPlayer bricksAreaWorkPlayer;
        [SerializeField]
        private AreaWorkAudio.BuildWorkPlayer buildWorkPlayer;
        [SerializeField]
        private AreaWorkAudio.DeconstructWorkPlayer deconstructWorkPlayer;
        [SerializeField]
        private AreaWorkAudio.DeadaptationWorkPlayer deadaptationWorkPlayer;
        [SerializeField]
        private TransmissionBackgroundHandler transmissionBackgroundHandler;

        public AreaWorkAudio.WoodAreaWorkPlayer WoodAreaWorkPlayer => woodAreaWorkPlayer;
        public AreaWorkAudio.AreaWorkPlayer MetalAreaWorkPlayer => metalAreaWorkPlayer;
        public AreaWorkAudio.AreaWorkPlayer BricksAreaWorkPlayer => bricksAreaWorkPlayer;
        public AreaWorkAudio.BuildWorkPlayer BuildWorkPlayer => buildWorkPlayer;
        public AreaWorkAudio.DeconstructWorkPlayer DeconstructWorkPlayer => deconstructWorkPlayer;
        public AreaWorkAudio.DeadaptationWorkPlayer DeadaptationWorkPlayer => deadaptationWorkPlayer;

        /// <summary>
        /// Size handed to the pool; when the pool yields null, PlayAudioInBackground drops the
        /// sound.
        /// </summary>
        private const int AudioSourcePoolSize = 5;
        public ComponentObjectPooler<AudioSource> AudioSourcePooler { get; private set; }

        /// <summary>
        /// Priority of the last radio message started through PlayTransmissionVoiceClip; it is only
        /// compared while rvoice is still playing.
        /// </summary>
        private int _currentRadioMessagePriority;

        private DialogueManager _dialogueManager;

        public const string GenericLabel  = "generic";
        public const string ReminderLabel = "reminder";

        private TransmissionSystem.TransmissionManager _transmissionManager;
        private SpeakerMumbleProvider _mumbleProvider;
        
        private FmodDialogueAudioHandler _dialogueAudioHandler;
        
        [Inject]
        public void Inject(DialogueManager dialogueManager, 
            WeatherController weatherController, 
            TransmissionSystem.TransmissionManager transmissionManager,
            WeatherConfig weatherConfig,
            SpeakerMumbleProvider mumbleProvider)
        {
            _dialogueManager     = dialogueManager;
            _transmissionManager = transmissionManager;
            _mumbleProvider = mumbleProvider;

            // With Unity audio disabled, dialogue audio goes through the FMOD handler, which this
            // object disposes on destroy; otherwise this class handles it.
            if (FmodHelper.UnityAudioDisabled)
            {
                _dialogueAudioHandler = new FmodDialogueAudioHandler();
                _dialogueAudioHandler.Init(_transmissionManager, _mumbleProvider);
                _dialogueManager.SetAudioHandler(_dialogueAudioHandler);
            }
            else
                _dialogueManager.SetAudioHandler(this);

            woodAreaWorkPlayer.Construct();
            metalAreaWorkPlayer.Construct();
            bricksAreaWorkPlayer.Construct();
            buildWorkPlayer.Construct();
            deconstructWorkPlayer.Construct();
            deadaptationWorkPlayer.Construct();
            weatherAudioPlayer.Construct(weatherController, weatherConfig);
        }

        private void Start()
        {
            // CheckGenericClips finds no generic clips until this load has finished.
            StartCoroutine(Load(GenericLabel, null));

            AudioSourcePooler = new ComponentObjectPooler<AudioSource>(AudioSourcePoolSize);

            // Until the first radio message, a clip already playing on rvoice can only be
            // interrupted by priority 100 or above.
            _currentRadioMessagePriority = 100;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _dialogueAudioHandler?.Dispose();
        }

        /// <summary>
        /// Coroutine that returns at once when no AudioClip addressable exists for the label;
        /// otherwise it waits for the load and stores the result under the id. Loading an id
        /// already present throws, since Dictionary.Add rejects duplicate keys.
        /// </summary>
        public IEnumerator Load(string transmissionId, List<string> dialogueLines)
        {
            if (!transmissionId.AddressableExists<AudioClip>())
                yield break;

            var loadTransmissionHandle = Addressables.LoadAssetsAsync<AudioClip>(transmissionId, TransmissionClipLoadCallback);

            while (!loadTransmissionHandle.IsDone)
                yield return null;

            _loadedTransmissions.Add(transmissionId, loadTransmissionHandle.Result);
        }

        private void TransmissionClipLoadCallback(AudioClip loadedClip)
        {
            Debug.Log("Loaded: " + loadedClip.name);
        }

        /// <summary>
        /// Does nothing for ids never loaded and for ids starting with "outtrans", which therefore
        /// stay loaded; otherwise releases the loaded list and forgets the id.
        /// </summary>
        public void Unload(string id)
        {
            if (!_loadedTransmissions.ContainsKey(id) || id.StartsWith("outtrans"))
                return;
            Addressables.Release(_loadedTransmissions[id]);
            _loadedTransmissions.Remove(id);
        }

        /// <summary>
        /// Tries the transmission or generic clip first, then the speaker's mumble clip; plays on
        /// rvoice regardless of priority, and plays nothing when both are missing.
        /// </summary>
        public void PlayDialogueLine(DialogueLine dialogueLine)
        {
            var clip = GetClipById(dialogueLine.ID);
            if (clip == null)
                clip = _mumbleProvider.GetSpeakerMumbleClip(dialogueLine);

            if (clip)
                PlayTransmissionVoiceForced(clip);
        }

        public void PauseGameplaySound()
        {
            woodAreaWorkPlayer.Pause();
            metalAreaWorkPlayer.Pause();
            bricksAreaWorkPlayer.Pause();
            buildWorkPlayer.Pause();
            deconstructWorkPlayer.Pause();
            deadaptationWorkPlayer.Pause();
            weatherAudioPlayer.Pause();
        }

        public void UnpauseGameplaySound()
        {
            woodAreaWorkPlayer.Unpause();
            metalAreaWorkPlayer.Unpause();
            bricksAreaWorkPlayer.Unpause();
            buildWorkPlayer.Unpause();
            deconstructWorkPlayer.Unpause();
            deadaptationWorkPlayer.Unpause();
            weatherAudioPlayer.Unpause();
        }

        public void PauseTransmission()
        {
            rvoice.Pause();
            callBackgroundAudioSource.Pause();
        }

        public void UnpauseTransmission()
        {
            rvoice.UnPause();
            callBackgroundAudioSource.UnPause();
        }

        /// <summary>
        /// Returns the length of the clip a line id resolves to, else of whatever clip rvoice
        /// holds, else 0.
        /// </summary>
        public float GetDuration(string id)
        {
            var audioClip = GetClipById(id);
            if (audioClip)
                return audioClip.length;

            var audioClipFromRadio = rvoice.clip;
            return audioClipFromRadio != null ? audioClipFromRadio.length : 0;
        }

        /// <summary>
        /// Needs an active dialogue whose id was loaded, and returns null otherwise. Example:
        /// active dialogue "intro" and line "3" look for a clip named "intro_3" in the "intro"
        /// list, then fall back to generic clips.
        /// </summary>
        private AudioClip GetClipById(string id)
        {
            var transmissionId = _transmissionManager.ActiveDialogueId;
            if (transmissionId == null || !_loadedTransmissions.ContainsKey(transmissionId))
                return null;

            var lineId = $"{transmissionId}_{id}";
            var transmissionClips = _loadedTransmissions[transmissionId];
            foreach (var clip in transmissionClips)
            {
                if (clip.name == lineId)
                    return clip;
            }

            return CheckGenericClips(id);
        }

        private AudioClip CheckGenericClips(string id)
        {
            // Random.Range with int bounds excludes the maximum, so the suffix is 1, 2 or 3: line
            // "hello" may try "hello_2". Returns null before the generic label has finished
            // loading.
            var genericId = $"{id}_{Random.Range(1, 4)}";
            if (!_loadedTransmissions.TryGetValue(GenericLabel, out var genericClips))
                return null;
            foreach (var clip in genericClips)
            {
                if (clip.name == genericId)
                    return clip;
            }

            return null;
        }

        /// <summary>
        /// On a Unity AudioSource pitch also sets playback speed, so 2 plays twice as fast and an
        /// octave higher.
        /// </summary>
        public void SetSpeed(float multiplier)
        {
            rvoice.pitch = multiplier;
        }

        /// <summary>
        /// With no id, or an id with no resolvable clip, a random background from the handler is
        /// used; playback starts in every case.
        /// </summary>
        public void PlayTransmissionBackground(string id = null)
        {
            if (id == null)
            {
                callBackgroundAudioSource.clip = transmissionBackgroundHandler.GetRandomBackground();
            }
            else
            {
                var transmissionBackground = GetClipById(id);
                if (transmissionBackground)
                {
                    callBackgroundAudioSource.clip = transmissionBackground;
                }
                else
                {
                    callBackgroundAudioSource.clip = transmissionBackgroundHandler.GetRandomBackground();
                }
            }
            callBackgroundAudioSource.Play();
        }

        public void StopTransmissionBackground()
        {
            // Clearing the clip as well as stopping leaves the source empty until the next Play
            // call assigns one.
            callBackgroundAudioSource.clip = null;
            callBackgroundAudioSource.Stop();
        }

        /// <summary>
        /// Radio messages are dropped while any dialogue is active. If rvoice is busy, a lower
        /// priority than the current message is dropped and an equal or higher one stops it: with
        /// 100 playing, 50 is ignored and 100 interrupts. The new priority is recorded after the
        /// clip starts.
        /// </summary>
        public void PlayTransmissionVoiceClip(AudioClip clip, int priority)
        {
            if (_transmissionManager.ActiveDialogueId != null)
                return;

            if (rvoice.isPlaying)
            {
                if (priority < _currentRadioMessagePriority)
                    return;

                rvoice.Stop();
            }

            PlayTransmissionVoiceForced(clip);
            _currentRadioMessagePriority = priority;
        }

        /// <summary>
        /// Borrows a pooled source, plays the clip once through the given mixer group at the given
        /// volume, and hands the source back once the clip's wait instruction completes.
        /// </summary>
        public void PlayAudioInBackground(AudioClipWaitInstruction audioClip, AudioMixerGroup audioMixerGroup,
                                          float volume = 1)
        {
            var audioSource = AudioSourcePooler.Get();
            if (audioSource == null)
                return;

            audioSource.clip = audioClip.Clip;
            audioSource.outputAudioMixerGroup = audioMixerGroup;
            audioSource.volume = volume;
            audioSource.Play();
            StartCoroutine(RemovePoolDelay(audioSource, audioClip));
        }

        private IEnumerator RemovePoolDelay(AudioSource source, AudioClipWaitInstruction audioClip)
        {
            yield return audioClip.WaitForSeconds;

            AudioSourcePooler.Return(source);
        }

        /// <summary>
        /// Replaces whatever rvoice is playing and leaves the stored radio priority unchanged.
        /// </summary>
        public void PlayTransmissionVoiceForced(AudioClip audioClip)
        {
            rvoice.clip = audioClip;
            rvoice.Play();
        }

        public void StopCurrentDialogueLine()
        {
        }
    }
}
