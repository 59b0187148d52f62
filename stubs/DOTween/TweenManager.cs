// Stand-in for DOTween's tween manager: keeps the running tweens and advances them every frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    internal static class TweenManager
    {
        private static readonly List<Tween> Tweens = new List<Tween>();
        private static DOTweenComponent _driver;

        public static void EnsureDriver()
        {
            if (_driver == null)
            {
                GameObject host = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(host);
                _driver = host.AddComponent<DOTweenComponent>();
            }
        }

        public static void Add(Tween tween)
        {
            EnsureDriver();
            Tweens.Add(tween);
        }

        public static void Remove(Tween tween)
        {
            Tweens.Remove(tween);
        }

        /// <summary>
        /// Advances every playing tween in creation order. A tween whose target was destroyed or
        /// whose update throws is killed, as DOTween's safe mode does.
        /// </summary>
        public static void Update(float deltaTime)
        {
            foreach (Tween tween in Tweens.ToArray())
            {
                if (!tween.active || tween.isSequenced)
                {
                    continue;
                }

                if (tween.target is Object unityTarget && unityTarget == null)
                {
                    tween.Kill();
                    continue;
                }

                try
                {
                    tween.Advance(deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogWarning($"A tween was killed because its update failed: {e}");
                    tween.Kill();
                }
            }

            Tweens.RemoveAll(t => !t.active || t.isSequenced);
        }

        /// <summary>
        /// Runs an action on every live top-level tween with the given target and returns how many.
        /// </summary>
        public static int ForTarget(object target, Action<Tween> action)
        {
            int count = 0;
            foreach (Tween tween in Tweens.ToArray())
            {
                if (tween.active && !tween.isSequenced && Equals(tween.target, target))
                {
                    action(tween);
                    count++;
                }
            }

            return count;
        }
    }
}
