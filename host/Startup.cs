// The engine's part at start: the loading scene (the game's first), and the prefabs it instantiates through
// Resources.Load (Prefab/Game/GameController and the Android plug-in managers) as Unity serves them.
using UnityEngine;

public static class Startup
{
    /// <summary>
    /// Serves the prefabs the loading scene instantiates: the game controller (one object holding GameController,
    /// Player and So, in that order, with the font materials the prefab's inspector holds) and the plug-in managers.
    /// </summary>
    public static void ServePrefabs()
    {
        GameObject go = Prefab("Prefab/Game/GameController");
        GameController controller = go.AddComponent<GameController>();
        controller.fontInailMat = Mat("Font_Inail");
        controller.fontUsafMat = Mat("Font_Usaf");
        controller.fontInailMat_small = Mat("Font_Inail_small");
        controller.fontUsafMat_small = Mat("Font_Usaf_small");
        go.AddComponent<Player>();
        go.AddComponent<So>();
        Prefab("Prefab/PlugIn/Android/AdMobAndroidManager").AddComponent<AdMobAndroidManager>();
        Prefab("Prefab/PlugIn/Android/EtceteraAndroidManager").AddComponent<EtceteraAndroidManager>();
    }

    /// <summary>A copy of the game controller prefab, as Loading makes it; its scripts wake at once.</summary>
    public static GameObject CreateGameController()
    {
        ServePrefabs();
        return (GameObject)Object.Instantiate(Resources.Load("Prefab/Game/GameController"));
    }

    /// <summary>
    /// The loading scene's object (its Loading script with its material and sprite plane, a "Text" label and the
    /// camera), woken as the scene loads; frames run until it has loaded its level and destroyed itself.
    /// Returns the label that showed the tip.
    /// </summary>
    public static SpriteText RunLoadingScene()
    {
        ServePrefabs();
        GameObject go = new GameObject("Loading");
        go.active = false;
        go.AddComponent<Camera>();
        GameObject text = new GameObject("Text");
        text.transform.parent = go.transform;
        GameObject plane = new GameObject("sprite_plane");
        plane.transform.parent = go.transform;
        Loading loading = go.AddComponent<Loading>();
        loading.loadingMat = Mat("Loading");
        loading.sprite_plane = plane.AddComponent<PackedSprite>();
        SpriteText label = text.AddComponent<SpriteText>();
        go.active = true;
        while (loading) Engine.Step();
        return label;
    }

    /// <summary>An empty prefab served at the Resources path; its scripts wake only in its copies.</summary>
    public static GameObject Prefab(string path)
    {
        GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
        Engine.AddAsset(path, go);
        return go;
    }

    /// <summary>A material of the sprite shader, named as the asset the inspector holds.</summary>
    public static Material Mat(string name)
    {
        Material material = new Material(Shader.Find("Sprite/Vertex Colored"));
        material.name = name;
        return material;
    }
}
