using System.Linq;
using UnityEngine;
using Xunit;

public class BuildQueueTests : EngineTest
{
    static Item ItemOf(string code) { return UIMgr._instance.items.First(i => i.itemCode == code); }
    static string WaitCnt(string code) { return ItemOf(code).transform.Find("cnt").GetComponent<SpriteText>().Text; }

    [Fact]
    public void QueuedBuildsWaitForPowerAndLeaveInTheOrderTheyWereAsked()
    {
        Battle.Start(GameController.BattleMode.Champion, p => p.armySlots[1] = "E2");
        Engine.RunFor(2.5f);

        PowerScript._instance.currentPower = 0;
        ItemOf("E2").GetComponent<UIButton>().Tap();
        ItemOf("E1").GetComponent<UIButton>().Tap();
        Assert.Equal("1", WaitCnt("E2"));
        Assert.Equal("1", WaitCnt("E1"));

        // Enough for E2 (60) after the next refill of 5, not for E1 (40) as well.
        PowerScript._instance.currentPower = 60 - 5;
        Engine.RunFor(1f);
        Assert.Single(TeamA._instance.GetComponentsInChildren<E2>());
        Assert.Empty(TeamA._instance.GetComponentsInChildren<E1>());
        Assert.Equal("", WaitCnt("E2"));
        Assert.Equal("1", WaitCnt("E1"));

        PowerScript._instance.currentPower = 40 - 5;
        Engine.RunFor(1f);
        Assert.Single(TeamA._instance.GetComponentsInChildren<E1>());
        Assert.Equal("", WaitCnt("E1"));
        Assert.Empty(Engine.Errors);
    }
}
