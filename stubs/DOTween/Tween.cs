// Working replacement for DOTween (DG.Tweening): a tween's timing (delay, loops, ease, completion).
using System;

namespace DG.Tweening
{
    /// <summary>
    /// A running animation. Timing lives here; what is animated lives in the subclasses, which
    /// read their start value in Startup (when the delay has passed) and write the value for an
    /// eased position in Apply.
    /// </summary>
    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float delay;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal UpdateType updateType = UpdateType.Normal;
        internal bool isIndependentUpdate;
        internal TweenCallback onComplete;

        internal bool active = true;
        bool started;
        bool stepped;
        bool appliedAtOnce;
        float delayElapsed;
        float elapsed;

        /// <summary>Reads the start value from the target.</summary>
        internal abstract void Startup();

        /// <summary>Writes the value for eased position e; cycle counts finished loops (Incremental).</summary>
        internal abstract void Apply(float e, int cycle);

        internal bool TargetGone()
        {
            UnityEngine.Object unityObject = target as UnityEngine.Object;
            return unityObject is not null && unityObject == null;
        }

        /// <summary>A tween with no delay and no duration shows its end value at once.</summary>
        internal void ApplyAtOnceIfInstant()
        {
            if (duration > 0f || delay > 0f || TargetGone()) return;
            Startup();
            started = true;
            appliedAtOnce = true;
            ApplyFinal();
        }

        /// <summary>Called when a setting changes before the first step, to keep an instant tween right.</summary>
        internal void SettingsChanged()
        {
            if (!appliedAtOnce || stepped || !active) return;
            if (delay > 0f)
            {
                ApplyAt(0, 0f);
                started = false;
                appliedAtOnce = false;
            }
            else
            {
                ApplyFinal();
            }
        }

        internal void Step(float dt)
        {
            if (!active) return;
            if (TargetGone())
            {
                active = false;
                return;
            }
            stepped = true;
            if (!started)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
                started = true;
                Startup();
            }
            elapsed += dt;
            if (duration <= 0f)
            {
                if (loops < 0) ApplyFinal();
                else Finish();
                return;
            }
            double cycles = Math.Floor((double)elapsed / duration);
            if (loops >= 0 && cycles >= loops)
            {
                Finish();
                return;
            }
            int cycle = (int)cycles;
            float t = (float)(((double)elapsed - cycles * duration) / duration);
            ApplyAt(cycle, t);
        }

        /// <summary>Jumps to the end, runs OnComplete, and ends the tween.</summary>
        internal void Complete()
        {
            if (!active) return;
            if (TargetGone())
            {
                active = false;
                return;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            Finish();
        }

        void Finish()
        {
            ApplyFinal();
            active = false;
            if (onComplete != null) onComplete();
        }

        void ApplyFinal()
        {
            ApplyAt(loops > 0 ? loops - 1 : 0, 1f);
        }

        void ApplyAt(int cycle, float t)
        {
            if (loopType == LoopType.Yoyo)
            {
                Apply(EaseCurves.Evaluate(ease, cycle % 2 == 1 ? 1f - t : t), 0);
            }
            else
            {
                Apply(EaseCurves.Evaluate(ease, t), loopType == LoopType.Incremental ? cycle : 0);
            }
        }
    }

    /// <summary>A tween that animates one value.</summary>
    public abstract class Tweener : Tween
    {
    }
}
