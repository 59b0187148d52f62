/*
 * Plays a group's sounds through one of two back ends, chosen by FmodHelper.UnityAudioDisabled:
 * FMOD events looked up by path, or Unity AudioSources fed with clips from the injected
 * SoundEffectsHandler. SetGroupDraft must come first. It stores the draft that the death and idle
 * lookups read. Depending on the back end, it either builds the FMOD path tables or starts waiting
 * for a chat clip. Shot, death and voice calls then branch the same way, and OnDestroy stops the
 * looping voice or idle event.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Controllers.Time;
using FMOD.Studio;
using Gameplay.GameResources;
using Gameplay.Units;
using Gameplay.Units.Enemy;
using JetBrains.Annotations;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;
using Zenject;

namespace Audio
{
    public class GroupAudioChatter : MonoBehaviour
    {
        [SerializeField] Group group;
        [SerializeField] protected AudioSource audioSource;
        [SerializeField] AudioSource voicesAudioSource;

        /// <summary>
        /// Can be replaced through SetSoundEffectsHandler; every Unity-audio path reads its clips
        /// through this handler.
        /// </summary>
        [Inject] protected SoundEffectsHandler SoundEffectsHandler;
        [Inject] GroupsConfig _groupsConfig;

        GroupDraft _groupDraft;
        /// <summary>
        /// Counts shots since the last audible one; PlayShotFiredClip uses it to skip shots at
        /// higher game speeds and resets it to 0 whenever a clip plays.
        /// </summary>
        int _attackClipPlayed;
        
        /// <summary>
        /// Keyed by every ResourceID whose name starts with eq_; filled by InitEquipmentsAudioPaths
        /// in FMOD mode.
        /// </summary>
        readonly Dictionary<ResourceID, string> _equipmentSoundPaths = new Dictionary<ResourceID, string>();
        /// <summary>
        /// Filled only by InitAttenuatedAudioPaths; until that has run, attenuated shots log a
        /// warning instead of playing.
        /// </summary>
        readonly Dictionary<ResourceID, string> _attenuatedEquipmentSoundPaths = new Dictionary<ResourceID, string>();
        /// <summary>
        /// Keyed by character draft name and built from every draft in GroupsConfig, not only this
        /// group's draft.
        /// </summary>
        readonly Dictionary<string, string> _deathsSoundPaths = new Dictionary<string, string>();
        /// <summary>
        /// Holds an event only for Infected drafts whose idle event exists; otherwise it keeps its
        /// default value.
        /// </summary>
        EventInstance _idleEventInstance;

        public void SetGroupDraft(GroupDraft groupDraft)
        {
            _groupDraft = groupDraft;
            // FMOD mode builds the path tables now, while Unity mode waits for this draft's chat
            // clips to finish loading.
            if (FmodHelper.UnityAudioDisabled)
            {
                InitFmodAudio();
            }
            else
            {
                StartCoroutine(WaitForChatClip());
            }
        }

        public void SetSoundEffectsHandler(SoundEffectsHandler soundEffectsHandler)
        {
            SoundEffectsHandler = soundEffectsHandler;
        }

        public void PauseSound()
        {
            audioSource.Pause();
        }

        public void UnpauseSound()
        {
            audioSource.UnPause();
        }

        public void PlayShotFiredClip(ResourceID weaponResourceID, bool isAttenuated = false)
        {
            // FMOD mode picks the attenuated or the normal table; an id missing from the chosen
            // table only logs a warning.
            if (FmodHelper.UnityAudioDisabled)
            {
                if (isAttenuated)
                {
                    if (_attenuatedEquipmentSoundPaths.ContainsKey(weaponResourceID))
                    {
                        FmodHelper.PlayOneShot(_attenuatedEquipmentSoundPaths[weaponResourceID],
                            transform.position);
                    }
                    else
                    {
                        Debug.LogWarning($"Weapon audio clip id {weaponResourceID} do not exist!!!");
                    }
                }
                else
                {
                    if (_equipmentSoundPaths.ContainsKey(weaponResourceID))
                    {
                        FmodHelper.PlayOneShot(_equipmentSoundPaths[weaponResourceID], transform.position);
                    }
                    else
                    {
                        Debug.LogWarning($"Weapon audio clip id {weaponResourceID} do not exist!!!");
                    }
                }
                return;
            }

            var clip = SoundEffectsHandler.GetRandomWeaponClip(weaponResourceID);
            if (clip == null)
            {
                return;
            }
            
            // Between normal and medium speed only every 2nd shot is heard, and at fast speed or
            // above only every 3rd. At fast speed, for example, the first two calls raise the
            // counter to 1 and 2 and return; the third reaches 3, plays and resets it to 0. At any
            // other speed every shot plays. Shots with no loaded clip return earlier and are not
            // counted.
            if (TimeSpeedContainer.IsCurrentSpeedBetweenNormalAndMedium())
            {
                if (++_attackClipPlayed < 2)
                {
                    return;
                }
            }
            else if (TimeSpeedContainer.IsCurrentSpeedFastOrMore())
            {
                if (++_attackClipPlayed < 3)
                {
                    return;
                }
            }
            
            audioSource.PlayOneShot(clip);
            _attackClipPlayed = 0;
        }

        public void PlayMemberDieClip(CharacterType type)
        {
            // There is no death sound while the group is disbanding; a null group reference does
            // not block it.
            if (group != null && group.IsDisbanding)
            {
                return;
            }

            if (FmodHelper.UnityAudioDisabled)
            {
                // Looks up this group's draft name, which InitDeathsAudioPaths must have
                // registered; the dictionary indexer throws for an unknown name.
                FmodHelper.PlayOneShot(_deathsSoundPaths[_groupDraft.CharacterDraft.name], transform.position);
                return;
            }

            // Humans use the generic squad-member death clips; every other character type gets
            // horde death clips chosen for this draft.
            AudioClip clip = type == CharacterType.Human
                ? SoundEffectsHandler.VoicesSfxHandler.GetSquadMemberDieRandomClip()
                : SoundEffectsHandler.VoicesSfxHandler.GetHordeDieRandomClip(_groupDraft);

            audioSource.PlayOneShot(clip);
        }
        
        void InitFmodAudio()
        {
            InitEquipmentsAudioPaths();
            InitDeathsAudioPaths();
            InitIdleAudio();
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so this method and InitAttenuatedAudioPaths can
        /// each run only once per instance.
        /// </summary>
        public void InitEquipmentsAudioPaths()
        {
            foreach (ResourceID resource in System.Enum.GetValues(typeof(ResourceID)))
            {
                if (resource.ToString().StartsWith("eq_"))
                {
                    _equipmentSoundPaths.Add(resource, FmodHelper.GetEventPath($"Attacks/{resource}"));
                }
            }
        }

        public void InitAttenuatedAudioPaths()
        {
            foreach (ResourceID resource in System.Enum.GetValues(typeof(ResourceID)))
            {
                if (resource.ToString().StartsWith("eq_"))
                {
                    _attenuatedEquipmentSoundPaths.Add(resource,
                        FmodHelper.GetEventPath($"Attacks/AtenuatedEvents/tower_{resource}"));
                }
            }
        }
        
        void InitDeathsAudioPaths()
        {
            // The ContainsKey guard skips drafts that share a character name, which would
            // otherwise make Add throw.
            foreach (var groupDraft in _groupsConfig.GroupDrafts)
            {
                var name = groupDraft.CharacterDraft.name;
                if (!_deathsSoundPaths.ContainsKey(name))
                {
                    _deathsSoundPaths.Add(name, FmodHelper.GetEventPath($"Deaths/{name}_die"));
                }
            }
        }
        
        void InitIdleAudio()
        {
            var eventPath = string.Empty;
            // Only Infected characters get an idle loop; for other types the path stays empty and
            // no instance is created.
            if (_groupDraft.CharacterDraft.Type == CharacterType.Infected)
            {
                eventPath = $"Objects/Enemies/Idles/{_groupDraft.CharacterDraft.name}_idle";
            }

            // The event's existence is checked first, so a draft without an authored idle event is
            // skipped rather than given an instance.
            if (!string.IsNullOrEmpty(eventPath) && FmodHelper.EventExists(FmodHelper.GetEventPath(eventPath)))
            {
                _idleEventInstance = FmodHelper.CreateEventInstanceAndAttach(eventPath, transform);
            }
        }
        
        IEnumerator WaitForChatClip()
        {
            // A draft with no entry in LoadedHordeChatClips only logs a warning and leaves
            // voicesAudioSource without a clip.
            if (SoundEffectsHandler.VoicesSfxHandler.LoadedHordeChatClips.ContainsKey(_groupDraft))
            {
                // Polls once per frame for as long as this draft's clip list is still empty.
                while (SoundEffectsHandler.VoicesSfxHandler.LoadedHordeChatClips[_groupDraft].Count == 0)
                {
                    yield return null;
                }

                var clips = SoundEffectsHandler.VoicesSfxHandler.LoadedHordeChatClips[_groupDraft];
                // Random.Range with int bounds excludes the upper bound, so the index always lies
                // in 0 to Count - 1.
                voicesAudioSource.clip = clips[Random.Range(0, clips.Count)];

                // Starts playback only when the group is visible and nothing is already playing;
                // otherwise a later PlayVoices call starts it.
                if (group.IsVisible() && !voicesAudioSource.isPlaying)
                {
                    PlayVoices();
                }
            }
            else
            {
                Debug.LogWarning($"No clips of chat for {_groupDraft}");
            }
        }

        public void PlayVoices()
        {
            if (FmodHelper.UnityAudioDisabled)
            {
                // FMOD mode starts the idle event, while Unity mode plays the clip that
                // WaitForChatClip assigned.
                _idleEventInstance.start();
            }
            else
            {
                voicesAudioSource.Play();
            }
        }
        
        public void PauseVoices()
        {
            if (FmodHelper.UnityAudioDisabled)
            {
                // ALLOWFADEOUT lets the event's authored fade finish instead of cutting it off.
                _idleEventInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }
            else
            {
                voicesAudioSource.Pause();
            }
        }

        protected virtual void OnDestroy()
        {
            // Voices are paused first; then the idle instance is stopped immediately and released
            // along with this object.
            PauseVoices();
            FmodHelper.StopAndRelease(_idleEventInstance, FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }
}
