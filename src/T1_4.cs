/*
 * One tank variant's layout; it shares its vertical offsets with the third variant, and x values
 * mirror by facing.
 */
using UnityEngine;

public class T1_4 : BaseT1 
{
	public override void BuildBody() 
	{
		ResetDirection(__direction);
	}
	
	public override void ResetDirection(int dir)
	{
		__direction = dir;
		ResetSpritesPosition(Vector3.zero, new Vector3(-7.102406f*-__direction, -0.5842853f, 0), new Vector3(2.298592f*-__direction, 7.470856f, 0), new Vector3(-14.83373f*-__direction, 0.2400284f, 0));
	}
}
