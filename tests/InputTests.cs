/*
 * Tests the battle's touch and click input: a swipe back with no unit tapped, the debug screen's
 * spawn button, the pause panel brought in twice, and dragging or tapping the minimap. Each test
 * starts a Champion battle and adds the minimap and touch camera where touch is used. It then
 * feeds touches or clicks through Engine and steps frames before checking units, time scale or
 * camera position.
 */
using UnityEngine;
using Xunit;

public class InputTests : EngineTest
{
    [Fact]
    public void ASwipeBackWithNoUnitTappedSendsEveryUnitInViewBack()
    {
        Battle.Start(GameController.BattleMode.Champion);
        Battle.MiniMap();
        Battle.TouchCamera();
        BaseBody[] units = new BaseBody[2];
        for (int i = 0; i < 2; i++)
        {
            units[i] = TeamA._instance.AddMemberObj("E1", null, 1).GetComponent<BaseBody>();
            // The two units stand at x 300 and 340.
            units[i].transform.position = new Vector3(300 + 40 * i, 0, 0);
        }
        Engine.Step();

        // Two touches, each moving left by 40 and one of them ending, make a swipe back. With no
        // unit tapped, every team A unit in view gets a __direction of -1.
        Engine.Touch(new Touch { phase = TouchPhase.Ended, position = new Vector2(400, 320), deltaPosition = new Vector2(-40, 0) },
            new Touch { phase = TouchPhase.Moved, position = new Vector2(500, 320), deltaPosition = new Vector2(-40, 0) });
        Engine.Step();
        Assert.All(units, u => Assert.Equal(-1, u.__direction));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AClickOnTheDebugScreensFirstButtonSpawnsItsUnitForUs()
    {
        Battle.Start(GameController.BattleMode.Champion);
        Battle.SceneObject<TestGUI>("TestGUI", gui => gui.teamAText1 = "E1");
        Engine.Step();
        Assert.Empty(TeamA._instance.GetComponentsInChildren<E1>());

        // Clicking the button labelled E1, the value given to teamAText1, spawns one E1 under team
        // A.
        Engine.Click("E1");
        Engine.Step();
        Assert.Single(TeamA._instance.GetComponentsInChildren<E1>());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ThePausedGameResumesEachTimeThePausePanelIsBroughtIn()
    {
        Battle.Start(GameController.BattleMode.Champion);
        Battle.MiniMap();
        Battle.TouchCamera();
        Battle.Prefab("Prefab/GUI/Mask", typeof(UIButton));
        GameObject panel = Battle.Prefab("Prefab/GUI/In/Panel/PausePanel", typeof(UIPanel), typeof(PauseUI));
        // deactivateAllOnDismiss hides the panel on resume, and the resume button is wired to
        // PauseUI.Resume.
        panel.GetComponent<UIPanel>().deactivateAllOnDismiss = true;
        panel.GetComponent<PauseUI>().pauseUIMat = Startup.Mat("PauseUI");
        Battle.Labels(panel, "Title");
        foreach (string button in new[] { "Btn_Resume", "Btn_Replay", "Btn_Quit" }) Battle.Button(panel, button);
        UIButton resume = panel.transform.Find("Btn_Resume").GetComponent<UIButton>();
        resume.scriptWithMethodToInvoke = panel.GetComponent<PauseUI>();
        resume.methodToInvoke = "Resume";
        Engine.Step();

        // Two rounds show that pausing sets timeScale to 0 and resuming sets it back to 1, on the
        // second pause as well as the first.
        for (int i = 0; i < 2; i++)
        {
            UIMgr._instance.transform.Find("GamePanel/Btn_Pause").GetComponent<UIButton>().Tap();
            Engine.Step();
            Assert.Equal(0f, Time.timeScale);
            UIMgr._instance.transform.Find("PausePanel/Btn_Resume").GetComponent<UIButton>().Tap();
            Assert.Equal(1f, Time.timeScale);
        }
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ADragOrATapOnTheMinimapTakesTheCameraToThatPlaceBetweenTheBases()
    {
        Battle.Start(GameController.BattleMode.Champion);
        TeamA._instance.transform.position = Vector3.left * 1000;
        Battle.MiniMap();
        Battle.TouchCamera();
        Transform map = UIMgr._instance.transform.Find("GamePanel/MiniMap");
        // With its edges at x -100 and 100, the minimap is 200 units wide.
        map.Find("LEdge").position = Vector3.left * 100;
        map.Find("REdge").position = Vector3.right * 100;
        Engine.Step();
        UIMgr._instance.camera.orthographicSize = 320; // a pixel a unit, the screen's middle at x 0

        // A quarter of the way along the minimap is a quarter of the way from our base at -1000 to theirs at 4000.
        Engine.Touch(new Touch { phase = TouchPhase.Moved, position = new Vector2(430, 20) });
        // SendMessage calls the minimap's OnDrag directly, and OnDrag reads the touch just set.
        MiniMap._instance.SendMessage("OnDrag");
        // x 430 is 50 pixels left of the middle, so world x is -50, a quarter of the way from -100
        // to 100: -1000 + 0.25 * 5000 = 250.
        Assert.Equal(250f, Camera.main.transform.position.x, 1);
        Engine.Step();
        Engine.Touch(new Touch { phase = TouchPhase.Ended, position = new Vector2(480, 20) });
        MiniMap._instance.SendMessage("OnTap");
        // x 480 is the screen's middle at world x 0, halfway along the minimap: -1000 + 0.5 * 5000
        // = 1500.
        Assert.Equal(1500f, Camera.main.transform.position.x, 1);
        Assert.Empty(Engine.Errors);
    }
}
