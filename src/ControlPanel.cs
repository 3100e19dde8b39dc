/*
 * Keeps a unit command panel on a followed unit and forwards move, retreat and stop orders. Orders
 * go to the followed unit alone until SelectAll is used; after that they go to every controlled
 * unit carrying the followed unit's component type, and the next SetFolowObj or Hide returns to
 * single mode.
 */
using UnityEngine;

public class ControlPanel : MonoBehaviour {
    public Transform followObj;
    Vector3 curPos;
    BaseBody followBaseBody;
    /// <summary>
    /// Type name of the followed unit's BaseBody component, used by SelectAll and ControlByType to
    /// find units of the same type through GetComponent with a string.
    /// </summary>
    string _typeName;
    bool isSelectAll = false;

    public void SetFolowObj(Transform obj) {
        followObj = obj;
        curPos = obj.position;
        gameObject.SetActiveRecursively(true);
        followBaseBody = obj.GetComponent<BaseBody>();
        _typeName = followBaseBody.GetType().ToString();
        isSelectAll = false;
    }

    public void Hide() {
        transform.position = new Vector3(0, -1000, 0);
        followObj = null;
        gameObject.SetActiveRecursively(false);
        isSelectAll = false;
    }

    void Update() {

        // Clamps the panel's y to between -100 and 65 and sets z to -10, so a unit at y 80 puts
        // the panel at 65; a missing or destroyed target hides the panel instead.
        if (followObj != null) {
            curPos = followObj.position;
            if (curPos.y > 65) {
                curPos.y = 65;
            }
            if (curPos.y < -100) {
                curPos.y = -100;
            }
            curPos.z = -10;
            transform.position = curPos;
        }
        else {
            Hide();
        }
    }

    /// <summary>
    /// Sends the unit forward as direction 1, clearing a forced stop and any camp stay first.
    /// </summary>
    public void MoveForward() {
        ExplosionManager.PlayAllrightSound();
        if (!isSelectAll) {
            followBaseBody.ResetDirection(1);
            followBaseBody.ForceStop(false);
            followBaseBody.StayInCamp(false, 0f);
            MessageManager._instance.Message(GameController._instance.languageMgr.TextStrings["ATTACKING"]);
        }
        else
            ControlByType(1);
    }

    public void MoveBack() {
        ExplosionManager.PlayAllrightSound();
        if (!isSelectAll) {
            followBaseBody.ResetDirection(-1);
            followBaseBody.ForceStop(false);
            followBaseBody.StayInCamp(false, 0f);
            MessageManager._instance.Message(GameController._instance.languageMgr.TextStrings["RETREATING"]);
        }
        else
            ControlByType(-1);
    }

    public void StopMove() {
        ExplosionManager.PlayAllrightSound();
        if (!isSelectAll) {
            followBaseBody.ForceStop(true);
            MessageManager._instance.Message(GameController._instance.languageMgr.TextStrings["STAND_BY"]);
        }
        else
            ControlByType(0);
    }

    /// <summary>
    /// Takes control of every on-screen unit of the followed type, stopping each one newly taken,
    /// and releases units that are off screen or of another type; units flagged ignoreMoveCommand
    /// are left unchanged.
    /// </summary>
    public void SelectAll() {
        isSelectAll = true;
        ExplosionManager.PlaySelectUnit();
        BaseBody[] baseBodyArray = BaseBodyMaker.GetBodys();
        for (int i = 0; i < baseBodyArray.Length; i++) {
            if (baseBodyArray[i] != null) {
                if (baseBodyArray[i].ignoreMoveCommand) {
                    continue;
                }
                BaseBody controlBody = (BaseBody)baseBodyArray[i].gameObject.GetComponent(_typeName);
                if (!InGameHelper.IsVisiable(baseBodyArray[i].transform.position) || controlBody == null) {
                    if (baseBodyArray[i].isInControl) {
                        baseBodyArray[i].SetControl(false);
                    }
                }
                else {
                    if (!controlBody.isInControl) {
                        controlBody.SetControl(true);
                        controlBody.ForceStop(true);
                    }
                }
            }

        }
    }

    /// <summary>
    /// Applies dir only to units already in control: 0 forces a stop, while 1 or -1 clears the stop
    /// and camp stay and sets that direction.
    /// </summary>
    void ControlByType(int dir) {
        BaseBody[] baseBodyArray = BaseBodyMaker.GetBodys();
        for (int i = 0; i < baseBodyArray.Length; i++) {
            if (baseBodyArray[i] != null) {
                if (baseBodyArray[i].ignoreMoveCommand) {
                    continue;
                }
                BaseBody controlBody = (BaseBody)baseBodyArray[i].gameObject.GetComponent(_typeName);
                if (controlBody == null)
                    continue;
                if (controlBody.isInControl) {
                    if (dir == 0) {
                        controlBody.ForceStop(true);
                    }
                    else {
                        controlBody.ForceStop(false);
                        controlBody.StayInCamp(false, 0f);
                        controlBody.ResetDirection(dir);
                    }
                }
            }

        }
    }

}
