using UnityEngine;

/// <summary>
/// The missile a E2 fires at its target.
/// </summary>
public class E2Missle : BaseMissle {
	public static int EXPLO_RANGE = 40;
	
	protected override int GetRange() {
		return EXPLO_RANGE;
	}
}
