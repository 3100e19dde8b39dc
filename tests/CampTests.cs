using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class CampTests : EngineTest
{
    /// <summary>
    /// Looked up on every read, so each assertion sees the label as it stands then. The lookup
    /// fails with an exception if no object named Message exists.
    /// </summary>
    static string MessageLine { get { return GameObject.Find("Message").GetComponent<SpriteText>().Text; } }

    /// <summary>
    /// A campaign battle on map 1 (camp 1 the player's, camp 2 the enemy's): the HUD's minimap, the forts'
    /// prefabs and the Basecamps object (each camp a trigger area) whose helper sets the camps up at the first frame.
    /// </summary>
    static Basecamp[] CampBattle(Action<Player> deploy = null)
    {
        // The deploy callback runs after the defaults, so a test can change the player's slots
        // before the battle reads them.
        Battle.Start(GameController.BattleMode.Champion, p =>
        {
            p.countryId = 1;
            p.level_Selected = 1;
            // Marked NEW so that the win test can see it turn into DONE_0_0_0 and the loss test
            // can see it stay NEW.
            p.levels[1] = (byte)BaseData.LEVEL.NEW;
            if (deploy != null) deploy(p);
        });
        GameController._instance.scene_to_load = "1";

        Battle.MiniMap();

        Battle.Prefab("Prefab/GUI/In/Level", typeof(PackedSprite));
        GameObject c1 = Battle.Prefab("Prefab/Enermy/C1/C1", typeof(BoxCollider), typeof(C1));
        Battle.Child(Battle.Child(c1, "gun", typeof(PackedSprite)), "firePos");
        GameObject cnts = Battle.Child(c1, "cnts");
        for (int i = 1; i <= 3; i++) Battle.Child(cnts, i.ToString(), typeof(PackedSprite));
        cnts.AddComponent<CntsControl>();
        TeamB._instance.countryId = 2; // the enemy's country, as the scene sets it
        // One bunker prefab per country, 1 for ours and 2 for the enemy's, because the path is
        // keyed by country.
        for (int country = 1; country <= 2; country++)
        {
            GameObject c2 = Battle.Prefab("Prefab/Enermy/C2/" + country, typeof(BoxCollider), typeof(C2_1));
            Battle.Child(c2, "body", typeof(PackedSprite));
            Battle.Child(Battle.Child(c2, "gun", typeof(PackedSprite)), "firePos");
        }

        GameObject camps = new GameObject("Basecamps");
        Basecamp[] camp = new Basecamp[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject go = Battle.Child(camps, (i + 1).ToString());
            // The camps stand at x=1500 (index 0, ours) and x=2500 (index 1, the enemy's).
            go.transform.position = new Vector3(1500 + 1000 * i, 0, 0);
            BoxCollider area = go.AddComponent<BoxCollider>();
            area.isTrigger = true;
            // The trigger is 100 wide, so each camp's area reaches 50 units to either side of its
            // centre.
            area.size = new Vector3(100, 320, 10);
            camp[i] = go.AddComponent<Basecamp>();
        }
        // Added only after both camps exist, and Engine.Step then runs the frame in which the
        // helper sets them up.
        camps.AddComponent<BasecampDataHelper>();
        Engine.Step();
        return camp;
    }

    /// <summary>Every fort of the camp takes a deadly shot.</summary>
    static void DestroyForts(Basecamp camp)
    {
        // Entries of baolei can be null, and the tests count only the non-null ones, so the null
        // entries are skipped.
        foreach (Transform fort in camp.baolei)
            if (fort != null) Kill(fort.GetComponent<BaseBody>());
    }

    static void Kill(BaseBody body)
    {
        BeHitInfo hit = new BeHitInfo();
        // The damage equals the body's full health, and the step lets its death take effect before
        // the caller goes on.
        body.BeHit(body.__health, ref hit);
        Engine.Step();
    }

    /// <summary>A soldier of the team, put down at the camp's edge on the team's side, walks in once its second of setup is over.</summary>
    static BaseBody EntersCamp(BaseTeam team, Basecamp camp)
    {
        BaseBody body = team.AddMemberObj("E1", null, 1).GetComponent<BaseBody>();
        // For example, a team with direction 1 entering the camp at 2500 starts at 2439, which is
        // 11 units outside the edge at 2450.
        body.transform.position = camp.transform.position - Vector3.right * team.direction * 61;
        Engine.RunFor(1.1f);
        return body;
    }

    /// <summary>What the end of the battle tears down and brings in: the world camera's touch panning and the win panel.</summary>
    static void EndScreens(string panel)
    {
        Battle.TouchCamera();
        Battle.Prefab("Prefab/GUI/In/Panel/EndBG", typeof(SimpleSprite));
        Battle.EndPanelParts(Battle.Prefab("Prefab/GUI/In/Panel/" + panel, typeof(UIPanel), typeof(GameEndUI)));
    }

    [Fact]
    public void TakingTheLastEnemyCampAndHoldingItForTheEndTimeWinsTheBattle()
    {
        Basecamp[] camps = CampBattle();
        EndScreens("SuccessPanel");
        DestroyForts(camps[1]);
        EntersCamp(TeamA._instance, camps[1]);

        // A _direction of 1 marks the camp as ours; -1 marks it as the enemy's.
        Assert.Equal(1, camps[1]._direction);
        Assert.Contains("We took a base from the enemy!", MessageLine);
        // The countdown must still be showing half a second before END_WAIT_TIME has passed, and
        // "You win!" must appear within the next second.
        Engine.RunFor(GameController.END_WAIT_TIME - 0.5f);
        Assert.Contains("All bases are ours! Victory in 3 seconds.", MessageLine);
        Assert.DoesNotContain("You win!", MessageLine);
        Engine.RunFor(1f);
        Assert.Contains("You win!", MessageLine);
        Engine.RunFor(3.5f);
        Assert.NotNull(UIMgr._instance.transform.Find("SuccessPanel"));
        // Winning removes the enemy team's object from the scene.
        Assert.Null(GameObject.Find("TeamB"));
        Assert.Equal((byte)BaseData.LEVEL.DONE_0_0_0, Player._instance.levels[1]);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ACampLostInTheCountdownStopsItAndTheEnemyHoldingEveryCampWins()
    {
        Basecamp[] camps = CampBattle();
        EndScreens("FailedPanel");
        DestroyForts(camps[1]);
        BaseBody soldier = EntersCamp(TeamA._instance, camps[1]);
        soldier.ForceStop(true); // stands by in the camp, as a swipe down orders
        Engine.RunFor(1f);

        // The enemy takes the emptied camp back only once no soldier of ours stands by.
        DestroyForts(camps[1]);
        EntersCamp(TeamB._instance, camps[1]);
        // The enemy stands in the emptied camp, yet ownership stays ours while our standing-by
        // soldier lives.
        Assert.Equal(1, camps[1]._direction);
        Kill(soldier);
        EntersCamp(TeamB._instance, camps[1]);
        Assert.Equal(-1, camps[1]._direction);
        Assert.Contains("We lost a base!", MessageLine);
        Engine.RunFor(3f);

        DestroyForts(camps[0]);
        EntersCamp(TeamB._instance, camps[0]);
        Assert.Equal(-1, camps[0]._direction);
        // The loss waits for the full END_WAIT_TIME after the enemy holds both camps, plus time
        // for the panel.
        Engine.RunFor(GameController.END_WAIT_TIME + 3.5f);

        Assert.Contains("You lose!", MessageLine);
        Assert.NotNull(UIMgr._instance.transform.Find("FailedPanel"));
        Assert.Null(UIMgr._instance.transform.Find("SuccessPanel"));
        // Losing leaves the level's saved state unchanged.
        Assert.Equal((byte)BaseData.LEVEL.NEW, Player._instance.levels[1]);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ASoldierLeavingTheFortTakesBackTheAttackHeBrought()
    {
        Basecamp[] camps = CampBattle();
        // Index 2 of baolei is the camp's C1 fort.
        C1 fort = camps[0].baolei[2].GetComponent<C1>();
        float attack = fort.__attack;
        BaseBody soldier = TeamA._instance.AddMemberObj("E1", null, 3).GetComponent<BaseBody>();
        camps[0].AddSoldierInPillbox(soldier);
        // Compared to 3 decimal places, because the float sum need not be exact.
        Assert.Equal(attack + 0.6f, fort.__attack, 3);
        // Takes no soldier argument; removing the one soldier must bring the attack back exactly
        // to its starting value.
        camps[0].SoldierOutPillbox();
        Assert.Equal(attack, fort.__attack, 3);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ABunkerBuildTakesAFreeSpotOfOurCampAndWithNoneLeftKeepsThePower()
    {
        // Puts the bunker in army slot 1 so that the HUD gets a C2 item button.
        Basecamp[] camps = CampBattle(p => { p.armySlots[1] = "C2"; Battle.ItemPrefab("C2", ITEM_TYPE.DEFENCE, 2f); });
        UIButton bunker = UIMgr._instance.items.First(i => i.itemCode == "C2").GetComponent<UIButton>();
        camps[0].BuildBody("C2", 1, 1); // a third bunker, as a level's data may give
        // Lets the built bunker finish its setup before power is set.
        Engine.RunFor(2.1f);
        PowerScript._instance.currentPower = 250;

        bunker.Tap();
        // There are five forts in all, the third bunker included. Power falls from 250 to 150, so
        // one bunker costs 100.
        Assert.Equal(5, camps[0].baolei.Count(fort => fort != null));
        Assert.Equal(150, PowerScript._instance.currentPower);
        Assert.Contains("Bunker built!", MessageLine);

        // With the camp's C1 fort down, its four bunker spots are still all taken.
        Kill(camps[0].baolei[2].GetComponent<BaseBody>());
        Engine.RunFor(2.1f);
        int power = PowerScript._instance.currentPower;
        bunker.Tap();
        // A build with no free spot takes no power.
        Assert.Equal(power, PowerScript._instance.currentPower);
        Assert.Contains("No free place to build.", MessageLine);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheBunkersGoButtonSendsAllButItsLastSoldierBackUnderOrders()
    {
        Basecamp camp = CampBattle()[0];
        camp.GoBtnClick(); // our camp's bunker starts open and empty: nobody is left in it
        Assert.Equal(0, camp.curBodyCnt);

        BaseBody[] soldiers = new BaseBody[2];
        for (int i = 0; i < 2; i++)
        {
            soldiers[i] = TeamA._instance.AddMemberObj("E1", null, 1).GetComponent<BaseBody>();
            // Both soldiers stand inside the camp's area, at its centre and 10 units to the right.
            soldiers[i].transform.position = camp.transform.position + Vector3.right * 10 * i;
        }
        // One frame so that the camp registers the soldiers in its trigger before the buttons are
        // pressed.
        Engine.Step();
        camp.StayBtnClick();
        Assert.All(soldiers, s => Assert.True(s.ignoreMoveCommand));
        camp.GoBtnClick();
        // Go releases every soldier but the last: soldier 0 moves again, soldier 1 stays, and the
        // count drops to 1.
        Assert.False(soldiers[0].ignoreMoveCommand);
        Assert.True(soldiers[1].ignoreMoveCommand);
        Assert.Equal(1, camp.curBodyCnt);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheEnemyCommanderBuildsTheBunkersItRollsInItsCampOnItsTimer()
    {
        Basecamp camp = CampBattle()[1];
        int forts = camp.baolei.Count(fort => fort != null);
        // 20.5 seconds of frames give the enemy commander's timer the chance to place at least one
        // more bunker.
        Engine.RunFor(20.5f);
        Assert.True(camp.baolei.Count(fort => fort != null) > forts);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ACancelledBuildSitePickerBuildsNothingAndANewPickerTakesOverFromTheOldOne()
    {
        CampBattle();
        // These are prefabs that the picker loads when it starts.
        Battle.Prefab("Prefab/GUI/In/CancelBtn", typeof(UIButton));
        Battle.Prefab("Prefab/GUI/In/BuildDirection", typeof(PackedSprite));
        Battle.Child(Battle.Prefab("Prefab/GUI/In/Flag_Select"), "Text", typeof(SpriteText));
        RectMaskEffect bar = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefab/GUI/In/Bar"))).GetComponent<RectMaskEffect>();
        int builds = 0;
        // Counts how often the build bar completes; a cancelled pick must leave this at zero.
        bar.endCallback += () => builds++;
        GameObject ui = UIMgr._instance.gameObject;

        ui.AddComponent<BuilderUI2>();
        Engine.Step();
        // A second picker replaces the first, whose screen fade is still up when the second starts.
        BuilderUI2 second = ui.AddComponent<BuilderUI2>();
        Engine.Step();
        Assert.Same(second, BuilderUI2._instance);
        UnityEngine.Object.Destroy(second); // as the battle's end does
        Engine.Step();
        Assert.Null(BuilderUI2._instance);

        ui.AddComponent<BuilderUI2>().SetBuildBar(bar, 1f);
        Engine.Step();
        // Exactly one button invokes Cancel, so Single fails if the picker shows none or more than
        // one.
        UIMgr._instance.GetComponentsInChildren<UIButton>().Single(b => b.methodToInvoke == "Cancel").Tap();
        Engine.RunFor(1.5f);
        // After 1.5 s of frames no endCallback has fired, and the picker has cleared its instance.
        Assert.Equal(0, builds);
        Assert.Null(BuilderUI2._instance);
        Assert.Empty(Engine.Errors);
    }
}
