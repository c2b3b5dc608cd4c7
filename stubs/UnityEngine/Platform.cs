// Stand-in for the Unity engine's device side: time, input, screen, application folders,
// PlayerPrefs kept in a file, the log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// These are plain fields that keep whatever value the host sets, unlike Unity's read-only
        /// values, which the engine updates each frame.
        /// </summary>
        public static float deltaTime, unscaledDeltaTime, time, unscaledTime;
        public static int frameCount => Engine.FrameCount;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None = 0, Escape = 27, Space = 32, Return = 13 }

    public struct Touch
    {
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    /// <summary>Set by the host: fingers, mouse, accelerometer and keys.</summary>
    public static class Input
    {
        static Touch[] fingers = new Touch[0];
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static bool mouseHeld, mouseUp;
        public static Vector3 mousePosition, acceleration = new Vector3(0, 0, -1);
        public static float scrollWheel;
        public static bool simulateMouseWithTouches = true;

        public static Touch[] touches => fingers.ToArray();
        public static int touchCount => fingers.Length;
        public static Touch GetTouch(int i) => fingers[i];
        /// <summary>
        /// Only button 0 is tracked here, so the right and middle buttons always read as not
        /// pressed, unlike in Unity.
        /// </summary>
        public static bool GetMouseButton(int b) => b == 0 && mouseHeld;
        public static bool GetMouseButtonUp(int b) => b == 0 && mouseUp;
        public static bool GetKeyDown(KeyCode k) => keysDown.Contains(k);
        /// <summary>
        /// Any other axis name gives 0 in this stub, whereas Unity reads the configured axis and
        /// throws for a name that is not set up.
        /// </summary>
        public static float GetAxis(string axis) => axis == "Mouse ScrollWheel" ? scrollWheel : 0f;

        /// <summary>Puts fingers down at these points, or moves the ones that are down (deltaPosition is the move).</summary>
        public static void SetTouches(params Vector2[] points)
        {
            var now = new Touch[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                bool had = i < fingers.Length && fingers[i].phase != TouchPhase.Ended;
                var delta = had ? points[i] - fingers[i].position : Vector2.zero;
                now[i] = new Touch { position = points[i], deltaPosition = delta,
                    phase = !had ? TouchPhase.Began : delta.magnitude > 0 ? TouchPhase.Moved : TouchPhase.Stationary };
            }
            mouseHeld = points.Length > 0;
            if (mouseHeld) mousePosition = points[0];
            fingers = now;
        }

        /// <summary>Lifts every finger: one frame of Ended, then none.</summary>
        public static void Release()
        {
            for (int i = 0; i < fingers.Length; i++) { fingers[i].phase = TouchPhase.Ended; fingers[i].deltaPosition = Vector2.zero; }
            mouseUp = mouseHeld;
            mouseHeld = false;
        }

        public static void PressKey(KeyCode k) => keysDown.Add(k);

        /// <summary>The state that lasts one frame goes; held fingers become stationary.</summary>
        internal static void EndFrame()
        {
            fingers = fingers.Where(t => t.phase != TouchPhase.Ended).Select(t => { t.deltaPosition = Vector2.zero; t.phase = TouchPhase.Stationary; return t; }).ToArray();
            keysDown.Clear();
            mouseUp = false;
            scrollWheel = 0;
        }

        internal static void Reset()
        {
            fingers = new Touch[0]; keysDown.Clear(); mouseHeld = mouseUp = false;
            scrollWheel = 0; acceleration = new Vector3(0, 0, -1); mousePosition = Vector3.zero;
        }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        public static int width = 1080, height = 1920, sleepTimeout = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
    }

    public static class SystemInfo
    {
        public static int systemMemorySize = 2048;
    }

    public static class Handheld
    {
        public static int vibrations;
        public static void Vibrate() { vibrations++; Debug.Log("Handheld.Vibrate"); }
    }

    public static class TouchScreenKeyboard { public static bool hideInput; }
    public static class AudioSettings { public static int outputSampleRate = 24000; }

    public enum SystemLanguage { Belarusian = 2, English = 10, French = 14, German = 15, Italian = 21, Portuguese = 28, Russian = 30, Spanish = 34, Ukrainian = 38, Unknown = 42 }
    public enum UserAuthorization { WebCam = 1, Microphone = 2 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static string data;
        /// <summary>APP_DATA, or a folder under the system's temp folder.</summary>
        public static string dataFolder
        {
            get => data ??= Environment.GetEnvironmentVariable("APP_DATA") is string s && s.Length > 0 ? s : Path.Combine(Path.GetTempPath(), "swapface-data");
            set { data = value; PlayerPrefs.Reload(); }
        }
        static string Dir(string sub) { var d = Path.Combine(dataFolder, sub); Directory.CreateDirectory(d); return d; }
        public static string temporaryCachePath => Dir("cache");
        public static string streamingAssetsPath => Dir("assets");
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool isPlaying = true;
        public static bool microphoneAllowed = true;
        public static string lastOpenedURL;

        public static bool HasUserAuthorization(UserAuthorization mode) => mode != UserAuthorization.Microphone || microphoneAllowed;
        public static void OpenURL(string url) { lastOpenedURL = url; Debug.Log("OpenURL: " + url); }
    }

    /// <summary>Kept in a file (prefs.txt) in the data folder; Save writes it.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath => Path.Combine(Application.dataFolder, "prefs.txt");
        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        int i = line.IndexOf('\t');
                        if (i > 0) values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
                    }
                return values;
            }
        }
        internal static void Reload() => values = null;
        public static int GetInt(string key, int def = 0) => Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : def;
        public static void SetInt(string key, int value) => Values[key] = value.ToString();
        public static string GetString(string key, string def = "") => Values.TryGetValue(key, out var v) ? v : def;
        public static void SetString(string key, string value) => Values[key] = value;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteAll() => Values.Clear();
        public static void Save()
        {
            Directory.CreateDirectory(Application.dataFolder);
            File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
        }
    }

    public static class Debug
    {
        /// <summary>Every line printed, for tests to read.</summary>
        public static readonly List<string> lines = new List<string>();
        static void Print(string s) { lock (lines) lines.Add(s); Console.WriteLine(s); }
        public static void Log(object message) => Print(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Print("Warning: " + message);
        public static void LogError(object message) => Print("Error: " + message);
        public static void LogException(Exception e) => Print("Exception: " + e);
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}
