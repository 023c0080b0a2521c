// Stand-in for the Prime31 Android plug-ins for in-app billing and banner ads.
// It is a plain working replacement: no store or ad network is reached. Billing answers on the next
// frame through GoogleIABManager's events (unpaid unless a test sets it paid); a banner is only recorded
// as shown, and no ad is ever received.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GoogleIAB
{
    // Test-only switches, set by no game code.
    public static bool Paid;
    public static bool Cancelled;
    public static readonly Dictionary<string, string> Prices = new Dictionary<string, string>();

    private static string publicKey;
    private static readonly List<string> owned = new List<string>();

    public static void init(string publicKey)
    {
        GoogleIAB.publicKey = publicKey;
        GoogleIABManager.Open();
    }

    // Answers with the owned skus and the known prices among those asked.
    public static void queryInventory(string[] skus)
    {
        List<string> purchases = new List<string>();
        Dictionary<string, string> prices = new Dictionary<string, string>();
        foreach (string sku in skus)
        {
            if (owned.Contains(sku) && !purchases.Contains(sku))
            {
                purchases.Add(sku);
            }
            if (Prices.ContainsKey(sku))
            {
                prices[sku] = Prices[sku];
            }
        }
        GoogleIABManager.Answer(() => GoogleIABManager.RaiseQueryInventorySucceeded(purchases, prices));
    }

    public static void purchaseProduct(string sku, string developerPayload)
    {
        if (Cancelled)
        {
            GoogleIABManager.Answer(() => GoogleIABManager.RaisePurchaseCancelled(sku));
        }
        else if (Paid)
        {
            if (!owned.Contains(sku))
            {
                owned.Add(sku);
            }
            GoogleIABManager.Answer(() => GoogleIABManager.RaisePurchaseSucceeded(sku));
        }
        else
        {
            GoogleIABManager.Answer(() => GoogleIABManager.RaisePurchaseFailed("Purchase of " + sku + " failed: unpaid"));
        }
    }
}

// Holds the result events; like a store, it answers on a later frame, from the Update of an object
// that init creates.
public class GoogleIABManager : MonoBehaviour
{
    public static event Action<string> purchaseSucceededEvent;
    public static event Action<string> purchaseFailedEvent;
    public static event Action<string> purchaseCancelledEvent;
    public static event Action<List<string>, Dictionary<string, string>> queryInventorySucceededEvent;

    private static GoogleIABManager instance;
    private static readonly List<Action> answers = new List<Action>();

    internal static void Open()
    {
        if (instance == null)
        {
            instance = new GameObject("GoogleIABManager").AddComponent<GoogleIABManager>();
        }
    }

    internal static void Answer(Action answer)
    {
        answers.Add(answer);
    }

    private void Update()
    {
        Action[] due = answers.ToArray();
        answers.Clear();
        foreach (Action answer in due)
        {
            answer();
        }
    }

    // Events can only be raised by their own class, so the answers come through these.
    internal static void RaisePurchaseSucceeded(string sku)
    {
        if (purchaseSucceededEvent != null)
        {
            purchaseSucceededEvent(sku);
        }
    }

    internal static void RaisePurchaseFailed(string error)
    {
        if (purchaseFailedEvent != null)
        {
            purchaseFailedEvent(error);
        }
    }

    internal static void RaisePurchaseCancelled(string sku)
    {
        if (purchaseCancelledEvent != null)
        {
            purchaseCancelledEvent(sku);
        }
    }

    internal static void RaiseQueryInventorySucceeded(List<string> purchases, Dictionary<string, string> prices)
    {
        if (queryInventorySucceededEvent != null)
        {
            queryInventorySucceededEvent(purchases, prices);
        }
    }
}

public enum AdMobAndroidAd
{
    smartBanner
}

public enum AdMobAdPlacement
{
    BottomCenter
}

public static class AdMobAndroid
{
    // Host side: whether a banner was created and not destroyed since.
    public static bool IsBannerShown { get; private set; }

    // No ads are requested here, so the ad unit and the test devices change nothing.
    public static void init(string adUnitId)
    {
    }

    public static void setTestDevices(string[] testDevices)
    {
    }

    public static void createBanner(AdMobAndroidAd ad, AdMobAdPlacement placement)
    {
        IsBannerShown = true;
    }

    public static void destroyBanner()
    {
        IsBannerShown = false;
    }

    // No ad is ever received, so the ad view has no height.
    public static float getAdViewHeight()
    {
        return 0f;
    }
}

public static class AdMobAndroidManager
{
    // Never raised here.
#pragma warning disable 0067
    public static event Action receivedAdEvent;
#pragma warning restore 0067
}
