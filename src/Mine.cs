/*
 * Lays a mine that falls as a solid body and arms two seconds after touching terrain by moving to
 * its side's missile layer and blinking. It explodes on contact with the enemy unit layer or forty
 * seconds after Init, whichever comes first. Each explosion damages every BaseBody in a 50-unit
 * sphere on the enemy scan layer and then destroys the mine.
 */
using UnityEngine;

public class Mine : MonoBehaviour {

    private static byte _attackRange = 50;
    public static float attackRatio = 0.1f;
    private int attackLayer;
    private int attackLayerValue;
    private int attackType;
    private float attack;
    private BeHitInfo beHitInfo = new BeHitInfo();

    private bool isInited;//是否已经落地
    private bool isBrigh;//是否点亮灯光

    private int _direction;

    public void Init(byte level,int dir)
    {
        gameObject.layer = LayerMask.NameToLayer("TransparentFX");//开始浮于空中时与地面地基不发生碰撞
        isBrigh = true;

        _direction = dir;
        attackLayer = _direction == DIRECTION.RIGHT ? BaseData.SCAN_LAYER_B : BaseData.SCAN_LAYER_A;
        attackType = BaseData.ATTACK_TYPE_Z;

        int initAttack = ((int[])BaseData.ARMY_DATA["M3"])[1];
        // Uses M3's base attack, raised by (level+1) times 5 percent: level 1 gives 1.1 times
        // initAttack.
        attack = initAttack + attackRatio * initAttack * (level + 1) * 0.5f;


        Invoke("MakeExplosion",40);//最多40秒后地雷就会引爆
        GetComponent<BoxCollider>().isTrigger = false;//地雷开始下落时作non-trigger处理
    }

	void OnCollisionEnter (Collision collision) {
        Debug.Log(collision.gameObject.layer + " " + BaseData.LAYER_VALUE_TERRAIN);
        // The IsInvoking check stops repeated terrain contacts from stacking further arming calls
        // while one is still pending.
        if(collision.gameObject.layer == BaseData.LAYER_VALUE_TERRAIN && !IsInvoking("Init"))
        {
            Invoke("Init",2);
        }
        // Before arming, only terrain contact matters.
        if(!isInited)return;
        //地面地基发生碰撞则停止下落 
        if (collision.gameObject.layer == attackLayerValue)
        {
            MakeExplosion();//触雷则爆炸
        }
    }

    //初始化
    private void Init()
    {
        isInited = true;
        if (_direction == DIRECTION.RIGHT)
        {
            gameObject.layer = LayerMask.NameToLayer("MissleA");//地雷分为MissleA和MissleB两种，保证只与敌人发生碰撞
            attackLayerValue = BaseData.LAYER_VALUE_B;
        }
        else
        {
            gameObject.layer = LayerMask.NameToLayer("MissleB");//地雷分为MissleA和MissleB两种，保证只与敌人发生碰撞
            attackLayerValue = BaseData.LAYER_VALUE_A;
        }
        // Starts one second after arming and toggles every 1.5 s; the first toggle turns the
        // sprite black because isBrigh starts true.
        InvokeRepeating("Twinkle",1,1.5f);//闪烁
    }

    //爆炸
    private void MakeExplosion()
    {
        ExplosionManager.MakeExplosionAtPoint(transform.position);
        ExplosionManager.ShakeCamera(transform.position, 2f, 1f);
        ExplosionManager.MakeSuperExploSound();
        Collider[] cols = Physics.OverlapSphere(transform.position, _attackRange, attackLayer);
        BaseBody tempBody;
        float tempAttack = 0.0f;
        if (cols.Length > 0)
        {
            foreach (Collider collider in cols)
            {
                tempBody = collider.gameObject.GetComponent<BaseBody>();
                if (tempBody != null)
                {
                    tempBody.StopMomentum();
                    tempAttack = BaseData.REAL_ATTACK_RATIO[attackType + tempBody.__armorType] * attack;
                    tempBody.BeHit(tempAttack, ref beHitInfo);
                    SuperWeaponMaker.ControlHitInfo(beHitInfo, _direction, transform.position);
                    // beHitInfo is reused for every body, so it is reset after each report.
                    beHitInfo.ResetInfo();
                }
            }
        }
        Destroy(gameObject);
    }

    private void Twinkle()
    {
        if (isBrigh)
        {
            GetComponent<PackedSprite>().SetColor(Color.black);
        }else{
            GetComponent<PackedSprite>().SetColor(Color.white);
        }
        isBrigh = !isBrigh;
    }
}
