/*
 * Drives the battle HUD's build buttons. The tests start a Champion battle with slots set on the
 * player and tap items found by code in UIMgr's item list. They set PowerScript's power directly
 * and step the engine to see which builds leave the queue and in what order, and how a pressed
 * super weapon is aimed and dropped.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BuildQueueTests : EngineTest
{
    /// <summary>
    /// LINQ's First throws InvalidOperationException if no item has the code.
    /// </summary>
    static Item ItemOf(string code) { return UIMgr._instance.items.First(i => i.itemCode == code); }
    /// <summary>
    /// The waiting count is the text of the item's cnt label; the asserts expect "" once nothing
    /// waits.
    /// </summary>
    static string WaitCnt(string code) { return ItemOf(code).transform.Find("cnt").GetComponent<SpriteText>().Text; }

    [Fact]
    public void QueuedBuildsWaitForPowerAndLeaveInTheOrderTheyWereAskedAndASuperIsBoughtOncePerTap()
    {
        Battle.Start(GameController.BattleMode.Champion, p => { p.armySlots[1] = "E2"; p.superSlots[0] = "M1"; p.gold = 1000; });
        Battle.ItemPrefab("M1", ITEM_TYPE.NORMAL, 2f, "Super");
        Battle.Prefab("Prefab/GUI/In/SuperSpawn/M1", typeof(UIButton), typeof(SuperSpawner));
        Engine.RunFor(2.5f);

        // The super's price (400) is paid in gold; its tap is not queued ahead of the army's builds.
        ItemOf("M1").GetComponent<UIButton>().Tap();
        // 1000 gold less the super's price of 400 leaves 600.
        Assert.Equal(600, Player._instance.gold);
        Assert.Single(UIMgr._instance.transform.Find("GamePanel/Skill").GetComponentsInChildren<SuperSpawner>());
        // With no power, both taps are queued, and each count shows 1.
        PowerScript._instance.currentPower = 0;
        ItemOf("E2").GetComponent<UIButton>().Tap();
        ItemOf("E1").GetComponent<UIButton>().Tap();
        Assert.Equal("1", WaitCnt("E2"));
        Assert.Equal("1", WaitCnt("E1"));

        // Enough for E2 (60) after the next refill of 5, not for E1 (40) as well.
        PowerScript._instance.currentPower = 60 - 5;
        Engine.RunFor(1f);
        // E2 leaves first because it was tapped first, even though E1 alone costs less.
        Assert.Single(TeamA._instance.GetComponentsInChildren<E2>());
        Assert.Empty(TeamA._instance.GetComponentsInChildren<E1>());
        Assert.Equal("", WaitCnt("E2"));
        Assert.Equal("1", WaitCnt("E1"));

        // 35 plus the refill of 5 gives the 40 that E1 costs.
        PowerScript._instance.currentPower = 40 - 5;
        Engine.RunFor(1f);
        Assert.Single(TeamA._instance.GetComponentsInChildren<E1>());
        Assert.Equal("", WaitCnt("E1"));
        // The army builds take power only, so gold stays at 600.
        Assert.Equal(600, Player._instance.gold);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void APressedSuperFollowsTheFingerAndFallsWhereItIsLetGo()
    {
        Battle.Start(GameController.BattleMode.Champion, p => { p.superSlots[0] = "M1"; p.gold = 1000; });
        Battle.MiniMap();
        Battle.TouchCamera();
        Battle.ItemPrefab("M1", ITEM_TYPE.NORMAL, 2f, "Super");
        Battle.Prefab("Prefab/GUI/In/SuperSpawn/M1", typeof(UIButton), typeof(SuperSpawner));
        Battle.Prefab("Prefab/GUI/In/Line", typeof(PackedSprite));
        Battle.Prefab("Prefab/GUI/In/SuperWeaponAim");
        Battle.Prefab("Prefab/Super/M1", typeof(PackedSprite), typeof(M1));
        Engine.RunFor(2.5f);
        ItemOf("M1").GetComponent<UIButton>().Tap();

        // A PRESS event sent straight to the spawner's delegate stands in for a finger going down
        // on the super's button.
        POINTER_INFO press = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.PRESS };
        UIMgr._instance.GetComponentInChildren<SuperSpawner>().SparkSuperWeaponDelegate(ref press);
        Engine.Touch(new Touch { phase = TouchPhase.Moved, position = new Vector2(700, 320) });
        Engine.Step();
        // After the first step only the aim is shown. After the next, the M1 is made and the aim
        // is gone; "(Clone)" is the suffix Unity gives instantiated copies.
        Assert.NotNull(GameObject.Find("SuperWeaponAim(Clone)"));
        Assert.Null(Object.FindObjectOfType(typeof(M1)));
        Engine.Step();
        Assert.NotNull(Object.FindObjectOfType(typeof(M1)));
        Assert.Null(GameObject.Find("SuperWeaponAim(Clone)"));
        Assert.Empty(Engine.Errors);
    }
}
