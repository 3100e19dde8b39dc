using UnityEngine;

/// <summary>
/// A unit's missile: it flies straight from the fire point to the target point, then explodes
/// there and hits every enemy body within its range with the owner's attack, as a unit's
/// SimulateBaseMissletHit does when no missile is shown. Kills are credited to the owner while it
/// lives. The missile goes back to the pool when it explodes.
/// </summary>
public abstract class BaseMissle : MonoBehaviour {
	public float speed = 800;
	
	private BaseBody owner;
	private float attack;
	private byte attackType;
	private int attackLayer;
	private Vector3 tarPos;
	private bool isFlying;
	private BeHitInfo beHitInfo = new BeHitInfo();
	
	/// <summary>
	/// The blast radius of this kind of missile.
	/// </summary>
	protected abstract int GetRange();
	
	public void Init(Vector3 from, Vector3 to, int dir, float _attack, GameObject ownerObj) {
		owner = ownerObj.GetComponent<BaseBody>();
		attack = _attack;
		attackType = owner.__attackType;
		attackLayer = owner.__enermyLayer;
		transform.position = from;
		tarPos = to;
		isFlying = true;
	}
	
	void Update() {
		if(!isFlying) {
			return;
		}
		transform.position = Vector3.MoveTowards(transform.position, tarPos, speed * Time.deltaTime);
		if(transform.position == tarPos) {
			isFlying = false;
			MakeExplosion();
		}
	}
	
	private void MakeExplosion() {
		ExplosionManager.MakeExplosionAtPoint(tarPos);
		ExplosionManager.MakeMissleExploSound(tarPos);
		foreach(Collider c in Physics.OverlapSphere(tarPos, GetRange(), attackLayer)) {
			BaseBody body = c.GetComponent<BaseBody>();
			if(body != null) {
				body.BeHit(BaseData.REAL_ATTACK_RATIO[attackType + body.__armorType] * attack, ref beHitInfo);
				if(owner != null) {
					owner.GetHitInfo(beHitInfo);
				}
				beHitInfo.ResetInfo();
			}
		}
		ObjectPoolManager.destroyPooled(gameObject);
	}
}
