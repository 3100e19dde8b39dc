/*
 * Stores the direction and passes four offsets to ResetSpritesPosition with x flipped by it: for
 * direction 1 the second offset is (6, 0, 0).
 */
using UnityEngine;

public class F1_3 : BaseF1 {

	public F1_3()
	{
	}
	
	public override void BuildBody () {
		ResetDirection (__direction);
	}
	
	public override void ResetDirection(int dir){
		__direction = dir;
		ResetSpritesPosition (Vector3.zero, new Vector3 (-6 * -__direction, 0, 0),
			new Vector3 (-26 * -__direction, -8f, 0), new Vector3 (-13.7f * -__direction, 1.25f, 0));
	}
}
