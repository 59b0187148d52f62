// Stand-in for Unity's VideoPlayer: no video device; playback runs silently on frame time for the clip's length and raises the player's events.
namespace UnityEngine.Video
{
    /// <summary>
    /// Position is measured as Time.time since Play, with no frames decoded, and the events come
    /// from a FrameTicker callback that stays registered only while a prepare is pending or
    /// playback runs. With no clip or a zero-length clip, playback ends on the first tick.
    /// </summary>
    public sealed class VideoPlayer : Behaviour
    {
        private bool _playing;
        private bool _ticking;
        private float _startTime;
        private int _loopsRaised;

        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler prepareCompleted;
        public event EventHandler started;
        public event EventHandler loopPointReached;

        public VideoClip clip { get; set; }
        public bool isLooping { get; set; }
        public bool isPrepared { get; private set; }

        public bool isPlaying => _playing && (isLooping && Length > 0 || Elapsed <= Length);

        /// <summary>The playback position in seconds.</summary>
        public double time => !_playing ? 0d : isLooping && Length > 0 ? Elapsed % Length : System.Math.Min(Elapsed, Length);

        private double Length => clip != null ? clip.length : 0d;
        private double Elapsed => Time.time - _startTime;

        /// <summary>Prepared on the next frame, when prepareCompleted is raised.</summary>
        public void Prepare() => StartTicking();

        public void Play()
        {
            if (_playing)
            {
                return;
            }

            isPrepared = true;
            _playing = true;
            _startTime = Time.time;
            _loopsRaised = 0;
            started?.Invoke(this);
            StartTicking();
        }

        public void Stop()
        {
            _playing = false;
        }

        private void StartTicking()
        {
            if (!_ticking)
            {
                _ticking = true;
                FrameTicker.Add(Tick);
            }
        }

        /// <summary>Raises prepareCompleted once prepared and loopPointReached each time the clip's end is passed.</summary>
        private bool Tick()
        {
            if (this == null)
            {
                return false;
            }

            if (!isPrepared)
            {
                isPrepared = true;
                prepareCompleted?.Invoke(this);
            }

            if (_playing)
            {
                int loops = Length > 0 ? (int)(Elapsed / Length) : 1;
                if (loops > _loopsRaised)
                {
                    _loopsRaised = loops;
                    if (!isLooping || Length <= 0)
                    {
                        _playing = false;
                    }

                    loopPointReached?.Invoke(this);
                }
            }

            _ticking = _playing;
            return _ticking;
        }
    }
}
