/*
 * Builds enemy bastions and aircraft from a part name, and shows or hides build and deploy points
 * on every Basecamp under the scene object named "Basecamps". A singleton holds the name-to-path
 * map filled in Awake, and the static entry points forward to it. CreateObject drops the position
 * onto terrain, adds a height offset chosen by name and country, sets z to 0 and passes the result
 * to BaseBodyMaker. CreateAirCraft picks TeamA or TeamB by direction and has that team spawn the
 * aircraft, aimed at the target position.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 地方基地生成器
/// </summary>

public class BastionMaker : MonoBehaviour 
{
	//静态方法
	public static BastionMaker _instance=null;
	/// <summary>
	/// Looks for an existing BastionMaker first and creates a new GameObject only when none is
	/// found. AddComponent runs Awake at once, so the path map is filled before the instance is
	/// returned.
	/// </summary>
	public static BastionMaker instance {
		get {
			if(!_instance) {  
				// check if a BastionMaker is already available in the scene graph  
				_instance = FindObjectOfType(typeof(BastionMaker)) as BastionMaker;  
				if (!_instance)  
				{   
					// nope, create a new one  
					GameObject obj = new GameObject("BastionMaker");  
					_instance = obj.AddComponent<BastionMaker>();  
				}  	
			}  	
			return _instance;   
		}
	}
	
	// LIFECYCLE
	void Awake () 
	{
		// Keys are part names and values are paths appended to pathHead. The F4 and F5 entries end
		// with a slash because CreateAirCraft appends the country id: "F5/" with country 3 becomes
		// "Prefab/Enermy/F5/3".
		nameToLoadPath.Add("C1","C/C1/C1");
		nameToLoadPath.Add("C2","C/C2/C2_1");
		nameToLoadPath.Add("C3","C/C3/C3_1");
		nameToLoadPath.Add("F4","F4/");
		nameToLoadPath.Add("F5","F5/");
	}
	void OnDestroy () 
	{
		// Clearing the static reference makes the next access to instance find or build a fresh
		// component.
		nameToLoadPath=null;
		_instance = null;
	}

	void OnApplicationQuit()
	{
		_instance = null;
	}
	
	//盖基地
	public static GameObject MakeObject(string _name,byte _level, int _direction,int countryId, Vector3 _initPos)
	{
		// Returns null when the name has no entry in nameToLoadPath.
		return instance.CreateObject(_name,_level, _direction, countryId,_initPos);
	}
	public static int ShowAllBuildPos(string _name)
	{
		return instance.InterShowPos(_name);
	}
	public static void HideAllBuildPos()
	{
		instance.InterHidePos();
	}
	
	public static int GetCampCnt(int dir)
	{
		// Needs a scene object named "Basecamps"; otherwise GameObject.Find returns null and the
		// next call fails.
		Basecamp[] allCamps=GameObject.Find("Basecamps").GetComponentsInChildren<Basecamp>();
		int cnt=0;
		// Counts only the camps whose IfOurCamp accepts dir.
		foreach(Basecamp camp in allCamps)
		{
			if(camp.IfOurCamp(dir))
			{
				cnt++;
			}
		}
		return cnt;
	}
	public static int GetBuildPointCnt(int dir)
	{
		Basecamp[] allCamps=GameObject.Find("Basecamps").GetComponentsInChildren<Basecamp>();
		int cnt=0;
		foreach(Basecamp camp in allCamps)
		{
			cnt+=camp.GetBuildPointCnt(dir);

		}
		return cnt;
	}

	public static int ShowDeployPoint(string _name)
	{
		Basecamp[] allCamps=GameObject.Find("Basecamps").GetComponentsInChildren<Basecamp>();
		int cnt=0;
		foreach(Basecamp camp in allCamps){
			cnt+=camp.ShowDeployPoint(_name);
		}
		return cnt;
	}

	public int InterShowPos(string _name)
	{
		Basecamp[] allCamps=GameObject.Find("Basecamps").GetComponentsInChildren<Basecamp>();
		int cnt=0;
		foreach(Basecamp camp in allCamps)
		{
			// Each camp reports how many build points it showed for this name, and the sum is
			// returned.
			cnt+=camp.ShowBuildPoint(_name);
		}
		return cnt;
	}
	public void  InterHidePos()
	{
		Basecamp[] allCamps=GameObject.Find("Basecamps").GetComponentsInChildren<Basecamp>();
		foreach(Basecamp camp in allCamps)
		{
			camp.HideBuildPoint();
		}
	}


	private string pathHead="Prefab/Enermy/";//加载路径前部
	//加载路径中，部分路径名和部件名不对应 ，需要手动对应
	public Dictionary<string,string>nameToLoadPath=new Dictionary<string,string>();

	// CORE ACTIONS
	GameObject CreateObject(string _name,byte _level, int _direction,int countryId,Vector3 _initPos)
	{	
		GameObject tower = null;
		string path=null;
		// An unknown name makes the dictionary indexer throw. The catch logs it and leaves path
		// null, so the method returns null.
		try{
			path =instance.nameToLoadPath[_name];
		}catch(System.Exception)
		{
			Debug.LogError("_name wrong!   no prefab named :"+_name);
		}
		if(path!=null){
			path=pathHead+path;
			Vector3 pos=_initPos;
			RaycastHit hit ;
			// Casts downward up to 320 units on the terrain layer; on a miss the original position
			// is kept.
			if(Physics.Raycast(_initPos,-Vector3.up,out hit, 320f,BaseData.SCAN_LAYER_TERRAIN))
			{
				pos=hit.point;
			}
			// Adds a height offset by type, and for C2 and C3 also by country, with unlisted
			// countries taking the default. Other names get no offset. Example: C3 for country 2
			// that lands at y 50 ends at y 69.
			switch(_name){
			case "C1":
				pos.y+=28;
				break;
			case "C2":
				switch(countryId){
				case 1:
					pos.y+=9;
					break;
				case 2:
					pos.y+=9;
					break;
				case 3:
					pos.y+=7;
					break;
				case 4:
					pos.y+=17;
					break;
				default:
					pos.y+=9;
					break;
				}
				break;
			case "C3":
				switch(countryId){
				case 1:
					pos.y+=11;
					break;
				case 2:
					pos.y+=19;
					break;
				case 3:
					pos.y+=18;
					break;
				case 4:
					pos.y+=8;
					break;
				default:
					pos.y+=8;
					break;
				}
				break;
			}
			pos.z=0;//位置误差
			tower = BaseBodyMaker.MakeBastionObject(_name,_level, _direction,countryId, pos);
		}
		return tower;
	}

	public GameObject CreateAirCraft(string _name,byte _level,int _direction,int countryId,Vector3 _tarPos)
	{
		GameObject body=null;
		string path=null;
		try{
			path =instance.nameToLoadPath[_name];
		}catch(System.Exception)
		{
			Debug.LogError("_name wrong!   no prefab named :"+_name);
		}
		if(path!=null){
			path=pathHead+path+countryId;
			//不需要创建预设体，直接用当前队伍的工厂生成飞机
			BaseTeam currentTeam;
			// DIRECTION.RIGHT spawns from TeamA and any other value from TeamB.
			if(_direction == DIRECTION.RIGHT){
				currentTeam=TeamA._instance;
			}else{
				currentTeam=TeamB._instance;
			}
			body = currentTeam.AddMemberObj(_name,null,_level);
			if(body!=null){
				if(_name=="F4")
				{
					// F4 and F5 bodies must carry their matching component, which takes the target
					// position.
					body.GetComponent<F4>().SetDestX(_tarPos);
				}else if(_name=="F5")
				{
					body.GetComponent<F5>().SetDestX(_tarPos);
					Debug.Log(countryId);
					if(countryId==3)//美国的F5携带两个普通物体，用于同时投放
					{
						// A second F5 gets the same target, and body then refers to it, or is null
						// if that spawn fails.
						body = currentTeam.AddMemberObj(_name,null,_level);
						if(body!=null) body.GetComponent<F5>().SetDestX(_tarPos);

					}
				}
			}
			
		}
		return body;


	}
}
