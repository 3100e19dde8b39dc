/*
 * Sets up the numbered camps under this object for the current level, then answers which side
 * holds each camp. Start reads each camp's starting side and units from BasecampData and builds
 * those units. It also subscribes to every camp's direction-change event and hands the battle to a
 * mode module. campDir is reached through the static instance. CampResetDirection rewrites it, and
 * the build, front-camp and first/nearest queries read it. All of these take 1-based camp numbers.
 */
using UnityEngine;

public class BasecampDataHelper : MonoBehaviour
{
	/// <summary>
	/// Count of Basecamp components on this object and its children in Start; every camp loop runs
	/// from 1 to this count.
	/// </summary>
	public static int totalCnt;

	private byte enermyLevel;

	/// <summary>
	/// Side of each camp, indexed by camp number minus one: TeamA camps are tested as 1 and TeamB
	/// camps as -1, and the queries treat 0 as no side. Entries start at 0 and change only in
	/// CampResetDirection.
	/// </summary>
	public int[] campDir;
	
	public static BasecampDataHelper instance;
	
	BaseAI baseAI;

	EndlessAI endlessAI;

	int levelId = 4;

	/// <summary>
	/// Level for TeamB units: from BaseAI if TeamB has one, else from EndlessAI, else 1.
	/// </summary>
	private int GetBastionLevel()
	{
		if (baseAI != null)
		{
			return baseAI.GetLevel();
		}
		else if (endlessAI != null)
		{
			return endlessAI.GetLevel();
		}
		else
		{
			return 1;
		}
	}
	
	void Awake(){
		instance = this;
	}
	
	void OnDestroy(){
		instance = null;
	}
	
	void Start(){
		
		// Scene number plus one, floored at 2, so levelId-2 indexes the per-level tables from 0:
		// scenes "0" and "1" both use row 0, scene "3" uses row 2.
		levelId = int.Parse (GameController._instance.scene_to_load) + 1;
		if(levelId < 2)
			levelId = 2;
		
		baseAI = TeamB._instance.GetComponent<BaseAI>();

		if (baseAI == null) {
			endlessAI = TeamB._instance.GetComponent<EndlessAI>();
		}


		totalCnt = transform.GetComponentsInChildren<Basecamp>().Length;
		
		
		campDir = new int[totalCnt];
		
		string[] strArray = BasecampData.bastionNames[levelId-2].Split(';');
		
		string[] bastionItemArray = new string[10] ;
		
		// Each ';'-separated entry is a one-digit camp number, one skipped separator character,
		// then that camp's unit list: "2_A:3,B:1" stores "A:3,B:1" for camp 2. Parsing stops at
		// the first empty entry, so a trailing ';' ends it.
		for(int i = 0; i < strArray.Length; i++){
			if(strArray[i] == string.Empty){
				break;
			}
			int campNum = int.Parse(strArray[i].Substring(0,1));
			
			bastionItemArray[campNum] = strArray[i].Substring(2, strArray[i].Length-2);
		}
		
		
		for(int i=1; i<= totalCnt; i++){
			// Camps are child objects named by their number, "1" up to totalCnt; a number with no
			// child is skipped.
			Transform tempTrans = transform.Find(i+string.Empty);
			if(tempTrans != null){
				Basecamp curCamp = tempTrans.GetComponent<Basecamp>();
				curCamp.CampResetDirectionEvent += CampResetDirection;

				curCamp._size = 10;
				
				// The starting side comes from the level table, not from campDir.
				int curDir = BasecampData.campDir[levelId-2][i-1];
				
				curCamp.Init(curDir);

				// Zombie and Online battles start with empty camps; only the camp sides are
				// set.
				if(GameController._instance.battleMode != GameController.BattleMode.Zombie&&GameController._instance.battleMode != GameController.BattleMode.Online)
				if(bastionItemArray[i] != null){
					string[] campArray = bastionItemArray[i].Split(',');
					
					for(int j=0; j<campArray.Length; j++){
						string[] entityArray = campArray[j].Split(':');
						string campName = entityArray[0];
						// Each comma-separated item is name:count, and count units of that name
						// are built one by one.
						int campCnt = int.Parse(entityArray[1]);
						
						
						for(int k=0; k<campCnt; k++){
							// Right-facing camps get TeamA units at the army level stored for the
							// name, raised to at least 1; -1 camps get TeamB units at the AI
							// level; any other side builds nothing.
							if(curDir == DIRECTION.RIGHT){
								int tempLevel = Util.GetArmyLevelByName(campName);
								
								tempLevel = tempLevel>0?tempLevel:1;

								curCamp.BuildBody(campName, (byte)tempLevel,TeamA._instance.countryId);
							}
							else if(curDir == -1){
								
								curCamp.BuildBody(campName, (byte)GetBastionLevel(),TeamB._instance.countryId);
							}
						}
					}
					
				}
					
			}
		}
		
		// The module starts only after every camp has its side and starting units.
		StartModule();
	}
	
	/// <summary>
	/// The battle mode's module watches the camps from here on, to start the end timer when one
	/// side holds them all, and turns back the enemies that leave a team's base area.
	/// </summary>
	private void StartModule()
	{
		// Zombie uses EndlessModule, Train uses TrainModule, and every other mode, Online
		// included, uses NormalModule; both teams' enemy-entry events go to the same module.
		BaseModule module;
		if(GameController._instance.battleMode == GameController.BattleMode.Zombie) {
			module = gameObject.AddComponent<EndlessModule>();
		} else if(GameController._instance.battleMode == GameController.BattleMode.Train) {
			module = gameObject.AddComponent<TrainModule>();
		} else {
			module = gameObject.AddComponent<NormalModule>();
		}
		TeamA._instance.enermyEnter += module.OnEnermyEnter;
		TeamB._instance.enermyEnter += module.OnEnermyEnter;
		module.OnStart();
	}
	
	/// <summary>
	/// Adds one unit to the lowest-numbered TeamB camp that still has a free build point for side
	/// -1, at the AI level; if no camp has room, nothing is built and nothing is reported.
	/// </summary>
	public void BuildTeamBBastion(string _bastionName)
	{
		for(int i=1; i<= totalCnt; i++){
			if(campDir[i-1] == -1){
				Transform tempTrans = transform.Find(i+string.Empty);
				if(tempTrans != null){
					Basecamp curCamp = tempTrans.GetComponent<Basecamp>();
					if(curCamp.GetBuildPointCnt(-1)>0){
						curCamp.BuildBody(_bastionName,(byte)GetBastionLevel(),TeamB._instance.countryId);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Same scan as the other overload, but the unit gets the caller's level.
	/// </summary>
	public void BuildTeamBBastion(string _bastionName,int _bastionLevel)
	{
		for(int i=1; i<= totalCnt; i++){
			if(campDir[i-1] == -1){
				Transform tempTrans = transform.Find(i+string.Empty);
				if(tempTrans != null){
					Basecamp curCamp = tempTrans.GetComponent<Basecamp>();
					if(curCamp.GetBuildPointCnt(-1)>0){
						curCamp.BuildBody(_bastionName,(byte)_bastionLevel,TeamB._instance.countryId);
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Scans from the highest-numbered camp down and builds in the first TeamA camp with a free
	/// build point, returning true only if a unit was built.
	/// </summary>
	public bool BuildTeamABastion(string _bastionName,int _bastionLevel)
	{
		bool result = false;
		for(int i=totalCnt; i>=1; i--){
			if(campDir[i-1] == 1){
				Transform tempTrans = transform.Find(i+string.Empty);
				if(tempTrans != null){
					Basecamp curCamp = tempTrans.GetComponent<Basecamp>();
					if(curCamp.GetBuildPointCnt(1)>0){
						curCamp.BuildBody(_bastionName,(byte)_bastionLevel,TeamA._instance.countryId);
						result = true;
						break;
					}
				}
			}
		}
		return result;
	}
	
	/// <summary>
	/// TeamB's front is its lowest-numbered camp and TeamA's front its highest-numbered one; both
	/// methods return null when that side holds no camp.
	/// </summary>
	public Transform GetTeamBFrontCamp()
	{
		for(int i=1; i<= totalCnt; i++){
			if(campDir[i-1] == -1){
				Transform tempTrans = transform.Find(i+string.Empty);
				if(tempTrans != null){
					return tempTrans;
				}
			}
		}
		
		return null;
	}
	
	public Transform GetTeamAFrontCamp()
	{
		for(int i=totalCnt;i>=1;i--){
			if(campDir[i-1] == 1){
				Transform tempTrans = transform.Find(i+string.Empty);
				if(tempTrans != null){
					return tempTrans;
				}
			}
		}
		
		return null;
	}
	
	public void CampResetDirection(int campId, int dir){
		
		Debug.Log(Time.time+"--------------------------------------------------------Camp:  "+campId+ "                  Reset dir to "+dir);
		
		// The side is recorded before the check so that IsTheFirstCamp sees it; a camp that has
		// just become TeamA's highest-numbered one triggers TeamAMemeberGoOutCamp.
		campDir[campId-1] = dir;
		
		if(dir == DIRECTION.RIGHT && IsTheFirstCamp(campId,dir)){
			BaseBodyMaker.TeamAMemeberGoOutCamp();
		}
	}
	
	/// <summary>
	/// IsTheFirstCamp finds a side's front camp and IsTheNearestCamp the opposite end. With campDir
	/// {1,1,0,-1,-1}, IsTheFirstCamp(4,-1) and IsTheNearestCamp(5,-1) are true; side 0 gives false.
	/// </summary>
	public bool IsTheFirstCamp(int campId, int dir){
		bool result = false;
		if(dir == 0){
			return false;
		}
		
		if(dir == DIRECTION.RIGHT){
			for(int i=campDir.Length-1;i>=0;i--){
				if(campDir[i] == 1){
					result = (i == campId-1);
					break;
				}
			}
		}
		else if(dir == -1){
			for(int i=0;i<campDir.Length;i++){
				if(campDir[i] == -1){
					result = (i == campId-1);
					break;
				}
			}
		}
		
		return result;
	}
	
	public bool IsTheNearestCamp(int campId, int dir){
		bool result = false;
		if(dir == 0){
			return false;
		}

		if(dir == DIRECTION.RIGHT){
			for(int i=0;i<campDir.Length;i++){
				if(campDir[i] == dir){
					result = (i == campId-1);
					break;
				}
			}
		}
		else{
			for(int i=campDir.Length-1;i>=0;i--){
				if(campDir[i] == dir){
					result = (i == campId-1);
					break;
				}
			}
		}
		
		return result;
	}

	/// <summary>
	/// The static forms return false, or 0 for GetCampDirection, while no instance exists, before
	/// Awake or after OnDestroy.
	/// </summary>
	public static bool IsTheFirstCamp_STATIC(int campId, int dir){
		if(instance == null){
			return false;
		}
		
		return instance.IsTheFirstCamp(campId, dir);
	}
	
	public static bool IsTheNearestCamp_STATIC(int campId, int dir){
		if(instance == null){
			return false;
		}
		return instance.IsTheNearestCamp(campId, dir);
	}
	
	public static int GetCampDirection(int campId){
		if(instance == null){
			return 0;
		}
		return instance.campDir[campId-1];
	}
}
