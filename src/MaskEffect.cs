using UnityEngine;

/// <summary>
/// A timed wipe over a mask: StartEffect(seconds) starts it, endCallback is raised when it ends.
/// </summary>
public abstract class MaskEffect : MonoBehaviour {
	public delegate void EndCallback();
	public event EndCallback endCallback;
	
	public abstract void StartEffect(float time);
	public abstract void ResetMask(Color color);
	
	protected void OnEffectEnd() {
		if(endCallback != null) {
			endCallback();
		}
	}
}
