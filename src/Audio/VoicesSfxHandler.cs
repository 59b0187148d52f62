/*
 * Loads infected voice clips per GroupDraft from addressables and picks random clips for horde
 * chatter, horde deaths and squad deaths. Init must supply the SoundEffectsHandler first, because
 * it hosts every load coroutine. A load call adds an empty list for its draft at once, and clips
 * are appended as their loads finish, so a list can stay empty or partial for some frames.
 */
using System.Collections;
using System.Collections.Generic;
using Gameplay.Units;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Audio {
    [System.Serializable]
    public class VoicesSfxHandler {
        
        public readonly Dictionary<GroupDraft, List<AudioClip>> LoadedHordeChatClips =
            new Dictionary<GroupDraft, List<AudioClip>>();

        private readonly Dictionary<GroupDraft, List<AudioClip>> _loadedDiesChatClips =
            new Dictionary<GroupDraft, List<AudioClip>>();
        
        [SerializeField] private List<InfectedSfx> infectedDiesClips;
        [SerializeField] private List<InfectedSfx> infectedChatClips;
        [SerializeField] private List<AudioClip> squadDiesClips;
        
        private SoundEffectsHandler _soundEffectsHandler;
        
        public void Init(SoundEffectsHandler soundEffectsHandler) {
            _soundEffectsHandler = soundEffectsHandler;
        }
        
        /// <summary>
        /// Integer Random.Range excludes the upper bound, so with three clips the index is 0, 1 or
        /// 2.
        /// </summary>
        public AudioClip GetSquadMemberDieRandomClip() {
            return squadDiesClips[Random.Range(0, squadDiesClips.Count)];
        }

        public void LoadHordeTypeChats(GroupDraft groupDraft) {
            LoadInfectedSfx(groupDraft, infectedChatClips, LoadedHordeChatClips);
        }

        public void LoadHordeDieClips(GroupDraft groupDraft) {
            LoadInfectedSfx(groupDraft, infectedDiesClips, _loadedDiesChatClips);
        }
        
        /// <summary>
        /// Returns null, after logging a warning, when the draft was never loaded or none of its
        /// clips has finished loading yet.
        /// </summary>
        [CanBeNull]
        public AudioClip GetHordeDieRandomClip(GroupDraft groupDraft) {
            if (!_loadedDiesChatClips.ContainsKey(groupDraft)) {
                Debug.LogWarning($"No clips of of dying for {groupDraft}");
                return null;
            }
            var clipsList = _loadedDiesChatClips[groupDraft];
            if (clipsList is null || clipsList.Count == 0) {
                Debug.LogWarning($"No clips of of dying for {groupDraft}");
                return null;
            }
            return clipsList[Random.Range(0, clipsList.Count)];
        }
        
        /// <summary>
        /// Only the first InfectedSfx whose GroupDraft matches is used. Once its key is added,
        /// later matches and repeat calls for the same draft are skipped, so loading twice never
        /// doubles the clips.
        /// </summary>
        private void LoadInfectedSfx(GroupDraft groupDraft, List<InfectedSfx> infectedClips,
            Dictionary<GroupDraft, List<AudioClip>> loadedClipsDictionary) {
            
            foreach (var infectedSfx in infectedClips) {
                if ((infectedSfx.GroupDraft != groupDraft) || (loadedClipsDictionary.ContainsKey(groupDraft))) {
                    continue;
                }
                loadedClipsDictionary.Add(groupDraft, new List<AudioClip>());
                for (var j = 0; j < infectedSfx.ClipCount; j++) {
                    _soundEffectsHandler.StartCoroutine(LoadHordeClip(groupDraft, infectedSfx.GetClipByIdx(j), 
                                            loadedClipsDictionary));
                }
            }
        }
        
        /// <summary>
        /// Relies on the key that LoadInfectedSfx added before starting this coroutine.
        /// </summary>
        private IEnumerator LoadHordeClip(GroupDraft groupDraft, AssetReference clipReference, Dictionary<GroupDraft, List<AudioClip>> loadedClipsDictionary) {
            var asyncLoad = Addressables.LoadAssetAsync<AudioClip>(clipReference);
            while (!asyncLoad.IsDone) {
                yield return null;
            }
            
            loadedClipsDictionary[groupDraft].Add(asyncLoad.Result);
        }
    }
}
