/*
 * A scene-level menu controller, reachable through the static _instance, that sets the UI camera
 * for each device generation. In Start it picks the first panel: Name and Country for a player
 * with countryId 0, Battle or Deploy on returning to the "Main" scene, and Main otherwise. When a
 * LOAD object exists, the music and the deferred panels wait for its FadeOn event. The IAP,
 * network and country panels are instantiated from Resources on first use and cached in fields.
 * Other menus call PlaySwitchAudio, PopIAP and BringInCountry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EasyMotion2D;

public class OutUIMgr : MonoBehaviour {
	public static OutUIMgr _instance ;
	public UIPanelManager panelMgr ;
	AudioClip switchClip ;
	GameObject iap_panel ;
	GameObject net_panel ;
	GameObject country_panel ;
	
	void Awake() {
		if(_instance!=null || _instance!=this) {
			Destroy(_instance) ;
		}
		_instance = this ;
		panelMgr = GetComponent<UIPanelManager>() ;

        // Orthographic sizes are 160 on _1x, 320 on _2x and 360 otherwise; _kindle uses 300 with a
        // fixed width of 1024 and no aspect adjustment.
        EasyMotion2D.Camera2D in_cam = GameObject.Find("UI").GetComponent<Camera2D>();
        if(GameController._instance.deviceGen == GameController.DeviceGen._1x){
            in_cam.autoAdjustAspect = true;
            in_cam.stretchMode = Camera2DStretchMode.Stretch;
            in_cam.orthographicSize = 160;
        }else if(GameController._instance.deviceGen == GameController.DeviceGen._2x){
            in_cam.autoAdjustAspect = true;
            in_cam.stretchMode = Camera2DStretchMode.Stretch;
            in_cam.orthographicSize = 320;
        }else if(GameController._instance.deviceGen == GameController.DeviceGen._kindle){
            in_cam.autoAdjustAspect = false;
            in_cam.orthographicSize = 300;
            in_cam.screenWidth = 1024;
        }else{
            in_cam.autoAdjustAspect = true;
            in_cam.stretchMode = Camera2DStretchMode.Stretch;
            in_cam.orthographicSize = 360;
        }
	}
	
	// Use this for initialization
	void Start () {
		
		Loading load = null ;
		if(GameObject.Find("LOAD")) {
			load = GameObject.Find("LOAD").GetComponent<Loading>() ;
			// Music waits for the fade whenever LOAD exists, whatever panel opens.
			load.FadeOn += PlayBGMusic ;
		}
		

		if(Player._instance.countryId==0) {
			// The name panel opens at once, while the country panel is only created a second
			// later, off-screen and not brought in.
			StartCoroutine(InitNamePanel()) ;
			StartCoroutine(InitCountryPanel()) ;
		} else if(GameController._instance.scene_to_load=="Main") {
			if(GameController._instance.battleMode==GameController.BattleMode.None) {
				panelMgr.BringIn("BattlePanel") ;
				panelMgr.transform.Find("BattlePanel").GetComponent<BattleUI>().OnBringIn() ;
			}
			else {
				// Without a loader, the panel opens immediately; otherwise it waits for FadeOn.
				if(load==null) BringInDeployPanel() ;
				else load.FadeOn += BringInDeployPanel ;
			}
		} else {
			if(load==null) BringInMainPanel() ;
			else load.FadeOn += BringInMainPanel ;
		}
	}
	
	void PlayBGMusic() {
		if(Player._instance.ifMusicOn ) {
			So.und.playBGMusic(Resources.Load("Sound/12_BGMusic/Out") as AudioClip, 1, true) ;
		}
	}
	
	public void PlaySwitchAudio() {
		if(!Player._instance.ifSoundOn){
            return;
        }
        // The clip is loaded once and cached, while the sound setting is checked on every call.
        if(switchClip==null) switchClip = Resources.Load("Sound/11_UI/Switch") as AudioClip ;
		So.und.playSound(switchClip) ;			
	}
	
	public void PopIAP() {
		if(iap_panel==null) {
			iap_panel = Instantiate(Resources.Load("Prefab/GUI/IAPPanel")) as GameObject ;
			iap_panel.transform.parent = _instance.transform ;
			iap_panel.name = "IAPPanel" ;
		}
		
		// The IAP panel is not registered with panelMgr; it is shown by dismissing the current
		// panel back and bringing the IAP panel in forward.
		panelMgr.CurrentPanel.StartTransition( UIPanelManager.SHOW_MODE.DismissBack ) ;
		iap_panel.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.BringInForward) ;
	}

	void GotoOnline() {
		GameController._instance.HideBanner(true) ;
		GameController._instance.battleMode = GameController.BattleMode.Online ;
		if(net_panel==null) {
			net_panel = Instantiate(Resources.Load("Prefab/GUI/Out/NetworkPanel")) as GameObject ;
			net_panel.name = "NetworkPanel" ;
			net_panel.transform.parent = transform ;
			net_panel.transform.localPosition = Vector3.forward*1000 ;
			// The network panel is registered so BringIn can find it by name.
			panelMgr.AddChild(net_panel) ;
		}
		panelMgr.BringIn("NetworkPanel") ;
		Server._instance.DoRefresh() ;
	}
	
	void BringInMainPanel() {
		panelMgr.BringIn("MainPanel") ;
		panelMgr.transform.Find("MainPanel").GetComponent<MainUI>().ScaleInAction() ;
	}
	
	void BringInBattlePanel() {
		panelMgr.BringIn("BattlePanel") ;
		panelMgr.transform.Find("BattlePanel").GetComponent<BattleUI>().OnBringIn() ;
	}
	
	void BringInDeployPanel() {
		panelMgr.BringIn("DeployPanel") ;
		panelMgr.transform.Find("DeployPanel").GetComponent<DeployUI>().OnBringIn() ;
	}
	
	
	IEnumerator InitCountryPanel() {
	
		// If BringInCountry ran during this second, country_panel already exists and nothing is
		// created.
		yield return new WaitForSeconds(1) ; 
		if(country_panel==null) {
			country_panel = Instantiate(Resources.Load("Prefab/GUI/Out/CountryPanel")) as GameObject ;
			country_panel.name = "CountryPanel" ;
			country_panel.transform.parent = transform ;
			country_panel.transform.localPosition = Vector3.up*1000 ;
			panelMgr.AddChild(country_panel) ;
		}
	}
	IEnumerator InitNamePanel() {
		GameObject name_panel = Instantiate(Resources.Load("Prefab/GUI/Out/NamePanel")) as GameObject ;
		name_panel.transform.parent = transform ;
		name_panel.name = "NamePanel" ;
		name_panel.transform.localPosition = Vector3.up*1000 ;
		panelMgr.AddChild(name_panel) ;
		panelMgr.BringIn("NamePanel") ;
		yield return null ;
	}
	
	public void BringInCountry() {
		if(country_panel==null) {
			country_panel = Instantiate(Resources.Load("Prefab/GUI/Out/CountryPanel")) as GameObject ;
			country_panel.name = "CountryPanel" ;
			country_panel.transform.parent = transform ;
			country_panel.transform.localPosition = Vector3.forward*1000 ;
			panelMgr.AddChild(country_panel) ;
			// A newly created panel is only brought in; an existing one also gets
			// CountryUI.OnBringIn.
			panelMgr.BringIn("CountryPanel", UIPanelManager.MENU_DIRECTION.Forwards) ;
		}
	else {
			panelMgr.BringIn("CountryPanel", UIPanelManager.MENU_DIRECTION.Forwards) ;
			country_panel.GetComponent<CountryUI>().OnBringIn() ;
		}
	}
	

	
	void OnDestroy() {
		iap_panel = null ;
		net_panel = null ;
		switchClip = null ;
		_instance = null ;
	}
	
	#region GameCenter
	void SetPlayerId() {
	}
	
	void ScoreLoaded(List<GameCenterScore> scores) {
		// player_rank ends as the rank of the last score; an empty list leaves it unchanged.
		foreach(GameCenterScore g in scores) {
			Player._instance.player_rank = g.rank;
		}
	}
	#endregion
}
