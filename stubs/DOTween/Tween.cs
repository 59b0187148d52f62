// Stand-in for DOTween's Tween: the timeline shared by tweeners and sequences (delay, loops, easing, callbacks, completion).
using System;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public TweenCallback onComplete;
        public TweenCallback onKill;
        public TweenCallback onUpdate;

        internal object target;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease easeType;
        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool isSequenced;

        private bool _started;
        private float _delayElapsed;
        private float _position;
        private float _lastRendered;

        /// <summary>
        /// Length of every loop together, not counting the delay; infinite loops count as one loop
        /// inside a sequence and as endless otherwise.
        /// </summary>
        internal float FullDuration => loops < 0 ? (isSequenced ? duration : float.PositiveInfinity) : duration * loops;

        /// <summary>
        /// Reads start values; runs the first time the tween is rendered, after any delay.
        /// </summary>
        protected virtual void Startup()
        {
        }

        /// <summary>
        /// Draws the tween at an eased position inside one loop, coming from the previous one.
        /// </summary>
        protected abstract void Render(float previous, float current);

        internal void Advance(float deltaTime)
        {
            if (!active || !isPlaying || isComplete)
            {
                return;
            }

            if (_delayElapsed < delay)
            {
                _delayElapsed += deltaTime;
                if (_delayElapsed < delay)
                {
                    return;
                }

                deltaTime = _delayElapsed - delay;
            }

            Goto(_position + deltaTime);
        }

        /// <summary>
        /// Moves the playhead to a position (0 to FullDuration), rendering every loop crossed on the
        /// way and calling onUpdate, then onComplete when the end is reached.
        /// </summary>
        internal void Goto(float to)
        {
            if (!active)
            {
                return;
            }

            float full = FullDuration;
            to = Math.Max(0f, Math.Min(to, full));
            if (!_started)
            {
                _started = true;
                Startup();
                _lastRendered = -1f;
                _position = 0f;
                RenderLoops(0, to, true);
            }
            else
            {
                RenderLoops(_position, to, false);
            }

            if (!active)
            {
                return;
            }

            // Endless loops drop whole pairs of loops so the position keeps its precision.
            _position = full < float.PositiveInfinity || to < 2f * duration ? to : to % (2f * duration);
            onUpdate?.Invoke();
            if (to < full)
            {
                isComplete = false;
            }
            else if (!isComplete && active)
            {
                isComplete = true;
                onComplete?.Invoke();
                if (!isSequenced)
                {
                    Kill();
                }
            }
        }

        private void RenderLoops(float from, float to, bool fresh)
        {
            if (duration <= 0f)
            {
                Render(-1f, 0f);
                return;
            }

            int loopTo = LoopIndex(to);
            if (to < from)
            {
                RenderAt(loopTo, to, _lastRendered);
                return;
            }

            int loopFrom = LoopIndex(from);
            // A jump over many loops only needs the last ones drawn.
            int first = Math.Max(loopFrom, loopTo - 2);
            for (int loop = first; loop <= loopTo && active; loop++)
            {
                float previous = loop == loopFrom && !fresh ? _lastRendered : IsBackward(loop) ? duration + 1f : -1f;
                RenderAt(loop, loop < loopTo ? (loop + 1) * duration : to, previous);
            }
        }

        private void RenderAt(int loop, float position, float previous)
        {
            float local = Math.Min(Math.Max(position - loop * duration, 0f), duration);
            if (IsBackward(loop))
            {
                local = duration - local;
            }

            float eased = EaseManager.Evaluate(easeType, local / duration) * duration;
            _lastRendered = eased;
            Render(previous, eased);
        }

        private int LoopIndex(float position)
        {
            int loop = (int)(position / duration);
            if (loops >= 0 && loop >= Math.Max(loops, 1))
            {
                loop = Math.Max(loops, 1) - 1;
            }

            return loop;
        }

        private bool IsBackward(int loop)
        {
            return loopType == LoopType.Yoyo && loop % 2 == 1;
        }

        /// <summary>
        /// Jumps to the end (of the current loop when looping forever) and calls onComplete.
        /// </summary>
        internal void Complete()
        {
            if (!active || isComplete)
            {
                return;
            }

            if (loops >= 0 || isSequenced)
            {
                Goto(FullDuration);
                return;
            }

            if (!_started)
            {
                _started = true;
                Startup();
                _lastRendered = -1f;
            }

            if (duration > 0f)
            {
                int loop = LoopIndex(_position);
                RenderAt(loop, (loop + 1) * duration, _lastRendered);
            }
            else
            {
                Render(-1f, 0f);
            }

            if (!active)
            {
                return;
            }

            isComplete = true;
            onUpdate?.Invoke();
            onComplete?.Invoke();
            Kill();
        }

        internal void Kill()
        {
            if (!active)
            {
                return;
            }

            active = false;
            isPlaying = false;
            OnKilled();
            onKill?.Invoke();
        }

        internal virtual void OnKilled()
        {
        }
    }
}
