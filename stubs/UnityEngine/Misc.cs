// Stand-in for the Unity engine: Debug, Time, Input (driven by the host), GUI (no-op), attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>One line per message on standard output.</summary>
    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void LogWarning(object message) { Console.Out.WriteLine("[warn] " + message); }
        public static void LogError(object message) { Console.Out.WriteLine("[error] " + message); }
        /// <summary>Type, message and the innermost frame on one line.</summary>
        public static void LogException(Exception exception)
        {
            string trace = exception.StackTrace ?? "";
            int nl = trace.IndexOf('\n');
            Console.Out.WriteLine("[exception] " + exception.GetType().Name + ": " + exception.Message + " " + (nl < 0 ? trace : trace.Substring(0, nl)).Trim());
        }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    /// <summary>A fixed frame step of 1/30 s; time advances at the end of each EngineDriver.Step.</summary>
    public static class Time
    {
        public static float deltaTime { get { return 1f / 30f; } }
        public static float time { get { return (float)EngineDriver._time; } }
    }

    public enum KeyCode { None = 0, Escape = 27, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9 }

    /// <summary>The host sets keys and mouse events for the next frame (Set*/Click*); they reset after that frame.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> _keyDown = new HashSet<KeyCode>(), _keyUp = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _nextDown = new HashSet<KeyCode>(), _nextUp = new HashSet<KeyCode>();
        private static bool _mouseDown, _mouseUp, _nextMouseDown, _nextMouseUp;

        public static Vector3 mousePosition { get; set; }
        public static bool GetKeyDown(KeyCode key) { return _keyDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return _keyUp.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return button == 0 && _mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && _mouseUp; }

        /// <summary>Key pressed and released during the next frame.</summary>
        public static void SetKeyDownForFrame(KeyCode key) { _nextDown.Add(key); _nextUp.Add(key); }
        /// <summary>Left button pressed and released during the next frame, at this screen point.</summary>
        public static void ClickForFrame(Vector3 screenPos) { mousePosition = screenPos; _nextMouseDown = _nextMouseUp = true; }

        internal static void BeginFrame()
        {
            _keyDown.UnionWith(_nextDown); _keyUp.UnionWith(_nextUp); _nextDown.Clear(); _nextUp.Clear();
            _mouseDown = _nextMouseDown; _mouseUp = _nextMouseUp; _nextMouseDown = _nextMouseUp = false;
        }
        internal static void EndFrame() { _keyDown.Clear(); _keyUp.Clear(); _mouseDown = _mouseUp = false; }
        internal static void Clear() { EndFrame(); _nextDown.Clear(); _nextUp.Clear(); _nextMouseDown = _nextMouseUp = false; mousePosition = Vector3.zero; }
    }

    /// <summary>Nothing is drawn; buttons are never pressed. OnGUI is not called by the frame loop.</summary>
    public static class GUI
    {
        public static Color contentColor { get; set; }
        public static bool Button(Rect position, string text) { return false; }
        public static void Label(Rect position, string text) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }
}

namespace UnityEngine.UI
{
    /// <summary>Keeps the namespace in the compiled stubs, so the game's unused "using UnityEngine.UI;" resolves.</summary>
    internal static class NamespaceAnchor { }
}
