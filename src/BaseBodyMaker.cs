/*
 * Creates enemy and structure bodies from Resources prefabs named by a short key, and tracks the
 * right-facing ones in a fixed slot array to enforce a population cap. The constructor stores
 * itself in the static instance, and the static methods forward to that instance, most of them
 * returning an empty default when it is null. CreateObject resolves the key through nameToLoadPath
 * and builds the full path. It spawns the prefab from the object pool or by Instantiate, calls
 * Init on its BaseBody, then files it with AddBody and refreshes the population UI. A slot counts
 * as live only while its body is non-null, has __ifA set and has health above zero, and counting,
 * range queries and slot reuse all rely on that test.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class BaseBodyMaker
{

    /// <summary>
    /// Starting cap; the constructor copies it into maxBodyCnt, replacing the field initializer of
    /// 25.
    /// </summary>
    public const int _initSize = 20;
    public const int _addPer = 5;
    /// <summary>
    /// Highest cap InterResetMaxBodyCnt accepts; the slot array is sized from it with five spare
    /// slots, giving 55.
    /// </summary>
    public const int _limitSize = 50;
    public int maxBodyCnt = 25;

    public static BaseBodyMaker instance;
    /// <summary>
    /// Slots are reused rather than compacted: a null, non-__ifA or dead entry is free for AddBody,
    /// so the array may still hold stale bodies that the counts skip.
    /// </summary>
    public BaseBody[] bodys = new BaseBody[_limitSize + 5];

    private string pathHead = "Prefab/Enermy/";

    /// <summary>
    /// Values are paths under pathHead. Entries ending in "/" are completed with the country id,
    /// e.g. "T1" with countryId 2 loads "Prefab/Enermy/T1/2".
    /// </summary>
    public Dictionary<string, string> nameToLoadPath = new Dictionary<string, string>();

    /// <summary>
    /// Each construction overwrites the static instance, so the static accessors reach the most
    /// recently built maker.
    /// </summary>
    public BaseBodyMaker()
    {
        instance = this;

        nameToLoadPath.Add("E1", "E1/E1");
        nameToLoadPath.Add("E2", "E2/E2");
        nameToLoadPath.Add("E3", "E3/E3");

        nameToLoadPath.Add("J1", "J1/J1");
        nameToLoadPath.Add("J2", "J2/J2");
        nameToLoadPath.Add("J3", "J3/J3");

        nameToLoadPath.Add("T1", "T1/");
        nameToLoadPath.Add("T2", "T2/");
        nameToLoadPath.Add("T3", "T3/");
        nameToLoadPath.Add("T4", "T4/");
        nameToLoadPath.Add("T5", "T5/");
        nameToLoadPath.Add("T6", "T6/");

        nameToLoadPath.Add("F1", "F1/");
        nameToLoadPath.Add("F2", "F2/");
        nameToLoadPath.Add("F3", "F3/");
        nameToLoadPath.Add("F4", "F4/");
        nameToLoadPath.Add("F5", "F5/");

        nameToLoadPath.Add("C1", "C1/C1");
        nameToLoadPath.Add("C2", "C2/");
        nameToLoadPath.Add("C3", "C3/");

        maxBodyCnt = _initSize;
    }

    /// <summary>
    /// Releases the slot array and path map and clears instance, after which the guarded static
    /// methods return their empty defaults.
    /// </summary>
    private void OnDestroy()
    {
        bodys = null;
        nameToLoadPath.Clear();
        nameToLoadPath = null;
        instance =  null;

        Debug.Log("AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA---------Destroy" + Time.time);
    }

    private void OnApplicationQuit()
    {
        instance = null;
    }

    /// <summary>
    /// Unlike the accessors below, these two forwarders do not check instance, so a maker must have
    /// been constructed first.
    /// </summary>
    public static GameObject MakeObject(string _name, byte _level, int _direction, int countryId, Vector3 _initPos)
    {
        return instance.CreateObject(_name, _level, _direction, countryId, _initPos);
    }

    public static GameObject MakeBastionObject(string _name, byte _level, int _direction, int countryId, Vector3 _initPos)
    {
        return instance.InnerCreateBastionObject(_name, _level, _direction, countryId, _initPos);
    }

    public static void ResetMaxBodyCnt(int cnt)
    {
        if (instance == null)
        {
            return;
        }
        instance.InterResetMaxBodyCnt(cnt);
    }

    public static BaseBody[] GetBodys()
    {
        if (instance == null)
        {
            return null;
        }
        return instance.bodys;
    }

    /// <summary>
    /// Returns an empty list rather than null when no maker exists, so callers can iterate the
    /// result directly.
    /// </summary>
    public static List<BaseBody> GetBodysAtPosWithRange(Vector3 pos, int _range)
    {
        if (instance == null)
        {
            return new List<BaseBody>();
        }
        return instance.InterGetBodysAtPosWithRange(pos, _range);
    }

    public static int GetCurrentBodyCnt()
    {
        if (instance == null)
        {
            return 0;
        }
        return instance.GetBodyCnt();
    }

    public static int GetMaxBodyCnt()
    {
        if (instance == null)
        {
            return 0;
        }
        return instance.maxBodyCnt;
    }

    public static bool IsFull()
    {
        if (instance == null)
        {
            return false;
        }
        return instance.ifBodyCntFull();
    }

    public static void TeamAMemeberGoOutCamp()
    {
        if (instance == null)
        {
            return;
        }
        instance.InnerTeamAMemeberGoOutCamp();
    }

    /// <summary>
    /// Filters on x only, with both bounds inclusive: pos.x 100 and _range 30 accept bodies from x
    /// 70 to 130 regardless of y. Besides being live, a body's GameObject must be active.
    /// </summary>
    public List<BaseBody> InterGetBodysAtPosWithRange(Vector3 pos, int _range)
    {
        List<BaseBody> returnVal = new List<BaseBody>();
        float minX = pos.x - _range;
        float maxX = pos.x + _range;
        for (int i = 0; i < bodys.Length; i++)
        {
            if(bodys[i] != null && bodys[i].__ifA && bodys[i].__health > 0.0f && bodys[i].gameObject.active)
            {
                float x = bodys[i].transform.position.x;
                if (x >= minX && x <= maxX)
                {
                    returnVal.Add(bodys[i]);
                }
            }
        }
        return returnVal;
    }

    public bool ifBodyCntFull()
    {
        // The cap is reached when the live count equals or exceeds it, so with a cap of 20 the
        // twentieth live body makes this true.
        return GetBodyCnt() >= maxBodyCnt ? true : false;
    }

    /// <summary>
    /// Scans every slot; dead or non-__ifA bodies still stored in slots are not counted.
    /// </summary>
    public int GetBodyCnt()
    {
        int retVal = 0;
        for (int i = 0; i < bodys.Length; i++)
        {
            if (bodys[i] != null && bodys[i].__ifA && bodys[i].__health > 0.0f)
            {
                retVal++;
            }
        }
        return retVal;
    }

    public void AddBody(BaseBody _body)
    {
        // A body already filed and still __ifA is not added a second time.
        for (int i = 0; i < bodys.Length; i++)
        {
            if (bodys[i] == _body && bodys[i].__ifA)
            {
                return;
            }
        }
        // Takes the first free slot; when all 55 hold live bodies, the new body is not recorded
        // anywhere.
        for (int i = 0; i < bodys.Length; i++)
        {
            if (bodys[i] == null || bodys[i].__ifA == false || bodys[i].__health <= 0.0f)
            {
                bodys[i] = _body;
                break;
            }
        }
    }

    public void InnerTeamAMemeberGoOutCamp()
    {
        for (int i = 0; i < bodys.Length; i++)
        {
            if(bodys[i] != null)
            {
                if (!bodys[i].ignoreCamp && bodys[i].__ifA && bodys[i].__health > 0.0f)
                {
                    bodys[i].StayInCamp(false, 0.0f);
                }
            }
        }
    }

    public void InterResetMaxBodyCnt(int _maxCnt)
    {
        // Requests above 50 are ignored outright rather than clamped; smaller values, including
        // zero, are applied and the population display is refreshed.
        if (_maxCnt > _limitSize)
        {
            return;
        }
        maxBodyCnt = _maxCnt;
        UIMgr._instance.RefreshPopu(GetBodyCnt(), _maxCnt);
    }

    public GameObject InnerCreateBastionObject(string _name, byte _level, int _direction, int countryId, Vector3 _initPos)
    {
        GameObject retVal = null;
        string loadName = null;
        try
        {
            // The dictionary indexer throws on an unknown key; the catch logs it and leaves
            // loadName null, so the method returns null.
            loadName = instance.nameToLoadPath[_name];
        }
        catch
        {
            Debug.LogError("_name wrong!   no prefab named :" + _name);
        }
        if (loadName != null)
        {
            // "C1" maps to a complete prefab path, so only it skips the country suffix here.
            // Bodies made by this method are not filed in bodys and do not count toward the cap.
            if (_name == "C1")
            {
                loadName = pathHead + loadName;
            }
            else
            {
                loadName = pathHead + loadName + countryId.ToString();
            }
            retVal = Resources.Load(loadName) as GameObject;
            retVal = UnityEngine.Object.Instantiate(retVal, _initPos, Quaternion.identity) as GameObject;
            BaseBody newBody = retVal.GetComponent<BaseBody>();
            newBody.Init(_level, _direction);
        }
        else
        {
            Debug.LogError("_name wrong!   no prefab named :" + _name);
        }
        return retVal;
    }

    public GameObject CreateObject(string _name, byte _level, int _direction, int countryId, Vector3 _initPos)
    {
        // Only right-facing bodies are limited and tracked; other directions bypass the cap and
        // are never added to bodys.
        if (_direction == DIRECTION.RIGHT && GetBodyCnt() >= maxBodyCnt)
        {
            Debug.LogWarning("Can not Create body any more ......------------------!!!!!!!!!!!!!!");
            return null;
        }
        GameObject retVal = null;
        string loadName = null;
        try
        {
            loadName = instance.nameToLoadPath[_name];
        }
        catch
        {
            Debug.LogError("_name wrong!   no prefab named :" + _name);
        }
        if (loadName != null)
        {
            // Keys starting with E or J name complete prefab paths and come from the object pool;
            // every other key gets countryId appended and is instantiated fresh, e.g. "C1" with
            // country 1 loads "Prefab/Enermy/C1/C11".
            string nameType = _name.Substring(0, 1);
            if (nameType == "E" || nameType == "J")
            {
                loadName = pathHead + loadName;
                retVal = ObjectPoolManager.createPooled((Resources.Load(loadName) as GameObject), _initPos, Quaternion.identity);
            }
            else
            {
                loadName = pathHead + loadName + countryId.ToString();
                retVal = Resources.Load(loadName) as GameObject;
                retVal = UnityEngine.Object.Instantiate(retVal, _initPos, Quaternion.identity) as GameObject;
            }

            BaseBody newBody = retVal.GetComponent<BaseBody>();
            newBody.Init(_level, _direction);

            // The population display is refreshed after filing so it reflects the updated slots.
            if (_direction == DIRECTION.RIGHT)
            {
                AddBody(newBody);
                UIMgr._instance.RefreshPopu(GetBodyCnt(), maxBodyCnt);
            }
        }
        else
        {
            Debug.LogError("_name wrong!   no prefab named :" + _name);
        }
        return retVal;
    }

}
