// Working replacement for DOTween (DG.Tweening): the easing curves for the Ease values.
using System;

namespace DG.Tweening
{
    internal static class EaseCurves
    {
        /// <summary>Maps a time fraction t (0 to 1) to an eased fraction; 0 maps to 0 and 1 to 1.</summary>
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InQuad:
                    return t * t;
                case Ease.OutQuad:
                    return 1f - (1f - t) * (1f - t);
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.InExpo:
                    return t <= 0f ? 0f : (float)Math.Pow(2.0, 10.0 * (t - 1.0));
                case Ease.OutExpo:
                    return t >= 1f ? 1f : 1f - (float)Math.Pow(2.0, -10.0 * t);
                case Ease.InOutExpo:
                    if (t <= 0f) return 0f;
                    if (t >= 1f) return 1f;
                    return t < 0.5f
                        ? 0.5f * (float)Math.Pow(2.0, 20.0 * t - 10.0)
                        : 1f - 0.5f * (float)Math.Pow(2.0, -20.0 * t + 10.0);
                default:
                    return t;
            }
        }
    }
}
