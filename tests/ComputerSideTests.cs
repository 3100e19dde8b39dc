/*
 * Checks which commander script TeamB gets for each battle mode, and that a campaign commander
 * sends units in over time. The mode on GameController is read when TeamB is added.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ComputerSideTests : EngineTest
{
    /// <summary>
    /// Returns the active BaseBody components anywhere under TeamB.
    /// </summary>
    static BaseBody[] UnitsOfTeamB() { return TeamB._instance.GetComponentsInChildren<BaseBody>(); }

    [Fact]
    public void ACampaignCommanderReinforcesTeamBWithWavesOnItsTimers()
    {
        new GameObject("Basecamps");
        Battle.Prefab("Prefab/GUI/In/Level", typeof(PackedSprite));
        Battle.Start(GameController.BattleMode.Champion);

        // At 4.5 seconds in, the commander exists but has sent nothing.
        Engine.RunFor(4.5f);
        Assert.NotNull(TeamB._instance.GetComponent<BaseAI>());
        Assert.Empty(UnitsOfTeamB());

        // After 34.5 seconds in all, there must be at least two units, each an E1 or E2 of level 1
        // to 3 and facing -1.
        Engine.RunFor(30f);
        BaseBody[] units = UnitsOfTeamB();
        Assert.True(units.Length >= 2, units.Length + " units");
        Assert.All(units, u =>
        {
            Assert.True(u is E1 || u is E2, u.GetType().Name);
            Assert.InRange(u.__level, 1, 3);
            Assert.Equal(-1, u.__direction);
        });
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EndlessNightsGetTheirCommanderAndTrainingNone()
    {
        Startup.CreateGameController();

        // Each TeamB takes the mode set just before it is added.
        GameController._instance.battleMode = GameController.BattleMode.Zombie;
        TeamB night = new GameObject("TeamB").AddComponent<TeamB>();
        GameController._instance.battleMode = GameController.BattleMode.Train;
        TeamB training = new GameObject("TeamB").AddComponent<TeamB>();

        Assert.NotNull(night.GetComponent<EndlessAI>());
        Assert.Null(training.GetComponent<TestAI>());
        Assert.Null(training.GetComponent<RobotAI>());
    }
}
