/*
 * Shows an arrow object that bobs back and forth with iTween ping-pong tweens until StopMove hides
 * it; OnDestroy also halts its tweens.
 */
using UnityEngine;
//显示箭头
public class ArrowMove : MonoBehaviour {

	public void StartMove(Vector3 startPosition, Vector3 targetPosition){
		transform.position = startPosition;
		gameObject.SetActiveRecursively(true);
		iTween.MoveTo(gameObject, iTween.Hash("x", targetPosition.x, "y", targetPosition.y, "time", 1f,"looptype", iTween.LoopType.pingPong,
				"easetype", iTween.EaseType.linear));
	}
	/// <summary>
	/// Moves by a local offset from wherever the arrow already sits, unlike the other overload,
	/// which first snaps to startPosition.
	/// </summary>
	public void StartMove(Vector3 direction){
		gameObject.SetActiveRecursively(true);
		iTween.MoveBy(gameObject, iTween.Hash("x", direction.x, "y", direction.y, "time", 0.5f,"looptype", iTween.LoopType.pingPong,
				"islocal", true));
	}
	
	public void StopMove(){
		iTween.Stop(gameObject);
		gameObject.SetActiveRecursively(false);
	}
	
	void OnDestroy(){
		iTween.Stop(gameObject);
	}
}
