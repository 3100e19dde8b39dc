/*
 * Drives the battle camera from touch input and turns gestures into unit commands. A one-finger
 * drag pans a generated Camera2D parent, clamped between points 300 units inside the TeamA and
 * TeamB positions; the far and mid backgrounds shift at lower rates and a fog texture scrolls. A
 * short tap raycasts a few points around the touch to select or deselect friendly units by type.
 * Two-finger movement adds up deltas, and when the first touch ends, LateUpdate turns them into
 * stop, attack or retreat orders, also broadcast through AllMove. Selection lives both in
 * enemyName and in each BaseBody's control flag, which SetEnemyName, SelectAllWithType and
 * CancelSelect update together.
 */
using UnityEngine;

public class TouchScript : MonoBehaviour
{
    public static TouchScript _instance;
    /// <summary>
    /// While true, Update returns at once, so panning, taps and the boundary clamp all stop.
    /// LateUpdate still runs.
    /// </summary>
    public bool blockTap = false;
    public delegate void OnAllMove(int dir);
    /// <summary>
    /// Raised with -1, 0 or 1, the same direction passed to ResetMoveDirection.
    /// </summary>
    public event OnAllMove AllMove;
    public delegate void OnBaseBodyHit(ref BaseBody body);
    /// <summary>
    /// Raised with the tapped friendly unit before the selection changes. The body is passed by
    /// ref, so a handler can replace the one DetectTouchFromPos goes on to use.
    /// </summary>
    public event OnBaseBodyHit baseBodyHit;
    /// <summary>
    /// Screen height in pixels at or below which the first touch is ignored.
    /// </summary>
    private int limitY;
    //////////////////////////////////////////////////////////
    private Transform _transform;
    /// <summary>
    /// The generated Camera2D object. Panning moves this parent, not the camera's own transform.
    /// </summary>
    private Transform _transformParent;
    /// <summary>
    /// Screen point where the current one-finger touch began. It sets the drag dead zone and tells
    /// a tap from a drag.
    /// </summary>
    private Vector2 preTouchPos;
    private Vector3 leftPos;
    private Vector3 rightPos;
    /// <summary>
    /// Distance kept between each pan limit and its team's position.
    /// </summary>
    private const float halfLen = 300f;
    private float leftX;
    private float rightX;
    private Transform farBG;
    private Transform midBG;
    private Material fogBGMat;
    private Vector2 offsetVec;
    /// <summary>
    /// Camera2D position at the end of the last LateUpdate, so in Update the difference from it is
    /// this frame's pan.
    /// </summary>
    private Vector3 cameraOriginal;
    private Transform btn_map_touch;
    /// <summary>
    /// World position of the minimap marker. LateUpdate recomputes only x; y and z stay as
    /// Reset_Map_Pos left them.
    /// </summary>
    private Vector3 vec_map_touch;
    /// <summary>
    /// Pan units per pixel of finger movement. Awake multiplies it by 4, giving 8.
    /// </summary>
    private float touchSpeed = 2.0f;
    /// <summary>
    /// Each value is the fraction of the pan applied to that layer in the opposite direction. On
    /// _kindle the far and mid rates are halved.
    /// </summary>
    private float farBGSpeed = 0.015f;
    private float midBGSpeed = 0.08f;
    private float fogBGSpeed = 0.02f;
    /// <summary>
    /// Type key of the selected units, or All when none is singled out.
    /// </summary>
    public string enemyName = "All";
    public int _direction = -1;
    /// <summary>
    /// Sums of both fingers' deltas over a two-finger gesture, cleared once LateUpdate acts on
    /// them.
    /// </summary>
    private float deltaX;
    private float deltaY;

    private Vector3[] touchPosArea;
    #region
    void Awake()
    {
        if (_instance != null || _instance != this)
        {
            Destroy(_instance);
        }
        _instance = this;
        _transform = transform;

        // limitY is 80 on _1x and 160 on _2x. Other generations get 360 if the screen is 2048
        // pixels wide, and 160 otherwise.
        if (GameController._instance.deviceGen == GameController.DeviceGen._1x)
        {
            limitY = 80;
        }
        else if (GameController._instance.deviceGen == GameController.DeviceGen._2x)
        {
            limitY = 160;
        }
        else
        {
            if (Screen.width == 2048)
            {
                limitY = 360;
            }
            else
            {
                limitY = 160;
            }
        }


        // farBG, midBG and fogObj must be direct children of the camera; a missing one throws
        // here.
        farBG = _transform.Find("farBG");
        farBG.transform.parent = _transform;
        midBG = _transform.Find("midBG");
        midBG.transform.parent = _transform;
        GameObject fogBG = _transform.Find("fogObj").gameObject;
        fogBG.transform.parent = _transform;
        fogBGMat = fogBG.renderer.material;

        cameraOriginal = _transform.position;

        // GameController sits under the camera at its origin and so moves with the view. OnDestroy
        // detaches it, so destroying this object does not take it along.
        GameController._instance.transform.parent = transform;
        GameController._instance.transform.localPosition = Vector3.zero;

        // A new Camera2D object is created at the camera's pose and made its parent. Panning
        // translates this parent, which keeps the camera's local offset.
        GameObject camera2D = new GameObject();
        camera2D.name = "Camera2D";
        camera2D.transform.position = _transform.position;
        camera2D.transform.rotation = _transform.rotation;
        _transform.transform.parent = camera2D.transform;

        _transformParent = camera2D.transform;

        // Reused probe buffer: the _kindle pattern uses all nine slots, other devices use five.
        touchPosArea = new Vector3[9];

        touchSpeed *= 4;

        if (GameController._instance.deviceGen == GameController.DeviceGen._kindle)
        {
            midBGSpeed *= 0.5f;
            farBGSpeed *= 0.5f;
        }
    }

    void Start()
    {
        // If TeamA is at x 0 and TeamB at x 2000, the parent may range from 300 to 1700. The clamp
        // positions keep the camera's y and z as they are at Start.
        leftX = TeamA._instance.transform.position.x + halfLen;
        rightX = TeamB._instance.transform.position.x - halfLen;
        leftPos = new Vector3(leftX, transform.position.y, transform.position.z);
        rightPos = new Vector3(rightX, transform.position.y, transform.position.z);

        btn_map_touch = UIMgr._instance.transform.Find("GamePanel/MiniMap/Btn_MapTouch");
        // Runs Reset_Map_Pos one second later rather than now.
        Invoke("Reset_Map_Pos", 1);
    }

    void Reset_Map_Pos()
    {
        // Sets the minimap button to local y 0 and z -10, then stores its world position, whose y
        // and z LateUpdate reuses every frame.
        vec_map_touch = btn_map_touch.localPosition;
        vec_map_touch.y = 0;
        vec_map_touch.z = -10;
        btn_map_touch.localPosition = vec_map_touch;
        vec_map_touch = btn_map_touch.position;
    }

    void OnDestroy()
    {
        if (GameController._instance != null)
        {
            GameController._instance.transform.parent = null;
        }

        _instance = null;
    }
    #endregion

    // Update is called once per frame
    void Update()
    {
        //结束游戏时上级会停止ray 这里也会停止tap
        if (blockTap) return;

        // A touch is handled only if the first finger is above limitY.
        if (Input.touches.Length > 0)
        {
            if (Input.touches[0].position.y > limitY)
            {
                if (Input.touches.Length == 1)
                {
                    Touch touch = Input.GetTouch(0);
                    if (touch.phase == TouchPhase.Moved)
                    {
                        // A move pans only once the finger is more than 10 pixels from its start
                        // horizontally. From then on, each frame's deltaPosition moves the parent
                        // the other way, so a 5-pixel step right moves it 40 units left.
                        if (Mathf.Abs(touch.position.x - preTouchPos.x) > 10)
                        {
                            _transformParent.Translate(-touch.deltaPosition.x * Vector3.right * touchSpeed);
                        }
                    }
                    else if (touch.phase == TouchPhase.Began)
                    {
                        preTouchPos = touch.position;
                    }
                    else if (touch.phase == TouchPhase.Ended)
                    {
                        // A release near the start point is a tap. Its screen point is converted
                        // to world space at z -10 and probed for units.
                        if (Util.IsNearPos(preTouchPos, touch.position))
                        {
                            Vector3 curTouchPos = Camera.main.ScreenToWorldPoint(touch.position);
                            curTouchPos.z = -10;
                            DetectTouchFromPos(curTouchPos);
                        }
                    }

                }
                else if (Input.touches.Length == 2)
                {
                    // Both fingers' deltas are added every frame, so the sums grow over the whole
                    // gesture.
                    foreach (Touch _touch in Input.touches)
                    {
                        deltaX += _touch.deltaPosition.x;
                        deltaY += _touch.deltaPosition.y;
                    }
                }
            }
        }

        // If the pan has passed a limit, the parent snaps back to that limit and Update returns
        // before the background shift and the fog pan offset.
        if (_transformParent.position.x < leftX)  //碰到左边界
        {
            _transformParent.position = leftPos;
            return;
        }
        else if (_transformParent.position.x > rightX)//碰到右边界
        {
            _transformParent.position = rightPos;
            return;
        }
        else
        {
            // Backgrounds move against the pan at their own rates: a 100-unit pan right shifts
            // farBG 1.5 units and midBG 8 units left.
            if (_transformParent.position.x - cameraOriginal.x != 0)
            {
                farBG.localPosition -= (_transformParent.position - cameraOriginal) * farBGSpeed;
                midBG.localPosition -= (_transformParent.position - cameraOriginal) * midBGSpeed;
            }

        }

        // The fog also scrolls in proportion to this frame's pan, on top of the steady drift added
        // in LateUpdate.
        offsetVec.x += Time.deltaTime * fogBGSpeed * (_transformParent.position.x - cameraOriginal.x);
    }

    void LateUpdate()
    {
        // Steady fog drift of fogBGSpeed per second.
        offsetVec.x += Time.deltaTime * fogBGSpeed;
        fogBGMat.SetTextureOffset("_MainTex", offsetVec);

        // Becomes the reference point for the next Update's pan difference.
        cameraOriginal = _transformParent.position;

        // Maps camera x onto the minimap. With a 2000-wide map and a 200-wide minimap, a camera
        // 500 units past teamAx puts the marker 50 to the right of lEdge.
        vec_map_touch.x = (cameraOriginal.x - MiniMap._instance.teamAx) * MiniMap._instance.miniWidth / MiniMap._instance.mapWidth + MiniMap._instance.lEdge.x;
        btn_map_touch.position = vec_map_touch;

        //叉叉 结束滑动 更改移动模式
        if (deltaX != 0 && Input.touchCount > 0)
        {
            // Orders come only when the first touch ends after a gesture with a nonzero horizontal
            // sum.
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Ended)
            {
                // A stop is ordered when the downward sum is larger than the horizontal one.
                // Otherwise a horizontal sum over 50 orders attack to the right or retreat to the
                // left. Smaller sums give no order, but the sound still plays and the sums are
                // still cleared.
                if (deltaY < 0 && deltaY < -Mathf.Abs(deltaX))//向下 停止
                {
                    ResetMoveDirection(enemyName, 0);
                    if (AllMove != null)
                    {
                        AllMove(0);
                    }

                    MessageManager._instance.Message(GameController._instance.languageMgr.TextStrings["STAND_BY"]);
                }
                else
                {
                    if (Mathf.Abs(deltaX) > 50)
                    {
                        if (deltaX > 0)//攻击
                        {
                            ResetMoveDirection(enemyName, 1);
                            if (AllMove != null)
                            {
                                AllMove(1);
                            }

                            MessageManager._instance.Message(GameController._instance.languageMgr.TextStrings["ATTACKING"]);
                        }
                        else//撤退
                        {
                            ResetMoveDirection(enemyName, -1);
                            if (AllMove != null)
                            {
                                AllMove(-1);
                            }

                            MessageManager._instance.Message(GameController._instance.languageMgr.TextStrings["RETREATING"]);
                        }
                    }
                }
                ExplosionManager.PlayAllrightSound();

                // Clearing the sums here starts the next gesture from zero.
                deltaX = deltaY = 0;
            }
        }
    }

    /// <summary>
    /// Jumps the camera parent to x tarX without clamping. cameraOriginal is set first, so the
    /// backgrounds shift by exactly this jump times their rates.
    /// </summary>
    public void MoveCamera(float tarX)
    {
        Vector3 vec3 = _transformParent.position;
        cameraOriginal = vec3;

        vec3.x = tarX;
        _transformParent.position = vec3;

        farBG.localPosition -= (_transformParent.position - cameraOriginal) * farBGSpeed;
        midBG.localPosition -= (_transformParent.position - cameraOriginal) * midBGSpeed;
    }

    /// <summary>
    /// Casts rays forward along +z, up to 200 units on BaseData.SCAN_LAYER_A, from a small pattern
    /// of points around the tap, and keeps the first hit that has a BaseBody. On _kindle the tap
    /// point is raised by 10 and a 3x3 grid with 10-unit spacing is used; other devices use the
    /// centre and four diagonal corners.
    /// </summary>
    private void DetectTouchFromPos(Vector3 curTouchPos)
    {
        //Raycast
        int probeCnt = 0;
        if (GameController._instance.deviceGen == GameController.DeviceGen._kindle)
        {
            curTouchPos.y += 10f;
            touchPosArea[0] = curTouchPos;
            touchPosArea[1] = new Vector3(curTouchPos.x, curTouchPos.y + 10, curTouchPos.z);
            touchPosArea[2] = new Vector3(curTouchPos.x, curTouchPos.y - 10, curTouchPos.z);
            touchPosArea[3] = new Vector3(curTouchPos.x - 10, curTouchPos.y, curTouchPos.z);
            touchPosArea[4] = new Vector3(curTouchPos.x + 10, curTouchPos.y, curTouchPos.z);
            touchPosArea[5] = new Vector3(curTouchPos.x - 10, curTouchPos.y - 10, curTouchPos.z);
            touchPosArea[6] = new Vector3(curTouchPos.x - 10, curTouchPos.y + 10, curTouchPos.z);
            touchPosArea[7] = new Vector3(curTouchPos.x + 10, curTouchPos.y - 10, curTouchPos.z);
            touchPosArea[8] = new Vector3(curTouchPos.x + 10, curTouchPos.y + 10, curTouchPos.z);

            probeCnt = 9;
        }
        else
        {
            touchPosArea[0] = curTouchPos;
            touchPosArea[1] = new Vector3(curTouchPos.x - 10, curTouchPos.y - 10, curTouchPos.z);
            touchPosArea[2] = new Vector3(curTouchPos.x - 10, curTouchPos.y + 10, curTouchPos.z);
            touchPosArea[3] = new Vector3(curTouchPos.x + 10, curTouchPos.y - 10, curTouchPos.z);
            touchPosArea[4] = new Vector3(curTouchPos.x + 10, curTouchPos.y + 10, curTouchPos.z);

            probeCnt = 5;
        }

        RaycastHit hit;
        BaseBody baseBody = null;
        for (int i = 0; i < probeCnt; i++)
        {
            if (Physics.Raycast(touchPosArea[i], Vector3.forward, out hit, 200f, BaseData.SCAN_LAYER_A))
            {
                baseBody = hit.transform.GetComponent<BaseBody>();
                if (baseBody != null)//发现基础兵种 停止
                {
                    break;
                }
            }
        }

        // A hit on a friendly (__ifA) unit that accepts commands toggles the selection. If that
        // unit is already controlled, all selection is cleared; otherwise every unit of its
        // runtime type is selected. Any other hit, or empty ground, clears the selection.
        if (baseBody != null)
        {
            if (baseBody.__ifA && !baseBody.ignoreMoveCommand)
            {
                if (baseBodyHit != null)
                {
                    baseBodyHit(ref baseBody);
                }

                if (baseBody.isInControl == true)
                {
                    CancelSelect();//选择中 点击取消
                }
                else
                {
                    // The runtime class name becomes the key SelectAllWithType passes to
                    // GetComponent.
                    string currentTypeName = baseBody.GetType().ToString();
                    SelectAllWithType(currentTypeName);
                }
            }
            else
            {
                CancelSelect();
            }
        }
        else
        {
            CancelSelect();//点击空白地方
        }
    }

    /// <summary>
    /// Gives control to each commandable unit inside Util.IsInControlArea that has a component of
    /// the given type, and stops each newly controlled one. Units outside the area or without that
    /// component lose control. Units with ignoreMoveCommand are left as they are.
    /// </summary>
    public void SelectAllWithType(string _typeName)
    {
        enemyName = _typeName;

        ExplosionManager.PlaySelectUnit();

        //遍历所有英雄
        BaseBody[] _baseBodys = BaseBodyMaker.GetBodys();
        for (int i = 0; i < _baseBodys.Length; i++)
        {
            if (_baseBodys[i] != null)
            {
                if (_baseBodys[i].ignoreMoveCommand)
                {
                    continue;
                }

                BaseBody baseBody = (BaseBody)_baseBodys[i].gameObject.GetComponent(_typeName);//基础兵种 才能控制
                if (Util.IsInControlArea(_baseBodys[i].transform.position) && baseBody != null)//攻击区域内 局内有该兵 
                {
                    if (baseBody.isInControl == false)
                    {
                        baseBody.SetControl(true);
                        baseBody.ForceStop(true);
                    }
                }
                else
                {
                    if (_baseBodys[i].isInControl)
                    {
                        _baseBodys[i].SetControl(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Releases every commandable unit and resets enemyName to All. Units with ignoreMoveCommand
    /// keep their state.
    /// </summary>
    public void CancelSelect()
    {
        //遍历所有英雄
        BaseBody[] _baseBodys = BaseBodyMaker.GetBodys();
        for (int i = 0; i < _baseBodys.Length; i++)
        {
            if (_baseBodys[i] != null)
            {
                if (_baseBodys[i].ignoreMoveCommand)
                {
                    continue;
                }

                if (_baseBodys[i].isInControl)
                {
                    _baseBodys[i].SetControl(false);
                }
            }
        }
        enemyName = "All";
    }
    //<<------------------触发器-----------------
    public void BlockTouch(bool ifBlock)
    {
        // ReleaseBlockTouch is the no-argument form that clears the block.
        blockTap = ifBlock;
    }

    public void ReleaseBlockTouch()
    {
        BlockTouch(false);
    }
    //------------------触发器----------------->>
    public static void ResetControlEnemy(string _name)
    {
        // Forwards to the live instance and throws if there is none.
        _instance.SetEnemyName(_name);
    }

    /// <summary>
    /// Works like SelectAllWithType, except that it plays no sound and does not stop the units.
    /// </summary>
    public void SetEnemyName(string _enemyName)
    {
        enemyName = _enemyName;

        string typeName = _enemyName;
        // Maps a unit key to the component type to look for, so T1 becomes BaseT1 and T4 becomes
        // T4_3. Unlisted keys are used unchanged. All becomes BaseBody, so every commandable unit
        // in the control area is taken.
        switch (_enemyName)
        {
            case "E1":  typeName = "E1"; break;
            case "E2":  typeName = "E2"; break;
            case "E3":  typeName = "E3"; break;

            case "J1":  typeName = "J1"; break;
            case "J2":  typeName = "J2"; break;

            case "T1":  typeName = "BaseT1"; break;
            case "T2":  typeName = "BaseT2"; break;
            case "T3":  typeName = "BaseT3"; break;
            case "T4":  typeName = "T4_3"; break;
            case "T5":  typeName = "T5_2"; break;
            case "T6":  typeName = "T6_4"; break;

            case "F1":  typeName = "BaseF1"; break;
            case "F2":  typeName = "BaseF2"; break;
            case "F3":  typeName = "F3"; break;
            case "F4":  typeName = "F4"; break;
            case "F5":  typeName = "F5"; break;
        }
        if (_enemyName == "All")
        {
            typeName = "BaseBody";
        }

        //遍历所有英雄
        BaseBody[] _baseBodys = BaseBodyMaker.GetBodys();
        for (int i = 0; i < _baseBodys.Length; i++)
        {
            if (_baseBodys[i] != null)
            {
                if (_baseBodys[i].ignoreMoveCommand)
                {
                    continue;
                }

                var _baseBody = (BaseBody)_baseBodys[i].gameObject.GetComponent(typeName);//对象体为 基础兵种
                if (Util.IsInControlArea(_baseBodys[i].transform.position) && _baseBody != null)//攻击区域内 局内有该兵 
                {
                    if (_baseBody.isInControl == false)
                    {
                        _baseBody.SetControl(true);
                    }
                }
                else
                {
                    if (_baseBodys[i].isInControl)
                    {
                        _baseBodys[i].SetControl(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// First reselects by key, with None treated as All. Then, for every controlled unit, dir 0
    /// forces a stop; 1 or -1 sets the direction, lifts the forced stop and calls StayInCamp(false,
    /// 0).
    /// </summary>
    private void ResetMoveDirection(string _enemyName, int dir)
    {
        if (_enemyName == "None")
        {
            SetEnemyName("All");
        }
        else
        {
            SetEnemyName(_enemyName);
        }

        //遍历所有英雄
        BaseBody[] _baseBodys = BaseBodyMaker.GetBodys();
        for (int i = 0; i < _baseBodys.Length; i++)
        {
            if (_baseBodys[i] != null)
            {
                if (_baseBodys[i].isInControl)
                {
                    if (dir != 0)
                    {
                        _baseBodys[i].ResetDirection(dir);
                        _baseBodys[i].ForceStop(false);
                        _baseBodys[i].StayInCamp(false, 0);
                    }
                    else
                    {
                        _baseBodys[i].ForceStop(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// true hides the minimap button and its children; false shows them.
    /// </summary>
    public void ifHideMiniBtn(bool _status)
    {
        btn_map_touch.gameObject.SetActiveRecursively(!_status);
    }
}
