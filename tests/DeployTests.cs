/*
 * Tests the deploy panel shown before a level: which lineup it shows and saves on launch, what a
 * battle builds from that lineup, how a locked skill slot is bought with gold, and how a slot row
 * caps its cards. OpenDeploy builds the panel's objects under the names DeployUI looks them up by.
 * It lets each test set up the saved player first, then brings the panel in and runs frames before
 * any tap. Launch taps the launch button and runs frames so the scene change happens. Results are
 * read from Player._instance, GameController._instance and the panel's object tree.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class DeployTests : EngineTest
{
    /// <summary>
    /// Registers a card prefab under Prefab/GUI/Out/Card/ with a UIButton and the given card
    /// component, then sets its cardName and slot type. The prefab path and the card name can
    /// differ: the skill card is registered at I1_2 but named I1.
    /// </summary>
    static void Card(string path, Type card, string name, CARD_SLOT_TYPE type)
    {
        BaseCard c = (BaseCard)Battle.Prefab("Prefab/GUI/Out/Card/" + path, typeof(UIButton), card).GetComponent(card);
        c.cardName = name;
        c.type = type;
    }

    /// <summary>
    /// Builds a slot row called name under zone, with children named 1 to count that each hold a
    /// PackedSprite, and a BaseSlot recording the row's card type and layer. The tests find slots
    /// by these one-based names, so Slot_Army/2 is the second army slot.
    /// </summary>
    static void Slots(GameObject zone, string name, int count, CARD_SLOT_TYPE type, int layer = 0)
    {
        GameObject slots = Battle.Child(zone, name);
        for (int i = 1; i <= count; i++) Battle.Child(slots, i.ToString(), typeof(PackedSprite));
        BaseSlot slot = slots.AddComponent<BaseSlot>();
        slot.ORIGIN_TYPE = type;
        slot.slotLayer = layer;
    }

    /// <summary>
    /// The deploy panel of a returning player, with the cards of the units, supers and skills a new player owns
    /// (and I1_2), brought in as the level's select button brings it in.
    /// </summary>
    static DeployUI OpenDeploy(Action<Player> saved)
    {
        Startup.CreateGameController();
        GameController._instance.languageMgr.ReadJsonFileWithStrings("menuText", LanguageType.en);
        Player p = Player._instance;
        p.playerName = "Ann";
        p.countryId = 1;
        // ifFirst false makes this a returning player. The saved callback then runs, so each test
        // can put its own slots, skills, gold or level on the player before the panel reads them.
        p.ifFirst = false;
        saved(p);

        // Prefabs the panel loads by path: a mask, the lock button placed on locked slots, and the
        // InfoPanel with the text label and the Get and Cancel buttons that the gold test taps.
        Battle.Prefab("Prefab/GUI/Mask", typeof(UIButton));
        Battle.Prefab("Prefab/GUI/Out/Btn_Lock", typeof(UIButton));
        GameObject info = Battle.Prefab("Prefab/GUI/Out/InfoPanel");
        Battle.Labels(info, "Label_Text");
        Battle.Labels(Battle.Child(info, "Btn_Get", typeof(UIButton)), "Label_Get");
        Battle.Labels(Battle.Child(info, "Btn_Cancel", typeof(UIButton)), "Label_Cancel");
        // One card for each unit and super a new player owns, plus the I1_2 skill card that the
        // first test places in a skill slot.
        foreach (string unit in new[] { "E1", "E2", "T1", "C2" }) Card(unit, typeof(ArmyCard), unit, CARD_SLOT_TYPE.ARMY);
        foreach (string super in new[] { "M1", "M2" }) Card(super, typeof(SuperCard), super, CARD_SLOT_TYPE.SUPER);
        Card("I1_2", typeof(SkillCard), "I1", CARD_SLOT_TYPE.SKILL);
        Battle.Labels(Battle.Prefab("Prefab/GUI/In/Skill/I1", typeof(PackedSprite)), "Level");

        // The slot rows take their counts from BaseData's maxima, and the skill row is put on the
        // Missile layer.
        DeployUI deploy = Battle.SceneObject<DeployUI>("DeployPanel", ui =>
        {
            ui.DeployUIMat = Startup.Mat("DeployUI");
            ui.DeployBGMat = Startup.Mat("DeployBG");
            ui.CardUIMat = Startup.Mat("CardUI");
            GameObject go = ui.gameObject;
            GameObject left = Battle.Child(go, "Zone_Left");
            Battle.Labels(left, "Label_Army", "Label_Super", "Label_Skill", "Label_Left", "Label_Name", "Label_Gold");
            Slots(left, "Slot_Army", BaseData.SLOTS_ARMY_MAX_CNT, CARD_SLOT_TYPE.ARMY);
            Slots(left, "Slot_Super", BaseData.SLOTS_SUPER_MAX_CNT, CARD_SLOT_TYPE.SUPER);
            Slots(left, "Slot_Skill", BaseData.SLOTS_SKILL_MAX_CNT, CARD_SLOT_TYPE.SKILL, LayerMask.NameToLayer("Missile"));
            Battle.Labels(Battle.Child(go, "Zone_Right"), "Label_Army", "Label_Super", "Label_Skill", "Label_Right");
            Battle.Labels(Battle.Child(go, "Zone_Up"), "Label_Name", "Label_LV", "Label_Price", "Label_Attr1", "Label_Attr2", "Label_Attr3");
            GameObject btn = Battle.Child(go, "Btn");
            Battle.Labels(Battle.Child(btn, "Btn_Back", typeof(UIButton)), "Label_Back");
            GameObject launch = Battle.Child(btn, "Btn_Launch", typeof(UIButton));
            Battle.Labels(launch, "Label_Launch");
            // Wires a tap on the launch button to DeployUI.StartGame, which Launch depends on.
            launch.GetComponent<UIButton>().scriptWithMethodToInvoke = ui;
            launch.GetComponent<UIButton>().methodToInvoke = "StartGame";
            Battle.Child(go, "BG", typeof(SimpleSprite));
        });
        // One frame lets the scene object start before OnBringIn plays the panel's entry, and 1.6
        // seconds of frames run before any test taps.
        Engine.Step();
        deploy.OnBringIn();
        Engine.RunFor(1.6f);
        return deploy;
    }

    static Transform Find(DeployUI deploy, string path) { return deploy.transform.Find(path); }
    static void Tap(DeployUI deploy, string path) { Find(deploy, path).GetComponent<UIButton>().Tap(); }

    /// <summary>
    /// Taps launch, then runs 1.1 seconds of frames so the saved slots and the load of the Loading
    /// scene have taken effect before the asserts.
    /// </summary>
    static void Launch(DeployUI deploy)
    {
        Tap(deploy, "Btn/Btn_Launch");
        Engine.RunFor(1.1f);
    }

    [Fact]
    public void LaunchingDeploysTheSlotsTheLastBattleWasFoughtWith()
    {
        DeployUI deploy = OpenDeploy(p =>
        {
            p.armySlots[1] = "T1";
            p.superSlots[0] = "M2";
            p.skillSlots[0] = "I1_2";
            p.ht_skill["I1_2"] = 2;
            p.level_Selected = 4;
        });
        // armySlots[1] holds T1, so the panel must show T1 in the second army slot, the child
        // named 2.
        Assert.Equal("T1", Find(deploy, "Zone_Left/Slot_Army/2").GetComponentInChildren<BaseCard>().cardName);

        Launch(deploy);

        Player player = Player._instance;
        // The first army slot keeps the new player's E1 and the unused army and super slots read
        // SLOT. The skill slots after the saved one keep null and LOCK.
        Assert.Equal(new[] { "E1", "T1", "SLOT", "SLOT", "SLOT", "SLOT" }, player.armySlots);
        Assert.Equal(new[] { "M2", "SLOT", "SLOT" }, player.superSlots);
        Assert.Equal(new[] { "I1_2", null, "LOCK", "LOCK" }, player.skillSlots);
        // The selected level is stored on the controller as a string scene name, and the Loading
        // scene opens first.
        Assert.Equal("2", GameController._instance.scene_to_load);
        Assert.Equal("Loading", Application.loadedLevelName);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheBattleBuildsTheDeployedUnitsAndSupersAndSpendsOneOfEachDeployedSkill()
    {
        Battle.Start(GameController.BattleMode.Champion, p =>
        {
            p.armySlots = new[] { "E2", "E1", "SLOT", "SLOT", "SLOT", "SLOT" };
            p.superSlots[0] = "M1";
            p.skillSlots[1] = "I1_2"; // after an empty slot
            p.ht_skill["I1_2"] = 2;
        });
        Battle.ItemPrefab("M1", ITEM_TYPE.NORMAL, 0f, "Super");
        Battle.Labels(Battle.Prefab("Prefab/GUI/In/Skill/I1", typeof(PackedSprite)), "Level");
        Engine.Step();

        // Items are made only from the army and super slots, in slot order; SLOT entries add none.
        Assert.Equal(new[] { "E2", "E1", "M1" }, UIMgr._instance.items.Select(i => i.itemCode));
        Assert.NotNull(UIMgr._instance.transform.Find("GamePanel/SkillA/0"));
        Assert.Equal(1.15f, TeamA._instance.buff.attackBuff, 4);
        // Starting the battle spends one I1_2, taking the count from 2 to 1, and the saved skill
        // slots no longer hold I1_2.
        Assert.Equal(1, Player._instance.ht_skill["I1_2"]);
        Assert.Equal(new[] { null, "SLOT", "LOCK", "LOCK" }, Player._instance.skillSlots);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ALockedSkillSlotOpensForItsGoldAndStaysShutWithoutIt()
    {
        DeployUI deploy = OpenDeploy(p => p.gold = 39999);

        // The fourth slot costs 20000 * (4 - 2).
        Tap(deploy, "Zone_Left/Slot_Skill/4/Btn_Lock");
        // 39999 is one short of the 40000 the fourth slot costs, so the panel shows the refusal
        // text and has no Get button.
        Assert.Equal("Not enough gold.", Find(deploy, "Zone_Left/InfoPanel/Label_Text").GetComponent<SpriteText>().Text);
        Engine.Step();
        Assert.Null(Find(deploy, "Zone_Left/InfoPanel/Btn_Get"));
        // Cancel closes the InfoPanel, and it is gone from the tree one frame later.
        Tap(deploy, "Zone_Left/InfoPanel/Btn_Cancel");
        Engine.Step();
        Assert.Null(Find(deploy, "Zone_Left/InfoPanel"));

        // The third slot costs 20000 * (3 - 2) = 20000, which the 39999 gold covers.
        Tap(deploy, "Zone_Left/Slot_Skill/3/Btn_Lock");
        Assert.Equal("Unlock for 20000 gold.", Find(deploy, "Zone_Left/InfoPanel/Label_Text").GetComponent<SpriteText>().Text);
        Tap(deploy, "Zone_Left/InfoPanel/Btn_Get");
        Engine.Step();

        // 39999 - 20000 = 19999, and the gold label shows it with a thousands separator.
        Assert.Equal(19999, Player._instance.gold);
        Assert.EndsWith("19,999", Find(deploy, "Zone_Left/Label_Gold").GetComponent<SpriteText>().Text);
        // Only the slot that was bought loses its lock button; the fourth slot keeps its button.
        Assert.Null(Find(deploy, "Zone_Left/Slot_Skill/3/Btn_Lock"));
        Assert.NotNull(Find(deploy, "Zone_Left/Slot_Skill/4/Btn_Lock"));
        Launch(deploy);
        // On launch the opened third slot is saved as SLOT, while the fourth stays LOCK.
        Assert.Equal(new[] { null, null, "SLOT", "LOCK" }, Player._instance.skillSlots);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ASlotRowTakesNoMoreCardsThanItHasSlots()
    {
        DeployUI deploy = OpenDeploy(p => { });
        BaseSlot slot = Find(deploy, "Zone_Left/Slot_Super").GetComponent<BaseSlot>();
        // Setting currentSlotCnt to 1 caps the super row at one card, whatever its count of slot
        // children.
        slot.currentSlotCnt = 1;
        BaseCard[] cards = Find(deploy, "Zone_Right/Label_Super").GetComponentsInChildren<BaseCard>();

        // AddCard returns true while the row has room. Once cardList holds currentSlotCnt cards it
        // returns false and leaves the list unchanged.
        Assert.True(slot.AddCard(cards[0]));
        Assert.False(slot.AddCard(cards[1]));
        Assert.Equal(new object[] { cards[0] }, slot.cardList.ToArray());
    }
}
