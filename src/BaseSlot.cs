/*
 * Manages a row of drop slots for cards: the slot transforms are the child PackedSprites, and a
 * slot counts as droppable while its GameObject sits on slotLayer. Cards call AddCard and
 * RemoveCard to keep cardList in step, and AddBox and RemoveBox show pooled highlight boxes on
 * droppable slots during a drag. In skill rows, locked slots get an unlock button whose tap leads,
 * through DeployUI, to DoUnlock.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 下方可以被添加卡片的slot基类
/// </summary>
public class BaseSlot : MonoBehaviour
{
	
	public int maxSlotCnt;
	public int currentSlotCnt;
	public ArrayList cardList;
	public Transform[] slots;
	public CARD_SLOT_TYPE ORIGIN_TYPE;
	public int slotLayer;
	
	void Start()
	{
		cardList = new ArrayList();
		// Slot order follows GetComponentsInChildren. In skill rows slot i is paired with
		// Player.skillSlots[i], so the row needs at least SLOTS_SKILL_MAX_CNT sprites.
		PackedSprite[] _sprites = transform.GetComponentsInChildren<PackedSprite>();
		slots = new Transform[_sprites.Length];
		for(int i = 0 ; i< slots.Length;i++)
		{
			slots[i] = _sprites[i].transform;
		}
		
		if(ORIGIN_TYPE == CARD_SLOT_TYPE.SKILL)
		{
			
			for(int i=0;i<BaseData.SLOTS_SKILL_MAX_CNT;i++)
			{
				//初始化解锁加号
				if(Player._instance.skillSlots[i] == BaseData.SLOT_LOCK)
				{
					GameObject go = Instantiate(Resources.Load("Prefab/GUI/Out/Btn_Lock")) as GameObject;
					go.name = "Btn_Lock";
					go.transform.parent = slots[i];
					go.transform.localPosition = -Vector3.forward*2;
					//320*480 _1x 特殊处理
					if(GameController._instance.deviceGen==GameController.DeviceGen._1x)
					{
						go.GetComponent<UIButton>().SetSize(go.GetComponent<UIButton>().width*GameController._instance.gameResolution,go.GetComponent<UIButton>().height*GameController._instance.gameResolution);
					}
					go.GetComponent<UIButton>().AddInputDelegate(UnlockDelegate);
					
					// Layer 0 keeps a locked slot off slotLayer, so AddBox skips it.
					slots[i].gameObject.layer = 0;
				}else
				{
					slots[i].gameObject.layer = slotLayer;
				}
			}
		}
		
	}
	public void AddBox()
	{
		GameObject obj = Resources.Load("Prefab/GUI/Out/Box") as GameObject;
		GameObject go;
		foreach(Transform tmpTrans in slots)
		{
			if(!tmpTrans.Find("Box") && tmpTrans.gameObject.layer == slotLayer)
			{
				go = ObjectPoolManager.createPooled(obj, tmpTrans.position-15*Vector3.forward, Quaternion.identity);
				go.GetComponent<Box>().SetWhite();
				go.transform.parent = tmpTrans;
				go.name = "Box";
			}
		}
	}
	public void RemoveBox()
	{
		Transform box;
		foreach(Transform tmpTrans in slots)
		{
			box = tmpTrans.Find("Box");
			if(box!=null) ObjectPoolManager.destroyPooled(box.gameObject);
		}
	}
	
	/// <summary>
	/// Raises the skill add event.
	/// 同类型技能只能存在一个
	/// </summary>
	/// <param name="rightCard">Right card.</param>
	public void OnSkillAdd(SkillCard rightCard)
	{
		SkillCard[] cards = transform.GetComponentsInChildren<SkillCard>();
		Transform parentTrans = null;
		
		foreach(SkillCard card in cards)
		{
			// The last slot holding a skill of the same type stays on slotLayer and every other
			// slot goes to layer 0, so the incoming card can only land there; with no match,
			// nothing changes.
			if(card.skill_type == rightCard.skill_type)
			{
				parentTrans = card.transform.parent;
			}
		}
		
		if(parentTrans == null) return;
		
		foreach(Transform tr in slots)
		{
			if(parentTrans == tr)
			{
				tr.gameObject.layer = slotLayer;
			}else
			{
				Debug.Log("Set 0 "+tr.gameObject.name);
				tr.gameObject.layer = 0;
			}
		}
		
	}
	
	/// <summary>
	/// Raises the skill remove event.
	/// </summary>
	public void OnSkillRemove()
	{
		
		foreach(Transform tr in slots)
		{
			// Slots still holding a lock button stay off the slot layer.
			if(!tr.Find("Btn_Lock"))
			{
				tr.gameObject.layer = slotLayer;
			}
		}
		
	}
	
	public bool AddCard(BaseCard card)
	{
		// Succeeds only while fewer than currentSlotCnt cards are listed; removing before adding
		// keeps one entry per card and moves it to the end.
		if(cardList.Count<currentSlotCnt)
		{
			cardList.Remove(card);
			cardList.Add(card);
			return true;
		}else
		{
			return false;
		}
	}
	public void RemoveCard(BaseCard card)
	{
		cardList.Remove(card);
		card.ResetBack(card);
	}
	
	public void UnlockDelegate(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			// The slot's GameObject name has to be its integer index, or int.Parse throws.
			int _index = int.Parse(ptr.targetObj.transform.parent.gameObject.name);
			DeployUI._instance.PopUnlockPanel(_index,this);
		}
			
	}
	/// <summary>
	/// Dos the unlock.
	/// </summary>
	/// <param name="lockObj">Lock object.</param>
	public void DoUnlock(GameObject lockObj)
	{
		// Destroy takes effect at the end of the frame, so the lock object's parent is still
		// readable on the next line.
		Destroy(lockObj);
		Transform lockSlot = lockObj.transform.parent;
		for(int i = 0 ; i< slots.Length;i++)
		{
			if(slots[i] == lockSlot)
			{
				Player._instance.skillSlots[i] = BaseData.SLOT_EMPTY;
				slots[i].gameObject.layer = slotLayer;
			}
		}
	}
}
