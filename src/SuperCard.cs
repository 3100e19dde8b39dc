/*
 * A card type whose slot casts use layer B and whose target is the Slot_Super slot beside
 * DeployUI's super label.
 */
using UnityEngine;

public class SuperCard : BaseCard {
	
	// Use this for initialization
	void Start () {
		slotLayerVal = 1 << LayerMask.NameToLayer("B");
		targetSlot = DeployUI._instance.label_super_left.transform.parent.Find("Slot_Super").GetComponent<BaseSlot>();
	}
}
