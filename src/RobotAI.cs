/*
 * Drives a computer opponent for team B from a captain level and loadout strings given to Init.
 * Init parses the army string into unit and bastion lists (entries starting with "C" are bastions)
 * and the super weapon string into its own list. It also builds cumulative thresholds for the wave
 * size and then starts Unity timers. From then on, Invoke and InvokeRepeating call AddEnemyMain,
 * BuildBastion, SparkSuperWeapon, ControlMember and AutoBuildE1, which spawn through TeamB,
 * BasecampDataHelper and SuperWeaponMaker. No timer runs before Init, so the lists are always
 * filled before any callback reads them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RobotAI : MonoBehaviour 
{
	public int cmdLevel;
	private int[] amountProbFix;
	private string[] armyNames;
	private int[] armyLevels;
	private string[] bastionNames;
	private int[] bastionLevels;
	private string[] superNames;
	private int[] superLevels;
	
	/// <summary>
	/// Wave sizes; index i matches column i of each amountProb row and of amountProbFix. amountProb
	/// has one row per captain level from 1 to 25, each row giving percentages that sum to 100, so
	/// Init needs captainLevel in that range.
	/// </summary>
	private int[] amount = new int[]{1, 2, 3, 4};
	//军团数量概率，随指挥官等级提升而调整
	private int[][] amountProb =
	{
		//1
		new int[]{74, 20, 5, 1}, 
		//2
		new int[]{74, 20, 5, 1}, 
		//3
		new int[]{64, 25, 8, 3}, 
		//4, 5, 6
		new int[]{64, 25, 8, 3}, new int[]{64, 25, 8, 3}, new int[]{64, 25, 8, 3}, 
		//7, 8, 9, 10
		new int[]{51, 31, 12, 6}, new int[]{51, 31, 12, 6}, new int[]{51, 31, 12, 6}, new int[]{51, 31, 12, 6}, 
		//11, 12, 13, 14, 15
		new int[]{35, 38, 17, 10}, new int[]{35, 38, 17, 10}, new int[]{35, 38, 17, 10}, new int[]{35, 38, 17, 10}, new int[]{35, 38, 17, 10}, 
		//16, 17, 18, 19, 20, 21, 22, 23, 24, 25
		new int[]{15, 47, 23, 15}, new int[]{15, 47, 23, 15}, new int[]{15, 47, 23, 15}, new int[]{15, 47, 23, 15}, new int[]{15, 47, 23, 15}, 
		new int[]{15, 47, 23, 15}, new int[]{15, 47, 23, 15}, new int[]{15, 47, 23, 15}, new int[]{15, 47, 23, 15}, new int[]{15, 47, 23, 15}, 
	};
	/// <summary>
	/// Percentage points added to the chance of the largest wave for each camp by which
	/// GetCampCnt(1) exceeds GetCampCnt(-1).
	/// </summary>
	private int amountAddProb1Camp = 5;
	
	/// <summary>
	/// Seconds before the next roll after a successful wave; a failed roll retries after 3 seconds
	/// instead.
	/// </summary>
	private int createInterval = 15;
	/// <summary>
	/// Percent chance of the next AddEnemyMain roll; it starts at 30 and grows by 25 with each
	/// failure.
	/// </summary>
	private int curCreateProb = 30;
	private int bastionInterval = 10;
	/// <summary>
	/// Delay of the first super weapon check, and the wait after each firing.
	/// </summary>
	private int superWeaponInterval = 60;

	public void Init(int captainLevel, string slot_army, string slot_super, string slot_skill)
	{
		Debug.Log("Robot Init: " + captainLevel + " / " + slot_army + " / " + slot_super + " / " + slot_skill);
		cmdLevel = captainLevel;
		
		// Turns the level's percentages into running lower bounds. At level 1, {74, 20, 5, 1}
		// becomes {0, 74, 94, 99}, which GetAmount scans from the top.
		amountProbFix = new int[amountProb[cmdLevel - 1].Length];
		amountProbFix[0] = 0;
		for(int i = 1; i < amountProbFix.Length; i++)
		{
			amountProbFix[i] = amountProbFix[i - 1] + amountProb[cmdLevel - 1][i - 1];
		}
		
		//军队和据点
		// An uploaded lineup whose last army slot is empty ends in '&', which leaves no entry.
		string[] armys_bastion = slot_army.Split (new char[]{'&'}, System.StringSplitOptions.RemoveEmptyEntries);
		// The first pass only counts non-"C" entries, so both arrays can be sized exactly before
		// the second pass fills them. Each entry is "name,level", and Substring(0, 1) cannot fail
		// because the split dropped empty entries.
		int armyCnt = 0;
		for(int i = 0; i < armys_bastion.Length; i++)
		{
			if(armys_bastion[i].Substring(0, 1) != "C")
			{
				armyCnt++;
			}
		}
		armyNames = new string[armyCnt];
		armyLevels = new int[armyCnt];
		
		// With no "C" entry, bastionNames stays null, so BuildBastion is never scheduled.
		if(armyCnt < armys_bastion.Length)
		{
			bastionNames = new string[armys_bastion.Length - armyCnt];
			bastionLevels = new int[armys_bastion.Length - armyCnt];
		}
		
		int armyIndex = 0;
		int bastionIndex = 0;
		for(int i = 0; i < armys_bastion.Length; i++)
		{
			string[] armys_bastion_nl = armys_bastion[i].Split(',');
			
			if(armys_bastion[i].Substring(0, 1) != "C") //机甲
			{
				armyNames[armyIndex] = armys_bastion_nl[0];
				int level = int.Parse(armys_bastion_nl[1]);
				// Levels above BaseData.MAX_LEVEL_INGAME are capped to it; int.Parse throws if the
				// text after the comma is not a number.
				armyLevels[armyIndex] = level > BaseData.MAX_LEVEL_INGAME ? BaseData.MAX_LEVEL_INGAME : level;
				armyIndex += 1;
			}
			else //据点
			{
 				bastionNames[bastionIndex] = armys_bastion_nl[0];
				int level = int.Parse(armys_bastion_nl[1]);
				bastionLevels[bastionIndex] = level > BaseData.MAX_LEVEL_INGAME ? BaseData.MAX_LEVEL_INGAME : level;
				bastionIndex += 1;
			}
		}
		
		//超级武器
		armys_bastion = null;
		// A null or empty super string leaves superNames null, so SparkSuperWeapon is never
		// scheduled.
		if(slot_super != null && slot_super != string.Empty)
		{
			armys_bastion = slot_super.Split ('&');
			superNames = new string[armys_bastion.Length];
			superLevels = new int[armys_bastion.Length];
			for(int i = 0; i < armys_bastion.Length; i++)
			{
				string[] armys_bastion_nl = armys_bastion[i].Split(',');
				
				superNames[i] = armys_bastion_nl[0];
				int level = int.Parse(armys_bastion_nl[1]);
				superLevels[i] = level > BaseData.MAX_LEVEL_INGAME ? BaseData.MAX_LEVEL_INGAME : level;
			}
		}
		
		// AddEnemyMain reschedules itself, so this one Invoke starts the whole chain of waves.
		Invoke("AddEnemyMain", createInterval);
		if(bastionNames != null)
		{
			InvokeRepeating ("BuildBastion", bastionInterval, bastionInterval);
		}
		if(superNames != null)
		{
			Invoke("SparkSuperWeapon", superWeaponInterval);
		}
		InvokeRepeating("ControlMember", 10, 10);
		InvokeRepeating("AutoBuildE1", 10, 10);
	}
	
	//AI控制TeamB解散自动攻击状态（会提升自动攻击概率）
	public void ControlMember()
	{
		// Counts team B units in both MiniMap dictionaries that still hold at camp (ignoreCamp
		// false). Above 10 such units, all of them are released together with a chance of 50
		// percent plus 5 per extra unit: 12 units gives 60 percent, and 20 or more always
		// releases. Released units get ignoreCamp set, so later runs skip them.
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
	
	//获得增兵数量
	public int GetAmount()
	{
		// Picks the highest index whose threshold the roll from 0 to 99 reaches. At level 1, a
		// roll of 80 passes 74 but not 94, giving a wave of 2.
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
		// Compensation: the chance of forcing the largest wave is the level's last percentage plus
		// 5 per camp of difference. At level 1 with counts 3 and 1, that is 1 + 2 * 5 = 11
		// percent.
		if(teamBCnt > teamACnt)
		{
			int ap = amountProb[cmdLevel - 1][amountProb[cmdLevel - 1].Length - 1] + (teamBCnt - teamACnt) * amountAddProb1Camp;
			seed = UnityEngine.Random.Range(0, 100);
			if(seed < ap)
			{
				amount = this.amount[this.amount.Length - 1];
			}
		}
		
		return amount;
	}
	
	//增兵
	private void AddEnemyMain()
	{
		// Starting from 30, the chance goes 30, 55, 80 and then 105, which always succeeds, so at
		// most three misses come in a row.
		int rand = Random.Range(0, 100);
		if(rand < curCreateProb)
		{
			int amount = GetAmount();
			// Only a wave of 4 shows the on-screen warning.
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
	
	private int GetE1Level()
	{
		// The E1 level is half the captain level rounded down, kept between 1 and
		// MAX_LEVEL_INGAME; level 7 gives 3, and level 1 gives 1.
		int level = cmdLevel / 2;
		if(level < 1)
		{
			return 1;
		}
		else if(level > BaseData.MAX_LEVEL_INGAME)
		{
			return BaseData.MAX_LEVEL_INGAME;
		}
		else
		{
			return level;
		}
	}
	
	//AI AutoBuildE1
	public void AutoBuildE1()
	{
		// Runs every 10 seconds from Init and adds one E1, apart from the wave rolls.
		string _enemyName = "E1";
		int _enemylevel = GetE1Level();
		if(TeamB._instance)
    	{
			TeamB._instance.AddMember(_enemyName, null, (byte)_enemylevel);
		}
	}
	
	IEnumerator AddEnemy(int _amount)
	{
		int i = 0;
		for(i = 0; i < _amount; i++)
		{
			// Each unit picks its own random loadout entry, so one wave can mix types; the 0.8
			// second wait staggers the spawns.
			int randIndex = UnityEngine.Random.Range(0, armyNames.Length);

			string _enemyName = armyNames[randIndex];
			byte _enemyLevel = (byte)armyLevels[randIndex];
			if(TeamB._instance)
        	{
				TeamB._instance.AddMember(_enemyName, null, _enemyLevel);
			}
			yield return new WaitForSeconds(0.8f);
		}
	}
	
	public void BuildBastion()
	{
		// Scheduled only when Init filled bastionNames.
		int randIndex = UnityEngine.Random.Range(0, bastionNames.Length);
		string _bastionName = bastionNames[randIndex];
		int _bastionLevel = bastionLevels[randIndex];
		GameObject basecampGroup = GameObject.Find("Basecamps");
		if(basecampGroup != null)
		{
			BasecampDataHelper dataHelper = basecampGroup.GetComponent<BasecampDataHelper>();
			if(dataHelper != null)
			{
				dataHelper.BuildTeamBBastion(_bastionName, _bastionLevel);
			}
		}
	}

	public void SparkSuperWeapon()
	{
		bool invokeOnce = false;
		
		int fieldCnt = 0;
		int coverWidth = 240;
		// The call fills fieldCnt for an area 240 wide. From 5 upward the fire chance is 20 plus 5
		// per extra, and seed <= prob adds one point: fieldCnt 7 gives prob 30, and 31 of 100
		// rolls fire.
		Vector3 tarPos = Util.GetSuperWeaponTarPosInTeamA(coverWidth, ref fieldCnt);
		
		if(fieldCnt >= 5)
		{
			int prob = 20 + (fieldCnt - 5) * 5;
			int seed = UnityEngine.Random.Range(0, 100);
			if(seed <= prob)
			{
				// The weapon lands after 5 seconds, while the warning effect below appears at the
				// target at once.
				StartCoroutine(FireSuperWeapon(tarPos, 5));
				MessageManager._instance.Message(GameController._instance.languageMgr.TextStrings["TEAMB_SUPER_READY"], 
				                                 MessageManager.redColor);

				// Casts from 320 above the target down as far as 640 on the terrain layer and puts
				// the warning 55 above the hit; on a miss it stays 320 above the target.
				Vector3 spawnPos = tarPos;
				spawnPos.y += 320;
				
				RaycastHit baseHit;
                if(Physics.Raycast(spawnPos, -Vector3.up, out baseHit, 640, BaseData.SCAN_LAYER_TERRAIN))
                {
					spawnPos = baseHit.point;
					spawnPos.y += 55;
				}
				
				GameObject o2Fire = ObjectPoolManager.createPooled((GameObject)Resources.Load("Prefab/Fire/SuperWarn")
					, spawnPos
					, Quaternion.identity);
				TargetEffect effect = o2Fire.GetComponent<TargetEffect>();
				
				invokeOnce = true;
			}
		}
		
		// After firing, waits superWeaponInterval; otherwise checks again in 10 seconds.
		if(invokeOnce)
		{
			Invoke("SparkSuperWeapon", superWeaponInterval);
		}
		else
		{
			Invoke("SparkSuperWeapon", 10);
		}
	}
	
	IEnumerator FireSuperWeapon(Vector3 tarPos, float delay)
	{
		yield return new WaitForSeconds(delay);
		
		// The super weapon is chosen when it fires, not when the warning appears.
		int randIndex = UnityEngine.Random.Range(0, superNames.Length);
		string _superName = superNames[randIndex];
		byte superWeaponLevel = (byte)superLevels[randIndex];
		
		SuperWeaponMaker.MakeSuperWeaponByName(_superName
			,superWeaponLevel
			, -1
			,tarPos);
	}
}
