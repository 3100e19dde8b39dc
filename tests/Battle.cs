/*
 * Builds in code the objects that a battle, the level map and the shop expect to find, so the
 * game's scripts can run under the test engine. Prefab registers a template under a Resources
 * path, while Child, Labels and Button hang named parts under a parent. SceneObject adds a script
 * to an inactive object so that its parts and fields are in place before the object wakes. The
 * battle helpers depend on Start running first: MiniMap looks up the UI's GamePanel, and
 * TouchCamera looks up the Camera2D object that Start creates.
 */
using System;
using UnityEngine;

/// <summary>
/// What the battle scene and its prefabs hold, made in code: the prefabs are served by Resources.Load
/// (Engine.AddAsset) and the scene objects are created as the scene would create them.
/// </summary>
public static class Battle
{
    public static TextAsset Font(string name)
    {
        // A bare text asset carrying only a name; Add gives one named Font_Inail to every
        // SpriteText it attaches.
        TextAsset font = new TextAsset();
        font.name = name;
        return font;
    }

    /// <summary>A prefab made in code, served at the Resources path; its scripts wake only in its copies.</summary>
    public static GameObject Prefab(string path, params Type[] components)
    {
        GameObject go = Startup.Prefab(path);
        // The components are attached in the order given, so a later one can find an earlier one
        // on the same object.
        foreach (Type t in components) Add(go, t);
        return go;
    }

    public static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        // Parenting keeps the part under the given object, where the scripts can reach it by name
        // through transform.Find.
        go.transform.parent = parent.transform;
        foreach (Type t in components) Add(go, t);
        return go;
    }

    static void Add(GameObject go, Type t)
    {
        Component c = go.AddComponent(t);
        // Each label gets its font as it is made, so a script that wakes beside it finds the font
        // already set.
        if (c is SpriteText text) text.font = Font("Font_Inail");
    }

    /// <summary>An object of the scene, made inactive, filled by setup, then woken.</summary>
    public static T SceneObject<T>(string name, Action<T> setup = null, params Type[] others) where T : Component
    {
        GameObject go = new GameObject(name);
        // If the object were still active, AddComponent<T> would wake T at once, before setup had
        // filled anything in.
        go.active = false;
        // The other components go on before T, so both setup and T's own waking see them already
        // on the object.
        foreach (Type t in others) Add(go, t);
        T c = go.AddComponent<T>();
        if (setup != null) setup(c);
        go.active = true;
        return c;
    }

    public static void Labels(GameObject parent, params string[] names)
    {
        // Each name becomes a child of that name holding one SpriteText.
        foreach (string name in names) Child(parent, name, typeof(SpriteText));
    }

    /// <summary>What the end panel's commander part reads: the exp label and bar, and the level-up title.</summary>
    public static void EndPanelParts(GameObject end)
    {
        // The level-up title sits two levels deep, as UpTitle/Label.
        Child(Child(end, "UpTitle"), "Label", typeof(SpriteText));
        GameObject commander = Child(end, "Cammander", typeof(CammanderUI));
        Child(commander, "Exp", typeof(SpriteText));
        Child(commander, "expBar", typeof(UIProgressBar));
    }

    /// <summary>The HUD's minimap, which units and forts report to, and the mesh it draws its dots with.</summary>
    public static void MiniMap()
    {
        // This needs UIMgr._instance with a GamePanel child, so it must follow Start; if either is
        // missing, the lookup throws before anything is made.
        GameObject map = Child(UIMgr._instance.transform.Find("GamePanel").gameObject, "MiniMap", typeof(UIButton));
        Child(map, "Btn_MapTouch", typeof(UIButton));
        Child(map, "LEdge");
        Child(map, "REdge");
        // The MiniMap script is added after its button and edge children, so they exist whenever
        // it wakes.
        map.AddComponent<MiniMap>();
        // The mesh is a separate root object, and its MeshFilter goes on before MeshTest.
        new GameObject("MiniMapMesh").AddComponent<MeshFilter>().gameObject.AddComponent<MeshTest>();
    }

    /// <summary>The level map panel with the children it reads and a button for every saved level.</summary>
    public static BattleUI LevelMap()
    {
        // Both spark templates are registered before the panel below wakes.
        foreach (string spark in new[] { "Spark_Normal", "Spark_Train" }) Prefab("Prefab/GUI/Out/Battle/" + spark, typeof(PackedSprite));
        return SceneObject<BattleUI>("BattlePanel", ui =>
        {
            ui.battleUIMat = Startup.Mat("BattleUI");
            ui.mapBGMat = Startup.Mat("MapBG");
            Child(ui.gameObject, "Map");
            Labels(Child(ui.gameObject, "Btn_Back", typeof(UIButton)), "Label");
            GameObject info = Child(Child(ui.gameObject, "Target_Select"), "Info");
            Labels(info, "Label_Description");
            Labels(Child(info, "Btn_Cancel"), "Label_Cancel");
            Labels(Child(info, "Btn_Select"), "Label_Select");
            GameObject iap = Child(ui.gameObject, "IAP");
            foreach (string part in new[] { "Pack1", "Pack2", "Pack3", "Country", "Profile", "Shop" })
                Labels(Child(iap, part), "Label");
            Child(ui.gameObject, "Options");
            // One toggle button is made for each save slot, named by its index from 0 to
            // MAX_SAVE_LEVEL-1. Each has a Label, and they are stored in ui.levels in the same
            // order.
            ui.levels = new GameObject[BaseData.MAX_SAVE_LEVEL];
            for (int i = 0; i < ui.levels.Length; i++)
                Labels(ui.levels[i] = Child(ui.gameObject, i.ToString(), typeof(UIStateToggleBtn)), "Label");
        });
    }

    /// <summary>The world camera's touch panning and its background layers.</summary>
    public static void TouchCamera()
    {
        // This needs the Camera2D object that Start creates; without it, camera is null and the
        // first Child call throws.
        GameObject camera = GameObject.Find("Camera2D");
        Child(camera, "farBG");
        Child(camera, "midBG");
        // The fog layer gets a Renderer with a vertex-coloured sprite material.
        Child(camera, "fogObj", typeof(Renderer)).renderer.material = new Material(Shader.Find("Sprite/Vertex Colored"));
        // TouchScript is added last, so all three background layers already exist when it wakes.
        camera.AddComponent<TouchScript>();
    }

    /// <summary>A unit prefab: its script, the 2D sprite parts it reads, a collider for the scans and a body.</summary>
    public static GameObject Unit(string path, Type body)
    {
        // The sprite renderer and animation, the collider and the rigidbody all go on before the
        // body script, which is added only after the collider is sized.
        GameObject unit = Prefab(path, typeof(EasyMotion2D.SpriteRenderer), typeof(EasyMotion2D.SpriteAnimation), typeof(BoxCollider), typeof(Rigidbody));
        // The collider is 20 wide, 40 high and 10 deep.
        unit.GetComponent<BoxCollider>().size = new Vector3(20, 40, 10);
        unit.AddComponent(body);
        return unit;
    }

    /// <summary>A build button prefab of the battle HUD's army row, or of its super row (a NORMAL item paid in gold).</summary>
    public static Item ItemPrefab(string code, ITEM_TYPE type, float buildTime, string row = "Army")
    {
        // The path joins the row and the code: for example Prefab/GUI/In/Army/E1, or
        // Prefab/GUI/In/Super/M1 for the Super row.
        GameObject item = Prefab("Prefab/GUI/In/" + row + "/" + code, typeof(UIButton));
        Item it = (Item)item.AddComponent(typeof(Item));
        it.itemCode = code;
        it.itemType = type;
        it.buildTime = buildTime;
        // A tap on the button calls the item's TAP method.
        item.GetComponent<UIButton>().scriptWithMethodToInvoke = it;
        item.GetComponent<UIButton>().methodToInvoke = "TAP";
        // Only the row named exactly "Super" is paid in gold; any other row name leaves this
        // false.
        it.ifUseGold = row == "Super";
        return it;
    }

    /// <summary>
    /// The start of a battle: the game controller, the two teams, the HUD with its game panel, power counter
    /// and build buttons for the player's army slots, and the message line.
    /// </summary>
    public static void Start(GameController.BattleMode mode, Action<Player> deploy = null)
    {
        Startup.CreateGameController();
        // The mode is set before deploy runs, and both happen before any scene object wakes, so
        // the scripts see the final mode and player setup.
        GameController._instance.battleMode = mode;
        if (deploy != null) deploy(Player._instance);
        Player._instance.ifSoundOn = false;
        new GameObject("UIManager").AddComponent<UIManager>();
        Camera main = new GameObject("Camera2D").AddComponent<Camera>();
        // The MainCamera tag makes this the camera that Camera.main returns; TouchCamera later
        // finds it by its name.
        main.tag = "MainCamera";

        GameObject panel = Prefab("Prefab/GUI/In/Panel/GamePanel_iOS", typeof(UIPanel));
        foreach (string label in new[] { "Label_Gold", "Label_Popu", "Label_Gold_", "Label_Power_" })
            Child(panel, label, typeof(SpriteText));
        // This makes Label_Attr1 to Label_Attr4, each with a Bar progress bar under it.
        for (int i = 1; i <= 4; i++) Child(Child(panel, "Label_Attr" + i, typeof(SpriteText)), "Bar", typeof(UIProgressBar));
        // Only the method name is set here; no target script is given.
        Child(panel, "Btn_Pause", typeof(UIButton)).GetComponent<UIButton>().methodToInvoke = "PauseGame";
        Child(panel, "Btn_PowerUp", typeof(UIButton));
        Child(panel, "Label_Power", typeof(SpriteText), typeof(PowerScript));
        GameObject item = Child(panel, "Sprite_Item", typeof(PackedSprite));
        foreach (string label in new[] { "Label_LV", "Label_Name" }) Child(item, label, typeof(SpriteText));
        foreach (string sprite in new[] { "Sprite_Attack", "Sprite_Amor" }) Child(item, sprite, typeof(PackedSprite));
        Child(Child(panel, "Build"), "Selected");
        foreach (string part in new[] { "Skill", "SkillA", "SkillB" }) Child(panel, part);
        foreach (string flag in new[] { "FlagA", "FlagB" }) Child(panel, flag, typeof(PackedSprite));

        // These templates are registered before the teams and the UI wake, so they can be loaded
        // as soon as those scripts start.
        Prefab("Prefab/GUI/In/Label_Price", typeof(SpriteText));
        Prefab("Prefab/GUI/In/BuildBG_Army", typeof(PackedSprite));
        Prefab("Prefab/GUI/In/BuildBG_Super", typeof(PackedSprite));
        Prefab("Prefab/GUI/In/HelpBtn", typeof(UIButton));
        Prefab("Prefab/GUI/In/PowerText", typeof(SpriteText), typeof(PowerText));
        Prefab("Prefab/GUI/In/Bar", typeof(MeshFilter), typeof(RectMaskEffect));
        Prefab("Prefab/Fire/HealthBar", typeof(UIProgressBar), typeof(HealthControl));
        Engine.AddAsset("Material/Explo/Explosion", Startup.Mat("Explosion"));
        // Build buttons and bodies for E1 and E2; the default row puts their buttons under
        // Prefab/GUI/In/Army.
        ItemPrefab("E1", ITEM_TYPE.NORMAL, 2f);
        ItemPrefab("E2", ITEM_TYPE.NORMAL, 2f);
        Unit("Prefab/Enermy/E1/E1", typeof(E1));
        Unit("Prefab/Enermy/E2/E2", typeof(E2));

        // The message line gets its SpriteText before MessageManager is added.
        SceneObject<MessageManager>("Message", null, typeof(SpriteText));
        SceneObject<TeamA>("TeamA");
        // TeamB stands 4000 units to the right of TeamA, which stays at the origin.
        SceneObject<TeamB>("TeamB", b => b.transform.position = Vector3.right * 4000);
        // The UI comes last, after the teams and the message line. Its Camera and UIPanelManager
        // are attached ahead of UIMgr, and its materials are set before it wakes.
        SceneObject<UIMgr>("UI", ui =>
        {
            ui.CardMat = Startup.Mat("Card");
            ui.mat1 = Startup.Mat("Army1"); ui.mat2 = Startup.Mat("Army2"); ui.mat3 = Startup.Mat("Army3"); ui.mat4 = Startup.Mat("Army4");
            ui.matExplo = Startup.Mat("Explo");
            ui.ui_game_bg_mat = Startup.Mat("GameBG");
        }, typeof(Camera), typeof(UIPanelManager));
    }

    public static GameObject Button(GameObject parent, string name, Type type = null)
    {
        // Without a type the button is a UIButton; either way, its Label child gets a SpriteText.
        GameObject button = Child(parent, name, type ?? typeof(UIButton));
        Child(button, "Label", typeof(SpriteText));
        return button;
    }

    /// <summary>The shop panel with its army and skill tabs, opened as the battle panel's shop button opens it.</summary>
    public static ShopUI OpenShop(int gold, int exp = 0)
    {
        Startup.CreateGameController();
        // The menu strings are read in English before any shop part wakes.
        GameController._instance.languageMgr.ReadJsonFileWithStrings("menuText", LanguageType.en);
        Player._instance.playerName = "Ann";
        Player._instance.countryId = 1;
        Player._instance.gold = gold;
        Player._instance.exp = exp;

        Prefab("Prefab/GUI/Mask", typeof(UIButton));
        Prefab("Prefab/GUI/Out/LockSprite", typeof(PackedSprite));
        // The warning panel's template holds a text label and two buttons, Btn_Cancel and Btn_Get,
        // each with its own Label.
        GameObject warn = Prefab("Prefab/GUI/Out/InfoPanel");
        Labels(warn, "Label_Text");
        Button(warn, "Btn_Cancel");
        Button(warn, "Btn_Get");
        // The army buttons for E1 and E3 carry a cost label, while the items I1_1 and I3_1 are
        // plain buttons.
        foreach (string unit in new[] { "E1", "E3" })
            Child(Prefab("Prefab/GUI/Out/ShopArmy/Army/" + unit, typeof(UIButton)), "cost", typeof(SpriteText));
        foreach (string item in new[] { "I1_1", "I3_1" })
            Prefab("Prefab/GUI/Out/ShopItems/" + item, typeof(UIButton));

        ShopUI shop = SceneObject<ShopUI>("ShopPanel", ui =>
        {
            ui.shopUIMat = Startup.Mat("ShopUI");
            ui.shopUIBGMat = Startup.Mat("ShopUIBG");
            ui.shop_bg_mat = Startup.Mat("ShopBG");
            ui.shop_box_bg_mat = Startup.Mat("ShopBoxBG");
            GameObject go = ui.gameObject;
            Labels(go, "Label_Info");
            Child(go, "SelectSprite");
            Child(go, "ShopMainBG", typeof(SimpleSprite));
            GameObject box = Child(go, "ShopBoxBG");
            Labels(Child(box, "Btn_Back", typeof(UIButton)), "Label_Back");
            Labels(Child(box, "BtnArmy", typeof(UIRadioBtn)), "Label_Army");
            Labels(Child(box, "BtnItems", typeof(UIRadioBtn)), "Label_Items");
            // The back button is wired to the panel's GoBack method.
            box.transform.Find("Btn_Back").GetComponent<UIButton>().scriptWithMethodToInvoke = ui;
            box.transform.Find("Btn_Back").GetComponent<UIButton>().methodToInvoke = "GoBack";

            GameObject army = Child(box, "ArmyInfo");
            Labels(army, "Label_CommanderName", "Label_Gold", "Label_Exp", "Label_Lv2", "Label_Attack", "Label_Armor", "Label_Speed",
                "Label_Cost", "Label_Name", "Label_Lv_From", "Label_Lv_To", "Label_Armor_From", "Label_Armor_To", "Label_Speed_From",
                "Label_Attack_From", "Label_Attack_To", "Label_Cost_Val");
            foreach (string sprite in new[] { "ArrowBlueArmor", "ArrowBlueAttack", "Sprite_Icon", "Sprite_Armor", "Sprite_Attack" })
                Child(army, sprite, typeof(PackedSprite));
            Child(army, "ExpBar", typeof(UIProgressBar));
            Child(Button(army, "GetMoreBtn"), "Sprite", typeof(PackedSprite));
            Button(army, "UpgradeBtn");
            // ArmyInfoControl is attached while the panel is still inactive, so it wakes with the
            // panel, after every part above exists.
            army.AddComponent<ArmyInfoControl>();
            Child(box, "ArmyTable", typeof(ArmyBtnsControl));

            GameObject items = Child(box, "ItemsInfo");
            Labels(items, "Label_CommanderName", "Label_Gold", "Label_Name", "Label_Gold_Cost", "Label_Item_Val", "Label_Item", "Label_Cost_Value");
            Child(items, "Icon", typeof(PackedSprite));
            Labels(Child(items, "Required"), "Label");
            Child(Button(items, "GetMoreBtn"), "Sprite", typeof(PackedSprite));
            Button(items, "BuyBtn");
            // The same holds here: the items control wakes with the panel, after its labels, icon
            // and buttons are in place.
            items.AddComponent<ItemsInfoControl>();
            Child(box, "ItemTable", typeof(ItemsBtnsControl));
        });
        // One step runs after the panel wakes and before GetIn is called.
        Engine.Step();
        shop.GetIn();
        // Another 0.6 seconds run after GetIn before the shop is handed back to the test.
        Engine.RunFor(0.6f);
        return shop;
    }
}
