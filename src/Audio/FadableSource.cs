/*
 * Crossfades between two AudioSources with DOTween volume fades: each transition swaps which
 * source is in front, starts the new clip there and fades the other out. Both start at volume 0,
 * so nothing is heard until a fade raises one.
 */
using DG.Tweening;
using UnityEngine;

namespace Audio
{
    public class FadableSource : MonoBehaviour
    {
        [SerializeField]
        private AudioSource firstSource;
        [SerializeField]
        private AudioSource secondSource;

        private bool IsFirstSourceArePriority;

        private void Awake()
        {
            IsFirstSourceArePriority = true;
            
            firstSource.volume = 0f;
            secondSource.volume = 0f;
        }

        public void PlayFirstAudioClip(AudioClip audioClip, float startFadeInTime)
        {
            firstSource.DOFade(1.0f, startFadeInTime);
            firstSource.clip = audioClip;
            firstSource.Play();
            IsFirstSourceArePriority = true;
        }

        public void PlayAudioClipWithTransition(AudioClip audioClip, float transitionTime)
        {
            IsFirstSourceArePriority = !IsFirstSourceArePriority;
            var priority    = IsFirstSourceArePriority ? firstSource : secondSource;
            var recessiveSource = IsFirstSourceArePriority ? secondSource : firstSource;
            
            priority.DOFade(1.0f, transitionTime);
            recessiveSource.DOFade(0.0f, transitionTime);
            priority.clip = audioClip;
            priority.Play();
        }

        /// <summary>
        /// Always plays on the first source, at whatever volume its fades have left, possibly 0.
        /// </summary>
        public void PlayOneShot(AudioClip audioClip)
        {
            firstSource.PlayOneShot(audioClip);
        }
    }
}
