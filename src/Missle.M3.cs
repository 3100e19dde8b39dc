/*
 * Drives a bomb launched from 500 units behind and 300 above the target. It follows a curved
 * three-point iTween path at speed 800, and Update tilts it along its motion as in M1. When the
 * path ends or the bomb touches terrain, MakeExplosion runs once. It spawns four Mine objects and
 * throws them apart with an explosion force, plays the blast, and destroys the bomb.
 */
using UnityEngine;

public class M3 : MonoBehaviour {
	private const int mineCnt = 4;
	private float moveSpeed = 800;
	private int _direction;
	private byte _level;
	private Vector3 _tarPos;
	private Transform _transform;
	private Vector3[] movePath;
	private Vector3 prePos;
	private Quaternion endRo;
	private bool isExploded;
	public static GameObject mineRef;
		
	void Awake(){
		_transform = transform;
	}
	
	public void Init(byte level, int dir, Vector3 targetPosition){
		_level = level;
		_direction = dir;
		_transform.position = new Vector3(targetPosition.x + -_direction*500, targetPosition.y + 300, targetPosition.z);
		int absDistant = (int)Mathf.Abs(targetPosition.x - _transform.position.x);
		int dety = (int)(_transform.position.y - targetPosition.y);
		
		// The control point sits ahead of and above the midpoint. For target (1000,0) and
		// direction 1 the start is (500,300), so cx = 750 + 100 = 850 and cy = 150 + 60 = 210.
		float cx = ((targetPosition.x + _transform.position.x)/2) + _direction * absDistant * 0.2f;
		float cy = ((targetPosition.y + _transform.position.y)/2) + dety  * 0.2f;
		movePath = new Vector3[]{_transform.position, new Vector3(cx, cy, targetPosition.z), targetPosition};
		
		// Unlike M1, this tween runs at a fixed speed, so the flight time grows with the path
		// length.
		iTween.MoveTo(gameObject, iTween.Hash("path", movePath, "easetype", iTween.EaseType.linear, "speed", moveSpeed, "islocal", true, "movetopath", true, "oncompletetarget", gameObject, "oncomplete", "MakeExplosion"));
			isExploded = false;
		prePos = _transform.position;
		BuildBody();
	}
	
	void BuildBody(){
		
		Transform trail = _transform.Find("trail");
		if(trail != null){
			// The trail is placed 30 units behind and 3 below the nose, on the side set by the
			// direction.
			trail.localPosition = new Vector3(-30 * _direction, -3, 0);
		}
		PackedSprite ps = this.GetComponent<PackedSprite>();
		if(_direction == DIRECTION.RIGHT){
			ps.SetWindingOrder(SpriteRoot.WINDING_ORDER.CCW);
		}
		else{
			ps.SetWindingOrder(SpriteRoot.WINDING_ORDER.CW);
		}
		ps.SetPlane(SpriteRoot.SPRITE_PLANE.XY);
		
	}
	
	void MakeExplosion(){
		// Both the end of the path and terrain contact can trigger this method, so the flag keeps
		// the mines from spawning twice.
		if(isExploded){
			return;
		}
		isExploded = true;
		// The mine prefab is loaded once and cached in a static field shared by all bombs.
		if(mineRef == null){
			mineRef = Resources.Load("Prefab/Super/Mine") as GameObject;	
		}
		GameObject go;
		Vector3 vec = new Vector3();
		
		for(int i=0; i<mineCnt; i++){
		go = Instantiate(mineRef, _transform.position, Quaternion.identity) as GameObject;
		go.GetComponent<Mine>().Init(_level, _direction);
		// The integer overload of Random.Range excludes its upper bound, so the force origin is
		// offset by -60 to 59 in x and -30 to 29 in y.
		vec.x = _transform.position.x + Random.Range(-60, 60);
		vec.y = _transform.position.y + Random.Range(-30, 30);
		vec.z = _transform.position.z;
		// The force is 6000 with a radius of 1000 and an upward modifier of 3. The random origin
		// scatters each mine in a different direction.
		go.rigidbody.AddExplosionForce(6000, vec, 1000, 3);
		}
		ExplosionManager.MakeExplosionAtPoint(_transform.position);
		ExplosionManager.MakeSuperExploSound();
		// The bomb is destroyed outright rather than pooled.
		Destroy(this.gameObject);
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
	
	void Update () {
		Vector3 curPos = _transform.position;
		if(curPos != prePos){
			float detx = curPos.x - prePos.x;
			float slope = 0;
			if(detx != 0){
				slope = (curPos.y - prePos.y) / detx;
			}
			float ro = Mathf.Atan(slope) * Mathf.Rad2Deg;
			transform.rotation = Quaternion.Euler(new Vector3(0, 0, ro));
		}
		prePos = _transform.position;
	}
	
	void OnDrawGizmos(){
		if(movePath != null){
			iTween.DrawPath(movePath);	
		}
	}
}
