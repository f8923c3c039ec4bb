// Replacement for the DOTween tweening library used by the game: the easing functions.
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Maps a normalized time 0..1 to the eased progress (0 at the start, 1 at the end).</summary>
    internal static class Easing
    {
        private const float BackOvershoot = 1.70158f;
        private const float ElasticPeriod = 0.3f;
        private const float HalfPi = (float)(Math.PI / 2.0);
        private const float TwoPi = (float)(Math.PI * 2.0);

        internal static float Evaluate(Ease ease, AnimationCurve curve, float t)
        {
            // The curve is read at the normalized time t as given. DOTween instead scales t by the
            // time of the curve's last key, so a curve whose last key is not at time 1 plays
            // differently in this stub.
            if (curve != null)
            {
                return curve.Evaluate(t);
            }
            switch (ease)
            {
                case Ease.Linear:
                case Ease.INTERNAL_Custom:
                    return t;
                case Ease.InSine:
                    return 1f - (float)Math.Cos(t * HalfPi);
                case Ease.OutSine:
                    return (float)Math.Sin(t * HalfPi);
                case Ease.InOutSine:
                    return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.InQuad:
                    return t * t;
                case Ease.Unset:
                case Ease.OutQuad:
                    return -t * (t - 2f);
                case Ease.InOutQuad:
                    return InOut(t, 2);
                case Ease.InCubic:
                    return t * t * t;
                case Ease.OutCubic:
                    return Out(t, 3);
                case Ease.InOutCubic:
                    return InOut(t, 3);
                case Ease.InQuart:
                    return (float)Math.Pow(t, 4);
                case Ease.OutQuart:
                    return Out(t, 4);
                case Ease.InOutQuart:
                    return InOut(t, 4);
                case Ease.InQuint:
                    return (float)Math.Pow(t, 5);
                case Ease.OutQuint:
                    return Out(t, 5);
                case Ease.InOutQuint:
                    return InOut(t, 5);
                case Ease.InExpo:
                    return t <= 0f ? 0f : (float)Math.Pow(2, 10f * (t - 1f));
                case Ease.OutExpo:
                    return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10f * t);
                case Ease.InOutExpo:
                    if (t <= 0f || t >= 1f)
                    {
                        return t <= 0f ? 0f : 1f;
                    }
                    return t < 0.5f
                        ? 0.5f * (float)Math.Pow(2, 20f * t - 10f)
                        : 1f - 0.5f * (float)Math.Pow(2, -20f * t + 10f);
                case Ease.InCirc:
                    return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
                case Ease.OutCirc:
                    return (float)Math.Sqrt(Math.Max(0f, 1f - (t - 1f) * (t - 1f)));
                case Ease.InOutCirc:
                    return t < 0.5f
                        ? 0.5f * (1f - (float)Math.Sqrt(Math.Max(0f, 1f - 4f * t * t)))
                        : 0.5f * ((float)Math.Sqrt(Math.Max(0f, 1f - (2f * t - 2f) * (2f * t - 2f))) + 1f);
                case Ease.InElastic:
                    return 1f - OutElastic(1f - t);
                case Ease.OutElastic:
                    return OutElastic(t);
                case Ease.InOutElastic:
                    return t < 0.5f ? 0.5f * (1f - OutElastic(1f - 2f * t)) : 0.5f * OutElastic(2f * t - 1f) + 0.5f;
                case Ease.InBack:
                    return t * t * ((BackOvershoot + 1f) * t - BackOvershoot);
                case Ease.OutBack:
                    {
                        float u = t - 1f;
                        return u * u * ((BackOvershoot + 1f) * u + BackOvershoot) + 1f;
                    }
                case Ease.InOutBack:
                    {
                        float s = BackOvershoot * 1.525f;
                        if (t < 0.5f)
                        {
                            float u = 2f * t;
                            return 0.5f * (u * u * ((s + 1f) * u - s));
                        }
                        float v = 2f * t - 2f;
                        return 0.5f * (v * v * ((s + 1f) * v + s) + 2f);
                    }
                case Ease.InBounce:
                    return 1f - OutBounce(1f - t);
                case Ease.OutBounce:
                    return OutBounce(t);
                case Ease.InOutBounce:
                    return t < 0.5f ? 0.5f * (1f - OutBounce(1f - 2f * t)) : 0.5f * OutBounce(2f * t - 1f) + 0.5f;
                default:
                    return t;
            }
        }

        private static float Out(float t, int power)
        {
            return 1f - (float)Math.Pow(1f - t, power);
        }

        private static float InOut(float t, int power)
        {
            if (t < 0.5f)
            {
                return 0.5f * (float)Math.Pow(2f * t, power);
            }
            return 1f - 0.5f * (float)Math.Pow(2f - 2f * t, power);
        }

        /// <summary>
        /// The swing here has an amplitude of 1 and a fixed period of 0.3. DOTween's default
        /// amplitude is 1.70158, so its elastic eases swing further, and it lets SetEase change the
        /// amplitude and period, which this stub cannot.
        /// </summary>
        private static float OutElastic(float t)
        {
            if (t <= 0f || t >= 1f)
            {
                return t <= 0f ? 0f : 1f;
            }
            return (float)Math.Pow(2, -10f * t) * (float)Math.Sin((t - ElasticPeriod / 4f) * TwoPi / ElasticPeriod) + 1f;
        }

        private static float OutBounce(float t)
        {
            const float k = 7.5625f;
            const float d = 2.75f;
            if (t < 1f / d)
            {
                return k * t * t;
            }
            if (t < 2f / d)
            {
                t -= 1.5f / d;
                return k * t * t + 0.75f;
            }
            if (t < 2.5f / d)
            {
                t -= 2.25f / d;
                return k * t * t + 0.9375f;
            }
            t -= 2.625f / d;
            return k * t * t + 0.984375f;
        }
    }
}
