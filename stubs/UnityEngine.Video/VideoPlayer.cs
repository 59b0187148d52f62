// Stand-in for Unity's VideoPlayer: no video device; playback runs on frame time for the clip's length, with no picture.
namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        private bool _playing;
        private float _startTime;
        private double _pausedAt;

        public VideoClip clip { get; set; }
        public bool isLooping { get; set; }
        public bool isPrepared { get; private set; }

        public bool isPlaying => _playing && (isLooping || Elapsed <= Length);

        /// <summary>The playback position in seconds.</summary>
        public double time => _playing ? (isLooping && Length > 0 ? Elapsed % Length : System.Math.Min(Elapsed, Length)) : _pausedAt;

        private double Length => clip != null ? clip.length : 0d;
        private double Elapsed => Time.time - _startTime;

        public void Prepare() => isPrepared = true;

        public void Play()
        {
            isPrepared = true;
            if (!_playing)
            {
                _startTime = Time.time - (float)_pausedAt;
                _playing = true;
            }
        }

        public void Stop()
        {
            _playing = false;
            _pausedAt = 0d;
        }
    }
}
