using System;
using UnityEngine;
using Xunit;

public class StartTests : EngineTest
{
    [Fact]
    public void TheStartPicksTheDeviceFromTheScreenAndLoadsTheSavedGold()
    {
        Environment.SetEnvironmentVariable("STANDIN_SCREEN", "1024x600");
        Engine.Reset();
        Startup.CreateGameController();
        Assert.Equal(GameController.DeviceGen._kindle, GameController._instance.deviceGen);
        Player._instance.playerName = "Ann";
        Player._instance.gold = 777;
        Player._instance.Save();

        Environment.SetEnvironmentVariable("STANDIN_SCREEN", "960x640");
        Engine.Reset();
        Startup.CreateGameController();
        Engine.Step();

        Assert.Equal(GameController.DeviceGen._2x, GameController._instance.deviceGen);
        Assert.Equal(960, Screen.width);
        Assert.Equal(LanguageType.en, GameController._instance.languageMgr.GetLanguage());
        Assert.Equal("Ann", Player._instance.playerName);
        Assert.Equal(777, Player._instance.gold);
    }
}
