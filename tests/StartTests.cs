/*
 * Restarts the game with Engine.Reset under screen sizes and a language given through environment
 * variables, and checks what the game controller picks at start. One test saves from a first
 * start, then runs the loading scene under another screen and language. The other test
 * instantiates a second GameController prefab and checks that the first controller and its player
 * are kept.
 */
using System;
using UnityEngine;
using Xunit;

public class StartTests : EngineTest
{
    [Fact]
    public void TheStartFromTheLoadingScenePicksTheDeviceAndLanguageAndLoadsTheSavedGold()
    {
        Environment.SetEnvironmentVariable("STANDIN_SCREEN", "1024x600");
        Engine.Reset();
        Startup.CreateGameController();
        // A 1024x600 screen is taken as the _kindle device.
        Assert.Equal(GameController.DeviceGen._kindle, GameController._instance.deviceGen);
        Player._instance.playerName = "Ann";
        Player._instance.gold = 777;
        Player._instance.Save();

        Environment.SetEnvironmentVariable("STANDIN_SCREEN", "960x640");
        Environment.SetEnvironmentVariable("STANDIN_LANGUAGE", "Chinese");
        Engine.Reset();
        SpriteText tip = Startup.RunLoadingScene();

        // A 960x640 screen gives _2x, and the saved name and gold load through the loading scene.
        Assert.Equal(GameController.DeviceGen._2x, GameController._instance.deviceGen);
        Assert.Equal(960, Screen.width);
        LanguageManager zh_Hans = new LanguageManager();
        zh_Hans.ReadJsonFileWithStrings("loadText", LanguageType.zh_Hans);
        // The tip shown must be one of the Simplified Chinese loading strings, which are read
        // separately here for comparison.
        Assert.Contains(tip.Text, zh_Hans.TextStrings.Values);
        Assert.Equal("Main", Application.loadedLevelName);
        Assert.Equal("Ann", Player._instance.playerName);
        Assert.Equal(777, Player._instance.gold);
    }

    [Fact]
    public void ASecondGameControllerInALoadedSceneLeavesTheKeptOnesFontsAndPlayer()
    {
        Startup.CreateGameController();
        GameController game = GameController._instance;
        Player player = Player._instance;
        // The font the stand-in's Resources.Load cannot give as a texture.
        Texture font = game.fontInailMat.mainTexture = new Texture2D();
        UnityEngine.Object.Instantiate(Resources.Load("Prefab/Game/GameController"));
        Engine.Step();

        Assert.Same(game, GameController._instance);
        Assert.Same(player, Player._instance);
        // The kept controller's font texture is not replaced by the second controller's.
        Assert.Same(font, game.fontInailMat.mainTexture);
    }
}
