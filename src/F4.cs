/*
 * Drives a flying carrier unit: after Init and SetDestX it cruises sideways at a fixed height and
 * starts descending once it passes the target's x. On touching terrain it drops five ground units,
 * then climbs away and destroys itself. Update, the terrain collision and a chain of iTween and
 * Invoke callbacks (AddRigidBody, DropSoldier, DoDrop, MoveUp, Die) move it through the NOT, DOING
 * and OK drop states in that order. Health, experience, levels and base-camp healing use the
 * shared BaseBody fields, with stats read from the F4 row of BaseData.ARMY_DATA.
 */
using UnityEngine;

public class F4 : BaseBody
{
    public static int initExperience = 200;
    public static float experirenceRatio = 0.1f;
    /// <summary>
    /// Health, health growth and speed come from fixed slots of the F4 row; the growth slot is
    /// stored in thousandths, so a stored 100 becomes a ratio of 0.1.
    /// </summary>
    public static int initHealth = ((int[])BaseData.ARMY_DATA["F4"])[4];
    public static int initHeight = 90;
    public static float healthRatio = ((int[])BaseData.ARMY_DATA["F4"])[13] * 0.001f;
    private float _currentSpeed = ((int[])BaseData.ARMY_DATA["F4"])[5];
    public Vector3 _destX;
    private float preDownX;

    /// <summary>
    /// NOT while cruising, DOING while descending, OK once terrain has been touched and the unload
    /// has begun.
    /// </summary>
    private enum DROP_IN_ACTION
    {
        NOT,
        DOING,
        OK
    }

    private DROP_IN_ACTION _dropStatus;

    static byte MAX_DROP_COUNT = 5;
    static int DOWN_SPEED = 100;

    private int _dropIndex;
    private GameObject pref_E1;
    private GameObject pref_E2;

    public void BuildBody()
    {
        PackedSprite _sprite = base.GetComponent<PackedSprite>();
        if (__direction == DIRECTION.RIGHT)
        {
            _sprite.SetWindingOrder(SpriteRoot.WINDING_ORDER.CCW);
        }
        else
        {
            _sprite.SetWindingOrder(SpriteRoot.WINDING_ORDER.CW);
        }
        _sprite.SetPlane(SpriteRoot.SPRITE_PLANE.XY);
    }

    void Start()
    {
        __transform = transform;
        // Speed is scaled by BASESPEED once per instance, and y is forced to initHeight so every
        // flight starts at height 90.
        _currentSpeed *= BaseData.BASESPEED;
        __armorType = BaseData.ARMOR_TYPE_B;
        __attackType = BaseData.ATTACK_TYPE_X;
        Vector3 pos = __transform.position;
        pos.y = initHeight;
        __transform.position = pos;
    }

    /// <summary>
    /// The minimap entry is keyed by instance ID, which OnDestroy uses to remove it again. Only
    /// right-facing (team A) units play the build sound.
    /// </summary>
    public override void Init(byte level, int direction)
    {
        __ifA = (direction == DIRECTION.RIGHT);
        __level = level;
        __direction = direction;
        __ifWalking = true;
        ignoreCamp = true;
        isForceStop = false;
        isInCamp = true;
        ignoreMoveCommand = true;

        _dropStatus = DROP_IN_ACTION.NOT;
        __exp = 0;
        if (direction == DIRECTION.RIGHT)
        {
            __enermyLayer = TeamA.hitLayer;
            __health = Util.CalLevelUp(initHealth, healthRatio, __level, TeamA._instance.buff.healthBuff);
            MiniMap._instance.teamATrans2.Add(GetInstanceID(), __transform);
            So.und.playSound(Resources.Load("Sound/2_Build/F4_F5") as AudioClip);
        }
        else
        {
            __enermyLayer = TeamB.hitLayer;
            __health = Util.CalLevelUp(initHealth, healthRatio, __level, TeamB._instance.buff.healthBuff);
            MiniMap._instance.teamBTrans2.Add(GetInstanceID(), __transform);
        }
        gameObject.tag = BaseData.SKY_TAG;
        gameObject.layer = __ifA ? BaseData.LAYER_VALUE_A : BaseData.LAYER_VALUE_B;
        if (__level > 1)
        {
            SetupLevel(15);
        }

        BuildBody();
        healthControl = InGameHelper.CreateHealthBar(__transform.position);
        healthControl.Init(__health, base.transform, new Vector2(0, 23));
    }

    /// <summary>
    /// Only the x of the target becomes the descent trigger, while the full vector is the descent's
    /// end point; enabling the component lets Update run.
    /// </summary>
    public void SetDestX(Vector3 _destXValue)
    {
        _destX = _destXValue;
        preDownX = _destXValue.x;
        enabled = true;
    }

    void Update()
    {
        if (_dropStatus == DROP_IN_ACTION.NOT)
        {
            // The test depends on heading: moving left (direction -1) with preDownX 200, the
            // descent starts on the first frame x goes below 200, for example from 205 to 199.
            if ((__direction < 0 && __transform.position.x < preDownX)
                || (__direction > 0 && __transform.position.x > preDownX))
            {
                _dropStatus = DROP_IN_ACTION.DOING;
                // If this tween finishes without a terrain hit, AddRigidBody turns on gravity so
                // the unit falls the rest of the way.
                iTween.MoveTo(gameObject, iTween.Hash("position", _destX,
                    "easetype", iTween.EaseType.linear,
                    "speed", DOWN_SPEED,
                    "oncomplete", "AddRigidBody",
                    "oncompletetarget", gameObject));
                iTween.RotateBy(gameObject, iTween.Hash("z", -0.03 * __direction,
                    "easetype", iTween.EaseType.easeOutCubic,
                    "speed", 3));
            }
            __transform.Translate(Vector3.right * __direction * _currentSpeed * Time.deltaTime);
        }
    }

    void OnDestroy()
    {
        __health = 0;
        if (MiniMap._instance != null)
        {
            MiniMap._instance.RemoveTrans2(__ifA, GetInstanceID());
        }
        if (healthControl != null)
        {
            healthControl.InnerDestroy();
        }
    }

    private void AddRigidBody()
    {
        rigidbody.useGravity = true;
    }

    /// <summary>
    /// The state check makes the unload happen only once; stopping iTween keeps the descent tween
    /// from fighting the physics.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Terrain")
        {
            if (_dropStatus != DROP_IN_ACTION.OK)
            {
                AddRigidBody();
                iTween.Stop(gameObject);
                Debug.Log("Drop By Collision!");
                _dropStatus = DROP_IN_ACTION.OK;
                Invoke("DropSoldier", 0.5f);
            }
        }
    }

    /// <summary>
    /// Schedules drops at 0, 0.2, 0.4, 0.6 and 0.8 seconds. Invoke only queues them, so the prefabs
    /// loaded below are ready before the first drop, and MoveUp at 1.8 s comes after the last one.
    /// </summary>
    private void DropSoldier()
    {
        Debug.Log("DropSoldier");
        _dropIndex = 0;
        for (int i = 0; i < MAX_DROP_COUNT; i++)
        {
            Invoke("DoDrop", i * 0.2f);
        }
        if (pref_E1 == null)
            pref_E1 = Resources.Load("Prefab/Enermy/E1/E1") as GameObject;
        if (pref_E2 == null)
            pref_E2 = Resources.Load("Prefab/Enermy/E2/E2") as GameObject;

        Invoke("MoveUp", 1.8f);
    }

    private void DoDrop()
    {
        BaseBody baseBodyObj = null;
        // Even indices spawn E1 and odd ones E2, so the five drops are E1, E2, E1, E2, E1.
        if (_dropIndex % 2 == 0)
        {
            baseBodyObj = ObjectPoolManager.createPooled(pref_E1, __transform.position, Quaternion.identity).GetComponent<BaseBody>();
        }
        else
        {
            baseBodyObj = ObjectPoolManager.createPooled(pref_E2, __transform.position, Quaternion.identity).GetComponent<BaseBody>();
        }
        _dropIndex++;
        baseBodyObj.Init(__level, __direction);
        if (__ifA)
        {
            BaseBodyMaker.instance.AddBody(baseBodyObj);
            baseBodyObj.StayInCamp(true, Random.Range(1.5f, 2.5f));
        }
        // Reparenting keeps dropped units from being children of the carrier, which Die later
        // destroys.
        baseBodyObj.transform.parent = __transform.parent;
    }

    private void MoveUp()
    {
        // The trigger collider and disabled gravity let the carrier rise through terrain: after
        // 1.5 s it moves 180 units forward and 400 up, and Die runs when the move ends.
        GetComponent<BoxCollider>().isTrigger = true;
        rigidbody.useGravity = false;
        iTween.MoveBy(gameObject, iTween.Hash(
            "x", __direction * 180,
            "y", 400,
            "speed", DOWN_SPEED,
            "delay", 1.5f,
            "easetype", iTween.EaseType.easeInCubic,
            "oncomplete", "Die",
            "oncompletetarget", gameObject));
        iTween.RotateBy(gameObject, iTween.Hash("z", -0.06 * __direction,
            "easetype", iTween.EaseType.easeOutQuart,
            "speed", 3,
            "time", 3f,
            "delay", 1.5f));
    }

    private void Die()
    {
        Destroy(gameObject);
    }

    #region Walk
    public override void StartWalk()
    {
        __ifWalking = true;
        HideHealthBar(true);
    }

    public override void StopWalk(float stopTime)
    {
    }

    private void StopWalk()
    {
        __ifWalking = false;
    }
    #endregion

    #region Fight
    /// <summary>
    /// A unit already at zero health reports no kill, so only the hit that reaches zero counts.
    /// Damage is clamped: with 50 health and a power of 80, health becomes 0 and the kill info is
    /// filled in.
    /// </summary>
    public override void BeHit(float _power, ref BeHitInfo _beHitInfo)
    {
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
        healthControl.ResetValue(__health);

        if (__health <= 0)
        {
            _beHitInfo.isKill = true;
            _beHitInfo.exp = Util.GetUpgradePriceWithNameAndLevel("F4", __level) * BaseData.KILLED_EXPADD_RATIO;

            _beHitInfo.power = Util.GetArmyAttr("F4", ARMY_ATTR.PROVIDE_POWER);
            _beHitInfo.hitPos = __transform.position;

            ExplosionManager.MakeT_DieEmitterAtPoint(__transform.position, __transform.rotation);
            ExplosionManager.PlayDieTSound(__transform.position);

            Destroy(gameObject);
        }
    }
    #endregion

    #region Upgrade
    /// <summary>
    /// An upgrade spends its price from the experience; the leftover stays for the next level.
    /// </summary>
    public override void AddExp(float _expGet)
    {
        // At most one level is gained per call: with a price of 100 and 250 experience, one level
        // is gained and 150 is kept.
        __exp += _expGet;
        float currentUpgradePrice = Util.GetUpgradePriceWithNameAndLevel("F4", __level);
        if (__exp >= currentUpgradePrice && __level < BaseData.MAX_LEVEL_INGAME)
        {
            __exp -= currentUpgradePrice;
            if (__ifA)
            {
                int goldAdd = Util.GetArmyAttr("F4", ARMY_ATTR.PROVIDE_POWER) * BaseData.UPGRADE_ADD_GOLD_RATIO;
                Player._instance.AddGold(goldAdd);
                InGameHelper.PopGoldAddText(__transform.position, goldAdd);
            }
            Upgrade();
        }
    }

    private void Upgrade()
    {
        if (__level >= BaseData.MAX_LEVEL_INGAME)
        {
            return;
        }
        __level++;
    }
    #endregion

    #region Upgrade
    public override void StayInCamp(bool _isInCamp, float delayStopWalk)
    {
        isInCamp = _isInCamp;
        if (_isInCamp)
        {
            StopWalkByCamp();
        }
        else
        {
            isStopByCamp = false;
        }
    }

    /// <summary>
    /// Cancelling first keeps repeated calls from stacking several GrowHealth loops.
    /// </summary>
    private void NearBasecamp()
    {
        isNearBasecamp = true;
        CancelInvoke("GrowHealth");
        Invoke("GrowHealth", BaseData.RECOVER_HEALTH_INTERVAL);
    }

    private void FarBasecamp()
    {
        isNearBasecamp = false;
    }
    #endregion

    /// <summary>
    /// Full health is recomputed on each tick, so level-ups and buff changes raise the cap. Each
    /// tick adds RECOVER_HEALTH_RATIO of full health and clamps the result. The method reschedules
    /// itself even when health is full, and stops only once FarBasecamp clears the flag.
    /// </summary>
    public void GrowHealth()
    {
        if (!isNearBasecamp)
        {
            return;
        }
        float fullHealth;
        if (__ifA)
        {
            fullHealth = Util.CalLevelUp(initHealth, healthRatio, __level, TeamA._instance.buff.healthBuff);
        }
        else
        {
            fullHealth = Util.CalLevelUp(initHealth, healthRatio, __level, TeamB._instance.buff.healthBuff);
        }
        if (__health < fullHealth)
        {
            InGameHelper.PopRecoverHealthIcon(__transform.position + new Vector3(0, 10f, 0));
            __health += fullHealth * BaseData.RECOVER_HEALTH_RATIO;
            if (__health > fullHealth)
            {
                __health = fullHealth;
            }
            healthControl.ResetValue(__health);
        }
        Invoke("GrowHealth", BaseData.RECOVER_HEALTH_INTERVAL);
    }

    public override void AddDownForce()
    {
    }
}
