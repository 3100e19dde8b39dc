/*
 * Same direction handling with smaller offsets: the x term -4 * -dir gives 4 for direction 1 and
 * -4 for direction -1.
 */
using UnityEngine;

public class F1_4 : BaseF1 {

	public F1_4()
	{
	}
	
	public override void BuildBody () {
		ResetDirection (__direction);
	}
	
	public override void ResetDirection(int dir){
		__direction = dir;
		ResetSpritesPosition (Vector3.zero, new Vector3 (-4 * -__direction, 0, 0),
			new Vector3 (-23 * -__direction, -6, 0), new Vector3 (-8.5f * -__direction, 0.5f, 0));
	}
}
