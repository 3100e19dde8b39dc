/*
 * Runs a scripted tutorial as a chain of coroutines. Start blocks touch input, halts power growth,
 * creates the help panel and starts TrainLoop, which caps the population at two and runs the steps
 * in order. Each step shows a help prompt and hooks an input delegate or event whose handler only
 * sets ifFinishStep for that step. It then polls the flag once a second, unhooks the handler and
 * grants 100 gold. Phases inside one step reuse the same flag index, so it is reset to false
 * between them. Step6 clears isTraining, so the loop body runs once before TrainEnd closes the
 * session.
 */
using UnityEngine;
using System.Collections;
using EasyMotion2D;

public class Train : MonoBehaviour {

    /// <summary>
    /// Cleared only at the end of Step6, which makes the while loop in TrainLoop run its steps a
    /// single time.
    /// </summary>
    private bool isTraining;

    //main
    private TouchScript touchScript;
    private PowerScript powerScript;
    private UIButton nextBtn;

    /// <summary>
    /// Current step number, 1 to 6; OnTapNext uses it to mark whichever step is active as done.
    /// </summary>
    private int stepIndex;
    /// <summary>
    /// Completion flags indexed by step number; nine entries cover indices 1 through 6 used by the
    /// steps, with room to spare.
    /// </summary>
    private bool[] ifFinishStep;

    private HelpUI helpUI;

    /// <summary>
    /// Camera x captured when step 1 begins, the reference point for detecting a map drag.
    /// </summary>
    private float tmpTouchX;

    public void Start()
    {
        touchScript = GameObject.Find("Camera2D").GetComponent<TouchScript>();
        // Touch stays blocked through the opening delay and is released only when step 1 asks the
        // player to drag the map.
        touchScript.BlockTouch(true);
        powerScript = UIMgr._instance.transform.Find("GamePanel/Label_Power").GetComponent<PowerScript>();
        powerScript.StopIncrease();
        isTraining = true;
        ifFinishStep = new bool[9];
        stepIndex = 0;

        helpUI = (Instantiate(Resources.Load("Prefab/GUI/In/Panel/HelpPanel")) as GameObject).GetComponent<HelpUI>();
        StartCoroutine(TrainLoop());
    }

    private IEnumerator TrainLoop()
    {
        yield return new WaitForSeconds(2.0f);
        // With a cap of two, CreateObject refuses a third right-facing body, matching step 2's
        // goal of two units.
        BaseBodyMaker.ResetMaxBodyCnt(2);
        while (isTraining)
        {
            yield return StartCoroutine(Step0());
            yield return StartCoroutine(Step1());
            yield return StartCoroutine(Step2_3());
            yield return StartCoroutine(Step4());
            yield return StartCoroutine(Step5());
            yield return StartCoroutine(Step6());
        }
        yield return StartCoroutine(TrainEnd());
    }

    private IEnumerator Step0()
    {
        yield return new WaitForSeconds(1.0f);
    }

    //拖拽地图引导
    private IEnumerator Step1()
    {
        Debug.Log("Step 1 Start");
        stepIndex = 1;
        yield return new WaitForSeconds(1.0f);
        helpUI.PopUIHelp1_1();

        tmpTouchX = touchScript.transform.position.x;
        touchScript.BlockTouch(false);

        // Checked once a second: the phase ends after the camera has moved more than 100 units
        // along x from tmpTouchX in either direction, e.g. from 500 to 390, and a further second
        // passes before the loop exits.
        while (!ifFinishStep[1])
        {
            yield return new WaitForSeconds(1.0f);
            if (Mathf.Abs(tmpTouchX - touchScript.transform.position.x) > 100.0f)
            {
                ifFinishStep[1] = true;
                yield return new WaitForSeconds(1.0f);
            }
        }
        helpUI.PopUIHelp1_2();
        // The second phase reuses index 1, so the flag must be cleared before waiting again.
        ifFinishStep[1] = false;

        UIButton miniMapDragBtn = UIMgr._instance.transform.Find("GamePanel/MiniMap/Btn_MapTouch").GetComponent<UIButton>();
        Vector3 tmpVec = miniMapDragBtn.transform.localPosition;
        // Moves the mini map drag handle to local y 0 before it is highlighted.
        tmpVec.y = 0.0f;
        miniMapDragBtn.transform.localPosition = tmpVec;
        miniMapDragBtn.AddInputDelegate(OnMiniMapDrag);

        Spark sparkL = miniMapDragBtn.transform.Find("Left").gameObject.AddComponent<Spark>();
        Spark sparkR = miniMapDragBtn.transform.Find("Right").gameObject.AddComponent<Spark>();
        sparkL.SparkColor(new Color(0.0f, 252.0f, 255.0f));
        sparkR.SparkColor(new Color(0.0f, 252.0f, 255.0f));

        GameObject lightMap = Instantiate(Resources.Load("Prefab/GUI/In/Help/Light")) as GameObject;
        lightMap.transform.parent = miniMapDragBtn.transform.parent;
        lightMap.transform.localPosition = -Vector3.forward * 10.0f;

        UIButton miniMapBtn = UIMgr._instance.transform.Find("GamePanel/MiniMap").GetComponent<UIButton>();
        miniMapBtn.AddInputDelegate(OnMiniMapTap);

        // Set by OnMiniMapDrag on a drag or by OnMiniMapTap on a tap of the mini map.
        while (!ifFinishStep[1])
        {
            yield return new WaitForSeconds(1.0f);
        }

        miniMapDragBtn.RemoveInputDelegate(OnMiniMapDrag);
        miniMapBtn.RemoveInputDelegate(OnMiniMapTap);
        Destroy(sparkL);
        Destroy(sparkR);
        Destroy(lightMap);
        Player._instance.AddGold(100);
        InGameHelper.PopGoldAddText(Vector3.zero, 100);

        yield return new WaitForSeconds(0.5f);
        // A fully transparent colour hides the drag handle once the step is over.
        miniMapDragBtn.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.0f));
    }

    //生成引导
    private IEnumerator Step2_3()
    {
        stepIndex = 2;
        yield return new WaitForSeconds(1.0f);
        helpUI.PopUIHelp2_1();
        ifFinishStep[2] = false;

        //进度 0
        UIButton buildBtn = UIMgr._instance.transform.Find("GamePanel/Build").GetComponentInChildren<UIButton>();
        buildBtn.gameObject.AddComponent<Spark>();
        GameObject touchObj = Instantiate(Resources.Load("Prefab/GUI/In/Help/Touch")) as GameObject;
        // The touch hint is 87 by 122 scaled by gameResolution, e.g. 174 by 244 at resolution 2,
        // and sits 18 scaled units above the build button.
        touchObj.GetComponent<PackedSprite>().SetSize(87 * GameController._instance.gameResolution, 122 * GameController._instance.gameResolution);
        touchObj.transform.parent = buildBtn.transform;
        touchObj.transform.localPosition = -Vector3.forward * 5.0f + Vector3.up * 18.0f * GameController._instance.gameResolution;

        bool ifNeedPop = true;
        while (!ifFinishStep[2])
        {
            // Power is refilled to 100 every second so the player can keep building until two
            // units exist.
            PowerScript._instance.currentPower = 100;
            PowerScript._instance.AddPower(0);
            UIMgr._instance.RefreshItems();
            yield return new WaitForSeconds(1.0f);
            int curBody = BaseBodyMaker.GetCurrentBodyCnt();
            // ifNeedPop lets the second prompt appear only once, the first time exactly one body
            // is counted.
            if (curBody == 1 && ifNeedPop)
            {
                helpUI.PopUIHelp2_2();
                ifNeedPop = false;
            }
            if (curBody >= 2)
            {
                ifFinishStep[2] = true;
            }
        }
        Destroy(touchObj);
        if(buildBtn.transform.GetComponent<Spark>())
        {
            Destroy(buildBtn.transform.GetComponent<Spark>());
        }

        Player._instance.AddGold(100);
        InGameHelper.PopGoldAddText(Vector3.zero, 100);

        //进度 1
        yield return new WaitForSeconds(2.0f);
        stepIndex = 3;
        helpUI.PopUIHelp3_1();
        ifFinishStep[3] = false;

        E1[] e1s = TeamA._instance.transform.GetComponentsInChildren<E1>();

        foreach (var e1 in e1s)
        {
            GameObject arrowObj = Instantiate(Resources.Load("Prefab/GUI/In/Help/Arrow"), e1.transform.position + Vector3.up * 20.0f, Quaternion.identity) as GameObject;
            // Named so the cleanup loop after this step can find each arrow with Find("Arrow").
            arrowObj.name = "Arrow";
            arrowObj.transform.parent = e1.transform;
            arrowObj.GetComponent<ArrowMove>().StartMove(Vector3.up * 15.0f);
        }

        // Any body hit reported by touchScript completes step 3; the handler does not check which
        // body was tapped.
        this.touchScript.baseBodyHit += OnTapSoldier;
        while (!ifFinishStep[3])
        {
            yield return new WaitForSeconds(1.0f);
        }
        this.touchScript.baseBodyHit -= OnTapSoldier;
        Player._instance.AddGold(100);
        InGameHelper.PopGoldAddText(Vector3.zero, 100);
        yield return new WaitForSeconds(1.0f);

        // A unit destroyed meanwhile took its arrow with it.
        foreach (var e1 in e1s)
        {
            if (e1 != null)
                Destroy((e1.transform.Find("Arrow")).gameObject);
        }
    }

    //行军引导
    private IEnumerator Step4()
    {
        stepIndex = 4;
        helpUI.PopUIHelp4_1();
        yield return new WaitForSeconds(0.5f);
        ifFinishStep[4] = false;

        // Step 4 has three phases on the same flag: OnTapAllLeft accepts direction -1,
        // OnTapAllRight accepts DIRECTION.RIGHT and OnTapAllStop accepts 0. Each handler is
        // removed before the next is added, so earlier commands no longer count.
        this.touchScript.AllMove += OnTapAllLeft;
        while (!ifFinishStep[4])
        {
            yield return new WaitForSeconds(1.0f);
        }
        this.touchScript.AllMove -= OnTapAllLeft;

        yield return new WaitForSeconds(1.0f);
        helpUI.PopUIHelp4_2();
        ifFinishStep[4] = false;

        this.touchScript.AllMove += OnTapAllRight;
        while (!ifFinishStep[4])
        {
            yield return new WaitForSeconds(1.0f);
        }
        this.touchScript.AllMove -= OnTapAllRight;

        ifFinishStep[4] = false;
        helpUI.PopUIHelp4_3();

        this.touchScript.AllMove += OnTapAllStop;
        while (!ifFinishStep[4])
        {
            yield return new WaitForSeconds(1.0f);
        }
        this.touchScript.AllMove -= OnTapAllStop;
        Player._instance.AddGold(100);
        InGameHelper.PopGoldAddText(Vector3.zero, 100);
        yield return new WaitForSeconds(0.5f);
    }

    //升级
    private IEnumerator Step5()
    {
        Debug.Log("Step 5 Start");
        stepIndex = 5;
        ifFinishStep[5] = false;
        // Power restarts at 90 and resumes growing, so the upgrade tap completes the step only
        // once canUpgrade reports true at the moment of the tap.
        PowerScript._instance.currentPower = 90;
        PowerScript._instance.StartIncrease();
        ifFinishStep[5] = false;
        helpUI.PopUIHelp5_1();

        UIButton upgradeBtn = UIMgr._instance.transform.Find("GamePanel/Btn_PowerUp").GetComponent<UIButton>();
        upgradeBtn.AddInputDelegate(OnTapUpgrade);
        while (!ifFinishStep[5])
        {
            yield return new WaitForSeconds(1.0f);
        }
        upgradeBtn.RemoveInputDelegate(OnTapUpgrade);
        yield return new WaitForSeconds(1.0f);
        Debug.Log("Step 5 End");
        Player._instance.AddGold(100);
        InGameHelper.PopGoldAddText(Vector3.zero, 100);
    }

    //塔的行动
    private IEnumerator Step6()
    {
        //进度 6
        stepIndex = 6;
        yield return new WaitForSeconds(1.0f);
        ifFinishStep[6] = false;
        Debug.Log("Step 6 Start");
        ifFinishStep[6] = false;
        helpUI.PopUIHelp6_2();

        //进度 7

        Transform basecampTrans = GameObject.Find("Basecamps/1").transform;

        // Two arrows are placed 60 units left and right of the basecamp and 50 below it, turned by
        // +90 and -90 degrees, and parented to the camp so they move with it.
        GameObject arrowObj1 = Instantiate(Resources.Load("Prefab/GUI/In/Help/Arrow"), basecampTrans.position - Vector3.right * 60.0f - Vector3.up * 50.0f, Quaternion.Euler(0, 0, 90.0f)) as GameObject;
        arrowObj1.name = "L";
        arrowObj1.transform.parent = basecampTrans;
        arrowObj1.GetComponent<ArrowMove>().StartMove(Vector3.up * 20.0f);

        GameObject arrowObj2 = Instantiate(Resources.Load("Prefab/GUI/In/Help/Arrow"), basecampTrans.position + Vector3.right * 60.0f - Vector3.up * 50.0f, Quaternion.Euler(0, 0, -90.0f)) as GameObject;
        arrowObj2.name = "R";
        arrowObj2.transform.parent = basecampTrans;
        arrowObj2.GetComponent<ArrowMove>().StartMove(Vector3.up * 20.0f);

        // Polled once a second until the camp reports at least one body.
        while (!ifFinishStep[6])
        {
            yield return new WaitForSeconds(1);
            if (basecampTrans.GetComponent<Basecamp>().curBodyCnt > 0)
            {
                ifFinishStep[6] = true;
            }
        }
        arrowObj1.GetComponent<ArrowMove>().StopMove();
        arrowObj2.GetComponent<ArrowMove>().StopMove();
        Destroy(arrowObj1);
        // The right arrow is reused: placed 50 units above the camp, turned upright and restarted,
        // while the left one has been removed.
        arrowObj2.transform.localPosition = Vector3.up * 50.0f;
        arrowObj2.transform.rotation = Quaternion.identity;
        arrowObj2.GetComponent<ArrowMove>().StartMove(Vector3.up * 15.0f);
        // 进度 8

        ifFinishStep[6] = false;
        helpUI.PopUIHelp6_3();

        Basecamp camp = GameObject.Find("Basecamps/1").GetComponent<Basecamp>();

        UIButton ctrlBtn = basecampTrans.Find("StayBtn").GetComponent<UIButton>();

        Spark tmpSpk = ctrlBtn.gameObject.AddComponent<Spark>();
        tmpSpk.SparkColor(new Color(0.0f, 252.0f, 255.0f));
        // Waits without a flag until the camp holds two bodies, polling every half second.
        while (camp.curBodyCnt < 2)
        {
            yield return new WaitForSeconds(0.5f);
        }
        Destroy(tmpSpk);
        Destroy(arrowObj2);
        Debug.Log("Step 6 End");

        Player._instance.AddGold(100);
        InGameHelper.PopGoldAddText(Vector3.zero, 100);

        yield return new WaitForSeconds(1.0f);

        // Ends the while loop in TrainLoop after this pass, which then runs TrainEnd.
        isTraining = false;
    }

    //训练结束
    private IEnumerator TrainEnd()
    {
        // Looks the power label up again and stops its growth, which Step5 had restarted.
        powerScript = UIMgr._instance.transform.Find("GamePanel/Label_Power").GetComponent<PowerScript>();
        powerScript.StopIncrease();

        helpUI.PopUIEnd();

        yield return new WaitForSeconds(1.0f);
        // The achievement is reported only when it is not already held.
        if (!Player._instance.achievementMgr.GetAchievement(AchievementMgr.ACHIEVEMENT.STARTER))
        {
            Player._instance.achievementMgr.ReportAchievement(AchievementMgr.ACHIEVEMENT.STARTER);
        }

        yield return new WaitForSeconds(1.0f);
        UIMgr._instance.EndInTime(true, 0.0f);


    }


    //Input Helpers
    public void OnMiniMapDrag(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG)
        {
            ifFinishStep[1] = true;
        }
    }

    public void OnMiniMapTap(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            ifFinishStep[1] = true;
        }
    }

    public void OnBuildBtnTap(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            StartCoroutine(CheckSoldierCnt());
        }
    }

    private IEnumerator CheckSoldierCnt()
    {
        // After half a second, the count decides: one body shows the second build prompt, none
        // does nothing, and two or more complete step 2.
        yield return new WaitForSeconds(0.5f);
        int curBody = BaseBodyMaker.GetCurrentBodyCnt();
        if (curBody == 1)
        {
            helpUI.PopUIHelp2_2();
        }
        else if (curBody == 0)
        {
            yield break;
        }
        else
        {
            ifFinishStep[2] = true;
        }
    }

    /// <summary>
    /// Marks step 3 done for any tapped body.
    /// </summary>
    public void OnTapSoldier(ref  BaseBody body)
    {
        Debug.Log("On Tap Soldier");
        ifFinishStep[3] = true;
    }

    public void OnTapAllLeft(int dir)
    {
        if (dir == -1)
        {
            ifFinishStep[4] = true;
        }
    }

    public void OnTapAllRight(int dir)
    {
        if (dir == DIRECTION.RIGHT)
        {
            ifFinishStep[4] = true;
        }
    }

    public void OnTapAllStop(int dir)
    {
        if (dir == 0)
        {
            ifFinishStep[4] = true;
        }
    }

    //建造塔
    public void OnTapTowerStop(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            StartCoroutine(TowerCnt());
        }
    }

    private IEnumerator TowerCnt()
    {
        // Polls the camp once a second and marks step 6 done when it holds two bodies.
        Basecamp camp = GameObject.Find("Basecamps/1").GetComponent<Basecamp>();
        while (camp.curBodyCnt < 2)
        {
            yield return new WaitForSeconds(1.0f);
        }
        ifFinishStep[6] = true;

    }

    public void OnTapTowerMove(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            ifFinishStep[6] = true;
        }
    }

    public void OnTapUpgrade(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            Debug.Log("On Tap Upgrade");
            if (PowerScript._instance.canUpgrade())
            {
                ifFinishStep[5] = true;
            }
        }
    }

    public void OnTapNext(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            // Completes whichever step is current; stepIndex stays within the nine flags since the
            // steps only set 1 to 6.
            ifFinishStep[stepIndex] = true;
        }
    }
}
