using UnityEngine;

/// <summary>
/// One missile of a T4_3 salvo, landing at its own point near the target.
/// </summary>
public class T4_3_Missle : BaseMissle {
	public static int EXPLO_RANGE = 40;
	
	public void Init(int dir, Vector3 from, Vector3 to, GameObject owner) {
		Init(from, to, dir, owner.GetComponent<BaseBody>().__attack, owner);
	}
	
	protected override int GetRange() {
		return EXPLO_RANGE;
	}
}
