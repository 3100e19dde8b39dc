/*
 * A skill card that is dragged onto slots on the Missile layer. On DragStart it shows its hint and
 * lets targetSlot add a box. While dragging, a forward sphere cast highlights the slot box under
 * the card. On drop, the card takes an empty slot, swaps with a card already there, or returns to
 * its origin. Fields such as _transform, _originTarget, _dragTarget, hit and targetSlot are
 * inherited from BaseCard.
 */
using UnityEngine;

public class SkillCard : BaseCard {
	
	public SKILL_TYPE skill_type;
	public enum SKILL_TYPE{
		THUNDER = 0,
		ACIDRAIN,
		DOPING,
		HOUQIN,
		RUSE,
		TRAJECTORY,
		TECH,
		RADIATION,
	}
	// Use this for initialization
	void Start () {
		// Layer mask with only the Missile layer bit set, so sphere casts see only skill slots.
		slotLayerVal = 1 << LayerMask.NameToLayer("Missile");
		targetSlot = DeployUI._instance.label_skill_left.transform.parent.Find("Slot_Skill").GetComponent<BaseSlot>();
	}
	
	//必须为public的，否则没有办法调用
	public void OnEZDragDrop(EZDragDropParams parms){
		switch(parms.evt){
			//开始拖动
			case EZDragDropEvent.DragStart:
				_dragTarget = _originTarget;
				
				// Shifts the card 100 units along -z while it is dragged.
				_transform.position -= Vector3.forward * 100;
				Debug.Log("Drag Start" + parms.dragObj.name);
				
				//展示提示框
				OnTap();
				targetSlot.OnSkillAdd(this);
				targetSlot.AddBox();
				//显示slot
			break;
			//拖动过程中
			case EZDragDropEvent.Drag:
				// Drag events belonging to other objects are ignored.
				if(parms.dragObj.gameObject != gameObject){
					return;	
				}
				// The card rides 15 units (times gameResolution) above the drag object.
				_transform.position =  parms.dragObj.transform.position + Vector3.up  * 15 * GameController._instance.gameResolution;
				//屏幕上划线
				Debug.DrawLine(_transform.position, _transform.position + Vector3.forward * 50, Color.red);
				//球形拉射线 检测是否触碰到Slot
				if(Physics.SphereCast(_transform.position, 28 * GameController._instance.gameResolution, Vector3.forward, out hit, float.PositiveInfinity, slotLayerVal)){
					tmpBoxTrans = hit.transform.Find("Box");
					if(tmpBoxTrans != null){
						tmpBoxTrans.GetComponent<Box>().SetYellow();
					}
					//上一个高亮显示的盒子还存在
					if(_tmpTrans != null && _tmpTrans != hit.transform && _tmpTrans.Find("Box")){
						_tmpTrans.Find("Box").GetComponent<Box>().SetWhite();
					}
					_tmpTrans = hit.transform;
				}
				//没有球型射线碰到slot
				else{
					//上一个高亮显示了，这次为null
					if(tmpBoxTrans !=null){
						// With no slot under the card, the last highlighted box is cleared back to
						// white.
						tmpBoxTrans.GetComponent<Box>().SetWhite();
						tmpBoxTrans = null;
					}
				}
				break;
				
			//找到碰撞物体
			case EZDragDropEvent.DragEnd:
				if(parms.dragObj.gameObject != gameObject){
					return;	
				}
				
				parms.dragObj.DropHandled = true;
				//完全贴合
				_transform.position = parms.dragObj.transform.position + Vector3.up * 15 * GameController._instance.gameResolution;
				Debug.Log(parms.dragObj.name + " was dropped! " + gameObject.name);
				if(Physics.SphereCast(_transform.position, 28 * GameController._instance.gameResolution, Vector3.forward, out hit, float.PositiveInfinity, slotLayerVal)){
					// Empty slot: the card is registered with targetSlot and parented under the
					// hit slot.
					if(hit.transform.GetComponentInChildren<BaseCard>() == null){
						targetSlot.AddCard(this);
						_transform.parent = hit.transform;
						_dragTarget = hit.transform;
					}
					//发生了Replace
					else{
						Debug.Log("Do Replace");
						BaseCard card = hit.transform.GetComponentInChildren<BaseCard>();
						//From Right
						if(_transform.parent.parent.GetComponent<BaseSlot>() == null){
							Debug.Log("Replace From Right");
							targetSlot.AddCard(this);
							_transform.parent = hit.transform;
							_dragTarget = hit.transform;
							targetSlot.RemoveCard(card);
							ResetBack(card);
						}
						//From Left
						else{
							Debug.Log("Replace From Left");
							Transform tmpTrans =  _transform.parent;
							_transform.parent = hit.transform;
							_dragTarget = hit.transform;
							card.transform.parent = tmpTrans;
							card._dragTarget = tmpTrans;
							card.transform.localPosition = Vector3.forward * -10;
						}
					}
				}
				//如果没有找到碰撞物体
				else{
					// Nothing under the card: it returns to its origin and is removed from
					// targetSlot.
					_transform.parent = _originTarget;
					targetSlot.RemoveCard(this);
				}
				if(BaseCard.boxObj != null){
					ObjectPoolManager.destroyPooled (BaseCard.boxObj);
				}
				// The final position is 10 units along -z from whichever transform ended up as
				// _dragTarget.
				_transform.position = _dragTarget.position - Vector3.forward * 10;
				
				// Undoes the skill hint and box that DragStart added.
				targetSlot.OnSkillRemove();
				targetSlot.RemoveBox();
				
			break;
		}
	}
	
	//自定义函数
	public bool SlotHasSameTech(){
		return true;
	}
}
