/*
 * Lays out a BaseC3 unit with a single missile slot and supplies its missiles. BuildBody offsets
 * and raises the gun by facing, sets CCW winding for RIGHT and CW otherwise on the body, gun and
 * missle_1, and puts each found sprite on the XY plane. CreateMissle lazily loads the C3_2 missile
 * prefab and takes instances from the object pool.
 */
using UnityEngine;

public class C3_2:BaseC3 {

    static public GameObject _missleRef;

	//override function
	public override void BuildBody()
	{
        // Only missle_1 under the gun is looked for.
        missleCnt = 1;

		Transform _tBody = transform.Find("body");
		Transform _tGun  = transform.Find("gun");

		_tBody.localPosition = Vector3.zero;
		// -12 * -__direction equals 12 * __direction, so the sprite offset's sign follows the
		// facing while y stays 0.
		_tGun.GetComponent<PackedSprite>().SetOffset( new Vector3(-12 * -__direction, 0, 0) );
		// The gun's x is 2 * -__direction, the opposite sign to its sprite offset, at a height of
		// 10.
		_tGun.localPosition = new Vector3(2 * -__direction, 10, 0);

		if(__direction == DIRECTION.RIGHT)
		{
			_tBody.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CCW);  //Right, CCW
			_tGun.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CCW);

			Transform _t = null;
			for(int i=0 ; i<missleCnt ; i++)
			{
				_t = _tGun.Find("missle_" + (i+1));
				if( _t != null)
				{
					// Scales the child's current x by the negated direction, so the authored x
					// sets the result.
					_t.localPosition = new Vector3(_t.localPosition.x * -__direction, _t.localPosition.y, _t.localPosition.z);
					_t.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CCW);   
					_t.GetComponent<PackedSprite>().SetPlane(SpriteRoot.SPRITE_PLANE.XY);
				}
			}           
		}
		else
		{
			_tBody.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CW);
			_tGun.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CW);        

			Transform _t = null;
			for(int i=0 ; i<missleCnt ; i++)
			{
				_t = _tGun.Find("missle_" + (i+1));
				if( _t != null)
				{
					_t.localPosition = new Vector3(_t.localPosition.x * -__direction, _t.localPosition.y, _t.localPosition.z);
					_t.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CW); 
					_t.GetComponent<PackedSprite>().SetPlane(SpriteRoot.SPRITE_PLANE.XY);
				}
			} 
		}

		_tBody.GetComponent<PackedSprite>().SetPlane(SpriteRoot.SPRITE_PLANE.XY);
		_tGun.GetComponent<PackedSprite>().SetPlane(SpriteRoot.SPRITE_PLANE.XY);
	}

    public override GameObject CreateMissle(Vector3 pos, Quaternion rot)
    {
        // The prefab is cached in a static field, so the load happens once for all C3_2 instances
        // while it stays non-null.
        if(_missleRef == null)
        {
            _missleRef = (GameObject)Resources.Load("Prefab/Missle/C3/C3_2_Missle");
        }
        return ObjectPoolManager.createPooled(_missleRef, pos, rot);
    }
}
