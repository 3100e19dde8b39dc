/*
 * Drives one soldier unit: it walks in its facing direction, scans for enemy ground units ahead
 * within its attack range, and fires at a fixed interval while a target is held. Init sets flags
 * and disables the component, and OnInitEnd waits one second before computing attack and health
 * from the owning team's buffs, creating the health bar and enabling Update again. Update either
 * calls Shoot while a target is held, or scans on frames where Util.RandomFrameLimit returns true
 * and then moves. Camp, force-stop and basecamp callbacks set flags that Update and the animation
 * methods read, and BeHit, AddExp and GrowHealth keep health and level within their limits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EasyMotion2D;

public class E1 : BaseBody
{
    /// <summary>
    /// Update compares Time.time minus __lastAttackTime against this quarter of the shared base
    /// interval.
    /// </summary>
    public static float ATTACK_INTERVAL = 0.25f*BaseData.ATTACK_INTERVAL;
    public static int initExperience=50;
    public static float experirenceRatio = 0.1f;
    /// <summary>
    /// These stats come from the E1 row of BaseData.ARMY_DATA by fixed index; the ratios are stored
    /// in thousandths, so a stored 50 becomes 0.05.
    /// </summary>
    public static int initHealth=((int[])BaseData.ARMY_DATA["E1"])[4];
    public static float healthRatio=((int[])BaseData.ARMY_DATA["E1"])[13]*0.001f;
    public static int initAttack=((int[])BaseData.ARMY_DATA["E1"])[1];
    public static float attackRatio=((int[])BaseData.ARMY_DATA["E1"])[14]*0.001f;
    public static float initSpeed=((int[])BaseData.ARMY_DATA["E1"])[5];
    public static float initAttackRange=((int[])BaseData.ARMY_DATA["E1"])[3];

    float _currentSpeed;
    float _attackRange;
    byte _shootState = 0; // 0:未设置 1:1号站立射击 2:2号蹲下射击
    /// <summary>
    /// Y position after the last move; Update compares against it to detect that the unit is going
    /// downhill.
    /// </summary>
    float preY;
    /// <summary>
    /// Gates the muzzle flash in Shoot; set by AimOK and cleared on turning, walking, camp changes
    /// and force-stop.
    /// </summary>
    bool isAimOK = false;
    float lastMakeGunFireTime;

    EasyMotion2D.SpriteRenderer _spriteRenderer;
    EasyMotion2D.SpriteAnimation _spriteAnimation;
	EasyMotion2D.SpriteTransform _firePosTrans;
	EasyMotion2D.SpriteTransform armTransform;

    PackedSprite _fireSprite;
	
	void Awake()
	{
		__transform = transform;
        _spriteRenderer = GetComponent<EasyMotion2D.SpriteRenderer>();
        _spriteAnimation = GetComponent<EasyMotion2D.SpriteAnimation>();
	}
	
	void Start()
	{
        _currentSpeed = initSpeed * BaseData.BASESPEED;
		_attackRange = initAttackRange * BaseData.BASE_ATTACK_RANGE;
        // Integer Random.Range excludes its upper bound, so a computed range of 200 ends up
        // between 180 and 239.
        _attackRange += Random.Range(-20,40);
        __armorType = BaseData.ARMOR_TYPE_A;
        __attackType = BaseData.ATTACK_TYPE_X;
        
        // Both aim clips are frozen so PlayShootAnim can pose them by normalizedTime; the idle
        // clip loops until DoStandAnim is invoked again.
        _spriteAnimation["E1_stand_aim"].wrapMode = WrapMode.Loop;
        _spriteAnimation["E1_stand_aim"].speed = 0;
        _spriteAnimation["E1_sit_aim"].wrapMode = WrapMode.Loop;
        _spriteAnimation["E1_sit_aim"].speed = 0;
        _spriteAnimation["E1_xianzhi_1"].wrapMode = WrapMode.Loop;

        _spriteAnimation.Play("E1_run");
	}
	
	/// <summary>
	/// Directions other than RIGHT and -1 leave the scale unchanged. Clearing the target and aim
	/// forces a fresh scan toward the new side.
	/// </summary>
	public override void ResetDirection(int dir)
	{		
		__direction = dir;
		if (__direction == DIRECTION.RIGHT)
		{
			__transform.localScale = Vector3.one;		
		}
		else if (__direction == -1)
		{
			__transform.localScale = new Vector3(-1, 1, 1);
		}
		if(healthControl != null)
		{
			healthControl.transform.localScale = new Vector3(__direction, 1, 1);
		}
        isAimOK = false;
		__attackTarget = null;
	}

	/// <summary>
	/// The unit starts with INIT_HUGE_HEALTH and a disabled component, so it neither scans nor
	/// moves during the one-second delay in OnInitEnd. Team B units ignore move commands.
	/// </summary>
	public override void Init(byte level,int direction)
	{
		__ifA = direction == DIRECTION.RIGHT;
		__level = level;
		__direction = direction;
		__ifWalking = true;
        ignoreMoveCommand = !__ifA;
        ignoreCamp = false;
        isStopByCamp = false;
        isInCamp = false;
        isNearBasecamp = false;
        isInBastion = false;
        isForceStop = false;
        isInControl = false;
        isControled = false;

        isAimOK = false;
		__health = INIT_HUGE_HEALTH;
		__exp = 0f;
		gameObject.tag = BaseData.GROUND_TAG;
        gameObject.layer = __ifA ? BaseData.LAYER_VALUE_A : BaseData.LAYER_VALUE_B;
		ResetDirection(__direction);
		if(__level > 1)
		{
			SetupLevel(15);
		}
        enabled=false;
		StartCoroutine(OnInitEnd(__direction));
	}
	/// <summary>
	/// Facing RIGHT means team A: the enemy layer comes from the other team, and attack and health
	/// from this team's buffs.
	/// </summary>
	IEnumerator OnInitEnd(int direction)
	{ 
		yield return new WaitForSeconds(1);	
		if(direction == DIRECTION.RIGHT)
		{
			__enermyLayer = TeamB._instance.teamLayerVal;
			__attack = Util.CalLevelUp(initAttack, attackRatio, __level, TeamA._instance.buff.attackBuff);
			__health = Util.CalLevelUp(initHealth, healthRatio, __level, TeamA._instance.buff.healthBuff);
            So.und.PlayBuildClip("Sound/2_Build/E1", __transform.position);
		}
		else
		{
			__enermyLayer = TeamA._instance.teamLayerVal;
			__attack = Util.CalLevelUp(initAttack, attackRatio, __level, TeamB._instance.buff.attackBuff);
			__health = Util.CalLevelUp(initHealth, healthRatio, __level, TeamB._instance.buff.healthBuff);
		}
        AddToMiniMapTrans();
		// Setting the last attack time to minus the interval lets the first shot happen as soon as
		// Time.time is above zero.
		__lastAttackTime = -ATTACK_INTERVAL;
		healthControl = InGameHelper.CreateHealthBar(__transform.position);
        healthControl.Init(__health, base.transform, new Vector2(0,23));
		healthControl.transform.localScale = new Vector3(__direction, 1, 1);
        enabled = true;
	}
	
	void Update()
	{
        // While a target is held but the interval has not elapsed, control falls through to the
        // movement block, which does nothing because Shoot already cleared __ifWalking.
        if (__attackTarget)
		{
			//攻击逻辑
			if(Time.time - __lastAttackTime > ATTACK_INTERVAL)
			{
				__ifWalking = false;
				Shoot();
				return;
			}
		}
		else
		{
            if (Util.RandomFrameLimit())
            {//扩大一定帧数检测一次，平衡消耗
                //this.__attackTarget只负责士兵搜索塔扫描范围内目标
                Debug.DrawRay(__transform.position, __transform.TransformDirection(Vector3.right) * __direction * _attackRange, Color.yellow);

                // The first collider that is on the ground tag, has no terrain in between and lies
                // ahead wins, so among several candidates the order of the OverlapSphere results
                // decides.
                Collider[] cols = Physics.OverlapSphere(__transform.position, _attackRange, __enermyLayer);
                if (cols.Length > 0)
                {
                    for (int i = 0; i < cols.Length; i++)
                    {
                        if (cols[i].gameObject.tag == BaseData.GROUND_TAG && !Physics.Linecast(__transform.position, cols[i].transform.position, BaseData.SCAN_LAYER_TERRAIN))
                        {
                            // Ahead means the x offset has the facing sign; facing -1 with the
                            // target at x 100 and self at 150 gives (-50)(-1) = 50, so it counts.
                            if ((cols[i].transform.position.x - __transform.position.x) * __direction > 0)
                            {
                                __attackTarget = cols[i].transform;
                                break;
                            }
                        }
                    }
                }
                //如果查找不到攻击单位则行走
                if (!__ifWalking && __attackTarget == null)
                {
                    StartWalk();
                }
            }
		}
		
		if (__ifWalking && (!isStopByCamp && !isForceStop))
		{
            AddDownForce();
            // Descending since the last frame scales the speed by BaseData.DOWN_RA.
            if (preY > __transform.position.y)
            {
                __transform.Translate(Vector3.right * __direction * _currentSpeed * BaseData.DOWN_RA * Time.deltaTime);
            }
            else
            {
                __transform.Translate(Vector3.right * __direction * _currentSpeed * Time.deltaTime);
            }
			preY = __transform.position.y;
		}
	}
	
	/// <summary>
	/// Checks run in this order: target gone or out of range or behind, target switched to this
	/// unit's layer, then line of sight, which is checked only when the shooter or target has moved
	/// since the last pose.
	/// </summary>
	void Shoot()
	{
        //下面检测终止攻击
        if (__attackTarget.gameObject.active == false || !Util.IsInAttackRange(__transform.position, __attackTarget.position, _attackRange)
            || (__attackTarget.transform.position.x - __transform.position.x) * __direction < 0)
		{
			//目标远离攻击范围
			__attackTarget = null;
			StartWalk();
			return;
		}
        //每次射击阶段检测
		if (__attackTarget.gameObject.layer == base.gameObject.layer
            || (__attackTarget.transform.position.x - __transform.position.x) * __direction < 0)
		{
			//射击中目标变成己方目标
			__attackTarget = null;
			StartWalk();
			return;
		}
		
		//检查姿势动画
		if (!(Util.IsNearPos(__attackTarget.position,__tarPrePos)&&Util.IsNearPos(__transform.position,__prePos)))
		{
            // Terrain between shooter and target ends the attack, just as when the target leaves
            // the range.
            if (Physics.Linecast(__transform.position, __attackTarget.position, BaseData.SCAN_LAYER_TERRAIN))
			{
				__attackTarget = null;
				StartWalk();
				return;
			}
			__prePos = __transform.position;
			__tarPrePos= __attackTarget.position;
			
			PlayShootAnim();			
		}
		
		//这么设计是为了，给动画留出调整时间，语义设计坐标系向右正方向为正，与书写坐标系相反
		_firePosTrans = _spriteRenderer.GetSpriteTransform("/root/shenti/qiang/firePos");	
        // Returning here skips damage and leaves __lastAttackTime unchanged, so the next frame
        // tries again.
        if (_firePosTrans == null)
        {
            //用于无正在播放的逻辑判断
            PlayShootAnim();
            return;
        }
		
		// The fire point's sprite position is halved and then moved into world space; its rotation
		// is mirrored by the facing sign.
		Vector3 firePos = base.transform.TransformPoint(_firePosTrans.position * 0.5f);
		Quaternion rotation = Quaternion.Euler(0, 0, _firePosTrans.rotation * __direction);
		
		//生成枪吃火焰动作
		if (Time.time - lastMakeGunFireTime > Util.GetGunFireInterval())
		{
			lastMakeGunFireTime = Time.time;	
            if (isAimOK)
            {
                ExplosionManager.MakeGunFire(firePos - Vector3.forward, rotation, new Vector2(15f, 15f), __direction);
            }
            So.und.PlayClipCycle("Sound/4_Fire/E1", firePos);
		}
        // SparkMany runs only when Util.WhereThePos returns 0 for either point, while
        // SimulateBulletHit is called on every shot with 2 and half the attack.
        if (Util.WhereThePos(firePos)==0||Util.WhereThePos(__attackTarget.position)==0)
        {
            BulletManager._instance.SparkMany(false, this.gameObject, firePos, __attackTarget.position, Quaternion.identity, 2,__attack/2);
        }
        SimulateBulletHit(__attackTarget, 2, __attack / 2);
        __lastAttackTime = Time.time;
		// The emitter is placed 10 units behind the fire point, opposite the facing side.
		ExplosionManager.MakeBulletEmitterAtPoint(firePos + __transform.right *__direction * -10, 3, 3, 1, 3);
        // The health bar is shown while firing; StartWalk hides it again.
        HideHealthBar(false);
	}
	
	void PlayShootAnim()
	{
		// The posture is rolled only once per unit, since nothing shown resets _shootState to 0;
		// being in camp always forces the crouch.
		if (_shootState == 0 || isInCamp)
		{
            if (isInCamp)
            {
                _shootState = 2;
            }
            else
            {
                int roll = Random.Range(0, 100);
                // Rolls 0 to 29 of 0 to 99 give the crouch, so 30 percent crouch and 70 percent
                // stand.
                _shootState = roll < 30 ? (byte)2 : (byte)1;
            }	
		}
		
		if (_shootState == 1)
		{
			//播放标准瞄准动画
			if (!_spriteAnimation.IsPlaying("E1_stand_aim"))
			{
				// The clip starts only if it is not already playing, so a pose set earlier is not
				// restarted by StopAll.
				_spriteAnimation.Play("E1_stand_aim", PlayMode.StopAll);
			}
		}
		else
		{
			//播放蹲下瞄准动画
			if (!_spriteAnimation.IsPlaying("E1_sit_aim"))
			{
				_spriteAnimation.Play("E1_sit_aim", PlayMode.StopAll);
			}
		}
		
		// The arm and target are flattened to z = 0 below so the angle is measured in the sprite
		// plane.
		armTransform = _spriteRenderer.GetSpriteTransform(6);	//手03
		Vector3 positionOfArm = base.transform.TransformPoint(armTransform.position * 0.5f);
		Vector3 positionOfAttackTarget = __attackTarget.position;
		positionOfArm.z = 0;
		positionOfAttackTarget.z = 0;
		Debug.DrawLine(positionOfArm, positionOfAttackTarget, Color.red);
		
		Vector3 armToTarget = positionOfAttackTarget - positionOfArm;
		// angle is the 0..180 degree angle between the arm-to-target line and the facing direction.
		// aimOffset scales it to -1..1 over 0..90 degrees, signed by whether the target is above or
		// below the arm.
		float angle = Vector3.Angle(armToTarget, Mathf.Sign(base.transform.localScale.x) * Vector3.right);
		float levelAimTime = 0.4918033f;
		float aimOffset = angle * Mathf.Sign(positionOfAttackTarget.y - positionOfArm.y) / 90;
		if (_shootState == 1)
		{
			// normalizedTime = levelAimTime * (1 + aimOffset). A level shot uses levelAimTime, a
			// shot 90 degrees up uses 2 * levelAimTime and one 90 degrees down uses 0. The aim
			// clip's speed is 0, so this picks one frame.
			_spriteAnimation["E1_stand_aim"].normalizedTime = levelAimTime + aimOffset * levelAimTime;
		}
		else
		{
			_spriteAnimation["E1_sit_aim"].normalizedTime = levelAimTime + aimOffset * levelAimTime;
		}
		
		if (!isAimOK)
		{
			// The delay is aimOffset * levelAimTime seconds, so a steeper aim waits longer before
			// muzzle flashes appear; the target is checked again when it fires.
			Invoke("AimOK", aimOffset * levelAimTime);
		}	
	}
	
	/// <summary>
	/// Runs after the Invoke delay and sets the flag only if the target is still held.
	/// </summary>
	void AimOK()
	{
		if (__attackTarget != null)
		{
			isAimOK = true;
		}	
	}
	
	public void OnDestroy()
	{
        // Cancels every pending Invoke, including idle, health regrowth, aim and camp stop, since
        // SelfDestroy hands the object to a pool instead of destroying it.
        CancelInvoke();        
        //删除小地图改变状态
        if (MiniMap._instance != null)
        {
            MiniMap._instance.RemoveTrans1(__ifA, this.GetInstanceID());
        }
        if (healthControl != null)
        {
            healthControl.InnerDestroy();
        }
        Transform levelPic= this.transform.Find("Level");
        if (levelPic != null)
        {
            ObjectPoolManager.destroyPooled(levelPic.gameObject);
        }
	}
		
	public void StartRun()
	{
		// __ifWalking becomes true even when stopped, so Update resumes moving as soon as the camp
		// or force stop is cleared.
		if (!isStopByCamp && !isForceStop)
		{
			_spriteAnimation.Play("E1_run", PlayMode.StopSameLayer);
		}
        else
        {
            DoStandAnim();
        }
		__ifWalking = true;	
	}
	
	public override void StartWalk()
	{
        isAimOK = false;
		StartRun();
        HideHealthBar(true);
	}
	
	//站立动作中开启瞄准检测，瞄准不行得回来
	public void DoStandAnim()
	{
		// The stand clip plays only while stopped or not walking, and the idle clip is scheduled
		// 15 to 19 seconds later.
		if (isStopByCamp || isForceStop || !__ifWalking)
		{
			_spriteAnimation.Play("E1_stand", PlayMode.StopSameLayer);			
			int time = Random.Range(15, 20);			
			Invoke("DoIdleAnim", time);
		}	
	}
	
	void DoIdleAnim()
	{
		// Cancelling first drops any duplicate pending call, so only one stand and idle cycle runs
		// at a time.
		CancelInvoke("DoIdleAnim");
		if (_spriteAnimation.IsPlaying("E1_stand"))
		{
			// The idle clip plays only if the unit is still standing; three seconds later
			// DoStandAnim restarts the cycle.
			_spriteAnimation.Play("E1_xianzhi_1", PlayMode.StopSameLayer);
			Invoke("DoStandAnim", 3);
		}
	}
	
	/// <summary>
	/// Called by an animation event; the stand and idle cycle restarts only when there is no
	/// target.
	/// </summary>
	public void IdleAnimOver(SpriteAnimationEvent evt)
	{
		if (__attackTarget == null)
		{
			//开启瞄准检测
			DoStandAnim();			
		}	
	}
	
	public void DoCheerAnim()
	{
		// Sets the flag directly instead of calling ForceStop, so it also works in camp and skips
		// the stand and idle cycle.
		isForceStop = true;
		_spriteAnimation.Play("E1_xianzhi_2", PlayMode.StopSameLayer);	
	}
	
	public override void BeHit(float _power,ref BeHitInfo _beHitInfo)
	{
        // A unit already at zero reports no kill, so a second hit cannot give credit for the same
        // death.
        if (__health <= 0)
        {//重复判断
            _beHitInfo.isKill = false;
            return;
        }

        if (__health>=_power)
        {
			__health -= _power;
		}
		else
        {
			__health = 0f;
		}
		
		HideHealthBar(false);
		
        if (healthControl != null)
		{		
			 healthControl.ResetValue(__health);
		}

        if (__health <= 0f)
        {
            _beHitInfo.isKill = true;
            // The experience reward is the upgrade price of the current level times the kill
            // ratio.
            _beHitInfo.exp =Util.GetUpgradePriceWithNameAndLevel("E1",__level)* BaseData.KILLED_EXPADD_RATIO;
            _beHitInfo.power = Util.GetArmyAttr("E1", ARMY_ATTR.PROVIDE_POWER);
            _beHitInfo.hitPos = __transform.position;
            ExplosionManager.MakeE_DieEmitterAtPoint(__transform.position, __transform.rotation);
            ExplosionManager.PlayDieESound(__transform.position);
			SelfDestroy();
        }
        else
		{
			// A team B unit hit in camp with no target asks the minimap for help at its position.
			if (!__ifA && __attackTarget == null && isInCamp)
			{
				MiniMap._instance.TeammateNeedHelpAtPoint(__transform.position);
			}
		}	
	}

    /// <summary>
    /// At most one level is gained per call and the surplus carries over: needing 100 with 80 held,
    /// gaining 50 gives 130, so the level goes up and 30 remains. At max level, experience keeps
    /// accumulating.
    /// </summary>
    public override void AddExp(float _expGet)
    {
        __exp += _expGet;
        float needExp = Util.GetUpgradePriceWithNameAndLevel("E1", __level);
        if (__exp >= needExp && __level < BaseData.MAX_LEVEL_INGAME)
        {
            __exp -= needExp;
            if (__ifA)
            {
                int add = Util.GetArmyAttr("E1", ARMY_ATTR.PROVIDE_POWER)*BaseData.UPGRADE_ADD_GOLD_RATIO;
                Debug.Log("Add Gold : " + add.ToString());
                Player._instance.AddGold(add);
                InGameHelper.PopGoldAddText(__transform.position, add);
            }
            Upgrade();
        }         
    }
	
	/// <summary>
	/// Only attack is recomputed; current health stays, though GrowHealth's cap follows the new
	/// level.
	/// </summary>
	void Upgrade()
	{
        if (__level >= BaseData.MAX_LEVEL_INGAME)
        {
            return;
        }
		__level++;
        if (__ifA)
        {
            __attack = Util.CalLevelUp(initAttack, attackRatio, __level, TeamA._instance.buff.attackBuff);
        }
        else
        {
            __attack = Util.CalLevelUp(initAttack, attackRatio, __level, TeamB._instance.buff.attackBuff);
        }
        SpriteLevelUp();
	}
	
	public override void Hide(bool isHide)
	{
		// The fade helper is added on first use; showing the unit again does not show the health
		// bar.
		E2dSpriteFadeHelper helper = base.GetComponent<E2dSpriteFadeHelper>();
        if (helper == null)
        {
            helper = base.gameObject.AddComponent<E2dSpriteFadeHelper>();
        }

        helper.FadeSprite(isHide);
        if (isHide)
        {
            HideHealthBar(isHide);
        }
	}
	
	/// <summary>
	/// Entering camp stops the walk only after delayStopWalk, through StopWalkByCamp; leaving
	/// resumes the run clip if still walking and not force-stopped.
	/// </summary>
	public override void StayInCamp(bool _isInCamp, float delayStopWalk)
	{
		isInCamp = _isInCamp;
        isAimOK = false;
		if (_isInCamp)
		{
			Invoke("StopWalkByCamp", delayStopWalk);
		}
		else
		{
			isStopByCamp = false;	
		}	
		if (!_isInCamp && __ifWalking && !isForceStop)
		{
			_spriteAnimation.Play("E1_run", PlayMode.StopSameLayer);
            HideHealthBar(true);
		}
	}
	
	public override void ForceStop(bool _stop)
	{
		// Repeated values and any call while in camp are ignored.
		if (isForceStop == _stop || isInCamp)
		{
			return;	
		}
        isAimOK = false;
		isForceStop = _stop;
		if (isForceStop)
		{
			DoStandAnim();
		}
		else
		{
            if (__ifWalking)
            {
                _spriteAnimation.Play("E1_run", PlayMode.StopSameLayer);
                HideHealthBar(true);
            }
        }
	}
	
	public override void StopWalkByCamp()
	{
		// The delayed call does nothing if the unit left camp before it ran; otherwise it holds
		// the crouch pose at the middle of the clip.
		if (!isInCamp)
		{
			return;
		}
		isStopByCamp = true;
        isAimOK = false;
        _spriteAnimation.Play("E1_sit_aim", PlayMode.StopSameLayer);
        _spriteAnimation["E1_sit_aim"].normalizedTime = 0.5f;
	}
	
	void NearBasecamp()
	{
		isNearBasecamp = true;
		// Cancelling before scheduling keeps a single GrowHealth chain even if this is called
		// repeatedly.
		CancelInvoke("GrowHealth");
		Invoke("GrowHealth", BaseData.RECOVER_HEALTH_INTERVAL);
	}
	
	void FarBasecamp()
	{
		isNearBasecamp = false;
	}
	
	/// <summary>
	/// Reschedules itself every interval while near the basecamp; once far, it returns before
	/// rescheduling, so the chain ends. Each tick adds RECOVER_HEALTH_RATIO of the maximum,
	/// recomputed from level and team buff, and clamps at that maximum.
	/// </summary>
	public void GrowHealth()
	{
		if (!isNearBasecamp)
		{
			return;
		}
		
		float realHealth = 0;
        float oriHealth = 0;
        if (__ifA)
        {
            oriHealth = Util.CalLevelUp(initHealth, healthRatio, __level, TeamA._instance.buff.healthBuff);
            realHealth = oriHealth;
        }
        else
        {
            oriHealth = Util.CalLevelUp(initHealth, healthRatio, __level, TeamB._instance.buff.healthBuff);
            realHealth = oriHealth;
        }
		if (__health < realHealth)
        {          
            InGameHelper.PopRecoverHealthIcon(__transform.position + new Vector3(0, 10, 0));
            __health += oriHealth * BaseData.RECOVER_HEALTH_RATIO;
			if (__health > realHealth)
			{
				__health = realHealth;
			}
			if (healthControl != null)
			{
				healthControl.ResetValue(__health);
			}
		}		
		Invoke("GrowHealth", BaseData.RECOVER_HEALTH_INTERVAL);
	}
	
	//E援助自己用
	public override void HelpTeammate()
	{
		// A team B unit in camp leaves it at once and turns to face -1, which also clears its
		// target.
		if (!__ifA && isInCamp)
        {
            StayInCamp(false,0);
			ResetDirection(-1);
		}
	}
	
	public void OnCollisionEnter(Collision collision)
	{
        // Only contact with the opposing team's layer counts.
        int layerValue = __ifA ? BaseData.LAYER_VALUE_B : BaseData.LAYER_VALUE_A;

        //碰撞人员小于碰撞塔的血量
        if (collision.gameObject.layer == layerValue)
        {
            BaseBody otherG = collision.gameObject.GetComponent<BaseBody>();
            if (otherG != null)
            {
                // Touching any non-suicide enemy body destroys this unit with an explosion;
                // nothing here damages the other body.
                if (!otherG.isSuicide)
                {//排除自杀兵对撞       
                    ExplosionManager.MakeExplosionAtPoint(__transform.position);
                    ExplosionManager.MakeE_DieEmitterAtPoint(__transform.position, __transform.rotation);
                    ExplosionManager.PlayDieESound(__transform.position);
                    SelfDestroy();                    
                }
            }
        }
	}
	
	public override void SelfDestroy()
	{
		// Runs the cleanup by hand, then gives the object to ObjectPoolManager.destroyPooled.
		OnDestroy();
		ObjectPoolManager.destroyPooled(gameObject);	
	}
}
