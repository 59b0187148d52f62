// Stand-in for DOTween's typed tweener core: reads the start through a getter and writes interpolated values through a setter.
using System;

namespace DG.Tweening
{
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly Func<T> _getter;
        private readonly Action<T> _setter;
        private readonly Func<T, T> _endFromStart;
        private readonly Func<T, T, float, T> _interpolate;
        private T _start;
        private T _end;

        public ValueTweener(Func<T> getter, Action<T> setter, Func<T, T> endFromStart, Func<T, T, float, T> interpolate, float duration)
        {
            _getter = getter;
            _setter = setter;
            _endFromStart = endFromStart;
            _interpolate = interpolate;
            this.duration = Math.Max(duration, 0f);
        }

        protected override void Startup()
        {
            _start = _getter();
            _end = _endFromStart(_start);
        }

        protected override void Render(float previous, float current)
        {
            _setter(_interpolate(_start, _end, duration > 0f ? current / duration : 1f));
        }
    }
}
