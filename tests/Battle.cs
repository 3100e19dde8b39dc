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
        TextAsset font = new TextAsset();
        font.name = name;
        return font;
    }

    /// <summary>A prefab made in code, served at the Resources path; its scripts wake only in its copies.</summary>
    public static GameObject Prefab(string path, params Type[] components)
    {
        GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
        Engine.AddAsset(path, go);
        foreach (Type t in components) Add(go, t);
        return go;
    }

    public static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        foreach (Type t in components) Add(go, t);
        return go;
    }

    static void Add(GameObject go, Type t)
    {
        Component c = go.AddComponent(t);
        if (c is SpriteText text) text.font = Font("Font_Inail");
    }

    /// <summary>An object of the scene, made inactive, filled by setup, then woken.</summary>
    public static T SceneObject<T>(string name, Action<T> setup = null, params Type[] others) where T : Component
    {
        GameObject go = new GameObject(name);
        go.active = false;
        foreach (Type t in others) Add(go, t);
        T c = go.AddComponent<T>();
        if (setup != null) setup(c);
        go.active = true;
        return c;
    }

    static Material Mat(string name)
    {
        Material m = new Material(Shader.Find("Sprite/Vertex Colored"));
        m.name = name;
        return m;
    }

    /// <summary>A unit prefab: its script, the 2D sprite parts it reads, a collider for the scans and a body.</summary>
    public static GameObject Unit(string path, Type body)
    {
        GameObject unit = Prefab(path, typeof(EasyMotion2D.SpriteRenderer), typeof(EasyMotion2D.SpriteAnimation), typeof(BoxCollider), typeof(Rigidbody));
        unit.GetComponent<BoxCollider>().size = new Vector3(20, 40, 10);
        unit.AddComponent(body);
        return unit;
    }

    /// <summary>A build button prefab of the battle HUD.</summary>
    public static void ItemPrefab(string code, ITEM_TYPE type, float buildTime)
    {
        GameObject item = Prefab("Prefab/GUI/In/Army/" + code, typeof(UIButton));
        Item it = (Item)item.AddComponent(typeof(Item));
        it.itemCode = code;
        it.itemType = type;
        it.buildTime = buildTime;
        item.GetComponent<UIButton>().scriptWithMethodToInvoke = it;
        item.GetComponent<UIButton>().methodToInvoke = "TAP";
    }

    /// <summary>
    /// The start of a battle: the game controller, the two teams, the HUD with its game panel, power counter
    /// and build buttons for the player's army slots, and the message line.
    /// </summary>
    public static void Start(GameController.BattleMode mode, Action<Player> deploy = null)
    {
        Startup.CreateGameController();
        GameController._instance.battleMode = mode;
        if (deploy != null) deploy(Player._instance);
        Player._instance.ifSoundOn = false;
        new GameObject("UIManager").AddComponent<UIManager>();
        Camera main = new GameObject("Camera2D").AddComponent<Camera>();
        main.tag = "MainCamera";

        GameObject panel = Prefab("Prefab/GUI/In/Panel/GamePanel_iOS", typeof(UIPanel));
        foreach (string label in new[] { "Label_Gold", "Label_Popu", "Label_Gold_", "Label_Power_" })
            Child(panel, label, typeof(SpriteText));
        for (int i = 1; i <= 4; i++) Child(Child(panel, "Label_Attr" + i, typeof(SpriteText)), "Bar", typeof(UIProgressBar));
        Child(panel, "Btn_Pause", typeof(UIButton));
        Child(panel, "Btn_PowerUp", typeof(UIButton));
        Child(panel, "Label_Power", typeof(SpriteText), typeof(PowerScript));
        GameObject item = Child(panel, "Sprite_Item", typeof(PackedSprite));
        foreach (string label in new[] { "Label_LV", "Label_Name" }) Child(item, label, typeof(SpriteText));
        foreach (string sprite in new[] { "Sprite_Attack", "Sprite_Amor" }) Child(item, sprite, typeof(PackedSprite));
        Child(Child(panel, "Build"), "Selected");
        foreach (string part in new[] { "Skill", "SkillA", "SkillB" }) Child(panel, part);
        foreach (string flag in new[] { "FlagA", "FlagB" }) Child(panel, flag, typeof(PackedSprite));

        Prefab("Prefab/GUI/In/Label_Price", typeof(SpriteText));
        Prefab("Prefab/GUI/In/BuildBG_Army", typeof(PackedSprite));
        Prefab("Prefab/GUI/In/BuildBG_Super", typeof(PackedSprite));
        Prefab("Prefab/GUI/In/HelpBtn", typeof(UIButton));
        Prefab("Prefab/GUI/In/PowerText", typeof(SpriteText), typeof(PowerText));
        Prefab("Prefab/GUI/In/Bar", typeof(MeshFilter), typeof(RectMaskEffect));
        Prefab("Prefab/Fire/HealthBar", typeof(UIProgressBar), typeof(HealthControl));
        Engine.AddAsset("Material/Explo/Explosion", Mat("Explosion"));
        ItemPrefab("E1", ITEM_TYPE.NORMAL, 2f);
        ItemPrefab("E2", ITEM_TYPE.NORMAL, 2f);
        Unit("Prefab/Enermy/E1/E1", typeof(E1));
        Unit("Prefab/Enermy/E2/E2", typeof(E2));

        SceneObject<MessageManager>("Message", null, typeof(SpriteText));
        SceneObject<TeamA>("TeamA");
        SceneObject<TeamB>("TeamB", b => b.transform.position = Vector3.right * 4000);
        SceneObject<UIMgr>("UI", ui =>
        {
            ui.CardMat = Mat("Card");
            ui.mat1 = Mat("Army1"); ui.mat2 = Mat("Army2"); ui.mat3 = Mat("Army3"); ui.mat4 = Mat("Army4");
            ui.matExplo = Mat("Explo");
            ui.ui_game_bg_mat = Mat("GameBG");
        }, typeof(Camera), typeof(UIPanelManager));
    }
}
