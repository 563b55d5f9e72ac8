// Stand-in for the RageSpline plugin: Spline (its outline and corner enums), RageGroup and BetterDictionary.
using System.Collections.Generic;
using UnityEngine;

public class Spline
{
    public enum OutlineType
    {
        None = 0,
        Loop = 1,
        Free = 2
    }

    public enum CornerType
    {
        Default = 0,
        Beak = 1
    }
}

/// <summary>
/// A group of splines under one object: Visible turns every renderer below it on or off.
/// </summary>
public class RageGroup : RageHandle
{
    [SerializeField] private bool _visible = true;

    public bool Visible
    {
        get { return _visible; }
        set
        {
            _visible = value;
            foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
                r.enabled = value;
        }
    }
}

/// <summary>
/// A dictionary that Unity can serialize.
/// </summary>
[System.Serializable]
public class BetterDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
}
