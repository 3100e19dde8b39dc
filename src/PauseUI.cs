/*
 * Pause menu that freezes the game, slides in a blocking mask and offers resume, replay and quit.
 * Awake loads the atlas texture and finds the labels, and Start localizes them and calls
 * OnBringIn, which sets Time.timeScale to 0. Resume, Replay and Quit each set the time scale back
 * to 1. The material's texture is loaded on demand and cleared in OnDestroy.
 */
using UnityEngine;
using System.Collections;

public class PauseUI : MonoBehaviour
{

	public Material pauseUIMat;

	SpriteText title;
	SpriteText label_resume;
	SpriteText label_replay;
	SpriteText label_quit;

    Vector3 prevVec;
    GameObject maskObj;
    void Awake()
    {
        // The texture is loaded from Atlas/<resolutionAppend>/<material name> only when the
        // material has none assigned.
        if(pauseUIMat.mainTexture ==null){
			pauseUIMat.mainTexture = Resources.Load("Atlas/"+GameController._instance.resolutionAppend+"/" 	+ pauseUIMat.name) as Texture;
		}
        title = transform.Find("Title").GetComponent<SpriteText>();
        label_resume = transform.Find("Btn_Resume").GetComponentInChildren<SpriteText>();
        label_replay = transform.Find("Btn_Replay").GetComponentInChildren<SpriteText>();
        label_quit = transform.Find("Btn_Quit").GetComponentInChildren<SpriteText>();
    }
	// Use this for initialization
	void Start()
	{
		if(GameController._instance.deviceGen==GameController.DeviceGen._1x){
		Util.ResetUI(transform);}
		SpriteText[] labels = transform.GetComponentsInChildren<SpriteText>();
		foreach(SpriteText label in labels)
		{
			if(label.font.name[5]=='I'){
				label.SetFont(GameController._instance.textAssetInail, GameController._instance.fontInailMat);
			}
			
			else{
				label.SetFont(GameController._instance.textAssetUsaf, GameController._instance.fontUsafMat);
			}
		}
		title.Text = GameController._instance.languageMgr.TextStrings["PAUSE"];
		label_resume.Text = GameController._instance.languageMgr.TextStrings["RESUME"];
		label_replay.Text = GameController._instance.languageMgr.TextStrings["REPLAY"];
		label_quit.Text = GameController._instance.languageMgr.TextStrings["QUIT"];
	    OnBringIn();
     }
	
	void OnDestroy()
	{
		pauseUIMat.mainTexture = null;
	}
	

	public void OnBringIn()
	{
        // The mask is created once and parented next to this panel. HD devices use a 1024 by 768
        // size, and other devices use twice the screen size.
        if (maskObj == null)
        {
            maskObj = Instantiate(Resources.Load("Prefab/GUI/Mask")) as GameObject;
            maskObj.transform.parent = transform.parent;

            if (GameController._instance.deviceGen==GameController.DeviceGen._hd)
            {
                maskObj.GetComponent<UIButton>().SetSize(1024, 768);
            }
            else
            {
                maskObj.GetComponent<UIButton>().SetSize(Screen.width * 2, Screen.height * 2);
            }
        }

        // In Special battle mode the replay button is destroyed and quit takes its place. Setting
        // label_replay to null stops this from running again on later calls.
        if (GameController._instance.battleMode == GameController.BattleMode.Special && label_replay!=null)
        {
            label_quit.transform.parent.localPosition = label_replay.transform.parent.localPosition;
            Destroy(label_replay.transform.parent.gameObject);
            label_replay = null;
        }
		maskObj.SetActiveRecursively(true);
        maskObj.transform.localPosition = Vector3.forward * 130 + Vector3.up * 800;
        // The tween ignores the time scale because timeScale is set to 0 on the next line;
        // otherwise the mask would not move.
        iTween.MoveTo(maskObj, iTween.Hash("y", 0, "time", .2f, "islocal", true,"ignoretimescale",true));
	    Time.timeScale = 0;
	}

    void Resume()
    {
        maskObj.transform.position = Vector3.up*800;
        maskObj.SetActiveRecursively(false);
        
		GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
     
        UIMgr._instance.EnableButtons();
		Time.timeScale = 1;
		TouchScript._instance.ifHideMiniBtn(false);
		TouchScript._instance.BlockTouch(false);
		PowerScript._instance.StopUpBtn();
		MiniMap._instance.BlockMiniMap(false);
		// DOWN_FORCE is ramped back up over time rather than restored at once.
		StartCoroutine(RecoverDownForce());
    }
	
	/// <summary>
	/// Adds 1 to DOWN_FORCE about every 0.01 s of scaled time until it reaches DOWN_FORCE_BACK, so
	/// a gap of 30 takes 30 steps. It ends at once if the value is already there.
	/// </summary>
	IEnumerator RecoverDownForce()
	{
		while(BaseBody.DOWN_FORCE<BaseBody.DOWN_FORCE_BACK)
		{
			yield return new WaitForSeconds(0.01f);
			BaseBody.DOWN_FORCE++;
		}
	}

    void Replay()
    {
        Time.timeScale = 1;
		// Replay and Quit restore DOWN_FORCE in one step and stop looping audio before leaving the
		// scene.
		BaseBody.DOWN_FORCE = BaseBody.DOWN_FORCE_BACK;
		DoClean();
        GameController._instance.Restart();
    }

    void Quit()
    {
        Time.timeScale = 1;
		BaseBody.DOWN_FORCE = BaseBody.DOWN_FORCE_BACK;
		DoClean();
        GameController._instance.GotoMainScene();
    }
	
	void DoClean()
	{
		Debug.Log("DoClean");
		So.und.SetInWar(false);
		So.und.StopPlayCycleClip();	
		So.und.ClearMyAudioSourceHashtable();
	}
}
