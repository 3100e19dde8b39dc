/*
 * Builds the shop's item button grid and handles selection. GetNeedShowItems picks which of the 32
 * names I1_1 to I8_4 to show from the commander level, and InitBtns creates a button for each in
 * rows of six. A first tap selects an item and shows its info; a second tap on the same item opens
 * a purchase confirmation. The list is cached and rebuilt only after SetNeedNewSkill(true). The
 * static instance is set in Awake and cleared in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemsBtnsControl : MonoBehaviour {
	public static ItemsBtnsControl instance;
	
	void OnDestroy(){
		instance = null;
	}
	
	void Awake(){
		instance = this;
	}
	
	
	/// <summary>
	/// Cached result of GetNeedShowItems. RefreshSelect reads its first entry, so InitBtns must
	/// have run before it.
	/// </summary>
	List<string> needShowItemsNames;
	/// <summary>
	/// Name of the selected button; a tap on a button with this name counts as the second tap.
	/// </summary>
	string _name;
	/// <summary>
	/// Static, so it outlives any one shop instance; while it is false, an existing cached list is
	/// returned unchanged.
	/// </summary>
	static bool NEED_NEW_SKILL = false;
	// Use this for initialization
	void Start () {
	}
	
	
	
	public void InitBtns(){
		
		// Grid origin and spacing scale with gameResolution. At resolution 1 the first button sits
		// at (-250, 150) and neighbours are 100 apart.
		int offsetX = (int)( GameController._instance.gameResolution * -250);
		int offsetY = (int)( GameController._instance.gameResolution * 150);
		int gab_X = (int)(GameController._instance.gameResolution * 100);
		int gab_Y = (int)(GameController._instance.gameResolution * 100);
		
		int clvl = Util.GetCommanderLevel(Player._instance.exp);
		needShowItemsNames = GetNeedShowItems(clvl);
		int row = 0;
		int column = 0;
		for(int i = 0; i < needShowItemsNames.Count; i++){
			string name = needShowItemsNames[i];
			
			// An item without a prefab gets no button but still uses up its grid cell, because
			// column advances regardless.
			GameObject prefab = (GameObject)Resources.Load("Prefab/GUI/Out/ShopItems/" + name);
			if(prefab != null){
				GameObject btnObj = (GameObject)GameObject.Instantiate(prefab);
				btnObj.layer = LayerMask.NameToLayer("GUI");
				btnObj.name = name;
				
				btnObj.transform.parent = this.transform;
				btnObj.transform.localPosition = new Vector3(offsetX + gab_X * column,offsetY - gab_Y * row,-5);
				btnObj.GetComponent<UIButton>().AddInputDelegate(BtnClickDelegate);
				
				int itemLimitLevel = Util.GetItemsAttr(name, ITEMS_ATTR.LIMIT_LEVEL);
				//没有权限
				if(itemLimitLevel > clvl){
					
					// Locked items still get a working button, with a lock sprite added one unit
					// in front of it.
					GameObject lockSprt = (GameObject)GameObject.Instantiate(Resources.Load("Prefab/GUI/Out/LockSprite"));
					lockSprt.name = "LockSprite";
					lockSprt.transform.parent = btnObj.transform;
					lockSprt.transform.localPosition = -(Vector3.forward);
					if(GameController._instance.deviceGen == GameController.DeviceGen._1x){
						lockSprt.GetComponent<PackedSprite>().SetSize(lockSprt.GetComponent<PackedSprite>().width * GameController._instance.gameResolution, lockSprt.GetComponent<PackedSprite>().height * GameController._instance.gameResolution);
					}
				}
				if(GameController._instance.deviceGen == GameController.DeviceGen._1x){
					btnObj.GetComponent<UIButton>().SetSize(btnObj.GetComponent<UIButton>().width * GameController._instance.gameResolution, btnObj.GetComponent<UIButton>().height * GameController._instance.gameResolution);
				}
			}
			column++;
			// Wraps after six columns: the seventh item (i = 6) goes to row 1, column 0.
			if(column % 6 == 0){
				row ++;
				column = 0;
			}
		}
	}
	
	public void BtnClickDelegate (ref POINTER_INFO ptr){
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP){
			//如果已经被选中了
			if(_name == ptr.targetObj.name){
				int curLevel = Util.GetCommanderLevel(Player._instance.exp);
				int limitLvl = Util.GetItemsAttr(_name, ITEMS_ATTR.LIMIT_LEVEL);
				Debug.Log("cmdLevel+:" + curLevel + "  itemsLevel:" + limitLvl + "      " + Time.time);
				if(limitLvl > curLevel){
					ShopUI.instance.PopWarnInfo(GameController._instance.languageMgr.TextStrings["NOT_ENOUGH_LEVEL"],"OK", "CloseWarnInfo", ShopUI.instance,null,null, null);
					return;
				}
				PopBuyPanel(_name );
			}else{
				_name = ptr.targetObj.name;
				ShowInfoByName(_name);
			}
		}
	}
	
	
	public void ShowInfoByName(string _name){
		ItemsInfoControl.instance.RefreshItemsInfo(_name );
		Transform parent = transform.Find(_name );
			
		// Moves ShopUI's selection highlight under the button with this name, one unit along -z.
		ShopUI.instance.selectSpriteTrans.parent = parent;
		ShopUI.instance.selectSpriteTrans.localPosition = -Vector3.forward;
	}
	
	//用于刷新选中项
	public void RefreshSelect(){
		// Selects the first cached item; this throws if the list is empty or was never built.
		_name = needShowItemsNames[0];
		ShowInfoByName(_name);
	}
	
	public static void SetNeedNewSkill(bool isNeed){
		NEED_NEW_SKILL = isNeed;
	}

	//商店中出现的道具-按优先级排序
	public List<string> GetNeedShowItems(int curLevel){
		if(!NEED_NEW_SKILL && needShowItemsNames != null){
			return needShowItemsNames;
		}
		NEED_NEW_SKILL = false;
		List<string> needShowedName = null;
		List<string> needRemoveName = null;
		string[] names = null;
		// Builds names I1_1, I1_2 through I8_4, where i gives the family 1..8 and j the level
		// 1..4.
		names = new string[32];
		for(int i = 0; i < 8; i++){
			for(int j = 0; j < 4; j++){
				names[i*4+j] = "I" + (i+1) + "_" + (j+1);
			}
		}
		needShowedName = new List<string>();
		needRemoveName = new List<string>();
		for(int i = 0; i < 32; i ++){
			int limitLvl = Util.GetItemsAttr(names[i], ITEMS_ATTR.LIMIT_LEVEL);
			//不超过玩家级别的
			if(limitLvl <= curLevel){
				needShowedName.Add(names[i]);
			}else{
				needRemoveName.Add(names[i]);
			}
		}
		//按级别从小到大排序
		needRemoveName.Sort(new ItemNamesSorter());
		//列出的个数不足18个
		if(needShowedName.Count < 18){
			// Fewer than 18 unlocked: the 3 lowest-level locked items are appended. For example,
			// 10 unlocked gives 13 shown.
			int cnt = 0;
			for(int i = 0; i < needRemoveName.Count; i ++){
				needShowedName.Add(needRemoveName[i]);
				cnt ++;
				if(cnt >= 3){
					//一次只加3个让玩家先试这几个 书中已有一个 拉下来的任务2+1
					break;
				}
			}
		}else if(needRemoveName.Count <= 6){
			// Reached with at least 26 unlocked. Because the two lists always total 32, reduce is
			// always 8, and the result is 24 names with every locked item included. For example,
			// 28 unlocked and 4 locked drops 8 at random and shows 20 plus 4.
			int reduce = needShowedName.Count - 24 + needRemoveName.Count;
			for(int i = 0; i < reduce; i ++){
				int removeIdx = UnityEngine.Random.Range(0, needShowedName.Count);
				needShowedName.RemoveAt(removeIdx);
			}
			for(int i = 0; i < needRemoveName.Count; i ++){
				needShowedName.Add(needRemoveName[i]);
			}
		}else{
			// Here there are 18 to 25 unlocked and at least 7 locked. Random unlocked names are
			// dropped down to 18, then the 6 lowest-level locked ones are appended, giving 24.
			int _reduce = needShowedName.Count - 18;
			//删除需要删除的
			for(int i = 0; i < _reduce; i ++){
				int removeIdx = UnityEngine.Random.Range(0, needShowedName.Count);
				needShowedName.RemoveAt(removeIdx);
			}
			int cnt = 0;
			for(int i = 0; i < needRemoveName.Count; i ++){
				needShowedName.Add(needRemoveName[i]);
				cnt ++;
				if(cnt >= 6){
					break;
				}
			}
		}
		return needShowedName;
	}
	
	private void PopBuyPanel(string cardName){
		// The name splits on '_' into the family key and the level digit, used to look up the
		// localized item name and level suffix.
		string[] tmps = cardName.Split('_');
		string topStr = string.Format(GameController._instance.languageMgr.TextStrings["CONFIRM_BUY"], GameController._instance.languageMgr.TextStrings[tmps[0]] + GameController._instance.languageMgr.TextStrings["APPEND_SKILL_LV" + tmps[1]] +  " " + MessageManager.greenColor + "x 3RGBA(1,1,1,1)");
		//弹出的需要和支付方式统一
		ShopUI.instance.PopWarnInfo(topStr, 
		                            GameController._instance.languageMgr.TextStrings["CANCEL"], 
		                            "CloseWarnInfo", ShopUI.instance, 
		                            GameController._instance.languageMgr.TextStrings["BUY"], 
		                            "Buy", ItemsInfoControl.instance);
	}
}
