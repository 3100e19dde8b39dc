/*
 * Creates both team components and checks what each takes on wake: direction, layer and scan mask.
 * Each team's static hit layer is the other side's mask, and each takes its country buff. The
 * second test generates skill cards for an Online opponent that has none and reads them back
 * through getSkillStr.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TeamTests : EngineTest
{
    [Fact]
    public void EachSideTakesItsLayerTheOtherSidesMaskAndItsCountryBuff()
    {
        Startup.CreateGameController();
        Player._instance.countryId = 2;
        GameController._instance.battleMode = GameController.BattleMode.Online;
        // The opponent's info is set before TeamB wakes, and TeamB reads country 3 from it.
        TeamB.InitRobotInfo(3, "E1,2", "", "", 3);

        TeamA a = new GameObject("TeamA").AddComponent<TeamA>();
        TeamB b = new GameObject("TeamB").AddComponent<TeamB>();

        Assert.Equal(1, a.direction);
        Assert.Equal(LayerMask.NameToLayer("A"), a.teamLayer);
        Assert.Equal(BaseData.SCAN_LAYER_A, a.teamLayerVal);
        Assert.Equal(-1, b.direction);
        Assert.Equal(LayerMask.NameToLayer("B"), b.teamLayer);
        Assert.Equal(BaseData.SCAN_LAYER_B, b.teamLayerVal);
        Assert.Equal(b.teamLayerVal, TeamA.hitLayer);
        Assert.Equal(a.teamLayerVal, TeamB.hitLayer);
        Assert.Equal(2, a.countryId);
        // Country 2 gives team A a 1.1 power speed buff, and country 3 gives team B a 1.1 health
        // buff.
        Assert.Equal(1.1f, a.buff.powerSpeedBuff, 4);
        Assert.Equal(3, b.countryId);
        Assert.Equal(1.1f, b.buff.healthBuff, 4);
    }

    [Fact]
    public void AnOpponentWithoutSkillsGetsCardsInTheFormsTheServerListAndTheHudRead()
    {
        Startup.CreateGameController();
        GameController._instance.battleMode = GameController.BattleMode.Online;

        string cards = TeamB.genSkillCardInOnline();
        Assert.Contains(",", cards);
        TeamB.InitRobotInfo(5, "E1,3", "M1,1", cards, 1);
        string[] skills = TeamB.getSkillStr().Split('&');

        Assert.Equal(BaseData.SLOTS_SKILL_INITIAL_CNT, skills.Length);
        // The first two characters are the card code, and they are all distinct. The fourth
        // character is a level from 1 to 4.
        Assert.Equal(skills.Length, skills.Select(s => s.Substring(0, 2)).Distinct().Count());
        Assert.All(skills, s =>
        {
            Assert.Matches("^I[1-8]$", s.Substring(0, 2));
            Assert.InRange(int.Parse(s.Substring(3, 1)), 1, 4);
        });

        GameController._instance.battleMode = GameController.BattleMode.Champion;
        // Outside Online battles the skill string is null.
        Assert.Null(TeamB.getSkillStr());
    }
}
