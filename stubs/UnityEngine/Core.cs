// Stand-in for UnityEngine Time, Debug, Random, Application, Screen, QualitySettings, SystemInfo, PlayerPrefs and Input.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            deltaTime = step;
            time += deltaTime;
            // Moves only with frames here, by the step given; in Unity realtimeSinceStartup
            // follows the wall clock, even while the game is paused.
            realtimeSinceStartup += step;
        }

        internal static void Reset()
        {
            time = deltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
    }

    public static class Random
    {
        private static System.Random _random = new System.Random();

        /// <summary>Integer range: max exclusive.</summary>
        public static int Range(int min, int max) { return max <= min ? min : _random.Next(min, max); }

        /// <summary>A reset run draws the same numbers every time, so a run can be repeated.</summary>
        internal static void Reset() { _random = new System.Random(0); }
    }

    public static class Application
    {
        private static string _persistentDataPath;
        private static bool _cancelQuit;

        /// <summary>
        /// Fixed here; Unity returns the version set in the Player Settings.
        /// </summary>
        public static string version => "1.0";

        /// <summary>From UNITY_PERSISTENT_DATA_PATH, else ./PersistentData; the setter is a stand-in addition for tests.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = _persistentDataPath ?? Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
                Directory.CreateDirectory(path);
                return path;
            }
            set
            {
                _persistentDataPath = value;
                PlayerPrefs.Reset();
            }
        }

        public static string temporaryCachePath
        {
            get
            {
                string path = Path.Combine(Path.GetTempPath(), "UnityCache");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>Stand-in addition: true once Application.Quit went through uncancelled.</summary>
        public static bool HasQuit { get; private set; }

        /// <summary>Stand-in addition: the URLs OpenURL was asked to open, in order.</summary>
        public static List<string> OpenedUrls { get; } = new List<string>();

        /// <summary>
        /// Only recorded here; Unity opens the address in the browser or in the app that handles
        /// it.
        /// </summary>
        public static void OpenURL(string url) { OpenedUrls.Add(url); }

        /// <summary>Sends OnApplicationQuit; the quit happens unless a script calls CancelQuit.</summary>
        public static void Quit()
        {
            _cancelQuit = false;
            FrameRunner.Send("OnApplicationQuit", false);
            if (!_cancelQuit) HasQuit = true;
        }

        public static void CancelQuit() { _cancelQuit = true; }

        internal static void Reset()
        {
            HasQuit = false;
            OpenedUrls.Clear();
        }
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static Resolution currentResolution => new Resolution { width = width, height = height };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // Applied at once here; in Unity the switch happens when the current frame ends, so
            // width and height keep the old size until then.
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        /// <summary>
        /// Starts at 2 here; Unity starts at the level chosen in the project's Quality settings.
        /// </summary>
        private static int _level = 2;

        public static int GetQualityLevel() { return _level; }
        public static void SetQualityLevel(int index) { _level = index; }
    }

    public static class SystemInfo
    {
        public static string operatingSystem => Environment.OSVersion.ToString();
    }

    /// <summary>Kept in memory; Save writes &lt;persistentDataPath&gt;/PlayerPrefs.json, read back lazily.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, object>();
                }
                return _values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) ? Convert.ToInt32(v) : defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values)); }

        internal static void Reset() { _values = null; }
    }

    public enum KeyCode
    {
        Tab = 9,
        RightShift = 303,
        LeftShift = 304
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>(), _heldBefore = new HashSet<KeyCode>();

        /// <summary>Stand-in addition: the host holds a key down from the next frame on, or lets it go.</summary>
        public static void SetKey(KeyCode key, bool held)
        {
            if (held) _held.Add(key);
            else _held.Remove(key);
        }

        public static bool GetKey(KeyCode key) { return _held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return _held.Contains(key) && !_heldBefore.Contains(key); }

        internal static void EndFrame()
        {
            _heldBefore.Clear();
            _heldBefore.UnionWith(_held);
        }

        internal static void Reset()
        {
            _held.Clear();
            _heldBefore.Clear();
        }
    }
}
