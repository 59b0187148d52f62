/*
 * Manages the voice clips one speaker has for a set of radio messages, loaded through Addressables
 * by the label "RadioMessage" plus the voice id. The first LoadAudioClips call only requests the
 * label's resource locations. The completion callback caches those locations, loads every clip in
 * turn, and files each clip under the first message whose audio name begins the clip name. Later
 * calls reuse the cached locations. UnLoadAudioClips releases the filed clips. GetAudioClip picks
 * a random clip for a message.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DialogueSystem.Runtime.Core;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using System;

namespace Radio
{
    [CreateAssetMenu(fileName = "RadioMessageVoice", menuName = "ScriptableObject/RadioMessageVoice")]
    public class RadioMessageVoice : ScriptableObject
    {
        [SerializeField] internal string id;
        [SerializeField] internal NpcSpeakerType npcSpeakerType;
        [SerializeField] internal bool male = true;
        [SerializeField] internal List<RadioMessage> messagesCanSpeak = new List<RadioMessage>();

        /// <summary>
        /// Only stored and read back through the three mark methods; nothing in this class loads
        /// because of it.
        /// </summary>
        [NonSerialized] private bool markToLoad;

        [NonSerialized] internal Dictionary<RadioMessage, List<AudioClip>> dictionaryIdMessages = new Dictionary<RadioMessage, List<AudioClip>>();
        [NonSerialized] internal Dictionary<RadioMessage, IList<IResourceLocation>> dictionaryIResourceLocation = new Dictionary<RadioMessage, IList<IResourceLocation>>();

        public AudioClip DefaultAudioClip;

        [NonSerialized] private bool getLocationComplit;
        [NonSerialized] private bool loadAudioClipsLocation;
        [NonSerialized] private bool loadClip;
        [NonSerialized] private bool unloadAudio;

        [NonSerialized] private IList<IResourceLocation> resourceLocation;
        internal void MarkToLoad()
        {
            markToLoad = true;
        }

        internal void UnMarkToLoad()
        {
            markToLoad = false;
        }

        internal bool GetMarkToLoad()
        {
            return markToLoad;
        }

        /// <summary>
        /// Clears the unload flag first, so a load that follows an unload is not cancelled by it.
        /// Only the first call goes through the location request and returns at once; its clips
        /// arrive later through the callback.
        /// </summary>
        internal void LoadAudioClips()
        {
            unloadAudio = false;
            if (!loadAudioClipsLocation)
            {
                loadAudioClipsLocation = true;
                var locationLoad = Addressables.LoadResourceLocationsAsync(GetAdressableLabel());
                locationLoad.Completed += RadioMessageVoice_Completed;

                return;
            }

            // The cached locations from the first request are loaded again into a fresh list, and
            // each clip is filed once the whole task finishes.
            var loadAsset = new List<AudioClip>();
            var task = LoadAddress(resourceLocation, loadAsset);

            TrulyLoadAudio(task, loadAsset);
        }

        /// <summary>
        /// Releases each loaded clip back to Addressables and starts a new empty dictionary, so
        /// GetAudioClip returns null until a new load finishes.
        /// </summary>
        internal void UnLoadAudioClips()
        {
            loadClip = false;
            unloadAudio = true;

            foreach (var inDict in dictionaryIdMessages)
            {
                var value = inDict.Value;
                foreach (var audioClip in value)
                {
                    Addressables.Release(audioClip);
                }
            }
            dictionaryIdMessages = null;
            dictionaryIdMessages = new Dictionary<RadioMessage, List<AudioClip>>();
        }

        /// <summary>
        /// Awaits each location in turn rather than in parallel, appending results in location
        /// order; the caller reads the list only after the whole task completes.
        /// </summary>
        private static async Task LoadAddress<T>(IList<IResourceLocation> loadedLocations, List<T> loadAsset) where T : UnityEngine.Object
        {
            foreach (var item in loadedLocations)
            {
                var obj = await Addressables.LoadAssetAsync<T>(item).Task;
                loadAsset.Add(obj);
            }
        }

        private void RadioMessageVoice_Completed(AsyncOperationHandle<IList<IResourceLocation>> obj)
        {
            getLocationComplit = true;
            resourceLocation = obj.Result;
            // A location is recorded under every message whose audio name its key contains, so one
            // location can appear under several messages.
            foreach (var resourceLocation in resourceLocation)
            {
                if (resourceLocation != null)
                {
                    foreach (var radioMessage in messagesCanSpeak)
                    {
                        if (resourceLocation.PrimaryKey.Contains(radioMessage.GetAudioName()))
                        {
                            if (!dictionaryIResourceLocation.ContainsKey(radioMessage))
                                dictionaryIResourceLocation.Add(radioMessage, new List<IResourceLocation>());
                            dictionaryIResourceLocation[radioMessage].Add(resourceLocation);
                        }
                    }
                }
            }
            // Set when UnLoadAudioClips ran before the locations arrived; the grouping above is
            // still kept, but no clips are loaded.
            if (unloadAudio)
            {
                Debug.LogError("unload before truly load AudioClip");
                return;
            }
            var loadAsset = new List<AudioClip>();
            if (resourceLocation.Count == 0)
            {
                Debug.LogError("resourceLocation.Result.Count==0 for voice.id=" + id, this);
            }

            var task = LoadAddress(resourceLocation, loadAsset);

            TrulyLoadAudio(task, loadAsset);
        }

        private async void TrulyLoadAudio(Task task, List<AudioClip> audioClips)
        {
            await task;

            foreach (var clip in audioClips)
            {
                AddToDctionarAudio(clip);
            }
        }

        private void AddToDctionarAudio(AudioClip audioclip)
        {
            if (audioclip != null)
            {
                bool load = false;
                // The break makes the first listed match win: with messages "Alert" and "Alert2"
                // listed in that order, a clip named "Alert2_a" starts with "Alert" and is filed
                // under "Alert".
                foreach (var radioMessage in messagesCanSpeak)
                {
                    if (audioclip.name.StartsWith(radioMessage.GetAudioName()))
                    {
                        if (!dictionaryIdMessages.ContainsKey(radioMessage))
                        {
                            dictionaryIdMessages.Add(radioMessage, new List<AudioClip>());
                        }
                        dictionaryIdMessages[radioMessage].Add(audioclip);
                        load = true;
                        break;
                    }
                }

                // A clip that matches no message is released at once, so its handle is not kept.
                if (!load)
                {
                    Addressables.Release(audioclip);

                    Debug.LogError("load audio clip not use in this voice audioclip.name=" + audioclip.name, audioclip);
                }

            }
            else
            {
                Debug.LogError("audioClip is null");
            }
        }

        /// <summary>
        /// Assumes the key exists. Random.Range with int bounds excludes the upper bound, so with 3
        /// clips the index is 0, 1 or 2.
        /// </summary>
        private AudioClip GetAudioClipPrivate(RadioMessage radioMessage)
        {
            var dict = dictionaryIdMessages[radioMessage];
            var count = dict.Count;
            var index = UnityEngine.Random.Range(0, count);
            var audioClip = dict[index];
            return audioClip;
        }

        public AudioClip GetAudioClip(RadioMessage radioMessage)
        {
            if (radioMessage == null)
            {
                Debug.LogError("radioMessage is null");
                return null;
            }
            if (dictionaryIdMessages.ContainsKey(radioMessage))
            {
                return GetAudioClipPrivate(radioMessage);
            }

            Debug.LogWarning("GetAudioClip return null audioClp notLoad radioMessage.id=" + radioMessage.id);
            return null;
        }

        internal string GetAdressableLabel()
        {
            return "RadioMessage" + id;
        }
    }
}
