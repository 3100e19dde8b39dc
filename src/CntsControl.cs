/*
 * Drives three count indicators, which are child sprites named 1, 2 and 3, and plays animation 0
 * on the first cnt of them; children 4 and 5 are destroyed on wake.
 */
using UnityEngine;
public class CntsControl : MonoBehaviour {
	private PackedSprite[] sprites; 
	void Awake(){
		this.sprites = new PackedSprite[3];
		for(int i = 0; i < 3; i++){
			this.sprites[i] = transform.Find((i+1) + string.Empty).GetComponent<PackedSprite>();
		}
		if(transform.Find("4") != null){
			Destroy(transform.Find("4").gameObject);
		}
		if(transform.Find("5") != null){
			Destroy(transform.Find("5").gameObject);
		}
	}
	
	public void ShowCnt(int cnt){
		//CNT 为0一定不展示 为1需要亮一次
		if(cnt == 0){
			// Example: cnt 2 plays animation 0 on sprites 0 and 1 and animation 1 on sprite 2. Any
			// nonzero count also tints sprite 0 green.
			sprites[0].SetColor(new Color(1,1,1));
		}else{
			sprites[0].SetColor(new Color(15f/255, 130f/255, 0));
		}
		for(int i = 0 ; i < 3; i++){
			if(i < cnt){
				sprites[i].PlayAnim(0);
			}else{
				sprites[i].PlayAnim(1);
			}
		}
	}
	
	public void ClearCnt(){
		sprites[0].SetColor(new Color(1,1,1));
		for(int i = 0 ; i < 3; i++){
				sprites[i].PlayAnim(1);
		}
	}
}
