using UnityEngine;

/// <summary>
/// The win or lose panel shown when a battle ends: it turns TeamA's counters into the commander
/// exp earned (_expAdd, which CammanderUI animates from the exp held before), records the result
/// in the player's progress and reports the battle.
/// </summary>
public class GameEndUI : MonoBehaviour {
	public int _expAdd;
	
	/// <summary>
	/// A won campaign level is marked done and opens the level after it on the level map; an
	/// online battle counts as a win or a loss.
	/// </summary>
	public void Init(bool ifWin) {
		TeamA team = TeamA._instance;
		_expAdd = Mathf.RoundToInt(team.expAdd);
		FlurryManager.ReportGameEnd(Time.timeSinceLevelLoad, team.unitsKilled, team.unitsLost, ifWin, -1, team.pillboxChangeState);
		GetComponentInChildren<CammanderUI>().StartUI();
		
		Player player = Player._instance;
		player.exp += _expAdd;
		player.killed += team.unitsKilled;
		if(GameController._instance.battleMode == GameController.BattleMode.Online) {
			if(ifWin) {
				player.win_online++;
			} else {
				player.lose_online++;
			}
		} else if(ifWin) {
			if(player.levels[player.level_Selected] < (byte)BaseData.LEVEL.DONE_0_0_0) {
				player.levels[player.level_Selected] = (byte)BaseData.LEVEL.DONE_0_0_0;
			}
			if(player.level_Selected + 1 < BaseData.MAX_SAVE_LEVEL && player.levels[player.level_Selected + 1] == (byte)BaseData.LEVEL.LOCK) {
				player.levels[player.level_Selected + 1] = (byte)BaseData.LEVEL.NEW;
			}
		}
		player.Save();
	}
}
