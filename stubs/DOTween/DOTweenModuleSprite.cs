// Working replacement for DOTween (DG.Tweening): tween shortcuts on SpriteRenderer.
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenModuleSprite
    {
        /// <summary>Tweens only the alpha of the sprite's color.</summary>
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return TweenManager.Add(new ValueTweener<float>(target, () => target.color.a,
                v =>
                {
                    Color c = target.color;
                    c.a = v;
                    target.color = c;
                }, 0f, endValue, duration, TweenLerp.Float));
        }
    }
}
