using UnityEngine;
using System.Collections;

/// <summary>
/// Fades all child PackedSprites out or in on request. Only one fade coroutine runs at a time, and
/// the latest request is remembered so it can follow once the running fade ends.
/// </summary>
public class SpriteFadeHelper : MonoBehaviour {
	bool _isHide;
	
	public void FadeSprite(bool isHide){
		Debug.Log("-------------isHide----:"+isHide+"        "+Time.time);
		// The latest request is recorded even when it is ignored, so a call made mid-fade is
		// replayed when the lock clears.
		nextState = isHide;
		if(isLock || _isHide == isHide){
			return;
		}
		
		isLock = true;
		_isHide = isHide;
		StartCoroutine(Fade(isHide));
	}
	
	bool isLock = false;
	bool nextState = false;
	IEnumerator Fade(bool isHide){
	    Color co;
        co = Color.white;
	    PackedSprite[] sprites = GetComponentsInChildren<PackedSprite>();
        if (isHide) {
            float al = 0.6f;
            // Hiding starts at 0.6 and drops 0.02 every 0.1 s, about 30 steps or 3 seconds, then
            // forces alpha to 0.
            while (al > 0) {
                yield return new WaitForSeconds(0.1f);
                al = al - 0.02f;
                foreach(PackedSprite si in sprites){
			        co = si.Color;
			        co.a = al;
                    si.SetColor(co);
                }                
            }
			foreach(PackedSprite si in sprites){
		        co = si.Color;
		        co.a = 0;
		        si.SetColor(co);
			}
            sprites = null;
        }
        else
        {
            float al = 0;
            // Showing climbs from 0 by 0.02 every 0.1 s until it reaches 0.8, about 4 seconds,
            // then forces alpha to 1.
            while (al < 0.8f) {
                yield return new WaitForSeconds(0.1f);
                al = al + 0.02f;
                foreach(PackedSprite si in sprites){
			        co = si.Color;
			        co.a = al;
                    si.SetColor(co);
                }                
            }
			foreach(PackedSprite si in sprites){
		        co = si.Color;
		        co.a = 1;
		        si.SetColor(co);
			}
            sprites = null;
        }
		
		isLock = false;
		
		// If a hide was requested during a show, the show ends with _isHide false and nextState
		// true, so the hide starts here.
		if(nextState != _isHide){
			FadeSprite(nextState);
		}
		
	}
}
