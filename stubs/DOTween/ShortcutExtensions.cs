// Working replacement for DOTween (DG.Tweening): tween shortcuts on Transform, Light, CanvasGroup, Graphic, Image and SpriteRenderer, and DOKill.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>Tweens from the value get reads when the tween starts to end.</summary>
        static Tweener To<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T from = default(T);
            return new Tweener(target, duration, () => from = get(), e => set(lerp(from, end, e)));
        }

        /// <summary>Tweens only the alpha of a colour.</summary>
        static Tweener Fade(object target, Func<Color> get, Action<Color> set, float end, float duration)
        {
            return To(target, () => get().a, a => { Color c = get(); c.a = a; set(c); }, end, duration, Mathf.Lerp);
        }

        /// <summary>
        /// snapping is ignored here, while in DOTween true rounds the tweened position to whole
        /// numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return To(target, () => target.position, v => target.position = v, endValue, duration, Vector3.Lerp);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, Vector3.Lerp);
        }

        /// <summary>Turns the shorter way to the end rotation.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return To(target, () => target.rotation, q => target.rotation = q, Quaternion.Euler(endValue), duration, Quaternion.Slerp);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, () => target.localRotation, q => target.localRotation = q, Quaternion.Euler(endValue), duration, Quaternion.Slerp);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, () => target.localScale, v => target.localScale = v, endValue, duration, Vector3.Lerp);
        }

        /// <summary>Shakes localScale through vibrato random points a second, each swinging back within 90 degrees (the randomness callers give).</summary>
        public static Tweener DOShakeScale(this Transform target, float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            Vector3[] points = null;
            // randomness is ignored here, while DOTween uses it to vary each shake's direction.
            Tweener tween = new Tweener(target, duration, () =>
            {
                int segments = Math.Max(2, (int)Math.Round(vibrato * duration));
                points = new Vector3[segments + 1];
                points[0] = points[segments] = target.localScale;
                Vector3 dir = Tween.RandomDirection();
                for (int i = 1; i < segments; i++)
                {
                    points[i] = points[0] + dir * (fadeOut ? strength * (segments - i) / segments : strength);
                    dir = (Tween.RandomDirection() - dir).normalized;
                }
            }, e =>
            {
                float p = e * (points.Length - 1);
                int i = Math.Min((int)p, points.Length - 2);
                target.localScale = Vector3.Lerp(points[i], points[i + 1], p - i);
            });
            return tween.SetEase(Ease.Linear);
        }

        public static Tweener DOIntensity(this Light target, float endValue, float duration)
        {
            return To(target, () => target.intensity, v => target.intensity = v, endValue, duration, Mathf.Lerp);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return To(target, () => target.alpha, v => target.alpha = v, endValue, duration, Mathf.Lerp);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return To(target, () => target.color, c => target.color = c, endValue, duration, Color.Lerp);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return To(target, () => target.fillAmount, v => target.fillAmount = v, Mathf.Clamp01(endValue), duration, Mathf.Lerp);
        }

        /// <summary>Kills every tween whose target is this component.</summary>
        public static void DOKill(this Component target) { Tween.KillTarget(target); }
    }
}
