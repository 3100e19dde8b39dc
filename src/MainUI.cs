/*
 * The main menu panel, which loads its background and per-language title textures, reloads the
 * menu strings, swaps label fonts, places the logo and adjusts the layout for each device
 * generation. The three buttons in main_btns animate in through ScaleInAction and OnBringIn.
 * Choosing one calls DismissButton, which slides the other buttons away and tweens the chosen one.
 * iTween's oncomplete then calls one of the BringIn methods by name, which opens the next panel on
 * the parent UIPanelManager. From the scale resets, index 0 is campaign, 1 is profile and 2 is
 * shop. OnDestroy removes the loaded textures from the materials.
 */
using UnityEngine;
using EasyMotion2D;

public class MainUI : MonoBehaviour {
	/// <summary>
	/// When this material has no texture, the texture is loaded from
	/// "Atlas/&lt;resolutionAppend&gt;/&lt;material name&gt;".
	/// </summary>
	public Material MainUIBGMat ;
	/// <summary>
	/// This field is private and unserialized, so it starts as null and is loaded in each Awake.
	/// </summary>
	Material MainTitleMat ;
	public GameObject[] main_btns;
	SpriteText _label_campion, _label_upgrade, _label_profile, _label_version ;
	GameObject _obj_logo ;
	
	void Awake() {
		Debug.Log("MainUI Init"+GameController._instance) ;
		if(MainUIBGMat.mainTexture==null) {
			MainUIBGMat.mainTexture = Resources.Load ("Atlas/"+GameController._instance.resolutionAppend+"/"+MainUIBGMat.name)  as Texture ;
		}
		if(MainTitleMat==null) {
			// Every language, en included, loads its own title material; the logo prefab
			// below follows the same rule.
			if(GameController._instance.languageMgr.GetLanguage() == LanguageType.en) {
				// For English the path ends in "Titleen", because concatenating the enum uses its
				// name.
				MainTitleMat = Resources.Load ("Material/GUI/Out/Title"+LanguageType.en)  as Material ;
			} else {
				MainTitleMat = Resources.Load ("Material/GUI/Out/Title"+GameController._instance.languageMgr.GetLanguage())  as Material ;
			}
		}
		if(MainTitleMat.mainTexture==null) {
			MainTitleMat.mainTexture = Resources.Load ("Atlas/"+GameController._instance.resolutionAppend+"/"+MainTitleMat.name)  as Texture ;
		}
		
		// The strings are cleared and reloaded from "menuText" here, so the CAMPAIGN, STORE and
		// PROFILE lookups in Start find the current language.
		GameController._instance.languageMgr.ClearAllStrings() ;
		GameController._instance.languageMgr.ReadJsonFileWithStrings("menuText",GameController._instance.languageMgr.GetLanguage()) ;
		_label_campion = transform.Find("Sprite_1Campion/Label_Campion").GetComponent<SpriteText>() ;
		_label_upgrade = transform.Find("Sprite_3Upgrade/Label_Upgrade").GetComponent<SpriteText>() ;
		_label_profile = transform.Find("Sprite_2Profile/Label_Profile").GetComponent<SpriteText>() ;
		_label_version = transform.Find("Label_Version").GetComponent<SpriteText>() ;
		
		SpriteText[] texts = transform.GetComponentsInChildren<SpriteText>() ;
		foreach(SpriteText text in texts) {
			// The font is chosen by the sixth character of the current font's name: 'I' gives
			// Inail and anything else gives Usaf. A name shorter than six characters throws.
			if(text.font.name[5] == 'I') {
				text.SetFont(GameController._instance.textAssetInail, GameController._instance.fontInailMat) ;
			} else {
				text.SetFont(GameController._instance.textAssetUsaf, GameController._instance.fontUsafMat) ;
			}
		}
		
		if(GameController._instance.languageMgr.GetLanguage() == LanguageType.en) {
			_obj_logo = Instantiate(Resources.Load ("Prefab/GUI/Out/Title/Title1"+LanguageType.en)) as GameObject ;
		} else {
			_obj_logo = Instantiate(Resources.Load ("Prefab/GUI/Out/Title/Title1"+GameController._instance.languageMgr.GetLanguage()))  as GameObject ;
		}
		// Local (0,210,50) is set relative to the panel. Reparenting under BG then keeps that
		// world spot, because the parent setter preserves world position.
		_obj_logo.transform.parent = transform ;
		_obj_logo.transform.localPosition = new Vector3(0,210,50) ;
		_obj_logo.transform.parent = transform.Find("BG") ;

		if(GameController._instance.deviceGen == GameController.DeviceGen._1x) {
			// ResetUI runs before the version label is placed, so that position is set after the
			// reset.
			Util.ResetUI(transform) ;
			_label_version.transform.localPosition = new Vector3(210,-140,50) ;
		} else if(GameController._instance.deviceGen == GameController.DeviceGen._2x) {
			_label_version.transform.localPosition = new Vector3(430,-275,50) ;
			transform.Find("BG").GetComponent<SimpleSprite>().SetSize( 960*GameController._instance.bgResolutionRatio, 640*GameController._instance.bgResolutionRatio ) ;
			// With bgResolutionRatio 1.2, the background becomes 1152x768 and the logo y becomes
			// 210+320*0.2/2 = 242.
			_obj_logo.transform.localPosition = new Vector3(0,210+320*(GameController._instance.bgResolutionRatio-1)/2,-100) ;
		} else if(GameController._instance.deviceGen == GameController.DeviceGen._kindle ) {
			transform.Find("BG").Translate(Vector3.up*10) ;
			transform.Find("BG").GetComponent<SimpleSprite>().SetSize( 1080, 720) ;
			_obj_logo.transform.localPosition = new Vector3(0,225,-100) ;
			_label_version.transform.localPosition = new Vector3(470,-265,50) ;
			// Only the y of each button changes; x and z keep their prefab values.
			for(int i=0;i<main_btns.Length; i++) {
				Vector3 pos = main_btns[i].transform.localPosition ;
				pos.y = -58 ;
				main_btns[i].transform.localPosition = pos ;
			}
		} else if(GameController._instance.deviceGen == GameController.DeviceGen._hd) {
			transform.Find("BG").GetComponent<SimpleSprite>().SetSize( 1020, 680) ;
			transform.Find("BG").Translate(Vector3.up*20) ;
			_obj_logo.transform.localPosition = new Vector3(0,220,-100) ;
			_label_version.transform.localPosition = new Vector3(380,-275,50) ;
			for(int i=0;i<main_btns.Length; i++) {
				Vector3 pos = main_btns[i].transform.localPosition ;
				pos.y = -45 ;
				main_btns[i].transform.localPosition = pos ;
			}
		}
		
	}
	
	// Use this for initialization
	void Start () {
		_label_campion.Text = GameController._instance.languageMgr.TextStrings["CAMPAIGN"] ;
		_label_upgrade.Text = GameController._instance.languageMgr.TextStrings["STORE"] ;
		_label_profile.Text = GameController._instance.languageMgr.TextStrings["PROFILE"] ;
	}
	
	void OnDestroy() {
		// MainUIBGMat is a shared asset, so clearing its texture makes the next Awake load it
		// again.
		MainUIBGMat.mainTexture = null ;
		if(MainTitleMat!=null ) {
			MainTitleMat.mainTexture = null ;
		}
		MainTitleMat = null ;
	}
	
	public void ScaleInAction() {
		for(int i=0;i<main_btns.Length; i++) {
			// Each button starts at world z -30 at double scale.
			Vector3 pos = main_btns[i].transform.position ;
			pos.z = -30 ;
			main_btns[i].transform.position = pos ;
			main_btns[i].transform.localScale = Vector3.one*2 ;
			// The delay 0.2+0.15*i staggers the buttons at 0.2, 0.35 and 0.5 s; each moves to z 60
			// in 0.5 s and shrinks to scale 1 in 1 s.
			iTween.MoveTo(main_btns[i],iTween.Hash("z",60,"time",0.5f,"delay",0.2f+0.15f*i)) ;
			iTween.ScaleTo(main_btns[i], iTween.Hash("x",1,"y",1,"time",1f,"delay",0.2f+0.15f*i)) ;
		}
	}
	
	public void OnBringIn() {
		iTween.FadeTo(transform.Find("BG").gameObject ,1,0.5f) ;
		// These targets are world x (no islocal): -190*gameResolution, 0 and +190*gameResolution.
		// At least three buttons are needed.
		iTween.MoveTo(main_btns[0],iTween.Hash("x", GameController._instance.gameResolution*(-95*2),"time",0.5f,"delay",0.5f)) ;
		iTween.MoveTo(main_btns[1],iTween.Hash("x",0,"time",0.5f,"delay",0.5f)) ;
		iTween.MoveTo(main_btns[2],iTween.Hash("x", GameController._instance.gameResolution*(95*2) ,"time",0.5f,"delay",0.5f)) ;
		
		main_btns[0].GetComponent<UIButton>().controlIsEnabled = true ;
		main_btns[1].GetComponent<UIButton>().controlIsEnabled = true ;
		main_btns[2].GetComponent<UIButton>().controlIsEnabled = true ;
		
		GameController._instance.HideBanner(true) ;
	}
	
	
	void PlayCampion() {
		GameController._instance.battleMode = GameController.BattleMode.Champion ;
		// The completion name must match a method on this GameObject, because iTween calls it by
		// string.
		DismissButton(0,"BringInCampionPanel") ;
	}
	
	void PlayerShop() {
		DismissButton(2,"BringInShop") ;
	}
	
	void PlayProfile() {
		DismissButton(1,"BringInProfile") ;
	}
	
	void DismissButton(int index, string completeMethod) {
		OutUIMgr._instance.PlaySwitchAudio() ;
		// The off-screen distance is 600*gameResolution, or a fixed 800 on _kindle and _2x.
		float posX = GameController._instance.gameResolution*300*2 ;
		if(GameController._instance.deviceGen == GameController.DeviceGen._kindle||GameController._instance.deviceGen == GameController.DeviceGen._2x) posX = 800 ;
		for(int i=0;i<main_btns.Length;i++){
			// Buttons before the chosen one leave to the left and buttons after it leave to the
			// right. The delay 0.05*(5-i) gives 0.25, 0.2 and 0.15 s, so higher indices leave
			// first.
			if(i<index) {
				iTween.MoveTo(main_btns[i],iTween.Hash("x",-posX, "time",0.4f, "delay",0.05f*(5-i))) ;
			} else if(i>index) {
				iTween.MoveTo(main_btns[i],iTween.Hash("x",posX, "time",0.4f, "delay",0.05f*(5-i))) ;
			}
			// Every button is disabled, the chosen one included; OnBringIn enables them again.
			main_btns[i].GetComponent<UIButton>().controlIsEnabled = false ;
		}
		// The chosen button grows to 1.5 over 0.3 s, slides left after 0.4 s and then fires
		// completeMethod. The background fades to alpha 0 starting at 0.5 s.
		iTween.MoveTo(main_btns[index],iTween.Hash("x",-posX,"time",0.6f,"delay",0.4f,"oncomplete",completeMethod,"oncompletetarget",gameObject)) ;
		iTween.ScaleTo(main_btns[index], iTween.Hash("x",1.5f,"y",1.5f,"time",0.3f)) ;
		iTween.FadeTo(transform.Find("BG").gameObject, iTween.Hash("alpha",0f,"delay",0.5f,"time",0.2f)) ;
	}
	
	void BringInCampionPanel()  {
		// This undoes the 1.5 scale set in DismissButton.
		main_btns[0].transform.localScale = Vector3.one ;
		// The target panel is found by name among this panel's siblings, brought in and then given
		// its setup call.
		transform.parent.GetComponent<UIPanelManager>().BringIn("BattlePanel") ;
		transform.parent.Find("BattlePanel").GetComponent<BattleUI>().OnBringIn() ;
	}
	
	void BringInProfile() {
		main_btns[1].transform.localScale = Vector3.one ;
		transform.parent.GetComponent<UIPanelManager>().BringIn("InfoPanel") ;
		transform.parent.Find("InfoPanel").GetComponent<ProfileUI>().Init() ;
	}
	
	void BringInShop() {
		main_btns[2].transform.localScale = Vector3.one ;
		transform.parent.GetComponent<UIPanelManager>().BringIn("ShopPanel") ;
		transform.parent.Find("ShopPanel").GetComponent<ShopUI>().GetIn() ;
	}
}
