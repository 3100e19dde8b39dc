/*
 * A build button for one unit or defence type. Start attaches a Bar mask effect that counts down
 * buildTime. When the countdown ends, OnIncreaseEnd marks the item buildable, tints the mask by
 * whether gold or power covers buildPrice, and asks the build list to try building. TAP moves the
 * shared highlight onto the item and calls DoBuild, and HideSelect hides the highlight after a
 * second without taps. DoBuild spends the currency, adds a team member or bastion, and restarts
 * the countdown. AddItemExp then raises exp and level and stores them as "level,exp" in
 * Player.ht_army.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Item : MonoBehaviour {

    /// <summary>
    /// Seconds the shared highlight stays after the last tap; HideSelect waits this long and then
    /// compares against UIMgr.highLightRemainTime.
    /// </summary>
    private static float HIGHLIGHT_MAX_REMAIN_TIME = 1.0f;

    public static Color blueCol = new Color(0.078431375f, 0.56470591f, 0.68235296f,0.55f);
    /// <summary>
    /// Mask tint for an item whose price is covered, used by OnIncreaseEnd and SetWhite; blackCol
    /// below marks an uncovered price.
    /// </summary>
    public static Color transCol = new Color(1, 1, 1, 0.2f);
    public static Color blackCol = new Color(0, 0, 0, 0.5f);

    /// <summary>
    /// This code is the key into BaseData.ARMY_DATA, Player.ht_army, UIMgr.armyNameHT and
    /// TeamA.AddMember, and it also becomes the GameObject name in InitItem.
    /// </summary>
    public string itemCode;
    public int buildPrice;
    public float buildTime;
    public byte level;
    public int exp;
    /// <summary>
    /// Chooses the currency: true spends Player gold, false spends PowerScript power.
    /// </summary>
    public bool ifUseGold;
    public ITEM_TYPE itemType;
    /// <summary>
    /// Becomes true when the bar effect ends and false after a successful build; DoBuild refuses to
    /// build while it is false.
    /// </summary>
    public bool ifCanBuild;

    public RectMaskEffect _bar;
    public int clickTimes;

    UIRadioBtn uIRadioBtn;
    SpriteText restCntText;

    static Dictionary<string,int> dt;

	void Awake () 
    {
        // Awake reads itemCode, so the code must already be set on the component before this runs;
        // the first element of its ARMY_DATA entry becomes the price.
        buildPrice = ((int[])BaseData.ARMY_DATA[itemCode])[0];
	}

    void Start()
    {
        // The bar prefab is loaded and parented under the item, one unit along negative z from the
        // item's origin.
        _bar = ((GameObject)Instantiate(Resources.Load("Prefab/GUI/In/Bar"))).GetComponent<RectMaskEffect>();
        _bar.gameObject.name = "Bar";
        _bar.transform.parent = transform;
        _bar.transform.localPosition = -Vector3.forward;
        // The callback is subscribed before StartEffect so that the first countdown's end reaches
        // OnIncreaseEnd; the item starts unbuildable until then.
        _bar.endCallback += new MaskEffect.EndCallback(OnIncreaseEnd);
        _bar.StartEffect(buildTime);
    }

    /// <summary>
    /// The level is cast to byte, so values above 255 wrap. Only NORMAL and AIRCRAFT items register
    /// with the build list.
    /// </summary>
    public void InitItem(int _level,int _exp)
    {
        exp = _exp;
        level = (byte)_level;
        name = itemCode;
        if (itemType == ITEM_TYPE.NORMAL || itemType==ITEM_TYPE.AIRCRAFT)
        {
            BuildListControler.GetBuildListControler().AddBuildItem(this);
        }
    }

    /// <summary>
    /// Runs when a countdown ends. The tint reflects affordability only at this moment. ifCanBuild
    /// is set even when the price is not covered, because DoBuild checks the price again.
    /// </summary>
    public void OnIncreaseEnd()
    {
        if (ifUseGold)
        {
            if (Player._instance.gold >= buildPrice)
            {
                if (itemType == ITEM_TYPE.NORMAL)
                {
                    // Only gold-priced NORMAL items announce readiness, using the localized unit
                    // name followed by IS_READY.
                    MessageManager._instance.Message(UIMgr._instance.armyNameHT[itemCode] + GameController._instance.languageMgr.TextStrings["IS_READY"]);
                }
                _bar.ResetMask(transCol);
            }
            else
            {
                _bar.ResetMask(blackCol);
            }
        }
        else
        {
            if (PowerScript._instance.currentPower >= buildPrice)
            {
                _bar.ResetMask(transCol);
            }
            else
            {
                _bar.ResetMask(blackCol);
            }
        }
        ifCanBuild = true;
        if (itemType == ITEM_TYPE.NORMAL || itemType == ITEM_TYPE.AIRCRAFT)
        {
            // Now that this item is ready again, the build list gets a chance to build from its
            // list.
            BuildListControler.GetBuildListControler().TryToBuild();
        }
    }

    public void TAP()
    {
        // One highlight transform is shared by all items; reparenting moves it onto whichever item
        // was tapped last.
        UIMgr._instance.highlightItemTrans.parent = transform;
        UIMgr._instance.highlightItemTrans.localPosition = -Vector3.forward;

        // The tap time is recorded so that an older HideSelect can tell a newer tap happened.
        // StopAllCoroutines also cancels the pending HideSelect on this item, and any other
        // coroutine it runs.
        UIMgr._instance.highLightRemainTime = Time.time;
        StopAllCoroutines();
        StartCoroutine("HideSelect");
        if (itemType == ITEM_TYPE.NORMAL || itemType==ITEM_TYPE.AIRCRAFT)
        {
            // For unit items, a failed build passes the code to BuildNameBeClicked; defence items
            // only try to build.
            if (!DoBuild(false))
            {
                BuildListControler.GetBuildListControler().BuildNameBeClicked(itemCode);
            }
        }
        else
        {
            DoBuild(false);
        }
    }

    /// <summary>
    /// A non-zero count shows as text, for example 3 shows "3", and zero clears the text. The "cnt"
    /// child is looked up on first need and cached; without that child nothing is shown.
    /// </summary>
    public void RefreshWaitBuildCnt(int waitCnt)
    {
        if (waitCnt != 0)
        {
            if (restCntText == null)
            {
                Transform cntTrans = transform.Find("cnt");
                if (cntTrans != null)
                {
                    restCntText = cntTrans.GetComponent<SpriteText>();
                }
            }
            if (restCntText != null)
                restCntText.Text = waitCnt + string.Empty;
        }
        else
        {
            if (restCntText != null)
                restCntText.Text = string.Empty;
        }
    }

    /// <summary>
    /// Returns true only when a power-priced build adds a member or bastion; the gold branch leaves
    /// result false even after spending gold. With isAutoBuild true, most failure feedback is
    /// suppressed.
    /// </summary>
    public bool DoBuild(bool isAutoBuild)
    {
        bool result = false;
        bool refreshPower = false;
        bool doRefresh = false;
        // During the countdown, a manual tap opens the item info panel instead of building.
        if (!ifCanBuild)
        {
            if (!isAutoBuild)
                UIMgr._instance.ShowItemInfo(this, false, false);
            return result;
        }
        if (ifUseGold)
        {
            // AddGold leaves gold unchanged and returns false when the price exceeds it.
            if (Player._instance.AddGold(-buildPrice))
            {
                UIMgr._instance.RefreshGoldText();
                ifCanBuild = false;
                // AddItemExp returns whether the level rose; that result is passed on to
                // ShowItemInfo below.
                refreshPower = AddItemExp();
                doRefresh = true;
                switch (itemType)
                {
                    case ITEM_TYPE.NORMAL:
                        UIMgr._instance.PopSuperBuild(this);
                        So.und.playSound((AudioClip)Resources.Load("Sound/1_Build/Building"));
                        break;
                    default:
                        break;
                }
            }
            else
            {
                if (!isAutoBuild)
                    UIMgr._instance.ShowItemInfo(this, false, false);
                return result;
            }
        }
        else
        {
            if (PowerScript._instance.currentPower >= buildPrice)
            {
                // Both counts are read once. They serve the NORMAL and AIRCRAFT cap checks and the
                // population message after the switch.
                int currentBodyCnt = BaseBodyMaker.GetCurrentBodyCnt();
                int maxBodyCnt = BaseBodyMaker.GetMaxBodyCnt();
                switch (itemType)
                {
                    case ITEM_TYPE.NORMAL:
                        if (currentBodyCnt < maxBodyCnt)
                        {
                            TeamA._instance.AddMember(itemCode, null, level);
                            _bar.StartEffect(buildTime);
                            So.und.PlayBuildClip("Sound/1_Build/Training",transform.position);
                            result = true;
                            // Power is deducted only after the member has been added.
                            PowerScript._instance.AddPower(-buildPrice);
                        }
                        break;
                    case ITEM_TYPE.AIRCRAFT:
                        if (currentBodyCnt < maxBodyCnt)
                        {
                            TeamA._instance.AddMember(itemCode, null, level);
                            _bar.StartEffect(buildTime);
                            So.und.PlayBuildClip("Sound/1_Build/Training", transform.position);
                            result = true;
                            PowerScript._instance.AddPower(-buildPrice);
                            MessageManager._instance.Message(GameController._instance.languageMgr.TextStrings["AIRCRAFT_BUILD_SUCCESS"], MessageManager.greenColor);
                        }
                        break;
                    case ITEM_TYPE.DEFENCE:
                        // A defence needs at least one point from GetBuildPointCnt(1) and no
                        // BuilderUI2 instance open.
                        if (BastionMaker.GetBuildPointCnt(1) > 0 && BuilderUI2._instance==null)
                        {
                            bool buildResult = BasecampDataHelper.instance.BuildTeamABastion(itemCode, level);
                            if (buildResult)
                            {
                                _bar.StartEffect(buildTime);
                                So.und.PlayBuildClip("Sound/1_Build/Training", transform.position);
                                result = true;
                                PowerScript._instance.AddPower(-buildPrice);
                                switch (itemCode)
                                {
                                    case "C2":
                                        MessageManager._instance.Message(GameController._instance.languageMgr.TextStrings["C2_BUILD_SUCCESS"], MessageManager.greenColor);
                                        break;
                                    case "C3":
                                        MessageManager._instance.Message(GameController._instance.languageMgr.TextStrings["C3_BUILD_SUCCESS"], MessageManager.greenColor);
                                        break;
                                }
                            }
                            else
                            {
                                MessageManager._instance.Message(GameController._instance.languageMgr.TextStrings["CAN_NOT_DEPLOY"], MessageManager.greenColor);
                            }
                        }
                        else
                        {
                            MessageManager._instance.Message(GameController._instance.languageMgr.TextStrings["CAN_NOT_DEPLOY"], MessageManager.greenColor);
                        }
                        break;
                    default:
                        break;
                }

                // A DEFENCE failure can also reach the population branch when the body cap is
                // reached, after CAN_NOT_DEPLOY has been shown.
                if(result)
                {
                    ifCanBuild = false;
                    refreshPower = AddItemExp();
                    doRefresh = true;
                }
                else if (currentBodyCnt >= maxBodyCnt)
                {
                    // A cap of exactly _limitSize shows POPULATION_FULL; any other cap shows
                    // NEED_MORE_TERRITORIES.
                    if (maxBodyCnt == BaseBodyMaker._limitSize)
                    {
                        if (!isAutoBuild)
                            MessageManager._instance.Message(GameController._instance.languageMgr.TextStrings["POPULATION_FULL"],MessageManager.greenColor);
                    }
                    else
                    {
                        if (!isAutoBuild)
                            MessageManager._instance.Message(GameController._instance.languageMgr.TextStrings["NEED_MORE_TERRITORIES"], MessageManager.greenColor);
                    }
                    
                } 
            }
            else
            {
                // When power is short, nothing is spent and a manual tap opens the info panel.
                if (!isAutoBuild)
                    UIMgr._instance.ShowItemInfo(this, false, false);
                return result;
            }
        }
        // Reached after a gold purchase or any power attempt with enough power; both flags are
        // true only when something was built.
        UIMgr._instance.ShowItemInfo(this, doRefresh, refreshPower);
        return result;
    }

    /// <summary>
    /// Adds one exp per build. At MAX_LEVEL_INGAME nothing is saved and false is returned.
    /// Otherwise UNIT_BUILD_TIME[level-1] acts as the cumulative exp needed to leave the current
    /// level: with level 1 and a threshold of 10, exp 11 raises the level to 2 and returns true.
    /// The Player table keeps the "level,exp" format that InitPlayer uses.
    /// </summary>
    private bool AddItemExp()
    {
        exp+=1;
        Debug.Log("Level:" + level);
        if (level >= BaseData.MAX_LEVEL_INGAME)
            return false;
        if (exp > BaseData.UNIT_BUILD_TIME[level - 1])
        {
            level += 1;
            Player._instance.ht_army[itemCode] = level + "," + exp;
            return true;
        }
        Player._instance.ht_army[itemCode] = level + "," + exp;
        return false;
    }

    /// <summary>
    /// Fraction of progress through the current level, from cumulative thresholds. At level 1 it is
    /// exp / t[0], so exp 5 with t[0] 10 gives 0.5. At level 2 with t = [10, 30] and exp 20, it
    /// gives (20-10)/(30-10) = 0.5. At max level it returns 1.
    /// </summary>
    public float GetExpProcess()
    {
        if (level == 1)
        {
            return (float)exp / BaseData.UNIT_BUILD_TIME[level - 1];
        }
        if (level == BaseData.MAX_LEVEL_INGAME)
        {
            return 1.0f;
        }
        return (float)(exp - BaseData.UNIT_BUILD_TIME[level - 2]) / (BaseData.UNIT_BUILD_TIME[level - 1] - BaseData.UNIT_BUILD_TIME[level - 2]);
    }

    IEnumerator HideSelect()
    {
        yield return new WaitForSeconds(HIGHLIGHT_MAX_REMAIN_TIME);
        // The highlight hides only if no newer tap has reset highLightRemainTime during the wait.
        // It is moved 4000 units up rather than disabled.
        if (Time.time - UIMgr._instance.highLightRemainTime > HIGHLIGHT_MAX_REMAIN_TIME)
        {
            UIMgr._instance.highlightItemTrans.position = Vector3.up * 4000.0f;
        }
    }

    /// <summary>
    /// Lets other code tint the mask directly, for example when affordability changes between
    /// countdowns.
    /// </summary>
    public void SetBlack()
    {
        _bar.ResetMask(blackCol);
    }

    public void SetWhite()
    {
        _bar.ResetMask(transCol);
    }
}
