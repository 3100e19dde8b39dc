/*
 * Places this variant's body, gun and muzzle by passing fixed offsets, each x flipped by
 * direction, to ResetSpritesPosition.
 */
using UnityEngine;

public class T2_1 : BaseT2
{
    public override void BuildBody()
    {
        ResetDirection(__direction);
    }


    public override void ResetDirection(int dir)
    {
        __direction = dir;
        ResetSpritesPosition(Vector3.zero, new Vector3(-18.31627f * -__direction, 0f, 0f), new Vector3(-21.60557f * -__direction, 4.063667f, 0f), new Vector3(-38.47846f * -__direction, 0.7623606f, 0f));
    }
}
