// Stand-in for DOTween's engine shortcuts: Transform tweens, LineRenderer colours and per-target kill/pause/play/complete.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// Takes no snapping flag, unlike DOTween's DOMove, so positions are never rounded to whole
        /// numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.position, v => target.position = v, _ => endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, () => target.position.y, y =>
            {
                Vector3 p = target.position;
                p.y = snapping ? (float)Math.Round(y) : y;
                target.position = p;
            }, endValue, duration);
        }

        /// <summary>
        /// DOLocalMove, DOLocalMoveX and DOLocalMoveY take no snapping flag here, unlike the
        /// DOTween methods of the same names.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localPosition, v => target.localPosition = v, _ => endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.localPosition.x, x =>
            {
                Vector3 p = target.localPosition;
                p.x = x;
                target.localPosition = p;
            }, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            }, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localScale, v => target.localScale = v, _ => endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>
        /// Takes no RotateMode, unlike DOTween's DORotate, so the beyond-360 and additive modes are
        /// missing; the turn is a slerp from the current rotation to the Euler target.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return Rotation(target, () => target.rotation, q => target.rotation = q, _ => Quaternion.Euler(endValue), duration);
        }

        /// <summary>
        /// DOTween's DOLocalRotate also takes a RotateMode, which this one lacks.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return Rotation(target, () => target.localRotation, q => target.localRotation = q, _ => Quaternion.Euler(endValue), duration);
        }

        /// <summary>
        /// Turns the transform to face a world point, read when the tween starts.
        /// </summary>
        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration)
        {
            // Takes no axis constraint or up vector, unlike DOTween's DOLookAt.
            return Rotation(target, () => target.rotation, q => target.rotation = q,
                start => towards == target.position ? start : Quaternion.LookRotation(towards - target.position), duration);
        }

        /// <summary>
        /// Swings the scale by the punch vector and back to where it started, vibrato times, each
        /// backward swing scaled by elasticity, fading out over the duration.
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return Start(new ValueTweener<Vector3>(() => target.localScale, v => target.localScale = v, _ => punch,
                (start, p, t) =>
                {
                    float wave = (float)Math.Sin(Math.PI * (Math.Max(vibrato, 1) + 1) * t) * (1f - t);
                    return start + p * (wave < 0f ? wave * elasticity : wave);
                }, duration), target);
        }

        public static Tweener DOColor(this LineRenderer target, Color2 startValue, Color2 endValue, float duration)
        {
            return Start(new ValueTweener<Color2>(() => startValue, c =>
            {
                target.startColor = c.ca;
                target.endColor = c.cb;
            }, _ => endValue, (a, b, t) => new Color2(LerpColor(a.ca, b.ca, t), LerpColor(a.cb, b.cb, t)), duration), target);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.ForTarget(target, t => t.Kill(complete));
        }

        public static int DOPause(this Component target)
        {
            return TweenManager.ForTarget(target, t => t.Pause());
        }

        public static int DOPlay(this Component target)
        {
            return TweenManager.ForTarget(target, t => t.Play());
        }

        public static int DOComplete(this Component target)
        {
            return TweenManager.ForTarget(target, t => t.Complete());
        }

        internal static Tweener Start<T>(ValueTweener<T> tweener, object target)
        {
            return DOTween.Start(tweener, target);
        }

        internal static Tweener Axis(object target, Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return Start(new ValueTweener<float>(getter, setter, _ => endValue, DOTween.Lerp, duration), target);
        }

        internal static Tweener Vector(object target, Func<Vector3> getter, Action<Vector3> setter, Func<Vector3, Vector3> end, float duration)
        {
            return Start(new ValueTweener<Vector3>(getter, setter, end, (a, b, t) => a + (b - a) * t, duration), target);
        }

        internal static Tweener Colour(object target, Func<Color> getter, Action<Color> setter, Color endValue, float duration)
        {
            return Start(new ValueTweener<Color>(getter, setter, _ => endValue, LerpColor, duration), target);
        }

        private static Tweener Rotation(object target, Func<Quaternion> getter, Action<Quaternion> setter, Func<Quaternion, Quaternion> end, float duration)
        {
            return Start(new ValueTweener<Quaternion>(getter, setter, end, Quaternion.SlerpUnclamped, duration), target);
        }

        private static Color LerpColor(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
    }
}
