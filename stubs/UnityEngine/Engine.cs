// Stand-in for the Unity engine: the frame loop (EngineLoop, host-only), Time, Input and KeyCode,
// Debug logging, Resources and Screen.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // Host API: the example program and the tests drive the engine one frame at a time.
    public static class EngineLoop
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

        // Timers, then Start/Update/LateUpdate/OnGUI on every enabled MonoBehaviour of every active
        // object (creation order; objects made during the pass wait for the next frame), then destroys.
        public static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();
            MonoBehaviour.RunTimers();
            var scripts = Object.s_behaviours.ToArray();
            foreach (var mb in scripts) if (Runnable(mb) && !mb.e_started) { mb.e_started = true; Call(mb, "Start"); }
            foreach (var mb in scripts) if (Runnable(mb) && mb.e_started) Call(mb, "Update");
            foreach (var mb in scripts) if (Runnable(mb) && mb.e_started) Call(mb, "LateUpdate");
            GUI.BeginFrame();
            // OnGUI runs once per frame here, after a single GUI.BeginFrame. Unity calls OnGUI
            // several times per frame, once for each GUI event such as layout and repaint.
            foreach (var mb in scripts) if (Runnable(mb) && mb.e_started) Call(mb, "OnGUI");
            Object.ProcessDestroys();
            Input.EndFrame();
            Time.frameCount++;
        }

        static bool Runnable(MonoBehaviour mb) => !mb.e_destroyed && mb.e_awoken && mb.e_enabled && mb.e_gameObject is not null && mb.e_gameObject.activeInHierarchy;

        // Parameterless instance method of any visibility, declared on the type or a base type.
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_methods.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return s_methods[(type, name)] = m;
        }

        internal static void Call(MonoBehaviour mb, string name)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m != null) Invoke(mb, m);
        }

        // Through MethodInfo.Invoke, so Harmony patches on the method apply; exceptions are logged.
        internal static void Invoke(MonoBehaviour mb, MethodInfo m)
        {
            try { m.Invoke(mb, null); }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e, mb, m); }
            catch (Exception e) { LogException(e, mb, m); }
        }

        static void LogException(Exception e, MonoBehaviour mb, MethodInfo m)
        {
            var trace = string.Join("\n", Array.FindAll((e.StackTrace ?? "").Split('\n'), l => !l.Contains(" System.Reflection.") && !l.Contains(" System.RuntimeMethodHandle.")));
            Console.Error.WriteLine($"{e.GetType().Name}: {e.Message}\n  in {mb.GetType().FullName}.{m.Name}\n{trace}");
        }
    }

    public static class Time
    {
        static double s_time, s_real;
        public static float deltaTime { get; private set; }
        public static double timeAsDouble => s_time;
        public static double realtimeSinceStartupAsDouble => s_real;
        public static int frameCount { get; internal set; }

        internal static void Advance(float dt)
        {
            // The step is used exactly as given. Unity caps Time.deltaTime at
            // Time.maximumDeltaTime, so a long host step of 2 seconds appears as 2 here but would
            // be cut down there.
            deltaTime = dt;
            s_time += deltaTime;
            s_real += dt;
        }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_nextDown = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);

        // Host API: pressed down (GetKeyDown true) during the next RunFrame only.
        public static void SetKeyDown(KeyCode key) => s_nextDown.Add(key);
        internal static void BeginFrame()
        {
            s_down.UnionWith(s_nextDown); s_nextDown.Clear();
        }
        internal static void EndFrame() { s_down.Clear(); }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39,
        LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LeftCurlyBracket = 123, Pipe = 124, RightCurlyBracket = 125, Tilde = 126, Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        RightCommand = 309, LeftCommand = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313,
        Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
        JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to standard error with an "Error: " prefix, whereas Unity sends the message to
        /// its own log and console with a stack trace and raises its log callbacks.
        /// </summary>
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + (message?.ToString() ?? "Null"));
    }

    public static class Resources
    {
        // Every live object of the type, inactive ones (prefabs) included.
        public static Object[] FindObjectsOfTypeAll(Type type) => Object.FindAll(type);
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 in this stub, whereas Unity reports the current screen or window
        /// size.
        /// </summary>
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
    }
}
