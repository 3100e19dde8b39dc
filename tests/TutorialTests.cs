/*
 * Runs the training tutorial with a hand-built minimap, help panel and help prefabs, and a Train
 * component on the 2D camera. It advances the tutorial with touches, taps and time. It checks that
 * when one of the two built soldiers is destroyed before the tap step 3 asks for, tapping the
 * other still clears the arrows and moves on.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests : EngineTest
{
    /// <summary>A finger put down and lifted again at a point of the battlefield, as the world camera sees it.</summary>
    static void TapAt(Vector3 world)
    {
        Vector3 camera = Camera.main.transform.position;
        // This holds only while a world unit is one pixel, as set below. For example, world x 10
        // with the camera at x 0 lands 10 pixels right of the screen centre.
        Vector2 screen = new Vector2(Screen.width / 2f + world.x - camera.x, Screen.height / 2f + world.y - camera.y);
        Engine.Touch(new Touch { phase = TouchPhase.Began, position = screen });
        // Each phase gets its own step, so the touch begins and ends in separate frames.
        Engine.Step();
        Engine.Touch(new Touch { phase = TouchPhase.Ended, position = screen });
        Engine.Step();
    }

    [Fact]
    public void ASoldierLostBeforeTheTapOnASoldierLeavesTheTutorialGoingOn()
    {
        Battle.Start(GameController.BattleMode.Train);
        Battle.MiniMap();
        Battle.TouchCamera();
        Camera.main.orthographicSize = Screen.height / 2f; // a pixel a unit
        new GameObject("Basecamps");
        Transform mapTouch = UIMgr._instance.transform.Find("GamePanel/MiniMap/Btn_MapTouch");
        Battle.Child(mapTouch.gameObject, "Left", typeof(PackedSprite));
        Battle.Child(mapTouch.gameObject, "Right", typeof(PackedSprite));
        GameObject help = Battle.Prefab("Prefab/GUI/In/Panel/HelpPanel", typeof(UIPanelManager));
        Battle.Labels(help, "Label_Intro", "Label_Title");
        Battle.Child(help, "Sprite_Point");
        foreach (string page in new[] { "H1", "H2", "H3", "H4", "H5" }) Battle.Child(Battle.Child(help, page, typeof(UIPanel)), "Sprite1", typeof(PackedSprite));
        help.AddComponent<HelpUI>().helpMat = Startup.Mat("Help");
        foreach (string part in new[] { "Light", "Touch" }) Battle.Prefab("Prefab/GUI/In/Help/" + part, typeof(PackedSprite));
        Battle.Prefab("Prefab/GUI/In/Help/Arrow", typeof(PackedSprite), typeof(ArrowMove));
        Train train = GameObject.Find("Camera2D").AddComponent<Train>();
        Engine.RunFor(4.5f);

        // Step 1: the view dragged along, then a tap on the minimap.
        Engine.Touch(new Touch { phase = TouchPhase.Began, position = new Vector2(600, 320) });
        Engine.Step();
        // A drag of 100 pixels to the left moves the view along.
        Engine.Touch(new Touch { phase = TouchPhase.Moved, position = new Vector2(500, 320), deltaPosition = new Vector2(-100, 0) });
        Engine.Step();
        Engine.RunFor(3f);
        UIMgr._instance.transform.Find("GamePanel/MiniMap").GetComponent<UIButton>().Tap();
        Engine.RunFor(3f);

        // Step 2: two soldiers built.
        UIButton build = UIMgr._instance.items.First(i => i.itemCode == "E1").GetComponent<UIButton>();
        for (int i = 0; i < 2; i++)
        {
            build.Tap();
            Engine.RunFor(2.5f);
        }
        Engine.RunFor(3.5f);
        E1[] soldiers = TeamA._instance.GetComponentsInChildren<E1>();
        Assert.Equal(2, soldiers.Length);
        // Each soldier carries an Arrow child that marks it for the tap.
        Assert.All(soldiers, s => Assert.NotNull(s.transform.Find("Arrow")));

        // Step 3: one soldier is lost, the other tapped; the arrows go and step 4 follows.
        Object.Destroy(soldiers[0].gameObject);
        // Destroy takes effect at the end of a frame, so the step removes the soldier before the
        // tap.
        Engine.Step();
        TapAt(soldiers[1].transform.position);
        Engine.RunFor(2.5f);
        // The survivor's arrow is gone, so the tap was taken despite the lost soldier.
        Assert.Null(soldiers[1].transform.Find("Arrow"));
        Assert.Empty(Engine.Errors);
    }
}
