/*
 * Turns progress t into a value between start and end: Easing clamps t to 0..1, Evaluate reshapes
 * it by the chosen curve into a 0..1 factor, and Easing scales that factor across the range.
 */
using System;

namespace EaseEquations
{
    public enum Ease
    {
        Linear,
        EaseInQuad,
        EaseOutQuad,
        EaseInOutQuad,
        EaseInCubic,
        EaseOutCubic,
        EaseInOutCubic,
        EaseInExpo,
        EaseOutExpo,
        EaseInOutExpo,
    }

    /// <summary>
    /// Robert Penner's easing equations: the value between start and end at time t from 0 to 1.
    /// </summary>
    public static class EasingFunction
    {
        public static float Easing(float start, float end, float t, Ease ease)
        {
            // Out-of-range t pins the result to an endpoint: t = 1.4 clamps to 1 and returns end
            // exactly.
            t = Math.Max(0f, Math.Min(1f, t));
            // Example: start 10, end 20, t 0.5 with EaseInQuad gives factor 0.25, so 12.5.
            return start + (end - start) * Evaluate(t, ease);
        }

        private static float Evaluate(float t, Ease ease)
        {
            switch (ease)
            {
                case Ease.EaseInQuad: return t * t;
                case Ease.EaseOutQuad: return t * (2f - t);
                case Ease.EaseInOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.EaseInCubic: return t * t * t;
                case Ease.EaseOutCubic: return (t - 1f) * (t - 1f) * (t - 1f) + 1f;
                case Ease.EaseInOutCubic: return t < 0.5f ? 4f * t * t * t : (t - 1f) * (2f * t - 2f) * (2f * t - 2f) + 1f;
                case Ease.EaseInExpo: return t == 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1f));
                case Ease.EaseOutExpo: return t == 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.EaseInOutExpo:
                    // The formula misses the ends by 0.5·2^-10, so t of 0 or 1 is returned as is,
                    // as in the two cases above.
                    if (t == 0f || t == 1f) return t;
                    return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1f - 0.5f * (float)Math.Pow(2, -20 * t + 10);
                default: return t;
            }
        }
    }
}
