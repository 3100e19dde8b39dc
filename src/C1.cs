/*
 * Implements a firing unit on top of BaseBody. Its base stats come from BaseData.ARMY_DATA["C1"].
 * Init sets team and layers from the direction, builds the gun sprite and health bar, and starts a
 * repeating GrowHealth. Update runs only while the component is enabled. AddSoldier turns it on,
 * and DeleteSoldier turns it off when the soldier count returns to zero. Each Update does one of
 * three things: it aims at the current target once the attack interval has passed and the target
 * is in range; it returns the gun to rest; or, on some frames, it searches for a new target. Aim
 * either snaps the gun and calls Fire or tweens the gun and lets iTween call Fire. BeHit lowers
 * health and, on death, fills the kill info, raises DestroyEvent and destroys the object.
 */
using UnityEngine;


/**
 * EasyMotion 2D body prefab has predefined tags, layers and components.
 * And it can intergate after-effects of explosions and guns.
 * 
 * It also has the ability of controlling animations, and it will n ever control
 * weapon from TranslatingBehaviour.
 * */
public class C1 : BaseBody {
    public delegate void DestroyEventHandler();
    /// <summary>
    /// Raised from BeHit when health reaches zero, just before the GameObject is destroyed.
    /// </summary>
    public event DestroyEventHandler DestroyEvent;
	//attributes of tank

	public static float ATTACK_INTERVAL = 0.25f * BaseData.ATTACK_INTERVAL;
	public static int initExperience=100;
	public static float experirenceRatio=0.1f;
	private static byte _BULLET_COUNT = 1;
	/// <summary>
	/// ARMY_DATA["C1"] is read as an int array: index 4 is health, 1 is attack and 3 is range.
	/// </summary>
	public static int initHealth = ((int[])BaseData.ARMY_DATA["C1"])[4];
	public static float healthRatio=0.1f;
	public static int initAttack = ((int[])BaseData.ARMY_DATA["C1"])[1];
	public static float attackRatio=0.1f;


	/// <summary>
	/// Scaled once by BASE_ATTACK_RANGE in Awake.
	/// </summary>
	private float _attackRange = ((int[])BaseData.ARMY_DATA["C1"])[3];

	//waeponry and bullet
	Transform gunTrans;
	Transform firePos;
	// item lv
	private bool isFiring = false;
	/// <summary>
	/// Time of the last muzzle effect and sound, used to throttle them separately from damage.
	/// </summary>
	private float lastMakeGunFireTime=0f;
	
	private int soldierCnt=0;
	public CntsControl cntsControl;
	
	/// <summary>
	/// Places the fire point 38 units along the facing direction and mirrors the gun sprite offset
	/// and winding order. A direction other than RIGHT or -1 leaves the sprite settings as they
	/// were. The soldier count and its display are reset to zero.
	/// </summary>
	public void BuildBody() {
		Transform gun = transform.Find("gun");
		gun.localPosition = Vector3.zero;
		gun.Find("firePos").localPosition = new Vector3(38 * __direction, 4, 0);

		if (__direction == DIRECTION.RIGHT) {
			gun.GetComponent<PackedSprite>().SetOffset(new Vector3(4, 6, 0));
			gun.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CW);

		}else if(__direction==-1){
			gun.GetComponent<PackedSprite>().SetOffset(new Vector3(-4, 6, 0));
			gun.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CCW);
		}
		
		gun.GetComponent<PackedSprite>().SetPlane(SpriteRoot.SPRITE_PLANE.XY);
		
        soldierCnt = 0;
        cntsControl = transform.Find("cnts").GetComponent<CntsControl>();
        cntsControl.ShowCnt(soldierCnt);
        cntsControl.transform.localPosition = new Vector3(-2, 22, 0);
	}
   	
   	/// <summary>
   	/// Sets the bar's current and full value, so the new value counts as 100 percent.
   	/// </summary>
   	public void ResetHealth(float __healthValue) {
   	    __health = __healthValue;
   	    healthControl.ResetValue(__health);
   	    healthControl.SetFullValue(__health);
   	}

	/// <summary>
	/// RIGHT puts the body on team A and makes it scan for team B; -1 does the reverse. The body is
	/// then rebuilt, which also resets the soldier count.
	/// </summary>
	public override void ResetDirection(int dir) {
		__direction=dir;
		if (__direction == DIRECTION.RIGHT) {
			__ifA = true;
			gameObject.layer = BaseData.LAYER_VALUE_A;
			__enermyLayer = (ushort)BaseData.SCAN_LAYER_B;
			
		} else if(__direction==-1){
			__ifA = false;
			gameObject.layer = BaseData.LAYER_VALUE_B;
			__enermyLayer = (ushort)BaseData.SCAN_LAYER_A;
		}
		isFiring = false;
		BuildBody();
	}

	void Awake() {
		__transform = transform;
		_attackRange *= BaseData.BASE_ATTACK_RANGE;
		__armorType = BaseData.ARMOR_TYPE_C;
		__attackType = BaseData.ATTACK_TYPE_X;
	}

	// Use this for initialization
	public override void Init(byte level, int direction) {
	    __level = level;
		__direction = direction;
		ignoreCamp = true;
		__exp = 0f;
		__attack = initAttack;
	
		__health = initHealth;
		ignoreCamp = true;
		ignoreMoveCommand = true;
		ResetDirection(direction);
        gameObject.tag = BaseData.GROUND_TAG;
		
		// Starting at minus one interval makes the first interval check in Update pass at once.
		__lastAttackTime = -ATTACK_INTERVAL;
		
		gunTrans = __transform.Find("gun");
		firePos = __transform.Find("gun/firePos");
		
		// The bar is created at the body position and initialised with a 16-unit vertical offset.
		healthControl = InGameHelper.CreateHealthBar(__transform.position);
		healthControl.Init(__health, transform, new Vector2(0, 16));
		
        if (direction == DIRECTION.RIGHT) {
            So.und.playSound(Resources.Load("Sound/2_Build/C1_C2_C3") as AudioClip);
        }
		// Stays idle until AddSoldier enables it.
		enabled = false;
		
		// GrowHealth runs every RECOVER_HEALTH_INTERVAL seconds for the life of the object.
		InvokeRepeating("GrowHealth", BaseData.RECOVER_HEALTH_INTERVAL, BaseData.RECOVER_HEALTH_INTERVAL);
	}
	
	public void EnableC1(bool status){
		enabled = status;
	}

	// Update is called once per frame
	void Update() {
		if (__attackTarget ) {
		    /// If still has time to recover gun from last firing
			if (Time.time - __lastAttackTime > ATTACK_INTERVAL) {
			    
			    // A target that moved out of range is dropped by RecoverGun, which also clears
			    // __attackTarget.
			    if (Util.IsOutOfRange(__transform.position, __attackTarget.position, _attackRange) == false) {
			        /// Avoid __attackTarget be destroyed when Unit.HP == 0
			        isFiring = true;
		            Aim();
		        }else {
		            isFiring = false;
		            RecoverGun();
		        }
		    }
		}else if (isFiring) {
		    /// Already released the Unit from range, and still need to recover the Gun!
		    isFiring = false;
		    RecoverGun();

		}else {
    		// Scans only on frames where Util.RandomFrameLimit returns true, so the sphere query
    		// does not run every frame.
    		if (Util.RandomFrameLimit()) {
    		    FindTarget();
    		}
		}
	}
	
	/// <summary>
	/// Takes the first enemy collider in range that has no terrain between it and the gun and lies
	/// ahead of the facing. For example, with direction 1 the target x must be greater than this
	/// body's x.
	/// </summary>
	void FindTarget() {
        /// No aim for recover the Gun
        if (__attackTarget != null) {
            return;
        }
        
		Debug.DrawRay(__transform.position, __transform.TransformDirection(Vector3.right) * __direction * _attackRange, Color.yellow);
		
            Collider[] cols = Physics.OverlapSphere(__transform.position, _attackRange, __enermyLayer);
            
            if (cols.Length > 0) {
                for (int a = 0; a < cols.Length; a++) {
                    if (!Physics.Linecast(gunTrans.position, cols[a].transform.position, BaseData.SCAN_LAYER_TERRAIN)) {
                        /// Find unit only in front of base, on behind!
                        if ( (cols[a].transform.position.x - __transform.position.x) * __direction > 0) {
                            __attackTarget = cols[a].transform;
                            return;
                        }
                    }
                }
            }
	}

	//rotation
	void Aim() {
		// The terrain line check runs again only when the target has moved away from its last
		// cached position, and the new position is then cached.
		if (!Util.IsNearPos(__attackTarget.position, __tarPrePos)) {
		    // This is for avoiding Base is shooting when player is next to Base across terrain!
		    if (Physics.Linecast(__transform.position, __attackTarget.position, BaseData.SCAN_LAYER_TERRAIN)) {
		        __attackTarget = null;
		        return;
		    }
		    
		    __tarPrePos = __attackTarget.position;
		}

        /// Avoid Unit is shooting Unit in same layer!
        if (__attackTarget.gameObject.layer == gameObject.layer) {
            __attackTarget = null;
            return;
        }

        /// Avoid targeting on the opposite direction, some enemy may be running cross over the line!
        if ((__attackTarget.position.x - gunTrans.position.x) * __direction < 0) {
            __attackTarget = null;
            return;
        }

		Vector3 tarPos = __attackTarget.position;
		Vector3 curPos = gunTrans.position;
		tarPos.z = 0;
		curPos.z = 0;

		// The interval is measured from the start of aiming, even when Fire waits for the rotation
		// tween.
		__lastAttackTime = Time.time;
		float body_ang=CalAng(curPos, tarPos, __direction);
		//this bit can eliminate Aim issue, may cause performance issue
		if(Util.IsVisiableInMainCamera(curPos)==false ||
		Util.IsNeedToRotateSmooth(gunTrans.rotation.eulerAngles.z, body_ang)==false) {
			
			gunTrans.rotation = Quaternion.Euler(new Vector3(0, 0, body_ang));
			Fire();
		}else {
		    /// easetype uses linear is Important! Since gun will finally be set as local rotation 0!!
			iTween.RotateTo(gunTrans.gameObject, iTween.Hash("easetype", iTween.EaseType.linear, "rotation", new Vector3(0, 0, body_ang), "speed", 30, "oncompletetarget", gameObject, "oncomplete", "Fire"));
		}

	}

	/// <summary>
	/// Clears the target and returns the gun to local rotation zero, snapping when it is off screen
	/// or near zero. The health bar is hidden once the gun is at rest.
	/// </summary>
	private void RecoverGun(){
        __attackTarget=null;
		if (Util.IsVisiableInMainCamera(gunTrans.position) ==false  || Util.IsSmallAngle(gunTrans.localRotation.eulerAngles.z)) {
			gunTrans.localRotation = Quaternion.Euler(Vector3.zero);
			HideHealthBarNow();
		} else {
            iTween.RotateTo(gunTrans.gameObject, iTween.Hash("rotation", new Vector3(0, 0, 0), "speed", 30,  "delay", 0.5f, "islocal", true, "oncompletetarget", gameObject, "oncomplete", "HideHealthBarNow"));
		}
	}
	
	public void HideHealthBarNow() {
	    /// NEVER disable healthControl, it will never initiate again!!!
        HideHealthBar(true);
	}
	
	/// <summary>
	/// Fire can run later as an iTween callback, so the target is checked again for null, inactive
	/// or out of range before damage.
	/// </summary>
	public void Fire() {
		if (__attackTarget == null) {
			return;
		}
	    if (__attackTarget.gameObject.active==false || 
		Util.IsInAttackRange(__transform.position, __attackTarget.position, _attackRange) == false) {
			__attackTarget = null;
			return;
		}
		
		if (Util.IsVisiableInMainCamera(gunTrans.position)) {
      	   iTween.PunchPosition(gunTrans.gameObject, iTween.Hash("amount", gunTrans.right * -0.7f * __direction, "time", 0.4f,"islocal", true));
		}
		
		if (firePos != null && __attackTarget != null) {
			// Damage is applied at once. Per-bullet power is attack divided by bullet count, so
			// with one bullet the whole __attack hits.
			SimulateBulletHit(__attackTarget, _BULLET_COUNT, (__attack)/_BULLET_COUNT );
            // Spark visuals are spawned only when Util.WhereThePos returns 0 for the fire point or
            // the target.
            if (Util.WhereThePos(firePos.position) == 0 || Util.WhereThePos(__attackTarget.position) == 0) 
            BulletManager._instance.SparkMany(true, gameObject, firePos.position, __attackTarget.position,
            firePos.rotation, _BULLET_COUNT, (__attack)/_BULLET_COUNT);
            
            // Muzzle flash and sound are limited to one per Util.GetGunFireInterval seconds,
            // however often Fire runs.
            if (Time.time - lastMakeGunFireTime > Util.GetGunFireInterval()) {
                lastMakeGunFireTime = Time.time;
                	ExplosionManager.MakeGunFire(firePos.position-Vector3.forward,firePos.rotation,new Vector2(25,25), __direction);
                So.und.PlayClipCycle("Sound/4_Fire/C1", firePos.position);
            }

		    ExplosionManager.MakeBulletEmitterAtPoint(firePos.position - __direction*(firePos.right*50f)
		    + firePos.up* 20f,  3, 3,  
		    _BULLET_COUNT ,  _BULLET_COUNT , -__direction * 20);
		    
        }
		
		/// Gun is firing, so cancel controling of healthbar
        HideHealthBar(false);
	}

	/// <summary>
	/// Returns 0 for a target behind the facing direction. Otherwise it uses atan(|dy/dx|) in
	/// degrees and sets the sign from target height and direction. Gun at (0,0), target at (10,10),
	/// dir 1 gives 45. Target at (-10,10), dir -1 gives -45. When dx is 0 the float division gives
	/// infinity and the angle is 90.
	/// </summary>
	float CalAng(Vector3 curPos, Vector3 tarPos, int dir) {
		if (dir * (tarPos.x - curPos.x) < 0) {
			return 0.0f; 
		}

		float _div = Mathf.Abs((tarPos.y - curPos.y) / (tarPos.x - curPos.x));
		float _bodyAng = Mathf.Atan(_div) * Mathf.Rad2Deg;
		float _ang = 0.0f;
		switch (dir) {
			case 1:
				if (tarPos.y > curPos.y) _ang = _bodyAng;
				else _ang = -_bodyAng;
				break;
			case -1:
				if (tarPos.y > curPos.y) _ang = -_bodyAng;
				else _ang = _bodyAng;
				break;
		}
		return _ang;
	}
	
	public override void StartWalk() {
		__ifWalking = true;
	}

	void StopWalk() {
		__ifWalking = false;
	}

	/// <summary>
	/// A body already at zero health reports no kill, so it cannot be credited twice. Health is
	/// clamped at zero, never negative.
	/// </summary>
	public override void BeHit(float _power,ref BeHitInfo _beHitInfo) {
	    if (__health <= 0) {
	        _beHitInfo.isKill = false;
	        return;
	    }
	    
	    if (__health >= _power) {
			__health -= _power;
	    }else {
	        __health = 0f;
        }
	    
	    HideHealthBar(false);
		healthControl.ResetValue(__health);
		
		/// HERE kill the body
		if (__health <= 0) {
            _beHitInfo.isKill = true;
            
            // With initExperience 100, ratio 0.1 and level 1: 100 + 0.1 × 100 × 2 × 0.5 = 110,
            // then multiplied by KILLED_EXPADD_RATIO.
            _beHitInfo.exp = (initExperience + experirenceRatio*initExperience*(__level+1)*0.5f) * BaseData.KILLED_EXPADD_RATIO;
            _beHitInfo.power = Util.GetArmyAttr("C1", ARMY_ATTR.PROVIDE_POWER);
            _beHitInfo.hitPos = __transform.position;

		    ExplosionManager.MakeT_DieEmitterAtPoint(__transform.position, __transform.rotation);
            ExplosionManager.PlayDieCSound(__transform.position);

            if (__ifA) {
                MessageManager._instance.Message(GameController._instance.languageMgr.TextStrings["TEAMA_FORT_DESTROYED"], MessageManager.redColor);
            } else {
                MessageManager._instance.Message(GameController._instance.languageMgr.TextStrings["TEAMB_FORT_DESTROYED"], MessageManager.greenColor);
            }
            
            if (DestroyEvent != null) {
                DestroyEvent();
            }
            
            // The health bar is a separate object, so it is removed before this GameObject.
            if (healthControl != null) healthControl.InnerDestroy();
            
            Destroy(gameObject);
		}else {/// NOT kill the body

	        /// Alert teammates to come and help attack!
			if (!__ifA && __attackTarget == null) {
		        MiniMap._instance.TeammateNeedHelpAtPoint(__transform.position);
	        }
        }
	}

	/// <summary>
	/// Kills made by this unit give it no experience.
	/// </summary>
	public override void AddExp(float _expGet) {
	}

	/// <summary>
	/// Raises the level by one, stopping at BaseData.MAX_LEVEL_INGAME.
	/// </summary>
	private void Upgrade() {
		if (__level >= BaseData.MAX_LEVEL_INGAME) {
			return;
		}
		
		__level++;
	}
	
	/// <summary>
	/// Adds level × (level − 1) × 0.1 to attack. A level 1 soldier adds 0 and a level 3 soldier
	/// adds 0.6. DeleteSoldier subtracts the same amount, so removing a soldier of the same level
	/// restores the attack.
	/// </summary>
	public void AddSoldier(BaseBody body) {
	    if (!enabled) {
	        enabled = true;
	    }
	    
        __attack += body.__level * (body.__level-1) *  0.1f;
        soldierCnt++;
        cntsControl.ShowCnt(soldierCnt);
	}
	public void DeleteSoldier(BaseBody body) {
        __attack -= body.__level * (body.__level-1) * 0.1f;
        soldierCnt--;
        cntsControl.ShowCnt(soldierCnt);
        
        // With no soldiers left, Update stops until another soldier is added.
        if (soldierCnt == 0) {
            enabled = false;
        }
	}

    /// <summary>
    /// The map level comes from int.Parse of scene_to_load, which throws on a non-numeric name. At
    /// level 0 the cap equals current health, so nothing grows. Otherwise health grows by 2 percent
    /// of the level cap per tick and is clamped: with cap 1000 and health 990, 990 + 20 is clamped
    /// to 1000.
    /// </summary>
    public void GrowHealth() {
        int _curMapLevel = int.Parse(GameController._instance.scene_to_load);
        float _growMax = __health;
        if (_curMapLevel>0) {
            _growMax = BasecampData.healthInLevel[_curMapLevel-1];
        }
        
        if (__health < _growMax) {
            __health += _growMax*0.02f;
            if (__health > _growMax) {
                __health = _growMax;
            }
            healthControl.ResetValue(__health);
        }
    }
}
