// Working replacement for More Effective Coroutines (MEC): float-yielding coroutines stepped once per frame on scaled time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MEC
{
    /// <summary>Names a coroutine started with Timing.RunCoroutine.</summary>
    public struct CoroutineHandle
    {
        readonly int id;

        internal CoroutineHandle(int id)
        {
            this.id = id;
        }

        public override string ToString()
        {
            return "CoroutineHandle " + id;
        }
    }

    /// <summary>
    /// Runs coroutines that yield floats. A yielded value later than LocalTime means "resume
    /// when LocalTime reaches it" (what WaitForSeconds returns); any other value means "resume
    /// next frame". LocalTime is scaled time, advanced by Time.deltaTime at the start of each
    /// frame, and the coroutines step in the engine's Updating.
    /// </summary>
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
        static int nextId = 1;

        static Timing()
        {
            EngineHost.FrameStarting += AdvanceClock;
            EngineHost.Updating += StepAll;
            EngineHost.Resetting += Clear;
        }

        /// <summary>Starts the coroutine; its first part runs now, up to its first yield.</summary>
        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine)
        {
            var handle = new CoroutineHandle(nextId++);
            if (coroutine == null) return handle;
            var routine = new Routine { body = coroutine };
            routines.Add(routine);
            Advance(routine);
            if (routine.done) routines.Remove(routine);
            return handle;
        }

        /// <summary>Yield the result to resume once this many seconds of scaled time have passed.</summary>
        public static float WaitForSeconds(float waitTime)
        {
            if (float.IsNaN(waitTime)) waitTime = 0f;
            return (float)(localTime + waitTime);
        }

        static void AdvanceClock()
        {
            localTime += Time.deltaTime;
        }

        static void StepAll()
        {
            foreach (Routine routine in routines.ToArray())
            {
                // The small margin keeps float rounding of the yielded time from costing a frame.
                if (routine.done || Time.frameCount < routine.notBeforeFrame || routine.resumeAt > localTime + 1e-4) continue;
                Advance(routine);
            }
            routines.RemoveAll(r => r.done);
        }

        static void Advance(Routine routine)
        {
            bool more;
            try
            {
                more = routine.body.MoveNext();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("MEC: a coroutine threw and was stopped: " + e);
                more = false;
            }
            if (!more)
            {
                routine.done = true;
                return;
            }
            float wait = routine.body.Current;
            routine.resumeAt = wait > localTime ? wait : 0.0;
            routine.notBeforeFrame = Time.frameCount + 1;
        }

        static void Clear()
        {
            foreach (Routine routine in routines) routine.done = true;
            routines.Clear();
            localTime = 0.0;
        }
    }
}
