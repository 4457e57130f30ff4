// Working replacement for DOTween (DG.Tweening): tweens with delay, ease, loops and completion, stepped each frame by the engine.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only five eases exist here, while DOTween's Ease also has others such as InSine and
    /// OutBounce.
    /// </summary>
    public enum Ease { Linear, OutQuad, InOutQuad, OutExpo, InOutExpo }

    /// <summary>
    /// DOTween's LoopType also has Incremental, and its UpdateType also has Fixed and Manual; this
    /// stub has neither.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    public enum UpdateType { Normal, Late }

    public enum RotateMode { Fast }

    public static class DOTween
    {
        /// <summary>A virtual tween: sends the values from startValue to endValue to the setter.</summary>
        public static Tweener To(Action<float> setter, float startValue, float endValue, float duration)
        {
            return new Tweener(null, duration, () => { }, e => setter(Mathf.Lerp(startValue, endValue, e)));
        }
    }

    /// <summary>After the delay reads its start, then writes the eased progress each Update (or LateUpdate); ends with its target.</summary>
    public class Tween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        internal static System.Random random = new System.Random(1);

        internal object target;
        internal float duration, delay, delayElapsed, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType;
        internal UpdateType updateType;
        internal bool independent, started, active = true;
        internal Action onComplete, startup;
        internal Action<float> apply;

        static Tween()
        {
            EngineHost.Updating += () => StepAll(UpdateType.Normal);
            EngineHost.LateUpdating += () => StepAll(UpdateType.Late);
            EngineHost.Resetting += () =>
            {
                foreach (Tween t in tweens) t.active = false;
                tweens.Clear();
                random = new System.Random(1);
            };
        }

        /// <summary>Registers the tween; one with no duration shows its end value at once.</summary>
        internal void Begin()
        {
            tweens.Add(this);
            if (duration <= 0f && !TargetGone()) Run(() => { startup(); started = true; ApplyAt(0, 1f); });
        }

        /// <summary>Stops the tween without completing it.</summary>
        public void Kill()
        {
            // Kill takes no complete flag here, unlike DOTween's Kill(bool complete = false), so a
            // kill can never jump to the end or fire OnComplete.
            active = false;
            tweens.Remove(this);
        }

        internal static void KillTarget(object target)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && ReferenceEquals(t.target, target)) t.Kill();
            }
        }

        static void StepAll(UpdateType type)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && t.updateType == type) t.Run(() => t.Step(t.independent ? Time.unscaledDeltaTime : Time.deltaTime));
            }
            tweens.RemoveAll(t => !t.active);
        }

        void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                active = false;
                Console.Error.WriteLine("DOTween: a tween failed and was dropped: " + e);
            }
        }

        bool TargetGone() { return target is UnityEngine.Object o && o == null; }

        void Step(float dt)
        {
            if (TargetGone())
            {
                active = false;
                return;
            }
            if (!started)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
                started = true;
                startup();
            }
            elapsed += dt;
            double cycles = duration <= 0f ? 0 : Math.Floor((double)elapsed / duration);
            if (loops >= 0 && (duration <= 0f || cycles >= loops))
            {
                ApplyAt(loops - 1, 1f);
                active = false;
                onComplete?.Invoke();
            }
            else if (duration <= 0f) ApplyAt(0, 1f);
            else ApplyAt((int)cycles, (float)((elapsed - cycles * duration) / duration));
        }

        void ApplyAt(int cycle, float t)
        {
            if (loopType == LoopType.Yoyo && cycle % 2 == 1) t = 1f - t;
            switch (ease)
            {
                case Ease.Linear: apply(t); break;
                case Ease.InOutQuad: apply(t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t)); break;
                case Ease.OutExpo: apply(t >= 1f ? 1f : 1f - (float)Math.Pow(2.0, -10.0 * t)); break;
                case Ease.InOutExpo:
                    apply(t <= 0f ? 0f : t >= 1f ? 1f : t < 0.5f ? 0.5f * (float)Math.Pow(2.0, 20.0 * t - 10.0) : 1f - 0.5f * (float)Math.Pow(2.0, -20.0 * t + 10.0));
                    break;
                default: apply(1f - (1f - t) * (1f - t)); break;
            }
        }

        internal static Vector3 RandomDirection()
        {
            while (true)
            {
                Vector3 v = new Vector3((float)(random.NextDouble() * 2.0 - 1.0), (float)(random.NextDouble() * 2.0 - 1.0), (float)(random.NextDouble() * 2.0 - 1.0));
                if (v.magnitude > 0.01f && v.magnitude <= 1f) return v.normalized;
            }
        }
    }

    /// <summary>A tween of one value, with the chained settings.</summary>
    public sealed class Tweener : Tween
    {
        internal Tweener(object target, float duration, Action startup, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            this.apply = apply;
            Begin();
        }

        /// <summary>Waits this many seconds before starting (the start value is read after the wait).</summary>
        public Tweener SetDelay(float delay) { this.delay = delay; return this; }

        public Tweener SetEase(Ease ease) { this.ease = ease; return this; }

        /// <summary>Plays the tween loops times (-1: forever); Yoyo plays every other loop backwards.</summary>
        public Tweener SetLoops(int loops, LoopType loopType) { this.loops = loops; this.loopType = loopType; return this; }

        public Tweener SetUpdate(UpdateType updateType, bool isIndependentUpdate) { this.updateType = updateType; independent = isIndependentUpdate; return this; }

        /// <summary>Runs once when the tween finishes (not when it is killed).</summary>
        public Tweener OnComplete(Action action) { onComplete = action; return this; }
    }
}
