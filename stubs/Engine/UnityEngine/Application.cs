// Stand-in for UnityEngine.Debug, Application, SystemInfo, Screen, PlayerPrefs (a JSON file), AndroidJavaClass/Object (never reached off-device).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        // Log/LogWarning/LogError print to stderr only when verbose (env ENGINE_LOG=1 sets it); exceptions from game callbacks print unless logExceptions is false.
        internal static bool verbose = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ENGINE_LOG")) && Environment.GetEnvironmentVariable("ENGINE_LOG") != "0";
        internal static bool logExceptions = true;
        public static event Action<LogType, string> onLog;
        /// <summary>
        /// Always false here; in Unity it is true in the Editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }

        static void Write(LogType type, object message)
        {
            string s = message == null ? "Null" : message.ToString();
            if (onLog != null) onLog(type, s);
            if (verbose || (type == LogType.Exception && logExceptions)) Console.Error.WriteLine("[" + type + "] " + s);
        }
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        // A logged exception is kept in Player.exceptions, as one thrown by a game callback is.
        public static void LogException(Exception exception) { Player.exceptions.Add(exception); Write(LogType.Exception, exception); }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
    }

    public static class Application
    {
        /// <summary>
        /// Always LinuxPlayer here, whatever the host, where Unity reports the platform the player
        /// really runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        /// <summary>
        /// A fixed identifier here, where Unity returns the bundle identifier set in the player
        /// settings.
        /// </summary>
        public static string identifier { get { return "com.example.restaurant"; } }
        internal static string version { get { return "1.0.0"; } }
        /// <summary>
        /// Always true here; in the Unity Editor it is false outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Only stored: it starts at 0 here, where Unity starts it at -1.
        /// </summary>
        public static int targetFrameRate { get; set; }
        // URLs the game asked to open (nothing is opened).
        public static readonly List<string> openedUrls = new List<string>();
        public static void OpenURL(string url) { openedUrls.Add(url); Debug.Log("OpenURL: " + url); }
    }

    public static class SystemInfo
    {
        // Stable; env DEVICE_ID overrides it.
        public static string deviceUniqueIdentifier { get { return Environment.GetEnvironmentVariable("DEVICE_ID") ?? "standin-device-00000000000000000001"; } }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here and 1280 by 720 until changed; in Unity width and height are read-only and
        /// follow the real window.
        /// </summary>
        public static int width { get; set; }
        public static int height { get; set; }
        static Screen() { width = 1280; height = 720; }
    }

    // A key/value store kept in a JSON file: PlayerPrefs.path (default env PLAYERPREFS_FILE, else "PlayerPrefs.json" in the current directory).
    public static class PlayerPrefs
    {
        class Store { public Dictionary<string, int> ints = new Dictionary<string, int>(); public Dictionary<string, float> floats = new Dictionary<string, float>(); public Dictionary<string, string> strings = new Dictionary<string, string>(); }
        static Store store;
        static string m_Path;
        public static string path
        {
            get { return m_Path ?? Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? Path.Combine(Directory.GetCurrentDirectory(), "PlayerPrefs.json"); }
            set { m_Path = value; store = null; }
        }

        static Store S
        {
            get
            {
                if (store != null) return store;
                store = new Store();
                try
                {
                    if (File.Exists(path))
                        using (JsonDocument d = JsonDocument.Parse(File.ReadAllText(path)))
                        {
                            JsonElement e;
                            if (d.RootElement.TryGetProperty("ints", out e)) foreach (JsonProperty p in e.EnumerateObject()) store.ints[p.Name] = p.Value.GetInt32();
                            if (d.RootElement.TryGetProperty("floats", out e)) foreach (JsonProperty p in e.EnumerateObject()) store.floats[p.Name] = p.Value.GetSingle();
                            if (d.RootElement.TryGetProperty("strings", out e)) foreach (JsonProperty p in e.EnumerateObject()) store.strings[p.Name] = p.Value.GetString();
                        }
                }
                catch (Exception e) { Debug.LogError("PlayerPrefs: cannot read " + path + ": " + e.Message); }
                return store;
            }
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { int v; return S.ints.TryGetValue(key, out v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue) { string v; return S.strings.TryGetValue(key, out v) ? v : defaultValue; }

        // A key holds one type at a time, as in Unity.
        public static void SetInt(string key, int value) { Remove(key); S.ints[key] = value; Save(); }
        public static void SetString(string key, string value) { Remove(key); S.strings[key] = value ?? ""; Save(); }
        internal static void DeleteKey(string key) { Remove(key); Save(); }
        public static void DeleteAll() { store = new Store(); Save(); }
        static void Remove(string key) { S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key); }

        /// <summary>
        /// Every setter, DeleteKey and DeleteAll calls this, so each change rewrites the whole file
        /// at once; Unity keeps changes in memory until Save is called or the application quits.
        /// </summary>
        public static void Save()
        {
            try
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(path));
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
                File.WriteAllText(path, JsonSerializer.Serialize(new { ints = S.ints, floats = S.floats, strings = S.strings }, new JsonSerializerOptions { WriteIndented = true }));
            }
            catch (Exception e) { Debug.LogError("PlayerPrefs: cannot write " + path + ": " + e.Message); }
        }

        // Forgets the cache; the file is read again on next use.
        internal static void Reset() { store = null; }
    }

    // JNI stand-in. Util.GetAppVersion/GetBuildVersion call it on every platform, so the package-info chain answers
    // Application.version / identifier / versionCode 1; anything else gives a blank object, "", 0 or default.
    public class AndroidJavaObject : IDisposable
    {
        internal AndroidJavaObject(string className, params object[] args) { }
        static T Answer<T>(string member)
        {
            object v = null;
            if (typeof(T) == typeof(AndroidJavaObject)) v = new AndroidJavaObject(member);
            else if (typeof(T) == typeof(string)) v = member == "versionName" ? Application.version : member == "getPackageName" ? Application.identifier : "";
            else if (typeof(T) == typeof(int)) v = member == "versionCode" ? 1 : 0;
            return v is T ? (T)v : default(T);
        }
        public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName); }
        public T Get<T>(string fieldName) { return Answer<T>(fieldName); }
        public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName); }
        public void CallStatic(string methodName, params object[] args) { }
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
