/*
 * Runs the aiming and launch of super weapons through one shared component that is found or
 * created on demand. PrepareMake shows a crosshair and aim icon, blocks touch and minimap input
 * and enables the component. Update then drags the aim with the first touch and, once no touch
 * remains, fires the stored weapon at the icon's position and restores input.
 * MakeSuperWeaponByName dispatches by name to per-weapon builders that load and cache each prefab
 * on first use. ControlHitInfo turns kill reports from weapons into experience, power and kill
 * counts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SuperWeaponMaker : MonoBehaviour {
    //与其他工具类不同的是，SuperWeaponMaker不是以Static Class的形式存在，而是以单例存在，在游戏中是独一无二的
    public static SuperWeaponMaker _instance = null;
    /// <summary>
    /// Looks for an existing SuperWeaponMaker in the scene first and creates a new GameObject for
    /// it only when none is found, so the static entry points always have an instance to call.
    /// </summary>
    public static SuperWeaponMaker instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(SuperWeaponMaker)) as SuperWeaponMaker;
                if (!_instance)
                {
                    //找不到则创建一个游戏对象，将_instance作为其Component加进去
                    GameObject instanceHolder = new GameObject("SuperWeaponMaker");
                    _instance = instanceHolder.AddComponent<SuperWeaponMaker>();
                }
            }
            return _instance;
        }
    }

    //提前实例化超级武器，避免效率问题
    public M1 M1_ref;
    public M2 M2_ref;
    public M3 M3_ref;
    public M4 M4_ref;
    public M5 M5_ref;
    public M6 M6_ref;

    /// <summary>
    /// Clearing the static reference makes the next access find or create a live instance instead
    /// of holding a destroyed one.
    /// </summary>
    void OnDestroy()
    {
        M1_ref = null;
        M2_ref = null;
        M3_ref = null;
        M4_ref = null;
        M5_ref = null;
        M6_ref = null;
        _instance = null;
    }

    void OnApplicationQuit()
    {
        _instance = null;
    }

    public string weaponName;
    public byte _level;
    public int _direction;

    public bool isMaking;
    private Transform buildPosIcon;

    private Transform _lineV;
    private Transform _lineH;

    private Camera camera2D;

	void Awake () {
        camera2D = GameObject.Find("Camera2D").GetComponent<Camera>();
	    isMaking = false;
        // Starts disabled so Update runs only between PrepareMake and the launch.
        enabled = false;
	}

    public static void ControlHitInfo(BeHitInfo _hitOtherInfo, int _weaponDir, Vector3 happenPos)
    {
        instance.InnerControlHitInfo(_hitOtherInfo, _weaponDir, happenPos);
    }

    public static bool PrepareMake(string _weaponName, byte _level, int _direction, Vector3 startPos)
    {
        return instance.InnerPrepareMake(_weaponName, _level, _direction, startPos);
    }
    public static void MakeSuperWeaponByName(string _name, byte _level, int _direction, Vector3 _tarPos)
    {
        Debug.Log("Fire -----------------------------------------------------" + Time.time);
        // Names other than M1 to M6 match no case, and nothing is built.
        switch (_name)
        {
            case "M1": instance.MakeM1(_level, _direction, _tarPos);
                break;
            case "M2": instance.MakeM2(_level, _direction, _tarPos);
                break;
            case "M3": instance.MakeM3(_level, _direction, _tarPos);
                break;
            case "M4": instance.MakeM4(_level, _direction, _tarPos);
                break;
            case "M5": instance.MakeM5(_level, _direction, _tarPos);
                break;
            case "M6": instance.MakeM6(_level, _direction, _tarPos);
                break;
        }
    }

    public bool InnerPrepareMake(string _weaponName, byte _level, int _direction, Vector3 startPos)
    {
        // Returns false with no side effects while a launch is already being aimed.
        if (isMaking) return false;//正在等待火炮爆炸时只能发射一枚超级炮弹
        enabled = true;
        // Both crosshair lines are created once from the same prefab, the second rotated 90
        // degrees, and afterwards they are only toggled active.
        if (instance._lineV == null)
        {
            instance._lineV = (Instantiate(Resources.Load("Prefab/GUI/In/Line")) as GameObject).transform;
            instance._lineH = (Instantiate(Resources.Load("Prefab/GUI/In/Line"), Vector3.zero, Quaternion.Euler(0, 0, 90)) as GameObject).transform;
            if(GameController._instance.deviceGen == GameController.DeviceGen._1x)
            {
                instance._lineH.GetComponent<PackedSprite>().SetSize(960, 1.5f);
                instance._lineV.GetComponent<PackedSprite>().SetSize(960, 1.5f);
            }
        }
        instance._lineV.gameObject.SetActiveRecursively(true);
        instance._lineH.gameObject.SetActiveRecursively(true);
        TouchScript._instance.BlockTouch(true);//阻挡滑屏、放大事件
        if (MiniMap._instance != null)
        {
            MiniMap._instance.BlockMiniMap(true);
        }
        weaponName = _weaponName;
        this._level = _level;
        this._direction = _direction;
        GameObject tempO = (GameObject)Instantiate(Resources.Load("Prefab/GUI/In/SuperWeaponAim"), startPos, Quaternion.identity);
        if (tempO != null) buildPosIcon = tempO.transform;
        else buildPosIcon = transform;
        isMaking = true;
        return true;
    }

	void Update () {
	    if(isMaking)
	    {
	        // While any touch is down, the aim follows the first touch; Vector3.forward adds one
	        // unit of z to the camera's converted point.
	        if(Input.touches.Length > 0)//如果正在滑屏，火炮可视部分随着滑屏运动
	        {
	            buildPosIcon.position = camera2D.ScreenToWorldPoint(Input.touches[0].position) + Vector3.forward;
	            _lineH.position = _lineV.position = buildPosIcon.position;
	        }
	        else
	        {
                Debug.Log("AAAAAAAAAAAAAAAAAAAAAAAAAAfire Now ----------------" + Time.time);
                Vector3 posBuild = buildPosIcon.position;
                // The launch position is flattened to z 0 before the weapon is built.
                posBuild.z = 0;
	            MakeSuperWeaponByName(weaponName,_level,_direction,posBuild);//若用户松开手指，则火炮落下
                Destroy(buildPosIcon.gameObject);
	            isMaking = false;
                TouchScript._instance.BlockTouch(false);
                if (MiniMap._instance != null)
                {
                    MiniMap._instance.BlockMiniMap(false);
                }
                instance._lineV.gameObject.SetActiveRecursively(false);
                instance._lineH.gameObject.SetActiveRecursively(false);
	            enabled = false;
	        }
	    }
	}

    #region 创建超级武器 根据武器名及等级创建对应不同的武器实例
    /// <summary>
    /// 创建M1超级武器实例
    /// </summary>
    /// <param name="_level">M1超级武器等级</param>
    /// <param name="_direction">来自敌我中的哪一方</param>
    private void MakeM1(byte _level, int _direction, Vector3 tarPos)
    {
        StartCoroutine(InnerMakeM1(_level, _direction, tarPos));
    }
    /// <summary>
    /// Loads the M1 prefab on first use and keeps its component in M1_ref for later launches.
    /// </summary>
    IEnumerator InnerMakeM1(byte _level, int _direction, Vector3 tarPos)
    {
        if (M1_ref == null)
        {
            M1_ref = ((GameObject)Resources.Load("Prefab/Super/M1")).GetComponent<M1>();
        }
        M1 m1 = null;
        // Builds ceil(level/3) shells: level 7 gives 3, and level 0 gives none, though the sound
        // still plays.
        int multip = Mathf.CeilToInt(_level / 3f);
        for (int i = 0; i < multip; i++)
        {
            m1 = ObjectPoolManager.createPooled(M1_ref.gameObject, Vector3.zero, Quaternion.identity).GetComponent<M1>();
            // Offsets accumulate because tarPos is changed in place: each shell after the first
            // lands a further -50 to 49 units in x and y from the previous one.
            if (i != 0)
            {
                tarPos.x += UnityEngine.Random.Range(-50, 50);
                tarPos.y += UnityEngine.Random.Range(-50, 50);
            }
            m1.Init(_level, _direction, tarPos);
            // Shells drop 0.3 to 0.8 seconds apart, and the sound plays only after the last wait.
            yield return new WaitForSeconds(Random.Range(0.3f, .8f));
        }
        So.und.playSound(Resources.Load("Sound/4_Fire/M1_M2_Fall") as AudioClip);
    }
    public void MakeM2(byte _level, int _direction, Vector3 tarPos)
    {
        StartCoroutine(InnerMakeM2(_level, _direction, tarPos));
    }
    /// <summary>
    /// Follows the same pattern as M1 with M2's prefab and component.
    /// </summary>
    IEnumerator InnerMakeM2(byte _level, int _direction, Vector3 tarPos)
    {
        if (M2_ref == null)
        {
            M2_ref = ((GameObject)Resources.Load("Prefab/Super/M2")).GetComponent<M2>();
        }
        M2 m2 = null;
        int multip = Mathf.CeilToInt(_level / 3f);
        for (int i = 0; i < multip; i++)
        {
			m2 = ObjectPoolManager.createPooled(M2_ref.gameObject, Vector3.zero, Quaternion.identity).GetComponent<M2>();
            if (i != 0)
            {
                tarPos.x += UnityEngine.Random.Range(-50, 50);
                tarPos.y += UnityEngine.Random.Range(-50, 50);
            }
            m2.Init(_level, _direction, tarPos);
            yield return new WaitForSeconds(Random.Range(0.3f, .8f));
        }
        So.und.playSound(Resources.Load("Sound/4_Fire/M1_M2_Fall") as AudioClip);
    }
    public void MakeM3(byte _level, int _direction, Vector3 tarPos)
    {
        if (M3_ref == null)
        {
            M3_ref = ((GameObject)Resources.Load("Prefab/Super/M3")).GetComponent<M3>();
        }
        M3 m3 = null;
        // Unlike M1 and M2, all M3 shells are created in the same frame with no delay between
        // them.
        int multip = Mathf.CeilToInt(_level / 3f);
        for (int i = 0; i < multip; i++)
        {
            m3 = ObjectPoolManager.createPooled(M3_ref.gameObject, Vector3.zero, Quaternion.identity).GetComponent<M3>();
            if (i != 0)
            {
                tarPos.x += UnityEngine.Random.Range(-50, 50);
                tarPos.y += UnityEngine.Random.Range(-50, 50);
            }
            m3.Init(_level, _direction, tarPos);
        }
        So.und.playSound(Resources.Load("Sound/4_Fire/M1_M2_M3") as AudioClip);
    }
    public void MakeM4(byte _level, int _direction, Vector3 tarPos)
    {
        if (M4_ref == null)
        {
            M4_ref = ((GameObject)Resources.Load("Prefab/Super/M4")).GetComponent<M4>();
        }
        M4 m4 = null;
        // M4 is a single pooled instance whatever the level.
        m4 = ObjectPoolManager.createPooled(M4_ref.gameObject, Vector3.zero, Quaternion.identity).GetComponent<M4>();
        m4.Init(_level, _direction, tarPos);
    }
    public void MakeM5(byte _level, int _direction, Vector3 tarPos)
    {
        // One aircraft starts 1000 units behind the target, opposite _direction, at M5's shared
        // height.
        Vector3 aircraftPos = new Vector3(tarPos.x + -_direction * 1000, M5.aircraftY, tarPos.z);
        GameObject aircraftG = (GameObject)Instantiate(Resources.Load("Prefab/Super/Aircraft"), aircraftPos, Quaternion.identity);
        Aircraft aircraft = aircraftG.GetComponent<Aircraft>();
        aircraft.Init(_direction, tarPos);

        //生成三个实例，体现AOE效果
        for (int i = -1; i < 2; i++)
        {
            if (M5_ref == null)
            {
                M5_ref = ((GameObject)Resources.Load("Prefab/Super/M5")).GetComponent<M5>();
            }
            M5 m5 = null;
            // M5 and M6 are instantiated directly rather than taken from the object pool.
            m5 = ((GameObject)Instantiate(M5_ref.gameObject, Vector3.zero, Quaternion.identity)).GetComponent<M5>();
            m5.Init(_level, _direction, new Vector3(tarPos.x + i * 80, tarPos.y, tarPos.z));
            m5.aircraftTrans = aircraftG.transform;
        }
        So.und.playSound(Resources.Load("Sound/4_Fire/M5_M6") as AudioClip);
    }
    public void MakeM6(byte _level, int _direction, Vector3 tarPos)
    {
        if (M6_ref == null)
        {
            M6_ref = ((GameObject)Resources.Load("Prefab/Super/M6")).GetComponent<M6>();
        }
        M6 m6 = null;
        m6 = ((GameObject)Instantiate(M6_ref.gameObject, Vector3.zero, Quaternion.identity)).GetComponent<M6>();
        m6.Init(_level, _direction, tarPos);

        So.und.playSound(Resources.Load("Sound/4_Fire/M5_M6") as AudioClip);
    } 
    #endregion

    public void InnerControlHitInfo(BeHitInfo _hitOtherInfo, int _weaponDir, Vector3 happenPos)
    {
        // Only kills are counted; non-lethal hits change nothing.
        if(!_hitOtherInfo.isKill)return;
        // A RIGHT-direction weapon belongs to team A, so its kills give team A experience and
        // power; kills by the other side count as team A losses.
        if(_weaponDir == DIRECTION.RIGHT)
        {
            TeamA._instance.expAdd += _hitOtherInfo.exp;
            PowerScript._instance.AddPower(_hitOtherInfo.power);
            if (_hitOtherInfo.power > 0)
            {
                // Power text pops up only for positive power gains, at the hit position.
                InGameHelper.PopPowerText(_hitOtherInfo.power,_hitOtherInfo.hitPos);
            }
            TeamA._instance.unitsKilled++;
        }
        else
        {
            TeamA._instance.unitsLost ++;
        }
    }
}
