// Stand-in for DOTween's Sequence: a timeline of tweens, callbacks and intervals played in order.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private readonly List<Item> _items = new List<Item>();
        private float _lastInsertTime;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        /// <summary>
        /// Here a null tween still becomes an item, and a tween already in a sequence is added
        /// again; DOTween's Append, Join and Insert reject both.
        /// </summary>
        internal void Add(float time, Tween tween, TweenCallback callback)
        {
            if (tween != null)
            {
                tween.isSequenced = true;
                TweenManager.Remove(tween);
            }

            Item item = new Item(time, tween, callback);
            int index = _items.Count;
            while (index > 0 && _items[index - 1].Start > time)
            {
                index--;
            }

            _items.Insert(index, item);
            duration = Math.Max(duration, item.End);
            _lastInsertTime = time;
        }

        internal float LastInsertTime => _lastInsertTime;

        internal void AddInterval(float interval)
        {
            _lastInsertTime = duration;
            duration += Math.Max(interval, 0f);
        }

        protected override void Render(float previous, float current)
        {
            bool forward = current >= previous;
            for (int n = 0; n < _items.Count && active; n++)
            {
                Item item = _items[forward ? n : _items.Count - 1 - n];
                if (item.Tween == null)
                {
                    if (forward && previous < item.Start && item.Start <= current)
                    {
                        item.Callback?.Invoke();
                    }

                    continue;
                }

                float start = item.Start + item.Tween.delay;
                float end = item.End;
                bool touched = forward ? previous < end && current >= start : previous > start && current <= end;
                if (touched)
                {
                    item.Tween.Goto(Math.Min(Math.Max(current - start, 0f), end - start));
                }
            }
        }

        internal override void OnKilled()
        {
            foreach (Item item in _items)
            {
                item.Tween?.Kill();
            }
        }

        private sealed class Item
        {
            public readonly float Start;
            public readonly Tween Tween;
            public readonly TweenCallback Callback;

            public Item(float start, Tween tween, TweenCallback callback)
            {
                Start = start;
                Tween = tween;
                Callback = callback;
            }

            public float End => Tween == null ? Start : Start + Tween.delay + Tween.FullDuration;
        }
    }
}
