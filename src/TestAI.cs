/*
 * Runs a test opponent for team B that needs no loadout. Start calls Init, which first runs the
 * virtual ConfigData hook and then resolves name groups through Util.GetRealNames. It also turns
 * the level, amount and bastion percentage tables into cumulative thresholds. Timers then drive
 * waves, super weapons, bastions and ControlMember, while unit level, wave size and bastion count
 * are each rolled from the protected tables. Subclasses override ConfigData to replace those
 * tables before the thresholds are built.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestAI : MonoBehaviour 
{
	/// <summary>
	/// Passed with cntInGroup to Util.GetRealNames; GetName picks from the resulting realNames.
	/// </summary>
	protected string[][] nameGroups = 
	{
		new string[]{"E1", "E2"}
	};
	protected int[] cntInGroup = {2};
	protected string[] realNames;
	
	protected int[] amount = {1, 2, 3, 4};
	/// <summary>
	/// Percentage for each entry of amount; together they sum to 100.
	/// </summary>
	protected int[] amountProb = {74, 20, 5, 1};
	protected int amountAddProb1Camp = 5;
	protected int[] amountProbFix;
	
	protected byte baseLevel = 1;
	/// <summary>
	/// Bonuses added to baseLevel, with levelAddProb as their percentages.
	/// </summary>
	protected byte[] levelAdd = {0, 1, 2};
	protected int[] levelAddProb = {84, 15, 1};
	protected int[] levelAddProbFix;
	
	protected int createInterval = 5;
	protected int curCreateProb = 50;
	
	protected string[][] superWeaponNameGroups = 
	{
		new string[]{"M1"}
	};
	protected int[] cntInSuperGroup = {1};
	protected string[] realSuperNames;
	
	protected byte superWeaponLevel = 1;
	protected int superWeaponInterval = 30;
	
	protected string[] bastionNames = 
	{
		"C2"
	};
	protected int[] bastionAmount = {1, 2, 3, 4};
	protected int[] bastionAmountProb = {76, 20, 3, 1};
	protected int[] bastionAmountProbFix;
	protected int bastionInterval = 20;
	
	/// <summary>
	/// Init calls this before it reads any table, so an override takes effect.
	/// </summary>
	public virtual void ConfigData()
	{
		
	}

	public void Init()
	{
		ConfigData();
		realNames = Util.GetRealNames(nameGroups, cntInGroup);
		realSuperNames = Util.GetRealNames(superWeaponNameGroups, cntInSuperGroup);
		
		// levelAddProb {84, 15, 1} becomes {0, 84, 99}; the amount and bastion tables follow the
		// same pattern.
		levelAddProbFix = new int[this.levelAddProb.Length];
		levelAddProbFix[0] = 0;
		for(int i = 1; i < levelAddProbFix.Length; i++)
		{
			levelAddProbFix[i] = levelAddProbFix[i - 1] + levelAddProb[i - 1];
		}
		
		amountProbFix = new int[this.amountProb.Length];
		amountProbFix[0] = 0;
		for(int i = 1; i < amountProbFix.Length; i++)
		{
			amountProbFix[i] = amountProbFix[i - 1] + amountProb[i - 1];
		}
		
		bastionAmountProbFix = new int[this.bastionAmountProb.Length];
		bastionAmountProbFix[0] = 0;
		for(int i = 1; i < this.bastionAmountProbFix.Length; i++)
		{
			bastionAmountProbFix[i] = bastionAmountProbFix[i - 1] + this.bastionAmountProb[i - 1];
		}
		
		// Unlike the loadout-driven version, the super weapon and bastion timers always start
		// here.
		Invoke("AddEnemyMain", createInterval);
		Invoke("SparkSuperWeapon", superWeaponInterval);
		InvokeRepeating ("BuildBastion", bastionInterval, bastionInterval);
		InvokeRepeating("ControlMember", 10, 10);
	}
	
	public void ControlMember()
	{
		// Releases every camped unit at once when more than 10 are camped, with a chance of 50
		// percent plus 5 per extra unit.
		if(MiniMap._instance == null)
		{
			return;
		}
		
		Dictionary<int, Transform> teamBTrans = MiniMap._instance.teamBTrans;
		Dictionary<int, Transform> teamBTrans2 = MiniMap._instance.teamBTrans2;
		
		int actCnt = 0;
		foreach(KeyValuePair<int, Transform> item in teamBTrans)
		{
			BaseBody walker = item.Value.GetComponent<BaseBody>();
			if(walker != null && !walker.ignoreCamp)
			{
				actCnt += 1;
			}
		}
		
		foreach(KeyValuePair<int, Transform> item in teamBTrans2)
		{
			BaseBody walker = item.Value.GetComponent<BaseBody>();
			if(walker != null && !walker.ignoreCamp)
			{
				actCnt += 1;
			}
		}
		
		if(actCnt > 10)
		{
			int prob = 50 + (actCnt - 10) * 5;
			int seed = UnityEngine.Random.Range(0, 100);
			if(seed < prob)
			{
				foreach(KeyValuePair<int, Transform> item in teamBTrans)
				{
					BaseBody walker = item.Value.GetComponent<BaseBody>();
					if(walker != null && !walker.ignoreCamp)
					{
						walker.StayInCamp(false, 0f);
						walker.ResetDirection(-1);
						walker.ignoreCamp = true;
					}
				}
				
				foreach(KeyValuePair<int, Transform> item in teamBTrans2)
				{
					BaseBody walker = item.Value.GetComponent<BaseBody>();
					if(walker != null && !walker.ignoreCamp)
					{
						walker.StayInCamp(false, 0f);
						walker.ResetDirection(-1);
						walker.ignoreCamp = true;
					}
				}
			}
		}
	}
	
	void Update()
	{
		// The F key forces a release check, but the check still rolls.
		if(Input.GetKeyDown(KeyCode.F))
		{
			ControlMember();
		}
	}

	// Use this for initialization
	void Start () 
	{
		Init();
	}
	
	//获得增兵等级
	public byte GetLevel()
	{
		// A roll of 90 passes 84 but not 99, so the level is 1 + 1 = 2; a roll of 99 gives 3.
		int seed = Random.Range (0, 100);
		byte _level = this.baseLevel;
		for(int i = this.levelAddProbFix.Length - 1; i >= 0; i--)
		{
			if(seed >= this.levelAddProbFix[i])
			{
				_level += this.levelAdd[i];
				break;
			}
		}
		
		return _level;
	}
	
	//获得增兵名称
	public string GetName()
	{
		int seed = UnityEngine.Random.Range(0, realNames.Length);
		return realNames[seed];
	}
	
	//获得增兵数量
	public int GetAmount()
	{
		int seed = Random.Range (0, 100);
		int amount = 1;
		for(int i = amountProbFix.Length - 1; i >= 0; i--)
		{
			if(seed >= amountProbFix[i])
			{
				amount = this.amount[i];
				break;
			}
		}
		
		//补偿
		int teamBCnt = BastionMaker.GetCampCnt(1);
		int teamACnt = BastionMaker.GetCampCnt(-1);
		if(teamBCnt > teamACnt)
		{
			// Compensation starts from the last amountProb entry, 1, and adds 5 per camp of
			// difference.
			int ap = amountProb[amountProb.Length - 1] + (teamBCnt - teamACnt) * amountAddProb1Camp;
			seed = UnityEngine.Random.Range(0, 100);
			if(seed < ap)
			{
				amount = this.amount[this.amount.Length - 1];
			}
		}
		
		return amount;
	}

	//获得建据点数量
	public int GetBastionAmount()
	{
		// With thresholds {0, 76, 96, 99}, a roll of 97 gives 3 bastions.
		int seed = Random.Range (0, 100);
		int amount = 1;
		for(int i = this.bastionAmountProbFix.Length - 1; i >= 0; i--)
		{
			if(seed >= this.bastionAmountProbFix[i])
			{
				amount = this.bastionAmount[i];
				break;
			}
		}
		
		return amount;
	}
	
	public string GetSuperWeaponName()
	{
		int seed = UnityEngine.Random.Range(0, realSuperNames.Length);
		return realSuperNames[seed];
	}
	
	public string GetBastionName()
	{
		int seed = UnityEngine.Random.Range(0, bastionNames.Length);
		return bastionNames[seed];
	}

	public void SparkSuperWeapon()
	{
		bool invokeOnce = false;
		
		int fieldCnt = 0;
		int coverWidth = 240;
		Vector3 tarPos = Util.GetSuperWeaponTarPosInTeamA(coverWidth, ref fieldCnt);
		
		if(fieldCnt >= 5)
		{
			int prob = 20 + (fieldCnt - 5) * 5;
			int seed = UnityEngine.Random.Range(0, 100);
			// Because of <=, the chance is prob + 1 in 100. Here the weapon fires at once, with a
			// random name at the fixed superWeaponLevel.
			if(seed <= prob)
			{
				string superWeaponName = this.GetSuperWeaponName();
				
				MessageManager._instance.Message(GameController._instance.languageMgr.TextStrings["TEAMB_SUPER_READY"], MessageManager.redColor);
				SuperWeaponMaker.MakeSuperWeaponByName(superWeaponName, this.superWeaponLevel, -1, tarPos);
				
				invokeOnce = true;
			}
		}
		
		if(invokeOnce)
		{
			Invoke("SparkSuperWeapon", superWeaponInterval);
		}
		else
		{
			Invoke("SparkSuperWeapon", 10);
		}
	}
	
	public void BuildBastion()
	{
		GameObject basecampGroup = GameObject.Find("Basecamps");
		if(basecampGroup != null)
		{
			BasecampDataHelper dataHelper = basecampGroup.GetComponent<BasecampDataHelper>();
			
			// Rolls a count and builds that many bastions, each with a name chosen separately;
			// nothing is built when "Basecamps" is missing.
			int bastionAmount = this.GetBastionAmount();
			for(int i = 0; i < bastionAmount; i++)
			{
				string name = this.GetBastionName();
				
				if(dataHelper != null)
				{
					dataHelper.BuildTeamBBastion(name);
				}
			}
		}
	}
	
	private void AddEnemyMain()
	{
		int rand = Random.Range(0, 100);
		// The chance starts at 50, so at most two misses come before it reaches 100.
		if(rand < curCreateProb)
		{
			int amount = this.GetAmount();
			if(amount > 3)
			{
				MessageManager._instance.Message(GameController._instance.languageMgr.TextStrings["ENERMY_REINFORCE_APPROCH"], MessageManager.redColor);
			}
			StartCoroutine(AddEnemy(amount));
			curCreateProb = 50;
			Invoke("AddEnemyMain", createInterval);
		}
		else
		{
			curCreateProb += 25;
			Invoke("AddEnemyMain", 3);
		}
	}
	
	IEnumerator AddEnemy(int _amount)
	{
		int i = 0;
		for(i = 0; i < _amount; i++)
		{
			// Name and level are rolled separately for each unit.
			string _enemyName = this.GetName();
			byte _enemyLevel = this.GetLevel();
			if(TeamB._instance)
	    	{
				TeamB._instance.AddMember(_enemyName, null, _enemyLevel);
			}
			yield return new WaitForSeconds(0.8f);
		}
	}

}
