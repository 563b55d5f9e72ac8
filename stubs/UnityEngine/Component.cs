// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour and message dispatch by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        // Lifecycle state; declared here so that Instantiate, which copies fields below Component, leaves it fresh.
        internal bool awoken, started, enabledCalled;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
        /// <summary>
        /// Any string can be set as a tag in this stub, unlike Unity, which throws when a tag is
        /// assigned that is not defined in the project's tag list.
        /// </summary>
        public string tag { get { return go.tag; } set { go.tag = value; } }
        /// <summary>
        /// A tag that is not defined simply compares unequal here and gives false, unlike Unity,
        /// which reports an error for an undefined tag.
        /// </summary>
        public bool CompareTag(string tag) { return go.tag == tag; }

        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(string type) { return go.GetComponent(type); }
        public Component[] GetComponents(Type type) { return go.GetComponents(type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { go.GetComponents(results); }
        public Component GetComponentInChildren(Type type, bool includeInactive = false) { return go.GetComponentInChildren(type, includeInactive); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return go.GetComponentsInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { go.GetComponentsInChildren(includeInactive, results); }
        public Component GetComponentInParent(Type type) { return go.GetComponentInParent(type); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return go.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessage(methodName, value, options); }
        public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.BroadcastMessage(methodName, parameter, options); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { go.BroadcastMessage(methodName, options); }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessageUpwards(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        bool enabledField = true;
        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (go != null && go.activeInHierarchy && !destroyed) EngineHost.OnEnabledChanged(this, value);
            }
        }
        public bool isActiveAndEnabled { get { return enabledField && go != null && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; } = true;

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.Find(GetType(), methodName, value == null ? -1 : 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            object[] args = m.GetParameters().Length == 1 ? new[] { value } : new object[0];
            var routine = m.Invoke(this, args) as IEnumerator;
            return routine == null ? null : Coroutines.Start(this, routine, methodName);
        }
        public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
        public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c.methodName == methodName); }
        public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, c => c.root == routine); }
        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, c => c == routine); }
        public void StopAllCoroutines() { Coroutines.Stop(this, c => true); }

        public void Invoke(string methodName, float time) { Invokes.Add(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Invokes.Add(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Invokes.Cancel(this, null); }
        public void CancelInvoke(string methodName) { Invokes.Cancel(this, methodName); }
        public bool IsInvoking() { return Invokes.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return Invokes.IsInvoking(this, methodName); }
    }

    // Finds and calls message methods by name, private ones included, as Unity does.
    static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        // argCount: 0 for none, 1 for one, -1 for either (zero preferred).
        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (cache.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                var candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && !m.IsGenericMethodDefinition).ToList();
                found = candidates.FirstOrDefault(m => m.GetParameters().Length == (argCount == 1 ? 1 : 0))
                    ?? candidates.FirstOrDefault(m => m.GetParameters().Length <= 1);
                if (found != null) break;
            }
            cache[key] = found;
            return found;
        }

        internal static object Call(Component target, MethodInfo m, object arg)
        {
            var ps = m.GetParameters();
            object[] args = ps.Length == 0 ? new object[0] : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            object result;
            try { result = m.Invoke(m.IsStatic ? null : target, args); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
            if (result is IEnumerator routine && target is MonoBehaviour mb && m.ReturnType == typeof(IEnumerator)) Coroutines.Start(mb, routine, m.Name);
            return result;
        }

        // Calls a lifecycle or engine message on one component if it has it.
        internal static bool Invoke(Component c, string name, object arg = null, int argCount = 0)
        {
            MethodInfo m = Find(c.GetType(), name, argCount);
            if (m == null) return false;
            Call(c, m, arg);
            return true;
        }

        // SendMessage: every enabled-or-not MonoBehaviour on the object that has the method.
        internal static bool Send(GameObject go, string name, object arg)
        {
            bool any = false;
            if (!go.activeInHierarchy) return false;
            foreach (Component c in go.components.ToList())
            {
                if (c.destroyed || !(c is MonoBehaviour)) continue;
                MethodInfo m = Find(c.GetType(), name, arg == null ? -1 : 1);
                if (m == null) continue;
                if (m.GetParameters().Length == 1 && arg != null && !m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)) continue;
                Call(c, m, arg);
                any = true;
            }
            return any;
        }
    }
}
