/*
 * Trigger volume that reports bodies entering and leaving through two events.
 */
using UnityEngine;

public class Pillbox : MonoBehaviour {
	public delegate void SoldierEnterEventHandler(BaseBody body);
	public event SoldierEnterEventHandler SoldierEnterEvent;

	public delegate void BodyExitEventHandler(BaseBody body);
	public event BodyExitEventHandler BodyExitEvent;

	void Awake(){
		gameObject.layer = BaseData.LAYER_VALUE_CAMP;
	}

	void OnTriggerEnter(Collider other)          
	{
		BaseBody _body = other.gameObject.GetComponent<BaseBody>();
		if(_body != null){
			string bodyType = _body.GetType().ToString();

			// Only a body whose runtime type name is "E1" counts, and only once: the flag blocks
			// repeat enter events, and OnTriggerExit here does not clear it.
			if(bodyType == "E1" && !_body.isInBastion){
				_body.isInBastion = true;
				SoldierEnterEvent(_body);
			}
		}
	}
	
	void OnTriggerExit(Collider other)          
	{
		BaseBody _body = other.gameObject.GetComponent<BaseBody>();
		if(_body != null){
			BodyExitEvent(_body);
		}
	}
}
