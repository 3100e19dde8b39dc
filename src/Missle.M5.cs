/*
 * Runs an airstrike. Init places the object 10 units below aircraftY above the target, points it
 * straight down, and picks the height at which it bursts. Update keeps it hidden until
 * aircraftTrans passes the target's x, then drops it until it reaches that height. There
 * ExpChildParticle hides it and spawns an M5_Particle that receives this object. AllChildExp takes
 * a list of points and starts a coroutine that damages bodies around each point in turn, then
 * destroys the object after 5 s.
 */
using UnityEngine;
using System.Collections;

public class M5 : MonoBehaviour {
	public static float initAttack = ((int[])BaseData.ARMY_DATA["M5"])[1];
	public static float attackRatio = 0.1f;	
	public static int aircraftY = 100;
	private byte _attackRange = 20;
	private int attackLayer;
	private int attackType;
	
	private Vector3[] _expArra;
	
	private Vector3 _tarPos;
	Transform _transform;
	private int _direction;
	private bool isMoving;
	public int particleCnt;
	public int particleRange;
	private float perMissleAttack;
	public Transform aircraftTrans;
	private bool isAircraftCome;
	public GameObject m5_Particle_ref;
	public GameObject exploPref;
	public int expPosY;
	private BeHitInfo beHitInfo = new BeHitInfo();
	
	private float moveSpeed = ((int[])BaseData.ARMY_DATA["M5"])[5];
	
	void Awake(){
		_transform = transform;
	}
	
	void Start(){
		GetComponent<PackedSprite>().Hide(true);
	}
	
	public void Init(byte level, int dir, Vector3 tarPos){
		_direction = dir;
		_tarPos = tarPos;
		_transform.rotation = Quaternion.Euler(new Vector3(0, 0, -90));
		// The object starts at y = 100 - 10 = 90.
		_transform.position = new Vector3(tarPos.x, aircraftY - 10, tarPos.z);
		isAircraftCome = false;
		attackLayer  = (_direction == DIRECTION.RIGHT)?BaseData.SCAN_LAYER_B:BaseData.SCAN_LAYER_A;
		attackType = BaseData.ATTACK_TYPE_Z;
		particleCnt = 20;
		particleRange = 90;
		perMissleAttack = initAttack + attackRatio * initAttack * (level+1) * 0.5f;
		expPosY = 80;
		RaycastHit hit;
		// The ray goes down at most 320 units from y 90. A terrain hit at y -50 sets the burst
		// height to 50. With no hit, the default of 80 is kept.
		if(Physics.Raycast(_transform.position, -Vector3.up, out hit, 320, BaseData.SCAN_LAYER_TERRAIN)){
			expPosY = (int)hit.point.y+100;
		}
	}
	
	public void AllChildExp(Vector3[] expArra){
		_expArra = expArra;		
		Debug.Log("--------------------a------------");
		StartCoroutine(MakeExpAtPoints());
	}
	
	IEnumerator MakeExpAtPoints(){
		BaseBody otherBody = null;
		Collider[] rayCollider = null;
		ExplosionManager.ShakeCamera(_transform.position, 3f, 1.5f);
		for(int i=0; i<_expArra.Length; i++){
			yield return new WaitForSeconds(Random.Range(0.02f, 0.05f));
			rayCollider = Physics.OverlapSphere(_expArra[i], _attackRange, attackLayer);
			float realPower = 0;			
			if(rayCollider.Length > 0){
				foreach(Collider collider in rayCollider){
					otherBody = collider.gameObject.GetComponent<BaseBody>();
					if(otherBody != null){
						// Each point is checked on its own, so a body within 20 units of several
						// points is hit once per point.
						realPower = BaseData.REAL_ATTACK_RATIO[attackType + otherBody.__armorType] * perMissleAttack;
						otherBody.BeHit(realPower, ref beHitInfo);
								SuperWeaponMaker.ControlHitInfo(beHitInfo, _direction, _transform.position);
								beHitInfo.ResetInfo();
					}
				}			
			}
			// Only every third point gets a visual blast: 20 points give blasts at indices 0, 3,
			// ..., 18, which is 7 in all.
			if(i%3 == 0){
			ExplosionManager.MakeExplosionAtPoint(_expArra[i]);
			ExplosionManager.MakeSuperExploSound();
			}
		}
		Destroy(gameObject, 5f);
	}
	
	void ExpChildParticle(){
		
		GetComponent<PackedSprite>().Hide(true);
		if(m5_Particle_ref != null){
			GameObject go = Instantiate(m5_Particle_ref, _transform.position, Quaternion.identity) as GameObject;
			M5_Particle m5P = go.GetComponent<M5_Particle>();
			if(m5P != null){
			// The particle receives this M5, the object that carries the damage settings.
			m5P.Init(this);
			}
		}
	}
	void Update () {
		if(!isAircraftCome){
			// For direction 1, target x 500 and aircraft x 400, (400 - 500) * 1 < 0, so the bomb
			// keeps waiting. The aircraftTrans field must be assigned before Update runs.
			if((aircraftTrans.position.x - _tarPos.x) * _direction < 0){
				return;	
			}
			else{
				GetComponent<PackedSprite>().Hide(false);
				isAircraftCome = true;
				isMoving = true;
			}
		}
		if(isMoving){
			// The -90 degree rotation turns local right into straight down.
			_transform.Translate(Vector3.right * moveSpeed * Time.deltaTime);
			// Clearing isMoving right after the burst keeps ExpChildParticle to one call per drop.
			if(_transform.position.y <= expPosY){
				ExpChildParticle();
				isMoving = false;
			}
		}
	}
}
