using System;
using UnityEngine;
using Xunit;

public class ShopTests : EngineTest
{
    static Material Mat(string name)
    {
        Material m = new Material(Shader.Find("Sprite/Vertex Colored"));
        m.name = name;
        return m;
    }

    static void Labels(GameObject parent, params string[] names)
    {
        foreach (string name in names) Battle.Child(parent, name, typeof(SpriteText));
    }

    static GameObject Button(GameObject parent, string name, Type type = null)
    {
        GameObject button = Battle.Child(parent, name, type ?? typeof(UIButton));
        Battle.Child(button, "Label", typeof(SpriteText));
        return button;
    }

    /// <summary>The shop panel with its army and skill tabs, opened as the battle panel's shop button opens it.</summary>
    static ShopUI OpenShop(int gold, int exp = 0)
    {
        Startup.CreateGameController();
        GameController._instance.languageMgr.ReadJsonFileWithStrings("menuText", LanguageType.en);
        Player._instance.playerName = "Ann";
        Player._instance.countryId = 1;
        Player._instance.gold = gold;
        Player._instance.exp = exp;

        Battle.Prefab("Prefab/GUI/Mask", typeof(UIButton));
        Battle.Prefab("Prefab/GUI/Out/LockSprite", typeof(PackedSprite));
        GameObject warn = Battle.Prefab("Prefab/GUI/Out/InfoPanel");
        Labels(warn, "Label_Text");
        Button(warn, "Btn_Cancel");
        Button(warn, "Btn_Get");
        foreach (string unit in new[] { "E1", "E3" })
            Battle.Child(Battle.Prefab("Prefab/GUI/Out/ShopArmy/Army/" + unit, typeof(UIButton)), "cost", typeof(SpriteText));
        foreach (string item in new[] { "I1_1", "I3_1" })
            Battle.Prefab("Prefab/GUI/Out/ShopItems/" + item, typeof(UIButton));

        ShopUI shop = Battle.SceneObject<ShopUI>("ShopPanel", ui =>
        {
            ui.shopUIMat = Mat("ShopUI");
            ui.shopUIBGMat = Mat("ShopUIBG");
            ui.shop_bg_mat = Mat("ShopBG");
            ui.shop_box_bg_mat = Mat("ShopBoxBG");
            GameObject go = ui.gameObject;
            Labels(go, "Label_Info");
            Battle.Child(go, "SelectSprite");
            Battle.Child(go, "ShopMainBG", typeof(SimpleSprite));
            GameObject box = Battle.Child(go, "ShopBoxBG");
            Labels(Battle.Child(box, "Btn_Back", typeof(UIButton)), "Label_Back");
            Labels(Battle.Child(box, "BtnArmy", typeof(UIRadioBtn)), "Label_Army");
            Labels(Battle.Child(box, "BtnItems", typeof(UIRadioBtn)), "Label_Items");
            box.transform.Find("Btn_Back").GetComponent<UIButton>().scriptWithMethodToInvoke = ui;
            box.transform.Find("Btn_Back").GetComponent<UIButton>().methodToInvoke = "GoBack";

            GameObject army = Battle.Child(box, "ArmyInfo");
            Labels(army, "Label_CommanderName", "Label_Gold", "Label_Exp", "Label_Lv2", "Label_Attack", "Label_Armor", "Label_Speed",
                "Label_Cost", "Label_Name", "Label_Lv_From", "Label_Lv_To", "Label_Armor_From", "Label_Armor_To", "Label_Speed_From",
                "Label_Attack_From", "Label_Attack_To", "Label_Cost_Val");
            foreach (string sprite in new[] { "ArrowBlueArmor", "ArrowBlueAttack", "Sprite_Icon", "Sprite_Armor", "Sprite_Attack" })
                Battle.Child(army, sprite, typeof(PackedSprite));
            Battle.Child(army, "ExpBar", typeof(UIProgressBar));
            Battle.Child(Button(army, "GetMoreBtn"), "Sprite", typeof(PackedSprite));
            Button(army, "UpgradeBtn");
            army.AddComponent<ArmyInfoControl>();
            Battle.Child(box, "ArmyTable", typeof(ArmyBtnsControl));

            GameObject items = Battle.Child(box, "ItemsInfo");
            Labels(items, "Label_CommanderName", "Label_Gold", "Label_Name", "Label_Gold_Cost", "Label_Item_Val", "Label_Item", "Label_Cost_Value");
            Battle.Child(items, "Icon", typeof(PackedSprite));
            Labels(Battle.Child(items, "Required"), "Label");
            Battle.Child(Button(items, "GetMoreBtn"), "Sprite", typeof(PackedSprite));
            Button(items, "BuyBtn");
            items.AddComponent<ItemsInfoControl>();
            Battle.Child(box, "ItemTable", typeof(ItemsBtnsControl));
        });
        Engine.Step();
        shop.GetIn();
        Engine.RunFor(0.6f);
        return shop;
    }

    static Transform Find(ShopUI shop, string path) { return shop.transform.Find(path); }
    static string Text(ShopUI shop, string path) { return Find(shop, path).GetComponent<SpriteText>().Text; }
    static void Tap(ShopUI shop, string path) { Find(shop, path).GetComponent<UIButton>().Tap(); }
    static string Warning(ShopUI shop) { return shop.warnInfo.Find("Label_Text").GetComponent<SpriteText>().Text; }

    /// <summary>The warning's right button, after its pop-in.</summary>
    static void Confirm(ShopUI shop)
    {
        Engine.RunFor(0.5f);
        Tap(shop, "InfoPanel(Clone)/Btn_Get");
        Engine.RunFor(0.3f);
    }

    [Fact]
    public void UnlockingAUnitTakesItsPriceLiftsItsLockAndIsSavedWhenTheShopCloses()
    {
        ShopUI shop = OpenShop(5000);
        Assert.NotNull(Find(shop, "ShopBoxBG/ArmyTable/E3/LockSprite"));

        Tap(shop, "ShopBoxBG/ArmyTable/E3");
        Tap(shop, "ShopBoxBG/ArmyTable/E3");
        Assert.Equal("Unlock Rocket Soldier?", Warning(shop));
        Confirm(shop);

        Assert.Equal(1000, Player._instance.gold);
        Assert.Null(Find(shop, "ShopBoxBG/ArmyTable/E3/LockSprite"));
        Assert.Equal("Lv1", Text(shop, "ShopBoxBG/ArmyTable/E3/cost"));
        Assert.Equal("UPGRADE", Text(shop, "ShopBoxBG/ArmyInfo/UpgradeBtn/Label"));
        Assert.EndsWith("1,000", Text(shop, "ShopBoxBG/ArmyInfo/Label_Gold"));
        Tap(shop, "ShopBoxBG/Btn_Back");
        Assert.Empty(Engine.Errors);

        Engine.Reset();
        Startup.CreateGameController();
        Assert.Equal(1000, Player._instance.gold);
        Assert.Equal("1,0", Player._instance.ht_army["E3"]);
    }

    [Fact]
    public void AnUpgradeNeedsTheCommanderRankAndTheGoldAndAnUnlockTheGold()
    {
        ShopUI shop = OpenShop(82);
        // E1 is selected at level 1: level 2 costs 4 * 2^3 + 50 and needs commander level 2. UpgradeByName is what
        // the info panel's upgrade button calls.
        ArmyInfoControl.instance.SendMessage("UpgradeByName");
        Assert.Equal("Needs commander Lv 2", Warning(shop));

        Player._instance.exp = 150;
        Player._instance.gold = 81;
        ArmyInfoControl.instance.SendMessage("UpgradeByName");
        Assert.Equal("Not enough gold to upgrade.", Warning(shop));
        Assert.Equal("1,0", Player._instance.ht_army["E1"]);

        Player._instance.gold = 82;
        ArmyInfoControl.instance.SendMessage("UpgradeByName");
        Assert.Equal(0, Player._instance.gold);
        Assert.Equal("2,100", Player._instance.ht_army["E1"]);
        Assert.Equal("Lv2", Text(shop, "ShopBoxBG/ArmyTable/E1/cost"));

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
        ShopUI shop = OpenShop(1249);
        shop.SendMessage("BringInItems");
        Engine.RunFor(0.6f);

        // I1_1 is selected on entry, so one tap asks to buy it.
        Tap(shop, "ShopBoxBG/ItemTable/I1_1");
        Confirm(shop);
        Assert.Equal("Not enough gold to buy this.", Warning(shop));
        Confirm(shop);
        Assert.Equal(0, Player._instance.ht_skill["I1_1"]);

        Player._instance.gold = 1250;
        Tap(shop, "ShopBoxBG/ItemTable/I1_1");
        Confirm(shop);
        Assert.Equal(0, Player._instance.gold);
        Assert.Equal(3, Player._instance.ht_skill["I1_1"]);
        Assert.Equal("x 3", Text(shop, "ShopBoxBG/ItemsInfo/Label_Item_Val"));

        Player._instance.gold = 1250;
        Tap(shop, "ShopBoxBG/ItemTable/I3_1");
        Tap(shop, "ShopBoxBG/ItemTable/I3_1");
        Assert.Equal("Your commander level is too low.", Warning(shop));
        Assert.Equal(1250, Player._instance.gold);
        Assert.Empty(Engine.Errors);
    }
}
