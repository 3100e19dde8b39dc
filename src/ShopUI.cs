/*
 * Runs the shop screen: it slides an army tab and an items tab in and out of a shared box, and
 * shows a modal warning popup on top of them. GetIn opens the shop, GoBack closes it, and the
 * tween that GoBack starts calls BringInMainPanel when it finishes. curPanel records which tab is
 * showing. PopWarnInfo and CloseWarnInfo read curPanel to choose which buttons to disable and then
 * re-enable, so it must not change while the popup is open. Background atlas textures are loaded
 * only when their material is empty, and are cleared again on exit or destroy.
 */
using UnityEngine;
using System.Collections;




public class ShopUI : MonoBehaviour
{
	
	/// <summary>
	/// These two atlas materials are filled in Awake and stay loaded until OnDestroy; the two
	/// background materials below are loaded on each GetIn and cleared in BringInMainPanel.
	/// </summary>
	public Material shopUIMat;
	public Material shopUIBGMat;
	public Material shop_bg_mat;
	public Material shop_box_bg_mat;
	
	
	
	/// <summary>
	/// 0 means the army tab is showing and 1 means the items tab; BringInArmy and BringInItems
	/// return early when asked for the tab already shown.
	/// </summary>
	public int curPanel = 0;
	public Transform selectSpriteTrans;
	
	
	private Transform armyInfo;
	private Transform armyTable;
	private Transform itemsInfo;
	private Transform itemsTable;
	
	private Transform boxBg;
	
	private Transform btnArmyTrans;
	private Transform btnItemsTrans;
	
	public SpriteText label_info;
	
	
	/// <summary>
	/// Created from a prefab on the first PopWarnInfo, then hidden and shown again on later calls
	/// rather than rebuilt.
	/// </summary>
	public Transform warnInfo;
	
	
	private GameObject iap_panel;
	
	public static ShopUI instance ;
	
	void Awake()
	{
		// A different earlier instance component is destroyed, so the static reference always ends
		// up on the newest shop.
		if(null == instance || instance != this)
		{
			Destroy(instance);
		}
		instance = this ;
		
		// A texture is loaded only when the material has none, from a path built from the
		// resolution folder and the material's own name.
		if(null == shopUIMat.mainTexture)
		{
			shopUIMat.mainTexture = Resources.Load("Atlas/"+GameController._instance.resolutionAppend+"/"+shopUIMat.name) as Texture ;	
		}
		if(null == shopUIBGMat.mainTexture)
		{
			shopUIBGMat.mainTexture = Resources.Load("Atlas/"+GameController._instance.resolutionAppend+"/"+shopUIBGMat.name) as Texture ;
		}
		
		
		armyInfo = transform.Find("ShopBoxBG/ArmyInfo") ;
		armyTable = transform.Find("ShopBoxBG/ArmyTable") ;
		
		itemsInfo = transform.Find("ShopBoxBG/ItemsInfo") ;
		itemsTable = transform.Find("ShopBoxBG/ItemTable") ;
		
		label_info = transform.Find("Label_Info").GetComponent<SpriteText>();
		
		btnArmyTrans = transform.Find("ShopBoxBG/BtnArmy");
		btnItemsTrans = transform.Find("ShopBoxBG/BtnItems");
		
		boxBg = transform.Find("ShopBoxBG");
		
		selectSpriteTrans = transform.Find("SelectSprite");
		
	}
	
	/// <summary>
	/// Clearing the material textures and the static instance lets the atlases be unloaded and
	/// keeps callers from reaching a destroyed shop. A shop replaced in Awake leaves both to the
	/// shop that replaced it.
	/// </summary>
	void OnDestroy()
	{
		if(instance != this) return ;
		shop_bg_mat.mainTexture = null ;
		shopUIBGMat.mainTexture = null ;
		shopUIMat.mainTexture = null ;
		shop_box_bg_mat.mainTexture = null ;
		instance = null ;
	}
	
	void Start ()
	{
		
		// Only the 1x branch rescales the UI and widens the label wrap limits by gameResolution;
		// the other device types only resize the full-screen background.
		if(GameController._instance.deviceGen == GameController.DeviceGen._1x)
		{
			Util.ResetUI(transform);
			
			label_info.maxWidth *= GameController._instance.gameResolution ;
			armyInfo.Find("Label_Name").GetComponent<SpriteText>().maxWidth *= GameController._instance.gameResolution ;
			itemsInfo.Find("Label_Name").GetComponent<SpriteText>().maxWidth *= GameController._instance.gameResolution ;
		}
		else if (GameController._instance.deviceGen == GameController.DeviceGen._kindle)
		{
			transform.Find("ShopMainBG").GetComponent<SimpleSprite>().SetSize(1024f, 687);
		}
		else if(GameController._instance.deviceGen == GameController.DeviceGen._hd)
		{
			transform.Find("ShopMainBG").GetComponent<SimpleSprite>().SetSize(1080,720);
		}
		else if (GameController._instance.deviceGen == GameController.DeviceGen._2x)
		{
			// With a ratio of 1.2 the background becomes 1152 by 768 and is moved down by 320 ×
			// 0.2 / 2 = 32, so the taller sprite stays aligned.
			transform.Find("ShopMainBG").GetComponent<SimpleSprite>().SetSize(960f * GameController._instance.bgResolutionRatio, 640f * GameController._instance.bgResolutionRatio);
			transform.Find("ShopMainBG").Translate(-Vector3.up * 320f * (GameController._instance.bgResolutionRatio-1f)/2f);
		}
		
		transform.Find("ShopMainBG").GetComponent<SimpleSprite>().SetUVs(new Rect(0f,1f,1f,1f));
		transform.Find("ShopMainBG").GetComponent<SimpleSprite>().UpdateUVs();
		
		SpriteText[] spriteTextArr = transform.GetComponentsInChildren<SpriteText>();
		foreach(SpriteText sp in spriteTextArr)
		{
			// The sixth character of each font asset's name picks the font type, 'I' for Inail and
			// anything else for Usaf, so every font name needs at least six characters.
			if(sp.font.name[5] == 'I')
				Util.ConfigTextWithFinalSize(sp,FontType.Inail);
			else
				Util.ConfigTextWithFinalSize(sp,FontType.Usaf);
		}
		
		boxBg.Find("Btn_Back/Label_Back").GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["BACK"];
		boxBg.Find("BtnArmy/Label_Army").GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["ARMY"] ;
		boxBg.Find("BtnItems/Label_Items").GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["SKILL"] ;
		
		// Both tabs and the box start far off screen (x ±1000 and y −1000), and GetIn or the tab
		// switches bring them into view.
		armyInfo.localPosition = new Vector3(-1000, -4 * GameController._instance.gameResolution, -50);
		armyTable.localPosition = new Vector3(1000, 18 * GameController._instance.gameResolution, -50);
		
		itemsInfo.localPosition = new Vector3(-1000, -4 * GameController._instance.gameResolution, -50);
		itemsTable.localPosition = new Vector3(1000, -4 * GameController._instance.gameResolution, -50);
		
		boxBg.localPosition = new Vector3(0, -1000, 100);
		
	}
	
	public void GetIn()
	{
		
		// The background atlases are loaded again here because BringInMainPanel clears them each
		// time the shop closes.
		if(null == shop_bg_mat.mainTexture)
		{
			shop_bg_mat.mainTexture = Resources.Load("Atlas/"+GameController._instance.resolutionAppend+"/"+shop_bg_mat.name) as Texture ;
		}
		if(null == shop_box_bg_mat.mainTexture)
		{
			shop_box_bg_mat.mainTexture = Resources.Load("Atlas/"+GameController._instance.resolutionAppend+"/"+shop_box_bg_mat.name) as Texture ;
		}
		
		// Both button tables are built on every entry, because GoBack destroys their buttons.
		armyTable.GetComponent<ArmyBtnsControl>().InitBtns();
		itemsTable.GetComponent<ItemsBtnsControl>().InitBtns();
		
		armyInfo.GetComponent<ArmyInfoControl>().InitInfo();
		
		iTween.FadeTo(transform.Find("ShopMainBG").gameObject,1f,0.5f);
		
		curPanel = 0;
		// Offsets are multiplied by gameResolution; with a value of 2, the army info sits at
		// (−660, −8) and the table at (196, 36).
		armyInfo.localPosition = new Vector3(-330 * GameController._instance.gameResolution, -4 * GameController._instance.gameResolution, -50);
		armyTable.localPosition = new Vector3(98 * GameController._instance.gameResolution, 18 * GameController._instance.gameResolution, -50);
		
		itemsInfo.localPosition = new Vector3(-1000, -4 * GameController._instance.gameResolution, -50);
		itemsTable.localPosition = new Vector3(1000, -4 * GameController._instance.gameResolution, -50);
		
		// The box rises from y −1000 to 0 over 0.6 s, while the background fades in over 0.5 s.
		iTween.MoveTo(boxBg.gameObject , iTween.Hash("position", new Vector3(0, 0, 100), "islocal", true, "time", 0.6f));
		
		// The army radio button is set to match curPanel = 0, so the tab highlight fits the panel
		// that is shown.
		btnArmyTrans.GetComponent<UIRadioBtn>().Value = true ;
		
		ArmyBtnsControl.instance.RefreshSelect() ;
		
		StartCoroutine(ShowLabelInfo());
		
		FlurryManager.ReportIntoStore() ;
		GameController._instance.HideBanner(true);
	}
	
	public void GoBack()
	{
		label_info.Text = string.Empty ;
		// Once the box has slid out, the tween calls BringInMainPanel on this object. The
		// background fade starts 0.5 s in and ends at 0.7 s.
		iTween.MoveTo(boxBg.gameObject , iTween.Hash("position", new Vector3(0, -1000, 100), "islocal", true, "time", 0.6f, "oncomplete", "BringInMainPanel","oncompletetarget",gameObject));
		iTween.FadeTo(transform.Find("ShopMainBG").gameObject, iTween.Hash(
			"alpha",0f,"delay",0.5f, "time", 0.2f ));
		
		// The selection sprite is moved to the shop root before the buttons are destroyed, so it
		// is not destroyed with a button it may be attached to. It is then pushed to z 1000, out
		// of sight.
		selectSpriteTrans.parent = transform ;
		selectSpriteTrans.localPosition = Vector3.forward * 1000 ;
		
		UIButton[] uibtnArmyArr =armyTable.GetComponentsInChildren<UIButton>();
		foreach(UIButton btn in uibtnArmyArr)
		{
			Destroy(btn.gameObject);
		}
		
		UIButton[] uibtnItemArr =itemsTable.GetComponentsInChildren<UIButton>();
		foreach(UIButton btn in uibtnItemArr)
		{
			Destroy(btn.gameObject);
		}
		
		Player._instance.Save();
	}
	
	/// <summary>
	/// Both info panels are updated, whichever tab is showing, so a hidden tab never shows an old
	/// gold value.
	/// </summary>
	public void RefreshGold()
	{
		armyInfo.GetComponent<ArmyInfoControl>().RefreshGold();
		itemsInfo.GetComponent<ItemsInfoControl>().RefreshGold();
	}
	
	public void BringInMainPanel()
	{
		UIPanelManager uiPanelMgr = transform.parent.GetComponent<UIPanelManager>();
		// The entry before last in the breadcrumbs is the panel that opened the shop, so the list
		// needs at least two entries. Any panel other than MainPanel is treated as the battle
		// panel.
		UIPanelBase bread = uiPanelMgr.breadcrumbs[uiPanelMgr.breadcrumbs.Count-2];
		if(null != bread && bread.name == "MainPanel")
		{
			uiPanelMgr.MoveBack();
			transform.parent.Find("MainPanel").GetComponent<MainUI>().OnBringIn();
			OutUIMgr._instance.PlaySwitchAudio();
		}
		else
		{
			uiPanelMgr.MoveBack();
			transform.parent.Find("BattlePanel").GetComponent<BattleUI>().OnBringIn();
		}
		
		
		shop_bg_mat.mainTexture = null ;
		shop_box_bg_mat.mainTexture = null ;
		
		// The background textures were cleared just before this call, so unloading unused assets
		// lets those atlases be freed while the shop is closed.
		Resources.UnloadUnusedAssets();
	}
	
	
	
	public void BringInArmy()
	{
		if(curPanel == 0)
			return ;
		
		curPanel = 0 ;
		// Stopping the other tab's tweens first keeps a slide that is still running from pulling
		// that tab back on screen after it has been parked off screen.
		iTween.Stop(itemsInfo.gameObject);
		iTween.Stop(itemsTable.gameObject);
		itemsInfo.localPosition = new Vector3(-1000, -4 * GameController._instance.gameResolution, -50);
		itemsTable.localPosition = new Vector3(1000, -4 * GameController._instance.gameResolution, -50);
		
		label_info.Text = string.Empty ;
		ArmyBtnsControl.instance.RefreshSelect();
		
		// The army table moves to y 18·gameResolution, while the items table in BringInItems moves
		// to y 0. Each must match the position GetIn uses for its tab.
		iTween.MoveTo(armyInfo.gameObject , iTween.Hash("position", new Vector3(-330 * GameController._instance.gameResolution, -4 * GameController._instance.gameResolution, -50), "islocal", true, "time", 0.6f));
		iTween.MoveTo(armyTable.gameObject , iTween.Hash("position", new Vector3(98 * GameController._instance.gameResolution, 18 * GameController._instance.gameResolution, -50), "islocal", true, "time", 0.6f));
		
		armyInfo.GetComponent<ArmyInfoControl>().InitInfo();
		
		
	}
	
	public void BringInItems()
	{
		if(curPanel == 1)
			return ;
		
		curPanel = 1 ;
		
		iTween.Stop(armyInfo.gameObject);
		iTween.Stop(armyTable.gameObject);
		armyInfo.localPosition = new Vector3(-1000, -4 * GameController._instance.gameResolution, -50);
		armyTable.localPosition = new Vector3(1000, 18 * GameController._instance.gameResolution, -50);
		
		label_info.Text = string.Empty ;
		ItemsBtnsControl.instance.RefreshSelect();
		
		iTween.MoveTo(itemsInfo.gameObject , iTween.Hash("position", new Vector3(-330 * GameController._instance.gameResolution, -4 * GameController._instance.gameResolution, -50), "islocal", true, "time", 0.6f));
		iTween.MoveTo(itemsTable.gameObject , iTween.Hash("position", new Vector3(98 * GameController._instance.gameResolution, 0, -50), "islocal", true, "time", 0.6f));
		
		itemsInfo.GetComponent<ItemsInfoControl>().InitInfo();
		FlurryManager.ReportIntoSkill() ;
	}
	
	
	/// <summary>
	/// The first button's text, method and target always go to one button. When text_btn2 is null
	/// only the Get button is shown, centered, with the first action. Otherwise Cancel takes the
	/// first action and Get takes the second.
	/// </summary>
	public void PopWarnInfo(string info, string text_btn1, string method_btn1, MonoBehaviour script1, string text_btn2, string method_btn2, MonoBehaviour script2)
	{
		// Every button under the popup is disabled, including the tab and back buttons, so
		// curPanel cannot change before CloseWarnInfo re-enables the same set.
		bool _isEnabled = false ;
		if(curPanel == 0)
		{
			
			foreach(UIButton uibtn in transform.Find("ShopBoxBG/ArmyTable").GetComponentsInChildren<UIButton>())
			{
				uibtn.controlIsEnabled = _isEnabled ;
			}
			
			transform.Find("ShopBoxBG/ArmyInfo/GetMoreBtn").GetComponent<UIButton>().controlIsEnabled = _isEnabled ;
			transform.Find("ShopBoxBG/ArmyInfo/UpgradeBtn").GetComponent<UIButton>().controlIsEnabled = _isEnabled ;
		}
		else
		{
			foreach(UIButton uibtn in transform.Find("ShopBoxBG/ItemTable").GetComponentsInChildren<UIButton>())
			{
				uibtn.controlIsEnabled = _isEnabled ;
			}
			
			transform.Find("ShopBoxBG/ItemsInfo/GetMoreBtn").GetComponent<UIButton>().controlIsEnabled = _isEnabled ;
			transform.Find("ShopBoxBG/ItemsInfo/BuyBtn").GetComponent<UIButton>().controlIsEnabled = _isEnabled ;
		}
		
		transform.Find("ShopBoxBG/BtnArmy").GetComponent<UIRadioBtn>().controlIsEnabled = _isEnabled ;
		transform.Find("ShopBoxBG/BtnItems").GetComponent<UIRadioBtn>().controlIsEnabled = _isEnabled ;
		
		transform.Find("ShopBoxBG/Btn_Back").GetComponent<UIButton>().controlIsEnabled = _isEnabled ;
		
		if(null == warnInfo)
		{
			warnInfo = (Instantiate(Resources.Load("Prefab/GUI/Out/InfoPanel")) as GameObject).transform;
			warnInfo.transform.parent = transform ;
		
			
			SpriteText[] spriteTextArr = warnInfo.GetComponentsInChildren<SpriteText>();
			foreach(SpriteText sp in spriteTextArr)
			{
				if(sp.font.name[5] == 'I')
					sp.SetFont(GameController._instance.textAssetInail,GameController._instance.fontInailMat);
				else
					sp.SetFont(GameController._instance.textAssetUsaf,GameController._instance.fontUsafMat);
			}
			
			if(GameController._instance.deviceGen == GameController.DeviceGen._1x)
			{
				Util.ResetUI(warnInfo.transform);
				
				warnInfo.Find("Label_Text").GetComponent<SpriteText>().maxWidth *= GameController._instance.gameResolution ;
			}
		}
		else
			warnInfo.gameObject.SetActiveRecursively(true);
		
		if(null == text_btn2)
		{
			warnInfo.Find("Btn_Cancel").gameObject.SetActiveRecursively(false);
			Util.Center(warnInfo.Find("Btn_Get"));
			
			warnInfo.Find("Btn_Get").GetComponentInChildren<SpriteText>().Text = text_btn1 ;
			warnInfo.Find("Btn_Get").GetComponent<UIButton>().methodToInvoke = method_btn1;
			warnInfo.Find("Btn_Get").GetComponent<UIButton>().scriptWithMethodToInvoke = script1;
		}
		else
		{
			warnInfo.Find("Btn_Cancel").gameObject.SetActiveRecursively(true);
			Vector3 temp = warnInfo.Find("Btn_Cancel").localPosition ;
			
			
			// Get is placed at Cancel's mirrored x, so a Cancel at x −80 puts Get at x 80 with the
			// same y and z.
			temp.x = -temp.x;
			warnInfo.Find("Btn_Get").localPosition = temp;
			
			
			
			warnInfo.Find("Btn_Cancel").GetComponentInChildren<SpriteText>().Text = text_btn1 ;
			warnInfo.Find("Btn_Cancel").GetComponent<UIButton>().methodToInvoke = method_btn1;
			warnInfo.Find("Btn_Cancel").GetComponent<UIButton>().scriptWithMethodToInvoke = script1;
			
			warnInfo.Find("Btn_Get").GetComponentInChildren<SpriteText>().Text = text_btn2 ;
			warnInfo.Find("Btn_Get").GetComponent<UIButton>().methodToInvoke = method_btn2;
			warnInfo.Find("Btn_Get").GetComponent<UIButton>().scriptWithMethodToInvoke = script2;
		}
		
		warnInfo.Find("Label_Text").GetComponent<SpriteText>().Text = info ;
		
		// The popup starts at scale zero and grows to full size over 0.5 s. The mask placed at z
		// 20 lies between the popup (z 10) and the shop box (z 100).
		warnInfo.localScale = new Vector3(0, 0, 0);
		warnInfo.localPosition = new Vector3(0,40 * GameController._instance.gameResolution,10);
		
		GameObject mask = GameController._instance.GetMask();
		mask.transform.parent = transform ;
		mask.transform.localPosition = new Vector3(0,0,20);
		
		iTween.ScaleTo(warnInfo.gameObject, iTween.Hash("scale",Vector3.one, "time", 0.5f));
	}
	
	/// <summary>
	/// The warning is closed before the in-app purchase panel opens, so the shop buttons and mask
	/// are restored first. That panel opens only if OutUIMgr exists.
	/// </summary>
	public void GetMore()
	{
		CloseWarnInfo();
		if(null != OutUIMgr._instance) 
		{
			OutUIMgr._instance.PopIAP();
		}
	}
	
	public void CloseWarnInfo()
	{
		bool _isEnabled = true;
		if(curPanel == 0)
		{
			
			foreach(UIButton uibtn in transform.Find("ShopBoxBG/ArmyTable").GetComponentsInChildren<UIButton>())
			{
				uibtn.controlIsEnabled = _isEnabled ;
			}
			
			transform.Find("ShopBoxBG/ArmyInfo/GetMoreBtn").GetComponent<UIButton>().controlIsEnabled = _isEnabled ;
			transform.Find("ShopBoxBG/ArmyInfo/UpgradeBtn").GetComponent<UIButton>().controlIsEnabled = _isEnabled ;
		}
		else
		{
			foreach(UIButton uibtn in transform.Find("ShopBoxBG/ItemTable").GetComponentsInChildren<UIButton>())
			{
				uibtn.controlIsEnabled = _isEnabled ;
			}
			
			transform.Find("ShopBoxBG/ItemsInfo/GetMoreBtn").GetComponent<UIButton>().controlIsEnabled = _isEnabled ;
			transform.Find("ShopBoxBG/ItemsInfo/BuyBtn").GetComponent<UIButton>().controlIsEnabled = _isEnabled ;
		}
		
		transform.Find("ShopBoxBG/BtnArmy").GetComponent<UIRadioBtn>().controlIsEnabled = _isEnabled ;
		transform.Find("ShopBoxBG/BtnItems").GetComponent<UIRadioBtn>().controlIsEnabled = _isEnabled ;
		
		transform.Find("ShopBoxBG/Btn_Back").GetComponent<UIButton>().controlIsEnabled = _isEnabled ;
		
		GameController._instance.ReleaseMask();
		
		// The popup shrinks over 0.2 s and is deactivated only when the tween calls
		// DisableWarnInfo, so it stays visible while shrinking.
		iTween.ScaleTo(warnInfo.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.2f, "oncomplete", "DisableWarnInfo", "oncompletetarget", gameObject));
	}
	
	private void DisableWarnInfo ()
	{
		warnInfo.gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// The info label is hidden for the first 0.5 s after entry, about as long as the background
	/// fade-in in GetIn.
	/// </summary>
	IEnumerator ShowLabelInfo()
	{
		label_info.gameObject.SetActiveRecursively(false);
		yield return new WaitForSeconds(0.5f);
		label_info.gameObject.SetActiveRecursively(true);
	}
}
