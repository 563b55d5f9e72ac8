// Stand-in for the Unity engine: coroutines, yield instructions and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal int resumeFrame;
        internal float resumeTime;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Nothing checks for this type, so a coroutine yielding it resumes on the next frame like a
    /// null yield, while Unity resumes it after the next fixed update.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    static class Coroutines
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            var c = new Coroutine { owner = owner, root = routine, methodName = methodName };
            c.stack.Push(routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                c.done = true;
                return c;
            }
            running.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in running.ToList())
                if (c.owner == (object)owner && which(c)) { c.done = true; running.Remove(c); }
        }

        internal static void StopOwnedBy(GameObject go)
        {
            foreach (Coroutine c in running.ToList())
                if (c.owner.go == go) { c.done = true; running.Remove(c); }
        }

        // Runs the coroutine until its next yield, entering nested enumerators at once.
        static void Advance(Coroutine c)
        {
            c.waitFor = null;
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more = top.MoveNext();
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { c.done = true; running.Remove(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { c.stack.Push(nested); continue; }
                c.waitFor = y;
                c.resumeFrame = Time.frameCount + 1;
                if (y is WaitForSeconds w) c.resumeTime = Time.time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            object w = c.waitFor;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            switch (w)
            {
                case WaitForSeconds _: return Time.time >= c.resumeTime;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                case WWW www: return www.isDone;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                default: return Time.frameCount >= c.resumeFrame;
            }
        }

        internal static void Tick(bool endOfFrame)
        {
            foreach (Coroutine c in running.ToList())
            {
                if (c.done || !running.Contains(c)) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) continue;
                if (Ready(c, endOfFrame)) Advance(c);
            }
        }
    }

    static class Invokes
    {
        class Entry { public MonoBehaviour owner; public string method; public float time; public float repeat; public long order; }
        static readonly List<Entry> pending = new List<Entry>();
        static long counter;

        internal static void Clear() { pending.Clear(); }

        internal static void Add(MonoBehaviour owner, string method, float delay, float repeat)
        {
            pending.Add(new Entry { owner = owner, method = method, time = Time.time + Math.Max(0, delay), repeat = repeat, order = counter++ });
        }
        internal static void Cancel(MonoBehaviour owner, string method)
        {
            pending.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return pending.Any(e => e.owner == (object)owner && (method == null || e.method == method));
        }

        internal static void Tick()
        {
            foreach (Entry e in pending.Where(e => e.time <= Time.time).OrderBy(e => e.time).ThenBy(e => e.order).ToList())
            {
                if (!pending.Contains(e)) continue;
                if (e.owner.destroyed) { pending.Remove(e); continue; }
                if (e.repeat > 0) e.time += e.repeat; else pending.Remove(e);
                if (!e.owner.gameObject.activeInHierarchy && e.repeat > 0) continue;
                var m = Messages.Find(e.owner.GetType(), e.method, 0);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called."); continue; }
                Messages.Call(e.owner, m, null);
            }
        }
    }
}
