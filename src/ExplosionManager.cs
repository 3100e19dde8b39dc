/*
 * Caches effect prefabs, particle emitters and audio clips in static fields, loading each from
 * Resources the first time a method needs it, and uses them to show hit, fire and death effects
 * and to play battle sounds. Every effect method returns early when the player's sound flag is off
 * or when the point lies too far sideways from the main camera. Animated sprites are taken from
 * the object pool and hand themselves back through RecycleSprite when their animation ends. Each
 * particle effect uses one shared emitter that every call moves and fires. The kill and lost
 * announcements are spaced out using times stored in static fields, and Clear drops all cached
 * references so the next call loads them again.
 */
using UnityEngine;

public class ExplosionManager {

	/// <summary>
	/// Each of these stays null until its first use; each method checks its own entry for null and
	/// loads or instantiates it at that point.
	/// </summary>
	public static PackedSprite		exploPref	= null;
	public static PackedSprite		missleFire	= null;
	public static PackedSprite		gunFire		= null;
	public static ParticleEmitter	bulletEmitter	= null;
	public static ParticleEmitter   e_dieEmitter	= null;
	public static ParticleEmitter   t_dieEmitter	= null;

	/// <summary>
	/// Clips are cached the same way; the array fields hold alternative clips, and one call picks
	/// between them at random.
	/// </summary>
	static AudioClip superClip	 		= null;
	static AudioClip missleClip	 		= null;
	static AudioClip bulletClip	 		= null;
	static AudioClip dieC	 			= null;
	static AudioClip[] dieT	 			= null;
	static AudioClip[] dieE	 			= null;
	static AudioClip[] allright			= null;
	static AudioClip[] unitsKill		= null;
	static AudioClip unitsLost			= null;
	static AudioClip selectUnit			= null;


	// -----------------------------------------------
	public static void Clear()
	{
		// This only drops references: the next call reloads from Resources, and emitter objects
		// made earlier are not destroyed here.
		missleFire	= null;
		exploPref	= null;
		gunFire		= null;
		bulletEmitter = null;
		e_dieEmitter  = null;
		t_dieEmitter  = null;

		superClip	= null;
		missleClip	= null;
		bulletClip	= null;
		dieC	= null;
		dieT	= null;
		dieE	= null;
		allright	= null;
		unitsLost	= null;
		selectUnit	= null;
		unitsKill	= null;
	}

	// -----------------------------------------------
	public static void MakeExplosionAtPoint(Vector3 exploPosition) 
	{
		// The visual effects are also gated on the sound flag, which is checked before the
		// visibility test or any loading.
		if (Player._instance.ifSoundOn == false) 
			return;

		if(!IsPosVisable(exploPosition))
			return;

		// The cached component serves as the template for every pooled copy spawned later.
		if(exploPref == null)
			exploPref = (Resources.Load("Prefab/Explo/MissleExplo") as GameObject).GetComponent<PackedSprite>();

		// Subtracting Vector3.forward lowers z by one unit from the hit point. The completion
		// delegate returns each copy to the pool once its animation ends.
		var g_explo = ObjectPoolManager.createPooled(exploPref.gameObject, exploPosition - Vector3.forward, Quaternion.identity);
		var explo	= g_explo.GetComponent<PackedSprite>();

		explo.SetAnimCompleteDelegate(RecycleSprite);
		explo.PlayAnim(0);
	}

	// -----------------------------------------------
	public static void MakeMissleFire(Vector3 exploPosition, Quaternion quat, Vector2 _size) 
	{
		if (Player._instance.ifSoundOn == false) 
			return;

		if(!IsPosVisable(exploPosition))
			return;

		if(missleFire == null)
			missleFire = (Resources.Load("Prefab/Fire/Smoke") as GameObject).GetComponent<PackedSprite>();

		// GetComponent leaves the cache null when the prefab has no PackedSprite, so this check
		// stops the spawn in that case.
		if(missleFire == null){
			return;
		}

		var g_fire = ObjectPoolManager.createPooled(missleFire.gameObject, exploPosition - Vector3.forward, quat);
		var fire	= g_fire.GetComponent<PackedSprite>();

		fire.SetAnimCompleteDelegate(RecycleSprite);
		fire.SetSize(_size.x,_size.y);
		fire.PlayAnim(0);
	}

	// -----------------------------------------------
	public static void MakeGunFire(Vector3 exploPosition, Quaternion quat, Vector2 _size,int dir) 
	{
		if (Player._instance.ifSoundOn == false) 
			return;

		if(!IsPosVisable(exploPosition))
			return;

		// Only the filtering happens here; BulletManager produces the sprite itself.
		BulletManager._instance.MakeGunFire(exploPosition,quat,_size,dir);
	}


	// -----------------------------------------------
	public static void MakeBulletExplosionAtPoint(Vector3 exploPosition,Quaternion quat) 
	{
		if (Player._instance.ifSoundOn == false) 
			return;

		if(!IsPosVisable(exploPosition))
			return;

		// Integer Random.Range excludes the upper bound, so randI is 0 or 1. Half of the calls
		// show nothing, and a second coin flip decides the sound, so about one call in four is
		// heard.
		int randI	= Random.Range(0,2);
		if(randI!=0)
			return;

		BulletManager._instance.MakeBulletExplosionAtPoint(exploPosition,quat);

		randI = Random.Range(0,2);
		if(randI == 0)
			So.und.PlayClip("Sound/5_Boom/Explo_Bullet", exploPosition);
	}

	// -----------------------------------------------
	public static void MakeBulletEmitterAtPoint(Vector3 emitPos,int _minSize,int _maxSize,int _minEmission,int _maxEmission) 
	{
		if (Player._instance.ifSoundOn == false) 
			return;

		if(!IsPosVisable(emitPos))
			return;

		if(bulletEmitter == null)
		{
            // The emitter is instantiated only once and then reused, so bursts from separate calls
            // all come from this one object, moved each time.
            GameObject bulletEmitterObj = (GameObject)Object.Instantiate(Resources.Load("Prefab/Fire/BulletFall"), Vector3.zero, Quaternion.identity);
		    bulletEmitter = bulletEmitterObj.GetComponent<ParticleEmitter>();
		}

		if(bulletEmitter != null)
		{
			bulletEmitter.transform.position = emitPos;
			// These values stay on the shared emitter until a later call changes them. This
			// overload leaves localVelocity alone, so a velocity set by the six-argument overload
			// carries over.
			bulletEmitter.minSize		= _minSize;
			bulletEmitter.maxSize		= _maxSize;
			bulletEmitter.minEmission	= _minEmission;
			bulletEmitter.maxEmission	= _maxEmission;
			bulletEmitter.Emit();
        }
	}

	// -----------------------------------------------
	public static void MakeBulletEmitterAtPoint(Vector3 emitPos,int _minSize,int _maxSize,int _minEmission,int _maxEmission,int velocityX) 
	{
		if (Player._instance.ifSoundOn == false) 
			return;

		if(!IsPosVisable(emitPos))
			return;

		if(bulletEmitter == null)
		{
            GameObject bulletEmitterObj = (GameObject)Object.Instantiate(Resources.Load("Prefab/Fire/BulletFall"), Vector3.zero, Quaternion.identity);
		    bulletEmitter = bulletEmitterObj.GetComponent<ParticleEmitter>();
		}

		if(bulletEmitter != null)
		{
			bulletEmitter.transform.position = emitPos;
			bulletEmitter.minSize		= _minSize;
			bulletEmitter.maxSize		= _maxSize;
			bulletEmitter.minEmission	= _minEmission;
			bulletEmitter.maxEmission	= _maxEmission;
			// Only x comes from the caller; y is fixed at 30 and z at 0.
			bulletEmitter.localVelocity = new Vector3(velocityX,30f,0f);
			bulletEmitter.Emit();
        }
	}

	// -----------------------------------------------
	public static void MakeE_DieEmitterAtPoint(Vector3 emitPos,Quaternion quat) 
	{
		if (Player._instance.ifSoundOn == false) 
			return;

		if(!IsPosVisable(emitPos))
			return;

		if(e_dieEmitter == null)
		{
            GameObject dieEmitterObj = (GameObject)Object.Instantiate(Resources.Load("Prefab/Die/E_Die"), Vector3.zero, Quaternion.identity);
		    e_dieEmitter = dieEmitterObj.GetComponent<ParticleEmitter>();
		}

		if(e_dieEmitter != null)
		{
			e_dieEmitter.transform.position = emitPos;
			// Rotation is set as well as position, so the direction of the burst follows quat.
			e_dieEmitter.transform.rotation = quat;
			e_dieEmitter.Emit();
        }
	}

	// -----------------------------------------------
	public static void MakeT_DieEmitterAtPoint(Vector3 emitPos,Quaternion quat) 
	{
		if (Player._instance.ifSoundOn == false) 
			return;

		if(!IsPosVisable(emitPos))
			return;

		if(t_dieEmitter == null)
		{
            GameObject dieEmitterObj = (GameObject)Object.Instantiate(Resources.Load("Prefab/Die/T_Die"), Vector3.zero, Quaternion.identity);
		    t_dieEmitter = dieEmitterObj.GetComponent<ParticleEmitter>();
		}

		if(t_dieEmitter != null)
		{
			t_dieEmitter.transform.position = emitPos;
			t_dieEmitter.transform.rotation = quat;
			t_dieEmitter.Emit();
        }
		// This also spawns the animated explosion sprite, which repeats the sound-flag and
		// visibility checks.
		MakeExplosionAtPoint(emitPos);
	}

// -----------------------------------------------
	public static void MakeMissleExploSound(Vector3 position) 
	{
		if (Player._instance.ifSoundOn == false) 
			return;

		if (missleClip == null) {
			missleClip = Resources.Load("Sound/5_Boom/Explo_Missle_1") as AudioClip;
		}

		So.und.playSound(missleClip,position);
	}

	// -----------------------------------------------
	public static void MakeBulletExploSound(Vector3 position) 
	{
		if (Player._instance.ifSoundOn == false) 
			return;

        if (bulletClip == null)
        {
            bulletClip = Resources.Load("Sound/5_Boom/Explo_Missle_2") as AudioClip;
        }

		So.und.playSound(bulletClip,position);
	}

	// -----------------------------------------------
	public static void MakeSuperExploSound() 
	{
		if (Player._instance.ifSoundOn == false) 
			return;

		if (superClip == null) {
			superClip = Resources.Load("Sound/5_Boom/Explo_Super") as AudioClip;
		}
		
		// Outside that state the clip is still loaded and cached but not played, and playback here
		// takes no position.
		if(So.und.isInWar){
			So.und.playSound(superClip);
		}
	}

	// -----------------------------------------------
	public static void PlayDieESound(Vector3 position) 
	{
		if(Player._instance.ifSoundOn == false) 
			return;

		if(dieE == null)
		{
			dieE	= new AudioClip[3];

			dieE[0] = Resources.Load("Sound/6_Die/Die_E_1") as AudioClip;
			dieE[1] = Resources.Load("Sound/6_Die/Die_E_2") as AudioClip;
			dieE[2] = Resources.Load("Sound/6_Die/Die_E_2") as AudioClip;
		}

		int eI = Random.Range(0, 2);

		So.und.playSound(dieE[eI]);
	}

	// -----------------------------------------------
	public static void PlayDieTSound(Vector3 position) 
	{
		if(Player._instance.ifSoundOn == false) 
			return;
		
		if(dieT == null)
		{
			dieT	= new AudioClip[2];
			
			dieT[0] = Resources.Load("Sound/6_Die/Die_T_1") as AudioClip;
			dieT[1] = Resources.Load("Sound/6_Die/Die_T_2") as AudioClip;
		}
		
		// Range(0, 2) yields 0 or 1, one of the two loaded clips with equal chance.
		int eI = Random.Range(0, 2);
		
		So.und.playSound(dieT[eI],position);
	} 

	// -----------------------------------------------
	public static void PlayDieCSound(Vector3 position) 
	{
		if(Player._instance.ifSoundOn == false) 
			return;

		if (dieC == null) {
			dieC = Resources.Load("Sound/6_Die/Die_C") as AudioClip;
		}
		
		So.und.playSound(dieC,position);
	}

	// -----------------------------------------------
	public static void PlayAllrightSound() 
	{
		if (Player._instance.ifSoundOn == false) 
			return;

		if(allright == null)
		{
			allright	= new AudioClip[3];
			
            allright[0] = Resources.Load("Sound/9_Order/Allright1") as AudioClip;
            allright[1] = Resources.Load("Sound/9_Order/Allright2") as AudioClip;
            allright[2] = Resources.Load("Sound/9_Order/Allright3") as AudioClip;
		}
		
		// Range(0, 3) yields 0, 1 or 2, so all three clips can play.
		int eAI = Random.Range(0, 3);

		So.und.playSound(allright[eAI]);
	}

	 /// <summary>
	 /// Time.time of the last report. Because it starts at 0, calls during the first 8 seconds of
	 /// play are ignored.
	 /// </summary>
	 static float lastLostReportTime	= 0.0f;
	// -----------------------------------------------
	public static void PlayUnitsLost() 
	{
		if (Player._instance.ifSoundOn == false) 
			return;

		// Example: with the last report at 20 s, a call at 25 s returns (5 < 8) and a call at 28.5
		// s plays. The time is stored only when a clip plays.
		if(Time.time - lastLostReportTime < 8.0f)
			return;

		if (unitsLost == null) {
			unitsLost = Resources.Load("Sound/7_Lost/Lost_Unit") as AudioClip;
		}
		So.und.playSound(unitsLost);

		lastLostReportTime	= Time.time;
	}

	/// <summary>
	/// Time.time of the last kill report, starting at 0.
	/// </summary>
	static float lastKillReportTime	= 0.0f;
	// -----------------------------------------------
	public static void PlayUnitsKill() 
	{
		if (Player._instance.ifSoundOn == false) 
			return;

		// The threshold is drawn again on every call as a whole number from 8 to 19. Example: 10 s
		// after the last report, a call plays only when the roll is 8, 9 or 10.
		if(Time.time - lastKillReportTime < Random.Range(8,20))
			return;

		if(unitsKill == null)
		{
			unitsKill	= new AudioClip[4];
			
            unitsKill[0] = Resources.Load("Sound/8_Kill/Kill1") as AudioClip;
            unitsKill[1] = Resources.Load("Sound/8_Kill/Kill2") as AudioClip;
            unitsKill[2] = Resources.Load("Sound/8_Kill/Kill3") as AudioClip;
            unitsKill[3] = Resources.Load("Sound/8_Kill/Do_Better") as AudioClip;
		}
		
		int eAI = Random.Range(0, 3);

		So.und.playSound(unitsKill[eAI]);
		
		lastKillReportTime	= Time.time;
	}

	// -----------------------------------------------
	public static void PlaySelectUnit() 
	{
		if(Player._instance.ifSoundOn == false) 
			return;

		if (selectUnit == null) {
			selectUnit = Resources.Load("Sound/10_Other/Select_Unit") as AudioClip;
		}
		
		So.und.playSound(selectUnit);
	}

	// -----------------------------------------------
	public static bool IsPosVisable(Vector3 pos)
	{

		// Only horizontal distance counts; y and z are ignored. A point within 240 units of the
		// camera's x, bounds included, counts as visible. Example: camera at x 100 and point at x
		// 345 give xSub -245, so the point is hidden.
		float xSub	= (Camera.main.transform.position.x - pos.x);
		if ( xSub < -240 || xSub > 240)
			return false;

		return true;
	}

	// -----------------------------------------------
	public static void ShakeCamera(Vector3 explosionPos,float amount,float time)
	{
		if(IsPosVisable(explosionPos) == false)
			return;

		GameObject cameraObj	= Camera.main.gameObject;

		// A shake starts only when the camera has no iTween yet, so one already running blocks a
		// new shake. The offset is random per axis within [-amount, amount], with z set to 0, and
		// is applied in local space.
		if(cameraObj.GetComponent<iTween>() == null)
		{
			iTween.ShakePosition(cameraObj, 
			                     iTween.Hash( 
			             	"amount",new Vector3(Random.Range(-amount, amount),Random.Range(-amount, amount),0.0f), 
			                "time",time,
			                "islocal",true));
		}
		
	}

	// -----------------------------------------------
	private static void RecycleSprite(SpriteBase sprt)
	{
		// This is the completion delegate for every pooled sprite; it returns the object to the
		// pool so later effects can reuse it.
		ObjectPoolManager.destroyPooled(sprt.gameObject);
	}

}
