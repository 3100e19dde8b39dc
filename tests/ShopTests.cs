/*
 * Opens the shop with Battle.OpenShop and a given amount of gold. Each test works the shop through
 * taps on its tables, messages to the army info panel, and the warning pop-up. It checks the
 * player's gold, the unit and skill entries, and the labels shown. The helpers find children by
 * path under the shop, and Confirm waits out the pop-in before tapping the warning's button. The
 * last test copies the shop object to see which instance the class keeps and whether the
 * material's texture is shared.
 */
using System;
using UnityEngine;
using Xunit;

public class ShopTests : EngineTest
{
    static Transform Find(ShopUI shop, string path) { return shop.transform.Find(path); }
    static string Text(ShopUI shop, string path) { return Find(shop, path).GetComponent<SpriteText>().Text; }
    static void Tap(ShopUI shop, string path) { Find(shop, path).GetComponent<UIButton>().Tap(); }
    static string Warning(ShopUI shop) { return shop.warnInfo.Find("Label_Text").GetComponent<SpriteText>().Text; }

    /// <summary>The warning's right button, after its pop-in.</summary>
    static void Confirm(ShopUI shop)
    {
        Engine.RunFor(0.5f);
        Tap(shop, "InfoPanel(Clone)/Btn_Get");
        // Lets the result of the button play out before the caller reads any state.
        Engine.RunFor(0.3f);
    }

    [Fact]
    public void UnlockingAUnitTakesItsPriceLiftsItsLockAndIsSavedWhenTheShopCloses()
    {
        ShopUI shop = Battle.OpenShop(5000);
        Assert.NotNull(Find(shop, "ShopBoxBG/ArmyTable/E3/LockSprite"));

        // The first tap selects E3, and the second asks to unlock it.
        Tap(shop, "ShopBoxBG/ArmyTable/E3");
        Tap(shop, "ShopBoxBG/ArmyTable/E3");
        Assert.Equal("Unlock Rocket Soldier?", Warning(shop));
        Confirm(shop);

        // The unlock costs 4000, so 5000 leaves 1000.
        Assert.Equal(1000, Player._instance.gold);
        Assert.Null(Find(shop, "ShopBoxBG/ArmyTable/E3/LockSprite"));
        Assert.Equal("Lv1", Text(shop, "ShopBoxBG/ArmyTable/E3/cost"));
        Assert.Equal("UPGRADE", Text(shop, "ShopBoxBG/ArmyInfo/UpgradeBtn/Label"));
        Assert.EndsWith("1,000", Text(shop, "ShopBoxBG/ArmyInfo/Label_Gold"));
        Tap(shop, "ShopBoxBG/Btn_Back");
        Assert.Empty(Engine.Errors);

        // The shop's Back tap saved the game. After a reset, the gold and the E3 entry load back,
        // and E3 now reads 1,0 where a locked unit reads 0,0.
        Engine.Reset();
        Startup.CreateGameController();
        Assert.Equal(1000, Player._instance.gold);
        Assert.Equal("1,0", Player._instance.ht_army["E3"]);
    }

    [Fact]
    public void AnUpgradeNeedsTheCommanderRankAndTheGoldAndAnUnlockTheGold()
    {
        ShopUI shop = Battle.OpenShop(82);
        // E1 is selected at level 1: level 2 costs 4 * 2^3 + 50 and needs commander level 2. UpgradeByName is what
        // the info panel's upgrade button calls.
        ArmyInfoControl.instance.SendMessage("UpgradeByName");
        Assert.Equal("Needs commander Lv 2", Warning(shop));

        // Experience 150 meets the commander Lv 2 rule, so only the gold check fails: 81 is one
        // short of 82.
        Player._instance.exp = 150;
        Player._instance.gold = 81;
        ArmyInfoControl.instance.SendMessage("UpgradeByName");
        Assert.Equal("Not enough gold to upgrade.", Warning(shop));
        Assert.Equal("1,0", Player._instance.ht_army["E1"]);

        Player._instance.gold = 82;
        ArmyInfoControl.instance.SendMessage("UpgradeByName");
        // Exactly 82 is paid, leaving 0, and E1 moves to 2,100.
        Assert.Equal(0, Player._instance.gold);
        Assert.Equal("2,100", Player._instance.ht_army["E1"]);
        Assert.Equal("Lv2", Text(shop, "ShopBoxBG/ArmyTable/E1/cost"));

        // E3 is still locked, so the info panel's call asks for the unlock. 3999 is one short of
        // the 4000 price, and nothing is taken.
        Player._instance.gold = 3999;
        Tap(shop, "ShopBoxBG/ArmyTable/E3");
        ArmyInfoControl.instance.SendMessage("UpgradeByName");
        Assert.Equal("Not enough gold.", Warning(shop));
        Assert.Equal(3999, Player._instance.gold);
        Assert.Equal("0,0", Player._instance.ht_army["E3"]);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ASkillIsBoughtThreeAtATimeForItsPriceAndRefusedWithoutTheGoldOrTheRank()
    {
        // 1249 is one short of the skill price of 1250.
        ShopUI shop = Battle.OpenShop(1249);
        shop.SendMessage("BringInItems");
        Engine.RunFor(0.6f);

        // I1_1 is selected on entry, so one tap asks to buy it.
        Tap(shop, "ShopBoxBG/ItemTable/I1_1");
        Confirm(shop);
        Assert.Equal("Not enough gold to buy this.", Warning(shop));
        // This second Confirm closes the refusal.
        Confirm(shop);
        Assert.Equal(0, Player._instance.ht_skill["I1_1"]);

        Player._instance.gold = 1250;
        Tap(shop, "ShopBoxBG/ItemTable/I1_1");
        Confirm(shop);
        Assert.Equal(0, Player._instance.gold);
        // One purchase of 1250 adds three of the skill.
        Assert.Equal(3, Player._instance.ht_skill["I1_1"]);
        Assert.Equal("x 3", Text(shop, "ShopBoxBG/ItemsInfo/Label_Item_Val"));

        Player._instance.gold = 1250;
        // I3_1 is not selected yet, so the first tap selects it and the second asks to buy it. The
        // rank check refuses it before any gold is taken.
        Tap(shop, "ShopBoxBG/ItemTable/I3_1");
        Tap(shop, "ShopBoxBG/ItemTable/I3_1");
        Assert.Equal("Your commander level is too low.", Warning(shop));
        Assert.Equal(1250, Player._instance.gold);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AShopThatWakesInPlaceOfAnotherKeepsTheInstanceAndTheSharedAtlas()
    {
        ShopUI shop = Battle.OpenShop(0);
        // A new texture on the shop's material lets the copy be checked for sharing the same one.
        Texture atlas = new Texture2D();
        shop.shopUIMat.mainTexture = atlas;

        ShopUI next = ((GameObject)UnityEngine.Object.Instantiate(shop.gameObject)).GetComponent<ShopUI>();
        // The step lets the copy wake, and it takes over ShopUI.instance.
        Engine.Step();

        Assert.Same(next, ShopUI.instance);
        Assert.Same(atlas, next.shopUIMat.mainTexture);
        Assert.Empty(Engine.Errors);
    }
}
