// Stand-in for FMOD Studio and its Unity integration (FMOD.Studio, FMODUnity): plain stand-in; events are recorded and logged as "[sound] <path>", nothing is heard.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_INVALID_HANDLE
    }
}

namespace FMOD.Studio
{
    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE
    }

    public enum PLAYBACK_STATE
    {
        PLAYING,
        SUSTAINING,
        STOPPED,
        STARTING,
        STOPPING
    }

    /// <summary>A handle to one event instance. The default handle is invalid: its calls do
    /// nothing and return ERR_INVALID_HANDLE.</summary>
    public struct EventInstance
    {
        private readonly EventState state;

        internal EventInstance(EventState state)
        {
            this.state = state;
        }

        private bool Valid
        {
            get { return state != null && !state.Released; }
        }

        /// <summary>Host: the event path this instance was created from (null for an invalid handle).</summary>
        public string Path
        {
            get { return state != null ? state.Path : null; }
        }

        /// <summary>Host: true between start() and stop().</summary>
        public bool Playing
        {
            get { return state != null && state.Playing; }
        }

        /// <summary>Host: true once release() was called (or the engine was reset).</summary>
        public bool Released
        {
            get { return state == null || state.Released; }
        }

        /// <summary>Host: the transform given to RuntimeManager.AttachInstanceToGameObject.</summary>
        public Transform AttachedTransform
        {
            get { return state != null ? state.Attached : null; }
        }

        public bool isValid()
        {
            return Valid;
        }

        public FMOD.RESULT start()
        {
            if (!Valid)
            {
                return FMOD.RESULT.ERR_INVALID_HANDLE;
            }
            state.Playing = true;
            FMODUnity.RuntimeManager.LogStart(state.Path);
            return FMOD.RESULT.OK;
        }

        public FMOD.RESULT stop(STOP_MODE mode)
        {
            if (!Valid)
            {
                return FMOD.RESULT.ERR_INVALID_HANDLE;
            }
            state.Playing = false;
            return FMOD.RESULT.OK;
        }

        /// <summary>Frees the handle. A playing instance goes on playing until stopped by itself,
        /// as in FMOD, but the handle can no longer be used.</summary>
        public FMOD.RESULT release()
        {
            if (!Valid)
            {
                return FMOD.RESULT.ERR_INVALID_HANDLE;
            }
            state.Released = true;
            return FMOD.RESULT.OK;
        }

        public FMOD.RESULT getPlaybackState(out PLAYBACK_STATE playbackState)
        {
            playbackState = state != null && state.Playing ? PLAYBACK_STATE.PLAYING : PLAYBACK_STATE.STOPPED;
            return Valid ? FMOD.RESULT.OK : FMOD.RESULT.ERR_INVALID_HANDLE;
        }

        public FMOD.RESULT setVolume(float volume)
        {
            if (!Valid)
            {
                return FMOD.RESULT.ERR_INVALID_HANDLE;
            }
            state.Volume = volume;
            return FMOD.RESULT.OK;
        }

        public FMOD.RESULT getVolume(out float volume)
        {
            volume = state != null ? state.Volume : 0f;
            return Valid ? FMOD.RESULT.OK : FMOD.RESULT.ERR_INVALID_HANDLE;
        }

        public FMOD.RESULT setParameterValue(string name, float value)
        {
            if (!Valid || name == null)
            {
                return FMOD.RESULT.ERR_INVALID_HANDLE;
            }
            state.Parameters[name] = value;
            return FMOD.RESULT.OK;
        }

        internal void Attach(Transform transform)
        {
            if (Valid)
            {
                state.Attached = transform;
            }
        }

        internal void Invalidate()
        {
            if (state != null)
            {
                state.Playing = false;
                state.Released = true;
            }
        }
    }

    internal sealed class EventState
    {
        public string Path;
        public bool Playing;
        public bool Released;
        public float Volume = 1f;
        public Transform Attached;
        public readonly Dictionary<string, float> Parameters = new Dictionary<string, float>();
    }

    /// <summary>A mixer bus, found by path. Its volume is kept in RuntimeManager.BusVolumes.</summary>
    public struct Bus
    {
        private readonly string path;

        internal Bus(string path)
        {
            this.path = path;
        }

        public FMOD.RESULT setVolume(float volume)
        {
            FMODUnity.RuntimeManager.BusVolumes[path ?? string.Empty] = volume;
            return FMOD.RESULT.OK;
        }

        public FMOD.RESULT getVolume(out float volume)
        {
            if (!FMODUnity.RuntimeManager.BusVolumes.TryGetValue(path ?? string.Empty, out volume))
            {
                volume = 1f;
            }
            return FMOD.RESULT.OK;
        }
    }
}

namespace FMODUnity
{
    using FMOD.Studio;

    /// <summary>Marks a string field as an FMOD event path.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EventRefAttribute : Attribute
    {
    }

    public static class RuntimeManager
    {
        /// <summary>Host: every instance made by CreateInstance since the last reset.</summary>
        public static readonly List<EventInstance> Instances = new List<EventInstance>();

        /// <summary>Host: the path of every event started (one-shots and instances), in order.</summary>
        public static readonly List<string> StartedEvents = new List<string>();

        /// <summary>Host: bus volumes set through GetBus(path).setVolume, by path.</summary>
        public static readonly Dictionary<string, float> BusVolumes = new Dictionary<string, float>();

        static RuntimeManager()
        {
            EngineHost.Resetting += Reset;
        }

        private static void Reset()
        {
            foreach (EventInstance instance in Instances)
            {
                instance.Invalidate();
            }
            Instances.Clear();
            StartedEvents.Clear();
            BusVolumes.Clear();
        }

        public static void PlayOneShot(string path, Vector3 position = default(Vector3))
        {
            LogStart(path);
        }

        public static void PlayOneShotAttached(string path, GameObject gameObject)
        {
            LogStart(path);
        }

        /// <summary>An empty or null path gives an invalid handle, which plays nothing.</summary>
        public static EventInstance CreateInstance(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return default(EventInstance);
            }
            EventInstance instance = new EventInstance(new EventState { Path = path });
            Instances.Add(instance);
            return instance;
        }

        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Rigidbody rigidBody)
        {
            instance.Attach(transform);
        }

        public static Bus GetBus(string path)
        {
            return new Bus(path);
        }

        internal static void LogStart(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            StartedEvents.Add(path);
            Console.Out.WriteLine("[sound] " + path);
        }
    }
}
