// Stand-in for DOTween's entry point: creates sequences and generic float tweens.
using DG.Tweening.Core;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>
        /// Init here takes no settings and returns nothing, unlike DOTween's Init, which returns an
        /// IDOTweenInit; it only makes sure the driver exists.
        /// </summary>
        public static void Init()
        {
            TweenManager.EnsureDriver();
        }

        public static Sequence Sequence()
        {
            return Sequence(null);
        }

        public static Sequence Sequence(object target)
        {
            Sequence sequence = new Sequence();
            sequence.target = target;
            TweenManager.Add(sequence);
            return sequence;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Start(new ValueTweener<float>(() => getter(), v => setter(v), _ => endValue, Lerp, duration), null);
        }

        internal static Tweener Start(Tweener tweener, object target)
        {
            tweener.target = target;
            TweenManager.Add(tweener);
            return tweener;
        }

        internal static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }
    }
}
