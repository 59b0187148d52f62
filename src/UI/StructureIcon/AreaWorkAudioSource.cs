/*
 * Plays the looping work sound of an area. The clip is chosen from the current worker count, and
 * it changes with a cross transition only when the count moves into another bracket. A random
 * tree-fall one-shot plays on request. PlayFirstAreaWorkSound starts the loop, and later calls to
 * OnWorkersCountChanged compare against the clip it stored.
 */
using UnityEngine;
using Audio;

namespace UI.StructureIcon
{
    public class AreaWorkAudioSource : MonoBehaviour
    {
        [SerializeField] private FadableSource fadableSource;
        [SerializeField] private float startFadeInTime;
        [SerializeField] private float transitionTime;
        [SerializeField] private AudioClip[] woodWorkersClips;
        [SerializeField] private AudioClip[] treeFallsClip;
        /// <summary>
        /// The loop clip playing now; it is compared with the new clip to avoid restarting the same
        /// one.
        /// </summary>
        private AudioClip currClip;

        public void Init()
        {      
          
        }

        public void PlayFirstAreaWorkSound(int workersCount)
        {
             currClip = GetAudioClipByWorkersCount(workersCount);
             fadableSource.PlayFirstAudioClip(currClip, startFadeInTime);
        }

        public void OnWorkersCountChanged(int workersCount)
        {
            var audioClip = GetAudioClipByWorkersCount(workersCount);
            // Counts inside one bracket keep the clip: going from 3 to 4 workers plays nothing
            // new, while going from 4 to 5 switches to the next clip.
            if (currClip != audioClip)
            {
                currClip = audioClip;
                fadableSource.PlayAudioClipWithTransition(currClip, transitionTime);

            }
        }

        public void PlayTreeFallenSound()
        {
            // Random.Range with ints excludes the upper bound, so any element can play; the array
            // needs at least one clip.
            fadableSource.PlayOneShot(treeFallsClip[Random.Range(0, treeFallsClip.Length)]);
        }

        /// <summary>
        /// Maps workers to clips: 1 gives index 0, 2–4 give 1, 5–9 give 2, 10 and more give 3, and
        /// zero or negative counts fall back to 0. At least four clips are needed.
        /// </summary>
        public AudioClip GetAudioClipByWorkersCount(int workersCount)
        {
            if (workersCount == 1)
            {
                return woodWorkersClips[0];
            }

            if (workersCount >= 2 && workersCount < 5)
            {
                return woodWorkersClips[1];
            }

            if (workersCount >= 5 && workersCount < 10)
            {
                return woodWorkersClips[2];
            }

            if (workersCount >= 10)
            {
                return woodWorkersClips[3];
            }

            return woodWorkersClips[0];
        }

    }
}
