//this Flurry Manager is for report data
using System.Collections.Generic;
using UnityEngine;

public class FlurryManager
{
	public FlurryManager ()
	{
	
	}
	
	/// <summary>
	/// Reports the IAP.
	/// </summary>
	/// <param name='iapType'>
	/// Iap type.
	/// </param>
	public static void ReportIAP(string iapType)
	{
		// SESSION_TIME is whole minutes since the app started, rounded with Mathf.Round. For
		// example, Time.time of 200 seconds gives 3.33, reported as "3".
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict.Add("IAP_TYPE",iapType);	
		dict.Add("PLAYER_LV",Util.GetCommanderLevel(Player._instance.exp).ToString());
		dict.Add("SESSION_TIME",Mathf.Round(Time.time/60).ToString());
		FlurryAgent.Instance.logEvent("IAP_EVENT",dict);
	}
	
	public static void ReportGameEnd(float totalTime,int killed,int lost,bool ifWin,int medalIndex,byte _pillboxChangeState)
	{
		// Sends two events from one dictionary. First it sends a "GAME" summary, then it clears
		// the dictionary and sends a second event named by gameTag that adds kill, loss and
		// STAY_CLICK counts. Champion and Special tags carry the level's position within its mode
		// from BaseData.
		int level_selected = Player._instance.level_Selected;
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict.Add("COUNTRY",Player._instance.countryId.ToString());
		GameController.BattleMode mode = ((GameController.BattleMode)BaseData.level_mode[level_selected]);
		string gameTag = null;
		switch(mode)
		{
			case GameController.BattleMode.Champion:
				gameTag = "Level_"+BaseData.GetChampionLevel(level_selected);
				break;
			case GameController.BattleMode.Online:
				gameTag = "ONLINE";
				break;
			case GameController.BattleMode.Zombie:
				gameTag = "ZOMBIE";
				break;
			case GameController.BattleMode.Special:
				gameTag = "Special_"+BaseData.GetSpecialLevel(level_selected);
				break;
			case GameController.BattleMode.Train:
				gameTag = "Train";
				break;
		}
		dict.Add("GAME_LEVEL", gameTag);
		// The time is taken modulo one hour before converting to minutes. For example, 4000
		// seconds becomes 400, then 6.67, which rounds to "7".
		dict.Add("GAME_TIME", Mathf.RoundToInt(totalTime %3600/60).ToString());
		dict.Add("PLAYER_LV",Util.GetCommanderLevel(Player._instance.exp).ToString());
		dict.Add("GAME_RESULT", ifWin?"WIN":"LOSE");
		// A medalIndex of -1 leaves out MEDAL. Any other value indexes the four labels, so it must
		// be between 0 and 3.
		if(medalIndex != -1)
		{
			string[] levels = new string[]{"NONE","Lv1","Lv2","Lv3"};
			dict.Add("MEDAL",levels[medalIndex]);
		}
		FlurryAgent.Instance.logEvent("GAME",dict);
		dict.Clear();
		dict.Add("GAME_TIME", Mathf.RoundToInt(totalTime%3600 /60).ToString());
		dict.Add("PLAYER_LV",Util.GetCommanderLevel(Player._instance.exp).ToString());
		dict.Add("GAME_RESULT", ifWin?"WIN":"LOSE");
		dict.Add("KILL", killed.ToString());
		dict.Add("LOST", lost.ToString());
		dict.Add("STAY_CLICK", _pillboxChangeState.ToString());
		if(medalIndex != -1)
		{
			string[] levels = new string[]{"NONE","Lv1","Lv2","Lv3"};
			dict.Add("MEDAL",levels[medalIndex]);
		}
		FlurryAgent.Instance.logEvent(gameTag,dict);
	}
	
	public static void ReportIntoStore()
	{
		FlurryAgent.Instance.logEvent("GOTO_STORE");
	}
	
	public static void ReportIntoSkill()
	{
		FlurryAgent.Instance.logEvent("GOTO_STORE_CARD");
	}
	
	public static void UpgradeUnit()
	{
		FlurryAgent.Instance.logEvent ("Upgrade_Unit");
	}
	
	public static void DoubleClickUpgrade()
	{
		FlurryAgent.Instance.logEvent ("Double_Click_Upgrade");
	}
	public static void ClickRank()
	{
		FlurryAgent.Instance.logEvent ("Click_Rank");
	}
	
	public static void ClickAchievement()
	{
		FlurryAgent.Instance.logEvent ("Click_Achievement");
	}
	
	public static void ReportCards(BaseCard[] cards)
	{
		// Only the Champion, Online, Zombie and Special modes are reported; any other mode returns
		// before anything is logged. Each card adds one entry keyed by its cardName, so two cards
		// with the same name make Dictionary.Add throw.
		int level_selected = Player._instance.level_Selected;
		GameController.BattleMode mode = ((GameController.BattleMode)BaseData.level_mode[level_selected]);
		string gameTag = null;
		switch(mode)
		{
			case GameController.BattleMode.Champion:
				gameTag = "Level_"+BaseData.GetChampionLevel(level_selected);
				break;
			case GameController.BattleMode.Online:
				gameTag = "ONLINE";
				break;
			case GameController.BattleMode.Zombie:
				gameTag = "ZOMBIE";
				break;
			case GameController.BattleMode.Special:
				gameTag = "Special_"+BaseData.GetSpecialLevel(level_selected);
				break;
			default:
				return;
		}
		Dictionary<string, string> dict = new Dictionary<string, string>();
		foreach(BaseCard card in cards)
		{
			dict.Add(card.cardName, "Lv"+card.level.ToString());
		}
		dict.Add ("CARD_CNT",cards.Length.ToString());
		FlurryAgent.Instance.logEvent(gameTag,dict);
	}
}
