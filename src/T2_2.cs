/*
 * Same direction layout as other variants, but the body sits at Vector3.forward and uses its own
 * gun and muzzle offsets.
 */
using UnityEngine;

public class T2_2 : BaseT2
{
    public override void BuildBody()
    {
        ResetDirection(__direction);
    }


    public override void ResetDirection(int dir)
    {
        __direction = dir;
        ResetSpritesPosition(Vector3.forward, new Vector3(-31.28089f * -__direction, 0f, 0f), new Vector3(-10.9552f * -__direction, 4.597229f, 0f), new Vector3(-67.14215f * -__direction, 0f, 0f));
    }
}
