/*
 * BuildBody reapplies the current direction, and ResetDirection passes this variant's fixed,
 * direction-flipped offsets to ResetSpritesPosition.
 */
using UnityEngine;

public class T2_4 : BaseT2
{
    public override void BuildBody()
    {
        ResetDirection(__direction);
    }


    public override void ResetDirection(int dir)
    {
        __direction = dir;
        ResetSpritesPosition(Vector3.zero, new Vector3(-31.28089f * -__direction, 0f, 0f), new Vector3(-18.75056f * -__direction, 3.333992f, 0f), new Vector3(-62.73773f * -__direction, -1.463638f, 0f));
    }
}
