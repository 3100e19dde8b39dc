/*
 * Drives a pooled anti-air missile that starts at the launching team's x at height 80 and flies
 * toward the enemy team's x. Until it has a target, Update scans within 500 units on frames
 * allowed by Util.RandomFrameLimit. It locks on to the first sky-tagged collider on the enemy
 * layer that lies ahead. Once locked, it homes in with a limited turn rate. Within about 7 units
 * of the target it explodes, damaging sky-tagged bodies within 50 units, and returns itself to the
 * pool.
 */
using UnityEngine;

public class M2 : MonoBehaviour {
	
	public static float attackRatio = 0.1f;
	
	private const int _detectRange = 500;
	private const int initHeight = 80;
	private int attackLayer;
	private int attackType;	
	private float attack;
	
	private int _direction;
	private float _endX;
	private Transform _transform;
	private Transform _attackTarget;
	private float _attackRange = 50;
	private BeHitInfo beHitInfo = new BeHitInfo();
	private float moveSpeed = ((int[])BaseData.ARMY_DATA["M2"])[5];
	
	void Awake(){
		_transform = transform;
	}
	
	public void Init(byte level, int dir, Vector3 targetPosition){
		Debug.Break();
		_attackTarget = null;
		_direction = dir;
		
		if(_direction == DIRECTION.RIGHT){
			_transform.position = new Vector3(TeamA._instance.transform.position.x, initHeight, targetPosition.z);
			// _endX is the enemy team's x. Passing it without a lock-on returns the missile to
			// the pool.
			_endX = TeamB._instance.transform.position.x;
		}
		else{
			_transform.position = new Vector3(TeamB._instance.transform.position.x, initHeight, targetPosition.z);		
			_endX = TeamA._instance.transform.position.x;
		}
		// A negative x scale mirrors the missile for leftward flight.
		_transform.localScale = new Vector3(_direction , 1, 1);
		attackLayer  = (_direction == DIRECTION.RIGHT)?BaseData.SCAN_LAYER_B:BaseData.SCAN_LAYER_A;
		attackType = BaseData.ATTACK_TYPE_Z;
		int baseAttack = ((int[])BaseData.ARMY_DATA["M2"])[1];
		// This uses the same level scaling as the other missiles: base 100 at level 0 gives 100 +
		// 0.1 * 100 * 1 * 0.5 = 105.
		attack = baseAttack + attackRatio * baseAttack * (level+1) * 0.5f;	
	}
	
	void MakeExplosion(){

			ExplosionManager.MakeExplosionAtPoint(_transform.position);
			ExplosionManager.ShakeCamera(_transform.position, 2f, 1.0f);
			ExplosionManager.MakeSuperExploSound();
			Collider[] cols = Physics.OverlapSphere(_transform.position, _attackRange, attackLayer);
			BaseBody otherBody = null;
			float realAttack = 0;
			if(cols.Length > 0){
				foreach(Collider obj in cols){
					if(obj.gameObject.tag == BaseData.SKY_TAG){
						otherBody = obj.gameObject.GetComponent<BaseBody>();
						if(otherBody != null){
							realAttack = BaseData.REAL_ATTACK_RATIO[attackType + otherBody.__armorType] * attack;
							otherBody.BeHit(realAttack, ref beHitInfo);
								SuperWeaponMaker.ControlHitInfo(beHitInfo, _direction, _transform.position);
								beHitInfo.ResetInfo();
						}
					}
				}			
			}
		// The missile is pooled after the blast whether or not anything was hit.
		ObjectPoolManager.destroyPooled(gameObject);
	}
	
	void Update () {
		// If the locked target object is destroyed, Unity's null comparison makes _attackTarget
		// equal null, and the missile goes back to straight flight and scanning.
		if(_attackTarget == null){
			if(Util.RandomFrameLimit()){
				Collider[] cols = Physics.OverlapSphere(_transform.position, _detectRange, attackLayer);
				
				if(cols.Length > 0){
					foreach(Collider obj in cols){
						// A positive product means the collider is ahead in the travel direction.
						// Targets behind the missile are ignored.
						if(((obj.transform.position.x - _transform.position.x)*_direction > 0) && obj.gameObject.tag == BaseData.SKY_TAG){
							_attackTarget = obj.transform;
							break;
						}
					}			
				}
			}
			
			_transform.Translate(Vector3.right * _direction * Time.deltaTime * moveSpeed);	
			// Multiplying both sides by the direction makes one test work both ways. For direction
			// -1 with _endX -1000, a position of -1001 gives 1001 > 1000, so the missile is
			// pooled.
			if(_transform.position.x * _direction > _endX * _direction){
				ObjectPoolManager.destroyPooled(gameObject);	
			}
		}
		else if(_attackTarget != null){
			// The sqrMagnitude of 50 means the missile explodes once it is within about 7.07 units
			// of the target.
			if((_transform.position - _attackTarget.position).sqrMagnitude > 50){
			_transform.position = Vector3.MoveTowards(_transform.position, _attackTarget.position, moveSpeed * Time.deltaTime);
			// The turn is limited to 0.1 rad per call, so a fast target can make the missile
			// circle. The nose is right * _direction, since the sprite is mirrored by _direction.
			_transform.right = _direction * Vector3.RotateTowards(_transform.right * _direction, _attackTarget.position - _transform.position, 0.1f, Time.deltaTime*2);
			}
			else{
				MakeExplosion();
			}
		}
	}
}
