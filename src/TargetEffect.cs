using UnityEngine;
using System.Collections;

/// <summary>
/// Pooled marker that plays its first animation, fades in, holds for two seconds, fades out, then
/// stops the animation and returns its object to the pool. Start begins this chain, and FadeIn
/// starts FadeOut when it finishes.
/// </summary>
public class TargetEffect : MonoBehaviour {
	private PackedSprite _sprite;
	
	Color co = Color.white;
	
	void Awake()
	{
		_sprite = GetComponent<PackedSprite>();
		
	}
	
	void Start () {
		_sprite.DoAnim(0);
		
		StartCoroutine(FadeIn());
	}

	void DoDestroy(){
		_sprite.StopAnim();
		
		ObjectPoolManager.destroyPooled(gameObject);
	}
	
    private IEnumerator FadeIn() {
		float al = 0;
		
		while(al<1.0f){
			yield return new WaitForSeconds(0.00625f);
			
			// A step of 0.02 gives about 50 steps from 0 to 1, at roughly one step per frame.
			al = al + 0.02f;
			
			co = _sprite.Color;
			
			co.a = al;
			
			_sprite.SetColor(co);
		}
		
		StartCoroutine(FadeOut());
	}

    private IEnumerator FadeOut() {
		
		yield return new WaitForSeconds(2.0f);
					
		float al = 1;
		
		while(al>0){
			yield return new WaitForSeconds(0.00625f);
			
			al = al - 0.02f;
			
			co = _sprite.Color;
			
			co.a = al;
			
			_sprite.SetColor(co);
		}
		
		DoDestroy();
	}
}
