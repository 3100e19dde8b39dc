/*
 * Drives one ranged ground unit. It spawns with a placeholder health value, gets its real stats
 * and enemy layer one second later, then walks in its facing direction. While walking it samples
 * an overlap sphere for enemies that are in front of it and not blocked by terrain. Once it holds
 * a target, Update calls Shoot every ATTACK_INTERVAL seconds. Shoot re-checks the target, sets the
 * aim pose from the angle to the target, and then either applies splash damage directly or fires a
 * pooled missile. The shared flags isInCamp, isStopByCamp, isForceStop and __ifWalking gate
 * movement and choose animations, and several steps chain through Invoke by method name.
 */
using UnityEngine;
using System.Collections;
using EasyMotion2D;

public class E2 : BaseBody
{
    /// <summary>
    /// These statics are set once when the type initializes, from the "E2" row of
    /// BaseData.ARMY_DATA.
    /// </summary>
    public static float ATTACK_INTERVAL = 1.0f * BaseData.ATTACK_INTERVAL;
    public static int initExperience = 50;
    public static float experirenceRatio = 0.1f;
    public static int initHealth = ((int[])BaseData.ARMY_DATA["E2"])[4];
    /// <summary>
    /// The table stores ratios as integers in thousandths, so a stored 150 becomes 0.15 here.
    /// attackRatio is scaled the same way.
    /// </summary>
    public static float healthRatio = (((int[])BaseData.ARMY_DATA["E2"])[13] * 0.001f);
    public static int initAttack = ((int[])BaseData.ARMY_DATA["E2"])[1];
    public static float attackRatio = (((int[])BaseData.ARMY_DATA["E2"])[14] * 0.001f);
    public static float initSpeed = ((int[])BaseData.ARMY_DATA["E2"])[5];
    public static float initAttackRange = ((int[])BaseData.ARMY_DATA["E2"])[3];

    private float _attackRange;
    private float _currentSpeed;
    private byte _shootState;//0,none;1,stand;2,sit;
    /// <summary>
    /// Holds the height after the previous move. Update compares it on the next moving frame to
    /// detect a descent.
    /// </summary>
    private float preY;
    /// <summary>
    /// Set by the delayed AimOK call. A muzzle flash is drawn only while this is true. It is
    /// cleared on a direction change, a walk restart, and any camp or force-stop change.
    /// </summary>
    private bool isAimOK;

    /// <summary>
    /// Static, so the missile prefab is loaded from Resources once, on the first missile shot by
    /// any instance, and is then shared by all of them.
    /// </summary>
    private static GameObject missleObj;
    private EasyMotion2D.SpriteRenderer _spriteRenderer;
    private SpriteAnimation _spriteAnimation;
    private SpriteTransform _firePosTrans;
    #region Override from BaseBody
    private void Awake()
    {
        // Components are cached in Awake so that Init and ResetDirection can use __transform
        // straight away.
        __transform = this.transform;
        _spriteRenderer = GetComponent<EasyMotion2D.SpriteRenderer>();
        _spriteAnimation = GetComponent<SpriteAnimation>();

    }
    private void Start()
    {
        // The aim clips clamp and have zero speed, so they never play forward. PlayShootAnim
        // instead scrubs normalizedTime to pose the gun.
        _spriteAnimation["E2_stand_aim"].wrapMode = WrapMode.ClampForever;
        _spriteAnimation["E2_stand_aim"].speed = 0.0f;
        _spriteAnimation["E2_sit_aim"].wrapMode = WrapMode.ClampForever;
        _spriteAnimation["E2_sit_aim"].speed = 0.0f;
        _spriteAnimation["E2_xianzhi_1"].wrapMode = WrapMode.ClampForever;
        // Speed and range are the table values multiplied by global base factors.
        _currentSpeed = initSpeed * BaseData.BASESPEED;
        _attackRange = initAttackRange * BaseData.BASE_ATTACK_RANGE;
        __armorType = BaseData.ARMOR_TYPE_A;
        __attackType = BaseData.ATTACK_TYPE_Y;
        _spriteAnimation.Play("E2_run");
    }
    public override void ResetDirection(int dir)
    {
        __direction = dir;
        // Facing is shown by mirroring localScale.x. The health bar, a separate object, uses
        // __direction directly as its x scale, so -1 mirrors it.
        if (__direction == DIRECTION.RIGHT)
        {
            __transform.localScale = Vector3.one;
        }
        else
        {
            __transform.localScale = new Vector3(-1f, 1f, 1f);
        }

        if (healthControl != null)
        {
            healthControl.transform.localScale = new Vector3(__direction * 1, 1, 1);
        }
        // Dropping the target here stops the unit from shooting at something that is now behind it
        // after a turn.
        __attackTarget = null;
        isAimOK = false;
    }

    public override void Init(byte level, int direction)
    {
        // The team comes from the direction: a unit facing right is team A. That choice decides
        // the layer, which team's buffs apply, and whether move commands are ignored.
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

        // INIT_HUGE_HEALTH protects the unit until OnInitEnd replaces it with the level-scaled
        // health.
        __health = INIT_HUGE_HEALTH;
        __exp = 0f;
        gameObject.tag = BaseData.GROUND_TAG;
        gameObject.layer = (__ifA) ? BaseData.LAYER_VALUE_A : BaseData.LAYER_VALUE_B;

        ResetDirection(__direction);
        if (__level > 1)
        {
            SetupLevel(15);
        }

        // Disabling the component keeps Update from scanning or moving until OnInitEnd has set the
        // enemy layer, attack and health and re-enabled it.
        enabled = false;
        StartCoroutine(OnInitEnd(__direction));
    }
    private IEnumerator OnInitEnd(int direction)
    {
        yield return new WaitForSeconds(1.0f);
        if (direction == DIRECTION.RIGHT)
        {
            __enermyLayer = TeamB._instance.teamLayerVal;
            __attack = Util.CalLevelUp(initAttack, attackRatio, __level, TeamA._instance.buff.attackBuff);
            __health = Util.CalLevelUp(initHealth, healthRatio, __level, TeamA._instance.buff.healthBuff);
            // Only team A plays the spawn sound.
            So.und.playSound(Resources.Load("Sound/2_Build/E2") as AudioClip);

        }
        else
        {
            __enermyLayer = TeamA._instance.teamLayerVal;
            __attack = Util.CalLevelUp(initAttack, attackRatio, __level, TeamB._instance.buff.attackBuff);
            __health = Util.CalLevelUp(initHealth, healthRatio, __level, TeamB._instance.buff.healthBuff);
        }

        AddToMiniMapTrans();

        // The bar is created after the real health is known, so its Init receives the final
        // maximum.
        healthControl = InGameHelper.CreateHealthBar(__transform.position);
        healthControl.Init(__health, transform, new Vector2(0f, 23f));
        healthControl.transform.localScale = new Vector3(__direction * 1, 1, 1);
        enabled = true;
    }
    private void Update()
    {
        // Between shots the method falls through to the movement block. That block does nothing
        // here because __ifWalking was cleared when shooting began.
        if (__attackTarget)
        {
            if (Time.time - __lastAttackTime > ATTACK_INTERVAL)
            {
                __ifWalking = false;
                Shoot();
                return;
            }
        }
        else
        {
            // Scans are throttled by Util.RandomFrameLimit. On a scanning frame the method returns
            // early, so the unit does not move on that frame.
            if (Util.RandomFrameLimit())
            {
                //散发射线
                Debug.DrawRay(__transform.position, __transform.TransformDirection(Vector3.right) * __direction * _attackRange, Color.yellow);
                Collider[] cols = Physics.OverlapSphere(__transform.position, _attackRange, __enermyLayer);
                if (cols.Length > 0)
                {
                    for (int i = 0; i < cols.Length; i++)
                    {
                        if (Physics.Linecast(__transform.position, cols[i].transform.position, BaseData.SCAN_LAYER_TERRAIN) == false)
                        {
                            // This keeps only enemies in front. For example, with direction -1, an
                            // enemy at x=90 and this unit at x=100 gives (90-100)*-1 = 10 > 0, so
                            // the enemy is accepted. The first collider in the array that passes
                            // both checks becomes the target.
                            if ((cols[i].transform.position.x - __transform.position.x) * __direction > 0)
                            {
                                __attackTarget = cols[i].transform;
                                break;
                            }
                        }
                    }
                }
                // If the unit had stopped to shoot and the scan finds nothing, it resumes running.
                if (!__ifWalking && __attackTarget == null)
                {
                    StartWalk();
                }
                return;
            }
        }
        //移动
        if (__ifWalking && !isStopByCamp && !isForceStop)
        {

            AddDownForce();
            // A lower y than on the previous move means the unit is descending, so the speed is
            // multiplied by BaseData.DOWN_RA.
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
    public override void AddExp(float _expGet)
    {
        this.__exp += _expGet;
        float needExp = Util.GetUpgradePriceWithNameAndLevel("E2", __level);
        // A single call raises at most one level and spends its price. No gold is paid at the
        // level cap.
        if (this.__exp >= needExp && __level < BaseData.MAX_LEVEL_INGAME)
        {
            // Leftover experience is carried over. For example, 130 against a price of 100 leaves
            // 30, and no second level is gained in this call.
            this.__exp -= needExp;
            if (this.__ifA)
            {
                // Only team A pays the player gold.
                int upgradeGold = Util.GetArmyAttr("E2", ARMY_ATTR.PROVIDE_POWER) * BaseData.UPGRADE_ADD_GOLD_RATIO;
                Player._instance.AddGold(upgradeGold);
                InGameHelper.PopGoldAddText(__transform.position, upgradeGold);
            }

            Upgrade();
        }
    }
    /// <summary>
    /// Only attack is recomputed on a level-up. __health is left as it is, although GrowHealth's
    /// cap uses the new level.
    /// </summary>
    private void Upgrade()
    {
        if (__level >= BaseData.MAX_LEVEL_INGAME)
        {
            return;
        }
        __level++;

        if (__ifA)
        {
            Buff buff = TeamA._instance.buff;
            __attack = Util.CalLevelUp(initAttack, attackRatio, __level, buff.attackBuff);
        }
        else
        {
            Buff buff = TeamB._instance.buff;
            __attack = Util.CalLevelUp(initAttack, attackRatio, __level, buff.attackBuff);
        }

        SpriteLevelUp();
    }
    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    private void OnDestroy()
    {
        // SelfDestroy calls this cleanup before returning the object to the pool. CancelInvoke
        // stops any pending GrowHealth, AimOK, DoIdleAnim or DoStandAnim chains. Each reference is
        // null-checked before use.
        this.CancelInvoke();
        if (MiniMap._instance != null) MiniMap._instance.RemoveTrans1(__ifA, GetInstanceID());
        if (healthControl != null) healthControl.InnerDestroy();
        Transform level = transform.Find("Level");
        if (level != null) ObjectPoolManager.destroyPooled(level.gameObject);
    }
    /// <summary>
    /// Starts the walking something. when call shot,set the walk state to false,when need the army activated again ,call it.
    /// </summary>
    public override void StartWalk()
    {
        isAimOK = false;
        StartRun();
        HideHealthBar(true);
    }
    #endregion
    private void Shoot()
    {
        // The target is dropped, and walking resumes, when the target is inactive, out of range,
        // on this unit's own layer, or now behind it.
        if (__attackTarget.gameObject.active == false || Util.IsInAttackRange(__transform.position, __attackTarget.position, _attackRange) == false)
        {
            __attackTarget = null;
            StartWalk();
            return;
        }

        if (__attackTarget.gameObject.layer == this.gameObject.layer || (__attackTarget.transform.position.x - __transform.position.x) * __direction < 0)
        {
            __attackTarget = null;
            StartWalk();
            return;
        }

        // The line-of-sight check and re-aim run only after the shooter or the target has moved,
        // as judged by Util.IsNearPos against the positions recorded at the last aim. Otherwise
        // the last pose is reused.
        if (!Util.IsNearPos(__attackTarget.position, __tarPrePos) || !Util.IsNearPos(__transform.position, __prePos))
        {
            //判断是否有遮挡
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

        // When both positions return the same nonzero value from Util.WhereThePos, damage is
        // applied at once in an E2Missle.EXPLO_RANGE radius and no missile is spawned. For
        // example, 2 and 2 take the direct path, while 0 and 0 fire a missile.
        if (Util.WhereThePos(__transform.position) != 0 && Util.WhereThePos(__transform.position) == Util.WhereThePos(__attackTarget.position))
        {
            SimulateBaseMissletHit(__attackTarget.position, E2Missle.EXPLO_RANGE, 1, __attack);
        }
        else
        {
            _firePosTrans = _spriteRenderer.GetSpriteTransform("/root/shenti/qiang/firePos");
            // Without the fire-point sprite, the method re-aims and returns before
            // __lastAttackTime is set, so the next frame tries again.
            if (_firePosTrans == null)
            {
                PlayShootAnim();
                return;
            }
            Vector3 pos = transform.TransformPoint(_firePosTrans.position * 0.5f);
            if (missleObj == null)
            {
                missleObj = Resources.Load("Prefab/Missle/E2/E2Missle") as GameObject;
            }
            // The gun sprite's rotation is mirrored by direction, so the missile leaves at the
            // gun's angle on either side. The flash is turned a further -90*direction degrees and
            // placed 3 units ahead.
            Quaternion qua = Quaternion.Euler(0, 0, _firePosTrans.rotation * __direction);
            GameObject go = ObjectPoolManager.createPooled(missleObj, pos, qua);
            E2Missle missle = go.GetComponent<E2Missle>();
            missle.Init(pos, __attackTarget.position, __direction, __attack, this.gameObject);

            Quaternion flashQua = Quaternion.Euler(0f, 0f, _firePosTrans.rotation * __direction + (-__direction) * 90);
            if (isAimOK) ExplosionManager.MakeMissleFire(pos + missle.transform.right * __direction * 3, flashQua, new Vector2(10, 10));
            //play missle fire sound
            So.und.PlayClip("Sound/4_Fire/E2", pos);
        }
        // The attack time is stamped on both the direct-damage path and the missile path.
        __lastAttackTime = Time.time;
        HideHealthBar(false);


    }
    private void PlayShootAnim()
    {
        // The stance is chosen on the first aim and then kept: 30% sit and 70% stand from a 0–99
        // roll. Inside a camp the stance is forced to sit.
        if (_shootState == 0 || isInCamp)
        {
            if (isInCamp) _shootState = 2;
            else
            {
                int i = Random.Range(0, 100);
                _shootState = (i < 30) ? (byte)2 : (byte)1;
            }
        }
        if (_shootState == 1)
        {
            if (!_spriteAnimation.IsPlaying("E2_stand_aim"))
                _spriteAnimation.Play("E2_stand_aim", PlayMode.StopAll);

        }
        else
        {
            if (!_spriteAnimation.IsPlaying("E2_sit_aim"))
                _spriteAnimation.Play("E2_sit_aim", PlayMode.StopAll);
        }

        EasyMotion2D.SpriteTransform firePos = _spriteRenderer.GetSpriteTransform(5);
        Vector3 sP = gameObject.transform.TransformPoint(firePos.position);
        Vector3 targetPos = __attackTarget.position;
        sP.z = 0f;
        targetPos.z = 0f;
        Debug.DrawLine(sP, targetPos, Color.red);
        Vector3 vector = targetPos - sP;

        // Vector3.Angle returns 0–180, and the sign shows whether the target is above or below.
        // ang2 is that signed angle divided by 60. A target 30° above gives ang2 = 0.5 and
        // normalizedTime 0.4918*1.5 ≈ 0.738. A level target gives 0.4918, and 30° below gives ≈
        // 0.246.
        float ang1 = Vector3.Angle(vector, Mathf.Sign(gameObject.transform.localScale.x) * Vector3.right);
        float init_time = 0.4918033f;
        float ang2 = ang1 * Mathf.Sign(targetPos.y - sP.y) / 60;
        if (_shootState == 1)
        {
            _spriteAnimation["E2_stand_aim"].normalizedTime = (init_time + ang2 * init_time);
        }
        else
        {
            _spriteAnimation["E2_sit_aim"].normalizedTime = (init_time + ang2 * init_time);
        }
        // AimOK is scheduled only while not yet aimed, after ang2*init_time seconds. For a target
        // 30° above, that is about 0.246 s.
        if (isAimOK == false) Invoke("AimOK", ang2 * init_time);
    }
    private void AimOK()
    {
        // The target may have been lost during the delay, so aiming completes only if one remains.
        if (__attackTarget != null)
            isAimOK = true;
    }

    public void StartRun()
    {
        // __ifWalking becomes true even when the stand animation is chosen. Movement in Update is
        // still blocked by isStopByCamp or isForceStop.
        if (!isStopByCamp && !isForceStop)
        {
            _spriteAnimation.Play("E2_run", PlayMode.StopAll);
        }
        else
        {
            DoStandAnim();
        }

        __ifWalking = true;
    }
    public void DoStandAnim()
    {
        // While the unit is stopped, stand and idle alternate. After 15–19 s of standing (the
        // integer upper bound is exclusive) the idle clip plays, and 3 s later DoStandAnim runs
        // again.
        if (isStopByCamp || isForceStop || !__ifWalking)
        {
            _spriteAnimation.Play("E2_stand", PlayMode.StopAll);
            int i = Random.Range(15, 20);
            Invoke("DoIdleAnim", i);
        }
    }
    private void DoIdleAnim()
    {
        // Pending duplicates are cancelled so that only one stand/idle chain runs. The idle clip
        // plays only if the unit is still standing.
        CancelInvoke("DoIdleAnim");
        if (_spriteAnimation.IsPlaying("E2_stand"))
        {
            _spriteAnimation.Play("E2_xianzhi_1", PlayMode.StopAll);
            Invoke("DoStandAnim", 3f);
        }
    }
    /// <summary>
    /// Animation event callback. Once the idle clip ends, an untargeted unit goes back to standing.
    /// </summary>
    public void IdleAnimOver(SpriteAnimationEvent evt)
    {
        if (__attackTarget == null)
        {
            DoStandAnim();
        }
    }
    public void DoCheerAnim()
    {
        // This sets isForceStop directly, so the checks inside ForceStop are skipped.
        isForceStop = true;
        _spriteAnimation.Play("E2_xianzhi_2", PlayMode.StopAll);
    }
    /// <summary>
    /// 被击中
    /// </summary>
    public override void BeHit(float _power, ref BeHitInfo _beHitInfo)
    {
        // A unit that is already dead reports no kill, so a second hit earns no second reward.
        if (__health <= 0)
        {
            _beHitInfo.isKill = false;
            return;
        }
        // Health bottoms out at zero. For example, 30 health hit by 50 power gives 0.
        if (__health >= _power)
        {
            __health -= _power;
        }
        else
        {
            __health = 0f;
        }
        // Being hit while no target is held restarts walking.
        if (__attackTarget == null) StartWalk();

        HideHealthBar(false);
        if (healthControl != null) healthControl.ResetValue(__health);

        if (__health <= 0f)
        {

            _beHitInfo.isKill = true;
            // The killer's experience reward is this unit's current upgrade price times
            // KILLED_EXPADD_RATIO.
            _beHitInfo.exp = Util.GetUpgradePriceWithNameAndLevel("E2", __level) * BaseData.KILLED_EXPADD_RATIO;
            _beHitInfo.power = Util.GetArmyAttr("E2", ARMY_ATTR.PROVIDE_POWER);

            _beHitInfo.hitPos = __transform.position;

            ExplosionManager.MakeE_DieEmitterAtPoint(__transform.position, __transform.rotation);
            ExplosionManager.PlayDieESound(__transform.position);

            SelfDestroy();
        }
        else
        {
            // Only team B units that hold no target raise a minimap alert.
            if (!__ifA && __attackTarget == null)
            {
                //敌人受到攻击的时候更新最小地图上的提示
                MiniMap._instance.TeammateNeedHelpAtPoint(__transform.position);
            }

        }
    }
    public override void Hide(bool isHide)
    {
        // The fade helper is added on first use and then reused. On hiding, the health bar is also
        // hidden; unhiding leaves the bar as it is.
        E2dSpriteFadeHelper fadeHelper = GetComponent<E2dSpriteFadeHelper>();
        if (fadeHelper == null)
        {
            fadeHelper = gameObject.AddComponent<E2dSpriteFadeHelper>();
        }
        fadeHelper.FadeSprite(isHide);
        if (isHide) HideHealthBar(isHide);
    }
    /// <summary>
    /// 停留在兵营
    /// </summary>
    /// <param name="_isInCamp">_is in camp.</param>
    /// <param name="delayStopWalk">Delay stop walk.</param>

    public override void StayInCamp(bool _isInCamp, float delayStopWalk)
    {
        isInCamp = _isInCamp;
        isAimOK = false;
        // StopWalkByCamp runs after the delay and re-checks isInCamp, so leaving the camp in the
        // meantime cancels its effect.
        if (_isInCamp)
        {
            Invoke("StopWalkByCamp", delayStopWalk);

        }
        else
        {
            isStopByCamp = false;

        }
        if (_isInCamp == false && __ifWalking && !isForceStop)
        {
            _spriteAnimation.Play("E2_run", PlayMode.StopAll);
            HideHealthBar(true);
        }
    }
    public override void StopWalkByCamp()
    {
        if (isInCamp == false) return;
        isStopByCamp = true;
        // The camp pose is the sit-aim clip held at its first frame.
        _spriteAnimation.Play("E2_sit_aim", PlayMode.StopAll);
        _spriteAnimation["E2_sit_aim"].normalizedTime = 0.0f;
    }

    public override void ForceStop(bool _stop)
    {
        // The call is ignored when the state is unchanged or the unit is inside a camp.
        if (isForceStop == _stop || isInCamp) return;
        isForceStop = _stop;
        isAimOK = false;
        if (isForceStop)
        {
            DoStandAnim();
        }
        else
        {
            if (__ifWalking)
            {
                _spriteAnimation.Play("E2_run", PlayMode.StopAll);
                HideHealthBar(true);
            }
        }
    }
    private void NearBasecamp()
    {
        isNearBasecamp = true;
        // Pending heals are cancelled first so that only one GrowHealth chain runs. FarBasecamp
        // only clears the flag, and the next GrowHealth then returns without rescheduling.
        CancelInvoke("GrowHealth");
        Invoke("GrowHealth", BaseData.RECOVER_HEALTH_INTERVAL);
    }
    private void FarBasecamp()
    {
        isNearBasecamp = false;
    }
    public void GrowHealth()
    {
        if (isNearBasecamp == false) return;
        float maxHealth, totalHealth;
        if (__ifA)
        {
            // The cap is the health for the current level with the team buff applied. For example,
            // with a max of 200, a ratio of 0.1 and health at 190, health becomes 210 and is
            // clamped to 200.
            maxHealth = totalHealth = Util.CalLevelUp(E2.initHealth, E2.healthRatio, __level, TeamA._instance.buff.healthBuff);
        }
        else
        {
            maxHealth = totalHealth = Util.CalLevelUp(E2.initHealth, E2.healthRatio, __level, TeamB._instance.buff.healthBuff);
        }
        maxHealth = totalHealth;
        if (__health < maxHealth)
        {
            InGameHelper.PopRecoverHealthIcon(__transform.position + new Vector3(0, 10f, 0));
            this.__health += totalHealth * BaseData.RECOVER_HEALTH_RATIO;
            if (__health > maxHealth)
            {
                __health = maxHealth;
            }
            if (healthControl != null) healthControl.ResetValue(__health);
        }
        // The next tick is scheduled even at full health, as long as the unit stays near the base
        // camp.
        Invoke("GrowHealth", BaseData.RECOVER_HEALTH_INTERVAL);
    }

    public override void HelpTeammate()
    {

        // Only team B responds: it leaves the camp and turns to face left.
        if (__ifA) return;
        StayInCamp(false, 0f);
        ResetDirection(-1);
    }

    public void OnCollisionEnter(Collision collision)
    {
        // Touching any enemy-layer body that is not marked isSuicide destroys this unit with an
        // explosion.
        int targetLayer = __ifA ? BaseData.LAYER_VALUE_B : BaseData.LAYER_VALUE_A;
        if (collision.gameObject.layer == targetLayer)
        {
            BaseBody baseBody = collision.gameObject.GetComponent<BaseBody>();
            if (baseBody != null)
            {
                if (!baseBody.isSuicide)
                {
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
        // Runs the same cleanup as a real destroy, then hands the object back to the pool instead
        // of destroying it.
        OnDestroy();
        ObjectPoolManager.destroyPooled(this.gameObject);
    }
}
