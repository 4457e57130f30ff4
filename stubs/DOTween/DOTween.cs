// Working replacement for DOTween (DG.Tweening): the DOTween entry point and the manager that runs tweens each frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>A virtual tween: sends the values from startValue to endValue to the setter.</summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            var tween = new ValueTweener<float>(null, null, setter, startValue, endValue, duration, TweenLerp.Float);
            return TweenManager.Add(tween);
        }
    }

    /// <summary>
    /// Keeps the live tweens and steps them: Normal and Fixed ones in the engine's Updating, Late
    /// ones in LateUpdating, on scaled time unless the tween is independent of the time scale.
    /// </summary>
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            EngineHost.Updating += StepNormal;
            EngineHost.LateUpdating += StepLate;
            EngineHost.Resetting += Clear;
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            tweens.Add(tween);
            try
            {
                tween.ApplyAtOnceIfInstant();
            }
            catch (Exception e)
            {
                Drop(tween, e);
            }
            return tween;
        }

        /// <summary>Kills (or completes, then kills) every live tween on the target; returns how many.</summary>
        internal static int KillTarget(object target, bool complete)
        {
            int count = 0;
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tween.active || !ReferenceEquals(tween.target, target)) continue;
                count++;
                Kill(tween, complete);
            }
            return count;
        }

        internal static void Kill(Tween tween, bool complete)
        {
            if (!tween.active) return;
            if (complete)
            {
                try
                {
                    tween.Complete();
                }
                catch (Exception e)
                {
                    Drop(tween, e);
                }
            }
            tween.active = false;
            tweens.Remove(tween);
        }

        static void StepNormal()
        {
            Step(false);
        }

        static void StepLate()
        {
            Step(true);
        }

        static void Step(bool late)
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tween.active || (tween.updateType == UpdateType.Late) != late) continue;
                float dt = tween.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
                try
                {
                    tween.Step(dt);
                }
                catch (Exception e)
                {
                    Drop(tween, e);
                }
            }
            tweens.RemoveAll(t => !t.active);
        }

        static void Drop(Tween tween, Exception e)
        {
            tween.active = false;
            Console.Error.WriteLine("DOTween: a tween failed and was dropped: " + e);
        }

        static void Clear()
        {
            foreach (Tween tween in tweens) tween.active = false;
            tweens.Clear();
            ShakeScaleTweener.random = new System.Random(1);
        }
    }
}
