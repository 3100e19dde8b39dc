/*
 * Fires the ad manager's events by hand and checks the gold paid, the saved click day and the
 * banner calls that the plugin log records.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class AdTests : EngineTest
{
    static int Count(string call) { return PluginLog.Calls.Count(c => c == call); }

    [Fact]
    public void AClickOnTheBannerPays5000SavesTheDayAndKeepsTheBannerAwayThatDay()
    {
        Startup.CreateGameController();

        AdMobAndroidManager.leavingApplicationEvent();

        Assert.Equal(5000, Player._instance.gold);
        Assert.Equal(1, Count("AdMobAndroid.destroyBanner()"));
        // EMIT_DA holds the time of the click, so it must parse to a moment within the last
        // minute.
        Assert.InRange(DateTime.Now - DateTime.Parse(PlayerPrefs.GetString("EMIT_DA")), TimeSpan.Zero, TimeSpan.FromMinutes(1));

        // A banner popped on the day of a click is destroyed again, never created.
        GameController._instance.PopBanner(640, 540);

        Assert.True(GameController._instance.ifHasClickAdToday());
        Assert.Equal(0, PluginLog.Calls.Count(c => c.StartsWith("AdMobAndroid.createBanner")));
        Assert.Equal(2, Count("AdMobAndroid.destroyBanner()"));
    }

    [Fact]
    public void LaterClicksPay10000AndADayAfterTheBannerComesBackCachedOrNew()
    {
        Startup.CreateGameController();
        // Setting the click to just over a day ago means no click has happened today.
        PlayerPrefs.SetString("EMIT_DA", DateTime.Now.AddDays(-1).AddMinutes(-1).ToString());
        GameController._instance.PopBanner(640, 540);
        Assert.False(GameController._instance.ifHasClickAdToday());
        Assert.Equal(1, Count("AdMobAndroid.createBanner(phone320x50, 640, 540)"));

        AdMobAndroidManager.receivedAdEvent();
        Assert.True(GameController._instance.isAdCached);
        // With an ad cached, a second pop creates no new banner and only shows it again, so the
        // create count stays at one while the hide call count reaches two.
        GameController._instance.PopBanner(640, 540);
        Assert.Equal(1, Count("AdMobAndroid.createBanner(phone320x50, 640, 540)"));
        Assert.Equal(2, Count("AdMobAndroid.hideBanner(False)"));

        AdMobAndroidManager.leavingApplicationEvent();
        // This second click pays 10000 instead of the first click's 5000, and it also clears the
        // cached ad.
        Assert.Equal(10000, Player._instance.gold);
        Assert.False(GameController._instance.isAdCached);
    }
}
