/*
 * Fades an EasyMotion2D sprite out or in by stepping its alpha by 0.02 every 0.1 seconds, with a
 * lock so only one fade runs at a time. A request made mid-fade is stored in nextState and
 * replayed when the running fade ends.
 */
using UnityEngine;
using System.Collections;
using EasyMotion2D;
public class E2dSpriteFadeHelper : MonoBehaviour {

	bool _isHide = false;
	bool isLock = false;
	bool nextState = false;
	public void FadeSprite(bool isHide){
		nextState = isHide;
		if(isLock || _isHide == isHide){
			return;
		}
		isLock = true;
		_isHide = isHide;
		StartCoroutine(Fade(isHide));
	}
	
	// A fade cut off by deactivating this object runs again once it is active, then unlocks.
	void OnEnable(){
		if(isLock){
			StartCoroutine(Fade(_isHide));
		}
	}
	
	IEnumerator Fade(bool isHide){
		EasyMotion2D.SpriteRenderer sprite = GetComponent<EasyMotion2D.SpriteRenderer>();
		Color co;
		if(isHide){
			co = new Color(1,1,1,0.6f);
			while(co.a > 0){
				yield return new WaitForSeconds(0.1f);
				// Starting from 0.6, this takes about 30 steps (roughly 3 seconds) before alpha is
				// pinned to 0. Fading in takes about 40 steps to reach 0.8, then jumps to 1.
				co.a -= 0.02f;
				sprite.color = co ;
			}
			co.a = 0; ;
			sprite.color = co;
			sprite = null;
		}else{
			co = new Color(1,1,1,0);
			while(co.a < 0.8f){
				yield return new WaitForSeconds(0.1f);
				co.a += 0.02f;
				sprite.color = co ;
			}
			co.a = 1 ; ;
			sprite.color = co;
			sprite = null;
		}
		isLock = false;
		if(nextState != _isHide){
			FadeSprite(nextState);
		}
	}
}
