// Stand-in for the NGUI plugin: EventDelegate, a callback that UI components keep in lists and run.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

/// <summary>
/// A method on a component is kept as its target and name, as a scene stores it, so a copied
/// object calls the copy's method; any other callback is kept as it is.
/// </summary>
[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    [NonSerialized] Callback mCallback;

    /// <summary>
    /// A one-shot delegate is removed from its list after it has run.
    /// </summary>
    public bool oneShot;

    public EventDelegate(Callback call)
    {
        MonoBehaviour target = call.Target as MonoBehaviour;
        if (target != null)
        {
            mTarget = target;
            mMethodName = call.Method.Name;
        }
        else
            mCallback = call;
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    public bool Execute()
    {
        if (mCallback != null)
        {
            mCallback();
            return true;
        }
        if (mTarget == null || string.IsNullOrEmpty(mMethodName))
            return false;
        for (Type t = mTarget.GetType(); t != null; t = t.BaseType)
        {
            MethodInfo method = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (method == null)
                continue;
            try
            {
                method.Invoke(mTarget, null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            return true;
        }
        Debug.LogWarning("EventDelegate: " + mTarget.GetType().Name + " has no method " + mMethodName + "()");
        return false;
    }

    bool Same(Callback call)
    {
        if (mCallback != null)
            return mCallback == call;
        return ReferenceEquals(mTarget, call.Target) && mMethodName == call.Method.Name;
    }

    /// <summary>
    /// Runs every delegate of the list in order; one-shot ones are then removed.
    /// </summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
            return;
        for (int i = 0; i < list.Count; )
        {
            EventDelegate del = list[i];
            if (del != null)
                del.Execute();
            if (i < list.Count && list[i] == del && del != null && del.oneShot)
                list.RemoveAt(i);
            else
                i++;
        }
    }

    /// <summary>
    /// Adds the callback unless the list already holds it; returns the list's delegate for it.
    /// </summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot = false)
    {
        foreach (EventDelegate del in list)
            if (del != null && del.Same(callback))
                return del;
        EventDelegate added = new EventDelegate(callback);
        added.oneShot = oneShot;
        list.Add(added);
        return added;
    }
}
