// Stand-in for the Unity engine: scene loading by build list, AsyncOperation, SceneManager and WWW.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        bool finished;
        internal float progressValue;
        public bool isDone { get { return finished; } }
        public float progress { get { return finished ? 1f : progressValue; } }
        /// <summary>
        /// Stored but never read in this stub; in Unity a load's priority decides the order of
        /// background loads.
        /// </summary>
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        internal void Finish() { finished = true; progressValue = 1f; }
    }

    static class SceneLoader
    {
        internal static int loadedIndex;
        internal static string loadedName = "";
        internal static AsyncOperation loading;
        static int loadingIndex;
        static int pendingIndex = -1;

        internal static void Reset() { loadedIndex = 0; loadedName = ""; loading = null; pendingIndex = -1; }

        internal static int IndexOf(string name)
        {
            int i = EngineHost.BuildList.IndexOf(name);
            if (i < 0) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            return i;
        }

        // LoadLevel takes effect at the end of the frame, as in Unity.
        internal static void Load(int index)
        {
            if (index < 0 || index >= EngineHost.BuildList.Count) return;
            pendingIndex = index;
        }

        internal static AsyncOperation LoadAsync(int index)
        {
            var op = new AsyncOperation();
            if (index < 0 || index >= EngineHost.BuildList.Count) { op.Finish(); return op; }
            // Only one background load is tracked here, so a second LoadAsync before the first
            // activates replaces it and the first operation never reaches isDone; Unity queues
            // such loads and completes each one.
            loading = op;
            loadingIndex = index;
            return op;
        }

        // Background loading reaches 0.9 over a few frames, then waits for allowSceneActivation.
        internal static void Tick()
        {
            if (loading != null)
            {
                if (loading.progressValue < 0.9f) loading.progressValue = Mathf.Min(0.9f, loading.progressValue + 0.15f);
                else if (loading.allowSceneActivation)
                {
                    AsyncOperation op = loading;
                    loading = null;
                    Activate(loadingIndex);
                    op.Finish();
                }
            }
            if (pendingIndex >= 0)
            {
                int i = pendingIndex;
                pendingIndex = -1;
                Activate(i);
            }
        }

        /// Destroys what is not kept, lets the host build the scene, then sends OnLevelWasLoaded.
        internal static void Activate(int index)
        {
            EngineHost.DestroyScene();
            loadedIndex = index;
            loadedName = EngineHost.BuildList[index];
            Time.levelLoadTime = Time.time;
            EngineHost.Print("[scene] load " + loadedName);
            EngineHost.Build(() => EngineHost.SceneBuilder?.Invoke(loadedName));
            EngineHost.Broadcast("OnLevelWasLoaded", index);
        }
    }

    // The www of a file: URL reads the file; an http(s) URL is fetched from this machine only (tests point it at a
    // loopback server): the player has no network, so another host cannot be resolved.
    public class WWW : IDisposable
    {
        readonly Task<byte[]> task;
        string errorText;

        public WWW(string url)
        {
            this.url = url;
            if (url.StartsWith("file://"))
                task = Task.FromResult(ReadFile(new Uri(url).LocalPath));
            else if (url.StartsWith("http://") || url.StartsWith("https://"))
                task = new Uri(url).IsLoopback ? client.GetByteArrayAsync(url)
                    : Task.FromException<byte[]>(new HttpRequestException("Cannot resolve destination host"));
            else
                task = Task.FromResult(ReadFile(url));
        }

        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        byte[] ReadFile(string path)
        {
            if (File.Exists(path)) return File.ReadAllBytes(path);
            errorText = "Couldn't open file " + path;
            return null;
        }

        public string url { get; private set; }
        public bool isDone { get { return task.IsCompleted; } }
        /// <summary>
        /// Progress stays at 0 until the task completes and then jumps to 1, whereas Unity reports
        /// intermediate download progress.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error
        {
            get
            {
                if (!task.IsCompleted) return null;
                if (task.IsFaulted || task.IsCanceled) return task.Exception?.GetBaseException().Message ?? "Request timed out";
                return errorText;
            }
        }
        public byte[] bytes { get { return isDone && error == null ? task.Result : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }
        public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }
        /// <summary>
        /// Does nothing in this stub, so a pending http fetch still runs to completion; in Unity,
        /// Dispose aborts the request.
        /// </summary>
        public void Dispose() { }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s.Replace("+", " ")); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { name = Application.loadedLevelName, buildIndex = Application.loadedLevel }; }
        public static void LoadScene(string name) { Application.LoadLevel(name); }
        public static void LoadScene(int index) { Application.LoadLevel(index); }
        public static AsyncOperation LoadSceneAsync(string name) { return Application.LoadLevelAsync(name); }
        public static AsyncOperation LoadSceneAsync(int index) { return Application.LoadLevelAsync(index); }
    }
}
