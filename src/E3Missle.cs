using UnityEngine;

/// <summary>
/// The missile a E3 fires at its target.
/// </summary>
public class E3Missle : BaseMissle {
	public static int EXPLO_RANGE = 40;
	
	protected override int GetRange() {
		return EXPLO_RANGE;
	}
}
