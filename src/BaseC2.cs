/*
 * Drives a stationary ground-attacking gun unit. Init sets stats, team, layers and the minimap
 * entry, then runs the subclass's BuildBody before looking up the gun and gun/firePos children
 * that later steps use. Each Update does one of three things: it searches for a target, it aims
 * and fires once the attack interval has passed, or it returns the gun to rest when the target is
 * lost or out of range. Aiming either snaps the gun and fires at once, or tweens it with iTween
 * and lets the tween call Fire by name. BeHit and AddExp handle health, death rewards and
 * level-ups.
 */
using UnityEngine;

public abstract class BaseC2 : BaseBody {
	/// <summary>
	/// Shots are spaced at a fifth of the shared base interval; Update compares Time.time minus
	/// __lastAttackTime against this value.
	/// </summary>
	public static float ATTACK_INTERVAL = 0.2f * BaseData.ATTACK_INTERVAL;
	public static int initExperience = 100;
	public static float experirenceRatio = 0.1f;
	/// <summary>
	/// Bullets per shot. Fire splits __attack evenly among them, so with 1 each shot deals the full
	/// __attack.
	/// </summary>
	private static byte _BULLET_COUNT = 1;
	public static int initHealth = ((int[]) BaseData.ARMY_DATA["C2"])[4];
	public static float healthRatio = 0.1f;
	public static int initAttack = ((int[]) BaseData.ARMY_DATA["C2"])[1];
	public static float attackRatio = 0.1f;
	
	private Transform gunTrans;
	private Transform firePos;
	private bool isFiring;
	/// <summary>
	/// Raw range from the C2 row of ARMY_DATA; Awake multiplies it by BASE_ATTACK_RANGE once per
	/// instance.
	/// </summary>
	private float _attackRange = ((int[]) BaseData.ARMY_DATA["C2"])[3];
	/// <summary>
	/// Time of the last muzzle flash, used only to throttle flash effects and sound, not damage.
	/// </summary>
	private float lastMakeGunFireTime;
	
	/// <summary>
	/// Runs from Init before the gun transforms are looked up, so subclasses can place body, gun
	/// and firePos first.
	/// </summary>
	public virtual void BuildBody() { }

	void Awake() {
		__transform = transform;
		
		_attackRange *= BaseData.BASE_ATTACK_RANGE;
		__armorType = BaseData.ARMOR_TYPE_C;
		__attackType = BaseData.ATTACK_TYPE_X;
	}
	
	public override void Init(byte level, int direction) {
		__level = level;
		__direction = direction;
		ignoreCamp = true;
		ignoreMoveCommand = true;
		__exp= 0;
		// Starting stats grow with level: with initAttack 100 and level 1, attack is 100 +
		// 0.1*100*2*0.5 = 110, and level 0 gives 105.
		__attack = initAttack + attackRatio * initAttack * (__level + 1) * 0.5f;
		__health = initHealth + healthRatio * initHealth * (__level + 1) * 0.5f;
		isInCamp = true;
		
		// The right-facing side is team A: it takes team A's layer and enemy mask, registers in
		// team A's minimap list and plays the build sound. The other side does the same for team
		// B, without the sound.
		if (direction == DIRECTION.RIGHT) {
			__ifA = true;
			gameObject.layer = TeamA._instance.teamLayer;
			__enermyLayer = TeamA.hitLayer;
			MiniMap._instance.teamATrans2.Add(GetInstanceID(), __transform);
            So.und.playSound(Resources.Load("Sound/2_Build/C1_C2_C3") as AudioClip);
		} else {
            __ifA = false;
            gameObject.layer = TeamB._instance.teamLayer;
			__enermyLayer = TeamB.hitLayer;
			MiniMap._instance.teamBTrans2.Add(GetInstanceID(), __transform);
		}

		if (__level > 1) {
			SetupLevel(15);
		}
		gameObject.tag = BaseData.GROUND_TAG;

		// Backdating the last attack by one interval lets the first interval check pass as soon as
		// Time.time is above zero.
		__lastAttackTime = -ATTACK_INTERVAL;
		isFiring = false;
		
		// BuildBody must run before the Find calls below so the layout is in place; Update, Aim
		// and Fire rely on gunTrans and firePos found here.
		BuildBody();
		gunTrans = __transform.Find("gun");
		firePos = __transform.Find("gun/firePos");
		
		healthControl = InGameHelper.CreateHealthBar(__transform.position);
		healthControl.Init(__health, transform, new Vector2(0, 20));
	}
	
	/// <summary>
	/// With a target held, nothing happens until the interval has passed. After that, an in-range
	/// target is aimed at and an out-of-range one is dropped through RecoverGun. Without a target,
	/// a gun still marked as firing is first sent back to rest, and searching happens only on
	/// frames that Util.RandomFrameLimit lets through.
	/// </summary>
	void Update () {
		if (__attackTarget) {
			if (Time.time - __lastAttackTime > ATTACK_INTERVAL) {
				if (Util.IsInAttackRange(__transform.position, __attackTarget.position, _attackRange)) {
					isFiring = true;
					Aim();
				} else {
					isFiring = false;
					RecoverGun();
				}
			}
		} else {
			if (isFiring) {
				isFiring = false;
				RecoverGun();
			} else if (Util.RandomFrameLimit()) {
				FindTarget();
			}
		}
	}
	
	public void OnDestroy() {
		if (MiniMap._instance != null) {
			MiniMap._instance.RemoveTrans2(__ifA, GetInstanceID());
		}
		
		if (healthControl != null) {
			healthControl.InnerDestroy();
		}
	}

	/// <summary>
	/// Takes the first enemy-mask collider in range that is tagged as ground, has no terrain
	/// between the gun and it, and lies ahead of the unit, meaning its x offset times __direction
	/// is positive. If none qualifies, the target stays null.
	/// </summary>
	private void FindTarget() {
		if (__attackTarget != null) {
			return;
		}
		
		Debug.DrawRay(__transform.position, __transform.TransformDirection(Vector3.right) * __direction * _attackRange, Color.yellow);
		Collider[] colliders = Physics.OverlapSphere(__transform.position, _attackRange, __enermyLayer);
		if (colliders.Length > 0) {
			for (int i = 0; i < colliders.Length; ++i) {
				if (colliders[i].gameObject.tag == BaseData.GROUND_TAG && !Physics.Linecast(gunTrans.position, colliders[i].transform.position, BaseData.SCAN_LAYER_TERRAIN)) {
					if ((colliders[i].transform.position.x - __transform.position.x) * __direction > 0) {
						__attackTarget = colliders[i].transform;
						break;
					}
				}
			}
		}
	}
	
	private void Aim() {
		// The terrain line check is repeated only when the target has moved away from the cached
		// __tarPrePos, which is then refreshed.
		if (!Util.IsNearPos(__attackTarget.position, __tarPrePos)) {
			if (Physics.Linecast(gunTrans.position, __attackTarget.position, BaseData.SCAN_LAYER_TERRAIN)) {
				__attackTarget = null;
				return;
			}
			__tarPrePos = __attackTarget.position;
		}
		
		// The target is dropped if it shares this unit's layer, is behind the gun, is out of range
		// or is inactive; Update then searches again on a later frame.
		if (__attackTarget.gameObject.layer == gameObject.layer
		  || (__attackTarget.position.x - gunTrans.position.x) * __direction < 0
		  || !Util.IsInAttackRange(__transform.position, __attackTarget.position, _attackRange)
		  || !__attackTarget.gameObject.active) {
			__attackTarget = null;
			return;
		}
		
		Vector3 tarPos = __attackTarget.position;
		Vector3 curPos = gunTrans.position;
		
		// Depths are zeroed so the angle depends only on the x and y offsets.
		tarPos.z = 0;
		curPos.z = 0;
		
		// The interval restarts at aim time, so the next shot is timed from the aim rather than
		// from Fire.
		__lastAttackTime = Time.time;

		float angle = CalAng(curPos, tarPos, __direction);
		
		// When the unit is off-screen, or the turn is small by Util.IsNeedToRotateSmooth, the gun
		// snaps and fires at once. Otherwise iTween turns it at speed 60 and calls Fire on this
		// object when the turn is done.
		if (!Util.IsVisiableInMainCamera(curPos) || !Util.IsNeedToRotateSmooth(gunTrans.rotation.eulerAngles.z, angle)) {
			gunTrans.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
			Fire();
			return;
		}
		
		iTween.RotateTo(gunTrans.gameObject, iTween.Hash("easetype", iTween.EaseType.linear, "rotation", new Vector3(0, 0, angle), "speed", 60, "oncompletetarget", gameObject, "oncomplete", "Fire"));
	}
	
	/// <summary>
	/// Always clears the target. The gun snaps to zero local rotation when off-screen or already
	/// near it; otherwise it tweens back after a 0.5 s delay. HideHealthBarNow runs once the gun is
	/// at rest in both cases.
	/// </summary>
	private void RecoverGun() {
		__attackTarget = null;
		
		if (!Util.IsVisiableInMainCamera(gunTrans.position) || Util.IsSmallAngle(gunTrans.localRotation.eulerAngles.z)) {
			gunTrans.localRotation = Quaternion.Euler(Vector3.zero);
			HideHealthBarNow();
			return;
		}
		
		iTween.RotateTo(gunTrans.gameObject, iTween.Hash("rotation", new Vector3(0, 0, 0), "speed", 60, "delay", 0.5f, "islocal", true, "oncompletetarget", gameObject, "oncomplete", "HideHealthBarNow"));
	}
	
	public void HideHealthBarNow() {
		HideHealthBar(true);
	}
	
	/// <summary>
	/// Rechecks the target because a tween may finish after the target was cleared or deactivated.
	/// </summary>
	public void Fire() {
		if (__attackTarget == null || !__attackTarget.gameObject.active) {
			__attackTarget = null;
			return;
		}
		
		if (firePos != null) {
			// The flash and its sound are throttled by Util.GetGunFireInterval, while the damage
			// below is applied on every call.
			if (Time.time - lastMakeGunFireTime > Util.GetGunFireInterval()) {
				lastMakeGunFireTime = Time.time;
                ExplosionManager.MakeGunFire(firePos.position - Vector3.forward, firePos.rotation, new Vector2(25f, 25f), this.__direction);
                So.und.PlayClipCycle("Sound/4_Fire/C2", firePos.position);
			}

			// Damage lands immediately through SimulateBulletHit. The spark effect is added only
			// when Util.WhereThePos returns 0 for the muzzle or the target.
			SimulateBulletHit(__attackTarget, _BULLET_COUNT, __attack / _BULLET_COUNT);
			if (Util.WhereThePos(firePos.position) == 0 || Util.WhereThePos(__attackTarget.position) == 0) {
				BulletManager._instance.SparkMany(true, gameObject, firePos.position, __attackTarget.position, firePos.rotation, _BULLET_COUNT, __attack / _BULLET_COUNT);
			}
			// The emitter point sits 10 units behind the muzzle along its right axis, with a
			// velocity pointing against the facing.
			ExplosionManager.MakeBulletEmitterAtPoint(firePos.position - __direction * firePos.right * 10, 3, 3, _BULLET_COUNT, _BULLET_COUNT, -__direction * 20);
		}
		
		HideHealthBar(false);
	}
	
	/// <summary>
	/// Returns the gun's z rotation in degrees: 0 for a target behind, otherwise the elevation
	/// angle with its sign chosen by facing. From (0,0) to (10,10) with dir 1 gives 45, to (-10,10)
	/// with dir -1 gives -45, and straight up with dir 1 gives 90.
	/// </summary>
	private float CalAng(Vector3 curPos, Vector3 tarPos, int dir) {
		if (dir * (tarPos.x - curPos.x) < 0) {
			return 0;
		}
		
		float tan = Mathf.Abs((tarPos.y - curPos.y) / (tarPos.x - curPos.x));
		float angle = Mathf.Atan(tan) * 180 / Mathf.PI;
		
		float resultAngle = 0;

		switch (dir) {
		case 1:
			if (tarPos.y > curPos.y) {
				resultAngle = angle;
			} else {
				resultAngle = -angle;
			}
			break;
		case -1:
			if (tarPos.y > curPos.y) {
				resultAngle = -angle;
			} else {
				resultAngle = angle;
			}
			break;
		}
		
		return resultAngle;
	}
	
	public override void StartWalk() {}
	
	public override void StopWalk(float stopTime) {}
	private void StopWalk() {}
	
	/// <summary>
	/// A unit already at zero health reports no kill, so a kill is credited only once. Damage is
	/// clamped so health never goes below zero.
	/// </summary>
	public override void BeHit(float _power, ref BeHitInfo _beHitInfo) {
		if (__health <= 0) {
			_beHitInfo.isKill = false;
			return;
		}
		
		if (__health >= _power) {
			__health -= _power;
		} else {
			__health = 0;
		}
		
		HideHealthBar(false);
		healthControl.ResetValue(__health);

		if (__health <= 0) {
			_beHitInfo.isKill = true;
			// The reward is this unit's upgrade price at its current level times
			// KILLED_EXPADD_RATIO, plus the power it provides.
			_beHitInfo.exp = Util.GetUpgradePriceWithNameAndLevel("C2", __level) * BaseData.KILLED_EXPADD_RATIO;
			_beHitInfo.power = Util.GetArmyAttr("C2", ARMY_ATTR.PROVIDE_POWER);
			_beHitInfo.hitPos = __transform.position;
            ExplosionManager.MakeT_DieEmitterAtPoint(__transform.position, __transform.rotation);
            ExplosionManager.PlayDieCSound(__transform.position);
            Destroy(gameObject);
            return;
		} else {
			// A team B unit that is hit while holding no target asks the minimap for help at its
			// position.
			if (!__ifA) {
				if (__attackTarget == null) {
					if (MiniMap._instance != null) {
						MiniMap._instance.TeammateNeedHelpAtPoint(__transform.position);
					}
				}
			}
		}
	}

	public override void AddExp(float _expGet) {
		__exp += _expGet;
		float upgradePrice = Util.GetUpgradePriceWithNameAndLevel("C2", __level);
		// At most one level per call; the price is spent and the leftover exp is kept for a later
		// call. No gold is paid at max level.
		if (__exp >= upgradePrice && __level < BaseData.MAX_LEVEL_INGAME) {
			__exp -= upgradePrice;
			if (__ifA) {
				// Team A is paid gold equal to the unit's provided power times
				// UPGRADE_ADD_GOLD_RATIO.
				int goldValue = Util.GetArmyAttr("C2", ARMY_ATTR.PROVIDE_POWER) * BaseData.UPGRADE_ADD_GOLD_RATIO;
				Player._instance.AddGold(goldValue);
				// 升级金币显示
				InGameHelper.PopGoldAddText(__transform.position, goldValue);
			}
			Upgrade();
		}
	}
	
	/// <summary>
	/// Only attack is recomputed, using the team's attack buff; health keeps its current value.
	/// </summary>
	private void Upgrade() {
		if (__level >= BaseData.MAX_LEVEL_INGAME) {
			return;
		}
		__level += 1;
		if (__ifA) {
			__attack = Util.CalLevelUp(initAttack, attackRatio, __level, TeamA._instance.buff.attackBuff);
		} else {
			__attack = Util.CalLevelUp(initAttack, attackRatio, __level, TeamB._instance.buff.attackBuff);
		}
		SpriteLevelUp();
	}
}
