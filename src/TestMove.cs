/*
 * Moves its object right at 200 * BaseData.DOWN_RA units per second and keeps it 20 units above
 * the terrain found by a downward ray.
 */
using UnityEngine;

public class TestMove : MonoBehaviour 
{
	private Transform __transform;
	private int __direction;
	
	void Awake()
	{
		__transform = transform;
		
		__direction = 1;
	}

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		__transform.Translate(Vector3.right * (float)__direction * 200f * BaseData.DOWN_RA * Time.deltaTime);
		Vector3 position = __transform.position;
		Vector3 pointAfterMove = position;
		
		RaycastHit baseHit;
        if(Physics.Raycast(position, -Vector3.up, out baseHit, 320, BaseData.SCAN_LAYER_TERRAIN))
        {
			pointAfterMove = baseHit.point;
		}

		// When the ray misses, y rises by 20 in that frame.
		position.y = pointAfterMove.y + 20f;
		__transform.position = position;
	}
}
