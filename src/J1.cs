/*
 * Drives one ground unit. Init records its team, level and flags, disables the component and
 * starts OnInitEnd, which after one second computes attack and health from this unit's ARMY_DATA
 * row and the team buff, creates the health bar and re-enables Update. With no target, Update
 * periodically scans for an enemy ahead and otherwise walks. With a target, it calls Shoot no more
 * often than ATTACK_INTERVAL; Shoot drops the target and resumes walking when a check fails. Camp,
 * force-stop and basecamp calls set the flags that block walking and pick stand or sit poses.
 * BeHit, GrowHealth and Upgrade change health and attack, and death goes through SelfDestroy.
 */
using UnityEngine;
using System.Collections;
using EasyMotion2D;

public class J1 : BaseBody
{
    private float _currentSpeed;
    private float _attackRange;
    
    /// <summary>
    /// A quarter of the shared base interval. For example, a base of 1 second lets this unit fire
    /// at most every 0.25 s.
    /// </summary>
    public static float ATTACK_INTERVAL  = 0.25f * BaseData.ATTACK_INTERVAL;
    public static int initExperience = 100;
    public static float experirenceRatio = 0.1f;

    public static int initHealth = ((int[])BaseData.ARMY_DATA["J1"])[4];
    /// <summary>
    /// Columns 13 and 14 of the row are per-mille ratios, so a stored 150 becomes 0.15. Columns 1,
    /// 3, 4 and 5 are used unscaled here.
    /// </summary>
    public static float healthRatio = ((int[])BaseData.ARMY_DATA["J1"])[13] * 0.001f;
    public static int initAttack = ((int[])BaseData.ARMY_DATA["J1"])[1];
    public static float attackRatio = ((int[])BaseData.ARMY_DATA["J1"])[14] * 0.001f;
    public static float initSpeed = ((int[])BaseData.ARMY_DATA["J1"])[5];

    public static float initAttackRange = ((int[])BaseData.ARMY_DATA["J1"])[3];

    /// <summary>
    /// Init calls ResetDirection, which writes through __transform, so these cached references must
    /// be set before Init runs.
    /// </summary>
    private void Awake()
    {
        __transform = this.transform;
        _spriteRenderer = GetComponent<EasyMotion2D.SpriteRenderer>();
        _spriteAnimation = GetComponent<SpriteAnimation>();
    }

    /// <summary>
    /// Height at the end of the last moved frame. Update compares against it to detect downhill
    /// motion.
    /// </summary>
    private float preY = 0;
    private bool isAimOK;

    private void Start () 
    {
        _currentSpeed = initSpeed * BaseData.BASESPEED;
        _attackRange = initAttackRange * BaseData.BASE_ATTACK_RANGE;
        // Random.Range with ints excludes the upper bound, so each unit's range shifts by -20 to
        // +39 from the base value.
        _attackRange += UnityEngine.Random.Range(-20, 40);
        
        __armorType = BaseData.ARMOR_TYPE_A;
        __attackType = BaseData.ATTACK_TYPE_X;
        
        // The aim clips are frozen at speed 0 and clamped. PlayShootAnim picks a pose by writing
        // normalizedTime directly, and that pose then holds.
        _spriteAnimation["J1_stand_aim"].wrapMode = UnityEngine.WrapMode.ClampForever;
        _spriteAnimation["J1_stand_aim"].speed = 0.0f;
        _spriteAnimation["J1_sit_aim"].wrapMode = UnityEngine.WrapMode.ClampForever;
        _spriteAnimation["J1_sit_aim"].speed = 0.0f;
        _spriteAnimation["J1_xianzhi_1"].wrapMode = UnityEngine.WrapMode.ClampForever;
        
        _spriteAnimation.Play("J1_run");
    }

    public override void Init(byte level, int direction)
    {
        // Only units facing RIGHT count as team A. Team B units ignore move commands.
        __ifA = direction == DIRECTION.RIGHT; //A = 1
        __level = level;
        __direction = direction;
        __ifWalking = true;
        ignoreMoveCommand = !__ifA;

        ignoreCamp = true;
        isStopByCamp = false;
        isInCamp = false;
        isNearBasecamp = false;
        
        isInBastion = false;
                
        isForceStop = false;
        isInControl = false;
        isControled = false;
        isAimOK     = false;

        // This placeholder health stands for the one second before OnInitEnd sets the real value.
        // BeHit during that time subtracts from it.
        __health = BaseBody.INIT_HUGE_HEALTH;
        __exp = 0;

        gameObject.tag = BaseData.GROUND_TAG;
        gameObject.layer =  __ifA ? BaseData.LAYER_VALUE_A : BaseData.LAYER_VALUE_B;

        ResetDirection(__direction);

        if (__level > 1)
        {
            SetupLevel(15);
        }
        
        // Update stays off until OnInitEnd re-enables it. The coroutine keeps running because
        // disabling a MonoBehaviour does not stop its coroutines.
        this.enabled = false;
        StartCoroutine(OnInitEnd(__direction));
    }
    
    private IEnumerator OnInitEnd(int direction)
    {
        yield return new WaitForSeconds(1.0f);

        __attack = initAttack + attackRatio * initAttack * (__level + 1) * 0.5f;
        __health = initHealth + healthRatio * initHealth * (__level + 1) * 0.5f;
        
        // The facing direction chooses the opposing layer to scan and which team's buffs scale
        // attack and health.
        if (direction == DIRECTION.RIGHT)
        {
            __enermyLayer = TeamB._instance.teamLayerVal;
            __attack = Util.CalLevelUp(initAttack, attackRatio, __level, TeamA._instance.buff.attackBuff);
            __health = Util.CalLevelUp(initHealth, healthRatio, __level, TeamA._instance.buff.healthBuff);
        }
        else
        {
            __enermyLayer = TeamA._instance.teamLayerVal;
            __attack = Util.CalLevelUp(initAttack, attackRatio, __level, TeamB._instance.buff.attackBuff);
            __health = Util.CalLevelUp(initHealth, healthRatio, __level, TeamB._instance.buff.healthBuff);
        }

        AddToMiniMapTrans();

        healthControl = InGameHelper.CreateHealthBar(__transform.position);
        healthControl.Init(__health, transform, new Vector2(0, 23));

        // Uses the same -__direction scale that ResetDirection applies whenever the unit turns.
        healthControl.transform.localScale = new Vector3(-__direction, 1, 1);

        // Starting one interval in the past lets the first cooldown check in Update pass at once.
        __lastAttackTime = -ATTACK_INTERVAL;

        this.enabled = true;
    }
    
    /// <summary>
    /// Facing RIGHT sets x scale to -1; facing left restores scale 1. Clearing the target and aim
    /// flag makes Update scan again in the new direction.
    /// </summary>
    public override void ResetDirection(int dir)
    {
        __direction = dir;
        if (__direction == DIRECTION.RIGHT)
        {
            __transform.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            __transform.localScale = Vector3.one;
        }
        if (healthControl != null)
        {
            healthControl.transform.localScale = new Vector3(-__direction, 1, 1);
        }
        
        __attackTarget = null;
        isAimOK = false;
    }

    private void Update()
    {
        // While the cooldown runs, control falls through to the walking block. Shoot has already
        // set __ifWalking false, so the unit stands still until StartWalk.
        if (__attackTarget)
        {
            if (Time.time - __lastAttackTime > ATTACK_INTERVAL)
            {
                __ifWalking = false;
                Shoot();    //射击
                return;
            }
        }
        else if (Util.RandomFrameLimit())
        {
            //寻找攻击目标。
            Debug.DrawRay (__transform.position, __transform.TransformDirection(Vector3.right) * __direction * _attackRange, Color.yellow);
            // The first collider in the returned order that passes the checks is chosen, not the
            // nearest one.
            Collider[] enemys = Physics.OverlapSphere(__transform.position, _attackRange, __enermyLayer);
            if (enemys.Length > 0)
            {
                for (int n = 0; n < enemys.Length; n++)
                {
                    if (enemys[n].gameObject.tag == BaseData.GROUND_TAG && 
                        !Physics.Linecast(__transform.position, enemys[n].transform.position, BaseData.SCAN_LAYER_TERRAIN))
                    {
                        // A positive product means the enemy lies on the side the unit faces.
                        // Enemies behind are skipped.
                        if ((enemys[n].transform.position.x - __transform.position.x) * __direction > 0)
                        {
                            __attackTarget = enemys[n].transform;                            
                            break;
                        }
                    }
                }
            }
            
            // The unit was stopped and nothing was found this scan, so it resumes walking. The
            // return skips movement on scan frames.
            if (__ifWalking == false && __attackTarget == null)   //start walk
            {
                StartWalk();
            }
            return;
        }

        if (__ifWalking && !isStopByCamp && !isForceStop)    //通过阵地。
        {
            // If y dropped since the last moved frame, the unit is going downhill and its speed is
            // multiplied by DOWN_RA.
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
    
    private void Shoot()
    {
        // Each failure below clears the target and calls StartWalk, so the next Update scans
        // again.
        if (!__attackTarget.gameObject.active || !Util.IsInAttackRange(__transform.position, __attackTarget.position, _attackRange))
        {
            __attackTarget = null;
            StartWalk();
            return;
        }
        
        if (__attackTarget.gameObject.layer == gameObject.layer ||
            (__attackTarget.transform.position.x - __transform.position.x) * __direction < 0)
        {
            __attackTarget = null;
            StartWalk();
            return;
        }

        // Line of sight and the aim pose are rechecked only when the target or this unit has left
        // its cached position. Otherwise the last aim is reused.
        if (!Util.IsNearPos(__attackTarget.position, __tarPrePos) || !Util.IsNearPos(__transform.position, __prePos))
        {
            if (Physics.Linecast(__transform.position, __attackTarget.position, BaseData.SCAN_LAYER_TERRAIN))
            {
                __attackTarget = null;
                StartWalk();
                return;
            }

            __prePos = __transform.position;
            __tarPrePos = __attackTarget.position;
            
            PlayShootAnim();
        }

        // If the fire point is missing, the aim pose is replayed and nothing fires.
        // __lastAttackTime is left unchanged, so the next frame tries again.
        _firePosTrans = _spriteRenderer.GetSpriteTransform("/root/shenti/qiang/firePos");

        if (_firePosTrans == null) {
            PlayShootAnim ();
            return;
        }
    
#region fire step 1
        Vector3 firePos = transform.TransformPoint(_firePosTrans.position * 0.5f);
        // The rotation is negated by __direction to match the mirrored sprite.
        Quaternion fireRotation = Quaternion.Euler(0, 0, - _firePosTrans.rotation * __direction);

        __lastAttackTime = Time.time;
#endregion

#region fire step 2
        // The spark is spawned only when WhereThePos returns 0 for either end. SimulateBulletHit
        // below runs on every shot regardless.
        if (Util.WhereThePos(firePos) == 0 || Util.WhereThePos(__attackTarget.position) == 0) {
            BulletManager._instance.SparkMany(false, gameObject, firePos,
                __attackTarget.position, Quaternion.identity,
                2, __attack / 2.0f);
        }

        SimulateBulletHit(__attackTarget, 2, __attack / 2.0f);
#endregion

#region fire step 3
        // The muzzle flash is throttled by the shared gun-fire interval and appears only after
        // AimOK has set isAimOK.
        if (Time.time - lastMakeGunFireTime > Util.GetGunFireInterval()) {
            lastMakeGunFireTime = Time.time;
            if (isAimOK) {
                ExplosionManager.MakeGunFire(firePos - Vector3.forward,
                    fireRotation,
                    new Vector2(25, 25), __direction);
            }
        }

        ExplosionManager.MakeBulletEmitterAtPoint(firePos + __transform.right * __direction * -10, 3, 3, 1, 3);
        So.und.PlayClipCycle("Sound/4_Fire/E1", firePos);
        
        // The bar is shown while firing. StartWalk hides it again.
        HideHealthBar(false);
#endregion
    }
    
    private float lastMakeGunFireTime = 0;
    
    private byte _shootState = 0;
    private EasyMotion2D.SpriteRenderer _spriteRenderer;
    private EasyMotion2D.SpriteAnimation _spriteAnimation;
    private EasyMotion2D.SpriteTransform _firePosTrans;

    private void PlayShootAnim () {
        // Outside camp, stance is chosen once with 30% sit and 70% stand. Nothing here sets
        // _shootState back to 0, so that pick stays for later engagements. In camp the unit always
        // sits.
        if (_shootState == 0 || isInCamp) {
            if (isInCamp) {
                _shootState = 2;
            }else
                _shootState = UnityEngine.Random.Range(0, 100) < 30 ? (byte)2 : (byte)1;
        }
        
        if (_shootState == 1) {
            if (!_spriteAnimation.IsPlaying ("J1_stand_aim"))
                _spriteAnimation.Play ("J1_stand_aim", PlayMode.StopAll);
        }else {
            if (!_spriteAnimation.IsPlaying ("J1_sit_aim"))
                _spriteAnimation.Play ("J1_sit_aim", PlayMode.StopAll);
        }

        // Aim is measured from sprite transform 2 to the target, with z zeroed so only the 2D
        // angle counts.
        SpriteTransform spt =  _spriteRenderer.GetSpriteTransform (2);
        
        Vector3 fp = transform.TransformPoint(spt.position);
        Vector3 tp = __attackTarget.position;
        
        fp.z = 0;
        tp.z = 0;
        
        Debug.DrawLine (fp, tp, Color.red);
        
        Vector3 n = tp - fp;
        float angle = Vector3.Angle (n, __direction * Vector3.right);
        
        float normalizedTime = 0.4918033f;      //in sprite animation.
        
        // Vector3.Angle is unsigned from 0 to 180, so the sign of the height difference makes it
        // signed; dividing by 60 maps ±60° to ±1. As a trace: a level target gives normalizedTime
        // 0.4918, 60° up gives 0.9836, and 60° down gives 0.
        float p = angle * Mathf.Sign (tp.y - fp.y) / 60f;
        
        if (_shootState == 1)
            _spriteAnimation ["J1_stand_aim"].normalizedTime = normalizedTime + p * normalizedTime;
        else
            _spriteAnimation ["J1_sit_aim"].normalizedTime = normalizedTime + p * normalizedTime;
        
        // The delay in seconds is the same offset. For example, 30° up gives 0.5 × 0.4918 ≈ 0.25 s
        // before AimOK runs.
        if (!isAimOK)
            Invoke ("AimOK", p * normalizedTime);
    }

    /// <summary>
    /// Aim is marked done only if a target still exists when the delayed call fires.
    /// </summary>
    private void AimOK () {
        if (__attackTarget != null)
            isAimOK = true;
    }
    
    public void OnDestroy()
    {
        // Cancels every pending Invoke on this component, including AimOK, DoIdleAnim, GrowHealth
        // and StopWalkByCamp. This method runs from Unity's destroy and also explicitly from
        // SelfDestroy.
        CancelInvoke();
        if (MiniMap._instance != null)
        {
            MiniMap._instance.RemoveTrans1(__ifA, GetInstanceID());
        }
        if (healthControl != null)
        {
            healthControl.InnerDestroy();
        }
        Transform level = transform.Find("Level");
        if (null != level)
        {
            ObjectPoolManager.destroyPooled(level.gameObject);
        }
    }

    public void StartRun()
    {
        // Even when blocked, __ifWalking is set true, so Update moves the unit once isStopByCamp
        // and isForceStop clear.
        if (!isStopByCamp && !isForceStop)
        {
            _spriteAnimation.Play ("J1_run", PlayMode.StopAll);
            _currentSpeed = initSpeed * BaseData.BASESPEED;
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

    public void DoStandAnim()
    {
        // While stopped, the unit cycles stand for 15 to 19 seconds, then the idle clip for 3
        // seconds, then stand again.
        if (isStopByCamp || isForceStop || __ifWalking == false)
        {
            _spriteAnimation.Play ("J1_stand", PlayMode.StopAll);
            int n = UnityEngine.Random.Range(15, 20);
            Invoke("DoIdleAnim", n);
        }
    }

    private void DoIdleAnim()
    {
        CancelInvoke("DoIdleAnim");
        // If the stand clip is no longer playing because the unit shot or ran, the cycle ends.
        if (_spriteAnimation.IsPlaying("J1_stand"))
        {
            _spriteAnimation.Play ("J1_xianzhi_1", PlayMode.StopAll);
            Invoke("DoStandAnim", 3);
        }
    }

    public override void BeHit(float _power, ref BeHitInfo _beHitInfo)
    {
        // An already-dead unit reports isKill false, so a kill is counted only once.
        if (__health <= 0)
        {
            _beHitInfo.isKill = false;
            return;
        }

        // Damage larger than the remaining health clamps health to zero instead of going negative.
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
        {
            healthControl.ResetValue(__health);
        }

        if (__health <= 0)
        {
            _beHitInfo.isKill = true;
            // The reward is this unit's upgrade price at its current level times
            // KILLED_EXPADD_RATIO.
            _beHitInfo.exp = Util.GetUpgradePriceWithNameAndLevel("J1", __level) * BaseData.KILLED_EXPADD_RATIO;
            _beHitInfo.power =  Util.GetArmyAttr("J1", ARMY_ATTR.PROVIDE_POWER);
            _beHitInfo.hitPos = __transform.position;

            ExplosionManager.MakeE_DieEmitterAtPoint(__transform.position, __transform.rotation);
            ExplosionManager.PlayDieESound(__transform.position);

            SelfDestroy();
        }
        else
        {
            // A team B unit in camp with no target asks the minimap for help; HelpTeammate answers
            // that call.
            if (__ifA == false && __attackTarget == null && isInCamp) //basecamp
            {
                MiniMap._instance.TeammateNeedHelpAtPoint(__transform.position);
            }
        }
    }

    public override void AddExp(float _expGet)
    {
        __exp += _expGet;

        float price = Util.GetUpgradePriceWithNameAndLevel("J1", __level);
        // Only one level is gained per call even if the experience exceeds several prices; __exp
        // is reduced by the price.
        if (__exp >= price && __level < BaseData.MAX_LEVEL_INGAME)
        {
            __exp -= price;
            // Only team A units pay gold on level-up, worth the price times UPGRADE_GOLDADD_RATIO.
            if (__ifA)
            {
                int goldAdd = (int)(price * BaseData.UPGRADE_GOLDADD_RATIO);
                Player._instance.AddGold(goldAdd);
                InGameHelper.PopGoldAddText(__transform.position, goldAdd);
            }

            Upgrade();
        }
    }
    
    private void Upgrade()
    {
        // At max level stats do not change.
        if (__level >= BaseData.MAX_LEVEL_INGAME) 
        {
            return;
        }
        
        // Only attack is recomputed. Health keeps its value, but GrowHealth caps at the new
        // level's maximum, so later regeneration can raise it.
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
        // The fade helper is added on first use and reused afterwards.
        E2dSpriteFadeHelper fadeHelper = GetComponent<E2dSpriteFadeHelper>();
        if (fadeHelper == null)
        {
            fadeHelper = gameObject.AddComponent<E2dSpriteFadeHelper>();
        }
        fadeHelper.FadeSprite(isHide);

        if (isHide)
        {
            HideHealthBar(isHide);
        }
    }

    public override void StayInCamp(bool _isInCamp, float delayStopWalk)
    {
        isInCamp = _isInCamp;

        if (_isInCamp)
        {
            // The stop is delayed. StopWalkByCamp checks isInCamp again, so leaving camp before
            // the delay cancels its effect.
            Invoke("StopWalkByCamp", delayStopWalk);
        }
        else
        {
            isStopByCamp = false;
        }
        
        // A unit leaving camp that still wants to walk goes back to the run clip with its bar
        // hidden.
        if (!_isInCamp && __ifWalking && !isForceStop)
        {
            _spriteAnimation.Play ("J1_run", PlayMode.StopAll);
            HideHealthBar(true);
        }
    }
    
    public override void StopWalkByCamp()
    {
        if (!isInCamp)
        {
            return;
        }
        isAimOK = false;
        isStopByCamp = true;
        
        // Resets the sit pose to its first frame and clears aim, so the next PlayShootAnim aims
        // again.
        _spriteAnimation.Play ("J1_sit_aim", PlayMode.StopAll);
        _spriteAnimation ["J1_sit_aim"].normalizedTime = 0;
    }
    
    public override void ForceStop(bool _stop)
    {
        // Repeated calls with the same value are ignored, and so is any call while the unit is in
        // camp.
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
                _spriteAnimation.Play ("J1_run", PlayMode.StopAll);
                HideHealthBar(true);
            }
        }
    }
    
    private void NearBasecamp()
    {
        isNearBasecamp = true;
        // Cancelling first means repeated approaches keep a single GrowHealth chain.
        CancelInvoke("GrowHealth");
        Invoke("GrowHealth", BaseData.RECOVER_HEALTH_INTERVAL);
    }
    
    private void FarBasecamp()
    {
        isNearBasecamp = false;
    }
    
    public void GrowHealth()
    {
        if (!isNearBasecamp)
        {
            return;
        }
        
        float healthMax = 0f;
        if (__ifA)
        {
            healthMax = Util.CalLevelUp(initHealth, healthRatio, __level, TeamA._instance.buff.healthBuff);
        }
        else
        {
            healthMax = Util.CalLevelUp(initHealth, healthRatio, __level, TeamB._instance.buff.healthBuff);
        }

        if (__health < healthMax)
        {
            InGameHelper.PopRecoverHealthIcon(__transform.position + new Vector3(0, 10, 0));

            // Each tick restores RECOVER_HEALTH_RATIO of the maximum, capped at the maximum. The
            // chain reschedules itself until isNearBasecamp is false, then stops.
            __health += healthMax * BaseData.RECOVER_HEALTH_RATIO;
            if (__health > healthMax)
            {
                __health = healthMax;
            }
            if (healthControl != null)
            {
                healthControl.ResetValue(__health);
            }
        }
        Invoke("GrowHealth", BaseData.RECOVER_HEALTH_INTERVAL);
    }
    
    public override void HelpTeammate()
    {
        if (__ifA == false && isInCamp)
        {
            StayInCamp(false, 0);
            // The unit leaves camp at once and turns to face -1.
            ResetDirection(-1);
        }
    }
    
    public void OnCollisionEnter (Collision collision) {
        
        // Only bodies on the opposing team's layer count. Contact with one that is not marked
        // suicide makes this unit explode and destroy itself.
        int col_value = __ifA? BaseData.LAYER_VALUE_B : BaseData.LAYER_VALUE_A;
        
        if(collision.gameObject.layer == col_value)
        {
            BaseBody bb = collision.gameObject.GetComponent<BaseBody>();
            if(bb != null && bb.isSuicide == false)
            {
                ExplosionManager.MakeExplosionAtPoint(__transform.position);

                ExplosionManager.MakeE_DieEmitterAtPoint(__transform.position, __transform.rotation);
                ExplosionManager.PlayDieESound(__transform.position);

                SelfDestroy();
            }
        }
    }
    
    public override void SelfDestroy()
    {
        // Releases the minimap entry, the health bar and the pooled "Level" child before handing
        // the object itself to the pool.
        OnDestroy();
        
        ObjectPoolManager.destroyPooled(gameObject);
    }
}
