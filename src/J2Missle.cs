using UnityEngine;

/// <summary>
/// The missile a J2 fires at its target.
/// </summary>
public class J2Missle : BaseMissle {
	public static int EXPLO_RANGE = 40;
	
	protected override int GetRange() {
		return EXPLO_RANGE;
	}
}
