// Stand-in for the AdMob Android plug-in (AdMobAndroid, AdMobAndroidManager, AdMobAndroidAd): calls are only
// logged (PluginLog); no ad is ever loaded, shown or clicked, so its events are raised only by a test's own call.
using System;
using UnityEngine;

public enum AdMobAndroidAd { phone320x50 }

public static class AdMobAndroid
{
    public static void init(string publisherId) { PluginLog.Add("AdMobAndroid.init(" + publisherId + ")"); }
    public static void createBanner(AdMobAndroidAd type, float leftMargin, float topMargin)
    {
        PluginLog.Add("AdMobAndroid.createBanner(" + type + ", " + leftMargin + ", " + topMargin + ")");
    }
    public static void destroyBanner() { PluginLog.Add("AdMobAndroid.destroyBanner()"); }
    public static void hideBanner(bool shouldHide) { PluginLog.Add("AdMobAndroid.hideBanner(" + shouldHide + ")"); }
}

public class AdMobAndroidManager : MonoBehaviour
{
    public static Action receivedAdEvent;
    public static Action leavingApplicationEvent;
}
