/*
 * Stores F1_2's facing direction and passes four fixed offsets, their x values flipped by that
 * direction, to ResetSpritesPosition; BuildBody reapplies the stored direction.
 */
using UnityEngine;
public class F1_2 : BaseF1 {

    public F1_2()
    {
    }

    public override void BuildBody() {
        ResetDirection(__direction);
    }

    public override void ResetDirection(int dir) {
        __direction = dir;
        ResetSpritesPosition(Vector3.zero, new Vector3(-6 * -__direction, 0, 0),
            new Vector3(-32f * -__direction, -12.5f, 0), new Vector3(-13 * -__direction, 0, 0));
    }
}
