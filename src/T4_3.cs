/*
 * Runs one ground unit that walks along x in its facing direction, looks for enemy ground units
 * ahead, tilts two child parts with iTween to aim, and then fires a timed burst of pooled
 * missiles. Awake caches parts and disables the component. Init resets state and starts OnInitEnd,
 * which after one second sets team stats, registers the unit on the minimap, builds the health bar
 * and enables Update. Update then switches between walking and attacking. The flags isGunMoving,
 * isAimed and isFire are shared by Aim, Fire, RecoverGun, the burst coroutine and the iTween
 * callbacks. Damage, experience, levelling, regeneration near the base and contact damage are
 * handled by the override methods.
 */
using UnityEngine;
using System.Collections;

public class T4_3 : BaseBody {
	Transform gunTrans;
	Transform zhijiaTrans;
	/// <summary>
	/// Shared by all instances and loaded from Resources only by the first Init that finds it null.
	/// </summary>
	public static GameObject _missleRef;
	/// <summary>
	/// Raw table value here; Awake multiplies it once by BASE_ATTACK_RANGE, and it then serves as
	/// both the search radius and the range check.
	/// </summary>
	private float _attackRange = ((int[])BaseData.ARMY_DATA ["T4"])[ 3 ];
	/// <summary>
	/// Scaled once in Awake by BASESPEED and used by Update as units per second.
	/// </summary>
	private float _currentSpeed = ((int[])BaseData.ARMY_DATA ["T4"])[ 5 ];
	/// <summary>
	/// Number of missiles StartCreateMissle spawns in one burst.
	/// </summary>
	private int missleCnt = 4;
	/// <summary>
	/// Minimum seconds between the starts of two bursts, measured from __lastAttackTime, which Fire
	/// sets.
	/// </summary>
	public static float ATTACK_INTERVAL = 2 * BaseData.ATTACK_INTERVAL;

	public static int initExperience = 200;
	public static float experirenceRatio = 0.1f; // 0.1 增幅
	
	public static int initHealth = ((int[])BaseData.ARMY_DATA ["T4"])[ 4 ];
	/// <summary>
	/// Table value scaled by 0.001, so a stored 50 gives a ratio of 0.05.
	/// </summary>
	public static float healthRatio = ((int[])BaseData.ARMY_DATA ["T4"])[ 13 ] * 0.001f;
	
	public static int initAttack = ((int[])BaseData.ARMY_DATA ["T4"])[ 1 ];
	public static float attackRatio = ((int[])BaseData.ARMY_DATA ["T4"])[ 14 ] * 0.001f;

	public static int MAXHITCNT = 3;
	/// <summary>
	/// Minimum distance; targets nearer than this are dropped by Aim and Fire. Those checks compare
	/// squared lengths, so no square root is taken.
	/// </summary>
	private static int limitAttackRange = ( int )( 200 * BaseData.BASE_ATTACK_RANGE );

	public void BuildBody()
	{
		ResetDirection( __direction );
	}
	
	/// <summary>
	/// Mirrors the layout for direction d by multiplying each x offset by -d and flipping the
	/// winding order (CCW for RIGHT, CW otherwise). gunTrans and zhijiaTrans must already be set by
	/// Awake.
	/// </summary>
	public override void ResetDirection( int dir )
	{
		__direction = dir;
		Transform bodyTrans = transform.Find( "body" );
		bodyTrans.localPosition = Vector3.zero;
		gunTrans.GetComponent<PackedSprite>().SetOffset( new Vector3( -30.32088f * -__direction, 6.675055f, 0 ) );
		gunTrans.localPosition = new Vector3( 42.79166f * -__direction, 1.765835f, 0 );
		gunTrans.Find( "firePos" ).localPosition = new Vector3( -59.6417f * -__direction, 13.41459f, 0 );

		zhijiaTrans.GetComponent<PackedSprite>().SetOffset( new Vector3( 11.80575f * -__direction, 2.448979f, 0 ) );
		zhijiaTrans.localPosition = new Vector3( 11.4323f * -__direction, -0.4817829f, 10 );

		if ( __direction == DIRECTION.RIGHT )
		{
			bodyTrans.GetComponent< PackedSprite >().SetWindingOrder( SpriteRoot.WINDING_ORDER.CCW );
			gunTrans.GetComponent<PackedSprite>().SetWindingOrder( SpriteRoot.WINDING_ORDER.CCW );
			zhijiaTrans.GetComponent<PackedSprite>().SetWindingOrder( SpriteRoot.WINDING_ORDER.CCW );
		}
		else
		{
			bodyTrans.GetComponent< PackedSprite >().SetWindingOrder( SpriteRoot.WINDING_ORDER.CW );
			gunTrans.GetComponent<PackedSprite>().SetWindingOrder( SpriteRoot.WINDING_ORDER.CW );
			zhijiaTrans.GetComponent<PackedSprite>().SetWindingOrder( SpriteRoot.WINDING_ORDER.CW );
		}
		bodyTrans.GetComponent<PackedSprite>().SetPlane( SpriteRoot.SPRITE_PLANE.XY );
		gunTrans.GetComponent<PackedSprite>().SetPlane( SpriteRoot.SPRITE_PLANE.XY );
		zhijiaTrans.GetComponent<PackedSprite>().SetPlane( SpriteRoot.SPRITE_PLANE.XY );
		// Running tweens are stopped first, because an active RotateTo would overwrite the zeroed
		// rotations on the following frames.
		iTween.Stop( gunTrans.gameObject );
		iTween.Stop( zhijiaTrans.gameObject );
		gunTrans.localRotation = Quaternion.Euler( Vector3.zero );
		zhijiaTrans.localRotation = Quaternion.Euler( Vector3.zero );
		// Clearing the target makes Update search again and not keep aiming at something now
		// behind the unit.
		__attackTarget = null;
	}

	/// <summary>
	/// The components are disabled here so that Update does not run before OnInitEnd has set the
	/// stats and the health bar.
	/// </summary>
	void Awake()
	{
		__transform = transform;
		gunTrans = __transform.Find( "gun" );
		zhijiaTrans = __transform.Find( "zhijia" );
		_currentSpeed *= BaseData.BASESPEED;
		_attackRange *= BaseData.BASE_ATTACK_RANGE;
		__armorType = BaseData.ARMOR_TYPE_B;
		__attackType = BaseData.ATTACK_TYPE_Y;
		enabled = false;
	}
	
	public override void Init( byte level, int direction )
	{
		// The facing direction decides the side: RIGHT is team A, and team B units ignore move
		// commands.
		__ifA = direction == DIRECTION.RIGHT;
		__level = level;
		__direction = direction;
		__ifWalking = true;
		isForceStop = false;
		ignoreMoveCommand = !__ifA;
		__exp = 0;
		gameObject.tag = BaseData.GROUND_TAG;
		gameObject.layer = __ifA ? BaseData.LAYER_VALUE_A : BaseData.LAYER_VALUE_B;
		
		// 等级大于1级，则初始化时升级
		if ( __level > 1 )
		{
			SetupLevel(15);
		}
		__lastAttackTime = -ATTACK_INTERVAL;
		isFire = false;
		isGunMoving = false;
		BuildBody();
		if ( _missleRef == null )
		{
			_missleRef = (GameObject)Resources.Load( "Prefab/Missle/T4_3/T4_3_Missle" );
		}
		isAimed = false;
		
		// A placeholder health for the one-second wait. OnInitEnd overwrites it, so damage taken
		// in that window is lost.
		__health = INIT_HUGE_HEALTH;
		StartCoroutine( OnInitEnd( __direction ) );
	}

	/// <summary>
	/// Runs one second after Init. It picks the enemy hit layer, computes attack and health from
	/// the level and team buffs, registers the transform under its instance ID, and creates the
	/// health bar. Only after all of that does it enable Update.
	/// </summary>
	IEnumerator OnInitEnd( int direction )
	{
		yield return new WaitForSeconds( 1 );
		if ( direction == DIRECTION.RIGHT )
		{
			__enermyLayer = TeamA.hitLayer;
			__attack = Util.CalLevelUp( initAttack, attackRatio, __level, TeamA._instance.buff.attackBuff );
			__health = Util.CalLevelUp( initHealth, healthRatio, __level, TeamA._instance.buff.healthBuff );
			MiniMap._instance.teamATrans2.Add( GetInstanceID(), __transform );
			// Only team A units play the build sound.
			So.und.playSound(Resources.Load("Sound/2_Build/T4_T5") as AudioClip);
		}
		else
		{
			__enermyLayer = TeamB.hitLayer;
			__attack = Util.CalLevelUp( initAttack, attackRatio, __level, TeamB._instance.buff.attackBuff );
			__health = Util.CalLevelUp( initHealth, healthRatio, __level, TeamB._instance.buff.healthBuff );
			MiniMap._instance.teamBTrans2.Add( GetInstanceID(), __transform );
		}
		healthControl = InGameHelper.CreateHealthBar( __transform.position );
		healthControl.Init( __health, transform, new Vector2( 0, 23 ) );
		enabled = true;
	}

	// Update is called once per frame
	void Update ()
	{
		// While a target exists, the unit stands still and returns early, so it skips walking and
		// searching. Aim only starts the rotation; the IsAimed callback sets isAimed later, and
		// Fire is then called on later frames.
		if ( __attackTarget )
		{
			StopWalk();
			if ( Time.time - __lastAttackTime > ATTACK_INTERVAL )
			{
				if ( !isGunMoving && !isAimed )
				{
					Aim();
				}
				if ( isAimed )
				{
					Fire();
				}
			}
			return;
		}
		// 如果 没有攻击目标，并且行走状态为false，则收回炮管并继续行走
		if ( __attackTarget == null && !__ifWalking )
		{
			RecoverGun();
			StartWalk();
		}

		// 自动搜寻敌方
		if ( Util.RandomFrameLimit() )
		{
			FindTarget();
		}

		if ( __ifWalking && !isStopByCamp && !isForceStop )
		{
			// Moves along local right, with the sign taken from __direction.
			__transform.Translate(Vector3.right * __direction * _currentSpeed * Time.deltaTime);
			AddDownForce();
		}
	}
	
	/// <summary>
	/// The guards cover a unit destroyed before OnInitEnd created the health bar, and the case
	/// where no MiniMap instance exists.
	/// </summary>
	void OnDestroy()
	{
		if ( MiniMap._instance != null )
		{
			MiniMap._instance.RemoveTrans2( __ifA, GetInstanceID() );
		}
		if ( healthControl != null )
		{
			healthControl.InnerDestroy();
		}
	}
	
	/// <summary>
	/// Takes the first ground-tagged collider, in the order OverlapSphere returns them, whose x
	/// lies strictly ahead; that is not necessarily the nearest one.
	/// </summary>
	void FindTarget()
	{
		if ( __attackTarget != null ) return;
		Debug.DrawRay( __transform.position, __transform.TransformDirection(Vector3.right) * __direction * _attackRange, Color.yellow);
		Collider[] list = Physics.OverlapSphere(__transform.position, _attackRange, __enermyLayer);
		if (list.Length > 0)
		{
			for (int i = 0; i < list.Length; i++)
			{
				if (list[i].gameObject.tag == BaseData.GROUND_TAG)
				{
					if ((list[i].transform.position.x - __transform.position.x) * __direction > 0)
					{
						// 当前行军目标为敌方对象
						__attackTarget = list[i].transform;
						break;
					}
				}
			}
		}
	}
	
	private bool isFire = false; 
	private bool isGunMoving = false;
	private bool isAimed = false;

	/// <summary>
	/// Checks the target again, then rotates zhijia to -d×20° and the gun to d×25°. At 60°/s the
	/// zhijia tween takes about 0.33 s and the gun tween about 0.42 s, so the gun's oncomplete
	/// (IsAimed) comes last.
	/// </summary>
	void Aim()
	{
		if ( isGunMoving ) return;
		// 如果方向不对，或者不在攻击范围内，或者攻击对象不活动，则不打击，且再次进入状态时重新搜索目标
		if ( ( __attackTarget.position.x - __transform.position.x) * __direction < 0 ||
		    !Util.IsInAttackRange( __transform.position, __attackTarget.position, _attackRange ) ||
		    	!__attackTarget.gameObject.active )
		{
			__attackTarget = null;
			return;
		}
		if ( __attackTarget.gameObject.layer == gameObject.layer )
		{
			__attackTarget = null;
			return;
		}
		if ( (__attackTarget.position - __transform.position).sqrMagnitude < limitAttackRange * limitAttackRange )
		{
			__attackTarget = null;
			return;
		}

		isGunMoving = true;
		
		Vector3 tarPos = __attackTarget.position;
		Vector3 gunPos = gunTrans.position;
		tarPos.z = 0;
		gunPos.z = 0;
		
		// When the gun is off screen, the rotation is set at once and IsAimed is called directly,
		// with no animation.
		if ( ! Util.IsVisiableInMainCamera( gunPos ) )
		{
			StopMomentum();
			AddDownForce();
			zhijiaTrans.localRotation = Quaternion.Euler( new Vector3( 0, 0, -__direction * 20 ) );
			gunTrans.localRotation = Quaternion.Euler( new Vector3( 0, 0, __direction * 25 ) );
			IsAimed();
			return;
		}

		iTween.RotateTo( zhijiaTrans.gameObject, iTween.Hash( 
		                                                     "easetype", iTween.EaseType.linear,
		                                                     "rotation", new Vector3( 0, 0, -__direction * 20  ),
		                                                     "islocal", true,
		                                                     "speed", 60
		                                                    ) );
		// iTween invokes AddDownForce and IsAimed by name on this object, so renaming those
		// methods silently breaks aiming.
		iTween.RotateTo( gunTrans.gameObject, iTween.Hash( 
		                                                  "easetype", iTween.EaseType.linear,
		                                                  "rotation", new Vector3( 0, 0, __direction * 25  ),
		                                                  "speed", 60,
		                                                  "islocal", true,
		                                                  "onupdate", "AddDownForce",
		                                                  "onupdatetarget", gameObject, 
		                                                  "oncompletetarget", gameObject, "oncomplete", "IsAimed" ) );
	}
	
	public void IsAimed()
	{
		isGunMoving = false;
		isAimed = true;
	}
	
	public void IsRecovered()
	{
		isGunMoving = false;
	}
	
	/// <summary>
	/// Setting isFire false ends a running burst at its next check. The tweens wait 0.5 s and then
	/// rotate back to zero; IsRecovered runs on completion of the zhijia tween.
	/// </summary>
	void RecoverGun()
	{
		isFire = false;
		isAimed = false;
		isGunMoving = true;
		if ( ! Util.IsVisiableInMainCamera( gunTrans.position ) )
		{
			gunTrans.localRotation = Quaternion.Euler( Vector3.zero );
			zhijiaTrans.localRotation = Quaternion.Euler( Vector3.zero );
			IsRecovered();
			return;
		}
		iTween.RotateTo( gunTrans.gameObject, iTween.Hash( "rotation", new Vector3( 0, 0, 0 ),
		                                                  "speed", 60,
		                                                  "delay", 0.5f,
		                                                  "islocal", true ) );
		iTween.RotateTo( zhijiaTrans.gameObject, iTween.Hash( "rotation", new Vector3( 0, 0, 0 ),
		                                                     "speed", 60,
		                                                     "delay", 0.5f,
		                                                     "islocal", true,
		                                                     "oncompletetarget", gameObject, "oncomplete", "IsRecovered" ) );
	}
	/// <summary>
	/// Repeats Aim's checks because the target may have moved or been deactivated during the
	/// rotation. isAimed stays true afterwards, so later intervals skip Aim and fire directly while
	/// the target stays valid.
	/// </summary>
	public void Fire()
	{
		if ( isFire ) return;
		// 如果方向不对，或者不在攻击范围内，或者攻击对象不活动，则不打击，且再次进入状态时重新搜索目标
		if ( __attackTarget == null || ( __attackTarget.position.x - __transform.position.x) * __direction < 0 ||
		    !Util.IsInAttackRange( __transform.position, __attackTarget.position, _attackRange ) ||
		    !__attackTarget.gameObject.active )
		{
			__attackTarget = null;
			return;
		}
		
		if ( (__attackTarget.position - __transform.position).sqrMagnitude < limitAttackRange * limitAttackRange )
		{
			__attackTarget = null;
			return;
		}

		// Stamping the time here starts the wait for the next burst.
		__lastAttackTime = Time.time;
		Transform firePosTrans = gunTrans.Find( "firePos" );
		isFire = true;
		isGunMoving = false;
		if ( firePosTrans != null )
		{
			// The target position is captured now, so the whole burst aims at this snapshot and
			// not at the moving target.
			StartCoroutine( StartCreateMissle( firePosTrans.position, __attackTarget.position ) );
		}
		HideHealthBar( false );
	}
	
	/// <summary>
	/// Waits 0.2–0.4 s before each missile, so four missiles take about 0.8–1.6 s. The int overload
	/// of Random.Range excludes its upper bound, so each offset falls in -20..19. Clearing isFire
	/// at the end, also after a break, lets Fire start the next burst.
	/// </summary>
	IEnumerator StartCreateMissle( Vector3 firePos, Vector3 tarPos )
	{
		int i = 0;
		GameObject missleTemp = null;
		Transform firePosTrans = gunTrans.Find( "firePos" );
		Vector3 endPos = new Vector3( 0, 0, 0 );
		for ( i = 0; i < missleCnt; ++i )
		{
			yield return new WaitForSeconds( Random.Range( 0.2f, 0.4f ) );
			if ( !isFire || firePosTrans == null )
			{
				// 如果 取消了 本次射击，则退出
				break;
			}
			endPos.x = tarPos.x + Random.Range( -20, 20 );
			endPos.y = tarPos.y + Random.Range( -20, 20 );
			endPos.z = tarPos.z;
			missleTemp = ObjectPoolManager.createPooled( _missleRef, firePos, firePosTrans.rotation );
			missleTemp.GetComponent< T4_3_Missle >().Init( __direction, firePos, endPos, gameObject );
			So.und.PlayClip( "Sound/4_Fire/T4", firePos );
		} 
		isFire = false; 
	}
	
	/// <summary>
	/// Returns 0 when the target is behind. Otherwise it returns ±45 by whether the target is
	/// above: for dir 1 above gives 45, and for dir -1 above gives -45. Any other dir gives 0.
	/// </summary>
	private float CalAng( Vector3 curPos, Vector3 tarPos, int dir )
	{
		// 判断 是否 在 射击范围内
		if ( dir * ( tarPos.x - curPos.x ) < 0 ) return 0;

		float defaultAng = 45;
		float ang = 0;
		switch ( dir )
		{
		case 1:
			if ( tarPos.y > curPos.y )
			{
				ang = defaultAng;
			}
			else
			{
				ang = -defaultAng;
			}
			break;
		case -1:
			if ( tarPos.y > curPos.y )
			{
				ang = -defaultAng;
			}
			else
			{
				ang = defaultAng;
			}
			break;
		}
		return ang;
	}


	
	public override void StartWalk()
	{
		__ifWalking = true;
		HideHealthBar( true );
	}

	void StopWalk()
	{
		StopMomentum();
		__ifWalking = false;
		AddDownForce();
	}
	
	/// <summary>
	/// A unit already at zero reports isKill false, so a second hit does not give the kill reward
	/// again. Damage is clamped so health never goes below zero.
	/// </summary>
	public override void BeHit (float _power, ref BeHitInfo _beHitInfo)
	{
		if ( __health <= 0 )
		{
			_beHitInfo.isKill = false;
			return;
		} 
		if ( __health >= _power )
		{
			__health -= _power;
		}
		else
		{
			__health = 0;
		}
		
		// 更新血量
		HideHealthBar( false );
		if ( healthControl != null )
		{
			healthControl.ResetValue( __health );
		}
		if ( __health <= 0 )
		{
			_beHitInfo.isKill = true;
			// Kill experience is the upgrade price at the current level times KILLED_EXPADD_RATIO.
			_beHitInfo.exp = Util.GetUpgradePriceWithNameAndLevel( "T4", __level ) * BaseData.KILLED_EXPADD_RATIO;
			_beHitInfo.power = Util.GetArmyAttr( "T4", ARMY_ATTR.PROVIDE_POWER );
			_beHitInfo.hitPos = __transform.position;
			ExplosionManager.MakeT_DieEmitterAtPoint( __transform.position, __transform.rotation );
			ExplosionManager.PlayDieTSound( __transform.position );
			Destroy( gameObject );
		}
		else
		{
			// A team B unit that is in its camp and has no target asks teammates for help at its
			// position.
			if ( !__ifA && __attackTarget == null )
			{
				// 如果在营地中，则请求援助
				if ( isInCamp )
				{
					MiniMap._instance.TeammateNeedHelpAtPoint( __transform.position );
				}
			}
		}
	}

	/// <summary>
	/// For example, with exp 80 and a gain of 50 against a threshold of 100, 130 passes it, 30
	/// remains, and the unit upgrades. At most one level is gained per call.
	/// </summary>
	public override void AddExp( float _expGet )
	{
		__exp += _expGet;
		float upExp = Util.GetUpgradePriceWithNameAndLevel( "T4", __level );
		// Reaching the threshold spends it from __exp; at max level nothing is paid.
		if ( __exp >= upExp && __level < BaseData.MAX_LEVEL_INGAME )
		{
			__exp -= upExp;
			if ( __ifA )
			{
				// Only team A units pay gold on upgrade.
				int gold = Util.GetArmyAttr( "T4", ARMY_ATTR.PROVIDE_POWER ) * BaseData.UPGRADE_ADD_GOLD_RATIO;
				Player._instance.AddGold( gold );
				
				// 弹出金币 提示
				InGameHelper.PopGoldAddText( __transform.position, gold );
			}
			Upgrade();
		}
	}
	
	/// <summary>
	/// Only attack is recomputed here; GrowHealth uses the new level's maximum when it heals.
	/// </summary>
	private void Upgrade()
	{
		if ( __level >= BaseData.MAX_LEVEL_INGAME ) return;
		__level ++;
		if ( __ifA )
		{
			__attack = Util.CalLevelUp( initAttack, attackRatio, __level, TeamA._instance.buff.attackBuff );
		}
		else
		{
			__attack = Util.CalLevelUp( initAttack, attackRatio, __level, TeamB._instance.buff.attackBuff );
		}
		SpriteLevelUp();
	}

	/// <summary>
	/// Makes sure a SpriteFadeHelper exists on the object, adding one if needed, and then shows or
	/// hides the health bar.
	/// </summary>
	public override void Hide(bool isHide)
	{
		SpriteFadeHelper spriteFadeHelper = GetComponent<SpriteFadeHelper>();
		if ( spriteFadeHelper == null )
		{
			spriteFadeHelper = gameObject.AddComponent<SpriteFadeHelper>();
		}

		HideHealthBar( isHide );
	}

	void NearBasecamp()
	{
		isNearBasecamp = true;
		// Cancelling first keeps repeated calls from stacking GrowHealth timers.
		CancelInvoke( "GrowHealth" );
		Invoke( "GrowHealth", BaseData.RECOVER_HEALTH_INTERVAL );
	}

	void FarBasecamp()
	{
		isNearBasecamp = false;
	}

	/// <summary>
	/// Reschedules itself every RECOVER_HEALTH_INTERVAL while isNearBasecamp holds, and stops by
	/// returning before rescheduling. Each tick adds RECOVER_HEALTH_RATIO of the level maximum,
	/// capped at that maximum.
	/// </summary>
	public void GrowHealth()
	{
		if ( !isNearBasecamp ) return;
		float mHealth = 0;
		if ( __ifA )
		{
			mHealth = Util.CalLevelUp( initHealth, healthRatio, __level, TeamA._instance.buff.healthBuff );
		}
		else
		{
			mHealth = Util.CalLevelUp( initHealth, healthRatio, __level, TeamB._instance.buff.healthBuff );
		}
		if ( __health < mHealth )
		{
			InGameHelper.PopRecoverHealthIcon( __transform.position + new Vector3( 0, 10, 0 ) );
			__health += mHealth * BaseData.RECOVER_HEALTH_RATIO;
			if ( __health > mHealth )
			{
				__health = mHealth;
			}
			healthControl.ResetValue( __health );
		}
		Invoke( "GrowHealth", BaseData.RECOVER_HEALTH_INTERVAL );
	}

	public override void HelpTeammate()
	{
		if ( !__ifA )
		{
			if ( isInCamp )
			{
				// A team B unit in camp leaves it and turns to direction -1.
				StayInCamp( false, 0 );
				// 设置朝向，向前越狱
				ResetDirection( -1 );
			}
		}
	}
	
	/// <summary>
	/// On contact with an enemy-layer body that is not suicidal, each side takes damage equal to
	/// the other's current health. The other's health is read before it is hit: for 300 against
	/// 200, the other unit takes 300 and dies, and this unit takes 200 and keeps 100.
	/// </summary>
	void OnCollisionEnter( Collision collision )
	{
		int enermyLayer = __ifA ? BaseData.LAYER_VALUE_B : BaseData.LAYER_VALUE_A;
		if ( collision.gameObject.layer == enermyLayer )
		{
			BaseBody basebody = collision.gameObject.GetComponent< BaseBody >();
			if ( basebody != null )
			{
				if ( basebody.isSuicide ) return;
				float health = basebody.__health;
				BeHitInfo beHitInfo = new BeHitInfo();
				basebody.BeHit( __health, ref beHitInfo );
				BeHit( health, ref beHitInfo );
			}
		}
	}
}
