/*
 * Bridges C# to native in-app purchase code on iOS. InitializeInApps hands the product ids, the
 * names and this object's name to the native side, and Purchase and RestorePurchases start native
 * flows. Results come back as strings to the private handlers, which raise the matching C# events.
 * The first KTInApp to wake or enable becomes the shared instance returned by SharedController.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.SceneManagement;

public class KTInApp : MonoBehaviour
{
    

    private static KTInApp sharedInstance;

    public delegate void PurchaseSuccessful(string productId);
    public event PurchaseSuccessful KTPurchaseSuccessful;

    public delegate void PurchaseFailed(string error);
    public event PurchaseFailed KTPurchaseFailed;

    public delegate void RestorePurchaseSuccessful(string productId);
    public event RestorePurchaseSuccessful KTRestorePurchaseSuccessful;

    public delegate void RestorePurchaseFailed(string error);
    public event RestorePurchaseFailed KTRestorePurchaseFailed;
  
  
    void Awake()
    {
        // Only the first instance is kept; later ones never replace it, and the field is never
        // cleared.
        if (sharedInstance == null)
        {
            sharedInstance = this;
        }
    }

    void OnEnable()
    {
        if (sharedInstance == null)
        {
            sharedInstance = this;
        }
    }

    void Start()
    {
    
        DontDestroyOnLoad(gameObject);
    
    
    }

    public static KTInApp SharedController()
    {
        return sharedInstance;
    }

    /// <summary>
    /// "__Internal" binds to native functions linked into the iOS player rather than to a separate
    /// library.
    /// </summary>
    [DllImport("__Internal")]
    private static extern void initialize(string[] ids, string[] names, string objectName, bool showPurchaseAlerts, bool showRestoreAlerts, int maxCount);

    public void InitializeInApps(string[] ids, string[] names, bool showPurchaseAlerts, bool showRestoreAlerts)
    {
        // On other platforms, initialization does nothing.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            initialize(ids, names, gameObject.name, showPurchaseAlerts, showRestoreAlerts, ids.Length);
        }
    }

    void SimulatePurchaseSuccess()
    {
        InAppSuccessful("Purchase Success Simulation");
    }

    [DllImport("__Internal")]
    private static extern void purchase(string inAppId, string username);

    public void Purchase(string inAppId, string username = null)
    {
        purchase(inAppId, username);
    }

    [DllImport("__Internal")]
    private static extern void restore();

    public void RestorePurchases()
    {
        restore();
    }

    void InAppFailed(string result)
    {
        // The error text is the second underscore-separated piece; for example "failed_cancelled"
        // gives "cancelled", and "failed_user_cancelled" gives only "user".
        string[] parts = result.Split('_');
        string error = parts[1];
        KTPurchaseFailed(error);
    }

    void InAppSuccessful(string result)
    {
        KTPurchaseSuccessful(result);
    }

    void RestoreSuccessful(string result)
    {
        KTRestorePurchaseSuccessful(result);
    }

    void RestoreFailed(string result)
    {
        string[] parts = result.Split('_');
        string error = parts[1];
        KTRestorePurchaseFailed(error);
    }
}
