/*
 * Runs the nation-selection screen. Awake caches labels and loads the atlas texture if it is
 * missing. Start fits the background to the device generation, records the buttons' resting
 * positions, swaps fonts, fills localized text and hides the info pane, then calls OnBringIn to
 * animate the four nation buttons in. Tapping a nation fills its effect text and opens ShowInfo.
 * OnTapChoose stores the choice or buys the fourth nation with gold. HideInfo returns the button,
 * and its tween ends in RefreshSelect. OnDismiss and NextPanel then hand over to the main or
 * battle panel and destroy this one.
 */
using System;
using UnityEngine;
using EasyMotion2D;

 
public class CountryUI : MonoBehaviour {
    /// <summary>
    /// Gold price of the fourth nation (index 3). OnTapChoose subtracts it, and ShowInfo shows it
    /// with "{0:N0}", so digits are grouped as the current culture defines.
    /// </summary>
    const int UNLOCK_COST_INT = 100000;
    public Material countryUIMat;
    Transform infoTrans;
    Transform selectTrans;
    public GameObject[] btns_country;
    SpriteText label_USA;
    SpriteText label_Russia;
    SpriteText label_Germany;
    SpriteText label_Aqap;
    SpriteText label_special;
    SpriteText label_buff;
    SpriteText label_btn_select;
    SpriteText label_btn_cancel;
    SpriteText label_nations;
    SpriteText label_lock;

    /// <summary>
    /// Local positions of the four buttons, captured in Start after the layout branches. OnBringIn
    /// resets the buttons to them with z forced to -10, and HideInfo tweens the viewed button back
    /// to its entry.
    /// </summary>
    Vector3[] prevVec;
 
    /// <summary>
    /// Index 0–3 of the nation whose info pane is open, set by ShowInfo. Player.countryId stores
    /// this plus one, and 0 there means no nation is chosen yet.
    /// </summary>
    int _countryIndex;

    /// <summary>
    /// True while Player.countryId is 0. NextPanel uses it to go to MainPanel on the first choice
    /// and to BattlePanel afterwards.
    /// </summary>
    bool ifFirst;
    void Awake()
    {
        Debug.Log("CountryUI Init");
        selectTrans = transform.Find("Selected");
        infoTrans = transform.Find("Info");
        // The texture is loaded from Atlas/<resolutionAppend>/<material name> only when unset.
        // OnDestroy clears it, so every new instance reloads it here.
        if (countryUIMat.mainTexture == null)
        {
            countryUIMat.mainTexture = Resources.Load("Atlas/" + GameController._instance.resolutionAppend + "/" + countryUIMat.name) as Texture;
        }
        label_USA = transform.Find("Btn_0/Name").GetComponent<SpriteText>();
        label_Russia = transform.Find("Btn_1/Name").GetComponent<SpriteText>();
        label_Germany = transform.Find("Btn_2/Name").GetComponent<SpriteText>();
        label_Aqap = transform.Find("Btn_3/Name").GetComponent<SpriteText>();
        label_nations = transform.Find("Label_Nations").GetComponent<SpriteText>();
        label_special = infoTrans.Find("label_special").GetComponent<SpriteText>();
        label_buff = infoTrans.Find("label_buff").GetComponent<SpriteText>();
        label_btn_select = infoTrans.Find("Btn_Select").GetComponentInChildren<SpriteText>();
        label_btn_cancel = infoTrans.Find("Btn_Cancel").GetComponentInChildren<SpriteText>();
        label_lock = infoTrans.Find("label_lock").GetComponent<SpriteText>();

    }
	/// <summary>
	/// Each branch sizes the background for one device generation. The 1x branch uses 512x256 pixel
	/// dimensions, and the others use 1024x512.
	/// </summary>
	void Start () {
        if (GameController._instance.deviceGen == GameController.DeviceGen._1x)
        {       
            Util.ResetUI(transform);
            SimpleSprite bg = transform.Find("BG").GetComponent<SimpleSprite>();
            bg.SetPixelDimensions(512, 256);
            bg.SetUVs(new Rect(0, 1, 1, 1));
            bg.UpdateUVs();
        }
        else if (GameController._instance.deviceGen == GameController.DeviceGen._kindle)
        {
            SimpleSprite bg = transform.Find("BG").GetComponent<SimpleSprite>();
            bg.transform.Translate(Vector3.up * 8);
            label_nations.transform.Translate(Vector3.up * 15);
            bg.SetSize(1024, 687);
            bg.SetPixelDimensions(1024, 512);
            bg.SetUVs(new Rect(0, 1, 1, 1));
            bg.UpdateUVs();
        }
        else if (GameController._instance.deviceGen == GameController.DeviceGen._hd)
        {
            SimpleSprite bg = transform.Find("BG").GetComponent<SimpleSprite>();
            bg.transform.Translate(Vector3.up * 22);
            bg.SetSize(1020, 680);
            bg.SetPixelDimensions(1024, 512);
            bg.SetUVs(new Rect(0, 1, 1, 1));
            bg.UpdateUVs();

            transform.Find("Label_Nations").Translate(Vector3.up * 30);
            for (int i = 0; i < 4; i++)
            {
                btns_country[i].transform.Translate(Vector3.up * 15);
            }
        }
        else
        {
            SimpleSprite bg = transform.Find("BG").GetComponent<SimpleSprite>();
            // In the default branch the background scales with bgResolutionRatio, and the label
            // rises by 320*(ratio-1)/2. For example, ratio 1.5 gives a 1440x960 background and
            // lifts the label 80 units.
            bg.SetSize(960 * GameController._instance.bgResolutionRatio, 640 * GameController._instance.bgResolutionRatio);
            label_nations.transform.Translate(Vector3.up * 320 * (GameController._instance.bgResolutionRatio - 1) / 2);
            bg.SetPixelDimensions(1024, 512);
            bg.SetUVs(new Rect(0, 1, 1, 1));
            bg.UpdateUVs();
 
        }


        // This must follow the layout branches, because the hd branch moves every button up 15 and
        // the captured positions must include that shift.
        prevVec = new Vector3[4];
        for (int i = 0; i < 4; i++)
        {
            prevVec[i] = btns_country[i].transform.localPosition; 
        }

        SpriteText [] texts = GetComponentsInChildren<SpriteText>();
        foreach (SpriteText txt in texts)
        {
            // The font is chosen by the sixth character of the current font name: 'I' selects the
            // Inail set and anything else selects Usaf. A name shorter than six characters makes
            // this index throw.
            if(txt.font.name[5] == 'I')
            {
                txt.SetFont(GameController._instance.textAssetInail, GameController._instance.fontInailMat);
            }
            else
            {
                txt.SetFont(GameController._instance.textAssetUsaf, GameController._instance.fontUsafMat);
            }
        }

        label_USA.Text = GameController._instance.languageMgr.TextStrings["USA"];
        label_Russia.Text = GameController._instance.languageMgr.TextStrings["RUSSIA"];
        label_Germany.Text = GameController._instance.languageMgr.TextStrings["GERMANY"];
        label_Aqap.Text = GameController._instance.languageMgr.TextStrings["AQAP"];
        label_special.Text = GameController._instance.languageMgr.TextStrings["EFFECT"];
        label_nations.Text = GameController._instance.languageMgr.TextStrings["NATIONS"];
        label_btn_cancel.Text = GameController._instance.languageMgr.TextStrings["CANCEL"];

        
        // The info pane starts collapsed to x scale 0 and inactive. ShowInfo activates it and
        // tweens x back to 1.
        infoTrans.localScale = new Vector3(0, 1, 1);
        infoTrans.gameObject.SetActiveRecursively(false);

        if (Player._instance.countryId == 0)
        {
            ifFirst = true;
            selectTrans.GetComponent<PackedSprite>().Hide(true);
        }

        OnBringIn();


	}

    /// <summary>
    /// Clearing the shared material's texture here makes the null check in Awake reload it on the
    /// next instance.
    /// </summary>
    void OnDestroy()
    {
        countryUIMat.mainTexture = null;
    }

    public void OnBringIn()
    {     
        if (Player._instance.countryId == 0)
        {
            ifFirst = true;
        }
        else
        {
            ifFirst = false;
            // countryId is 1-based, so countryId 2 parents the marker to btns_country[1]. The
            // marker sits 30 units up, scaled by gameResolution, and one unit toward -z.
            selectTrans.parent = btns_country[Player._instance.countryId - 1].transform;
            selectTrans.localPosition = Vector3.up * 30 * GameController._instance.gameResolution - Vector3.forward;
            if (selectTrans.GetComponent<PackedSprite>().IsHidden())
            {
                selectTrans.GetComponent<PackedSprite>().Hide(false);
            }
        }

        if (!Player._instance.ifAQAPUnLocked)
        {
            btns_country[3].transform.Find("LockSprite").GetComponent<PackedSprite>().Hide(false);

        }
        else
        {
            btns_country[3].transform.Find("LockSprite").GetComponent<PackedSprite>().Hide(true);
            
        }

        for (int i = 0; i < 4; i++)
        {
            // Running tweens are stopped first so an unfinished tween cannot overwrite the reset
            // position and scale.
            iTween.Stop(btns_country[i]);

            Vector3 vec = prevVec[i];
            vec.z = -10;
            btns_country[i].transform.localPosition = vec;
            btns_country[i].transform.localScale = Vector3.one*1.5f;
        }

        for (int i = 0; i < 4; i++)
        {
            // Buttons move from z -10 to z 80 and shrink from 1.5 to 1. Delays of 0.2, 0.4, 0.6
            // and 0.8 s stagger them, so the last scale tween ends at 1.8 s.
            iTween.MoveTo(btns_country[i], iTween.Hash("z", 80, "time", 0.8f, "islocal", true, "delay", 0.2f+0.2f*i));
            iTween.ScaleTo(btns_country[i], iTween.Hash("scale", Vector3.one, "time", 1f, "islocal", true, "delay", 0.2f + 0.2f * i));
        }
        iTween.FadeTo(transform.Find("BG").gameObject, iTween.Hash("alpha", 1f,"delay",0.2f,"time",0.3f));

        // The buttons become tappable after one second, while the later ones are still animating.
        Invoke("EnableButtons", 1);

        GameController._instance.HideBanner(true);
    }

    void EnableButtons()
    {
        for (int i = 0; i < 4; i++)
        {
            btns_country[i].GetComponent<UIButton>().controlIsEnabled = true;
        }
    }

    /// <summary>
    /// Each tap handler writes its nation's effect text and then opens ShowInfo. The index passed
    /// matches that nation's slot in btns_country.
    /// </summary>
    void OnTapUSA()
    {
        Debug.Log("Tap USA");
        label_buff.Text = GameController._instance.languageMgr.TextStrings["EFFECT_USA"];
       
        ShowInfo(0);
    }
    void OnTapRussia()
    {
        label_buff.Text = GameController._instance.languageMgr.TextStrings["EFFECT_RUSSIA"];
 
        ShowInfo(1);
    }
    void OnTapGermany()
    {
        label_buff.Text = GameController._instance.languageMgr.TextStrings["EFFECT_GERMANY"];    
        ShowInfo(2);
    }
    void OnTapAQAP()
    {
        label_buff.Text = GameController._instance.languageMgr.TextStrings["EFFECT_AQAP"];
     
        ShowInfo(3);
    }

    /// <summary>
    /// Closes the pane and re-enables the nation buttons that ShowInfo disabled.
    /// </summary>
    void OnTapCancel()
    {
        HideInfo();
        for (int i = 0; i < 4; i++)
        {
            btns_country[i].GetComponent<UIButton>().controlIsEnabled = true;
        }
    }

    void OnTapChoose()
    {
        bool ifUnlock = false;
        if (_countryIndex == 3 && !Player._instance.ifAQAPUnLocked)
        {
            // For the locked fourth nation, AddGold with the negative cost decides the outcome. On
            // false the method returns, the pane stays open and nothing is stored.
            if (Player._instance.AddGold(-UNLOCK_COST_INT))
            {
                Debug.Log("Unlock AQAP");
                Player._instance.ifAQAPUnLocked = true;
                ifUnlock = true;

                btns_country[3].transform.Find("LockSprite").GetComponent<PackedSprite>().Hide(true);

                // After a successful unlock, the battle panel's DestroyIAP2 is called.
                transform.parent.Find("BattlePanel").GetComponent<BattleUI>().DestroyIAP2();
            }
            else
            {
                return;
            }
        }

        // Stored 1-based, so choosing index 0 writes 1.
        Player._instance.countryId = (byte)(_countryIndex + 1);
        HideInfo();

        // A plain choice leaves the screen through OnDismiss. After an unlock the screen stays:
        // OnTapCancel closes the pane and re-enables the buttons, and RefreshSelect then marks the
        // newly bought nation.
        if (!ifUnlock)
        {
            OnDismiss();
        }
        else
        {
            OnTapCancel();

        }

    }


    /// <summary>
    /// Runs when HideInfo's move tween completes, so the marker is placed only after the button is
    /// back at rest, on the chosen nation, not on one only viewed.
    /// </summary>
    void RefreshSelect()
    {
        if (Player._instance.countryId == 0)
        {
            // First run: no nation chosen yet, so the marker stays hidden.
            return;
        }
        else
        {
            selectTrans.parent = btns_country[Player._instance.countryId - 1].transform;
        }
        selectTrans.localPosition = Vector3.up * 30 * GameController._instance.gameResolution - Vector3.forward;
        selectTrans.GetComponent<PackedSprite>().Hide(false);
    }

    void ShowInfo(int countryIndex)
    {
        // Nation buttons stay disabled while the pane is open. OnTapCancel re-enables them, while
        // OnDismiss leaves the screen without doing so.
        for (int i = 0; i < 4; i++)
        {
            btns_country[i].GetComponent<UIButton>().controlIsEnabled = false;
        }
        // The marker is hidden while viewing, and RefreshSelect shows it again once HideInfo's
        // move tween completes.
        selectTrans.GetComponent<PackedSprite>().Hide(true);

        _countryIndex = countryIndex;

        // These labels are fetched again if null, which in Unity also covers a destroyed
        // component.
        if (label_special == null)
        {
            label_special = infoTrans.Find("label_special").GetComponent<SpriteText>();
        }
        if (label_buff == null)
        {
            label_buff = infoTrans.Find("label_buff").GetComponent<SpriteText>();
        }

        if (countryIndex == 3)
        {
            if (Player._instance.ifAQAPUnLocked)
            {
                label_lock.Hide(true);
                label_btn_select.Text = GameController._instance.languageMgr.TextStrings["SELECT"];
            }
            else
            {
                label_lock.Hide(false);
                label_btn_select.Text = GameController._instance.languageMgr.TextStrings["UNLOCK"];
                label_lock.Text = string.Format(GameController._instance.languageMgr.TextStrings["NEED_MORE_UNLOCK"],string.Format("{0:N0}",UNLOCK_COST_INT));
                // With gold below the cost, the Select/Unlock button is disabled. HideInfo
                // re-enables it and resets it to the Normal state.
                if (Player._instance.gold < UNLOCK_COST_INT)
                {
                    UIButton btnComp = label_btn_select.transform.parent.GetComponent<UIButton>();
                    btnComp.controlIsEnabled = false;
                }
            }
        }
        else
        {
            label_btn_select.Text = GameController._instance.languageMgr.TextStrings["SELECT"];
            label_lock.Hide(true);
        }

        //Army:
        string[] armyNames = null;
        // Unit icon names shown for each nation. Any other index leaves armyNames null, and the
        // loop below would then throw.
        switch (countryIndex)
        {
            case 0:
                armyNames = new string[] { "T2", "T3", "F2" };
                break;
            case 1:
                armyNames = new string[] { "T2", "F1", "T5" };
                break;
            case 2:
                armyNames = new string[] { "T3", "F1", "T4" };
                break;
            case 3:
                armyNames = new string[] { "T2", "T3", "F1", "T6","F3" };
                break;
            default:
                break;
        }

        // Icons from a previous ShowInfo are removed before new ones are added. Unity's Destroy
        // takes effect at the end of the frame, so both sets exist briefly.
        UIButton[] btns = label_special.transform.GetComponentsInChildren<UIButton>();
        foreach (UIButton btn in btns)
        {
            Destroy(btn.gameObject);
        }

        for (int i = 0; i < armyNames.Length; i++)
        {

            GameObject armyIconObj = Instantiate(Resources.Load("Prefab/GUI/Out/ShopArmy/Army/" + armyNames[i])) as GameObject;
            armyIconObj.GetComponent<UIButton>().SetSize(82 * GameController._instance.gameResolution, 82 * GameController._instance.gameResolution);
            armyIconObj.transform.parent = label_special.transform;

            // The cost child of the shop prefab is removed because this pane shows the units only.
            Destroy(armyIconObj.transform.Find("cost").gameObject);
            armyIconObj.transform.localScale = Vector3.one;
            // Icons form a row spaced 95 apart. For the fourth nation's five units, x is 40, 135,
            // 230, 325 and 420, each times gameResolution, at y -73.
            armyIconObj.transform.localPosition = new Vector3(40 + 95 * i, -73, -10) * GameController._instance.gameResolution;

            GameObject frameObj = Instantiate(Resources.Load("Prefab/GUI/Out/SelectSprite")) as GameObject;
            frameObj.GetComponent<PackedSprite>().SetSize(82 * GameController._instance.gameResolution, 82 * GameController._instance.gameResolution);
            frameObj.transform.parent = armyIconObj.transform;
            // The frame sits 5 units toward -z from its icon and at the same size, 82 scaled by
            // gameResolution.
            frameObj.transform.localPosition = -Vector3.forward * 5;
            frameObj.transform.localScale = Vector3.one;
        }

        
        //ShowInfo action

        Vector3 targetInfoPos = new Vector3(-160, -14, 5) * GameController._instance.gameResolution;
        
        // The Reflect sprite is hidden while the button is enlarged and moved aside. HideInfo
        // shows it again.
        btns_country[countryIndex].transform.Find("Reflect").GetComponent<PackedSprite>().Hide(true);

        iTween.ScaleTo(btns_country[countryIndex], iTween.Hash("scale",Vector3.one*1.2f,"time",0.5f));
        // The viewed button grows to 1.2 and moves to (-250, 0, 50) times gameResolution over 0.5
        // s.
        iTween.MoveTo(btns_country[countryIndex],iTween.Hash("position",new Vector3(-250,0,50)*GameController._instance.gameResolution,"islocal",true,"time",0.5f));
     
        infoTrans.gameObject.SetActiveRecursively(true);

        // The shared mask is parented here at local z 55. HideInfo hands it back through
        // ReleaseMask.
        GameObject mask = GameController._instance.GetMask();
        mask.transform.parent = transform;
        mask.transform.localPosition = Vector3.forward * 55;

        infoTrans.localPosition = targetInfoPos;

        // The pane opens horizontally 0.1 s after the button starts moving.
        iTween.ScaleTo(infoTrans.gameObject,iTween.Hash("x",1,"delay",0.1f,"time",0.5f));
      
    }

    void HideInfo()
    {
        // The pane collapses in 0.2 s, and the button's return waits that 0.2 s. The move's
        // oncomplete calls RefreshSelect on this object.
        iTween.ScaleTo(infoTrans.gameObject, iTween.Hash("x", 0, "time", 0.2f));

        iTween.ScaleTo(btns_country[_countryIndex], iTween.Hash("scale", Vector3.one, "delay", 0.2f, "time", 0.5f));
        iTween.MoveTo(btns_country[_countryIndex], iTween.Hash("position", prevVec[_countryIndex], "islocal", true, "delay", 0.2f, "time", 0.5f,"oncomplete","RefreshSelect","oncompletetarget",gameObject));



        btns_country[_countryIndex].transform.Find("Reflect").GetComponent<PackedSprite>().Hide(false);
       


        // The Select button's UIButton sits on the label's parent. Re-enabling it and forcing
        // Normal undoes the low-gold disable from ShowInfo.
        UIButton btnComp = label_btn_select.transform.parent.GetComponent<UIButton>();
        btnComp.controlIsEnabled = true;
        btnComp.SetState(btnComp.GetStateIndex("Normal"));

        selectTrans.localScale = Vector3.one;
        GameController._instance.ReleaseMask();
    }

    void OnDismiss()
    {
        OutUIMgr._instance.PlaySwitchAudio();
        for (int i = 0; i < 4; i++)
        {
            int dir;
            // Buttons at or left of the chosen index exit to x -600 and the rest exit to +600,
            // both times gameResolution. With _countryIndex 1, buttons 0 and 1 go left and buttons
            // 2 and 3 go right.
            if (i <= _countryIndex)
            {
                dir = -1;
            }
            else
            {
                dir = 1;
            }
            iTween.MoveTo(btns_country[i], iTween.Hash("x", 600 * dir * GameController._instance.gameResolution, "islocal", true, "delay", 1f, "time", 0.5f));
            
        }

        iTween.FadeTo(transform.Find("BG").gameObject, iTween.Hash("alpha", 0f,"delay",1f, "time", 0.2f));

        Invoke("NextPanel", 0.5f);
    }

    void NextPanel()
    {
        // The first choice opens MainPanel with its scale-in and reports the WELCOME achievement
        // if it is not already earned.
        if (ifFirst)
        {
            transform.parent.GetComponent<UIPanelManager>().BringIn("MainPanel");
            transform.parent.Find("MainPanel").GetComponent<MainUI>().ScaleInAction();

            if (!Player._instance.achievementMgr.GetAchievement(AchievementMgr.ACHIEVEMENT.WELCOME))
            {
                Player._instance.achievementMgr.ReportAchievement(AchievementMgr.ACHIEVEMENT.WELCOME);
            }
        }
        else
        {
            transform.parent.GetComponent<UIPanelManager>().BringIn("BattlePanel");
            transform.parent.Find("BattlePanel").GetComponent<BattleUI>().OnBringIn();
           
        }
      
        // The panel is unregistered from the panel manager before being destroyed. OnDestroy then
        // clears the atlas texture.
        OutUIMgr._instance.panelMgr.RemoveChild(gameObject);
        Destroy(gameObject);

        
     


        GameController._instance.GC();
    }
}
