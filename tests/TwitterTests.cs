/*
 * Follows the Twitter share flow through the Android manager's static events and reads the plugin
 * call log. A share waits for the initialized event before showing the login dialog. It posts the
 * invite once login succeeds. The request's result closes the progress dialog with one alert. A
 * failed login raises the failure alert and posts nothing.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class TwitterTests : EngineTest
{
    /// <summary>The default invite, with the download link put in.</summary>
    static int Tweets() { return PluginLog.Calls.Count(c => c.StartsWith("TwitterAndroid.postUpdate(") && c.EndsWith(" http://download.example/game)")); }

    public TwitterTests()
    {
        // The manager is a static singleton; a new run of the program starts without it.
        typeof(TwitterManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>
    /// Matches whole calls exactly, unlike Tweets, which matches by start and end.
    /// </summary>
    static int Count(string call) { return PluginLog.Calls.Count(c => c == call); }

    static void ManagerPrefab() { Battle.Prefab("Prefab/PlugIn/Android/TwitterAndroidManager", typeof(TwitterAndroidManager)); }

    [Fact]
    public void TheTwitterButtonPostsTheInviteOnceAfterThePluginLogsIn()
    {
        Startup.CreateGameController();
        ManagerPrefab();
        BattleUI map = Battle.LevelMap();

        // The tap creates the manager but shows no login until the plugin reports it is
        // initialized.
        map.SendMessage("OnTapTwitter");
        Assert.NotNull(Object.FindObjectOfType(typeof(TwitterAndroidManager)));
        Assert.Equal(0, Count("TwitterAndroid.showLoginDialog()"));
        TwitterAndroidManager.twitterInitializedEvent();
        Assert.Equal(1, Count("TwitterAndroid.showLoginDialog()"));
        TwitterAndroidManager.loginDidSucceedEvent("ann");

        Assert.Equal(1, Tweets());
        Assert.Equal(1, Count("EtceteraAndroid.showProgressDialog(Loading, Please Wait...)"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void APostsResultClosesTheWaitWithOneAlertAndAFailedLoginSaysNothingWasSent()
    {
        Startup.CreateGameController();
        ManagerPrefab();
        Engine.RunFor(3);
        // An empty message posts the default invite, which Tweets counts.
        TwitterManager.Instance.PostTwitter(string.Empty);
        TwitterAndroidManager.twitterInitializedEvent();
        TwitterAndroidManager.loginDidSucceedEvent("ann");

        TwitterAndroidManager.requestSucceededEvent(null);
        // The repeated success event adds neither a second alert nor a second hide.
        TwitterAndroidManager.requestSucceededEvent(null);
        Assert.Equal(1, Count("EtceteraAndroid.showAlert(Success, Your Tweet has been sent!, OK)"));
        Assert.Equal(1, Count("EtceteraAndroid.hideProgressDialog()"));

        Engine.RunFor(2.5f);
        TwitterManager.Instance.PostTwitter(string.Empty);
        // The next post shows the login dialog again.
        Assert.Equal(2, Count("TwitterAndroid.showLoginDialog()"));
        TwitterAndroidManager.loginDidFailEvent("cancelled");
        Assert.Equal(1, Count("EtceteraAndroid.showAlert(Failed, Your Tweet hasn't been sent!, OK)"));
        // Still one tweet, because the failed login sent nothing.
        Assert.Equal(1, Tweets());
    }
}
