using System;
using System.Linq;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

public class OnlineOpponentTests : EngineTest
{
    static GameObject Button(GameObject parent, string name, string label)
    {
        GameObject btn = Battle.Child(parent, name, typeof(UIButton));
        Battle.Child(btn, label, typeof(SpriteText));
        return btn;
    }

    /// <summary>The skill icons; the hidden "Level" label tells which skill a copy is.</summary>
    static void SkillPrefabs()
    {
        for (int i = 1; i <= 8; i++)
        {
            GameObject level = Battle.Child(Battle.Prefab("Prefab/GUI/In/Skill/I" + i, typeof(PackedSprite)), "Level", typeof(SpriteText));
            level.GetComponent<SpriteText>().Text = "I" + i;
        }
    }

    /// <summary>The lineup both players slot: five army slots of six and every super slot.</summary>
    static readonly string[] Army = { "E1", "E2", "E3", "C2", "C3" }, Supers = { "M1", "M2", "M3" };

    /// <summary>The opponent's detail panel and what it shows the row's slots with.</summary>
    static void PlayerInfoPrefabs()
    {
        GameObject info = Battle.Prefab("Prefab/GUI/Out/PlayerInfo", typeof(PlayerInfoUI));
        Battle.Labels(info, "Label_Win", "Label_Lose", "Label_Rate", "Label_Name", "Label_Super", "Label_Army", "Label_Skill");
        Button(info, "Btn_Cancel", "Label_Cancel");
        Button(info, "Btn_Attack", "Label_Attack");
        foreach (string slot in new[] { "Slot_Army", "Slot_Super", "Slot_Skill" })
        {
            Battle.Child(info, slot);
            Battle.Prefab("Prefab/GUI/Out/Slot/" + slot, typeof(PackedSprite));
        }
        foreach (string army in Army)
            Battle.Child(Battle.Prefab("Prefab/GUI/Out/ShopArmy/Army/" + army, typeof(UIButton)), "cost", typeof(SpriteText));
        foreach (string super in Supers)
            Battle.Child(Battle.Prefab("Prefab/GUI/Out/ShopArmy/Super/" + super, typeof(UIButton)), "cost", typeof(SpriteText));
        SkillPrefabs();
        GameObject element = Battle.Child(Battle.Prefab("Prefab/GUI/Out/PlayerElement"), "Item", typeof(UIListItem));
        Battle.Labels(element, "Label_Name", "Label_Level", "Label_Credit");
        Battle.Child(element, "Sprite_Country", typeof(PackedSprite));
    }

    /// <summary>The deploy panel's cards of a new player's units and the lineup's.</summary>
    static void CardPrefabs()
    {
        foreach (string army in Army.Append("T1")) Battle.Prefab("Prefab/GUI/Out/Card/" + army, typeof(ArmyCard));
        foreach (string super in Supers) Battle.Prefab("Prefab/GUI/Out/Card/" + super, typeof(SuperCard));
    }

    /// <summary>The menu's panel manager holding the online list panel and the deploy panel it leads to.</summary>
    static Server OnlinePanel()
    {
        GameObject menu = new GameObject("OutUI");
        menu.AddComponent<UIPanelManager>();

        DeployUI deploy = Battle.SceneObject<DeployUI>("DeployPanel", d =>
        {
            d.DeployUIMat = Startup.Mat("DeployUI"); d.DeployBGMat = Startup.Mat("DeployBG"); d.CardUIMat = Startup.Mat("CardUI");
            d.transform.parent = menu.transform;
            GameObject left = Battle.Child(d.gameObject, "Zone_Left");
            Battle.Labels(left, "Label_Army", "Label_Super", "Label_Skill", "Label_Left", "Label_Name", "Label_Gold");
            foreach (string slot in new[] { "Slot_Army", "Slot_Super", "Slot_Skill" }) Battle.Child(left, slot);
            Battle.Labels(Battle.Child(d.gameObject, "Zone_Right"), "Label_Army", "Label_Super", "Label_Skill", "Label_Right");
            Battle.Labels(Battle.Child(d.gameObject, "Zone_Up"), "Label_Name", "Label_LV", "Label_Price", "Label_Attr1", "Label_Attr2", "Label_Attr3");
            GameObject btns = Battle.Child(d.gameObject, "Btn");
            Button(btns, "Btn_Back", "Label_Back");
            Button(btns, "Btn_Launch", "Label_Launch");
            Battle.Child(d.gameObject, "BG", typeof(SimpleSprite));
        }, typeof(UIPanel));

        return Battle.SceneObject<Server>("NetPanel", s =>
        {
            s.net_bg = Startup.Mat("NetBG"); s.net_menu_mat = Startup.Mat("NetMenu"); s.net_player_mat = Startup.Mat("NetPlayer");
            s.transform.parent = menu.transform;
            Battle.Labels(s.gameObject, "Label_Player_Name", "Label_Player_Win", "Label_Player_Lose", "Label_Player_Rate", "Label_Player_Credits",
                "Label_Player_Level", "Label_List_Name", "Label_List_Level", "Label_List_Country", "Label_List_Credit");
            GameObject btns = Battle.Child(s.gameObject, "Btn");
            Button(btns, "Btn_Refresh", "Label_Refresh").GetComponent<UIButton>().methodToInvoke = "DoRefresh";
            Button(btns, "Btn_Cancel", "Label_Cancel");
            Battle.Child(s.gameObject, "PlayerList", typeof(UIScrollList));
            Battle.Child(s.gameObject, "BG", typeof(SimpleSprite));
            Battle.Child(s.gameObject, "Sprite_Country", typeof(PackedSprite));
        }, typeof(UIPanel));
    }

    /// <summary>
    /// A level 7 commander on a device of its own (a data folder named after the player), with the lineup's units at unitLevel, taps
    /// Refresh on the online list panel; frames run until the game's server (the stand-in) has answered.
    /// </summary>
    Server Refresh(string name, int unitLevel)
    {
        Environment.SetEnvironmentVariable("STANDIN_DATA_PATH", Path.Combine(dataPath, name));
        Engine.Reset();
        PluginLog.Reset();
        Startup.CreateGameController();
        GameController._instance.languageMgr.ReadJsonFileWithStrings("menuText", LanguageType.en);
        GameController._instance.battleMode = GameController.BattleMode.Online;
        Player p = Player._instance;
        p.ifFirst = false;
        p.playerName = name;
        p.countryId = 3;
        p.medal = 120;
        p.win_online = 3;
        p.lose_online = 1;
        p.exp = BaseData.EXP_LADDER[5];
        foreach (string unit in Army.Concat(Supers)) p.ht_army[unit] = unitLevel + ",0";
        p.armySlots = Army.Append(BaseData.SLOT_EMPTY).ToArray();
        p.superSlots = Supers;
        PlayerInfoPrefabs();
        CardPrefabs();
        Server net = OnlinePanel();
        Engine.Step();
        net.transform.Find("Btn/Btn_Refresh").GetComponent<UIButton>().Tap();
        while (!PluginLog.Calls.Contains("EtceteraAndroid.hideProgressDialog()"))
        {
            Thread.Sleep(10);
            Engine.Step();
        }
        return net;
    }

    static string[] UnitsOfTeamB()
    {
        return TeamB._instance.GetComponentsInChildren<BaseBody>().Select(b => b.GetType().Name + "@" + b.__level).Distinct().OrderBy(s => s).ToArray();
    }

    static void BattleArt()
    {
        new GameObject("Basecamps");
        Battle.Prefab("Prefab/GUI/In/Level", typeof(PackedSprite));
        Battle.Unit("Prefab/Enermy/E3/E3", typeof(E3));
    }

    [Fact]
    public void AnotherDevicesPostedRowIsListedAndAttackedAsTheOnlineBattlesOpponentWithItsCountryLevelArmyAndGivenSkills()
    {
        TeamB.InitRobotInfo(1, "E1,1", "", "", 1); // the opponent of an earlier battle
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using GameServer server = new GameServer(port);
        Environment.SetEnvironmentVariable("STANDIN_GAME_SERVER", "http://127.0.0.1:" + port);

        // Units below half the commander level: the game posts the row without its lineup, and it is not listed.
        Refresh("Ann", 1);
        Assert.Equal(0, Refresh("Rival", 5).transform.Find("PlayerList").GetComponent<UIScrollList>().Count);
        Server net = Refresh("Ann", 1);
        UIScrollList list = net.transform.Find("PlayerList").GetComponent<UIScrollList>();
        Assert.Equal(1, list.Count);
        Transform row = list.transform.Find("0/Item");
        Assert.Equal("Rival", row.Find("Label_Name").GetComponent<SpriteText>().Text);
        Assert.Equal("Lv7", row.Find("Label_Level").GetComponent<SpriteText>().Text);
        Assert.Equal("120", row.Find("Label_Credit").GetComponent<SpriteText>().Text);

        row.GetComponent<UIListItem>().Tap();
        GameObject info = GameObject.Find("PlayerInfo(Clone)");
        string[] shownSkills = info.transform.Find("Slot_Skill").Cast<Transform>()
            .Select(t => t.name.Replace("(Clone)", "")).Where(n => n.StartsWith("I")).OrderBy(n => n).ToArray();
        Assert.Equal(BaseData.SLOTS_SKILL_INITIAL_CNT, shownSkills.Length);
        Assert.Equal("Rival", info.transform.Find("Label_Name").GetComponent<SpriteText>().Text);
        Assert.EndsWith("3", info.transform.Find("Label_Win").GetComponent<SpriteText>().Text);
        Assert.EndsWith("1", info.transform.Find("Label_Lose").GetComponent<SpriteText>().Text);
        Assert.EndsWith("75%", info.transform.Find("Label_Rate").GetComponent<SpriteText>().Text);

        // Cancelled and shown again, the panel holds one showing's units, skills and empty slots.
        info.transform.Find("Btn_Cancel").GetComponent<UIButton>().Tap();
        Engine.RunFor(0.6f);
        row.GetComponent<UIListItem>().Tap();
        Assert.Equal(BaseData.SLOTS_ARMY_MAX_CNT, info.transform.Find("Slot_Army").Cast<Transform>().Count());
        Assert.Equal(BaseData.SLOTS_SKILL_MAX_CNT, info.transform.Find("Slot_Skill").Cast<Transform>().Count());

        info.transform.Find("Btn_Attack").GetComponent<UIButton>().Tap();
        Engine.Step();

        // Off to the battle, which Battle.Start builds with a game controller of its own.
        Application.LoadLevel("Loading");
        Engine.Step();
        UnityEngine.Object.DestroyImmediate(GameController._instance.gameObject);
        BattleArt();
        Battle.Start(GameController.BattleMode.Online);
        Engine.RunFor(60f);

        Assert.Equal(3, TeamB._instance.countryId);
        string[] battleSkills = UIMgr._instance.transform.Find("GamePanel/SkillB").Cast<Transform>()
            .Select(t => t.Find("Level").GetComponent<SpriteText>().Text).OrderBy(n => n).ToArray();
        Assert.Equal(shownSkills, battleSkills);
        // Waves of the row's army at its levels, and the commander's E1 at half its level 7.
        Assert.Equal(new[] { "E1@3", "E1@5", "E2@5", "E3@5" }, UnitsOfTeamB());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheOpponentsArmyTakesUnitsOnlyClampsTheirLevelsAndBearsTheTrailingSeparatorOfAnUploadedRow()
    {
        // An uploaded lineup whose last army slot is empty ends in '&'; outposts (C...) are no wave units.
        TeamB.InitRobotInfo(1, "E2,3&C2,2&E1,20&", "", "", 1);
        BattleArt();
        Battle.Start(GameController.BattleMode.Online);
        Engine.RunFor(120f);

        Assert.Empty(Engine.Errors);
        // The commander's own E1 at level 1 (half of 1, at least 1), and waves at the row's levels, at most MAX_LEVEL_INGAME.
        Assert.Equal(new[] { "E1@1", "E1@" + BaseData.MAX_LEVEL_INGAME, "E2@3" }, UnitsOfTeamB());
    }
}
