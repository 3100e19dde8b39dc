/*
 * Drives a ground combat unit. Init sets team, level and layer, lets a subclass place its sprites
 * through BuildBody, then after a one-second coroutine applies team-buffed attack and health,
 * registers with the minimap, creates the health bar and enables Update. Update walks the unit
 * along its direction until FindTarget picks an enemy ahead with a clear terrain line. Aim then
 * rechecks that target after each interval and turns the gun, snapping or tweening, before Fire
 * applies damage and effects. BeHit, AddExp, Upgrade and GrowHealth adjust the shared health,
 * experience and level.
 */
using UnityEngine;
using System.Collections;

public abstract class BaseT1 : BaseBody
{		
	/// <summary>
	/// A fifth of the shared base interval; Update calls Aim only once more than this has passed
	/// since __lastAttackTime.
	/// </summary>
	public static float ATTACK_INTERVAL  = 0.2f*BaseData.ATTACK_INTERVAL;
	public static int initExperience = 100;
	public static float experirenceRatio = 0.1f;
	/// <summary>
	/// Fire splits __attack evenly across this many bullets; at 1, each hit carries the full
	/// attack.
	/// </summary>
	private static byte _BULLET_COUNT = 1;
	/// <summary>
	/// Stats come from fixed indices of the "T1" int array; the ratio fields scale raw integers by
	/// 0.001, so a stored 50 becomes 0.05.
	/// </summary>
	public static int initHealth = ((int[])BaseData.ARMY_DATA["T1"])[4];
	public static float healthRatio = ((int[])BaseData.ARMY_DATA["T1"])[13]*0.001f;
	public static int initAttack = ((int[])BaseData.ARMY_DATA["T1"])[1];
	public static float attackRatio = ((int[])BaseData.ARMY_DATA["T1"])[14]*0.001f;
	
	private Transform gunTrans;
	private Transform firePos;
	private float lastMakeGunFireTime;
	/// <summary>
	/// Raw table values; Awake multiplies them once per instance by the base range and speed
	/// factors.
	/// </summary>
	private float _attackRange=((int[])(BaseData.ARMY_DATA["T1"]))[3];
	private float _currentSpeed=((int[])(BaseData.ARMY_DATA["T1"]))[5];
	

	public virtual void BuildBody(){}
	
	/// <summary>
	/// Places body, gun and muzzle, and sets the winding order from the facing. It stops any gun
	/// tween, levels the gun and drops the current target, so aiming restarts from scratch.
	/// </summary>
	public void ResetSpritesPosition(Vector3 bodyLocalPosition, Vector3 gunSpriteOffset, Vector3 gunLocalPosition, Vector3 firePosLocalPosition)
	{
		// Each is looked up only if not cached yet, so this works whether it runs before or after
		// the lookups in Init.
		if(null == gunTrans) gunTrans = __transform.Find("gun");
		if(null == firePos) firePos = __transform.Find("gun/firePos");
		Transform bodyTrans = __transform.Find("body");
		bodyTrans.localPosition = bodyLocalPosition;
		gunTrans.GetComponent<PackedSprite>().SetOffset(gunSpriteOffset);
		gunTrans.localPosition = gunLocalPosition;
		firePos.localPosition = firePosLocalPosition;
		if(__direction == DIRECTION.RIGHT)//朝右
		{
			bodyTrans.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CW);
			gunTrans.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CW);
		}
		else//朝左
		{
			bodyTrans.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CCW);
			gunTrans.GetComponent<PackedSprite>().SetWindingOrder(SpriteRoot.WINDING_ORDER.CCW);
		}
		bodyTrans.GetComponent<PackedSprite>().SetPlane(SpriteRoot.SPRITE_PLANE.XY);
		gunTrans.GetComponent<PackedSprite>().SetPlane(SpriteRoot.SPRITE_PLANE.XY);
		// Stopping the tween first keeps a pending rotation from overriding the level angle set
		// below, and its Fire callback from running.
		iTween.Stop(gunTrans.gameObject);
		gunTrans.localRotation = Quaternion.Euler(Vector3.zero);
		__attackTarget = null;
	}

	void Awake()
	{
		__transform = transform;
		_currentSpeed *= BaseData.BASESPEED;
		_attackRange *= BaseData.BASE_ATTACK_RANGE;
		__armorType = BaseData.ARMOR_TYPE_B;
		__attackType = BaseData.ATTACK_TYPE_X;
		// Update stays off until OnInitEnd finishes, so the unit neither moves nor attacks before
		// its stats and health bar exist.
		enabled = false;
	}

	public override void Init(byte level, int direction){
		// Facing right means team A; team B units ignore move commands.
		__ifA = (direction==DIRECTION.RIGHT);
		__level = level;
		__direction = direction;
		__ifWalking = true;
		isForceStop = false;
		isNearBasecamp = false;
		ignoreMoveCommand = !__ifA;
		__exp = 0;
		gameObject.tag = BaseData.GROUND_TAG;
		gameObject.layer = __ifA?BaseData.LAYER_VALUE_A:BaseData.LAYER_VALUE_B;

		// Moving the last attack back one interval lets the first target be aimed at without
		// waiting.
		__lastAttackTime = -ATTACK_INTERVAL;

		if(1 < __level) SetupLevel(15);
		
		gunTrans = __transform.Find("gun");
		firePos = __transform.Find("gun/firePos");
		
		BuildBody();
		
		//为了在未加载出血条前不受伤害，这里将血量设大一些. 血量要与血条匹配
		__health = INIT_HUGE_HEALTH;
		StartCoroutine(OnInitEnd(__direction));
	}
	
	/// <summary>
	/// After one second, this picks the enemy layer and the buffs of the team matching the
	/// direction. It replaces the placeholder health from Init with the real value and sizes the
	/// health bar from it.
	/// </summary>
	private IEnumerator OnInitEnd(int direction)
	{
		yield return new WaitForSeconds(1f);
		
		MiniMap minimap = MiniMap._instance;
		if(DIRECTION.RIGHT == direction)
		{
			__enermyLayer = TeamA.hitLayer;
			__attack = Util.CalLevelUp(initAttack, attackRatio, __level, TeamA._instance.buff.attackBuff);
			__health = Util.CalLevelUp(initHealth, healthRatio, __level, TeamA._instance.buff.healthBuff);
			// The instance ID keys the minimap entry that OnDestroy removes.
			minimap.teamATrans2.Add(GetInstanceID(), __transform);
			
			So.und.playSound(Resources.Load("Sound/2_Build/T1") as AudioClip);
		}
		else
		{
			__enermyLayer = TeamB.hitLayer;
			__attack = Util.CalLevelUp(initAttack, attackRatio, __level, TeamB._instance.buff.attackBuff);
			__health = Util.CalLevelUp(initHealth, healthRatio, __level, TeamB._instance.buff.healthBuff);
			minimap.teamBTrans2.Add(GetInstanceID(), __transform);
		}
		healthControl = InGameHelper.CreateHealthBar(__transform.position);
		healthControl.Init(__health, transform, new Vector2(0, 23));
		enabled = true;
	}

	void Update()
	{
		if(__attackTarget)
		{
			StopWalk();
			if(Time.time - __lastAttackTime > ATTACK_INTERVAL)
				Aim();
		}
		else
		{
			if(null == __attackTarget && !__ifWalking)//敌人已挂,并且之前是正在攻击状态
			{
				RecoverGun();
				StartWalk();
			}
			// Target search runs only on frames where Util.RandomFrameLimit returns true.
			if(Util.RandomFrameLimit()) FindTarget();
			
			if(__ifWalking && !isStopByCamp && !isForceStop)
			{
				// The direction is 1 or -1, so the unit moves right or left at _currentSpeed units
				// per second.
				__transform.Translate(Vector3.right*__direction *_currentSpeed*Time.deltaTime);
				AddDownForce();
			}
		}
	}
	
	public void OnDestroy()
	{
		if(null != MiniMap._instance)
			MiniMap._instance.RemoveTrans2(__ifA, GetInstanceID());
		if(null != healthControl)	healthControl.InnerDestroy();
	}
	
	/// <summary>
	/// Takes the first enemy collider in range that is ahead in the facing direction with no
	/// terrain between it and the gun. If none qualify, the target stays null and walking
	/// continues.
	/// </summary>
	private void FindTarget()
	{
		if(__attackTarget)	return;
		Debug.DrawRay(__transform.position, __transform.TransformDirection(Vector3.right)*__direction*_attackRange, Color.yellow);

		Collider[] cols = Physics.OverlapSphere(__transform.position, _attackRange, __enermyLayer);
		if(0 < cols.Length)
		{
			foreach(Collider col in cols)
			{
				if(!Physics.Linecast(gunTrans.position, col.transform.position, BaseData.SCAN_LAYER_TERRAIN))
				{
					if((col.transform.position.x - __transform.position.x)*__direction > 0)
					{
						__attackTarget = col.transform;
						break;
					}
				}
				else {
					continue;
				}
			}
		}
	}

	/// <summary>
	/// Drops the target when it is behind the gun, inactive, out of range, or now on this unit's
	/// own layer. The terrain linecast is repeated only when either side has moved away from the
	/// positions stored at the last check, which are then updated.
	/// </summary>
	private void Aim()
	{
		if((__attackTarget.position.x - gunTrans.position.x)*__direction < 0 || 
			!__attackTarget.gameObject.active || 
			!Util.IsInAttackRange(gunTrans.position, __attackTarget.position, _attackRange))
		{
			__attackTarget = null;
			return ;
		}
		if(__attackTarget.gameObject.layer == gameObject.layer)
		{
			__attackTarget = null;
			return ;
		}
		if(!Util.IsNearPos(__attackTarget.position, __tarPrePos) || !Util.IsNearPos(__transform.position, __prePos))
		{
			if(Physics.Linecast(gunTrans.position, __attackTarget.position, BaseData.SCAN_LAYER_TERRAIN))
			{
				__attackTarget = null;
				return;
			}
			else
			{
				__prePos = __transform.position;
				__tarPrePos = __attackTarget.position;
			}
		}
		Vector3 tarPos = __attackTarget.position;
		Vector3 gunPos = gunTrans.position;
		// Zeroing z keeps the angle in the XY plane.
		tarPos.z = gunPos.z = 0;
		
		// Stamped before any tween starts, so Update waits a full interval before aiming again
		// even while the gun is still turning.
		__lastAttackTime = Time.time;
		float ang = CalAng(gunPos, tarPos, __direction);

		// Off-screen guns and small turns snap and fire at once; other turns tween at speed 60 and
		// call Fire on completion.
		if(!Util.IsVisiableInMainCamera(gunPos) || !Util.IsNeedToRotateSmooth(gunTrans.rotation.eulerAngles.z, ang))
		{
			StopMomentum();
			AddDownForce();
			gunTrans.rotation = Quaternion.Euler(new Vector3(0, 0, ang));
			Fire();
		}
		else
		{
			iTween.RotateTo(gunTrans.gameObject, 
				iTween.Hash("easetype", iTween.EaseType.linear,
							"rotation", new Vector3(0, 0, ang),
							"speed", 60,
							"onupdate", "AddDownForce",
							"onupdatetarget", gameObject,
							"oncompletetarget", gameObject, "oncomplete", "Fire"));
		}
	}
	
	/// <summary>
	/// Levels the gun's local rotation: instantly when off-screen or already near level, otherwise
	/// with a local tween after half a second.
	/// </summary>
	private void RecoverGun()
	{
		if(!Util.IsVisiableInMainCamera(gunTrans.position) || Util.IsSmallAngle(gunTrans.localRotation.eulerAngles.z))
		{
			gunTrans.localRotation = Quaternion.Euler(Vector3.zero);
		}
		else
		{
			iTween.RotateTo(gunTrans.gameObject,
					iTween.Hash("rotation", new Vector3(0f, 0f, 0f),
								"speed", 60,
								"delay", 0.5f,
								"islocal", true));
		}
	}

	/// <summary>
	/// Damage goes through SimulateBulletHit. Visible sparks spawn only when WhereThePos returns 0
	/// for the muzzle or the target, and muzzle flash and sound are throttled by
	/// Util.GetGunFireInterval.
	/// </summary>
	public void Fire()
	{
		if(null == __attackTarget)	return ;
		if(null != firePos)
		{
			SimulateBulletHit(__attackTarget, _BULLET_COUNT, __attack/_BULLET_COUNT);
			if(Util.WhereThePos(firePos.position) == 0 || Util.WhereThePos(__attackTarget.position)==0)
			{
				BulletManager._instance.SparkMany(true, gameObject, firePos.position, __attackTarget.position, firePos.rotation, _BULLET_COUNT, __attack/_BULLET_COUNT);
			}
			if(Time.time - lastMakeGunFireTime > Util.GetGunFireInterval())
			{
				So.und.PlayClip("Sound/4_Fire/T1", firePos.position);
				lastMakeGunFireTime = Time.time;
				ExplosionManager.MakeGunFire(firePos.position - Vector3.forward, firePos.rotation, new Vector2(25, 25), __direction);
			}

			// The shell emitter sits ten units from the muzzle along its right axis, on the side
			// opposite the facing.
			ExplosionManager.MakeBulletEmitterAtPoint(firePos.position - __direction*firePos.right*10,
													  3, 3, _BULLET_COUNT, _BULLET_COUNT);
		}
		HideHealthBar(false);
	}
	
	/// <summary>
	/// Returns the gun's z rotation: the unsigned slope angle, signed by facing and height. Facing
	/// right with a target 10 right and 10 up gives atan(1) = 45. Facing left with a target 10 left
	/// and 10 up gives -45. A target behind gives 0.
	/// </summary>
	private float CalAng(Vector3 curPos, Vector3 tarPos, int dir)
	{
		if(dir*(tarPos.x - curPos.x) < 0)	return 0;
		float val = Mathf.Abs((tarPos.y-curPos.y)/(tarPos.x-curPos.x));
		float ang = Mathf.Atan(val)*Mathf.Rad2Deg;
		float ret = 0;
		switch(dir)
		{
			case 1:
				if(tarPos.y > curPos.y)	ret = ang;
				else ret = -ang;
				break;
			case -1:
				if(tarPos.y > curPos.y)	ret = -ang;
				else ret = ang;
				break;
		}
		return ret;
	}

	public override void StartWalk()
	{
		__ifWalking = true;
		HideHealthBar(true);
	}
	
	private void StopWalk()
	{
		StopMomentum();
		__ifWalking = false;
		AddDownForce();
	}
	
	/// <summary>
	/// Health is clamped at zero: 30 health hit by 50 ends at 0. The unit then reports experience
	/// from its upgrade price and its power attribute through _beHitInfo, and destroys itself. An
	/// idle unit that is hit resumes walking.
	/// </summary>
	public override void BeHit(float _power, ref BeHitInfo _beHitInfo)
	{
		if(__health <= 0)//由于子弹穿透问题，有可能子弹连续两发连续打中坦克，但服务器运算前就已经判断坦克死亡，这样会发送多个死亡信息给服务器，后面的死亡没效果
		{
			_beHitInfo.isKill = false;
			return ;
		}
		if(__health >= _power){
			__health -= _power;
		}else{
			__health = 0;
		}
		if(null == __attackTarget)	StartWalk();
		HideHealthBar(false);
		
		if(null != healthControl) healthControl.ResetValue(__health);
		
		if(__health <= 0)//死亡
		{
			_beHitInfo.isKill =  true;//死亡
			_beHitInfo.exp = Util.GetUpgradePriceWithNameAndLevel("T1", __level) * BaseData.KILLED_EXPADD_RATIO;
			_beHitInfo.power = Util.GetArmyAttr("T1", ARMY_ATTR.PROVIDE_POWER);
			_beHitInfo.hitPos = __transform.position;
			ExplosionManager.MakeT_DieEmitterAtPoint(__transform.position, __transform.rotation);
			ExplosionManager.PlayDieTSound(__transform.position);
			Destroy(gameObject);
		} //死亡
		else if(!__ifA && null == __attackTarget && isInCamp)
		{	//求救
			MiniMap._instance.TeammateNeedHelpAtPoint(__transform.position);
		}
	}
	
	public override void AddExp(float _expGet)
	{
		__exp += _expGet;
		// Accumulated experience is compared with the upgrade price for the current level, which is
		// spent on the level; the leftover stays.
		float price = Util.GetUpgradePriceWithNameAndLevel("T1", __level);
		// At most one level is gained per call, even when the leftover covers the next price. Team
		// A also earns gold scaled by the unit's power attribute.
		if(__exp >= price && __level < BaseData.MAX_LEVEL_INGAME)
		{
			__exp -= price;
			if(__ifA)
			{
				int gold = Util.GetArmyAttr("T1", ARMY_ATTR.PROVIDE_POWER)*BaseData.UPGRADE_ADD_GOLD_RATIO;
				Player._instance.AddGold(gold);
				InGameHelper.PopGoldAddText(__transform.position, gold);
			}
			Upgrade();
		}
	}

	/// <summary>
	/// Only attack is recomputed; current health stays, and later GrowHealth calls heal toward the
	/// new level's maximum.
	/// </summary>
	private void Upgrade()
	{
		// At the level cap nothing changes.
		if(__level >= BaseData.MAX_LEVEL_INGAME)
		{
			return;
		}
		++__level;
		if(__ifA)
			__attack = Util.CalLevelUp(initAttack, attackRatio, __level, TeamA._instance.buff.attackBuff);
		else
			__attack = Util.CalLevelUp(initAttack, attackRatio, __level, TeamB._instance.buff.attackBuff);
		SpriteLevelUp();
	}
	
	public override void Hide(bool isHide)
	{
		SpriteFadeHelper sfh = gameObject.GetComponent<SpriteFadeHelper>();
		// The fade helper is added on first use and reused afterwards.
		if(null == sfh) sfh = gameObject.AddComponent<SpriteFadeHelper>();
		sfh.FadeSprite(isHide);
		HideHealthBar(isHide);
	}

	/// <summary>
	/// CancelInvoke before Invoke keeps repeated camp entries from stacking several GrowHealth
	/// loops.
	/// </summary>
	private void NearBasecamp(){isNearBasecamp = true;CancelInvoke("GrowHealth");Invoke("GrowHealth", BaseData.RECOVER_HEALTH_INTERVAL);}
	private void FarBasecamp(){isNearBasecamp = false;}
	/// <summary>
	/// Each interval this heals by RECOVER_HEALTH_RATIO of the level's maximum health, capped
	/// there, and reschedules itself. After FarBasecamp, the next call ends the loop.
	/// </summary>
	public void GrowHealth()
	{
		if(!isNearBasecamp)	return;
		float maxHP; //满血
		if(__ifA)
		{
			maxHP = Util.CalLevelUp(initHealth, healthRatio, __level, TeamA._instance.buff.healthBuff);
		}
		else
		{
			maxHP = Util.CalLevelUp(initHealth, healthRatio, __level, TeamB._instance.buff.healthBuff);
		}
		
		if(__health < maxHP)
		{
			InGameHelper.PopRecoverHealthIcon(__transform.position+new Vector3(0, 10, 0));
			__health += maxHP*BaseData.RECOVER_HEALTH_RATIO;
			if(__health > maxHP) __health = maxHP;
			healthControl.ResetValue(__health);
		}
		Invoke("GrowHealth", BaseData.RECOVER_HEALTH_INTERVAL);
	}

	public override void HelpTeammate()
	{
		// Only team B units in camp leave it and turn to direction -1.
		if(!__ifA && isInCamp)
		{
			StayInCamp(false, 0);
			ResetDirection(-1);
		}
	}
	
	/// <summary>
	/// Ramming trades health. Each side is hit with the other's health as read before either hit,
	/// so 100 against 60 kills the enemy and leaves this unit with 40. Suicide units are skipped
	/// here.
	/// </summary>
	void OnCollisionEnter(Collision collision)
	{
		int enemyLayer = __ifA ? BaseData.LAYER_VALUE_B : BaseData.LAYER_VALUE_A;
		if(collision.gameObject.layer == enemyLayer)
		{
			BaseBody bb = collision.gameObject.GetComponent<BaseBody>();
			if(null != bb && !bb.isSuicide)
			{
				float enemyHealth = bb.__health;
				BeHitInfo bhi = new BeHitInfo();
				bb.BeHit(__health, ref bhi);
				this.BeHit(enemyHealth, ref bhi);
			}
		}
	}
}
