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

    static int Count(string call) { return PluginLog.Calls.Count(c => c == call); }

    static void ManagerPrefab() { Battle.Prefab("Prefab/PlugIn/Android/TwitterAndroidManager", typeof(TwitterAndroidManager)); }

    /// <summary>The level map panel with the children its Awake reads.</summary>
    static BattleUI LevelMap()
    {
        return Battle.SceneObject<BattleUI>("BattlePanel", ui =>
        {
            ui.battleUIMat = new Material(Shader.Find("Sprite/Vertex Colored"));
            ui.mapBGMat = new Material(Shader.Find("Sprite/Vertex Colored"));
            Battle.Child(ui.gameObject, "Map");
            Battle.Child(ui.gameObject, "Btn_Back");
            Battle.Child(Battle.Child(Battle.Child(ui.gameObject, "Target_Select"), "Info"), "Label_Description", typeof(SpriteText));
            GameObject iap = Battle.Child(ui.gameObject, "IAP");
            foreach (string part in new[] { "Pack1", "Pack2", "Pack3", "Country", "Profile", "Shop" })
                Battle.Child(Battle.Child(iap, part), "Label", typeof(SpriteText));
            Battle.Child(ui.gameObject, "Options");
        });
    }

    [Fact]
    public void TheTwitterButtonPostsTheInviteOnceAfterThePluginLogsIn()
    {
        Startup.CreateGameController();
        ManagerPrefab();
        BattleUI map = LevelMap();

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
        TwitterManager.Instance.PostTwitter(string.Empty);
        TwitterAndroidManager.twitterInitializedEvent();
        TwitterAndroidManager.loginDidSucceedEvent("ann");

        TwitterAndroidManager.requestSucceededEvent(null);
        TwitterAndroidManager.requestSucceededEvent(null);
        Assert.Equal(1, Count("EtceteraAndroid.showAlert(Success, Your Tweet has been sent!, OK)"));
        Assert.Equal(1, Count("EtceteraAndroid.hideProgressDialog()"));

        Engine.RunFor(2.5f);
        TwitterManager.Instance.PostTwitter(string.Empty);
        Assert.Equal(2, Count("TwitterAndroid.showLoginDialog()"));
        TwitterAndroidManager.loginDidFailEvent("cancelled");
        Assert.Equal(1, Count("EtceteraAndroid.showAlert(Failed, Your Tweet hasn't been sent!, OK)"));
        Assert.Equal(1, Tweets());
    }
}
