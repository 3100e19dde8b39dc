using UnityEngine;

/// <summary>
/// The missile a F2 fires at its target.
/// </summary>
public class F2Missle : BaseMissle {
	public static int EXPLO_RANGE = 40;
	
	protected override int GetRange() {
		return EXPLO_RANGE;
	}
}
