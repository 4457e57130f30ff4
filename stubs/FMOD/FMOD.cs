// Stand-in for FMOD Studio and its Unity integration (FMOD.Studio, FMODUnity): plain stand-in; events are recorded and logged as "[sound] <path>", bus volume changes as "[sound] <bus> volume <v>"; nothing is heard.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    /// <summary>A handle to one event instance; the default handle, or a released one, does nothing.</summary>
    public struct EventInstance
    {
        sealed class State { public string Path; public bool Playing, Released; }

        readonly State state;

        internal EventInstance(string path) { state = new State { Path = path }; }

        /// <summary>Host: the event path and whether it plays (between start and stop).</summary>
        public string Path { get { return state?.Path; } }
        public bool Playing { get { return state != null && state.Playing; } }

        bool Valid { get { return state != null && !state.Released; } }

        public void start()
        {
            if (!Valid) return;
            state.Playing = true;
            FMODUnity.RuntimeManager.LogStart(state.Path);
        }

        public void stop(STOP_MODE mode) { if (Valid) state.Playing = false; }

        /// <summary>Frees the handle; a playing instance goes on until stopped, as in FMOD.</summary>
        public void release() { if (state != null) state.Released = true; }
    }

    /// <summary>A mixer bus; its volume (1 until set) is kept in RuntimeManager.BusVolumes, and a change is logged as "[sound] <path> volume <v>".</summary>
    public struct Bus
    {
        internal string path;

        public void setVolume(float volume)
        {
            if (volume == (FMODUnity.RuntimeManager.BusVolumes.TryGetValue(path, out float old) ? old : 1f)) return;
            FMODUnity.RuntimeManager.BusVolumes[path] = volume;
            Console.Out.WriteLine("[sound] " + path + " volume " + volume.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}

namespace FMODUnity
{
    using FMOD.Studio;

    public sealed class EventRefAttribute : Attribute { }

    public static class RuntimeManager
    {
        /// <summary>Host: every instance made since the last reset, and the bus volumes by path.</summary>
        public static readonly List<EventInstance> Instances = new List<EventInstance>();
        public static readonly Dictionary<string, float> BusVolumes = new Dictionary<string, float>();

        static RuntimeManager()
        {
            EngineHost.Resetting += () => { Instances.Clear(); BusVolumes.Clear(); };
        }

        public static void PlayOneShot(string path, Vector3 position) { LogStart(path); }

        public static void PlayOneShotAttached(string path, GameObject gameObject) { LogStart(path); }

        /// <summary>An empty path gives an invalid handle, which plays nothing.</summary>
        public static EventInstance CreateInstance(string path)
        {
            if (string.IsNullOrEmpty(path)) return default(EventInstance);
            EventInstance instance = new EventInstance(path);
            Instances.Add(instance);
            return instance;
        }

        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Rigidbody rigidBody) { }

        public static Bus GetBus(string path) { return new Bus { path = path }; }

        internal static void LogStart(string path)
        {
            if (!string.IsNullOrEmpty(path)) Console.Out.WriteLine("[sound] " + path);
        }
    }
}
