/*
 * Lays out this gun variant's body, gun and muzzle for the unit's facing; BaseC2.Init calls it
 * before finding gun and firePos.
 */
using UnityEngine;

public class C2_4 : BaseC2 {
	public override void BuildBody() {
		Transform body = transform.Find("body");
		Transform gun = transform.Find("gun");

		body.localPosition = Vector3.zero;
        // With __direction 1 the offset is 15, the gun sits at (4, -7), below the body's origin,
        // and the muzzle is 30 ahead of it.
        gun.GetComponent<PackedSprite>().SetOffset(new Vector3(-15 * -__direction, 0, 0));
		gun.localPosition = new Vector3(-4 * -__direction, -7, 0);
		gun.Find("firePos").localPosition = new Vector3(-30 * -__direction, 0, 0);
		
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
