/*
 * Draws a pooled, purely visual bullet that flies in a straight line toward a target and explodes
 * where it stops. Init places and aims it, and Update moves it. A timed DestroyBullet ends the
 * flight and deactivates the bullet, which frees it for BulletManager's pool.
 */
using UnityEngine;

public class Bullet : MonoBehaviour{
	private int direction;
	static float moveSpeed = 750f*BaseData.BASESPEED;

	public bool ifShortBullet = false;

	private bool isMoving = false;
	private Transform _transform;
	private PackedSprite sprite;
	private Vector3 endPos;

	void Awake () {

		_transform = transform;

		sprite = GetComponent<PackedSprite>();

		gameObject.layer = BaseData.LAYER_VALUE_MISSILE;

		// With the rigidbody and collider removed, the bullet never touches anything physically.
		Destroy(rigidbody);
		Destroy(GetComponent<BoxCollider>());
	}

	public void Init(GameObject _owner, Vector3 _startPos, Vector3 _endPos, Quaternion _quat, float _power){
		// A shot with no horizontal distance is dropped, and the bullet stays inactive.
		if(_startPos.x == _endPos.x)
			return;

		// The integer overload of Random.Range moves the target by -2 to 1 units.
		_endPos.y += Random.Range(-2,2);

		endPos = _endPos;

		direction = (_endPos.x < _startPos.x)?-1:1;

		_transform.position = _startPos;
		_transform.rotation = _quat;

		if(!ifShortBullet){
			sprite.SetOffset(new Vector3(-direction*30,0,0));
		}
		else{
			sprite.SetOffset(new Vector3(-direction*10,0,0));
		}

		float angle;

		if (direction == DIRECTION.RIGHT) {
			angle = (_endPos.y - _startPos.y > 0 ? 1 : -1) * direction
				 * Vector3.Angle (_endPos - _startPos, direction * _transform.right);
			
			sprite.SetWindingOrder (SpriteRoot.WINDING_ORDER.CW);
		} else
		{
			angle = (_endPos.y - _startPos.y > 0 ? 1 : -1) * (-direction)
					* Vector3.Angle (_endPos - _startPos, direction * _transform.right);
			
			sprite.SetWindingOrder (SpriteRoot.WINDING_ORDER.CCW);
		}

		sprite.SetPlane (SpriteRoot.SPRITE_PLANE.XY);

		_transform.Rotate (0, 0, direction * angle);

		if(!ifShortBullet){
			_transform.position = transform.position + _transform.right * direction *	60;
		} 
		else {
			_transform.position = transform.position + _transform.right * direction *	20;
		}

		gameObject.active = true;

		// Zero or more means the muzzle offset already reached the target: flying right from x 560
		// toward 540 gives 20, so the bullet explodes at once.
		float overshoot = direction * (_transform.position.x - endPos.x);
		if(overshoot >= 0)
		{
			DestroyBullet();
			return;
		}

		isMoving = true;
		float distance = Vector3.Distance(_transform.position,_endPos);
		// Flight time is distance over speed, and Update moves along the rotated local x axis for
		// that long.
		float dt = distance/moveSpeed;

		Invoke("DestroyBullet",dt);
	}

	void Update() {
		if(!isMoving)
			return;
			
		_transform.Translate(direction*Vector3.right*Time.deltaTime*moveSpeed);		
	}

	void DestroyBullet() {
		ExplosionManager.MakeBulletExplosionAtPoint(_transform.position-Vector3.forward, _transform.rotation);

		gameObject.active = false;

		isMoving = false;
	}
}
