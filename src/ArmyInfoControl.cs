/*
 * Drives a shop panel that shows one army unit's level, stats, experience bar and unlock or
 * upgrade price, and performs the purchase. Awake caches every child widget and publishes the
 * component through the static instance. InitInfo fills the localized captions, then RefreshArmy
 * renders whichever unit name is in currentArmyName. UpgradeByName reads and rewrites the same
 * 'grade,value' string in Player._instance.ht_army that RefreshArmy parses. It deducts gold,
 * notifies the ArmyTable sibling, and finally calls RefreshArmy again so the panel mirrors the
 * stored state.
 */
using UnityEngine;

public class ArmyInfoControl : MonoBehaviour
{
	/// <summary>
	/// Static handle other scripts use to reach the live panel; it is set in Awake and cleared in
	/// OnDestroy, so it is null before the panel wakes and after it is destroyed.
	/// </summary>
	public static ArmyInfoControl instance;
	/// <summary>
	/// Name of the unit shown; RefreshArmy overwrites it and UpgradeByName buys whatever it holds,
	/// so it has to be a key present in Player._instance.ht_army.
	/// </summary>
	public string currentArmyName = "E1";
	
	SpriteText _t_label_cmdName;
	SpriteText _t_label_gold;
	SpriteText _t_label_exp;
	
	SpriteText _t_label_lv2;
	SpriteText _t_label_attack;
	SpriteText _t_label_armor;
	SpriteText _t_label_speed;
	SpriteText _t_label_gold_cost;
	SpriteText _t_label_btn;
	SpriteText _t_label_more;
	
	PackedSprite armorArrowSprite;
	PackedSprite attackArrowSprite;
	
	UIProgressBar expBar;
	PackedSprite iconSprite;
	
	PackedSprite armorSprite;
	PackedSprite attackSprite;
	
	SpriteText _label_name;
	SpriteText _label_lv_from;
	SpriteText _label_lv_to;
	SpriteText _label_armor_from;
	SpriteText _label_armor_to;
	
	SpriteText _label_speed_from;
	SpriteText _label_attack_from;
	SpriteText _label_attack_to;
	SpriteText _label_cost;
	SpriteText _label_cost_val;
	
	void OnDestroy()
	{
		ArmyInfoControl.instance=null;
	}
	
	void Awake()
	{
		ArmyInfoControl.instance = this;
		
		// Every path below has to exist under this object: Find returns null for a missing child,
		// and the chained GetComponent call then throws a NullReferenceException, aborting the
		// rest of Awake.
		_t_label_cmdName = transform.Find("Label_CommanderName").GetComponent<SpriteText>();
		_t_label_gold = transform.Find("Label_Gold").GetComponent<SpriteText>();
		_t_label_exp = transform.Find("Label_Exp").GetComponent<SpriteText>();
		_t_label_lv2 = transform.Find("Label_Lv2").GetComponent<SpriteText>();
		_t_label_more = transform.Find("GetMoreBtn/Label").GetComponent<SpriteText>();
		
		_t_label_attack = transform.Find("Label_Attack").GetComponent<SpriteText>();
		_t_label_armor = transform.Find("Label_Armor").GetComponent<SpriteText>();
		_t_label_speed = transform.Find("Label_Speed").GetComponent<SpriteText>();
		
		_t_label_gold_cost = transform.Find("Label_Cost").GetComponent<SpriteText>();
		_t_label_btn = transform.Find("UpgradeBtn/Label").GetComponent<SpriteText>();
		
		armorArrowSprite = transform.Find("ArrowBlueArmor").GetComponent<PackedSprite>();
		attackArrowSprite = transform.Find("ArrowBlueAttack").GetComponent<PackedSprite>();
		
		expBar = transform.Find("ExpBar").GetComponent<UIProgressBar>();
		
		iconSprite = transform.Find("Sprite_Icon").GetComponent<PackedSprite>();
		
		armorSprite = transform.Find("Sprite_Armor").GetComponent<PackedSprite>();
		attackSprite = transform.Find("Sprite_Attack").GetComponent<PackedSprite>();
		
		_label_name = transform.Find("Label_Name").GetComponent<SpriteText>();
		_label_lv_from = transform.Find("Label_Lv_From").GetComponent<SpriteText>();
		_label_lv_to = transform.Find("Label_Lv_To").GetComponent<SpriteText>();
		_label_armor_from = transform.Find("Label_Armor_From").GetComponent<SpriteText>();
		_label_armor_to = transform.Find("Label_Armor_To").GetComponent<SpriteText>();
		
		_label_speed_from = transform.Find("Label_Speed_From").GetComponent<SpriteText>();
		_label_attack_from = transform.Find("Label_Attack_From").GetComponent<SpriteText>();
		_label_attack_to = transform.Find("Label_Attack_To").GetComponent<SpriteText>();
		
		_label_cost = transform.Find("Label_Cost").GetComponent<SpriteText>();
		_label_cost_val = transform.Find("Label_Cost_Val").GetComponent<SpriteText>();
	}

	public void InitInfo()
	{
		// Commander level is derived from total experience through Util.GetCommanderLevel; the
		// RGBA tag embedded in the string sets the colour of the level text that follows the name.
		_t_label_cmdName.Text = Player._instance.playerName+" LvRGBA(0,0.992,0,1)" + Util.GetCommanderLevel( Player._instance.exp);
		_t_label_speed.Text = GameController._instance.languageMgr.TextStrings["SPEED"]+":";
		_t_label_exp.Text = GameController._instance.languageMgr.TextStrings["EXP"];
		_t_label_attack.Text = GameController._instance.languageMgr.TextStrings["ATTACK"]+":";
		_t_label_armor.Text = GameController._instance.languageMgr.TextStrings["HEALTH"]+":";
		_t_label_more.Text = GameController._instance.languageMgr.TextStrings["MORE_GOLD"].ToUpper();
		_t_label_lv2.Text = GameController._instance.languageMgr.TextStrings["LV"].ToUpper()+":";
		_label_cost.Text = GameController._instance.languageMgr.TextStrings["GOLD"];
		
		// Renders the unit remembered in currentArmyName, so reopening the panel shows the last
		// unit viewed.
		RefreshArmy(currentArmyName);
		
		// Russian sizes scale with gameResolution while Korean sizes are absolute; only the Korean
		// branch also resizes the gold label, and other languages keep their existing sizes.
		if(GameController._instance.languageMgr.GetLanguage() == LanguageType.ru)
		{
			_t_label_cmdName.SetCharacterSize(GameController._instance.gameResolution*26);
			_label_name.SetCharacterSize(GameController._instance.gameResolution*20);
			_label_lv_from.SetCharacterSize(GameController._instance.gameResolution*20);
			_label_lv_to.SetCharacterSize(GameController._instance.gameResolution*20);
			_t_label_speed.SetCharacterSize(GameController._instance.gameResolution*20);
			_t_label_exp.SetCharacterSize(GameController._instance.gameResolution*20);
			_t_label_attack.SetCharacterSize(GameController._instance.gameResolution*20);
			_t_label_armor.SetCharacterSize(GameController._instance.gameResolution*20);
			_t_label_lv2.SetCharacterSize(GameController._instance.gameResolution*20);
			_label_armor_from.SetCharacterSize(GameController._instance.gameResolution*20);
			_label_armor_to.SetCharacterSize(GameController._instance.gameResolution*20);
			_label_attack_from.SetCharacterSize(GameController._instance.gameResolution*20);
			_label_attack_to.SetCharacterSize(GameController._instance.gameResolution*20);
			_label_cost.SetCharacterSize(GameController._instance.gameResolution*20);
			_label_cost_val.SetCharacterSize(GameController._instance.gameResolution*20);
			_label_speed_from.SetCharacterSize(GameController._instance.gameResolution*20);
		}
		else if(GameController._instance.languageMgr.GetLanguage() == LanguageType.ko)
		{
			_t_label_cmdName.SetCharacterSize(26f);
			_t_label_gold.SetCharacterSize(22f);
			_label_name.SetCharacterSize(18f);
			_label_lv_from.SetCharacterSize(18f);
			_label_lv_to.SetCharacterSize(18f);
			_t_label_speed.SetCharacterSize(18f);
			_t_label_exp.SetCharacterSize(18f);
			_t_label_attack.SetCharacterSize(18f);
			_t_label_armor.SetCharacterSize(18f);
			_t_label_lv2.SetCharacterSize(18f);
			_label_armor_from.SetCharacterSize(18f);
			_label_armor_to.SetCharacterSize(18f);
			_label_attack_from.SetCharacterSize(18f);
			_label_attack_to.SetCharacterSize(18f);
			_label_cost.SetCharacterSize(18f);
			_label_cost_val.SetCharacterSize(18f);
			_label_speed_from.SetCharacterSize(18f);
		}
		// The get-more-gold button is hidden as a whole, each time InitInfo runs: its label, the
		// first PackedSprite under the button object, and the UIButton itself.
		_t_label_more.Hide(true);
		_t_label_more.transform.parent.GetComponentInChildren<PackedSprite>().Hide(true);
		_t_label_more.transform.parent.GetComponent<UIButton>().Hide(true);
	}
	
	public void RefreshGold()
	{
		// The amount comes from Player.GetFormatGold and is prefixed by the localized caption plus
		// an RGBA colour tag.
		_t_label_gold.Text = GameController._instance.languageMgr.TextStrings["GOLD"]+":RGBA(1,0.894,0,1)"  +  Player._instance.GetFormatGold();
	}
	
	public void RefreshArmy(string _name)
	{
		// Sets both gold captions to the plain caption; RefreshGold, two lines down, then replaces
		// _t_label_gold with the full text including the amount.
		_t_label_gold.Text = _t_label_gold_cost.Text = GameController._instance.languageMgr.TextStrings["GOLD"]+":";
		currentArmyName = _name;
		RefreshGold();
		//个人原有阶位和数量信息
		string _info = Player._instance.ht_army[_name].ToString();
		string[] _arr = _info.Split(',');
		int grade = int.Parse(_arr[0]);

		iconSprite.PlayAnim(_name);
		
		int armorType = Util.GetArmyAttr(_name,ARMY_ATTR.AMR_TYPE); 
		
		// A negative attribute marks a unit without that type, so its icon is hidden rather than
		// played.
		if(armorType<0)
		{
			armorSprite.Hide(true);
		}
		else
		{
			armorSprite.Hide(false);
			armorSprite.PlayAnim(armorType);
		}
		
		
		int attackType = Util.GetArmyAttr(_name,ARMY_ATTR.ATK_TYPE);
		if(attackType<0)
		{
			attackSprite.Hide(true);
		}
		else
		{
			attackSprite.Hide(false);
			// Attack types share icon frames in groups of three through integer division: types 0
			// to 2 show frame 0, and types 3 to 5 show frame 1.
			attackSprite.PlayAnim(attackType/3);
		}
		
		// Localized names may hold several '&'-separated variants; the player's countryId picks
		// one, and it has to be a valid index into that split.
		string[] tmpname=GameController._instance.languageMgr.TextStrings[_name].Split('&');
		if(tmpname.Length>1)
		{
			_label_name.Text=tmpname[(int)Player._instance.countryId];
		}else{
			_label_name.Text=tmpname[0];
		}
		
		// Also writes the unit description, stored under the key 'I_' plus the unit name, into the
		// shop's shared info label.
		ShopUI.instance.label_info.Text = GameController._instance.languageMgr.TextStrings["I_"+_name];
		
		// Locked unit: the panel previews level 1 stats alone, hides both arrows, leaves the 'to'
		// columns blank and shows the unlock price as the cost.
		if(grade<1)
		{
			_t_label_btn.Text = GameController._instance.languageMgr.TextStrings["UNLOCK"].ToUpper();
			_label_lv_from.Text="0";
			_label_lv_to.Text="1";
			expBar.Value = 0;
			armorArrowSprite.Hide(true);
			attackArrowSprite.Hide(true);
			_label_attack_from.Text = Util.GetDPSWithNameAndLevel(_name,1)+"";
			_label_attack_to.Text=string.Empty;
			_label_armor_from.Text=Util.GetHealthWithNameAndLevel(_name,1)+"";
			_label_armor_to.Text=string.Empty;
			int buy = Util.GetArmyAttr(_name,ARMY_ATTR.UNLOCK_PRICE);
			_label_cost_val.Text = buy.ToString();
		}
		else 
		{
			
			// At or above the shop cap the button reads MAX. The full-upgrade achievement is
			// reported only when it is not yet held and every army is upgraded.
			if(grade>=BaseData.MAX_LEVEL_INSHOP)
			{
				_t_label_btn.Text = "MAX";
				if(!Player._instance.achievementMgr.GetAchievement(AchievementMgr.ACHIEVEMENT.ITEM_FULL_UPGRADE) && Player._instance.ifUpgradeAllArmy())
				{
					Player._instance.achievementMgr.ReportAchievement(AchievementMgr.ACHIEVEMENT.ITEM_FULL_UPGRADE);
				}
			}
			else _t_label_btn.Text = GameController._instance.languageMgr.TextStrings["UPGRADE"].ToUpper();
			armorArrowSprite.Hide(false);
			attackArrowSprite.Hide(false);
			Debug.Log(grade);
			
			// The bar shows progress within the current grade, measured between consecutive
			// UNIT_BUILD_TIME entries; grades above 11 show a full bar. For instance, with
			// UNIT_BUILD_TIME[1]=100, [2]=250 and a stored value of 175 at grade 3, the fill is
			// (175-100)/(250-100)=0.5.
			if(grade > 11)
			{
				expBar.Value =1;
			}
			else if(grade==1)
			{
				// Grade 1 has no earlier entry to subtract, so the stored value is divided by the
				// span between the first two entries.
				expBar.Value = float.Parse(_arr[1])/(BaseData.UNIT_BUILD_TIME[grade]-BaseData.UNIT_BUILD_TIME[grade-1]);
			}
			else 
			{
				expBar.Value = (float.Parse(_arr[1])-BaseData.UNIT_BUILD_TIME[grade-2])/(BaseData.UNIT_BUILD_TIME[grade-1]-BaseData.UNIT_BUILD_TIME[grade-2]);
			}
			_label_lv_from.Text=grade+"";
			_label_lv_to.Text=(grade+1)+"";
			int hp=	Util.GetHealthWithNameAndLevel(_name,grade);
			int hp2= Util.GetHealthWithNameAndLevel(_name,grade+1);
			// A negative health value is shown as 0, with no next-level value and no arrow.
			if(hp<0)
			{
				hp=0;
				armorArrowSprite.Hide(true);
				_label_armor_to.Text=string.Empty;
			}else
			{
				_label_armor_to.Text=hp2+"";
			}
			_label_armor_from.Text=hp+"";
			int dmg= Util.GetDPSWithNameAndLevel(_name,grade);
			int dmg2= Util.GetDPSWithNameAndLevel(_name,grade+1);
			_label_attack_from.Text = dmg+"";
			_label_attack_to.Text=dmg2+"";
			int cost= Util.GetUpgradePriceWithNameAndLevel(_name,grade);
			_label_cost_val.Text = cost.ToString();
		}
		
		// Speed has a single column and is shown for locked and owned units alike.
		int speed = Util.GetArmyAttr(_name,ARMY_ATTR.SPEED);
		
		_label_speed_from.Text = speed+"";
		
	}
	
	public void UpgradeByName()
	{
		// Any open warning popup is closed first, so the checks below can raise a fresh one.
		if(ShopUI.instance.warnInfo!=null && ShopUI.instance.warnInfo.gameObject.active)
		{
			ShopUI.instance.CloseWarnInfo();
		}
		string buyName = currentArmyName;
		string _info = Player._instance.ht_army[buyName].ToString();
		string[] _arr = _info.Split(',');
		int grade = int.Parse(_arr[0]);
		
		// Nothing happens at or above the shop cap; RefreshArmy has already set the button to MAX.
		if(grade>=BaseData.MAX_LEVEL_INSHOP)
		{
			
			return ;
		}
		
		int price=0;
		// Unlocking and upgrading are priced differently, and only the upgrade warning offers the
		// get-more-gold button, routed to ShopUI.GetMore.
		if(grade<1)
		{
			price = Util.GetArmyAttr(buyName, ARMY_ATTR.UNLOCK_PRICE);
			
				//判断升级所需金币是否足够
			if(Player._instance.gold<price)
			{
				ShopUI.instance.PopWarnInfo(GameController._instance.languageMgr.TextStrings["NOT_ENOUGH_GOLD"],GameController._instance.languageMgr.TextStrings["CANCEL"],"CloseWarnInfo",ShopUI.instance,null,null,ShopUI.instance);
				return ;
			}
		}else
		{
			price = Util.GetUpgradePriceWithNameAndLevel(buyName,grade);
			//判断升级所需金币是否足够
			if(Player._instance.gold<price)
			{
				ShopUI.instance.PopWarnInfo(GameController._instance.languageMgr.TextStrings["NOT_ENOUGH_UPGRADE"],GameController._instance.languageMgr.TextStrings["CANCEL"],"CloseWarnInfo",ShopUI.instance,GameController._instance.languageMgr.TextStrings["MORE_GOLD"].ToUpper(),"GetMore",ShopUI.instance);
				return ;
			}
		}
		
		int cmdLevel = Util.GetCommanderLevel(Player._instance.exp);
		//指挥官不能升比自己高两级的兵种
		int levelCanUpgrade =  Mathf.FloorToInt(cmdLevel/2f)+1;
		if(grade+1>levelCanUpgrade)
		{
			ShopUI.instance.PopWarnInfo(string.Format(GameController._instance.languageMgr.TextStrings["NEED_LV"],grade*2),"OK","CloseWarnInfo",ShopUI.instance,null,null,null);
			return ;
		}
		
		// Gold is spent only after every check has passed; no path below returns before the new
		// grade is written.
		Player._instance.gold -= price;
		// Unlocking sets grade 1 and keeps the stored second field, and ArmyTable is told so its
		// button unlocks.
		if(grade<1)
		{
			grade=1;
			
			ArmyBtnsControl _armyBtnsControl = transform.parent.Find("ArmyTable").GetComponent<ArmyBtnsControl>();
			_armyBtnsControl.UnlockArmyByName(currentArmyName);
			Player._instance.ht_army[buyName] = grade+","+_arr[1];
			
			//成就提示 
			if(!Player._instance.achievementMgr.GetAchievement(AchievementMgr.ACHIEVEMENT.ITEM_UNLOCK_ALL) && Player._instance.ifUnlockAllArmy())
			{
				// When this unlock completes the set and the achievement is not yet held, it is
				// reported and the battle panel's DestroyIAP3 is called.
				Debug.Log("Unlock All");
				Player._instance.achievementMgr.ReportAchievement(AchievementMgr.ACHIEVEMENT.ITEM_UNLOCK_ALL);
				OutUIMgr._instance.transform.Find("BattlePanel").GetComponent<BattleUI>().DestroyIAP3();
			}
			
			_arr[1] =BaseData.UNIT_BUILD_TIME[0]+""; 
		}else
		{
			// An upgrade adds the span between the new grade's two UNIT_BUILD_TIME entries to the
			// stored value. Going from grade 2 to 3 adds UNIT_BUILD_TIME[2]-UNIT_BUILD_TIME[1].
			grade++;
			ArmyBtnsControl _armyBtnsControl = transform.parent.Find("ArmyTable").GetComponent<ArmyBtnsControl>();
			_armyBtnsControl.UpgradeArmyByName(currentArmyName,grade);
			_arr[1] = (int.Parse(_arr[1])+BaseData.UNIT_BUILD_TIME[grade-1]-BaseData.UNIT_BUILD_TIME[grade-2])+"";
			Player._instance.ht_army[buyName] = grade+","+_arr[1];
		}
		
		// RefreshArmy below re-reads ht_army, so the labels, cost and bar reflect the purchase.
		Debug.Log(grade+","+_arr[1]);
		
			//刷新信息 
		RefreshArmy(buyName);
		
		FlurryManager.UpgradeUnit();
	}
	
}
