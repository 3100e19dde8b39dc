/*
 * Base behaviour for a draggable card that has a home container and can be dropped onto the slots
 * of a BaseSlot. A drag lifts the card, highlights reachable slots, and tracks the slot under it
 * with a sphere cast. On release the card is placed, swapped, kept or sent home, and the target
 * slot's card list is updated. _originTarget remembers the home parent, and _dragTarget is the
 * parent the card snaps to when the drag ends.
 */
using UnityEngine;

/// <summary>
 //	card的基类
/// </summary>
public abstract class BaseCard : MonoBehaviour
{
	public string cardName;
	public CARD_SLOT_TYPE type;
	public int level;
	public int count;
	public int limit_level;
	public BaseSlot targetSlot;
	public int slotLayerVal;
	public Transform _transform;
		
	public RaycastHit hit;
	/// <summary>
	/// Shared by all cards, so selecting a card moves the one highlight away from the previously
	/// selected card.
	/// </summary>
	public static GameObject boxObj;
	public Transform _originTarget;
	public Transform _dragTarget;
	public Transform _tmpTrans;
	public Transform tmpBoxTrans;

	void Awake()
	{
		this._transform = base.transform;
		this._originTarget = base.transform.parent;
	}
	/// <summary>
	/// Reparents the card to _parentTrans unless that is already its home, placing it 10 units
	/// along -forward; _originTarget stays the home parent read here.
	/// </summary>
	public void Init(Transform _parentTrans)
	{
		this._transform = base.transform;
		this._originTarget = base.transform.parent;
		if(_parentTrans!=_originTarget)
		{
			_transform.parent = _parentTrans;
			_transform.localPosition = -Vector3.forward*10;
		}
	}
	
	/// <summary>
	/// Raises the tap event.
	/// </summary>
	public void OnTap()
	{
		// A new pooled box is made when none exists or the last one is inactive; otherwise the
		// existing box is moved onto this card.
		if(boxObj==null || !boxObj.active)
		{
			boxObj = ObjectPoolManager.createPooled(Resources.Load("Prefab/GUI/Out/Box") as GameObject, _transform.parent.position-20*Vector3.forward, Quaternion.identity);
			boxObj.name = "Box";
			boxObj.GetComponent<Box>().SetYellow();
			boxObj.transform.parent = _transform;
			
			boxObj.transform.localPosition = -Vector3.forward;
		}else
		{
			boxObj.transform.parent = _transform;
			boxObj.transform.localPosition = -Vector3.forward;
		}
		GameObject.Find("UI/DeployPanel").GetComponent<DeployUI>().ShowUpInfo(this);
	}
	
	private void RefreshAttr()
	{
		switch(type)
		{
		case CARD_SLOT_TYPE.ARMY:
			break;
		case CARD_SLOT_TYPE.SUPER:
			break;
		case CARD_SLOT_TYPE.SKILL:
			break;
		default:
			break;
		}
	}
		
	/// <summary>
	/// Raises the ez drag drop event.
	/// </summary>
	/// <param name="parms">Parms.</param>
	public void OnEZDragDrop (EZDragDropParams parms)
	{
		// type of event
		switch(parms.evt) 
		{
			// Use DragStart to setup your drag object
		case EZDragDropEvent.DragStart:
			
			_dragTarget = _originTarget;
			
			// Moves the card 100 units along -forward for the drag; the end of the drag sets its
			// position again from _dragTarget.
			_transform.position -= Vector3.forward*100;
			Debug.Log("Drag Start"+parms.dragObj.name);

			OnTap();
			
			targetSlot.AddBox();			//显示boxMask
			break;
			
			// Drag is happening
		case EZDragDropEvent.Drag:
			if(parms.dragObj.gameObject!=this.gameObject) return;
			
			Debug.DrawLine(_transform.position,_transform.position+Vector3.forward*50,Color.red);
			// The card follows the dragged object, offset upward by 15 scaled units. The cast uses
			// a 28-unit radius scaled by gameResolution against the slotLayerVal mask.
			_transform.position = parms.dragObj.transform.position + Vector3.up *15* GameController._instance.gameResolution;
			
			if(Physics.SphereCast(_transform.position,28*GameController._instance.gameResolution,Vector3.forward, out hit,Mathf.Infinity,slotLayerVal))
			{
				tmpBoxTrans = hit.transform.Find("Box");
				if(tmpBoxTrans!=null) tmpBoxTrans.GetComponent<Box>().SetYellow();		//变黄
				// The previously hovered slot's box turns white again only when a different slot
				// is now hit.
				if(_tmpTrans!=null && _tmpTrans!=hit.transform && _tmpTrans.Find("Box"))	
				{
					_tmpTrans.Find("Box").GetComponent<Box>().SetWhite();
				}
				_tmpTrans = hit.transform;
			}else
			{
				if(tmpBoxTrans!=null) 
				{
					tmpBoxTrans.GetComponent<Box>().SetWhite();
					tmpBoxTrans = null;
				}
			}
			break;
			
			// Drag has ended
		case EZDragDropEvent.DragEnd:
			// DropHandled is set before the ownership check, so the event counts as handled even
			// when it belongs to another object.
			parms.dragObj.DropHandled = true;
			if(parms.dragObj.gameObject!=this.gameObject) return;
			
			//往目标位置转移
			if(Physics.SphereCast(_transform.position,28*GameController._instance.gameResolution,Vector3.forward, out hit,Mathf.Infinity,slotLayerVal))
			{
				if(hit.transform.GetComponentInChildren<BaseCard>()==null)
				{
					targetSlot.AddCard(this);
					
					_transform.parent = hit.transform;
					_dragTarget = hit.transform;
					
				}else
				{
					Debug.Log("Do Replace");
					BaseCard card = hit.transform.GetComponentInChildren<BaseCard>();
					
					//左边
					if(_transform.parent.parent.GetComponent<BaseSlot>()==null)
					{
						Debug.Log("Replace From Right");
						targetSlot.AddCard(this);
						
						_transform.parent = hit.transform;
						_dragTarget = hit.transform;
						
						
						//替换掉
						targetSlot.RemoveCard(card);
						ResetBack(card);
					}
					else	//右边
					{
						Debug.Log("Replace From Left");
						Transform tmpTarget = _transform.parent;
						
						_transform.parent = hit.transform;
						_dragTarget =hit.transform;
						//替换掉
						
						card.transform.parent = tmpTarget;
						card._dragTarget = tmpTarget;
						card.transform.localPosition = Vector3.forward * -10;
					}
				}
			}else
			{
				//没有选择合适的地点  选择出兵兵种最少一支兵
				if(type==CARD_SLOT_TYPE.ARMY && _transform.parent.parent.GetComponent<BaseSlot>()!=null && _transform.parent.parent.GetComponentsInChildren<BaseCard>().Length<2)
				{
					// An army card dropped off-target while it is the only card in its slot row
					// stays put and a warning is shown; any other miss sends the card home and out
					// of the list.
					DeployUI._instance.PopArmyWarningPanel();
					_dragTarget = _transform.parent;
				}
				else 
				{
					_transform.parent = _originTarget;
					targetSlot.RemoveCard(this);
				}
					
			}
			
			if(boxObj!=null && boxObj.active)
			{
				ObjectPoolManager.destroyPooled(boxObj);
			}
			// Every branch has set _dragTarget by now, so the card snaps 10 units in front of its
			// final parent and the slot highlights are cleared.
			_transform.position = _dragTarget.position  - 10 * Vector3.forward;
			targetSlot.RemoveBox();
			break;
		}
	}
	public void ResetBack(BaseCard card)
	{
		// Restores the card's parent and _dragTarget to its home and places it one unit along
		// -forward.
		card.transform.parent = card._dragTarget = card._originTarget;
		card.transform.position = card._originTarget.position -Vector3.forward;
	}
	
}
