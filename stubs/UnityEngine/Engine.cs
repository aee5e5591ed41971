// Stand-in for the Unity engine's static services: Time, Input, Debug, PlayerPrefs, Application,
// Screen, Physics, SceneManager and the inspector attributes (which do nothing here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        internal static double _time, _unscaledTime;

        public static float time => (float)_time;
        public static float unscaledTime => (float)_unscaledTime;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    /// <summary>
    /// Only these keys exist in this stub, while Unity's KeyCode names many more and gives these
    /// ones other numeric values.
    /// </summary>
    public enum KeyCode
    {
        None, C, S, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5
    }

    /// <summary>Input the host sets for one frame.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();
        internal static bool _mouseDown;

        public static Vector3 mousePosition { get; internal set; }
        public static bool GetKeyDown(KeyCode key) => _keys.Contains(key);
        /// <summary>
        /// Any button other than 0 always reads false here, unlike Unity, which also reports
        /// buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && _mouseDown;
    }

    /// <summary>Prints each line with the game time.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine($"[{Time.time,7:0.00}] {message}");
        public static void LogError(object message) => Log("ERROR " + message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => LogError(exception);
    }

    /// <summary>Saved settings, kept in memory.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) => _values.TryGetValue(key, out var v) ? (int)v : defaultValue;
        public static void SetInt(string key, int value) => _values[key] = value;
        public static string GetString(string key, string defaultValue = "") => _values.TryGetValue(key, out var v) ? (string)v : defaultValue;
        public static void SetString(string key, string value) => _values[key] = value;
        public static void DeleteAll() => _values.Clear();
    }

    public static class Application
    {
        public static void OpenURL(string url) => Debug.Log("Opening URL " + url);
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is a fixed 1080 by 1920, where Unity reports the real window size.
        /// </summary>
        public static int width { get; } = 1080;
        public static int height { get; } = 1920;
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
    }

    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class SpaceAttribute : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type requiredComponent) => type = requiredComponent;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of the frame, replaces the scene with the build's scene of that index.</summary>
        public static void LoadScene(int sceneBuildIndex) => EngineHost.LoadScene(sceneBuildIndex);
    }
}
