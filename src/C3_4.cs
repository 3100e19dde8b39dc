/*
 * Lays out a BaseC3 unit with up to two missile slots and supplies its missiles. BuildBody centres
 * the body and raises the gun with no sideways shift on either facing. It then winds the body, gun
 * and each found missile child CCW when facing RIGHT and CW otherwise, and sets all of them to the
 * XY plane. CreateMissle loads the C3_4 missile prefab on its first call, caches it in a static
 * field and creates each missile through the object pool.
 */
using UnityEngine;

public class C3_4:BaseC3
{
    /// <summary>
    /// Shared by all C3_4 instances; it stays null until the first CreateMissle call.
    /// </summary>
    static public GameObject _missleRef;

	//override function
	public override void BuildBody()
	{
        // The loops below look for missle_1 and missle_2 under the gun and skip any that are
        // absent.
        missleCnt = 2;

        Transform _tBody = transform.Find("body");
        Transform _tGun  = transform.Find("gun");

        _tBody.localPosition = Vector3.zero;
        // Both x terms multiply 0, so the gun's offset and position match on either facing; only
        // the y values of 6 and 8 apply.
        _tGun.GetComponent<PackedSprite>().SetOffset( new Vector3(0 * -__direction, 6, 0) );
        _tGun.localPosition = new Vector3(0 * -__direction, 8, 0);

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
                    // The direction still flips this child's current x even though the gun itself
                    // is not shifted sideways.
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
        if(_missleRef == null)
        {
            // Loaded once per cache fill; each later call reuses the same prefab from the pool.
            _missleRef = (GameObject)Resources.Load("Prefab/Missle/C3/C3_4_Missle");
        }
        return ObjectPoolManager.createPooled(_missleRef, pos, rot);
    }
}
