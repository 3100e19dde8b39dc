using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The computer's side: faces left (direction -1) on layer "B", led by the commander of the battle
/// mode. Its country is set in the scene, or comes from the online opponent's row kept by
/// InitRobotInfo.
/// </summary>
public class TeamB : BaseTeam {
	public static TeamB _instance;
	/// <summary>
	/// Mask of the enemy layer "A", which this side's units scan and hit.
	/// </summary>
	public static ushort hitLayer;
	
	// The online opponent chosen in the player list, kept until its battle starts. Army, super
	// and skill slots are "name,level" entries joined by '&'.
	private static int robotLevel;
	private static string robotArmy;
	private static string robotSuper;
	private static string robotSkill;
	private static int robotCountry;
	
	public override void InitTeam() {
		_instance = this;
		direction = -1;
		teamLayer = (byte)LayerMask.NameToLayer("B");
		teamLayerVal = (ushort)(1 << teamLayer);
		hitLayer = (ushort)(1 << LayerMask.NameToLayer("A"));
		StartCommander();
		buff.AddCountryBuff(countryId);
	}
	
	/// <summary>
	/// The commander the battle mode needs: the online opponent's RobotAI, EndlessAI for the
	/// zombie nights, BaseAI for the campaign and special levels; training has none.
	/// </summary>
	private void StartCommander() {
		switch(GameController._instance.battleMode) {
			case GameController.BattleMode.Online:
				countryId = (byte)robotCountry;
				gameObject.AddComponent<RobotAI>().Init(robotLevel, robotArmy, robotSuper, robotSkill);
				break;
			case GameController.BattleMode.Zombie:
				gameObject.AddComponent<EndlessAI>();
				break;
			case GameController.BattleMode.Champion:
			case GameController.BattleMode.Special:
				gameObject.AddComponent<BaseAI>();
				break;
		}
	}
	
	void OnDestroy() {
		_instance = null;
	}
	
	/// <summary>
	/// Keeps an online opponent's row; country is 1-based, as Player.countryId.
	/// </summary>
	public static void InitRobotInfo(int level, string slotArmy, string slotSuper, string slotSkill, int country) {
		robotLevel = level;
		robotArmy = slotArmy;
		robotSuper = slotSuper;
		robotSkill = slotSkill;
		robotCountry = country;
	}
	
	/// <summary>
	/// Skill cards for an opponent whose row has none: SLOTS_SKILL_INITIAL_CNT different skills
	/// I1..I8, each at a level 1 to 4, as "name,level" entries joined by '&'.
	/// </summary>
	public static string genSkillCardInOnline() {
		List<string> names = new List<string>();
		for(int i = 1; i <= 8; i++) {
			names.Add("I" + i);
		}
		string cards = string.Empty;
		for(int i = 0; i < BaseData.SLOTS_SKILL_INITIAL_CNT; i++) {
			int index = Random.Range(0, names.Count);
			if(i > 0) {
				cards += "&";
			}
			cards += names[index] + "," + Random.Range(1, 5);
			names.RemoveAt(index);
		}
		return cards;
	}
	
	/// <summary>
	/// The online opponent's skills as "I1_2" entries (name, '_', level) joined by '&', or null
	/// when this battle's opponent has none.
	/// </summary>
	public static string getSkillStr() {
		if(GameController._instance.battleMode != GameController.BattleMode.Online
			|| robotSkill == null || robotSkill.IndexOf(',') == -1) {
			return null;
		}
		return robotSkill.Replace(',', '_');
	}
	
	/// <summary>
	/// The battle is over: the commander on this side stops its waves, outposts and supers.
	/// </summary>
	public void OnEnd() {
		foreach(MonoBehaviour mb in GetComponents<MonoBehaviour>()) {
			mb.CancelInvoke();
			mb.StopAllCoroutines();
		}
	}
}
