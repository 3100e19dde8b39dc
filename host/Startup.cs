// The engine's part at start: what Unity makes of the game controller prefab (Prefab/Game/GameController,
// which the Loading scene instantiates).
using UnityEngine;

public static class Startup
{
    /// <summary>
    /// One object holding GameController, Player and So, in that order, with the font materials the prefab's
    /// inspector holds; their Awake runs when the object becomes active, as the prefab's would.
    /// </summary>
    public static GameObject CreateGameController()
    {
        GameObject go = new GameObject("GameController");
        go.active = false;
        GameController controller = go.AddComponent<GameController>();
        controller.fontInailMat = FontMaterial("Inail");
        controller.fontUsafMat = FontMaterial("Usaf");
        controller.fontInailMat_small = FontMaterial("Inail_small");
        controller.fontUsafMat_small = FontMaterial("Usaf_small");
        go.AddComponent<Player>();
        go.AddComponent<So>();
        go.active = true;
        return go;
    }

    static Material FontMaterial(string font)
    {
        Material material = new Material(Shader.Find("Sprite/Vertex Colored"));
        material.name = "Font_" + font;
        return material;
    }
}
