// Stand-in for the Unity engine: Application, SystemInfo, PlayerPrefs, Debug, Resources, TextAsset, Handheld, Gizmos.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Gives application, device, preference, logging and resource services from fixed or settable
    /// values, with Reset methods restoring some defaults; messages go through EngineHost and
    /// preferences go to a JSON file.
    /// </summary>
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
    public enum SystemLanguage { Arabic = 1, Chinese = 6, Danish = 8, Dutch = 9, English = 10, French = 14, German = 15, Hebrew = 18, Italian = 21, Japanese = 22, Korean = 23, Norwegian = 25, Polish = 26, Portuguese = 27, Russian = 30, Spanish = 34, Swedish = 35, Turkish = 37, Unknown = 42 }
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        static string dataFolder;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static string bundleIdentifier { get { return identifier; } }
        public static string identifier { get; set; } = "";
        public static string version { get; set; } = "1.0";
        public static string unityVersion { get { return "5.6.0f3"; } }

        public static string persistentDataPath
        {
            get
            {
                if (dataFolder == null)
                {
                    // A new folder for each process under the temp path, so a later run does not
                    // find the data again, unlike Unity's fixed per-app folder.
                    dataFolder = Path.Combine(Path.GetTempPath(), "unity-player-" + Environment.ProcessId);
                    Directory.CreateDirectory(dataFolder);
                }
                return dataFolder;
            }
        }
        /// <summary>
        /// Unity keeps a separate cache folder; here it is the same folder.
        /// </summary>
        public static string temporaryCachePath { get { return persistentDataPath; } }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        /// <summary>
        /// These only print a line here: no browser opens, and Quit does not stop the program,
        /// unlike Unity in a player.
        /// </summary>
        public static void OpenURL(string url) { EngineHost.Print("[url] open " + url); }
        public static void Quit() { EngineHost.Print("[app] quit"); }

        public static int loadedLevel { get { return SceneLoader.loadedIndex; } }
        public static string loadedLevelName { get { return SceneLoader.loadedName; } }
        public static int levelCount { get { return EngineHost.BuildList.Count; } }
        public static bool isLoadingLevel { get { return SceneLoader.loading != null; } }
        public static void LoadLevel(int index) { SceneLoader.Load(index); }
        public static void LoadLevel(string name) { SceneLoader.Load(SceneLoader.IndexOf(name)); }
        public static AsyncOperation LoadLevelAsync(int index) { return SceneLoader.LoadAsync(index); }
        public static AsyncOperation LoadLevelAsync(string name) { return SceneLoader.LoadAsync(SceneLoader.IndexOf(name)); }
        public static bool CanStreamedLevelBeLoaded(string name) { return EngineHost.BuildList.Contains(name); }

        internal static void Reset()
        {
            platform = RuntimePlatform.Android;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            targetFrameRate = -1;
            systemLanguage = SystemLanguage.English;
        }
    }

    public static class SystemInfo
    {
        public static int systemMemorySize { get; set; } = 2048;
        public static string deviceModel { get; set; } = "Stand-in Tablet";
        public static string deviceName { get; set; } = "Stand-in";
        public static string operatingSystem { get; set; } = "Android OS 9 / API-28";
        public static string deviceUniqueIdentifier { get; set; } = "0123456789abcdef";
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static int graphicsMemorySize { get { return 512; } }
        internal static void Reset() { systemMemorySize = 2048; deviceModel = "Stand-in Tablet"; operatingSystem = "Android OS 9 / API-28"; }
    }

    public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, Inversed = 1, Small = 2, InversedSmall = 3 }

    public static class Handheld
    {
        public static void StartActivityIndicator() { EngineHost.Print("[device] activity indicator on"); }
        public static void StopActivityIndicator() { EngineHost.Print("[device] activity indicator off"); }
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { activityIndicatorStyle = style; }
        public static AndroidActivityIndicatorStyle activityIndicatorStyle { get; private set; }
        /// <summary>
        /// Prints a line instead of vibrating the device.
        /// </summary>
        public static void Vibrate() { EngineHost.Print("[device] vibrate"); }
    }

    // Kept in a file under persistentDataPath; Save writes it.
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }
        static Store store;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Store Values
        {
            get
            {
                if (store == null)
                    store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
                return store;
            }
        }

        internal static void Reset()
        {
            store = new Store();
            if (File.Exists(FilePath)) File.Delete(FilePath);
        }

        public static void SetInt(string key, int value) { DeleteKey(key); Values.ints[key] = value; }
        public static void SetFloat(string key, float value) { DeleteKey(key); Values.floats[key] = value; }
        public static void SetString(string key, string value) { DeleteKey(key); Values.strings[key] = value ?? ""; }
        public static int GetInt(string key, int defaultValue = 0) { return Values.ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Values.floats.TryGetValue(key, out float v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.strings.TryGetValue(key, out string v) ? v : defaultValue; }
        public static bool HasKey(string key) { return Values.ints.ContainsKey(key) || Values.floats.ContainsKey(key) || Values.strings.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.ints.Remove(key); Values.floats.Remove(key); Values.strings.Remove(key); }
        public static void DeleteAll() { store = new Store(); }
        /// <summary>
        /// Unity also writes preferences when the application quits; here only this call writes the
        /// file.
        /// </summary>
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }
        static void Write(string kind, object message)
        {
            string line = kind + (message == null ? "Null" : message.ToString());
            EngineHost.Logs.Add(line);
            if (EngineHost.EchoLogs) EngineHost.Output?.WriteLine("[log] " + line);
        }
        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
        public static void Break() { }
    }

    // Editor-only drawing: it draws nothing in a player.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawIcon(Vector3 center, string name) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(string name, byte[] bytes) { this.name = name; data = bytes; }
        public string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return System.Text.Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    // The files in the game's Resources folder (copied beside the program), and assets registered under a path.
    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        static readonly Dictionary<string, TextAsset> loadedText = new Dictionary<string, TextAsset>();

        internal static void Reset() { registered.Clear(); loadedText.Clear(); }
        internal static void Register(string path, Object asset)
        {
            registered[path] = asset;
            if (asset is GameObject || asset is Component) EngineHost.MakeAsset(asset);
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            if (registered.TryGetValue(path, out Object asset) && asset)
            {
                if (type.IsInstanceOfType(asset)) return asset;
                if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            }
            // Apart from registered assets, only a TextAsset read from a file can come back here,
            // where Unity's Resources also give textures, prefabs and other assets.
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            if (loadedText.TryGetValue(path, out TextAsset cached)) return cached;
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(folder)
                ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault(f => !f.EndsWith(".meta"))
                : null;
            if (file == null) return null;
            var text = new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
            loadedText[path] = text;
            return text;
        }
        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The request is finished before it is returned here; Unity's request usually
            // completes on a later frame.
            var request = new ResourceRequest { asset = Load(path, type) };
            request.Finish();
            return request;
        }
        public static AsyncOperation UnloadUnusedAssets()
        {
            loadedText.Clear();
            var op = new AsyncOperation();
            op.Finish();
            return op;
        }
        /// <summary>
        /// Does nothing here, where Unity frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object asset) { }
    }
}
