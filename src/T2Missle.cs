using UnityEngine;

/// <summary>
/// The missile a T2 fires at the target it is attacking.
/// </summary>
public class T2Missle : BaseMissle {
	public static int EXPLO_RANGE = 40;
	
	public void Init(int dir, float attack, BaseT2 owner) {
		Init(transform.position, owner.__attackTarget.position, dir, attack, owner.gameObject);
	}
	
	protected override int GetRange() {
		return EXPLO_RANGE;
	}
}
