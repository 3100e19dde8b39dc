/*
 * Holds the game's balance and setup data as static members: type constants, layer and tag values,
 * slot limits, and tables for build times, experience, unit stats, items and level modes. The
 * static constructor fills ARMY_DATA and ITEMS_DATA with int arrays keyed by short string ids, so
 * both tables are ready the first time any member of the class is used. GetChampionLevel and
 * GetSpecialLevel walk level_mode to turn a level index into a count within one mode. GetLevelStar
 * returns a three-byte row for a 1-based level.
 */
using UnityEngine;
using System.Collections;
using System;
public class BaseData
{
	//base store data
	public static byte ATTACK_TYPE_X =0;
	public static byte ATTACK_TYPE_Y =3;
	public static byte ATTACK_TYPE_Z =6;
	
	public static byte ARMOR_TYPE_A =0;
	public static byte ARMOR_TYPE_B =1;
	public static byte ARMOR_TYPE_C =2;
	
	/// <summary>
	/// The attack type constants step by three (0, 3, 6) while the armor types run 0 to 2, so an
	/// attack type plus an armor type spans 0 to 8, one value for each of the nine entries here.
	/// For example, Y plus C is 3 + 2 = 5, which holds 1.5f.
	/// </summary>
	public static float[] REAL_ATTACK_RATIO={1.5f,1.5f,1f,1f,0.75f,1.5f,1.5f,1.5f,0.5f};
	
	//data
	public static int[] UNIT_BUILD_TIME = {100,200,400,700,1100,1600,2200,2900,3700,4600,5600};
	public static float BASESPEED=0.9f;
	public static float ATTACK_INTERVAL=1.0f;
	public static float BASE_ATTACK_RANGE =1.0f;
	public static float KILLED_EXPADD_RATIO=0.5f;
	public static float UPGRADE_GOLDADD_RATIO=0.1f;
	
	public static byte MAX_LEVEL_INSHOP =10;
	public static byte MAX_LEVEL_INGAME =12;
	
	/// <summary>
	/// Layers are looked up by name once, when the class is first initialized, so each name must
	/// exist in the project's layer settings; NameToLayer returns -1 for a name it does not know.
	/// </summary>
	public static int LAYER_VALUE_CAMP = LayerMask.NameToLayer("Camp");
	public static int LAYER_VALUE_A = LayerMask.NameToLayer("A");
	public static int LAYER_VALUE_B = LayerMask.NameToLayer("B");
	public static int LAYER_VALUE_TERRAIN = LayerMask.NameToLayer("Terrain");
	public static int LAYER_VALUE_MISSILE = LayerMask.NameToLayer("Missile");
	
	/// <summary>
	/// These are single-bit masks rather than layer indices: a layer at index 8 gives 1 &lt;&lt; 8
	/// = 256, the form Unity physics queries take as a layerMask.
	/// </summary>
	public static int SCAN_LAYER_A = 1 << LayerMask.NameToLayer("A");
	public static int SCAN_LAYER_B = 1 << LayerMask.NameToLayer("B");
	public static int SCAN_LAYER_TERRAIN = 1 << LayerMask.NameToLayer("Terrain");
	
	public static int RECOVER_HEALTH_INTERVAL= 3;
	public static float RECOVER_HEALTH_RATIO= 0.05f;
	public static float GUN_FIRE_TIME= 0.375f;
	public static byte UPGRADE_ADD_GOLD_RATIO= 5;
	public static string SKY_TAG="sky";
	public static string GROUND_TAG="ground";
	
	public static string TERRAIN_TAG="terrain";
	public static string TERRAIN_NAME="_collider";
	
	public static float DOWN_RA =0.6f;
	public static int OVER_DISTANCE= -20000;
	
	//basedata slot max cnt
	public static byte SLOTS_ARMY_MAX_CNT=6;
	public static byte SLOTS_SUPER_MAX_CNT=3;
	public static byte SLOTS_SKILL_MAX_CNT=4;
	public static byte SLOTS_SKILL_INITIAL_CNT=2;
	
	public static byte MAX_SAVE_LEVEL=27;
	
	public static string SLOT_LOCK ="LOCK";
	public static string SLOT_EMPTY ="SLOT";
	
	public static  int PLAYER_INITIAL_GOLD = 0;
	
	/// <summary>
	/// Every DONE_a_b_c equals 2 + 4a + 2b + c, so the three digits act as bit flags on top of LOCK
	/// (0) and NEW (1). For example, DONE_0_1_1 is 2 + 2 + 1 = 5, which is why the explicit values
	/// break the source order.
	/// </summary>
	public enum LEVEL
	{
		LOCK,
		NEW,
		DONE_0_0_0,
		DONE_0_0_1,
		DONE_0_1_0,
		DONE_1_0_0 = 6,
		DONE_0_1_1 = 5,
		DONE_1_0_1 = 7,
		DONE_1_1_0,
		DONE_1_1_1,
	}
	
	/*
	* armydata to map(id ,data)
	* attack and defend data
	* int[0]:cost
	* int[1]:Atk_A
	* int[2]:Atk_B
	* int[3]:Atk_A Range(Attack_range*100)
	* int[4]:Atk_B Range(Attack_range*100)
	* int[5]:health
	* int[6]:attack type
	* int[7]:armor type
	* int[8]:attack damage equal cnt;if attack unit cnt greater cnt ,return hit damage
	* int[9], int[10]:skill level=(eqCnt,damage)>:(0,300)(2000,800)(4000,1000) 
	* int[11]:build time
	* int[12]:attack speed (1000 ==1s)
	* int[13]:move speed*100
	* int[14]:missile size
	*/
	public static Hashtable ARMY_DATA = new Hashtable();
	
	//exp ladder
	public static int[] EXP_LADDER = {150,850,2750,6450,12550,21650,34350,51250,
			72950,100050,133150,172850,219750,274450,
			337550,409650,491350,583250,685950,800050,
			926150,1064850,1216750,1382450};
	
	//basedata items list
	public static Hashtable ITEMS_DATA = new Hashtable();
	
	/// <summary>
	/// Static field initializers run before this body, so the two Hashtables already exist when it
	/// fills them. The byte type constants are copied into the int rows at this point, so changing
	/// those public fields later leaves the rows unchanged.
	/// </summary>
	static BaseData()
	{
		//data save: cost,Atk_A,Atk_B,Atk_A_Range,Atk_B_Range,health,attack_type,armor_type,attack_eq,attack_damage,build_time,attack_speed,move_speed,build_weight
		int[] E1 =  {40,5,20,240,100,90,ATTACK_TYPE_X,ARMOR_TYPE_A,10,300,0,4,50,100,25};
		int[] E2 =  {60,25,50,280,100,90,ATTACK_TYPE_Y,ARMOR_TYPE_A,15,500,0,9,50,100,100};
		int[] T1 =  {70,6,30,260,200,110,ATTACK_TYPE_X,ARMOR_TYPE_B,15,800,0,9,50,100,20};
		int[] E3 =  {80,40,30,320,200,90,ATTACK_TYPE_Y,ARMOR_TYPE_A,20,400,4000,16,50,100,300};
		int[] T3 =  {85,8,40,300,250,110,ATTACK_TYPE_X,ARMOR_TYPE_B,20,800,4200,16,50,100,20};
		int[] F1 =  {90,8,40,300,200,135,ATTACK_TYPE_X,ARMOR_TYPE_B,20,800,4400,16,50,100,20};
		int[] T2 =  {120,30,40,330,450,100,ATTACK_TYPE_Y,ARMOR_TYPE_B,25,800,9000,36,50,100,150};
		int[] T5 =  {130,60,60,600,250,100,ATTACK_TYPE_Y,ARMOR_TYPE_B,25,2000,9200,36,50,100,300};
		int[] F5 =  {125,0,0,0,500,200,-1,ARMOR_TYPE_B,25,2500,8000,36,50,100,0};
		int[] F4 =  {150,0,0,0,500,200,-1,ARMOR_TYPE_B,25,2500,10000,36,50,100,0};
		int[] F2 =  {120,45,90,320,250,135,ATTACK_TYPE_Y,ARMOR_TYPE_B,25,2000,9600,36,50,100,50};
		int[] T6 =  {110,300,300,0,200,100,ATTACK_TYPE_Y,ARMOR_TYPE_B,25,1200,10000,40,50,100,100};
		int[] F3 =  {125,300,300,300,150,140,ATTACK_TYPE_Y,ARMOR_TYPE_B,25,1200,11000,40,50,100,100};
		int[] T4 =  {140,50,100,500,245,100,ATTACK_TYPE_Y,ARMOR_TYPE_B,35,2000,12000,49,50,100,200};
		int[] C1 =  {0,5,20,350,600,0,ATTACK_TYPE_X,ARMOR_TYPE_C,20,1000,0,0,0,0,0};
		int[] C2 =  {100,4,20,350,625,0,ATTACK_TYPE_X,ARMOR_TYPE_C,25,5500,0,25,50,100,20};
		int[] C3 =  {100,120,60,520,310,0,ATTACK_TYPE_Y,ARMOR_TYPE_C,25,6000,3000,25,50,100,200};
		int[] M1 =  {400,160,160,0,0,800,ATTACK_TYPE_Z,0,0,500,0,8,500,0,100};
		int[] M2 =  {400,240,240,0,0,800,ATTACK_TYPE_Z,0,0,500,0,8,500,0,100};
		int[] M3 =  {500,50,200,0,0,200,ATTACK_TYPE_Z,0,0,1000,2000,10,500,0,100};
		int[] M4 =  {600,20,240,0,0,600,ATTACK_TYPE_Z,0,0,1500,2400,12,500,0,100};
		int[] M5 =  {1000,50,400,0,0,800,ATTACK_TYPE_Z,0,0,2000,4000,20,500,0,100};
		int[] M6 =  {1500,75,600,0,0,50,ATTACK_TYPE_Z,0,0,3000,6000,30,500,0,100};
		int[] J1 = {0,15,60,240,600,90,ATTACK_TYPE_X,ARMOR_TYPE_A,20,0,0,10,50,100,25};
		int[] J2 = {0,80,80,260,400,90,ATTACK_TYPE_Y,ARMOR_TYPE_A,32,0,0,15,50,100,100};
		int[] J3 = {0,200,0,0,200,120,ATTACK_TYPE_Y,ARMOR_TYPE_C,40,0,0,20,50,100,100};
		
		// Hashtable.Add throws on a duplicate key, so each id may appear only once. Readers get
		// back an object that must be cast to int[]. Each stored array is a single shared
		// instance, so a write through any reader changes the data for all of them.
		ARMY_DATA.Add("E1",E1);
		ARMY_DATA.Add("E2",E2);
		ARMY_DATA.Add("E3",E3);
		ARMY_DATA.Add("T1",T1);
		ARMY_DATA.Add("T2",T2);
		ARMY_DATA.Add("T3",T3);
		ARMY_DATA.Add("T4",T4);
		ARMY_DATA.Add("T5",T5);
		ARMY_DATA.Add("T6",T6);
		ARMY_DATA.Add("F1",F1);
		ARMY_DATA.Add("F2",F2);
		ARMY_DATA.Add("F3",F3);
		ARMY_DATA.Add("F4",F4);
		ARMY_DATA.Add("F5",F5);
		ARMY_DATA.Add("C1",C1);
		ARMY_DATA.Add("C2",C2);
		ARMY_DATA.Add("C3",C3);
		ARMY_DATA.Add("M1",M1);
		ARMY_DATA.Add("M2",M2);
		ARMY_DATA.Add("M3",M3);
		ARMY_DATA.Add("M4",M4);
		ARMY_DATA.Add("M5",M5);
		ARMY_DATA.Add("M6",M6);
		ARMY_DATA.Add("J1",J1);
		ARMY_DATA.Add("J2",J2);
		ARMY_DATA.Add("J3",J3);
		
		
		// Each item row holds two ints. Within a group the first value is 1, 3, 6 and 10 times its
		// base (1250 gives 3750, 7500 and 12500), and the second rises by four per tier.
		int[] I1_1={1250,1};
		int[] I1_2={3750,5};
		int[] I1_3={7500,9};
		int[] I1_4={12500,13};
		
		int[] I2_1={1250,1};
		int[] I2_2={3750,5};
		int[] I2_3={7500,9};
		int[] I2_4={12500,13};
		
		int[] I3_1={1250,2};
		int[] I3_2={3750,6};
		int[] I3_3={7500,10};
		int[] I3_4={12500,14};
		
		int[] I4_1={1250,2};
		int[] I4_2={3750,6};
		int[] I4_3={7500,10};
		int[] I4_4={12500,14};
		
		int[] I5_1={2500,3};
		int[] I5_2={7500,7};
		int[] I5_3={15000,11};
		int[] I5_4={25000,15};
		
		int[] I6_1={3750,3};
		int[] I6_2={11250,7};
		int[] I6_3={22500,11};
		int[] I6_4={37500,15};
		
		int[] I7_1={5000,4};
		int[] I7_2={15000,8};
		int[] I7_3={30000,12};
		int[] I7_4={50000,16};
		
		int[] I8_1={3750,4};
		int[] I8_2={11250,8};
		int[] I8_3={22500,12};
		int[] I8_4={37500,16};
		
		ITEMS_DATA.Add("I1_1",I1_1);
		ITEMS_DATA.Add("I1_2",I1_2);
		ITEMS_DATA.Add("I1_3",I1_3);
		ITEMS_DATA.Add("I1_4",I1_4);
		ITEMS_DATA.Add("I2_1",I2_1);
		ITEMS_DATA.Add("I2_2",I2_2);
		ITEMS_DATA.Add("I2_3",I2_3);
		ITEMS_DATA.Add("I2_4",I2_4);
		ITEMS_DATA.Add("I3_1",I3_1);
		ITEMS_DATA.Add("I3_2",I3_2);
		ITEMS_DATA.Add("I3_3",I3_3);
		ITEMS_DATA.Add("I3_4",I3_4);
		ITEMS_DATA.Add("I4_1",I4_1);
		ITEMS_DATA.Add("I4_2",I4_2);
		ITEMS_DATA.Add("I4_3",I4_3);
		ITEMS_DATA.Add("I4_4",I4_4);
		ITEMS_DATA.Add("I5_1",I5_1);
		ITEMS_DATA.Add("I5_2",I5_2);
		ITEMS_DATA.Add("I5_3",I5_3);
		ITEMS_DATA.Add("I5_4",I5_4);
		ITEMS_DATA.Add("I6_1",I6_1);
		ITEMS_DATA.Add("I6_2",I6_2);
		ITEMS_DATA.Add("I6_3",I6_3);
		ITEMS_DATA.Add("I6_4",I6_4);
		ITEMS_DATA.Add("I7_1",I7_1);
		ITEMS_DATA.Add("I7_2",I7_2);
		ITEMS_DATA.Add("I7_3",I7_3);
		ITEMS_DATA.Add("I7_4",I7_4);
		ITEMS_DATA.Add("I8_1",I8_1);
		ITEMS_DATA.Add("I8_2",I8_2);
		ITEMS_DATA.Add("I8_3",I8_3);
		ITEMS_DATA.Add("I8_4",I8_4);
	}
	
	public static string[] iap_pack_id = {"1040633","1040635","1040636"};
	
	public static string[] leaderboardIds = 
	{
		"com.fenverix.rtshd.gc.okr",
		"com.fenverix.rtshd.gc.omr",
		"com.fenverix.rtshd.gc.ogr",
	};
		
	public static string iap_secret = "YOUR_IAP_SECRET";
	
	/// <summary>
	/// Counts the entries from index levelSelected down to 1 that match the Champion mode, which
	/// gives the level's position among that mode's levels; index 0 is never counted. Indices 1 to
	/// 4 hold 1, 1, 2, 1, so a mode stored as 1 yields 3 for levelSelected 4. levelSelected must be
	/// below level_mode's 27 entries.
	/// </summary>
	public static int GetChampionLevel(int levelSelected)
	{
		int result = 0;
		for(int i = levelSelected;i>0;i--)
		{
			if(level_mode[i] == (byte)GameController.BattleMode.Champion)
				result++;
		}
		return result;
	}
	
	/// <summary>
	/// Same backward count as GetChampionLevel, but it matches the Special mode instead.
	/// </summary>
	public static int GetSpecialLevel(int levelSelected)
	{
		int result = 0;
		for(int i = levelSelected;i>0;i--)
		{
			if(level_mode[i] == (byte)GameController.BattleMode.Special)
				result++;
		}
		return result;
	}
	
	
	
	//demo :1: champion mode 2:war mode 3:zombie mode 4:special mode
	public static byte[] level_mode = 
	{
		0,1,1,2,1,4,1,1,1,1,4,1,1,3,1,1,4,1,1,1,1,4,1,1,1,1,1,
	};
	
	/// <summary>
	/// The jagged table is built anew on each call, so callers get a fresh row they may change. lv
	/// is 1-based and must be between 1 and 20, because data[lv - 1] throws
	/// IndexOutOfRangeException outside that range.
	/// </summary>
	public static byte[] GetLevelStar(int lv)
	{
		byte[][] data={
			new byte[]{5,5,10},
			new byte[]{5,5,10},
			new byte[]{8,5,8},
			new byte[]{8,5,8},
			new byte[]{15,5,15},
			new byte[]{20,5,20},
			new byte[]{25,5,25},
			new byte[]{30,5,30},
			new byte[]{30,5,30},
			new byte[]{30,5,30},
			new byte[]{30,5,30},
			new byte[]{30,5,30},
			new byte[]{30,5,30},
			new byte[]{35,5,30},
			new byte[]{35,5,30},
			new byte[]{40,5,30},
			new byte[]{40,5,40},
			new byte[]{45,5,40},
			new byte[]{45,5,40},
			new byte[]{45,5,40},
	};
		return data[lv -1];
	}
}
