// Stand-in for the Unity engine: UnityEngine.Object (identity, destroy, instantiate, find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int nextId = 1;
        readonly int instanceId = nextId++;
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return instanceId; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && destroyed); }
        public override int GetHashCode() { return instanceId; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        // Destroy takes effect at the end of the frame (or after t seconds).
        public static void Destroy(Object obj, float t = 0f) { if (!IsNull(obj)) EngineHost.ScheduleDestroy(obj, t); }
        /// <summary>
        /// allowDestroyingAssets is ignored in this stub, so any object is destroyed. Unity refuses
        /// to destroy an asset unless that argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { if (!IsNull(obj)) EngineHost.DestroyNow(obj); }
        public static void DestroyObject(Object obj, float t = 0f) { Destroy(obj, t); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keptOnLoad = true;
        }

        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false, null); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false, null); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Cloner.Clone(original, parent, instantiateInWorldSpace, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, null, false, Tuple.Create(position, rotation)); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Cloner.Clone(original, parent, true, Tuple.Create(position, rotation)); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldSpace) where T : Object { return (T)Instantiate((Object)original, parent, worldSpace); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

        // Finds only active objects of the loaded scenes, as Unity does.
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var result = new List<Object>();
            foreach (GameObject go in EngineHost.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsAssignableFrom(typeof(GameObject))) result.Add(go);
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c) && !c.destroyed) result.Add(c); // disabled components too, as Unity's
            }
            // The array's element type is the one asked for, as Unity's, so `as T[]` works.
            var typed = (Object[])Array.CreateInstance(type, result.Count);
            result.CopyTo(typed);
            return typed;
        }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
    }

    // Deep copy of a GameObject hierarchy (or a component's object) with references inside it remapped,
    // as Unity's Instantiate does with serialized fields.
    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Tuple<Vector3, Quaternion> placement)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var copy = (Object)CopyPlain(original, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            using (EngineHost.DeferLifecycle())
            {
                clone = CloneTree(sourceGo, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component src && !(src is Transform))
                        CopyFields(src, pair.Value, map);
                clone.name = sourceGo.name + "(Clone)";
                Transform t = clone.transform;
                if (placement != null)
                {
                    t.SetParent(parent, false);
                    t.position = placement.Item1;
                    t.rotation = placement.Item2;
                }
                else if (parent != null)
                {
                    Vector3 wp = sourceGo.transform.position; Quaternion wr = sourceGo.transform.rotation;
                    t.SetParent(parent, false);
                    if (worldSpace) { t.position = wp; t.rotation = wr; }
                }
            }
            if (original is Component) return (Object)map[original];
            return clone;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, true);
            map[src] = go;
            go.tag = src.tag; go.layer = src.layer;
            go.activeSelfField = src.activeSelfField;
            Transform st = src.transform, t = go.transform;
            map[st] = t;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                var nc = (Component)RuntimeHelpers_CreateUninitialized(c.GetType());
                map[c] = nc;
                go.AttachComponent(nc);
                EngineHost.OnComponentAdded(nc);
            }
            foreach (Transform child in st.children.ToList())
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.SetParent(t, false);
            }
            return go;
        }

        static object RuntimeHelpers_CreateUninitialized(Type type)
        {
            try { return Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type); }
        }

        static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        /// <summary>
        /// Every instance field not marked NonSerialized is copied, private ones included. Unity's
        /// Instantiate copies only serialized fields and leaves the rest as the new instance's
        /// constructor sets them.
        /// </summary>
        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in AllFields(src.GetType()))
                if (!f.IsDefined(typeof(NonSerializedAttribute), false)) f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (value is Object uo) return map.TryGetValue(uo, out object m) ? m : value;
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is Delegate) return value;
            // Through map, an array, list or Serializable object that is reached twice stays
            // shared between the copied fields. Unity's serializer gives each such reference its
            // own copy.
            if (map.TryGetValue(value, out object done)) return done;
            if (value is Array arr)
            {
                var copy = Array.CreateInstance(type.GetElementType(), arr.Length);
                map[value] = copy;
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                map[value] = list;
                foreach (object item in (IList)value) list.Add(CopyValue(item, map));
                return list;
            }
            if (type.IsValueType) return value;
            if (type.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = RuntimeHelpers_CreateUninitialized(type);
                map[value] = copy;
                foreach (FieldInfo f in AllFields(type)) f.SetValue(copy, CopyValue(f.GetValue(value), map));
                return copy;
            }
            // A reference to any other class stays shared with the original here. Unity does not
            // carry such an unserialized field over to the clone.
            return value;
        }

        /// <summary>
        /// Objects that are not GameObjects are copied field by field without copying arrays, lists
        /// or nested objects, so the clone shares them with the original. Unity builds this copy
        /// from serialized data.
        /// </summary>
        internal static object CopyPlain(Object original, Dictionary<object, object> map)
        {
            object copy = RuntimeHelpers_CreateUninitialized(original.GetType());
            for (Type t = original.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.DeclaringType != typeof(Object) || f.Name != "instanceId") f.SetValue(copy, f.GetValue(original));
            return copy;
        }
    }
}
