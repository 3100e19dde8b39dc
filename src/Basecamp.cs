/*
 * Runs one capturable base camp: who owns it (team A as DIRECTION.RIGHT, team B as -1, nobody as
 * 0), five bastion slots whose centre slot holds the C1 pillbox bastion, and up to ten bodies held
 * at the camp. Init must run first; it lays out the slots from terrain raycasts and calls
 * SetDirection, which raises the direction events, rebuilds C1 and starts either power income or
 * team B's timed release. Trigger enter and exit decide capture and feed bodies to AddBody, while
 * the pillbox's enter and exit events route soldiers into AddSoldierInPillbox. The Stay and Go
 * buttons and C1's destruction release them again, and destruction starts a 60-second rebuild
 * countdown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Basecamp : MonoBehaviour {
	
	//Team A Meat start//
	public int _size;
	/// <summary>
	/// Adjusted step by step by AddBody, AIBodyMove and the pillbox methods, and recounted from
	/// bodys on every trigger entry.
	/// </summary>
	public int curBodyCnt;
	/// <summary>
	/// A slot counts as free when it is null, its body is dead or the body is no longer isInCamp;
	/// SetDirection clears every slot.
	/// </summary>
	private BaseBody[] bodys;

	/// <summary>
	/// Half-width of the camp area, 60 after Init, used for spawning, scans and the near/far
	/// notices.
	/// </summary>
	private int _range;
	/// <summary>
	/// Still 0 while Init calls SetDirection, which keeps that first call silent; set to 400
	/// afterwards.
	/// </summary>
	private int visibleRange;
	/// <summary>
	/// Compared with 1 or -1 derived from a body's __ifA.
	/// </summary>
	public int _direction;
	/// <summary>
	/// Parsed from the GameObject name, so the name must be an integer; it keys the static camp
	/// helpers and the population limit.
	/// </summary>
	public int campId;
	/// <summary>
	/// Terrain height below the camp, or 100 below the camp if the raycast misses.
	/// </summary>
	private int groundPosY;
	
	static public int _maxMeatCnt = 5;
	
	/// <summary>
	/// Soldiers sheltered in C1, oldest first, at most 3.
	/// </summary>
	private List<BaseBody> soldierInPillbox = new List<BaseBody>();
	
	/// <summary>
	/// Last delay handed out by GetCurrentStopBodyDelayTime, stepped by 0.8 so bodies arriving
	/// together stop at different times.
	/// </summary>
	private float preDelayStopTime = 1.6f;
	//Team A Meat end//
	
	private Transform _transform;
	//for build body//
	private bool isShowBuildPos;
	/// <summary>
	/// Five slots; index 2 is the centre and is only filled by C1.
	/// </summary>
	private int buildPosCnt;
	/// <summary>
	/// Slot positions, 60 apart from 120 left to 120 right of the camp, lifted onto the terrain.
	/// </summary>
	private Vector3[] buildPos;
	/// <summary>
	/// Bastion per slot, null when empty; baolei[2] is C1, and the pillbox only works while it
	/// exists.
	/// </summary>
	public Transform[] baolei;
	/// <summary>
	/// Build buttons currently shown per slot, removed by HideBuildPoint.
	/// </summary>
	private Transform[] buildBtns;
	/// <summary>
	/// Set by ShowBuildPoint or ShowDeployPoint; its first letter picks the build path in
	/// MyBuildBtnDelegate.
	/// </summary>
	private string _buildBodyName;
	
	[HideInInspector]public UIButton goBtn,stayBtn;
	/// <summary>
	/// Button anchors 120 above groundPosY, the right one 20 further along x.
	/// </summary>
	private Vector3 btnCenterPos,btnRightPos;
	
	private Transform pillbox;
	/// <summary>
	/// While true, team A soldiers touching the pillbox are taken in; the first one taken closes it
	/// again.
	/// </summary>
	[HideInInspector]public bool isPillboxOpen = false;
	/// <summary>
	/// Local position of C1 once it is parented under the pillbox.
	/// </summary>
	private Vector3 pillboxOffset = new Vector3(-2,34,0);
	
	/// <summary>
	/// Seconds left before C1 is rebuilt, shown and decremented by ShowC1RebuildTime.
	/// </summary>
	private int buildC1RestTime;
	private SpriteText buildC1RestTimeText;
	
	public delegate void CampTankenEventHandler(int dir);
	/// <summary>
	/// Raised with the new owner when a visible camp changes hands, after the message is shown.
	/// </summary>
	public event CampTankenEventHandler CampTanken;
	
	//basecamp direction reference//
	static private Dictionary<string, int> dj;
	public delegate void CampResetDirectionEventHandler(int campId,int dir);
	/// <summary>
	/// Raised at the start of every SetDirection call, before _direction changes, with this camp's
	/// id and the new direction.
	/// </summary>
	public event CampResetDirectionEventHandler CampResetDirectionEvent;
	//basecamp direction reference end//
	
	void Awake()
	{	campId = int.Parse(this.gameObject.name);
	}
	
	/// <summary>
	/// Must run before other public methods, since it fills the arrays they index. _range is set
	/// before SetDirection, whose relation scan uses it, and visibleRange is still 0 then, so no
	/// capture message or sound plays on setup.
	/// </summary>
	public void Init(int dir)
	{
		this.gameObject.layer = BaseData.LAYER_VALUE_CAMP;
		
		_transform = transform;
		campId = int.Parse(this.gameObject.name);
		scanSourcePos = _transform.position;
		
		// Pillbox, GoBtn and StayBtn are optional children; later uses check them for null.
		pillbox = _transform.Find("Pillbox");
		
		if(_transform.Find("GoBtn") != null)
		{
			goBtn = _transform.Find("GoBtn").GetComponent<UIButton>();
			goBtn.transform.localPosition = new Vector3(14,14,0);
			goBtn.gameObject.active = false;
		}
		if(_transform.Find("StayBtn") != null)
		{
			stayBtn = _transform.Find("StayBtn").GetComponent<UIButton>();
			stayBtn.transform.localPosition = new Vector3(-16,14,0);
			stayBtn.gameObject.active = false;
		}
		
		
		if(pillbox != null)
		{
			// The pillbox raises these on enter and exit, which is how soldiers reach
			// SoldierColliderPillBox and BodyExitPillBox.
			pillbox.GetComponent<Pillbox>().SoldierEnterEvent += SoldierColliderPillBox;
			pillbox.GetComponent<Pillbox>().BodyExitEvent += BodyExitPillBox;
		}
		
		//build body//
		buildPosCnt = 5;
		_size = 10;
		
		buildPos = new Vector3[buildPosCnt];
		baolei = new Transform[buildPosCnt];
		buildBtns = new Transform[buildPosCnt];
		bodys = new BaseBody[_size];
		
		isShowBuildPos = false;
		Vector3 tempPos = _transform.position;
		int dis = -120;
		// With the camp at x 500 the slots land at x 380, 440, 500, 560 and 620; slot 2 sits on
		// the camp.
		for(int i=0;i<buildPosCnt;i++)
		{//init build Pos
			buildPos[i] = new Vector3(tempPos.x+dis,tempPos.y,tempPos.z);
			dis += 60;
			baolei[i] = null;
			buildBtns[i] = null;
			//project point onto terrain
			Vector3 fixPoint = buildPos[i];
			// The ray starts at z 0; a hit within 320 units puts the slot 30 above the truncated
			// terrain height, a miss keeps the camp's height.
			fixPoint.z = 0;
			RaycastHit hitInfo;
			//shot point to terrain, y postion fix since y_axis going up
			
			if(Physics.Raycast(fixPoint,-Vector3.up,out hitInfo,320,BaseData.SCAN_LAYER_TERRAIN))
			{
				fixPoint.y = (int)hitInfo.point.y + 30;
			}
			
			//assign new position
			buildPos[i]	= fixPoint;
		}
		
		curBodyCnt = 0;
		
		//build body end//
		
		_range = 60;
		// Builds C1 at buildPos[2] among other things, so the slot positions must already exist.
		SetDirection(dir);
		visibleRange = 400;

		// Buttons end up 120 above the ground and the pillbox 45 above it.
		groundPosY = (int)_transform.position.y-100;
		RaycastHit hitInfo2;
		if(Physics.Raycast(_transform.position,-Vector3.up,out hitInfo2,320,BaseData.SCAN_LAYER_TERRAIN))
		{
			groundPosY = (int)hitInfo2.point.y;
		}
		
		Vector3 temp = _transform.position;
		temp.y = groundPosY + 130;
		btnCenterPos = temp-Vector3.up*10;
		btnRightPos = new Vector3(temp.x+20,btnCenterPos.y,temp.z);
		if(goBtn != null)
			goBtn.transform.position = btnRightPos;
		if(stayBtn != null)
			stayBtn.transform.position = btnCenterPos;
		
		if(pillbox != null)
		{
			pillbox.transform.position = new Vector3(temp.x,temp.y-85,temp.z);
			BoxCollider pillboxCollider = pillbox.GetComponent<BoxCollider>();
			// Tall, thin collider: 320 high, centred 100 above the pillbox pivot.
			pillboxCollider.center = new Vector3(0,100,0);
			pillboxCollider.size = new Vector3(5,320,0);
		}
		
		//for minimap
        MiniMap._instance.baseTrans.Add(base.GetInstanceID(), base.transform);
	}

	
	/// <summary>
	/// Called directly or by the 60-second Invoke from C1Destroy; cancelling both invokes and
	/// pooling the label first means an early rebuild leaves no stray countdown. Builds level 1
	/// with country 0.
	/// </summary>
	public void BuildC1()
	{
		CancelInvoke("BuildC1");
		CancelInvoke("ShowC1RebuildTime");
		if(buildC1RestTimeText!=null&&buildC1RestTimeText.gameObject.active)
		{
			ObjectPoolManager.destroyPooled(buildC1RestTimeText.gameObject);
		}
		
		BuildBody("C1",1,0);
	}
	
	/// <summary>
	/// Started and stopped by name in SetDirection, so it runs only for team A: every 5 seconds it
	/// pays 3 power per held body, e.g. 4 bodies give 12.
	/// </summary>
	IEnumerator IncreaseMeat()
	{
		while(true)
		{
			yield return new WaitForSeconds(5);
			
			if(_direction == DIRECTION.RIGHT&&curBodyCnt > 0)
			{
				int addNow = curBodyCnt*3;
				PowerScript._instance.AddPower(addNow);
				
				InGameHelper.PopPowerText(addNow,btnCenterPos);
			}
		}
	}
	
	/// <summary>
	/// Both owner branches re-enable the pillbox collider and tell nearby bodies they are near or
	/// far; a direction of 0 skips both.
	/// </summary>
	public void SetDirection(int _dir)
	{
		if(CampResetDirectionEvent != null)
		{
			CampResetDirectionEvent(campId,_dir);
		}
		
		int oldDir = _direction;
		_direction = _dir;
		if(_direction == DIRECTION.RIGHT)
		{				
			int campIdNumber = int.Parse(this.gameObject.name);
			// Population limit grows with the camp id: camp 1 gives 20, camp 3 gives 30.
			int _populationMax = 20+(campIdNumber-1)*5;
			BaseBodyMaker.ResetMaxBodyCnt(_populationMax);
			
			if(visibleRange > 0)//is not hide at init;
			{
				// oldDir 0 means the camp was neutral, so it is a new territory; otherwise it was
				// taken from the other side.
				if(oldDir == 0)
				{
					MessageManager._instance.Message(GameController._instance.languageMgr.TextStrings["TEAMA_NEW_TERRITORY"],MessageManager.greenColor);
				}
				else
				{
					So.und.playSound(Resources.Load("Sound/8_Kill/Lost_Base") as AudioClip);	
					MessageManager._instance.Message(GameController._instance.languageMgr.TextStrings["TEAMB_LOST_TERRITORY"],MessageManager.greenColor);
				}
				
				if(CampTanken!=null)
					CampTanken(_direction);

			}		
			
			if(pillbox != null)
			{
				pillbox.GetComponent<BoxCollider>().enabled = true;
			}
			isPillboxOpen = true;
			
			SetTeamARelationWithBastionAtPosByRange(_transform.position,_range,true);
			
			// Team A camps never release bodies on a timer.
			CancelInvoke("AIBodyMove");
			
		}
		else if(_direction== -1)
		{
			HideBuildPoint();
			
			if(visibleRange > 0)//is not hide when init;
			{
				if(oldDir == 0)
				{
					MessageManager._instance.Message(GameController._instance.languageMgr.TextStrings["TEAMB_NEW_TERRITORY"],MessageManager.redColor);
				}
				else
				{
					So.und.playSound(Resources.Load("Sound/7_Lost/Lost_Base") as AudioClip);	
					MessageManager._instance.Message(GameController._instance.languageMgr.TextStrings["TEAMA_LOST_TERRITORY"],MessageManager.redColor);
				}
				
				if(CampTanken!=null)
					CampTanken(_direction);
			}
			
			if(pillbox != null)
			{
				pillbox.GetComponent<BoxCollider>().enabled = true;
			}
			
			// The IsInvoking guard stops repeated captures from stacking timers; the first release
			// comes 10 seconds after capture.
			if(!IsInvoking("AIBodyMove"))
			{
				InvokeRepeating("AIBodyMove",10,10);
			}
			
			SetTeamARelationWithBastionAtPosByRange(_transform.position,_range,false);
		}
		
		// Held bodies belonged to the previous owner, so every slot is dropped; curBodyCnt is
		// recounted on the next trigger entry.
		for(int i=0;i<_size;i++)
		{
			bodys[i] = null;
		}
		// Any owned camp without C1 gets one at once, which also cancels a pending rebuild
		// countdown.
		if(baolei[2] == null&&_dir!=0)
			BuildC1();
		
		System.GC.Collect();
		
		// Stopping by name every time, then restarting only for team A, keeps at most one income
		// loop running.
		StopCoroutine("IncreaseMeat");
		if(_dir==DIRECTION.RIGHT)
		{
			StartCoroutine("IncreaseMeat");
		}
	}


	/// <summary>
	/// The first letter of _buildName picks the path, so the name must not be empty: C builds
	/// bastions into slots, F does nothing here, anything else spawns a body near the camp.
	/// </summary>
	public void BuildBody(string _buildName, byte _buildLevel,int _countryId)
	{
		//build bastion
		string armyType = _buildName.Substring(0,1);
		switch(armyType)
		{
			case "C":
				//build C1
				if(_buildName == "C1")
				{
					// One C1 per camp; a call while slot 2 is filled does nothing.
					if(baolei[2] == null)//new C1
					{
						GameObject obj = BastionMaker.MakeObject(_buildName,_buildLevel,_direction,_countryId,buildPos[2]);
						baolei[2] = obj.transform;
						C1 objC1 = obj.GetComponent<C1>();
						// When this C1 is destroyed, C1Destroy clears the slot and schedules the
						// rebuild.
						if(objC1 != null) objC1.DestroyEvent += C1Destroy;
						
						if(Util.IsVisiableInMainCamera(buildPos[2]))
						{
							obj.AddComponent<SpriteFadeIn>();
						}
						
						if(pillbox != null)
						{
							// Parenting under the pillbox replaces buildPos[2] with pillboxOffset.
							obj.transform.parent = pillbox;
							obj.transform.localPosition = pillboxOffset;
						}
						
						// scene_to_load must parse as an integer; scene 3 takes healthInLevel[2],
						// and scene 0 keeps the default health.
						int sceneNumber = int.Parse(GameController._instance.scene_to_load);
						if(sceneNumber > 0)
						{
							objC1.ResetHealth(BasecampData.healthInLevel[sceneNumber-1]);
						}
							
					}
				}
				else
				{	//other bastion
					// Team A fills slots from the right end (4, 3, 1, 0), team B from the left (0,
					// 1, 3, 4); slot 2 is skipped and a full camp builds nothing.
					if(_direction == DIRECTION.RIGHT)
					{
						for(int i = baolei.Length-1;i >= 0 ;i--)
						{
							if(baolei[i] == null&&i!=2)//empty pos
							{
								GameObject obj = BastionMaker.MakeObject(_buildName,_buildLevel,_direction,_countryId,buildPos[i]);
								baolei[i] = obj.transform;
	                            
								if(Util.IsVisiableInMainCamera(buildPos[i]))
								{
									obj.AddComponent<SpriteFadeIn>();
								}
	                            
								break;
							}
						}
					}
					else if(_direction == -1)
					{
						for(int i = 0; i < baolei.Length;i++)
						{
							if(baolei[i] == null&&i!=2)//empty pos
							{
								GameObject obj = BastionMaker.MakeObject(_buildName,_buildLevel,_direction,_countryId,buildPos[i]);
								baolei[i] = obj.transform;
	                            	                            
								if(Util.IsVisiableInMainCamera(buildPos[i]))
								{
									obj.AddComponent<SpriteFadeIn>();
								}
	                            
								break;
							}
						}
					}
                    
				}
                    
				break;
			case "F":
				break;
			default:
				//build body
				Vector3 tempPos = _transform.position;
				// Integer Random.Range excludes the maximum, so with _range 60 the offset is -60
				// to 59; the body lands 50 above the terrain if the ray hits.
				tempPos.x += Random.Range(-_range,_range);
				RaycastHit hitInfo;
				//shot point to terrain, y postion fix since y_axis going up
				if(Physics.Raycast(tempPos,-Vector3.up,out hitInfo,320,BaseData.SCAN_LAYER_TERRAIN))
				{
					tempPos.y = hitInfo.point.y + 50;
				}
				BaseBodyMaker.MakeObject(_buildName,_buildLevel,_direction,_countryId,tempPos);
				break;
		}
    }
	//////for AI control bodys////
	private void AIBodyMove()
	{
		// Runs every 10 seconds while team B owns the camp. Each held body has an even chance to
		// leave: from team B's nearest camp it gets direction -1, from other camps 1 or -1 at
		// random.
		if(_direction == -1 && !IsAINeedStay())
		{
			for(int i=0;i<_size;i++)
			{
				if(bodys[i] != null)
				{
					//success rate is 50%
					int sucRate = Random.Range(0,100);
					if(sucRate < 50)
					{
						if(IsTheNearestCamp(-1))
						{
						//if is the nearest camp
						//all body move out
							bodys[i].ResetDirection(-1);
						}
						else
						{
							//or is not the nearest camp
							//random for body move out or not
							int tempDir = Random.Range(0,2) < 1 ? 1 : -1;
							bodys[i].ResetDirection(tempDir);
						}
						
						//body out
						bodys[i].StayInCamp(false,0f);
					
						curBodyCnt--;
						bodys[i] = null;
					}
				}
			}
		}
	}
	
	//champion used only
	//set isAINeedStay for if team B need control body stop at camp a
	private bool IsAINeedStay()
	{
		// True only in Champion battles at champion level 4 or lower, for a camp with a positive
		// id that the helper reports as team B's.
		if(GameController._instance.battleMode != GameController.BattleMode.Champion)
			return false;
		int level = BaseData.GetChampionLevel(Player._instance.level_Selected);
		if(level > 4)
			return false;
		if(campId > 0 && BasecampDataHelper.GetCampDirection(campId) == -1)
			return true;
		return false;
	}

	//force a body into "bodys" array to control
	private void AddBody(BaseBody body,float delayStop)
	{
		// Bodies marked ignoreCamp, such as pillbox soldiers, and bodies already held by a camp
		// are refused.
		if(body.ignoreCamp)
			return;
		
		if(body.isInCamp)
			return;//one basecamp only need 1 active body
        
		
		if(_direction == -1)
		{
			// Team B: half the time, unless IsAINeedStay, the body is only redirected and is not
			// held.
			int sucRate = Random.Range(0,100);
			if(sucRate < 50&&!IsAINeedStay())
			{
				if(IsTheNearestCamp(-1))
				{
				//if is the nearest camp
				//all body move out
					body.ResetDirection(-1);
				}
				else
				{
					//or is not the nearest camp
					//random for body move out or not
					int tempDir = Random.Range(0,2) < 1 ? 1 : -1;
					body.ResetDirection(tempDir);
				}
			}
			else
			{
				for(int i=0;i<_size;i++)
				{
					// Team B also reuses slots whose body now ignores camps; if no slot qualifies
					// the body is not held and the count stays unchanged.
					if(bodys[i] == null||bodys[i].__health<=0||bodys[i].ignoreCamp||!bodys[i].isInCamp)
					{
						bodys[i] = body;
						//body in
						//gap for camp release all the control body at the same time;
						bodys[i].StayInCamp(true,delayStop);
					
						curBodyCnt++;
						break;
					}
				}
				
		        //camp full case, 50 percent for pop out of camp
				//AI always do this
				if(curBodyCnt >= 10)
				{
					// Once ten bodies are counted, each held body has its own 50 percent chance of
					// being sent out.
					for(int i=0;i<_size;i++)
					{
						if(bodys[i] != null)
						{
							//success rate is 50%
							sucRate = Random.Range(0,100);
							if(sucRate < 50)
							{
								if(IsTheNearestCamp(-1))
								{
									//if is the nearest camp
									//all body move out
									bodys[i].ResetDirection(-1);
								}
								else
								{
									//or is not the nearest camp
									//random for body move out or not
									int tempDir = Random.Range(0,2) < 1 ? 1 : -1;
									bodys[i].ResetDirection(tempDir);
								}
				
								//body out
								bodys[i].StayInCamp(false,0f);
					
								curBodyCnt--;
								bodys[i] = null;
							}
						}
					}
				}
			}
		}
		else
		{
			// Team A or neutral camp: the body takes the first reusable slot, with no random
			// release.
			for(int i=0;i<_size;i++)
			{
				if(bodys[i] == null||bodys[i].__health <= 0||!bodys[i].isInCamp)
				{
					bodys[i] = body;
					
					//body in
					//gap for camp release all the control body at the same time;
					bodys[i].StayInCamp(true,delayStop);
					
					curBodyCnt++;
					break;
				}
			}
		}
	}
	
	//if this camp on of our most deep camp
	//if camp 1,2 conquered
	//camp 3 is our first camp
	public bool IsTheFirstCamp(int dir)
	{
		// Both camp-order checks defer to BasecampDataHelper with this camp's id.
		return BasecampDataHelper.IsTheFirstCamp_STATIC(campId,dir);
	}
	
	//is the nearest camp we holding
	public bool IsTheNearestCamp(int dir)
	{
		return BasecampDataHelper.IsTheNearestCamp_STATIC(campId,dir);
	}
	
	public bool IfOurCamp(int dir)
	{
		return (_direction == dir);
	}
	
	//for check build Point remain count
	public int GetBuildPointCnt(int dir)
	{
		// Only the owner has build points; the count is at most 4 because slot 2 is excluded.
		if(_direction != dir)
		{
			return 0;
		}
		
		int cnt = 0;
		
		for(int i=0;i<buildPosCnt;i++)
		{
			if(baolei[i] == null&&i != 2)//is not occupy and not C1
			{
				cnt++;
			}
		}
		
		return cnt;
	}
	
	//show point for build body;
	public int ShowBuildPoint(string buildBodyName)
	{
		// Only team A can place bastions, one set of buttons at a time; a second call returns 0
		// until HideBuildPoint runs.
		if(_direction != DIRECTION.RIGHT||isShowBuildPos)
		{
			return 0;
		}
		
		isShowBuildPos = true;
		_buildBodyName = buildBodyName;
		
		int cnt = 0;
		for(int i=0;i<buildPosCnt;i++)
		{
			if(baolei[i] == null&&i != 2)//is not occupy and not C1
			{
				// The button sits 50 units along -forward from the slot and is named by its slot
				// index so MyBuildBtnDelegate can find the slot again.
				GameObject obj = (GameObject)Instantiate(Resources.Load("Prefab/GUI/In/BuildBtn"),buildPos[i]-Vector3.forward*50,Quaternion.identity);
				obj.name = i+"";
				obj.GetComponent<UIButton>().AddInputDelegate(MyBuildBtnDelegate);
				buildBtns[i] = obj.transform;
				cnt++;
			}
		}
		
		return cnt;
	}
	
	
	//for deploy body
	public int ShowDeployPoint(string buildBodyName)
	{
		if(_direction != DIRECTION.RIGHT||isShowBuildPos)
		{
			return 0;
		}
		
		isShowBuildPos = true;
		_buildBodyName = buildBodyName;
		
		int cnt = 0;
		// Unlike ShowBuildPoint, every slot gets a button, occupied ones and slot 2 included.
		for(int i=0;i<buildPosCnt;i++)
		{
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefab/GUI/In/BuildBtn"),buildPos[i]-Vector3.forward*50,Quaternion.identity);
			obj.name = i+"";
			obj.GetComponent<UIButton>().AddInputDelegate(MyBuildBtnDelegate);
			buildBtns[i] = obj.transform;
			cnt++;
		}
		
		return cnt;
	}
	
	public void HideBuildPoint()
	{
		// Does nothing when no buttons are shown; clearing the flag lets ShowBuildPoint and
		// ShowDeployPoint run again.
		if(!isShowBuildPos)
		{
			return;
		}
		isShowBuildPos = false;
		
		for(int i=0;i<buildPosCnt;i++)
		{
			if(buildBtns[i] != null)
			{
				Destroy(buildBtns[i].gameObject);
				buildBtns[i] = null;
			}
		}
	}
	
	public void MyBuildBtnDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
    	{	
			// Slot index read back from the button name.
			int posIndex = int.Parse(ptr.targetObj.name);
			GameObject obj;
			if(_buildBodyName.Substring(0,1) == "C")
			{
				Vector3 tempPos  = buildBtns[posIndex].position;
				tempPos.z = 0;
				obj = BastionMaker.MakeObject(_buildBodyName,(byte)Util.GetArmyLevelByName(_buildBodyName),_direction,TeamA._instance.countryId,tempPos);
				// A C bastion overwrites whatever that slot holds; an F aircraft is created but
				// not recorded in any slot.
				baolei[posIndex] = obj.transform;
				obj.AddComponent<SpriteFadeIn>();
			}
			else if(_buildBodyName.Substring(0,1) == "F")
			{
				Vector3 tempPos  = buildBtns[posIndex].position;
				tempPos.z = 0;
				obj = BastionMaker._instance.CreateAirCraft(_buildBodyName,(byte)Util.GetArmyLevelByName(_buildBodyName),_direction,TeamA._instance.countryId,tempPos);
			}
			

			// The price is deducted after the branch, whatever the first letter was.
			PowerScript._instance.AddPower(-Util.GetArmyAttr(_buildBodyName,ARMY_ATTR.PRICE));
			BastionMaker.HideAllBuildPos();
			
			if(BuilderUI2._instance != null)
				Destroy(BuilderUI2._instance);
		}
	}
	
	
	//pillbox function start//
	public void StayBtnClick()
	{
        // The counter rises on every click, even when the pillbox is already open.
        TeamA._instance.pillboxChangeState++;
		if(isPillboxOpen) return;

		isPillboxOpen = true;
		// Scans the ground under the camp for E1 soldiers to shelter in C1.
		ScanGround(1);
		if(goBtn != null)
		{
			goBtn.transform.position = btnCenterPos;
			goBtn.gameObject.active = true;
		}
		
		if(stayBtn != null)
		{
			stayBtn.gameObject.active = false;
		}
	}
	
	public void GoBtnClick()
	{
		// Releases all sheltered soldiers but the newest, then swaps the buttons so Stay can
		// reopen the pillbox.
		if(!isPillboxOpen) return;
		isPillboxOpen = false;
		
			SoldierOutPillboxStayOne();
		
		if(goBtn != null)
		{
			goBtn.gameObject.active = false;
		}
		
		if(stayBtn != null)
		{
			stayBtn.gameObject.active = true;
		
			stayBtn.transform.position = btnCenterPos;
		}
	}
	
	//pillbox function end//
	
	private Vector3 scanSourcePos;
	
	//ground range
	void ScanGround(int dir)
	{
		// Scans from ground level below the camp; z keeps the value copied in Init.
		scanSourcePos.y = groundPosY;
		scanSourcePos.x = _transform.position.x;
		ScanPos(dir, scanSourcePos);
	}
	
	//ground range
	void ScanPos(int dir,Vector3 pos)
	{
		// Team A candidates come from BaseBodyMaker within _range, team B ones from a physics
		// sphere on the team B layer; only bodies whose runtime type name is E1 go on, and
		// AddSoldierInPillbox still checks side and capacity.
		if(dir == DIRECTION.RIGHT)
		{
			List<BaseBody> bodys = BaseBodyMaker.GetBodysAtPosWithRange(pos,_range);
			foreach(BaseBody body in bodys)
			{
				string type = body.GetType().ToString();
					if(type == "E1")
					{
						AddSoldierInPillbox(body);
					}
			}
		}
		else if(dir == -1)
		{
			Collider[] obj = null;
			obj = Physics.OverlapSphere(pos, _range,BaseData.SCAN_LAYER_B);
			if (obj != null)
			{
				for (int i = 0; i < obj.Length; i++)
				{
					BaseBody b = obj[i].gameObject.GetComponent<BaseBody>();
							
					if(b != null)
					{
						string type = b.GetType().ToString();
						if(type == "E1")
						{
							AddSoldierInPillbox(b);
						}
					}
				}
			}
			
		}
	}
	
	public bool IsAnyTeamANearHere()
	{
		// Looks 30 beyond the camp area, 90 with the default range; OnTriggerEnter uses it to
		// block team B captures.
		List<BaseBody> bodys = BaseBodyMaker.GetBodysAtPosWithRange(_transform.position,_range+30);
		if(bodys.Count > 0)
			return true;
		
		return false;
	}
	
	public void SetTeamARelationWithBastionAtPosByRange(Vector3 pos,int tempRange,bool isNear)
	{
		//all baseBody
		List<BaseBody> bodys = BaseBodyMaker.GetBodysAtPosWithRange(pos,_range);
		foreach(BaseBody body in bodys)
		{
			if(isNear)
			{
				body.gameObject.SendMessage("NearBasecamp",null,SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				body.gameObject.SendMessage("FarBasecamp",null,SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	/// <summary>
	/// Team A soldiers are sheltered only while the pillbox is open; team B soldiers always enter
	/// an empty one, otherwise with a 50 percent chance.
	/// </summary>
	public void SoldierColliderPillBox(BaseBody body)
	{
		//if is our body
		if(body.__ifA)
		{
			if(isPillboxOpen)
			{
				AddSoldierInPillbox(body);
			}
		}
		else
		{
			//if team b body colider into pillbox
			//if pillbox has b body
			//step out
			if(soldierInPillbox.Count == 0)
			{
				AddSoldierInPillbox(body);
			}
			//else 50 percent for control by b
			else
			{
				int rate = Random.Range(0,100);
				if(rate <50)
					AddSoldierInPillbox(body);
			}
			
		}
	}
	
	public void BodyExitPillBox(BaseBody body)
	{
		// Leaving the pillbox clears isInBastion for E1 soldiers.
		string type = body.GetType().ToString();
		if(type == "E1")
		{
			body.isInBastion = false;
		}
		
		//for auto train
		if(_direction == DIRECTION.RIGHT)
		{
			if(body.ignoreCamp)//先前身跳過建築
				return;
			// Only team A's first camp stops passing team A bodies that head right and are not
			// under manual control, using half the rotating delay, e.g. 1.2 for 2.4.
			if(!IsTheFirstCamp(1))
			{
				return;
			}
			
			if(body.__ifA && body.__direction == DIRECTION.RIGHT && !body.isControled)
			{
				body.StayInCamp(true,GetCurrentStopBodyDelayTime()*0.5f);
			}
		}
	}
	
	//if a soldier A in
	//store soldier A into pillbox, and free A control
	public void AddSoldierInPillbox(BaseBody body)
	{
		// Refuses soldiers of the other side, ones ignoring camps, anyone while C1 is missing, and
		// a fourth soldier.
		int bodyDir = body.__ifA ? 1 : -1;
		if(bodyDir != _direction)
			return;//is not our soldier
		
		if(body.ignoreCamp)//先前身跳過建築
			return;
		
		if(baolei[2] == null)
			return;//no pillbox
		
		if(soldierInPillbox.Count >= 3)
			return;//camp full
		
		C1 c1 = baolei[2].GetComponent<C1>();
		
		c1.AddSoldier(body);
		
		soldierInPillbox.Add(body);
		
		body.ignoreCamp = true;//e1 skip this camp
		
		// Team A soldiers also take a body slot and stop at once with no delay.
		if(_direction == DIRECTION.RIGHT)
		{
			//add body into controled group
			for(int i=0;i<_size;i++)
			{
				if(bodys[i] == null||bodys[i].__health <= 0||!bodys[i].isInCamp)
				{
					bodys[i] = body;
					
					//body in
					//gap for camp release all the control body at the same time;
					bodys[i].StayInCamp(true,0);
					curBodyCnt++;
					break;
				}
			}
			
			
			// The first team A soldier closes the pillbox and shows Stay, so further soldiers wait
			// until Stay is clicked.
			if(soldierInPillbox.Count == 1 && stayBtn != null)//first soldier go back to contorl me at pillbox//
			{
				stayBtn.transform.position = btnCenterPos;
				stayBtn.gameObject.active = true;
				isPillboxOpen = false;
			}
		}
		

		
		//for camp hide
		if(GameController._instance.battleMode == GameController.BattleMode.Champion)
		{			
			// Champion mode hides the soldier by disabling its renderer, control, move commands
			// and Level label but leaves it active; other modes deactivate the whole object tree.
			EasyMotion2D.SpriteRenderer r = body.GetComponent<EasyMotion2D.SpriteRenderer>();
			r.enabled = false;
			
			
			body.SetControl(false);
			body.ignoreMoveCommand = true;
			
			//hide level text
			Transform levelTrans = body.transform.Find("Level");
			if(levelTrans != null)
			{
				levelTrans.GetComponent<PackedSprite>().Hide(true);
			}
		}
		else
		{
			body.gameObject.SetActiveRecursively(false);
		}
	}
	
	public void SoldierOutPillbox()
	{
		// Reverses what AddSoldierInPillbox hid, and for team A also releases every held body and
		// sets curBodyCnt to 0.
		if(soldierInPillbox.Count == 0)
			return;
		C1 c1 = null;
		
		// When called from C1Destroy slot 2 is already null, so c1 stays null and DeleteSoldier
		// and the counter reset are skipped.
		if(baolei[2] != null)
		{
			c1 = baolei[2].GetComponent<C1>();
		}
		
		while(soldierInPillbox.Count > 0)
		{
			BaseBody body = soldierInPillbox[0];
			body.isInCamp = false;
			body.ignoreCamp = false;
			body.ignoreMoveCommand = false;
			
			//for camp hide
			if(GameController._instance.battleMode == GameController.BattleMode.Champion)
			{
				EasyMotion2D.SpriteRenderer r = body.GetComponent<EasyMotion2D.SpriteRenderer>();
				r.enabled = true;
				//show level text
				Transform levelTrans = body.transform.Find("Level");
				if(levelTrans != null)
				{
					levelTrans.GetComponent<PackedSprite>().Hide(false);
				}
			}
			else
			{
				body.gameObject.SetActiveRecursively(true);
			}
			
			if(c1 != null)
			{
				c1.DeleteSoldier(body);
			}
			
			// Removing from the front each pass ends the loop once the list is empty.
			soldierInPillbox.RemoveAt(0);
		}
		
		if(_direction == DIRECTION.RIGHT)
		{
			//stop all bodys but not control bodys
			for(int i=0;i<_size;i++)
			{
				if(bodys[i] != null)
				{
					bodys[i].StayInCamp(false,0);	
					bodys[i].ForceStop(false);
					bodys[i].SetControl(false);
					bodys[i] = null;
				}
			}
			curBodyCnt = 0;
		}
		
		if(c1!=null)
		{
			c1.transform.GetComponentInChildren<CntsControl>().ClearCnt();
		}
	}
	
	public void SoldierOutPillboxStayOne()
	{
		// With one soldier or none nothing is released.
		if(soldierInPillbox.Count <= 1)
			return;
		
		
		C1 c1 = null;
		
		if(baolei[2] != null)
		{
			c1 = baolei[2].GetComponent<C1>();
		}
		
		// Releases from the front, so the newest soldier stays: with [a, b, c], a and b leave and
		// c remains.
		while(soldierInPillbox.Count > 1)
		{
			BaseBody body = soldierInPillbox[0];
			body.isInCamp = false;
			body.ignoreCamp = false;
			body.ignoreMoveCommand = false;
			
			//for camp hide
			if(GameController._instance.battleMode == GameController.BattleMode.Champion)
			{
				EasyMotion2D.SpriteRenderer r = body.GetComponent<EasyMotion2D.SpriteRenderer>();
				r.enabled = true;
				//show level text
				Transform levelTrans = body.transform.Find("Level");
				if(levelTrans != null)
				{
					levelTrans.GetComponent<PackedSprite>().Hide(false);
				}
			}
			else
			{
				body.gameObject.SetActiveRecursively(true);
			}
			
			if(c1 != null)
			{
				c1.DeleteSoldier(body);
			}
			
			soldierInPillbox.RemoveAt(0);
		}
		
		if(_direction == DIRECTION.RIGHT)
		{
			//stop all bodys but not control bodys
			for(int i=0;i<_size;i++)
			{
				// Every held body but the remaining soldier is released, and the count is set to
				// that one.
				if(bodys[i] != null&&bodys[i] != soldierInPillbox[0])
				{
					bodys[i].StayInCamp(false,0);
					bodys[i].ForceStop(false);
					
					bodys[i].SetControl(false);
					bodys[i] = null;
				}
			}
			curBodyCnt = 1;
		}
		
		if(c1!=null)
		{
			c1.transform.GetComponentInChildren<CntsControl>().ShowCnt(1);
		}
	}
	//pill box fuction end//
	
	public void C1Destroy()
	{
		// Clearing slot 2 before SoldierOutPillbox makes it skip the destroyed C1, and cancelling
		// first keeps two countdowns from ticking at once.
		CancelInvoke("ShowC1RebuildTime");
		
		baolei[2] = null;
		SoldierOutPillbox();
		
		//build C1
		Invoke("BuildC1",60);
		InvokeRepeating("ShowC1RebuildTime",0,1);
		
		// The countdown shows 60 on its first tick and reaches 0, matching the 60-second rebuild.
		buildC1RestTime = 60;
		buildC1RestTimeText = InGameHelper.CreateSpriteText(_transform.position);
		buildC1RestTimeText.transform.parent = _transform;
		buildC1RestTimeText.transform.position = btnCenterPos+new Vector3(-10,-20,0);
		
			if(_direction == DIRECTION.RIGHT)
			{
				// With no C1, team A's pillbox is left open and both buttons are hidden.
				isPillboxOpen = true;
				if(goBtn != null)
				{
					goBtn.gameObject.active = false;
				}
				
				if(stayBtn != null)
				{
					stayBtn.gameObject.active = false;
				}
			}		
	}
	
	public void ShowC1RebuildTime()
	{
		// Shows the value, then decrements: 60 down to 0 are displayed, and once it drops below 0
		// the label goes back to the pool and the repeat stops.
		if(buildC1RestTimeText != null)
		{
			buildC1RestTimeText.Text = buildC1RestTime+"";
		}
		
		buildC1RestTime--;
		
		if(buildC1RestTime < 0)
		{
			if(buildC1RestTimeText!=null&&buildC1RestTimeText.gameObject.active)
			{
				ObjectPoolManager.destroyPooled(buildC1RestTimeText.gameObject);
			}
			CancelInvoke("ShowC1RebuildTime");
		}
	}
	
	private float GetCurrentStopBodyDelayTime()
	{
		// Steps by 0.8 and wraps past 3.2 to 0: from the initial 1.6 the calls return 2.4, 3.2, 0,
		// 0.8, 1.6 and so on.
		preDelayStopTime += 0.8f;
		if(preDelayStopTime > 3.2f)
		{
			preDelayStopTime = 0;
		}
		return preDelayStopTime;
	}
	
	private void OnTriggerEnter(Collider other)
	{
		BaseBody b = other.gameObject.GetComponent<BaseBody>();
		if(b == null)
		{
			return;
		}
		int bodyDir = b.__ifA ? 1 : -1;
		// NearBasecamp goes to same-side bodies, or to anyone at a neutral camp.
		if(_direction == 0 || bodyDir == _direction)
		{
			other.SendMessage("NearBasecamp",null,SendMessageOptions.DontRequireReceiver);
		}		

		//position arrangement
		bool ifTeamA = (_direction == DIRECTION.RIGHT);
		
		// Rebuilt from the slots, counting only live, in-camp bodies of the owner's team; team B
		// also skips those ignoring camps.
		curBodyCnt = 0;
		//get meat cnt
		for(int i=0;i<_size;i++)
		{
			if(bodys[i] != null&&bodys[i].__health > 0&&bodys[i].isInCamp&&bodys[i].__ifA == ifTeamA)
			{
				if(_direction == -1)
				{
					if(!bodys[i].ignoreCamp)
						curBodyCnt++;
				}
				else
					curBodyCnt ++;
			}
		}

		// Counts every filled bastion slot, C1 included.
		int bastionCntA = 0;
		for(int i=0;i<baolei.Length;i++)
		{
			if(baolei[i] != null)
			{
				bastionCntA++;
			}
		}
				
		//camped enough, ignore all
		if(_size != 0&&curBodyCnt == _size)
			return;
		
		//who camped the zero body camp, the camp is owned by who
		if(curBodyCnt + bastionCntA == 0)
		{
			// A camp changes hands only with no counted bodies and no bastions, so an owned camp
			// is open to capture only while C1 and every other bastion are gone, such as during
			// C1's 60-second rebuild wait; team B cannot capture while team A bodies are within
			// 90.
			if(_direction != bodyDir)
			{
				if(bodyDir == -1 && IsAnyTeamANearHere())
					return;
				
				
				SetDirection(bodyDir);
			}
			
			// Team B bodies are then held; team A bodies are never added here and reach the camp
			// only through the pillbox.
			if(bodyDir == -1)
			{
				AddBody(b,GetCurrentStopBodyDelayTime());
			}
		}
		else if(_direction == -1 && bodyDir == -1)
		{
			AddBody(b,GetCurrentStopBodyDelayTime());
		}
	}
	
	private void OnTriggerExit(Collider other)
	{
		//collider exit, body leave
		BaseBody b = other.gameObject.GetComponent<BaseBody>();
		if(b == null)
		{
			return;
		}
		
		// Every leaving body is told it is far, whichever side it is on.
		other.SendMessage("FarBasecamp",null,SendMessageOptions.DontRequireReceiver);
		
		// A body of the other side leaving reruns the entry logic, so it can still capture an
		// empty camp on its way out.
		int bodyDir = b.__ifA ? 1 : -1;
		//do nothing
		//body leave is not our body
		//should be in camp
		//should not our camp
		if(bodyDir != _direction)
		{//not our body, and is outside the camp
			//if this body is not our camp
			//check out any body collided with me?
			OnTriggerEnter(other);
		}
	}
	
	void OnDrawGizmos()
	{
		// Editor view of the five slots as translucent red cubes, drawn once Init has filled
		// buildPos.
		Gizmos.color = new Color(1,0,0,0.5f);
		if(buildPos != null)
		{
			for(int i=0;i<buildPos.Length;i++)
			{
				Gizmos.DrawCube(buildPos[i],new Vector3(10,10,1));
			}
		}
	}
}
