// Stand-in for the NGUI plugin: NGUITools, the hierarchy helpers.
using UnityEngine;

public static class NGUITools
{
    /// <summary>
    /// Instantiates the prefab under the parent with a local identity placement and the parent's
    /// layer.
    /// </summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab) as GameObject;
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>
    /// The first T on the object or on one of its parents, active or not.
    /// </summary>
    public static T FindInParents<T>(Transform trans) where T : Component
    {
        for (; trans != null; trans = trans.parent)
        {
            T comp = trans.GetComponent<T>();
            if (comp != null)
                return comp;
        }
        return null;
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        return go == null ? null : FindInParents<T>(go.transform);
    }

    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null)
            go.SetActive(state);
    }
}
