using UnityEngine;

/// <summary>
/// One wipe of a RectMaskEffect's mesh, started at startTime and lasting totalTime; each update
/// sets deltaTime, the seconds since the start, and moves the vertices for it.
/// </summary>
public class RectMaskEffectUpdate {
	protected float startTime;
	protected float totalTime;
	protected float halfHeight;
	protected float halfWidth;
	protected float deltaTime;
	
	public RectMaskEffectUpdate(float startTime, float totalTime, float halfHeight, float halfWidth) {
		this.startTime = startTime;
		this.totalTime = totalTime;
		this.halfHeight = halfHeight;
		this.halfWidth = halfWidth;
	}
	
	public virtual void UpdateEffect(Mesh mesh) {
		deltaTime = Time.time - startTime;
	}
}
