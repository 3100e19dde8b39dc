/*
 * Builds and runs the in-battle HUD as a singleton: Awake picks the panel prefab, camera size and
 * input thresholds for the device class and caches the label references. Start then loads team
 * textures, fills the skill, army and super build rows from the player's slots and shows the first
 * item's stats. During play, other scripts call the Refresh, Show and Pop methods through
 * _instance to update gold, population, item affordability and the info card. Pause and help
 * panels stop time and block touch. EndInTime chains a camera fade, the win or lose panel, and
 * scene cleanup through DoClean and DoClean2.
 */
using UnityEngine;
using System.Collections;

public class UIMgr : MonoBehaviour {
	
	/// <summary>
	/// Assigned in Awake and set back to null in OnDestroy, so it is null before the HUD wakes and
	/// after it is destroyed.
	/// </summary>
	public static UIMgr _instance;
	/// <summary>
	/// These shared material assets get their textures loaded lazily in Awake and ImportTeamAssets
	/// only when mainTexture is null. OnDestroy clears most of them, so the next battle loads
	/// again.
	/// </summary>
	public Material CardMat;
	public Material mat1;
	public Material mat2;
	public Material mat3;
	public Material mat4;
	public Material matExplo;
	public Material ui_game_bg_mat;
	
	/// <summary>
	/// Label references looked up once in Awake under GamePanel. The Refresh methods check
	/// _goldText and _popuText for null because they may be called before Awake has run.
	/// </summary>
	private SpriteText _goldText;
	private SpriteText _powerText;
	private SpriteText _attr1Text;
	private SpriteText _attr2Text;
	private SpriteText _attr3Text;
	private SpriteText _attr4Text;
	private SpriteText _lvText;
	private SpriteText _nameText;
	private SpriteText _popuText;
	
	private GameObject pausePanelObj;
	
	/// <summary>
	/// Maps each equipped army or super slot code to its display name. It is filled before the game
	/// text replaces the menu text, so the names survive that string table swap.
	/// </summary>
	public Hashtable armyNameHT;

	private GameObject inGameHelpPanelObj;
	
	public static Color noMoneyColor = new Color(0f, 154.0f/255, 252.0f/255, 1);
	
	/// <summary>
	/// Selection highlight under GamePanel/Build. Start parks it at y=4000 so it is off screen
	/// until something moves it.
	/// </summary>
	public Transform highlightItemTrans;
	public float highLightRemainTime;
	
	/// <summary>
	/// Every Item component under GamePanel/Build, collected in Start after EuipArmy and EuipSuper
	/// have created them.
	/// </summary>
	public Item[] items;
	
	public UIPanelManager panelMgr; 
	
	private int skill_move_dir;
	
	/// <summary>
	/// End-of-transition delegate for the default device path. It shifts the panel down 40 and,
	/// while at most one breadcrumb exists, lifts Label_Popu by 80 and the skill rows by 80 world
	/// units. The offsets are relative to the current position, so each firing adds them again.
	/// </summary>
	private void TransitionPad(EZTransition transition)
	{
		Transform tar = transition.MainSubject.transform;
		Vector3 tarPosition = tar.localPosition;
		tarPosition.y -=40;
		tar.localPosition = tarPosition;
		
		// Fewer than two breadcrumbs means the game panel is the only panel the manager has
		// brought in.
		if(panelMgr.breadcrumbs.Count < 2) {
			tar = transition.MainSubject.transform.Find("Label_Popu");
			tarPosition = tar.localPosition;
			tarPosition.y += 80;
			tar.localPosition = tarPosition;
			
			if(transition.MainSubject.transform.Find("SkillA")) {
				// Translate moves along the row's own up axis in world units, unlike the
				// localPosition edits above.
				transition.MainSubject.transform.Find("SkillA").Translate(Vector3.up*80);
			}
			
			if(transition.MainSubject.transform.Find("SkillB")) {
				transition.MainSubject.transform.Find("SkillB").Translate(Vector3.up*80);
			}
		}
	}
	
	/// <summary>
	/// Kindle counterpart of TransitionPad. A 580-pixel-high screen gets the larger offsets: the
	/// panel rises 30 instead of 15, and Label_Popu drops 80 instead of 50.
	/// </summary>
	private void TransitionKindle(EZTransition transition)
	{
		Transform tar = transition.MainSubject.transform;
		Vector3 tarPosition = tar.localPosition;
		
		if(UnityEngine.Screen.height == 580 ) {
			tarPosition.y += 30;
		} else{
			tarPosition.y += 15;
		}
		tar.localPosition = tarPosition;
		
		if(panelMgr.breadcrumbs.Count < 2) {
			tar = transition.MainSubject.transform.Find("Label_Popu");
			tarPosition = tar.localPosition;
			if(UnityEngine.Screen.height == 580 ) {
				tarPosition.y -= 80;
			} else{
				tarPosition.y -= 50;
			}
			tar.localPosition = tarPosition;
		}
	}
	
	/// <summary>
	/// Everything here must finish before Start, which relies on the GamePanel child, the cached
	/// labels and armyNameHT.
	/// </summary>
	void Awake () {
		Debug.Log("Awake");
		_instance = this;
		
		panelMgr = GetComponent<UIPanelManager>();
		
		// Restricts UI raycasts to the GUI layer. For example, if that layer is 8, the mask is
		// 1<<8 = 256.
		UIManager.instance.rayMask = 1 << LayerMask.NameToLayer("GUI");
		UIManager.instance.pointerType = UIManager.POINTER_TYPE.TOUCHPAD;

		GameObject gamePanel;
		if(GameController._instance.deviceGen == GameController.DeviceGen._kindle) {
			gamePanel = Instantiate(Resources.Load("Prefab/GUI/In/Panel/GamePanel_Kindle")) as GameObject;
			// The background texture comes from a fixed Kindle atlas folder here, and from a
			// per-resolution folder in the branch below.
			if(ui_game_bg_mat.mainTexture == null) {
				ui_game_bg_mat.mainTexture = Resources.Load("Atlas/_kd/" + ui_game_bg_mat.name) as Texture;
			}
		} else {
			gamePanel = Instantiate(Resources.Load("Prefab/GUI/In/Panel/GamePanel_iOS")) as GameObject;
			if(ui_game_bg_mat.mainTexture == null) {
				ui_game_bg_mat.mainTexture = Resources.Load("Atlas/" + GameController._instance.resolutionAppend  + "/" + ui_game_bg_mat.name) as Texture;
			}
		}
		gamePanel.name = "GamePanel";
		gamePanel.transform.parent = this.transform;
		// Pushed 150 units forward so later panels, such as the end background at 199, sort
		// relative to it.
		gamePanel.transform.localPosition = Vector3.forward*150f;
		panelMgr.AddChild(gamePanel);
		
		// Lets the pause button invoke methods on this component, such as PauseGame.
		gamePanel.transform.Find("Btn_Pause").GetComponent<UIButton>().scriptWithMethodToInvoke = this;
		
		// The _1x device class is the low-resolution path. It uses a 160 orthographic size and
		// makes the item overlay colours more transparent.
		if(GameController._instance.deviceGen == GameController.DeviceGen._1x) {
			camera.orthographicSize = 160;
			Item.blackCol.a = 0.3F;
			Item.transCol.a = 0.2F;
		} 
		else if(GameController._instance.deviceGen == GameController.DeviceGen._2x) {
			camera.orthographicSize = 320;
			
			UIManager.instance.dragThreshold = 25f;
			UIManager.instance.rayDepth = 250f;
			UIManager.instance.rayDragThreshold = 25f;

		} else if(GameController._instance.deviceGen == GameController.DeviceGen._kindle) {
			if(UnityEngine.Screen.height == 580 ) {
				camera.orthographicSize = 290;
			} else {
				camera.orthographicSize = 300;
			}
			
			// On Kindle the 2D world camera stops auto-fitting its aspect and stretches
			// horizontally to a 550-wide screen at size 160. The fog and background layers are
			// resized and nudged to match.
			EasyMotion2D.Camera2D _camara2D = GameObject.Find("Camera2D").GetComponent<EasyMotion2D.Camera2D>();
			_camara2D.autoAdjustAspect = false;
			_camara2D.stretchMode = EasyMotion2D.Camera2DStretchMode.Horizontal;
			_camara2D.orthographicSize = 160;
			_camara2D.screenWidth = 550;
			
			SimpleSprite fogObjSp = _camara2D.transform.Find("fogObj").GetComponent<SimpleSprite>();
			// Keeps the fog's aspect ratio at a width of 560. For example, a 100x50 sprite becomes
			// 560x280.
			fogObjSp.SetSize(560, 560 * fogObjSp.height / fogObjSp.width);
			
			_camara2D.transform.Find("midBG").Translate(-20*Vector3.right);
			_camara2D.transform.Find("farBG").Translate(-20*Vector3.right);
			
			UIPanel gamePanelUI = gamePanel.GetComponent<UIPanel>();
		    EZTransition tran = gamePanelUI.GetTransition(0);
		    // Transition 0 is the panel's bring-in transition used by panelMgr.BringIn in Start,
		    // so the layout offsets apply when it finishes.
		    tran.AddTransitionEndDelegate(TransitionKindle);

			UIManager.instance.dragThreshold = 25f;
			UIManager.instance.rayDepth = 250f;
			UIManager.instance.rayDragThreshold = 25f;
		} else {
			camera.orthographicSize = 360;
			
		    EasyMotion2D.Camera2D _camara2D = GameObject.Find("Camera2D").GetComponent<EasyMotion2D.Camera2D>();
			
	        // Same lookup as the gamePanel variable, by name. This relies on the rename to
	        // "GamePanel" above.
	        UIPanel gamePanelUI = transform.Find("GamePanel").GetComponent<UIPanel>();
	        EZTransition tran = gamePanelUI.GetTransition(0);
	        tran.AddTransitionEndDelegate(TransitionPad);
		}
		
		if(CardMat.mainTexture == null) {
			CardMat.mainTexture = Resources.Load("Atlas/" + GameController._instance.resolutionAppend + "/" + CardMat.name) as Texture;
		}
		
		if(matExplo.mainTexture == null) {
			matExplo.mainTexture = Resources.Load("Atlas/Army/Explo") as Texture;
		}
		
		Transform gamePanelTrans = transform.Find("GamePanel");
		
		// Must run before the strings are cleared below. It may load menuText to resolve army
		// names, which are copied into armyNameHT before gameText replaces the table.
		RestoreArmyNames();
		
		Debug.Log(GameController._instance.languageMgr);
		GameController._instance.languageMgr.ClearAllStrings();
		GameController._instance.languageMgr.ReadJsonFileWithStrings("gameText", GameController._instance.languageMgr.GetLanguage());
		
		_goldText		= gamePanelTrans.Find("Label_Gold").GetComponent<SpriteText>();
		_powerText 	= gamePanelTrans.Find("Label_Power").GetComponent<SpriteText>();
		_attr1Text	= gamePanelTrans.Find("Label_Attr1").GetComponent<SpriteText>();
		_attr2Text	= gamePanelTrans.Find("Label_Attr2").GetComponent<SpriteText>();
		_attr3Text	= gamePanelTrans.Find("Label_Attr3").GetComponent<SpriteText>();
		_attr4Text	= gamePanelTrans.Find("Label_Attr4").GetComponent<SpriteText>();
		_popuText	= gamePanelTrans.Find("Label_Popu").GetComponent<SpriteText>();
		
		_lvText		= gamePanelTrans.Find("Sprite_Item/Label_LV").GetComponent<SpriteText>();
		_nameText	= gamePanelTrans.Find("Sprite_Item/Label_Name").GetComponent<SpriteText>();
		
		
		if(GameController._instance.deviceGen == GameController.DeviceGen._1x) {
			// The _1x path scales the whole UI hierarchy down before the fonts are configured
			// below.
			Util.ResetUI(transform);
		}
		
		SpriteText[] sts = transform.GetComponentsInChildren<SpriteText>();
		foreach(SpriteText s in sts) {
			// Picks the font type from the sixth character of the font's name, so every SpriteText
			// font name here needs at least six characters.
			if(s.font.name[5] == 'I') {
				Util.ConfigTextWithFinalSize(s, FontType.Inail);
			} else {
				Util.ConfigTextWithFinalSize(s, FontType.Usaf);
			}
		}
		
		if(GameController._instance.deviceGen == GameController.DeviceGen._1x) {
			_nameText.maxWidth = 40;
			_nameText.SetLineSpacing(0.8f);
		}
		
		_attr1Text.Text = GameController._instance.languageMgr.TextStrings["ATTACK"];
		_attr2Text.Text = GameController._instance.languageMgr.TextStrings["HEALTH"];
		_attr3Text.Text = GameController._instance.languageMgr.TextStrings["SPEED"];
		_attr4Text.Text = GameController._instance.languageMgr.TextStrings["EXP"];
		
		gamePanelTrans.Find("Label_Gold_").GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["GOLD"] + ":";
		gamePanelTrans.Find("Label_Power_").GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["CREDIT"] + ":";
		
		// Russian labels are longer, so the currency labels and values shrink to 80%, move down 3
		// units to stay aligned, and the name field gets 20% more width.
		if(GameController._instance.languageMgr.GetLanguage() == LanguageType.ru) {
			SpriteText temp = gamePanelTrans.Find("Label_Power_").GetComponent<SpriteText>();
			temp.SetCharacterSize(temp.characterSize * 0.8f);
			temp.CharacterSpacing *= 0.9f;
			_powerText.SetCharacterSize(_powerText.characterSize * 0.8f);
			temp.transform.Translate(-Vector3.up*3);
			_powerText.transform.Translate(-Vector3.up*3);
			
			temp = gamePanelTrans.Find("Label_Gold_").GetComponent<SpriteText>();
			temp.SetCharacterSize(temp.characterSize * 0.8f);
			_goldText.SetCharacterSize(_goldText.characterSize * 0.8f);
			temp.transform.Translate(-Vector3.up*3);
			_goldText.transform.Translate(-Vector3.up*3);
			
			_nameText.maxWidth*=1.2f;
		}
	}
	
	/// <summary>
	/// Runs after Awake on all objects, so TeamA, TeamB and Player singletons are expected to exist
	/// by now.
	/// </summary>
	void Start () {
		Debug.Log("Start");
		Shader tarShader = null;
		// Only the _hd device uses the full vertex-coloured sprite shader. The others use the fast
		// variant for army and explosion materials.
		if(GameController._instance.deviceGen == GameController.DeviceGen._hd) {
			tarShader = Shader.Find("Sprite/Vertex Colored");
		} else {
			tarShader = Shader.Find("Sprite/Vertex Colored, Fast");
		}
		
		ImportTeamAssets(TeamA._instance.countryId, tarShader);
		ImportTeamAssets(TeamB._instance.countryId, tarShader);
		
		(Resources.Load("Material/Explo/Explosion", typeof(Material)) as Material).shader = tarShader;
		
		// Shows the starting gold as soon as the labels are ready.
		RefreshGoldText();
		
		highlightItemTrans = transform.Find("GamePanel/Build/Selected");
		highlightItemTrans.position = Vector3.up*4000;
		
		UIManager.instance.ReplaceCamera(0, camera);
		
		Transform gamePanelTrans = transform.Find("GamePanel");
		// Country ids are 1-based while animation indices are 0-based. For example, country 3
		// plays flag animation 2.
		gamePanelTrans.Find("FlagA").GetComponent<PackedSprite>().DoAnim(TeamA._instance.countryId-1);
		gamePanelTrans.Find("FlagB").GetComponent<PackedSprite>().DoAnim(TeamB._instance.countryId-1);

		// In Train mode skills are never equipped, so no skill buffs or skill rows exist in that
		// mode.
		if(GameController._instance.battleMode != GameController.BattleMode.Train) {
			EuipSkill();
		}

		// EuipSkill runs before these, so any buffs AddSkillBuff adds to TeamA are in place when
		// army prices and cooldowns read them.
		EuipArmy();
		EuipSuper();
		
		AddHelpButton();
		
		// Gathered after both build rows exist. Placeholder backgrounds have no Item, so they are
		// not included.
		items = gamePanelTrans.Find("Build").GetComponentsInChildren<Item>();
		RefreshItems();
		if(items.Length > 0) {
			ShowItemInfo(items[0], false, false);
		}
		
		panelMgr.BringIn("GamePanel");
		
		// Initial population display, e.g. 0 current and 20 max shows "0/20".
		RefreshPopu(BaseBodyMaker.GetCurrentBodyCnt(), BaseBodyMaker.GetMaxBodyCnt());
		
		// Frees assets that were loaded with Resources.Load but are no longer referenced after
		// setup.
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Only country ids 1 to 4 have army atlases; any other id changes nothing. The null check
	/// means two teams of the same country load the texture once, but both set the shader.
	/// </summary>
	private void ImportTeamAssets(int countryId, Shader _shader)
	{
		switch(countryId) {
			case 1: 
				if(mat1.mainTexture == null) {
					mat1.mainTexture = Resources.Load("Atlas/Army/1") as Texture;
				}
				mat1.shader = _shader;
				break;
			case 2:
				if(mat2.mainTexture == null) {
					mat2.mainTexture = Resources.Load("Atlas/Army/2") as Texture;
				}
				mat2.shader = _shader;
				break;
			case 3:
				if(mat3.mainTexture == null) {
					mat3.mainTexture = Resources.Load("Atlas/Army/3") as Texture;
				}
				mat3.shader = _shader;
				break;
			case 4: 
				if(mat4.mainTexture == null) {
					mat4.mainTexture = Resources.Load("Atlas/Army/4") as Texture;
				}
				mat4.shader = _shader;
				break;
			default:
				break;
		}
	}
	
	/// <summary>
	/// Only active UIButtons under this object are touched, because GetComponentsInChildren skips
	/// inactive objects by default.
	/// </summary>
	public void DisableButtons() {
		UIButton[] buttons = GetComponentsInChildren<UIButton>();
		foreach (UIButton button in buttons) {
			button.controlIsEnabled = false;
		}
	}
	
	public void EnableButtons() {
		UIButton[] buttons = GetComponentsInChildren<UIButton>();
		foreach (UIButton button in buttons) {
			button.controlIsEnabled = true;
		}
	}
	
	/// <summary>
	/// Clearing the textures on the shared material assets drops the loaded atlases. The null
	/// checks in Awake and ImportTeamAssets then load them again for the next battle.
	/// </summary>
	void OnDestroy () {
		if(pausePanelObj != null) {
			Destroy(pausePanelObj);
		}
		
		if(inGameHelpPanelObj != null) {
			Destroy(inGameHelpPanelObj);
		}
		
		mat1.mainTexture = null;
		mat2.mainTexture = null;
		mat3.mainTexture = null;
		mat4.mainTexture = null;
		matExplo.mainTexture = null;
		ui_game_bg_mat.mainTexture = null;
		
		armyNameHT = null;
		_instance = null;
	}
	
	/// <summary>
	/// The "MAIN_CAMPAIGN" key is used as a marker that the menu text is loaded. Without it, the
	/// menu strings are loaded so the slot codes can be looked up.
	/// </summary>
	private void RestoreArmyNames() {
		if(!GameController._instance.languageMgr.TextStrings.ContainsKey("MAIN_CAMPAIGN")) {
			GameController._instance.languageMgr.ClearAllStrings();
			GameController._instance.languageMgr.ReadJsonFileWithStrings("menuText", GameController._instance.languageMgr.GetLanguage());
		}
		
		armyNameHT = new Hashtable();
		// Null and SLOT_EMPTY entries are skipped. A code appearing twice across army and super
		// slots would make Hashtable.Add throw.
		foreach(string s in Player._instance.armySlots) {
			if(s != null && s != BaseData.SLOT_EMPTY) {
				// A name with '&' holds per-country variants indexed by the player's countryId.
				// For example, "a&b&c" with countryId 1 gives "b". A name without '&' is used as
				// is.
				string[] tempA = GameController._instance.languageMgr.TextStrings[s].Split('&');
				if(tempA.Length > 1) {
					armyNameHT.Add(s, tempA[(int)Player._instance.countryId]);
				} else {
					armyNameHT.Add(s, tempA[0]);
				}
			}
		}
		
		foreach(string s in Player._instance.superSlots) {
			if(s != null && s != BaseData.SLOT_EMPTY) {
				string[] tempA = GameController._instance.languageMgr.TextStrings[s].Split('&');
				if(tempA.Length > 1) {
					armyNameHT.Add(s, tempA[(int)Player._instance.countryId]);
				} else {
					armyNameHT.Add(s, tempA[0]);
				}
			}
		}
	}
	
	/// <summary>
	/// Builds up to six army buttons in slot order, left to right, then pads the rest with empty
	/// background tiles. The names of buildable types are passed to BuildListControler.
	/// </summary>
	private void EuipArmy() {
		// The build list is reset here before being refilled at the end of this method.
		BuildListControler.ClearData();
		
		System.Collections.Generic.List<string> newBuildNames = new System.Collections.Generic.List<string>();
		string path = "Prefab/GUI/In/Army/";
		GameObject temp;
		
		Vector3 tarPos;
		int gap;
		// Kindle starts 10 units left with a 90 gap; other devices start at 0 with an 85 gap. For
		// example, the third filled slot on iOS sits at x = 170 * gameResolution.
		if(GameController._instance.deviceGen == GameController.DeviceGen._kindle) {
			tarPos = -10*Vector3.right;
			gap = 90;
		} else {
			tarPos = Vector3.zero;
			gap = 85;
		}
		
		int filledSlotCnt = 0;
		Transform tempParent = transform.Find("GamePanel/Build");
		foreach(string s in Player._instance.armySlots) {
			if(s != null && s != BaseData.SLOT_EMPTY) {
				Debug.Log(s);
				temp = Instantiate(Resources.Load(path + s)) as GameObject;
				temp.transform.parent 		= tempParent;
				temp.transform.localPosition 	= tarPos * GameController._instance.gameResolution;
				
				Item myItem				= temp.GetComponent<Item>();
				Debug.Log(Time.time + "--------------" + myItem.itemCode);
				// ht_army values are comma-separated, and their first two numbers feed InitItem. A
				// missing key would make the cast return null and Split throw.
				string armyAttrStr			= (string)Player._instance.ht_army[myItem.itemCode];
				string[] armyAttrStrSplit		= armyAttrStr.Split(',');
				myItem.InitItem(int.Parse(armyAttrStrSplit[0]), int.Parse(armyAttrStrSplit[1]));
				
				// Only these three types go into the build list and get a remaining-count label.
				if(myItem.itemType == ITEM_TYPE.NORMAL || myItem.itemType == ITEM_TYPE.AIRCRAFT || myItem.itemType == ITEM_TYPE.DEFENCE) {
					newBuildNames.Add(myItem.itemCode);
					CreateBuildRestCntText(temp.transform);
				}
				
				//create cost controller			
				GameObject newPriceControler = Instantiate(Resources.Load("Prefab/GUI/In/Label_Price")) as GameObject;
				newPriceControler.transform.parent = temp.transform;
				// The price label sits at the button's lower right, scaled by resolution like the
				// button position.
				newPriceControler.transform.localPosition = new Vector3(38, -40, -1)*GameController._instance.gameResolution;
				
				//custom build price, cool down
				myItem.buildPrice = (int)(myItem.buildPrice * TeamA._instance.buff.powerPriceBuff);
				myItem.buildTime*= TeamA._instance.buff.buildCooldownBuff;
				
				SpriteText newPriceControlerText = newPriceControler.GetComponent<SpriteText>();
				Util.ConfigTextWithSourceSize(newPriceControlerText, FontType.Usaf);
				
				newPriceControlerText.Text = myItem.buildPrice.ToString();
				float value = 1;
				if(GameController._instance.languageMgr.GetLanguage() == LanguageType.ru) {
					value = 0.9f;
				}		
				newPriceControlerText.CharacterSpacing*=value;
				
				//resize UI
				if(GameController._instance.deviceGen == GameController.DeviceGen._1x) {
					Util.ResetUISize(temp.transform);
				}

				// Only filled slots advance the position, so placeholders continue from where the
				// real items end.
				tarPos.x += gap;
				filledSlotCnt ++;
			}
		}
		
		// Pads up to six tiles. If six or more slots are filled, this loop does nothing.
		for(;filledSlotCnt < 6; filledSlotCnt++) {
			temp = Instantiate(Resources.Load("Prefab/GUI/In/BuildBG_Army")) as GameObject;
			temp.GetComponent<PackedSprite>().RenderCamera = camera;
			temp.transform.parent = tempParent;
			temp.transform.localPosition = tarPos * GameController._instance.gameResolution;
			temp.GetComponent<PackedSprite>().SetSize(82*GameController._instance.gameResolution, 82*GameController._instance.gameResolution);
			
			tarPos.x += gap;
		}
		
		//receive info
		BuildListControler.GetBuildListControler().SetBuildNames(newBuildNames);
	}
	
	/// <summary>
	/// Adds an empty label named "cnt" at the button's upper right. The name allows it to be found
	/// later with Find("cnt").
	/// </summary>
	private void CreateBuildRestCntText(Transform pa)
	{
		GameObject restCntText = Instantiate(Resources.Load("Prefab/GUI/In/Label_Price")) as GameObject;
		restCntText.transform.parent = pa;
		restCntText.transform.localPosition = new Vector3(38, 18, -1)*GameController._instance.gameResolution;
		restCntText.name = "cnt";
		
		SpriteText restCntTextSP = restCntText.GetComponent<SpriteText>();
		// Two points smaller than the price label prefab before final sizing.
		restCntTextSP.SetCharacterSize(restCntTextSP.characterSize-2);
		Util.ConfigTextWithFinalSize(restCntTextSP, FontType.Usaf);
		restCntTextSP.Text = string.Empty;
	}
	
	/// <summary>
	/// Same layout scheme as EuipArmy for up to three super items, starting at x=530 (537 on
	/// Kindle). These are not added to the build list.
	/// </summary>
	private void EuipSuper() {
		string path = "Prefab/GUI/In/Super/";
		GameObject temp;
		
		Vector3 tarPos = Vector3.zero;
		int gap;
		if(GameController._instance.deviceGen == GameController.DeviceGen._kindle) {
			tarPos = Vector3.right*(530+7);
			gap = 90;
		} else {
			tarPos = Vector3.right*530;
			gap = 85;
		}
		
		int filledSlotCnt = 0;
		Transform tempParent = transform.Find("GamePanel/Build");
		foreach(string s in Player._instance.superSlots) {
			if(s != null && s != BaseData.SLOT_EMPTY) {
				temp = Instantiate(Resources.Load(path + s)) as GameObject;
				temp.transform.parent 		= tempParent;
				temp.transform.localPosition 	= tarPos * GameController._instance.gameResolution;
				Item myItem			= temp.GetComponent<Item>();
				string armyAttrStr		= (string)Player._instance.ht_army[myItem.itemCode];
				string[] armyAttrStrSplit	= armyAttrStr.Split(',');
				// Supers take only the first ht_army number, with 0 as the second InitItem
				// argument.
				myItem.InitItem(int.Parse(armyAttrStrSplit[0]), 0);
				
				//custom super cooldown
				myItem.buildTime *= TeamA._instance.buff.superCooldownBuff;
				
				GameObject newPriceControler 	= Instantiate(Resources.Load("Prefab/GUI/In/Label_Price")) as GameObject;
				newPriceControler.transform.parent = temp.transform;
				newPriceControler.transform.localPosition = new Vector3(38, -40, -1)*GameController._instance.gameResolution;
				
				SpriteText newPriceControlerText = newPriceControler.GetComponent<SpriteText>();
				Util.ConfigTextWithSourceSize(newPriceControlerText, FontType.Usaf);
				// Supers show their price with a "$" prefix, unlike army prices.
				newPriceControlerText.Text = "$" + myItem.buildPrice;
				
				float value = 1;
				if(GameController._instance.languageMgr.GetLanguage() == LanguageType.ru) {
					value = 0.9f;
				}		
				newPriceControlerText.CharacterSpacing*=value;
				
				//resize UI
				if(GameController._instance.deviceGen == GameController.DeviceGen._1x) {
					Util.ResetUISize(temp.transform);
				}
				
				tarPos.x += gap;
				filledSlotCnt ++;
			}
		}
		
		// Pads up to three super tiles with placeholder backgrounds.
		for(;filledSlotCnt < 3; filledSlotCnt++) {
			temp = Instantiate(Resources.Load("Prefab/GUI/In/BuildBG_Super")) as GameObject;
			temp.GetComponent<PackedSprite>().RenderCamera = camera;
			temp.transform.parent = tempParent;
			temp.transform.localPosition = tarPos * GameController._instance.gameResolution;
			temp.GetComponent<PackedSprite>().SetSize(82*GameController._instance.gameResolution, 82*GameController._instance.gameResolution);
			
			tarPos.x += gap;
		}
	}
	
	/// <summary>
	/// Places both teams' skill rows above the screen, applies their buffs, consumes the player's
	/// used skills, and then either removes the rows or animates them in through DoTech2.
	/// </summary>
	private void EuipSkill()
	{
		if(GameController._instance.deviceGen == GameController.DeviceGen._hd) {
			// The _hd device uses a fixed layout scaled by resolution. Others position from the
			// live screen width, e.g. width 960 on iOS gives x = -480+35 = -445.
			transform.Find("GamePanel/Skill").localPosition = new Vector3(-452, 150, -10)*GameController._instance.gameResolution;
		} else {
			if(GameController._instance.deviceGen == GameController.DeviceGen._1x) {
				transform.Find("GamePanel/Skill").localPosition = new Vector3((-UnityEngine.Screen.width+35)*0.5f, 100, -10) ;
			} else if(GameController._instance.deviceGen == GameController.DeviceGen._kindle) {
				transform.Find("GamePanel/Skill").localPosition = new Vector3(-UnityEngine.Screen.width*0.5f + 35, 100, -10) ;
			} else {
				transform.Find("GamePanel/Skill").localPosition = new Vector3(-UnityEngine.Screen.width*0.5f + 35, 200, -10) ;
			}
		}
		
		string path = "Prefab/GUI/In/Skill/";
		GameObject temp;
		Vector3 tarPos = Vector3.zero;
		
		int cnt = 0;
		string skillProgress, skillName;
		int totalSkillCnt = 0;
		int level;
		
		Transform tempParent = transform.Find("GamePanel/SkillA");
		// HD computes as if the screen were 1024 wide. For example, SkillA x = -512+170 = -342.
		// The y of 500*gameResolution keeps the row off screen until DoTech2 slides it down.
		float tempScreenWidth = UnityEngine.Screen.width;
		if(GameController._instance.deviceGen == GameController.DeviceGen._hd) {
			tempScreenWidth = 1024;
		}
		tempParent.localPosition = new Vector3(-tempScreenWidth/2+170, 500*GameController._instance.gameResolution, -10);
		foreach(string s in Player._instance.skillSlots) {
			// Locked and empty slots are skipped. The rest hold the skill name in their first two
			// characters and a level digit in their fourth, e.g. name "ab" and level "3".
			if(s != null && s != BaseData.SLOT_LOCK && s != BaseData.SLOT_EMPTY) {
				Debug.Log(s);
				skillProgress = s.Substring(3, 1);
				skillName = s.Substring(0, 2);
				
				
				temp 					= Instantiate(Resources.Load(path + skillName)) as GameObject;
				temp.GetComponent<PackedSprite>().RenderCamera = camera;
				temp.name = cnt.ToString();
				temp.transform.parent	= tempParent;
				temp.transform.localPosition 	= tarPos;
				temp.GetComponent<PackedSprite>().SetSize(36*GameController._instance.gameResolution, 36*GameController._instance.gameResolution);
				level = int.Parse(skillProgress);
				// Level 1 plays animation frame 0, so level 3 shows frame 2.
				temp.GetComponent<PackedSprite>().DoAnim(level-1);
		
				temp.transform.Find("Level").GetComponent<SpriteText>().Hide(true);
				
				TeamA._instance.buff.AddSkillBuff(skillName, level);
				
				Debug.Log("Use " + skillName + "_" + skillProgress);
				// ht_skill counts how many of each skill and level remain. Using one decrements
				// it, e.g. 3 becomes 2, and a count of 1 or less becomes 0.
				level = (int)Player._instance.ht_skill[skillName + "_" + skillProgress];
				if(level > 1) {
					Player._instance.ht_skill[skillName + "_" + skillProgress] = --level;
				} else {
					Player._instance.ht_skill[skillName + "_" + skillProgress] = 0;
				}
				
				// The used skill's own slot is emptied, whatever locked or empty slots precede it.
				Player._instance.skillSlots[System.Array.IndexOf(Player._instance.skillSlots, s)] = BaseData.SLOT_EMPTY;
				
				// Player icons run rightwards 50*gameResolution apart; the opponent's run
				// leftwards.
				tarPos.x += 50*GameController._instance.gameResolution;
				cnt ++;
			}
		}
		
		totalSkillCnt += cnt;
		// Equipping exactly four skills reports the MASTER achievement once.
		if(cnt == 4 && !Player._instance.achievementMgr.GetAchievement(AchievementMgr.ACHIEVEMENT.MASTER)) {
			Player._instance.achievementMgr.ReportAchievement(AchievementMgr.ACHIEVEMENT.MASTER);
		}
		//next is team 2
		cnt = 0;
		tarPos.x = 0;
		
		tempParent = transform.Find("GamePanel/SkillB");
		tempScreenWidth = UnityEngine.Screen.width;
		if(GameController._instance.deviceGen == GameController.DeviceGen._hd) {
			tempScreenWidth = 1024;
		}
		tempParent.localPosition = new Vector3(tempScreenWidth/2-60, 500*GameController._instance.gameResolution, -10);
		// The opponent's skills arrive as one '&'-separated string with the same layout per entry.
		// A null string means no opponent skills.
		string skillStr = TeamB.getSkillStr();
		if(skillStr != null) {
			string[] skillStrA = skillStr.Split('&');
			
			
			foreach(string s in skillStrA) {
					Debug.Log(s);
					skillProgress = s.Substring(3, 1);
					skillName = s.Substring(0, 2);
					
					temp 					= Instantiate(Resources.Load(path + skillName)) as GameObject;
					temp.GetComponent<PackedSprite>().RenderCamera = camera;
					temp.name = cnt.ToString();
					temp.transform.parent	= tempParent;
					temp.transform.localPosition 	= tarPos;
					temp.GetComponent<PackedSprite>().SetSize(36*GameController._instance.gameResolution, 36*GameController._instance.gameResolution);
					level = int.Parse(skillProgress);
					temp.GetComponent<PackedSprite>().DoAnim(level-1);
					
					temp.transform.Find("Level").GetComponent<SpriteText>().Hide(true);
					
					TeamB._instance.buff.AddSkillBuff(skillName, level);
					
					tarPos.x -= 50*GameController._instance.gameResolution;
					cnt ++;
			}
		}
		
		totalSkillCnt += cnt;
		
		// Order matters here. TeamB first absorbs TeamA's enemy buffs, and then TeamA's enemy
		// buffs add TeamB's new totals. For example, with A.enemyAttack 0.1 and B.attack 0.2, B
		// becomes 0.3 and A.enemyAttack becomes 0.4.
		TeamB._instance.buff.attackBuff += TeamA._instance.buff.enermyAttackBuff;
		TeamB._instance.buff.healthBuff += TeamA._instance.buff.enermyHealthBuff;

		TeamA._instance.buff.enermyAttackBuff += TeamB._instance.buff.attackBuff;
		TeamA._instance.buff.enermyHealthBuff += TeamB._instance.buff.healthBuff;
		
		// When neither side used a skill, both rows are destroyed right away. Otherwise DoTech2
		// animates them.
		if(totalSkillCnt == 0) {
			Destroy(transform.Find("GamePanel/SkillA").gameObject);
			// tempParent points at SkillB by now.
			Destroy(tempParent.gameObject);
			GameController._instance.GC();
		} else {
			StartCoroutine(DoTech2());
		}
	}
	
	/// <summary>
	/// WaitForSeconds uses scaled time, so pausing (timeScale 0) also delays this sequence.
	/// </summary>
	IEnumerator DoTech2() {
		yield return new WaitForSeconds(6);
		
		Transform skillATrans = transform.Find("GamePanel/SkillA");
		Transform skillBTrans = transform.Find("GamePanel/SkillB");
		
		int tarY;
		// Target heights: HD 370, Kindle 240 or 260 depending on a 580-pixel height, and 290
		// otherwise, all scaled by resolution.
		if(GameController._instance.deviceGen == GameController.DeviceGen._hd) {
			tarY = 370;
		} else if(GameController._instance.deviceGen == GameController.DeviceGen._kindle) {
			if(UnityEngine.Screen.height == 580 ) {
				tarY = 240;
			} else{
				tarY = 260;
			}
		} else {
			tarY = 290;
		}
		
		iTween.MoveTo(skillATrans.gameObject, iTween.Hash("y", tarY*GameController._instance.gameResolution, "time", 0.5f, "easetype", iTween.EaseType.linear, "islocal", true));
		iTween.MoveTo(skillBTrans.gameObject, iTween.Hash("y", tarY*GameController._instance.gameResolution, "time", 0.5f, "easetype", iTween.EaseType.linear, "islocal", true));
		
		yield return new WaitForSeconds(0.5f);
		MessageManager._instance.Message(GameController._instance.languageMgr.TextStrings["SKILL_USED"], MessageManager.yellowColor);
		yield return new WaitForSeconds(4.0f);
		
		// The stops run after the 0.5 s move has long finished, so they only make sure no tween
		// stays on the rows.
		iTween.Stop(transform.Find("GamePanel/SkillA").gameObject);
		
		iTween.Stop(transform.Find("GamePanel/SkillB").gameObject);
		
		GameController._instance.GC();
	}
	
	/// <summary>
	/// N0 adds group separators and no decimals. For example, 12345 shows as "12,345" in a culture
	/// that uses commas.
	/// </summary>
	public void RefreshGoldText() {
		if(_goldText != null) {
			_goldText.Text = string.Format("{0:N0}", Player._instance.gold);
		}
	}
	
	/// <summary>
	/// Whitens each buildable item the player can afford and blackens the rest. Gold items compare
	/// against Player gold and others against current power. Items with ifCanBuild false are left
	/// as they are.
	/// </summary>
	public void RefreshItems() {
		foreach(Item t in items) {
			if(t.ifCanBuild) {
				if(t.ifUseGold) {
					if(Player._instance.gold >= t.buildPrice) {
						t.SetWhite();
					} else {
                        t.SetBlack();
                    }
                } else {
					if(PowerScript._instance.currentPower >= t.buildPrice) {
                        t.SetWhite();
                    } else {
                        t.SetBlack();
                    }
                }
            }
        }
    }
	
	/// <summary>
	/// Spawns the super's effect prefab at the button position and parents it under
	/// GamePanel/Skill, one of three vertical slots named "0" to "2".
	/// </summary>
	public void PopSuperBuild(Item item) {
		GameObject tempObj = Instantiate(Resources.Load("Prefab/GUI/In/SuperSpawn/" + item.itemCode), item.transform.position, Quaternion.identity) as GameObject;
		
		Transform parent = transform.Find("GamePanel/Skill");
		int freeSlotIndex = 0;
		// The loop keeps the highest free index. For example, if "0" and "2" exist, only 1 is free
		// and is used. If none is free, the index stays 0 and the name is not changed.
		for(int i = 0; i < 3; ++i) {
			if(parent.Find(i.ToString()) == null) {
				freeSlotIndex = i;
				tempObj.name = i.ToString();
			}
		}
		tempObj.transform.parent = parent;
		if(GameController._instance.deviceGen == GameController.DeviceGen._1x) {
			Util.ResetUI(tempObj.transform);
		}
		
		// Each slot is 75 units lower, e.g. index 2 sits at y = -150 * gameResolution.
		Vector3 tarPos = new Vector3(5, -freeSlotIndex*75, 0)*GameController._instance.gameResolution;
		tempObj.GetComponent<SuperSpawner>().Init(item, tarPos);
	}
	
	/// <summary>
	/// Fills the info card from BaseData.ARMY_DATA for the item's code. Entries 2, 4 and 5 feed the
	/// attack, health and speed bars, and entries 6 and 7 pick badge frames.
	/// </summary>
	public void ShowItemInfo(Item item, bool ifAddExp, bool ifLevelUp) {
		int[] itemInfoArr = (int[])BaseData.ARMY_DATA[item.itemCode];
		
		switch(item.itemType) {
			case ITEM_TYPE.NORMAL:
				//attack
				_attr1Text.transform.GetComponentInChildren<UIProgressBar>().Value = itemInfoArr[2] / 150f;
				//health
				_attr2Text.transform.GetComponentInChildren<UIProgressBar>().Value = itemInfoArr[4] / 200f;
				//speed
				_attr3Text.transform.GetComponentInChildren<UIProgressBar>().Value = itemInfoArr[5] / 500f;
				//exp
				_attr4Text.transform.GetComponentInChildren<UIProgressBar>().Value = item.GetExpProcess();
				break;
				
			case ITEM_TYPE.SUPER:
				_attr1Text.transform.GetComponentInChildren<UIProgressBar>().Value = itemInfoArr[2] / 150f;
				_attr2Text.transform.GetComponentInChildren<UIProgressBar>().Value = itemInfoArr[4] / 200f;
				_attr3Text.transform.GetComponentInChildren<UIProgressBar>().Value = itemInfoArr[5] / 500f;
				_attr4Text.transform.GetComponentInChildren<UIProgressBar>().Value = item.GetExpProcess();
				break;
				
			case ITEM_TYPE.AIRCRAFT:
				//attack
				_attr1Text.transform.GetComponentInChildren<UIProgressBar>().Value = itemInfoArr[2] / 150f;
				//health
				_attr2Text.transform.GetComponentInChildren<UIProgressBar>().Value = itemInfoArr[4] / 200f;
				//speed
				_attr3Text.transform.GetComponentInChildren<UIProgressBar>().Value = itemInfoArr[5] / 500f;
				//exp
				_attr4Text.transform.GetComponentInChildren<UIProgressBar>().Value = item.GetExpProcess();
				break;
				
			case ITEM_TYPE.DEFENCE:
				//attack
				_attr1Text.transform.GetComponentInChildren<UIProgressBar>().Value = itemInfoArr[2] / 150f;
				//health
				_attr2Text.transform.GetComponentInChildren<UIProgressBar>().Value = itemInfoArr[4] / 200f;
				//speed
				_attr3Text.transform.GetComponentInChildren<UIProgressBar>().Value = itemInfoArr[5] / 500f;
				//exp
				_attr4Text.transform.GetComponentInChildren<UIProgressBar>().Value = item.GetExpProcess();
				break;
				
			default:
				break;
		}
		
		_attr1Text.Text = GameController._instance.languageMgr.TextStrings["ATTACK"];
		_attr2Text.Text = GameController._instance.languageMgr.TextStrings["HEALTH"];
		_attr3Text.Text = GameController._instance.languageMgr.TextStrings["SPEED"];
		_attr4Text.Text = GameController._instance.languageMgr.TextStrings["EXP"];
		
		_lvText.Text = "LV " + item.level;
		// Relies on armyNameHT holding every code from the build rows. Any other code shows null.
		_nameText.Text = (string)armyNameHT[item.itemCode];

		Transform gamePanelTrans = transform.Find("GamePanel");
		Transform spriteItemTrans = gamePanelTrans.Find("Sprite_Item");
		
		spriteItemTrans.GetComponent<PackedSprite>().DoAnim(item.itemCode);
		
		int tarFrame = itemInfoArr[6];
		PackedSprite tarAd = spriteItemTrans.Find("Sprite_Attack").GetComponent<PackedSprite>();
		// A frame value of -1 hides the badge. The attack badge is chosen by name string, while
		// the armour badge below uses a numeric index.
		if(tarFrame == -1) {
			tarAd.Hide(true);
		} else {
			tarAd.Hide(false);
			tarAd.DoAnim(tarFrame.ToString());
		}
		
		tarFrame = itemInfoArr[7];
		tarAd = spriteItemTrans.Find("Sprite_Amor").GetComponent<PackedSprite>();
		if(tarFrame == -1) {
			tarAd.Hide(true);
		} else {
			tarAd.Hide(false);
			tarAd.DoAnim(tarFrame);
		}
		
		if(ifAddExp) {
			// Spawns a pooled floating " XP" text 32*gameResolution to the right of the experience
			// label.
			GameObject pt = ObjectPoolManager.createPooled(Resources.Load("Prefab/GUI/In/PowerText") as GameObject, _attr4Text.transform.position, Quaternion.identity);
			PowerText tempText = pt.GetComponent<PowerText>();
			tempText.GetComponent<SpriteText>().SetCharacterSize(18*GameController._instance.gameResolution);
			tempText.Init(" XP", _attr4Text.transform.position+Vector3.right*32*GameController._instance.gameResolution);
		}
	}
	
	public void RefreshPopu(int curPopu, int maxPopu) {
		if(_popuText != null) {
			_popuText.Text = curPopu + "/" + maxPopu;
		}
	}
	
	/// <summary>
	/// Creates the pause panel on first use above the screen at y=1000, and on later uses calls
	/// OnBringIn instead. It then blocks touch, freezes time and zeroes BaseBody.DOWN_FORCE.
	/// </summary>
	public void PauseGame() {
		DisableButtons();
		
		if(pausePanelObj == null) {
			pausePanelObj = Instantiate(Resources.Load("Prefab/GUI/In/Panel/PausePanel")) as GameObject;
			pausePanelObj.name = "PausePanel";
			
			pausePanelObj.transform.parent = transform;
			pausePanelObj.transform.localPosition = Vector3.up * 1000f;
		} else {
			pausePanelObj.GetComponent<PauseUI>().OnBringIn();
		}
		
		pausePanelObj.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		
		TouchScript._instance.ifHideMiniBtn(true);
		TouchScript._instance.BlockTouch(true);
		
		// A timeScale of 0 also holds scaled-time coroutines such as DoTech2 and the end panels
		// until time resumes.
		Time.timeScale = 0f;
		So.und.StopPlayCycleClip();
		
		BaseBody.DOWN_FORCE = 0;
	}

	/// <summary>
	/// Follows the same freeze sequence as PauseGame, but for the help panel.
	/// </summary>
	public void ShowInGameHelpPanel() {
		DisableButtons();
		
		if(inGameHelpPanelObj == null) {
			inGameHelpPanelObj = Instantiate(Resources.Load("Prefab/GUI/In/Panel/InGameHelpPanel")) as GameObject;
			inGameHelpPanelObj.name = "InGameHelpPanel";
			
			inGameHelpPanelObj.transform.parent = transform;
			inGameHelpPanelObj.transform.localPosition = Vector3.up * 1000f;
		} else {
			inGameHelpPanelObj.GetComponent<InGameHelpPanelUI>().OnBringIn();
		}
		
		inGameHelpPanelObj.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		
		TouchScript._instance.ifHideMiniBtn(true);
		TouchScript._instance.BlockTouch(true);
		
		Time.timeScale = 0f;
		So.und.StopPlayCycleClip();
		
		BaseBody.DOWN_FORCE = 0;
	}

	public void DismissInGameHelpPanel() {
		if(inGameHelpPanelObj != null) {
			inGameHelpPanelObj.GetComponent<InGameHelpPanelUI>().Dismiss();
		}
	}

	/// <summary>
	/// Adds the help button only once. On Kindle its position is not multiplied by gameResolution;
	/// the other devices' positions are.
	/// </summary>
	private void AddHelpButton() {
		if(transform.Find("GamePanel/Btn_Help") == null)
		{
			GameObject helpBtn	= Instantiate(Resources.Load("Prefab/GUI/In/HelpBtn")) as GameObject;
			helpBtn.transform.parent = transform.Find("GamePanel");
			
			if(GameController._instance.deviceGen == GameController.DeviceGen._kindle) {
				helpBtn.transform.localPosition = new Vector3(484f, -170f, -10);
			} else if(GameController._instance.deviceGen == GameController.DeviceGen._1x) {
				helpBtn.GetComponent<UIButton>().SetSize(29.5f, 20.5f);
				helpBtn.transform.localPosition = new Vector3(456.9f, -152f, -10)*GameController._instance.gameResolution;
			} else {
				helpBtn.transform.localPosition = new Vector3(456.9f, -160f, -10)*GameController._instance.gameResolution;
			}
			
			helpBtn.GetComponent<UIButton>().AddInputDelegate(HelpBtnTap);
		}
	}
	
	public void HelpBtnTap(ref POINTER_INFO ptr) {
        if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			ShowInGameHelpPanel();
		}
	}
	
	/// <summary>
	/// The camera fades to black over 1 s after a 2 s delay, then calls FadeOn with ifWin. In
	/// parallel, the coroutine builds the end panel at 2.5 s, while the screen is mostly dark.
	/// </summary>
	public void EndInTime(bool ifWin, float delayTime) {
		iTween.CameraFadeAdd();
		iTween.CameraFadeTo(iTween.Hash("amount", 1f, "time", 1f, "delay", 2f, "oncomplete", "FadeOn", "easetype", iTween.EaseType.linear, "oncompletetarget", gameObject, "oncompleteparams", ifWin));
		
		if(ifWin) {
			StartCoroutine(PopSuccessPanel());
		} else {
			StartCoroutine(PopFailedPanel());
		}
	}
	
	/// <summary>
	/// Holds black for another 0.5 s, removes the game panel and touch object through DoClean2, and
	/// adds the end background at depth 199. FadeDestroy then lifts the fade.
	/// </summary>
	private void FadeOn(bool ifWin) {
		iTween.CameraFadeTo(iTween.Hash("amount", 1f, "time", 0.5f, "oncomplete", "FadeDestroy", "oncompletetarget", gameObject, "oncompleteparams", ifWin));
		
		DoClean2();
		
		GameObject BG = Instantiate(Resources.Load("Prefab/GUI/In/Panel/EndBG")) as GameObject;
		BG.name = "BackBG";
		BG.transform.parent = transform;
		BG.transform.localPosition = Vector3.forward*199;
		
		if(GameController._instance.deviceGen == GameController.DeviceGen._hd) {
			BG.GetComponent<SimpleSprite>().SetSize(1080, 720);
		}else if(GameController._instance.deviceGen == GameController.DeviceGen._kindle) {
			SimpleSprite tempSimpleSp = BG.GetComponent<SimpleSprite>();
			tempSimpleSp.SetSize(1024, 687);
			tempSimpleSp.SetPixelDimensions(1024, 512);
			// Kindle and _1x backgrounds are resized and given their pixel dimensions and UV
			// rectangle before UpdateUVs refreshes them. HD is only resized.
			tempSimpleSp.SetUVs(new Rect(0, 1, 1, 1));
			tempSimpleSp.UpdateUVs();
		} else if(GameController._instance.deviceGen == GameController.DeviceGen._1x) {
			SimpleSprite tempSimpleSp = BG.GetComponent<SimpleSprite>();
			tempSimpleSp.SetSize(480, 320);
			tempSimpleSp.SetPixelDimensions(512, 512);
			tempSimpleSp.SetUVs(new Rect(0, 1, 1, 1));
			tempSimpleSp.UpdateUVs();
		}
	}
	
	private void FadeDestroy(bool ifWin) {
		iTween.CameraFadeDestroy();
		
		// GameEndUI is expected on one of the end panels created by PopSuccessPanel or
		// PopFailedPanel.
		transform.GetComponentInChildren<GameEndUI>().Init(ifWin);
	}
	
	IEnumerator PopSuccessPanel() {
		yield return new WaitForSeconds(2.5f);
		
		// Any BuilderUI2 on this object is removed before the result panel appears.
		BuilderUI2 ui = GetComponent<BuilderUI2>();
		if(ui != null) {
			Destroy(ui);
		}
		
		GameObject successPanel = Instantiate(Resources.Load("Prefab/GUI/In/Panel/SuccessPanel")) as GameObject;
		successPanel.transform.parent = transform;
		successPanel.transform.localPosition = Vector3.up * 1000f;
		panelMgr.AddChild(successPanel);
		successPanel.name = "SuccessPanel";
		
		// The game panel is taken out of panelMgr here; DoClean2 destroys it later from FadeOn.
		panelMgr.RemoveChild(transform.Find("GamePanel").gameObject);
		
		DoClean();
		
		So.und.playSound(Resources.Load("Sound/10_Other/You_Win") as AudioClip);
		
		yield return null;
	}
	
	IEnumerator PopFailedPanel() {
		yield return new WaitForSeconds(2.5f);
		
		BuilderUI2 ui = GetComponent<BuilderUI2>();
		if(ui != null) {
			Destroy(ui);
		}
		
		GameObject failedPanel = Instantiate(Resources.Load("Prefab/GUI/In/Panel/FailedPanel")) as GameObject;
		failedPanel.transform.parent = transform;
		failedPanel.transform.localPosition = Vector3.up * 1000f;
		panelMgr.AddChild(failedPanel);
		failedPanel.name = "FailedPanel";
		
		DoClean();
		
		panelMgr.RemoveChild(transform.Find("GamePanel").gameObject);
		
		So.und.playSound(Resources.Load("Sound/10_Other/You_Lose") as AudioClip);
		
		yield return null;
	}
	
	/// <summary>
	/// Tears down the battle: stops war audio, destroys the opponent, base camps, minimap, terrain,
	/// pool and every BaseBody, clears explosions, and then calls GameController's GC.
	/// </summary>
	private void DoClean() {
		
		Debug.Log("DoClean");
		So.und.SetInWar(false);
		So.und.StopPlayCycleClip();
		So.und.ClearMyAudioSourceHashtable();
		
		Destroy(GameObject.Find("TeamB"));
		Destroy(GameObject.Find("Basecamps"));
		
		GameObject.Find("Camera2D").GetComponent<TouchScript>().enabled = false;
		Destroy(MiniMap._instance);

		// The terrain object is named after the loaded scene plus "_Terrain".
		GameObject tempTerrain = GameObject.Find(GameController._instance.scene_to_load + "_Terrain");
		if(tempTerrain != null) {
			Destroy(tempTerrain);
		}
		
		GameObject gopoolObj = GameObject.Find("GOPool");
		if(gopoolObj != null) {
			Destroy(gopoolObj);
		}
		
		BaseBody[] bodies = (BaseBody[])FindObjectsOfType(typeof(BaseBody));
		foreach(BaseBody b in bodies) {
			Destroy(b.gameObject);
		}
		
		ExplosionManager.Clear();
		
		GameController._instance.GC();
	}
	
	/// <summary>
	/// Removes the game panel and UI camera slot 1, and makes this camera the UI ray camera. It is
	/// tagged MainCamera and given an AudioListener once the TouchScript object is destroyed.
	/// </summary>
	private void DoClean2() {
		Destroy(transform.Find("GamePanel").gameObject);
			
		UIManager.instance.RemoveCamera(1);
		UIManager.instance.rayCamera = camera;
		
		Destroy(TouchScript._instance.gameObject);
		camera.tag = "MainCamera";
		gameObject.AddComponent<AudioListener>();
		
	}
	
	public Vector3 GetGoldTextPos() {
		// Returns the label's world position, not its local one.
		return _goldText.transform.position;
	}
	
	public Vector3 GetPowerTextPos() {
		return _powerText.transform.position;
	}
	
	private GameObject iap_panel;
	/// <summary>
	/// Creates the IAP panel once under this HUD. Later calls reuse it, dismissing whatever panel
	/// is current before bringing the IAP panel in.
	/// </summary>
	public void PopIAP() {
		if(iap_panel == null) {
			iap_panel = Instantiate(Resources.Load("Prefab/GUI/IAPPanel")) as GameObject;
			iap_panel.transform.parent = _instance.transform;
			iap_panel.name = "IAPPanel";
		}
		Debug.Log(panelMgr.CurrentPanel);
		panelMgr.CurrentPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
		
		iap_panel.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
	}
	
	/// <summary>
	/// After 150 s of scaled time, it shows a message if MessageManager still exists. The formatted
	/// string is used as the key into TextStrings.
	/// </summary>
	IEnumerator ShowAdMsg() {
		yield return new WaitForSeconds(150);
		if(MessageManager._instance != null) {
			int goldAd = GameController._instance.ifFirstClickAD() ? 10000: 5000;
			MessageManager._instance.Message(GameController._instance.languageMgr.TextStrings[string.Format("Click and remove the little AD, and you will get extra 5000 golds!", goldAd)]);
		}
	}
	
	/// <summary>
	/// Waits delayTime seconds of scaled time before asking GameController to hide the banner.
	/// </summary>
	IEnumerator HideAd(int delayTime) {
		yield return new WaitForSeconds(delayTime);
		GameController._instance.HideBanner(true);
	}
}
