/*
 * Base behaviour for a flying unit (tagged SKY_TAG) that walks sideways at a fixed height, finds
 * enemies ahead, aims a rotating gun and fires. Init sets team-dependent stats, layers, the
 * minimap entry and the health bar. Update then switches each frame between aiming, recovering the
 * gun and walking, and between calls it sometimes searches for a target. Aim checks the target and
 * rotates the gun either instantly or through an iTween whose completion callback calls Fire,
 * which applies the damage. BeHit, AddExp/Upgrade and the Invoke-driven GrowHealth loop handle
 * damage, levelling and healing near the base camp.
 */
using UnityEngine;

public abstract class BaseF1 : BaseBody
{
    protected BaseF1()
	{}
	
	private static float ATTACK_MAX_ANGEL = 90;
    public static float ATTACK_INTERVAL = 0.2f * BaseData.ATTACK_INTERVAL;
	private static byte _BULLET_COUNT = 1;
    public static int initExperience = 100;
    public static float experirenceRatio = 0.1f;
    private static byte initHeight = 72;
	/// <summary>
	/// Per-instance copies of the attack range (index 3 of the F1 row) and speed (index 5). Start
	/// multiplies them by the global base factors, so they are only final after Start has run.
	/// </summary>
	private float _attackRange = ((int[])BaseData.ARMY_DATA["F1"])[3];
    private float _currentSpeed = ((int[])BaseData.ARMY_DATA["F1"])[5];

    /// <summary>
    /// Level-1 health and attack come from the F1 row of ARMY_DATA. The growth ratios are stored in
    /// thousandths and scaled by 0.001, so a stored 50 becomes 0.05.
    /// </summary>
    public static int initHealth = ((int[])BaseData.ARMY_DATA["F1"])[4];
    public static float healthRatio = ((int[])BaseData.ARMY_DATA["F1"])[13] * 0.001f;
	
    public static int initAttack = ((int[])BaseData.ARMY_DATA["F1"])[1];
	public static float attackRatio = ((int[])BaseData.ARMY_DATA["F1"])[14] * 0.001f;
	
	private Transform gunTrans;
    private Transform firePos;
	/// <summary>
	/// Time of the last muzzle flash and sound. It limits how often the effects play, while damage
	/// is still applied on every Fire.
	/// </summary>
	private float lastMakeGunFireTime;

    public virtual void BuildBody() { }

    /// <summary>
    /// Lays out the body, gun and fire point and sets the sprite winding order from __direction. It
    /// then stops any gun tween, zeroes the gun rotation and drops the current target, so an old
    /// aim never carries over to the new layout.
    /// </summary>
    public void ResetSpritesPosition(Vector3 bodyLocalPosition, Vector3 gunSpriteOffset, Vector3 gunLocalPosition, Vector3 firePosLocalPosition)
    {
        // The child transforms are looked up lazily, so this also works when it is called before
        // Init has cached them.
        if (gunTrans == null)
        {
            this.gunTrans = this.__transform.Find("gun");
        }
        if (firePos == null)
        {
            this.firePos = this.__transform.Find("gun/firePos");
        }
        Transform bodyTrans = transform.Find("body");
        bodyTrans.localPosition = bodyLocalPosition;
        gunTrans.GetComponent<PackedSprite>().SetOffset(gunSpriteOffset);
        gunTrans.localPosition = gunLocalPosition;
        this.firePos.localPosition = firePosLocalPosition;
        
        if (this.__direction == DIRECTION.RIGHT)
        {
            gunTrans.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CCW);
            bodyTrans.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CCW);
        }
        else
        {
            gunTrans.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CW);
            bodyTrans.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CW);
        }
        gunTrans.GetComponent<PackedSprite>().SetPlane(SpriteRoot.SPRITE_PLANE.XY);
        bodyTrans.GetComponent<PackedSprite>().SetPlane(SpriteRoot.SPRITE_PLANE.XY);

        iTween.Stop(gunTrans.gameObject);
        gunTrans.localRotation = Quaternion.Euler(Vector3.zero);
		__attackTarget = null;
    }


    // Use this for initialization
    void Start() {
        this._currentSpeed *= BaseData.BASESPEED;
		this._attackRange *= BaseData.BASE_ATTACK_RANGE;
        this.__armorType = BaseData.ARMOR_TYPE_B;
        this.__attackType = BaseData.ATTACK_TYPE_X;
    }

    public override void Init(byte level, int direction)
    {
		// Right-facing units belong to side A. Side B units ignore move commands.
		__ifA = (direction == DIRECTION.RIGHT);
        this.__level = level;
        this.__direction = direction;
        this.__ifWalking = true;
		this.isForceStop = false;
		this.ignoreMoveCommand = !__ifA;

        this.__exp = 0;
        Vector3 pos = this.__transform.position;
        // Random.Range with int arguments excludes the upper bound, so the height falls between 62
        // and 81.
        pos.y = initHeight + Random.Range(-10, 10);
        this.__transform.position = pos;
        if (direction == DIRECTION.RIGHT)
        {
            // Team A takes its enemy layer and level buffs from TeamA, and anything else uses
            // TeamB. Only side A plays the build sound.
            this.__enermyLayer = TeamA.hitLayer;
			__attack = Util.CalLevelUp(initAttack, attackRatio, __level, TeamA._instance.buff.attackBuff);
			__health = Util.CalLevelUp(initHealth, healthRatio, __level, TeamA._instance.buff.healthBuff);
            MiniMap._instance.teamATrans2.Add(this.GetInstanceID(), __transform);
			So.und.playSound(Resources.Load("Sound/2_Build/F1") as AudioClip);
        }
        else
        {
            this.__enermyLayer = TeamB.hitLayer;
			__attack = Util.CalLevelUp(initAttack, attackRatio, __level, TeamB._instance.buff.attackBuff);
			__health = Util.CalLevelUp(initHealth, healthRatio, __level, TeamB._instance.buff.healthBuff);
            MiniMap._instance.teamBTrans2.Add(this.GetInstanceID(), __transform);
        }

        this.gameObject.tag = BaseData.SKY_TAG;
        this.gameObject.layer = __ifA ? BaseData.LAYER_VALUE_A : BaseData.LAYER_VALUE_B;
		
        if (this.__level > 1)
        {
            this.SetupLevel(15);
        }
        // Starting at minus one interval means Time.time minus this value exceeds the interval as
        // soon as Time.time is positive, so the first shot is not delayed.
        this.__lastAttackTime = -ATTACK_INTERVAL;
        //Find Parts
        this.gunTrans = this.__transform.Find("gun");
        this.firePos = this.__transform.Find("gun/firePos");

        // BuildBody runs after the gun and fire point are cached, so an override can use them.
        this.BuildBody();
		
        this.healthControl = InGameHelper.CreateHealthBar(__transform.position);
        this.healthControl.Init(__health, base.transform, new Vector2(0f, 23f));
        base.enabled = true;
    }

    void Update()
    {
        // While a target is held but the interval has not elapsed, control falls to the else
        // branch. FindTarget returns at once there, and the unit stays stopped because StopWalk
        // cleared __ifWalking.
        if (__attackTarget && Time.time - __lastAttackTime > ATTACK_INTERVAL)
        {
            this.StopWalk();
            this.Aim();
            return;
        }
        else if (null == __attackTarget && !this.__ifWalking)
        {
            this.RecoverGun();
            this.StartWalk();
            return;
		}
		else
		{
			// Util.RandomFrameLimit gates the physics search so it does not run on every frame.
			if(Util.RandomFrameLimit())
				this.FindTarget();
		}

        if (this.__ifWalking && !this.isStopByCamp && !this.isForceStop)
        {
            this.__transform.Translate(Vector3.right * this.__direction * this._currentSpeed * Time.deltaTime);
        }

    }

    public void OnDestroy()
    {
        if (MiniMap._instance != null)
        {
			MiniMap._instance.RemoveTrans2(this.__ifA, this.GetInstanceID());
        }

        if (this.healthControl != null)
        {
            this.healthControl.InnerDestroy();
        }
    }

    /// <summary>
    /// Takes the first collider within range on the enemy layer that has no terrain between it and
    /// the gun and lies ahead in the facing direction. It ignores tags, so both ground and sky
    /// units qualify.
    /// </summary>
    private void FindTarget()
    {
         if (null != this.__attackTarget)
            {
                return;
            }
            Debug.DrawRay(__transform.position, __transform.TransformDirection(Vector3.right) * this.__direction * this._attackRange, Color.yellow);
            Collider[] hitColliders = Physics.OverlapSphere(this.transform.position, this._attackRange, this.__enermyLayer);
			for (int l = 0; l < hitColliders.Length; l++)
            {
				if(!Physics.Linecast(this.gunTrans.position,hitColliders[l].transform.position,BaseData.SCAN_LAYER_TERRAIN))
				{
					// The x offset times the direction is positive only in front: facing left
					// (-1), a target at dx = -30 gives 30 > 0.
					if (0 < (hitColliders[l].transform.position.x - this.__transform.position.x) * this.__direction)
                    {
                        this.__attackTarget = hitColliders[l].transform;
                        break;
                    }
				}
            }
    }
    private void Aim()
    {
		// The target is dropped if it is behind the gun, out of range or inactive. It is also
		// dropped if it has moved to this unit's own layer.
		if ((__attackTarget.position.x - gunTrans.position.x) * this.__direction < 0
			|| !Util.IsInAttackRange(__transform.position, __attackTarget.position, _attackRange)
			|| !__attackTarget.gameObject.active)
		{
			this.__attackTarget = null;
			return;
		}
		if (__attackTarget.gameObject.layer == this.gameObject.layer)
	    {
	        this.__attackTarget = null;
	        return;
		}
		// The terrain linecast is repeated only when the target or this unit has moved away from
		// the cached positions. Otherwise the last line-of-sight result is reused.
		if (!Util.IsNearPos(__attackTarget.position, __tarPrePos) || !Util.IsNearPos(__transform.position, __prePos))
		{
			if(Physics.Linecast(gunTrans.position, __attackTarget.position,BaseData.SCAN_LAYER_TERRAIN))
			{
				__attackTarget = null;
				return;
			}
			__prePos = __transform.position;
			__tarPrePos = __attackTarget.position;
		}
		
		Vector3 tarPos = __attackTarget.position;
        Vector3 gunPos = gunTrans.position;
		
        // The attack time is stamped before any rotation starts, so Update does not call Aim again
        // while a tween is still turning the gun.
        this.__lastAttackTime = Time.time;

        tarPos.z = 0;
        gunPos.z = 0;

        float ang = this.CalAng(gunPos, tarPos, __direction);

        // The smooth rotation runs only when the gun is on screen and Util says the angle change
        // needs it. The tween's oncomplete then calls Fire on this object, and otherwise the gun
        // snaps to the angle and fires immediately.
        if (Util.IsVisiableInMainCamera(gunPos) && Util.IsNeedToRotateSmooth(this.gunTrans.rotation.eulerAngles.z, ang))
        {
            iTween.RotateTo(gunTrans.gameObject, iTween.Hash
            (
                "easetype", iTween.EaseType.linear,
                "z", ang,
                "speed", 60,
                "oncompletetarget", this.gameObject,
                "oncomplete", "Fire"
            )
            );
        }
        else
        {
			gunTrans.rotation = Quaternion.Euler (new Vector3(0, 0, ang));
            this.Fire();
        }
    }
    private void RecoverGun()
    {
        if (!Util.IsVisiableInMainCamera(gunTrans.position) || Util.IsSmallAngle(gunTrans.localRotation.eulerAngles.z))
        {
            gunTrans.localRotation = Quaternion.Euler(Vector3.zero);
        }
        else
        {
            iTween.RotateTo(gunTrans.gameObject, iTween.Hash("rotation", new Vector3(0, 0, 0), "speed", 60, "delay", 0.5f, "islocal", true));
        }
    }

    public void Fire()
    {
		// A target cleared while the rotation tween was running arrives here as null.
		if(null == this.__attackTarget)
		{
			return;
		}
		
        if (Time.time - this.lastMakeGunFireTime > Util.GetGunFireInterval() )
        {
            this.lastMakeGunFireTime = Time.time;
			ExplosionManager.MakeGunFire(this.firePos.position - Vector3.forward, this.firePos.rotation, new Vector2(25, 25), this.__direction);
			So.und.PlayClipCycle("Sound/4_Fire/F1", this.firePos.position);
        }
		
		// The damage is split across bullets, and with _BULLET_COUNT at 1 the whole attack goes
		// into one simulated hit.
		SimulateBulletHit(__attackTarget, _BULLET_COUNT, __attack/_BULLET_COUNT);
		
        // Visible spark bullets are spawned only when the fire point or the target is where
        // Util.WhereThePos returns 0.
        if (Util.WhereThePos(this.firePos.position) == 0 || Util.WhereThePos(__attackTarget.position) == 0)
        {
            BulletManager._instance.SparkMany(true, this.gameObject, this.firePos.position, __attackTarget.position, this.firePos.rotation, _BULLET_COUNT, __attack/_BULLET_COUNT);
        }

        // The emitter sits 10 units behind the fire point along its right axis, mirrored by
        // direction.
        ExplosionManager.MakeBulletEmitterAtPoint(this.firePos.position - this.__direction * this.firePos.right * 10, 3, 3, 1, 1);
		
		this.HideHealthBar(false);
    }

    /// <summary>
    /// Returns the gun's z angle toward the target, or 0 when the target is behind. For a gun at
    /// (0,0), a target at (10,10) facing right gives atan(1) = 45. A target at (-10,10) facing left
    /// gives -45, because the sign flips for direction -1. Directly above or below, the slope is
    /// infinite and Atan gives 90.
    /// </summary>
    private float CalAng(Vector3 curPos, Vector3 tarPos, int dir)
    {
        if (dir * (tarPos.x - curPos.x) < 0)
        {
            return 0;
        }
        float slope = Mathf.Abs((tarPos.y - curPos.y) / (tarPos.x - curPos.x));
        float ang = Mathf.Atan(slope) * Mathf.Rad2Deg;
        float finalAng = 0;
        if (ang > ATTACK_MAX_ANGEL)
        {
            ang = ATTACK_MAX_ANGEL;
        }
        switch (dir)
        {
            case 1:
                if (tarPos.y > curPos.y)
                {
                   finalAng = ang;
                }
                else
                {
                    finalAng = -ang;
                }
                break;

            case -1:
                if (tarPos.y > curPos.y)
                {
                    finalAng = -ang;
                }
                else
                {
                    finalAng = ang;
                }
                break;
        }
        return finalAng;
    }
    //-------------------- states ---------------------
    public override void StartWalk()
    {
        this.__ifWalking = true;
		this.HideHealthBar(true);
    }
    private void StopWalk()
    {
        this.__ifWalking = false;
    }
	public override void BeHit(float _power, ref BeHitInfo _beHitInfo)
	{
		// A unit already at zero health reports no kill, so a second hit on a dying unit gives no
		// reward.
		if (this.__health <= 0)
        {
            _beHitInfo.isKill = false;
            return;
        }

        // Damage larger than the remaining health floors it at 0 rather than going negative.
        if (this.__health >= _power)
        {
            this.__health -= _power;
        }
        else
        {
            this.__health = 0;
        }
		this.HideHealthBar(false);
        healthControl.ResetValue(__health);
		
		if (this.__health <= 0)
        {
            _beHitInfo.isKill = true;
            // The killer's experience is this unit's upgrade price at its current level scaled by
            // KILLED_EXPADD_RATIO.
            _beHitInfo.exp = Util.GetUpgradePriceWithNameAndLevel("F1", __level)*BaseData.KILLED_EXPADD_RATIO;
            _beHitInfo.power = Util.GetArmyAttr("F1", ARMY_ATTR.PROVIDE_POWER);
            _beHitInfo.hitPos = __transform.position;

            ExplosionManager.MakeT_DieEmitterAtPoint(this.__transform.position, this.__transform.rotation);
            ExplosionManager.PlayDieTSound(this.__transform.position);
            Destroy(this.gameObject);
        }
        else if (!this.__ifA && __attackTarget == null && this.isInCamp)
        {
            MiniMap._instance.TeammateNeedHelpAtPoint(this.__transform.position);
        }
	}
	//-------------------------- exp, level up ---------------------------
	public override void AddExp(float _expGet)
    { 
        // At most one level is gained per call, and the upgrade price is spent from the experience
        // while the leftover stays. Side A also earns gold for the level.
        this.__exp += _expGet;
        float upgradePrice = Util.GetUpgradePriceWithNameAndLevel("F1", __level);
        if (this.__exp >= upgradePrice && this.__level < BaseData.MAX_LEVEL_INGAME)
        {
            this.__exp -= upgradePrice;
            if (this.__ifA)
            {
                int goldAdd = Util.GetArmyAttr("F1", ARMY_ATTR.PROVIDE_POWER) * BaseData.UPGRADE_ADD_GOLD_RATIO;
                Player._instance.AddGold(goldAdd);
                InGameHelper.PopGoldAddText(this.__transform.position, goldAdd);
            }
            this.Upgrade();
        };
    }
	/// <summary>
	/// Only attack is recalculated for the new level. Current health is left as it is, and
	/// GrowHealth later heals toward the new level's maximum.
	/// </summary>
	private void Upgrade()
    {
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
        // The fade helper is added on first use and reused on later calls.
        SpriteFadeHelper spriteFadeHelper = this.GetComponent<SpriteFadeHelper>();
        if(spriteFadeHelper == null)
			spriteFadeHelper = this.gameObject.AddComponent<SpriteFadeHelper>();
        spriteFadeHelper.FadeSprite(isHide);
        this.HideHealthBar(isHide);
    }
	
	//---------------  health recover when in basecamp------------
    private void NearBasecamp()
    {
        this.isNearBasecamp = true;
        // Cancelling first keeps repeated camp entries from stacking several heal timers.
        this.CancelInvoke("GrowHealth");
        this.Invoke("GrowHealth", BaseData.RECOVER_HEALTH_INTERVAL);
    }
    private void FarBasecamp()
    {
        this.isNearBasecamp = false;
    }
    /// <summary>
    /// Heals one step and reschedules itself every RECOVER_HEALTH_INTERVAL until isNearBasecamp
    /// turns false. Each step adds RECOVER_HEALTH_RATIO of the level's maximum, capped at it: with
    /// a maximum of 200 and a ratio of 0.1, health 190 becomes 200 rather than 210.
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
            this.healthControl.ResetValue(this.__health);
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
	public override void AddDownForce()
	{
	}
}
