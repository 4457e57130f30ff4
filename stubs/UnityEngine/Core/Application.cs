// Stand-in for Unity's engine (UnityEngine): Application (platform, paths, Quit) and Debug (log to standard output).
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Application
    {
        public static bool isPlaying => true;

        /// <summary>False in the game; the host sets it for a scene that ran in Unity's editor.</summary>
        public static bool isEditor { get; set; }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        /// <summary>The Assets folder beside the program.</summary>
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Assets");

        /// <summary>Sends OnApplicationQuit to every component, saves PlayerPrefs, and asks the host to stop.</summary>
        public static void Quit()
        {
            foreach (GameObject go in EngineHost.LiveGameObjects().ToList())
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!c.m_Destroyed)
                    {
                        EngineHost.Call(c, "OnApplicationQuit");
                    }
                }
            }
            PlayerPrefs.Save();
            EngineHost.QuitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogException(Exception e) => Write("Exception: ", e.GetType().FullName + ": " + e.Message + Environment.NewLine + e.StackTrace);

        static void Write(string prefix, object message) => Console.Out.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
    }
}
