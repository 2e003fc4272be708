// Stand-in for the Unity engine: Application (scenes, paths, platform), AsyncOperation, PlayerPrefs, SystemInfo, Screen, Android bridge.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        internal static string _loadedLevelName = "";

        public static string loadedLevelName { get { return _loadedLevelName; } }
        /// <summary>Loads at the start of the next frame.</summary>
        public static void LoadLevel(string name) { EngineDriver.QueueLoad(name, false); }
        public static void LoadLevelAdditive(string name) { EngineDriver.QueueLoad(name, true); }
        /// <summary>The load happens at the next frame; the operation is done after it.</summary>
        public static AsyncOperation LoadLevelAsync(string name)
        {
            AsyncOperation op = new AsyncOperation();
            EngineDriver.QueueLoad(name, false, op);
            return op;
        }

        /// <summary>The setting GAME_DATA_DIR, else ~/.match3-game-data (created).</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".match3-game-data");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        /// <summary>
        /// Unity points dataPath at the game's own installed data folder, but this stub puts it
        /// under persistentDataPath, so both paths share one root.
        /// </summary>
        public static string dataPath { get { return persistentDataPath + "/Data"; } }
        /// <summary>The setting GAME_PLATFORM (a RuntimePlatform name), else Android.</summary>
        public static RuntimePlatform platform
        {
            get
            {
                RuntimePlatform p;
                string s = Environment.GetEnvironmentVariable("GAME_PLATFORM");
                return !string.IsNullOrEmpty(s) && Enum.TryParse(s, true, out p) ? p : RuntimePlatform.Android;
            }
        }
        /// <summary>
        /// This is always true here, while Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// This is always local-network reachability here, while Unity reports the device's current
        /// connection, including NotReachable when offline.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; }
        /// <summary>
        /// This only sets a flag here, while Unity's Quit shuts the player down and is ignored in
        /// the editor.
        /// </summary>
        public static void Quit() { EngineDriver.QuitRequested = true; }
        /// <summary>Writes an empty file (nothing is rendered).</summary>
        public static void CaptureScreenshot(string filename)
        {
            string path = Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename);
            File.WriteAllBytes(path, new byte[0]);
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool _done, _additive;
        public bool isDone { get { return _done; } }
        /// <summary>
        /// This is only ever 0 or 1 here, while Unity's progress passes through values in between
        /// as the load runs.
        /// </summary>
        public float progress { get { return _done ? 1f : 0f; } }
    }

    /// <summary>In memory; written to playerprefs.txt in the data folder on Save and after each Set
    /// (lines "key TAB type TAB value", escaped); read on first use.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }
        internal static void Unload() { _values = null; }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values != null) return _values;
                _values = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return _values;
                foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
                {
                    string[] p = line.Split('\t');
                    if (p.Length != 3) continue;
                    string key = Unescape(p[0]), v = Unescape(p[2]);
                    if (p[1] == "int") _values[key] = int.Parse(v, CultureInfo.InvariantCulture);
                    else _values[key] = v;
                }
                return _values;
            }
        }
        private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        private static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 >= s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var kv in Values)
            {
                string type = kv.Value is int ? "int" : "string";
                string v = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(Escape(kv.Key)).Append('\t').Append(type).Append('\t').Append(Escape(v)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
        }
        private static void Set(string key, object value) { Values[key] = value; Save(); }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key, int defaultValue = 0) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
    }

    public class PlayerPrefsException : Exception
    {
        public PlayerPrefsException(string error) : base(error) { }
    }

    public static class SystemInfo
    {
        /// <summary>A GUID kept in device-id.txt in the data folder: stable per folder.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "device-id.txt");
                if (File.Exists(path))
                {
                    string id = File.ReadAllText(path).Trim();
                    if (id.Length > 0) return id;
                }
                string created = Guid.NewGuid().ToString("N");
                File.WriteAllText(path, created);
                return created;
            }
        }
        /// <summary>
        /// This name is fixed here, while Unity gives the name set on the device.
        /// </summary>
        public static string deviceName { get { return "host"; } }
    }

    public struct Resolution
    {
        public int width, height;
    }

    /// <summary>A fixed 640 x 1136 portrait screen.</summary>
    public static class Screen
    {
        public static int width { get { return 640; } }
        public static int height { get { return 1136; } }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
    }

    /// <summary>No Java here: calls log a line, do nothing and return default values; GetStatic of an object gives
    /// a blank object so chained calls go on. Nothing ever calls back.</summary>
    public class AndroidJavaObject : IDisposable
    {
        private readonly string _className;
        public AndroidJavaObject(string className, params object[] args) { _className = className; }
        public void Call(string methodName, params object[] args) { Debug.Log("java " + _className + "." + methodName + "(" + string.Join(", ", args) + ")"); }
        public void CallStatic(string methodName, params object[] args) { Call(methodName, args); }
        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(fieldName);
            return default(T);
        }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
