/*
 * Drives the level-select map screen. It loads its texture atlases, localises and positions its
 * panels for the device class, sets each level button's state from the player's saved progress,
 * and lets one-finger drags pan the map inside clamped bounds. Tapping an unlocked level hides the
 * other buttons, widens the pan limits, zooms the map onto that level and fills a detail panel by
 * level mode. The cancel callbacks reverse this, and the select callback hands off to training or
 * to the deploy panel. The touch flag and the two current limits are the shared state that
 * switches the screen between browsing and detail views.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BattleUI : MonoBehaviour {
    /// <summary>
    /// Shared materials whose textures are loaded in Awake only when empty and cleared in
    /// OnDestroy, so each visit to this screen reloads the atlas for the current resolution.
    /// </summary>
    public Material battleUIMat;
    public Material mapBGMat;

	/// <summary>
	/// Level buttons in the same order as Player._instance.levels and BaseData.level_mode; Start
	/// reads the first BaseData.MAX_SAVE_LEVEL entries, so the array must be at least that long.
	/// </summary>
	public GameObject[] levels;

    /// <summary>
    /// Set from the tapped button's GameObject name in PopLevelDelegate, then used to index
    /// level_mode in UpdateLevelDescription and stored on the player in OnTapSelect_Level.
    /// </summary>
    public int level_select; //选中的关卡序号

    private Transform map_bg;
    private GameObject target_select_obj;
    private GameObject btn_cancel;
    private GameObject iap_panel;
    private GameObject option_panel;

    private GameObject soundCtrPanel;

    /// <summary>
    /// Toggled on every OnTapOptions call and read before the toggle to pick the sound panel's
    /// slide target.
    /// </summary>
    private bool ifShowSoundPanel;

    /// <summary>
    /// Lock notice shown for a special level the player lacks medals for; created at most once per
    /// detail view and destroyed by both cancel paths.
    /// </summary>
    private GameObject forbidObj;

    /// <summary>
    /// Labels of the three pack buttons; each pack button is the label's parent, so the code moves
    /// or destroys packs through label.transform.parent.
    /// </summary>
    private SpriteText label_iap1;
    private SpriteText label_iap2;
    private SpriteText label_iap3;

    private SpriteText label_country;
    private SpriteText label_profile;
    private SpriteText label_shop;

    private SpriteText label_des;

    private GameObject pack_panel;
    /// <summary>
    /// Each holds only the most recently created spark of its kind, so with several NEW levels only
    /// the last one is hidden and restored by the detail view.
    /// </summary>
    private GameObject spark_normal;
    private GameObject spark_train;

    private GameObject twitter_mgr_obj;

    private Touch tmpTouch;
    private Vector3 tmpVec;
    /// <summary>
    /// Pan bounds that Update clamps the map's local position to, as plus or minus these values;
    /// they equal the touch limits while browsing and 2.1 times them in the detail view.
    /// </summary>
    private float curLimitX, curLimitY;
    /// <summary>
    /// True while browsing; PopLevelDelegate clears it so drags stop moving the map, and the cancel
    /// paths set it again.
    /// </summary>
    public bool ifTouch;
    /// <summary>
    /// Base pan bounds fixed in Awake; the cancel paths copy them back into the current limits.
    /// </summary>
    private float touchLimitX, touchLimitY;
    private float touchSpeed = 2f;

    void Awake() {
        // The path is Atlas/<resolutionAppend>/<material name>, so each material needs a matching
        // texture in every resolution folder under Resources.
        if (battleUIMat.mainTexture == null) {
            battleUIMat.mainTexture = Resources.Load("Atlas/" + GameController._instance.resolutionAppend + "/" + battleUIMat.name) as Texture;
        }
        if (mapBGMat.mainTexture == null) {
            mapBGMat.mainTexture = Resources.Load("Atlas/" + GameController._instance.resolutionAppend + "/" + mapBGMat.name) as Texture;
        }

        // Everything below is found by fixed child paths, so renaming a child in the prefab makes
        // Find return null and fails here or on first use.
        map_bg = transform.Find("Map");
        btn_cancel = transform.Find("Btn_Back").gameObject;
        target_select_obj = transform.Find("Target_Select").gameObject;

        iap_panel = transform.Find("IAP").gameObject;
        option_panel = transform.Find("Options").gameObject;

        label_iap1 = transform.Find("IAP/Pack1/Label").GetComponent<SpriteText>();
        label_iap2 = transform.Find("IAP/Pack2/Label").GetComponent<SpriteText>();
        label_iap3 = transform.Find("IAP/Pack3/Label").GetComponent<SpriteText>();
        
        label_country = transform.Find("IAP/Country/Label").GetComponent<SpriteText>();
        label_profile = transform.Find("IAP/Profile/Label").GetComponent<SpriteText>();
        label_shop = transform.Find("IAP/Shop/Label").GetComponent<SpriteText>();

        label_des = target_select_obj.transform.Find("Info/Label_Description").GetComponent<SpriteText>();

        // Example: with gameResolution 2 the bounds are 340 by 224; the device branches below then
        // adjust them.
        curLimitX = touchLimitX = 170f * GameController._instance.gameResolution;
        curLimitY = touchLimitY = 112f * GameController._instance.gameResolution;

        if (GameController._instance.deviceGen == GameController.DeviceGen._1x) {
            // On 1x devices the UI is reset and the description's wrap width is scaled by the same
            // resolution factor as the bounds.
            Util.ResetUI(transform);
            label_des.maxWidth *= GameController._instance.gameResolution;

        }
        else if (GameController._instance.deviceGen == GameController.DeviceGen._kindle) {
            // Kindle keeps touchLimitY but starts curLimitY 20 higher, so vertical panning is
            // looser until a cancel copies touchLimitY back.
            touchSpeed *= 8f;
            touchLimitX -= 34f;
            curLimitY += 20f;
            curLimitX = touchLimitX;
        }
        else if (GameController._instance.deviceGen == GameController.DeviceGen._hd) {
            touchSpeed *= 2f;
            // The chained assignment lowers both the base and the current vertical bound by 40.
            curLimitY = touchLimitY -= 40f;
            transform.Find("IAP").GetComponent<PackedSprite>().SetSize(132f, 720f);
        }

        // Starts in browse mode so Update applies drags from the first frame.
        ifTouch = true;
    }

	// Use this for initialization
	void Start () {
        // Each label is sized by font: a font whose name has 'I' at index 5 gets the Inail setup
        // and all others get Usaf, so font names must be at least six characters long.
        SpriteText[] stList = transform.GetComponentsInChildren<SpriteText>();
        foreach (SpriteText st in stList) {
            if (st.font.name[5] == 'I') {
                Util.ConfigTextWithFinalSize(st, FontType.Inail);
            }
            else {
                Util.ConfigTextWithFinalSize(st, FontType.Usaf);
            }
        }

        // For Italian the pack labels are shrunk; all three factors are applied to label_iap1's
        // size, read again after each call.
        if (GameController._instance.languageMgr.GetLanguage() == LanguageType.it) {
            label_iap1.SetCharacterSize(label_iap1.characterSize * 0.8f);
            label_iap2.SetCharacterSize(label_iap1.characterSize * 0.9f);
            label_iap3.SetCharacterSize(label_iap1.characterSize * 0.95f);
        }
        if (GameController._instance.deviceGen == GameController.DeviceGen._hd) {
            iap_panel.transform.localPosition = new Vector3(-420f, 0f, 60f);
            option_panel.transform.localPosition = new Vector3(449f, -6f, 60f);
        }
        else if (GameController._instance.deviceGen == GameController.DeviceGen._1x){
                iap_panel.transform.localPosition = new Vector3(-207f, 0f, 60f);
            option_panel.transform.localPosition = new Vector3(224f, -6f, 60f);

            target_select_obj.transform.Find("Target/Line_Down").Translate(-Vector3.up);
            target_select_obj.transform.Find("Target/Line_Up").Translate(-Vector3.up);
        }
        else if(GameController._instance.deviceGen == GameController.DeviceGen._kindle) {
            option_panel.transform.localPosition = new Vector3(481f, -20f, 60f);
            iap_panel.transform.localPosition = new Vector3(-445f, -15f, 60f);
            option_panel.transform.Find("Btn_Achievement").GetComponent<UIButton>().Hide(true);
            option_panel.transform.Find("Btn_Ladder").GetComponent<UIButton>().Hide(true);
           
        }
        else {
            // Generic devices place the panels from the background ratio; for example, a ratio of
            // 1 puts the IAP panel at x -414 and the options panel at x 449.
            iap_panel.transform.localPosition = new Vector3(66f - 480f * GameController._instance.bgResolutionRatio, 0f, 60f);
            option_panel.transform.localPosition = new Vector3(480f * GameController._instance.bgResolutionRatio - 31f, -6f, 60f);
        }

        // The detail panel stays hidden until a level is tapped.
        target_select_obj.SetActiveRecursively(false);

        if (GameController._instance.deviceGen == GameController.DeviceGen._1x) {
            label_iap1.transform.localPosition = label_iap1.transform.localPosition + 4f * Vector3.right;
        }

        // Text comes from the language manager's table by key, so each key must exist for every
        // language or the dictionary lookup throws.
        label_iap1.Text = GameController._instance.languageMgr.TextStrings["PACK0"];
        label_iap2.Text = GameController._instance.languageMgr.TextStrings["PACK1"];
        label_iap3.Text = GameController._instance.languageMgr.TextStrings["PACK2"];
        label_country.Text = GameController._instance.languageMgr.TextStrings["NATIONS"];
        label_profile.Text = GameController._instance.languageMgr.TextStrings["PERSONAL"];
        label_shop.Text = GameController._instance.languageMgr.TextStrings["STORE"];

        btn_cancel.GetComponentInChildren<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["BACK"];
        
        target_select_obj.transform.Find("Info/Btn_Cancel/Label_Cancel").GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["CANCEL"];
        target_select_obj.transform.Find("Info/Btn_Select/Label_Select").GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["SELECT"];
        
        //初始化关卡按钮状态
        int missionIndex = 1;
        int tutorialIndex = 1;
        for (int i = 0; i < BaseData.MAX_SAVE_LEVEL; i++) {
            //关卡界面上标签位置修正
            if (GameController._instance.deviceGen == GameController.DeviceGen._1x) {
                // The label is detached before the button is stretched to 1.12 wide and then
                // reattached, so the text keeps its own scale.
                Transform labelTrans = levels[i].transform.Find("Label");
                if (labelTrans != null) {
                    labelTrans.parent = null;
                    levels[i].transform.localScale = new Vector3(1.12f, 1f, 1f);
                    labelTrans.parent = levels[i].transform;
                }
                
            }
            // Locked levels are deactivated; since the tap and cancel loops only touch active
            // buttons, these stay hidden throughout.
            if (Player._instance.levels[i] == (byte)BaseData.LEVEL.LOCK) {
                levels[i].gameObject.SetActiveRecursively(false);
            }
            else if (Player._instance.levels[i] == (byte)BaseData.LEVEL.NEW) {
                // A NEW level gets its look from its mode: modes 1 and 0 flash with a spark and
                // the NEW toggle state, mode 2 only moves its label and gets no tap handler, and
                // every other mode gets a tap handler with a centred label.
                Debug.Log("Unlock Level:" + i);
                if (BaseData.level_mode[i] == 1) {
                    //第一次解锁增加闪光效果
                    levels[i].GetComponent<UIStateToggleBtn>().SetToggleState("NEW");
                    // The spark is parented to the button at zero offset so it moves with the map;
                    // the added Spark component runs the fade.
                    spark_normal = Instantiate(Resources.Load("Prefab/GUI/Out/Battle/Spark_Normal")) as GameObject;
                    if (GameController._instance.deviceGen == GameController.DeviceGen._1x) {
                        spark_normal.GetComponent<PackedSprite>().SetSize(82.5f, 30f);
                    }
                    spark_normal.transform.parent = levels[i].transform;
                    spark_normal.transform.localPosition = Vector3.zero;
                    spark_normal.AddComponent<Spark>().SparkFade(1f, 0f);
                    levels[i].transform.Find("Label").localPosition = -Vector3.forward * 5f + Vector3.right * 14f * GameController._instance.gameResolution;
                    levels[i].GetComponent<AutoSpriteControlBase>().AddInputDelegate(PopLevelDelegate);
                }
                else if (BaseData.level_mode[i] == 2) {
                    levels[i].transform.Find("Label").localPosition = -Vector3.forward * 5f + Vector3.right * 12f * GameController._instance.gameResolution;
                }
                else if (BaseData.level_mode[i] == 0) {
                    levels[i].GetComponent<UIStateToggleBtn>().SetToggleState("NEW");
                    spark_train = Instantiate(Resources.Load("Prefab/GUI/Out/Battle/Spark_Train")) as GameObject;
                    if (GameController._instance.deviceGen == GameController.DeviceGen._1x) {
                        spark_train.GetComponent<PackedSprite>().SetSize(82.5f, 30f);
                    }
                    spark_train.transform.parent = levels[i].transform;
                    spark_train.transform.localPosition = Vector3.zero;
                    spark_train.AddComponent<Spark>().SparkFade(1f, 0f);
                    levels[i].transform.Find("Label").localPosition = -Vector3.forward * 5f + Vector3.right * 14f * GameController._instance.gameResolution;
                    levels[i].GetComponent<AutoSpriteControlBase>().AddInputDelegate(PopLevelDelegate);

                }
                else {
                    levels[i].GetComponent<AutoSpriteControlBase>().AddInputDelegate(PopLevelDelegate);
                    levels[i].transform.Find("Label").localPosition = -Vector3.forward * 5f;
                }

                // A NEW level of mode 2, 3 or 4 also opens the next one. Because this runs before
                // the loop reaches i + 1, that level is then set up as NEW in the same pass.
                if (BaseData.level_mode[i] > 1){
                    if (Player._instance.levels[i + 1] == (byte)BaseData.LEVEL.LOCK) {
                        Player._instance.levels[i + 1] = (byte)BaseData.LEVEL.NEW;
                    }
                }
            }
            else {
                // Finished levels of modes 0 and 1 show the DONE state; every mode but 2 stays
                // tappable.
                if (BaseData.level_mode[i] <= 1) {
                     levels[i].GetComponent<UIStateToggleBtn>().SetToggleState("DONE");
                }
                if (BaseData.level_mode[i] != 2) {
                    levels[i].GetComponent<AutoSpriteControlBase>().AddInputDelegate(PopLevelDelegate);
                    if (BaseData.level_mode[i] <= 1) {
                        levels[i].transform.Find("Label").localPosition = Vector3.forward * 5f + Vector3.right * 10f * GameController._instance.gameResolution;
                    }
                    else {
                        levels[i].transform.Find("Label").localPosition = Vector3.forward * 5f + Vector3.right * 10f * GameController._instance.gameResolution;
                    }
                }
                else {
                    levels[i].transform.Find("Label").localPosition = -Vector3.forward * 5f + Vector3.right * 12f * GameController._instance.gameResolution;
                }
            }

            //设置关卡标记文本
            switch (BaseData.level_mode[i]) {
                case 1:{
                        if (missionIndex < 10) {
                            levels[i].transform.Find("Label").GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["MISSION"] + " 0" + missionIndex;
                        }
                        else {
                            levels[i].transform.Find("Label").GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["MISSION"] + " " + missionIndex;
                        }
                        missionIndex++;
                        break;
                    }
                case 4:{
                        levels[i].transform.Find("Label").GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["CHL_" + tutorialIndex];
                        levels[i].transform.Find("Label").localPosition = -Vector3.forward;
                        tutorialIndex++;
                        break;
                    }
                case 2:{
                        levels[i].transform.Find("Label").GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["ONLINE"];
                        break;
                    }
                case 3:{
                        // Mode 3 overrides the label position set above.
                        levels[i].transform.Find("Label").localPosition = Vector3.right * 10f * GameController._instance.gameResolution - Vector3.forward;
                        levels[i].transform.Find("Label").GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["ZOMBIE"];
                        break;
                    }
                case 0: {
                        levels[i].transform.Find("Label").GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["TRAIN"];
                        break;
                    }
            }
                
        }

        // Removes packs the player already owns and shifts the rest up, before the back button is
        // hidden.
        DestroyIAP();

        btn_cancel.GetComponentInChildren<SpriteText>().Hide(true);
        btn_cancel.GetComponent<UIButton>().Hide(true);

        // After DestroyIAP, any pack objects still present are destroyed at once, so no pack
        // button remains once Start has run. Unity then makes these label fields compare equal to
        // null.
        if (label_iap3 != null) {
            GameObject.DestroyImmediate(label_iap3.transform.parent.gameObject);
        }
        if (label_iap2 != null) {
            GameObject.DestroyImmediate(label_iap2.transform.parent.gameObject);
        }
        if (label_iap1 != null) {
            GameObject.DestroyImmediate(label_iap1.transform.parent.gameObject);
        }
	}


    /// <summary>
    /// Packs are checked from last to first, so each shift moves a later pack into the slot of the
    /// pack being removed. Example: with packs 2 and 1 both owned, pack 3 first takes pack 2's
    /// place and then pack 1's place, ending in the top slot.
    /// </summary>
    public void DestroyIAP() {
        if (Player._instance.achievementMgr.GetAchievement(AchievementMgr.ACHIEVEMENT.ITEM_UNLOCK_ALL) && label_iap3 != null) {
            // DestroyImmediate is used so the object is gone at once, and the field is cleared so
            // later checks in this method skip it.
            GameObject.DestroyImmediate(label_iap3.transform.parent.gameObject);
            label_iap3 = null;
        }

        if (Player._instance.ifAQAPUnLocked && label_iap2 != null) {
            if (label_iap3 != null) {
                label_iap3.transform.parent.localPosition = label_iap2.transform.parent.localPosition;
            }

            GameObject.DestroyImmediate(label_iap2.transform.parent.gameObject);
            label_iap2 = null;
        }


        // When pack 1 is removed, whichever packs remain move up one slot each, keeping the list
        // without gaps.
        if (Player._instance.ifBuyPack1 && label_iap1 != null) {
            if (label_iap2 != null) {
                if (label_iap3 != null) {
                    label_iap3.transform.parent.localPosition = label_iap2.transform.parent.localPosition;
                }
                label_iap2.transform.parent.localPosition = label_iap1.transform.parent.localPosition;
            }
            else {
                if (label_iap3 != null) {
                    label_iap3.transform.parent.localPosition = label_iap1.transform.parent.localPosition;
                }
            }

            GameObject.DestroyImmediate(label_iap1.transform.parent.gameObject);
            label_iap1 = null;
        }
    }

    /// <summary>
    /// Unlike DestroyIAP, this uses deferred Destroy and leaves the field set; it also reads
    /// label_iap3 without a null check, so pack 3 must still exist when it runs.
    /// </summary>
    public void DestroyIAP2() {
        if (Player._instance.ifAQAPUnLocked && label_iap2 != null) {
            label_iap3.transform.parent.localPosition = label_iap2.transform.parent.localPosition;

            GameObject.Destroy(label_iap2.transform.parent.gameObject);
        }
    }

    /// <summary>
    /// Deferred removal of pack 3 once the unlock-all achievement is held; the field is left set.
    /// </summary>
    public void DestroyIAP3() {
        if (Player._instance.achievementMgr.GetAchievement(AchievementMgr.ACHIEVEMENT.ITEM_UNLOCK_ALL) && label_iap3 != null) {
            GameObject.Destroy(label_iap3.transform.parent.gameObject);
        }
    }

    void OnDestroy() {
        // Dropping the textures lets Resources.UnloadUnusedAssets free them and makes Awake load
        // them again next time.
        battleUIMat.mainTexture = null;
        mapBGMat.mainTexture = null;
    }

	// Update is called once per frame
	void Update () {
        // 玩家触屏判定
        if (Input.touches.Length == 1) {
            if (ifTouch) {
                Touch touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Moved) {
                    // The touch's pixel delta is added straight to the world position; the clamp
                    // below then pulls it back inside the bounds.
                    map_bg.position += (Vector3)touch.deltaPosition;
                }
                else {
                    return;
                }
            }
        }

        // 地图状态运动限制
        tmpVec = map_bg.localPosition;
        if (tmpVec.x < -curLimitX) {
            tmpVec.x = -curLimitX;
            map_bg.localPosition = tmpVec;
        }
        else if(tmpVec.x > curLimitX) {
            tmpVec.x = curLimitX;
            map_bg.localPosition = tmpVec;
        }
        if (tmpVec.y < -curLimitY) {
            tmpVec.y = -curLimitY;
            map_bg.localPosition = tmpVec;
        }
        else if (tmpVec.y > curLimitY) {
            tmpVec.y = curLimitY;
            map_bg.localPosition = tmpVec;
        } 

	}

    // 配置关卡选中委托
    private void PopLevelDelegate(ref POINTER_INFO ptr) {
        // Only taps open the detail view; other pointer events on the button are ignored.
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {

            ifTouch = false;

            GameController._instance.HideBanner(true);

            // The button's GameObject name must be the integer level index, or int.Parse throws.
            level_select = int.Parse(ptr.targetObj.gameObject.name);
            // The bounds are widened because the map is zoomed to 1.3 and moved off-centre;
            // otherwise Update would clamp it back during the tween. Example: limits 170 by 112
            // become 357 by 235.2.
            curLimitX = touchLimitX * 2.1f;
            curLimitY = touchLimitY * 2.1f;
            btn_cancel.SetActiveRecursively(false);
            iap_panel.SetActiveRecursively(false);
            option_panel.SetActiveRecursively(false);
            if (spark_train != null) {
                spark_train.SetActiveRecursively(false);
            }
            if (spark_normal != null) {
                spark_normal.SetActiveRecursively(false);
            }

            // Only active buttons are hidden, which matches the cancel loops that show them again.
            for (int i = 0; i < levels.Length; i++) {
                if (levels[i].gameObject.active) {
                    levels[i].GetComponent<AutoSpriteControlBase>().Hide(true);
                    levels[i].transform.Find("Label").GetComponent<SpriteText>().Hide(true);
                }
            }

            // The tapped button's local position drives where the map moves and which side the
            // info panel uses.
            Vector3 selectPosition = ptr.targetObj.transform.localPosition;
            Debug.Log("Target:" + selectPosition);

            // The panel is activated before UpdateLevelDescription, which looks up its children
            // and starts a coroutine on this component.
            target_select_obj.SetActiveRecursively(true);

            UpdateLevelDescription();

            float dstXOffset;
            // A level right of centre puts the target marker at 530 and the info panel at 85,
            // scaled by resolution, and shifts the level 180 right of centre; a level left of
            // centre uses the mirror layout.
            if (ptr.targetObj.transform.localPosition.x > 0f) {
                dstXOffset = 180f;
                Debug.Log("Left");
                target_select_obj.transform.Find("Target").transform.localPosition = Vector3.right * 530f * GameController._instance.gameResolution;
                target_select_obj.transform.Find("Info").transform.localPosition = Vector3.right * 85f * GameController._instance.gameResolution;
            }
            else {
                Debug.Log("Right");
                dstXOffset = -180f;
                target_select_obj.transform.Find("Target").transform.localPosition = Vector3.zero;
                target_select_obj.transform.Find("Info").transform.localPosition = Vector3.right * 442f * GameController._instance.gameResolution;
            }
            
            float dstYOffset;
            if (ptr.targetObj.transform.localPosition.y > 0f) {
                dstYOffset = -16f;
            }
            else {
                dstYOffset = 16f;
            }

            // The map is reset to the origin before a relative MoveBy, so the move lands at the
            // same spot whatever the drag. Example: a level at (200, -50) gives offsets 180 and
            // 16, and the map moves by (-20, 66).
            map_bg.localPosition = Vector3.forward * 120f;
            iTween.MoveBy(map_bg.gameObject, iTween.Hash("x", (-selectPosition.x) + dstXOffset, "y", (-selectPosition.y) + dstYOffset, "time", 0.4f));
            iTween.ScaleTo(map_bg.gameObject, iTween.Hash("x", 1.3f, "y", 1.3f, "time", 0.4f));
        }
    }

    // 根据当前选择关卡类型，为详情界面更改文本
    private void UpdateLevelDescription() {
        // A new slide coroutine starts on every call; only StopAllCoroutines in the cancel paths
        // ends it.
        StartCoroutine(SlideSprite());


        // Base position of the description text, scaled by resolution; short descriptions are
        // placed 30 units higher.
        Vector3 labelDesStartPoint = new Vector3(-212f, -70f, -17f) * GameController._instance.gameResolution;

        string des_text = string.Empty;

        float fixRatio;
        if (GameController._instance.deviceGen == GameController.DeviceGen._1x) {
            fixRatio = 1.2f;
            target_select_obj.transform.Find("Info/Label_Description/Label_Title").GetComponent<SpriteText>().SetCharacterSize(16f);
        }
        else {
            fixRatio = 0.9f;
        }

        // Fills the title, objective, sub line, medal and description by the selected level's
        // mode. Mode 2 has no case, so it leaves the panel texts unchanged and the description
        // empty.
        switch (BaseData.level_mode[level_select]) {
            // 训练关
            case 0: {
                    label_des.Hide(false);
                    label_des.transform.parent.Find("Label_Title").GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["LEVEL_0"];
                    label_des.transform.parent.Find("Label_Objective").GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["OBJECTIVE"] + GameController._instance.languageMgr.TextStrings["OBJ_TRAIN"];
                    label_des.transform.parent.Find("Label_Sub").GetComponent<SpriteText>().Hide(true);
                    des_text = GameController._instance.languageMgr.TextStrings["TRAIN_TEXT"];
                    label_des.transform.parent.Find("Medal").gameObject.SetActiveRecursively(false);
                    label_des.transform.localPosition = labelDesStartPoint + (30f) * Vector3.up * GameController._instance.gameResolution;
                    label_des.SetLineSpacing(fixRatio);
                    break;
                }
            // 教学关
            case 4: {
                    // The special level's number picks its title key and indexes the four medal
                    // thresholds, so it must be between 1 and 4.
                    int spInfo = BaseData.GetSpecialLevel(level_select);
                    label_des.transform.parent.Find("Label_Title").GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["CHL_" + spInfo];
                    label_des.transform.parent.Find("Label_Objective").GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["OBJECTIVE"] + GameController._instance.languageMgr.TextStrings["OBJ_TOWER"];
                    label_des.transform.parent.Find("Label_Sub").GetComponent<SpriteText>().Hide(true);
                    label_des.transform.parent.Find("Medal").gameObject.SetActiveRecursively(false);
                    label_des.transform.localPosition = labelDesStartPoint + (30f) * Vector3.up * GameController._instance.gameResolution;
                    label_des.SetLineSpacing(fixRatio);
                    int[] needMedalArr = { 500, 1000, 2000, 4000 };
                    // With too few medals, the description is hidden, a lock notice is added and
                    // the select button is disabled. Example: special level 2 needs 1000 medals,
                    // so 800 medals locks it.
                    if (Player._instance.medal < needMedalArr[spInfo - 1]) {
                        label_des.Hide(true);
                        // The null check keeps repeat calls from stacking notices; the cancel
                        // paths destroy it.
                        if (forbidObj == null) {
                            forbidObj = Instantiate(Resources.Load("Prefab/GUI/Out/Battle/Forbid")) as GameObject;
                            forbidObj.transform.parent = target_select_obj.transform.Find("Info");
                            forbidObj.transform.localPosition = new Vector3(0f, -40f, -20f);
                            if (GameController._instance.deviceGen == GameController.DeviceGen._1x) {
                                Util.ResetUI(forbidObj.transform);
                            }

                            SpriteText tmpSt = forbidObj.transform.Find("Label").GetComponent<SpriteText>();

                            tmpSt.maxWidth *= GameController._instance.gameResolution;
                            Util.ConfigTextWithFinalSize(tmpSt, FontType.Inail);
                            string tmpStr = string.Format(GameController._instance.languageMgr.TextStrings["NEED_MORE_MEDAL"], needMedalArr[spInfo - 1]);
                            if (GameController._instance.deviceGen == GameController.DeviceGen._1x) {
                                tmpStr = tmpStr.ToUpper();
                            }
                            tmpSt.Text = tmpStr;
                            target_select_obj.transform.Find("Info/Btn_Select").GetComponent<UIButton>().controlIsEnabled = false;
                        }
                    }
                    else {
                        label_des.Hide(false);
                        int[] winMedalArr = { 8000, 18000, 28000, 38000 };
                        // Enough medals shows the entry cost and the reward. Example: special
                        // level 2 formats 1000 and 18000 into SPECIAL_TEXT.
                        des_text = string.Format(GameController._instance.languageMgr.TextStrings["SPECIAL_TEXT"], needMedalArr[spInfo - 1], winMedalArr[spInfo - 1]);
                    }
                    break;

                }
            // 配置关
            case 1: {
                    int chamLv = BaseData.GetChampionLevel(level_select);
                    label_des.Hide(false);
                    label_des.transform.parent.Find("Label_Title").GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["LEVEL_" + chamLv];
                    label_des.transform.parent.Find("Label_Sub").GetComponent<SpriteText>().Hide(false);
                    label_des.transform.parent.Find("Label_Sub").GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["OBJ_EXTRA"];
                    label_des.transform.parent.Find("Label_Objective").GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["OBJECTIVE"] + GameController._instance.languageMgr.TextStrings["OBJ_TOWER"];
                    // Counts the earned stars from the save and builds one line per star goal
                    // (kills, time in minutes, losses) from the level's star data, each prefixed
                    // by a colour that depends on whether that star is earned.
                    bool[] levelStars = Util.GetStarInSave(level_select);
                    int starNum = 0;
                    for (int i = 0; i < levelStars.Length; i++) {
                        if (levelStars[i]) {
                            starNum++;
                        }
                    }
                    byte[] levelStarData = BaseData.GetLevelStar(chamLv);

                    string needStarDes;
                    if (levelStars[0]) {
                        // yellow
                        needStarDes = MessageManager.yellowColor + GameController._instance.languageMgr.TextStrings["OBJ_KILL"] + levelStarData[0];
                    }
                    else {
                        // white
                        needStarDes = Color.grey + GameController._instance.languageMgr.TextStrings["OBJ_KILL"] + levelStarData[0];
                    }
                    if (levelStars[1]) {
                        // yellow
                        needStarDes += MessageManager.yellowColor + "\n" + GameController._instance.languageMgr.TextStrings["OBJ_TIME"] + levelStarData[1] + "min";
                    }
                    else {
                        //white
                        needStarDes += Color.grey + "\n" + GameController._instance.languageMgr.TextStrings["OBJ_TIME"] + levelStarData[1] + "min";
                    }
                    if (levelStars[2]) {
                        // yellow
                        needStarDes += MessageManager.yellowColor + "\n" + GameController._instance.languageMgr.TextStrings["OBJ_LOST"] + levelStarData[2];
                    }
                    else {
                        // white
                        needStarDes += Color.grey + "\n" + GameController._instance.languageMgr.TextStrings["OBJ_LOST"] + levelStarData[2];
                    }

                    // The medal shows one animation per star count. Example: two stars play
                    // animation 1, and no stars hide the medal.
                    if (starNum == 0) {
                        label_des.transform.parent.Find("Medal").gameObject.SetActiveRecursively(false);
                    }
                    else {
                        label_des.transform.parent.Find("Medal").gameObject.SetActiveRecursively(true);
                        label_des.transform.parent.Find("Medal").GetComponent<PackedSprite>().DoAnim(starNum - 1);
                    }

                    label_des.transform.localPosition = labelDesStartPoint;
                    des_text = needStarDes;
                    label_des.SetLineSpacing(fixRatio);
                    break;
                }
            // 无尽关卡
            case 3: {
                    label_des.Hide(false);
                    label_des.transform.parent.Find("Label_Title").GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["ENDLESS"];
                    label_des.transform.parent.Find("Label_Objective").GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["OBJECTIVE"] + GameController._instance.languageMgr.TextStrings["OBJ_ZOMBIE"];
                    label_des.transform.parent.Find("Label_Sub").GetComponent<SpriteText>().Hide(true);
                    label_des.transform.parent.Find("Medal").gameObject.SetActiveRecursively(false);
                    des_text = GameController._instance.languageMgr.TextStrings["ZOMBIE_TEXT"];
                    label_des.transform.localPosition = labelDesStartPoint + (30f) * Vector3.up * GameController._instance.gameResolution;
                    label_des.SetLineSpacing(fixRatio);
                    break;
                }
        }

        // On 1x devices the text is set in upper case; this runs after the switch, so it covers
        // every mode.
        if (GameController._instance.deviceGen == GameController.DeviceGen._1x) {
            des_text = des_text.ToUpper();
        }

        label_des.Text = des_text;
    }

    IEnumerator SlideSprite() {
        // Waits half a second before the first frame.
        yield return new WaitForSeconds(0.5f);
        PackedSprite sprite = target_select_obj.transform.Find("Info/Sprite").GetComponent<PackedSprite>();

        // Range with ints excludes the maximum, so index1 is 0 to 3 and index2 is one more, 1 to
        // 4. Example: 3 gives 4.
        int index1 = UnityEngine.Random.Range(0, 4);
        int index2 = (index1 + 1) % 5;

        // Loops forever: the first frame holds 1 second and the second holds 3.
        while (true) {
            sprite.DoAnim(index1);
            yield return new WaitForSeconds(1f);
            sprite.DoAnim(index2);
            yield return new WaitForSeconds(3f);
        } 
    }

    public void Enable() {
        enabled = true;
    }

    public void OnDisable() {
        enabled = false;
    }

    private void OnTapCancel_Level() {
        // Restores the browse view: stops the slide loop, shows the panels, sparks and active
        // buttons again, scales the map back to 1, re-enables drags and restores the base bounds.
        StopAllCoroutines();
        btn_cancel.SetActiveRecursively(true);
        iap_panel.SetActiveRecursively(true);
        option_panel.SetActiveRecursively(true);
        target_select_obj.SetActiveRecursively(false);
        if (spark_train != null) {
            spark_train.SetActiveRecursively(true);
            // The sparks' tweens are restarted after reactivation so the fade continues.
            spark_train.transform.GetComponent<iTween>().isRunning = true;
        }
        if (spark_normal != null) {
            spark_normal.SetActiveRecursively(true);
            spark_normal.transform.GetComponent<iTween>().isRunning = true;
        }
        for (int i = 0; i < levels.Length; i++) {
            if (levels[i].gameObject.active) {
                levels[i].GetComponent<AutoSpriteControlBase>().Hide(false);
                levels[i].transform.Find("Label").GetComponent<SpriteText>().Hide(false);
            }
        }

        iTween.ScaleTo(map_bg.gameObject, iTween.Hash("x", 1f, "y", 1f, "time", 0.4f));

        ifTouch = true;

        curLimitX = touchLimitX;
        curLimitY = touchLimitY;

        // Removes the lock notice and re-enables the select button that UpdateLevelDescription may
        // have disabled.
        if (forbidObj != null) {
            Destroy(forbidObj);
            forbidObj = null;
        }

        if (target_select_obj.transform.Find("Info/Btn_Select").GetComponent<UIButton>().controlIsEnabled == false) {
            target_select_obj.transform.Find("Info/Btn_Select").GetComponent<UIButton>().SetColor(Color.white);
            target_select_obj.transform.Find("Info/Btn_Select").GetComponent<UIButton>().controlIsEnabled = true;
        }
        // The banner hidden on tap is shown again; Cancel_Level does not include this step.
        GameController._instance.HideBanner(false);

    }

    // 关卡详情界面取消按钮回调
    private void Cancel_Level() {
        // Same restore steps as OnTapCancel_Level, except the banner is left hidden;
        // OnTapSelect_Level calls this before leaving the screen.
        StopAllCoroutines();
        btn_cancel.SetActiveRecursively(true);
        iap_panel.SetActiveRecursively(true);
        option_panel.SetActiveRecursively(true);
        target_select_obj.SetActiveRecursively(false);
        if (spark_train != null) {
            spark_train.SetActiveRecursively(true);
            spark_train.transform.GetComponent<iTween>().isRunning = true;
        }
        if (spark_normal != null) {
            spark_normal.SetActiveRecursively(true);
            spark_normal.transform.GetComponent<iTween>().isRunning = true;
        }
        for (int i = 0; i < levels.Length; i++) {
            if (levels[i].gameObject.active) {
                levels[i].GetComponent<AutoSpriteControlBase>().Hide(false);
                levels[i].transform.Find("Label").GetComponent<SpriteText>().Hide(false);
            }
        }

        iTween.ScaleTo(map_bg.gameObject, iTween.Hash("x", 1f, "y", 1f, "time", 0.4f));

        ifTouch = true;

        curLimitX = touchLimitX;
        curLimitY = touchLimitY;

        if (forbidObj != null) {
            Destroy(forbidObj);
            forbidObj = null;
        }

        if (target_select_obj.transform.Find("Info/Btn_Select").GetComponent<UIButton>().controlIsEnabled == false) {
            target_select_obj.transform.Find("Info/Btn_Select").GetComponent<UIButton>().SetColor(Color.white);
            target_select_obj.transform.Find("Info/Btn_Select").GetComponent<UIButton>().controlIsEnabled = true;
        }
    }

    // 关卡详情界面选择按钮回调
    private void OnTapSelect_Level() {
        // The detail view is undone first so the screen is back in browse state if it is shown
        // again.
        Cancel_Level();
        // Level 0 starts training directly: all army and super slots are emptied, the first army
        // slot holds "E1", and the Loading scene is loaded.
        if (level_select == 0) {
            GameController._instance.scene_to_load = "0";

            for (int i = 0; i < BaseData.SLOTS_ARMY_MAX_CNT; i++) {
                Player._instance.armySlots[i] = BaseData.SLOT_EMPTY;
            }
            for (int i = 0; i < BaseData.SLOTS_SUPER_MAX_CNT; i++) {
                Player._instance.superSlots[i] = BaseData.SLOT_EMPTY;
            }
            GameController._instance.battleMode = GameController.BattleMode.Train;
            Player._instance.armySlots[0] = "E1";

            Application.LoadLevel("Loading");
        }
        else {
            // Other levels cast the mode number to the battle mode enum, so the enum values must
            // match the mode numbers, and then the deploy panel is brought in.
            GameController._instance.battleMode = (GameController.BattleMode)BaseData.level_mode[level_select];
            transform.parent.GetComponent<UIPanelManager>().BringIn("DeployPanel");
            transform.parent.Find("DeployPanel").GetComponent<DeployUI>().OnBringIn();
            // This screen stops updating while the deploy panel is shown; OnBringIn or Enable
            // turns it back on.
            this.enabled = false;
            Resources.UnloadUnusedAssets();
        }

        // Set in both branches, after the level load or panel switch has been started.
        Player._instance.level_Selected = level_select;
    }

    // Achievement按钮回调 [配置关界面]
    private void OnTapAchievement() {
        FlurryManager.ClickAchievement();
    }

    // Ranking按钮回调 [配置关界面]
    private void OnTapRank() {
      
        FlurryManager.ClickRank();
        
    }

    // Twitter按钮回调 [配置关界面]
    private void OnTapTwitter() {
        TwitterManager.Instance.PostTwitter(string.Empty);
    }

    // 设定按钮按钮回调 [配置关界面]
    private void OnTapOptions() {
        // The sound panel is created once, parented to the options button. Its buttons invoke
        // methods by name on this component, so renaming OnTapMusicBtn or OnTapSoundBtn breaks
        // them.
        if (soundCtrPanel == null) {
            soundCtrPanel = Instantiate(Resources.Load("Prefab/GUI/Out/Battle/SoundCtr")) as GameObject;
            soundCtrPanel.transform.parent = transform.Find("Options/Btn_Option");
            soundCtrPanel.transform.localPosition = new Vector3(250f, 0f, 10f);
            UIButton tmpButton = soundCtrPanel.transform.Find("Btn_Music").GetComponent<UIButton>();
            tmpButton.methodToInvoke = "OnTapMusicBtn";
            tmpButton.scriptWithMethodToInvoke = this;
            tmpButton = soundCtrPanel.transform.Find("Btn_Sound").GetComponent<UIButton>();
            tmpButton.methodToInvoke = "OnTapSoundBtn";
            tmpButton.scriptWithMethodToInvoke = this;

            if (GameController._instance.deviceGen == GameController.DeviceGen._1x) {
                Util.ResetUI(soundCtrPanel.transform);
            }

            SpriteText[] stList = soundCtrPanel.transform.GetComponentsInChildren<SpriteText>();
            foreach (SpriteText st in stList) {
                if (st.font.name[5] == 'I') {
                    Util.ConfigTextWithFinalSize(st, FontType.Inail);
                }
                else {
                    Util.ConfigTextWithFinalSize(st, FontType.Inail);
                }
            }
        }

        // The captions are refreshed from the saved settings on every tap, with the green prefix
        // only when the setting is on.
        if (Player._instance.ifMusicOn) {
            soundCtrPanel.transform.Find("Btn_Music").GetComponentInChildren<SpriteText>().Text = MessageManager.greenColor + GameController._instance.languageMgr.TextStrings["MUSIC"] + GameController._instance.languageMgr.TextStrings["ON"];
        }
        else {
            soundCtrPanel.transform.Find("Btn_Music").GetComponentInChildren<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["MUSIC"] + GameController._instance.languageMgr.TextStrings["OFF"];
        }
        if (Player._instance.ifSoundOn) {
            soundCtrPanel.transform.Find("Btn_Sound").GetComponentInChildren<SpriteText>().Text = MessageManager.greenColor + GameController._instance.languageMgr.TextStrings["SOUND"] + GameController._instance.languageMgr.TextStrings["ON"];
        }
        else {
            soundCtrPanel.transform.Find("Btn_Sound").GetComponentInChildren<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["SOUND"] + GameController._instance.languageMgr.TextStrings["OFF"];
        }

        // Slides the panel to x -180 or x 360, times resolution, depending on the flag before it
        // is toggled. Example: the first tap sees false and moves the panel to -180.
        int coef = ifShowSoundPanel ? 2 : -1;
        iTween.MoveTo(soundCtrPanel, iTween.Hash("x", 180 * coef * GameController._instance.gameResolution, "time", 0.6f, "islocal", true));
        ifShowSoundPanel = !ifShowSoundPanel;
    }

    private void OnTapMusicBtn() {
        // Saves the music setting and stops or restarts the menu music to match.
        if (Player._instance.ifMusicOn) {
            soundCtrPanel.transform.Find("Btn_Music").GetComponentInChildren<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["MUSIC"] + GameController._instance.languageMgr.TextStrings["OFF"];
            Player._instance.SetMusic(false);
            So.und.StopBGMusic();
        }
        else {
            soundCtrPanel.transform.Find("Btn_Music").GetComponentInChildren<SpriteText>().Text = MessageManager.greenColor + GameController._instance.languageMgr.TextStrings["MUSIC"] + GameController._instance.languageMgr.TextStrings["ON"];
            Player._instance.SetMusic(true);
            So.und.playBGMusic(Resources.Load("Sound/12_BGMusic/Out") as AudioClip, 1f, true);
        }
    }
    private void OnTapSoundBtn() {
        // Saves the sound setting and sets the menu audio source's volume to 0 or 1.
        if (Player._instance.ifSoundOn) {
            soundCtrPanel.transform.Find("Btn_Sound").GetComponentInChildren<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["SOUND"] + GameController._instance.languageMgr.TextStrings["OFF"];
            Player._instance.SetSound(false);
            OutUIMgr._instance.audio.volume = 0f;
        }
        else {
            soundCtrPanel.transform.Find("Btn_Sound").GetComponentInChildren<SpriteText>().Text = MessageManager.greenColor + GameController._instance.languageMgr.TextStrings["SOUND"] + GameController._instance.languageMgr.TextStrings["ON"];
            Player._instance.SetSound(true);
            OutUIMgr._instance.audio.volume = 1f;
        }
    }


    // 国家或地区按钮回调
    private void GotoCountry() {
        Debug.Log("Goto Country");
        OutUIMgr._instance.BringInCountry();
    }

    // 商店按钮回调
    private void GotoShop() {
        OutUIMgr._instance.panelMgr.BringIn("ShopPanel", UIPanelManager.MENU_DIRECTION.Forwards);
        // The shop panel must be a sibling of this panel under the same parent for Find to reach
        // it.
        Transform shopTransform = transform.parent.Find("ShopPanel");
        shopTransform.GetComponent<ShopUI>().GetIn();
    }

    // Profile按钮回调
    private void GotoProfile() {
        OutUIMgr._instance.panelMgr.BringIn("InfoPanel", UIPanelManager.MENU_DIRECTION.Forwards);
        Transform infoTransform = transform.parent.Find("InfoPanel");
        infoTransform.GetComponent<ProfileUI>().Init();
    }

    // 返回按钮回调
    private void GoBack() {
        // Returns to the main panel, saves the player and frees assets no longer referenced.
        transform.parent.GetComponent<UIPanelManager>().BringIn("MainPanel", UIPanelManager.MENU_DIRECTION.Forwards);

        transform.parent.Find("MainPanel").GetComponent<MainUI>().OnBringIn();
        Player._instance.Save();
        Resources.UnloadUnusedAssets();
    }

    public void PopIAP1() {
        // Pack indexes here are 0-based, while ResetPackPosition takes 1-based names.
        PopPackPanel(0);
    }
    public void PopIAP2() {
        PopPackPanel(1);
    }
    public void PopIAP3() {
        PopPackPanel(2);
    }
    private void PopPackPanel(int packIndex) {
        // The pack panel is created on first use and reused afterwards; Init chooses which pack it
        // shows.
        if (pack_panel == null) {
            pack_panel = Instantiate(Resources.Load("Prefab/GUI/Out/PackPanel")) as GameObject;
            pack_panel.transform.localPosition = Vector3.forward * 10f;
        }
        pack_panel.GetComponent<PackUI>().Init(packIndex);
    }

    // 收到内购信息重置购买相关位置
    public void ResetPackPosition(int iap_index) {
        Debug.Log(iap_index);
        // Removes IAP/Pack<index> and moves any packs below it up 130 units after a 0.2 second
        // delay. Example: index 1 moves packs 2 and 3, and index 3 moves nothing.
        Destroy(transform.Find("IAP/Pack" + iap_index).gameObject);
        if (iap_index == 2 && label_iap3 != null) {
            iTween.MoveBy(label_iap3.transform.parent.gameObject, iTween.Hash("y", 130, "time", 0.5f, "delay", 0.2f));
        }
        else if (iap_index == 1) {
            if (label_iap2 != null) {
                iTween.MoveBy(label_iap2.transform.parent.gameObject, iTween.Hash("y", 130, "time", 0.5f, "delay", 0.2f));
            }
            if (label_iap3 != null) {
                iTween.MoveBy(label_iap3.transform.parent.gameObject, iTween.Hash("y", 130, "time", 0.5f, "delay", 0.2f));
            }
        }
    }

    // 【责任链5】从别的面板跳转过来的动画事件
    public void OnBringIn() {
        // Re-enables updates and hides the detail panel for a fresh browse view.
        enabled = true;
        target_select_obj.SetActiveRecursively(false);

        StartCoroutine(GameController._instance.PopIntersisial());
        Debug.Log("Android Screen Width:" + DisplayMetricsAndroid.WidthPixels +
                  " Height:" + DisplayMetricsAndroid.HeightPixels + 
                  " " + DisplayMetricsAndroid.Density);
        // The banner's x is the width minus 320 times density, and its y uses integer division.
        // Example: a height of 480 gives 480 - 50 * 480 / 320 = 405.
        int windowHeight = DisplayMetricsAndroid.HeightPixels;
        GameController._instance.PopBanner(
            DisplayMetricsAndroid.WidthPixels - 320f * DisplayMetricsAndroid.Density, 
            windowHeight - 50 * windowHeight / 320);
        // Starts a coroutine that hides the banner, passing 15.
        StartCoroutine(GameController._instance.HideBannerInTime(15));

        // On the first run, the map starts at a fixed offset scaled by resolution; Update then
        // clamps it to the current bounds.
        if (Player._instance.ifFirst) {
            map_bg.transform.localPosition = new Vector3(100f * GameController._instance.gameResolution, -50f * GameController._instance.gameResolution, 150f);
        }
    }
}
