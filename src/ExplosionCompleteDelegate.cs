/*
 * Returns this object to ObjectPoolManager's pool once its PackedSprite animation completes, if it
 * has a PackedSprite.
 */
using UnityEngine;

public class ExplosionCompleteDelegate : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		PackedSprite p = GetComponent<PackedSprite>();
		if(p != null){
			p.SetAnimCompleteDelegate(DestroyDelegate);
		}
	}
	
	public void DestroyDelegate(SpriteBase sprt){
		ObjectPoolManager.destroyPooled(sprt.gameObject);
	}
}
