/*
 * Lays out a T3 variant whose muzzle also sits one unit lower, with horizontal offsets mirrored by
 * direction.
 */
using UnityEngine;

public class T3_4 : BaseT3
{
    public override void BuildBody()
    {
        ResetDirection(__direction);
    }
    public override void ResetDirection(int dir)
    {
        __direction = dir;
        ResetSpritesPosition(Vector3.zero,new Vector3( -9.252789f * -__direction,0,0), new Vector3(-5.059811f * -__direction,11.09208f,0), new Vector3( -19.09057f * -__direction, -1, 0));
    }
}
