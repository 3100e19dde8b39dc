/*
 * Drives a stationary anti-air missile unit with the same seek, aim and recover loop as the gun
 * unit, but each attack is a timed volley. Init takes missleCnt from the subclass's BuildBody,
 * splits attack across that many missiles and collects the gun/missle_N launchers. Fire starts the
 * FireMissle coroutine, which hides one loaded launcher sprite every 0.3 s and either applies
 * damage directly or spawns a missile through CreateMissle. ReloadMissle later shows the sprites
 * again and sets isMissleReady, which Aim waits for. isFiring is shared with Update, which can
 * stop a volley midway.
 */
using UnityEngine;
using System.Collections;

public abstract class BaseC3 : BaseBody {
	/// <summary>
	/// Volleys are spaced at twice the shared base interval.
	/// </summary>
	public static float ATTACK_INTERVAL = 2f * BaseData.ATTACK_INTERVAL;
	public static int initExperience = 100;
	public static float experirenceRatio = 0.1f;
	public static int initHealth = ((int[]) BaseData.ARMY_DATA["C3"])[4];
	public static float healthRatio = 0.1f;
	public static int initAttack = ((int[]) BaseData.ARMY_DATA["C3"])[1];
	public static float attackRatio = 0.1f;
	
	/// <summary>
	/// Subclasses build the missile object at a launcher's position and rotation; FireMissle then
	/// initializes its C3_Missle component.
	/// </summary>
	public abstract GameObject CreateMissle(Vector3 pos ,Quaternion rot);

	private Transform gunTrans;
	/// <summary>
	/// Set by the subclass in BuildBody. It sizes missleTransArr and divides attack per missile.
	/// </summary>
	protected int missleCnt;
	/// <summary>
	/// False from Fire until ReloadMissle runs; Aim returns early while it is false.
	/// </summary>
	private bool isMissleReady;
	private bool isFiring;
	private float _attackRange = ((int[]) BaseData.ARMY_DATA["C3"])[3];
	/// <summary>
	/// Target position captured at aim time with z zeroed. The whole volley goes to this point even
	/// if the target moves.
	/// </summary>
	private Vector3 missleTarPos;
	private Transform[] missleTransArr;

	public virtual void BuildBody() {}
	
	void Awake() {
		__transform = transform;
		
		_attackRange *= BaseData.BASE_ATTACK_RANGE;
		__armorType = BaseData.ARMOR_TYPE_C;
		__attackType = BaseData.ATTACK_TYPE_Y;
	}
	
	public override void Init(byte level, int direction) {
		__level = level;
		__direction = direction;
		__exp= 0;
		__attack = initAttack + attackRatio * initAttack * (__level + 1) * 0.5f;
		__health = initHealth + healthRatio * initHealth * (__level + 1) * 0.5f;
		isInCamp = true;
		ignoreCamp = true;
		ignoreMoveCommand = true;

		if (direction == DIRECTION.RIGHT) {
			__ifA = true;
			// Layers come straight from BaseData constants here. The right-facing side is team A
			// and is the only one to play the build sound.
			gameObject.layer = BaseData.LAYER_VALUE_A;
			__enermyLayer = (ushort)BaseData.SCAN_LAYER_B;
			MiniMap._instance.teamATrans2.Add(GetInstanceID(), __transform);
			So.und.playSound(Resources.Load("Sound/2_Build/C1_C2_C3") as AudioClip);
		} else {
            __ifA = false;
			gameObject.layer = BaseData.LAYER_VALUE_B;
			__enermyLayer = (ushort)BaseData.SCAN_LAYER_A;
			MiniMap._instance.teamBTrans2.Add(GetInstanceID(), __transform);
		}

		if (__level > 1) {
			SetupLevel(15);
		}
		gameObject.tag = BaseData.GROUND_TAG;

		// Backdated so the first interval check passes at once. isMissleReady starts true so the
		// first volley needs no reload.
		__lastAttackTime = -ATTACK_INTERVAL;
		isFiring = false;
		isMissleReady = true;
		
		BuildBody();
		gunTrans = __transform.Find("gun");
		// Attack becomes a per-missile value, so 110 with 4 missiles gives 27.5 each. missleCnt
		// must already be set by BuildBody above.
		__attack /= missleCnt;
		missleTransArr = new Transform[missleCnt];
		// Launchers are found as gun/missle_1 up to gun/missle_N, in firing order.
		for (int i = 0; i < missleCnt; ++i) {
			missleTransArr[i] = __transform.Find("gun/missle_" + (i+1));
		}

		healthControl = InGameHelper.CreateHealthBar(__transform.position);
		healthControl.Init(__health, transform, new Vector2(0, 40));
	}
	
	/// <summary>
	/// Same state flow as the gun unit's Update. Clearing isFiring here also ends a running volley
	/// at its next step.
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
	/// Picks the first sky-tagged enemy collider in range that has no terrain in between and lies
	/// ahead of the unit.
	/// </summary>
	private void FindTarget() {
		if (__attackTarget != null) {
			return;
		}
		
		Debug.DrawRay(__transform.position, __transform.TransformDirection(Vector3.right) * __direction * _attackRange, Color.yellow);
		Collider[] colliders = Physics.OverlapSphere(__transform.position, _attackRange, __enermyLayer);
		if (colliders.Length > 0) {
			for (int i = 0; i < colliders.Length; ++i) {
				if (colliders[i].gameObject.tag == BaseData.SKY_TAG && !Physics.Linecast(gunTrans.position, colliders[i].transform.position, BaseData.SCAN_LAYER_TERRAIN)) {
					if ((colliders[i].transform.position.x - __transform.position.x) * __direction > 0) {
						__attackTarget = colliders[i].transform;
						break;
					}
				}
			}
		}
	}
	
	private void Aim() {
		// No aiming while a volley is running or a reload is pending.
		if (__attackTarget == null || !isMissleReady) {
			return;
		}
		
		if (!Util.IsNearPos(__attackTarget.position, __tarPrePos)) {
			if (Physics.Linecast(gunTrans.position, __attackTarget.position, BaseData.SCAN_LAYER_TERRAIN)) {
				__attackTarget = null;
				return;
			}
			__tarPrePos = __attackTarget.position;
		}
		
		// Unlike the gun unit, the behind test uses the unit's position rather than the gun's.
		if (__attackTarget.gameObject.layer == gameObject.layer
		    || (__attackTarget.position.x - __transform.position.x) * __direction < 0
		    || !Util.IsInAttackRange(__transform.position, __attackTarget.position, _attackRange)
		    || !__attackTarget.gameObject.active) {
			__attackTarget = null;
			return;
		}
		
		isFiring = true;

		missleTarPos = __attackTarget.position;
		Vector3 curPos = gunTrans.position;
		
		missleTarPos.z = 0;
		curPos.z = 0;
		
		__lastAttackTime = Time.time;
		
		float angle = CalAng(curPos, missleTarPos, __direction);

		// Snaps and fires when off-screen or when the turn is small; otherwise the tween calls
		// Fire on completion.
		if (!Util.IsVisiableInMainCamera(curPos) || !Util.IsNeedToRotateSmooth(gunTrans.rotation.eulerAngles.z, angle)) {
			gunTrans.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
			Fire();
			return;
		}

		iTween.RotateTo(gunTrans.gameObject, iTween.Hash("easetype", iTween.EaseType.linear, "rotation", new Vector3(0, 0, angle), "speed", 60, "oncompletetarget", gameObject, "oncomplete", "Fire"));
	}
	
	/// <summary>
	/// Clears the target and snaps to zero local rotation when off-screen or near zero. Otherwise
	/// it tweens linearly to 20 degrees times the direction, then calls HideHealthBarNow.
	/// </summary>
	private void RecoverGun() {
		__attackTarget = null;
		
		if (!Util.IsVisiableInMainCamera(gunTrans.position) || Util.IsSmallAngle(gunTrans.localRotation.eulerAngles.z)) {
			gunTrans.localRotation = Quaternion.Euler(Vector3.zero);
			HideHealthBarNow();
			return;
		}
		
		iTween.RotateTo(gunTrans.gameObject, iTween.Hash("rotation", new Vector3(0, 0, 20 * __direction), "easetype", iTween.EaseType.linear, "speed", 60, "islocal", true, "oncompletetarget", gameObject, "oncomplete", "HideHealthBarNow"));
	}
	
	public void HideHealthBarNow() {
		HideHealthBar(true);
	}
	
	public void Fire() {
		// Returns with isMissleReady untouched, so a later Aim can try again.
		if (__attackTarget == null) {
			return;
		}
		
		// Volley runs as a coroutine so missiles leave 0.3 s apart; ReloadMissle readies the next.
		isMissleReady = false;
		StartCoroutine(FireMissle(missleTarPos));
		
		HideHealthBar(false);
	}
	
	/// <summary>
	/// Each missile waits 0.3 s first, so N missiles take N*0.3 s; three missiles span 0.9 s. A
	/// cleared isFiring stops the rest of the volley, but the reload below is still scheduled.
	/// </summary>
	private IEnumerator FireMissle(Vector3 tarPos) {
		Transform curMissleTrans = null;
		PackedSprite curMisslePS = null;
		for (int i = 1; i <= missleCnt; ++i) {
			yield return new WaitForSeconds(0.3f);
			if (!isFiring) {
				break;
			}
			curMissleTrans = missleTransArr[i-1];
			curMisslePS = curMissleTrans.GetComponent<PackedSprite>();
			// Launchers whose sprite is already hidden are skipped. Firing hides the sprite so it
			// is not fired again before reload.
			if (curMisslePS != null && !curMisslePS.IsHidden()) {
				curMisslePS.Hide(true);
				// When Util.WhereThePos gives the same non-zero value for the unit and the target
				// point, the hit is applied at once with C3_Missle's radius instead of spawning a
				// missile object.
				if (Util.WhereThePos(__transform.position) != 0 && Util.WhereThePos(__transform.position) == Util.WhereThePos(tarPos)) {
					SimulateBaseMissletHit(tarPos, C3_Missle._attackRange, 1, __attack);
				} else {
					GameObject missle = CreateMissle(curMissleTrans.position, curMissleTrans.rotation);
					missle.GetComponent<C3_Missle>().Init(__direction, tarPos, this);
				}
				So.und.playSound(Resources.Load("Sound/4_Fire/C3") as AudioClip, __transform.position);
			}
		}
		// Reload comes a quarter interval after the volley ends.
		if (!IsInvoking("ReloadMissle")) {
		    Invoke("ReloadMissle", ATTACK_INTERVAL * 0.25f);
		}
	}
	
	/// <summary>
	/// Shows every launcher sprite and only then marks the unit ready, which lets Aim start the
	/// next volley.
	/// </summary>
	private void ReloadMissle() {
		Transform curMissleTrans = null;
		PackedSprite curMisslePS = null;	
		for (int i = 1; i <= missleCnt; ++i) {
			curMissleTrans = missleTransArr[i-1];
			curMisslePS = curMissleTrans.GetComponent<PackedSprite>();
			if (curMisslePS != null) {
				curMisslePS.Hide(false);
			}
		}
		isMissleReady = true;
	}
	
	/// <summary>
	/// Same angle rule as the gun unit: 0 when behind, otherwise atan of |dy/dx| in degrees, signed
	/// by facing. From (0,0) to (10,-10) with dir 1 this gives -45.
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
	/// A kill is reported only once, and health is clamped at zero.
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
			// The reward is the upgrade price at the current level times KILLED_EXPADD_RATIO, plus
			// the power provided.
			_beHitInfo.exp = Util.GetUpgradePriceWithNameAndLevel("C3", __level) * BaseData.KILLED_EXPADD_RATIO;
			_beHitInfo.power = Util.GetArmyAttr("C3", ARMY_ATTR.PROVIDE_POWER);
			_beHitInfo.hitPos = __transform.position;
            ExplosionManager.MakeT_DieEmitterAtPoint(__transform.position, __transform.rotation);
            ExplosionManager.PlayDieCSound(__transform.position);
            Destroy(gameObject);
            return;
		} else {
			// A damaged team B unit without a target asks the minimap for help at its position.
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
		float upgradePrice = Util.GetUpgradePriceWithNameAndLevel("C3", __level);
		// At most one level per call; the price is spent and the leftover exp is kept for later
		// calls. No gold is paid at max level.
		if (__exp >= upgradePrice && __level < BaseData.MAX_LEVEL_INGAME) {
			__exp -= upgradePrice;
			if (__ifA) {
				// Team A gets gold equal to provided power times UPGRADE_ADD_GOLD_RATIO.
				int goldValue = Util.GetArmyAttr("C3", ARMY_ATTR.PROVIDE_POWER) * BaseData.UPGRADE_ADD_GOLD_RATIO;
				Player._instance.AddGold(goldValue);
				// 升级金币显示
				InGameHelper.PopGoldAddText(__transform.position, goldValue);
			}
			Upgrade();
		}
	}
	
	/// <summary>
	/// Only attack is recomputed, using the team buff; health is unchanged.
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
		// Split across the volley, as Init does.
		__attack /= missleCnt;
		SpriteLevelUp();
	}
}
