/*
 * AudioBank holds the clips and worker-count ranges for an area, and AudioBankWithQueue turns them
 * into a clip picker. The picker selects the spawn-interval settings that match the current worker
 * count. It counts a timer down each frame and hands out clips from a shuffled queue, refilling
 * the queue when it empties. A caller calls UpdateTimer every frame and UpdateCurrentAudioData
 * when the count changes, then polls TryGetAudioClip.
 */
using System.Collections.Generic;
using MapOperator.Runtime.Utils.Extensions;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine;

namespace Audio.AreaWorkAudio
{
    public class AudioBank : MonoBehaviour
    {
        [SerializeField] private AudioClip[] audioClips;
        [SerializeField] private WorkersAudioData[] workersAudioData;

        public AudioClip[] AudioClips => audioClips;

        public WorkersAudioData[] WorkersAudioData => workersAudioData;
    }

    public class AudioBankWithQueue
    {
        private AudioBank _audioBank;
        private AudioSpawnerData _currentAudioData;

        private Queue<AudioClip> _audioQueue;
        /// <summary>
        /// Starts at 0, so the first TryGetAudioClip after audio data is chosen succeeds at once.
        /// </summary>
        private float _timer;
            
        public AudioBankWithQueue(AudioBank audioBank)
        {
            _audioBank = audioBank;
            _audioQueue = new Queue<AudioClip>();
            AddClipsToQueue();
        }

        public void UpdateTimer()
        {
            _timer -= Time.deltaTime;
        }

        public void UpdateCurrentAudioData(int workersCount)
        {
            // Every entry is checked and the last matching one wins. If none match, the previously
            // chosen data stays.
            foreach (var workersAudioData in _audioBank.WorkersAudioData)
            {
                if (!workersAudioData.IsWorkerCountOkay(workersCount)) 
                    continue;
                
                _currentAudioData = workersAudioData.AudioSpawnerData;
            }
        }

        public bool TryGetAudioClip(out AudioClip returnClip)
        {
            // Nothing is returned until UpdateCurrentAudioData has matched a range at least once.
            if (_currentAudioData != null && _timer <= 0)
            {
                if (_audioQueue.Count == 0)
                {
                    AddClipsToQueue();
                }
                
                returnClip = _audioQueue.Dequeue();
                // Random.Range with floats includes both ends. With 2 and 5, the next clip becomes
                // available 2 to 5 seconds of frame time later.
                _timer = UnityEngine.Random.Range(_currentAudioData.MinSpawnTime, _currentAudioData.MaxSpawnTime);
                return true;
            }

            returnClip = null;
            return false;
        }

        private void AddClipsToQueue()
        {
            _audioBank.AudioClips.Shuffle().ForEach(x => _audioQueue.Enqueue(x));
        }
    }

    [System.Serializable]
    public class WorkersAudioData
    {
        public int MinWorkersCount;
        public int MaxWorkersCount;
        
        public AudioSpawnerData AudioSpawnerData;

        public bool IsWorkerCountOkay(int count)
        {
            // The range excludes Min and includes Max, and a Max of 0 means no upper limit. Min 0
            // with Max 3 accepts 1 to 3; Min 3 with Max 0 accepts 4 and up.
            return MaxWorkersCount != 0 ? count > MinWorkersCount && count <= MaxWorkersCount : count > MinWorkersCount;
        }
    }

    [System.Serializable]
    public class AudioSpawnerData
    {
        public float MinSpawnTime;
        public float MaxSpawnTime;
    }
}
