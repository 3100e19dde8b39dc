/*
 * Counts a SpriteText up from one integer to another over a set time, behind a localized gold
 * label, then removes this component.
 */
using UnityEngine;

public class IAPGoldEffect : MonoBehaviour {

	SpriteText tmpText;
	int targetInt;
	int currentInt;
	float increaseSpeed;
	
	string str_gold;
	
	// Update is called once per frame
	void Update () {
		if(currentInt < targetInt){
			currentInt += (int)(Time.deltaTime * increaseSpeed);
			tmpText.Text = str_gold + string.Format("{0:0,0}", currentInt);
		}else if(tmpText){
			tmpText.Text = str_gold + string.Format("{0:0,0}", targetInt);
			Destroy(this);
		}
	}
	
	public void StartIncrease(SpriteText spriteText, int fromVal, int tmpTarget, float increaseTime){
		tmpText = spriteText;
		targetInt = tmpTarget;
		currentInt = fromVal;
		// Speed is in units per second: going from 100 to 1100 in 2 s gives 500.
		increaseSpeed = (tmpTarget - fromVal)/increaseTime;
		
		str_gold    = GameController._instance.languageMgr.TextStrings["GOLD"] + ":RGBA(1,0.894,0,1)";
	}
}
