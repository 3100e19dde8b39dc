using UnityEngine;

/// <summary>
/// A wipe from one side to the other in two halves: the first half moves the vertices of the
/// starting edge to the middle (arrIndicesFirst), the second moves them with the middle column on
/// to the far edge (arrIndicesAfter).
/// </summary>
public class RectMaskEffectUpdateSideToSide : RectMaskEffectUpdate {
	protected int[] arrIndicesFirst;
	protected int[] arrIndicesAfter;
	protected int[] arrIndices;
	protected float halfTotalTime;
	
	public RectMaskEffectUpdateSideToSide(float startTime, float totalTime, float halfHeight, float halfWidth) : base(startTime, totalTime, halfHeight, halfWidth) {
		halfTotalTime = totalTime / 2f;
	}
	
	public override void UpdateEffect(Mesh mesh) {
		base.UpdateEffect(mesh);
		if(deltaTime > totalTime) {
			deltaTime = totalTime;
		}
		arrIndices = deltaTime < halfTotalTime ? arrIndicesFirst : arrIndicesAfter;
	}
}
