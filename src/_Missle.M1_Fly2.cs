/*
 * A test missile that, on Start, flies right toward the scene object "MissleTar" from 300 units
 * behind and 100 above it. It moves a fixed 5 units per frame, so its speed scales with the frame
 * rate. Until it is aligned, it steps its angle down by 0.15 degrees per frame, speeding up once
 * it is within 200 units of the target's x. It stops steering when the angle reaches the slope of
 * the line to the target.
 */
using UnityEngine;

public class M1_Fly2 : MonoBehaviour {
	private int _direction;
	private Vector3 _tarPos;
	private Transform _transform;
	private bool isDown;
	private Vector3[] movePath;
	private float roSpeed = 0.15f;
	public static float angularVelocity = 0.6f;
	void Awake(){
		_transform = transform;
	}
	void Start(){
		Init(1, GameObject.Find("MissleTar").transform.position);
	}
	
	float curRo;
	public void Init(int dir, Vector3 targetPosition){
		_direction = dir;
		_tarPos = targetPosition;
		_transform.position = new Vector3(targetPosition.x + -_direction*300, targetPosition.y + 100, targetPosition.z);
		_transform.localScale = new Vector3(_direction , 1, 1);
		curRo = 0;
		isOk = false;
	}
	/// <summary>
	/// A negative angle gains 360 once and any other angle is reduced modulo 360. So -30 gives 330
	/// and 400 gives 40, but -400 gives only -40.
	/// </summary>
	float To360(float an){
		float retAn = 0;
		if(an <0){
			retAn = an + 360;
		}
		else {
			retAn = an % 360;	
		}
		return retAn;
	}
	bool isOk;
	void Update () {
		transform.Translate(Vector3.right * 5 * _direction);
		if(!isOk){
			if(_transform.position.x > _tarPos.x - 200){
				// Near the target the turn speeds up geometrically: -0.15 becomes -0.165, then
				// about -0.18.
				curRo *= 1.1f;
			}
			
			Vector3 lastPos = _transform.position;
			Vector3 curPos = _tarPos;
			
			float detx = curPos.x - lastPos.x;
			float slope = 0;
			if(detx != 0){
				slope = (curPos.y - lastPos.y) / detx;
			}
			// Taking the absolute value makes ro the size of the angle to the target. The negative
			// curRo then tilts the nose downward.
			float ro = Mathf.Abs(Mathf.Atan(slope) * Mathf.Rad2Deg);
			
			if(Mathf.Abs(curRo) >= ro){
				// When the step overshoots, the angle is snapped to exactly -ro and steering stops
				// for the rest of the flight.
				curRo = -ro;
				isOk = true;
			}
			else{
				curRo -= roSpeed;
			}
			
			transform.rotation = Quaternion.Euler(new Vector3(0, 0, curRo));
		}
	}
}
