// Stand-in for the phone store's billing plug-in (BillingAndroid, BillingAndroidManager): a purchase is asked
// for by product id and answered by an event. It answers unpaid: every purchase fails, unless a test's own call
// has set paidReceipt, which pays the next purchase with that receipt.
using System;
using UnityEngine;

public static class BillingAndroid
{
    /// <summary>Set by a test's own call only: the next purchase is paid with this receipt.</summary>
    public static string paidReceipt;

    public static void purchaseProduct(string productId)
    {
        PluginLog.Add("BillingAndroid.purchaseProduct(" + productId + ")");
        string receipt = paidReceipt;
        paidReceipt = null;
        if (receipt != null)
        {
            if (BillingAndroidManager.purchaseSucceededEvent != null) BillingAndroidManager.purchaseSucceededEvent(receipt);
        }
        else if (BillingAndroidManager.purchaseFailedEvent != null) BillingAndroidManager.purchaseFailedEvent();
    }
}

public class BillingAndroidManager : MonoBehaviour
{
    /// <summary>A paid purchase, with the store's receipt.</summary>
    public static Action<string> purchaseSucceededEvent;
    public static Action purchaseFailedEvent;
}
