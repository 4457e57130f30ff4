// Working replacement for DOTween (DG.Tweening): tween shortcuts on CanvasGroup, Graphic and Image.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return TweenManager.Add(new ValueTweener<float>(target, () => target.alpha,
                v => target.alpha = v, 0f, endValue, duration, TweenLerp.Float));
        }

        /// <summary>Tweens only the alpha of the graphic's color, leaving red, green and blue as they are.</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return TweenManager.Add(new ValueTweener<float>(target, () => target.color.a,
                v =>
                {
                    Color c = target.color;
                    c.a = v;
                    target.color = c;
                }, 0f, endValue, duration, TweenLerp.Float));
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return TweenManager.Add(new ValueTweener<Color>(target, () => target.color,
                v => target.color = v, default(Color), endValue, duration, TweenLerp.Colour));
        }

        /// <summary>Tweens fillAmount to endValue, held within 0 to 1.</summary>
        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            if (endValue > 1f) endValue = 1f;
            else if (endValue < 0f) endValue = 0f;
            return TweenManager.Add(new ValueTweener<float>(target, () => target.fillAmount,
                v => target.fillAmount = v, 0f, endValue, duration, TweenLerp.Float));
        }
    }
}
