// Stand-in for the Unity engine's input, cursor, saved preferences, JSON, resources and application
// services. Input is fed by the host part; PlayerPrefs persist to a file under
// Application.persistentDataPath. Written for this project.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40,
        RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> sHeld = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> sDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> sReleaseAfterFrame = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> sAxes = new Dictionary<string, float>();

        public static bool GetKey(KeyCode k) { return sHeld.Contains(k); }
        public static bool GetKeyDown(KeyCode k) { return sDown.Contains(k); }
        public static bool anyKey { get { return sHeld.Count > 0; } }
        /// <summary>
        /// An axis name that was not set this frame reads 0 here, whereas Unity throws an
        /// ArgumentException for a name not set up in its Input Manager.
        /// </summary>
        public static float GetAxis(string name) { float v; return sAxes.TryGetValue(name, out v) ? v : 0f; }

        // Host part: feeding the input for the next frame.
        public static void Hold(KeyCode k) { if (sHeld.Add(k)) sDown.Add(k); }
        public static void Release(KeyCode k) { sHeld.Remove(k); }
        /// <summary>Down and held for the next frame only.</summary>
        public static void Press(KeyCode k) { Hold(k); sReleaseAfterFrame.Add(k); }
        /// <summary>An axis value ("Mouse X", "Mouse Y", "Mouse ScrollWheel") for the next frame only.</summary>
        public static void SetAxis(string name, float value) { sAxes[name] = value; }

        internal static void EndFrame()
        {
            sDown.Clear();
            foreach (KeyCode k in sReleaseAfterFrame) sHeld.Remove(k);
            sReleaseAfterFrame.Clear();
            sAxes.Clear();
        }

        internal static void Reset() { sHeld.Clear(); sDown.Clear(); sReleaseAfterFrame.Clear(); sAxes.Clear(); }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState = CursorLockMode.None;
    }

    public static class Application
    {
        static string sDataPath;
        /// <summary>Set by GAME_DATA_DIR, or by the host; defaults to a folder under the user's data.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (sDataPath == null)
                {
                    sDataPath = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                    if (string.IsNullOrEmpty(sDataPath))
                        sDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "skijump-game");
                }
                Directory.CreateDirectory(sDataPath);
                return sDataPath;
            }
            set { sDataPath = value; PlayerPrefs.Reset(); }
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> sValues;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (sValues == null)
                {
                    sValues = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return sValues;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static string GetString(string key, string def = "") { string v; return Values.TryGetValue(key, out v) ? v : def; }
        /// <summary>
        /// Every set and delete writes the file at once, unlike Unity, which keeps changes in
        /// memory until Save or a normal quit.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        /// <summary>
        /// Ints are kept as their decimal text, so GetString on an int key returns those digits and
        /// GetInt parses any numeric string key, where Unity keeps the two types apart.
        /// </summary>
        public static int GetInt(string key, int def = 0) { int v; return int.TryParse(GetString(key), out v) ? v : def; }
        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
        internal static void Reset() { sValues = null; }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// IncludeFields adds public fields, but System.Text.Json also writes public properties and
        /// skips private fields marked [SerializeField], the reverse of Unity's JsonUtility on both
        /// counts.
        /// </summary>
        static readonly JsonSerializerOptions sOptions = new JsonSerializerOptions { IncludeFields = true };
        public static string ToJson(object o) { return JsonSerializer.Serialize(o, o.GetType(), sOptions); }
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, sOptions); }
    }

    public class TextAsset : Object
    {
        public byte[] bytes;
    }

    /// <summary>Art that is not there: materials, clips, controllers, meshes load as blank placeholders.</summary>
    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }

    public class RuntimeAnimatorController : Object { }

    public class AudioClip : Object { }

    public static class Resources
    {
        static readonly Dictionary<string, Object> sAssets = new Dictionary<string, Object>();

        /// <summary>Host part: registers an asset (a prefab's root object) under its Resources path.
        /// A registered GameObject leaves the scene and gets no callbacks.</summary>
        public static void Register(string path, Object asset)
        {
            GameObject go = asset as GameObject;
            if (go != null)
            {
                go.isAsset = true;
                EngineLoop.roots.Remove(go.transform);
            }
            sAssets[path] = asset;
        }

        public static Object Load(string path)
        {
            Object o;
            if (sAssets.TryGetValue(path, out o)) return o;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".bytes");
            if (File.Exists(file)) return sAssets[path] = new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(file) };
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            Object o = Load(path);
            // A missing path still yields a new blank instance for non-GameObject types with a
            // parameterless constructor, where Unity returns null.
            if (o == null && typeof(T) != typeof(GameObject) && typeof(T).GetConstructor(Type.EmptyTypes) != null)
                o = (Object)Activator.CreateInstance(typeof(T));
            if (o != null && o.name == null) o.name = Path.GetFileName(path);
            return o as T;
        }

        internal static void Reset() { sAssets.Clear(); }
    }
}
