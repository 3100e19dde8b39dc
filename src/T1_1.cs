/*
 * One tank variant's sprite layout; the sprite offset, gun and muzzle x positions flip sign with
 * the facing direction.
 */
using UnityEngine;

public class T1_1 : BaseT1 
{
	public override void BuildBody() 
	{
		ResetDirection(__direction);
	}
	
	public override void ResetDirection(int dir)
	{
		__direction = dir;
		ResetSpritesPosition(Vector3.zero, new Vector3(-3.73551f*-__direction, 0, 0), 
										   new Vector3(-0.4308624f*-__direction, 7.294647f, 0), 
										   new Vector3(-7.370132f*-__direction, 0, 0));
	}
}
