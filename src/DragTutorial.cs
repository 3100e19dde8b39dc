using UnityEngine;

/// <summary>
/// The deploy screen's drag hint: the hand slides from the cards up to the slots and back a few
/// times, then the hint removes itself.
/// </summary>
public class DragTutorial : MonoBehaviour {
	public float dragDistance = 200;
	public float dragTime = 1.2f;
	public int repeatCnt = 3;
	
	public void StartTutorial() {
		iTween.MoveBy(gameObject, iTween.Hash("y", dragDistance * GameController._instance.gameResolution, "time", dragTime,
			"easetype", iTween.EaseType.easeOutCubic, "looptype", iTween.LoopType.pingPong));
		Destroy(gameObject, dragTime * 2 * repeatCnt);
	}
}
