/*
 * Lays out a T3 variant's body, gun and muzzle, negating horizontal offsets by direction to mirror
 * them for either facing.
 */
using UnityEngine;

public class T3_1 : BaseT3 
{
    public override void BuildBody()
    {
        ResetDirection(__direction);
    }
    public override void ResetDirection(int dir)
    {
        __direction = dir;
        ResetSpritesPosition(Vector3.zero,new Vector3(-10.28780f * -__direction,0.222732f,0), new Vector3(-4.610077f * -__direction,7.956436f,0), new Vector3(-22.23402f * -__direction, 0, 0));
    }
}
