/*
 * Shows another player's profile: win and loss counts, win rate, and the equipped army, super and
 * skill items, with buttons to challenge or go back. Awake finds the labels and Start fills in
 * their fixed texts. Init then reads a Hashtable of string values and builds one row of icons per
 * category, padding each row with empty-slot placeholders up to its maximum from BaseData.
 * OnCancel clears those rows so Init can run again.
 */
using UnityEngine;
using System.Collections;

public class PlayerInfoUI : MonoBehaviour 
{

	SpriteText label_win;
	SpriteText label_lose;
	SpriteText label_rate;
	SpriteText label_name;
	
	SpriteText label_super;
	SpriteText label_army;
	SpriteText label_skill;

	SpriteText label_back;
	SpriteText label_attack;
	
	// Use this for initialization
	void Awake()
	{
		label_win = transform.Find("Label_Win").GetComponent<SpriteText>();
		label_lose = transform.Find("Label_Lose").GetComponent<SpriteText>();
		label_rate = transform.Find("Label_Rate").GetComponent<SpriteText>();
		label_name = transform.Find("Label_Name").GetComponent<SpriteText>();
		label_super = transform.Find("Label_Super").GetComponent<SpriteText>();
		label_army = transform.Find("Label_Army").GetComponent<SpriteText>();
		label_skill = transform.Find("Label_Skill").GetComponent<SpriteText>();

		label_back = transform.Find("Btn_Cancel/Label_Cancel").GetComponent<SpriteText>();
		label_attack = transform.Find("Btn_Attack/Label_Attack").GetComponent<SpriteText>();
	}
	
	void Start()
	{
		label_super.Text = GameController._instance.languageMgr.TextStrings["SUPER"];
		label_army.Text = GameController._instance.languageMgr.TextStrings["ARMY"] + ":";
		label_skill.Text = GameController._instance.languageMgr.TextStrings["SKILL"] + ":";
		label_back.Text	= GameController._instance.languageMgr.TextStrings["BACK"];
		label_attack.Text = GameController._instance.languageMgr.TextStrings["CHALLENGE"];
	}
	bool ifUIReset;
	/// <summary>
	/// playerInfo must hold string values under name, win, lose, slot_army, slot_super and
	/// slot_skill, and win and lose must parse as ints. Level labels use character size 15 for
	/// Korean and 18 for other languages.
	/// </summary>
	public void Init(Hashtable playerInfo)
	{
		TextAsset textAsset = GameController._instance.textAssetInail;
		Material material = GameController._instance.fontInailMat;
		float fontSize = 18;
		if(GameController._instance.languageMgr.GetLanguage()==LanguageType.ko)
		{
			fontSize =15;
		}
		label_win.SetFont(textAsset,material);
		label_lose.SetFont(textAsset,material);
		label_rate.SetFont(textAsset,material);
		label_name.SetFont(textAsset,material);
		
		label_super.SetFont(textAsset,material);
		label_army.SetFont(textAsset,material);
		label_skill.SetFont(textAsset,material);
		label_attack.SetFont(textAsset,material);
		label_back.SetFont(textAsset,material);

		label_name.Text = (string)playerInfo["name"];
		int lose = int.Parse((string)playerInfo["lose"]);
		int win = int.Parse((string)playerInfo["win"]);
		label_lose.Text = GameController._instance.languageMgr.TextStrings["LOSE"] +":"+ MessageManager.greenColor + lose;
		label_win.Text = GameController._instance.languageMgr.TextStrings["WIN"] +":"+ MessageManager.greenColor + win;
		// The rate is win / (win + lose), formatted as a whole percent, and is 0 when both counts
		// are zero: 3 wins and 1 loss show 75%.
		label_rate.Text =GameController._instance.languageMgr.TextStrings["WIN_RATE"] +":"+ MessageManager.greenColor + string.Format("{0:0%}",(win+lose==0)?0:(float)win/(float)(win + lose));
		// Each slot string is a list of "id,level" entries separated by '&', and empty entries are
		// skipped. For example, "A,3&B,1" yields two army icons showing Lv3 and Lv1.
		string[] slots = ((string)playerInfo["slot_army"]).Split('&');
		string[] info = null;
		Transform parent_transform = this.transform.Find("Slot_Army");
		Transform costPanel;
		SpriteText costSprite;
		GameObject item;
		Vector3 vecPos = new Vector3(63,-10)*GameController._instance.gameResolution;
		int itemCnt=0;
		for(int i=0;i<slots.Length;i++)
		{
			if(slots[i]==string.Empty)continue;
			info = slots[i].Trim().Split(',');
			Debug.Log(info[0]);
			// The icon prefab is loaded by the entry's id. The level text goes on its "cost"
			// child, anchored upper left and moved to (30, −13).
			item = Instantiate(Resources.Load("Prefab/GUI/Out/ShopArmy/Army/"  +info[0])) as GameObject;
			item.GetComponent<UIButton>().SetSize(62*GameController._instance.gameResolution,62*GameController._instance.gameResolution);
			item.transform.parent = parent_transform;
			// Icons are spaced 100 units apart by the entry's index in the split string, while
			// itemCnt counts the icons actually placed.
			item.transform.localPosition = Vector3.right*100*(float)i*GameController._instance.gameResolution;
			costPanel = item.transform.Find("cost");
			costPanel.localPosition=vecPos;
			item.transform.GetComponentInChildren<SpriteText>().SetFont(GameController._instance.textAssetInail,GameController._instance.fontInailMat);
			costSprite = costPanel.GetComponent<SpriteText>();
			costSprite.Text = "Lv" + info[1];
			costSprite.SetAnchor(SpriteText.Anchor_Pos.Upper_Left);
			costSprite.transform.localPosition = new Vector3(30,-13,0)*GameController._instance.gameResolution;
			costSprite.SetCharacterSize(fontSize * GameController._instance.gameResolution);
			itemCnt++;
		}
		
		// Placeholders continue from itemCnt: with two army icons they fill positions 2 up to
		// SLOTS_ARMY_MAX_CNT − 1, 100 units apart.
		for(;itemCnt<BaseData.SLOTS_ARMY_MAX_CNT;itemCnt++)
		{
				item = Instantiate(Resources.Load("Prefab/GUI/Out/Slot/Slot_Army")) as GameObject;
			item.GetComponent<PackedSprite>().SetSize(62*GameController._instance.gameResolution,62*GameController._instance.gameResolution);
			item.transform.parent = parent_transform;
			item.transform.localPosition = Vector3.right*100*(float)itemCnt*GameController._instance.gameResolution;
		}
		
		itemCnt = 0;
		parent_transform = this.transform.Find("Slot_Super");
		Debug.Log((string)playerInfo["slot_super"]);
		slots = ((string)playerInfo["slot_super"]).Split('&');
		for(int i=0;i<slots.Length;i++)
		{
			if(slots[i]==string.Empty)continue;
			info = slots[i].Split(',');
			// Super ids are trimmed after the split, whereas army entries are trimmed as a whole
			// before splitting.
			item = Instantiate(Resources.Load("Prefab/GUI/Out/ShopArmy/Super/"  + info[0].Trim())) as GameObject;
			item.GetComponent<UIButton>().SetSize(62*GameController._instance.gameResolution,62*GameController._instance.gameResolution);
			item.transform.parent = parent_transform;
			item.transform.localPosition = Vector3.right*100*(float)i*GameController._instance.gameResolution;
			costPanel = item.transform.Find("cost");
			costPanel.localPosition=vecPos;
			costSprite = costPanel.GetComponent<SpriteText>();
			costSprite.SetFont(GameController._instance.textAssetInail,GameController._instance.fontInailMat);
			costSprite.Text = "Lv" + info[1];
			costSprite.SetAnchor(SpriteText.Anchor_Pos.Upper_Left);
			costSprite.transform.localPosition = new Vector3(30,-13,0)*GameController._instance.gameResolution;
			costSprite.SetCharacterSize(fontSize * GameController._instance.gameResolution);
			itemCnt++;
		}
		
		for(;itemCnt<BaseData.SLOTS_SUPER_MAX_CNT;itemCnt++)
		{
			item = Instantiate(Resources.Load("Prefab/GUI/Out/Slot/Slot_Super")) as GameObject;
			item.transform.parent = parent_transform;
			item.GetComponent<PackedSprite>().SetSize(62*GameController._instance.gameResolution,62*GameController._instance.gameResolution);
			item.transform.localPosition = Vector3.right*100*(float)itemCnt*GameController._instance.gameResolution;
		}
		
		itemCnt = 0;
		parent_transform = this.transform.Find("Slot_Skill");
		Debug.Log((string)playerInfo["slot_skill"]);
		slots = ((string)playerInfo["slot_skill"]).Split('&');
		for(int i=0;i<slots.Length;i++)
		{
			if(slots[i]==string.Empty)continue;
			info = slots[i].Split(',');
			item = Instantiate(Resources.Load("Prefab/GUI/In/Skill/"  + info[0])) as GameObject;
			item.GetComponent<PackedSprite>().SetSize(62*GameController._instance.gameResolution,62*GameController._instance.gameResolution);
			// A skill icon shows its level through its animation frame, with level 1 as frame 0,
			// so its Level child is removed.
			item.GetComponent<PackedSprite>().DoAnim(int.Parse(info[1])-1);
			Destroy(item.transform.Find("Level").gameObject);
			item.transform.parent = parent_transform;
			item.transform.localPosition = Vector3.right*100*(float)i*GameController._instance.gameResolution;
			itemCnt++;
		}
		for(;itemCnt<BaseData.SLOTS_SKILL_MAX_CNT;itemCnt++)
		{
			item = Instantiate(Resources.Load("Prefab/GUI/Out/Slot/Slot_Skill")) as GameObject;
			item.transform.parent = parent_transform;
			item.GetComponent<PackedSprite>().SetSize(62*GameController._instance.gameResolution,62*GameController._instance.gameResolution);
			item.transform.localPosition = Vector3.right*100*(float)itemCnt*GameController._instance.gameResolution;
		}
	}
	
	/// <summary>
	/// Destroys every item Init placed: the equipped army, super and skill items and the empty slots,
	/// so the next Init starts from empty rows.
	/// </summary>
	public void OnCancel()
	{
		Transform parent_transform = transform.Find("Slot_Army");
		foreach(Transform child in parent_transform)
		{
			// Unity defers Destroy to the end of the frame, so destroying children while iterating
			// over the transform doesn't disturb the loop.
			Destroy(child.gameObject);
		}
		parent_transform = transform.Find("Slot_Super");
		foreach(Transform child in parent_transform)
		{
			Destroy(child.gameObject);
		}
		parent_transform = transform.Find("Slot_Skill");
		foreach(Transform child in parent_transform)
		{
			Destroy(child.gameObject);
		}
	}
}
