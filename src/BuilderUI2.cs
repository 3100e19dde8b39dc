/*
 * Shows a build-position picker: Start puts up a pulsing screen fade, a cancel button, a prompt
 * text and two edge arrows, and collects the basecamps with a positive GetBuildPointCnt(1). Every
 * half second ScanCamps compares each collected camp's x with the camera's and shows the arrow for
 * a side that holds camps, but only while no camp is near the view. All teardown sits in
 * OnDestroy, reached through Cancel, a replacing instance or any other Destroy of the component,
 * and SetBuildBar must come before that for the bar to start.
 */
using UnityEngine;
using System.Collections.Generic;
using EasyMotion2D;

public class BuilderUI2 : MonoBehaviour {
    /// <summary>
    /// Single live instance; OnDestroy clears it only if it still points to this one.
    /// </summary>
    public static BuilderUI2 _instance;
    UIButton btn_cancel;
    PackedSprite leftBtn;
    PackedSprite rightBtn;
    GameObject flag_select_obj;
    Transform cam_transform;
    float leftBaseX;
    float rightBaseX;
    List<Basecamp> campList = new List<Basecamp>();
    RectMaskEffect bar;
    float buildTime;

    void Awake() {
        // A newer instance replaces the old one, so the old one's OnDestroy cleanup runs and
        // clears its UI, leaving _instance to the new one.
        if (_instance != null)
            Destroy(_instance);
        _instance = this;
        cam_transform = Camera.main.transform;
    }

    /// <summary>
    /// Returns -1 when the position lies more than 240 units left of the camera, 1 when more than
    /// 240 right, else 0; with the camera at x 500, a camp at 200 gives delta 300 and so -1.
    /// </summary>
    int whereThePos(Vector3 pos) {
        int reg = 0;
        float delta = cam_transform.position.x - pos.x;
        if (delta > 240) {
            reg = -1;
        }
        else if (delta < -240) {
            reg = 1;
        }
        else {
            reg = 0;
        }
   
        return reg;
    }

    void ScanCamps() {
        int left = 0;
        int right = 0;
        int solid = 0;

        foreach (var c in campList) {
            int w = whereThePos(c.transform.position);
            if (w == -1)
                left++;
            else if (w == 1)
                right++;
            else {
                solid++;
                // One camp in view is enough to hide both arrows, so counting stops here.
                break;
            }
        }

        if (solid != 0) {
            if(!rightBtn.IsHidden())
                rightBtn.Hide(true);
            if(!leftBtn.IsHidden())
                leftBtn.Hide(true);
            return;         
        }

        // An arrow is unhidden only while hidden, so its animation restarts once per appearance
        // rather than on every scan.
        if (left > 0) {
            if (leftBtn.IsHidden() == true) {
                leftBtn.Hide(false);
                leftBtn.PlayAnim(0);
            }
        }
        else {
            if (!leftBtn.IsHidden())
                leftBtn.Hide(true);
        }


        if (right > 0) {
            if (rightBtn.IsHidden() == true) {
                rightBtn.Hide(false);
                rightBtn.PlayAnim(0);
            }
        }
        else {
            if (!rightBtn.IsHidden())
                rightBtn.Hide(true);
        }
    }

    void Start () {
        // The fade and cancel button are made only when no camera fade exists yet; otherwise
        // btn_cancel stays null, which OnDestroy checks.
        if (!iTween.cameraFade) {
            iTween.CameraFadeAdd((Texture2D)Resources.Load("Texture/UI/Mask"), 2);
            iTween.cameraFade.layer = LayerMask.NameToLayer("GUI");

            btn_cancel = ((GameObject)Instantiate(Resources.Load("Prefab/GUI/In/CancelBtn"))).GetComponent<UIButton>();
            btn_cancel.transform.parent = UIMgr._instance.transform;
            btn_cancel.transform.localPosition = new Vector3(448, 288, 10);

            btn_cancel.scriptWithMethodToInvoke = this;
            btn_cancel.methodToInvoke = "Cancel";
        }


        // Fades to half strength over one second and back, looping until CameraFadeDestroy runs in
        // OnDestroy.
        iTween.CameraFadeTo(iTween.Hash("amount", 0.5f, "time", 1, "looptype", iTween.LoopType.pingPong));

      
        
        GameObject left = ((GameObject)Instantiate(Resources.Load("Prefab/GUI/In/BuildDirection")));
        GameObject right = (GameObject)Instantiate(left);
        // The copy is made before this rotation, so only left is turned 180 degrees; it sits at +x
        // and becomes rightBtn, while the unrotated copy at -x becomes leftBtn. With a
        // 960-pixel-wide camera rect the offsets are 420 and -420.
        left.transform.Rotate(0, 0, 180);

        left.transform.parent = transform;
        right.transform.parent = transform;

        Vector3 pos = new Vector3(camera.pixelRect.width / 2 - 60, 20, 0);
        left.transform.localPosition = pos;
        pos.x *= -1;
        right.transform.localPosition = pos;
        leftBtn = right.GetComponent<PackedSprite>();
        rightBtn = left.GetComponent<PackedSprite>();
 

        Basecamp[] c = GameObject.Find("Basecamps").GetComponentsInChildren<Basecamp>();
        if (c == null) {
            Destroy(this);
        }
        foreach (var v in c) {
            if (v.GetBuildPointCnt(1) > 0) {
                Debug.Log(v.gameObject.name + "            ----------aaaaaaaaaaaaaaaaaaaaa" + Time.time);
                campList.Add(v);
            }
        }

        flag_select_obj = ((GameObject)Instantiate(Resources.Load("Prefab/GUI/In/Flag_Select")));
        flag_select_obj.transform.parent = UIMgr._instance.transform;
        flag_select_obj.transform.localPosition = new Vector3(0, 200 * GameController._instance.gameResolution, 100);
        SpriteText txt = flag_select_obj.transform.Find("Text").GetComponent<SpriteText>();
        txt.SetFont(GameController._instance.textAssetInail, GameController._instance.fontInailMat);
        flag_select_obj.transform.Find("Text").GetComponent<SpriteText>().Text = GameController._instance.languageMgr.TextStrings["SELECT_POS"];

        // Polls from the first frame every 0.5 seconds; OnDestroy cancels it.
        InvokeRepeating("ScanCamps", 0, 0.5f);
    }

    public void Cancel() {
        BastionMaker.HideAllBuildPos();
        // Cleared so OnDestroy does not start the build bar.
        bar = null;
        Destroy(this);
    }

    public void SetBuildBar(RectMaskEffect _bar, float _buildTime) {
        bar = _bar;
        buildTime = _buildTime;
    }

    void OnDestroy() {
        Debug.Log("OnDestroy");
        CancelInvoke("ScanCamps");

        Destroy(flag_select_obj);
        if (btn_cancel != null)
            Destroy(btn_cancel.gameObject);
        iTween.CameraFadeDestroy();
        if (leftBtn != null) {
            Destroy(leftBtn.gameObject);
        }

        if (rightBtn != null) {
            Destroy(rightBtn.gameObject);
        }
        // The build bar starts when the picker goes away, unless it was cancelled or no
        // SetBuildBar came first.
        if (bar != null)
            bar.StartEffect(buildTime);

        if (_instance == this)
            _instance = null;
    }
}
