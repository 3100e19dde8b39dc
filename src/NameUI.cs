/*
 * A first-run name entry panel. It gives its labels the Inail font and localized text and focuses
 * the text field when loading completes. Tapping next stores the name, opens the country panel and
 * removes this panel.
 */
using UnityEngine;

public class NameUI : MonoBehaviour {
	public UITextField field;
	SpriteText label_input, label_ok, label_user_input ;

	void Awake() {
		label_input = transform.Find("Label_Input").GetComponent<SpriteText>() ;
		label_ok = transform.Find("Btn_Next/Label").GetComponent<SpriteText>() ;
		label_user_input = transform.Find("Input/Label_Input").GetComponent<SpriteText>() ;
		// ShowKeyboard is hooked only when a LOAD object exists.
		if(GameObject.Find("LOAD")) {
			GameObject.Find("LOAD").GetComponent<Loading>().loadComplete+= ShowKeyboard ;
		}
	}
	
	void Start() {
		if(GameController._instance.deviceGen == GameController.DeviceGen._1x) {
			Util.ResetUI(transform) ;
		}
		
		label_user_input.SetFont(GameController._instance.textAssetInail,GameController._instance.fontInailMat) ;
		label_input.SetFont(GameController._instance.textAssetInail,GameController._instance.fontInailMat) ;
		label_ok.SetFont(GameController._instance.textAssetInail,GameController._instance.fontInailMat) ;
		label_input.Text = GameController._instance.languageMgr.TextStrings["YOUR_NAME"] ;
		label_ok.Text = GameController._instance.languageMgr.TextStrings["OK"] ;
	}

	public void ShowKeyboard() {
		// A countryId of 0 marks a player with no country yet, the same test OutUIMgr.Start uses.
		if(Player._instance.countryId==0) {
			UIManager.instance.FocusObject = (IUIObject)field ;
		}
	}
	
	void OnTapNext() {
		// Only an empty string is rejected; whitespace-only names are accepted.
		if(field.Text==string.Empty) {
			return ;
		}
		Player._instance.playerName = field.Text ;
		
		OutUIMgr._instance.BringInCountry() ;
		// The panel is unregistered from the manager before it is destroyed.
		OutUIMgr._instance.panelMgr.RemoveChild(gameObject) ;
		Destroy(gameObject) ;
		
	
	}
	
}
