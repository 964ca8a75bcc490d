// Stand-in for the Unity engine (outside code): Application, Screen, SystemInfo, QualitySettings and
// PlayerPrefs. Paths lie under the folders that the host gives Engine.Configure; PlayerPrefs are kept
// in a JSON file there.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum ApplicationInstallMode { Unknown = 0, Store = 1, DeveloperBuild = 2, Adhoc = 3, Enterprise = 4, Editor = 5 }

    public enum UserAuthorization { WebCam = 1, Microphone = 2 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        /// <summary>Stand-in setting: the platform the client believes it runs on (the host is an Android app).</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        /// <summary>
        /// isEditor, isPlaying, installMode and genuine are fixed here. In Unity they reflect the
        /// running build.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static string version { get; set; } = "1.0.0";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static ApplicationInstallMode installMode { get { return ApplicationInstallMode.DeveloperBuild; } }
        public static bool genuine { get { return true; } }

        public static string persistentDataPath { get { return Path.Combine(Engine.DataFolder ?? Path.GetTempPath(), "persistent"); } }
        public static string temporaryCachePath { get { return Path.Combine(Engine.DataFolder ?? Path.GetTempPath(), "cache"); } }
        public static string streamingAssetsPath { get { return Engine.StreamingAssetsFolder; } }

        /// <summary>URLs the code asked the device to open (a stand-in record; nothing is opened).</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
        }

        /// <summary>
        /// Unity's Quit ends the player. This one only raises OnApplicationQuit through Engine and
        /// saves the prefs.
        /// </summary>
        public static void Quit()
        {
            Engine.ApplicationEvent("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            return new AsyncOperation();
        }

        /// <summary>
        /// Always false, and RequestUserAuthorization prompts no one, so code that needs the camera
        /// or microphone always sees it refused.
        /// </summary>
        public static bool HasUserAuthorization(UserAuthorization mode)
        {
            return false;
        }

        internal static void RaiseLog(string message, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(message, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(message, stackTrace, type);
        }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return "Android OS 13 / API-33 (stand-in)"; } }
        public static string deviceModel { get { return "Stand-in device"; } }
        public static string deviceName { get { return "stand-in"; } }
        public static string deviceUniqueIdentifier { get { return "stand-in-device-id"; } }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values = new Dictionary<string, object>();

        private static string FilePath
        {
            get { return Engine.DataFolder == null ? null : Path.Combine(Engine.DataFolder, "playerprefs.json"); }
        }

        internal static void Load()
        {
            _values = new Dictionary<string, object>();
            var path = FilePath;
            if (path == null || !File.Exists(path)) return;
            var stored = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path));
            // Json.NET reads JSON numbers as long and double, so they are narrowed back to int and
            // float. Without this, GetInt and GetFloat would miss every loaded number and return
            // the default.
            foreach (var pair in stored)
                _values[pair.Key] = pair.Value is long l ? (object)(int)l : pair.Value is double d ? (object)(float)d : pair.Value;
        }

        public static void Save()
        {
            var path = FilePath;
            // With no data folder, prefs live in memory only and are lost, unlike Unity, which
            // always persists them.
            if (path == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(_values, Formatting.Indented));
        }

        public static bool HasKey(string key) { return _values.ContainsKey(key); }
        public static void DeleteKey(string key) { _values.Remove(key); }
        public static void DeleteAll() { _values.Clear(); }

        public static void SetInt(string key, int value) { _values[key] = value; }
        public static void SetFloat(string key, float value) { _values[key] = value; }
        public static void SetString(string key, string value) { _values[key] = value; }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return _values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return _values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return _values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
    }
}
