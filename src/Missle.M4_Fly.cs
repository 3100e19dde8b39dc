/*
 * Moves an object diagonally downward at the M4 speed once Init has set its angle. It returns the
 * object to the pool when it falls below y -300.
 */
using UnityEngine;

public class M4_Fly : MonoBehaviour {
	
	private float moveSpeed = ((int[])BaseData.ARMY_DATA["M4"])[5];
	private bool isStart;
	private Vector3 _tarPos;
	Transform _transform;
	
	void Awake(){
		_transform = transform;
	}
	
	public void Init(int dir){
		// A direction of -1 points along -135 degrees (down-left) and RIGHT points along -45
		// degrees (down-right). Any other value keeps the current rotation but still starts the
		// motion.
		if(dir == -1){
			_transform.rotation = Quaternion.Euler(new Vector3(0, 0, -135));
		}
		else if(dir == DIRECTION.RIGHT){
			_transform.rotation = Quaternion.Euler(new Vector3(0, 0, -45));
		}				
		isStart = true;
	}
	
	void Update () {
		if(isStart){
		_transform.Translate(Vector3.right * moveSpeed * Time.deltaTime);
		}
		if(isStart){
			if(_transform.position.y < -300){
			ObjectPoolManager.destroyPooled(gameObject);
			}
		}
	}
}
