// Stand-in for the Unity engine: Time, Input (touches, mouse, keys) and Screen.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's Time, Input and Screen: EngineHost advances Time each frame, then
    /// Input.BeginFrame applies the queued host touch, mouse and key events, at most one press or
    /// release per finger, button or key a frame, and the Get methods read that state until the
    /// next frame.
    /// </summary>
    public static class Time
    {
        public static float time { get; private set; }
        /// <summary>
        /// Keeps the frame's value inside FixedUpdate too, unlike Unity, which returns
        /// fixedDeltaTime there.
        /// </summary>
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Follows the stepped frame time rather than real elapsed time, and fixedTime and
        /// smoothDeltaTime below just repeat time and deltaTime, unlike Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get { return time; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static int frameCount { get; private set; }
        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
        internal static float levelLoadTime;

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = levelLoadTime = 0;
            timeScale = 1f; fixedDeltaTime = 0.02f; frameCount = 0;
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        // Queued host events per finger; at most one change per finger is applied a frame.
        static readonly List<(int id, Vector2? pos, bool down)> queue = new List<(int, Vector2?, bool)>();
        static readonly List<(Vector2? pos, int button, bool down)> mouseQueue = new List<(Vector2?, int, bool)>();
        static readonly List<(KeyCode key, bool down)> keyQueue = new List<(KeyCode, bool)>();
        static readonly List<Touch> current = new List<Touch>();
        static readonly Dictionary<int, float> fingerStart = new Dictionary<int, float>();
        static readonly bool[] held = new bool[3], downNow = new bool[3], upNow = new bool[3];
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static bool touchSupported { get { return true; } }
        public static Vector3 acceleration { get; set; } = new Vector3(0, 0, -1);
        public static Vector3 mousePosition { get; private set; }
        public static string inputString { get; private set; } = "";

        internal static void Reset()
        {
            queue.Clear(); mouseQueue.Clear(); keyQueue.Clear(); current.Clear(); fingerStart.Clear();
            for (int i = 0; i < 3; i++) held[i] = downNow[i] = upNow[i] = false;
            keys.Clear(); keysDown.Clear(); keysUp.Clear();
            mousePosition = Vector3.zero;
            multiTouchEnabled = true; simulateMouseWithTouches = true;
        }

        internal static void Queue(int id, Vector2? pos, bool down) { queue.Add((id, pos, down)); }
        internal static void QueueMouse(Vector2? pos, int button, bool down) { mouseQueue.Add((pos, button, down)); }
        internal static void QueueKey(KeyCode key, bool down) { keyQueue.Add((key, down)); }

        internal static void BeginFrame()
        {
            // Touches that ended last frame are gone; the rest are stationary until moved.
            current.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < current.Count; i++) { Touch t = current[i]; t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; current[i] = t; }
            var changed = new HashSet<int>();
            foreach (var e in queue.ToList())
            {
                if (changed.Contains(e.id)) continue;
                int i = current.FindIndex(t => t.fingerId == e.id);
                if (e.down)
                {
                    if (i < 0)
                    {
                        // tapCount is always 1 here, while Unity counts quick successive taps.
                        current.Add(new Touch { fingerId = e.id, position = e.pos.Value, rawPosition = e.pos.Value, phase = TouchPhase.Began, tapCount = 1 });
                        fingerStart[e.id] = Time.unscaledTime;
                        changed.Add(e.id);
                    }
                    else
                    {
                        Touch t = current[i];
                        t.deltaPosition += e.pos.Value - t.position;
                        if (t.deltaPosition != Vector2.zero && t.phase != TouchPhase.Began) t.phase = TouchPhase.Moved;
                        t.position = e.pos.Value;
                        current[i] = t;
                    }
                }
                else
                {
                    if (i >= 0)
                    {
                        if (current[i].phase == TouchPhase.Began) continue;
                        Touch t = current[i]; t.phase = TouchPhase.Ended; current[i] = t;
                    }
                    changed.Add(e.id);
                }
                queue.Remove(e);
            }
            for (int i = 0; i < current.Count; i++) { Touch t = current[i]; t.deltaTime = Time.unscaledDeltaTime; current[i] = t; }

            // Mouse: the host's mouse, or the first touch when touches simulate it.
            for (int b = 0; b < 3; b++) downNow[b] = upNow[b] = false;
            var doneButtons = new HashSet<int>();
            foreach (var e in mouseQueue.ToList())
            {
                if (e.pos.HasValue) mousePosition = e.pos.Value;
                if (e.button >= 0)
                {
                    if (doneButtons.Contains(e.button)) continue;
                    doneButtons.Add(e.button);
                    if (e.down && !held[e.button]) { held[e.button] = true; downNow[e.button] = true; }
                    else if (!e.down && held[e.button]) { held[e.button] = false; upNow[e.button] = true; }
                }
                mouseQueue.Remove(e);
            }
            if (simulateMouseWithTouches && current.Count > 0 && !doneButtons.Contains(0))
            {
                Touch first = current[0];
                mousePosition = first.position;
                if (first.phase == TouchPhase.Began && !held[0]) { held[0] = true; downNow[0] = true; }
                if (first.phase == TouchPhase.Ended && held[0]) { held[0] = false; upNow[0] = true; }
            }

            keysDown.Clear(); keysUp.Clear();
            var doneKeys = new HashSet<KeyCode>();
            foreach (var e in keyQueue.ToList())
            {
                if (doneKeys.Contains(e.key)) continue;
                doneKeys.Add(e.key);
                if (e.down && keys.Add(e.key)) keysDown.Add(e.key);
                if (!e.down && keys.Remove(e.key)) keysUp.Add(e.key);
                keyQueue.Remove(e);
            }
            // Only the letters a to z pressed this frame, in lower case, reach inputString here;
            // Unity also includes other typed characters, capitals, backspace and return.
            inputString = string.Concat(keysDown.Where(k => k >= KeyCode.A && k <= KeyCode.Z).Select(k => (char)('a' + (k - KeyCode.A))));
        }

        internal static void EndFrame() { }

        public static int touchCount { get { return current.Count; } }
        public static Touch[] touches { get { return current.ToArray(); } }
        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= current.Count) throw new ArgumentException("Index out of bounds.");
            return current[index];
        }

        public static bool GetMouseButton(int button) { return held[button]; }
        public static bool GetMouseButtonDown(int button) { return downNow[button]; }
        public static bool GetMouseButtonUp(int button) { return upNow[button]; }

        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }
        public static bool anyKey { get { return keys.Count > 0 || held.Any(h => h); } }
        public static bool anyKeyDown { get { return keysDown.Count > 0 || downNow.Any(h => h); } }

        static KeyCode KeyFromName(string name)
        {
            if (name == "escape") return KeyCode.Escape;
            if (name == "space") return KeyCode.Space;
            if (name == "return" || name == "enter") return KeyCode.Return;
            // An unknown name gives KeyCode.None and so false, unlike Unity, which throws an
            // ArgumentException.
            return Enum.TryParse(name, true, out KeyCode k) ? k : KeyCode.None;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1, Mouse2, Menu = 319
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public struct Resolution { public int width { get; set; } public int height { get; set; } public int refreshRate { get; set; } }

    public static class Screen
    {
        /// <summary>
        /// Fixed defaults that only SetScreen or SetResolution change, while Unity reports the real
        /// display.
        /// </summary>
        public static int width { get; private set; } = 2048;
        public static int height { get; private set; } = 1536;
        public static float dpi { get; private set; } = 264f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool fullScreen { get; set; } = true;
        /// <summary>
        /// Mirrors the current screen size with a fixed 60 Hz rate, while Unity gives the display's
        /// own mode.
        /// </summary>
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        /// <summary>
        /// Takes effect at once here, while Unity applies it when the current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }

        internal static void Set(int w, int h, float d) { width = w; height = h; dpi = d; }
        internal static void Reset() { Set(2048, 1536, 264f); orientation = ScreenOrientation.LandscapeLeft; sleepTimeout = SleepTimeout.SystemSetting; }
    }
}
