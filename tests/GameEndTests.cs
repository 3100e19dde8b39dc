/*
 * Tests the end-of-battle panel: a won battle turning team A's counters into the player's exp and
 * opening the next mission, the commander's exp bar filling from the old share of the level step
 * to the new one, and the top level showing no next threshold. Each test starts a Champion battle
 * on a saved player, sets team A's counters, builds the panel parts and calls Init with the
 * result.
 */
using UnityEngine;
using Xunit;

public class GameEndTests : EngineTest
{
    [Fact]
    public void AWonMissionTurnsTheTeamsCountersIntoExpAndOpensTheNextMissionOnTheMap()
    {
        Battle.Start(GameController.BattleMode.Champion, p =>
        {
            p.playerName = "Ann";
            p.exp = 100;
            p.level_Selected = 1;
            p.levels[0] = (byte)BaseData.LEVEL.DONE_0_0_0;
            p.levels[1] = (byte)BaseData.LEVEL.NEW;
        });
        // Init rounds an expAdd of 249.6 to 250, giving 100 + 250 = 350 exp.
        TeamA._instance.expAdd = 249.6f;
        TeamA._instance.unitsKilled = 5;
        TeamA._instance.unitsLost = 2;
        GameEndUI end = Battle.SceneObject<GameEndUI>("SuccessPanel", e => Battle.EndPanelParts(e.gameObject));

        end.Init(true);

        Assert.Equal(250, end._expAdd);
        Assert.Equal(350, Player._instance.exp);
        Assert.Equal(5, Player._instance.killed);
        Assert.Contains("Lv1 (350/", end.transform.Find("Cammander/Exp").GetComponent<SpriteText>().Text);

        // The next run's level map shows mission 2 and nothing after it.
        Engine.Reset();
        Startup.CreateGameController();
        GameController._instance.languageMgr.ReadJsonFileWithStrings("menuText", LanguageType.en);
        BattleUI map = Battle.LevelMap();
        Engine.Step();
        // levels[1] was NEW and is DONE_0_0_0 after the win. The map shows mission index 2 as
        // active and index 3 as hidden.
        Assert.Equal((byte)BaseData.LEVEL.DONE_0_0_0, Player._instance.levels[1]);
        Assert.True(map.levels[2].active);
        Assert.Equal("Mission 02", map.levels[2].transform.Find("Label").GetComponent<SpriteText>().Text);
        Assert.False(map.levels[3].active);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheCommandersBarShowsTheShareOfTheLevelsStepEarnedBeforeAndAfterTheBattle()
    {
        // Level 3 runs from EXP_LADDER[1] (850) to EXP_LADDER[2] (2750).
        Battle.Start(GameController.BattleMode.Champion, p => p.exp = 1230);
        TeamA._instance.expAdd = 380;
        GameEndUI end = Battle.SceneObject<GameEndUI>("FailedPanel", e => Battle.EndPanelParts(e.gameObject));

        // 1230 is (1230 - 850) / 1900 = 0.2 of the step. After 380 more exp the share is (1610 -
        // 850) / 1900 = 0.4, which the bar reaches over the 3 seconds of frames.
        end.Init(false);
        UIProgressBar bar = end.transform.Find("Cammander/expBar").GetComponent<UIProgressBar>();
        Assert.Equal(0.2f, bar.Value, 3);
        Engine.RunFor(3);
        Assert.Equal(0.4f, bar.Value, 1);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ACommanderReachingTheTopLevelEndsTheExpBarWithNoNextThreshold()
    {
        // EXP_LADDER[22] plus 170000 takes the commander to Lv25, where the label shows -- in
        // place of a next threshold.
        Battle.Start(GameController.BattleMode.Champion, p => p.exp = BaseData.EXP_LADDER[22]);
        TeamA._instance.expAdd = 170000;
        GameEndUI end = Battle.SceneObject<GameEndUI>("SuccessPanel", e => Battle.EndPanelParts(e.gameObject));

        end.Init(true);
        Engine.RunFor(5f);

        int exp = BaseData.EXP_LADDER[22] + 170000;
        Assert.Equal("Lv25 (" + exp + "/ -- )", end.transform.Find("Cammander/Exp").GetComponent<SpriteText>().Text);
        Assert.Empty(Engine.Errors);
    }
}
