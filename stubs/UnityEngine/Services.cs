// Stand-in for Unity's player services (UnityEngine: Debug, Application, Screen, Input, PlayerPrefs, Resources,
// JsonUtility, GUI, AndroidJava*), written for this project's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum StackTraceLogType { None, ScriptOnly, Full }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum KeyCode { None = 0, Escape = 27 }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
    }
    public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

    public static class Debug
    {
        /// <summary>
        /// This is always false here, as in a release build.
        /// </summary>
        public static bool isDebugBuild => false;
        public static void Log(object message) => Write("", message);
        /// <summary>
        /// The context object is ignored. Every message goes to standard output with a prefix for
        /// its kind ("Warning: ", "Error: ", "Exception: "), not to the Unity console or player
        /// log.
        /// </summary>
        public static void Log(object message, Object context) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => Write("Error: ", message);
        public static void LogException(Exception exception) => Write("Exception: ", exception);
        public static void LogException(Exception exception, Object context) => Write("Exception: ", exception);
        static void Write(string kind, object message) => Console.Out.WriteLine(kind + (message ?? "Null"));
    }

    public static class Application
    {
        static string dataPath;
        /// <summary>
        /// Unlike Unity's read-only property, this one can be set. The path comes from the
        /// UNITY_PERSISTENT_DATA_PATH environment variable, or else from a folder under the system
        /// temp path, and the folder is created on first use.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                    persistentDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") is string e && e.Length > 0
                        ? e : Path.Combine(Path.GetTempPath(), "unity-persistent-data");
                return dataPath;
            }
            set { dataPath = Path.GetFullPath(value); Directory.CreateDirectory(dataPath); }
        }
        /// <summary>
        /// These are fixed values here, while Unity reads them from the player settings.
        /// </summary>
        public static string identifier => "local.farm.game";
        public static string version => "1.0";
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo c = CultureInfo.CurrentUICulture;
                if (c.Name.StartsWith("zh")) return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK")
                    ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                string n = c.TwoLetterISOLanguageName == "iv" ? "English" : new CultureInfo(c.TwoLetterISOLanguageName).EnglishName;
                return Enum.TryParse(n, out SystemLanguage l) ? l : SystemLanguage.Unknown;
            }
        }
        public static NetworkReachability internetReachability =>
            NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        public static void OpenURL(string url) => Debug.Log("[Application] OpenURL " + url);
        public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType) { }
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            delegateMethod("", false, "no advertising identifier on this platform");
            return true;
        }
        /// <summary>
        /// This only sends OnApplicationQuit and flushes PlayerPrefs. The process keeps running,
        /// unlike Unity, where Quit ends the player.
        /// </summary>
        public static void Quit()
        {
            Engine.SendToAll("OnApplicationQuit");
            PlayerPrefs.Flush();
        }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool fullScreen { get; set; } = true;
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        /// <summary>
        /// Width and height change at once, inside the call. Unity applies a new resolution only
        /// when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width; Screen.height = height; fullScreen = fullscreen;
        }
    }

    public static class Input
    {
        /// <summary>
        /// There is no input device here: the mouse position is always zero and every key and
        /// button query gives false.
        /// </summary>
        public static Vector3 mousePosition => Vector3.zero;
        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
    }

    // Persisted as JSON ({"key": ["i"|"f"|"s", "value"]}) in persistentDataPath/PlayerPrefs.json.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string folder;
        static bool dirty;
        static string FileIn(string dir) => Path.Combine(dir, "PlayerPrefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                string dir = Application.persistentDataPath;
                if (values != null && folder == dir) return values;
                Flush();
                folder = dir;
                values = new Dictionary<string, object>();
                if (File.Exists(FileIn(dir)))
                    foreach (var p in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FileIn(dir))))
                        values[p.Key] = p.Value[0] == "i" ? int.Parse(p.Value[1], CultureInfo.InvariantCulture)
                            : p.Value[0] == "f" ? float.Parse(p.Value[1], CultureInfo.InvariantCulture) : (object)p.Value[1];
                return values;
            }
        }

        internal static void Flush()
        {
            if (!dirty || values == null) return;
            dirty = false;
            var d = values.ToDictionary(p => p.Key, p => new[]
            {
                p.Value is int ? "i" : p.Value is float ? "f" : "s", Convert.ToString(p.Value, CultureInfo.InvariantCulture)
            });
            Directory.CreateDirectory(folder);
            File.WriteAllText(FileIn(folder), JsonSerializer.Serialize(d));
        }
        internal static void Reload() { values = null; }

        static T Get<T>(string key, T def) => Values.TryGetValue(key, out object v) && v is T t ? t : def;
        static void Set(string key, object v) { Values[key] = v; dirty = true; }
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static void Save() { _ = Values; Flush(); }
    }

    // TextAssets are read from the folder "Resources" beside the running assembly; prefabs named in SceneTable.Prefabs
    // are built from it; anything else comes back as a blank placeholder.
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();
        static readonly string[] textExt = { ".json", ".txt", ".bytes", "" }, imageExt = { ".png", ".jpg", ".jpeg" };

        internal static void Reset() => loaded.Clear();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));
        /// <summary>
        /// Unity gives null when nothing is at the path. Here a missing asset comes back as a blank
        /// placeholder instead (a Texture2D when a plain Object is asked for). Results are cached
        /// per path and type.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            if (loaded.TryGetValue((path, type), out Object o) && o != null) return o;
            o = Find(path, type);
            if (o != null) { o.name = Path.GetFileName(path); loaded[(path, type)] = o; }
            return o;
        }

        static Object Find(string path, Type type)
        {
            string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (type == typeof(Object) || type == typeof(TextAsset))
                foreach (string e in textExt)
                    if (File.Exists(basePath + e)) return new TextAsset(File.ReadAllBytes(basePath + e));
            if (type == typeof(TextAsset)) return null;
            if (type == typeof(Object) || typeof(Texture).IsAssignableFrom(type) || type == typeof(Sprite))
                foreach (string e in imageExt)
                    if (File.Exists(basePath + e))
                    {
                        var t = Texture2D.FromImage(File.ReadAllBytes(basePath + e));
                        return type == typeof(Sprite) ? Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f)) : t;
                    }
            SceneTable.Prefabs.TryGetValue(path, out string[] classes);
            if (type == typeof(GameObject) || classes != null && type == typeof(Object))
                return Placeholders.Build(Path.GetFileName(path), classes ?? new string[0], true);
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject g = Placeholders.Build(Path.GetFileName(path), classes ?? new string[0], true);
                return g.GetComponent(type);
            }
            return Placeholders.Asset(type == typeof(Object) ? typeof(Texture2D) : type, path);
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        /// <summary>
        /// This loads at once, inside the call, so the request already holds its result when
        /// returned.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest { result = Load(path, type) };

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var k in loaded.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToList()) loaded.Remove(k);
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var d = new Dictionary<string, object>();
            foreach (var f in SerializedFields.Fields(obj.GetType())) d[f.Name] = f.GetValue(obj);
            return JsonSerializer.Serialize(d, new JsonSerializerOptions { WriteIndented = prettyPrint, IncludeFields = true });
        }
    }

    public class GUIStyleState { public Color textColor; }
    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }
    public static class GUI
    {
        /// <summary>
        /// This draws nothing.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) => Blank<T>();
        public void Call(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) => Blank<T>();
        public T Get<T>(string fieldName) => Blank<T>();
        public T GetStatic<T>(string fieldName) => Blank<T>();
        public void Dispose() { }
        // No Java here: objects come back as blank objects, everything else as default.
        static T Blank<T>() => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("") : default;
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
