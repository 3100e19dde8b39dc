/*
 * Lays out a BaseC3 unit with up to three missile slots for the facing held in __direction, and
 * supplies the objects it fires. BuildBody puts the body at the origin and offsets and raises the
 * gun. It picks CCW winding when the facing is RIGHT and CW otherwise, for the body, the gun and
 * each missile child it finds, and places every found sprite on the XY plane. CreateMissle loads
 * the C3_1 missile prefab on first use and hands it to the object pool with the given position and
 * rotation.
 */
using UnityEngine;

public class C3_1:BaseC3
{

    /// <summary>
    /// Static, so every C3_1 instance shares one cached prefab, and Resources.Load runs again only
    /// while this is still null.
    /// </summary>
    static public GameObject _missleRef;

    public C3_1()
    {

    }

	//override function
	public override void BuildBody()
	{
        // The loops below look for gun children missle_1 to missle_3; any name not found is
        // skipped.
        missleCnt = 3;

        Transform _tBody = transform.Find("body");
        Transform _tGun  = transform.Find("gun");

        _tBody.localPosition = Vector3.zero;
        // -4 * -__direction works out to 4 * __direction, so the sign of the sprite offset follows
        // the facing.
        _tGun.GetComponent<PackedSprite>().SetOffset( new Vector3(-4 * -__direction, 3, 0) );
        _tGun.localPosition = new Vector3(0 * -__direction, 7, 0);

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
                    // This scales the x the child already has rather than a fixed value, so the
                    // result depends on that x when BuildBody runs.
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
        // The first call fills the cache; later calls skip the load.
        if(_missleRef == null)
        {
            _missleRef = (GameObject)Resources.Load("Prefab/Missle/C3/C3_1_Missle");
        }
        return ObjectPoolManager.createPooled(_missleRef, pos, rot);
    }
}
