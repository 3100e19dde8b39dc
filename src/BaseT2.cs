/*
 * Drives a ground unit's full lifecycle: Awake scales raw table speed and range and keeps Update
 * off, while Init sets team, layer and level, gives a huge placeholder health, lets the subclass
 * lay out sprites through BuildBody, then starts OnInitEnd. After one second OnInitEnd works out
 * real attack and health from level and team buffs, registers on the minimap, builds a health bar
 * and enables Update. Update either holds still and aims at a target or scans and walks. Aim turns
 * the gun, instantly or by tween, and Fire launches a pooled missile or simulates the hit. BeHit,
 * AddExp and GrowHealth handle damage, levelling and healing near the base.
 */
using System.Collections;
using UnityEngine;

public abstract class BaseT2 : BaseBody
{
    /// <summary>
    /// Update compares the time since __lastAttackTime against this cooldown, which is one and a
    /// half times the shared base interval.
    /// </summary>
    public static float ATTACK_INTERVAL = 1.5f * BaseData.ATTACK_INTERVAL;
    public static int initExperience = 100;

    public static float experirenceRatio = 0.1f;
    public static int initHealth = ((int[])BaseData.ARMY_DATA["T2"])[4];
    /// <summary>
    /// Ratios are stored as table integers scaled by 0.001, so a stored 50 becomes 0.05 for
    /// Util.CalLevelUp.
    /// </summary>
    public static float healthRatio = ((int[])BaseData.ARMY_DATA["T2"])[13] * 0.001f;
    public static int initAttack = ((int[])BaseData.ARMY_DATA["T2"])[1];
    public static float attackRatio = ((int[])BaseData.ARMY_DATA["T2"])[14] * 0.001f;
    private Transform gunTrans;
    private Transform firePos;
    private GameObject missleObj;
    /// <summary>
    /// These are raw table values, and Awake multiplies each by a shared base factor exactly once
    /// per instance.
    /// </summary>
    private float _attackRange = ((int[])BaseData.ARMY_DATA["T2"])[3];
    private float _currentSpeed = ((int[])BaseData.ARMY_DATA["T2"])[5];






    public virtual void BuildBody()
    {
    }

    /// <summary>
    /// Lays out body, gun and muzzle for the current __direction and mirrors both sprites by
    /// winding order, CCW when facing right and CW otherwise. The lazy lookups let this run
    /// whenever ResetDirection is called, even before the gun references are cached.
    /// </summary>
    public void ResetSpritesPosition(Vector3 bodyLocalPosition, Vector3 gunSpriteOffset, Vector3 gunLocalPosition, Vector3 firePosLocalPosition)
    {
        if (gunTrans == null)
            gunTrans = __transform.Find("gun");
        if (firePos == null)
            firePos = __transform.Find("gun/firePos");

        Transform _bodyTrans = base.transform.Find("body");

        _bodyTrans.localPosition = bodyLocalPosition;
        gunTrans.GetComponent<PackedSprite>().SetOffset(gunSpriteOffset);
        gunTrans.localPosition = gunLocalPosition;
        firePos.localPosition = firePosLocalPosition;

        if (__direction == DIRECTION.RIGHT)
        {
            _bodyTrans.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CCW);
            gunTrans.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CCW);
        }
        else
        {
            _bodyTrans.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CW);
            gunTrans.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CW);
        }

        _bodyTrans.GetComponent<PackedSprite>().SetPlane(SpriteRoot.SPRITE_PLANE.XY);
        gunTrans.GetComponent<PackedSprite>().SetPlane(SpriteRoot.SPRITE_PLANE.XY);

        // Stopping the tween first keeps a running RotateTo from overriding the levelled gun.
        // Clearing the target makes any pending Fire callback return early.
        iTween.Stop(gunTrans.gameObject);
        gunTrans.localRotation = Quaternion.Euler(Vector3.zero);
        __attackTarget = null;
    }



    private void Awake()
    {
        __transform = base.transform;
        _currentSpeed *= BaseData.BASESPEED;
        _attackRange *= BaseData.BASE_ATTACK_RANGE;
        __armorType = BaseData.ARMOR_TYPE_B;
        __attackType = BaseData.ATTACK_TYPE_Y;
        // Update stays off until OnInitEnd has set real stats and the health bar.
        enabled = false;
    }

    public override void Init(byte level, int direction)
    {
        // Right-facing units are team A, and only team B units start with ignoreMoveCommand set.
        __ifA = direction == DIRECTION.RIGHT;
        __level = level;
        __direction = direction;
        __ifWalking = true;
        isForceStop = false;
        ignoreMoveCommand = !__ifA;

        __exp = 0;

        gameObject.tag = BaseData.GROUND_TAG;

        gameObject.layer = __ifA ? BaseData.LAYER_VALUE_A : BaseData.LAYER_VALUE_B;

        if (__level > 1)
        {
            SetupLevel(15);
        }

        // The first cooldown check after enabling passes at once. For example, with an interval of
        // 1.5 and Time.time at 1.0, 1.0 + 1.5 > 1.5.
        __lastAttackTime = -ATTACK_INTERVAL;

        gunTrans = __transform.Find("gun");
        firePos = __transform.Find("gun/firePos");
        BuildBody();

        // The placeholder covers the one-second wait in OnInitEnd, which then overwrites __health
        // with the real value.
        __health = INIT_HUGE_HEALTH;
        StartCoroutine(OnInitEnd(__direction));
    }


    /// <summary>
    /// Direction picks the enemy layer, the team buff and the minimap list, and only team A plays
    /// the build sound. The health bar is created last so it starts from the final health.
    /// </summary>
    IEnumerator OnInitEnd(int direction)
    {
        yield return new WaitForSeconds(1.0f);

        if (direction == DIRECTION.RIGHT)
        {
            __enermyLayer = TeamA.hitLayer;
            __attack = Util.CalLevelUp(initAttack, attackRatio, __level, TeamA._instance.buff.attackBuff);
            __health = Util.CalLevelUp(initHealth, healthRatio, __level, TeamA._instance.buff.healthBuff);
            // Registered under the instance id, which OnDestroy hands back to RemoveTrans2
            // together with __ifA.
            MiniMap._instance.teamATrans2.Add(GetInstanceID(), __transform);

            So.und.playSound(Resources.Load("Sound/2_Build/T2") as AudioClip);
        }
        else
        {
            __enermyLayer = TeamB.hitLayer;
            __attack = Util.CalLevelUp(initAttack, attackRatio, __level, TeamB._instance.buff.attackBuff);
            __health = Util.CalLevelUp(initHealth, healthRatio, __level, TeamB._instance.buff.healthBuff);
            MiniMap._instance.teamBTrans2.Add(GetInstanceID(), __transform);
        }

        healthControl = InGameHelper.CreateHealthBar(__transform.position);
        healthControl.Init(__health, base.transform, new Vector2(0f, 23f));

        enabled = true;
    }


    private void Update()
    {
        if (__attackTarget)
        {
            StopWalk();

            // Aim stamps __lastAttackTime when aiming starts, not when the shot lands, so a slow
            // gun rotation counts toward the cooldown.
            if (Time.time - __lastAttackTime > ATTACK_INTERVAL)
            {
                Aim();
            }
        }
        else
        {
            // This runs once after a target is lost, because StartWalk sets __ifWalking, which
            // then skips the gun recovery on later frames.
            if (__attackTarget == null && !__ifWalking)
            {
                RecoverGun();
                StartWalk();
            }

            // Scanning is throttled through Util.RandomFrameLimit rather than run every frame.
            if (Util.RandomFrameLimit())
                FindTarget();

            if (__ifWalking)
            {
                if (!isStopByCamp && !isForceStop)
                {
                    // Moves along the local x axis by the sign of __direction. For example, a
                    // speed of 20, a direction of -1 and a deltaTime of 0.02 give a step of -0.4.
                    __transform.Translate(Vector3.right * __direction * _currentSpeed * Time.deltaTime);
                    AddDownForce();
                }
            }
        }
    }




    private void OnDestroy()
    {
        if (MiniMap._instance != null)
        {
            MiniMap._instance.RemoveTrans2(__ifA, GetInstanceID());
        }

        if (healthControl != null)
        {
            healthControl.InnerDestroy();
        }
    }



    /// <summary>
    /// Takes the first collider, in array order rather than by distance, that is ground-tagged, has
    /// no terrain between it and the gun, and lies ahead in the facing direction.
    /// </summary>
    private void FindTarget()
    {
        if (__attackTarget != null)
        {
            return;
        }

        Debug.DrawRay(__transform.position, __transform.TransformDirection(Vector3.right) * __direction * _attackRange, Color.yellow);

        Collider[] colliders = Physics.OverlapSphere(__transform.position, _attackRange, __enermyLayer);
        if (colliders.Length > 0)
        {
            for (int i = 0; i < colliders.Length; i++)
            {
                if (colliders[i].gameObject.tag == BaseData.GROUND_TAG &&
                    !Physics.Linecast(gunTrans.position, colliders[i].transform.position, BaseData.SCAN_LAYER_TERRAIN))
                {
                    if ((colliders[i].transform.position.x - __transform.position.x) * __direction > 0)
                    {
                        __attackTarget = colliders[i].transform;
                        break;
                    }
                }
            }
        }
    }





    #region 射击

    private void Aim()
    {
        // Drops the target if it is now behind the unit, inactive or out of range. The layer check
        // below also drops it if it has moved onto this unit's own layer.
        if ((__attackTarget.position.x - gunTrans.position.x) * __direction < 0 || !__attackTarget.gameObject.active || !Util.IsInAttackRange(gunTrans.position, __attackTarget.position, _attackRange))
        {
            __attackTarget = null;
            return;
        }

        if (__attackTarget.gameObject.layer == gameObject.layer)
        {
            __attackTarget = null;
            return;
        }

        Vector3 tempAt = __attackTarget.position;
        Vector3 tempGun = gunTrans.position;
        // Flattening z keeps the angle purely two-dimensional.
        tempAt.z = 0;
        tempGun.z = 0;

        __lastAttackTime = Time.time;
        float ang = CalAng(tempGun, tempAt, __direction);

        // Off-screen or small turns snap and fire at once. Otherwise iTween turns at speed 30,
        // calls AddDownForce on each update and calls Fire when complete.
        if (!Util.IsVisiableInMainCamera(tempGun) || !Util.IsNeedToRotateSmooth(gunTrans.rotation.eulerAngles.z, ang))
        {
            StopMomentum();
            AddDownForce();
            gunTrans.rotation = Quaternion.Euler(new Vector3(0f, 0f, ang));
            Fire();

            return;
        }

        iTween.RotateTo(gunTrans.gameObject, iTween.Hash("easetype", iTween.EaseType.linear, "rotation", new Vector3(0, 0, ang), "speed", 30, "onupdate",
            "AddDownForce", "onupdatetarget", gameObject, "oncompletetarget", gameObject, "oncomplete", "Fire"));
    }


    private void RecoverGun()
    {
        // Snaps back instantly when the gun is off-screen or the angle is small, and otherwise
        // tweens back after half a second.
        if (!Util.IsVisiableInMainCamera(gunTrans.position) || Util.IsSmallAngle(gunTrans.localRotation.eulerAngles.z))
        {
            gunTrans.localRotation = Quaternion.Euler(Vector3.zero);
            return;
        }

        iTween.RotateTo(gunTrans.gameObject, iTween.Hash("rotation", new Vector3(0, 0, 0), "speed", 30, "delay", 0.5F, "islocal", true));
    }



    /// <summary>
    /// Spawns a pooled missile when Util.WhereThePos returns 0 for either the muzzle or the target.
    /// Otherwise it applies the explosion damage directly at the target without a projectile.
    /// </summary>
    public void Fire()
    {
        if (__attackTarget == null)
        {
            return;
        }

        if (Util.IsVisiableInMainCamera(gunTrans.position))
            iTween.PunchPosition(gunTrans.gameObject, iTween.Hash("amount", Vector3.right * -3f * __direction, "time", .5f, "islocal", true));

        if (firePos != null)
        {
            if (Util.WhereThePos(firePos.position) == 0 || Util.WhereThePos(__attackTarget.position) == 0)
            {

                if (missleObj == null)
                {
                    missleObj = Resources.Load("Prefab/Missle/T2/T2Missle") as GameObject;
                }



                T2Missle missle = ObjectPoolManager.createPooled(missleObj, firePos.position, firePos.rotation).GetComponent<T2Missle>();
                missle.Init(__direction, __attack, this);

                // The flash rotation is the muzzle z angle plus -__direction * 90. Facing right at
                // 10 degrees gives -80.
                Quaternion emitRotation = Quaternion.Euler(0, 0, firePos.rotation.eulerAngles.z + (-__direction) * 90);
                ExplosionManager.MakeMissleFire(firePos.position + firePos.right * 5f * __direction, emitRotation, new Vector2(10, 10));
            }
            else
            {
                SimulateBaseMissletHit(__attackTarget.position, T2Missle.EXPLO_RANGE, 1, __attack);
            }
            So.und.PlayClip("Sound/4_Fire/T2", firePos.position);
        }

        HideHealthBar(false);
    }


    /// <summary>
    /// Returns a gun tilt clamped to ±25 degrees, and 0 for targets behind. For example, dir 1 with
    /// the gun at (0,0) and a target at (100,50) gives atan 0.5, about 26.6 degrees, which is
    /// clamped to 25 and kept positive because the target is above. A target at (-100,50) with dir
    /// -1 gives -25.
    /// </summary>
    private float CalAng(Vector3 curPos, Vector3 tarPos, int dir)
    {
        if ((tarPos.x - curPos.x) * dir < 0)
        {
            return 0;
        }

        float a = Mathf.Abs((tarPos.y - curPos.y) / (tarPos.x - curPos.x));
        float f = Mathf.Atan(a) * Mathf.Rad2Deg;
        float ang = 0;

        if (f > 25f)
        {
            f = 25f;
        }

        switch (dir)
        {
            case 1:
                if (tarPos.y > curPos.y)
                {
                    ang = f;
                }
                else
                {
                    ang = -f;
                }
                break;
            case -1:
                if (tarPos.y > curPos.y)
                {
                    ang = -f;
                }
                else
                {
                    ang = f;
                }
                break;
        }
        return ang;
    }

    #endregion




    public override void StartWalk()
    {
        __ifWalking = true;
        // Passes true to HideHealthBar, the opposite of what Fire and BeHit pass.
        HideHealthBar(true);
    }
    private void StopWalk()
    {
        // Momentum is cleared before walking stops so the unit halts in place while it aims.
        StopMomentum();
        __ifWalking = false;
        AddDownForce();
    }



    public override void BeHit(float _power, ref BeHitInfo _beHitInfo)
    {
        // A unit already at zero reports isKill false, so a second hit never reports another kill.
        if (__health <= 0)
        {
            _beHitInfo.isKill = false;
            return;
        }

        // Damage clamps at zero. For example, 80 health hit for 100 ends at 0.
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
            // Kill experience is the unit's current upgrade price times the shared kill ratio.
            _beHitInfo.exp = Util.GetUpgradePriceWithNameAndLevel("T2", __level) * BaseData.KILLED_EXPADD_RATIO;
            _beHitInfo.power = Util.GetArmyAttr("T2", ARMY_ATTR.PROVIDE_POWER);
            _beHitInfo.hitPos = __transform.position;

            ExplosionManager.MakeT_DieEmitterAtPoint(__transform.position, __transform.rotation);
            ExplosionManager.PlayDieTSound(__transform.position);
            Destroy(gameObject);
        }
        else
        {
            // Only team B units idling in camp without a target call for help.
            if (!__ifA && __attackTarget == null && isInCamp)
            {
                MiniMap._instance.TeammateNeedHelpAtPoint(__transform.position);
            }
        }
    }




    /// <summary>
    /// An upgrade spends its price from the experience; the leftover stays.
    /// </summary>
    public override void AddExp(float _expGet)
    {
        // At most one level is gained per call, and the surplus carries over. For example, with a
        // need of 100, gaining 250 from 0 leaves 150 and one level, and the next call can upgrade
        // again. At max level, experience keeps accumulating.
        __exp += _expGet;
        float needExp = Util.GetUpgradePriceWithNameAndLevel("T2", __level);

        if (__exp >= needExp && __level < BaseData.MAX_LEVEL_INGAME)
        {
            __exp -= needExp;
            if (__ifA)
            {
                int goldGet = Util.GetArmyAttr("T2", ARMY_ATTR.PROVIDE_POWER) * BaseData.UPGRADE_ADD_GOLD_RATIO;
                Player._instance.AddGold(goldGet);
                InGameHelper.PopGoldAddText(__transform.position, goldGet);
            }

            Upgrade();
        }
    }
    private void Upgrade()
    {
        // At max level stats stay the same.
        if (__level >= BaseData.MAX_LEVEL_INGAME)
        {
            return;
        }

        // Only attack is recomputed here. GrowHealth uses the new level for its maximum.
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
        // The fader component is added on first use and reused afterwards.
        SpriteFadeHelper fader = GetComponent<SpriteFadeHelper>();

        if (fader == null)
        {
            fader = gameObject.AddComponent<SpriteFadeHelper>();
        }
        fader.FadeSprite(isHide);
        HideHealthBar(isHide);
    }



    private void NearBasecamp()
    {
        isNearBasecamp = true;
        // Cancelling first keeps repeated arrivals from stacking several healing timers.
        CancelInvoke("GrowHealth");
        Invoke("GrowHealth", BaseData.RECOVER_HEALTH_INTERVAL);
    }
    private void FarBasecamp()
    {
        isNearBasecamp = false;
    }
    /// <summary>
    /// Heals a fraction of max health each interval and then reschedules itself. Once FarBasecamp
    /// clears the flag, the next call returns without rescheduling, which ends the loop. For
    /// example, with a max of 1000, a ratio of 0.1 and 950 health, the unit heals to 1050 and is
    /// clamped to 1000.
    /// </summary>
    public void GrowHealth()
    {
        if (!isNearBasecamp)
        {
            return;
        }

        float _health, maxHealth;

        if (__ifA)
        {
            maxHealth = Util.CalLevelUp(initHealth, healthRatio, __level, TeamA._instance.buff.healthBuff);
            _health = maxHealth;
        }
        else
        {
            maxHealth = Util.CalLevelUp(initHealth, healthRatio, __level, TeamB._instance.buff.healthBuff);
            _health = maxHealth;
        }

        _health = maxHealth;

        if (__health < _health)
        {
            InGameHelper.PopRecoverHealthIcon(__transform.position + new Vector3(0, 10, 0));
            __health += _health * BaseData.RECOVER_HEALTH_RATIO;
            if (__health > _health)
            {
                __health = _health;
            }
            healthControl.ResetValue(__health);
        }

        Invoke("GrowHealth", BaseData.RECOVER_HEALTH_INTERVAL);
    }




    public override void HelpTeammate()
    {
        // Only team B units in camp react, by leaving camp and turning left.
        if (!__ifA)
        {
            if (isInCamp)
            {
                StayInCamp(false, 0);
                ResetDirection(-1);
            }
        }
    }


    private void OnCollisionEnter(Collision collision)
    {
        int enermyLayer = __ifA ? BaseData.LAYER_VALUE_B : BaseData.LAYER_VALUE_A;

        if (collision.gameObject.layer == enermyLayer)
        {
            BaseBody enermyBase = collision.gameObject.GetComponent<BaseBody>();
            if (enermyBase != null && !enermyBase.isSuicide)
            {
                // The enemy's health is read before it is hit, so each side takes the other's
                // pre-collision health. For example, with this unit at 300 and the enemy at 200,
                // the enemy takes 300 and this unit is left with 100.
                float _enermyHealth = enermyBase.__health;
                BeHitInfo _beHitInfo = new BeHitInfo();
                enermyBase.BeHit(__health, ref _beHitInfo);
                BeHit(_enermyHealth, ref _beHitInfo);
            }
        }
    }
}
