// Stand-in for the Unity engine: not Unity's code, written from what src/ calls. The device's state, which
// the host sets (input, gyro, XR), time from the frames, prefs in memory, scene loading and the log.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
    }

    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
    }

    public class Gyroscope
    {
        public bool enabled;
        public Quaternion attitude = Quaternion.identity;
    }

    /// <summary>
    /// The host sets what the device reports: a phone held upright with a gyroscope at the start.
    /// </summary>
    public static class Input
    {
        public static DeviceOrientation deviceOrientation = DeviceOrientation.Portrait;
        public static Touch[] touches = new Touch[0];
        public static readonly HashSet<string> buttons = new HashSet<string>();
        public static Gyroscope gyro = new Gyroscope();

        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];

        /// <summary>
        /// Any name not in the set gives false here, unlike Unity, which throws an
        /// ArgumentException for a button that is not set up in its input manager.
        /// </summary>
        public static bool GetButton(string buttonName) => buttons.Contains(buttonName);
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static bool autorotateToPortrait, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft, autorotateToLandscapeRight;
        public static ScreenOrientation orientation;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class SystemInfo
    {
        public static bool supportsGyroscope = true;
    }

    public static class Application
    {
        public static string identifier = "com.example.player360";
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "player360-data");
        public static string streamingAssetsPath = "StreamingAssets";
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// The prefs are kept in memory only and are lost when the process ends, unlike Unity,
        /// which saves them to disk.
        /// </summary>
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

        public static bool HasKey(string key) => prefs.ContainsKey(key);
        public static void DeleteKey(string key) => prefs.Remove(key);
        public static void DeleteAll() => prefs.Clear();
        public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => prefs[key] = value;
        public static void SetFloat(string key, float value) => prefs[key] = value;
        public static void SetString(string key, string value) => prefs[key] = value;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Console.WriteLine(format, args);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public class TooltipAttribute : Attribute
    {
        /// <summary>
        /// The tooltip text is ignored here, unlike Unity, whose attribute keeps it in a tooltip
        /// field.
        /// </summary>
        public TooltipAttribute(string tooltip) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The load happens at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => EngineLoop.pendingScene = sceneBuildIndex;
    }
}

namespace UnityEngine.XR
{
    public static class XRSettings
    {
        static string pendingDevice;
        public static bool enabled;
        public static string loadedDeviceName { get; private set; } = "";

        /// <summary>The device is loaded, or unloaded for "", at the next frame.</summary>
        public static void LoadDeviceByName(string deviceName) => pendingDevice = deviceName;

        internal static void Apply()
        {
            if (pendingDevice != null)
                loadedDeviceName = pendingDevice;
            pendingDevice = null;
        }

        internal static void Reset()
        {
            pendingDevice = null;
            loadedDeviceName = "";
            enabled = false;
        }
    }

    public static class XRDevice
    {
        public static bool isPresent => XRSettings.loadedDeviceName != "" && XRSettings.enabled;
    }
}
