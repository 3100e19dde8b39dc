/*
 * Lays out this gun variant's body, gun and muzzle for the unit's facing; BaseC2.Init calls it
 * before finding gun and firePos.
 */
using UnityEngine;

public class C2_3 : BaseC2 {
	public override void BuildBody() {
		Transform body = transform.Find("body");
		Transform gun = transform.Find("gun");

		body.localPosition = Vector3.zero;
        // With __direction 1 the offset is 13, the gun sits at (8, 4) and the muzzle at (28, 1)
        // from the gun; with -1 the x values turn negative.
        gun.GetComponent<PackedSprite>().SetOffset(new Vector3(-13 * -__direction, 0, 0));
		gun.localPosition = new Vector3(-8 * -__direction, 4, 0);
		gun.Find("firePos").localPosition = new Vector3(-28 * -__direction, 1, 0);

		// Winding order follows the facing: clockwise for RIGHT, counter-clockwise otherwise.
		if (__direction == DIRECTION.RIGHT) {
			body.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CW);
			gun.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CW);
		} else {
			body.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CCW);
			gun.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CCW);
		}
        body.GetComponent<PackedSprite>().SetPlane(SpriteRoot.SPRITE_PLANE.XY);
        gun.GetComponent<PackedSprite>().SetPlane(SpriteRoot.SPRITE_PLANE.XY);
	}
}
