/*
 * Web helpers run as coroutines. CheckInternetReachability answers through its callback whether the
 * device has a network connection.
 */
using System;
using System.Collections;
using UnityEngine;

public static class WebUtils
{
    public static IEnumerator CheckInternetReachability(Action<bool> callback)
    {
        bool isReachable = InternetReachabilityChecker.instance.isInternetReachable;
        if (callback != null)
        {
            callback(isReachable);
        }
        yield break;
    }
}
