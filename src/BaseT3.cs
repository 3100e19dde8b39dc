/*
 * Drives a ground gun unit of type T3 that walks along its facing, scans ahead for enemy ground
 * targets, turns its gun to fire, and trades damage, experience and healing. Awake disables the
 * component, and Init gives the unit placeholder health. One second later, OnInitEnd computes
 * team-buffed attack and health, registers the unit on the minimap and re-enables Update. Update
 * either holds still and calls Aim once per attack interval, or walks and occasionally calls
 * FindTarget. Aim fires at once or through a tween that calls Fire when it completes, and
 * subclasses supply sprite offsets through BuildBody and ResetDirection.
 */
using UnityEngine;
using System.Collections;

public abstract class BaseT3 : BaseBody
{
    private Transform gunTrans;
    private Transform firePos;
	private float lastMakeGunFireTime = 0;
	
	/// <summary>
	/// Minimum seconds between aim attempts, one fifth of the shared base interval.
	/// </summary>
	public static float ATTACK_INTERVAL = 0.2f * BaseData.ATTACK_INTERVAL;
	
    public static int initExperience = 100;
    public static float experirenceRatio = 0.1f;
    /// <summary>
    /// Base stats come from the T3 row of the army table; ratio entries are stored as whole
    /// thousandths, so 50 becomes 0.05.
    /// </summary>
    public static int initHealth = (BaseData.ARMY_DATA["T3"] as int[])[4];
    public static float healthRatio = (BaseData.ARMY_DATA["T3"] as int[])[13] * 0.001f;
    public static int initAttack = (BaseData.ARMY_DATA["T3"] as int[])[1];
    public static float attackRatio = (BaseData.ARMY_DATA["T3"] as int[])[14] * 0.001f;
	/// <summary>
	/// Awake scales these per-instance copies by the global base range and speed.
	/// </summary>
	private float _attackRange = (BaseData.ARMY_DATA["T3"] as int[])[3]; //攻击范围
	private float _currentSpeed = (BaseData.ARMY_DATA["T3"] as int[])[5]; //移动速度
	private byte _BULLET_COUNT = 1;
	
    public virtual void BuildBody()
    {
    }
    /// <summary>
    /// Places body, gun sprite and muzzle for the current facing and flips both sprites' winding
    /// order to mirror them. It then cancels any gun tween, levels the gun and drops the target so
    /// aiming starts over.
    /// </summary>
    public void ResetSpritesPosition(Vector3 bodyLocalPosition , Vector3 gunSpriteOffset , Vector3 gunLocalPosition , Vector3 firePosLocalPosition)
    {
        // Found once and reused on later calls.
        if (gunTrans == null)
        {
            gunTrans = __transform.Find("gun");
        }
        if (firePos == null)
        {
            firePos = __transform.Find("gun/firePos");
        }
        Transform body = transform.Find("body");
        body.localPosition = bodyLocalPosition;
        gunTrans.GetComponent<PackedSprite>().SetOffset(gunSpriteOffset);
        gunTrans.localPosition = gunLocalPosition;
        firePos.localPosition = firePosLocalPosition;

        if (__direction == DIRECTION.RIGHT)
        {
            body.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CCW);
            gunTrans.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CCW);
        }
        else
        {
            body.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CW);
            gunTrans.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CW);
        }
        body.GetComponent<PackedSprite>().SetPlane(SpriteRoot.SPRITE_PLANE.XY);
        gunTrans.GetComponent<PackedSprite>().SetPlane(SpriteRoot.SPRITE_PLANE.XY);
        iTween.Stop(gunTrans.gameObject);
        gunTrans.localRotation = Quaternion.Euler(Vector3.zero);
		__attackTarget = null;
    }
    private void Awake()
    {
        __transform = transform;
        _currentSpeed = _currentSpeed * BaseData.BASESPEED;
		_attackRange = _attackRange * BaseData.BASE_ATTACK_RANGE;
        __armorType = BaseData.ARMOR_TYPE_B;
        __attackType = BaseData.ATTACK_TYPE_X;
        // Disabled so Update cannot run before OnInitEnd has computed real stats.
        this.enabled = false;
    }
    public override void Init(byte level , int direction)
    {
		__ifA = (direction == DIRECTION.RIGHT);
        __level = level;
        __direction = direction;
        __ifWalking = true;
		isForceStop = false;
		// Team A faces right; team B units ignore move commands.
		ignoreMoveCommand = !__ifA;
        __exp = 0;
        this.gameObject.tag = BaseData.GROUND_TAG;
        this.gameObject.layer = __ifA ?  BaseData.LAYER_VALUE_A : BaseData.LAYER_VALUE_B;
		if(__level > 1)
			SetupLevel(15);
		// Backdating the last attack lets Aim run as soon as a target appears.
		__lastAttackTime = -ATTACK_INTERVAL;
        this.gunTrans = __transform.Find("gun");
        this.firePos = __transform.Find("gun/firePos");
        BuildBody();
        // Placeholder that OnInitEnd replaces with the level- and buff-based value.
        __health = INIT_HUGE_HEALTH;
		StartCoroutine(OnInitEnd(__direction));
    }
	private IEnumerator OnInitEnd(int direction)
	{
		yield return new WaitForSeconds(1);
		// The direction captured at Init decides the team, its enemy layer, its buffs and which
		// minimap list gets this unit.
		if (direction == DIRECTION.RIGHT)
        {
            __enermyLayer = TeamA.hitLayer;
            __attack = Util.CalLevelUp(initAttack, attackRatio, this.__level, TeamA._instance.buff.attackBuff);
            __health = Util.CalLevelUp(initHealth, healthRatio, this.__level, TeamA._instance.buff.healthBuff);
			MiniMap._instance.teamATrans2.Add(GetInstanceID(), __transform);
			So.und.playSound(Resources.Load("Sound/2_Build/T3") as AudioClip);
		}
		else
        {
            __enermyLayer = TeamB.hitLayer;
			__attack = Util.CalLevelUp(initAttack,attackRatio,this.__level,TeamB._instance.buff.attackBuff);
			__health = Util.CalLevelUp(initHealth,healthRatio,this.__level,TeamB._instance.buff.healthBuff);
			MiniMap._instance.teamBTrans2.Add(GetInstanceID(), __transform);
		}
		healthControl = InGameHelper.CreateHealthBar(__transform.position);
		healthControl.Init(__health, transform, new Vector2(0, 23));
        this.enabled = true;
	}
    private void Update()
    {
		// While it has a target, the unit stays put and Aim runs only after ATTACK_INTERVAL has
		// passed; returning here skips scanning and walking.
		if (__attackTarget)
        {
            StopWalk();
            if ((Time.time - __lastAttackTime) > ATTACK_INTERVAL)
            {
                Aim();
            }
            return;
        }

        // The target was just lost, so the gun is straightened and walking resumes.
        if ((__attackTarget == null) && (__ifWalking == false))
        {
            RecoverGun();
            StartWalk();
        }
        // Scanning runs only on the frames this limiter allows, not on every frame.
        if(Util.RandomFrameLimit())
		{
			FindTarget();
		}
        if (__ifWalking && !isStopByCamp && !isForceStop)
        {
            // __direction is +1 or -1, so the unit moves right or left along x unless camp or
            // force-stop flags hold it.
            __transform.Translate(Vector3.right * __direction * _currentSpeed * Time.deltaTime);
            AddDownForce();
        }
    }
	public void OnDestroy()
	{
		if(MiniMap._instance != null)
			MiniMap._instance.RemoveTrans2(__ifA, GetInstanceID());
		if(healthControl != null)
			healthControl.InnerDestroy();
	}
    
	/// <summary>
	/// Takes the first collider in range on the enemy layer that has the ground tag, no terrain
	/// between it and the gun, and lies ahead, meaning x difference times direction is positive. A
	/// target at exactly the same x is skipped.
	/// </summary>
	private void FindTarget()
    {
		if( __attackTarget != null)
			return;
		
        Debug.DrawRay(__transform.position, __transform.TransformDirection(Vector3.right) * __direction * _attackRange, Color.yellow);
		Collider[] cols = Physics.OverlapSphere(__transform.position, _attackRange, __enermyLayer);
		if(cols.Length > 0)
		{
			for(int i=0; i<cols.Length; i++)
			{
				if(cols[i].gameObject.tag == BaseData.GROUND_TAG)
				{
					if(!Physics.Linecast(gunTrans.position,cols[i].transform.position,BaseData.SCAN_LAYER_TERRAIN))
					{
						if ((cols[i].transform.position.x - __transform.position.x) * __direction > 0)
		        		{
							__attackTarget = cols[i].transform;
							break;
		        		}
					}
				}
			}
		}
    }
    
    private void Aim()
    {
        // The target is dropped when it is behind the gun, out of range, inactive or on this
        // unit's own layer, and Update resumes walking on the next frame.
        if ((__attackTarget.position.x - gunTrans.position.x) * __direction < 0)
        {
            __attackTarget = null;
			return;
        }
        else if (!Util.IsInAttackRange(this.gunTrans.position, this.__attackTarget.position, this._attackRange) || !__attackTarget.gameObject.active)
        {
            __attackTarget = null;
			return;
        }
        else if (__attackTarget.gameObject.layer == gameObject.layer)
        {
            __attackTarget = null;
			return;
        }
		// The terrain line-of-sight check reruns only when the target or the unit has moved since
		// the last clear check. The cached positions are updated after that check passes.
		if(!Util.IsNearPos(__attackTarget.position,__tarPrePos) || !Util.IsNearPos(__transform.position,__prePos))
		{
			if (Physics.Linecast(gunTrans.position, __attackTarget.position, BaseData.SCAN_LAYER_TERRAIN))
			{
				__attackTarget = null;
				return;
			}
			__prePos = __transform.position;
			__tarPrePos = __attackTarget.position;
		}
		Vector3 newTarget = __attackTarget.position;
        Vector3 newCurrent = gunTrans.position;
        // Dropping z keeps the angle within the 2D plane.
        newTarget.z = 0;
        newCurrent.z = 0;

        // Stamped here, so the next Aim waits ATTACK_INTERVAL from now whether Fire happens at
        // once or at the end of the tween.
        this.__lastAttackTime = Time.time;
        float ang = CalAng(newCurrent, newTarget, __direction);
        // When off-screen or for small turns, the gun snaps and fires at once. Otherwise it tweens
        // at speed 60, calling AddDownForce on each update and Fire on completion, both on this
        // object.
        if (!Util.IsVisiableInMainCamera(newCurrent) || !Util.IsNeedToRotateSmooth(gunTrans.rotation.eulerAngles.z, ang))
        {
            StopMomentum();
            AddDownForce();
            gunTrans.rotation = Quaternion.Euler(new Vector3(0, 0, ang));
            Fire();
        }
        else
        {
            iTween.RotateTo(gunTrans.gameObject, iTween.Hash("easetype", iTween.EaseType.linear, 
             														"rotation", new Vector3(0, 0, ang),"speed", 60, 
			                                                        "onupdate", "AddDownForce",
															        "onupdatetarget", this.gameObject,
            												        "oncompletetarget", this.gameObject, "oncomplete", "Fire"));
        }
    }

    /// <summary>
    /// 恢复炮台正常状态
    /// </summary>
    private void RecoverGun()
    {
        // Snaps level when off-screen or nearly level; otherwise it tweens back to zero local
        // rotation after a 0.5 s delay.
        if (!Util.IsVisiableInMainCamera(gunTrans.position) || Util.IsSmallAngle(gunTrans.localRotation.eulerAngles.z))
        {
            gunTrans.localRotation = Quaternion.Euler(Vector3.zero);
            return;
        }
        iTween.RotateTo(gunTrans.gameObject, iTween.Hash("rotation", new Vector3(0, 0, 0), "speed", 60, "delay", 0.5f, "islocal", true));
    }
    public void Fire()
    {
        // The target may have been cleared while the rotate tween ran.
        if (__attackTarget == null)
            return;
        if (Util.IsVisiableInMainCamera(gunTrans.position))
        {
            iTween.PunchPosition(this.gunTrans.gameObject, iTween.Hash("amount", gunTrans.right * -0.7f * __direction, "time", 0.4f, "islocal", true));
        }
        if (firePos != null)
        {
            int bullMax = _BULLET_COUNT;
            float forceSum = __attack;
            // Damage is applied here whatever the visuals do; with one bullet it carries the full
            // attack, so attack 120 gives one 120 hit.
            SimulateBulletHit(__attackTarget, _BULLET_COUNT, __attack / _BULLET_COUNT);
            //调用战斗子弹特效发射工具, 只对靠近视角范围的炮台做发射
            if (Util.WhereThePos(firePos.position) == 0 || Util.WhereThePos(__attackTarget.position) == 0)
            {
                BulletManager._instance.SparkMany(true, this.gameObject, firePos.position, __attackTarget.position, firePos.rotation, bullMax, forceSum / bullMax);
            }
			// Muzzle flash and fire sound play at most once per gun-fire interval per unit.
			if(Time.time - lastMakeGunFireTime > Util.GetGunFireInterval())
			{
				lastMakeGunFireTime = Time.time;
				ExplosionManager.MakeGunFire(firePos.position - Vector3.forward, firePos.rotation, new Vector2(25f, 25f), __direction);
		        So.und.PlayClipCycle("Sound/4_Fire/T3", firePos.position);
			}
			// The emitter sits 18 units behind the muzzle, along the gun's right axis opposite the
			// facing.
			ExplosionManager.MakeBulletEmitterAtPoint(firePos.position - __direction * firePos.right * 18f, 3, 3, _BULLET_COUNT, _BULLET_COUNT);
        }
        HideHealthBar(false);
	}

    /// <summary>
    /// 炮台旋转计算
    /// </summary>
    /// <param name="dir">炮台所在的阵营A或B</param>
    private float CalAng(Vector3 curPos, Vector3 tarPos, int dir)
    {
        // Targets behind give 0, a level gun. Otherwise the angle is atan of |dy/dx| in degrees,
        // signed by side and facing. For example, with dir 1, gun (0,0) and target (10,10), the
        // result is 45; with dir -1 and target (-10,10), it is -45. A zero dx with nonzero dy
        // gives 90.
        if (dir * (tarPos.x - curPos.x) < 0)
        {
            return 0.0f;
        }
        else
        {
            float a = Mathf.Abs((tarPos.y - curPos.y) / (tarPos.x - curPos.x));
            float c = (Mathf.Atan(a) * 180 / Mathf.PI);
            float ang = 0;
            switch (dir)
            {
                case 1:
                    if (tarPos.y > curPos.y)
                        ang = c;
                    else
                        ang = -c;
                    break;
                case -1:
                    if (tarPos.y > curPos.y)
                        ang = -c;
                    else
                        ang = c;
                    break;
            }
            return ang;
        }
    }

    public override void StartWalk()
    {
        __ifWalking = true;
        HideHealthBar(true);
    }
    private void StopWalk()
    {
        StopMomentum();
        __ifWalking = false;
        AddDownForce();
    }
	
    public override void BeHit(float _power, ref BeHitInfo _beHitInfo)
    {
		// A body already at zero reports no kill, so one death cannot be credited twice.
		if (__health <= 0)
        {
            _beHitInfo.isKill = false;
            return;
        }
        // Damage beyond remaining health clamps to 0: health 50 hit by 80 ends at 0 and counts as
        // a kill.
        if (__health >= _power)
        {
            __health -= _power;
        }
        else
        {
            __health = 0;
        }
        HideHealthBar(false);
        if (healthControl != null)
            healthControl.ResetValue(__health);
        
        if (__health <= 0)
        {
            _beHitInfo.isKill = true;
            // The killer's experience is this level's upgrade price times the kill ratio.
            _beHitInfo.exp = Util.GetUpgradePriceWithNameAndLevel("T3", __level) * BaseData.KILLED_EXPADD_RATIO;
            _beHitInfo.power = Util.GetArmyAttr("T3", ARMY_ATTR.PROVIDE_POWER);
            _beHitInfo.hitPos = __transform.position;
            ExplosionManager.MakeT_DieEmitterAtPoint(__transform.position, __transform.rotation);
            ExplosionManager.PlayDieTSound(__transform.position);
			Destroy(gameObject);
        }
        else
        {
            // A surviving team B unit in camp with no target asks the minimap for help at its
            // position.
            if (!__ifA)
            {
                if(__attackTarget == null && isInCamp)
                {
                    MiniMap._instance.TeammateNeedHelpAtPoint(__transform.position);
                }
            }
        }
    }
    /// <summary>
    /// 默认实现，死亡方调用
    /// </summary>
	public override void AddExp(float _expGet)
	{
		// Surplus experience carries over, and at most one level is gained per call. With a limit
		// of 200, exp 180 gaining 50 becomes 30 after upgrading.
		__exp += _expGet;
		float _upgradeExpLimit =  Util.GetUpgradePriceWithNameAndLevel("T3", __level);
		if( __exp >= _upgradeExpLimit && __level < BaseData.MAX_LEVEL_INGAME)
		{
			__exp -= _upgradeExpLimit;
            if (__ifA)
            {
                // Only team A upgrades pay gold to the player.
                int golds = Util.GetArmyAttr("T3", ARMY_ATTR.PROVIDE_POWER) * BaseData.UPGRADE_ADD_GOLD_RATIO;
                Player._instance.AddGold(golds);
                InGameHelper.PopGoldAddText(this.__transform.position, golds);
            }
            Upgrade ();
		}
	}
	private void Upgrade()
    {
		if (this.__level >= BaseData.MAX_LEVEL_INGAME)
        {
            return;
		}
		// Only attack is recomputed; current health stays, though GrowHealth's cap follows the new
		// level.
		this.__level++;
        if (__ifA)
        {
            __attack = Util.CalLevelUp(initAttack, attackRatio, this.__level, TeamA._instance.buff.attackBuff);
        }
        else
        {
            __attack = Util.CalLevelUp(initAttack, attackRatio, this.__level, TeamB._instance.buff.attackBuff);
        }

        SpriteLevelUp();
	}
	
	
	public override void Hide(bool isHide)
	{
        SpriteFadeHelper _fh = GetComponent<SpriteFadeHelper>();
        if (_fh == null)
        {
            // The fade helper is added on first use.
            _fh = gameObject.AddComponent<SpriteFadeHelper>();
        }
        _fh.FadeSprite(isHide);
		HideHealthBar(isHide);
	}
	private void NearBasecamp()
    {
        this.isNearBasecamp = true;
        // Cancelling before scheduling keeps a single GrowHealth chain running.
        this.CancelInvoke("GrowHealth");
		this.Invoke("GrowHealth", BaseData.RECOVER_HEALTH_INTERVAL);
    }
    private void FarBasecamp()
    {
        this.isNearBasecamp = false;
    }
	public void GrowHealth()
	{
		// Each call reschedules itself, whether or not it healed, until isNearBasecamp is false
		// and the chain stops.
		if(!isNearBasecamp)
			return;
		
		float _bodyHealth,_maxHealth;
		if(__ifA)
		{
			_bodyHealth = Util.CalLevelUp(initHealth,healthRatio,__level,TeamA._instance.buff.healthBuff);
			_maxHealth = _bodyHealth;
		}
		else
		{
			 _bodyHealth = Util.CalLevelUp(initHealth,healthRatio,__level,TeamB._instance.buff.healthBuff);
			 _maxHealth = _bodyHealth;
		}
		_maxHealth = _bodyHealth;
		if(__health < _maxHealth)
		{
			InGameHelper.PopRecoverHealthIcon(this.__transform.position + new Vector3(0,10,0));
			// Heals a fixed fraction of max health, clamped. For example, with ratio 0.1, max 400
			// and health 380, health reaches 420 and is capped at 400.
			__health += (_maxHealth * BaseData.RECOVER_HEALTH_RATIO);
			if(__health > _maxHealth)
			{
				__health = _maxHealth;
			}
			healthControl.ResetValue(__health);
		}
		this.Invoke("GrowHealth", BaseData.RECOVER_HEALTH_INTERVAL);
	}
	
	public override void HelpTeammate()
	{
		// Only team B units in camp respond, by leaving camp and facing left.
		if( __ifA == true )
			return;
		if(isInCamp)
		{
			StayInCamp(false,0);
			ResetDirection(-1);
		}
	}
	
	void OnCollisionEnter(Collision collision)
	{
		int opponentLayer = __ifA == true ? BaseData.LAYER_VALUE_B : BaseData.LAYER_VALUE_A;
		if( collision.gameObject.layer == opponentLayer)
		{
			BaseBody _body = collision.gameObject.GetComponent<BaseBody>();
			if(_body != null && _body.isSuicide == false)
			{
				// The opponent's health is read before it is hit, so each side takes the other's
				// pre-hit health as damage. At 300 against 200, the opponent takes 300 and this
				// unit keeps 100.
				float opponentHealth = _body.__health;
				BeHitInfo beHitInfo = new BeHitInfo();
				_body.BeHit(__health, ref beHitInfo);
				BeHit(opponentHealth, ref beHitInfo);
			}
		}
	}
}
