/*
 * A missile that copies its owner's direction, target point and attack stats in Init. It then
 * climbs along its local up axis, speeding up until it passes maxY, and turns once toward the
 * target. Hitting terrain, or a ground-tagged collider on the owner's enemy layer, triggers
 * MakeExplosion, which damages up to MAXHITCNT bodies within ATTACK_RANGE and reports each hit to
 * the owner. It also destroys itself 10 seconds after Init.
 */
using UnityEngine;

public class T5_2_Missle : MonoBehaviour
{
    BaseBody _owner;
    /// <summary>
    /// Reused for every hit. It is reset after each body so one hit's data doesn't carry into the
    /// next.
    /// </summary>
    BeHitInfo beHitInfo = new BeHitInfo();
    byte attackType;
    int attackLayer;
    float attack;
    int _direction;
    Transform _transform;
    Transform _trail;
    Vector3 _tarPos;
    bool isLookAt;
    float speed;
    float normalSpeed;
    /// <summary>
    /// Height the missile must rise above before it turns toward the target.
    /// </summary>
    int maxY = 500;

    public static float ATTACK_RANGE = 50f;
    public static int MAXHITCNT = 3;

    /// <summary>
    /// Stays false until Init runs, so Update and OnTriggerEnter do nothing before then.
    /// </summary>
    bool isMoving;

    void	Awake () {
        _transform = transform;	
        this.gameObject.layer = BaseData.LAYER_VALUE_MISSILE;
	}

    void Start()
    {
        _trail = this.transform.Find("trail");
        // Enables the child named "trail" and spawns a fire effect at its position.
        _trail.active = true;
        ExplosionManager.MakeMissleFire(_trail.position, Quaternion.identity, new Vector2(80f, 80f));
    }

    public void Init(GameObject owner, Vector3 _ownerTarPos)
    {
        _owner = owner.GetComponent<BaseBody>();
        if (_owner != null)
        {
            _direction = _owner.__direction;
            _tarPos = _ownerTarPos;
            attackType = _owner.__attackType;
            // Used as a layer mask: OnTriggerEnter compares it with 1 << layer, and MakeExplosion
            // passes it to OverlapSphere.
            attackLayer = _owner.__enermyLayer;
            attack = _owner.__attack;
        }
        else
            Destroy(this.gameObject);
        speed=100f*BaseData.BASESPEED;
        // The climb starts at 100 * BASESPEED and gains 500 per second in Update while the speed
        // is at or below 5000 * BASESPEED.
        normalSpeed= 5000f*BaseData.BASESPEED;
        isMoving = true;
        isLookAt = false;
        Destroy(this.gameObject, 10);
    }

    public void Aim()
    {
        float eulZ = this.transform.eulerAngles.z;
        Vector3 tarDir = this._tarPos - this.transform.position;
        // Vector3.Angle gives an unsigned angle, so -_direction sets which way the z rotation
        // goes: clockwise for direction 1, counter-clockwise for -1.
        float angle = Vector3.Angle(transform.up, tarDir);
        this.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, eulZ + (-_direction) * angle));
    }

    void OnTriggerEnter(Collider other)
    {
        if (!isMoving) return;
        if (other.gameObject.layer == BaseData.LAYER_VALUE_TERRAIN)
        {
            MakeExplosion();
            return;
        }

        // Only colliders on the owner's enemy layer that also carry the ground tag set it off.
        // Other contacts are passed through.
        if (attackLayer == (1 << other.gameObject.layer) && other.gameObject.tag == BaseData.GROUND_TAG)
        {
            MakeExplosion();
        }
    }

    void MakeExplosion()
    {
        ExplosionManager.MakeExplosionAtPoint(_transform.position);
        ExplosionManager.MakeMissleExploSound(_transform.position);
        // Damage is dealt only to colliders on the enemy layer mask within ATTACK_RANGE, which is
        // 50, of the impact.
        Collider[] colliders = Physics.OverlapSphere(_transform.position, ATTACK_RANGE, attackLayer);
        BaseBody b = null;
        float realPower = 0f;
        int hitCnt = 0;
        if (colliders.Length > 0)
        {
            foreach (Collider c in colliders)
            {
                b = c.gameObject.GetComponent<BaseBody>();
                if (b != null)
                {
                    // The damage multiplier is looked up at attackType + the target's armor type,
                    // so both values together must stay inside REAL_ATTACK_RATIO.
                    realPower = BaseData.REAL_ATTACK_RATIO[attackType + b.__armorType] * attack;
                    UnityEngine.Debug.Log("realPower" + realPower);
                    b.BeHit(realPower, ref beHitInfo);
                    if (_owner != null)
                        _owner.GetHitInfo(beHitInfo);
                    beHitInfo.ResetInfo();
                    hitCnt++;
                    // Colliders without a BaseBody don't count. The loop stops after three damaged
                    // bodies, in the order OverlapSphere returns them.
                    if (hitCnt >= MAXHITCNT)
                        break;
                }
            }
        }

        Destroy(this.gameObject);

    }

    void Update()
    {
        if (!isMoving) return;

        _transform.Translate(Vector3.up * speed * Time.deltaTime);


        
            // Because the check comes before the increase, the final speed can pass normalSpeed by
            // one frame's worth.
            if (speed <= normalSpeed)
            {
                speed += Time.deltaTime * 500f;
            }
            if (!isLookAt)
            {
                // Aim runs only once, on the first frame above maxY. After that the missile keeps
                // flying straight along its new heading.
                if (_transform.position.y > maxY)
                {
                    isLookAt = true;
                    Aim();
                }
            }
            

    }


}
