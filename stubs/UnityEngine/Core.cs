// Stand-in for Unity's static services (UnityEngine.Time, Input, Debug, Application, Screen,
// PlayerPrefs, Resources, Cursor, GUI, Gizmos) and the Inspector attributes. Time and input come
// from the host, not from the clock or a device; GUI and Gizmos keep what is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            time = 0f; deltaTime = 0f; timeScale = 1f; fixedDeltaTime = 0.02f; realtimeSinceStartup = 0f; frameCount = 0;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Q = 113,
        Z = 122,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        JoystickButton0 = 330,
        JoystickButton1 = 331,
        JoystickButton12 = 342,
        JoystickButton13 = 343,
        JoystickButton14 = 344,
        JoystickButton15 = 345,
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static bool mouseHeld;
        internal static bool mousePressed;
        internal static bool mouseDown;

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        /// <summary>
        /// Only button 0 can read as held here; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }

        /// <summary>
        /// Gives the value the host last set, at once and with no smoothing. An unknown axis gives
        /// 0 here, where Unity throws for an axis not set up in the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        internal static void BeginFrame()
        {
            down.Clear(); down.UnionWith(pressed); pressed.Clear();
            up.Clear(); up.UnionWith(released); released.Clear();
            mouseDown = mousePressed; mousePressed = false;
        }

        internal static void Reset()
        {
            held.Clear(); pressed.Clear(); released.Clear(); down.Clear(); up.Clear(); axes.Clear();
            mouseHeld = mousePressed = mouseDown = false;
            mousePosition = Vector3.zero;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
        /// <summary>
        /// Warnings and errors go out as text with a prefix, not as a separate log type as in
        /// Unity.
        /// </summary>
        public static void LogWarning(object message) { Write("Warning: " + message); }
        public static void LogError(object message) { Write("Error: " + message); }

        internal static void Write(string line)
        {
            Console.WriteLine(line);
            Host.Logs.Add(line);
        }
    }

    public static class Application
    {
        static string dataPath;

        public static bool isPlaying { get; set; } = true;

        // Where PlayerPrefs.txt is kept: the current folder unless the host sets another.
        public static string persistentDataPath
        {
            get { return dataPath ?? Directory.GetCurrentDirectory(); }
            // Unity's persistentDataPath is read-only and points to a per-platform folder.
            set { dataPath = value; }
        }

        /// <summary>
        /// Only flags the request for the host; nothing stops.
        /// </summary>
        public static void Quit() { Host.QuitRequested = true; }
    }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        /// <summary>
        /// Unity's Screen.width and Screen.height are read-only; here the host can set them.
        /// </summary>
        public static int width { get; set; } = 600;
        public static int height { get; set; } = 800;

        public static Resolution[] resolutions
        {
            // Lists only the current size, where Unity lists every resolution the display
            // supports.
            get { return new[] { new Resolution { width = width, height = height } }; }
        }

        internal static void Reset() { width = 600; height = 800; }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    // In memory; Save() (and Host.Quit()) writes PlayerPrefs.txt, the first read after a start or a
    // Host.Reset() loads it.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static bool loaded;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (!loaded)
                {
                    loaded = true;
                    if (File.Exists(FilePath))
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            string[] parts = line.Split(new[] { '\t' }, 3);
                            if (parts.Length < 3) continue;
                            if (parts[1] == "int") values[parts[0]] = int.Parse(parts[2], CultureInfo.InvariantCulture);
                            else if (parts[1] == "float") values[parts[0]] = float.Parse(parts[2], CultureInfo.InvariantCulture);
                            else values[parts[0]] = parts[2].Replace("\\n", "\n");
                        }
                }
                return values;
            }
        }

        static T Get<T>(string key, T defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }

        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                string type = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
                string text = pair.Value is float ? ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture)
                    : Convert.ToString(pair.Value, CultureInfo.InvariantCulture).Replace("\n", "\\n");
                lines.Add(pair.Key + "\t" + type + "\t" + text);
            }
            File.WriteAllLines(FilePath, lines);
        }

        internal static void Reset() { values.Clear(); loaded = false; }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            Object asset;
            return assets.TryGetValue(path, out asset) ? asset : null;
        }
    }

    public enum TextAnchor { UpperLeft }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        // Not Unity API: the labels drawn during the current frame's OnGUI, for the host to read.
        public static readonly List<string> labels = new List<string>();

        /// <summary>
        /// Position and style are ignored and nothing is drawn.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) { labels.Add(text); }
    }

    public static class Gizmos
    {
        // Not Unity API: every line drawn, for the host to read.
        public static readonly List<KeyValuePair<Vector3, Vector3>> lines = new List<KeyValuePair<Vector3, Vector3>>();

        public static void DrawLine(Vector3 from, Vector3 to) { lines.Add(new KeyValuePair<Vector3, Vector3>(from, to)); }
    }

    public class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : PropertyAttribute
    {
        public readonly float height;
        public SpaceAttribute() { height = 8f; }
        public SpaceAttribute(float height) { this.height = height; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : PropertyAttribute
    {
        public TextAreaAttribute() { }
        /// <summary>
        /// minLines and maxLines are dropped, where Unity keeps them in fields.
        /// </summary>
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        /// <summary>
        /// menuName is dropped, where Unity keeps it.
        /// </summary>
        public AddComponentMenu(string menuName) { }
    }
}
