/*
 * Spawns floating in-game UI, such as value popups, heal icons, health bars and sprite texts, as
 * pooled copies of prefabs loaded from Resources when first needed. A singleton holds the prefab
 * references: it is found in the scene or created on first access, and the static wrappers route
 * through it. Popups and heal icons are skipped when the point is more than 260 units sideways
 * from the main camera, while health bars and sprite texts are always created.
 */
using UnityEngine;

public class InGameHelper : MonoBehaviour {

	public static InGameHelper _instance	= null;


	/// <summary>
	/// The getter searches the scene before creating anything, so the first access may add a new
	/// GameObject named InGameHelper.
	/// </summary>
	public static InGameHelper instance {
		get {
			if (_instance==null) {
				_instance = FindObjectOfType(typeof(InGameHelper)) as InGameHelper;
				if (_instance==null) {
                    GameObject go = new GameObject("InGameHelper");
					_instance = go.AddComponent<InGameHelper>();
				}
			}
			return _instance;
		}
	}

	void OnApplicationQuit()
	{
		_instance	= null;
	}

	/// <summary>
	/// Each template is null until the first call that needs it loads it.
	/// </summary>
	public PowerText 			powerTextRef		= null;
	public RecoverHealthIcon 	recoverHealthIconRef	= null;
	public GameObject			healthBarObjRef		= null;
	public SpriteText spriteTextRef	= null;

	// -------------------------------------------
	public static void PopPowerText(int coin,Vector3 pos)
	{
		instance.InternalPopPowerText(coin, pos);
	}

	// -------------------------------------------
	public static void PopRecoverHealthIcon(Vector3 pos)
	{
		instance.InternalPopRecoverHealthIcon(pos);
	}

	// -------------------------------------------
	public static HealthControl 
	CreateHealthBar(Vector3 rootPos)
	{
		return instance.InternalCreateHealthBar(rootPos);
	}

	// -------------------------------------------
	public static void PopGoldAddText(Vector3 enemyPos,int _gold)
	{
		// This shows the amount with a dollar sign 30 units above the enemy. The gold display is
		// refreshed even when the popup is skipped as off screen.
		instance.InternalPopPowerText("$" + _gold, enemyPos + Vector3.up * 30);
		UIMgr._instance.RefreshGoldText();
	}

	// -------------------------------------------
	public static SpriteText CreateSpriteText(Vector3 pos)
	{
		return instance.InternalCreateSpriteText(pos);
	}
	// -------------------------------------------
	public void InternalPopRecoverHealthIcon(Vector3 pos)
	{
		if(!IsVisiable(pos))
			return;

		if(recoverHealthIconRef == null)
			recoverHealthIconRef = (Resources.Load("Prefab/GUI/In/RecoverHealthIcon") as GameObject).GetComponent<RecoverHealthIcon>();

		GameObject newHealthIcon = ObjectPoolManager.createPooled(recoverHealthIconRef.gameObject, pos, Quaternion.identity);

		newHealthIcon.GetComponent<RecoverHealthIcon>().Init(pos);
	}

	// -------------------------------------------
	public void InternalPopGoldText(int _gold,Vector3 pos)
	{
		if(!IsVisiable(pos))
			return;

		if(powerTextRef == null)
			powerTextRef = (Resources.Load("Prefab/GUI/In/PowerText") as GameObject).GetComponent<PowerText>();
		
		GameObject newPowerText = ObjectPoolManager.createPooled(powerTextRef.gameObject, pos, Quaternion.identity);

		newPowerText.GetComponent<PowerText>().Init(_gold + 1000,pos);
	}

	// -------------------------------------------
	public void InternalPopPowerText(int coin,Vector3 pos)
	{
		if(!IsVisiable(pos))
			return;

		if(powerTextRef == null)
			powerTextRef = (Resources.Load("Prefab/GUI/In/PowerText") as GameObject).GetComponent<PowerText>();

		GameObject newPowerText = ObjectPoolManager.createPooled(powerTextRef.gameObject, pos, Quaternion.identity);

		newPowerText.GetComponent<PowerText>().Init(coin,pos);
	}

	// -------------------------------------------
	public void InternalPopPowerText(string coin,Vector3 pos)
	{
		if(!IsVisiable(pos))
			return;
		
		if(powerTextRef == null)
			powerTextRef = (Resources.Load("Prefab/GUI/In/PowerText") as GameObject).GetComponent<PowerText>();
		
		GameObject newPowerText = ObjectPoolManager.createPooled(powerTextRef.gameObject, pos, Quaternion.identity);
		
		newPowerText.GetComponent<PowerText>().Init(coin,pos);
	}

	// -------------------------------------------
	public SpriteText InternalCreateSpriteText(Vector3 pos)
	{
		// This uses the PowerText prefab but keeps its SpriteText; a PowerText on the copy gets
		// its parameterless Init before the text is returned.
		if(spriteTextRef == null)
			spriteTextRef = (Resources.Load("Prefab/GUI/In/PowerText") as GameObject).GetComponent<SpriteText>();
		
		GameObject newSpriteText = ObjectPoolManager.createPooled(spriteTextRef.gameObject, pos, Quaternion.identity);
		
		SpriteText tmp = newSpriteText.GetComponent<SpriteText>();

		PowerText powerText	= newSpriteText.gameObject.GetComponent<PowerText>();

		if(powerText != null)
		{
			powerText.Init();
		}

		return tmp;
	}

	// -------------------------------------------
	public HealthControl 
	InternalCreateHealthBar(Vector3 rootPos)
	{
		if(healthBarObjRef == null)
			healthBarObjRef 	= Resources.Load("Prefab/Fire/HealthBar") as GameObject;

		// The bar is spawned but not set up; callers must call HealthControl.Init before
		// ResetValue or Hide.
		GameObject healthBarObj = ObjectPoolManager.createPooled(healthBarObjRef, rootPos, Quaternion.identity) ;
		return healthBarObj.GetComponent<HealthControl>();
	}

	// ----------------------------------
	public static bool IsVisiable(Vector3 pos)
	{
		float disX	= 260.0f;
		Vector3 cameraPos	= Camera.main.transform.position;
		// This is an absolute x distance, so a point exactly 260 units away still counts as
		// visible.
		float subX	= Mathf.Abs( pos.x - cameraPos.x);
		if(subX > disX)
			return false;

		return true;
	}

	// ----------------------------------
	void OnDestroy()
	{
		// Once _instance is null, the getter finds or creates a new helper on the next request.
		recoverHealthIconRef	= null;
		powerTextRef		= null;
		_instance			= null;
	}

}
