using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The queue of unit builds the player asked for while their button could not build: it is
/// drained in order, first asked first built, whenever power grows or a button gets ready.
/// </summary>
public class BuildListControler {
	private static BuildListControler _instance;
	
	private Dictionary<string, Item> items = new Dictionary<string, Item>();
	private List<string> buildNames = new List<string>();
	private List<string> waitList = new List<string>();
	
	public static BuildListControler GetBuildListControler() {
		if(_instance == null) {
			_instance = new BuildListControler();
		}
		return _instance;
	}
	
	/// <summary>
	/// Forgets the last battle's buttons and queue.
	/// </summary>
	public static void ClearData() {
		_instance = null;
	}
	
	public void AddBuildItem(Item item) {
		items[item.itemCode] = item;
	}
	
	/// <summary>
	/// The codes of the battle's build buttons that show a waiting count.
	/// </summary>
	public void SetBuildNames(List<string> names) {
		buildNames = names;
		RefreshWaitCnt();
	}
	
	/// <summary>
	/// Queues a tap on one of the army row's buttons (the codes given to SetBuildNames) that could
	/// not build; a super's button is not queued.
	/// </summary>
	public void BuildNameBeClicked(string itemCode) {
		if(!buildNames.Contains(itemCode) || !items.ContainsKey(itemCode)) {
			return;
		}
		waitList.Add(itemCode);
		RefreshWaitCnt();
	}
	
	/// <summary>
	/// Builds from the head of the queue until one cannot build yet; that one and those after it
	/// wait for the next try.
	/// </summary>
	public void TryToBuild() {
		while(waitList.Count > 0 && items[waitList[0]].DoBuild(true)) {
			waitList.RemoveAt(0);
		}
		RefreshWaitCnt();
	}
	
	private void RefreshWaitCnt() {
		foreach(string name in buildNames) {
			Item item;
			if(items.TryGetValue(name, out item)) {
				item.RefreshWaitBuildCnt(waitList.FindAll(code => code == name).Count);
			}
		}
	}
}
