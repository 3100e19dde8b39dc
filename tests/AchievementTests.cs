using UnityEngine;
using Xunit;

public class AchievementTests : EngineTest
{
    static bool Has(AchievementMgr.ACHIEVEMENT a) { return Player._instance.achievementMgr.GetAchievement(a); }

    static void SkillPrefabs()
    {
        for (int i = 1; i <= 8; i++) Battle.Child(Battle.Prefab("Prefab/GUI/In/Skill/I" + i, typeof(PackedSprite)), "Level", typeof(SpriteText));
    }

    static GameEndUI EndPanel()
    {
        GameEndUI end = Battle.SceneObject<GameEndUI>("SuccessPanel");
        Battle.Child(end.gameObject, "UpTitle");
        GameObject commander = Battle.Child(end.gameObject, "Cammander", typeof(CammanderUI));
        Battle.Child(commander, "Exp", typeof(SpriteText));
        Battle.Child(commander, "expBar", typeof(UIProgressBar));
        return end;
    }

    [Fact]
    public void FourSkillsInOneBattleUnlockMasterWhichTheSaveKeeps()
    {
        SkillPrefabs();
        Battle.Start(GameController.BattleMode.Champion, p =>
        {
            p.playerName = "Tester"; // named at the first start; Save cannot write a null name
            p.skillSlots = new[] { "I1_1", "I2_2", "I5_1", "I8_3" };
            foreach (string s in p.skillSlots) p.ht_skill[s] = 1;
        });
        Assert.False(Has(AchievementMgr.ACHIEVEMENT.MASTER));

        Engine.Step();
        Assert.True(Has(AchievementMgr.ACHIEVEMENT.MASTER));
        EndPanel().Init(true);

        // The next start reads the save file.
        Object.DestroyImmediate(GameController._instance.gameObject);
        Startup.CreateGameController();
        Assert.True(Has(AchievementMgr.ACHIEVEMENT.MASTER));
        Assert.False(Has(AchievementMgr.ACHIEVEMENT.WELCOME));
        Assert.Empty(Engine.Errors);
    }

    static Material Mat(string name)
    {
        Material m = new Material(Shader.Find("Sprite/Vertex Colored"));
        m.name = name;
        return m;
    }

    /// <summary>The shop with its unit panel, which shows the unit tapped in the army table.</summary>
    static ArmyInfoControl ArmyShop()
    {
        Battle.SceneObject<ShopUI>("ShopPanel", s =>
        {
            s.shopUIMat = Mat("ShopUI"); s.shopUIBGMat = Mat("ShopUIBG"); s.shop_bg_mat = Mat("ShopBG"); s.shop_box_bg_mat = Mat("ShopBoxBG");
            Battle.Child(s.gameObject, "Label_Info", typeof(SpriteText));
        });
        return Battle.SceneObject<ArmyInfoControl>("ArmyInfo", info =>
        {
            GameObject go = info.gameObject;
            foreach (string label in new[] { "Label_CommanderName", "Label_Gold", "Label_Exp", "Label_Lv2", "Label_Attack", "Label_Armor",
                "Label_Speed", "Label_Cost", "Label_Name", "Label_Lv_From", "Label_Lv_To", "Label_Armor_From", "Label_Armor_To",
                "Label_Speed_From", "Label_Attack_From", "Label_Attack_To", "Label_Cost_Val" })
                Battle.Child(go, label, typeof(SpriteText));
            Battle.Child(Battle.Child(go, "GetMoreBtn", typeof(UIButton)), "Label", typeof(SpriteText));
            Battle.Child(Battle.Child(go, "UpgradeBtn", typeof(UIButton)), "Label", typeof(SpriteText));
            foreach (string sprite in new[] { "ArrowBlueArmor", "ArrowBlueAttack", "Sprite_Icon", "Sprite_Armor", "Sprite_Attack" })
                Battle.Child(go, sprite, typeof(PackedSprite));
            Battle.Child(go, "ExpBar", typeof(UIProgressBar));
        });
    }

    [Fact]
    public void FullUpgradeIsUnlockedWhenEveryUnitIsAtTheShopsMaximumAndNotBefore()
    {
        Startup.CreateGameController();
        GameController._instance.languageMgr.ReadJsonFileWithStrings("menuText", LanguageType.en);
        ArmyInfoControl shop = ArmyShop();
        Player player = Player._instance;
        string max = BaseData.MAX_LEVEL_INSHOP + ",0";
        foreach (string unit in new System.Collections.ArrayList(player.ht_army.Keys)) player.ht_army[unit] = (BaseData.MAX_LEVEL_INSHOP - 1) + ",0";

        player.ht_army["E1"] = max;
        shop.RefreshArmy("E1");
        Assert.Equal("MAX", shop.transform.Find("UpgradeBtn/Label").GetComponent<SpriteText>().Text);
        Assert.False(Has(AchievementMgr.ACHIEVEMENT.ITEM_FULL_UPGRADE));

        foreach (string unit in new System.Collections.ArrayList(player.ht_army.Keys)) player.ht_army[unit] = max;
        shop.RefreshArmy("E2");
        Assert.True(Has(AchievementMgr.ACHIEVEMENT.ITEM_FULL_UPGRADE));
        Assert.Empty(Engine.Errors);
    }
}
