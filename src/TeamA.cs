using UnityEngine;

/// <summary>
/// The player's side: faces right (direction 1) on layer "A" with the player's country buff. It
/// counts the battle's exp, kills, losses and pillbox orders for the end of the battle, and the
/// battle's unit factory (BaseBodyMaker) starts with it.
/// </summary>
public class TeamA : BaseTeam {
	public static TeamA _instance;
	/// <summary>
	/// Mask of the enemy layer "B", which this side's units scan and hit.
	/// </summary>
	public static ushort hitLayer;
	/// <summary>
	/// Set in the scene: the control area starts this far right of the team's position.
	/// </summary>
	public float boxColliderOffSetX;
	
	public float expAdd;
	public int unitsKilled;
	public int unitsLost;
	public byte pillboxChangeState;
	
	public override void InitTeam() {
		_instance = this;
		direction = 1;
		teamLayer = (byte)LayerMask.NameToLayer("A");
		teamLayerVal = (ushort)(1 << teamLayer);
		hitLayer = (ushort)(1 << LayerMask.NameToLayer("B"));
		countryId = Player._instance.countryId;
		buff.AddCountryBuff(countryId);
		new BaseBodyMaker();
	}
	
	void OnDestroy() {
		_instance = null;
	}
}
