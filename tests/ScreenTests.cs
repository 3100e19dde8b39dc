/*
 * Builds each screen by hand as a scene object holding only the children, labels and materials its
 * code looks up by name. Each screen is then driven through taps, Init, or a pop-up call, and the
 * tests check the resulting sprites, texts and positions. Menu gives the nation and profile
 * screens a game controller, the English menu text and a player name. Button gives a UIButton a
 * target script and method name.
 */
using UnityEngine;
using Xunit;

/// <summary>The screens that have no job test of their own: the nation picker, the profile and the tutorial's help panel.</summary>
public class ScreenTests : EngineTest
{
    static void Menu()
    {
        Startup.CreateGameController();
        GameController._instance.languageMgr.ReadJsonFileWithStrings("menuText", LanguageType.en);
        Player._instance.playerName = "Ann";
    }

    /// <summary>
    /// Returns a button whose Tap calls the named method on the given script.
    /// </summary>
    static GameObject Button(GameObject parent, string name, string method, MonoBehaviour script)
    {
        GameObject btn = Battle.Button(parent, name);
        btn.GetComponent<UIButton>().methodToInvoke = method;
        btn.GetComponent<UIButton>().scriptWithMethodToInvoke = script;
        return btn;
    }

    [Fact]
    public void ANationOnlyViewedAndCancelledLeavesTheMarkerOnTheChosenOne()
    {
        Menu();
        // countryId 2 makes Btn_1 the chosen nation, which is where the marker is looked for at
        // the end.
        Player._instance.countryId = 2;
        // These are the prefabs the picker loads by path: a mask, the selection marker sprite, and
        // three unit buttons, each with a cost label.
        Battle.Prefab("Prefab/GUI/Mask", typeof(UIButton));
        Battle.Prefab("Prefab/GUI/Out/SelectSprite", typeof(PackedSprite));
        foreach (string unit in new[] { "T2", "T3", "F2" })
            Battle.Child(Battle.Prefab("Prefab/GUI/Out/ShopArmy/Army/" + unit, typeof(UIButton)), "cost", typeof(SpriteText));

        CountryUI country = Battle.SceneObject<CountryUI>("CountryPanel", ui =>
        {
            ui.countryUIMat = Startup.Mat("CountryUI");
            GameObject go = ui.gameObject;
            Battle.Child(go, "Selected", typeof(PackedSprite));
            Battle.Labels(go, "Label_Nations");
            Battle.Child(go, "BG", typeof(SimpleSprite));
            GameObject info = Battle.Child(go, "Info");
            Battle.Labels(info, "label_special", "label_buff", "label_lock");
            Button(info, "Btn_Select", "OnTapChoose", ui);
            Button(info, "Btn_Cancel", "OnTapCancel", ui);
            // The four nation buttons follow the order of taps: Btn_0 calls OnTapUSA, and so on to
            // Btn_3 with OnTapAQAP.
            ui.btns_country = new GameObject[4];
            string[] taps = { "OnTapUSA", "OnTapRussia", "OnTapGermany", "OnTapAQAP" };
            for (int i = 0; i < 4; i++)
            {
                GameObject btn = ui.btns_country[i] = Button(go, "Btn_" + i, taps[i], ui);
                Battle.Labels(btn, "Name");
                Battle.Child(btn, "LockSprite", typeof(PackedSprite));
                Battle.Child(btn, "Reflect", typeof(PackedSprite));
            }
        });
        Engine.Step();
        Engine.RunFor(1.1f);

        // Views the nation on Btn_0, then cancels its info, so the marker must not move off Btn_1.
        country.transform.Find("Btn_0").GetComponent<UIButton>().Tap();
        Engine.RunFor(0.7f);
        country.transform.Find("Info/Btn_Cancel").GetComponent<UIButton>().Tap();
        Engine.RunFor(1f);

        // The marker is found as a child of Btn_1, so it is still parented to the chosen nation's
        // button, and it is not hidden.
        Transform marker = country.transform.Find("Btn_1/Selected");
        Assert.NotNull(marker);
        Assert.False(marker.GetComponent<PackedSprite>().IsHidden());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ASkillUnlockedSinceTheProfileWasLastShownIsShownUntinted()
    {
        Menu();
        Player._instance.countryId = 1;
        ProfileUI profile = Battle.SceneObject<ProfileUI>("InfoPanel", ui =>
        {
            ui.profileMat = Startup.Mat("Profile");
            Battle.Child(ui.gameObject, "ShopMainBG", typeof(SimpleSprite), typeof(Renderer)).renderer.material = Startup.Mat("ProfileBG");
            GameObject bg = Battle.Child(ui.gameObject, "InfoBG");
            Battle.Labels(bg, "Label_Profile", "Label_Data", "Label_Skill", "Label_Army", "Label_Name", "Label_Gold", "Label_Player_Title",
                "Label_Xp", "Label_Medal", "Label_Medal_Val", "Label_Rank", "Label_Rank_Val", "Label_Win", "Label_Win_Val", "Label_Kill", "Label_Kill_Val");
            Battle.Labels(Battle.Child(bg, "Btn_Back", typeof(UIButton)), "Label_Back");
            Battle.Child(bg, "Title", typeof(PackedSprite));
            Battle.Child(bg, "Sprite_Country", typeof(PackedSprite));
            Battle.Child(bg, "Bar_Xp", typeof(UIProgressBar));
            GameObject list = Battle.Child(bg, "List_Army", typeof(UIScrollList));
            // The profile needs seventeen army list items, each with a name and a progress bar,
            // and eight skill cards named I1 to I8, each with a Level label.
            for (int i = 1; i <= 17; i++)
            {
                GameObject item = Battle.Child(list, i.ToString(), typeof(UIListItemContainer));
                Battle.Labels(item, "Name");
                Battle.Child(item, "XpBar", typeof(UIProgressBar));
            }
            GameObject cards = Battle.Child(bg, "Cards");
            for (int i = 1; i <= 8; i++) Battle.Labels(Battle.Child(cards, "I" + i, typeof(PackedSprite)), "Level");
        });
        Engine.Step();
        profile.Init();
        Transform card = profile.transform.Find("InfoBG/Cards/I3");
        // At the starting experience I3 is still locked, so its level label is hidden.
        Assert.True(card.Find("Level").GetComponent<SpriteText>().IsHidden());

        // Commander level 2 unlocks the repair cards.
        Player._instance.exp = BaseData.EXP_LADDER[0];
        // Init runs again on the same panel after the experience changes. The card must then be
        // untinted, with Color.white, and show Lv1.
        profile.Init();

        Assert.Equal(Color.white, card.GetComponent<PackedSprite>().Color);
        Assert.False(card.Find("Level").GetComponent<SpriteText>().IsHidden());
        Assert.Equal("Lv1", card.Find("Level").GetComponent<SpriteText>().Text);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheHelpPointerSitsTwelveScaledUnitsBelowTheIntroOnAScaledScreen()
    {
        Battle.Start(GameController.BattleMode.Train);
        new GameObject("Basecamps");
        Engine.Step();
        GameController._instance.languageMgr.ReadJsonFileWithStrings("gameText", LanguageType.en);
        // Resolution 2 doubles the pointer's offsets.
        GameController._instance.gameResolution = 2;
        HelpUI help = Battle.SceneObject<HelpUI>("HelpPanel", ui =>
        {
            ui.helpMat = Startup.Mat("Help");
            Battle.Labels(ui.gameObject, "Label_Intro", "Label_Title");
            Battle.Child(ui.gameObject, "Sprite_Point", typeof(PackedSprite));
            Battle.Child(Battle.Child(ui.gameObject, "H1", typeof(UIPanel)), "Sprite1", typeof(PackedSprite));
        }, typeof(UIPanelManager));
        Engine.Step();

        help.PopUIHelp1_1();

        // With resolution 2, the intro offset of -20 and the twelve-unit gap both double: -40 - 24
        // gives -64.
        Assert.Equal(-20 * 2 - 12 * 2, help.transform.Find("H1/Sprite_Point").localPosition.y);
        Assert.Empty(Engine.Errors);
    }
}
