// Stand-in for Unity's engine (UnityEngine): Application (platform, paths, Quit) and Debug (log to standard output).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>Every Debug message, as Unity reports them (hosts and tests can watch for errors).</summary>
        public static event LogCallback logMessageReceived;

        private static string s_DataPath;
        private static string s_PersistentDataPath;

        public static bool isPlaying
        {
            get { return true; }
        }

        /// <summary>False in the game; the host sets it for a scene that ran in Unity's editor.</summary>
        public static bool isEditor { get; set; }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        /// <summary>The Assets folder beside the program unless the host points it elsewhere.</summary>
        public static string dataPath
        {
            get { return s_DataPath ?? Path.Combine(AppContext.BaseDirectory, "Assets"); }
            set { s_DataPath = value; }
        }

        public static string persistentDataPath
        {
            get { return s_PersistentDataPath ?? AppContext.BaseDirectory; }
            set { s_PersistentDataPath = value; }
        }

        /// <summary>Sends OnApplicationQuit to every component, saves PlayerPrefs, and asks the host to stop.</summary>
        public static void Quit()
        {
            EngineHost.SendApplicationQuit();
            PlayerPrefs.Save();
            EngineHost.QuitRequested = true;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handlers = logMessageReceived;
            if (handlers != null)
            {
                handlers(condition, stackTrace, type);
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Write(message == null ? "Null" : message.ToString(), string.Empty, LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Write(message == null ? "Null" : message.ToString(), string.Empty, LogType.Warning);
        }

        public static void LogError(object message)
        {
            Write(message == null ? "Null" : message.ToString(), string.Empty, LogType.Error);
        }

        public static void LogException(Exception exception)
        {
            Write(exception.GetType().FullName + ": " + exception.Message, exception.StackTrace ?? string.Empty, LogType.Exception);
        }

        private static void Write(string text, string stackTrace, LogType type)
        {
            switch (type)
            {
                case LogType.Warning:
                    Console.Out.WriteLine("Warning: " + text);
                    break;
                case LogType.Error:
                    Console.Out.WriteLine("Error: " + text);
                    break;
                case LogType.Exception:
                    Console.Out.WriteLine("Exception: " + text + Environment.NewLine + stackTrace);
                    break;
                default:
                    Console.Out.WriteLine(text);
                    break;
            }
            Application.RaiseLog(text, stackTrace, type);
        }
    }
}
