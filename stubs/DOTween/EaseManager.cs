// Stand-in for DOTween's easing functions: maps a tween's linear progress to its eased progress.
using System;

namespace DG.Tweening
{
    internal static class EaseManager
    {
        /// <summary>
        /// Takes progress already divided by the duration, and no custom curve, overshoot or
        /// period, unlike DOTween's Evaluate; Back always overshoots by the fixed 1.70158, and
        /// Elastic's swing is fixed too.
        /// </summary>
        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InSine:
                    return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine:
                    return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine:
                    return (float)(1 - Math.Cos(t * Math.PI)) / 2f;
                case Ease.InQuad:
                case Ease.InCubic:
                case Ease.InQuart:
                case Ease.InQuint:
                    return (float)Math.Pow(t, Power(ease));
                case Ease.OutQuad:
                case Ease.OutCubic:
                case Ease.OutQuart:
                case Ease.OutQuint:
                    return 1f - (float)Math.Pow(1 - t, Power(ease));
                case Ease.InOutQuad:
                case Ease.InOutCubic:
                case Ease.InOutQuart:
                case Ease.InOutQuint:
                    return t < 0.5f
                        ? (float)Math.Pow(2 * t, Power(ease)) / 2f
                        : 1f - (float)Math.Pow(2 - 2 * t, Power(ease)) / 2f;
                case Ease.InExpo:
                    return t <= 0f ? 0f : (float)Math.Pow(2, 10 * t - 10);
                case Ease.OutExpo:
                    return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    return t <= 0f || t >= 1f ? t
                        : t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2f : (2f - (float)Math.Pow(2, 10 - 20 * t)) / 2f;
                case Ease.InCirc:
                    return 1f - (float)Math.Sqrt(1 - t * t);
                case Ease.OutCirc:
                    return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InOutCirc:
                    return t < 0.5f
                        ? (1f - (float)Math.Sqrt(1 - 4 * t * t)) / 2f
                        : ((float)Math.Sqrt(1 - (2 - 2 * t) * (2 - 2 * t)) + 1f) / 2f;
                case Ease.InElastic:
                    return 1f - OutElastic(1f - t);
                case Ease.OutElastic:
                    return OutElastic(t);
                case Ease.InOutElastic:
                    return t < 0.5f ? (1f - OutElastic(1f - 2 * t)) / 2f : (1f + OutElastic(2 * t - 1)) / 2f;
                case Ease.InBack:
                    return 1f - OutBack(1f - t);
                case Ease.OutBack:
                    return OutBack(t);
                case Ease.InOutBack:
                    return t < 0.5f ? (1f - OutBack(1f - 2 * t)) / 2f : (1f + OutBack(2 * t - 1)) / 2f;
                case Ease.InBounce:
                    return 1f - OutBounce(1f - t);
                case Ease.OutBounce:
                    return OutBounce(t);
                case Ease.InOutBounce:
                    return t < 0.5f ? (1f - OutBounce(1f - 2 * t)) / 2f : (1f + OutBounce(2 * t - 1)) / 2f;
                // Any ease not listed here plays as OutQuad, whereas DOTween itself gives further
                // eases, such as the Flash ones, curves of their own.
                default:
                    return Evaluate(Ease.OutQuad, t);
            }
        }

        private static int Power(Ease ease)
        {
            return ease <= Ease.InOutQuad ? 2 : ease <= Ease.InOutCubic ? 3 : ease <= Ease.InOutQuart ? 4 : 5;
        }

        private static float OutElastic(float t)
        {
            return t <= 0f || t >= 1f ? t : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
        }

        private static float OutBack(float t)
        {
            const float s = 1.70158f;
            float u = 1f - t;
            return 1f - u * u * ((s + 1) * u - s);
        }

        private static float OutBounce(float t)
        {
            const float n = 7.5625f;
            const float d = 2.75f;
            if (t < 1f / d)
            {
                return n * t * t;
            }

            if (t < 2f / d)
            {
                t -= 1.5f / d;
                return n * t * t + 0.75f;
            }

            if (t < 2.5f / d)
            {
                t -= 2.25f / d;
                return n * t * t + 0.9375f;
            }

            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }
}
