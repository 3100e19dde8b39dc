using UnityEngine;
using System.Collections;

/// <summary>
/// Fades every child PackedSprite in once from fully transparent, then removes this component.
/// </summary>
public class SpriteFadeIn : MonoBehaviour {
	private PackedSprite[] sprites;
	private Color co = Color.white;
	void Start () {
		sprites = GetComponentsInChildren<PackedSprite>();

        foreach (PackedSprite it in sprites)
		{
	        co = it.Color;
	        co.a = 0;
            it.SetColor(co);
        }
		StartCoroutine(FadeIn());
	}


    private IEnumerator FadeIn() {
		float al = 0;
		while(al<0.8f){
			// The wait is shorter than a typical frame, so alpha rises by 0.02 about once per
			// frame: roughly 40 steps to reach 0.8, then it snaps to 1.
			yield return new WaitForSeconds(0.00625f);
			al = al + 0.02f;
			foreach (PackedSprite it in sprites) {
				co = it.Color;
				co.a = al;
				it.SetColor(co);
			}
		}

			foreach (PackedSprite it in sprites) {
			co = it.Color;
			co.a = 1;
			it.SetColor(co);
		}
		
		sprites = null;
    	
		Destroy(this);
	}

    
}
