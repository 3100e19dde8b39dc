/*
 * One tank variant's layout, with slight vertical offsets on the gun sprite and muzzle; x values
 * mirror by facing.
 */
using UnityEngine;

public class T1_3 : BaseT1 
{
	public override void BuildBody() 
	{
		ResetDirection(__direction);
	}
	
	public override void ResetDirection(int dir)
	{
		__direction = dir;
		ResetSpritesPosition(Vector3.zero, new Vector3(-5.385519f*-__direction, -0.5842853f, 0), new Vector3(6.882614f*-__direction, 7.470856f, 0), new Vector3(-11.04062f*-__direction, 0.2400284f, 0));
	}
}
