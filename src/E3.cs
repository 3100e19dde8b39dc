/*
 * Ground unit (tagged GROUND_TAG) driven by EasyMotion2D sprite animation. It attacks by playing a
 * fill-in animation whose Fire event either applies area damage directly or launches a pooled
 * missile. Init resets all movement flags, disables the component and gives it INIT_HUGE_HEALTH.
 * The OnInitEnd coroutine sets real stats, registers the minimap entry, creates the health bar and
 * re-enables the component one second later. Standing, idle and cheer animations are chained
 * through Invoke calls. Destruction goes through SelfDestroy, which runs OnDestroy's cleanup and
 * returns the object to the pool.
 */
using UnityEngine;
using System.Collections;
using EasyMotion2D;

public class E3 : BaseBody
{
	public static float ATTACK_INTERVAL = 3 * BaseData.ATTACK_INTERVAL;
	
	public static int initExperience = 50;
	public static float experirenceRatio = 0.1f;
	
	public static int initHealth = ((int[])BaseData.ARMY_DATA["E3"])[4];
	public static float healthRatio = ((int[])BaseData.ARMY_DATA["E3"])[13] * 0.001f;
	
	public static int initAttack = ((int[])BaseData.ARMY_DATA["E3"])[1];
	public static float attackRatio = ((int[])BaseData.ARMY_DATA["E3"])[14] * 0.001f;
	
	public static float initSpeed = ((int[])BaseData.ARMY_DATA["E3"])[5];
	public static float initAttackRange =  ((int[])BaseData.ARMY_DATA["E3"])[3];
	private float _attackRange;
    private float _currentSpeed;
    /// <summary>
    /// Missile prefab shared by every E3, loaded on the first missile launch.
    /// </summary>
    private static GameObject missleObj;
	
	/// <summary>
	/// Local launch offset. It is transformed with TransformPoint, so the negative x scale of a
	/// left-facing unit mirrors it to -14.
	/// </summary>
	private static Vector3 _fireVec = new Vector3(14f,5f,0);
	private EasyMotion2D.SpriteAnimation _spriteAnimation;

    void Awake() {
        this.__transform = this.transform;
        this._spriteAnimation = this.GetComponent<EasyMotion2D.SpriteAnimation>();
    }

    // Use this for initialization
    void Start() {
        this._currentSpeed = E3.initSpeed * BaseData.BASESPEED;
		this._attackRange = E3.initAttackRange*BaseData.BASE_ATTACK_RANGE;
        this.__armorType = BaseData.ARMOR_TYPE_A;
        this.__attackType = BaseData.ATTACK_TYPE_Y;
        // ClampForever holds the last frame of the fill-in and idle clips instead of looping them.
        this._spriteAnimation["E3_fillin"].wrapMode = WrapMode.ClampForever;
        this._spriteAnimation["E3_xianzhi_1"].wrapMode = WrapMode.ClampForever;
        this.SwitchToAnim("E3_run");
    }

    /// <summary>
    /// Facing is shown by flipping the x scale, and the health bar gets a matching x scale. The
    /// target is cleared because it may now be behind the unit.
    /// </summary>
    public override void ResetDirection(int dir) {
        this.__direction = dir;
		if (this.__direction == DIRECTION.RIGHT)
			this.__transform.localScale = Vector3.one;
		else
			this.__transform.localScale = new Vector3(-1, 1, 1);
		
		if (healthControl != null)
            healthControl.transform.localScale = new Vector3(__direction, 1, 1);
		
		this.__attackTarget = null;
    }
	
	public override void Init(byte level, int direction)
	{
		__ifA = (direction == DIRECTION.RIGHT);
	    this.__level = level;
	    this.__direction = direction;
	    this.__ifWalking = true;
		this.ignoreMoveCommand = !__ifA;
		this.ignoreCamp = false;
		this.isStopByCamp = false;
		this.isInCamp = false;
		this.isNearBasecamp = false;
		this.isInBastion = false;
		this.isForceStop = false;
		this.isInControl = false;
		this.isControled = false;
		
		this.gameObject.tag = BaseData.GROUND_TAG;
		this.gameObject.layer = __ifA ? BaseData.LAYER_VALUE_A : BaseData.LAYER_VALUE_B;
		
	    // Until OnInitEnd runs, health is BaseBody.INIT_HUGE_HEALTH. With the component disabled,
	    // Update does not run during that wait.
	    this.__health = BaseBody.INIT_HUGE_HEALTH;
	    this.__exp = 0;
		this.ResetDirection(this.__direction);
		
		if (this.__level > 1)
	    {
	        this.SetupLevel(15);
	    } 
		
		base.enabled = false;
		StartCoroutine(OnInitEnd(direction));
	}
	
	/// <summary>
	/// Runs one second after Init. It applies team-dependent enemy layer, attack and health, adds
	/// the minimap entry and health bar, and then re-enables Update.
	/// </summary>
	IEnumerator OnInitEnd(int direction)
	{
		yield return new WaitForSeconds(1);
		if(direction == DIRECTION.RIGHT)
	    {
	        this.__enermyLayer = TeamA.hitLayer;
			__attack = Util.CalLevelUp(initAttack, attackRatio, __level, TeamA._instance.buff.attackBuff);
			__health = Util.CalLevelUp(initHealth, healthRatio, __level, TeamA._instance.buff.healthBuff);
			So.und.playSound(Resources.Load("Sound/2_Build/E3") as AudioClip);
	    }
	    else
	    {
	        this.__enermyLayer = TeamB.hitLayer;
			__attack = Util.CalLevelUp(initAttack, attackRatio, __level, TeamB._instance.buff.attackBuff);
			__health = Util.CalLevelUp(initHealth, healthRatio, __level, TeamB._instance.buff.healthBuff);
	    }
	    this.AddToMiniMapTrans();
	
		this.healthControl = InGameHelper.CreateHealthBar(__transform.position);
        this.healthControl.Init(__health, base.transform, new Vector2(0, 23));
        this.healthControl.transform.localScale = new Vector3(__direction,1,1);
		base.enabled = true;
	}
	
	void Update()
	{
		// A target that has moved out of range when the interval elapses is dropped, and the frame
		// falls through to walking and searching.
		if(__attackTarget && Time.time - __lastAttackTime > ATTACK_INTERVAL){
			if(Util.IsInAttackRange(__transform.position, __attackTarget.position, _attackRange)){
				this.StopWalk();
				this.FillIn();
				return;
			}else{
				this.__attackTarget = null;
			}
		}
		
		if(!__ifWalking && __attackTarget == null)
			this.StartWalk();
		
		// Unlike F1, only ground-tagged enemies in front are chosen, and there is no terrain
		// line-of-sight check.
		if(__attackTarget == null && Util.RandomFrameLimit())
		{
			Debug.DrawRay(__transform.position, __transform.TransformDirection(Vector3.right) * this.__direction * this._attackRange, Color.yellow);
	        Collider[] hitColliders = Physics.OverlapSphere(this.transform.position, this._attackRange, this.__enermyLayer);
	        if(hitColliders.Length > 0)
	        {
	            for (int m = 0; m < hitColliders.Length; m++)
	            {
	                if (hitColliders[m].gameObject.tag == BaseData.GROUND_TAG)
	                {
						if (0 < (hitColliders[m].transform.position.x - this.__transform.position.x) * this.__direction)
	                    {
	                        this.__attackTarget = hitColliders[m].transform;
	                        break;
	                    }
	                }
	            }
	        }
		}

        if(this.__ifWalking && !this.isStopByCamp && !this.isForceStop)
        {
            this.__transform.Translate(Vector3.right * this.__direction * this._currentSpeed * Time.deltaTime);
            this.AddDownForce();
        }
	 }
	 
    /// <summary>
    /// Checks the target again, then records its position and the attack time and restarts the
    /// fill-in clip at speed 1. The damage itself comes later from the clip's Fire event.
    /// </summary>
    private void FillIn()
	{
        if (null == this.__attackTarget) {
			return;
        }
		
		if ((this.__attackTarget.position.x - this.__transform.position.x) * this.__direction < 0
			|| !this.__attackTarget.gameObject.active
			|| !Util.IsInAttackRange(__transform.position, __attackTarget.position, _attackRange))
		{			
			this.__attackTarget = null;
			return;
		}
		if (this.__attackTarget.gameObject.layer == this.gameObject.layer)
	    {
	        this.__attackTarget = null;
	        return;
	    }
		
		// The missile aims at where the target was when the fill-in started, not where it is when
		// the event fires.
		this.tarPosWhenFillIn = this.__attackTarget.position;
		this.__lastAttackTime = Time.time;
		
		this._spriteAnimation.StopAll();
		this._spriteAnimation["E3_fillin"].speed = 1;
		this.SwitchToAnim("E3_fillin");
	}
	
    private Vector3 tarPosWhenFillIn;
    void Fire(SpriteAnimationEvent evt)
    {
        // Setting the speed to 0 freezes the fill-in clip on the event frame until FillIn replays
        // it.
        this._spriteAnimation["E3_fillin"].speed = 0;

        if (Util.WhereThePos(__transform.position) != 0
            && Util.WhereThePos(__transform.position) == Util.WhereThePos(tarPosWhenFillIn))
        {
            //如果在火力器械攻击范围内
            SimulateBaseMissletHit(tarPosWhenFillIn, E3Missle.EXPLO_RANGE, 1, __attack);
        }
        else
        {
			// Loaded once and cached in the static field for all instances.
			if (missleObj == null)
                missleObj = Resources.Load("Prefab/Missle/E3/E3Missle") as GameObject;

			Vector3 genPos = __transform.TransformPoint(_fireVec);
			
            E3Missle e3Missle = ObjectPoolManager.createPooled(missleObj, genPos, Quaternion.Euler(0, 0, 60 * __direction)).GetComponent<E3Missle>();
            e3Missle.Init(genPos, tarPosWhenFillIn, __direction, __attack, gameObject);

            // The flash angle is 60·dir − 90·dir: -30 degrees facing right and 30 degrees facing
            // left.
            Quaternion fireQuaternion = Quaternion.Euler(0, 0, 60 * __direction + (-__direction) * 90);
            ExplosionManager.MakeMissleFire(genPos, fireQuaternion, new Vector2(10, 10));
        }
		
        So.und.playSound(Resources.Load("Sound/4_Fire/E3") as AudioClip, __transform.position);
		
		this.HideHealthBar(false);
    }

    void OnDestroy()
    {
        // Cancels pending StopWalk, idle, stand and GrowHealth timers so none of them fire on a
        // pooled object.
        this.CancelInvoke();

        if (MiniMap._instance != null)
        {
			MiniMap._instance.RemoveTrans1(this.__ifA, this.GetInstanceID());
        }

        if (this.healthControl != null)
        {
            this.healthControl.InnerDestroy();
        }

        //删除level节点
		Transform levelTrans = base.transform.Find("Level");
		// The Level child is returned to the pool separately.
		if(levelTrans != null)
			ObjectPoolManager.destroyPooled(levelTrans.gameObject);
    }

    //---------------- attack state -----------------
    public void StartRun()
    {
        // While stopped by camp or forced stop, the unit is marked as walking but shows the stand
        // animation. Update does not move it until those flags clear.
        if (!this.isStopByCamp && !this.isForceStop)
        {
			this.SwitchToAnim("E3_run");
        }
        else
        {
            this.DoStandAnim();
        }
        this.__ifWalking = true;
    }
    public override void StartWalk()
    {
		this.StartRun();
		this.HideHealthBar(true);
    }

    public override void StopWalk(float stopTime)
    {
		this.StopMomentum();
		// A zero delay stops at once. Otherwise the parameterless StopWalk is scheduled by name
		// after stopTime seconds.
		if (stopTime == 0.0f) {
			this.__ifWalking = false;
			this.DoStandAnim();
		} else {
			Invoke("StopWalk", stopTime);
		}
    }
    public void DoStandAnim()
    {
        // The stand clip plays only when the unit is actually halted, and the idle animation is
        // scheduled after 15 to 19 seconds (the int Random.Range excludes 20).
        if (this.isStopByCamp || this.isForceStop || !this.__ifWalking)
        {
            this.SwitchToAnim("E3_stand");

            int idleOffsetTime = Random.Range(15, 20);
			Invoke("DoIdleAnim", idleOffsetTime);
        }
    }
    void StopWalk()
    {
		this.StopMomentum();
        this.__ifWalking = false;
        this.DoStandAnim();
    }

	void DoIdleAnim(){
		// Any other pending idle call is cancelled. If something other than stand is playing, such
		// as an attack, the idle is skipped.
		this.CancelInvoke("DoIdleAnim");
		if(!_spriteAnimation.IsPlaying("E3_stand"))
			return;
		
		this.SwitchToAnim("E3_xianzhi_1");
		Invoke("DoStandAnim", 3);
	}
	
	public void IdleAnimOver(SpriteAnimationEvent evt){
		if(__attackTarget == null)
			this.DoStandAnim();
	}
	
	public void DoCheerAnim()
    {
        // Setting isForceStop keeps Update from moving the unit while the cheer plays.
        this.isForceStop = true;
        this.SwitchToAnim("E3_xianzhi_2");
    }
	
	public override void BeHit(float _power, ref BeHitInfo _beHitInfo)
    {
        if (this.__health <= 0)
        {
            _beHitInfo.isKill = false;
            return;
        }

        if (this.__health >= _power)
        {
            this.__health -= _power;
        }
        else
        {
            this.__health = 0;
        }
		
		// Being hit with no target makes the unit resume walking.
		if(__attackTarget == null)
			this.StartWalk();
		this.HideHealthBar(false);
		
        // The health bar is null until OnInitEnd has run.
        if (this.healthControl != null)
        {
            this.healthControl.ResetValue(__health);
        }
		
        if (this.__health <= 0)
        {
            _beHitInfo.isKill = true;
            _beHitInfo.exp = Util.GetUpgradePriceWithNameAndLevel("E3", __level) * BaseData.KILLED_EXPADD_RATIO;
            _beHitInfo.power = Util.GetArmyAttr("E3", ARMY_ATTR.PROVIDE_POWER);
            _beHitInfo.hitPos = __transform.position;

            ExplosionManager.MakeE_DieEmitterAtPoint(this.__transform.position, this.__transform.rotation);
            ExplosionManager.PlayDieESound(this.__transform.position);
            // Pooled destruction runs OnDestroy's cleanup before the object returns to the pool.
            this.SelfDestroy();
        }
        else if (!this.__ifA && __attackTarget == null && this.isInCamp)
        {
            MiniMap._instance.TeammateNeedHelpAtPoint(this.__transform.position);
        }
    }
	
	public override void AddExp(float _expGet)
    { 
        this.__exp += _expGet;
        float upgradePrice = Util.GetUpgradePriceWithNameAndLevel("E3", __level);
		// Only one level is gained per threshold, and its price is spent from the experience; the
		// leftover stays.
		if (this.__exp >= upgradePrice && __level < BaseData.MAX_LEVEL_INGAME)
        {
            this.__exp -= upgradePrice;
			if (this.__ifA)
            {
                int goldAdd = Util.GetArmyAttr("E3", ARMY_ATTR.PROVIDE_POWER) * BaseData.UPGRADE_ADD_GOLD_RATIO;
                Player._instance.AddGold(goldAdd);
                InGameHelper.PopGoldAddText(this.__transform.position, goldAdd);
            }
            this.Upgrade();
        };
    }
	
	void Upgrade()
    {
        // Upgrades stop at MAX_LEVEL_INGAME.
        if (this.__level >= BaseData.MAX_LEVEL_INGAME)
        {
            return;
        }
		
		this.__level++;
        if (this.__ifA)
        {
            this.__attack = Util.CalLevelUp(initAttack, attackRatio, __level, TeamA._instance.buff.attackBuff);
        }
        else
        {
            this.__attack = Util.CalLevelUp(initAttack, attackRatio, __level, TeamB._instance.buff.attackBuff);
        }

        this.SpriteLevelUp();
    }
	
	public override void Hide(bool isHide)
    {
        E2dSpriteFadeHelper spriteFadeHelper = this.GetComponent<E2dSpriteFadeHelper>();
        if (spriteFadeHelper == null)
            spriteFadeHelper = this.gameObject.AddComponent<E2dSpriteFadeHelper>();
        spriteFadeHelper.FadeSprite(isHide);
        // The health bar is only hidden here. Showing the sprite again does not show the bar.
        if (isHide)
        {
            this.HideHealthBar(isHide);
        }
    }


    public override void StayInCamp(bool _isInCamp, float delayStopWalk)
    {
		this.isInCamp = _isInCamp;
        if (_isInCamp)
        {
            // The stop is delayed by delayStopWalk seconds, and StopWalkByCamp checks isInCamp
            // again in case the unit left during the delay.
            this.Invoke("StopWalkByCamp", delayStopWalk);
        }
        else
        {
            this.isStopByCamp = false;
        }
		
        if (!_isInCamp && this.__ifWalking && !this.isForceStop)
        {
			this.SwitchToAnim("E3_run");
			this.HideHealthBar(true);
        }
    }
    public override void StopWalkByCamp()
    {
		if(!isInCamp)
			return;
		
        this.StopMomentum();
        this.isStopByCamp = true;
        this.DoStandAnim();
    }
    public override void ForceStop(bool _stop)
    {
        // Repeated requests with the same value, and any request while in camp, are ignored.
        if (this.isForceStop == _stop || this.isInCamp)
        {
            return;
        }
        this.StopMomentum();

        this.isForceStop = _stop;
		if(isForceStop)
		{
			this.DoStandAnim();
			return;
        }
		
        if (this.__ifWalking)
        {
			this.SwitchToAnim("E3_run");
			this.HideHealthBar(true);
        }
    }
	private void NearBasecamp()
    {
        this.isNearBasecamp = true;
        // Cancelling first keeps repeated entries from stacking heal timers.
        this.CancelInvoke("GrowHealth");
        this.Invoke("GrowHealth", BaseData.RECOVER_HEALTH_INTERVAL);
    }
    private void FarBasecamp()
    {
        this.isNearBasecamp = false;
    }
	/// <summary>
	/// Heals one step every RECOVER_HEALTH_INTERVAL while isNearBasecamp stays true, capped at the
	/// level's maximum health, and stops rescheduling once it is false.
	/// </summary>
	public void GrowHealth()
    {
        if (!this.isNearBasecamp)
        {
            return;
        }

        float armyMaxHealth;
        if (__ifA)
        {
            armyMaxHealth = Util.CalLevelUp(initHealth, healthRatio, __level, TeamA._instance.buff.healthBuff);
        }
        else
        {
            armyMaxHealth = Util.CalLevelUp(initHealth, healthRatio, __level, TeamB._instance.buff.healthBuff);
        }
        if (this.__health < armyMaxHealth)
        {
            InGameHelper.PopRecoverHealthIcon(this.__transform.position + new Vector3(0, 10, 0));
            this.__health += armyMaxHealth * BaseData.RECOVER_HEALTH_RATIO;
            if (this.__health > armyMaxHealth)
            {
                this.__health = armyMaxHealth;
            }
            if (this.healthControl != null)
            {
                this.healthControl.ResetValue(this.__health);
            }
        }
        this.Invoke("GrowHealth", BaseData.RECOVER_HEALTH_INTERVAL);
    }
    public override void HelpTeammate()
    {
        // A side-B unit in camp leaves it and turns to face left.
        if (!this.__ifA && this.isInCamp)
        {
            this.StayInCamp(false, 0);
            this.ResetDirection(-1);
        }
    }

	/// <summary>
	/// Touching a body on the opposing team's layer destroys this unit with an explosion, unless
	/// that body is marked isSuicide.
	/// </summary>
	public void OnCollisionEnter(Collision collision)
    {
        int enermyLayer = __ifA ? BaseData.LAYER_VALUE_B : BaseData.LAYER_VALUE_A;
        if (collision.gameObject.layer == enermyLayer)
        {
            BaseBody targetObj = collision.gameObject.GetComponent<BaseBody>();
            if (targetObj != null)
            {
                if (!targetObj.isSuicide)
                {
                    ExplosionManager.MakeExplosionAtPoint(__transform.position);
                    ExplosionManager.MakeE_DieEmitterAtPoint(this.__transform.position, this.__transform.rotation);
                    ExplosionManager.PlayDieESound(this.__transform.position);
                    this.SelfDestroy();
                }
            }
        }
    }
	
	public override void SelfDestroy()
    {
        this.OnDestroy();
        ObjectPoolManager.destroyPooled(this.gameObject);
    }
	
	private void SwitchToAnim(string _animName)
    {
        // PlayMode.StopAll stops every other clip, so only one animation plays at a time.
        this._spriteAnimation.Play(_animName, PlayMode.StopAll);
    }
}
