/*
 * Item categories: super, normal, aircraft and defence.
 */
using UnityEngine;

public enum ITEM_TYPE {
	SUPER,
	NORMAL,
	AIRCRAFT,
	DEFENCE
}
