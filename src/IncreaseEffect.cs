/*
 * Counts a SpriteText up to a target number with digit grouping, then removes this component; the
 * speed depends on which StartIncrease overload is called.
 */
using UnityEngine;

public class IncreaseEffect : MonoBehaviour {
	
	SpriteText tmpText;
	int targetInt;
	int currentInt;
	float increaseSpeed;
	
	// Update is called once per frame
	void Update () {
		if(currentInt < targetInt){
			
			currentInt += (int)(Time.deltaTime * increaseSpeed);
			tmpText.Text = string.Format("{0:0,0}", currentInt);
			
		}else if(tmpText){
			tmpText.Text = string.Format("{0:0,0}", targetInt);
			Destroy(this);
		}
	}
	
	public void StartIncrease(SpriteText spriteText, int tmpTarget){
		tmpText = spriteText;
		targetInt = tmpTarget;
		// Targets above 1000 rise at a third of the target per second, about three seconds from
		// zero, while smaller targets rise at a fixed 500 per second. currentInt is not set here.
		if(tmpTarget > 1000){
			increaseSpeed = tmpTarget/3f;
		}else{
			increaseSpeed = 500f;
		}
	}

	public void StartIncrease(SpriteText spriteText, int fromVal, int tmpTarget, float increaseTime){
		tmpText = spriteText;
		targetInt = tmpTarget;
		currentInt = fromVal;
		if(tmpTarget > 1000){
			increaseSpeed = tmpTarget/increaseTime;
		}else{
			increaseSpeed = 500f;
		}
	}
}
