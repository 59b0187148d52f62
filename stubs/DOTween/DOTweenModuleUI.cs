// Stand-in for DOTween's UI module: fades and colours of graphics and canvas groups, anchored position and size of rect transforms.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return ShortcutExtensions.Axis(target, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return ShortcutExtensions.Colour(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return ShortcutExtensions.Axis(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        }

        /// <summary>
        /// Takes no snapping flag, unlike DOTween's DOAnchorPosY, so the position is never rounded
        /// to whole numbers.
        /// </summary>
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return ShortcutExtensions.Axis(target, () => target.anchoredPosition.y, y =>
            {
                Vector2 p = target.anchoredPosition;
                p.y = y;
                target.anchoredPosition = p;
            }, endValue, duration);
        }

        /// <summary>
        /// DOTween's DOSizeDelta also has a snapping flag, which this one lacks.
        /// </summary>
        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return ShortcutExtensions.Start(new ValueTweener<Vector2>(() => target.sizeDelta, v => target.sizeDelta = v, _ => endValue,
                (a, b, t) => a + (b - a) * t, duration), target);
        }
    }
}
