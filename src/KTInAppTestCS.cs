/*
 * Tests KTInApp. OnGUI draws four buttons that buy three sample products or restore purchases, and
 * each result handler just prints what it received. One second after enabling, the component
 * registers five product ids with names and subscribes to all four events; OnDisable unsubscribes
 * them again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KTInAppTestCS : MonoBehaviour
{

    void Start()
    {

    }

    void OnGUI()
    {


        // Rects are x, y, width and height in screen pixels, so the buttons stack at 100-pixel
        // steps down from y 100.
        if (GUI.Button(new Rect(100, 100, 100, 50), "Remove Ads"))
        {
            KTInApp.SharedController().Purchase("com.example.sampleapp.removeads");
        }

        if (GUI.Button(new Rect(100, 200, 100, 50), "1200 KT"))
        {
            // Only this purchase passes a username; the others leave it null.
            KTInApp.SharedController().Purchase("com.example.sampleapp.1200KTions", "testusername");
        }

        if (GUI.Button(new Rect(100, 300, 100, 50), "Restore"))
        {
            KTInApp.SharedController().RestorePurchases();
        }

        if (GUI.Button(new Rect(100, 400, 100, 50), "550 KT"))
        {
            KTInApp.SharedController().Purchase("com.example.sampleapp.550KTions");
        }
    }

    void OnEnable()
    {
        StartCoroutine(SetupInAppIds());
    }

    void OnDisable()
    {
        KTInApp.SharedController().KTPurchaseSuccessful -= PurchaseSuccessful;
        KTInApp.SharedController().KTPurchaseFailed -= PurchaseFailed;
        KTInApp.SharedController().KTRestorePurchaseSuccessful -= RestoreSuccessful;
        KTInApp.SharedController().KTRestorePurchaseFailed -= RestoreFailed;
    }

    IEnumerator SetupInAppIds()
    {
        // By the time this wait ends, every object loaded with the scene has run Awake, so
        // SharedController can return the registered KTInApp.
        yield return new WaitForSeconds(1);

        // The two arrays are passed side by side, with the id count sent along as maxCount; here
        // both hold five entries.
        string[] inappIds = new string[] { "com.example.sampleapp.removeads", "com.example.sampleapp.1200KTions", "com.example.sampleapp.200KTions", "com.example.sampleapp.weapon2", "com.example.sampleapp.550KTions" };
        string[] names = new string[] { "Remove Ads", "1200 KTions", "200 KTions", "Weapon 2", "550 KTions" };

        KTInApp.SharedController().InitializeInApps(inappIds, names, true, true);
        KTInApp.SharedController().KTPurchaseSuccessful += PurchaseSuccessful;
        KTInApp.SharedController().KTPurchaseFailed += PurchaseFailed;
        KTInApp.SharedController().KTRestorePurchaseSuccessful += RestoreSuccessful;
        KTInApp.SharedController().KTRestorePurchaseFailed += RestoreFailed;
    }

    void PurchaseSuccessful(string productId)
    {

        print("purchase success of " + productId);
    }

    void PurchaseFailed(string error)
    {
        print("purchase failed with error " + error);
    }

    void RestoreFailed(string error)
    {
        print("restore failed with error " + error);
    }

    void RestoreSuccessful(string productId)
    {
        print("restore success of " + productId);
    }
}
