// Stand-in for the ChartBoost Android plug-in (ChartBoostAndroid): calls are only logged (PluginLog); no
// interstitial is ever cached or shown.
public static class ChartBoostAndroid
{
    public static void init(string appId, string appSignature) { PluginLog.Add("ChartBoostAndroid.init(" + appId + ", " + appSignature + ")"); }
    public static void cacheInterstitial(string location) { PluginLog.Add("ChartBoostAndroid.cacheInterstitial(" + location + ")"); }
    public static bool hasCachedInterstitial(string location) { return false; }
    public static void showInterstitial(string location) { PluginLog.Add("ChartBoostAndroid.showInterstitial(" + location + ")"); }
}
