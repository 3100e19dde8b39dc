/*
 * Destroys any GameObject that collides with this object.
 */
using UnityEngine;

/// <summary>
/// 安全区
/// </summary>
public class SafeBox : MonoBehaviour 
{
	void OnCollisionEnter(Collision collision)
	{
		Destroy(collision.gameObject);
	}
}
