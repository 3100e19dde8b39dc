/*
 * Runs a ground unit that walks toward the enemy side, looks in a sphere around itself for enemies
 * ahead with no terrain in between, and fires at the first one it finds once the attack interval
 * has passed. Init resets the unit's state and disables the component. The OnInitEnd coroutine
 * enables it again a second later, after it has computed attack and health from the level and the
 * team buffs, so Update only runs once those are set. Shoot either applies a simulated hit
 * directly when both ends are in the same nonzero area from Util.WhereThePos, or spawns a pooled
 * missile from the firePos sprite transform. PlayShootAnim aims by moving a paused aim animation
 * to a chosen frame, and health regrowth, camp stops and idle loops run on Invoke timers that
 * OnDestroy cancels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EasyMotion2D;

/// <summary>
/// J2号机神--尖端设计,高速火炮,在所有攻击型单位中具备最强的攻击力# 
/// </summary>
public class J2 : BaseBody
{
	/// <summary>
	/// Shared by every instance and set to half the base interval; Update compares it against
	/// Time.time minus __lastAttackTime.
	/// </summary>
	public static float ATTACK_INTERVAL = 0.5f * BaseData.ATTACK_INTERVAL;
	public static int initExperience = 100;				// 初始经验值
	public static float experirenceRatio = 0.1f;		// 每级额外所需经验值
	/// <summary>
	/// The stats are read once, when the class loads, from fixed positions in the int array that
	/// BaseData.ARMY_DATA holds under "J2". The ratio fields divide the stored value by 1000, so a
	/// stored 50 gives 0.05.
	/// </summary>
	public static int initHealth = ((int[])BaseData.ARMY_DATA["J2"])[4];
	public static float healthRatio = ((int[])BaseData.ARMY_DATA["J2"])[13] * 0.001f;
	public static int initAttack = ((int[])BaseData.ARMY_DATA["J2"])[1];
	public static float attackRatio = ((int[])BaseData.ARMY_DATA["J2"])[14] * 0.001f;
	public static float initSpeed = ((int[])BaseData.ARMY_DATA["J2"])[5];
	public static float initAttackRange = ((int[])BaseData.ARMY_DATA["J2"])[3];

    /// <summary>
    /// This and _currentSpeed are scaled in Start by the BaseData base constants, so they hold
    /// their real values only after Start has run.
    /// </summary>
    private float _attackRange;
    private float _currentSpeed;
	private byte _shootState = 0;	// 0-初始状态,站着 1-站着 2-坐着
	/// <summary>
	/// Y position after the last movement step in Update.
	/// </summary>
	private float preY;
	private bool isAimOK;   // 瞄准完成

	/// <summary>
	/// Static, so the first shot of any J2 loads the missile prefab from Resources, and every later
	/// shot reuses it.
	/// </summary>
	private static GameObject missleObj;
	private SpriteRenderer _spriteRenderer;
	private SpriteAnimation _spriteAnimation;
	/// <summary>
	/// Looked up again on every missile shot, not cached in Awake.
	/// </summary>
	private SpriteTransform _firePosTrans;

    /// <summary>
    /// Caching the transform here lets ResetDirection, which Init calls, use __transform.
    /// </summary>
    void Awake()
    {
        __transform = transform;

        _spriteRenderer = GetComponent<SpriteRenderer>();
		_spriteAnimation = GetComponent<SpriteAnimation>();
	}

    void Start()
    {
		// Both aim clips are frozen at speed 0 and clamped, so PlayShootAnim can pick a pose by
		// setting normalizedTime instead of letting the clips play.
		_spriteAnimation["J2_stand_aim"].wrapMode = WrapMode.ClampForever;
		_spriteAnimation["J2_stand_aim"].speed = 0.0f;
		
		_spriteAnimation["J2_sit_aim"].wrapMode = WrapMode.ClampForever;
		_spriteAnimation["J2_sit_aim"].speed = 0.0f;

		// The idle clip holds its last frame until DoIdleAnim returns to standing 3 seconds later.
		_spriteAnimation["J2_xianzhi_1"].wrapMode = WrapMode.ClampForever;

        _currentSpeed = initSpeed * BaseData.BASESPEED;
        _attackRange = initAttackRange * BaseData.BASE_ATTACK_RANGE;

        __armorType = BaseData.ARMOR_TYPE_B;
        __attackType = BaseData.ATTACK_TYPE_Y;
		
        _spriteAnimation.Play("J2_run");
	}

    /// <summary>
    /// A direction of RIGHT marks side A, which takes move commands; the other side ignores them.
    /// </summary>
    public override void Init(byte level, int direction)
    {
		__ifA = direction == DIRECTION.RIGHT ? true : false;
		__level = level;
        __direction = direction;

	    __ifWalking = true;
		ignoreMoveCommand = __ifA ? false : true;
		ignoreCamp = true;
		isStopByCamp = false;
		isInCamp = false;
        isNearBasecamp = false;
        isInBastion = false;
        isForceStop = false;
        isInControl = false;
        isControled = false;
        isAimOK = false;

        // Health stays at INIT_HUGE_HEALTH until OnInitEnd replaces it a second later.
        __health = INIT_HUGE_HEALTH;
        __exp = 0;

		gameObject.tag = BaseData.GROUND_TAG;
        gameObject.layer = __ifA ? BaseData.LAYER_VALUE_A : BaseData.LAYER_VALUE_B;
		
		ResetDirection(__direction);
		if (__level > 1)
		{
			SetupLevel(15);
		}
		// While the component is disabled Update does not run; OnInitEnd enables it again.
		enabled = false;
		StartCoroutine(OnInitEnd(__direction));
	}

	IEnumerator OnInitEnd(int direction)
	{
		yield return new WaitForSeconds(1.0f);
	
        __attack = initAttack + attackRatio * initAttack * (__level + 1) * 0.5f;
        __health = initHealth + healthRatio * initHealth * (__level + 1) * 0.5f;

		// Side A targets TeamB's layer mask and uses TeamA's buffs, and side B does the reverse.
		if (direction == DIRECTION.RIGHT)
        {
			__enermyLayer = TeamB._instance.teamLayerVal;
            __attack = Util.CalLevelUp(initAttack, attackRatio, __level, TeamA._instance.buff.attackBuff);
			__health = Util.CalLevelUp(initHealth, healthRatio, __level, TeamA._instance.buff.healthBuff);
		}
		else	// red team
        {
            __attack = Util.CalLevelUp(initAttack, attackRatio, __level, TeamB._instance.buff.attackBuff);
			__health = Util.CalLevelUp(initHealth, healthRatio, __level, TeamB._instance.buff.healthBuff);
            __enermyLayer = TeamA._instance.teamLayerVal;
		}
		
		AddToMiniMapTrans ();

        // The health bar is created only here, so healthControl stays null until then;
        // ResetDirection, BeHit and GrowHealth all check for null.
        healthControl = InGameHelper.CreateHealthBar(__transform.position);
        healthControl.Init(__health, this.transform, new Vector2(0, 23f));
        // The bar's X scale is set to -__direction, and ResetDirection keeps it in step whenever
        // the facing changes.
        healthControl.transform.localScale = new Vector3(-__direction, 1, 1);

        enabled = true;
	}
	
	/// <summary>
	/// Flips the sprite through its X scale (-1 for RIGHT, 1 otherwise) and drops the target and
	/// the aim, so the next scan picks a target in the new facing.
	/// </summary>
	public override void ResetDirection(int dir)
	{
		__direction = dir;
		if (__direction == DIRECTION.RIGHT)
		{
			__transform.localScale = new Vector3(-1f, 1f, 1f);
		} 
		else
		{
			__transform.localScale = Vector3.one;
		}
		
		if (healthControl != null)
			healthControl.transform.localScale = new Vector3(-__direction, 1, 1);

		__attackTarget = null;
		isAimOK = false;
	}

	// Update is called once per frame
	void Update ()
    {
		// Set when a target is ahead but the interval has not yet passed; it skips the scan for
		// this frame, while movement still depends on __ifWalking.
		bool waitingToShoot = false;

		if (__attackTarget)
        {
            // This sign test keeps only targets ahead: with __direction 1, a target at x 120 seen
            // from x 100 gives 20 > 0, and a target behind gives a negative value and is dropped.
            if ( (__attackTarget.position.x - __transform.position.x) * __direction > 0)
            {
                if (Time.time - __lastAttackTime > ATTACK_INTERVAL)
                {
					__ifWalking = false;
	                Shoot();

	                // Returning here skips both the scan and the walk for this frame.
	                return;
                }
                else
                {
					waitingToShoot = true;
                }
			}
			else
			{
				__attackTarget = null;
			}
		}

        // 1. 扫描攻击范围 
		if (!waitingToShoot && Util.RandomFrameLimit())
        {
			// Scans run only on frames that Util.RandomFrameLimit allows, and this branch returns,
			// so the unit does not move on scan frames.
			Debug.DrawRay(__transform.position, __transform.TransformDirection(Vector3.right) * __direction * _attackRange, Color.yellow);
			// The target becomes the first collider, in the returned order, that has no terrain on
			// the straight line to it and lies ahead.
			Collider[] colliderArr = Physics.OverlapSphere(__transform.position, _attackRange, __enermyLayer);

	        if (colliderArr.Length > 0 )
            {
		        for (int i = 0; i < colliderArr.Length; ++i )
                {
					// 障碍物检测
					if (Physics.Linecast(__transform.position, colliderArr[i].transform.position, BaseData.SCAN_LAYER_TERRAIN))
						continue;
					
		            if ( (colliderArr[i].transform.position.x - __transform.position.x) * __direction > 0)
                    {
			            __attackTarget = colliderArr[i].transform;
                       
			            break;
		            }
		        }
	        }

			// A unit that stopped to shoot starts walking again once a scan finds nothing.
			if (!__ifWalking && __attackTarget == null)
            {
				StartWalk();
			}

            return;
		}

        // 2. 行进
		if (__ifWalking && !isStopByCamp && !isForceStop)
        {
			// A lower Y than after the previous step means the unit is going downhill, and the
			// step is then scaled by BaseData.DOWN_RA.
			if (preY > __transform.position.y)
            {
				__transform.Translate(Vector3.right * __direction * _currentSpeed * BaseData.DOWN_RA* Time.deltaTime);
			}
			else
			{
				__transform.Translate(Vector3.right * __direction * _currentSpeed * Time.deltaTime);
			}
			preY = __transform.position.y;
		}
	}
	
    /// <summary>
	/// Raises the destroy event.
	/// </summary>
    void OnDestroy()
    {
        // Cancels every pending Invoke on this component, which covers the aim, idle, regrowth and
        // camp timers. SelfDestroy also calls this method directly before the object goes back to
        // the pool.
        CancelInvoke();

        if (MiniMap._instance != null)
			MiniMap._instance.RemoveTrans1(__ifA, GetInstanceID());

		if (healthControl != null)
			healthControl.InnerDestroy ();

		// If there is a child named Level, it is returned to the object pool separately.
		Transform lvTrans = transform.Find ("Level");
		if (lvTrans != null)
		{
			ObjectPoolManager.destroyPooled(lvTrans.gameObject);
		}
	}

	/// <summary>
	/// Update calls this only when a target is ahead and the interval has passed. Each early exit
	/// clears the target and calls StartWalk.
	/// </summary>
	void Shoot()
    {
		//在寻找到攻击目标,且状态ok的情况下进入此程序
        // 1.撞击目标超出范围 ||  攻击状态结束
		if (!__attackTarget.gameObject.active || !Util.IsInAttackRange(__transform.position, __attackTarget.position, _attackRange))
        {
            __attackTarget = null;
			StartWalk();
			return;
		}

		// 2.撞击目标层发生改变  或者撞击位置发生改变
		if (__attackTarget.gameObject.layer == gameObject.layer || (__attackTarget.transform.position.x - __transform.position.x) * __direction < 0)
        {
			// Reached when the target now shares this unit's layer or has moved behind it.
			__attackTarget = null;
			StartWalk();
			return;
		}

		// 3.怪物停下，部队靠近停下,没有障碍物 播放对应的动画
		if (!Util.IsNearPos(__attackTarget.position, __tarPrePos) ||
			!Util.IsNearPos(__transform.position, __prePos))
        {
			// 障碍物检测
			if (Physics.Linecast(__transform.position, __attackTarget.position, BaseData.SCAN_LAYER_TERRAIN))
            {
				__attackTarget = null;
				StartWalk();

				return;
			}
			
			// Storing both positions means the terrain check and the aim update are skipped until
			// either unit moves beyond the tolerance of Util.IsNearPos.
			__prePos = __transform.position;
			__tarPrePos = __attackTarget.position;
			
			PlayShootAnim ();
		}

		// Set even when the aim was not refreshed, so the next shot waits a full ATTACK_INTERVAL.
		__lastAttackTime = Time.time;

        // 同一层发出导弹
		if (Util.WhereThePos(__transform.position) != 0 && Util.WhereThePos(__transform.position) == Util.WhereThePos(__attackTarget.position))
        {
			// When both positions are in the same nonzero area from Util.WhereThePos, no missile
			// is spawned and the hit is simulated directly at the target with
			// J2Missle.EXPLO_RANGE.
			SimulateBaseMissletHit(__attackTarget.position, J2Missle.EXPLO_RANGE, 1, __attack);
		}
		else
		{
			// The fire point is found by its path in the sprite hierarchy. If it is missing, the
			// aim animation is refreshed and the shot ends with no missile and no sound, although
			// __lastAttackTime has already been updated.
			_firePosTrans = _spriteRenderer.GetSpriteTransform("/root/shenti/dantou/firePos");
			if (_firePosTrans == null)
            {
				PlayShootAnim();
				return;
			}

			// Sprite-space positions are halved before TransformPoint turns them into world space;
			// PlayShootAnim uses the same factor.
			Vector3 gunPos = transform.TransformPoint(_firePosTrans.position * 0.5f);
			// 获得导弹Prefab
			if (missleObj == null)
				missleObj = Resources.Load("Prefab/Missle/J2/J2Missle") as GameObject;
			
			// The bone rotation is multiplied by __direction, so a unit facing the other way
			// rotates the other way.
			Quaternion rotation = Quaternion.Euler(0, 0, _firePosTrans.rotation * __direction);
			GameObject itemGo = ObjectPoolManager.createPooled(missleObj, gunPos, rotation);
			J2Missle missle = itemGo.GetComponent<J2Missle>();
			
			missle.Init (gunPos, __attackTarget.position, __direction, __attack, gameObject);
			// The muzzle flash uses the same angle turned 90 degrees against the facing, and it
			// appears only after AimOK has set isAimOK.
			Quaternion rotation2 = Quaternion.Euler(0, 0, _firePosTrans.rotation * __direction + -__direction * 90);
			if (isAimOK)
            {
				ExplosionManager.MakeMissleFire(gunPos + missle.transform.right * __direction * 3, rotation2, new Vector2(10, 10));
			}
		}
		
		// The fire sound clip is loaded through Resources on each shot.
		So.und.playSound(Resources.Load("Sound/4_Fire/E2") as AudioClip, __transform.position);

		// 开始隐藏血量
		HideHealthBar(false);
	}

	/// <summary>
	/// Picks a standing or sitting pose and moves the frozen aim clip to the angle of the target.
	/// </summary>
	void PlayShootAnim()
	{
		// 根据进入遭遇战的情况进行不同的处理，如果是堡垒中，则进入坐姿射击
		if (_shootState == 0 || isInCamp)
        {
			// The random pick happens only while _shootState is 0, and nothing in this class sets
			// it back to 0. A later encounter therefore keeps the earlier pose, except inside a
			// camp, which always forces sitting.
			if (isInCamp)
            {
				_shootState = 2;
			}
			else
            {
				// Range(0, 100) returns 0 to 99, so values 0 to 29 give the sitting pose, a 30
				// percent chance.
				int chance = UnityEngine.Random.Range(0, 100);
				_shootState = (chance < 30) ? (byte)2 : (byte)1;
			}
		}
		

		if (_shootState == 1)
        {
			if (!_spriteAnimation.IsPlaying("J2_stand_aim"))
            {
				_spriteAnimation.Play("J2_stand_aim", PlayMode.StopAll);
			}
		}
		else 
        {
			if (!_spriteAnimation.IsPlaying("J2_sit_aim"))
            {
				_spriteAnimation.Play("J2_sit_aim", PlayMode.StopAll);
			}
		}
		
		SpriteTransform gunRotationTrans = _spriteRenderer.GetSpriteTransform(5);
		Vector3 gunPos = transform.TransformPoint(gunRotationTrans.position * 0.5f);
		Vector3 tarPos = __attackTarget.position;
		
		// Zeroing Z measures the angle in the 2D plane only.
		gunPos.z = 0 ;
		tarPos.z = 0 ;
		
		Debug.DrawLine(gunPos, tarPos , Color.red);
		
		Vector3 selfToTar = tarPos - gunPos;
		
		// Vector3.Angle has no sign (0 to 180), so the sign of the height difference is applied
		// next. Dividing by 60 maps 60 degrees above to 1 and 60 degrees below to -1.
		float ang = UnityEngine.Vector3.Angle(selfToTar, __direction * Vector3.right);
		float normalized = 0.4918033f;
		
		float normalized2 = (ang * Mathf.Sign(tarPos.y - gunPos.y) / 60.0f);

		// normalizedTime is 0.4918033 times (1 + ratio). Level aim sits at 0.4918, 60 degrees up
		// gives about 0.984, and 60 degrees down gives 0; for example, 30 degrees up gives 0.4918
		// × 1.5 ≈ 0.738.
		if (_shootState == 1)
        {
			_spriteAnimation["J2_stand_aim"].normalizedTime = normalized + normalized2 * normalized;	
		}
		else 
        {
			_spriteAnimation["J2_sit_aim"].normalizedTime = normalized + normalized2 * normalized;	
		}
		
		if (!isAimOK)
        {
			// AimOK is scheduled only while isAimOK is false, and its delay in seconds is the same
			// offset, for example 0.246 for 30 degrees up.
			Invoke("AimOK", normalized2 * normalized);
		}
	}
	
	/// <summary>
	/// Does nothing if the target was cleared before the delay ran out.
	/// </summary>
	private void AimOK()
	{
		if (__attackTarget != null)
			isAimOK = true;
	}

	/// <summary>
	/// When a camp or a forced stop holds the unit, it still sets __ifWalking but plays the stand
	/// animation instead of running.
	/// </summary>
	public void StartRun()
    {
		if (!isStopByCamp && !isForceStop)
        {
			_spriteAnimation.Play("J2_run", PlayMode.StopAll);
			_currentSpeed = initSpeed*BaseData.BASESPEED;
		}
		else
        {
			DoStandAnim();
		}

		__ifWalking = true;
	}

	/// <summary>
	/// Shoot and Update call this to leave the firing state: it clears the aim flag, starts the run
	/// again and calls HideHealthBar(true).
	/// </summary>
	public override void StartWalk()
    {
		isAimOK = false;
		
		StartRun();
		HideHealthBar(true);
	}
	
	/// <summary>
	/// Standing and idling alternate through Invoke: the unit stands for 15 to 19 seconds (the int
	/// Range excludes 20), then DoIdleAnim plays the idle clip and calls back here 3 seconds later.
	/// </summary>
	public void DoStandAnim()
    {
		if (isStopByCamp || isForceStop || !__ifWalking)
        {
			_spriteAnimation.Play("J2_stand", PlayMode.StopAll);
			
			int standTime = Random.Range (15, 20);
			Invoke ("DoIdleAnim", standTime);
		}
	}

	void DoIdleAnim()
	{
		// Clears any duplicate pending call. The idle clip plays only if the stand clip is still
		// running, so a shot or a new walk in the meantime ends the loop.
		CancelInvoke ("DoIdleAnim");
		
		if (_spriteAnimation.IsPlaying("J2_stand"))
        {
			_spriteAnimation.Play("J2_xianzhi_1", PlayMode.StopAll);		
			
			Invoke ("DoStandAnim", 3);
		}
	}

	/// <summary>
	/// Bes the hit.
	/// </summary>
	/// <param name="_power">_power.</param>
    public override void BeHit(float _power, ref BeHitInfo _beHitInfo)
    {
		// A unit already at zero health reports isKill false, so a repeated hit does not report
		// the kill twice.
		if (__health <= 0)
        {
			_beHitInfo.isKill = false;
			return;
		}
		
		// Health stops at 0 instead of going negative; for example, 30 health hit for 50 ends at
		// 0.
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
			// The reward is this unit's upgrade price at its current level times
			// BaseData.KILLED_EXPADD_RATIO.
			_beHitInfo.exp = Util.GetUpgradePriceWithNameAndLevel("J2", __level) * BaseData.KILLED_EXPADD_RATIO;
			_beHitInfo.power = Util.GetArmyAttr("J2", ARMY_ATTR.PROVIDE_POWER);
			_beHitInfo.hitPos = __transform.position;

			// 爆炸/死亡动画 | 死亡音效
			ExplosionManager.MakeE_DieEmitterAtPoint(__transform.position, __transform.rotation);
			ExplosionManager.PlayDieESound(__transform.position);
			
			SelfDestroy();
		}
		else if (!__ifA && __attackTarget == null && isInCamp)
        {
			// Only a side-B unit sitting in a camp with no target calls for help at its position.
			MiniMap._instance.TeammateNeedHelpAtPoint(__transform.position);
		}
	}

	/// <summary>
	/// Adds the exp.
	/// </summary>
	/// <param name="_expGet">_exp get.</param>
    public override void AddExp(float _expGet)
    {
        __exp += _expGet;
        
        // Only one level is gained per call even if the experience covers several, and the
        // upgrade spends its price from the experience.
        float maxExp = Util.GetUpgradePriceWithNameAndLevel("J2", __level);
        
        if (__exp >= maxExp && __level < BaseData.MAX_LEVEL_INGAME)
        {
            __exp -= maxExp;
	        if (__ifA)
            {
				// Only side A is paid gold: the spent price times BaseData.UPGRADE_GOLDADD_RATIO,
				// cut down to an int.
				int addGold = (int)(maxExp * BaseData.UPGRADE_GOLDADD_RATIO);
				Player._instance.AddGold(addGold);
				
				InGameHelper.PopGoldAddText(__transform.position, addGold);
	        }
			
			Upgrade();
		}
	}

	private void Upgrade()
    {
		// At the max level experience still accumulates, and no gold is paid.
		if (__level >= BaseData.MAX_LEVEL_INGAME)
			return;
		
		// Only attack is recalculated. Current health is left as it is, and the higher level
		// raises the cap that GrowHealth uses.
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

    /// <summary>
    /// The fade helper is added on first use and reused afterwards; only hiding also hides the
    /// health bar.
    /// </summary>
    public override void Hide(bool isHide)
    {
		E2dSpriteFadeHelper fadeHelper = GetComponent<E2dSpriteFadeHelper>();
		if (fadeHelper == null)
        {
			fadeHelper = gameObject.AddComponent<E2dSpriteFadeHelper>();
		}	
		
		fadeHelper.FadeSprite(isHide);
		
		if (isHide)	// 如果隐藏了，则隐藏血量条
        {
			// 隐藏血量
			HideHealthBar(isHide);
		}
	}

    /// <summary>
    /// Entering a camp schedules StopWalkByCamp after delayStopWalk seconds. Leaving clears
    /// isStopByCamp at once and, if the unit is walking and not forced to stop, plays the run clip
    /// again.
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
		
		// 离开后改变状态
		if (!_isInCamp && __ifWalking && !isForceStop)
        {
			HideHealthBar(true);
			_spriteAnimation.Play("J2_run", PlayMode.StopAll);
		}
	}

    public override void StopWalkByCamp()
    {
        // Ignores a delayed call that arrives after the unit has already left the camp.
        if (!isInCamp) return;

        isStopByCamp = true;

		_spriteAnimation.Play("J2_sit_aim", PlayMode.StopAll);
		// With speed 0, the sit aim clip stays on its first frame.
		_spriteAnimation["J2_sit_aim"].normalizedTime = 0.0f;
    }

    public override void ForceStop(bool _stop)
    {
        // A call with the current value, or any call while in a camp, does nothing.
        if (isForceStop == _stop || isInCamp) 
            return;
		
		isAimOK = false;
		isForceStop = _stop;
		
		// 如果强制停下
		if (isForceStop)
        {
			DoStandAnim();
		}
		else if (__ifWalking)
        {
			HideHealthBar(true);
			_spriteAnimation.Play("J2_run", PlayMode.StopAll);
		}
	}

	/// <summary>
	/// 靠近了目标基地时候会启动此函数
	/// </summary>
	private void NearBasecamp()
    {
		// Cancelling first keeps a single regrowth chain running. GrowHealth schedules itself
		// again each interval and stops once FarBasecamp clears the flag.
		isNearBasecamp = true;
		
		CancelInvoke("GrowHealth");
		Invoke ("GrowHealth", BaseData.RECOVER_HEALTH_INTERVAL);
	}

	/// <summary>
	/// Fars the basecamp.
	/// </summary>
	private void FarBasecamp()
    {
		isNearBasecamp = false;
	}

	/// <summary>
	/// Each tick adds BaseData.RECOVER_HEALTH_RATIO of the level maximum, capped at that maximum;
	/// for example, a maximum of 1000 with ratio 0.1 takes 950 to 1000. It schedules itself again
	/// even at full health.
	/// </summary>
	public void GrowHealth()
    {
		if (!isNearBasecamp)
			return;
		
		float maxHealth, levelMaxHealth;
		
		if (__ifA)
        {
			levelMaxHealth = Util.CalLevelUp(initHealth, healthRatio, __level, TeamA._instance.buff.healthBuff);
			maxHealth = levelMaxHealth;
		}
		else
        {
			levelMaxHealth = Util.CalLevelUp(initHealth, healthRatio, __level, TeamB._instance.buff.healthBuff);
			maxHealth = levelMaxHealth;
		}
		
		maxHealth = levelMaxHealth;
		
		if (__health < maxHealth)
        {
			InGameHelper.PopRecoverHealthIcon(__transform.position + new Vector3(0, 10, 0));
			__health += maxHealth * BaseData.RECOVER_HEALTH_RATIO;
			
			if (__health > maxHealth)
				__health = maxHealth;
			
			if (healthControl != null)
				healthControl.ResetValue(__health);
		}
		
		Invoke ("GrowHealth", BaseData.RECOVER_HEALTH_INTERVAL);
	}

    public override void HelpTeammate()
    {
		// A side-B unit in a camp leaves it at once and turns to direction -1.
		if (!__ifA && isInCamp)
        {
			StayInCamp(false, 0);
			ResetDirection(-1);
		}
	}

    public void OnCollisionEnter(Collision collision)
	{
		// Touching any enemy-layer BaseBody that is not marked isSuicide destroys this unit with
		// explosion effects; J3 handles its own contact blast.
		int checkLayer = __ifA ? BaseData.LAYER_VALUE_B : BaseData.LAYER_VALUE_A;

		if (collision.gameObject.layer == checkLayer)
        {
			BaseBody hit = collision.gameObject.GetComponent<BaseBody> ();
			
			if (hit != null && !hit.isSuicide)
            {
				ExplosionManager.MakeExplosionAtPoint(__transform.position);
				ExplosionManager.MakeE_DieEmitterAtPoint(__transform.position, __transform.rotation);
				ExplosionManager.PlayDieESound(__transform.position);

				SelfDestroy();
			}
		}
	}

    /// <summary>
    /// Runs OnDestroy's cleanup directly, then returns the object to the pool.
    /// </summary>
    public override void SelfDestroy()
	{
		OnDestroy();
		
		ObjectPoolManager.destroyPooled(gameObject);
	}
}
