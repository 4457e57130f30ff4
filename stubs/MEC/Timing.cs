// Working replacement for More Effective Coroutines (MEC): float-yielding coroutines stepped once per frame on scaled time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MEC
{
    /// <summary>A yielded time later than the (scaled) clock resumes then, any other value next frame; steps in Update.</summary>
    public static class Timing
    {
        sealed class Routine
        {
            internal IEnumerator<float> body;
            internal double resumeAt;
            internal int notBeforeFrame;
            internal bool done;
        }

        static readonly List<Routine> routines = new List<Routine>();
        static double localTime;

        static Timing()
        {
            EngineHost.FrameStarting += () => localTime += Time.deltaTime;
            EngineHost.Updating += StepAll;
            EngineHost.Resetting += () =>
            {
                routines.Clear();
                localTime = 0.0;
            };
        }

        /// <summary>Starts the coroutine; its first part runs now, up to its first yield.</summary>
        public static void RunCoroutine(IEnumerator<float> coroutine)
        {
            var routine = new Routine { body = coroutine };
            routines.Add(routine);
            Advance(routine);
            if (routine.done) routines.Remove(routine);
        }

        /// <summary>Yield the result to resume once this many seconds of scaled time have passed.</summary>
        public static float WaitForSeconds(float waitTime) { return (float)(localTime + waitTime); }

        /// <summary>Ends the coroutine, before any further step, once the object is destroyed or inactive.</summary>
        public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject)
        {
            while (gameObject != null && gameObject.activeInHierarchy && coroutine.MoveNext()) yield return coroutine.Current;
        }

        static void StepAll()
        {
            foreach (Routine routine in routines.ToArray())
            {
                // The small margin keeps float rounding of the yielded time from costing a frame.
                if (!routine.done && Time.frameCount >= routine.notBeforeFrame && routine.resumeAt <= localTime + 1e-4) Advance(routine);
            }
            routines.RemoveAll(r => r.done);
        }

        static void Advance(Routine routine)
        {
            try
            {
                routine.done = !routine.body.MoveNext();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("MEC: a coroutine threw and was stopped: " + e);
                routine.done = true;
            }
            if (routine.done) return;
            float wait = routine.body.Current;
            routine.resumeAt = wait > localTime ? wait : 0.0;
            routine.notBeforeFrame = Time.frameCount + 1;
        }
    }
}
