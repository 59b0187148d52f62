// Stand-in for Unity's AudioSource: there is no audio device, so it holds its settings and plays silently for the clip's length in frame time.
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private bool _playing;
        private bool _paused;
        private float _startTime;
        private float _pausedAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>
        /// Uses scaled Time.time and ignores pitch; Unity's playback ignores timeScale, and pitch
        /// alters duration.
        /// </summary>
        public bool isPlaying => _playing && clip != null && (loop || Time.time - _startTime < clip.length);

        public void Play()
        {
            _playing = clip != null;
            _paused = false;
            _startTime = Time.time;
        }

        /// <summary>
        /// Empty; Unity plays the clip once.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
        }

        public void Pause()
        {
            if (isPlaying)
            {
                _paused = true;
                _pausedAt = Time.time - _startTime;
            }

            _playing = false;
        }

        public void UnPause()
        {
            if (_paused)
            {
                _playing = true;
                _paused = false;
                _startTime = Time.time - _pausedAt;
            }
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
        }
    }
}
