// Stand-in for the Twitter and Facebook Android plug-ins (TwitterAndroid, TwitterAndroidManager, FacebookAndroid,
// FacebookManager): calls are only logged (PluginLog); no sign-in ever succeeds and nothing is posted, so their
// events are raised only by a test's own call.
using System;
using UnityEngine;

public static class TwitterAndroid
{
    public static void init(string consumerKey, string consumerSecret) { PluginLog.Add("TwitterAndroid.init(" + consumerKey + ")"); }
    public static bool isLoggedIn() { return false; }
    public static void showLoginDialog() { PluginLog.Add("TwitterAndroid.showLoginDialog()"); }
    public static void postUpdate(string status) { PluginLog.Add("TwitterAndroid.postUpdate(" + status + ")"); }
}

public class TwitterAndroidManager : MonoBehaviour
{
    public static Action twitterInitializedEvent;
    public static Action<string> loginDidSucceedEvent;
    public static Action<string> loginDidFailEvent;
    public static Action<object> requestSucceededEvent;
    public static Action<string> requestFailedEvent;
}

public static class FacebookAndroid
{
    public static void init(string appId) { PluginLog.Add("FacebookAndroid.init(" + appId + ")"); }
    public static bool isSessionValid() { return false; }
    public static void login() { PluginLog.Add("FacebookAndroid.login()"); }
}

public class FacebookManager : MonoBehaviour
{
    public static Action loginSucceededEvent;
    public static Action<string> loginFailedEvent;
    public static Action<string> dialogFailedEvent;
    public static Action dialogCompletedEvent;
    public static Action dialogDidNotCompleteEvent;
}
