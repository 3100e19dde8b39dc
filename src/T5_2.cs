/*
 * Runs a ground unit that walks toward the enemy, stops on finding a ground target ahead within
 * range, swings its gun upright and launches a missile at the spot where the target stood when
 * aiming began. The gun then swings back and the missile reloads. Init places the unit at once
 * with a large placeholder health; one second later OnInitEnd sets real stats, the enemy layer,
 * the minimap entry and the health bar, then enables Update. Update drives the cycle FindTarget →
 * Aim → Fire → RecoverGun → ReloadMissle. Fire and ReloadMissle run as iTween completion
 * callbacks, and isAiming and isMissleOk keep one aim in flight at a time.
 */
using UnityEngine;
using System.Collections;

public class T5_2 : BaseBody
{
    public static float ATTACK_INTERVAL = 3*BaseData.ATTACK_INTERVAL;//攻击间隔3倍间隔时间
    public static int initExperience = 200;
    public static float experirenceRatio = 0.1f;
    /// <summary>
    /// Stats come from the "T5" row of ARMY_DATA by index: 1 attack, 3 range, 4 health, 5 speed,
    /// and 13 and 14 growth ratios in thousandths (a stored 50 becomes 0.05).
    /// </summary>
    public static int initHealth = ((int[])BaseData.ARMY_DATA["T5"])[4];
    public static float healthRatio = ((int[])BaseData.ARMY_DATA["T5"])[13]*0.001f;
    public static int initAttack = ((int[])BaseData.ARMY_DATA["T5"])[1];
    public static float attackRatio = ((int[])BaseData.ARMY_DATA["T5"])[14]*0.001f;
    /// <summary>
    /// Minimum firing distance: Aim drops any target closer than this, comparing squared distances.
    /// </summary>
    private static int limitAttackRange = (int)(300 * BaseData.BASE_ATTACK_RANGE);
    /// <summary>
    /// Raw table values here; Awake scales range and speed once, before Init runs.
    /// </summary>
    float _attackRange = ((int[])BaseData.ARMY_DATA["T5"])[3];
    float _currentSpeed = ((int[])BaseData.ARMY_DATA["T5"])[5];
    /// <summary>
    /// isMissleOk means a missile is loaded and its sprite shown; isAiming means an Aim rotation is
    /// under way, so Update starts no second one.
    /// </summary>
    bool isMissleOk, isAiming;
    PackedSprite misslePic;
    Transform gunTrans;
    /// <summary>
    /// Captured in Aim, so the missile heads for where the target was when aiming started, not
    /// where it is at Fire.
    /// </summary>
    Vector3 tarPos;

    public void BuildBody()
    {
        ResetDirection(__direction);
    }

    /// <summary>
    /// Mirrors the body, gun and missile sprites by flipping x offsets with -direction and choosing
    /// the winding order, then points the gun level and clears the target. gunTrans and misslePic
    /// must already be set; Init assigns them before BuildBody.
    /// </summary>
    public override void ResetDirection(int dir)
    {
        __direction = dir;
        Transform bodyTrans = transform.Find("body");
        bodyTrans.localPosition = Vector3.forward;
        gunTrans.GetComponent<PackedSprite>().SetOffset(new Vector3(8.139791f * -__direction, -5.405344f, 0));

        gunTrans.localPosition = new Vector3(44 * (-__direction), 2, 0);

        misslePic.transform.localPosition = new Vector3(14 * -__direction, 30, 0);

        if (__direction == DIRECTION.RIGHT)
        {
            bodyTrans.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CCW);
            gunTrans.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CCW);
            misslePic.SetWindingOrder(SpriteRoot.WINDING_ORDER.CCW);
        }
        else
        {
            bodyTrans.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CW);
            gunTrans.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CW);
            misslePic.SetWindingOrder(SpriteRoot.WINDING_ORDER.CW);
        }

        bodyTrans.GetComponent<PackedSprite>().SetPlane(SpriteRoot.SPRITE_PLANE.XY);
        gunTrans.GetComponent<PackedSprite>().SetPlane(SpriteRoot.SPRITE_PLANE.XY);
        misslePic.GetComponent<PackedSprite>().SetPlane(SpriteRoot.SPRITE_PLANE.XY);

        // Cancels any Aim rotation, so it cannot reach its Fire callback after a direction change.
        iTween.Stop(gunTrans.gameObject);
        // Direction 1 gives -90°, direction -1 gives 90°; Aim rotates the gun to 0°.
        gunTrans.localRotation = Quaternion.Euler(new Vector3(0, 0, -__direction * 90));

        __attackTarget = null;
        isAiming = false;
    }

    void Awake()
    {
        __transform = transform;
        _currentSpeed = _currentSpeed * BaseData.BASESPEED;
        _attackRange = _attackRange * BaseData.BASE_ATTACK_RANGE;
        __armorType = BaseData.ARMOR_TYPE_B;
        __attackType = BaseData.ATTACK_TYPE_Y;
        // Stays disabled until OnInitEnd, so Update never runs with placeholder stats or an unset
        // enemy layer.
        this.enabled = false;
    }

    public override void Init(byte level, int direction)
    {
        __ifA = direction == DIRECTION.RIGHT;
        __level = level;
        __direction = direction;

        __ifWalking = true;
        isForceStop = false;
        // Only team B units ignore move commands.
        ignoreMoveCommand = !__ifA;
        __exp = 0;
        tag = BaseData.GROUND_TAG;
        gameObject.layer = __ifA ? BaseData.LAYER_VALUE_A : BaseData.LAYER_VALUE_B;
        if (__level > 1)
        {
            SetupLevel(15);
        }
        // With this value, Time.time - __lastAttackTime > ATTACK_INTERVAL holds as soon as
        // Time.time > 0, so the first aim waits on no cooldown.
        __lastAttackTime = -ATTACK_INTERVAL;//开始有攻击间隔

        isMissleOk = false;
        isAiming = false;
        gunTrans = __transform.Find("gun");
        gunTrans.localRotation = Quaternion.Euler(0, 0, -__direction * 90);
        misslePic = __transform.Find("gun/T5_2_Missle_Pic").GetComponent<PackedSprite>();
        misslePic.Hide(false);
        // isMissleOk was just set false, so this call loads the missile and shows its sprite.
        ReloadMissle();

        BuildBody();
        // Placeholder for the one-second delay; OnInitEnd replaces it with the leveled, buffed
        // value.
        __health = INIT_HUGE_HEALTH;
        StartCoroutine(OnInitEnd(__direction));
    }

    /// <summary>
    /// Picks the side's enemy layer and buffs from the spawn direction. Health is final before the
    /// health bar is built from it, and enabling comes last.
    /// </summary>
    IEnumerator OnInitEnd(int direction)
    {
        yield return new WaitForSeconds(1);//延时1秒执行
        if (direction == DIRECTION.RIGHT)
        {
            __enermyLayer = (ushort)BaseData.SCAN_LAYER_B;
            __attack = Util.CalLevelUp(initAttack, attackRatio, __level, TeamA._instance.buff.attackBuff);
            __health = Util.CalLevelUp(initHealth, healthRatio, __level, TeamA._instance.buff.healthBuff);
            MiniMap._instance.teamATrans2.Add(GetInstanceID(), __transform);
            // Only team A plays the build sound.
            So.und.playSound(Resources.Load("Sound/2_Build/T4_T5") as AudioClip);
        }
        else
        {
            __enermyLayer = (ushort)BaseData.SCAN_LAYER_A;
            __attack = Util.CalLevelUp(initAttack, attackRatio, __level, TeamB._instance.buff.attackBuff);
            __health = Util.CalLevelUp(initHealth, healthRatio, __level, TeamB._instance.buff.healthBuff);
            MiniMap._instance.teamBTrans2.Add(GetInstanceID(), __transform);
        }
        healthControl = InGameHelper.CreateHealthBar(__transform.position);
        healthControl.Init(__health, transform, new Vector2(0, 23));
        this.enabled = true;
    }

    void Update()
    {
        // While a target exists the method returns early, so there is no scanning and no movement.
        if (__attackTarget)//当有敌人时停止移动
        {
            StopWalk();
            if (isMissleOk && Time.time - __lastAttackTime > ATTACK_INTERVAL && !isAiming)//间隔超过攻击间隔&&瞄准状态为false
            {
                Aim();
            }
            return;
        }
        else if (__attackTarget == null && !__ifWalking)//当敌人为null
        {
            // Runs once per loss of target, because StartWalk sets __ifWalking and this branch
            // then fails. RecoverGun's completion reloads the missile.
            RecoverGun();//回复枪的角度
            StartWalk();//开始行走
        }
        // Spreads the physics query over random frames rather than running it every frame.
        if (Util.RandomFrameLimit())
        {
            FindTarget();//探测是否有目标（不发生攻击）
        }

        if (__ifWalking && !isStopByCamp && !isForceStop)
        {
            //直线运动
            __transform.Translate(Vector3.right * __direction * _currentSpeed * Time.deltaTime);
            AddDownForce();
        }
    }

    void OnDestroy()
    {
        if (MiniMap._instance != null)
            MiniMap._instance.RemoveTrans2(__ifA, GetInstanceID());
        if (healthControl != null)
        {
            healthControl.InnerDestroy();
        }
    }

    /// <summary>
    /// Takes the first ground-tagged collider in the enemy-layer sphere that lies ahead. With
    /// direction 1 and own x of 100, an enemy at x 150 gives 50 &gt; 0 and is taken; one at x 80
    /// gives -20 and is skipped.
    /// </summary>
    void FindTarget()
    {
        if (__attackTarget != null)
        {
            return;
        }
        Debug.DrawRay(__transform.position, __transform.TransformDirection(Vector3.right) * __direction * _attackRange, Color.yellow);
        Collider[] cols = Physics.OverlapSphere(__transform.position, _attackRange, __enermyLayer);
        if (cols.Length > 0)
        {
            for (int i = 0; i < cols.Length; i++)
            {
                if (cols[i].gameObject.tag == BaseData.GROUND_TAG)
                {
                    if ((cols[i].transform.position.x - __transform.position.x) * __direction > 0)//判断左右区分敌我
                    {
                        __attackTarget = cols[i].transform;//设置攻击目标
                        break;
                    }
                }
            }
        }
        return;
    }

    /// <summary>
    /// Drops the target and clears isAiming if it is behind, out of range, inactive, on this unit's
    /// own layer, or inside the minimum distance. Otherwise it starts the cooldown and turns the
    /// gun to 0° at 60°/s, about 1.5 s from ±90°, calling AddDownForce each update and Fire at the
    /// end.
    /// </summary>
    void Aim()
    {
        isAiming = true;
        if ((__attackTarget.position.x - __transform.position.x) * __direction < 0 || !Util.IsInAttackRange(__transform.position, __attackTarget.position, _attackRange) || !__attackTarget.gameObject.active)
        {
            isAiming = false;
            __attackTarget = null;
            return;
        }
        if (__attackTarget.gameObject.layer == gameObject.layer)
        {
            isAiming = false;
            __attackTarget = null;
            return;
        }
        // limitAttackRange is 300 × BASE_ATTACK_RANGE, so both sides are squared to avoid a square
        // root.
        if ((__attackTarget.position - __transform.position).sqrMagnitude < limitAttackRange * limitAttackRange)//进入最低有效攻击范围
        {
            isAiming = false;
            __attackTarget = null;
            return;
        }
        __lastAttackTime = Time.time;
        tarPos = __attackTarget.position;
        So.und.playSound(Resources.Load("Sound/4_Fire/T5_Warning") as AudioClip, __transform.position);
        iTween.RotateTo(gunTrans.gameObject, iTween.Hash("easetype", iTween.EaseType.linear, "rotation", new Vector3(0, 0, 0), "speed", 60, "onupdate", "AddDownForce", "onupdatetarget", gameObject, "oncompletetarget", gameObject, "oncomplete", "Fire"));
    }

    /// <summary>
    /// After a 0.5 s delay, turns the gun back to -direction×90° in local space at 60°/s, then
    /// calls ReloadMissle.
    /// </summary>
    void RecoverGun()
    {
        isAiming = false;
        iTween.RotateTo(gunTrans.gameObject, iTween.Hash("rotation", new Vector3(0, 0, -__direction * 90), "easetype", iTween.EaseType.linear, "speed", 60, "delay", .5f, "islocal", true, "oncompletetarget", gameObject, "oncomplete", "ReloadMissle"));
    }

    void ReloadMissle()
    {
        isAiming = false;
        // When already loaded, this only clears isAiming.
        if (isMissleOk)
        {
            return;
        }
        isMissleOk = true;
        misslePic.Hide(false);
    }

    /// <summary>
    /// Reached from Aim's rotation callback. Spawns the missile where the loaded sprite sits,
    /// mirrored in x by direction, and hands it this unit and tarPos. isMissleOk goes false before
    /// RecoverGun, so Update cannot aim again until the reload finishes.
    /// </summary>
    public void Fire()
    {
        StopWalk();
        misslePic.Hide(true);
        isAiming = false;

        GameObject go = (GameObject)Instantiate(Resources.Load("Prefab/Missle/T5_2_Missle"));
        go.transform.position = misslePic.transform.position;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = new Vector3(-__direction, 1, 1);
        go.name = "missle";
        go.GetComponent<T5_2_Missle>().Init(gameObject, tarPos);

        isMissleOk = false;
        RecoverGun();

        So.und.playSound(Resources.Load("Sound/4_Fire/T5_Fire") as AudioClip, __transform.position);
        // Shows the health bar while fighting; StartWalk hides it again.
        HideHealthBar(false);
    }


    public override void StartWalk()
    {
        __ifWalking = true;
        HideHealthBar(true);
    }

    void StopWalk()
    {
        StopMomentum();
        __ifWalking = false;
        AddDownForce();
    }

    //攻击力大于血量为致命攻击
    public override void BeHit(float _power, ref BeHitInfo _beHitInfo)
    {
        // A hit on an already dead unit reports no kill, so kill rewards are not granted twice.
        if (__health <= 0)//已经死亡
        {
            _beHitInfo.isKill = false;
            return;
        }
        if (__health >= _power)//没死
        {
            __health -= _power;
        }
        else
        {
            // Health is clamped at 0 and never goes negative.
            __health = 0;
        }
        HideHealthBar(false);
        if (healthControl != null)
        {
            healthControl.ResetValue(__health);
        }
        if (__health <= 0)//死了
        {
            _beHitInfo.isKill = true;
            // Kill experience is this unit's upgrade price at its current level, scaled by
            // KILLED_EXPADD_RATIO.
            _beHitInfo.exp = Util.GetUpgradePriceWithNameAndLevel("T5", __level) * BaseData.KILLED_EXPADD_RATIO;
            _beHitInfo.power = Util.GetArmyAttr("T5", ARMY_ATTR.PROVIDE_POWER);
            _beHitInfo.hitPos = __transform.position;
            ExplosionManager.MakeT_DieEmitterAtPoint(__transform.position, __transform.rotation);
            ExplosionManager.PlayDieTSound(__transform.position);
            Destroy(gameObject);
            return;
        }
        else if (!__ifA && __attackTarget == null && isInCamp)
        {
            MiniMap._instance.TeammateNeedHelpAtPoint(__transform.position);
        }
    }
    public override void AddExp(float _expGet)
    {
        __exp += _expGet;
        float levelUpExp = Util.GetUpgradePriceWithNameAndLevel("T5", __level);
        // At most one Upgrade happens per call, however much experience arrives; it spends its
        // price, and none is paid at the level cap.
        if (__exp >= levelUpExp && __level < BaseData.MAX_LEVEL_INGAME)
        {
            __exp -= levelUpExp;
            if (__ifA)
            {
                // Only team A earns gold on upgrade.
                int addGoldVal = Util.GetArmyAttr("T5", ARMY_ATTR.PROVIDE_POWER) * BaseData.UPGRADE_ADD_GOLD_RATIO;
                Player._instance.AddGold(addGoldVal);
                InGameHelper.PopGoldAddText(__transform.position, addGoldVal);
            }

            Upgrade();
        }
    }

    /// <summary>
    /// Recomputes attack only; GrowHealth derives the level's maximum health each time it runs.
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
        // Adds the fade helper on the first call and reuses it afterwards.
        SpriteFadeHelper fadeHelper = GetComponent<SpriteFadeHelper>();
        if (fadeHelper == null)
        {
            fadeHelper = gameObject.AddComponent<SpriteFadeHelper>();
        }
        fadeHelper.FadeSprite(isHide);
        HideHealthBar(isHide);
    }

    void NearBasecamp()
    {
        isNearBasecamp = true;
        // Cancelling first keeps repeated entries from stacking several GrowHealth chains.
        CancelInvoke("GrowHealth");
        Invoke("GrowHealth", BaseData.RECOVER_HEALTH_INTERVAL);
    }

    void FarBasecamp()
    {
        isNearBasecamp = false;
    }

    /// <summary>
    /// Reschedules itself every RECOVER_HEALTH_INTERVAL while near the base camp, and the chain
    /// ends once FarBasecamp clears the flag. With a maximum of 1000 and a ratio of 0.1, health 950
    /// rises to 1050 and is clamped to 1000.
    /// </summary>
    public void GrowHealth()
    {
        if (!isNearBasecamp)
            return;
        float upgradeMaxHealth;
        if (__ifA)
        {
            upgradeMaxHealth = Util.CalLevelUp(initHealth, healthRatio, __level, TeamA._instance.buff.healthBuff);
        }
        else
        {
            upgradeMaxHealth = Util.CalLevelUp(initHealth, healthRatio, __level, TeamB._instance.buff.healthBuff);
        }
        if (__health < upgradeMaxHealth)
        {
            InGameHelper.PopRecoverHealthIcon(__transform.position + new Vector3(0, 10, 0));
            __health += upgradeMaxHealth * BaseData.RECOVER_HEALTH_RATIO;
            if (__health > upgradeMaxHealth)
            {
                __health = upgradeMaxHealth;
            }
            healthControl.ResetValue(__health);
        }
        Invoke("GrowHealth", BaseData.RECOVER_HEALTH_INTERVAL);
    }

    /// <summary>
    /// 助攻队友，相当于冲到阵地上
    /// </summary>
    public override void HelpTeammate()
    {
        // Only a team B unit in camp leaves and turns left; ResetDirection also clears its target.
        if (!__ifA && isInCamp)
        {
            StayInCamp(false);
            ResetDirection(-1);
        }
    }
    /// <summary>
    /// On touching a non-suicide enemy body, each side takes damage equal to the other's health. If
    /// this unit has 300 and the enemy 200, the enemy takes 300 and this unit takes the recorded
    /// 200, leaving 100. One info object is shared by both calls.
    /// </summary>
    void OnCollisionEnter(Collision collision)//碰撞检测
    {
        int layerValue = __ifA ? BaseData.LAYER_VALUE_B : BaseData.LAYER_VALUE_A;
        if (collision.gameObject.layer == layerValue)
        {
            BaseBody baseBody = collision.gameObject.GetComponent<BaseBody>();
            if (baseBody != null && !baseBody.isSuicide)
            {
                // Recorded before the first BeHit, which can lower or zero the enemy's health.
                float originHealth = baseBody.__health;
                BeHitInfo info = new BeHitInfo();
                baseBody.BeHit(__health, ref info);

                BeHit(originHealth, ref info);
            }
        }
    }
}
