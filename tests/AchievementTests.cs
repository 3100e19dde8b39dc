/*
 * Drives whole battle and shop flows in the engine test harness and checks when achievements
 * unlock and that they survive a save and a restart.
 */
using UnityEngine;
using Xunit;

public class AchievementTests : EngineTest
{
    static bool Has(AchievementMgr.ACHIEVEMENT a) { return Player._instance.achievementMgr.GetAchievement(a); }

    /// <summary>
    /// Builds the icon prefabs I1 to I8, each with a Level text child, so the slot names below
    /// (I1_1, I2_2, I5_1, I8_3) find a prefab.
    /// </summary>
    static void SkillPrefabs()
    {
        for (int i = 1; i <= 8; i++) Battle.Child(Battle.Prefab("Prefab/GUI/In/Skill/I" + i, typeof(PackedSprite)), "Level", typeof(SpriteText));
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

        // The unlock is only expected after one frame has run, as the check just before shows.
        Engine.Step();
        Assert.True(Has(AchievementMgr.ACHIEVEMENT.MASTER));
        // Initialising the success panel with true ends the battle as a win, before the restart
        // below.
        Battle.SceneObject<GameEndUI>("SuccessPanel", e => Battle.EndPanelParts(e.gameObject)).Init(true);

        // The next start reads the save file.
        Object.DestroyImmediate(GameController._instance.gameObject);
        Startup.CreateGameController();
        Assert.True(Has(AchievementMgr.ACHIEVEMENT.MASTER));
        Assert.False(Has(AchievementMgr.ACHIEVEMENT.WELCOME));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FullUpgradeIsUnlockedWhenEveryUnitIsAtTheShopsMaximumAndNotBefore()
    {
        Battle.OpenShop(0);
        ArmyInfoControl shop = ArmyInfoControl.instance;
        Player player = Player._instance;
        // Army levels are stored as text in the form level comma number, so max becomes the shop
        // maximum followed by ",0".
        string max = BaseData.MAX_LEVEL_INSHOP + ",0";
        // Keys are copied first, because changing a Hashtable while enumerating its Keys throws.
        foreach (string unit in new System.Collections.ArrayList(player.ht_army.Keys)) player.ht_army[unit] = (BaseData.MAX_LEVEL_INSHOP - 1) + ",0";

        // One unit at the maximum turns its button label into MAX but is not enough for the
        // achievement.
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
