/*
 * Checks the two analytics events a battle's end panel sends through the plugin log. PlayLevel
 * starts the level chosen on the player and runs the engine, then overwrites TeamA's counters and
 * builds the end panel. Each test calls Init with the outcome and looks for the exact GAME event
 * and the per-level event among PluginLog.Calls.
 */
using UnityEngine;
using Xunit;

public class AnalyticsTests : EngineTest
{
    /// <summary>A battle of the given level played for the given seconds, with its end panel and TeamA's counters.</summary>
    static GameEndUI PlayLevel(int level, float seconds, int killed, int lost, byte stayClicks)
    {
        Startup.CreateGameController();
        GameController._instance.languageMgr.ReadJsonFileWithStrings("gameText", LanguageType.en);
        Player._instance.level_Selected = level;
        GameController._instance.battleMode = (GameController.BattleMode)BaseData.level_mode[level];
        Application.LoadLevel("Loading");
        Engine.Step();
        TeamA team = Battle.SceneObject<TeamA>("TeamA");
        // The counters are written after the run, so whatever the battle itself counted is
        // replaced by the test's values before the panel reads them.
        Engine.RunFor(seconds);
        team.unitsKilled = killed;
        team.unitsLost = lost;
        team.pillboxChangeState = stayClicks;

        GameEndUI end = Battle.SceneObject<GameEndUI>("SuccessPanel", e => Battle.EndPanelParts(e.gameObject));
        return end;
    }

    [Fact]
    public void TheEndOfABattleReportsTheGameAndTheLevelWithTheBattlesCounters()
    {
        GameEndUI end = PlayLevel(4, 120, 7, 3, 2);
        // This is set after the battle but before Init, and the COUNTRY field of the event carries
        // it.
        Player._instance.countryId = 2;

        end.Init(true);

        // A run of 120 seconds is expected to show as GAME_TIME=2, and in the next test a run of 1
        // second as 0.
        Assert.Contains("FlurryAgent.logEvent(GAME, {COUNTRY=2, GAME_LEVEL=Level_3, GAME_TIME=2, PLAYER_LV=1, GAME_RESULT=WIN})", PluginLog.Calls);
        Assert.Contains("FlurryAgent.logEvent(Level_3, {GAME_TIME=2, PLAYER_LV=1, GAME_RESULT=WIN, KILL=7, LOST=3, STAY_CLICK=2})", PluginLog.Calls);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ALostSpecialLevelIsTaggedByItsRankAmongTheSpecialLevels()
    {
        PlayLevel(10, 1, 0, 4, 0).Init(false);

        Assert.Contains("FlurryAgent.logEvent(GAME, {COUNTRY=0, GAME_LEVEL=Special_2, GAME_TIME=0, PLAYER_LV=1, GAME_RESULT=LOSE})", PluginLog.Calls);
        Assert.Contains("FlurryAgent.logEvent(Special_2, {GAME_TIME=0, PLAYER_LV=1, GAME_RESULT=LOSE, KILL=0, LOST=4, STAY_CLICK=0})", PluginLog.Calls);
    }
}
