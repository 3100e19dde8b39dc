/*
 * Shared helpers for gameplay and UI. They cover x-only range and camera-visibility tests, angle
 * checks, level-up stat formulas and commander-level lookup. They also hold save-data queries, an
 * MD5 hex digest, a target picker for area weapons, and UI rescaling and font setup. Stats come
 * from per-unit int arrays in BaseData.ARMY_DATA indexed by ARMY_ATTR, and commander levels from
 * BaseData.EXP_LADDER. Save data is read from Player._instance and screen settings from
 * GameController._instance. Most methods are static and read these global singletons, so those
 * objects must exist before the helpers are called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

/// <summary>
/// 通用方法的吧
/// 
/// 重构代码，统一升级公式
/// </summary>
public enum ARMY_ATTR : int
{
	/// <summary>
	/// Each value is a column index into a unit's int array in ARMY_DATA, so the order must match
	/// the data.
	/// </summary>
	PRICE=0,		//士兵的价格
	ATTACK,			//单词攻击力
	DPS,			//dps
	RANGE,			//射程
	HEALTH,			//生命
	SPEED,			//速度
	ATK_TYPE,		//攻击类型
	AMR_TYPE,		//装甲类型
	PROVIDE_POWER,	//供电能力	only for base
	
	INIT_UPGRADE_PRICE,	//初始金砖升级价格
	UNLOCK_PRICE,	//商店解锁价格

	UP_PRICE_K,		//价格方程系数1
	UP_PRICE_B,		//价格方程系数2
	UP_HP,			//升级生命的系数	
	UP_ATK			//升级攻击的系数	

}

public enum ITEMS_ATTR : int
{
	/// <summary>
	/// Column indexes into the int arrays of ITEMS_DATA.
	/// </summary>
	PRICE=0,		//道具价格
	LIMIT_LEVEL //适应关卡等级
}

public enum CARD_SLOT_TYPE :int
{
	ARMY,	//单位卡位
	SUPER,	//超级武器卡位
	SKILL,	//辅助技能卡位
	NONE	//不明
}
public class Util 
{	
	/// <summary>
	/// Spacing that both Config methods apply to text switched to the small font.
	/// </summary>
	public static float _characterSpacing=0.85f;

	public static bool RandomFrameLimit()
	{
		// The integer Range excludes 12, so it yields 4 to 11; only 5 and 10 pass, which is 2
		// chances in 8.
		if(UnityEngine.Random.Range(4,12)%5==0)
		{
			
			return true;
		}
		return false;
	}
	
	public static bool IsOutOfRange( Vector3 pos1,Vector3 pos2,float range)
	{
		// Only x is compared; a gap exactly equal to range still counts as in range.
		if(Mathf.Abs(pos1.x-pos2.x)>range)
		{
          	return true;
        }
		return false;
    }
	public static bool IsVisiableInMainCamera(Vector3 pos)
	{
		// Visible means the camera's x is within 260 units of pos, inclusive; y and z are ignored.
		int halfViewWidth=260;
		float dx=Camera.main.transform.position.x-pos.x;
		if(dx<-halfViewWidth || dx > halfViewWidth )
		{
			return false;
		}
		return true;
	}
	public static bool IsExactVisiableInMainCamera(Vector3 pos)
	{
		// Same test with a narrower 240-unit band.
		int halfViewWidth=240;
		float dx=Camera.main.transform.position.x-pos.x;
		if(dx<-halfViewWidth || dx > halfViewWidth )
		{
			return false;
		}
		return true;
	}
	public static bool IsInControlArea(Vector3 pos)
	{
		if(!IsVisiableInMainCamera(pos))
		{
			return false;
		}
		if(TeamA._instance == null)
		{
			return false;
		}
		// Points left of TeamA's position plus its collider offset are outside the control area.
		if(pos.x<(TeamA._instance.transform.position.x+TeamA._instance.boxColliderOffSetX ))
		{
			return false;
		}
		return true;
	}
	public static bool IsNearPos(Vector3 pos1,Vector3 pos2)
	{
		// x within 1.0 is near; y and z are ignored.
		if(Mathf.Abs(pos1.x-pos2.x)>1.0f)
		{
          	return false;
        }
		return true;
    }
	public static bool IsNearPos(Vector2 pos1,Vector2 pos2)
	{
		// The 2D overload uses the full distance and compares squared lengths against 1600, which
		// avoids a square root.
		if((pos2-pos1).sqrMagnitude < 40 * 40)
		{
          	return true;
        }
		return false;
    }
	public static int WhereThePos(Vector3 pos)
	{
		int halfViewWidth=260;
		int where=0;
		// Returns -1 when pos is more than 260 units left of the camera, 1 when more than 260
		// right, otherwise 0.
		float dx=Camera.main.transform.position.x-pos.x;
		if( dx > halfViewWidth )
		{
			where=-1;
		}else if( dx < -halfViewWidth )
		{
			where=1;
		}else{
			where=0;
		}
		return where;
	}
	public static bool IsSmallAngle(float an)
	{	
		int tarAngleRange=20;
		bool flag=false;
		// Accepts angles within 20 of zero on both scales: -15 and 350 give true, 200 gives false.
		// The negative branch only checks the -20 bound, so -350 gives false.
		if(an<0){
			if(an>-tarAngleRange){
				flag =true;
			}
		}else{
			if(an<tarAngleRange){
					flag =true;
			}else if(an>360-tarAngleRange){
					flag =true;
			}

		}
		return flag;
	}

	public static bool IsNeedToRotateSmooth(float eulerAngleZ,float worldAngleZ)
	{	
		int tarAngleRange=20;
		if(worldAngleZ<0)
		{
			// Maps a negative world angle into 0 to 360 before the plain difference. Euler 350 and
			// world -5 give a difference of 5, so no smooth rotation. There is no wrap-around, so
			// euler 5 and world 355 give 350 and return true.
			worldAngleZ=360+worldAngleZ;
		}

		if(Mathf.Abs(eulerAngleZ-worldAngleZ)<tarAngleRange)
		{
			return false;
		}
		return true;
	}

	
	public static bool IsInAttackRange(Vector3 pos1,Vector3 pos2 ,float range)
	{
		// Range is widened by 20%: with range 100, a gap under 120 counts.
		if(Mathf.Abs(pos1.x-pos2.x)<range*1.2f)
		{
			return true;
		}else{
			return false;
		}
	}

	public static void Center(Transform trans)
	{
		Vector3 pos=trans.localPosition;
		pos.x=0;
		trans.localPosition = pos;
	}
	private static float CalAng(Vector3 curPos,Vector3 tarPos,int dir)
	{
		// Returns 0 when the target lies behind the facing dir. Otherwise it returns the elevation
		// angle capped at 30 degrees, with the sign flipped for dir -1. Example: dir 1 and a
		// target 10 right and 10 up gives 45, capped to 30. A dir other than 1 or -1 also gives 0.
		if(dir * (tarPos.x-curPos.x) <0 ){
			return 0;
		}
		float tan=Mathf.Abs((tarPos.y-curPos.y)/(tarPos.x-curPos.x));
		float ang=Mathf.Atan(tan)* Mathf.Rad2Deg;
		float tarAng=0;
		if(ang>30){
			ang=30;
		}
		switch(dir){
		case 1:
			if(tarPos.y>curPos.y){
				tarAng=ang;
			}else{
				tarAng=-ang;
			}
			break;
		case -1:
			if(tarPos.y>curPos.y){
				tarAng=-ang;
			}else{
				tarAng=ang;
			}
			break;

		}
		return tarAng;
	}

	// 方程1，升级公式	
	public static float CalLevelUp(int initVal,float ratio,int nextLevel,float buffRatio = 1)
	{
		// Level 1 returns the base value. Higher levels add n(n-1)/2 increments of initVal*ratio.
		// Example: initVal 100, ratio 0.1, level 3 gives 100 + 3*2*0.5*10 = 130, then buffRatio
		// scales it.
		if(nextLevel == 1)
		{
			return initVal*buffRatio;	
		}else{
			return (initVal+nextLevel*(nextLevel-1)*0.5f*initVal*ratio)*buffRatio;
		}
	}
		

	// ArmyData 里面取单位的静态属性   
	public static int GetArmyAttr(string _armyName, ARMY_ATTR _attr)
	{
		int[] val = (int[])BaseData.ARMY_DATA[_armyName];
		return val[(int)_attr];
	}

	public static int GetCommanderLevel(int exp)
	{
		// EXP_LADDER[k] is the exp needed to reach level k+2. Exp between ladder[0] and ladder[1]
		// gives level 2, and exp at or above ladder[23] gives 25.
		if(exp<BaseData.EXP_LADDER[0])
		{
			return 1;
		}
		for(int i=1;i<24;i++)
		{
			if(exp<BaseData.EXP_LADDER[i] && exp>=BaseData.EXP_LADDER[i-1]){
				return i+1;
			}
		}
		return 25;
	}	
	public static int GetCommanderLevel(int level,int newexp)
	{
		if(newexp<BaseData.EXP_LADDER[0])
		{
			return 1;
		}
		// Same ladder search, but it starts at index level-1 instead of 1, so steps below the
		// given level are skipped.
		for(int i=level-1;i<24;i++)
		{
			if(newexp<BaseData.EXP_LADDER[i] && newexp>=BaseData.EXP_LADDER[i-1]){
				return i+1;
			}
		}
		return 25;
	}		
	public static float GetLevelProcess(int exp,int level)
	{
		if(level>=25)
		{
			return 1;
		}
		if(level==1)
		{
			// Example: with ladder[0] 100 and ladder[1] 300, level 2 and exp 200 give 0.5. Level
			// 25 and above always report full.
			return (float)exp/(float)BaseData.EXP_LADDER[0];
		}else{
			// Exp past the previous threshold, over the step width up to the next threshold.
			return (float)(exp-BaseData.EXP_LADDER[level-2])/(float)(BaseData.EXP_LADDER[level-1]-BaseData.EXP_LADDER[level-2]);
		}
	}
	//指挥官随机名字
	public static string[] GetRealNames(string[][] nameGroups, int[] cntInGroup)
	{
		string[] destNames=null;
		//需要随机的总个数
		int totalCnt=0;
		// Each group's requested count must not exceed its name count, otherwise the rejection
		// loop below cannot finish. Output order follows the groups.
		for(int k=0;k<cntInGroup.Length;k++)
		{
			totalCnt+=cntInGroup[k];

		}
		int destIndx=0;
		destNames=new string[totalCnt];
		for(int i=0;i<cntInGroup.Length;i++)
		{
			Debug.Log("i:"+i+"    ");
			//当前队伍需要几个名字
			int cnt=cntInGroup[i];
			//队伍有几个名字
			int total=(nameGroups[i]).Length;
			//标记是否used
			bool[] markUsed=new bool[total];
			for(int k=0;k<cnt;)
			{
				// Draws again whenever the index is already used, so names within a group are
				// distinct.
				int randIndex=UnityEngine.Random.Range(0,total);
				if(!markUsed[randIndex])
				{
					//标记确定
					destNames[destIndx]=nameGroups[i][randIndex];
					k++;
					destIndx++;
					markUsed[randIndex]=true;
				}
			}
		}
		return destNames;
	}
	//根据名称和等级生成血量
	public static int GetHealthWithNameAndLevel(string _armyName,int _level)
	{
		int[] armyAttrs=(int[])BaseData.ARMY_DATA[_armyName];
		int initHealth= armyAttrs[(int)ARMY_ATTR.HEALTH];
		Debug.Log("initHP:"+initHealth+" upRatio:"+armyAttrs[(int)ARMY_ATTR.UP_HP]*0.001f);
		// UP_HP is stored in thousandths: 50 becomes a ratio of 0.05. The int cast truncates.
		return (int) CalLevelUp(initHealth,armyAttrs[(int)ARMY_ATTR.UP_HP]*0.001f,_level,1);
	}
	//根据名称和等级生成移速
	public static int GetSpeedWithNameAndLevel(string _armyName,int _level)
	{
		int[] armyAttrs=(int[])BaseData.ARMY_DATA[_armyName];
		int initSpeed=armyAttrs[(int)ARMY_ATTR.SPEED];
		// Speed uses a fixed ratio of 0.1 and is truncated by the cast.
		return (int) CalLevelUp(initSpeed,0.1f,_level,1);
		
	}
	//根据名称和等级生成攻击力
	public static int GetAttackWithNameAndLevel(string _armyName,int _level)
	{
		int[] armyAttrs=(int[])BaseData.ARMY_DATA[_armyName];
		int initAttack= armyAttrs[(int)ARMY_ATTR.ATTACK];
		// Attack uses the UP_ATK ratio in thousandths and is rounded up.
		return Mathf.CeilToInt(CalLevelUp(initAttack,armyAttrs[(int)ARMY_ATTR.UP_ATK]*0.001f,_level,1));
	}
	//根据名称和等级生成dps
	public static int GetDPSWithNameAndLevel(string _armyName,int _level)
	{
		int[] armyAttrs=(int[])BaseData.ARMY_DATA[_armyName];
		int initAttack= armyAttrs[(int)ARMY_ATTR.DPS];
		if(_level==1)
		{
			return initAttack;
		}
		
		// Inlines the CalLevelUp formula with a ratio of 0.1 and rounds up.
		return Mathf.CeilToInt(initAttack+_level*(_level-1)*0.5f*0.1f*initAttack);
	}

	//根据兵种名字，和购买的等级计算下一升级的价格
	public static int GetUpgradePriceWithNameAndLevel(string _armyName,int _level)
	{
		// The level is incremented first, so the price is k*(level+1)^3 + b. Example: k 2, b 10,
		// level 2 gives 2*27 + 10 = 64.
		_level++;
		int[] armyAttrs=(int[])BaseData.ARMY_DATA[_armyName];
		
		int kParam=armyAttrs[(int)ARMY_ATTR.UP_PRICE_K];
		int bParam=armyAttrs[(int)ARMY_ATTR.UP_PRICE_B];
		
		return kParam*_level*_level*_level+bParam;
	}
	public static int GetArmyLevelByName(string _name)
	{
		string str=Player._instance.ht_army[_name].ToString();
		string[] strs=str.Split(',');
		// The first comma-separated field of the ht_army entry is the level.
		return int.Parse(strs[0]);
	}

	//获取道具的属性 
	public static int GetItemsAttr(string _itemName, ITEMS_ATTR _attr)
	{
		int[] val = (int[])BaseData.ITEMS_DATA[_itemName];
		return val[(int)_attr];
	}
	//获取道具的数量
	public static int GetItemsCntByName(string _name) 	
	{
		return (int)Player._instance.ht_skill[_name];
	}	
	public static int GetItemLevelByName(string _name)
	{
		string[] strs=_name.Split('_');
		// The level is the field after the first underscore: "X_3" gives 3.
		return int.Parse(strs[1]);
	}
	public static string Md5Sum(string strToEncrypt)
	{
		System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
		byte[] bytes = ue.GetBytes(strToEncrypt);

		// encrypt bytes
		System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
		byte[] hashBytes = md5.ComputeHash(bytes);

		// Convert the encrypted bytes back to a string (base 16)
		string hashString = string.Empty;

		for (int i = 0; i < hashBytes.Length; i++)
		{
			// Each byte becomes two lowercase hex digits. The 16-byte digest already makes 32
			// characters, so the final PadLeft adds nothing.
			hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		}

		return hashString.PadLeft(32, '0');
	}
	
	
	/// <summary>
	/// 矩形区域内（宽度 = _width + 1）的敌军，取覆盖最大的中点坐标。
	/// </summary>
	/// <returns>The tar position.</returns>
	/// <param name="posList">Position list.</param>
	/// <param name="_width">_width.</param>
	public static Vector3 GetTarPos(List<Vector3> posList , int _width,ref int coverCntRef)
	{			
		if(posList == null || posList.Count == 0)
		{
			coverCntRef = 0;
			return Vector3.zero;
		}
		//posList 先按x升序排序
		posList.Sort(new Vector3Sorter());
		
		int maxCnt=0;
		int endIndex=0;
		Vector3 firstP=posList[0];
		Vector3 lastP=posList[0];
		for(int i=0 ; i < posList.Count ; i++)
		{
			// endIndex only moves forward, so cnt starts with the points already known to lie in
			// the window from i. The bound test is inclusive.
			int cnt=endIndex - i;
			for( int j = endIndex ; j < posList.Count ; j++)
			{
				
				if(posList[j].x - posList[i].x <=_width)
				{
					cnt++;
					endIndex++;
				}else{
					break;
				}
			}
			
			//依次取最多覆盖的导弹坐标中点
			if(cnt>=maxCnt)
			{
				maxCnt=cnt;
				firstP =posList[i];
				lastP=posList[endIndex-1];	
			}
		}
		coverCntRef=maxCnt;
		
			
		return ( firstP+lastP)*0.5f;
	}
	
	
	/// <summary>
	/// Gets the super weapon tar position .
	/// 得到超级武器目标坐标
	/// </summary>
	/// <returns>超级武器目标坐标.</returns>
	public static Vector3 GetSuperWeaponTarPosInTeamA(int _width,ref int coverCntRef)
	{			
		BaseBody[] allObjs=BaseBodyMaker.GetBodys();
		List<Vector3> AList = new List<Vector3>();
		for(int i=0;i<allObjs.Length;i++)
		{
			// Only live, active bodies count as targets.
			if(allObjs[i]!=null&&allObjs[i].__health>0&&allObjs[i].gameObject.active)
			{
				AList.Add(allObjs[i].transform.position);
			}
			
		}
		return GetTarPos(AList,_width,ref coverCntRef);
	}
	
	public static bool[] GetStarInSave(int levelSelect)
	{
		bool[] b=new bool[3];
		// The saved value minus 2 holds three star bits, highest first. State 5 (binary 101) gives
		// true, false, true. The first star is true only for states 4 to 7.
		int state=Player._instance.levels[levelSelect]-2;
		b[0]=((state>>2)==1)?true:false;
		b[1]=(((state>>1)%2)==1)?true:false;
		b[2]=(state%2==1)?true:false;
		return b;
	}

	public static bool ifGetAllStar()
	{
		bool b=true;
		// Returns false as soon as any Champion level is not exactly DONE_1_1_1, and true when
		// there are no Champion levels.
		for(int i=0;i<Player._instance.levels.Length;i++)
		{
			// DONE_1_1_1 counts as all stars on Champion levels.
			if(BaseData.level_mode[i]==(byte)GameController.BattleMode.Champion && (byte)BaseData.LEVEL.DONE_1_1_1!=Player._instance.levels[i]) 
			{
				b=false;
				break;
			}
		}
		return b;
	}
	/// <summary>
	/// 获得金牌个数
	/// </summary>
	/// <returns>返回值为0，1，2.</returns>
	public static int ifGetGoldMedalCnt()
	{
		int cnt=0;
		for(int i=0;i<Player._instance.levels.Length;i++)
		{
			if(BaseData.level_mode[i]==(byte)GameController.BattleMode.Champion && (byte)BaseData.LEVEL.DONE_1_1_1==Player._instance.levels[i]) 
			{
				cnt++;
			}
		}
		return cnt;
	}
	public static bool ifWinAllChallengeLevel()
	{
		bool b=true;
		for(int i=0;i<Player._instance.levels.Length;i++)
		{
			// Challenge levels (Special) count as won when the saved value is at least DONE_0_0_0.
			if(BaseData.level_mode[i]==(byte)GameController.BattleMode.Special && Player._instance.levels[i]<(byte)BaseData.LEVEL.DONE_0_0_0) 
			{
				b=false;
				break;
			}
		}
		return b;
	}

	public static int GetAverageLevel()
	{
		List<int> levelList=new List<int>();
		string[] armyNames=new string[]{"E1", "E2", "E3", "T1", "T2" , "T3" , "T4", "T5", "T6", "F1", "F2", "F3", "F4","F5"};
		for(int i=0;i<armyNames.Length;i++)
		{
			int level= GetArmyLevelByName(armyNames[i]);
			if(level>0)
			{
				levelList.Add(level);
			}
		}
		
		// Ascending order, so the loop below sums the six lowest positive levels; the break comes
		// after the sixth is added.
		levelList.Sort(new IntegerSorter());
		
		int realCnt=0;
		int total=0;
		for(int i=0;i<levelList.Count;i++)
		{
			total+=levelList[i];
			realCnt++;
			if(realCnt>5)
			{
				break;
			}
		}
		float average=(float)total/(float)realCnt;

		// Rounded average plus 2, capped at MAX_LEVEL_INGAME. Six levels summing to 12 give 2 + 2
		// = 4.
		int revisedLevel=(int)Mathf.Round(average)+2;
		return (revisedLevel < BaseData.MAX_LEVEL_INGAME)? revisedLevel : BaseData.MAX_LEVEL_INGAME;
	}

	public static void ResetUI(Transform topTrans)
	{
		
		//调整位置
		Transform[] top=topTrans.GetComponentsInChildren<Transform>();
		// GetComponentsInChildren includes topTrans itself, so its own local position is scaled
		// too. Each call scales again, so repeated calls compound.
		foreach( Transform trans in top)
		{
			Vector3 pos=trans.localPosition;
			pos.x*=GameController._instance.gameResolution;
			pos.y*=GameController._instance.gameResolution;
			trans.localPosition=pos;
		}
		
		
		//调整ugui大小
		SpriteText[] textTop=topTrans.GetComponentsInChildren<SpriteText>(); 
		foreach( SpriteText text in textTop){
			text.SetCharacterSize( text.characterSize *GameController._instance.gameResolution);
		}
		SpriteRoot[] widgetTop=topTrans.GetComponentsInChildren<SpriteRoot>();
		foreach(SpriteRoot widget in widgetTop){
			widget.SetSize(widget.width*GameController._instance.gameResolution,widget.height*GameController._instance.gameResolution);
		}
	}
	
		//调整ugui大小
	public static void ResetUISize(Transform topTrans)
	{		
		
		// Same size scaling as ResetUI, but positions are left unchanged.
		SpriteText[] textTop=topTrans.GetComponentsInChildren<SpriteText>(); 
		foreach( SpriteText text in textTop){
			text.SetCharacterSize( text.characterSize *GameController._instance.gameResolution);
		}
		SpriteRoot[] widgetTop=topTrans.GetComponentsInChildren<SpriteRoot>();
		foreach(SpriteRoot widget in widgetTop){
			widget.SetSize(widget.width*GameController._instance.gameResolution,widget.height*GameController._instance.gameResolution);
		}
	}

	//获得枪管发射间隔
	public static float GetGunFireInterval()
	{
		// Scaled by timeScale, so the interval shrinks or grows with game speed.
		return BaseData.GUN_FIRE_TIME*Time.timeScale;
	}
	
	public static void ConfigTextWithFinalSize(SpriteText spriteText, FontType fontType)
	{
		// Non-_1x devices use the chosen font at its own size; _1x always uses an Inail font
		// and ignores fontType.
		if(GameController._instance.deviceGen!=GameController.DeviceGen._1x)
		{
			switch(fontType)
			{
			case FontType.Inail :
				spriteText.SetFont(GameController._instance.textAssetInail,GameController._instance.fontInailMat);
				break;
			case FontType.Usaf:
				spriteText.SetFont(GameController._instance.textAssetUsaf,GameController._instance.fontUsafMat);
				break;
			}
			return;
		}
		
		//缩放为0.97后的大小为14
		float criterion=(GameController._instance.languageMgr.GetLanguage()==LanguageType.ko)?15:14;
		if( spriteText.characterSize < criterion)
		{
			if(GameController._instance.languageMgr.GetLanguage()!=LanguageType.ko)
			{
				spriteText.characterSize=10.2f;
				spriteText.characterSpacing=_characterSpacing;
				spriteText.lineSpacing =1.2f;                //为了适应0.97的缩放，行高缩放1.2倍
			}	
			spriteText.SetFont(GameController._instance.textAssetInail_small,GameController._instance.fontInailMat_small);
		}else{
			spriteText.SetFont(GameController._instance.textAssetInail,GameController._instance.fontInailMat);
		}
	}
	public static void ConfigTextWithSourceSize(SpriteText spriteText, FontType fontType)
	{
		if(GameController._instance.deviceGen!=GameController.DeviceGen._1x)
		{
			switch(fontType)
			{
			case FontType.Inail :
				spriteText.SetFont(GameController._instance.textAssetInail,GameController._instance.fontInailMat);
				break;
			case FontType.Usaf:
				spriteText.SetFont(GameController._instance.textAssetUsaf,GameController._instance.fontUsafMat);
				break;
			}
			return;
			
		}
		
		
		//缩放为0.9后的大小为30
		float criterion=(GameController._instance.languageMgr.GetLanguage()==LanguageType.ko)?30:28;
		if( spriteText.characterSize < criterion)
		{
			if(GameController._instance.languageMgr.GetLanguage()!=LanguageType.ko)
			{
				spriteText.characterSize=20.4f;
				spriteText.characterSpacing=_characterSpacing;
				spriteText.lineSpacing =1.2f;
			}	
			spriteText.SetFont(GameController._instance.textAssetInail_small,GameController._instance.fontInailMat_small);
		}else{
			spriteText.SetFont(GameController._instance.textAssetInail,GameController._instance.fontInailMat);
		}
	}
	
	
	
}
