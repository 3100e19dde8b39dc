/*
 * Runs a suicide ground unit that walks straight ahead and, on touching an enemy-layer collider,
 * blasts the BaseBody objects in a fixed radius, at most three, then destroys itself. Setup is
 * deferred as elsewhere: Init sets flags and placeholder health, and OnInitEnd one second later
 * sets the enemy mask, leveled stats, minimap entry and health bar before enabling Update. Each
 * hit's damage is the attack scaled by an armor-versus-attack factor, and every target's result
 * passes through one reused BeHitInfo into GetHitInfo. The unit does no targeting or stopping of
 * its own; Update only moves it.
 */
using UnityEngine;

public class T6_4 : BaseBody
{
    public static int initExperience = 0;
    public static float experirenceRatio = 0.1f;
    public static int initHealth = ((int[])BaseData.ARMY_DATA["T6"])[4];
    public static float healthRatio = ((int[])BaseData.ARMY_DATA["T6"])[13] * 0.001f;
    public static int initAttack = ((int[])BaseData.ARMY_DATA["T6"])[1];
    public static float attackRatio = ((int[])BaseData.ARMY_DATA["T6"])[14] * 0.001f;
    /// <summary>
    /// Caps the bodies damaged per explosion; colliders without a BaseBody do not count.
    /// </summary>
    public static int MAXHITCNT = 3;
    /// <summary>
    /// The blast radius is fixed rather than read from the table; Awake scales it by
    /// BASE_ATTACK_RANGE.
    /// </summary>
    float _attackRange = 60;
    float _currentSpeed = ((int[])BaseData.ARMY_DATA["T6"])[5];

    /// <summary>
    /// Reused for every target and reset after each, so one target's result does not carry into the
    /// next.
    /// </summary>
    BeHitInfo beHitInfo = new BeHitInfo();

    public void BuildBody()
    {
        ResetDirection(__direction);
    }

    /// <summary>
    /// Mirrors the sprite only through its winding order.
    /// </summary>
    public override void ResetDirection(int dir)
    {
        __direction = dir;
        if (__direction == DIRECTION.RIGHT)
        {
            GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CCW);
        }
        else
        {
            GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CW);
        }
        GetComponent<PackedSprite>().SetPlane(SpriteRoot.SPRITE_PLANE.XY);
    }

    void Awake()
    {
        __transform = transform;
        _currentSpeed = _currentSpeed * BaseData.BASESPEED;
        _attackRange = _attackRange * BaseData.BASE_ATTACK_RANGE;
        __armorType = BaseData.ARMOR_TYPE_B;
        __attackType = BaseData.ATTACK_TYPE_Y;
        this.enabled = false;
    }

    public override void Init(byte level, int direction)
    {
        __ifA = direction == DIRECTION.RIGHT;
        __level = level;
        __direction = direction;

        __ifWalking = true;
        isForceStop = false;
        ignoreCamp = false;
        ignoreMoveCommand = !__ifA;
        // T5_2's OnCollisionEnter skips bodies with this flag, so that ramming exchange never
        // involves this unit.
        isSuicide = true;
        __exp = 0;
        if (__level > 1)
        {
            SetupLevel(15);
        }
        tag = BaseData.GROUND_TAG;
        gameObject.layer = __ifA ? BaseData.LAYER_VALUE_A : BaseData.LAYER_VALUE_B;
        BuildBody();
        __health = INIT_HUGE_HEALTH;
        StartCoroutine(OnInitEnd(__direction));
    }

    System.Collections.IEnumerator OnInitEnd(int direction)
    {
        yield return new WaitForSeconds(1);
        if (direction == DIRECTION.RIGHT)
        {
            // __enermyLayer is a layer bitmask here, and OnCollisionEnter compares it for equality
            // with 1 << layer. An enemy on layer 9 matches only if the mask is exactly 512.
            __enermyLayer = TeamA.hitLayer;
            __attack = Util.CalLevelUp(initAttack, attackRatio, __level, TeamA._instance.buff.attackBuff);
            __health = Util.CalLevelUp(initHealth, healthRatio, __level, TeamA._instance.buff.healthBuff);
            MiniMap._instance.teamATrans2.Add(GetInstanceID(), __transform);
            So.und.playSound(Resources.Load("Sound/2_Build/T6") as AudioClip);
        }
        else
        {
            __enermyLayer = TeamB.hitLayer;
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
        if (__ifWalking && !isStopByCamp && !isForceStop)
        {
            //直线运动
            __transform.Translate(Vector3.right * __direction * _currentSpeed * Time.deltaTime);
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

    /// <summary>
    /// Creates the explosion effect, damages up to MAXHITCNT bodies in the radius, then plays the
    /// death effect and sound and destroys itself without going through BeHit.
    /// </summary>
    void OnCollisionEnter(Collision other)
    {
        if (__enermyLayer == (1 << other.gameObject.layer))
        {
            ExplosionManager.MakeExplosionAtPoint(__transform.position);
            Collider[] cols = Physics.OverlapSphere(__transform.position, _attackRange, __enermyLayer);
            BaseBody baseB = null;
            float trueAttack;
            int hitCount = 0;
            if (cols.Length > 0)
            {
                foreach (Collider c in cols)
                {
                    baseB = c.gameObject.GetComponent<BaseBody>();
                    if (baseB != null)
                    {
                        // The factor is looked up by the sum of the attack and armor type
                        // constants. With __attack 100 and a factor of 1.5, the target takes 150.
                        trueAttack = BaseData.REAL_ATTACK_RATIO[__attackType + baseB.__armorType] * __attack;
                        baseB.BeHit(trueAttack, ref beHitInfo);
                        GetHitInfo(beHitInfo);
                        beHitInfo.ResetInfo();
                        hitCount++;
                        if (hitCount >= MAXHITCNT)
                            break;
                    }
                }
            }
            ExplosionManager.MakeT_DieEmitterAtPoint(__transform.position, __transform.rotation);
            ExplosionManager.PlayDieTSound(__transform.position);
            Destroy(gameObject);
        }
    }

    //攻击力大于血量为致命攻击
    public override void BeHit(float _power, ref BeHitInfo _beHitInfo)
    {
        if (__health <= 0)//已经死亡
        {
            _beHitInfo.isKill = false;
            return;
        }
        // Health is clamped at 0 and never goes negative.
        if (__health >= _power)//没死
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
        // Kill experience is this unit's upgrade price at its current level, scaled by
        // KILLED_EXPADD_RATIO.
        if (__health <= 0)//死了
        {
            _beHitInfo.isKill = true;
            _beHitInfo.exp = Util.GetUpgradePriceWithNameAndLevel("T6", __level) * BaseData.KILLED_EXPADD_RATIO;
            _beHitInfo.power = Util.GetArmyAttr("T6", ARMY_ATTR.PROVIDE_POWER);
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
        // Needs half the upgrade price; with a price of 400, 200 experience levels the unit up,
        // and the 200 is spent.
        float levelUpExp = Util.GetUpgradePriceWithNameAndLevel("T6", __level) * 0.5f;
        if (__exp >= levelUpExp && __level < BaseData.MAX_LEVEL_INGAME)
        {
            __exp -= levelUpExp;
            if (__ifA)
            {
                int addGoldVal = Util.GetArmyAttr("T6", ARMY_ATTR.PROVIDE_POWER) * BaseData.UPGRADE_ADD_GOLD_RATIO;
                Player._instance.AddGold(addGoldVal);
                InGameHelper.PopGoldAddText(__transform.position, addGoldVal);
            }
            Upgrade();
        }
    }

    /// <summary>
    /// Uses a local formula with no team buff and no sprite change. With initAttack 100 and
    /// attackRatio 0.1, reaching level 3 gives 100 + 0.1×100×4×0.5 = 120.
    /// </summary>
    void Upgrade()
    {
        if (__level >= BaseData.MAX_LEVEL_INGAME)
        {
            return;
        }
        __level++;
        __attack = initAttack + attackRatio * initAttack * (__level + 1) * 0.5f;
    }

    public override void Hide(bool isHide)
    {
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
    /// Reschedules itself while near the base camp and heals a RECOVER_HEALTH_RATIO share of the
    /// level's maximum per tick, clamped to that maximum.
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
        // Only a team B unit in camp leaves and turns left.
        if (!__ifA && isInCamp)
        {
            StayInCamp(false);
            ResetDirection(-1);
        }
    }
}
