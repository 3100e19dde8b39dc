/*
 * Runs a one-shot suicide unit. After Init sets team, stats, minimap entry and health bar, Update
 * moves it along x and scans for an enemy ahead. ChargeTarget validates the target and commits to
 * a curved iTween dive toward where the target was at that moment, after which Update and
 * ResetDirection stop acting. The dive ends in MakeExplo, reached either when the tween completes
 * or on collision with the enemy layer. MakeExplo damages up to MAXHITCNT nearby enemies and
 * destroys the unit. Damage taken, experience, levelling and healing near base camp follow the
 * same pattern as BaseF2.
 */
using UnityEngine;

public class F3 : BaseBody {

	/// <summary>
	/// Raw table values, scaled once in Start.
	/// </summary>
	private float _attackRange = ((BaseData.ARMY_DATA["F3"] as int[]) [3]);
	private float _currentSpeed = ((BaseData.ARMY_DATA["F3"] as int[]) [5]);

	public F3()
	{}

	public static int initExperience = 200;
	public static float experirenceRatio = 0.1f;
	public static int initHealth = ((BaseData.ARMY_DATA["F3"] as int[]) [4]);
	public static float healthRatio = ((BaseData.ARMY_DATA["F3"] as int[]) [13]) * 0.001f;
	private static byte initHeight = 80;
	public static int initAttack = ((BaseData.ARMY_DATA["F3"] as int[]) [1]);
	public static float attackRatio = ((BaseData.ARMY_DATA["F3"] as int[]) [14]) * 0.001f;
	/// <summary>
	/// Radius of the enemy scan in MakeExplo.
	/// </summary>
	private static short _exploRange = 100;
	public bool _ifAction;
	/// <summary>
	/// Set when a charge starts and never cleared. From then on, Update and ResetDirection do
	/// nothing, and movement is left to the iTween path.
	/// </summary>
	public bool _ifCharge;
	/// <summary>
	/// The most bodies a single explosion can damage.
	/// </summary>
	public static int MAXHITCNT = 3;
	/// <summary>
	/// Speed passed to the charge tween.
	/// </summary>
	private static float CHARGE_SPEED = 100;

	public void BuildBody () {
		ResetDirection (__direction);
	}

	public override void ResetDirection(int dir){
		// Direction is frozen during a charge, so the launched path and tilt are not altered.
		if (_ifCharge) {
			return;
		}
		__direction = dir;
		PackedSprite sprite = GetComponent<PackedSprite>();
		if (__direction == DIRECTION.RIGHT) {
			sprite.SetWindingOrder (SpriteRoot.WINDING_ORDER.CCW);
		} else {
			sprite.SetWindingOrder (SpriteRoot.WINDING_ORDER.CW);
		}
        sprite.SetPlane(SpriteRoot.SPRITE_PLANE.XY);
		__attackTarget = null;
	}

	void Start() {
		_currentSpeed *= BaseData.BASESPEED;
		_attackRange *= BaseData.BASE_ATTACK_RANGE;
		__armorType = BaseData.ARMOR_TYPE_B;
		__attackType = BaseData.ATTACK_TYPE_Y;
	}

	/// <summary>
	/// Team setup matches BaseF2, plus isSuicide. The height is fixed at 80 with no random spread.
	/// There is no fire point: scans and line checks start from the unit's own position.
	/// </summary>
	public override void Init(byte level, int direction) {
		__ifA = direction == DIRECTION.RIGHT;
		__level = level;
		__direction = direction;
		__ifWalking = true;
        isForceStop = false;
		ignoreMoveCommand = ! __ifA;
		this.isSuicide = true;
		__exp = 0;
		Vector3 pos = __transform.position;
		pos.y = initHeight;
		__transform.position = pos;
		if (direction == DIRECTION.RIGHT) {
			__attack = Util.CalLevelUp (initAttack, attackRatio, __level, TeamA._instance.buff.attackBuff);
			__health = Util.CalLevelUp (initHealth, healthRatio, __level, TeamA._instance.buff.healthBuff);
			__enermyLayer = (ushort)BaseData.SCAN_LAYER_B;
			//设置小地图坦克位置
			MiniMap._instance.teamATrans2.Add(GetInstanceID(), __transform);
			So.und.playSound (Resources.Load ("Sound/2_Build/F3") as AudioClip);
		} else {
			__enermyLayer = (ushort)BaseData.SCAN_LAYER_A;
			__attack = Util.CalLevelUp (initAttack, attackRatio, __level, TeamB._instance.buff.attackBuff);
			__health = Util.CalLevelUp (initHealth, healthRatio, __level, TeamB._instance.buff.healthBuff);
			//设置小地图坦克位置
			MiniMap._instance.teamBTrans2.Add(GetInstanceID(), __transform);
		}
		if(__level > 1){
			SetupLevel(15);
		}
		gameObject.tag = BaseData.SKY_TAG;
		gameObject.layer = __ifA ? BaseData.LAYER_VALUE_A : BaseData.LAYER_VALUE_B;
		BuildBody ();
		healthControl = InGameHelper.CreateHealthBar (__transform.position);
		healthControl.Init (__health, base.transform, new Vector2 (0, 23));
		enabled = true;
	}

	/// <summary>
	/// With a target, ChargeTarget either launches the charge or drops the target. In the same
	/// frame, a unit with no target that isn't walking resumes walking; otherwise it scans and may
	/// take one walking step. This means a just-launched charge still moves once here before Update
	/// goes idle.
	/// </summary>
	void Update() {
		if (! _ifCharge) {
			if (__attackTarget) {
				ChargeTarget();
			}
			if (__attackTarget == null && ! __ifWalking) {
				StartWalk();
			} else {
				if (Util.RandomFrameLimit ()) {
					FindTarget ();
				}
				if (__ifWalking && !isStopByCamp && ! isForceStop) {
					__transform.Translate (Vector3.right * __direction * _currentSpeed * Time.deltaTime);
				}
			}
		}
	}

	void OnDestroy() {
		if (MiniMap._instance != null) {
			MiniMap._instance.RemoveTrans2(__ifA, GetInstanceID());
		}
		if (healthControl != null) {
			healthControl.InnerDestroy();
		}
	}

	//装载目标
	void FindTarget(){
		// Takes the first enemy in range that lies ahead, with no terrain on the line from this
		// unit's own position.
		if (__attackTarget != null) {
			return;
		}
		Debug.DrawRay (__transform.position, __transform.TransformDirection (Vector3.right) * __direction * _attackRange, Color.yellow);
		Collider[] cols = Physics.OverlapSphere (__transform.position, _attackRange, __enermyLayer);
		if (cols.Length > 0) {
			for (int i = 0; i < cols.Length; i++) {
				//0xE008射线检测【可以攻击的目标】
				if (! Physics.Linecast (__transform.position, cols [i].transform.position, BaseData.SCAN_LAYER_TERRAIN)) {
					if ((cols [i].transform.position.x - __transform.position.x) * __direction > 0) {
						__attackTarget = cols [i].transform;
						break;
					}
				}
			}
		}
	}
	//		自杀攻击
	public void ChargeTarget(){
		// 【保证作战的方向和敌人的方向一致】
		if ((__attackTarget.position.x - __transform.position.x ) * __direction < 0 || ! __attackTarget.gameObject.active){
			// A target behind the unit or inactive is dropped, and scanning resumes on later
			// frames.
			__attackTarget = null;
			return;
		} else {
			// Terrain between unit and target cancels the charge before it starts.
			if (Physics.Linecast (__transform.position, __attackTarget.position, BaseData.SCAN_LAYER_TERRAIN)){
				__attackTarget = null;
				return;
			} else {
				//0x5C3D【忽视同一阵营目标】
				BaseBody _tank = __attackTarget.GetComponent<BaseBody>();
				// A BaseBody facing the same direction counts as a teammate and is dropped.
				// Targets without a BaseBody pass this test.
				if (_tank != null && _tank.__direction == __direction){
					__attackTarget = null;
					return;
				} else {
					//已进入攻击模式
					_ifCharge = true;
					// Past this point the charge is committed: move commands and camp stops are
					// ignored.
					ignoreMoveCommand = true;
					ignoreCamp = true;
					Vector3 tarPos = __attackTarget.position;
					// The control point starts at the midpoint, moves a sixth of dx toward the
					// target, then a sixth of dy away from it. From (0,80) to a target at
					// (120,20), the midpoint (60,50) becomes (80,60), giving a path (0,80),
					// (80,60), (120,20).
					Vector3 centerPos = new Vector3((tarPos.x + __transform.position.x) / 2, (tarPos.y + __transform.position.y) / 2, tarPos.z);
					float distance;
					if(tarPos.x > __transform.position.x){
						distance = (tarPos.x - __transform.position.x) / 6;
						centerPos.x += distance;
					} else {
						distance = (__transform.position.x - tarPos.x) / 6;
						centerPos.x += -distance;
					}
					if(tarPos.y > __transform.position.y){
						distance = (tarPos.y - __transform.position.y) / 6;
						centerPos.y += -distance;
					} else {
						distance = (__transform.position.y - tarPos.y) / 6;
						centerPos.y += distance;
					}
					Vector3[] chargePath = new Vector3[] { __transform.position, centerPos, tarPos };
					// The tween follows the three points at CHARGE_SPEED with linear easing and
					// calls MakeExplo on this object when done. The target position is a snapshot,
					// so later target movement is not followed.
					iTween.MoveTo (gameObject, iTween.Hash("path", chargePath, "speed", CHARGE_SPEED, "easetype", iTween.EaseType.linear, "oncomplete", "MakeExplo", "oncompletetarget", gameObject));
                    // Separately, the body rotates to z = -45 * direction over 2 seconds.
                    iTween.RotateTo(gameObject, iTween.Hash("easetype", iTween.EaseType.linear, "time", 2, "rotation", new Vector3(0, 0, -45 * __direction)));
					HideHealthBar(false);
				}
			}
		}
	}

	void OnCollisionEnter(Collision other){
		// 1 << layer is that layer's single mask bit, so this fires only when the enemy mask
		// equals exactly that bit.
		if (__enermyLayer == 1 << other.gameObject.layer) {
			MakeExplo ();
		}
	}

	//自杀方式攻击自爆
	public void MakeExplo(){
		gameObject.layer = 0;
		this.__attackTarget = null;
		// Damages up to MAXHITCNT bodies within _exploRange on the enemy mask, in the order
		// OverlapSphere returns them rather than by distance. Colliders without a BaseBody don't
		// count toward the limit.
		Collider[] vals = Physics.OverlapSphere(__transform.position, _exploRange, __enermyLayer);
		BaseBody tank;
		BeHitInfo _beHitInfo = new BeHitInfo ();
        float power = 0;
        int hitCnt = 0;
        for (int i = 0; i < vals.Length;i++){
            if (vals[i] != null)
            {
                tank = vals[i].GetComponent<BaseBody>();
                if (tank)
                {
                    // Damage is __attack scaled by REAL_ATTACK_RATIO, indexed by the sum of this
                    // unit's attack type and the victim's armor type.
                    power = BaseData.REAL_ATTACK_RATIO [this.__attackType + tank.__armorType] * __attack;
                    tank.BeHit(power, ref _beHitInfo);
                    // GetHitInfo receives each victim's result, including any kill reward.
                    GetHitInfo(_beHitInfo);
                    // The info is reset per victim so one kill's rewards don't carry over to the
                    // next.
                    _beHitInfo.ResetInfo();
                    hitCnt++;
                    if (hitCnt >= MAXHITCNT)
                    {
                        break;
                    }
                }
            }
        }
		// The explosion is placed one unit along negative z from the unit.
		ExplosionManager.MakeExplosionAtPoint (__transform.position - Vector3.forward);
		ExplosionManager.PlayDieTSound(transform.position);
		// The sprite is hidden right away, since Unity's Destroy takes effect only at the end of
		// the frame.
		__transform.GetComponent<PackedSprite> ().Hide (true);
		ExplosionManager.MakeT_DieEmitterAtPoint(__transform.position, __transform.rotation);
		Destroy (gameObject);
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
		// A unit already at 0 health reports no kill and takes no damage. Otherwise damage is
		// clamped at 0. A kill fills the reward info and destroys the unit, while a surviving team
		// B unit in camp with no target calls for help.
		if(__health <= 0){
			_beHitInfo.isKill = false;
			return;
		}
		if (__health >= _power) {
			__health -= _power;
		} else {
			__health = 0;
		}
		HideHealthBar(false);
		healthControl.ResetValue (__health);
		if (__health <= 0) {
			_beHitInfo.isKill = true;
			_beHitInfo.exp = Util.GetUpgradePriceWithNameAndLevel("F3", __level) * BaseData.KILLED_EXPADD_RATIO;
			_beHitInfo.power = Util.GetArmyAttr("F3", ARMY_ATTR.PROVIDE_POWER);
			_beHitInfo.hitPos = __transform.position;
			//摧毁效果
			ExplosionManager.MakeT_DieEmitterAtPoint(__transform.position, __transform.rotation);
			ExplosionManager.PlayDieTSound(transform.position);
			Destroy(gameObject);
		}else{
			if(! __ifA){
				if(__attackTarget == null && isInCamp){
					MiniMap._instance.TeammateNeedHelpAtPoint(__transform.position);
				}
			}
		}
	}
	
	//获取经验值
	public override void AddExp (float _expGet){
		// Leftover exp carries over, but only one level can be gained per call. For team A, each
		// level-up also pays PROVIDE_POWER times UPGRADE_ADD_GOLD_RATIO in gold.
		__exp += _expGet;
		float expNeed = Util.GetUpgradePriceWithNameAndLevel ( "F3", __level );
		// Levelling up spends the price; the leftover stays for the next level.
		if (__exp >= expNeed && __level < BaseData.MAX_LEVEL_INGAME) {
			__exp -= expNeed;
			if (__ifA) {
				int getGold = Util.GetArmyAttr ("F3", ARMY_ATTR.PROVIDE_POWER) * BaseData.UPGRADE_ADD_GOLD_RATIO;
				Player._instance.AddGold (getGold);
				InGameHelper.PopGoldAddText (__transform.position, getGold);
			}
			Upgrade ();
		}
	}
	
	void Upgrade(){
		// Past the level cap nothing changes. Below it, only attack is recomputed for the new
		// level.
		if (__level >= BaseData.MAX_LEVEL_INGAME) {
			return;
		}
		__level++;
		if (__ifA) {
			__attack = Util.CalLevelUp (initAttack, attackRatio, __level, TeamA._instance.buff.attackBuff);
		} else {
			__attack = Util.CalLevelUp (initAttack, attackRatio, __level, TeamB._instance.buff.attackBuff);
		}
		SpriteLevelUp();
	}

	//		隐藏
	public override void Hide(bool isHide) {
		// Adds a SpriteFadeHelper on first use, then fades the sprite and health bar together.
		SpriteFadeHelper sfHelper = GetComponent<SpriteFadeHelper>();
		if (sfHelper == null) {
			sfHelper = gameObject.AddComponent<SpriteFadeHelper>();
		}
		sfHelper.FadeSprite(isHide);
		HideHealthBar(isHide);
	}

    private void NearBasecamp()
    {
        isNearBasecamp = true;
        // Cancelling first keeps repeated entries from stacking GrowHealth chains.
        CancelInvoke("GrowHealth");
        Invoke("GrowHealth", BaseData.RECOVER_HEALTH_INTERVAL);
    }

    private void FarBasecamp()
    {
        // The pending GrowHealth sees this flag and stops rescheduling.
        isNearBasecamp = false;
    }

    public void GrowHealth()
    {
        // Each tick restores RECOVER_HEALTH_RATIO of the level's max health, capped at that max,
        // and schedules the next tick while the unit stays near base camp.
        if (!isNearBasecamp)
        {
            return;
        }
        float maxHealth, __basedHealth;
        if (__ifA)
        {
            __basedHealth = Util.CalLevelUp(initHealth, healthRatio, __level, TeamA._instance.buff.healthBuff);
            maxHealth = __basedHealth;
        }
        else
        {
            __basedHealth = Util.CalLevelUp(initHealth, healthRatio, __level, TeamB._instance.buff.healthBuff);
            maxHealth = __basedHealth;
        }
        maxHealth = __basedHealth;
        if (__health < maxHealth)
        {
            InGameHelper.PopRecoverHealthIcon(__transform.position + new Vector3(0, 10, 0));
            __health += (maxHealth * BaseData.RECOVER_HEALTH_RATIO);
            if (__health > maxHealth)
            {
                __health = maxHealth;
            }
            healthControl.ResetValue(__health);
        }
        Invoke("GrowHealth", BaseData.RECOVER_HEALTH_INTERVAL);
    }

    public override void HelpTeammate() {
        // Only a team B unit waiting in camp leaves it and turns to direction -1. If a charge is
        // already running, ResetDirection ignores the turn.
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
