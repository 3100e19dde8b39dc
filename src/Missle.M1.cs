/*
 * Drives a pooled missile toward a ground target. Init either sends it in a straight line from the
 * launching team's x to a start point 500 units behind the target, or teleports it straight to
 * that start point. From there iTween carries it along a three-point dive that takes one second.
 * Update tilts the sprite to follow its motion each frame. When the dive ends or the missile
 * touches terrain, MakeExplosion runs once, damages ground-tagged bodies within 50 units on the
 * enemy scan layer, and queues Recycle to return the object to the pool after 0.5 s.
 */
using UnityEngine;

public class M1: MonoBehaviour {
	
	public const int flyHeight = 80;
	private int attackLayer;
	private int attackType;	
	private float attack;
	
	private int _direction;
	private Vector3 _tarPos;
	private Transform _transform;
	private Vector3[] movePath;
	private Vector3 prePos;
	private Quaternion endRo;
	private PackedSprite sprite;
	private float _attackRange = 50;
	private bool isExp;
	private BeHitInfo beHitInfo = new BeHitInfo();
	private float moveSpeed = ((int[])BaseData.ARMY_DATA["M1"])[5];
	public static float attackRatio = 0.1f;
	
	void Awake(){
		_transform = transform;
		sprite = gameObject.GetComponent<PackedSprite>();
	}
	
	public void Init(byte level, int dir, Vector3 targetPosition){
		beHitInfo.ResetInfo();
		_direction = dir;
		_tarPos = targetPosition;
		
		BuildBody();
		attackLayer  = (_direction == DIRECTION.RIGHT)?BaseData.SCAN_LAYER_B:BaseData.SCAN_LAYER_A;
		attackType = BaseData.ATTACK_TYPE_Z;
		int baseAttack = ((int[])BaseData.ARMY_DATA["M1"])[1];
		// Damage grows with level: a base of 100 at level 2 gives 100 + 0.1 * 100 * 3 * 0.5 = 115.
		attack = baseAttack + attackRatio * baseAttack * (level+1) * 0.5f;
		// A reused pooled object may still have the 0.5 s Recycle pending from its last flight;
		// cancelling it keeps that call from pooling the new flight.
		CancelInvoke("Recycle");
		isExp = false;
		
		// With direction RIGHT the straight leg starts at TeamA's x, otherwise at TeamB's.
		float xPos = (_direction == DIRECTION.RIGHT) ? TeamA._instance.transform.position.x : TeamB._instance.transform.position.x;
		Vector3 startPoint = new Vector3(_tarPos.x + -_direction * 500, flyHeight, targetPosition.z);
		
		// This is true when the start point lies at or beyond the team's x in the travel
		// direction. For direction 1, team x 0 and target x 800, the start point is x 300, so the
		// missile flies 0 to 300 first. For target x 200 the start point is -300, so it goes
		// straight to AimAtTarget.
		if((startPoint.x - xPos)*_direction >= 0){
			MoveInLine(new Vector3(xPos, flyHeight, targetPosition.z), startPoint);
		}
		else{
			AimAtTarget();
		}
	}
	
	public void MoveInLine(Vector3 st, Vector3 en){
		_transform.position = st;
		// The straight leg moves at three times moveSpeed. Its completion calls AimAtTarget on
		// this object.
		iTween.MoveTo(gameObject, iTween.Hash("position", en, "easetype", iTween.EaseType.linear, "speed", moveSpeed*3, "oncompletetarget", gameObject, "oncomplete", "AimAtTarget"));
	}
	
	public void AimAtTarget(){
		// The position is reset to the start point, so a direct call from Init teleports the
		// missile there.
		_transform.position = new Vector3(_tarPos.x + -_direction*500, flyHeight, _tarPos.z);
		Vector3 midPos = new Vector3(_tarPos.x - _direction*250, flyHeight, _tarPos.z);
		
		movePath = new Vector3[3];
		movePath[0] = _transform.position;
		movePath[1] = midPos;
		movePath[2] = _tarPos;

		// Because the time is fixed at 1 s, the dive speed depends on the path length. Setting
		// prePos right after the jump keeps Update from tilting toward the old position.
		iTween.MoveTo(gameObject, iTween.Hash("path", movePath, "easetype", iTween.EaseType.linear, "time", 1f, "islocal", true, "movetopath", true, "oncompletetarget", gameObject, "oncomplete", "MakeExplosion"));
		prePos = _transform.position;
	}
	
	void BuildBody(){
		Transform trail = _transform.Find("trail");
		if(trail != null){
			// The trail sits 12 units behind the nose on whichever side the direction makes the
			// back.
			trail.localPosition = new Vector3(-12 * _direction, 1, 0);
		}
		PackedSprite ps = this.GetComponent<PackedSprite>();
		// The winding order is flipped with the direction so the sprite is mirrored for
		// left-flying missiles.
		if(_direction == DIRECTION.RIGHT){
			ps.SetWindingOrder(SpriteRoot.WINDING_ORDER.CCW);			
		}
		else{
			ps.SetWindingOrder(SpriteRoot.WINDING_ORDER.CW);
		}
		ps.SetPlane(SpriteRoot.SPRITE_PLANE.XY);
		Hide(false);
	}
	
	public void OnTriggerEnter(
	Collider other
	)
	{
		if (other.gameObject.layer == BaseData.LAYER_VALUE_TERRAIN)
		{
			MakeExplosion();
			return;			
		}
	}
	void MakeExplosion(){
		// Terrain contact and the end of the path can both call this method, so the flag keeps the
		// effect to one per flight. Init clears the flag.
		if(isExp){
			return;
		}
		isExp = true;
		Hide(true);
		// Stopping the tween keeps the hidden missile from moving on or firing oncomplete again.
		iTween.Stop(gameObject);
		
		ExplosionManager.MakeExplosionAtPoint(_transform.position);
		ExplosionManager.MakeSuperExploSound();
		ExplosionManager.ShakeCamera(_transform.position, 2f, 1.0f);
		Collider[] cols = Physics.OverlapSphere(_transform.position, _attackRange, attackLayer);
		BaseBody otherBody = null;
		float realAttack = 0;
		if(cols.Length > 0){
			foreach(Collider obj in cols){
				if(obj.gameObject.tag == BaseData.GROUND_TAG){
					otherBody = obj.gameObject.GetComponent<BaseBody>();
					if(otherBody != null){
						// The damage multiplier is looked up at the sum of the attack type and the
						// target's armor type.
						realAttack = BaseData.REAL_ATTACK_RATIO[attackType + otherBody.__armorType] * attack;
						otherBody.BeHit(realAttack, ref beHitInfo);
						SuperWeaponMaker.ControlHitInfo(beHitInfo, _direction, _transform.position);
						// The shared hit info is cleared so each body starts from a fresh record.
						beHitInfo.ResetInfo();
					}
				}
			}			
		}
		Invoke("Recycle", 0.5F);
	}
	void Update () {
		Vector3 curPos = _transform.position;
		if(curPos != prePos){
			float detx = curPos.x - prePos.x;
			float slope = 0;
			// Purely vertical motion leaves the slope at 0, so the sprite is drawn level.
			if(detx != 0){
				slope = (curPos.y - prePos.y) / detx;
			}
			// Atan keeps the angle between -90 and 90 degrees, so the rotation never flips the
			// sprite. Facing is handled by the winding order instead.
			float ro = Mathf.Atan(slope) * Mathf.Rad2Deg;
			transform.rotation = Quaternion.Euler(new Vector3(0, 0, ro));
		}
		prePos = _transform.position;
	}
	
	void Hide(bool isHide){
		sprite.Hide(isHide);
	}
	
	void Recycle(){
		ObjectPoolManager.destroyPooled(gameObject);
	}
	
	void OnDrawGizmos(){
		if(movePath != null){
			iTween.DrawPath(movePath);	
		}
	}
}
