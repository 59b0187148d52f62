// Stand-in for DOTween's tween control methods: play, pause, kill and query a tween (null tweens are accepted).
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenExtensions
    {
        /// <summary>
        /// Stops the tween for good; with complete set it first jumps to the end and calls onComplete.
        /// </summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active)
            {
                return;
            }

            if (complete)
            {
                t.Complete();
            }

            t.Kill();
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active)
            {
                t.isPlaying = true;
            }

            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.active)
            {
                t.isPlaying = false;
            }

            return t;
        }

        public static bool IsActive(this Tween t)
        {
            return t != null && t.active;
        }

        public static bool IsComplete(this Tween t)
        {
            return t != null && t.isComplete;
        }

        /// <summary>
        /// A coroutine yield that waits until the tween completes or is killed.
        /// </summary>
        public static CustomYieldInstruction WaitForCompletion(this Tween t)
        {
            return new TweenCompletionWait(t);
        }
    }
}
