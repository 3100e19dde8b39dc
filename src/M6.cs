/*
 * Drives one bomber strike. Init places this object over the target and spawns an aircraft 1000
 * units away on the side opposite its direction, and Update keeps the bomb hidden until that
 * aircraft passes the target's x. The bomb then falls to expPosY, hides again and runs a coroutine
 * of timed blasts. Each blast damages enemies in range through BaseBody.BeHit and reports the
 * results to SuperWeaponMaker. Init must run before the first Update, which reads aircraftTrans.
 */
using UnityEngine;
using System.Collections;

public class M6 : MonoBehaviour {

    private float _attackRange;
    public static float initAttack = ((int[])BaseData.ARMY_DATA["M6"])[1];
    public static float attackRatio = 0.1f;
    private int attackLayer;
    private int attackType;
    private BeHitInfo beHitInfo = new BeHitInfo();

    private Vector3 _tarPos;
    private Transform _transform;
    private int _direction;

    private bool isMoving;
    private float moveSpeed = ((int[])BaseData.ARMY_DATA["M6"])[5];
    private int aircraftY = 100;//轰炸机投弹高度
    public int expPosY;//爆炸点

    private int childCnt = 100;
    private int offsetX = 120;//爆炸走向横向偏移量为私有变量offsetX
    private int offsetY = 120;//爆炸走向纵向偏移量为私有变量offsetY

    private bool isAircraftCome;//飞机是否已经进入爆炸区

    private Transform aircraftTrans;

	void Awake () {
        _transform = transform;
	}

    void Start() {
        GetComponent<PackedSprite>().Hide(true);
    }

    private float perMissleAttack;
    public void Init(byte level,int dir,Vector3 tarPos)
    {
        _direction = dir;
        _tarPos = tarPos;
        _transform.position = new Vector3(tarPos.x, aircraftY - 10, tarPos.z);

        Vector3 aircraftPos = new Vector3(tarPos.x + -_direction * 1000,aircraftY,tarPos.z);
        GameObject aircraftG = (GameObject)Instantiate(Resources.Load("Prefab/Super/Aircraft"), aircraftPos, Quaternion.identity);
        Aircraft aircraft = aircraftG.GetComponent<Aircraft>();
        aircraft.Init(_direction, tarPos);

        isAircraftCome = false;
        aircraftTrans = aircraftG.transform;

        // Makes the first blast of Fire land exactly at the bomb's own position.
        isFirst = true;
        // Level scales the spread and the blast count in steps of three: level 4 gives multip 2,
        // so offsetX 160 and 40 blasts.
        int multip = Mathf.CeilToInt(level / 3f);
        _attackRange = 100;
        offsetX = 80 * multip;
        childCnt = Mathf.CeilToInt(level / 3f) * 20;

        attackLayer = _direction == DIRECTION.RIGHT ? BaseData.SCAN_LAYER_B : BaseData.SCAN_LAYER_A;
        attackType = BaseData.ATTACK_TYPE_Z;

        // Adds (level+1) times 5 percent of initAttack on top of it: level 4 gives 1.25 times
        // initAttack per blast.
        perMissleAttack = initAttack + attackRatio * initAttack * (level + 1) * 0.5f;
        expPosY = 80;
        RaycastHit hit;
        // Casts 320 units down from the drop point onto terrain; on a hit the bombs burst 100
        // units above the ground, otherwise at y 80.
        if (Physics.Raycast(_transform.position, -Vector3.up, out hit, 320, BaseData.SCAN_LAYER_TERRAIN))
        {
            expPosY = (int)(hit.point.y) + 100;
        }
        Destroy(gameObject,30);
    }

    //轰炸
    private void MakeExplosion()
    {
        GetComponent<PackedSprite>().Hide(true);
        // The shake lasts as long as the whole run of blasts, 0.08 s each, plus half a second.
        ExplosionManager.ShakeCamera(_transform.position, 3, childCnt * 0.08f + 0.5f);
        StartCoroutine(Fire());
    }
    private bool isFirst;
    IEnumerator Fire()
    {
        Vector3 curExpPos = new Vector3();
        for (int i = 0; i < childCnt; i++)
        {
            if (isFirst)
            {
                curExpPos = _transform.position;
                isFirst = false;
            }
            else
            {
                curExpPos.x = Random.Range(_transform.position.x - offsetX, _transform.position.x + offsetX);
                curExpPos.y = Random.Range(_transform.position.y - offsetY, _transform.position.y + offsetY);
                curExpPos.z = _transform.position.z;
            }
            HitPoint(curExpPos);
            ExplosionManager.MakeExplosionAtPoint(curExpPos);
            ExplosionManager.MakeSuperExploSound();
            yield return new WaitForSeconds(0.08f);
        }
    }

    private void HitPoint(Vector3 _centerPos)
    {
        BaseBody tempBody;
        Collider[] cols = null;
        cols = Physics.OverlapSphere(_centerPos, _attackRange, attackLayer);
        float tempAttack = 0.0f;
        if (cols.Length > 0)
        {
            foreach (Collider collider in cols)
            {
                tempBody = collider.gameObject.GetComponent<BaseBody>();
                if (tempBody != null)
                {
                    // The ratio table is indexed by weapon attack type plus target armour type.
                    tempAttack = BaseData.REAL_ATTACK_RATIO[attackType + tempBody.__armorType] * perMissleAttack;
                    tempBody.BeHit(tempAttack, ref beHitInfo);
                    SuperWeaponMaker.ControlHitInfo(beHitInfo, _direction, _transform.position);
                    // beHitInfo is shared by every hit, so it is cleared after each report.
                    beHitInfo.ResetInfo();
                }
            }
        }
    }

    void Update () {
	    if(!isAircraftCome)
		{
			// The product is negative while the aircraft is still short of the target along
			// _direction.
			if((aircraftTrans.position.x - _tarPos.x) * _direction < 0){
				return;
			}else{
				GetComponent<PackedSprite>().Hide(false);
				isAircraftCome = true;
				isMoving = true;
			}
		}
		if(isMoving){
			_transform.Translate(-Vector3.up * moveSpeed * Time.deltaTime);
			if(_transform.position.y <= expPosY)
			{
				isMoving = false;
	            MakeExplosion();
			}
		}
	}
}
