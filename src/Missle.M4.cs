/*
 * Launches a volley of pooled M4_s submunitions from a point 300 units behind and 300 above the
 * target. A coroutine spawns them in bursts of one or two, with 0.1 to 0.5 s between bursts. Each
 * child gets the same damage value. The launcher destroys itself after 15 s, which also ends the
 * coroutine.
 */
using UnityEngine;
using System.Collections;

public class M4 : MonoBehaviour {
	
	public static int initAttack = ((int[])BaseData.ARMY_DATA["M4"])[1];
	public static float attackRatio = 0.1f;	
	
	public GameObject _childMissleRef;
	
	int _direction;
	byte _level;
	Vector3 startPos;
	private int curCnt;
	private int totalCnt;
	private float perMissleAttack;
	
	public void Init(byte level, int dir, Vector3 tar){
		_level = level;
		_direction = dir;
		curCnt = 0;
		// The volley size comes in steps of 20 per three levels: level 1 gives ceil(0.33) * 20 =
		// 20, level 4 gives 40, and level 0 gives 0.
		totalCnt = Mathf.CeilToInt(level / 3f)*20;
		Debug.Log(_childMissleRef);
		startPos = new Vector3(tar.x + -_direction*300, tar.y+300, tar.z);
		// The damage is cut to a whole number before being handed to every child.
		perMissleAttack = (int)(initAttack + attackRatio * initAttack * (level+1) * 0.5f);
		So.und.playSound(Resources.Load("Sound/4_Fire/M4") as AudioClip, transform.position);
		StartCoroutine(StartCreateChild());
		Destroy(gameObject, 15);
	}
	
	IEnumerator StartCreateChild(){
		// The count is only checked before each burst, so a burst can go past totalCnt. With
		// totalCnt 20 the loop runs until curCnt reaches 21 or 22, and even totalCnt 0 spawns one
		// burst.
		while(curCnt <= totalCnt){
			yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
			// The integer overload gives either 1 or 2.
			int spawnCnt = Random.Range(1,3);
			for(int i=0; i<spawnCnt; i++){
				Vector3 pos = new Vector3(startPos.x + Random.Range(-50, 50), startPos.y + Random.Range(-20, 20), startPos.z);
				GameObject child = ObjectPoolManager.createPooled(_childMissleRef, pos, Quaternion.identity);
				Debug.Log(child);
				child.GetComponent<M4_s>().Init(_level, _direction, perMissleAttack);
				curCnt++;
			}
		}
	}
}
