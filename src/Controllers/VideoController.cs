using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

namespace Controllers
{
    /// <summary>
    /// Plays a named video clip on its video player and calls back when the clip ends or is skipped.
    /// </summary>
    public class VideoController : MonoBehaviour
    {
        [SerializeField] private VideoPlayer videoPlayer;
        [SerializeField] private List<VideoClip> clips = new List<VideoClip>();
        [SerializeField] private string resourcesFolder = "Videos/";

        private Coroutine _playing;
        private Action _onFinished;

        /// <summary>
        /// Raised with the clip's name when a clip is set on the player.
        /// </summary>
        public static event Action<string> OnVideoClipSet;

        public static event Action OnStopVideo;

        public VideoPlayer VideoPlayer => videoPlayer;

        private void Awake()
        {
            if (videoPlayer == null && !TryGetComponent(out videoPlayer))
            {
                videoPlayer = gameObject.AddComponent<VideoPlayer>();
            }
        }

        /// <summary>
        /// Plays the clip named videoName; onFinished runs when it ends, onSkipped first when Return or a
        /// click cuts it short (only when skippable).
        /// </summary>
        public void Play(string videoName, Action onFinished, Action onSkipped, bool skippable = true)
        {
            Stop();
            _onFinished = onFinished;
            VideoClip clip = FindClip(videoName);
            if (clip == null || videoPlayer == null)
            {
                // Finishing waits a frame, as playback would, so callers that subscribe right
                // after Play still hear of it.
                Debug.LogWarning("No video to play: " + videoName);
                _playing = StartCoroutine(FinishNextFrame());
                return;
            }

            videoPlayer.clip = clip;
            OnVideoClipSet?.Invoke(videoName);
            videoPlayer.Play();
            _playing = StartCoroutine(WaitForEnd(onSkipped, skippable));
        }

        public void Stop()
        {
            if (_playing == null)
            {
                return;
            }

            StopCoroutine(_playing);
            _playing = null;
            if (videoPlayer != null)
            {
                videoPlayer.Stop();
            }

            OnStopVideo?.Invoke();
        }

        private IEnumerator WaitForEnd(Action onSkipped, bool skippable)
        {
            // The player reports playing from the frame it started.
            yield return null;
            while (videoPlayer.isPlaying)
            {
                if (skippable && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Mouse0)))
                {
                    onSkipped?.Invoke();
                    break;
                }

                yield return null;
            }

            _playing = null;
            videoPlayer.Stop();
            OnStopVideo?.Invoke();
            Finish();
        }

        private IEnumerator FinishNextFrame()
        {
            yield return null;
            _playing = null;
            Finish();
        }

        private void Finish()
        {
            Action onFinished = _onFinished;
            _onFinished = null;
            onFinished?.Invoke();
        }

        private VideoClip FindClip(string videoName)
        {
            for (int i = 0; i < clips.Count; i++)
            {
                if (clips[i] != null && clips[i].name == videoName)
                {
                    return clips[i];
                }
            }

            return Resources.Load<VideoClip>(resourcesFolder + videoName);
        }
    }
}
