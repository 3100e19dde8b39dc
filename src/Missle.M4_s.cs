/*
 * Drives one pooled submunition from an M4 volley. Init points it diagonally down toward the
 * direction, arms a 5 s self-recycle and stores the damage passed in by the launcher. Update moves
 * it along its own right axis. On terrain contact it explodes and damages every BaseBody within 60
 * units on the enemy layer, without the tag filter M1 and M2 use, then returns to the pool.
 */
using UnityEngine;

public class M4_s : MonoBehaviour {
	private float attack;
	private static byte _attackRange = 60;
	private int attackLayer;
	private int attackType;
	
	private int _direction;
	private Vector3 _tarPos;
	private bool isStart;
	/// <summary>
	/// The table speed is scaled by BaseData.BASESPEED, unlike in M4_Fly.
	/// </summary>
	private float moveSpeed = ((int[])BaseData.ARMY_DATA["M4"])[5] * BaseData.BASESPEED;
	Transform _transform;
	private BeHitInfo beHitInfo = new BeHitInfo();
	
	void Awake(){
		_transform = transform;
		// The layer is set once when the object is created and stays the same across pooled reuse.
		gameObject.layer = BaseData.LAYER_VALUE_MISSILE;
	}
	
	public void Init(byte level, int dir, float atk){
		_direction = dir;
		if(dir == -1){
			_transform.rotation = Quaternion.Euler(new Vector3(0, 0, -135));
		}
		else if(dir == DIRECTION.RIGHT){
			_transform.rotation = Quaternion.Euler(new Vector3(0, 0, -45));
		}				
		isStart = true;
		// A timer left over from the object's previous pooled flight is cancelled, so each flight
		// gets a full 5 s.
		if(IsInvoking("AutoDestroy")){
			CancelInvoke("AutoDestroy");
		}
		Invoke("AutoDestroy", 5f);
		attackLayer  = (_direction == DIRECTION.RIGHT)?BaseData.SCAN_LAYER_B:BaseData.SCAN_LAYER_A;
		attackType = BaseData.ATTACK_TYPE_Z;
		attack = atk;
	}
	
	void AutoDestroy(){
		// The pool call is skipped when the object is already inactive.
		if(gameObject.active){
			ObjectPoolManager.destroyPooled(gameObject);
		}
	}
	
	public void OnTriggerEnter(
	Collider colliderObj 
	)
	{
		if (colliderObj.gameObject.layer == BaseData.LAYER_VALUE_TERRAIN)
		{
			ExplosionManager.MakeExplosionAtPoint(_transform.position);
			ExplosionManager.ShakeCamera(_transform.position, 2f, 0.5f);
			ExplosionManager.MakeSuperExploSound();
			Collider[] cols = Physics.OverlapSphere(_transform.position, _attackRange, attackLayer);
			BaseBody otherBody = null;
			float realAttack = 0;
			if(cols.Length > 0){
				foreach(Collider obj in cols){
						otherBody = obj.gameObject.GetComponent<BaseBody>();
						if(otherBody != null){
							realAttack = BaseData.REAL_ATTACK_RATIO[attackType + otherBody.__armorType] * attack;
							otherBody.BeHit(realAttack, ref beHitInfo);
								SuperWeaponMaker.ControlHitInfo(beHitInfo, _direction, _transform.position);
								beHitInfo.ResetInfo();
						}
				}			
			}
			ObjectPoolManager.destroyPooled(gameObject);
		}
	}
	
	void Update () {
		if(isStart){
		_transform.Translate(Vector3.right * moveSpeed * Time.deltaTime);
		}
	}
}
