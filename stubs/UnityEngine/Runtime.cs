// Stand-in for Unity's Time, Input, PlayerPrefs, Debug, Gizmos, Screen and QualitySettings, written for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Time moves only when the host calls Advance, which counts a frame and adds its seconds
    /// scaled by timeScale; input, prefs, screen and quality state sit in static fields.
    /// </summary>
    public class Time
    {
        internal static double scaledTime, realtime;
        internal static int frameCount;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time => (float)scaledTime;

        internal static void Advance(float seconds)
        {
            frameCount++;
            unscaledDeltaTime = seconds;
            deltaTime = seconds * timeScale;
            scaledTime += deltaTime;
            realtime += seconds;
        }
    }

    public enum KeyCode { None, A, D, E, R, Space, Escape, LeftControl, LeftArrow, RightArrow, Mouse0 }

    public class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        // For the host: a key goes down (GetKeyDown is true for the next frame) and stays held until released.
        public static void Press(KeyCode key)
        {
            if (held.Add(key)) down.Add(key);
        }

        public static void Release(KeyCode key) => held.Remove(key);

        internal static void EndFrame() => down.Clear();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButtonDown(int button) => button == 0 && GetKeyDown(KeyCode.Mouse0);
        public static bool GetButtonDown(string buttonName) => buttonName == "Jump" && GetKeyDown(KeyCode.Space);

        public static float GetAxisRaw(string axisName)
        {
            // Any axis but Horizontal gives 0 here, unlike Unity, which reads each axis from the
            // project's input settings.
            if (axisName != "Horizontal") return 0f;
            float right = GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1f : 0f;
            float left = GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1f : 0f;
            return right - left;
        }
    }

    // Held in memory for the whole run, across scene loads.
    public class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) => ints[key] = value;
        public static bool HasKey(string key) => ints.ContainsKey(key);
        public static void DeleteKey(string key) => ints.Remove(key);
        public static void DeleteAll() => ints.Clear();
        /// <summary>
        /// Unlike Unity, Save writes nothing to disk, so stored values end with the process.
        /// </summary>
        public static void Save() { }
    }

    public class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    // Gizmos belong to the editor's renderer, which is not rebuilt: nothing is drawn.
    public class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    // A short list standing in for the display's modes.
    public class Screen
    {
        public static Resolution[] resolutions { get; } =
        {
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1920, height = 1080 },
            new Resolution { width = 2560, height = 1440 },
        };

        public static Resolution currentResolution { get; private set; } = resolutions[1];
        public static bool fullScreen { get; set; } = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            currentResolution = new Resolution { width = width, height = height };
            fullScreen = fullscreen;
        }
    }

    public class QualitySettings : Object
    {
        static int level = 2;
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => level = index;
    }

    public class PropertyAttribute : Attribute { }

    public class HeaderAttribute : PropertyAttribute
    {
        /// <summary>
        /// The text is dropped, unlike Unity's HeaderAttribute, which keeps it in a header field;
        /// the tooltip and range arguments below are dropped likewise.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    public class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public class TextAreaAttribute : PropertyAttribute { }

    public class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type requiredComponent;
        public RequireComponent(Type requiredComponent) { this.requiredComponent = requiredComponent; }
    }
}
