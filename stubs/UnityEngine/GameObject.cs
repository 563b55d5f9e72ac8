// Stand-in for the Unity engine: GameObject (components, activation, find, messages).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's GameObject: components sit in a list with the Transform first, SetActive
    /// compares each object's activeInHierarchy before and after and passes the changes to
    /// EngineHost, and lookups and messages walk the Transform hierarchy.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        Transform t;
        internal bool activeSelfField = true;
        internal bool keptOnLoad;
        internal bool isAsset;

        /// <summary>
        /// Any string is accepted here, unlike Unity, which throws when the tag is not defined in
        /// the tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type c in components) AddComponent(c);
        }
        internal GameObject(string name, bool unused)
        {
            this.name = name;
            t = new Transform();
            AttachComponent(t);
            EngineHost.RegisterGameObject(this);
        }

        public Transform transform { get { return t; } }
        public GameObject gameObject { get { return this; } }

        internal void AttachComponent(Component c)
        {
            c.go = this;
            if (c is Transform tr && t != null && tr != t)
            {
                // A RectTransform replaces the plain Transform.
                tr.CopyFrom(t);
                components.Remove(t);
                t = tr;
                components.Insert(0, tr);
                return;
            }
            components.Add(c);
        }

        public bool activeSelf { get { return activeSelfField; } }
        public bool activeInHierarchy
        {
            get
            {
                if (isAsset || destroyed || !activeSelfField) return false;
                Transform p = t.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        [Obsolete("use SetActive")]
        public bool active { get { return activeSelf; } set { SetActive(value); } }
        public void SetActiveRecursively(bool state)
        {
            foreach (Transform c in t.children.ToList()) c.gameObject.SetActiveRecursively(state);
            SetActive(state);
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            var before = Subtree().Select(g => g.activeInHierarchy).ToList();
            var tree = Subtree().ToList();
            activeSelfField = value;
            for (int i = 0; i < tree.Count; i++)
            {
                bool now = tree[i].activeInHierarchy;
                if (now != before[i]) EngineHost.OnActiveChanged(tree[i], now);
            }
        }

        internal IEnumerable<GameObject> Subtree()
        {
            yield return this;
            foreach (Transform c in t.children.ToList())
                foreach (GameObject g in c.gameObject.Subtree()) yield return g;
        }

        /// <summary>
        /// An undefined tag simply gives false here, while Unity also logs an error.
        /// </summary>
        public bool CompareTag(string tag) { return this.tag == tag; }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            AttachComponent(c);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (r != null && GetComponent(r) == null && !r.IsAbstract) AddComponent(r);
            EngineHost.OnComponentAdded(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal IEnumerable<Component> Live() { return components.Where(c => !c.destroyed); }

        public Component GetComponent(Type type) { return Live().FirstOrDefault(type.IsInstanceOfType); }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(string type) { return Live().FirstOrDefault(c => c.GetType().Name == type); }
        public Component[] GetComponents(Type type) { return Live().Where(type.IsInstanceOfType).ToArray(); }
        public T[] GetComponents<T>() { return Live().OfType<T>().ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public Component GetComponentInChildren(Type type, bool includeInactive = false) { return GetComponentsInChildren(type, includeInactive).FirstOrDefault(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            if (!includeInactive && !activeInHierarchy && !isAsset) return list.ToArray();
            CollectChildren(type, includeInactive, list);
            return list.ToArray();
        }
        void CollectChildren(Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !activeSelfField) return;
            list.AddRange(Live().Where(type.IsInstanceOfType));
            foreach (Transform c in t.children) c.gameObject.CollectChildren(type, includeInactive, list);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }

        /// <summary>
        /// Inactive parents are searched too here, unlike Unity, whose GetComponentInParent without
        /// includeInactive skips inactive objects.
        /// </summary>
        public Component GetComponentInParent(Type type)
        {
            for (Transform p = t; p != null; p = p.parent)
            {
                Component c = p.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        /// <summary>
        /// includeInactive is ignored, so components of inactive parents are always returned, while
        /// Unity leaves them out when it is false.
        /// </summary>
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            for (Transform p = t; p != null; p = p.parent) list.AddRange(p.gameObject.GetComponents(type));
            return list.ToArray();
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray(); }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            foreach (GameObject g in Subtree().ToList()) if (g.activeInHierarchy) any |= Messages.Send(g, methodName, parameter);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            for (Transform p = t; p != null; p = p.parent) any |= Messages.Send(p.gameObject, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
        }

        // Finds an active object by name, or by a path such as "a/b".
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in EngineHost.LiveObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform p = go.transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    p = p.parent;
                    ok = p != null && p.name == parts[i];
                }
                if (ok && (!name.StartsWith("/") || p.parent == null)) return go;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return EngineHost.LiveObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            // Every shape other than the sphere gets a BoxCollider here, unlike Unity, which gives
            // capsules and cylinders a CapsuleCollider and planes and quads a MeshCollider.
            if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>(); else go.AddComponent<BoxCollider>();
            return go;
        }
    }
}
