/*
 * A test missile that aims itself at the scene object "MissleTar" on Start. It moves along a
 * three-point curve by advancing a path fraction by moveSpeed per second. Each frame it turns to
 * face the slope toward the next point on the path.
 */
using UnityEngine;

public class M1_Fly : MonoBehaviour {
	private int _direction;
	private Vector3 _tarPos;
	private float perc;
	private Transform _transform;
	private bool isDown;
	private Vector3[] movePath;
	private float moveSpeed = 0.8f;
	
	public static float angularVelocity = 0.6f;
	void Awake(){
		_transform = transform;
	}
	void Start(){
		Init(1, GameObject.Find("MissleTar").transform.position);
		
	}
	
	public void Init(int dir, Vector3 targetPosition){
		_direction = dir;
		_transform.position = new Vector3(targetPosition.x + -_direction*300, targetPosition.y + 100, targetPosition.z);
		int absDistant = (int)Mathf.Abs(targetPosition.x - _transform.position.x);
		int dety = (int)(_transform.position.y - targetPosition.y);
		// The control point is pushed forward and up from the midpoint. For target (0,0) and
		// direction 1 the start is (-300,100), absDistant is 300 and dety is 100, giving a control
		// point of (-150+60, 50+20) = (-90, 70).
		float cx = ((targetPosition.x + _transform.position.x)/2) + _direction * absDistant * 0.2f;
		float cy = ((targetPosition.y + _transform.position.y)/2) + dety  * 0.2f;
		
		movePath = new Vector3[3];
		movePath[0] = _transform.position;
		movePath[1] = new Vector3(cx, cy, targetPosition.z);
		movePath[2] = targetPosition;
		
		perc = 0.005f;
		_transform.localScale = new Vector3(_direction , 1, 1);
	}
	
	void Update () {
		// The missile is placed at the current fraction first. The fraction is then advanced, and
		// the point at the new fraction is used as the look-ahead for the tilt.
		iTween.PutOnPath(_transform, movePath, perc);
		perc += Time.deltaTime * moveSpeed;
		Vector3 curPos = iTween.PointOnPath(movePath, perc);
		Vector3 lastPos = _transform.position;
		float detx = curPos.x - lastPos.x;
		float slope = 0;
		if(detx != 0){
			slope = (curPos.y - lastPos.y) / detx;
		}
		float ro = Mathf.Atan(slope) * Mathf.Rad2Deg;
		Debug.Log(ro+"                 Deg");
		transform.rotation = Quaternion.Euler(new Vector3(0, 0, ro));
	}
	
	void OnDrawGizmos(){
		if(movePath != null){
			iTween.DrawPath(movePath);	
		}
	}
}
