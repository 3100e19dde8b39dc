/*
 * Slides a super-weapon button to a target position and, when it is pressed, asks SuperWeaponMaker
 * to prepare the item's weapon at the button's position.
 */
using UnityEngine;

public class SuperSpawner : MonoBehaviour 
{
	private Item _item ;
	private RectMaskEffect _bar ;
	
	void Start () 
	{
	}
	
	public void Init(Item item, Vector3 targetPosition)
	{
		_item = item ;
		_bar = _item.transform.Find("Bar").GetComponent<RectMaskEffect>();
		_bar.ResetMask(Item.blackCol);
		
		iTween.MoveTo(this.gameObject, iTween.Hash("position", targetPosition , "time", 0.5f, "islocal" , true, "easetype" , iTween.EaseType.linear));
		
		GetComponent<UIButton>().AddInputDelegate(SparkSuperWeaponDelegate);
	}
	
	public void SparkSuperWeaponDelegate (ref POINTER_INFO ptr)
    {
        if( ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS )
        {
			// Only a successful prepare starts the item's build bar for its buildTime and removes
			// this button, so a failed press leaves the button usable.
			if(SuperWeaponMaker.PrepareMake(_item.itemCode , _item.level,1, transform.position ))
			{
				_item._bar.StartEffect(_item.buildTime);
				Destroy(gameObject);
			}
        }
    }
}
