/*
 * Loads a set of addressable background clips and hands them out one at a time in shuffled rounds.
 * Start launches one coroutine per reference, and each adds its clip to _backgroundClips when its
 * load finishes, so that list fills in completion order rather than array order.
 * GetRandomBackground drains a queue built from a shuffle of the loaded list. OnDestroy releases
 * every loaded clip.
 */
using System.Collections;
using System.Collections.Generic;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Sirenix.Utilities;

namespace Audio {
    public class TransmissionBackgroundHandler : MonoBehaviour {
        private readonly Queue<AudioClip> _backgroundClipsQueue = new Queue<AudioClip>();
        private readonly List<AudioClip> _backgroundClips = new List<AudioClip>();
        
        [SerializeField] private AssetReference[] backgroundClipReferences;

        private void Start() {
            LoadBackgroundClips();
        }

        private void OnDestroy() {
            UnloadBackgroundClips();
        }
        
        /// <summary>
        /// Each round returns every loaded clip once before any repeats: with three clips loaded,
        /// calls one to three give each clip once and the fourth refills the queue. Returns null
        /// while no clip has finished loading.
        /// </summary>
        public AudioClip GetRandomBackground() {
            if (_backgroundClipsQueue.Count == 0) {
                RefillQueue();
            }
            
            return _backgroundClipsQueue.Count > 0 ? _backgroundClipsQueue.Dequeue() : null;
        }

        private void RefillQueue() {
            _backgroundClips
                .Shuffle()
                .ForEach(x => _backgroundClipsQueue.Enqueue(x));
        }

        private void LoadBackgroundClips() {
            foreach (var backgroundClipReference in backgroundClipReferences) {
                StartCoroutine(LoadClip(backgroundClipReference));
            }
        }

        private IEnumerator LoadClip(AssetReference backgroundClipReference) {
            var asyncLoad = Addressables.LoadAssetAsync<AudioClip>(backgroundClipReference);
            while (!asyncLoad.IsDone) {
                yield return null;
            }
            
            _backgroundClips.Add(asyncLoad.Result);
        }

        private void UnloadBackgroundClips() {
            for (var i = _backgroundClips.Count-1; i >= 0; i--) {
                Addressables.Release(_backgroundClips[i]);   
            }
        }
    }
}
