/*
 * Lays out another T3 variant with its own gun and muzzle offsets, mirrored horizontally by
 * negating them with the direction.
 */
using UnityEngine;

public class T3_3 : BaseT3 
{
    public override void BuildBody()
    {
        ResetDirection(__direction);
    }
    public override void ResetDirection(int dir)
    {
        __direction = dir;
        ResetSpritesPosition(Vector3.zero,new Vector3(-10.28649f * -__direction,0,0), new Vector3(4.446489f * -__direction,7.742352f,0), new Vector3(-23.42276f * -__direction, 0, 0));
    }
}
