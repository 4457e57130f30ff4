// Working replacement for DOTween (DG.Tweening): the chained settings and the Kill call on a tween.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>Waits this many seconds before starting (the start value is read after the wait).</summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t == null) return t;
            t.delay = delay;
            t.SettingsChanged();
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t == null) return t;
            t.ease = ease;
            return t;
        }

        /// <summary>Plays the tween loops times; -1 loops forever. Yoyo plays every other loop backwards.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t == null) return t;
            t.loops = loops < 0 ? -1 : (loops == 0 ? 1 : loops);
            t.loopType = loopType;
            t.SettingsChanged();
            return t;
        }

        /// <summary>Picks the update the tween runs in; an independent tween ignores the time scale.</summary>
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
        {
            if (t == null) return t;
            t.updateType = updateType;
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        /// <summary>Runs once when the tween finishes (not when it is killed).</summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t == null) return t;
            t.onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween; with complete it first jumps to the end and runs OnComplete.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null) return;
            TweenManager.Kill(t, complete);
        }
    }
}
