// Stand-in for the Unity engine: Time, Input, Screen, Application, Debug, PlayerPrefs and Resources.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD, unscaledTimeD;

        public static float time { get { return (float)timeD; } }
        public static float unscaledTime { get { return (float)unscaledTimeD; } }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            unscaledTimeD += dt;
            timeD += (double)dt * timeScale;
            frameCount++;
        }

        internal static void ResetState()
        {
            timeD = unscaledTimeD = 0;
            deltaTime = unscaledDeltaTime = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public static class Input
    {
        static readonly bool[] held = new bool[3];
        static readonly bool[] down = new bool[3], up = new bool[3];
        static readonly bool[] pendingDown = new bool[3], pendingUp = new bool[3];
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), pendingKeys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }
        public static bool GetMouseButton(int button) { return held[button]; }
        public static bool GetMouseButtonDown(int button) { return down[button]; }
        public static bool GetMouseButtonUp(int button) { return up[button]; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        internal static void SetButton(int button, bool value)
        {
            if (held[button] == value) return;
            held[button] = value;
            if (value) pendingDown[button] = true; else pendingUp[button] = true;
        }
        internal static void PressKey(KeyCode key) { pendingKeys.Add(key); }

        internal static void BeginFrame()
        {
            for (int i = 0; i < 3; i++)
            {
                down[i] = pendingDown[i]; up[i] = pendingUp[i];
                pendingDown[i] = pendingUp[i] = false;
            }
            keysDown.Clear();
            keysDown.UnionWith(pendingKeys);
            pendingKeys.Clear();
        }

        internal static void EndFrame()
        {
            for (int i = 0; i < 3; i++) down[i] = up[i] = false;
            keysDown.Clear();
        }

        internal static void ResetState()
        {
            for (int i = 0; i < 3; i++) held[i] = down[i] = up[i] = pendingDown[i] = pendingUp[i] = false;
            keysDown.Clear();
            pendingKeys.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Stays at 1080 by 1920 unless the host sets it, whereas in Unity width and height are
        /// read-only and report the real screen.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public enum RuntimePlatform
    {
        Android = 11
    }

    public static class Application
    {
        /// <summary>
        /// Always Android and version "1.0" here, whereas Unity reports the running platform and
        /// the build's own version.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string version { get { return "1.0"; } }
        public static bool quitRequested;

        /// <summary>
        /// Only prints the address, whereas Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
        /// <summary>
        /// Only sets a flag for the host to read. Unlike Unity, the player keeps running and no
        /// OnApplicationQuit is sent.
        /// </summary>
        public static void Quit() { quitRequested = true; }
    }

    public static class Debug
    {
        /// <summary>
        /// Always true here, whereas in Unity it is false in release builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine(message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
    }

    // Kept in a text file, one key a line: escaped key, tab, type (i, f, s), tab, escaped value.
    public static class PlayerPrefs
    {
        static string _path = "player.prefs";
        static Dictionary<string, object> values;

        public static string path
        {
            get { return _path; }
            set { _path = value; Reload(); }
        }

        static Dictionary<string, object> Values { get { if (values == null) Reload(); return values; } }

        internal static void Reload()
        {
            values = new Dictionary<string, object>();
            if (!File.Exists(_path)) return;
            foreach (string line in File.ReadAllLines(_path))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3) continue;
                string key = Unescape(parts[0]), v = Unescape(parts[2]);
                switch (parts[1])
                {
                    case "i": values[key] = int.Parse(v, CultureInfo.InvariantCulture); break;
                    case "f": values[key] = float.Parse(v, CultureInfo.InvariantCulture); break;
                    default: values[key] = v; break;
                }
            }
        }

        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in Values)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(Escape(kv.Key)).Append('\t').Append(type).Append('\t').Append(Escape(v)).Append('\n');
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(_path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(_path, sb.ToString());
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        static void Set(string key, object value)
        {
            if (Values.TryGetValue(key, out object old) && old.Equals(value)) return;
            Values[key] = value;
            // Every change is written to the file at once, whereas Unity keeps changes in memory
            // until Save or a normal quit.
            Save();
        }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Func<GameObject>> builders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static void Register(string path, Func<GameObject> prefabBuilder) { builders[path] = prefabBuilder; assets.Remove(path); }
        public static void Register(string path, Object asset) { assets[path] = asset; builders.Remove(path); }

        internal static void Clear() { builders.Clear(); assets.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!assets.TryGetValue(path, out Object asset) && builders.TryGetValue(path, out Func<GameObject> builder))
            {
                // The prefab asset: built outside the scene, its scripts never run; Instantiate builds fresh copies.
                GameObject prefab;
                Engine.building++;
                try { prefab = builder(); }
                finally { Engine.building--; }
                prefab.prefabBuilder = builder;
                prefab.name = path.Substring(path.LastIndexOf('/') + 1);
                assets[path] = prefab;
                asset = prefab;
            }
            if (asset == null && systemTypeInstance == typeof(Sprite))
            {
                // An unregistered path loaded as a Sprite gives a new empty Sprite named after the
                // path, whereas Unity returns null.
                asset = new Sprite { name = path };
                assets[path] = asset;
            }
            return asset != null && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }
    }
}
