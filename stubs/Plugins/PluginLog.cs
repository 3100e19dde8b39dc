// The plug-in stand-ins' own call log (not a plug-in class): every call to an ad, analytics, store, dialog or social
// stand-in is written to the console and kept here, so the host can print what they were told.
using System.Collections.Generic;

public static class PluginLog
{
    public static readonly List<string> Calls = new List<string>();

    /// <summary>Forgets the calls and every handler added to the plug-ins' events, as a new run of the program would.</summary>
    public static void Reset()
    {
        Calls.Clear();
        AdMobAndroidManager.receivedAdEvent = null;
        AdMobAndroidManager.leavingApplicationEvent = null;
        EtceteraAndroidManager.twoFieldPromptFinishedWithTextEvent = null;
        TwitterAndroidManager.twitterInitializedEvent = null;
        TwitterAndroidManager.loginDidSucceedEvent = null;
        TwitterAndroidManager.loginDidFailEvent = null;
        TwitterAndroidManager.requestSucceededEvent = null;
        TwitterAndroidManager.requestFailedEvent = null;
        FacebookManager.loginSucceededEvent = null;
        FacebookManager.loginFailedEvent = null;
        FacebookManager.dialogFailedEvent = null;
        FacebookManager.dialogCompletedEvent = null;
        FacebookManager.dialogDidNotCompleteEvent = null;
        BillingAndroidManager.purchaseSucceededEvent = null;
        BillingAndroidManager.purchaseFailedEvent = null;
        BillingAndroid.paidReceipt = null;
    }

    internal static void Add(string call)
    {
        Calls.Add(call);
        UnityEngine.Debug.Log("[plug-in] " + call);
    }
}
