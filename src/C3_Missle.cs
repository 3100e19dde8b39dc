using UnityEngine;

/// <summary>
/// The anti-air missile a C3 outpost launches at its target point.
/// </summary>
public class C3_Missle : BaseMissle {
	public static int _attackRange = 40;
	
	public void Init(int dir, Vector3 target, BaseC3 owner) {
		Init(transform.position, target, dir, owner.__attack, owner.gameObject);
	}
	
	protected override int GetRange() {
		return _attackRange;
	}
}
