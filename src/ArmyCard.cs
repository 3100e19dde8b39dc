/*
 * Card that targets layer A and the deploy panel's Slot_Army slot.
 */
using UnityEngine;

public class ArmyCard : BaseCard
{
    void Start()
    {
        slotLayerVal = 1 << LayerMask.NameToLayer("A");
        targetSlot = DeployUI._instance.label_army_left.transform.parent.Find("Slot_Army").GetComponent<BaseSlot>();
    }
}
