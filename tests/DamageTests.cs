using UnityEngine;
using Xunit;

public class DamageTests : EngineTest
{
    static BaseBody Spawn(BaseTeam team, string code, float x)
    {
        BaseBody body = team.AddMemberObj(code, null, 1).GetComponent<BaseBody>();
        body.transform.position = new Vector3(x, 0, 0);
        return body;
    }

    [Fact]
    public void ARiflemanShootsAnEnemySoldierForOneAndAHalfItsAttackAndTheKillIsCreditedToTheTeam()
    {
        Battle.Start(GameController.BattleMode.Champion);
        BaseBody rifleman = Spawn(TeamA._instance, "E1", 1000);
        BaseBody enemy = Spawn(TeamB._instance, "E1", 1150);
        Engine.RunFor(1.1f);

        float health = enemy.__health;
        for (int i = 0; i < 200 && enemy.__health == health; i++) Engine.Step();
        Assert.Equal(health - 1.5f * rifleman.__attack, enemy.__health, 3);

        enemy.__health = 1;
        int power = PowerScript._instance.currentPower;
        for (int i = 0; i < 200 && enemy.__health > 0; i++) { power = PowerScript._instance.currentPower; Engine.Step(); }

        Assert.Equal(1, TeamA._instance.unitsKilled);
        Assert.Equal(0, TeamA._instance.unitsLost);
        Assert.Equal(Util.GetUpgradePriceWithNameAndLevel("E1", 1) * 0.5f, TeamA._instance.expAdd);
        Assert.Equal(TeamA._instance.expAdd, rifleman.__exp);
        Assert.Equal(power + 10, PowerScript._instance.currentPower);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheCountrysAttackBonusRaisesAFirstLevelUnitsAttack()
    {
        Battle.Start(GameController.BattleMode.Champion, p => p.countryId = 1);
        BaseBody rifleman = Spawn(TeamA._instance, "E1", 1000);
        Engine.RunFor(1.1f);
        Assert.Equal(E1.initAttack * 1.1f, rifleman.__attack, 3);
    }

    /// <summary>The HUD's minimap, which the forts report to, a fort prefab of country 1 and the level badge of a promoted unit.</summary>
    static void MapAndForts()
    {
        Battle.Prefab("Prefab/GUI/In/Level", typeof(PackedSprite));
        Battle.MiniMap();
        GameObject c2 = Battle.Prefab("Prefab/Enermy/C2/1", typeof(BoxCollider), typeof(C2_1));
        Battle.Child(c2, "body", typeof(PackedSprite));
        Battle.Child(Battle.Child(c2, "gun", typeof(PackedSprite)), "firePos");
    }

    [Fact]
    public void ABlastHitsEachEnemyInRangeByItsArmourCreditsEveryKillAndOurLossCountsAsLost()
    {
        Battle.Start(GameController.BattleMode.Champion);
        MapAndForts();
        BaseBody launcher = Spawn(TeamA._instance, "E2", 1000);
        BaseBody soldier = Spawn(TeamB._instance, "E1", 1200);
        BaseBody fort = BastionMaker.MakeObject("C2", 1, -1, 1, new Vector3(1200 + E2Missle.EXPLO_RANGE / 2, 0, 0)).GetComponent<BaseBody>();
        BaseBody far = Spawn(TeamB._instance, "E1", 1200 + 2 * E2Missle.EXPLO_RANGE);
        Engine.RunFor(1.1f);
        float soldierHealth = soldier.__health, fortHealth = fort.__health, farHealth = far.__health;
        launcher.__health = 10000;

        // Off screen the launcher's shell lands at once, on everything of the enemy's around its target.
        for (int i = 0; i < 200 && soldier.__health == soldierHealth; i++) Engine.Step();
        Assert.Equal(soldierHealth - 1f * launcher.__attack, soldier.__health, 3);
        Assert.Equal(fortHealth - 1.5f * launcher.__attack, fort.__health, 3);
        Assert.Equal(farHealth, far.__health);

        soldier.__health = fort.__health = 1;
        for (int i = 0; i < 200 && soldier.__health > 0; i++) Engine.Step();
        Assert.Equal(0, fort.__health);
        Assert.Equal(2, TeamA._instance.unitsKilled);
        Assert.Equal((Util.GetUpgradePriceWithNameAndLevel("E1", 1) + Util.GetUpgradePriceWithNameAndLevel("C2", 1)) * 0.5f, TeamA._instance.expAdd);
        Assert.Equal(0, TeamA._instance.unitsLost);

        launcher.__health = 1;
        for (int i = 0; i < 500 && launcher.__health > 0; i++) Engine.Step();
        Assert.Equal(0, launcher.__health);
        Assert.Equal(1, TeamA._instance.unitsLost);
        Assert.Equal(2, TeamA._instance.unitsKilled);
        Assert.Empty(Engine.Errors);
    }
}
