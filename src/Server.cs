/*
 * Runs the online opponent list screen. Awake binds labels and the scroll list and loads three
 * material textures for the current resolution, and Start sizes the layout per device class and
 * fills in the player's own stats. DoRefresh clears the list and starts RefreshServerList, which
 * posts the player's profile, plus the lineup when it qualifies, races the reply against
 * StartCountDown, and passes the parsed JSON array to ParseServerList to build rows. Tapping a row
 * opens a detail panel through PopPlayerDetail, and its Attack button sets up the opposing team
 * from that entry and moves on to the deploy panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Server : MonoBehaviour {

    private const string server_list_url = "http://game-server.example/service/RTT2Server.php";
    private const string secret_key = "SECRET_KEY_PLACEHOLDER";
    public static Server _instance;
    public Material net_bg;
    public Material net_menu_mat;
    public Material net_player_mat;
    /// <summary>
    /// Array of Hashtables parsed from the reply. It is null while a request is pending and after a
    /// failed one.
    /// </summary>
    private ArrayList serverList;
    private SpriteText label_level,label_playerName,label_win,label_lose,label_win_rate,label_credits,label_list_name,label_list_level,label_list_country,label_list_credit,label_refresh,label_cancel;
    private const int REFRESH_COUNT_DOWN = 10;
    private UIScrollList _scrollList;
    /// <summary>
    /// Index into serverList of the entry whose detail panel was opened last. It stays -1 until the
    /// first open.
    /// </summary>
    private int select_index=-1;

    /// <summary>
    /// Created on the first PopPlayerDetail and reused after that. It is never a child of this
    /// object, so OnDestroy removes it explicitly.
    /// </summary>
    private GameObject playerInfoPanel;


	void Awake () {
        // Points the static instance at this component whenever it differs, so the latest Awake
        // wins.
        if (_instance == null || _instance != this)
            _instance = this;
        // Textures are loaded from Atlas/<resolutionAppend>/<material name> only when missing.
        // OnDestroy clears them, so each visit loads them again.
        if (net_bg.mainTexture == null)
            net_bg.mainTexture = Resources.Load("Atlas/" + GameController._instance.resolutionAppend + "/" + net_bg.name) as Texture;
        if (net_menu_mat.mainTexture == null)
            net_menu_mat.mainTexture = Resources.Load("Atlas/" + GameController._instance.resolutionAppend + "/" + net_menu_mat.name) as Texture;
        if (net_player_mat.mainTexture == null)
            net_player_mat.mainTexture = Resources.Load("Atlas/" + GameController._instance.resolutionAppend + "/" + net_player_mat.name) as Texture;
        label_playerName = transform.Find("Label_Player_Name").GetComponent<SpriteText>();
        label_win = transform.Find("Label_Player_Win").GetComponent<SpriteText>();
        label_lose = transform.Find("Label_Player_Lose").GetComponent<SpriteText>();
        label_win_rate = transform.Find("Label_Player_Rate").GetComponent<SpriteText>();
        label_credits = transform.Find("Label_Player_Credits").GetComponent<SpriteText>();
        label_level = transform.Find("Label_Player_Level").GetComponent<SpriteText>();
        label_list_name = transform.Find("Label_List_Name").GetComponent<SpriteText>();
        label_list_level = transform.Find("Label_List_Level").GetComponent<SpriteText>();
        label_list_country = transform.Find("Label_List_Country").GetComponent<SpriteText>();
        label_list_credit = transform.Find("Label_List_Credit").GetComponent<SpriteText>();
        label_refresh = transform.Find("Btn/Btn_Refresh/Label_Refresh").GetComponent<SpriteText>();
        label_cancel = transform.Find("Btn/Btn_Cancel/Label_Cancel").GetComponent<SpriteText>();
        _scrollList = transform.Find("PlayerList").GetComponent<UIScrollList>();
        // Both buttons send their callbacks to this component.
        label_refresh.transform.parent.GetComponent<UIButton>().scriptWithMethodToInvoke=this;
        label_cancel.transform.parent.GetComponent<UIButton>().scriptWithMethodToInvoke = this;
	}

    void Start()
    {

        // Only the 1x class rescales the scroll list's viewable area and the slider knob by
        // gameResolution. The other classes only resize the background sprite.
        if (GameController._instance.deviceGen == GameController.DeviceGen._1x)
        {
            Util.ResetUI(transform);
            _scrollList.viewableArea *= GameController._instance.gameResolution;
            _scrollList.SetViewableAreaPixelDimensions(Camera.main, (int)_scrollList.viewableArea.x, (int)_scrollList.viewableArea.y);
            UISlider slider = transform.Find("Slider").GetComponent<UISlider>();
            slider.stopKnobFromEdge *= GameController._instance.gameResolution;
            slider.knobSize *= GameController._instance.gameResolution;
            transform.Find("BG").GetComponent<SimpleSprite>().SetUVs(new Rect(0, 1, 1, 1));
        }
        else if (GameController._instance.deviceGen == GameController.DeviceGen._kindle)
        {
            SimpleSprite bg = transform.Find("BG").GetComponent<SimpleSprite>();
            bg.SetSize(1024,687);
            bg.SetPixelDimensions(1024, 512);
            bg.SetUVs(new Rect(0, 1, 1, 1));
            bg.UpdateUVs();
        }
        else if (GameController._instance.deviceGen == GameController.DeviceGen._hd)
        {
            transform.Find("BG").GetComponent<SimpleSprite>().SetSize(1080, 720);
        }
        else if (GameController._instance.deviceGen == GameController.DeviceGen._2x)
        {
            transform.Find("BG").GetComponent<SimpleSprite>().SetSize(960.0f * GameController._instance.bgResolutionRatio, 640.0f * GameController._instance.bgResolutionRatio);
        }
        // The player's stat labels and the two button labels use one font, and the list header
        // labels use the other.
        TextAsset inailAsset = GameController._instance.textAssetInail;
        Material inailMat = GameController._instance.fontInailMat;
        label_playerName.SetFont(inailAsset, inailMat);
        label_win.SetFont(inailAsset, inailMat);
        label_lose.SetFont(inailAsset, inailMat);
        label_win_rate.SetFont(inailAsset, inailMat);
        label_credits.SetFont(inailAsset, inailMat);
        label_refresh.SetFont(inailAsset, inailMat);
        label_cancel.SetFont(inailAsset, inailMat);
        label_level.SetFont(inailAsset, inailMat);

        TextAsset usafAsset = GameController._instance.textAssetUsaf;
        Material usafMat = GameController._instance.fontUsafMat;
        label_list_name.SetFont(usafAsset, usafMat);
        label_list_level.SetFont(usafAsset, usafMat);
        label_list_country.SetFont(usafAsset, usafMat);
        label_list_credit.SetFont(usafAsset, usafMat);

        label_list_name.Text = GameController._instance.languageMgr.TextStrings["NAME"];
        label_list_level.Text = GameController._instance.languageMgr.TextStrings["LEVEL_FULL"];
        label_list_country.Text = GameController._instance.languageMgr.TextStrings["COUNTRY"];
        label_list_credit.Text = GameController._instance.languageMgr.TextStrings["MEDAL"];

        label_playerName.Text = Player._instance.playerName;
        label_win.Text = GameController._instance.languageMgr.TextStrings["WIN"] + ":" + MessageManager.greenColor+Player._instance.win_online;
        label_lose.Text = GameController._instance.languageMgr.TextStrings["LOSE"] + ":" + MessageManager.greenColor +Player._instance.lose_online;
        // Example: 3 wins and 1 loss give 3/4 = 0.75, shown as "75%". With no games played the
        // ratio is forced to 0, which avoids dividing by zero.
        label_win_rate.Text = GameController._instance.languageMgr.TextStrings["WIN_RATE"] + ":" + MessageManager.greenColor + string.Format("{0:0%}", Player._instance.win_online + Player._instance.lose_online == 0 ? 0 : ((float)Player._instance.win_online / (float)(Player._instance.win_online + Player._instance.lose_online)));
        label_credits.Text = GameController._instance.languageMgr.TextStrings["MEDAL"] + ":" + MessageManager.greenColor + Player._instance.medal;
        label_level.Text = GameController._instance.languageMgr.TextStrings["LEVEL"] + " " + MessageManager.greenColor + Util.GetCommanderLevel(Player._instance.exp);
        label_refresh.Text = GameController._instance.languageMgr.TextStrings["REFRESH"];
        label_cancel.Text = GameController._instance.languageMgr.TextStrings["BACK"];

        // countryId counts from 1 and animation indices start at 0, so country 1 plays animation
        // 0.
        transform.Find("Sprite_Country").GetComponent<PackedSprite>().DoAnim(Player._instance.countryId - 1);

    }

    /// <summary>
    /// Destroys the detail panel, drops the loaded textures and the static instance, then unloads
    /// assets that are no longer referenced.
    /// </summary>
    void OnDestroy()
    {
        if (playerInfoPanel != null)
        {
            Destroy(playerInfoPanel);
        }
        net_bg.mainTexture = null;
        net_menu_mat.mainTexture = null;
        net_player_mat.mainTexture = null;
        serverList = null;
        _instance = null;
        Resources.UnloadUnusedAssets();
    }

    public void DoRefresh()
    {
        // Old rows are removed before the coroutine adds new ones, so repeated refreshes don't
        // stack results.
        _scrollList.ClearList(true);
        StartCoroutine(RefreshServerList());
    }

    private void OnTapCancel()
    {
        Debug.Log("OnTapCancel");
        // Slides this screen off to x = 1600 * gameResolution and brings in BattlePanel, then
        // unregisters and destroys this screen.
        iTween.MoveTo(this.gameObject, iTween.Hash("x", 1600.0f*GameController._instance.gameResolution, "time",0.6f, "islocal",true));
        OutUIMgr._instance.PlaySwitchAudio();
        this.transform.parent.GetComponent<UIPanelManager>().BringIn("BattlePanel");
        this.transform.parent.Find("BattlePanel").GetComponent<BattleUI>().OnBringIn();
        OutUIMgr._instance.panelMgr.RemoveChild(this.gameObject);
        Destroy(this.gameObject);
    }

    private IEnumerator RefreshServerList()
    {
        // The dialog stays up until the request ends or StartCountDown hides it.
        EtceteraAndroid.showProgressDialog("Loading", GameController._instance.languageMgr.TextStrings["CONNECT"]);
        Debug.Log("START Request");
        WWW www = null;
        WWWForm form = new WWWForm();
        int level = Util.GetCommanderLevel(Player._instance.exp);
        bool ifUploadFile = true;
        // Example: at commander level 7, limitLV is floor(3.5) = 3, so any slotted unit below
        // level 3 stops the lineup upload.
        int limitLV = Mathf.FloorToInt(level / 2f);
        byte emptyCnt = 0;
        // Lineups are considered only with more than 3 army slots and more than 2 super slots.
        // Otherwise only the profile fields below are sent.
        if (Player._instance.armySlots.Length > 3 && Player._instance.superSlots.Length > 2)
        {
            string slotStr = string.Empty;
            string[] unitInfo;
            for (int i = 0; i < Player._instance.armySlots.Length; i++)
            {
                // Null or SLOT_EMPTY slots are counted in emptyCnt instead of being listed.
                if (Player._instance.armySlots[i] != null && Player._instance.armySlots[i] != BaseData.SLOT_EMPTY)
                {
                    // The first comma-separated field of the unit's ht_army record is read as its
                    // level.
                    unitInfo = ((string)Player._instance.ht_army[Player._instance.armySlots[i]]).Split(',');
                    // One unit under limitLV cancels the whole lineup upload and discards the
                    // partial string.
                    if (int.Parse(unitInfo[0]) < limitLV)
                    {
                        ifUploadFile = false;
                        slotStr = string.Empty;
                        break;
                    }
                    // Example: units "a" at level 3 and "b" at level 4 in slots 0 and 1 of a
                    // two-slot array give "a,3&b,4".
                    slotStr = slotStr + Player._instance.armySlots[i] + "," + unitInfo[0];
                    // '&' is added after every listed entry except the one at the last index.
                    if (i != Player._instance.armySlots.Length - 1)
                        slotStr += '&';
                }
                else
                    emptyCnt++;
            }
            // The army lineup is sent only if no more than one slot is empty.
            if (ifUploadFile && emptyCnt < 2)
            {
                Debug.Log("Add POST - slotArmy :" + slotStr);
                form.AddField("slotArmy", slotStr);
            }
            else
                ifUploadFile = false;

            emptyCnt = 0;
            slotStr = string.Empty;
            // Super slots are checked only when the army lineup qualified.
            if (ifUploadFile)
            {
                for (int i = 0; i < Player._instance.superSlots.Length; i++)
                {
                    if (Player._instance.superSlots[i] != null && Player._instance.superSlots[i] != BaseData.SLOT_EMPTY)
                    {
                        unitInfo = ((string)Player._instance.ht_army[Player._instance.superSlots[i]]).Split(',');
                        if (int.Parse(unitInfo[0]) < limitLV)
                        {
                            ifUploadFile = false;
                            slotStr = string.Empty;
                            break;
                        }
                        slotStr = slotStr + Player._instance.superSlots[i] + "," + unitInfo[0];
                        if (i != Player._instance.superSlots.Length - 1)
                            slotStr += '&';
                    }
                    else
                        emptyCnt++;
                }
                // Every super slot must be filled for this part to be sent.
                if (ifUploadFile && emptyCnt < 1)
                {
                    Debug.Log("Add POST - slotSuper :" + slotStr);
                    form.AddField("slotSuper", slotStr);
                }
                else
                    ifUploadFile = false;
            }
            // Win, loss and country are sent only when both the army and super parts qualified.
            if (ifUploadFile)
            {
                Debug.Log("Upload File");
                form.AddField("win", Player._instance.win_online);
                form.AddField("lose", Player._instance.lose_online);
                form.AddField("country", (int)Player._instance.countryId);
            }
        }
        form.AddField("playerName", Player._instance.playerName);
        form.AddField("credit", Player._instance.medal);
        form.AddField("level", level);
        // The Md5Sum input is the player name, level, medal count and secret key joined in that
        // order. Changing the fields or their order changes the hash.
        form.AddField("hash", Util.Md5Sum(Player._instance.playerName + level + Player._instance.medal + secret_key));
        form.AddField("deviceID", SystemInfo.deviceUniqueIdentifier);
        // Cleared here so that StartCountDown can tell whether a reply was parsed.
        serverList = null;
        www = new WWW(server_list_url, form);
        // The timeout starts before the yield so it runs while the request waits, and stops
        // once the request has ended.
        StartCoroutine("StartCountDown");
        yield return www;
        StopCoroutine("StartCountDown");

        // On error the list stays empty and serverList stays null.
        if (www.error != null)
        {
            Debug.LogError(www.error);
            EtceteraAndroid.showAlert("ERROR", GameController._instance.languageMgr.TextStrings["CONN_ERROR"], "Ok");
        }
        else
        {
            Debug.Log(www.text);
            // Expected to be an array of objects with name, level, credit, country and slot
            // fields, as read by the methods below.
            serverList = MiniJsonExtensions.arrayListFromJson(www.text);
            ParseServerList();
        }
        EtceteraAndroid.hideProgressDialog();
    }

    private void ParseServerList()
    {
        // There is nothing to build after a failed request.
        if (serverList == null)
            return;
        Debug.Log("GetServerList :" + serverList.Count);
        for (int i = 0; i < serverList.Count; i++)
        {
            Hashtable ht = (serverList[i] as Hashtable);
            // Each entry gets its own PlayerElement prefab, and its labels are refitted to the
            // current fonts below.
            GameObject item = Instantiate(Resources.Load("Prefab/GUI/Out/PlayerElement")) as GameObject;
            SpriteText[] sts = item.transform.GetComponentsInChildren<SpriteText>();
            if (GameController._instance.deviceGen == GameController.DeviceGen._1x)
            {
                Util.ResetUI(item.transform);
            }
            foreach (SpriteText st in sts)
            {
                // Picks the font by checking whether the sixth character of the label's prefab
                // font name is 'I'.
                if (st.font.name[5] == 'I')
                {
                    st.SetFont(GameController._instance.textAssetInail, GameController._instance.fontInailMat);
                }
                else
                {
                    st.SetFont(GameController._instance.textAssetUsaf, GameController._instance.fontUsafMat);
                }
            }

            item.transform.Find("Item/Label_Name").GetComponent<SpriteText>().Text = ht["name"] as string;
            item.transform.Find("Item/Label_Level").GetComponent<SpriteText>().Text = "Lv" + ht["level"];
            item.transform.Find("Item/Label_Credit").GetComponent<SpriteText>().Text = ht["credit"] as string;
            // As in Start, the 1-based country id is shifted down by one to pick the flag
            // animation.
            item.transform.Find("Item/Sprite_Country").GetComponent<PackedSprite>().DoAnim(int.Parse(ht["country"] as string) - 1);
            item.GetComponentInChildren<UIListItem>().AddInputDelegate(new EZInputDelegate(OnElementTapDelegate));
            // The row's name holds its index in serverList. OnElementTapDelegate reads it back
            // through the tapped object's parent.
            item.name = i.ToString();
            _scrollList.AddItem(item);
        }
        _scrollList.RepositionItems();
        // Releases the prefab loaded once per row above.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// After 10 seconds with the request still pending it alerts. StopAllCoroutines also stops
    /// that RefreshServerList, so a later response is dropped.
    /// </summary>
    private IEnumerator StartCountDown()
    {
        yield return new WaitForSeconds(REFRESH_COUNT_DOWN);
        if (serverList == null)
        {
            EtceteraAndroid.hideProgressDialog();
            EtceteraAndroid.showAlert(GameController._instance.languageMgr.TextStrings["CONN_ERROR"], GameController._instance.languageMgr.TextStrings["CHECK_WIFI"], "Ok");
        }
        // Stops this screen's coroutines whether or not a reply arrived.
        StopAllCoroutines();
    }

    void OnElementTapDelegate(ref POINTER_INFO ptr)
    {
        // Only taps open the detail panel. Other pointer events on a row are ignored.
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            PopPlayerDetail(int.Parse((ptr.targetObj.transform.parent.gameObject).name));
        }
    }

    public void PopPlayerDetail(int index)
    {
        // index comes from the row name set in ParseServerList.
        Hashtable ht = (serverList[index] as Hashtable);
        // An entry whose slot_skill has no comma is given locally generated skill cards. The
        // stored Hashtable is changed, so the later attack uses the same cards.
        if (((string)ht["slot_skill"]).IndexOf(',') == -1)
        {
            ht["slot_skill"] = TeamB.genSkillCardInOnline();
        }

        // All of this screen's buttons are disabled while the panel is open, and
        // OnTapCancelInPlayerInfoUI enables them again.
        UIButton[] uibtns = this.GetComponentsInChildren<UIButton>();
        foreach(UIButton uibtn in uibtns) 
        {
            uibtn.controlIsEnabled = false;
        }

        if (playerInfoPanel == null)
        {
            // Built once and parented to the scene root. It starts above the view at y 800 and at
            // z 25, with both buttons routed to this component.
            playerInfoPanel = Instantiate(Resources.Load("Prefab/GUI/Out/PlayerInfo")) as GameObject;
            playerInfoPanel.transform.parent = this.transform.root;
            playerInfoPanel.transform.localPosition = Vector3.forward * 25 + Vector3.up * 800;
            UIButton btn = playerInfoPanel.transform.Find("Btn_Cancel").GetComponent<UIButton>();
            btn.scriptWithMethodToInvoke = this;
            btn.methodToInvoke = "OnTapCancelInPlayerInfoUI";
            btn = playerInfoPanel.transform.Find("Btn_Attack").GetComponent<UIButton>();
            btn.scriptWithMethodToInvoke = this;
            btn.methodToInvoke = "OnTapAttackInPlayerInfoUI";
            if (GameController._instance.deviceGen == GameController.DeviceGen._1x)
            {
                Util.ResetUI(playerInfoPanel.transform);
            }
            else if (GameController._instance.deviceGen == GameController.DeviceGen._hd)
            {
                playerInfoPanel.transform.Find("Mask").GetComponent<SimpleSprite>().SetSize(1024,768);
            }
            else if (GameController._instance.deviceGen == GameController.DeviceGen._kindle)
            {
                playerInfoPanel.transform.Find("Mask").GetComponent<SimpleSprite>().SetSize(1024, 600);
            }
        }
        // The same panel is refilled for each opened entry.
        playerInfoPanel.GetComponent<PlayerInfoUI>().Init(ht);
        // Slides the panel down into view at y = 10 * gameResolution.
        iTween.MoveTo(playerInfoPanel, iTween.Hash("y", 10.0f*GameController._instance.gameResolution, "time", 0.5f, "islocal", true));
        // Stored for OnTapAttackInPlayerInfoUI, which reads the entry again by this index.
        select_index = index;
    }

    private void OnTapCancelInPlayerInfoUI()
    {
        // Slides the panel out to y -800 and calls OnCancel on the panel when the move finishes.
        iTween.MoveTo(playerInfoPanel, iTween.Hash("y", -800, "time", 0.5f, "islocal", true,"oncompletetarget",playerInfoPanel,"oncomplete","OnCancel"));
        // Reparents the panel to this screen's parent, away from the root.
        playerInfoPanel.transform.parent = this.transform.parent;

        UIButton[] uibtns = this.GetComponentsInChildren<UIButton>();
        foreach (UIButton uibtn in uibtns)
        {
            uibtn.controlIsEnabled = true;
        }
    }

    private void OnTapAttackInPlayerInfoUI()
    {
        // Closes the panel and re-enables buttons first, then leaves for DeployPanel.
        OnTapCancelInPlayerInfoUI();
        iTween.MoveTo(this.gameObject, iTween.Hash("x", 1600.0f*GameController._instance.gameResolution, "time", 0.6f, "islocal", true));
        this.transform.parent.GetComponent<UIPanelManager>().BringIn("DeployPanel");
        this.transform.parent.Find("DeployPanel").GetComponent<DeployUI>().OnBringIn();
        Hashtable ht = (serverList[select_index] as Hashtable);
        // Level and country are parsed from strings, so those fields must hold numeric text.
        TeamB.InitRobotInfo(int.Parse((string)ht["level"]), (string)ht["slot_army"], (string)ht["slot_super"], (string)ht["slot_skill"], int.Parse((string)ht["country"]));
    }

}
