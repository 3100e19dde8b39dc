/*
 * Carries a tank to the ground. F5 cruises at a fixed height and starts descending once it passes
 * its target's x. It keeps sinking until the CarryObj on its Tank child touches terrain. CarryObj
 * then detaches the tank, initializes it as a standalone unit with the carrier's level and
 * direction, and calls DropTank, which sends the carrier up and away to Die. While the tank is
 * carried, CarryObj also lifts the carrier when terrain lies ahead, and it removes itself after
 * landing so the handover runs once.
 */
using UnityEngine;

public class CarryObj : MonoBehaviour
{
    private Transform __transform;
    static int DETECT_RANGE = 300;
    /// <summary>
    /// The terrain probe starts 50 units below the carried object and reaches DETECT_RANGE units
    /// ahead in the travel direction.
    /// </summary>
    static Vector3 DOWN_DETECT = new Vector3(0, -50, 0);
    static int UP_SPEED = 100;
    void Start()
    {
        __transform = transform;
        BoxCollider boxCollider = GetComponent<BoxCollider>();
        // The collider has zero depth while carried and is restored to a depth of 10 on landing.
        boxCollider.size = new Vector3(boxCollider.size.x, boxCollider.size.y, 0);
    }

    private int __direction;

    public void Init(int direction)
    {
        __direction = direction;
    }

    void Update()
    {
        Debug.DrawRay(__transform.position + DOWN_DETECT, (__transform.TransformDirection(Vector3.right) * __direction) * DETECT_RANGE, Color.yellow);
        // Terrain on the probe line raises the parent carrier by UP_SPEED units per second, about
        // 1.7 units per frame at 60 frames per second, until the line is clear.
        if (Physics.Linecast(__transform.position + DOWN_DETECT, __transform.position + DOWN_DETECT + Vector3.right * DETECT_RANGE * __direction, BaseData.SCAN_LAYER_TERRAIN))
        {
            Debug.Log("!!!!!!!!!");
            __transform.parent.position += Time.deltaTime * UP_SPEED * Vector3.up;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.layer == BaseData.LAYER_VALUE_TERRAIN)
        {
            // The carrier is read before reparenting, because transform.parent changes a few lines
            // below.
            F5 parentArmy = transform.parent.GetComponent<F5>();
            parentArmy.DropTank();
            rigidbody.useGravity = true;
            transform.parent = transform.parent.parent;
            BoxCollider boxCollider = GetComponent<BoxCollider>();
            boxCollider.size = new Vector3(boxCollider.size.x, boxCollider.size.y, 10);
            BaseBody baseBody = transform.GetComponent<BaseBody>();
            // Momentum is cleared before Init so the tank starts as a fresh unit. Team A tanks are
            // also registered with BaseBodyMaker and told to stay in camp with a delay of 0.
            baseBody.StopMomentum();
            baseBody.Init(parentArmy.__level, parentArmy.__direction);
            if (parentArmy.__ifA)
            {
                Debug.Log("--------------------Stay in camp " + Time.time);
                BaseBodyMaker.instance.AddBody(baseBody);
                baseBody.StayInCamp(true, 0);
            }
            // Removing only this component keeps the tank's BaseBody and stops the probe and this
            // handover from running again.
            Destroy(this);
        }
    }
}

public class F5 : BaseBody
{
    public static int initExperience = 200;
    public static float experirenceRatio = 0.1f;
    public static int initHealth = ((int[])BaseData.ARMY_DATA["F5"])[4];
    public static int initHeight = 60;
    /// <summary>
    /// As with the other carrier, the growth slot is in thousandths and is scaled by 0.001.
    /// </summary>
    public static float healthRatio = ((int[])BaseData.ARMY_DATA["F5"])[13] * 0.001f;
    private float _currentSpeed = ((int[])BaseData.ARMY_DATA["F5"])[5];
    private float preDownX;
    public Vector3 _destX;
    private BaseBody tankObj;

    static int DOWN_SPEED = 100;

    public void BuildBody()
    {
        PackedSprite _sprite = GetComponent<PackedSprite>();
        if (__direction == DIRECTION.RIGHT)
        {
            _sprite.SetWindingOrder(SpriteRoot.WINDING_ORDER.CCW);
        }
        else
        {
            _sprite.SetWindingOrder(SpriteRoot.WINDING_ORDER.CW);
        }
        _sprite.SetPlane(SpriteRoot.SPRITE_PLANE.XY);
        // Needs tankObj, so Init must find the Tank child before calling this. The direction is
        // copied onto whichever of BaseT2 or BaseT3 the tank has, and that body is rebuilt to
        // match the carrier.
        if (tankObj.GetComponent<BaseT2>())
        {
            tankObj.GetComponent<BaseT2>().__direction = __direction;
            tankObj.GetComponent<BaseT2>().BuildBody();
        }
        else if (tankObj.GetComponent<BaseT3>())
        {
            tankObj.GetComponent<BaseT3>().__direction = __direction;
            tankObj.GetComponent<BaseT3>().BuildBody();
        }
    }

    private enum DROP_IN_ACTION
    {
        NOT,
        DOING,
        OK
    }

    private DROP_IN_ACTION _dropStatus;

    void Start()
    {
        __transform = transform;
        // Speed is offset by a random integer from -30 to 29 before the BASESPEED scaling, so
        // carriers spawned together move at different speeds.
        _currentSpeed += Random.Range(-30, 30);
        _currentSpeed *= BaseData.BASESPEED;
        __armorType = BaseData.ARMOR_TYPE_B;
        __attackType = BaseData.ATTACK_TYPE_X;
        Vector3 pos = __transform.position;
        pos.y = initHeight;
        __transform.position = pos;
    }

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
        // The Tank child must carry both a BaseBody and a CarryObj; CarryObj gets the direction so
        // its probe looks ahead.
        tankObj = transform.Find("Tank").GetComponent<BaseBody>();
        tankObj.GetComponent<CarryObj>().Init(direction);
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
            __health = Util.CalLevelUp(initHealth, healthRatio, __level, TeamB._instance.buff.healthBuff);
            __enermyLayer = TeamB.hitLayer;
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

        enabled = true;
    }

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
            // Heading right (direction 1) with preDownX 300, the descent starts on the first frame
            // x exceeds 300; after that only tweens move the carrier.
            if ((__direction < 0 && __transform.position.x < preDownX)
                || (__direction > 0 && __transform.position.x > preDownX))
            {
                _dropStatus = DROP_IN_ACTION.DOING;
                // When this tween ends, GoDown keeps the carrier sinking.
                iTween.MoveTo(gameObject, iTween.Hash("position", _destX,
                    "easetype", iTween.EaseType.linear,
                    "speed", DOWN_SPEED,
                    "oncomplete", "GoDown",
                    "oncompletetarget", gameObject));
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

    /// <summary>
    /// Sinks linearly toward y -500; DropTank, called by CarryObj on terrain contact, stops this
    /// tween.
    /// </summary>
    private void GoDown()
    {
        iTween.MoveTo(gameObject, iTween.Hash("y", -500,
            "easetype", iTween.EaseType.linear,
            "speed", DOWN_SPEED));
    }

    public void FlyUp()
    {
    }

    public void FlyDown()
    {
    }

    /// <summary>
    /// The Line child is removed and the descent tween stopped before the carrier leaves. After 1 s
    /// it moves 150 units forward and 240 up, and Die runs when the move ends.
    /// </summary>
    public void DropTank()
    {
        Destroy(transform.Find("Line").gameObject);
        iTween.Stop(gameObject);
        iTween.MoveBy(gameObject, iTween.Hash(
            "x", __direction * 150,
            "y", 240,
            "speed", DOWN_SPEED,
            "delay", 1f,
            "easetype", iTween.EaseType.easeInCubic,
            "oncomplete", "Die",
            "oncompletetarget", gameObject));
        iTween.RotateBy(gameObject, iTween.Hash("z", -0.06 * __direction,
            "easetype", iTween.EaseType.easeOutQuart,
            "speed", 3,
            "time", 3f,
            "delay", 1f));
    }

    private void Die()
    {
        Destroy(gameObject);
    }

    #region Walk
    public override void StartWalk()
    {
        HideHealthBar(true);
    }

    private void StopWalk()
    {
        __ifWalking = false;
    }
    #endregion

    #region Fight
    /// <summary>
    /// Hits on an already dead unit report no kill. Damage is clamped at zero, so 30 health hit by
    /// 45 ends at 0 and fills in the kill info.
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
            // Kill experience is the current upgrade price scaled by KILLED_EXPADD_RATIO.
            _beHitInfo.exp = Util.GetUpgradePriceWithNameAndLevel("F5", __level) * BaseData.KILLED_EXPADD_RATIO;

            _beHitInfo.power = Util.GetArmyAttr("F5", ARMY_ATTR.PROVIDE_POWER);
            _beHitInfo.hitPos = __transform.position;

            ExplosionManager.MakeT_DieEmitterAtPoint(__transform.position, __transform.rotation);
            ExplosionManager.PlayDieTSound(__transform.position);

            Destroy(gameObject);
        }
    }
    #endregion

    #region Upgrade
    public override void AddExp(float _expGet)
    {
        __exp += _expGet;
        float currentUpgradePrice = Util.GetUpgradePriceWithNameAndLevel("F5", __level);
        // An upgrade spends its price from the experience; the leftover stays for the next level.
        if (__exp >= currentUpgradePrice && __level < BaseData.MAX_LEVEL_INGAME)
        {
            __exp -= currentUpgradePrice;
            if (__ifA)
            {
                // Only team A earns gold, derived from the PROVIDE_POWER attribute.
                int goldAdd = Util.GetArmyAttr("F5", ARMY_ATTR.PROVIDE_POWER) * BaseData.UPGRADE_ADD_GOLD_RATIO;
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
    private void NearBasecamp()
    {
        isNearBasecamp = true;
        // Cancelling first keeps a single GrowHealth loop however often this runs.
        CancelInvoke("GrowHealth");
        Invoke("GrowHealth", BaseData.RECOVER_HEALTH_INTERVAL);
    }

    private void FarBasecamp()
    {
        isNearBasecamp = false;
    }
    #endregion

    /// <summary>
    /// Full health is recomputed from the current level and team buff on each tick, and each tick
    /// adds RECOVER_HEALTH_RATIO of it, clamped to the cap. The method reschedules itself until
    /// FarBasecamp clears the flag.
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
