/*
 * Keeps a power meter that grows once per second by ADD_SPEED[level], up to the cap
 * LEVEL_LIMIT[level], and lets the player spend half the cap to raise the level. IncreasePower,
 * AddPower and Upgrade all change currentPower and level, and each updates the counter text and
 * the upgrade button to match. Start scales the speeds by TeamA's powerSpeedBuff, so
 * TeamA._instance must exist before it runs. StopIncrease and StartIncrease pause and resume the
 * ticking.
 */
using UnityEngine;

public class PowerScript : MonoBehaviour
{	
	public static PowerScript _instance;
	
	public int level = 0;
	/// <summary>
	/// Cap for each of the five levels; ADD_SPEED is indexed by the same level, so it needs at
	/// least as many entries.
	/// </summary>
	private int[] LEVEL_LIMIT = new int[]{200,320,480,680,920};
	public int[] ADD_SPEED;
	
	
	public int currentPower =0;
	private SpriteText powerText;
	
	private UIButton UpBtn;
	
	
	void Awake()
	{
		if (_instance != null || _instance != this)
		{
			_instance = this;		
		}
		_instance = this;
	}
	void Start ()
	{
		powerText =  GetComponent<SpriteText>();
		UpBtn = transform.parent.Find("Btn_PowerUp").GetComponent<UIButton>();
		level = 0;
		
		UpBtn.controlIsEnabled = false;
		powerText.Text = "0/" + LEVEL_LIMIT[level];
		
		
		
		// These are the base gains per tick. A powerSpeedBuff of 1.5 turns 5 into 7, because the
		// cast drops the .5 from 7.5.
		ADD_SPEED = new int[]{5,8,11,14,17};
		//Règles de jeu (20/06/2011) :Buff de Général, ajoutée à la vitesse de recharge des quips.
		if( TeamA._instance.buff.powerSpeedBuff !=1 )
		{
			for( int i = 0 ; i < ADD_SPEED.Length; i++)
			{
				ADD_SPEED[i] = (int)( ADD_SPEED[i] * TeamA._instance.buff.powerSpeedBuff );
			}
		}	
		
		
		UpBtn.animations[0].loopReverse = true;
		InvokeRepeating("IncreasePower",1,1);
	}
	
	void OnDestroy()
	{
		_instance = null;
	}
	
	#region Upgrade
	void Upgrade()
	{
		Debug.Log("Upgrade!");
		// level must stay below the last index so that LEVEL_LIMIT[level] and ADD_SPEED[level]
		// are in range after the increment.
		if (level < LEVEL_LIMIT.Length-1  && currentPower >= LEVEL_LIMIT[level] * 0.5f)
		{
			// Upgrading costs half the current cap. At level 0 with 150 power, 100 is spent,
			// leaving 50 of the new 320 cap.
			currentPower -= (int)(LEVEL_LIMIT[level] * 0.5f);
			level ++;
			powerText.Text = currentPower + "/" + LEVEL_LIMIT[level];		
			UpBtn.controlIsEnabled = false;
			PowerText  powerT  = ObjectPoolManager.createPooled(Resources.Load("Prefab/GUI/In/PowerText")as GameObject, powerText.transform.position+ Vector3.right*8,  Quaternion.identity).GetComponent<PowerText>();
			powerT.Init (GameController._instance.languageMgr.TextStrings ["LV_UP"], powerText.transform.position + new Vector3(20f,20.0f,0f));
			if( level < LEVEL_LIMIT.Length)
				MessageManager._instance.Message( GameController._instance.languageMgr.TextStrings ["UPGRADE_TO"]+ "Lv" + (level+1) + GameController._instance.languageMgr.TextStrings ["MORE_QUIP_AVAILABLE"], MessageManager.greenColor);
			else
				MessageManager._instance.Message( GameController._instance.languageMgr.TextStrings ["CREDIT_UPGRADE_FULL"], MessageManager.greenColor);
		}
	}
	
	#endregion
	
	public 	bool canUpgrade()
	{
		return level < LEVEL_LIMIT.Length-1  && currentPower >= LEVEL_LIMIT[level] * 0.5f;	
	}
	
	#region Power Managment
	void IncreasePower()
	{
		// At the cap, power stops growing, but the item refresh at the end still runs on every
		// tick.
		if( currentPower <= LEVEL_LIMIT[level])
		{
			currentPower += ADD_SPEED[level];
			// try insert a build item when credit not full
			BuildListControler.GetBuildListControler().TryToBuild();
			
			if (currentPower > LEVEL_LIMIT[level])
				currentPower = LEVEL_LIMIT[level];
		
			// The button lights up only when more than half the cap is stored and a higher level
			// exists.
			if(level < LEVEL_LIMIT.Length-1 && currentPower > LEVEL_LIMIT[level]*0.5f)
			{
				powerText.Text = MessageManager.yellowColor+currentPower.ToString()+"/"+LEVEL_LIMIT[level];
				UpBtn.controlIsEnabled = true;
				UpBtn.PlayAnim(0);
			}
			else
			{
				powerText.Text = currentPower+"/"+LEVEL_LIMIT[level];
				UpBtn.controlIsEnabled = false;
				UpBtn.StopAnim();
			}
		}
			
		UIMgr._instance.RefreshItems();
	}
	
	
	public	bool AddPower(int powerAdd)
	{
		// A change that would take power below zero returns false and changes nothing, so a cost
		// larger than currentPower is refused.
		if( currentPower + powerAdd < 0 ){
			return false;
		}
		
		if( currentPower + powerAdd < LEVEL_LIMIT[level] )
		{
			currentPower += powerAdd;
			powerText.Text = currentPower+"/"+LEVEL_LIMIT[level];
		}
		else
			currentPower = LEVEL_LIMIT[level];
		
		
		
		// 4 is the last index of the five-entry LEVEL_LIMIT, the same bound as Length-1 elsewhere.
		if(level < 4 && currentPower > LEVEL_LIMIT[level]*0.5f)
		{
			UpBtn.controlIsEnabled = true;
			UpBtn.PlayAnim(0);
		}
		else
		{
			UpBtn.controlIsEnabled = false;
			UpBtn.StopAnim();
		}
		
		
		return true;
	}
	
	public	void StopIncrease()
	{
		// Called with no arguments, CancelInvoke stops every pending Invoke on this component,
		// which includes the IncreasePower ticks.
		CancelInvoke();
	}
	
	public	void StartIncrease()
	{
		// Resumes ticking every 2 seconds, half the rate that Start sets.
		InvokeRepeating("IncreasePower",1,2);
	}
	
	public void StopUpBtn()
	{
		UpBtn.StopAnim();
	}

	#endregion
	
	
}
