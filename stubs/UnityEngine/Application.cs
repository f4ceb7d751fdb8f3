// Stand-in for UnityEngine.Application, RuntimePlatform, PlayerPrefs, Debug, Resources and Random.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        Android = 11,
        LinuxPlayer = 13
    }

    public static class Application
    {
        static readonly List<string> sLevels = new List<string> { string.Empty };
        internal static int sLoadedLevel;

        // The folders of the shipped data (beside the program) and of the user's documents (the host may set it).
        public static string streamingAssetsPath { get; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StreamingAssets");
        public static string persistentDataPath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PersistentData");

        public static string version { get; } = (Assembly.GetEntryAssembly() ?? typeof(Application).Assembly).GetName().Version.ToString();

        // Raised by Quit, after OnApplicationQuit has been sent: the host ends its frames.
        public static event Action quitting;

        // A desktop player.
        public static RuntimePlatform platform
        {
            // Fixed here; Unity reports the platform actually running.
            get { return RuntimePlatform.LinuxPlayer; }
        }

        // The index of the level loaded last, in the order levels were first loaded (0: the first scene).
        public static int loadedLevel
        {
            get { return sLoadedLevel; }
        }

        // Takes effect at the end of the frame.
        public static void LoadLevel(string name)
        {
            Engine.sLevelToLoad = name;
        }

        public static void Quit()
        {
            Engine.SendAll("OnApplicationQuit");
            quitting?.Invoke();
        }

        internal static int LevelIndex(string pName)
        {
            if (!sLevels.Contains(pName))
                sLevels.Add(pName);
            return sLevels.IndexOf(pName);
        }
    }

    // Kept in memory.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, float> sFloats = new Dictionary<string, float>();

        public static float GetFloat(string key, float defaultValue)
        {
            float lValue;
            return sFloats.TryGetValue(key, out lValue) ? lValue : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            sFloats[key] = value;
        }
    }

    public static class Debug
    {
        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine(exception);
        }

        // The player's log: the standard error.
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public static class Resources
    {
        // Nothing is loaded from resources, so nothing is unloaded.
        public static void UnloadUnusedAssets()
        {
        }
    }

    public static class Random
    {
        static readonly System.Random sRandom = new System.Random();

        public static float value
        {
            // NextDouble stays below 1, so neither value nor Range reaches its top here; Unity's
            // can give 1 and max.
            get { return (float)sRandom.NextDouble(); }
        }

        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }
    }
}
