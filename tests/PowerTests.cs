/*
 * Drives the power counter of a Champion battle with the engine clock and reads it back from the
 * panel label, which shows current power over the cap and is tinted yellow at the cap.
 * UpgradeButton wires the panel button to the counter's Upgrade method. The tests then follow the
 * label through refill, an upgrade, the price of a build, and the top level.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PowerTests : EngineTest
{
    static Transform Panel { get { return UIMgr._instance.transform.Find("GamePanel"); } }
    static string PowerLabel { get { return Panel.Find("Label_Power").GetComponent<SpriteText>().Text; } }
    static string MessageLine { get { return GameObject.Find("Message").GetComponent<SpriteText>().Text; } }

    /// <summary>The power-up button as the panel prefab wires it: a tap upgrades the counter.</summary>
    static UIButton UpgradeButton()
    {
        UIButton up = Panel.Find("Btn_PowerUp").GetComponent<UIButton>();
        up.scriptWithMethodToInvoke = PowerScript._instance;
        up.methodToInvoke = "Upgrade";
        return up;
    }

    [Fact]
    public void PowerRefillsEachSecondToTheCapTheUpgradeTakesHalfAndABuildPaysItsPrice()
    {
        Battle.Start(GameController.BattleMode.Champion);
        UIButton up = UpgradeButton();
        Engine.RunFor(1.1f);
        // The first second's refill gives 5 power, and the button stays disabled while power is
        // below the cap.
        Assert.Equal("5/200", PowerLabel);
        Assert.False(up.controlIsEnabled);

        // 198 plus the 5-per-second refill would pass 200, so the label stops at the cap.
        PowerScript._instance.currentPower = 198;
        Engine.RunFor(1f);
        Assert.Equal(MessageManager.yellowColor + "200/200", PowerLabel);
        Assert.True(up.controlIsEnabled);

        up.Tap();
        // The upgrade spends half the power, so 200 becomes 100, and the cap rises to 320.
        Assert.Equal("100/320", PowerLabel);
        Assert.False(up.controlIsEnabled);
        Assert.Contains("Upgraded to Lv2, more equipment available!", MessageLine);
        Engine.RunFor(1f);
        // At Lv2 the refill is 8 a second, so 100 becomes 108.
        Assert.Equal("108/320", PowerLabel);

        UIMgr._instance.items.First(i => i.itemCode == "E1").GetComponent<UIButton>().Tap();
        Assert.Single(TeamA._instance.GetComponentsInChildren<E1>());
        // Building one E1 costs 40 here: 108 becomes 68.
        Assert.Equal("68/320", PowerLabel);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheCounterIsUpgradedToItsTopLevelAndNoFurther()
    {
        Battle.Start(GameController.BattleMode.Champion);
        UIButton up = UpgradeButton();
        Engine.Step();
        for (int i = 0; i < 4; i++)
        {
            PowerScript._instance.AddPower(1000);
            up.Tap();
        }
        // The loop taps four times, but the counter stops at level 4, where the cap is 920.
        Assert.Equal("340/920", PowerLabel);

        PowerScript._instance.AddPower(1000);
        Assert.False(PowerScript._instance.canUpgrade());
        // Sending Upgrade directly skips the button, yet the level and the capped power stay
        // unchanged.
        PowerScript._instance.SendMessage("Upgrade");
        Assert.Equal(4, PowerScript._instance.level);
        Assert.Equal(920, PowerScript._instance.currentPower);
        Assert.Empty(Engine.Errors);
    }
}
