/*
 * Holds the shared state of a combat unit (team flag, level, experience, attack, health, armor and
 * attack types, camp and control flags) and the parts of its behaviour that do not depend on the
 * unit kind. Subclasses supply Init, BeHit, AddExp and StartWalk. Damage is applied without
 * projectiles. SimulateBulletHit and SimulateBaseMissletHit scale power by
 * BaseData.REAL_ATTACK_RATIO, indexed by the sum of attacker attack type and target armor type.
 * They call the target's BeHit, which fills one reused BeHitInfo, and then GetHitInfo credits
 * kills to this body and the team totals. StayInCamp schedules StopWalkByCamp by name after a
 * delay, and that method checks the camp flag again. Awake caches the transform and disables the
 * component, so Update does not run until a subclass enables it.
 */
using UnityEngine;

/*
 * I assume this base class can be used as a general unit class
 * 
 * */
public abstract class BaseBody: MonoBehaviour{

	/// <summary>
	/// Tint applied to the level sprite on odd levels; even levels use white.
	/// </summary>
	public static Color levelColor = new Color(1.0f,159f/255, 82f/255);
	//body specific attributes
	public bool __ifA;
	/// <summary>
	/// Set to true for team A by subclasses; GetHitInfo uses it to choose which team counters
	/// change.
	/// </summary>
	public float __exp;
	public byte __level;
	public float __attack; 
	public float __health;
	public bool __ifWalking;
	/// <summary>
	/// Used as the layer mask for Physics.OverlapSphere when looking for enemies.
	/// </summary>
	public ushort __enermyLayer;
	public Transform __attackTarget;
	/// <summary>
	/// Armor and attack type are added together to index BaseData.REAL_ATTACK_RATIO.
	/// </summary>
	public byte __armorType;
	public byte __attackType;
	public bool isSuicide=false;
	
	public Transform __transform;
	public Vector3 __prePos;
	public Vector3 __tarPrePos;
	public int __direction=0; //1 means +, -1 means -
	
	//control max infrequency of bullet emission
	// it is the time interval
	public float __lastAttackTime=0f;
	public byte __spoint=2;

	/// <summary>
	/// DOWN_FORCE is the downward acceleration used by AddDownForce. It is static, so every body
	/// shares it; DOWN_FORCE_BACK keeps the starting value.
	/// </summary>
	public static int DOWN_FORCE_BACK = 100;
	public static int DOWN_FORCE = DOWN_FORCE_BACK;
	// base protect infrequent
	public bool ignoreMoveCommand=false;
	public bool ignoreCamp=false;

	public bool isStopByCamp=false;
    public bool isInCamp = false;
    public bool isNearBasecamp=false;
	public bool isInBastion =false;
	/// <summary>
	/// One instance is reused for every simulated hit, so it must be reset before each BeHit call.
	/// </summary>
	private BeHitInfo beHitInfo = new BeHitInfo();
	public bool isForceStop=false;
	
	//item level
	public static float INIT_HUGE_HEALTH = 2000f;
	public static GameObject __levelPref = null;
    public bool isInControl = false;//short term
    public bool isControled = false;//like bump~bump~
    public HealthControl healthControl;
	
	/// <summary>
	/// isControled is set true here and never cleared in this class. The health bar is hidden when
	/// control ends and shown while control lasts.
	/// </summary>
	public virtual void SetControl(bool _isControl) {
        isInControl = _isControl;
        HideHealthBar(!isInControl);
        isControled = true;
    }
    
    /// <summary>
    /// Returns early when there is no bar or it is already in the requested state. A hide request
    /// is ignored while isInControl is true, so a controlled unit keeps its bar visible.
    /// </summary>
    public virtual void HideHealthBar(bool _isHide) {
        if (healthControl==null || healthControl.IsHide()==_isHide) {
            return;
        }
        if (_isHide) {
            if (!isInControl) {
                healthControl.Hide(true);
            }
        }else {
            healthControl.Hide(false);
        }
    }
   
    public virtual void HelpTeammate() {}
    
    public abstract void Init(byte itemLevel, int direction);
    
    public virtual void Init(byte itemLevel, bool ifA) {}
    
    public virtual void ResetDirection(int dir) {}

    public abstract void BeHit(float _power, ref BeHitInfo _beHitInfo);
    /// <summary>
    /// Only kills count. For team A this adds experience to the team total, adds power, pops a text
    /// when power is positive and counts a kill. A kill made by a team B body is counted as a team
    /// A loss.
    /// </summary>
    public virtual void GetHitInfo(BeHitInfo _hitOtherInfo) {
        /// _hitOtherInfo is from others with Right value, so need to add to my record!
        if (!_hitOtherInfo.isKill) {
            return;
        }
        
        AddExp(_hitOtherInfo.exp);
        
        if (__ifA) {
            TeamA._instance.expAdd += _hitOtherInfo.exp;
            PowerScript._instance.AddPower(_hitOtherInfo.power);
            if (_hitOtherInfo.power>0) {
                InGameHelper.PopPowerText(_hitOtherInfo.power, _hitOtherInfo.hitPos);
            }
            TeamA._instance.unitsKilled++;
        }else {
            TeamA._instance.unitsLost++;
        }
    }
    
    public abstract void AddExp(float _value);
	
	public virtual void StopMomentum(){
	    // make sure after translate, body will still rigid&stop
	    if (rigidbody==null) {
	        return;
	    }
        rigidbody.velocity = Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;
    }
    
    /// <summary>
    /// Momentum is cleared on every call, but down force is added only when the stop state actually
    /// changes.
    /// </summary>
    public virtual void ForceStop(bool _stop) {
        StopMomentum();
        if (isForceStop == _stop) {
            return;
        }
        
        isForceStop = _stop;
        AddDownForce();
    }
    
    public virtual void StopWalk(float stopTime){}
    
    public abstract void StartWalk();

 
    public virtual void Hide(bool isHide){}
    
    public virtual void StayInCamp(bool _isInCamp) {}
    
    // give random stop delay so that not all bodies stop at one time
    public virtual void StayInCamp(bool _isInCamp, float delayStopWalk) {
        isInCamp = _isInCamp;
        if (_isInCamp) {
                // Invoke looks the method up by name, so renaming StopWalkByCamp breaks this call
                // without an error.
                Invoke("StopWalkByCamp", delayStopWalk);
        } else {
            isStopByCamp = false;
        }
    }
    
	// well, it is called after some time after being notified of camping, that's mainly for the defender's troops
	public virtual void StopWalkByCamp() {
	    // The unit may have left the camp during the delay, in which case it must keep walking.
	    if (!isInCamp) {
	        return;
	    }
	    
		isStopByCamp=true;
		StopMomentum();
		AddDownForce();
	}
	
    /// <summary>
    /// Spawns a pooled level sprite posY units above the body and parents it there. Frame
    /// (__level-1)/2 pairs levels: levels 1 and 2 show frame 0, levels 3 and 4 show frame 1. Level
    /// 3 is tinted with levelColor and level 4 is white.
    /// </summary>
    public void SetupLevel(int posY) {
		GameObject m_pre=Resources.Load("Prefab/GUI/In/Level") as GameObject;
		
       GameObject _levelGO = ObjectPoolManager.createPooled(
        m_pre,
       __transform.position+Vector3.up*posY, __transform.rotation);
		PackedSprite _levelSpr = _levelGO.GetComponent<PackedSprite>();
        _levelSpr.transform.parent = __transform;
        _levelSpr.name = "Level";
		
		_levelSpr.DoAnim((__level-1)/2);
		if(__level%2==1){
			_levelSpr.SetColor(levelColor);
		}else{
			_levelSpr.SetColor(Color.white);
		}
	}
	
    /// <summary>
    /// Reuses the child named "Level" when it exists, otherwise spawns one 15 units above, then
    /// refreshes its frame and tint.
    /// </summary>
    public void SpriteLevelUp() {
        /// health can never be 0 in the mid of Levelup !!!
        if (__health <= 0) {
            return;
        }
        
        Transform levelTrans = __transform.Find("Level");
        PackedSprite _levelSpr;
		// The implicit Unity bool conversion is false when Find returned no child.
		if(levelTrans==false){
			
		GameObject m_pre=Resources.Load("Prefab/GUI/In/Level") as GameObject;
		
        GameObject _levelGO = ObjectPoolManager.createPooled(
        m_pre,
        __transform.position+Vector3.up*15, __transform.rotation);
		 _levelSpr = _levelGO.GetComponent<PackedSprite>();
        _levelSpr.transform.parent = __transform;
        _levelSpr.name = "Level";
		
		}else {
			_levelSpr = __transform.Find("Level").GetComponent<PackedSprite>();
		}
		Debug.Log("UpLevel "+__level);
		// Same frame as SetupLevel: (__level-1)/2, for example level 4 shows frame 1.
		_levelSpr.DoAnim((__level-1)/2);
		if(__level%2==1){
			_levelSpr.SetColor(levelColor);
		}else{
			_levelSpr.SetColor(Color.white);
		}
	}
	
	/// <summary>
	/// ForceMode.Acceleration ignores the rigidbody's mass, so every body is pushed down equally.
	/// </summary>
	public virtual void	AddDownForce() {
	    rigidbody.AddForce((-Vector3.up)*DOWN_FORCE, ForceMode.Acceleration);
	}
	
    // 100% successful hit!
    public void SimulateBulletHit(Transform other, int cnt, float _power) {
        BaseBody _bb=other.GetComponent<BaseBody>();
        if (_bb==null) {
            return;
        }
		float ratio=BaseData.REAL_ATTACK_RATIO[__attackType+_bb.__armorType];
	     
		float _attPower=_power* ratio*cnt;
		beHitInfo.ResetInfo();
	    _bb.BeHit(_attPower, ref beHitInfo);
	    GetHitInfo(beHitInfo);
    }
    
    /// <summary>
    /// Every BaseBody on the enemy layer within expRange of tarPos is hit. Damage for each target
    /// is __attack times ratio times cnt, and each kill is credited through GetHitInfo.
    /// </summary>
    public void SimulateBaseMissletHit(Vector3 tarPos,int expRange, int cnt, float _power) {
		
		Collider[] cols=Physics.OverlapSphere(tarPos, expRange, __enermyLayer);
	    for ( int i = 0; i < cols.Length; i++) {
	        if ( cols[i]!=null ) {
	            BaseBody _bb=cols[i].GetComponent<BaseBody>();
	            if( _bb ) {
					// do damage
					float ratio=BaseData.REAL_ATTACK_RATIO[(__attackType
					                             +_bb.__armorType)];
					                             
					float _attPower=__attack * ratio*cnt;
                    // Reset before each target so an earlier hit's kill is not credited again.
                    beHitInfo.ResetInfo();
					_bb.BeHit(_attPower, ref beHitInfo);
					GetHitInfo(beHitInfo);
				}
	        }
	    }
    }

    /// <summary>
    /// Registers this body's transform under its instance ID in the minimap list of its team. Any
    /// exception thrown by the call is caught and logged as a warning instead of propagating.
    /// </summary>
    public void AddToMiniMapTrans() {
        try {
            if (__ifA) {
                MiniMap._instance.teamATrans.Add(GetInstanceID(), __transform);
            }else {
                MiniMap._instance.teamBTrans.Add(GetInstanceID(), __transform);
            }
        }catch {
            Debug.LogWarning("------------- there is something wrong when add "+gameObject.name+"   into minimap "+Time.time);
        }
    }
    
    public virtual void SelfDestroy() {
        Destroy(gameObject);
    }
    		
	// Use this for initialization
	void Awake () {
		 __transform = transform;
		 // Leaves Update off until a subclass explicitly enables the component.
		 enabled = false;
		 isInCamp = false;
	}
}
