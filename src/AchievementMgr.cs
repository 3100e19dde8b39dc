/*
 * Keeps an in-memory flag for each achievement, indexed by its enum value, and passes popup title
 * and content to GameCenterBinding.
 */
using System;
using UnityEngine;

public class AchievementMgr
{
	public enum ACHIEVEMENT{
		WELCOME=1,
		STARTER,
		WIN_1_ONLINE,
		KILL_100,
		KILL_1000,
		WIN_IN_3,
		TIME_OVER_30,
		ALL_SUB_MISSION,
		ALL_CHANLENGE,
		LOST_IN_10,
		MASTER,
		ITEM_UNLOCK_ALL,
		ITEM_FULL_UPGRADE,
		ZOMBIE_HOLD_10,
		ZOMBIE_HOLD_30,
	};
	public bool[] ITEMS; 
	const byte ACHI_COUNT = 15;
	
	String ACH_ID = "rtt2.achieve.";
	public AchievementMgr ()
	{
		// Sized ACHI_COUNT + 1 because the enum starts at 1, so index 0 stays unused and
		// ZOMBIE_HOLD_30 (15) takes the last slot.
		ITEMS = new bool[ACHI_COUNT + 1];
		
		// Needs GameController._instance to exist before construction, because the prefix is
		// chosen from its device generation.
		if(GameController._instance.deviceGen == GameController.DeviceGen._hd)
			ACH_ID = "rtt2.achieve.";
		else
			ACH_ID = "rtt2.achieve.hd.";
	}
		
	public void ReportAchievement (ACHIEVEMENT achievementId)
	{
		Debug.Log ("Report Achievement :ACH_" + (byte)achievementId + " /// ACH_CONTENT_" + (byte)achievementId);
		ITEMS[(byte)achievementId] = true;	
	}

	public bool GetAchievement (ACHIEVEMENT achievementId)
	{
		return ITEMS[(byte)achievementId];	
	}
	
	public void PopInfo(string title,string content)
	{
		GameCenterBinding.popAchievement(title,content);
	}
}
