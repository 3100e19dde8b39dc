/*
 * Fills the shop's item detail panel. Awake looks up labels by child path, InitInfo sets the fixed
 * texts and shows curSkillName, and RefreshItemsInfo redraws the icon, description, price, owned
 * count and level requirement for one item name. Buy checks the level limit and then gold, charges
 * the price, and adds 3 to the item's count in Player.ht_skill. ItemsBtnsControl and the buy
 * confirmation reach this panel through the static instance.
 */
using UnityEngine;
public class ItemsInfoControl : MonoBehaviour {
	private SpriteText _t_label_cmdName;
	private SpriteText _t_label_gold;
	
	//store
	private SpriteText _t_label_name;
	private SpriteText _t_label_gold_cost;
	private SpriteText _t_label_btn;
	private SpriteText _t_label_more;
	private SpriteText _label_cost_value;
	private SpriteText _label_item_val;
	private SpriteText _label_item;
	public static ItemsInfoControl instance;
	private PackedSprite iconSprite;
	private GameObject requiredObj;
	/// <summary>
	/// Item that is both shown and bought; it starts at I1_1 and is replaced on every
	/// RefreshItemsInfo call.
	/// </summary>
	public string curSkillName = "I1_1";
	
	void OnDestroy(){
		instance = null;
	}
	
	void Awake(){
		instance = this;
		
		// Each child path must exist, or GetComponent on the null result throws here.
		_t_label_cmdName = transform.Find("Label_CommanderName").GetComponent<SpriteText>();
		_t_label_gold = transform.Find("Label_Gold").GetComponent<SpriteText>();
		
		_t_label_name = transform.Find("Label_Name").GetComponent<SpriteText>();
		_t_label_gold_cost = transform.Find("Label_Gold_Cost").GetComponent<SpriteText>();
		_t_label_btn = transform.Find("BuyBtn/Label").GetComponent<SpriteText>();
		_t_label_more = transform.Find("GetMoreBtn/Label").GetComponent<SpriteText>();
		_label_item_val = transform.Find("Label_Item_Val").GetComponent<SpriteText>();
		_label_item = transform.Find("Label_Item").GetComponent<SpriteText>();
		
		_label_cost_value = transform.Find("Label_Cost_Value").GetComponent<SpriteText>();
		iconSprite = transform.Find("Icon").GetComponent<PackedSprite>();
		requiredObj = transform.Find("Required").gameObject;
		
	}
	
	public void InitInfo(){
		// The RGBA(...) tag in the string colours the level number that follows it.
		_t_label_cmdName.Text =  Player._instance.playerName  + " LvRGBA(0,0.992,0,1)"+Util.GetCommanderLevel(Player._instance.exp);
		
		_t_label_gold_cost.Text = _t_label_gold.Text = GameController._instance.languageMgr.TextStrings["GOLD"] + ":";
		
		_t_label_btn.Text = GameController._instance.languageMgr.TextStrings["BUY"].ToUpper();
		_t_label_more.Text = GameController._instance.languageMgr.TextStrings["MORE_GOLD"].ToUpper();
		
		_label_item.Text = GameController._instance.languageMgr.TextStrings["CNT"] + ":" ;
		
		RefreshItemsInfo(curSkillName);
		
		// Russian text uses smaller character sizes, scaled by gameResolution.
		if(GameController._instance.languageMgr.GetLanguage() == LanguageType.ru){
			_t_label_cmdName.SetCharacterSize(GameController._instance.gameResolution * 26);
			_label_item_val.SetCharacterSize(GameController._instance.gameResolution * 20);
			_label_item.SetCharacterSize(GameController._instance.gameResolution * 20);
			_label_cost_value.SetCharacterSize(GameController._instance.gameResolution * 20);
			_t_label_name.SetCharacterSize(GameController._instance.gameResolution * 20);
			_t_label_gold_cost.SetCharacterSize(GameController._instance.gameResolution * 20);
		}
		// This runs after RefreshItemsInfo, so InitInfo always ends with the requirement badge
		// hidden, even for a locked item, until OnEnable or the next refresh. The more-gold button
		// and its label are hidden as well.
		requiredObj.SetActiveRecursively(false);
		_t_label_more.Hide(true);
		_t_label_more.transform.parent.GetComponentInChildren<PackedSprite>().Hide(true);
		_t_label_more.transform.parent.GetComponent<UIButton>().Hide(true);
	}
	
	public void RefreshGold(){
		_t_label_gold.Text = GameController._instance.languageMgr.TextStrings["GOLD"] + ":RGBA(1,0.894,0,1)" + Player._instance.GetFormatGold();
	}
	
	public void RefreshItemsInfo(string _name){
		curSkillName = _name;
		iconSprite.PlayAnim(_name);
		RefreshGold();
		
		// The name must have a family part in I1..I8 and a level from 1 to 4. Any other family
		// leaves levelValues null and throws. A level outside 1..4 goes out of bounds.
		string[] strs = _name.Split('_');
		int[] levelValues = null;

		switch(strs[0]){
			case "I1":
				levelValues = new int[]{10, 15, 20, 25};
				break;
			case "I2":
				levelValues = new int[]{10, 15, 20, 25};
				break;
			case "I3":
				levelValues = new int[]{10, 15, 20, 25};
				break;
			case "I4":
				levelValues = new int[]{10, 15, 20, 25};
				break;
			case "I5":
				levelValues = new int[]{25, 50, 75, 100};
				break;
			case "I6":
				levelValues = new int[]{10, 20, 30, 40};
				break;
			case "I7":
				levelValues = new int[]{15, 30, 45, 60};
				break;
			case "I8":
				levelValues = new int[]{10, 20, 30, 40};
				break;
		}
		// Example: I5_3 picks levelValues[2] = 75 and formats it into the I_I5 description string.
		ShopUI.instance.label_info.Text = string.Format(GameController._instance.languageMgr.TextStrings["I_" + strs[0]], levelValues[int.Parse(strs[1]) - 1]);
		
		//skills
		_t_label_name.Text = GameController._instance.languageMgr.TextStrings[strs[0]] + GameController._instance.languageMgr.TextStrings["APPEND_SKILL_LV" + strs[1]] +" x 3";
		_label_item_val.Text = "x "+Util.GetItemsCntByName(_name);
		_label_cost_value.Text = Util.GetItemsAttr(_name, ITEMS_ATTR.PRICE).ToString();
		
		int curLevel = Util.GetCommanderLevel(Player._instance.exp);
		int limitLvl = Util.GetItemsAttr(curSkillName, ITEMS_ATTR.LIMIT_LEVEL);
		// The required commander level is shown only when the item's limit is above the player's
		// level; German text gets a fixed size of 22.
		if(limitLvl > curLevel){
			requiredObj.SetActiveRecursively(true);
			requiredObj.transform.Find("Label").GetComponent<SpriteText>().Text = string.Format(GameController._instance.languageMgr.TextStrings["NEED_LV"],limitLvl);
			if(GameController._instance.languageMgr.GetLanguage() == LanguageType.de ){
				requiredObj.transform.Find("Label").GetComponent<SpriteText>().SetCharacterSize(22);
			}
		}else{
			requiredObj.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// On re-enable while ShopUI.curPanel is 1, only the requirement badge is re-evaluated for
	/// curSkillName, without the German size change.
	/// </summary>
	void OnEnable(){
		if(ShopUI.instance != null && ShopUI.instance.curPanel == 1){
			int curLevel = Util.GetCommanderLevel(Player._instance.exp);
			int limitLvl = Util.GetItemsAttr(curSkillName, ITEMS_ATTR.LIMIT_LEVEL);
			if(limitLvl > curLevel){
				requiredObj.SetActiveRecursively(true);
				requiredObj.transform.Find("Label").GetComponent<SpriteText>().Text = string.Format(GameController._instance.languageMgr.TextStrings["NEED_LV"],limitLvl);
			}else{
				requiredObj.SetActiveRecursively(false);
			}
		}
	}
	
	public void Buy(){
		// Closes the confirmation popup first, since PopBuyPanel wires its BUY button to this
		// method.
		if(ShopUI.instance.warnInfo != null && ShopUI.instance.warnInfo.gameObject.active){
			ShopUI.instance.CloseWarnInfo();
		}
		int curLevel = Util.GetCommanderLevel(Player._instance.exp);
		int limitLvl = Util.GetItemsAttr(curSkillName, ITEMS_ATTR.LIMIT_LEVEL);
		//没有权限
		Debug.Log("cmdLevel+:" + curLevel + "  itemsLevel:" + limitLvl + "      " + Time.time);
		// Level is checked before gold; either failure pops a warning and leaves gold and counts
		// unchanged.
		if(limitLvl > curLevel){
			ShopUI.instance.PopWarnInfo(GameController._instance.languageMgr.TextStrings["NOT_ENOUGH_LEVEL"],"OK", "CloseWarnInfo", ShopUI.instance,null,null, null);
			return;	
		}
		int cost = Util.GetItemsAttr(curSkillName, ITEMS_ATTR.PRICE);
		if(Player._instance.gold < cost){
			ShopUI.instance.PopWarnInfo(GameController._instance.languageMgr.TextStrings["NOT_ENOUGH_ITEM"], 
			                            GameController._instance.languageMgr.TextStrings["CANCEL"], 
			                            "CloseWarnInfo", ShopUI.instance, 
			                            null, null, 
			                            ShopUI.instance);
			return;
		}
		
		
		// Example: with 100 gold, price 30 and 2 owned, gold becomes 70 and the entry is
		// overwritten with 5.
		Player._instance.gold -= cost;
		
		int itemCnt = Util.GetItemsCntByName(curSkillName);
		Player._instance.ht_skill[curSkillName] = itemCnt + 3;
		
		// Redraws the panel so the owned count and the gold label show the new values.
		RefreshItemsInfo(curSkillName);
	}
	
	
}
