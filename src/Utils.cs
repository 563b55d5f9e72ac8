/*
 * General helpers: get-or-add for components, a search of an object's descendants by name, the
 * list of a transform's direct children, and iTween calls bound to one object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class Utils
{
    /// <summary>
    /// iTween calls on one object, as returned by the iTween() extension.
    /// </summary>
    public class iTweenTarget
    {
        readonly GameObject target;

        public iTweenTarget(GameObject target)
        {
            this.target = target;
        }

        public void Stop()
        {
            global::iTween.Stop(target);
        }

        public void MoveTo(Hashtable args)
        {
            global::iTween.MoveTo(target, args);
        }
    }

    public static T GetOrAddComponent<T>(this GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        if (component == null)
        {
            component = go.AddComponent<T>();
        }
        return component;
    }

    public static T GetOrAddComponent<T>(this Component component) where T : Component
    {
        return component.gameObject.GetOrAddComponent<T>();
    }

    /// <summary>
    /// Searches all descendants, depth first, and returns the first one with the name, or null.
    /// </summary>
    public static GameObject GetChildByName(this GameObject go, string name)
    {
        foreach (Transform child in go.transform)
        {
            if (child.name == name)
            {
                return child.gameObject;
            }
            GameObject found = child.gameObject.GetChildByName(name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public static List<Transform> childrenList(Transform transform)
    {
        List<Transform> list = new List<Transform>();
        foreach (Transform child in transform)
        {
            list.Add(child);
        }
        return list;
    }

    public static iTweenTarget iTween(this GameObject go)
    {
        return new iTweenTarget(go);
    }
}
