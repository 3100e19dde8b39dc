/*
 * Drives a unit tagged SKY_TAG that moves along x, stops to shoot enemies ahead of it, and levels
 * up from experience. Init must run first: its direction picks team A (RIGHT) or team B, computes
 * buffed stats, registers with the minimap, caches the firePos child and creates the health bar.
 * Each Update fires at the held target once ATTACK_INTERVAL has passed, resumes walking, or scans
 * and moves. Fire rechecks the target, then launches a pooled missile or applies a simulated hit.
 * BeHit, AddExp and GrowHealth keep health and level in step, and F2_1 supplies
 * direction-dependent placement.
 */
using UnityEngine;
using System;
//陆克猎鸭
public abstract class BaseF2 : BaseBody {
	private Transform firePosTrans;
	/// <summary>
	/// These two start as raw table values and are scaled once in Start. The static stats below
	/// read the same F2 row when the class is first used.
	/// </summary>
	private float _attackRange = ((BaseData.ARMY_DATA["F2"] as int[]) [3]);
	private float _currentSpeed = ((BaseData.ARMY_DATA["F2"] as int[]) [5]);
	/// <summary>
	/// This prefab is shared by every BaseF2 instance. Fire loads it on first use and reuses it
	/// after that.
	/// </summary>
	private static GameObject missleObj;

	protected BaseF2 ()	{}


	public static float ATTACK_INTERVAL = 1f * BaseData.ATTACK_INTERVAL;
	public static int initExperience = 200;
	public static float experirenceRatio = 0.1f;
	public static int initHealth = ((BaseData.ARMY_DATA ["F2"] as int[]) [4]);
	/// <summary>
	/// Ratios are stored in thousandths, so a table value of 150 becomes 0.15.
	/// </summary>
	public static float healthRatio = ((BaseData.ARMY_DATA ["F2"] as int[]) [13]) * 0.001f;
	public static int initAttack = ((BaseData.ARMY_DATA ["F2"] as int[]) [1]);
	public static float attackRatio = ((BaseData.ARMY_DATA ["F2"] as int[]) [14]) * 0.001f;
	public static byte initHeight = 75;

	/// <summary>
	/// Subclasses override this hook to place parts by direction. Init calls it before looking up
	/// firePos, which FindTarget and Fire rely on.
	/// </summary>
	public virtual void BuildBody(){}

	void Start() {
		_currentSpeed *= BaseData.BASESPEED;
		_attackRange *= BaseData.BASE_ATTACK_RANGE;
		__armorType = BaseData.ARMOR_TYPE_B;
		__attackType = BaseData.ATTACK_TYPE_Y;
	}

	/// <summary>
	/// RIGHT means team A: it uses team A's buffs, scans layer B and plays the build sound. Any
	/// other direction means team B.
	/// </summary>
	public override void Init(byte level, int direction) {
		__ifA = direction == DIRECTION.RIGHT;
		__level = level;
		__direction = direction;
		__ifWalking = true;
        isForceStop = false;
		// Only team A units accept move commands.
		ignoreMoveCommand = ! __ifA;
		__exp = 0;
		Vector3 pos = __transform.position;
		// Random.Range with int arguments excludes the upper bound, so the height lands between 65
		// and 84.
		pos.y = initHeight + UnityEngine.Random.Range (-10, 10);
		__transform.position = pos;
		if (direction == DIRECTION.RIGHT) {
			__enermyLayer = (ushort)BaseData.SCAN_LAYER_B;
			__attack = Util.CalLevelUp (initAttack, attackRatio, __level, TeamA._instance.buff.attackBuff);
			__health = Util.CalLevelUp (initHealth, healthRatio, __level, TeamA._instance.buff.healthBuff);
			//设置小地图坦克位置
			MiniMap._instance.teamATrans2.Add(GetInstanceID(), __transform);
			So.und.playSound (Resources.Load ("Sound/2_Build/F2") as AudioClip);
		} else {
			__enermyLayer = (ushort)BaseData.SCAN_LAYER_A;
			__attack = Util.CalLevelUp (initAttack, attackRatio, __level, TeamB._instance.buff.attackBuff);
			__health = Util.CalLevelUp (initHealth, healthRatio, __level, TeamB._instance.buff.healthBuff);
			//设置小地图坦克位置
			MiniMap._instance.teamBTrans2.Add(GetInstanceID(), __transform);
		}
		gameObject.tag = BaseData.SKY_TAG;
		gameObject.layer = __ifA ? BaseData.LAYER_VALUE_A : BaseData.LAYER_VALUE_B;
		// Backdating the last attack lets the first shot go off as soon as a target exists: at
		// Time.time 0.5 with an interval of 1, 0.5 - (-1) = 1.5, which exceeds 1.
		__lastAttackTime = - ATTACK_INTERVAL;
		if(__level > 1){
			SetupLevel(15);
		}
		BuildBody ();
		// The lookup comes after BuildBody, so a subclass has already positioned the child for the
		// current direction.
		this.firePosTrans = __transform.Find ("firePos");
		healthControl = InGameHelper.CreateHealthBar (__transform.position);
		healthControl.Init (__health, base.transform, new Vector2 (0, 23));
		enabled = true;
	}

	void Update() {
		// When a target is held and its cooldown has passed, the unit halts and fires. With no
		// target while halted, it walks again. Otherwise it scans now and then and advances. A
		// target still cooling down lands in the last branch: FindTarget returns at once, and the
		// unit stays put because StopWalk cleared __ifWalking.
		if (__attackTarget && Time.time - __lastAttackTime > ATTACK_INTERVAL) {
			StopWalk();
			Fire();
		} else if (__attackTarget == null && ! __ifWalking) {
			StartWalk();
		} else {
			// Scans run only on frames that RandomFrameLimit lets through.
			if (Util.RandomFrameLimit ()) {
				FindTarget ();
			}
			if (__ifWalking && !isStopByCamp && ! isForceStop) {
				// Moves along local x, rightward for direction 1 and leftward for -1, scaled by
				// frame time.
				__transform.Translate (Vector3.right * __direction * _currentSpeed * Time.deltaTime);
			}
		}
    }

    /// <summary>
    /// Takes the first enemy-layer collider in range that has no terrain between it and firePos and
    /// lies ahead. For direction -1, a target at x 100 seen from x 150 gives -50 * -1 = 50 &gt; 0,
    /// so it is accepted. If nothing qualifies, the target stays null.
    /// </summary>
    void FindTarget(){
		if (__attackTarget != null) {
			return;
		}
		Debug.DrawRay (__transform.position, __transform.TransformDirection (Vector3.right) * __direction * _attackRange, Color.yellow);
		Collider[] cols = Physics.OverlapSphere (__transform.position, _attackRange, __enermyLayer);
		if (cols.Length > 0) {
			for (int i = 0; i < cols.Length; i++) {
				//0xE008射线检测【可以攻击的目标】
				if (! Physics.Linecast (firePosTrans.position, cols [i].transform.position, BaseData.SCAN_LAYER_TERRAIN)) {
					if ((cols [i].transform.position.x - __transform.position.x) * __direction > 0) {
						__attackTarget = cols [i].transform;
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// The target is dropped, with no shot and no cooldown reset, if it is behind firePos, out of
	/// range, inactive or on this unit's own layer. The next Update then walks or rescans.
	/// </summary>
	public void Fire(){
		// 【保证作战的方向和敌人的方向一致】
		if ((__attackTarget.position.x - firePosTrans.position.x) * __direction < 0 || ! Util.IsInAttackRange(firePosTrans.position, __attackTarget.position, _attackRange) || ! __attackTarget.gameObject.active) {
			__attackTarget = null;
			return;
		} else if (__attackTarget.gameObject.layer == gameObject.layer) {
			__attackTarget = null;
			return;
		} else {
			// Terrain line of sight is rechecked only when the target or this unit has moved away
			// from the positions cached at the last passing check. Those caches update only on a
			// pass.
			if(! Util.IsNearPos(__attackTarget.position, __tarPrePos) || ! Util.IsNearPos(__transform.position, __prePos)){
				if (Physics.Linecast (firePosTrans.position, __attackTarget.position, BaseData.SCAN_LAYER_TERRAIN)) {
					__attackTarget = null;
					return;
				}
				__prePos = __transform.position;
				__tarPrePos = __attackTarget.position;
			}

			//重置开火时间
			__lastAttackTime = Time.time;

			// If WhereThePos returns 0 for either the muzzle or the target, a real pooled missile
			// is launched. Otherwise damage is applied at once through SimulateBaseMissletHit
			// using F2Missle's explosion range.
			if(Util.WhereThePos(firePosTrans.position) == 0 || Util.WhereThePos(__attackTarget.position) == 0){
				// 【朝目标发射导弹】
				if(missleObj == null){
					missleObj = Resources.Load ("Prefab/Missle/F2/F2Missle") as GameObject;
				}
				float ang = CalAng(firePosTrans.position, __attackTarget.position, __direction);
				Quaternion rotation = Quaternion.Euler(0f, 0f, ang);
				F2Missle missle = ObjectPoolManager.createPooled(missleObj, firePosTrans.position, rotation).GetComponent<F2Missle>();
				missle.Init(firePosTrans.position, __attackTarget.position, __direction, __attack, gameObject);

				//狙击炮发射效果
				ExplosionManager.MakeMissleFire(firePosTrans.position + firePosTrans.right * (-__direction) * 3, rotation, new Vector2(20, 20));
			} else {
				//模拟炸弹攻击
				SimulateBaseMissletHit(__attackTarget.position, F2Missle.EXPLO_RANGE, 1, __attack);
			}
			//播放炮声音效
			So.und.PlayClip("Sound/4_Fire/F2", firePosTrans.position);
			HideHealthBar(false);
		}
	}

	//计算导弹发射旋转角度
	float CalAng(Vector3 curPos, Vector3 tarPos, int dir){
		// A target behind the unit gets 0. Otherwise the angle is atan of |dy/dx| in degrees, with
		// its sign set by direction and height. For dir 1 with dx 40 and dy 40, atan(1) gives 45,
		// so the result is +45; for dir -1 with the same target above, it is -45. A dx of 0 makes
		// the ratio infinite and the angle 90. Any dir other than 1 or -1 yields 0.
		if(dir * (tarPos.x - curPos.x) < 0){
			return 0;
		}
		float tan = Mathf.Abs((tarPos.y - curPos.y) / (tarPos.x - curPos.x)); 
		float ang = Mathf.Atan(tan) * Mathf.Rad2Deg;
		float rotZ = 0;
		switch (dir){
			case 1:
				if(tarPos.y > curPos.y){
					rotZ = ang;
				} else {
					rotZ = -ang;
				}
				break;
			case -1:
				if(tarPos.y > curPos.y){
					rotZ = -ang;
				} else {
					rotZ = ang;
				}
				break;
		}
		return rotZ;
	}

	/// <summary>
	/// Removes this unit's minimap entry by instance ID and frees the health bar, checking each for
	/// null first.
	/// </summary>
	void OnDestroy() {
		if (MiniMap._instance != null) {
			MiniMap._instance.RemoveTrans2(__ifA, GetInstanceID());
		}
		if (healthControl != null) {
			healthControl.InnerDestroy();
		}
	}

	//移动
	public override void StartWalk() {
		__ifWalking = true;
		HideHealthBar(true);
	}

	//		停止
	void StopWalk() {
		__ifWalking = false;
	}

	//		被攻击
	public override void BeHit(float _power, ref BeHitInfo _beHitInfo) {
		// A unit already at 0 health reports no kill and takes no damage. This way, hits landing
		// after the killing blow but before Unity's end-of-frame Destroy don't pay the reward
		// twice.
		if(__health <= 0){
			_beHitInfo.isKill = false;
			return;
		}
		// Damage is clamped so health never drops below 0.
		if (__health >= _power) {
			__health -= _power;
		} else {
			__health = 0;
		}
		HideHealthBar(false);
		healthControl.ResetValue (__health);
		if (__health <= 0) {
			_beHitInfo.isKill = true;
			// The kill reward in exp is this unit's upgrade price at its current level times
			// KILLED_EXPADD_RATIO.
			_beHitInfo.exp = Util.GetUpgradePriceWithNameAndLevel("F2", __level) * BaseData.KILLED_EXPADD_RATIO;
			_beHitInfo.power = Util.GetArmyAttr("F2", ARMY_ATTR.PROVIDE_POWER);
			_beHitInfo.hitPos = __transform.position;
			//摧毁效果
			ExplosionManager.MakeT_DieEmitterAtPoint(__transform.position, __transform.rotation);
			ExplosionManager.PlayDieTSound(transform.position);
			Destroy(gameObject);
		}else{
			// A team B unit hit inside camp with no target asks the minimap for help at its
			// position.
			if(! __ifA){
				if(__attackTarget == null && isInCamp){
					MiniMap._instance.TeammateNeedHelpAtPoint(__transform.position);
				}
			}
		}
	}

	//获取经验值
	public override void AddExp (float _expGet){
		// At most one level is gained per call. With 80 stored, 50 gained and a price of 100, the
		// unit goes up one level and keeps 30. Even a leftover of 250 waits for the next AddExp.
		__exp += _expGet;
		float expNeed = Util.GetUpgradePriceWithNameAndLevel ( "F2", __level );
		// Levelling up spends the price; the leftover stays for the next level.
		if (__exp >= expNeed && __level < BaseData.MAX_LEVEL_INGAME) {
			__exp -= expNeed;
			if (__ifA) {
				// Only team A units earn gold on level-up: PROVIDE_POWER times
				// UPGRADE_ADD_GOLD_RATIO.
				int getGold = Util.GetArmyAttr ("F2", ARMY_ATTR.PROVIDE_POWER) * BaseData.UPGRADE_ADD_GOLD_RATIO;
				Player._instance.AddGold (getGold);
				InGameHelper.PopGoldAddText (__transform.position, getGold);
			}
			Upgrade ();
		}
	}

	void Upgrade(){
		// At the level cap, extra experience is ignored.
		if (__level >= BaseData.MAX_LEVEL_INGAME) {
			return;
		}
		// Only attack is recomputed. Current health is left unchanged, and GrowHealth heals toward
		// the new level's maximum.
		__level++;
		if (__ifA) {
			__attack = Util.CalLevelUp (initAttack, attackRatio, __level, TeamA._instance.buff.attackBuff);
		} else {
			__attack = Util.CalLevelUp (initAttack, attackRatio, __level, TeamB._instance.buff.attackBuff);
		}
		SpriteLevelUp();
	}

	//隐藏炸机
	public override void Hide(bool isHide) {
		// Adds a SpriteFadeHelper on first use and reuses it afterwards.
		SpriteFadeHelper sfHelper = GetComponent<SpriteFadeHelper>();
		if (sfHelper == null) {
			sfHelper = gameObject.AddComponent<SpriteFadeHelper>();
		}
		sfHelper.FadeSprite(isHide);
		HideHealthBar(isHide);
	}

    private void NearBasecamp() {
        isNearBasecamp = true;
        // Cancelling first means re-entering range never starts a second GrowHealth chain.
        CancelInvoke("GrowHealth");
        Invoke("GrowHealth", BaseData.RECOVER_HEALTH_INTERVAL);
    }

    private void FarBasecamp() {
        // Clearing the flag ends the chain: the GrowHealth call already scheduled returns without
        // rescheduling.
        isNearBasecamp = false;
    }

    /// <summary>
    /// Each tick heals RECOVER_HEALTH_RATIO of the level's max health, caps at that max, and
    /// schedules itself again. With a max of 400 and a ratio of 0.1, health 380 gains 40 and is
    /// clamped to 400. A unit at full health just reschedules.
    /// </summary>
    public void GrowHealth() {
        if (!isNearBasecamp) {
            return;
        }
        float maxHealth, __basedHealth;
        if (__ifA) {
            __basedHealth = Util.CalLevelUp(initHealth, healthRatio, __level, TeamA._instance.buff.healthBuff);
            maxHealth = __basedHealth;
        } else {
            __basedHealth = Util.CalLevelUp(initHealth, healthRatio, __level, TeamB._instance.buff.healthBuff);
            maxHealth = __basedHealth;
        }
        maxHealth = __basedHealth;
        if (__health < maxHealth) {
            InGameHelper.PopRecoverHealthIcon(__transform.position + new Vector3(0, 10, 0));
            __health += (maxHealth*BaseData.RECOVER_HEALTH_RATIO);
            if (__health > maxHealth) {
                __health = maxHealth;
            }
            healthControl.ResetValue(__health);
        }
        Invoke("GrowHealth", BaseData.RECOVER_HEALTH_INTERVAL);
    }

    public override void HelpTeammate() {
        // Only team B units waiting in camp respond: they leave the camp and turn to direction -1.
        if (! __ifA && isInCamp) {
            StayInCamp (false, 0);
            ResetDirection (-1);
        }
    }
    /// <summary>
    /// Does nothing for this unit.
    /// </summary>
    public override void AddDownForce() { }
}

//内部细分类
public class F2_1 : BaseF2 {
	public F2_1()
	{}
	
	public override void BuildBody () {
		ResetDirection (__direction);
	}

	/// <summary>
	/// Sets firePos to x = 35 * direction (35 for 1, -35 for -1) at y -12.5. Winding order is CCW
	/// for RIGHT and CW otherwise. The current target is dropped because it may now be behind.
	/// </summary>
	public override void ResetDirection(int dir){
		__direction = dir;
		PackedSprite sprite = GetComponent<PackedSprite>();
		__transform.Find ("firePos").localPosition = new Vector3 (-35 * -__direction, -12.5f, 0);
		if (__direction == DIRECTION.RIGHT) {
			sprite.SetWindingOrder (SpriteRoot.WINDING_ORDER.CCW);
		} else {
			sprite.SetWindingOrder (SpriteRoot.WINDING_ORDER.CW);
		}
        sprite.SetPlane(SpriteRoot.SPRITE_PLANE.XY);
		__attackTarget = null;
	}
}
