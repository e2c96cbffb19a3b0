// Stand-in for the game engine's API (not the engine): input, device, platform and the small services of the engine.
// The host sets what is pressed and touched for each frame (SetKey, mousePosition, SetTouches).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0, Mouse1, Mouse2
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> heldBefore = new HashSet<KeyCode>();
        static Touch[] currentTouches = new Touch[0];
        static Vector3 mouse;

        static readonly Dictionary<string, KeyCode[]> buttons = new Dictionary<string, KeyCode[]>
        {
            { "Jump", new[] { KeyCode.Space } },
            { "Fire1", new[] { KeyCode.LeftControl, KeyCode.Mouse0 } },
            { "Fire2", new[] { KeyCode.LeftAlt, KeyCode.Mouse1 } },
            { "Fire3", new[] { KeyCode.LeftShift, KeyCode.Mouse2 } },
        };

        public static void SetKey(KeyCode key, bool down)
        {
            if (down) held.Add(key);
            else held.Remove(key);
        }

        // As the engine does by default, one touch that begins also presses mouse button 0; it is released when the touch ends.
        public static void SetTouches(params Touch[] touches)
        {
            currentTouches = touches;
            if (touches.Length == 1 && touches[0].phase == TouchPhase.Began)
                held.Add(KeyCode.Mouse0);
            else if (touches.Length == 0)
                held.Remove(KeyCode.Mouse0);
        }

        internal static void EndFrame()
        {
            heldBefore = new HashSet<KeyCode>(held);
        }

        internal static void Clear()
        {
            held.Clear();
            heldBefore.Clear();
            currentTouches = new Touch[0];
        }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return held.Contains(key) && !heldBefore.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !held.Contains(key) && heldBefore.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

        public static bool GetButtonDown(string buttonName)
        {
            // A button name missing from the table throws KeyNotFoundException from the
            // dictionary, while Unity throws an ArgumentException saying that the input button is
            // not set up.
            return Array.Exists(buttons[buttonName], GetKeyDown);
        }

        public static float GetAxisRaw(string axisName)
        {
            if (axisName == "Horizontal")
                return (GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1f : 0f);
            if (axisName == "Vertical")
                return (GetKey(KeyCode.W) || GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.S) || GetKey(KeyCode.DownArrow) ? 1f : 0f);
            throw new ArgumentException("Input Axis " + axisName + " is not setup.");
        }

        /// <summary>
        /// GetAxis returns the raw value with no smoothing, so it jumps straight between -1, 0 and
        /// 1, unlike Unity, which moves the value gradually according to each axis's sensitivity
        /// and gravity.
        /// </summary>
        public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }

        public static Vector3 mousePosition
        {
            get { return currentTouches.Length > 0 ? (Vector3)currentTouches[0].position : mouse; }
            set { mouse = value; }
        }

        public static int touchCount { get { return currentTouches.Length; } }
        public static Touch[] touches { get { return currentTouches; } }
        public static Touch GetTouch(int index) { return currentTouches[index]; }
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
        public static float dpi = 96;
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum SystemLanguage
    {
        English,
        Russian,
        Belarusian,
        Ukrainian
    }

    public static class Application
    {
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "persistent");
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
    }

    // Kept in memory, as the device's stored preferences would hold them.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int ? (int)v : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string ? (string)v : defaultValue; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteAll() { values.Clear(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine(message); }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed) { generator = new System.Random(seed); }
        public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }
        /// <summary>
        /// NextDouble stays below 1, so this never returns max, while Unity's float Range can
        /// return max.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)generator.NextDouble() * (max - min); }
    }

    // Renderer stand-in: a screenshot is a blank placeholder PNG.
    public static class ScreenCapture
    {
        static readonly byte[] blankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==");

        public static void CaptureScreenshot(string filename, int superSize)
        {
            File.WriteAllBytes(filename, blankPng);
        }
    }
}
