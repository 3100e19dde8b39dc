/*
 * Keeps fixed pools of long and short bullets, muzzle flashes and bullet explosions, created once
 * in Awake under this object. Each request takes the first inactive member of its pool. A member
 * is free while its GameObject is inactive: bullets deactivate themselves when they land, and
 * sprites are deactivated by RecycleSprite when their animation ends. A request made while every
 * member is busy is dropped without notice.
 */
using UnityEngine;
using System.Collections;

public class BulletManager : MonoBehaviour
{
	public static BulletManager instance;

	/// <summary>
	/// On first use, finds an existing manager or creates one on a new object; Awake itself never
	/// sets instance.
	/// </summary>
	public      static BulletManager _instance
	{
		get
		{
			if (!instance)
			{
				instance = FindObjectOfType(typeof (BulletManager)) as BulletManager;
				if (!instance)
				{
					var go = new GameObject("BulletManager");
					instance = go.AddComponent<BulletManager>();
				}
			}
			return instance;
		}
	}

	Bullet shortBulletRef;
	Bullet longBulletRef;

	Bullet[] longBulletArr;
	Bullet[] shortBulletArr;


	PackedSprite gunFireRef;
	PackedSprite bulletExploPref;

	PackedSprite[] gunFireArr;
	PackedSprite[] bulletExploArr;


	/// <summary>
	/// Read when Awake builds each of the four pools.
	/// </summary>
	public int      pollSize = 10;

	void Awake()
	{
		longBulletRef = (Resources.Load("Prefab/Line/GunLong") as GameObject).GetComponent<Bullet>();
		shortBulletRef = (Resources.Load("Prefab/Line/GunShort") as GameObject).GetComponent<Bullet>();

		gunFireRef = (Resources.Load("Prefab/Fire/Fire") as GameObject).GetComponent<PackedSprite>();
		bulletExploPref = (Resources.Load("Prefab/Explo/BulletExplo") as GameObject).GetComponent<PackedSprite>();

		longBulletArr = new Bullet[pollSize];
		shortBulletArr = new Bullet[pollSize];
		
		gunFireArr = new PackedSprite[pollSize];
		bulletExploArr = new PackedSprite[pollSize];

		Bullet bullet = null;

		for (int i = 0; i < pollSize; i++){
			bullet = Instantiate(longBulletRef) as Bullet;
			bullet.transform.parent = transform;
			bullet.transform.localPosition = Vector3.zero;
			bullet.gameObject.active = false;
			longBulletArr[i] = bullet;
		}

		for (int i = 0; i < pollSize; i++){
			bullet = Instantiate(shortBulletRef) as Bullet;
			bullet.transform.parent = transform;
			bullet.transform.localPosition = Vector3.zero;
			bullet.gameObject.active = false;
			shortBulletArr[i] = bullet;
		}

		PackedSprite anim = null;

		for (int i = 0; i < pollSize; i++){
			anim = Instantiate(gunFireRef) as PackedSprite;
			anim.transform.parent = transform;
			anim.transform.localPosition = Vector3.zero;
			anim.gameObject.active = false;
			// When the animation completes, RecycleSprite deactivates the sprite, returning it to
			// the pool.
			anim.SetAnimCompleteDelegate(RecycleSprite);
			gunFireArr[i] = anim;
		}

		for (int i = 0; i < pollSize; i++){
			anim = Instantiate(bulletExploPref) as PackedSprite;
			anim.transform.parent = transform;
			anim.transform.localPosition = Vector3.zero;
			anim.gameObject.active = false;
			anim.SetAnimCompleteDelegate(RecycleSprite);
			bulletExploArr[i] = anim;
		}
	}

	void OnDestroy(){
		longBulletArr = null;
		shortBulletArr = null;

		longBulletRef = null;
		shortBulletRef = null;

		// Clearing instance makes the next _instance access find or create a fresh manager.
		instance = null;
	}


	public void SparkMany(bool _ifShortBullet
	                      , GameObject _owner
	                      , Vector3 _startPos
	                      , Vector3 _endPos
	                      , Quaternion _quat
	                      , int n
	                      , float _power)
	{
		StartCoroutine (SparkManyBullet (_ifShortBullet
		               , _owner
		               , _startPos
		               , _endPos
		               , _quat
		               , n
		               , _power));
	}

	/// <summary>
	/// Fires n bullets with 0.1 to 0.15 seconds between them; n of zero or less fires none. The
	/// coroutine runs on this manager, so it stops if the manager's object is destroyed or
	/// deactivated.
	/// </summary>
	IEnumerator SparkManyBullet(bool _ifShortBullet
	                   , GameObject _owner
	                   , Vector3 _startPos
	                   , Vector3 _endPos
	                   , Quaternion _quat
	                   , int n
		               , float _power)
	{
		for(int i=0 ; i<n; i++){
			SparkOne(_ifShortBullet, _owner, _startPos, _endPos, _quat, _power);
			yield return new WaitForSeconds (Random.Range(0.1f,0.15f));
		}
	}

	public void SparkOne(bool _ifShortBullet
	                     , GameObject _owner
	                     , Vector3 _startPos
	                     , Vector3 _endPos
	                     , Quaternion _quat
	                     	,float _power)
	{
		Bullet[] bulletArr = null;

		if(_ifShortBullet)
			bulletArr = shortBulletArr;
		else
			bulletArr = longBulletArr;

		// Bullet.Init activates the chosen bullet itself, except for a shot with no horizontal
		// distance.
		for(int i = 0;i < pollSize;i++){
			if(!bulletArr[i].gameObject.active){
				bulletArr[i].Init(_owner, _startPos, _endPos, _quat,_power);
				return;
			}
		}
	}

	public void MakeBulletExplosionAtPoint(Vector3 exploPosition, Quaternion quat)
	{
		for(int i = 0;i < bulletExploArr.Length;i++)
		{
			if(!bulletExploArr[i].gameObject.active){
				bulletExploArr[i].gameObject.active = true;
				// The explosion is placed one unit back along z from the given point.
				bulletExploArr[i].transform.position = exploPosition-Vector3.forward;
				bulletExploArr[i].PlayAnim(0);
				return;
			}
		}
	}

	public void MakeGunFire(Vector3 exploPosition, Quaternion quat, Vector2 _size, int dir)
	{
		for(int i = 0;i < gunFireArr.Length;i++)
		{
			if(!gunFireArr[i].gameObject.active){
				gunFireArr[i].gameObject.active = true;
				gunFireArr[i].transform.position = exploPosition-Vector3.forward;
				gunFireArr[i].transform.rotation = quat;
				gunFireArr[i].SetSize(_size.x,_size.y);

				// The offset scales with the flash width: width 100 facing -1 gives (-30, 5, 0).
				gunFireArr[i].SetOffset(new Vector3(_size.x*dir*0.3f, _size.x*0.05f, 0));

				if(dir == DIRECTION.RIGHT)
					gunFireArr[i].SetWindingOrder(SpriteRoot.WINDING_ORDER.CW);
				else
					gunFireArr[i].SetWindingOrder(SpriteRoot.WINDING_ORDER.CCW);

				gunFireArr[i].SetPlane(SpriteRoot.SPRITE_PLANE.XY);
				gunFireArr[i].PlayAnim(0);

				return;
			}
		}
	}

	void RecycleSprite(SpriteBase sprt)
	{
		// Shared by both sprite pools; deactivation is what marks a sprite free again.
		sprt.gameObject.active = false;
	}
}
