/*
 * A pausing help overlay that shows four localized control hints, fitted to the current language
 * and device generation, behind a tap-to-close mask. Awake caches the four labels, and Start then
 * sets their font, size, offsets and text before calling OnBringIn. OnBringIn slides a shared mask
 * in, hooks MaskTapDelegate and sets Time.timeScale to 0. A tap runs Dismiss, which unhooks the
 * delegate, hides the mask, dismisses this panel and sets timeScale back to 1. It then re-enables
 * the other in-game controls and ramps BaseBody.DOWN_FORCE back up.
 */
using UnityEngine;
using System.Collections;

public class InGameHelpPanelUI : MonoBehaviour {

	GameObject maskObj ;
	/// <summary>
	/// Index 0 holds the label under child "1" and index 3 the label under child "4"; Start relies
	/// on this mapping.
	/// </summary>
	SpriteText[] label_arr4;
	
	public InGameHelpPanelUI()
	{
	}
	
	void Awake () {
		label_arr4 = new SpriteText[4];
		for(int i=1;i<=4;i++) {
			// If a child named "1" to "4" is missing, Find returns null and this line throws.
			label_arr4[i-1] = transform.Find(i+"").GetComponentInChildren<SpriteText>() ;
		}
	}
	
	// Use this for initialization
	void Start () {
		for(int i=1;i<=4;i++) {
			// English gets size 26 with the Usaf font; every other language gets size 22 with the
			// Inail font.
			if(GameController._instance.languageMgr.GetLanguage () == LanguageType.en ) {
				label_arr4[i-1].characterSize = 26 ;
				Util.ConfigTextWithSourceSize(label_arr4[i-1], FontType.Usaf) ;
			} else {
				label_arr4[i-1].characterSize = 22 ;
				Util.ConfigTextWithSourceSize(label_arr4[i-1], FontType.Inail) ;
			}
		}
		// Non-English text on non-_1x devices gets small per-label horizontal nudges; _1x devices
		// take their own offsets below instead.
		if(GameController._instance.deviceGen!=GameController.DeviceGen._1x && GameController._instance.languageMgr.GetLanguage() != LanguageType.en) {
			label_arr4[0].transform.localPosition +=  Vector3.right *  - 10 ;
			label_arr4[1].transform.localPosition +=  Vector3.right *  1 ;
			label_arr4[2].transform.localPosition +=  Vector3.right *  - 18 ;
			label_arr4[3].transform.localPosition +=  Vector3.right *  28 ;
		}
		
		// On _1x devices the labels are upper-cased and shifted, then Util.ResetUI runs after those
		// shifts so it sees the final positions.
		if(GameController._instance.deviceGen==GameController.DeviceGen._1x) {
			label_arr4[0].Text =  GameController._instance.languageMgr.TextStrings["LEFT_BACK"].ToUpper();
			label_arr4[1].Text = GameController._instance.languageMgr.TextStrings["RIGHT_FORWARD"].ToUpper();
			label_arr4[2].Text = GameController._instance.languageMgr.TextStrings["DOWN_STOP"].ToUpper();
			label_arr4[3].Text = GameController._instance.languageMgr.TextStrings["CLICK_CHOOSE"].ToUpper();
			label_arr4[0].transform.localPosition +=  Vector3.right *  - 28 ;
			label_arr4[1].transform.localPosition +=  Vector3.right *  34 ;
			label_arr4[2].transform.localPosition +=  Vector3.right *  - 12 ;
			label_arr4[3].transform.localPosition +=  Vector3.right *  58 ;
			Util.ResetUI(transform);
		} else {
			label_arr4[0].Text =  GameController._instance.languageMgr.TextStrings["LEFT_BACK"] ;
			label_arr4[1].Text = GameController._instance.languageMgr.TextStrings["RIGHT_FORWARD"];
			label_arr4[2].Text = GameController._instance.languageMgr.TextStrings["DOWN_STOP"];
			label_arr4[3].Text = GameController._instance.languageMgr.TextStrings["CLICK_CHOOSE"];
		}
		OnBringIn() ;
	}
	
	public void OnBringIn() {
		if(maskObj==null) {
			// The mask is made only on the first call and kept in maskObj, so its parent and size
			// are set once.
			maskObj  = Instantiate(Resources.Load ("Prefab/GUI/Mask")) as GameObject ;
			maskObj.transform.parent = transform.parent ;
			if(GameController._instance.deviceGen == GameController.DeviceGen._hd) {
				// On _hd the size is a fixed 1024x768; elsewhere it is twice the screen in pixels,
				// so a 1136x640 screen gives 2272x1280.
				maskObj.GetComponent<UIButton>().SetSize(1024,768) ;
			} else {
				maskObj.GetComponent<UIButton>().SetSize(Screen.width*2, Screen.height*2) ;
			}
		}
		maskObj.SetActiveRecursively(true) ;
		// The mask starts 800 units up at z 130 and tweens to local y 0 in 0.2 s; ignoretimescale
		// lets it move even though timeScale drops to 0 below.
		maskObj.transform.localPosition = Vector3.forward * 130 + Vector3.up * 800;
		// Removing before adding keeps a single subscription when OnBringIn runs more than once.
		maskObj.GetComponent<UIButton>().RemoveInputDelegate( MaskTapDelegate ) ;
		maskObj.GetComponent<UIButton>().AddInputDelegate( MaskTapDelegate ) ;
		iTween.MoveTo(maskObj,iTween.Hash("y",0,"time",0.2f,"islocal",true, "ignoretimescale",true)) ;
		Time.timeScale = 0f ;
	}
	
	
	
	public void MaskTapDelegate(ref POINTER_INFO ptr) {
		// Only TAP closes the overlay; other pointer events are ignored.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			Dismiss() ;
		}
	}
	
	public void Dismiss() {
		maskObj.GetComponent<UIButton>().RemoveInputDelegate( MaskTapDelegate ) ;
		maskObj.transform.position = Vector3.up * 800;
		maskObj.SetActiveRecursively(false) ;
		GetComponent<UIPanel>().StartTransition( UIPanelManager.SHOW_MODE.DismissForward ) ;
		
		// UIMgr is null-checked, while the other singletons below are used directly.
		if(UIMgr._instance!=null) UIMgr._instance.EnableButtons() ;
		Time.timeScale = 1 ;
		TouchScript._instance.ifHideMiniBtn(false) ;
		TouchScript._instance.BlockTouch(false) ;
		PowerScript._instance.StopUpBtn() ;
		MiniMap._instance.BlockMiniMap(false) ;
		// StartCoroutine needs an active GameObject; when this one is inactive, DOWN_FORCE is left
		// where it is.
		if(gameObject.active) 
			StartCoroutine(RecoverDownForce()) ;
	}
	
	IEnumerator RecoverDownForce() {
		// The loop adds 1 per 0.01 s wait, so a value 5 below DOWN_FORCE_BACK takes five steps;
		// timeScale was set back to 1 above, so the waits advance.
		while(BaseBody.DOWN_FORCE<BaseBody.DOWN_FORCE_BACK) {
			yield return new WaitForSeconds(0.01f);
			BaseBody.DOWN_FORCE++ ;
		}
	}
	
	void Quit() {
		// Unlike Dismiss, this sets the force at once, does not hide the mask and does not dismiss
		// the panel.
		BaseBody.DOWN_FORCE = BaseBody.DOWN_FORCE_BACK ;
		Time.timeScale = 1 ;
		maskObj.GetComponent<UIButton>().RemoveInputDelegate( MaskTapDelegate ) ;
	}
}
