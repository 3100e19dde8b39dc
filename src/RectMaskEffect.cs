using UnityEngine;

/// <summary>
/// The build and cooldown mask over a button: a vertex-coloured rectangle of ten vertices (0 the
/// centre, 1 the top middle, then clockwise round the edge to 8 the top left, and 9 the top middle
/// again) that the chosen wipe folds away over the effect's time.
/// </summary>
public class RectMaskEffect : MaskEffect {
	public enum MaskType {
		Circle,
		BToT,
		LToR,
		RToL
	}
	
	public MaskType maskType;
	public float halfWidth = 41;
	public float halfHeight = 41;
	
	private Mesh mesh;
	private RectMaskEffectUpdate effectUpdate;
	private float endTime;
	
	/// <summary>
	/// Builds the mask mesh as a fan of eight triangles round the centre.
	/// </summary>
	void Awake() {
		mesh = GetComponent<MeshFilter>().mesh;
		ResetVertices();
		mesh.colors = new Color[10];
		mesh.triangles = new int[] {0,1,2, 0,2,3, 0,3,4, 0,4,5, 0,5,6, 0,6,7, 0,7,8, 0,8,9};
	}
	
	void ResetVertices() {
		mesh.vertices = new Vector3[] {
			Vector3.zero,
			new Vector3(0, halfHeight, 0), new Vector3(halfWidth, halfHeight, 0),
			new Vector3(halfWidth, 0, 0), new Vector3(halfWidth, -halfHeight, 0),
			new Vector3(0, -halfHeight, 0), new Vector3(-halfWidth, -halfHeight, 0),
			new Vector3(-halfWidth, 0, 0), new Vector3(-halfWidth, halfHeight, 0),
			new Vector3(0, halfHeight, 0)
		};
	}
	
	public override void StartEffect(float time) {
		ResetVertices();
		endTime = Time.time + time;
		switch(maskType) {
			case MaskType.BToT:
				effectUpdate = new RectMaskEffectUpdateBToT(Time.time, time, halfHeight, halfWidth);
				break;
			case MaskType.LToR:
				effectUpdate = new RectMaskEffectUpdateLToR(Time.time, time, halfHeight, halfWidth);
				break;
			case MaskType.RToL:
				effectUpdate = new RectMaskEffectUpdateRToL(Time.time, time, halfHeight, halfWidth);
				break;
			default:
				effectUpdate = new RectMaskEffectUpdateCircle(Time.time, time, halfHeight, halfWidth);
				break;
		}
	}
	
	/// <summary>
	/// Stops any wipe, shows the whole rectangle again and colours it.
	/// </summary>
	public override void ResetMask(Color color) {
		effectUpdate = null;
		ResetVertices();
		Color[] colors = mesh.colors;
		for(int i = 0; i < colors.Length; i++) {
			colors[i] = color;
		}
		mesh.colors = colors;
	}
	
	void Update() {
		if(effectUpdate == null) {
			return;
		}
		effectUpdate.UpdateEffect(mesh);
		if(Time.time >= endTime) {
			effectUpdate = null;
			OnEffectEnd();
		}
	}
}
