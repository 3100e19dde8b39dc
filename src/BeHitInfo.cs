/*
 * Carries one hit's outcome; ResetInfo zeroes every field for reuse.
 */
using UnityEngine;

public class BeHitInfo{

	public bool isKill;
	public float exp;
	public int power;
	public Vector3 hitPos;

	public BeHitInfo(){

	}

	public void ResetInfo(){
		isKill = false;
		exp = 0;
		power = 0;
		hitPos = Vector3.zero;
	}
}
