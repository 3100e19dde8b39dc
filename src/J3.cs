/*
 * Runs a suicide ground unit with no targeting: it walks toward the enemy with extra downward
 * force and, on touching anything on the enemy layer, deals its attack to every enemy BaseBody
 * within 100 units before removing itself. Init marks it isSuicide, which is why a J2 touching it
 * is not destroyed by its own contact check. Init also disables the component, and the OnInitEnd
 * coroutine enables it a second later with level-scaled stats and the enemy masks. Camp stops,
 * forced stops and regrowth near the base use the same Invoke timers as J2, with the stand aim
 * clip as the resting pose.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EasyMotion2D;

public class J3 : BaseBody
{
	public static float ATTACK_INTERVAL = 0.5f * BaseData.ATTACK_INTERVAL;
	public static int initExperience = 100;				// 初始经验值
	public static float experirenceRatio = 0.1f;		// 每级额外所需经验值
	public static int initHealth = ((int[])BaseData.ARMY_DATA["J3"])[4];
	public static float healthRatio = ((int[])BaseData.ARMY_DATA["J3"])[13] * 0.001f;
	public static int initAttack = ((int[])BaseData.ARMY_DATA["J3"])[1];
	public static float attackRatio = ((int[])BaseData.ARMY_DATA["J3"])[14] * 0.001f;
	public static float initSpeed = ((int[])BaseData.ARMY_DATA["J3"])[5];

    private float _currentSpeed;
	/// <summary>
	/// A single layer index, compared with the layer of the object it touches, while __enermyLayer
	/// holds the mask used for the blast.
	/// </summary>
	private int _detectLayer;

	private SpriteAnimation _spriteAnimation;
	
	private float preY;
	/// <summary>
	/// Radius of the blast sphere in OnCollisionEnter.
	/// </summary>
	private float _exploRange = 100.0f;
	
	void Awake()
    {
        __transform = transform;

		_spriteAnimation = GetComponent<SpriteAnimation>();
	}

	void Start()
    {
        _currentSpeed = initSpeed * BaseData.BASESPEED;

        __armorType = BaseData.ARMOR_TYPE_C;
        __attackType = BaseData.ATTACK_TYPE_Z;

		_spriteAnimation["J3_xianzhi_1"].wrapMode = WrapMode.ClampForever;
		_spriteAnimation.Play("J3_run");
	}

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

        // J2.OnCollisionEnter checks this flag and skips destroying itself when it touches this
        // unit.
        isSuicide = true;

        __health = INIT_HUGE_HEALTH;
        __exp = 0;

		gameObject.tag = BaseData.GROUND_TAG;
        gameObject.layer = __ifA ? BaseData.LAYER_VALUE_A : BaseData.LAYER_VALUE_B;

		ResetDirection(__direction);

		if (__level > 1)
			SetupLevel(15);

		enabled = false;
		StartCoroutine(OnInitEnd(__direction));
	}

	IEnumerator OnInitEnd(int direction)
	{
		yield return new WaitForSeconds(1.00f);
		
		__attack = initAttack + attackRatio * initAttack * (__level + 1) * 0.5f;
		__health = initHealth + healthRatio * initHealth * (__level + 1) * 0.5f;

        if (direction == DIRECTION.RIGHT)
        {
            // Side A blasts the B scan mask and reacts to B's layer; side B does the reverse.
            __enermyLayer = (ushort)BaseData.SCAN_LAYER_B;
            _detectLayer = BaseData.LAYER_VALUE_B;
            __attack = Util.CalLevelUp(initAttack, attackRatio, __level, TeamA._instance.buff.attackBuff);
            __health = Util.CalLevelUp(initHealth, healthRatio, __level, TeamA._instance.buff.healthBuff);
        }
        else    // red team
        {
            __enermyLayer = (ushort)BaseData.SCAN_LAYER_A;
            _detectLayer = BaseData.LAYER_VALUE_A;
            __attack = Util.CalLevelUp(initAttack, attackRatio, __level, TeamB._instance.buff.attackBuff);
            __health = Util.CalLevelUp(initHealth, healthRatio, __level, TeamB._instance.buff.healthBuff);
		}
		
		AddToMiniMapTrans ();
		
        // Starting the attack clock one interval back means Time.time minus __lastAttackTime is
        // above the interval from the start.
        __lastAttackTime = -ATTACK_INTERVAL;

		healthControl = InGameHelper.CreateHealthBar(__transform.position);
		healthControl.Init(__health, this.transform, new Vector2(0, 23f));
		healthControl.transform.localScale = new Vector3(-__direction * 1, 1, 1);

		enabled = true;
	}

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
			healthControl.transform.localScale = new Vector3(-__direction * 1, 1, 1);
		
		__attackTarget = null;
	}

	// Update is called once per frame
	void Update ()
    {
		if (__ifWalking && !isStopByCamp && !isForceStop)
        {
			// Each frame while walking, the rigidbody gets a downward acceleration of DOWN_FORCE,
			// and the horizontal step is done with Translate.
			rigidbody.AddForce(-Vector3.up * DOWN_FORCE, ForceMode.Acceleration);

			// A lower Y than after the last step means the unit is going downhill, and the step is
			// scaled by BaseData.DOWN_RA.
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
	
    void OnDestroy()
    {
        // SelfDestroy also calls this directly, so the cleanup runs before the object goes back to
        // the pool.
        CancelInvoke();
        
        if (MiniMap._instance != null)
			MiniMap._instance.RemoveTrans1(__ifA, GetInstanceID());
		
		if (healthControl != null)
			healthControl.InnerDestroy ();
		
		Transform lvTrans = transform.Find ("Level");
		if (lvTrans != null)
		{
			ObjectPoolManager.destroyPooled(lvTrans.gameObject);
		}
	}

    /// <summary>
    /// Changes no animation; it only sets __ifWalking and calls HideHealthBar(true).
    /// </summary>
    public override void StartWalk()
    {
		__ifWalking = true;

		HideHealthBar(true);
	}
	
	/// <summary>
	/// Alternates through Invoke between the stand aim clip for 15 to 19 seconds and the idle clip
	/// for 3 seconds.
	/// </summary>
	public void DoStandAnim()
    {
		if (isStopByCamp || isForceStop || !__ifWalking)
        {
			_spriteAnimation.Play("J3_stand_aim", PlayMode.StopAll);
			
			int standTime = Random.Range(15, 20);
			Invoke("DoIdleAnim", standTime);
		}
	}

	public void DoIdleAnim()
	{
		// The idle clip plays only if the stand clip is still running, so a run started in between
		// ends the loop.
		CancelInvoke ("DoIdleAnim");

		if (_spriteAnimation.IsPlaying("J3_stand_aim"))
        {
			_spriteAnimation.Play("J3_xianzhi_1", PlayMode.StopAll);		
			
			Invoke ("DoStandAnim", 3);
		}
	}
	
	public void OnCollisionEnter(Collision collision)
    {
		// Any contact on the enemy layer sets off the blast, whether or not the other object is a
		// BaseBody.
		if (collision.gameObject.layer == _detectLayer)
        {
			ExplosionManager.MakeExplosionAtPoint(__transform.position);

			Collider[] colliderArr = Physics.OverlapSphere(__transform.position, _exploRange, __enermyLayer);

			BaseBody bb;
			// A single BeHitInfo is passed to every hit, so after the loop it holds what the last
			// body wrote; this method does not read it.
			BeHitInfo _beHitInfo = new BeHitInfo();

			for (int i = 0; i < colliderArr.Length; ++i)
			{
				if(colliderArr[i] == null)
					continue;

				// Each enemy collider with a BaseBody takes the full __attack, with no drop-off by
				// distance; for example, three enemies in range each lose __attack health.
				bb = colliderArr[i].GetComponent<BaseBody>();
				if(bb)
				{
					bb.BeHit(__attack,ref _beHitInfo);
				}
			}

			// 爆炸/死亡动画 | 死亡音效
			ExplosionManager.MakeE_DieEmitterAtPoint(__transform.position, __transform.rotation);
			ExplosionManager.PlayDieESound(__transform.position);
            SelfDestroy();
		}
	}
	
    /// <summary>
    /// 受到伤害
    /// </summary>
    public override void BeHit(float _power, ref BeHitInfo _beHitInfo)
    {
		// Follows the same damage rules as J2: a dead unit reports no kill, health stops at 0, and
		// a kill reports experience, power and position before SelfDestroy.
		if (__health <= 0)
        {
			_beHitInfo.isKill = false;
			return;
		}
		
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
			_beHitInfo.exp = Util.GetUpgradePriceWithNameAndLevel("J3", __level) * BaseData.KILLED_EXPADD_RATIO;
			_beHitInfo.power = Util.GetArmyAttr("J3", ARMY_ATTR.PROVIDE_POWER);
			_beHitInfo.hitPos = __transform.position;
			
			// 爆炸/死亡动画 | 死亡音效
			ExplosionManager.MakeE_DieEmitterAtPoint(__transform.position, __transform.rotation);
			ExplosionManager.PlayDieESound(__transform.position);

			SelfDestroy();
		}
		else if (!__ifA && __attackTarget == null && isInCamp)
        {
			// Only a side-B unit sitting in a camp with no target calls for help.
			MiniMap._instance.TeammateNeedHelpAtPoint(__transform.position);
		}
	}

    /// <summary>
    /// 增加经验值
    /// </summary>
    public override void AddExp(float _expGet)
    {
        // Gains at most one level per call: the price is spent from experience, and side A is paid
        // gold for it.
        __exp += _expGet;

		float maxExp = Util.GetUpgradePriceWithNameAndLevel("J3", __level);
		if (__exp >= maxExp && __level < BaseData.MAX_LEVEL_INGAME)
        {
			__exp -= maxExp;
	        if (__ifA)
            {
				int addGold = (int)(maxExp * BaseData.UPGRADE_GOLDADD_RATIO);
				Player._instance.AddGold(addGold);
				
				InGameHelper.PopGoldAddText(__transform.position, addGold);
	        }
				
			Upgrade();
		}
	} 

    /// <summary>
    /// 升级
    /// </summary>
    void Upgrade()
    {
		// At the maximum level experience keeps adding up but no upgrade happens; an upgrade
		// recalculates only attack.
		if (__level >= BaseData.MAX_LEVEL_INGAME)
			return;

		__level += 1;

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
    /// The fade helper is created on first use; only hiding also hides the health bar.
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
    /// Entering a camp schedules StopWalkByCamp after delayStopWalk seconds, and that call switches
    /// the unit to the stand loop.
    /// </summary>
    public override void StayInCamp(bool _isInCamp, float delayStopWalk)
    {
		isInCamp = _isInCamp;
		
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
			_spriteAnimation.Play("J3_run", PlayMode.StopAll);
			HideHealthBar(true);
		}
	}

    public override void StopWalkByCamp()
    {
        // Ignores a delayed call that arrives after the unit has left the camp.
        if (!isInCamp) return;

        isStopByCamp = true;

        DoStandAnim();
    }

    public override void ForceStop(bool _stop)
    {
        // A call with the current value, or any call while in a camp, does nothing.
        if (isForceStop == _stop || isInCamp) 
            return;
		
		isForceStop = _stop;
		
		// 如果强制停下
		if (isForceStop)
        {
			DoStandAnim();
		}
		else if (__ifWalking)
        {
			_spriteAnimation.Play("J3_run", PlayMode.StopAll);
			HideHealthBar(true);
		}
	}
	
	/// <summary>
	/// 靠近了目标基地时候会启动此函数
	/// </summary>
	private void NearBasecamp()
    {
		// Cancelling first keeps a single regrowth chain running.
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
    /// 恢复血量
    /// </summary>
	public void GrowHealth()
    {
		// Each tick heals RECOVER_HEALTH_RATIO of the level maximum, capped there, and schedules
		// itself again until FarBasecamp clears isNearBasecamp.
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
		// A side-B unit in a camp leaves it at once and faces direction -1.
		if (!__ifA && isInCamp)
        {
			StayInCamp(false, 0f);
			ResetDirection(-1);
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
