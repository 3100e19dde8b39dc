/*
 * Checks combat numbers for units in a started battle. Spawn adds a unit to a team and places it
 * on the x axis; a fixed run lets the units start, then capped loops of single steps wait for a
 * hit or a kill before the asserts. MapAndForts and AirAndFortPrefabs register the fort, aircraft
 * and carrier templates that their tests create, and Kinds lists the unit templates the upgrade
 * test builds. The asserts cover damage ratios, kill and loss counts, the exp a kill earns, and
 * the levels and gold an exp gain buys.
 */
using UnityEngine;
using Xunit;

public class DamageTests : EngineTest
{
    static BaseBody Spawn(BaseTeam team, string code, float x)
    {
        // The unit is made through the team's AddMemberObj and then moved, so it starts at height
        // 0 on the given x.
        BaseBody body = team.AddMemberObj(code, null, 1).GetComponent<BaseBody>();
        body.transform.position = new Vector3(x, 0, 0);
        return body;
    }

    [Fact]
    public void ARiflemanShootsAnEnemySoldierForOneAndAHalfItsAttackAndTheKillIsCreditedToTheTeam()
    {
        Battle.Start(GameController.BattleMode.Champion);
        BaseBody rifleman = Spawn(TeamA._instance, "E1", 1000);
        // The two riflemen stand 150 apart.
        BaseBody enemy = Spawn(TeamB._instance, "E1", 1150);
        Engine.RunFor(1.1f);

        float health = enemy.__health;
        // This takes up to 200 steps, stopping at the first change in the enemy's health.
        for (int i = 0; i < 200 && enemy.__health == health; i++) Engine.Step();
        // An E1 hitting an E1 takes 1.5 times the attack, so an attack of 10 would take 15; the
        // check is to 3 decimals.
        Assert.Equal(health - 1.5f * rifleman.__attack, enemy.__health, 3);

        enemy.__health = 1;
        int power = PowerScript._instance.currentPower;
        // power keeps the value from before the killing step, so the +10 below is what that one
        // step added.
        for (int i = 0; i < 200 && enemy.__health > 0; i++) { power = PowerScript._instance.currentPower; Engine.Step(); }

        Assert.Equal(1, TeamA._instance.unitsKilled);
        Assert.Equal(0, TeamA._instance.unitsLost);
        // The kill is worth half the E1's level 1 upgrade price in exp, credited both to the
        // team's expAdd and to the killer's __exp.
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
        // Country 1 raises a level 1 E1's attack by 10%.
        Assert.Equal(E1.initAttack * 1.1f, rifleman.__attack, 3);
    }

    /// <summary>The HUD's minimap, which the forts report to, a fort prefab of country 1 and the level badge of a promoted unit.</summary>
    static void MapAndForts()
    {
        Battle.Prefab("Prefab/GUI/In/Level", typeof(PackedSprite));
        Battle.MiniMap();
        // The country 1 fort template has a body, a gun, and a firePos under the gun.
        GameObject c2 = Battle.Prefab("Prefab/Enermy/C2/1", typeof(BoxCollider), typeof(C2_1));
        Battle.Child(c2, "body", typeof(PackedSprite));
        Battle.Child(Battle.Child(c2, "gun", typeof(PackedSprite)), "firePos");
    }

    /// <summary>The anti-air fort, aircraft and carrier prefabs of country 1, with the parts their BuildBody places; the carrier holds a soldier.</summary>
    static void AirAndFortPrefabs()
    {
        MapAndForts();
        GameObject gun = Battle.Child(Battle.Prefab("Prefab/Enermy/C3/1", typeof(BoxCollider), typeof(C3_1)), "gun", typeof(PackedSprite));
        Battle.Child(gun.transform.parent.gameObject, "body", typeof(PackedSprite));
        // The anti-air gun holds three missiles, missle_1 to missle_3.
        for (int i = 1; i <= 3; i++) Battle.Child(gun, "missle_" + i, typeof(PackedSprite));
        GameObject f1 = Battle.Prefab("Prefab/Enermy/F1/1", typeof(BoxCollider), typeof(F1_2));
        Battle.Child(f1, "body", typeof(PackedSprite));
        Battle.Child(Battle.Child(f1, "gun", typeof(PackedSprite)), "firePos");
        Battle.Child(Battle.Prefab("Prefab/Enermy/F2/1", typeof(PackedSprite), typeof(BoxCollider), typeof(F2_1)), "firePos");
        Battle.Prefab("Prefab/Enermy/F3/1", typeof(PackedSprite), typeof(BoxCollider), typeof(F3));
        Battle.Prefab("Prefab/Enermy/F4/1", typeof(PackedSprite), typeof(BoxCollider), typeof(Rigidbody), typeof(F4));
        GameObject f5 = Battle.Prefab("Prefab/Enermy/F5/1", typeof(PackedSprite), typeof(F5));
        Battle.Child(f5, "Line");
        // The carrier's Tank child is a full E1 body with a CarryObj, sized like the units made by
        // Battle.Unit.
        Battle.Child(f5, "Tank", typeof(EasyMotion2D.SpriteRenderer), typeof(EasyMotion2D.SpriteAnimation), typeof(BoxCollider), typeof(Rigidbody), typeof(E1), typeof(CarryObj))
            .GetComponent<BoxCollider>().size = new Vector3(20, 40, 10);
    }

    [Fact]
    public void EachUpgradePriceOfExpBuysOneLevelAndOnePaymentAndNoneAtTheCap()
    {
        Battle.Start(GameController.BattleMode.Champion, p => p.countryId = 1);
        AirAndFortPrefabs();
        foreach (string code in new[] { "C2", "C3", "F1", "F2", "F3", "F4", "F5" })
        {
            // Forts are made by BastionMaker; the other codes join TeamA through AddMemberObj.
            GameObject go = code[0] == 'C' ? BastionMaker.MakeObject(code, 1, 1, 1, Vector3.zero) : TeamA._instance.AddMemberObj(code, null, 1);
            BaseBody body = go.GetComponent<BaseBody>();
            // gold is the balance before this code's gains, and pay is PROVIDE_POWER times
            // UPGRADE_ADD_GOLD_RATIO for each level gained.
            int gold = Player._instance.gold, pay = Util.GetArmyAttr(code, ARMY_ATTR.PROVIDE_POWER) * BaseData.UPGRADE_ADD_GOLD_RATIO;
            // Going from level n to n+1 costs the level n price in exp. With prices of 100 and
            // 200, 100 reaches level 2 and pays once, 299 in all stays at 2, and 300 reaches 3 and
            // pays again.
            body.AddExp(Util.GetUpgradePriceWithNameAndLevel(code, 1));
            body.AddExp(Util.GetUpgradePriceWithNameAndLevel(code, 2) - 1);
            Assert.Equal((2, gold + pay), (body.__level, Player._instance.gold));
            body.AddExp(1);
            Assert.Equal((3, gold + 2 * pay), (body.__level, Player._instance.gold));
            // A C3 splits its attack over its three missiles.
            if (code == "C3") Assert.Equal(Util.CalLevelUp(BaseC3.initAttack, BaseC3.attackRatio, 3, TeamA._instance.buff.attackBuff) / 3, body.__attack, 3);

            // Once the level is forced to the cap, even twice its price adds no level and no gold.
            body.__level = BaseData.MAX_LEVEL_INGAME;
            body.AddExp(2 * Util.GetUpgradePriceWithNameAndLevel(code, body.__level));
            Assert.Equal((BaseData.MAX_LEVEL_INGAME, gold + 2 * pay), (body.__level, Player._instance.gold));
        }
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheKillsOfADivingPlaneAndOfATankBlowingItselfUpAreCreditedToTheirTeam()
    {
        Battle.Start(GameController.BattleMode.Train, p => p.countryId = 1);
        AirAndFortPrefabs();
        BaseBody plane = TeamA._instance.AddMemberObj("F3", null, 1).GetComponent<BaseBody>();
        // The plane starts 80 above the ground line and 150 to the left of the enemy.
        plane.transform.position = new Vector3(1000, 80, 0);
        BaseBody enemy = Spawn(TeamB._instance, "E1", 1150);
        // The target is held still with 1 health, so the first hit kills it.
        enemy.ForceStop(true);
        enemy.__health = 1;

        for (int i = 0; i < 1000 && enemy.__health > 0; i++) Engine.Step();
        Assert.Equal(0, enemy.__health);
        Assert.Equal(1, TeamA._instance.unitsKilled);
        Assert.Equal(Util.GetUpgradePriceWithNameAndLevel("E1", 1) * 0.5f, TeamA._instance.expAdd);

        // So is the kill of a tank that blows itself up on the enemy it runs into.
        GameObject t6 = Battle.Unit("Prefab/Enermy/T6/4", typeof(T6_4));
        t6.AddComponent<PackedSprite>();
        // The country is set to 4 to match the T6 template registered above under
        // Prefab/Enermy/T6/4.
        TeamA._instance.countryId = 4;
        Spawn(TeamA._instance, "T6", 1100);
        enemy = Spawn(TeamB._instance, "E1", 1200);
        enemy.ForceStop(true);
        enemy.__health = 1;
        for (int i = 0; i < 1000 && enemy.__health > 0; i++) Engine.Step();
        Assert.Equal(0, enemy.__health);
        // The tank's own blast adds a second kill to the first.
        Assert.Equal(2, TeamA._instance.unitsKilled);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ACarrierLowersItsLoadPastItsDropPointOntoTheGroundAndReleasesIt()
    {
        Battle.Start(GameController.BattleMode.Train, p => p.countryId = 1);
        AirAndFortPrefabs();
        GameObject ground = new GameObject("ground");
        ground.layer = BaseData.LAYER_VALUE_TERRAIN;
        ground.AddComponent<BoxCollider>().size = new Vector3(2000, 20, 10);
        // A terrain-layer floor 2000 wide sits 120 below the point GetBuildF45Pos gives.
        ground.transform.position = TeamA._instance.GetBuildF45Pos() - Vector3.up * 120;
        F5 carrier = TeamA._instance.AddMemberObj("F5", null, 1).GetComponent<F5>();
        BaseBody load = carrier.transform.Find("Tank").GetComponent<BaseBody>();

        Engine.RunFor(10f);
        // Once released, the load is reparented to TeamA, loses its CarryObj and counts as TeamA's
        // unit.
        Assert.Equal(TeamA._instance.transform, load.transform.parent);
        Assert.Null(load.GetComponent<CarryObj>());
        Assert.True(load.__ifA);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ABlastHitsEachEnemyInRangeByItsArmourCreditsEveryKillAndOurLossCountsAsLost()
    {
        Battle.Start(GameController.BattleMode.Champion);
        MapAndForts();
        BaseBody launcher = Spawn(TeamA._instance, "E2", 1000);
        BaseBody soldier = Spawn(TeamB._instance, "E1", 1200);
        // The fort stands half the blast range past the soldier, inside the blast, while the far
        // soldier is twice the range away, outside it. With a range of 100 they stand at 1200,
        // 1250 and 1400.
        BaseBody fort = BastionMaker.MakeObject("C2", 1, -1, 1, new Vector3(1200 + E2Missle.EXPLO_RANGE / 2, 0, 0)).GetComponent<BaseBody>();
        BaseBody far = Spawn(TeamB._instance, "E1", 1200 + 2 * E2Missle.EXPLO_RANGE);
        Engine.RunFor(1.1f);
        float soldierHealth = soldier.__health, fortHealth = fort.__health, farHealth = far.__health;
        // The launcher is kept alive through the first exchange.
        launcher.__health = 10000;

        // Off screen the launcher's shell lands at once, on everything of the enemy's around its target.
        for (int i = 0; i < 200 && soldier.__health == soldierHealth; i++) Engine.Step();
        // The blast takes 1 times the attack from the soldier and 1.5 times from the fort.
        Assert.Equal(soldierHealth - 1f * launcher.__attack, soldier.__health, 3);
        Assert.Equal(fortHealth - 1.5f * launcher.__attack, fort.__health, 3);
        Assert.Equal(farHealth, far.__health);

        // With both at 1 health, one blast kills both, so expAdd becomes half the sum of their
        // level 1 prices.
        soldier.__health = fort.__health = 1;
        for (int i = 0; i < 200 && soldier.__health > 0; i++) Engine.Step();
        Assert.Equal(0, fort.__health);
        Assert.Equal(2, TeamA._instance.unitsKilled);
        Assert.Equal((Util.GetUpgradePriceWithNameAndLevel("E1", 1) + Util.GetUpgradePriceWithNameAndLevel("C2", 1)) * 0.5f, TeamA._instance.expAdd);
        Assert.Equal(0, TeamA._instance.unitsLost);

        // Of the enemies placed here, only the far soldier is left to hit the launcher. Its death
        // counts as lost and adds no kill.
        launcher.__health = 1;
        for (int i = 0; i < 500 && launcher.__health > 0; i++) Engine.Step();
        Assert.Equal(0, launcher.__health);
        Assert.Equal(1, TeamA._instance.unitsLost);
        Assert.Equal(2, TeamA._instance.unitsKilled);
        Assert.Empty(Engine.Errors);
    }
    /// <summary>
    /// Badge exposes PackedSprite's current animation index, so the test can read which frame a
    /// level badge shows.
    /// </summary>
    class Badge : PackedSprite { public int Frame { get { return CurAnimIndex; } } }

    /// <summary>A unit prefab of each kind by its code and country, with the tank parts their Init reads.</summary>
    static readonly (string code, int country, System.Type body)[] Kinds = {
        ("E1", 1, typeof(E1)), ("E2", 1, typeof(E2)), ("E3", 1, typeof(E3)), ("J1", 1, typeof(J1)), ("J2", 1, typeof(J2)), ("J3", 1, typeof(J3)),
        ("T1", 1, typeof(T1_1)), ("T2", 1, typeof(T2_1)), ("T3", 1, typeof(T3_1)), ("T4", 3, typeof(T4_3)), ("T5", 2, typeof(T5_2)), ("T6", 4, typeof(T6_4)) };

    [Fact]
    public void EachUnitSpendsAnUpgradePriceOnOneLevelAndOnePaymentAndIsPaidNothingAtTheCap()
    {
        Battle.Start(GameController.BattleMode.Champion);
        // The level badge template is a Badge, so badges copied from it can be read.
        Battle.Prefab("Prefab/GUI/In/Level", typeof(Badge));
        foreach (var (code, country, type) in Kinds)
        {
            // Tanks get a body, a zhijia, a gun with a firePos and missile picture, and a
            // PackedSprite. E1 and E2 reuse the templates Start registered, and the other codes
            // register Prefab/Enermy/code/code.
            if (code[0] == 'T')
            {
                GameObject tank = Battle.Unit("Prefab/Enermy/" + code + "/" + country, type);
                foreach (string part in new[] { "body", "zhijia" }) Battle.Child(tank, part, typeof(PackedSprite));
                GameObject gun = Battle.Child(tank, "gun", typeof(PackedSprite));
                Battle.Child(gun, "firePos");
                Battle.Child(gun, "T5_2_Missle_Pic", typeof(PackedSprite));
                tank.AddComponent<PackedSprite>();
            }
            else if (code != "E1" && code != "E2") Battle.Unit("Prefab/Enermy/" + code + "/" + code, type);
            // The country is set before spawning, so the unit is made for that country.
            TeamA._instance.countryId = (byte)country;
            BaseBody unit = Spawn(TeamA._instance, code, 1000);
            // A T6 needs only half the price for each level: with a price of 100, it reaches level
            // 2 at 50.
            float half = code == "T6" ? 0.5f : 1f;
            int gold = Player._instance.gold;
            unit.AddExp(Util.GetUpgradePriceWithNameAndLevel(code, 1) * half);
            // Whatever the first level paid is the payment expected for each later level.
            int paid = Player._instance.gold - gold;
            Assert.True(paid > 0, code);
            unit.AddExp(Util.GetUpgradePriceWithNameAndLevel(code, 2) * half - 1);
            Assert.Equal(2, unit.__level);
            Assert.Equal(gold + paid, Player._instance.gold);
            // The promoted unit's badge shows the frame a unit made at that level shows: (level-1)/2.
            unit.AddExp(1);
            Assert.Equal(3, unit.__level);
            // Level 3 gives frame (3-1)/2 = 1; the T6 badge is not checked.
            if (code != "T6") Assert.Equal(1, unit.transform.Find("Level").GetComponent<Badge>().Frame);

            unit.__level = BaseData.MAX_LEVEL_INGAME;
            gold = Player._instance.gold;
            // At the cap, a full price's worth of exp pays nothing.
            unit.AddExp(Util.GetUpgradePriceWithNameAndLevel(code, BaseData.MAX_LEVEL_INGAME));
            Assert.Equal(gold, Player._instance.gold);
        }
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ARocketManWhoseTargetGetsBehindHimWalksOnAgain()
    {
        Battle.Start(GameController.BattleMode.Champion);
        Battle.Unit("Prefab/Enermy/J2/J2", typeof(J2));
        BaseBody rocket = Spawn(TeamA._instance, "J2", 1000);
        BaseBody enemy = Spawn(TeamB._instance, "E1", 1150);
        Engine.RunFor(1.1f);
        rocket.__health = 10000;
        // This waits, up to 200 steps, for the rocket man to stop and engage.
        for (int i = 0; i < 200 && rocket.__ifWalking; i++) Engine.Step();
        Assert.False(rocket.__ifWalking);

        // The enemy is moved 100 to his left, behind him.
        enemy.transform.position = rocket.transform.position - Vector3.right * 100;
        for (int i = 0; i < 200 && !rocket.__ifWalking; i++) Engine.Step();
        Assert.True(rocket.__ifWalking);
        Assert.Empty(Engine.Errors);
    }
}
