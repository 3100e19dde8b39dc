/*
 * Drives the player profile screen. Awake caches its labels and the army list, loads the
 * material's texture and resizes parts for the device generation. Start sets the fonts and the
 * fixed localized captions. Init runs each time the screen is shown and fills in the name, gold,
 * XP bar, title medal, rank, win and kill counts, the seventeen army slots and the skill cards,
 * while playing the slide-in animation. GoBack slides the screen out, then DoGoBack returns to the
 * panel before it. OnDestroy releases the texture that Awake loaded.
 */
using UnityEngine;

public class ProfileUI : MonoBehaviour
{
	/// <summary>
	/// Its texture is loaded in Awake only when it is empty, and it is set back to null in
	/// OnDestroy.
	/// </summary>
	public Material profileMat;
	// Common Font
	private SpriteText _label_profile;
	private SpriteText _label_data;
	private SpriteText _label_skill;
	private SpriteText _label_army;
	
	// Personal
	private SpriteText _label_name;
	private SpriteText _label_gold;
	private SpriteText _label_player_title;
	
	// Rank
	private SpriteText _label_xp;
	
	// Army
	private UIScrollList _list;
	/// <summary>
	/// These are collected once in Awake, while they are still children of List_Army, so Init can
	/// put them back after emptying the list.
	/// </summary>
	private UIListItemContainer[] _items;
	
	
	void Awake()
	{
		// The atlas path is built from the device's resolution folder and the material's own name.
		if(profileMat.mainTexture == null)
			profileMat.mainTexture = Resources.Load("Atlas/"+ GameController._instance.resolutionAppend +"/"+ profileMat.name) as Texture;
		
		_label_profile = transform.Find("InfoBG/Label_Profile").GetComponent<SpriteText>();
		_label_data = transform.Find("InfoBG/Label_Data").GetComponent<SpriteText>();
		_label_skill = transform.Find("InfoBG/Label_Skill").GetComponent<SpriteText>();
		_label_army = transform.Find("InfoBG/Label_Army").GetComponent<SpriteText>();
		
		_label_name = transform.Find("InfoBG/Label_Name").GetComponent<SpriteText>();
		_label_gold = transform.Find("InfoBG/Label_Gold").GetComponent<SpriteText>();
		_label_player_title = transform.Find("InfoBG/Label_Player_Title").GetComponent<SpriteText>();
		_label_xp = transform.Find("InfoBG/Label_Xp").GetComponent<SpriteText>();
		
		_list = transform.Find("InfoBG/List_Army").GetComponent<UIScrollList>();
		_items = transform.Find("InfoBG/List_Army").GetComponentsInChildren<UIListItemContainer>();
		
		// update ui----------------------------
		if (GameController._instance.deviceGen == GameController.DeviceGen._1x)
		{
			// Only the _1x device generation rescales the list, slider and title width by
			// gameResolution. The other generations only resize the background.
			Util.ResetUI (transform);
			
			// viewableArea is multiplied before SetViewableAreaPixelDimensions reads it, so the
			// list is sized in scaled pixels.
			_list.viewableArea*= GameController._instance.gameResolution;
			_list.itemSpacing = 10f;
			_list.SetViewableAreaPixelDimensions( Camera.main, (int)_list.viewableArea.x, (int)_list.viewableArea.y);
			
			UISlider _slider =  transform.Find("InfoBG/Slider").GetComponent<UISlider>();
			_slider.SetSize(152.5f, 10.5f);
			_slider.stopKnobFromEdge *=  GameController._instance.gameResolution;
			_slider.knobSize *=  GameController._instance.gameResolution;
			
			_label_player_title.maxWidth *= GameController._instance.gameResolution;
		}
		else if( GameController._instance.deviceGen == GameController.DeviceGen._kindle )
		{
			transform.Find("ShopMainBG").GetComponent<SimpleSprite>().SetSize(1024f, 687f);
		}
		else if( GameController._instance.deviceGen == GameController.DeviceGen._hd )
		{
			transform.Find("ShopMainBG").GetComponent<SimpleSprite>().SetSize(1080f, 720f);
		}
		else if( GameController._instance.deviceGen == GameController.DeviceGen._2x )
		{
			// The 960x640 base is scaled by bgResolutionRatio; a ratio of 1.5 gives 1440x960.
			transform.Find("ShopMainBG").GetComponent<SimpleSprite>().SetSize(960f*GameController._instance.bgResolutionRatio, 640f*GameController._instance.bgResolutionRatio);
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		SpriteText[] _texts = transform.GetComponentsInChildren<SpriteText>();
		foreach( SpriteText _text in _texts)
		{
			// The sixth character of each font name chooses between the two font types, so every
			// SpriteText font name needs at least six characters.
			if( _text.font.name[5] == 'I' )
			{
				Util.ConfigTextWithFinalSize(_text, FontType.Inail);
			}
			else
			{
				Util.ConfigTextWithFinalSize(_text, FontType.Usaf);
			}
		}
		
		_label_profile.Text = GameController._instance.languageMgr.TextStrings["PERSONAL"];
		_label_data.Text = GameController._instance.languageMgr.TextStrings["DATA"];
		_label_army.Text = GameController._instance.languageMgr.TextStrings["FORCES"];
		_label_skill.Text = GameController._instance.languageMgr.TextStrings["YOUR_SKILL"];
		
		transform.Find("InfoBG/Btn_Back/Label_Back").GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["BACK"];
		
		// German strings get a 10% smaller character size on the Kill and Medal captions.
		if( GameController._instance.languageMgr.GetLanguage() == LanguageType.de ){
			SpriteText shrunkLabel = transform.Find("InfoBG/Label_Kill").GetComponent<SpriteText>();
			shrunkLabel.SetCharacterSize(shrunkLabel.characterSize*0.9f);
			
			shrunkLabel = transform.Find("InfoBG/Label_Medal").GetComponent<SpriteText>();
			shrunkLabel.SetCharacterSize(shrunkLabel.characterSize*0.9f);
		}
	}
	
	public void Init()
	{	
		
		OnBringInAction();
		// On a repeat showing, the list is emptied and each cached item is put back under the
		// list's transform and reactivated, so the lookups by slot name below find them again.
		if(_list.Count > 0 )
		{
			_list.ClearList(false);
			foreach(UIListItemContainer item in _items)
			{
				item.transform.parent = _list.transform;
				item.gameObject.SetActiveRecursively(true);
			}
			
		}
	
		PackedSprite _profile_medal_img = transform.Find("InfoBG/Title").GetComponent<PackedSprite>();
		
		// This one level value feeds the name line, the XP bar, the title medal and the skill
		// cards.
		int level = Util.GetCommanderLevel(Player._instance.exp);
		_label_name.Text = Player._instance.playerName + " " + GameController._instance.languageMgr.TextStrings["LV"]+ " "+ MessageManager.greenColor+level;
		_label_gold.Text = GameController._instance.languageMgr.TextStrings["GOLD"]+":RGBA(1,0.894,0,1)"+Player._instance.GetFormatGold();
		
		_label_xp.Text = GameController._instance.languageMgr.TextStrings["EXP"];
		transform.Find("InfoBG/Bar_Xp").GetComponent<UIProgressBar>().Value = Util.GetLevelProcess(Player._instance.exp, level);
		
		transform.Find("InfoBG/Label_Medal").GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["MEDAL"];
		transform.Find("InfoBG/Label_Medal_Val").GetComponent<SpriteText>().Text = Player._instance.medal.ToString();
		
		// Max level
		if( level > 18 )
		{
			_label_player_title.Text = GameController._instance.languageMgr.TextStrings["TITLE_10"];
			// Past level 18 the title stays at TITLE_10 and the medal sprite shows frame 10.
			_profile_medal_img.DoAnim(10);
		}
		else
		{
			// Each title covers two levels: level 7 gives ceil(3.5) = 4, so TITLE_4 with medal
			// frame 3.
			int titleIndex = Mathf.CeilToInt(level/2.0f);
			_label_player_title.Text = GameController._instance.languageMgr.TextStrings["TITLE_"+titleIndex];
			_profile_medal_img.DoAnim(titleIndex-1);
		}
		
		if( GameController._instance.deviceGen == GameController.DeviceGen._kindle )
		{
			transform.Find("InfoBG/Label_Rank").GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["GOLD_MEDAL"];
			// On Kindle this slot shows the gold medal count out of 20 in place of the online
			// rank.
			transform.Find("InfoBG/Label_Rank_Val").GetComponent<SpriteText>().Text = Util.ifGetGoldMedalCnt()+"/20";
		}
		else
		{
			transform.Find("InfoBG/Label_Rank").GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["RANK"];
		
			// A rank of zero or below shows "?".
			if(Player._instance.player_rank <= 0)
				transform.Find("InfoBG/Label_Rank_Val").GetComponent<SpriteText>().Text ="?";
			else
				transform.Find("InfoBG/Label_Rank_Val").GetComponent<SpriteText>().Text = Player._instance.player_rank.ToString();
		}
		
		transform.Find("InfoBG/Label_Win").GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["WIN"];
		transform.Find("InfoBG/Label_Win_Val").GetComponent<SpriteText>().Text = Player._instance.win_online.ToString();
		
		transform.Find("InfoBG/Label_Kill").GetComponent<SpriteText>().Text =  GameController._instance.languageMgr.TextStrings["KILL"];
		transform.Find("InfoBG/Label_Kill_Val").GetComponent<SpriteText>().Text = Player._instance.killed.ToString();
		
		string[] arryCodeCountry = null;
		// Each faction gets eleven unit codes, one for each of list slots "1" to "11"; the default
		// case uses the BLUFOR set.
		switch( Player._instance.countryId )
		{
		case Country.BLUFOR:
			arryCodeCountry = new string[]{"E1","E2","E3","T1","T2","T3","F2","F4","F5","C2","C3" };
			break;
		case Country.OPFOR:
			arryCodeCountry = new string[]{"E1","E2","E3","T1","T2","F1","T5","F4","F5","C2","C3" };
			break;
		case Country.INDFOR:
			arryCodeCountry = new string[]{"E1","E2","E3","T1","T3","F1","T4","F4","F5","C2","C3" };
			break;
		case Country.REDFOR:
			arryCodeCountry = new string[]{"E1","E2","E3","T1","T2","T3","F1","T6","F3","C2","C3" };
			break;
		default:
			arryCodeCountry = new string[]{"E1","E2","E3","T1","T2","T3","F2","F4","F5","C2","C3" };
			break;
		}
		
		string[] _names;
		Transform _name;
		float _value;
		// The 11 must match the length of every code array and the slot names under the list.
		for( int i = 0; i < 11; i++ )
		{
			// A localized entry can hold one name for all factions, or several joined by '&', in
			// which case the player's countryId picks one.
			_names = GameController._instance.languageMgr.TextStrings[arryCodeCountry[i]].Split(new char[]{'&'});
			_name = _list.transform.Find((i+1)+"/Name");
			
			if(_names.Length == 1 ) _name.GetComponent<SpriteText>().Text =_names[0];
			else _name.GetComponent<SpriteText>().Text = _names[(int)Player._instance.countryId];
			
			// Each code must be a key in ht_army whose value is a comma-separated string; only its
			// first field, read as a number, is used.
			_value = float.Parse( ((string)Player._instance.ht_army[arryCodeCountry[i]]).Split(new char[]{','})[0]);
			// A stored value of 5 fills the bar to 6/13, about 0.46; a value of 12 fills it
			// completely.
			_name.parent.Find("XpBar").GetComponent<UIProgressBar>().Value = (_value+1)/13;
			_list.AddItem(_name.parent.gameObject);
		}
		
		string[] M_name = new string[]{"M1","M2","M3","M4","M5","M6"};
		// The six M codes go into slots "12" to "17" and use the same name for every faction.
		for( int i = 0 ; i< 6; i ++)
		{
			_name = _list.transform.Find((i+12)+"/Name");
			_name.GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["M"+(i+1)];
			
			_value = float.Parse( ((string)Player._instance.ht_army[M_name[i]]).Split(new char[]{','})[0]);
			
			_name.parent.Find("XpBar").GetComponent<UIProgressBar>().Value = (_value+1)/13;
			_list.AddItem(_name.parent.gameObject);
		}
		
		// The country value minus one is used as the flag sprite's frame index.
		transform.Find("InfoBG/Sprite_Country").GetComponent<PackedSprite>().DoAnim(Player._instance.countryId-1);
		
		RefreshSkillCard(level);
		
		GameController._instance.HideBanner(true);
	}
	
	
	private void OnBringInAction()
	{
		GameObject _background = transform.Find("ShopMainBG").gameObject;
		// The background is reset to fully transparent grey unless it is already at alpha 0, so
		// the half-second fade always starts from invisible.
		if(_background.renderer.material.color.a != 0 )
			_background.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 0f);
		iTween.FadeTo( _background, 1f, 0.5f);
		
		GameObject _infoBG = transform.Find("InfoBG").gameObject;
		// The panel starts off-screen to the left and slides to x = 0 after 0.4 seconds, once the
		// background fade is mostly done.
		_infoBG.transform.localPosition = new Vector3( -1000f, 0, 100f);
		iTween.MoveTo( _infoBG, iTween.Hash("x", 0f, "time", 0.5f, "delay", 0.4f));
	}
	
	void OnDestroy()
	{
		profileMat.mainTexture = null;
	}
	
	
	private void RefreshSkillCard( int captainLevel)
	{
		// Each card pair uses these thresholds for card levels 1 to 4. The loops add one to every
		// entry after each pair, so REPAIR uses 2, 6, 10, 14, SPEED uses 3, 7, 11, 15 and STURDY
		// uses 4, 8, 12, 16.
		int[] thresholds = new int[]{1,5,9,13};
		Transform _tableInfo = transform.Find("InfoBG/Cards");
		Transform target;
		SpriteText sLabel;
		// The level label offset is scaled by gameResolution so it sits in the same place at every
		// resolution.
		Vector3 fixedPos = new Vector3(33f * GameController._instance.gameResolution,-8f * GameController._instance.gameResolution,-5);
		bool _hide = true;
		bool _found = true;
		
		// A card unlocked since the last showing loses the grey tint and shows its level again.
		for(int n = 1; n <= 8; n++ )
		{
			// All eight cards, I1 to I8, must exist under InfoBG/Cards.
			target = _tableInfo.Find("I"+n);
			target.GetComponent<PackedSprite>().SetColor(Color.white);
			target.GetComponentInChildren<SpriteText>().Hide(false);
		}
		
		// ADD_CREDIT
		for(int i = 3; i >= 0; i-- )
		{
			// The scan runs from the highest threshold down, and _found stops it at the first one
			// met. With captainLevel 10, 13 fails and 9 passes, so both cards show frame 2 and
			// "Lv3".
			if( _found && captainLevel >= thresholds[i])
			{
				target = _tableInfo.Find("I1");
				target.GetComponent<PackedSprite>().DoAnim(i);
				sLabel = target.GetComponentInChildren<SpriteText>();
				sLabel.SetColor(Color.white);
				sLabel.Text = "Lv"+(i+1);
				sLabel.transform.localPosition = fixedPos;
				
				target = _tableInfo.Find("I2");
				target.GetComponent<PackedSprite>().DoAnim(i);
				sLabel = target.GetComponentInChildren<SpriteText>();
				sLabel.SetColor(Color.white);
				sLabel.Text = "Lv"+(i+1);
				sLabel.transform.localPosition = fixedPos;
				
				_hide = false;
				_found = false;
			}
			
			// This runs on every pass, even after a match, so that the next card pair sees
			// thresholds one higher.
			thresholds[i]++;
		}
		// A captain below the lowest threshold gets both cards tinted dark grey with their labels
		// hidden.
		if(_hide)
		{
			target = _tableInfo.Find("I1");
			target.GetComponent<PackedSprite>().SetColor(new Color(0.2f,0.2f,0.2f));
			target.GetComponentInChildren<SpriteText>().Hide(true);
			
			target = _tableInfo.Find("I2");
			target.GetComponent<PackedSprite>().SetColor(new Color(0.2f,0.2f,0.2f));
			target.GetComponentInChildren<SpriteText>().Hide(true);
		}
		
		// REPAIR
		_hide = true;
		_found = true;
		// Same scan as above for the I3/I4 pair; with captainLevel 10 it matches 10 and shows Lv3.
		for(int i = 3; i >= 0; i-- )
		{
			if( _found && captainLevel >= thresholds[i])
			{
				target = _tableInfo.Find("I3");
				target.GetComponent<PackedSprite>().DoAnim(i);
				sLabel = target.GetComponentInChildren<SpriteText>();
				sLabel.SetColor(Color.white);
				sLabel.Text = "Lv"+(i+1);
				sLabel.transform.localPosition = fixedPos;
				
				target = _tableInfo.Find("I4");
				target.GetComponent<PackedSprite>().DoAnim(i);
				sLabel = target.GetComponentInChildren<SpriteText>();
				sLabel.SetColor(Color.white);
				sLabel.Text = "Lv"+(i+1);
				sLabel.transform.localPosition = fixedPos;
				_hide = false;
				_found = false;
			}
			
			thresholds[i]++;
		}
		if(_hide)
		{
			target = _tableInfo.Find("I3");
			target.GetComponent<PackedSprite>().SetColor(new Color(0.2f,0.2f,0.2f));
			target.GetComponentInChildren<SpriteText>().Hide(true);
			
			target = _tableInfo.Find("I4");
			target.GetComponent<PackedSprite>().SetColor(new Color(0.2f,0.2f,0.2f));
			target.GetComponentInChildren<SpriteText>().Hide(true);
		}
		
		
		// SPEED
		_found = true;
		_hide = true;
		// With captainLevel 10, 11 fails and 7 passes, so I5 and I6 show Lv2.
		for(int i = 3; i >= 0; i-- )
		{
			if( _found && captainLevel >= thresholds[i])
			{
				target = _tableInfo.Find("I5");
				target.GetComponent<PackedSprite>().DoAnim(i);
				sLabel = target.GetComponentInChildren<SpriteText>();
				sLabel.SetColor(Color.white);
				sLabel.Text = "Lv"+(i+1);
				sLabel.transform.localPosition = fixedPos;
				
				target = _tableInfo.Find("I6");
				target.GetComponent<PackedSprite>().DoAnim(i);
				sLabel = target.GetComponentInChildren<SpriteText>();
				sLabel.SetColor(Color.white);
				sLabel.Text = "Lv"+(i+1);
				sLabel.transform.localPosition = fixedPos;
				_hide = false;
				_found = false;
			}
			
			thresholds[i]++;
		}
		if(_hide)
		{
			target = _tableInfo.Find("I5");
			target.GetComponent<PackedSprite>().SetColor(new Color(0.2f,0.2f,0.2f));
			target.GetComponentInChildren<SpriteText>().Hide(true);
			
			target = _tableInfo.Find("I6");
			target.GetComponent<PackedSprite>().SetColor(new Color(0.2f,0.2f,0.2f));
			target.GetComponentInChildren<SpriteText>().Hide(true);
		}
		
		//STURDY
		_hide = true;
		_found = true;
		// Last pair; with captainLevel 10 it matches 8 and shows Lv2. Its increments are not used
		// by anything afterwards.
		for(int i = 3; i >= 0; i-- )
		{
			if( _found && captainLevel >= thresholds[i])
			{
				target = _tableInfo.Find("I7");
				target.GetComponent<PackedSprite>().DoAnim(i);
				sLabel = target.GetComponentInChildren<SpriteText>();
				sLabel.SetColor(Color.white);
				sLabel.Text = "Lv"+(i+1);
				sLabel.transform.localPosition = fixedPos;
				
				target = _tableInfo.Find("I8");
				target.GetComponent<PackedSprite>().DoAnim(i);
				sLabel = target.GetComponentInChildren<SpriteText>();
				sLabel.SetColor(Color.white);
				sLabel.Text = "Lv"+(i+1);
				sLabel.transform.localPosition = fixedPos;
				_hide = false;
				_found = false;
			}
			
			thresholds[i]++;
		}
		if(_hide)
		{
			target = _tableInfo.Find("I7");
			target.GetComponent<PackedSprite>().SetColor(new Color(0.2f,0.2f,0.2f));
			target.GetComponentInChildren<SpriteText>().Hide(true);
			
			target = _tableInfo.Find("I8");
			target.GetComponent<PackedSprite>().SetColor(new Color(0.2f,0.2f,0.2f));
			target.GetComponentInChildren<SpriteText>().Hide(true);
		}
	}
	
	void GoBack()
	{
		GameObject _infoBG = transform.Find("InfoBG").gameObject;
		// The panel slides off to the right, and DoGoBack runs only once that movement completes.
		iTween.MoveTo(_infoBG, iTween.Hash("x", 1000f, "time", 0.5f, "oncompletetarget", gameObject, "oncomplete","DoGoBack"));
		
		// The background fades out over 0.2 seconds after a 0.2-second delay, so it is gone at
		// about the same moment the slide ends.
		iTween.FadeTo(transform.Find("ShopMainBG").gameObject, iTween.Hash("alpha", 0f, "delay", 0.2f, "time", 0.2f));
	}
	
	private	void DoGoBack()
	{
		UIPanelManager _panelManager = transform.parent.GetComponent<UIPanelManager>();
		// The second-to-last breadcrumb is the panel being returned to, so there must be at least
		// two breadcrumbs.
		UIPanelBase panel = _panelManager.breadcrumbs[_panelManager.breadcrumbs.Count-2];
		// Any previous panel other than MainPanel is treated as BattlePanel, and that panel's
		// OnBringIn is called after MoveBack.
		if( panel.name =="MainPanel")
		{
			_panelManager.MoveBack();
			transform.parent.Find("MainPanel").GetComponent<MainUI>().OnBringIn();
		}
		else
		{
			_panelManager.MoveBack();
			transform.parent.Find("BattlePanel").GetComponent<BattleUI>().OnBringIn();
		}
		OutUIMgr._instance.PlaySwitchAudio();
	}
}
