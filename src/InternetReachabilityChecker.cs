/*
 * Tells whether the device has a network connection, as the system reports it in
 * Application.internetReachability; any kind of connection counts.
 */
using UnityEngine;

public class InternetReachabilityChecker
{
    static InternetReachabilityChecker _instance;
    public static InternetReachabilityChecker instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new InternetReachabilityChecker();
            }
            return _instance;
        }
    }

    public bool isInternetReachable
    {
        get
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
    }
}
