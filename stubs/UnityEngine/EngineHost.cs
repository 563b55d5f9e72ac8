// Stand-in for the Unity player loop: the one entry through which the host (stubs/Player) and the tests
// build scenes, run frames with a set time step, feed input and read what the player showed and played.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> pendingAwake = new List<Component>();
        static readonly List<(Object obj, float time)> pendingDestroy = new List<(Object, float)>();
        static int deferDepth;
        static float fixedAccumulator;

        /// <summary>Scene names in build order, as the player's build settings list them.</summary>
        public static readonly List<string> BuildList = new List<string>();
        /// <summary>Builds a scene's objects by name, as its scene file would (scene files are not written).</summary>
        public static Action<string> SceneBuilder;
        /// <summary>Raised each frame after the frame's input is set, before Update (for plugins that poll input).</summary>
        public static event Action BeforeUpdate;
        /// <summary>Every effect a person would see or hear, one line each, in order.</summary>
        public static readonly List<string> Printed = new List<string>();
        /// <summary>Where effect lines and logs are written; null keeps them silent (they are still recorded).</summary>
        public static TextWriter Output = Console.Out;
        /// <summary>Whether Debug.Log lines are written to Output too.</summary>
        public static bool EchoLogs = false;
        public static readonly List<string> Logs = new List<string>();

        public static void Print(string line)
        {
            Printed.Add(line);
            Output?.WriteLine(line);
        }

        /// <summary>Clears every object, scene, input, time, stored preference and registered asset.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList()) DestroyNow(go, false);
            objects.Clear(); pendingAwake.Clear(); pendingDestroy.Clear();
            Coroutines.running.Clear(); Invokes.Clear();
            Printed.Clear(); Logs.Clear();
            BuildList.Clear(); SceneBuilder = null;
            deferDepth = 0; fixedAccumulator = 0;
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
            Application.Reset();
            SystemInfo.Reset();
            SceneLoader.Reset();
            Physics.Reset();
            GUI.Reset();
            UnityEngine.Random.InitState(1);
        }

        /// <summary>Loads the first scene of the build list, as the player does at launch.</summary>
        public static void StartPlayer()
        {
            SceneLoader.loadedIndex = 0;
            SceneLoader.loadedName = BuildList[0];
            Print("[scene] load " + BuildList[0]);
            Build(() => SceneBuilder?.Invoke(BuildList[0]));
        }

        internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(o => !o.destroyed && !o.isAsset).ToList(); }
        internal static void RegisterGameObject(GameObject go) { objects.Add(go); }

        /// <summary>Builds objects as a scene load does: Awake and OnEnable run once all of them are set up.</summary>
        public static void Build(Action build)
        {
            using (DeferLifecycle()) build();
        }

        /// <summary>Marks an object as an asset (a prefab): it takes no part in the scene until instantiated.</summary>
        public static T MakeAsset<T>(T asset) where T : Object
        {
            GameObject go = asset as GameObject ?? (asset as Component)?.gameObject;
            if (go != null) { go.isAsset = true; pendingAwake.RemoveAll(c => c.go != null && c.go.transform.root.gameObject == go); }
            return asset;
        }

        /// <summary>Registers an asset under a Resources path, as the asset build would.</summary>
        public static void RegisterResource(string path, Object asset) { Resources.Register(path, asset); }

        internal static IDisposable DeferLifecycle()
        {
            deferDepth++;
            return new Release();
        }
        sealed class Release : IDisposable
        {
            bool done;
            public void Dispose()
            {
                if (done) return;
                done = true;
                if (--deferDepth == 0) FlushAwake();
            }
        }

        static void FlushAwake()
        {
            while (pendingAwake.Count > 0)
            {
                var batch = pendingAwake.ToList();
                pendingAwake.Clear();
                foreach (Component c in batch) Activate(c);
            }
        }

        internal static void OnComponentAdded(Component c)
        {
            if (!(c is Behaviour) && !(c is ParticleSystem)) return;
            if (deferDepth > 0) pendingAwake.Add(c);
            else Activate(c);
        }

        // Awake (once) and OnEnable for a behaviour whose object is active.
        static void Activate(Component c)
        {
            if (c.destroyed || c.go == null || !c.go.activeInHierarchy) return;
            if (c is ParticleSystem ps)
            {
                // A particle system with playOnAwake starts whenever its object becomes active.
                if (ps.playOnAwake && !ps.isPlaying) ps.Play(false);
                return;
            }
            if (!c.awoken)
            {
                c.awoken = true;
                Messages.Invoke(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !c.enabledCalled && !c.destroyed && c.go.activeInHierarchy)
            {
                c.enabledCalled = true;
                if (c is AudioSource a) a.OnEnableInternal();
                Messages.Invoke(c, "OnEnable");
            }
        }

        static void Deactivate(Component c)
        {
            if (c.enabledCalled)
            {
                c.enabledCalled = false;
                Messages.Invoke(c, "OnDisable");
            }
        }

        internal static void OnActiveChanged(GameObject go, bool nowActive)
        {
            if (nowActive)
            {
                foreach (Component c in go.components.ToList())
                    if (c is Behaviour || c is ParticleSystem) { if (deferDepth > 0) pendingAwake.Add(c); else Activate(c); }
            }
            else
            {
                foreach (Component c in go.components.ToList()) Deactivate(c);
                Coroutines.StopOwnedBy(go);
            }
        }

        internal static void OnEnabledChanged(Behaviour b, bool enabled)
        {
            if (enabled) { if (deferDepth > 0) pendingAwake.Add(b); else Activate(b); }
            else Deactivate(b);
        }

        internal static void OnParentChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            foreach (GameObject g in go.Subtree().ToList())
                if (g.activeSelf) OnActiveChanged(g, now);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add((obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj, bool detach = true)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                var tree = go.Subtree().ToList();
                foreach (GameObject g in tree) foreach (Component c in g.components.ToList()) Deactivate(c);
                foreach (GameObject g in tree) Coroutines.StopOwnedBy(g);
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToList())
                    {
                        if (c.awoken) Messages.Invoke(c, "OnDestroy");
                        c.destroyed = true;
                    }
                foreach (GameObject g in tree) { g.destroyed = true; objects.Remove(g); }
                if (detach && go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.go, detach); return; }
                Deactivate(c);
                if (c is MonoBehaviour mb) Coroutines.Stop(mb, x => true);
                if (c.awoken) Messages.Invoke(c, "OnDestroy");
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static IEnumerable<MonoBehaviour> ActiveBehaviours()
        {
            foreach (GameObject go in objects.ToList())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToList())
                    if (c is MonoBehaviour mb && !mb.destroyed && mb.enabled && mb.go == go) yield return mb;
            }
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in ActiveBehaviours()) EnsureStarted(mb);
        }

        static void EnsureStarted(MonoBehaviour mb)
        {
            if (mb.started || !mb.awoken) return;
            mb.started = true;
            Messages.Invoke(mb, "Start");
        }

        static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in ActiveBehaviours())
            {
                if (mb.destroyed || !mb.enabled || !mb.go.activeInHierarchy) continue;
                EnsureStarted(mb);
                Messages.Invoke(mb, message);
            }
        }

        /// <summary>Sends a message to every active behaviour (OnApplicationPause, OnLevelWasLoaded …).</summary>
        public static void Broadcast(string message, object arg = null)
        {
            foreach (MonoBehaviour mb in ActiveBehaviours()) Messages.Invoke(mb, message, arg, arg == null ? 0 : 1);
        }

        /// <summary>Runs one frame of deltaTime seconds (scaled by Time.timeScale).</summary>
        public static void Step(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Physics.Simulate(Time.fixedDeltaTime);
                CallAll("FixedUpdate");
            }
            Physics.SendTriggerMessages();
            Pointer.Dispatch();
            BeforeUpdate?.Invoke();
            CallAll("Update");
            Coroutines.Tick(false);
            Invokes.Tick();
            RunStarts();
            CallAll("LateUpdate");
            SceneLoader.Tick();
            GUI.BeginFrame();
            CallAll("OnGUI");
            GUI.EndFrame();
            Coroutines.Tick(true);
            foreach (var d in pendingDestroy.Where(d => d.time <= Time.time).ToList())
            {
                pendingDestroy.Remove(d);
                DestroyNow(d.obj);
            }
            Input.EndFrame();
        }

        /// <summary>Runs frames until the given (scaled-time independent) number of seconds has passed.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            float end = Time.unscaledTime + seconds - deltaTime * 0.01f;
            while (Time.unscaledTime < end) Step(deltaTime);
        }

        /// <summary>Runs frames until the condition holds or maxSeconds pass; returns whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 30f, float deltaTime = 1f / 60f)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!condition())
            {
                if (Time.unscaledTime >= end) return false;
                Step(deltaTime);
            }
            return true;
        }

        // Input that the player's OS would deliver; it takes effect at the next frame.
        public static void TouchDown(int fingerId, Vector2 position) { Input.Queue(fingerId, position, true); }
        public static void TouchMove(int fingerId, Vector2 position) { Input.Queue(fingerId, position, true); }
        public static void TouchUp(int fingerId) { Input.Queue(fingerId, null, false); }
        public static void MouseDown(Vector2 position, int button = 0) { Input.QueueMouse(position, button, true); }
        public static void MouseMove(Vector2 position) { Input.QueueMouse(position, -1, true); }
        public static void MouseUp(int button = 0) { Input.QueueMouse(null, button, false); }
        public static void KeyDown(KeyCode key) { Input.QueueKey(key, true); }
        public static void KeyUp(KeyCode key) { Input.QueueKey(key, false); }
        /// <summary>Presses and releases a key over two frames.</summary>
        public static void PressKey(KeyCode key) { KeyDown(key); Step(); KeyUp(key); Step(); }
        /// <summary>A finger tap at a screen point: down one frame, up the next.</summary>
        public static void Tap(Vector2 position, int fingerId = 0) { TouchDown(fingerId, position); Step(); TouchUp(fingerId); Step(); }
        /// <summary>Presses the OnGUI button with this text at the next OnGUI pass.</summary>
        public static void PressGuiButton(string text) { GUI.pressed.Add(text); }
        /// <summary>Labels and buttons drawn by OnGUI in the last frame.</summary>
        public static IReadOnlyList<string> GuiDrawn { get { return GUI.drawn; } }

        /// <summary>Sets the screen size in pixels and its dots per inch.</summary>
        public static void SetScreen(int width, int height, float dpi) { Screen.Set(width, height, dpi); }
        /// <summary>Whether the internet is reachable, as the device reports it.</summary>
        public static bool InternetReachable
        {
            get { return Application.internetReachability != NetworkReachability.NotReachable; }
            set { Application.internetReachability = value ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }

        internal static void DestroyScene()
        {
            foreach (GameObject go in objects.ToList())
                if (!go.destroyed && !go.isAsset && go.transform.parent == null && !go.keptOnLoad) DestroyNow(go);
            pendingDestroy.RemoveAll(d => d.obj.destroyed);
        }
    }
}
