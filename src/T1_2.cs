/*
 * One tank variant's layout: gun sprite offset, gun position and muzzle position, each mirrored in
 * x by facing.
 */
using UnityEngine;

public class T1_2 : BaseT1 
{
	public override void BuildBody() 
	{
		ResetDirection(__direction);
	}
	
	public override void ResetDirection(int dir)
	{
		__direction = dir;
		ResetSpritesPosition(Vector3.zero, new Vector3(-6.448943f*-__direction, 0, 0), new Vector3(-3.503353f*-__direction, 5.482997f, 0), new Vector3(-10f*-__direction, 0, 0));
	}
}
