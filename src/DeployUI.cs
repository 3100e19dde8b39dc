using UnityEngine;
using System.Collections;
using System.Linq;

public class DeployUI : MonoBehaviour {

	public static DeployUI _instance;
	public Material DeployUIMat;
	public Material DeployBGMat;
	public Material CardUIMat;
	
	SpriteText title_left;
	SpriteText title_right;
	public SpriteText label_army_left;
	public SpriteText label_army_right;
	public SpriteText label_super_left;
	SpriteText label_super_right;
	public SpriteText label_skill_left;
	SpriteText label_skill_right;
	SpriteText label_player_name;
	SpriteText label_player_gold;
	
	SpriteText label_name_up;
	SpriteText label_lv_up;
	SpriteText label_price_up;
	SpriteText label_attr1_up;
	SpriteText label_attr2_up;
	SpriteText label_attr3_up;

	SpriteText label_btn_back;
	SpriteText label_btn_launch;

	SimpleSprite sprite_bg;

	byte slotId;
	GameObject infoPanelObj;

	void Awake(){
		if(_instance==null){
			_instance = this;
		}
		if(DeployUIMat.mainTexture == null){
			DeployUIMat.mainTexture = Resources.Load("Atlas/"+GameController._instance.resolutionAppend+"/"+DeployUIMat.name)as Texture;
		}
		if(CardUIMat.mainTexture == null){
			CardUIMat.mainTexture = Resources.Load("Atlas/"+GameController._instance.resolutionAppend+"/"+CardUIMat.name)as Texture;
		}
		if(DeployBGMat.mainTexture == null){
			DeployBGMat.mainTexture = Resources.Load("Atlas/"+GameController._instance.resolutionAppend+"/"+DeployBGMat.name)as Texture;
		}

		Transform t_left = transform.Find("Zone_Left");
		Transform t_right = transform.Find("Zone_Right");
		Transform t_up = transform.Find("Zone_Up");

		label_army_left = t_left.Find("Label_Army").GetComponent<SpriteText>();
		label_super_left = t_left.Find("Label_Super").GetComponent<SpriteText>();
		label_skill_left = t_left.Find("Label_Skill").GetComponent<SpriteText>();
		label_army_right = t_right.Find("Label_Army").GetComponent<SpriteText>();
		label_super_right = t_right.Find("Label_Super").GetComponent<SpriteText>();
		label_skill_right = t_right.Find("Label_Skill").GetComponent<SpriteText>();

		title_left = t_left.Find("Label_Left").GetComponent<SpriteText>();
		title_right = t_right.Find("Label_Right").GetComponent<SpriteText>();

		label_name_up = t_up.Find("Label_Name").GetComponent<SpriteText>();
		label_lv_up = t_up.Find("Label_LV").GetComponent<SpriteText>();
		label_price_up = t_up.Find("Label_Price").GetComponent<SpriteText>();
		label_attr1_up = t_up.Find("Label_Attr1").GetComponent<SpriteText>();
		label_attr2_up = t_up.Find("Label_Attr2").GetComponent<SpriteText>();
		label_attr3_up = t_up.Find("Label_Attr3").GetComponent<SpriteText>();

		label_btn_back = transform.Find("Btn/Btn_Back/Label_Back").GetComponent<SpriteText>();
		label_btn_launch = transform.Find("Btn/Btn_Launch/Label_Launch").GetComponent<SpriteText>();

		label_player_name = t_left.Find("Label_Name").GetComponent<SpriteText>();
		label_player_gold = t_left.Find("Label_Gold").GetComponent<SpriteText>();

		sprite_bg = transform.Find("BG").GetComponent<SimpleSprite>();

		SpriteText[] allLabels = transform.GetComponentsInChildren<SpriteText>();
		foreach(SpriteText l in allLabels){
			if(l.font.name[5]=='I'){
				Util.ConfigTextWithSourceSize(l, FontType.Inail);
			}else{
				Util.ConfigTextWithSourceSize(l, FontType.Usaf);
			}
		}
		if(GameController._instance.languageMgr.GetLanguage() == LanguageType.ru){
			label_price_up.SetCharacterSize(label_price_up.characterSize*0.8f);
			label_price_up.CharacterSpacing *= 0.9f;
			label_name_up.SetCharacterSize(26);
		}

		if(GameController._instance.deviceGen == GameController.DeviceGen._1x){
			Util.ResetUI(transform);
			BoxCollider[] cs = t_left.GetComponentsInChildren<BoxCollider>();
			for(int i=0; i<cs.Length; i++){
				cs[i].size*=GameController._instance.gameResolution;
			}
		}else if(GameController._instance.deviceGen == GameController.DeviceGen._kindle){
			transform.Find("BG").GetComponent<SimpleSprite>().SetSize(1024, 687);
			t_left.Translate(-10*Vector3.up);
			t_right.Translate(-10*Vector3.up);
		}else if(GameController._instance.deviceGen == GameController.DeviceGen._hd){
			transform.Find("BG").GetComponent<SimpleSprite>().SetSize(1080, 720);
		}else if(GameController._instance.deviceGen == GameController.DeviceGen._2x){
			transform.Find("BG").GetComponent<SimpleSprite>().SetSize(960*GameController._instance.bgResolutionRatio, 640*GameController._instance.bgResolutionRatio);
		}
		iTween.FadeFrom(sprite_bg.gameObject, 0f, 0f);
	}

	void Start () {
		title_left.Text = GameController._instance.languageMgr.TextStrings["DEPLOY_TITLE_LEFT"];
		title_right.Text = GameController._instance.languageMgr.TextStrings["DEPLOY_TITLE_RIGHT"];
		string armyStr = GameController._instance.languageMgr.TextStrings["ARMY"]+":";
		string superStr = GameController._instance.languageMgr.TextStrings["SUPER"];
		string skillStr = GameController._instance.languageMgr.TextStrings["SKILL"]+":";
		if(GameController._instance.deviceGen == GameController.DeviceGen._1x){
			armyStr = armyStr.ToUpper();
			superStr = superStr.ToUpper();
			skillStr = skillStr.ToUpper();
		}
		label_army_right.Text = label_army_left.Text = armyStr;
		label_super_right.Text = label_super_left.Text = superStr;
		label_skill_right.Text = label_skill_left.Text = skillStr;

		label_lv_up.Text = GameController._instance.languageMgr.TextStrings["LEVEL"];
		label_price_up.Text = GameController._instance.languageMgr.TextStrings["CREDIT"];
		label_btn_back.Text = GameController._instance.languageMgr.TextStrings["BACK"];
		label_btn_launch.Text = GameController._instance.languageMgr.TextStrings["LAUNCH"];
	}
	
	void OnDestroy(){
#if !UNITY_EDITOR
		DeployUIMat.mainTexture = null;
		CardUIMat.mainTexture = null;
		DeployBGMat.mainTexture = null;
#endif
		_instance = null;
	}

	public void OnBringIn(){
		label_player_name.Text = Player._instance.playerName + "  " + GameController._instance.languageMgr.TextStrings["LV"]+MessageManager.greenColor+Util.GetCommanderLevel(Player._instance.exp);
		label_player_gold.Text = GameController._instance.languageMgr.TextStrings["GOLD"] + ":RGBA(1,0.894,0,1)" + Player._instance.GetFormatGold();
		ClearSlot();
		Refresh_Country_Army_List();
		Refresh_Super_List();
		Refresh_Skill_List();
		iTween.FadeTo(transform.Find("BG").gameObject, 1f, 0.5f);
		iTween.MoveTo(transform.Find("Zone_Left").gameObject, iTween.Hash("x", -145f*GameController._instance.gameResolution*2, "time", 1f, "delay", 0.5f));
		iTween.MoveTo(transform.Find("Zone_Right").gameObject, iTween.Hash("x", 175*0.5*GameController._instance.gameResolution*2, "time", 1f, "delay", 0.5f));
		iTween.MoveTo(transform.Find("Btn").gameObject, iTween.Hash("y", -137.5f*GameController._instance.gameResolution*2, "time", 1f, "delay", 0.5f));
		if(Player._instance.ifFirst){
			label_btn_back.transform.parent.GetComponent<UIButton>().controlIsEnabled = false;
			Invoke("PopHelp", 1.5f);
			Player._instance.ifFirst = false;
		}
		GameController._instance.HideBanner(true);
	}
	
	public void GoBack(){
		SaveSlotAndArmy();
		OutUIMgr._instance.PlaySwitchAudio();
		if(BaseCard.boxObj!=null && BaseCard.boxObj.active)
			ObjectPoolManager.destroyPooled(BaseCard.boxObj);

		iTween.MoveTo(transform.Find("Zone_Left").gameObject, iTween.Hash("x", -360f*GameController._instance.gameResolution*2, "time", 0.6f));
		iTween.MoveTo(transform.Find("Zone_Right").gameObject, iTween.Hash("x", 450f*GameController._instance.gameResolution*2, "time", 1f));
		iTween.MoveTo(transform.Find("Zone_Up").gameObject, iTween.Hash("y", 210f*GameController._instance.gameResolution*2, "time", 1f, "oncomplete", "BringInMainPanel", "oncompletetarget", gameObject));
		iTween.MoveTo(transform.Find("Btn").gameObject, iTween.Hash("y", -210f*GameController._instance.gameResolution*2, "time", 1f));
		iTween.FadeTo(transform.Find("BG").gameObject, iTween.Hash("alpha", 0f, "delay", 0.5f, "time", 0.3f));
	}
	
	public void BringInMainPanel(){
		transform.parent.Find("BattlePanel").GetComponent<BattleUI>().OnBringIn();
		transform.parent.GetComponent<UIPanelManager>().BringIn("BattlePanel");
		Resources.UnloadUnusedAssets();
	}
	
	void Refresh_Country_Army_List(){
		string[] armySlots;

		switch(Player._instance.countryId){
		case Country.BLUFOR:
			armySlots = new string[]{"E1","E2","E3","T1","T2","T3","F2","F4","F5","C2","C3"};
			break;
		case Country.OPFOR:
			armySlots = new string[]{"E1","E2","E3","T1","T2","F1","T5","F4","F5","C2","C3"};
			break;
		case Country.INDFOR:
			armySlots = new string[]{"E1","E2","E3","T1","T3","F1","T4","F4","F5","C2","C3"};
			break;
		case Country.REDFOR:
			armySlots = new string[]{"E1","E2","E3","T1","T2","T3","F1","T6","F3","C2","C3"};
			break;
		default:
			Debug.LogError("No Country!");
			armySlots = new string[]{"E1","E2","E3","T1","T2","T3","F2","F4","F5","C2","C3"};
			break;
		}
		int i =0;
		byte x = 0, y = 0;
		string[] strs;
		Hashtable cards = new Hashtable();
		BaseCard card = null;
		for(int j=0; j<armySlots.Length; j++){
			strs = ((string)Player._instance.ht_army[armySlots[j]]).Split(',');
			i = int.Parse(strs[0]);
			if(i>0){
				GameObject go = (GameObject)Instantiate(Resources.Load("Prefab/GUI/Out/Card/"+armySlots[j]));
				go.transform.parent = label_army_right.transform;
				go.transform.localPosition = new Vector3(100+70*x, -35+y*(-70), 10);
				if(GameController._instance.deviceGen == GameController.DeviceGen._1x){
					Util.ResetUI(go.transform);
				}
				card = go.GetComponentInChildren<BaseCard>();
				card.level = i;
				cards.Add(armySlots[j], card);
				x++;
				if(x==6){
					x=0;
					y=1;
				}
			}
		}
		strs = Player._instance.armySlots;
		Transform slotParent = transform.Find("Zone_Left/Slot_Army");
		for(int k=0; k<strs.Length; k++){
			if(strs[k]!=null && strs[k]!=BaseData.SLOT_EMPTY && cards.Contains(strs[k])){
				card = (BaseCard)cards[strs[k]];
				Debug.Log(slotParent.Find((k+1).ToString()));
				card.Init(slotParent.Find((k+1).ToString()));
			}
		}
	}
	
	void Refresh_Super_List(){
		
		string[] superSlots = new string[]{"M1","M2","M3","M4","M5","M6"};
		int i;
		byte x = 0;
		Hashtable cards = new Hashtable();
		BaseCard card = null;
		for(int j=0; j<superSlots.Length; j++){
			Debug.Log(superSlots[j]+" "+Player._instance.ht_army[superSlots[j]]);
			i = int.Parse(((string)Player._instance.ht_army[superSlots[j]]).Split(',')[0]);
			if(i>0){
				GameObject go = (GameObject)Instantiate(Resources.Load("Prefab/GUI/Out/Card/"+superSlots[j]));
				go.transform.parent = label_super_right.transform;
				go.transform.localPosition = new Vector3(100+70*x, -35, 10);
				if(GameController._instance.deviceGen == GameController.DeviceGen._1x){
					Util.ResetUI(go.transform);
				}
				card = go.GetComponentInChildren<BaseCard>();
				card.level = i;
				cards.Add(superSlots[j], card);
				x++;
			}
		}
		string[] slots = Player._instance.superSlots;
		Transform slotParent = transform.Find("Zone_Left/Slot_Super");
		for(int k=0; k<slots.Length; k++){
			if(slots[k]!=null && slots[k]!=BaseData.SLOT_EMPTY && cards.Contains(slots[k])){
				card = (BaseCard)cards[slots[k]];
				Debug.Log("Insert Slot:"+slotParent.Find((k+1).ToString()));
				card.Init(slotParent.Find((k+1).ToString()));
			}
		}
	}
	
	void Refresh_Skill_List(){
		int s;
		int n = 1;
		int i=0;
		byte x = 0;
		BaseCard card;
		Hashtable cards = new Hashtable();
		string[] skillSlots = new string[]{"I1","I2","I3","I4","I5","I6","I7","I8"};
		for(int j =0; j<skillSlots.Length; j++){
			n = 1;
			for (int k=0; k<4; k++) {
				s = n;
				string str = skillSlots[j]+"_"+s;
				if(Player._instance.ht_skill.Contains(str)){
					i = (int)Player._instance.ht_skill[str];
					if(i>0){
						GameObject go = (GameObject)Instantiate(Resources.Load("Prefab/GUI/Out/Card/"+skillSlots[j]+"_"+s));
						GameObject blank = (GameObject)Instantiate(Resources.Load("Prefab/GUI/In/Skill/"+skillSlots[j]));
						blank.GetComponent<PackedSprite>().DoAnim(s-1);
						blank.GetComponent<PackedSprite>().SetSize(62,62);
						
						blank.GetComponent<PackedSprite>().SetColor(Color.grey);
						Destroy(blank.transform.Find("Level").gameObject);

						go.transform.parent = blank.transform;
						go.transform.localPosition = Vector3.back*10;

						blank.transform.parent = label_skill_right.transform;
						blank.transform.localPosition = new Vector3(100+70*x, -50, 10);
						if(GameController._instance.deviceGen == GameController.DeviceGen._1x){
							Util.ResetUI(blank.transform);
						}
						
						card = go.GetComponent<BaseCard>();
						cards.Add(str, card);
						card.Init(blank.transform);
						card.count = i;
						card.level = s;
						x++;
					}
				}
				n += 1;
			}
		}
		int pagingCount = Mathf.CeilToInt(x/6f);
		if(pagingCount>1){
			Paging p = label_skill_right.gameObject.AddComponent<Paging>();
			p.Create(pagingCount); 
		}
		string[] slots = Player._instance.skillSlots;
		Transform slotParent = transform.Find("Zone_Left/Slot_Skill");
		for(int m=0; m<slots.Length; m++){
			if(slots[m]!=null && slots[m]!=BaseData.SLOT_EMPTY && cards.Contains(slots[m])){
				card = (BaseCard)cards[slots[m]];
				Debug.Log("Insert Slot:"+slotParent.Find((m+1).ToString()));
				card.Init(slotParent.Find((m+1).ToString()));
			}
		}
	}
	
	public void PopArmyWarningPanel(){

		UIButton[] buttons = transform.GetComponentsInChildren<UIButton>();
		foreach(UIButton button in buttons){
			button.controlIsEnabled = false;
		}
		if(infoPanelObj==null){
			infoPanelObj = (GameObject)Instantiate(Resources.Load("Prefab/GUI/Out/InfoPanel"));
			infoPanelObj.name = "InfoPanel";
			infoPanelObj.transform.Translate(Vector3.up*80);
			SpriteText[] allLabels = infoPanelObj.transform.GetComponentsInChildren<SpriteText>();
			foreach(SpriteText l in allLabels){
				if(l.font.name[5]=='I'){
					l.SetFont(GameController._instance.textAssetInail, GameController._instance.fontInailMat);
				}else{
					l.SetFont(GameController._instance.textAssetUsaf, GameController._instance.fontUsafMat);
				}
			}
			Util.Center(infoPanelObj.transform.Find("Btn_Get"));
		}
		Destroy(infoPanelObj.transform.Find("Btn_Cancel").gameObject);
		if(GameController._instance.deviceGen == GameController.DeviceGen._1x){
			Util.ResetUI(infoPanelObj.transform);
		}
		infoPanelObj.transform.Find("Label_Text").GetComponent<SpriteText>().Text = 
			GameController._instance.languageMgr.TextStrings["AT_LEAST_ONE"];
		 UIButton btn = infoPanelObj.transform.Find("Btn_Get").GetComponent<UIButton>();
		btn.GetComponentInChildren<SpriteText>().Text = "Ok";
		btn.scriptWithMethodToInvoke = this;
		btn.methodToInvoke = "HideUnlockPanel";
		GameObject mask = GameController._instance.GetMask();
		mask.transform.parent = transform;
		mask.transform.localPosition = new Vector3(0,0,20);
	}

	public void PopHelp(){
		GameObject go = (GameObject)Instantiate(Resources.Load("Prefab/GUI/Out/DragHelp"));
		go.GetComponent<DragTutorial>().StartTutorial();
	}

	public void PopUnlockPanel(int slotIndex, BaseSlot targetSlot){
		if(Player._instance.skillSlots[slotIndex-1] == null &&
		    Player._instance.skillSlots[slotIndex-1] != BaseData.SLOT_LOCK){
			return;
		}
		slotId = (byte)slotIndex;
		UIButton[] buttons = transform.GetComponentsInChildren<UIButton>();
		foreach(UIButton button in buttons){
			button.controlIsEnabled = false;
		}
		int needGold = 20000*(slotIndex-2);
		if(infoPanelObj==null){
			infoPanelObj = (GameObject)Instantiate(Resources.Load("Prefab/GUI/Out/InfoPanel"));
			infoPanelObj.name = "InfoPanel";
			SpriteText[] allLabels = infoPanelObj.transform.GetComponentsInChildren<SpriteText>();
			foreach(SpriteText l in allLabels){
				if(l.font.name[5]=='I'){
					l.SetFont(GameController._instance.textAssetInail, GameController._instance.fontInailMat);
				}else{
					l.SetFont(GameController._instance.textAssetUsaf, GameController._instance.fontUsafMat);
				}
			}
			infoPanelObj.transform.Translate(Vector3.up*50);
			if(GameController._instance.deviceGen == GameController.DeviceGen._1x){
				Util.ResetUI(infoPanelObj.transform);
			}
		}
		infoPanelObj.SetActiveRecursively(true);
		infoPanelObj.transform.parent = targetSlot.transform.parent;
		UIButton getbtn = infoPanelObj.transform.Find("Btn_Get").GetComponent<UIButton>();
		SpriteText info = infoPanelObj.transform.Find("Label_Text").GetComponent<SpriteText>();
		info.transform.parent.Find("Btn_Cancel/Label_Cancel").GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["CANCEL"];
		
		if(Player._instance.gold<needGold){
			info.Text = GameController._instance.languageMgr.TextStrings["NOT_ENOUGH_GOLD"];
			Util.Center(infoPanelObj.transform.Find("Btn_Cancel"));
			Destroy(infoPanelObj.transform.Find("Btn_Get").gameObject);
		}else{
			info.Text = string.Format(GameController._instance.languageMgr.TextStrings["NEED_MORE_UNLOCK"],needGold);
			getbtn.scriptWithMethodToInvoke = this;
			getbtn.methodToInvoke = "DoUnlock";
			getbtn.transform.parent.Find("Btn_Get/Label_Get").GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["UNLOCK"];
		}
		
		UIButton cancelbtn = infoPanelObj.transform.Find("Btn_Cancel").GetComponent<UIButton>();
		cancelbtn.scriptWithMethodToInvoke = this;
		cancelbtn.methodToInvoke = "HideUnlockPanel";
		GameObject mask = GameController._instance.GetMask();
		mask.transform.parent = transform;
		mask.transform.localPosition = new Vector3(0,0,20);
	}
	
	void GotoIAP(){
		HideUnlockPanel();
		OutUIMgr._instance.PopIAP();
	}
	
	public void DoUnlock(){
		Debug.Log(slotId);
		int needGold = 20000*(slotId-2);
		Player._instance.AddGold(-needGold);
		label_player_gold.Text = GameController._instance.languageMgr.TextStrings["GOLD"] + ":RGBA(1,0.894,0,1)" + Player._instance.GetFormatGold();
		
		GameObject unlockBtn = label_skill_left.transform.parent.Find("Slot_Skill/"+slotId+"/Btn_Lock").gameObject;
		Transform parentT = unlockBtn.transform.parent;
		parentT.gameObject.layer = BaseData.LAYER_VALUE_MISSILE;
		Destroy(unlockBtn);
		Player._instance.skillSlots[slotId-1] = BaseData.SLOT_EMPTY;
		infoPanelObj.SetActiveRecursively(false);
		HideUnlockPanel();
	}
	
	void HideUnlockPanel(){
		UIButton[] buttons = transform.GetComponentsInChildren<UIButton>();
		foreach(UIButton button in buttons){
			button.controlIsEnabled = true;
		}
		Debug.Log("Hide Unlock Panel");
		GameController._instance.ReleaseMask();
		Destroy(infoPanelObj);
	}
	
	public void ShowUpInfo(BaseCard card){
		float i = 270*GameController._instance.gameResolution;
		if(GameController._instance.deviceGen == GameController.DeviceGen._kindle){
			i = 250;
		}
		iTween.MoveTo(transform.Find("Zone_Up").gameObject, iTween.Hash("y", i, "time", 0.5f));
		int[] strData;
		Color textColor = new Color(0.11764706f, 0.99215686f, 0f);
		switch (card.type) {
		case CARD_SLOT_TYPE.SKILL:
			int[] levelValues = null;
			switch(card.cardName){
			case "I1":
				levelValues = new int[]{ 10, 15, 20, 25 };
				break;
			case "I2":
				levelValues = new int[]{ 10, 15, 20, 25 };
				break;
			case "I3":
				levelValues = new int[]{ 10, 15, 20, 25 };
				break;
			case "I4":
				levelValues = new int[]{ 10, 15, 20, 25 };
				break;
			case "I5":
				levelValues = new int[]{ 25, 50, 75, 100 };
				break;
			case "I6":
				levelValues = new int[]{ 10, 20, 30, 40 };
				break;
			case "I7":
				levelValues = new int[]{ 15, 30, 45, 60 };
				break;
			case "I8":
				levelValues = new int[]{ 10, 20, 30, 40 };
				break;
			}
			label_lv_up.Text = string.Format(GameController._instance.languageMgr.TextStrings["I_"+card.cardName], levelValues[card.level-1]);
			label_attr1_up.Text = string.Empty;
			label_attr2_up.Text = string.Empty;
			label_attr3_up.Text = string.Empty;
			label_price_up.Text = string.Empty;
			Transform sp = transform.Find("Zone_Up");
			sp.Find("Sprite_Attack").GetComponent<PackedSprite>().Hide(true);
			sp.Find("Sprite_Amor").GetComponent<PackedSprite>().Hide(true);
			if(GameController._instance.languageMgr.GetLanguage() == LanguageType.ru){
				label_lv_up.SetCharacterSize(20.8f);
			}
			label_name_up.Text = GameController._instance.languageMgr.TextStrings[card.cardName]+ 
				GameController._instance.languageMgr.TextStrings["APPEND_SKILL_LV"+card.level]+"  X "+card.count;
			break;
		case CARD_SLOT_TYPE.SUPER:
			strData = (int[])BaseData.ARMY_DATA[card.cardName];
			label_lv_up.Text = GameController._instance.languageMgr.TextStrings["LEVEL"]+":"+textColor+card.level;
			label_attr1_up.Text = string.Empty;
			label_attr2_up.Text = GameController._instance.languageMgr.TextStrings["ATTACK"]+":"+textColor+
				(int)Util.CalLevelUp(strData[2], 0.1f, card.level);
			label_attr3_up.Text = GameController._instance.languageMgr.TextStrings["SPEED"]+":"+textColor+strData[5];
			label_price_up.Text = GameController._instance.languageMgr.TextStrings["GOLD"]+":"+textColor+strData[0];
			Transform sp2 = transform.Find("Zone_Up");
			PackedSprite pic = sp2.Find("Sprite_Attack").GetComponent<PackedSprite>();
			pic.Hide(false);
			pic.DoAnim(strData[6].ToString());
			pic = sp2.Find("Sprite_Amor").GetComponent<PackedSprite>();
			pic.Hide(true);
			if(GameController._instance.languageMgr.GetLanguage() == LanguageType.ru){
				label_lv_up.SetCharacterSize(26);
			}
			label_name_up.Text = GameController._instance.languageMgr.TextStrings[card.cardName];
			break;
		case CARD_SLOT_TYPE.ARMY:
			strData = (int[])BaseData.ARMY_DATA[card.cardName];
			int attack = strData[2];
			int health = strData[4];
			label_attr1_up.Text = GameController._instance.languageMgr.TextStrings["HEALTH"]+":"+textColor+
				(int)Util.CalLevelUp(health, 0.1f, card.level);
			label_attr2_up.Text = GameController._instance.languageMgr.TextStrings["ATTACK"]+":"+textColor+
				(int)Util.CalLevelUp(attack, 0.1f, card.level);
			label_attr3_up.Text = GameController._instance.languageMgr.TextStrings["SPEED"]+":"+textColor+strData[5];
			label_lv_up.Text = GameController._instance.languageMgr.TextStrings["LEVEL"]+":"+textColor+card.level;
			label_price_up.Text = GameController._instance.languageMgr.TextStrings["CREDIT"]+":"+textColor+strData[0];
			Transform sp3 = transform.Find("Zone_Up");
			PackedSprite pic1 = sp3.Find("Sprite_Attack").GetComponent<PackedSprite>();
			int isShootAble = strData[6];
			if(isShootAble==-1){
				pic1.Hide(true);
			}else{
				pic1.DoAnim(isShootAble.ToString());
				pic1.Hide(false);
			}
			pic1 = sp3.Find("Sprite_Amor").GetComponent<PackedSprite>();
			pic1.Hide(false);
			pic1.DoAnim(strData[7].ToString());
			string name = GameController._instance.languageMgr.TextStrings[card.cardName];
			string[] names = name.Split('&');
			if(names.Length>1){
				label_name_up.Text = names[(int)Player._instance.countryId];
			}else{
				label_name_up.Text = name;
			}
			if(GameController._instance.languageMgr.GetLanguage() == LanguageType.ru){
				label_lv_up.SetCharacterSize(26);
			}
			break;
		default:
			break;
		}
	}

	void changeAlpha(float newValue){
		Color c = sprite_bg.color;
		c.a = newValue;
		sprite_bg.SetColor(c);
	}
	
	void StartGame(){
		iTween.MoveTo(transform.Find("Zone_Left").gameObject, iTween.Hash("x", -760f*GameController._instance.gameResolution, "time", 0.6f));
		iTween.MoveTo(transform.Find("Zone_Right").gameObject, iTween.Hash("x", 900f*GameController._instance.gameResolution, "time", 1f));
		iTween.MoveTo(transform.Find("Zone_Up").gameObject, iTween.Hash("y", 380f*GameController._instance.gameResolution*2, "time", 1f));
		iTween.MoveTo(transform.Find("Btn").gameObject, iTween.Hash("y", -290f*GameController._instance.gameResolution*2, "time", 1f, "oncomplete", "DoStart", "oncompletetarget", gameObject));
		iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0f, "time", 0.5f, "delay", 0.5f,"onupdate", "changeAlpha"));
	}
	
	void ClearSlot(){
		SpriteRoot[] listSprites = label_army_right.transform.GetComponentsInChildren<SpriteRoot>();
		foreach(SpriteRoot s in listSprites){
			Destroy(s.gameObject);
		}

		UIButton[] slotButtons = label_army_left.transform.parent.Find("Slot_Army").GetComponentsInChildren<UIButton>();
		foreach(UIButton s in slotButtons){
			Destroy(s.gameObject);
		}
		
		listSprites = label_super_right.transform.GetComponentsInChildren<SpriteRoot>();
		foreach(SpriteRoot s in listSprites){
			Destroy(s.gameObject);
		}
		
		slotButtons = label_super_left.transform.parent.Find("Slot_Super").GetComponentsInChildren<UIButton>();
		foreach(UIButton s in slotButtons){
			Destroy(s.gameObject);
		}
		
		listSprites = label_skill_right.transform.GetComponentsInChildren<SpriteRoot>();
		foreach(SpriteRoot s in listSprites){
			Destroy(s.gameObject);
		}

		Transform[] ts = label_skill_right.transform.GetComponentsInChildren<Transform>();
		foreach(Transform t in ts){
			if(t != label_skill_right.transform)
				Destroy(t.gameObject);
		}
		// Refresh_Skill_List adds a new Paging for the new cards.
		Destroy(label_skill_right.GetComponent<Paging>());
		
		SkillCard[] cs = label_skill_left.transform.parent.Find("Slot_Skill").GetComponentsInChildren<SkillCard>();
		foreach(SkillCard s in cs)
		{
			Destroy(s.gameObject);
		}
	}
	
	void SaveSlotAndArmy(){
		BaseCard[] acs = label_army_left.transform.parent.Find("Slot_Army").GetComponentsInChildren<BaseCard>();
		BaseCard[] scs = label_super_left.transform.parent.Find("Slot_Super").GetComponentsInChildren<BaseCard>();
		BaseCard[] ics = label_skill_left.transform.parent.Find("Slot_Skill").GetComponentsInChildren<BaseCard>();
		int i = 0;
		foreach(BaseCard c in acs){
			Player._instance.armySlots[i] = c.cardName;
			Debug.Log(c.cardName);
			i++;
		}
		for(; i<BaseData.SLOTS_ARMY_MAX_CNT; i++){
			Player._instance.armySlots[i] = BaseData.SLOT_EMPTY;
		}

		i = 0;
		foreach(BaseCard c in scs){
			Player._instance.superSlots[i] = c.cardName;
			Debug.Log(c.cardName);
			i++;
		}
		for(; i<BaseData.SLOTS_SUPER_MAX_CNT; i++){
			Player._instance.superSlots[i] = BaseData.SLOT_EMPTY;
		}

		i=0;
		foreach(BaseCard c in ics){
			Player._instance.skillSlots[i] = c.cardName+"_"+c.level;
			i++;
		}
		
		FlurryManager.ReportCards(ics);
		
		while(i < BaseData.SLOTS_SKILL_MAX_CNT){
			Debug.Log(i+" "+Player._instance.skillSlots[i]);
			if(Player._instance.skillSlots[i] == null){
				i++;
			}else if(Player._instance.skillSlots[i] == BaseData.SLOT_LOCK){
				i++;
			}else{
				if(Player._instance.skillSlots[i] != BaseData.SLOT_EMPTY){
					Player._instance.skillSlots[i] = BaseData.SLOT_EMPTY;
				}
				i++;
			}
		}
		Player._instance.Save();
		ClearSlot();
	}
	
	void DoStart(){
		SaveSlotAndArmy();
		GameController._instance.HideBanner(true);
		if(GameController._instance.battleMode == GameController.BattleMode.Online){
			GameController._instance.scene_to_load = Random.Range(1, 10).ToString();
		}else{
			byte[] map_ids = new byte[]{0,1,1,100,2,2,2,3,3,4,4,4,5,10,5,6,6,6,7,7,8,8,8,9,9,10,10};
			GameController._instance.scene_to_load = map_ids[Player._instance.level_Selected].ToString();
		}

		Resources.UnloadUnusedAssets();
		So.und.SetInWar(true);
		Application.LoadLevel("Loading");
		
	}
}
