/*
 * A test projectile that, on Start, flies left at the height of the scene object "MissleTar". It
 * moves along its own right axis until it passes the target's x, then removes this component.
 */
using UnityEngine;

public class M2_Fly : MonoBehaviour {
	
	private int _direction;
	private Vector3 _targetPosition;
	private float moveSpeed = ((int[])BaseData.ARMY_DATA["M2"])[5];
	bool isMoving;
	Transform _transform;
	
	void Start(){
		Init(-1, GameObject.Find("MissleTar").transform.position);
		
	}
	
	public void Init(int _dir, Vector3 _tarPos){
		_direction = _dir;
		_targetPosition = _tarPos;
		_transform = transform;
		_transform.localScale = new Vector3(_direction , 1, 1);
		// Only the height is snapped to the target; x and z stay where the object was placed.
		_transform.position = new Vector3(_transform.position.x, _tarPos.y, _transform.position.z);
		isMoving = true;
		So.und.playSound(Resources.Load("Sound/4_Fire/M1_M2_Fall") as AudioClip);
	}
	
	
	void Update () {
		if(isMoving){
			this.transform.Translate(_transform.right *_direction* moveSpeed * Time.deltaTime);
		}
		if(_direction*(_targetPosition.x - _transform.position.x) < 0){
			// Destroy(this) removes only this component, so the GameObject remains in the scene.
			Destroy(this);
		}
	}
}
